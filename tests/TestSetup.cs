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
    // does too), so it is loaded here, before any test, from one small world.
    [ModuleInitializer]
    internal static void LoadTravelData()
    {
        string root = Path.Combine(Path.GetTempPath(), "data-travel-" + Guid.NewGuid().ToString("N"));
        string json = root + "/Data/DataFiles/GameData/JSON/";
        Directory.CreateDirectory(json);
        File.WriteAllText(json + "ContinentData.json", "{\"array\":[{\"continentCode\":\"EU\",\"continentName\":\"Europe\"}]}");
        File.WriteAllText(json + "CountryData.json", "{\"array\":[{\"countryCode\":\"SE\",\"countryName\":\"Sweden\",\"continent\":\"EU\"},"
            + "{\"countryCode\":\"DK\",\"countryName\":\"Denmark\",\"continent\":\"EU\"}]}");
        File.WriteAllText(json + "AirportData.json", "{\"array\":["
            + "{\"id\":2434,\"name\":\"Stockholm Airport\",\"latitude\":59.65,\"longitude\":17.92,\"country\":\"SE\",\"region\":\"Stockholm\",\"iata\":\"ARN\",\"paxSize\":0},"
            + "{\"id\":20,\"name\":\"Copenhagen Airport\",\"latitude\":55.62,\"longitude\":12.65,\"country\":\"DK\",\"region\":\"Copenhagen\",\"iata\":\"CPH\",\"paxSize\":1},"
            + "{\"id\":30,\"name\":\"Malmo Airport\",\"latitude\":55.54,\"longitude\":13.37,\"country\":\"SE\",\"region\":\"Malmo\",\"iata\":\"MMX\",\"paxSize\":5}]}");
        string oldRoot = Environment.GetEnvironmentVariable("UNITY_ROOT");
        Environment.SetEnvironmentVariable("UNITY_ROOT", root);
        bool threading = GameSettingManager.GameSettings.disableThreading;
        GameSettingManager.GameSettings.disableThreading = true;
        TravelController.InitializeTravelSystem();
        GameSettingManager.GameSettings.disableThreading = threading;
        Environment.SetEnvironmentVariable("UNITY_ROOT", oldRoot);
        Directory.Delete(root, true);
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
