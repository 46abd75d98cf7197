/*
 * Checks the travel data against the shared world: the player's airport resolves to its country
 * and city, a generated route has the expected endpoints and distance, and the domestic airport
 * count changes with the Schengen setting. The constructor resets the engine loop, saves the
 * Schengen static, starts time and sets a player profile. Dispose restores the static and resets
 * again, so each test starts from the same global state.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The travel data loads once per process: every test shares the shipped world TestSetup loads.
public class DataTravelTests : IDisposable
{
    private readonly bool oldSchengen;

    public DataTravelTests()
    {
        EngineLoop.Reset();
        // DomesticAirportsFollowTheSchengenSetting changes this static. Dispose writes the saved
        // value back so later tests in the process see what was there before.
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
        Assert.Equal("Lund", player.city.cityName);
        Assert.Equal("Kestrel Bay International", TravelController.GetAirportById(102).airportName);

        PeopleWorld.Add<AirportController>();
        Route route = TravelController.GenerateRoute(690f, Enums.GenericSize.Gigantic, Enums.ThreeStepScale.Large);

        Assert.Equal(102, route.fromAirport);
        Assert.Equal(1, route.toAirport);
        Assert.InRange(route.routeDistance, 660f, 690f);
        // The distance recomputed from the route has to match the stored routeDistance to one
        // decimal place.
        Assert.Equal(route.routeDistance, TravelController.GetRouteDistance(route), 1);
    }

    [Fact]
    public void DomesticAirportsFollowTheSchengenSetting()
    {
        Country sweden = TravelController.GetCountryByName("Sweden");

        GameSettingManager.SchengenRules = true;
        TravelController.GenerateDomesticAirports();
        Assert.Equal(5, TravelController.GetNbrDomesticAirportsInCountry(sweden));
        Assert.InRange(TravelController.GetClosestDomesticAirport(out string closest), 3, 7);
        Assert.Equal("Lund International", closest);

        GameSettingManager.SchengenRules = false;
        // The domestic list is not regenerated after the switch, yet the expected count drops from
        // 5 to 4, so the test expects each query to read the current setting.
        Assert.Equal(4, TravelController.GetNbrDomesticAirportsInCountry(sweden));
        Assert.False(TravelController.IsDomesticAirport(TravelController.GetAirportById(103), GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport));
    }
}
