using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests share the engine stand-in's static world: each starts from an empty one and its own save folder.
/// </summary>
public abstract class EngineTest : IDisposable
{
    private readonly string saveFolder = Path.Combine(Path.GetTempPath(), "banner-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", saveFolder);
        Engine.Reset();
    }

    protected static void Frames(int count)
    {
        for (var i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    public void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(saveFolder))
        {
            Directory.Delete(saveFolder, true);
        }
    }
}
