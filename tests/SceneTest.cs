using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh data folder (PlayerPrefs, the device's files), the example's scene and
/// the Debug.Log output it prints.
/// </summary>
public abstract class SceneTest : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter output = new StringWriter();
    protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "talterix-test-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("TALTERIX_DATA", DataDir);
        Console.SetOut(output);
    }

    protected string Log => output.ToString();

    protected void Start()
    {
        Scene.Build();
        EngineLoop.RunFrame(Program.FrameTime);
    }

    protected void Run(params string[] lines)
    {
        foreach (var line in lines) Program.Execute(line);
    }

    public virtual void Dispose()
    {
        Console.SetOut(console);
        EngineLoop.Reset();
        if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
    }
}
