/*
 * Starts the game in a fresh save folder and drives it with host commands. The tests check that
 * the title waits for a tap, that a tap starts stage 1 with five knives, that the drag position
 * picks the spin direction, and that from the fourth launch the title plays straight into the
 * game.
 */
using System.IO;
using TechMgr;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void TitleThenTapStartsStageOne()
    {
        using Play play = new Play();
        // The tuning table and the save both hold 1000 stage entries.
        Assert.Equal(1000, OGTuner.stageParam.Count);
        Assert.Equal(1000, Datastore.GameDb.stageDataList.Count);
        play.Run("wait 3");
        Assert.Contains("tapHint: Tap to play", play.Show());
        play.Run("HomeScene.OnPointerUp", "wait 4");
        string screen = play.Show();
        Assert.Contains("stageNumber: 1\n", screen);
        Assert.Contains("leftCount: 5\n", screen);
        Assert.DoesNotContain("Tap to play", screen);
        Assert.True(GameStatus.canRotate);
    }

    [Fact]
    public void DragSetsTheSpinSide()
    {
        using Play play = new Play();
        play.Run("wait 3", "mouse 640 2272", "HomeScene.OnPointerDrag", "HomeScene.OnPointerUp", "wait 4");
        float leftSpin = GameStatus.nowRotateSpeed;
        play.Start();
        play.Run("wait 3", "mouse 640 0", "HomeScene.OnPointerDrag", "HomeScene.OnPointerUp", "wait 4");
        // A negative product means the two drags gave spins of opposite sign.
        Assert.True(leftSpin * GameStatus.nowRotateSpeed < 0f);
    }

    [Fact]
    public void FromTheFourthLaunchTheTitlePlaysIntoTheGame()
    {
        using Play play = new Play();
        for (int launch = 2; launch <= 4; launch++)
        {
            EngineLoop.Quit();
            play.Start();
        }
        Assert.Equal(4, Datastore.GameDb.appOpenCount);
        play.Run("wait 5");
        Assert.False(GameStatus.isHomeShowing);
        Assert.True(GameStatus.canRotate);
    }
}
