using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host as the player does, with a fresh save folder, and keeps what the game logs.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter stdout = Console.Out;
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = dataPath;
        Console.SetOut(log);
    }

    protected string Log => log.ToString();

    protected void Start(int scene = 0)
    {
        HostApp.Start(scene);
    }

    protected void Do(params string[] commands)
    {
        foreach (var c in commands)
            HostApp.Do(c);
    }

    public virtual void Dispose()
    {
        Console.SetOut(stdout);
        Engine.Reset();
        Directory.Delete(dataPath, true);
    }
}
