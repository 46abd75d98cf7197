using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : IDisposable
{
    private readonly DataRoot data = new DataRoot("start");

    public StartTests()
    {
        Directory.CreateDirectory(data.Root);
        // The shipped data, as the start program sees it next to itself.
        Directory.CreateSymbolicLink(Path.Combine(data.Root, "Data"), Path.Combine(AppContext.BaseDirectory, "Data"));
    }

    public void Dispose()
    {
        ModManager.ModsQueued = false;
        data.Dispose();
    }

    // The start program in its own process, as it is run: the game keeps its loaded data once per process.
    private string RunHost(int frames)
    {
        string dotnet = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
        ProcessStartInfo info = new ProcessStartInfo(dotnet) { RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        info.ArgumentList.Add(frames.ToString());
        info.Environment["UNITY_ROOT"] = data.Root;
        using (Process host = Process.Start(info))
        {
            System.Threading.Tasks.Task<string> error = host.StandardError.ReadToEndAsync();
            string output = host.StandardOutput.ReadToEnd() + error.Result;
            Assert.True(host.WaitForExit(60000));
            Assert.Equal(0, host.ExitCode);
            return output;
        }
    }

    [Fact]
    public void TheStartCreatesTheSettingsAndSaveFolderAndLoadsTheShippedData()
    {
        Assert.Contains("Scene MainMenuWorld after 30 frames", RunHost(30));
        string settingsFile = Path.Combine(data.Root, "PersistentData", "GameSetting.json");
        Assert.True(File.Exists(settingsFile));
        Assert.True(Directory.Exists(Path.Combine(data.Root, "PersistentData", "Saves")));

        // With threading off in the settings the data loads within the start, so its errors show.
        GameSetting settings = JsonUtility.FromJson<GameSetting>(File.ReadAllText(settingsFile));
        settings.disableThreading = true;
        File.WriteAllText(settingsFile, JsonUtility.ToJson(settings));
        string output = RunHost(30);

        Assert.DoesNotContain("Could not find game settings", output);
        Assert.DoesNotContain("GameDataController", output);
        Assert.DoesNotContain("unit test failed", output);
        Assert.DoesNotContain("TravelController", output);
        Assert.DoesNotContain("Failed to get airports", output);
        Assert.DoesNotContain("Could not load", output);
    }

    [Fact]
    public void TheLaunchStepQueuesTheModsFromTheModsFolder()
    {
        // As the launch of an airport calls it (no Steam here, so the workshop pass counts as done).
        ModManager.ModsQueued = false;
        ModManager.InitializeMods();

        Assert.True(ModManager.ModsQueued);
        Assert.True(Directory.Exists(Path.Combine(data.Root, "PersistentData", "Mods")));
    }
}
