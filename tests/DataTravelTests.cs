using System;
using System.IO;
using UnityEngine;
using Xunit;

// The travel data loads once per process, so every test here shares the one small world below.
public class DataTravelTests : IDisposable
{
    private readonly string oldRoot = Environment.GetEnvironmentVariable("UNITY_ROOT");
    private readonly bool oldSchengen;

    public DataTravelTests()
    {
        EngineLoop.Reset();
        oldSchengen = GameSettingManager.SchengenRules;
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
        Environment.SetEnvironmentVariable("UNITY_ROOT", root);
        bool threading = GameSettingManager.GameSettings.disableThreading;
        GameSettingManager.GameSettings.disableThreading = true;
        TravelController.InitializeTravelSystem();
        GameSettingManager.GameSettings.disableThreading = threading;
        Directory.Delete(root, true);

        new GameObject("Time").AddComponent<TimeController>().InitializeTime();
        GameDataController.SetPlayerSessionProfileData(new NewPlayerSessionProfileData
        {
            playerAirportLocation = new Vector2(55.70f, 13.19f), playerAirportName = "Lund Field", playerAirportIATACode = "lfx",
            playerAppearance = new PersonAppearance(), logoSettings = new LogoSettings()
        });
    }

    public void Dispose()
    {
        GameSettingManager.SchengenRules = oldSchengen;
        Environment.SetEnvironmentVariable("UNITY_ROOT", oldRoot);
        EngineLoop.Reset();
    }

    [Fact]
    public void AirportsLoadAndARouteIsGeneratedWithItsDistance()
    {
        Airport player = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport;
        Assert.Equal("Sweden", player.CountryName);
        Assert.Equal("Malmo", player.city.cityName);
        Assert.Equal("Copenhagen Airport", TravelController.GetAirportById(20).airportName);

        Route route = TravelController.GenerateRoute(1000f, Enums.GenericSize.Gigantic, Enums.ThreeStepScale.Large);

        Assert.Equal(2434, route.fromAirport);
        Assert.Equal(1, route.toAirport);
        Assert.InRange(route.routeDistance, 500f, 560f);
        Assert.Equal(route.routeDistance, TravelController.GetRouteDistance(route), 1);
    }

    [Fact]
    public void DomesticAirportsFollowTheSchengenSetting()
    {
        Country sweden = TravelController.GetCountryByName("Sweden");

        GameSettingManager.SchengenRules = true;
        TravelController.GenerateDomesticAirports();
        Assert.Equal(3, TravelController.GetNbrDomesticAirportsInCountry(sweden));
        Assert.InRange(TravelController.GetClosestDomesticAirport(out string closest), 15, 25);
        Assert.Equal("Malmo Airport", closest);

        GameSettingManager.SchengenRules = false;
        Assert.Equal(2, TravelController.GetNbrDomesticAirportsInCountry(sweden));
        Assert.False(TravelController.IsDomesticAirport(TravelController.GetAirportById(20), GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport));
    }
}
