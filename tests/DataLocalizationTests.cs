/*
 * Writes an English file with three keys and a Swedish file with one key, then checks loading,
 * variable filling, fallback to the default language and the languageError flag. Dispose reloads
 * English so later tests see the default texts.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class DataLocalizationTests : IDisposable
{
    private readonly DataRoot data = new DataRoot("data-loc");

    public DataLocalizationTests()
    {
        // English is the complete set of keys. Swedish has only hud.day, so it is missing hud.quit
        // and the security-officer key.
        DataRoot.Write(data.Root + "/Data/DataFiles/Languages/en.json",
            "{\"hud.day\": \"Day {0}, year {1}\", \"generic.key.security-officer\": \"Security Officer\", \"hud.quit\": \"Quit\"}");
        File.WriteAllText(data.Root + "/Data/DataFiles/Languages/sv.json", "{\"hud.day\": \"Dag {0}, år {1}\"}");
    }

    public void Dispose()
    {
        data.Dispose();
        LocalizationManager.LoadLocalizedText("en", false);
    }

    [Fact]
    public void TextsLoadAndAKeyResolvesWithItsVariablesFilled()
    {
        LocalizationManager.LoadLocalizedText("en", true);

        Assert.False(LocalizationManager.languageError);
        Assert.Equal("Day 3, year 2", LocalizationManager.GetLocalizedValueVariables("hud.day", 3, 2));
        // The enum extension with true returns the translated text, while the manager's
        // GetGenericKeyFromEnum returns the raw key.
        Assert.Equal("Security Officer", Enums.EmployeeType.SecurityOfficer.GetGenericKeyFromEnum(true));
        Assert.Equal("generic.key.security-officer", LocalizationManager.GetGenericKeyFromEnum(Enums.EmployeeType.SecurityOfficer));
        // An unknown key comes back unchanged.
        Assert.Equal("no.such.key", LocalizationManager.GetLocalizedValue("no.such.key"));
    }

    [Fact]
    public void AnotherLanguageTakesItsMissingKeysFromTheDefaultOne()
    {
        // With true, keys missing from Swedish are filled from English, and languageError is set.
        LocalizationManager.LoadLocalizedText("sv", true);

        Assert.Equal("Dag 1, år 4", LocalizationManager.GetLocalizedValueVariables("hud.day", 1, 4));
        Assert.Equal("Quit", LocalizationManager.GetLocalizedValue("hud.quit"));
        Assert.True(LocalizationManager.languageError);

        // With false, the missing key resolves to itself and no error is flagged.
        LocalizationManager.LoadLocalizedText("sv", false);
        Assert.Equal("hud.quit", LocalizationManager.GetLocalizedValue("hud.quit"));
        Assert.False(LocalizationManager.languageError);
    }

    [Fact]
    public void AnUnreadableLanguageFallsBackToTheDefaultAndIsReported()
    {
        // The German file exists but is not valid JSON.
        File.WriteAllText(data.Root + "/Data/DataFiles/Languages/de.json", "{ not json");

        // Even with false, an unreadable file falls back to English and sets languageError.
        LocalizationManager.LoadLocalizedText("de", false);
        Assert.True(LocalizationManager.languageError);
        Assert.Equal("Quit", LocalizationManager.GetLocalizedValue("hud.quit"));

        // A language that has no file at all falls back in the same way.
        LocalizationManager.LoadLocalizedText("fr", false);
        Assert.True(LocalizationManager.languageError);
        Assert.Equal("Day 5, year 1", LocalizationManager.GetLocalizedValueVariables("hud.day", 5, 1));
    }
}
