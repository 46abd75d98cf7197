using System;
using System.IO;
using UnityEngine;
using Xunit;

public class DataGameDataTests : IDisposable
{
    private readonly DataRoot data = new DataRoot("data-game");

    public void Dispose()
    {
        data.Dispose();
    }

    private void Write(string relativePath, string json)
    {
        DataRoot.Write(Path.Combine(data.Root, "Data", relativePath), json);
    }

    [Fact]
    public void NamesFranchiseAndAircraftTypesLoadForTheGame()
    {
        Write("Resources/GameData/JSON/PersonNames.json", "{\"array\":[{\"firstName\":\"Erik\",\"gender\":2,\"lastName\":\"Svensson\",\"countryCode\":\"SE\"},"
            + "{\"firstName\":\"Anna\",\"gender\":1,\"lastName\":\"Berg\",\"countryCode\":\"SE\"}]}");
        Write("Resources/GameData/JSON/UniqueNames.json", "{\"array\":[{\"firstName\":\"Erik\",\"gender\":2,\"lastName\":\"Berg\",\"countryCode\":\"SE\"}]}");
        Write("DataFiles/CustomEnums/FranchiseTypes/base.json", "{\"array\":[\"DataCoffee\",\"DataBurgers\"]}");
        Write("DataFiles/CustomEnums/FranchiseTypes/mod.json", "{\"array\":[\"DataCoffee\",\"DataBooks\"]}");
        Write("DataFiles/CustomEnums/AircraftTypes/types.json", "{\"array\":[{\"id\":\"DataJet\",\"size\":3}]}");
        bool threading = GameSettingManager.GameSettings.disableThreading;
        GameSettingManager.GameSettings.disableThreading = true;

        GameDataController.InitializeGameDataController();
        GameSettingManager.GameSettings.disableThreading = threading;

        Assert.True(GameDataController.HasLoadedGameData);
        PersonName person = GameDataController.GetRandomPersonByGender(Enums.Gender.Male);
        Assert.Equal(("Erik", "SE"), (person.firstName, person.countryCode));
        Assert.Contains(person.lastName, new[] { "Svensson", "Berg" });
        Assert.Single(CustomEnums.GetFranchiseArray(), "DataCoffee");
        Assert.Equal("DataBooks", CustomEnums.FranchiseType("DataBooks"));
        Assert.Equal("", CustomEnums.FranchiseType("databooks"));
        Assert.True(CustomEnums.TryGetAircraftType("DataJet", out AircraftType jet));
        Assert.Equal(Enums.ThreeStepScale.Medium, jet.Size);
    }
}
