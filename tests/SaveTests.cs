/*
 * Checks that quitting writes GameDb.json into the save folder and that the next start reads it
 * back, counting a second launch and keeping the 42 coins set in the model.
 */
using System.IO;
using TechMgr;
using UnityEngine;
using Xunit;

public class SaveTests
{
    [Fact]
    public void ProgressIsWrittenAndReadBackOnTheNextStart()
    {
        using Play play = new Play();
        play.Run("wait 3", "HomeScene.OnPointerUp", "wait 4");
        GameScene.model.coinHoldCount = 42;
        EngineLoop.Quit();
        Assert.True(File.Exists(Path.Combine(play.DataDir, "GameDb.json")));
        play.Start();
        Assert.Equal(2, Datastore.GameDb.appOpenCount);
        Assert.Equal(42, Datastore.GameDb.coinHoldCount);
        Assert.Contains("coinText: 42", play.Show());
    }
}
