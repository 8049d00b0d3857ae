/*
 * xUnit tests that each open a Play session, enter a stage and drive it through Run with
 * GameController.TapScreen taps and "wait" steps. They then check GameStatus flags, the text from
 * play.Show(), the saved Datastore.GameDb and the children of the fruit's rotateTransform.
 * Children tagged "Player" count as stuck knives and those tagged "Coin" as coins. Relaunch edits
 * the save before Enter, so a test can start on a later stage or with more coins. Several tests
 * set GameStatus.canRotate to false before placing knives or coins by hand.
 */
using System.IO;
using System.Linq;
using TechMgr;
using UnityEngine;
using Xunit;

public class KnifeTests
{
    static Transform Fruit => GameScene.view.targetGroup.rotateTransform;

    static int StuckKnives => Fruit.Cast<Transform>().Count(t => t.tag == "Player");

    static int Coins => Fruit.Cast<Transform>().Count(t => t.tag == "Coin");

    [Fact]
    public void AThrownKnifeSticksAndTurnsWithTheFruit()
    {
        using Play play = new Play();
        play.Enter();
        // One tap, then half a second for the knife to fly and stick; leftCount drops from 5 to 4.
        play.Run("GameController.TapScreen", "wait 0.5");
        Assert.Equal(1, StuckKnives);
        Assert.Contains("leftCount: 4\n", play.Show());
        Transform knife = Fruit.GetChild(0);
        Vector3 centre = GameScene.view.targetGroup.target.transform.position;
        Vector3 before = knife.position;
        play.Run("wait 0.5");
        Assert.NotEqual(before, knife.position);
        // The knife moved but kept its distance from the fruit's centre to three decimal places,
        // so it turns with the fruit instead of sliding off it.
        Assert.Equal(Vector3.Distance(before, centre), Vector3.Distance(knife.position, centre), 3);
    }

    [Fact]
    public void TheLastKnifeClearsTheStage()
    {
        using Play play = new Play();
        play.Enter();
        // Four of stage 1's five knives, so the stage is not yet won.
        for (int i = 0; i < 4; i++)
        {
            play.Run("GameController.TapScreen", "wait 0.8");
        }
        Assert.False(GameStatus.isSuccess);
        // The fifth knife clears stage 1. After 3 seconds stage 2 shows 6 knives, and GameDb.json
        // in play.DataDir holds highestStageOrderStay 1.
        play.Run("GameController.TapScreen", "wait 3");
        Assert.Contains("stageNumber: 2\n", play.Show());
        Assert.Contains("leftCount: 6\n", play.Show());
        Assert.Contains("\"highestStageOrderStay\":1,", File.ReadAllText(Path.Combine(play.DataDir, "GameDb.json")));
    }

    [Fact]
    public void AKnifeIntoAStuckKnifeFailsAndATapRebuildsTheStage()
    {
        using Play play = new Play();
        play.Enter();
        Vector3 start = GameScene.view.targetGroup.self.transform.localPosition;
        // Holding the fruit still leaves the hand-made 5-degree turn below as the only offset
        // between the two knives.
        GameStatus.canRotate = false;
        play.Run("GameController.TapScreen", "wait 0.5");
        // The stuck knife stands a little off the knife's line, as when the fruit turns.
        Fruit.Rotate(0f, 0f, 5f);
        play.Run("GameController.TapScreen", "wait 2");
        Assert.True(GameStatus.isFail);
        // Both colliding knives recorded in touchPlayer take the fail material.
        Assert.Same(GameScene.view.failGrayMaterial, GameScene.model.touchPlayer[0].GetComponent<SpriteRenderer>().material);
        Assert.Same(GameScene.view.failGrayMaterial, GameScene.model.touchPlayer[1].GetComponent<SpriteRenderer>().material);
        Assert.Equal(1, Datastore.GameDb.stageDataList[0].failCount);
        // A tap after a fail rebuilds the stage: no stuck knives, 5 knives again, and the target
        // group back at its start position.
        play.Run("GameController.TapScreen", "wait 2");
        Assert.False(GameStatus.isFail);
        Assert.Equal(0, StuckKnives);
        Assert.Contains("leftCount: 5\n", play.Show());
        Assert.Equal(start, GameScene.view.targetGroup.self.transform.localPosition);
        // After play.Start() failCount is still 1, so the fail was counted once.
        play.Start();
        Assert.Equal(1, Datastore.GameDb.stageDataList[0].failCount);
    }

