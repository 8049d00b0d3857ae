/*
 * Plays a returning player's stage-5 save through the pause menu and the mission mode: closing the
 * menu, picking a level, going home, paying for skips, and playing, skipping and failing missions.
 * AtStageFive edits the save and relaunches, so each test begins in play. Throw waits frame by
 * frame until IsClear finds the landing spot free, then taps. Checks read Show's screen text,
 * GameStatus, NativeHelper.LastAlert and the saved GameDb.
 */
using System.Linq;
using TechMgr;
using UnityEngine;
using Xunit;

public class MenuMissionTests
{
    /// <summary>
    /// A returning player at stage 5 (missions 1 and 2 open) with 300 coins: the title plays
    /// straight into the game.
    /// </summary>
    static Play AtStageFive()
    {
        Play play = new Play();
        play.Relaunch(save =>
        {
            // Each start adds one to appOpenCount (SaveTests reads 2 after one restart), so this
            // start runs as the fourth launch.
            save.appOpenCount = 3;
            // Stage orders are 0-based, so order 4 is stage 5.
            save.nowStageOrder = 4;
            save.highestStageOrderStay = 4;
            save.coinHoldCount = 300;
        });
        play.Run("wait 7");
        return play;
    }

    /// <summary>
    /// Throws as a player aims: once no stuck knife will be near the landing point when the knife
    /// gets there, and not just before the spin reverses.
    /// </summary>
    static void Throw(Play play)
    {
        // At most 600 waits of about one 60 Hz frame, roughly ten seconds; if no clear moment
        // comes by then, the knife is thrown anyway.
        for (int frame = 0; frame < 600 && !IsClear(); frame++)
        {
            play.Run("wait 0.0167");
        }
        // The 0.3 second wait lets the knife land before the next check or throw.
        play.Run("GameController.TapScreen", "wait 0.3");
    }

    static bool IsClear()
    {
        GameView.ClockGroup clock = GameScene.view.clockGroup;
        // A clock fill near either end is treated as the moment before the spin reverses, so no
        // throw is made then.
        if (clock.rotateObj.activeSelf && (clock.rotateImg.fillAmount < 0.1f || clock.rotateImg.fillAmount > 0.9f))
        {
            return false;
        }
        // Where each stuck knife will be, from the bottom of the fruit, while the thrown one lands
        // (the fruit turns nowRotateSpeed * 0.48 degrees a second).
        Transform target = GameScene.view.targetGroup.target.transform;
        // Degrees the fruit turns during the knife's flight; for example, speed 100 and shot time
        // 0.2 give 100 * 0.48 * 0.2 = 9.6.
        float turn = GameStatus.nowRotateSpeed * 0.48f * GameStatus.nowShotTime;
        foreach (Transform knife in GameScene.view.targetGroup.rotateTransform)
        {
            Vector3 d = knife.position - target.position;
            // Atan2 measures from the +x axis, and adding 90 makes 0 the bottom, so a knife
            // straight below gives -90 + 90 = 0.
            float angle = Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg + 90f;
            // The turn is tried at 0.6, 1 and 1.4 times the flight to allow for timing error. The
            // modulo pair maps any angle into -180..180 (350 becomes -10, and -370 also becomes
            // -10). A stuck knife within 14 degrees of the bottom blocks the throw. Only children
            // tagged Player count.
            if (knife.tag == "Player" && new[] { 0.6f, 1f, 1.4f }.Any(t => Mathf.Abs(((angle + turn * t) % 360f + 540f) % 360f - 180f) < 14f))
            {
                return false;
            }
        }
        return true;
    }

    static int KnifeIcons()
    {
        // Gives 0 when the pool's icon group is hidden; otherwise it counts the active icons.
        return GameScene.view.totalLeftKnifeImageGroup.activeSelf ? GameScene.view.totalLeftKnifeImageList.Count(icon => icon.activeSelf) : 0;
    }

