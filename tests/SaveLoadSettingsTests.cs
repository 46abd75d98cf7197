/*
 * Checks GameSettingManager's handling of GameSetting.json. A missing or damaged file sets
 * gameSettingsFailed and is rewritten with defaults. Values set and saved come back after a fresh
 * load. A setter called before any load brings the settings in first. Every default key binding
 * counts as assigned. The constructor and Dispose both clear the static settings and the failure
 * flag, so each test starts with nothing loaded.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveLoadSettingsTests : IDisposable
{
    /// <summary>
    /// A GUID per instance keeps each test's settings file apart.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "SaveLoadSettingsTests-" + Guid.NewGuid().ToString("N"));

    public SaveLoadSettingsTests()
    {
        EngineLoop.Reset();
        Directory.CreateDirectory(folder);
        GameSettingManager.GameSettings = null;
        GameSettingManager.gameSettingsFailed = false;
    }

    public void Dispose()
    {
        GameSettingManager.GameSettings = null;
        GameSettingManager.gameSettingsFailed = false;
        Directory.Delete(folder, true);
        EngineLoop.Reset();
    }

    [Fact]
    public void SettingsAreWrittenAndReadBack()
    {
        // With no file present the load reports failure, yet it still writes a settings file.
        GameSettingManager.LoadGameSettings(folder);
        Assert.True(GameSettingManager.gameSettingsFailed);
        Assert.True(File.Exists(Path.Combine(folder, "GameSetting.json")));

        GameSettingManager.AutoSave = true;
        // Read back below as 15 minutes, so the argument is not stored as given.
        GameSettingManager.SetAutoSaveInterval(2.6f);
        GameSettingManager.CurrencySystem = Enums.CurrencySystem.Euro;
        // Read back below split into its parts: type "Beta", then 1, 4 and 17.
        GameSettingManager.MostRecentLaunchedVersionString = "Beta 1.4-17";
        GameSettingManager.ActivateMod("mod-1");
        GameSettingManager.SaveGameSettings();

        // Clearing both forces the second load to read what SaveGameSettings wrote to disk.
        GameSettingManager.GameSettings = null;
        GameSettingManager.gameSettingsFailed = false;
        GameSettingManager.LoadGameSettings(folder);

        Assert.False(GameSettingManager.gameSettingsFailed);
        Assert.True(GameSettingManager.AutoSave);
        Assert.Equal(15, GameSettingManager.AutoSaveIntervalMinutes);
        Assert.Equal(Enums.CurrencySystem.Euro, GameSettingManager.CurrencySystem);
        Assert.Equal(new[] { "mod-1" }, GameSettingManager.ActivatedMods);
        ApplicationVersion launched = GameSettingManager.MostRecentLaunchedVersion;
        Assert.Equal(("Beta", 1, 4, 17), (launched.majorVersionType, launched.minorVersionNumber, launched.revisionVersionNumber, launched.buildVersionNumber));
    }

    [Fact]
    public void ASettingChangedBeforeAnyReadLoadsTheSettingsFirst()
    {
        using (new DataRoot("SaveLoadSettingsTests"))
        {
            // No load has run before this setter; the assert and the file check show it loaded or
            // created the settings first.
            GameSettingManager.SchengenRules = true;

            Assert.True(GameSettingManager.SchengenRules);
            // The file appears under Application.persistentDataPath, not in the test folder.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "GameSetting.json")));
        }
    }

    /// <summary>
    /// An empty file and JSON cut off mid-value both count as damaged.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("{ \"autoSave\": tru")]
    public void DamagedSettingsFileIsReplacedWithDefaults(string content)
    {
        string path = Path.Combine(folder, "GameSetting.json");
        File.WriteAllText(path, content);

        GameSettingManager.LoadGameSettings(folder);

        Assert.True(GameSettingManager.gameSettingsFailed);
        // Defaults after a failed load: a 5-minute interval and a minor version of -1.
        Assert.Equal(5, GameSettingManager.AutoSaveIntervalMinutes);
        Assert.Equal(-1, GameSettingManager.MostRecentLaunchedMinorVersion);
        // The file on disk is overwritten with the defaults too, not just the values in memory.
        Assert.Equal(5, JsonUtility.FromJson<GameSetting>(File.ReadAllText(path)).autoSaveIntervalMinutes);
    }

    [Fact]
    public void EveryRebindableDefaultKeyCountsAsAssigned()
    {
        GameSettingManager.LoadGameSettings(folder);

        foreach (KeyCode key in new[] { KeyCode.A, KeyCode.R, KeyCode.Space, KeyCode.Z, KeyCode.X, KeyCode.P, KeyCode.PageDown })
        {
            Assert.True(GameSettingManager.IsKeyAssigned(key), key + " is bound by default");
        }
        // J has no default binding, so it must not count as assigned.
        Assert.False(GameSettingManager.IsKeyAssigned(KeyCode.J));
    }
}
