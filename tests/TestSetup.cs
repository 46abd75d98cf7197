using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

internal static class TestSetup
{
    // The travel data loads once per process, whichever test starts it first (GameController.Start
    // does too), so it is loaded here, before any test, from the data files shipped beside the build.
    [ModuleInitializer]
    internal static void LoadTravelData()
    {
        string oldRoot = Environment.GetEnvironmentVariable("UNITY_ROOT");
        bool threading = GameSettingManager.GameSettings.disableThreading;
        GameSettingManager.GameSettings.disableThreading = true;
        Environment.SetEnvironmentVariable("UNITY_ROOT", AppContext.BaseDirectory);
        TravelController.InitializeTravelSystem();
        Environment.SetEnvironmentVariable("UNITY_ROOT", oldRoot);
        GameSettingManager.GameSettings.disableThreading = threading;
    }
}

// A fresh folder the game takes for its root (UNITY_ROOT) while a test runs, with the engine loop reset
// around the test; afterwards the old root is put back and the folder removed.
internal sealed class DataRoot : IDisposable
{
    public readonly string Root;
    private readonly string oldRoot = Environment.GetEnvironmentVariable("UNITY_ROOT");

    public DataRoot(string name)
    {
        Root = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("UNITY_ROOT", Root);
    }

    /// <summary>Writes the text to the file at path, making its folders; returns the path.</summary>
    public static string Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_ROOT", oldRoot);
        EngineLoop.Reset();
        if (Directory.Exists(Root))
            Directory.Delete(Root, true);
    }
}
