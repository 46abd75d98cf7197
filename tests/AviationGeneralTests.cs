using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Steamworks;
using UnityEngine;
using Xunit;

// General aviation: the traffic controller generates a GA flight to a free GA stand while the
// airport is open, its aircraft lands, parks for its parking time and leaves; helicopters only
// come with the helicopter add-on. Built on the aircraft flow world and its placed stand.
public class AviationGeneralTests : IDisposable
{
    private static readonly uint HelicopterDlc = (uint)typeof(DLCManager).GetField("HelicopterDLCAppID", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();

    private readonly BoardingDeboardTests deboard;
    private readonly AircraftFlowTests flow;
    private readonly AirTrafficController atc;

    public AviationGeneralTests()
    {
        // The player airport of the small travel world the routes are drawn from.
        using (new DataTravelTests()) { }
        // The flow world's jet, listed as a gigantic type: the size the small travel world has routes for.
        string types = Path.Combine(Path.GetTempPath(), "aviation-types-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(types);
        File.WriteAllText(Path.Combine(types, "Types.json"), "{\"array\":[{\"id\":\"SMALLJET\",\"size\":0}]}");
        CustomEnums.LoadAircraftTypes(types);
        Directory.Delete(types, true);
        deboard = new BoardingDeboardTests();
        flow = deboard.flow;
        atc = AirTrafficController.Instance;
        // The achievement manager lives on from the main menu.
        flow.world.Root.AddComponent(typeof(DataPlaceholderUI).Assembly.GetType("AchievementManager"));
        atc.aircraftPrefabs[0].GetComponent<AircraftController>().am.operatingType = Enums.FlightType.GeneralAviation;
    }

    public void Dispose()
    {
        SteamApps.SetDlcInstalledForTest(new AppId_t(HelicopterDlc), false);
        deboard.Dispose();
    }

    private StandModel GaStand()
    {
        StandModel stand = flow.Stand();
        stand.acceptGA = true;
        return stand;
    }

    private static string Trace(AircraftController aircraft)
    {
        return aircraft.am.AircraftAction + " at " + aircraft.Position + ": " + string.Join(" | ", aircraft.thoughts);
    }

    [Fact]
    public void AGeneratedGaFlightLandsParksForItsTimeAndLeaves()
    {
        // The stand as the game places it: its occupancy watch runs the turnaround and the GA hold.
        StandModel stand = deboard.PlacedStand();
        stand.acceptGA = true;
        RunwayModel runway = UnityEngine.Object.FindObjectOfType<RunwayModel>();
        runway.acceptGA = true;
        DateTime now = TimeController.Instance.GetCurrentContinuousTime();

        Assert.True(atc.TrySpawnGA(false));

        GeneralFlightModel flight = Assert.IsType<GeneralFlightModel>(atc.GetAllFlights().Single());
        Assert.Equal(Enums.FlightType.GeneralAviation, flight.flightType);
        Assert.Same(stand, flight.Stand);
        Assert.Equal(now.AddMinutes(10), flight.arrivalTimeDT);
        Assert.InRange(flight.TurnaroundTime.TotalMinutes, 60, 240);
        Assert.False(flight.cargoLoadingRequested || flight.cargoUnloadingRequested);
        AircraftController aircraft = flight.Aircraft;
        Assert.NotNull(aircraft);

        EngineLoop.FrameDelta = 1f / 3f;
        Assert.True(EngineLoop.RunUntil(() => aircraft.IsShutDown || flow.world.Errors.Count > 0, 3000), Trace(aircraft));
        flow.world.AssertNoErrors();
        Assert.Equal(1, runway.nbrOfLandings);
        Assert.True(Vector2.Distance(aircraft.Position, new Vector2(120, 30)) < 2f, Trace(aircraft));
        Assert.True(flight.turnaroundInProgress);

        // The stand holds it, charging parking by the quarter hour, until 30 minutes before departure.
        float funds = EconomyController.Instance.economyData.funds;
        EngineLoop.RunFrames(120);
        Assert.True(stand.gaIsParked && EconomyController.Instance.economyData.funds > funds);
        DateTime release = flight.departureTimeDT.AddMinutes(-29);
        TimeController.Instance.ForceSetWorldTime(release.Year, release.Month, release.Day, release.Hour, release.Minute, 0);
        Assert.True(EngineLoop.RunUntil(() => !stand.gaIsParked, 5));
        Assert.True(EngineLoop.RunUntil(() => aircraft == null || flow.world.Errors.Count > 0, 3000), aircraft != null ? Trace(aircraft) : "");
        flow.world.AssertNoErrors();
        Assert.Equal(1, runway.nbrOfTakeoffs);
        Assert.Equal(1, AirportController.Instance.AirportData.nbrProcessedGAFlights);
        Assert.False(stand.IsHandlingFlight);
    }

    [Fact]
    public void GaFlightsAreGeneratedOnlyWhileTheAirportIsOpen()
    {
        flow.Runway();
        GaStand();
        atc.gaSpawnProbability = 1f;
        AirportController.Instance.AirportData.airportStatus = false;
        Time.timeScale = 10f;   // a draw every 18 frames

        // Half of the draws ask for a helicopter, which this world has none of.
        EngineLoop.RunFrames(300);
        Assert.Empty(atc.GetAllFlights());

        AirportController.Instance.AirportData.airportStatus = true;
        Assert.True(EngineLoop.RunUntil(() => atc.GetAllFlights().Length > 0, 3000));
        Assert.IsType<GeneralFlightModel>(Assert.Single(atc.GetAllFlights()));
    }

    [Fact]
    public void GaFlightsNeedARunwayAndAFreeStandThatTakesGa()
    {
        StandModel stand = flow.Stand();
        Assert.False(atc.TrySpawnGA(false));     // no runway
        flow.Runway();
        Assert.False(atc.TrySpawnGA(false));     // the stand takes no GA
        stand.acceptGA = true;
        Assert.True(atc.TrySpawnGA(false));
        Assert.False(atc.TrySpawnGA(false));     // the stand is taken now
        Assert.Single(atc.GetAllFlights());
    }

    [Fact]
    public void HelicopterFlightsAreNotGeneratedWithoutTheAddOn()
    {
        // A helipad and a GA helicopter type: helicopters need no runway.
        atc.aircraftPrefabs[0].GetComponent<AircraftController>().am.isHelicopter = true;
        StandModel helipad = GaStand();
        helipad.acceptHelicopter = true;

        Assert.False(atc.TrySpawnGA(true));
        // The store reports the add-on installed, but with no store client it stays not owned.
        SteamApps.SetDlcInstalledForTest(new AppId_t(HelicopterDlc), true);
        Assert.False(atc.TrySpawnGA(true));
        Assert.Empty(atc.GetAllFlights());
    }

    // A hangar as the building controller keeps it (inactive: no art to wake), its taxiway
    // connector on the node at the given place.
    private static HangarController Hangar(Enums.ThreeStepScale size, Vector2 connector)
    {
        GameObject go = new GameObject("Hangar");
        go.SetActive(false);
        go.transform.position = connector;
        VehicleWorld.Child(go, "TaxiwayConnector");
        HangarController hangar = go.AddComponent<HangarController>();
        hangar.reference = new Reference();
        hangar.structureType = Enums.StructureType.AircraftHangar;
        hangar.objectSize = size;
        hangar.isBuilt = hangar.isActivated = true;
        hangar.acceptGA = true;
        hangar.Condition = hangar.Cleanliness = 1f;
        hangar.parkingSpaces = VehicleWorld.Spaces(0);
        VehicleWorld.SetField(hangar, "middlePosition", VehicleWorld.Child(go, "MiddlePosition").transform);
        VehicleWorld.SetField(hangar, "hangarAudio", VehicleWorld.Child(go, "Audio").AddComponent<AudioSource>());
        BuildingController.Instance.AddToObjectsList(hangar);
        return hangar;
    }

    [Fact]
    public void OnlySmallHangarsThatReachARunwayTakeGaAircraft()
    {
        RunwayModel runway = flow.Runway();
        runway.acceptGA = true;
        HangarController small = Hangar(Enums.ThreeStepScale.Small, new Vector2(140, 12));
        HangarController medium = Hangar(Enums.ThreeStepScale.Medium, new Vector2(140, 16));
        HangarController offField = Hangar(Enums.ThreeStepScale.Small, new Vector2(300, 300));
        Singleton<TaxiwayController>.Instance.UpdateAllTaxiwayNodes();
        // The runway takes medium aircraft too; this finds its hangars again.
        runway.ChangeAcceptedAircraftType(Enums.ThreeStepScale.Medium, true);

        Assert.Equal(new[] { small }, atc.GetAvailableHangars(Enums.ThreeStepScale.Small, Enums.FlightType.GeneralAviation, Vector3.zero, "", "a"));
        Assert.Empty(atc.GetAvailableHangars(Enums.ThreeStepScale.Medium, Enums.FlightType.GeneralAviation, Vector3.zero, "", "a"));
        Assert.Equal(new[] { medium }, atc.GetAvailableHangars(Enums.ThreeStepScale.Medium, Enums.FlightType.Commercial, Vector3.zero, "", "a"));

        small.Occupy("a");
        Assert.True(small.IsOccupied("b"));
        Assert.False(small.IsOccupied("a"));
        small.Unoccupy("b");
        Assert.True(small.IsOccupied("b"));
        small.Unoccupy("a");
        Assert.False(small.IsOccupied("b"));
    }

    [Fact]
    public void AHangarRepairsTheAircraftParkedInItAndReleasesIt()
    {
        RunwayModel runway = flow.Runway();
        runway.acceptGA = true;
        GaStand();
        Singleton<TaxiwayController>.Instance.UpdateAllTaxiwayNodes();
        Assert.True(atc.TrySpawnGA(false));
        AircraftController aircraft = atc.GetAllFlights()[0].Aircraft;
        EngineLoop.FrameDelta = 1f / 3f;
        Assert.True(EngineLoop.RunUntil(() => aircraft.IsShutDown || flow.world.Errors.Count > 0, 3000), Trace(aircraft));
        EngineLoop.RunFrames(12);   // the engines wind down

        // A small hangar around the parked aircraft takes it in, damaged.
        HangarController hangar = Hangar(Enums.ThreeStepScale.Small, aircraft.Position);
        hangar.Occupy(aircraft.ReferenceID);
        TimeController.Instance.Subscribe(hangar);
        aircraft.OperationCondition = 0.9f;
        float funds = EconomyController.Instance.economyData.funds;

        Time.timeScale = 7f;   // about a game minute a frame
        Assert.True(EngineLoop.RunUntil(() => aircraft.am.AircraftAction != Enums.AircraftAction.ShutDown || flow.world.Errors.Count > 0, 120));
        flow.world.AssertNoErrors();
        Assert.Equal(Enums.AircraftAction.StartUpHangar, aircraft.am.AircraftAction);
        Assert.Equal(1f, aircraft.OperationCondition, 3);
        Assert.True(EconomyController.Instance.economyData.funds > funds);
    }
}
