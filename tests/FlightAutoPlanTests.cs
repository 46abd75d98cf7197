using System;
using System.IO;
using UnityEngine;
using Xunit;

// An airline's new series of flights goes to the auto planner when the airport has it switched on.
public class FlightAutoPlanTests : IDisposable
{
    private readonly BuildingController buildings;
    private readonly AirportController airport;
    private readonly AirlineModel airline;

    public FlightAutoPlanTests()
    {
        GameSettingManager.GameSettings = new GameSetting();
        // Routes need the travel world, which loads once per process: use the same small world.
        using (new DataTravelTests()) { }
        string types = Path.Combine(Path.GetTempPath(), "autoplan-types-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(types);
        // Listed as a gigantic type, the size the small travel world has routes for, but flown as a
        // medium aircraft parked on a large stand that takes medium ones (no runway path needed).
        File.WriteAllText(Path.Combine(types, "Types.json"), "{\"array\":[{\"id\":\"PLANJET\",\"size\":0}]}");
        CustomEnums.LoadAircraftTypes(types);
        Directory.Delete(types, true);

        EngineLoop.Reset();
        new GameObject("Time").AddComponent<TimeController>().InitializeTime();
        new GameObject("Connections").AddComponent<ConnectionManager>();
        buildings = new GameObject("Buildings").AddComponent<BuildingController>();
        airport = new GameObject("Airport").AddComponent<AirportController>();
        airport.AirportData.enableAutoPlanner = true;
        new GameObject("Business").AddComponent<BusinessController>();
        new GameObject("Jobs").AddComponent<JobTaskController>().InitializeJobTaskController();
        GameObject prefab = new GameObject("PLANJET");
        prefab.SetActive(false);
        prefab.AddComponent<AircraftController>().am = new AircraftModel { aircraftType = "PLANJET", weightClass = Enums.ThreeStepScale.Medium, maxPax = 200, seatRows = 10, rangeKM = 1000 };
        new GameObject("ATC").AddComponent<AirTrafficController>().aircraftPrefabs = new[] { prefab };
        new GameObject("Planner").AddComponent<AutoPlannerSystem>().Initialize();
        GameObject tower = new GameObject("Tower");
        tower.SetActive(false);
        PlaceableStructure atcTower = tower.AddComponent<PlaceableStructure>();
        atcTower.reference = new Reference();
        atcTower.isBuilt = atcTower.isActivated = true;
        atcTower.structureType = Enums.StructureType.ATCTower;
        buildings.AddToObjectsList(atcTower);
        airline = new AirlineModel(new Airline { name = "Plan Air", flightPrefix = "pa", fleet = new[] { "PLANJET" }, fleetCount = new[] { 1 } });
    }

    public void Dispose()
    {
        AutoPlannerSystem.smallBlocked = AutoPlannerSystem.mediumBlocked = AutoPlannerSystem.largeBlocked = false;
        GameSettingManager.GameSettings = null;
        EngineLoop.Reset();
    }

    // Builds a large stand, then signs the airline and lets the hours pass until it has created
    // a series of flights, all handed to the planner.
    private CommercialFlightModel[] GenerateSeries(bool autoPlan, out StandModel stand)
    {
        GameObject go = new GameObject("Stand");
        go.SetActive(false);
        stand = go.AddComponent<StandModel>();
        stand.reference = new Reference();
        stand.isBuilt = stand.isActivated = true;
        stand.structureType = Enums.StructureType.AircraftStand;
        stand.objectSize = Enums.ThreeStepScale.Large;
        stand.acceptMediumOnLarge = true;
        stand.isTaxiwayConnected = stand.isSecurityCheckpointConnected = stand.isBoardingDeskConnected = stand.acceptNightFlights = true;
        stand.boardingDeskReferenceIDs = new System.Collections.Generic.List<string>();
        stand.autoPlan = autoPlan;
        buildings.AddToObjectsList(stand);
        airport.hasLargeStand = true;   // as the airport's facility scan finds it
        airport.largeStandCount = 1;

        airline.AcceptContract();
        for (int hour = 0; hour < 500 && airline.flightListObjects.Count == 0; hour++)
            SingletonNonDestroy<BusinessController>.Instance.GenerateNewFlights();
        Assert.NotEmpty(airline.flightListObjects);
        Assert.All(airline.flightListObjects, flight => Assert.True(flight.BeingAutoPlanned));
        // Signing may already have created two series; the first one is looked at.
        return airline.flightListObjects.GetRange(0, airline.flightListObjects[0].numberOfFlightsInSerie).ToArray();
    }

    [Fact]
    public void NewSeriesIsPlannedOntoTheAutoPlanStandOnConsecutiveDays()
    {
        CommercialFlightModel[] series = GenerateSeries(true, out StandModel stand);

        Assert.True(EngineLoop.RunUntil(() => Array.TrueForAll(series, flight => flight.isAllocated), 20));
        for (int i = 0; i < series.Length; i++)
        {
            Assert.Same(stand, series[i].Stand);
            Assert.False(series[i].BeingAutoPlanned);
            Assert.Equal(series[0].arrivalTimeDT.AddDays(i), series[i].arrivalTimeDT);
        }
        Assert.True(series[0].arrivalTimeDT >= Singleton<TimeController>.Instance.GetCurrentContinuousTime().AddHours(23));
    }

    [Fact]
    public void StandTakenOutOfAutoPlanningLeavesTheSeriesToThePlayer()
    {
        CommercialFlightModel[] series = GenerateSeries(false, out _);

        EngineLoop.RunFrames(5);

        Assert.All(series, flight => Assert.False(flight.isAllocated || flight.BeingAutoPlanned));
        Assert.True(AutoPlannerSystem.mediumBlocked);
    }
}
