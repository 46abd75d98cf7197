/*
 * Loads the shipped name, franchise and aircraft-type data from the build folder with threading
 * disabled, and checks what each lookup returns. UNITY_ROOT is saved when the test class is
 * created and restored in Dispose.
 */
using System;
using UnityEngine;
using Xunit;

public class DataGameDataTests : IDisposable
{
    private readonly string oldRoot = Environment.GetEnvironmentVariable("UNITY_ROOT");

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_ROOT", oldRoot);
    }

    // The names and custom enums load once per process, whichever start comes first, so this reads
    // the files shipped beside the build as every start does.
    [Fact]
    public void NamesFranchiseAndAircraftTypesLoadForTheGame()
    {
        Environment.SetEnvironmentVariable("UNITY_ROOT", AppContext.BaseDirectory);
        bool threading = GameSettingManager.GameSettings.disableThreading;
        // Threading is switched off only around the initialize call. The previous setting is
        // restored straight after it.
        GameSettingManager.GameSettings.disableThreading = true;

        GameDataController.InitializeGameDataController();
        GameSettingManager.GameSettings.disableThreading = threading;

        Assert.True(GameDataController.HasLoadedGameData);
        PersonName person = GameDataController.GetRandomPersonByGender(Enums.Gender.Male);
        // The shipped names file yields this one person for a male lookup.
        Assert.Equal(("John", "Doe", "SE"), (person.firstName, person.lastName, person.countryCode));
        Assert.Single(CustomEnums.GetFranchiseArray(), "Cafe");
        Assert.Equal("Cafe", CustomEnums.FranchiseType("Cafe"));
        // Franchise lookup is case-sensitive. An unmatched name returns an empty string.
        Assert.Equal("", CustomEnums.FranchiseType("cafe"));
        Assert.True(CustomEnums.TryGetAircraftType("MEDIUMJET", out AircraftType jet));
        Assert.Equal(Enums.ThreeStepScale.Medium, jet.Size);
        Assert.True(CustomEnums.TryGetAircraftType("CONCORDE", out AircraftType concorde));
        Assert.Equal(Enums.ThreeStepScale.Large, concorde.Size);
    }
}
