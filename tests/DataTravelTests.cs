using System;
using System.IO;
using UnityEngine;
using Xunit;

// The travel data loads once per process: every test shares the small world TestSetup loads.
public class DataTravelTests : IDisposable
{
    private readonly bool oldSchengen;

    public DataTravelTests()
    {
        EngineLoop.Reset();
        oldSchengen = GameSettingManager.SchengenRules;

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
