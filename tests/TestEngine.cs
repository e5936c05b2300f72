using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on an empty engine with its own empty PlayerPrefs file, and drives frames itself.
/// </summary>
public abstract class EngineTest : IDisposable
{
    static EngineTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "playerprefs-tests-" + Environment.ProcessId + ".json"));
    }

    protected EngineTest()
    {
        EngineLoop.Reset();
        PlayerPrefs.DeleteAll();
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
    }

    protected static void Frames(int count, float deltaTime = 0.1f)
    {
        for (var i = 0; i < count; i++)
        {
            EngineLoop.Step(deltaTime);
        }
    }

    /// <summary>
    /// Runs frames in real time until the condition holds (network answers come from another thread).
    /// </summary>
    protected static void WaitFor(Func<bool> condition, float deltaTime = 0.1f)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed > TimeSpan.FromSeconds(15))
            {
                throw new TimeoutException("The condition did not hold within 15 s.");
            }
            EngineLoop.Step(deltaTime);
            Thread.Sleep(2);
        }
    }
}
