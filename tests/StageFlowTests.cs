/*
 * At and Relaunch edit the save's stage order and launch count, then restart, so each scenario
 * begins in play on the chosen stage. Throw stops the fruit, measures each stuck knife's angle
 * from its centre, turns the widest gap (or the last knife) straight down, and taps. Clear and
 * FailWithTheLastKnife repeat Throw until nowKnifeLeft reaches 0 or 1. Checks read Show's screen
 * text, GameStatus and the saved GameDb.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TechMgr;
using UnityEngine;
using Xunit;

/// <summary>
/// The flows around a stage: revive, features, intros and tips, bosses, gift, share, dev console.
/// The player's timing is stood in for by holding the fruit still and turning it to a free spot.
/// </summary>
public class StageFlowTests
{
    /// <summary>
    /// A save on that 0-based stage order, from its fourth launch on, so the title plays straight
    /// into the game.
    /// </summary>
    static Play At(int stageOrder, bool dev = false)
    {
        Play play = new Play(dev);
        // dev goes to both starts, so the relaunched game keeps the same build mode.
        Relaunch(play, stageOrder, dev);
        return play;
    }

    static void Relaunch(Play play, int stageOrder, bool dev = false)
    {
        play.Relaunch(save =>
        {
            // 4 becomes 5 on this start, which is past the fourth launch, so the title plays on
            // without a tap.
            save.appOpenCount = 4;
            save.nowStageOrder = stageOrder;
            save.highestStageOrderStay = stageOrder;
        }, dev);
        // Three seconds let the title play into the stage.
        play.Run("wait 3");
    }

    static Transform Fruit => GameScene.view.targetGroup.target.transform;

    /// <summary>
    /// Throws a knife into the widest free spot of the held fruit; with aim false, straight onto
    /// the last knife stuck in it.
    /// </summary>
    static void Throw(Play play, bool aim = true)
    {
        // With the spin stopped, the fruit stays where the turn below puts it until the knife
        // lands.
        GameStatus.canRotate = false;
        // Angles are in degrees from the +x axis, -180..180, in child order; the last entry is
        // taken as the last knife stuck.
        List<float> angles = Knives().ConvertAll(k => Mathf.Atan2(k.position.y - Fruit.position.y, k.position.x - Fruit.position.x) * Mathf.Rad2Deg);
        // With no knives and aim set, spot stays 90 and the gap loop does not run.
        float spot = aim ? 90f : angles[angles.Count - 1], gap = 0f;
        angles.Sort();
        for (int i = 0; aim && i < angles.Count; i++)
        {
            // The gap after the largest angle wraps round to the smallest plus 360. For example,
            // knives at -90 and 30 give gaps of 120 and 240, so spot becomes 30 + 120 = 150.
            float next = i + 1 < angles.Count ? angles[i + 1] : angles[0] + 360f;
            if (next - angles[i] > gap)
            {
                gap = next - angles[i];
                spot = angles[i] + gap / 2f;
            }
        }
        // Turning by -90 - spot brings the spot to -90, straight below the fruit; for example,
        // spot 150 turns by -240.
        Fruit.Rotate(0f, 0f, -90f - spot);
        play.Run("GameController.TapScreen", "wait 0.3");
    }

    static List<Transform> Knives()
    {
        // Only children tagged Player count as knives; other children of the rotating group are
        // skipped.
        return GameScene.view.targetGroup.rotateTransform.Cast<Transform>().Where(t => t.tag == "Player").ToList();
    }

    static void Clear(Play play)
    {
        // Throws until the stage has no knife left, then waits for whatever follows the clear.
        while (GameStatus.nowKnifeLeft > 0)
        {
            Throw(play);
        }
        play.Run("wait 4");
    }

    /// <summary>
    /// All knives but the last stick; the last hits the one before it.
    /// </summary>
    static void FailWithTheLastKnife(Play play)
    {
        // Leaves one knife, which is then thrown onto the last stuck knife so that the final knife
        // fails.
        while (GameStatus.nowKnifeLeft > 1)
        {
            Throw(play);
        }
        Throw(play, false);
        play.Run("wait 1.5");
    }

    [Fact]
    public void AFailWithTheLastKnifeOnStage8OffersTheReviveThatGoesOnWithOneKnife()
    {
        using Play play = At(7);
        FailWithTheLastKnife(play);
        Assert.True(GameScene.view.revivePanel.self.activeSelf);
        // Accepting closes the panel, marks the first revive session and gives one knife, which
        // then clears stage 8 into stage 9.
        play.Run("GameController.OnReviveYesBtnDown", "wait 1");
        Assert.False(GameScene.view.revivePanel.self.activeSelf);
        Assert.True(Datastore.GameDb.reviveSessionList[0].isRevive);
        Assert.Contains("leftCount: 1\n", play.Show());
        Throw(play);
        play.Run("wait 4");
        Assert.Contains("stageNumber: 9\n", play.Show());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheReviveIsOfferedOnlyForTheLastKnifePastStage6AndOnceALoad()
    {
        using Play play = At(7);
        // Onto the last stuck knife: a fail that offers no revive.
        void FailWithoutARevive()
        {
            Throw(play, false);
            play.Run("wait 1.5");
            Assert.True(GameStatus.isFail);
            Assert.False(GameScene.view.revivePanel.self.activeSelf);
        }
        // A fail while knives are still left offers no revive.
        Throw(play);
        FailWithoutARevive();

        play.Run("GameController.TapScreen", "wait 2");
        FailWithTheLastKnife(play);
        play.Run("GameController.OnReviveYesBtnDown", "wait 1");
        // After a revive, failing with the one knife it gave offers none.
        FailWithoutARevive();

        play.Run("GameController.TapScreen", "wait 2");
        FailWithTheLastKnife(play);
        // After the restart tap, a last-knife fail offers the revive again, and a second session
        // is saved.
        Assert.True(GameScene.view.revivePanel.self.activeSelf);
        Assert.Equal(2, Datastore.GameDb.reviveSessionList.Count);

        // Order 5 is stage 6, where a last-knife fail offers no revive.
        Relaunch(play, 5);
        FailWithTheLastKnife(play);
        Assert.True(GameStatus.isFail);
        Assert.False(GameScene.view.revivePanel.self.activeSelf);
    }

    [Fact]
    public void Stages5_8_79ShowTheirFeatures()
    {
        using Play play = At(4);
        float speed = Mathf.Abs(GameStatus.nowRotateSpeed);
        // At stage 5, three seconds in, the speed sign shows and the spin's size has changed.
        play.Run("wait 3");
        Assert.True(GameScene.view.clockGroup.speedObj.activeSelf);
        Assert.NotEqual(speed, Mathf.Abs(GameStatus.nowRotateSpeed));

        Relaunch(play, 7);
        speed = GameStatus.nowRotateSpeed;
        // At stage 8, three seconds in, the rotate clock shows and the spin has reversed at the
        // same size.
        play.Run("wait 3");
        Assert.True(GameScene.view.clockGroup.rotateObj.activeSelf);
        Assert.Equal(-speed, GameStatus.nowRotateSpeed);

        Relaunch(play, 78);
        SpriteRenderer knife = Knives()[0].GetComponent<SpriteRenderer>();
        Assert.Equal(1f, knife.color.a);
        float least = 1f;
        // Sampling every 0.25 seconds for five seconds catches the stage-79 knife fully
        // transparent at least once.
        for (int i = 0; i < 20; i++)
        {
            play.Run("wait 0.25");
            least = Mathf.Min(least, knife.color.a);
        }
        Assert.Equal(0f, least);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void Stage11ShowsItsIntroThenATipWhoseCoinsAreCollected()
    {
        using Play play = At(9);
        // Clearing stage 10 opens the stage 11 intro, and its OK button leads to the first tip.
        Clear(play);
        Assert.Contains("titleObj: Slow on Hit\n", play.Show());
        play.Run("GameController.OnIntroOkBtnDown", "wait 1.5");
        string screen = play.Show();
        Assert.DoesNotContain("titleObj", screen);
        Assert.Contains("tipText: " + OGTuner.globalParam.tipStrList[0], screen);
        // One tap on the tip coin gives one coin.
        play.Run("GameController.OnTipCoinPointerDown", "wait 1");
        Assert.Contains("coinText: 1\n", play.Show());
        play.Run("wait 1", "GameController.OnTipPointerDown", "wait 1.5");
        screen = play.Show();
        Assert.DoesNotContain("tipText", screen);
        Assert.Contains("stageNumber: 11\n", screen);
        Assert.True(GameStatus.canRotate);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void EachTipPaysItsOwnCoinsOnce()
    {
        using Play play = At(9);
        Clear(play);
        play.Run("GameController.OnIntroOkBtnDown", "wait 1.5");
        // Four taps pay only three coins, after which the coin button is hidden.
        for (int i = 0; i < 4; i++)
        {
            play.Run("GameController.OnTipCoinPointerDown", "wait 0.6");
        }
        Assert.Contains("coinText: 3\n", play.Show());
        Assert.False(GameView.tipCoinBtnObj.activeSelf);
        Assert.Equal(3, Datastore.GameDb.tipSessionList[0].coinEarn);
        // The first tip has 0 coins left and the second still holds 3.
        Assert.Equal(new[] { 0, 3 }, Datastore.GameDb.tipCoinLeftList.GetRange(0, 2));
        play.Run("GameController.OnTipPointerDown", "wait 1.5");

        // Seen again after a relaunch, the same tip has no coin button at all, and a second tip
        // session is logged.
        Relaunch(play, 9);
        Clear(play);
        play.Run("GameController.OnIntroOkBtnDown", "wait 1.5");
        Assert.Contains("tipText", play.Show());
        Assert.Null(GameView.tipCoinBtnObj);
        Assert.Equal(2, Datastore.GameDb.tipSessionList.Count);

        // Going on from the last story stage to the first shows no tip.
        Relaunch(play, OGTuner.stageParam.Count - 1);
        Clear(play);
        Assert.Contains("stageNumber: 1\n", play.Show());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ReachingBoss1ShowsItsRibbonAndClearingItGivesItsKnifeOnce()
    {
        using Play play = At(13);
        // Clearing stage 14 brings the boss 1 ribbon, which holds the fruit still until its button
        // is pressed.
        Clear(play);
        Assert.Contains("titleText: BOSS 1\n", play.Show());
        Assert.False(GameStatus.canRotate);
        play.Run("GameController.OnBossRibbonBtnDown", "wait 2");
        Assert.DoesNotContain("titleText", play.Show());
        Assert.True(GameStatus.canRotate);

        Clear(play);
        Assert.Contains("bossRewardText: BOSS 1 CLEARED\n", play.Show());
        // Knife frame 3 is owned as soon as the boss is cleared, before the reward button is
        // pressed.
        Assert.True(Datastore.GameDb.isSoldKnifeFrame[3]);
        play.Run("GameController.OnBossRewardBtnDown", "wait 4");
        Assert.DoesNotContain("bossRewardText", play.Show());
        Assert.Equal(3, Datastore.GameDb.selectedKnifeFrame);
        Assert.Equal(2, Datastore.GameDb.nowKnifeOrder);

        // Clearing boss 1 again shows no reward panel and goes straight on to stage 16.
        Relaunch(play, 14);
        Clear(play);
        Assert.False(GameStatus.isBossRewardShowing);
        Assert.Contains("stageNumber: 16\n", play.Show());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LaterBossRibbonsLeaveByThemselves()
    {
        using Play play = At(28);
        Clear(play);
        Assert.Contains("titleText: BOSS 2\n", play.Show());
        // With no tap, three seconds are enough for this ribbon to leave and the fruit to turn
        // again.
        play.Run("wait 3");
        string screen = play.Show();
        Assert.DoesNotContain("titleText", screen);
        Assert.Contains("stageNumber: 30\n", screen);
        Assert.True(GameStatus.canRotate);

        // Its reward comes when it is cleared, though later stages were reached by skipping.
        Datastore.GameDb.highestStageOrderStay = 40;
        Clear(play);
        Assert.Contains("bossRewardText: BOSS 2 CLEARED\n", play.Show());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheGiftBarFillsFromItsStageKeepsItsCountOverARelaunchAndPays()
    {
        using Play play = new Play();
        play.Enter();
        // A new save's first throw leaves the gift bar hidden with no pokes counted.
        Throw(play);
        Assert.False(GameScene.view.giftGroup.self.activeSelf);
        Assert.Equal(0f, GameStatus.giftKnifePoke);
        // The 24 pokes set here survive the relaunch to stage 6, and one more throw there makes
        // the gift tappable.
        GameStatus.giftKnifePoke = 24f;
        Relaunch(play, 5);
        Throw(play);
        Assert.True(GameScene.view.giftGroup.tapZone.activeSelf);
        // Collecting pays 10 coins, raises the goal to 50 and the next payout to 15.
        play.Run("GameController.OnGiftBtnDown", "wait 5");
        Assert.Contains("coinText: 10\n", play.Show());
        Assert.Equal(50f, Datastore.GameDb.giftPokeGoal);
        Assert.Equal(15, Datastore.GameDb.giftCoin);
        Assert.True(GameStatus.canRotate);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheGiftGoalStopsAt150()
    {
        using Play play = new Play();
        Datastore.GameDb.giftPokeGoal = 125f;
        Datastore.GameDb.giftCoin = 30;
        // Set by hand so the gift can be collected right after the relaunch.
        Datastore.GameDb.canGetGift = true;
        Relaunch(play, 5);
        // From 125 the goal moves to 150 and the 30-coin payout stays the same; a second
        // collection leaves the goal at 150.
        play.Run("GameController.OnGiftBtnDown", "wait 7");
        Assert.Contains("coinText: 30\n", play.Show());
        Assert.Equal(150f, Datastore.GameDb.giftPokeGoal);
        Assert.Equal(30, Datastore.GameDb.giftCoin);
        Datastore.GameDb.canGetGift = true;
        play.Run("GameController.OnGiftBtnDown", "wait 5");
        Assert.Equal(150f, Datastore.GameDb.giftPokeGoal);
    }

    [Fact]
    public void ClearingAfterMoreFailsThanTheShareCountSharesAScreenshotForCoins()
    {
        using Play play = new Play();
        // Index 7 is stage 8, the stage the relaunch plays.
        Datastore.GameDb.stageDataList[7].failCount = 6;
        Relaunch(play, 7);
        Clear(play);
        Assert.Contains("attemptCountText: 6\n", play.Show());
        play.Run("GameController.OnShareConfirmBtnDown", "wait 4");
        // The screenshot is written into the save folder, and that path is what is handed to the
        // share.
        string png = Path.Combine(play.DataDir, "Screenshot.png");
        Assert.Equal(png, NativeHelper.LastSharedImage);
        Assert.True(File.Exists(png));
        string screen = play.Show();
        // Sharing pays 20 coins, moves on to stage 9 and leaves shareFailCount at 8.
        Assert.Contains("coinText: 20\n", screen);
        Assert.DoesNotContain("attemptCountText", screen);
        Assert.Contains("stageNumber: 9\n", screen);
        Assert.Equal(8, Datastore.GameDb.shareFailCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheShareNeedsMoreFailsThanTheShareCountAndCancelClosesIt()
    {
        using Play play = new Play();
        // 5 fails on stage 8 bring no share on its clear, while 6 fails on stage 9 do.
        Datastore.GameDb.stageDataList[7].failCount = 5;
        Datastore.GameDb.stageDataList[8].failCount = 6;
        Relaunch(play, 7);
        Clear(play);
        Assert.False(GameStatus.isSharePhotoShowing);
        Clear(play);
        Assert.True(GameStatus.isSharePhotoShowing);
        // Cancel closes the share, pays nothing and goes on to stage 10.
        play.Run("GameController.OnShareCancelBtnDown", "wait 2");
        string screen = play.Show();
        Assert.DoesNotContain("attemptCountText", screen);
        Assert.Contains("stageNumber: 10\n", screen);
        Assert.Contains("coinText: 0\n", screen);
    }

    [Fact]
    public void TheDevConsoleGivesCoinsAndClearsOnlyInADevBuild()
    {
        using Play play = At(0, true);
        // In a dev build the console shows the fail count and the integer spin speed, gives coins
        // up to 150 and clears stage 1 into stage 2.
        play.Run("DevCanvas.OnBtnDown", "DevCanvas.OnClearBtnDown", "wait 4");
        string screen = play.Show();
        Assert.Contains("consoleText: Fail: 0 / Speed: " + (int)MainGame.nowRotateSpeed + "\n", screen);
        Assert.Contains("coinText: 150\n", screen);
        Assert.Contains("stageNumber: 2\n", screen);
        Relaunch(play, 1);
        // Relaunched without dev, the console command is rejected with an ArgumentException.
        Assert.Throws<System.ArgumentException>(() => play.Run("DevCanvas.OnBtnDown"));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
