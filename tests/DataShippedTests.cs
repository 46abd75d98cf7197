/*
 * Runs the game's own loaders against the data files copied beside the build. It covers new-game
 * business offers, flight generation for the shipped airline, taking a loan through a hand-built
 * loans panel, and choosing the shipped climate station. The constructor points UNITY_ROOT at the
 * build folder and resets the engine loop. Dispose restores the root, turns the UI flag back on
 * and resets the loop again.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The data files shipped in src/Data, copied beside the build, read through the game's own loaders.
public class DataShippedTests : IDisposable
{
    private readonly string oldRoot = Environment.GetEnvironmentVariable("UNITY_ROOT");

    public DataShippedTests()
    {
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("UNITY_ROOT", AppContext.BaseDirectory);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("UNITY_ROOT", oldRoot);
        UIController.showUI = true;
        EngineLoop.Reset();
    }

    private static BusinessController NewGame()
    {
        // Businesses are loaded through the helper in PeopleBusinessTests and then initialized as
        // a new game would do.
        BusinessController businesses = PeopleBusinessTests.LoadBusinesses();
        businesses.Initialize();
        return businesses;
    }

    [Fact]
    public void ANewGameOffersEveryKindOfBusinessWithTheShippedAirlineAndBank()
    {
        BusinessModel[] offers = NewGame().GetArrayOfAllBusinesses();

        // The offers cover seven distinct business types.
        Assert.Equal(7, offers.Select(b => b.businessType).Distinct().Count());
        Assert.Contains(offers, b => b is AirlineModel && b.businessName == "Alpha Air");
        Assert.Contains(offers, b => b is BankModel && b.businessName == "Plain Bank");
    }

    [Fact]
    public void TheSignedShippedAirlineFliesEachStandSizeOnRoutesToShippedAirports()
    {
        BusinessController businesses = NewGame();
        // Aircraft types are loaded from the shipped CustomEnums folder so the three type names
        // resolve.
        CustomEnums.LoadAircraftTypes(Application.dataPath + "/DataFiles/CustomEnums/AircraftTypes");
        AirportController airport = AirportController.Instance;
        // One stand of each size is opened so any stand size can be chosen.
        airport.hasSmallCommercialStand = airport.hasMediumStand = airport.hasLargeStand = true;
        airport.smallStandCount = airport.mediumStandCount = airport.largeStandCount = 1;
        // The scene's aircraft prefabs, one of each shipped type, smallest first.
        string[] types = { "SMALLJET", "MEDIUMJET", "LARGEJET" };
        PeopleWorld.Add<AirTrafficController>().aircraftPrefabs = types.Select((type, size) =>
        {
            GameObject prefab = new GameObject(type);
            prefab.SetActive(false);
            // The prefab's index becomes its weight class, so SMALLJET is 0, MEDIUMJET is 1 and
            // LARGEJET is 2. Each prefab is inactive.
            prefab.AddComponent<AircraftController>().am = new AircraftModel { aircraftType = type, weightClass = (Enums.ThreeStepScale)size, rangeKM = 2000, maxPax = 60, seatRows = 4 };
            return prefab;
        }).ToArray();
        // Single fails unless exactly one airline is shipped.
        AirlineModel airline = businesses.GetListOfAllBusinessesByType<AirlineModel>().Single();

        businesses.AcceptContract(airline.referenceID);
        // Each hourly try passes a one-in-three roll and picks a stand size at random.
        for (int i = 0; i < 500 && airline.flightListObjects.Select(f => f.aircraftTypeString).Distinct().Count() < 3; i++)
            businesses.GenerateNewFlights();

        Assert.Equal(types.OrderBy(t => t), airline.flightListObjects.Select(f => f.aircraftTypeString).Distinct().OrderBy(t => t));
        // Every generated flight departs from an airport that TravelController can find.
        Assert.All(airline.flightListObjects, f => Assert.NotNull(TravelController.GetAirportById(f.arrivalRoute.fromAirport)));
    }

    [Fact]
    public void ALoanFromTheShippedBankIsTakenFromTheLoansPanelShowingItsStarsAndRaisingTheFunds()
    {
        BankModel bank = NewGame().GetListOfAllBusinessesByType<BankModel>().Single();
        // Funds start at 1000 so the loan's increase can be checked exactly.
        EconomyController economy = PeopleWorld.Economy(1000f);
        // The loans panel of the economy screen, its rows built from a row prefab with the texts, logo, stars and button a row looks up.
        Transform panel = new GameObject("LoansPanel").transform, list = UiWorld.Child<Transform>(panel, "LoansList"), row = new GameObject("LoanContainer").transform;
        UiWorld.Child<TextMeshProUGUI>(panel, "ConnectionDisplay/Text");
        // These are the eight information texts a loan row looks up under
        // LoanInformationContainer.
        foreach (string text in "AmountText AmountValueText PaymentDaysLeftText PaymentDaysLeftValueText InterestPercentageValueText PaymentPlanValueText DailyCostValueText TotalCostValueText".Split(' '))
            UiWorld.Child<TextMeshProUGUI>(row, "LoanDisplay/LoanInformationContainer/" + text);
        UiWorld.Child<TextMeshProUGUI>(row, "LoanDisplay/BankNameText");
        UiWorld.Child<Image>(row, "BankLogo");
        UiWorld.Child<StarRatingUI>(row, "Stars").fadedColor = Color.gray;
        // Five star images, Star0 to Star4, sit under Stars/Stars.
        for (int i = 0; i < 5; i++)
            UiWorld.Child<Image>(row, "Stars/Stars/Star" + i);
        UiWorld.Child<TextMeshProUGUI>(UiWorld.Button(row, "LoanInteractionButton").transform, "Text");
        LoansPanelUI loans = panel.gameObject.AddComponent<LoansPanelUI>();
        // The row itself becomes the prefab once LoanContainerUI is added to it.
        loans.loanContainerPrefab = row.gameObject.AddComponent<LoanContainerUI>().gameObject;
        loans.InitializePanel();

        // Opened as the economy screen's loans tab does; the list shows once the connection text has run.
        loans.isDisplayed = true;
        loans.LoadPanel();
        // Up to 600 loop steps are allowed for the list to become active.
        Assert.True(EngineLoop.RunUntil(() => list.gameObject.activeSelf, 600));
        // The first row built in the list is the shipped bank's offer.
        row = list.GetChild(0);
        UiWorld.Click(row.Find("LoanInteractionButton").GetComponent<Button>());

        Assert.True(bank.isActive);
        Assert.InRange(bank.amount, 100000f, 300000f);
        // Funds rise by exactly the loan amount: 1000 + amount.
        Assert.Equal(1000f + bank.amount, economy.economyData.funds);
        // A small bank: the last of the five stars filled.
        Color[] stars = row.Find("Stars/Stars").GetComponentsInChildren<Image>().Select(star => star.color).ToArray();
        Assert.Equal(new[] { Color.gray, Color.gray, Color.gray, Color.gray }, stars.Take(4));
        Assert.NotEqual(Color.gray, stars[4]);
    }

    [Fact]
    public void TheGameWorldLoadsTheShippedClimateStationNearestThePlayerAirport()
    {
        PeopleWorld.Time();
        PeopleWorld.AddWith<DataPlaceholderPerson>(PeopleWorld.FillArrays);
        WeatherController weather = SimWorld.Weather();

        weather.InitializeGameWorldClimate();

        // Southvale is the shipped station nearest the player airport set up by PeopleWorld.
        Assert.Equal("Southvale", weather.WeatherStation.stationName);
        Assert.Equal(Enums.Climate.Temperate, weather.Climate);
        // January is colder than July.
        Assert.True(weather.WeatherStation.GetAtmosphere(0, 12, Enums.WeatherCondition.Average).x < weather.WeatherStation.GetAtmosphere(6, 12, Enums.WeatherCondition.Average).x);
    }
}