    [Fact]
    public void MenuOpensATapClosesItPicksALevelAndGoesHome()
    {
        using Play play = AtStageFive();
        play.Run("Menu.OnMenuBtnDown", "wait 1");
        Assert.True(GameStatus.isMenuShowing);
        // A tap while the menu shows closes it and leaves the stage untouched, still with five
        // knives.
        play.Run("GameController.TapScreen", "wait 1");
        Assert.False(GameStatus.isMenuShowing);
        Assert.Contains("leftCount: 5\n", play.Show());

        // Picking level 1 holds the fruit still until the next tap.
        play.Run("Menu.OnMenuBtnDown", "wait 1", "Menu.OnLevelBtnDown 1", "wait 1");
        Assert.False(GameStatus.canRotate);
        play.Run("GameController.TapScreen", "wait 2");
        Assert.Contains("stageNumber: 1\n", play.Show());
        Assert.True(GameStatus.canRotate);

        // Called from the menu, the title waits for a tap even for a returning player.
        play.Run("Menu.OnMenuBtnDown", "wait 1", "Menu.OnHomeBtnDown", "wait 5");
        Assert.Contains("tapHint: Tap to play", play.Show());
        play.Run("HomeScene.OnPointerUp", "wait 4");
        Assert.DoesNotContain("Tap to play", play.Show());
        // The engine loop caught no exception anywhere in the flow.
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SkipPaysItsCostWhichFallsOnlyOnANewStage()
    {
        using Play play = AtStageFive();
        // The first skip goes to a new stage, paying 50 and lowering the next cost to 49, as the
        // later sum 300 - 50 - 49 shows.
        play.Run("Menu.OnMenuBtnDown", "wait 1", "Menu.OnSkipBtnDown", "wait 4");
        Assert.Equal(49, GameStatus.skipCost);
        play.Run("Menu.OnMenuBtnDown", "wait 1");
        // The open menu shows the next skip's cost with an x before it.
        Assert.Contains("coinText: x49\n", play.Show());

        // A stage already reached keeps the cost.
        play.Run("Menu.OnMenuBtnDown", "wait 1", "Menu.OnLevelBtnDown 2", "GameController.TapScreen", "wait 2");
        // Level 2 and then a skip lands on stage 3, below the highest reached, so 49 is paid and
        // the cost stays 49.
        play.Run("Menu.OnMenuBtnDown", "wait 1", "Menu.OnSkipBtnDown", "wait 4");
        Assert.Contains("stageNumber: 3\n", play.Show());
        Assert.Equal(49, GameStatus.skipCost);
        Assert.Equal(300 - 50 - 49, Datastore.GameDb.coinHoldCount);

        // Short of coins nothing happens.
        GameScene.model.coinHoldCount = 48;
        play.Run("Menu.OnMenuBtnDown", "wait 1", "Menu.OnSkipBtnDown", "wait 4");
        Assert.Contains("stageNumber: 3\n", play.Show());
        Assert.Contains("coinText: 48\n", play.Show());

        // Closing the menu and restarting shows that order 5 (stage 6, from the first skip) and
        // the 48 coins were saved.
        play.Run("GameController.TapScreen", "wait 1");
        EngineLoop.Quit();
        play.Start();
        Assert.Equal(5, Datastore.GameDb.highestStageOrderStay);
        Assert.Equal(48, Datastore.GameDb.coinHoldCount);
    }

    [Fact]
    public void MissionOnePlaysThroughItsStagesAndItsClearIsSaved()
    {
        using Play play = AtStageFive();
        play.Run("Mission.OnMissionBtnDown");
        // At stage 5 the first mission slot is unlocked and not yet cleared, while the third is
        // still locked.
        Assert.False(GameScene.view.missionLockImgList[0].activeSelf);
        Assert.True(GameScene.view.missionLockImgList[2].activeSelf);
        Assert.False(GameScene.view.missionClearImgList[0].activeSelf);

        play.Run("Mission.StartMission 1", "wait 3");
        Assert.False(GameScene.view.missionPanel.activeSelf);
        for (int stage = 1; stage <= 3; stage++)
        {
            Assert.False(GameScene.storeView.panel.activeSelf);
            string screen = play.Show();
            Assert.Contains("stageNumber: Mission 1\n", screen);
            Assert.Contains("leftCount: " + stage + " of 3\n", screen);
            // The pool icons read 12 - 3 * stage: 9 at stage 1, 6 at stage 2 and 3 at stage 3.
            Assert.Equal(12 - 3 * stage, KnifeIcons());
            // Three timed throws clear a mission stage here, and the wait brings in the next one.
            Throw(play);
            Throw(play);
            Throw(play);
            play.Run("wait 3");
        }

        // LastAlert holds the dialog's texts joined by " | " with the buttons last; "alert 0"
        // presses the first button.
        Assert.Equal("Congrats, Knife Master! | Mission Complete | Okay", NativeHelper.LastAlert);
        play.Run("alert 0", "wait 2");
        // Ending the mission returns play to stage 5, resets nowMission to 0 and opens the store
        // panel.
        Assert.Contains("stageNumber: 5\n", play.Show());
        Assert.Equal(0, GameStatus.nowMission);
        Assert.True(GameScene.storeView.panel.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);

        // A restart reads the mission back as cleared on its first attempt.
        play.Start();
        MissionData saved = Datastore.GameDb.missionDataList[0];
        Assert.True(saved.isClear);
        Assert.Equal(1, saved.attempts);
        Assert.Equal(1, saved.firstClearAttempts);
        Assert.True(Datastore.GameDb.isMissionPlayed);
        // wait 7 lets the title play into the game before the mission list opens again.
        play.Run("wait 7", "Mission.OnMissionBtnDown");
        Assert.True(GameScene.view.missionClearImgList[0].activeSelf);
    }

    [Fact]
    public void SkippingAMissionsStagesEndsItAsItsLastClearWould()
    {
        using Play play = AtStageFive();
        play.Run("Mission.OnMissionBtnDown", "Mission.StartMission 1", "wait 3");
        for (int stage = 1; stage <= 3; stage++)
        {
            // Each menu skip passes one mission stage, and the third ends the mission with the
            // same dialog as a clear.
            play.Run("Menu.OnMenuBtnDown", "wait 1", "Menu.OnSkipBtnDown", "wait 4");
        }
        Assert.Equal("Congrats, Knife Master! | Mission Complete | Okay", NativeHelper.LastAlert);
        play.Run("alert 0", "wait 2");
        Assert.Contains("stageNumber: 5\n", play.Show());
        Assert.Equal(0, GameStatus.nowMission);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AFailedMissionRestartsFromItsFirstStage()
    {
        using Play play = AtStageFive();
        play.Run("Mission.OnMissionBtnDown", "Mission.StartMission 2", "wait 3");
        Assert.Contains("totalLeftKnifeText: 20\n", play.Show());
        Throw(play);
        // After one throw, the next-fruit button moves on to stage 2 with 19 knives left in the
        // pool.
        play.Run("wait 2", "Mission.OnNextFruitBtnDown", "wait 2");
        Assert.Contains("leftCount: 2 of 3\n", play.Show());
        Assert.Contains("totalLeftKnifeText: 19\n", play.Show());

        // The last knife of the pool, thrown before the last stage, fails the mission.
        GameStatus.totalLeftKnife = 1;
        // Console output is captured during the fail so that the host's "[alert] not shown" line
        // can be looked for, and it is restored before the asserts.
        System.IO.TextWriter stdout = System.Console.Out;
        System.IO.StringWriter console = new System.IO.StringWriter();
        System.Console.SetOut(console);
        Throw(play);
        play.Run("wait 3");
        System.Console.SetOut(stdout);
        Assert.Equal("Retry Challenge 2 | Speed Run\n1st Attempt | Later | Retry", NativeHelper.LastAlert);
        // The retry dialog is the only one asked for.
        Assert.DoesNotContain("[alert] not shown", console.ToString());
        // Button 1 of this dialog is Retry, which puts the mission back on stage 1 with the full
        // pool of 20 and counts a second attempt in the stage text.
        play.Run("alert 1", "wait 3");
        Assert.Contains("leftCount: 1 of 3\n", play.Show());
        Assert.Contains("totalLeftKnifeText: 20\n", play.Show());
        Assert.Contains("stageTextObj: 2nd Attempts\n", play.Show());

        // A mission without its own object restarts the same way, and a clear after it keeps the
        // attempts it took.
        OGTuner.globalParam.missionParamList[2].obj = null;
        GameStatus.totalLeftKnife = 1;
        Throw(play);
        play.Run("wait 3", "alert 1", "wait 3");
        Assert.Contains("leftCount: 1 of 3\n", play.Show());
        // Three attempts: the first, the retry above and the one just retried.
        Assert.Equal(3, Datastore.GameDb.missionDataList[1].attempts);
        Throw(play);
        play.Run("wait 2", "Mission.OnNextFruitBtnDown", "wait 2");
        Throw(play);
        play.Run("wait 2", "Mission.OnNextFruitBtnDown", "wait 2");
        // Six throws are made on the third stage before the clear is checked.
        for (int i = 0; i < 6; i++)
        {
            Throw(play);
        }
        play.Run("wait 3");
        Assert.Equal("Congrats, Knife Master! | Mission Complete | Okay", NativeHelper.LastAlert);
        // The clear records the three attempts it took.
        Assert.Equal(3, Datastore.GameDb.missionDataList[1].firstClearAttempts);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
