using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, in a new save folder, and plays it with the host's commands.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public Play(bool dev = false)
    {
        Start(dev);
    }

    public void Start(bool dev = false)
    {
        SceneBuilder.Build(DataDir, dev);
        Program.Wait(Program.FrameTime);
    }

    /// <summary>
    /// Plays the title and taps into the game.
    /// </summary>
    public void Enter()
    {
        Run("wait 3", "HomeScene.OnPointerUp", "wait 4");
    }

    /// <summary>
    /// Changes the save, then starts the game again with it.
    /// </summary>
    public void Relaunch(Action<GameSave> edit, bool dev = false)
    {
        edit(TechMgr.Datastore.GameDb);
        EngineLoop.Quit();
        Start(dev);
    }

    public void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    public string Show()
    {
        return Program.Show();
    }

    public void Dispose()
    {
        EngineLoop.Quit();
        if (Directory.Exists(DataDir))
        {
            Directory.Delete(DataDir, true);
        }
    }
}