    [Fact]
    public void TimeUpFailsATimedStage()
    {
        using Play play = new Play();
        // The save is moved to stage order 61 before entering. That stage shows a timer and fails
        // after 14 seconds of waiting with no tap.
        play.Relaunch(save => { save.highestStageOrderStay = 61; save.nowStageOrder = 61; });
        play.Enter();
        Assert.Contains("timerText: Time:", play.Show());
        play.Run("wait 14");
        Assert.True(GameStatus.isTimeUp);
        Assert.True(GameStatus.isFail);
        Assert.Equal(1, Datastore.GameDb.stageDataList[61].failCount);
    }

    [Fact]
    public void AKnifeThroughTheCoinsPaysThemAndTheStageKeepsNoneToPayAgain()
    {
        using Play play = new Play();
        play.Relaunch(save => { save.highestStageOrderStay = 2; save.nowStageOrder = 2; save.coinHoldCount = 98; });
        play.Enter();
        // Stage 2 begins with 3 coins left, all placed on the fruit.
        Assert.Equal(3, Datastore.GameDb.stageDataList[2].coinLeft);
        Assert.Equal(3, Coins);
        GameStatus.canRotate = false;
        // Turns the fruit until its coins stand in the knife's way, below the centre.
        Transform coin = Fruit.Cast<Transform>().First(t => t.tag == "Coin");
        Vector3 fromCentre = coin.position - GameScene.view.targetGroup.target.transform.position;
        // Atan2 gives the coin's angle from the centre in degrees, and turning by -90 minus it
        // brings that coin straight below. For example, a coin at 30 degrees is turned by -120,
        // ending at -90.
        GameScene.view.targetGroup.target.transform.Rotate(0f, 0f, -90f - Mathf.Atan2(fromCentre.y, fromCentre.x) * Mathf.Rad2Deg);
        play.Run("GameController.TapScreen", "wait 1.5");
        // 98 held plus the 3 coins gives 101; the stage's coinLeft goes to 0 and coinEarned to 3.
        Assert.Equal(101, Datastore.GameDb.coinHoldCount);
        Assert.Contains("coinText: 101\n", play.Show());
        Assert.Equal(0, Datastore.GameDb.stageDataList[2].coinLeft);
        Assert.Equal(3, Datastore.GameDb.stageDataList[2].coinEarned);
        Assert.Contains("noticeText: 1\n", play.Show());
        // Relaunching with the save unchanged and entering stage 2 again places no coins, and the
        // held count stays 101.
        play.Relaunch(save => { });
        play.Enter();
        Assert.Equal(101, Datastore.GameDb.coinHoldCount);
        Assert.Equal(0, Coins);
    }

    [Fact]
    public void CoinsPerStageFallAsItsStaticKnivesRise()
    {
        using Play play = new Play();
        // Takes stages 0 to 199 with static knives and space 0. Each is packed as coinLeft in the
        // tens and the smaller of staticKnifeCount and knifeLeft in the units; for example, 3
        // coins with 1 static knife gives 31.
        int[] coins = Enumerable.Range(0, 200)
            .Where(i => OGTuner.stageParam[i].staticKnifeCount > 0 && OGTuner.stageParam[i].space == 0)
            .Select(i => Datastore.GameDb.stageDataList[i].coinLeft * 10 + System.Math.Min(OGTuner.stageParam[i].staticKnifeCount, OGTuner.stageParam[i].knifeLeft))
            .Distinct().OrderBy(c => c % 10).ToArray();
        // Distinct leaves one value per knife count, so each count always gives the same coinLeft:
        // 1 knife 3 coins, 2 and 3 knives 6, 4 knives 4, 5 knives 5, 6 knives 6.
        Assert.Equal(new[] { 31, 62, 63, 44, 55, 66 }, coins);
    }

    [Fact]
    public void KnivesFromTheTopStickUncountedAndOneIntoAStuckKnifeIsATopFail()
    {
        using Play play = new Play();
        play.Relaunch(save => { save.highestStageOrderStay = 72; save.nowStageOrder = 72; });
        play.Enter();
        GameStatus.canRotate = false;
        int staticKnives = OGTuner.stageParam[72].staticKnifeCount;
        // Stage 72 throws a knife from the top with no tap. After 1 second one more knife is stuck
        // than the stage's static ones, yet nowKnifePoked stays 0.
        play.Run("wait 1");
        Assert.Equal(staticKnives + 1, StuckKnives);
        Assert.Equal(0, GameStatus.nowKnifePoked);
        // With the fruit held still, a later top knife meets the one already stuck, which sets
        // isTopFail as well as isFail.
        play.Run("wait 4");
        Assert.True(GameStatus.isTopFail);
        Assert.True(GameStatus.isFail);
    }
}
