/*
 * Tests commercial flight handling inside a small scene that the constructor builds for each test:
 * time, buildings, the airport with its auto planner switched on, businesses, jobs, air traffic
 * with two aircraft prefabs, and one airline. Each test registers stands and flights through
 * shared helpers. The tests then check allocation and turnaround arithmetic, auto-planner
 * placement driven by the engine loop, add-on aircraft ownership, boarding desk choice, sorting in
 * the flight process panel, and the stand panel's airline list. Dispose resets the static state a
 * test can change: the installed-DLC flag, the planner's blocked flags, the game settings and the
 * engine loop.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FlightPlanningTests : IDisposable
{
    /// <summary>
    /// Reads the private constant through reflection, so the add-on test can mark exactly that
    /// add-on as installed without repeating its app ID.
    /// </summary>
    private static readonly uint HelicopterDlc = (uint)typeof(DLCManager).GetField("HelicopterDLCAppID", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();

    private readonly TimeController time;
    private readonly BuildingController buildings;
    private readonly AirTrafficController atc;
    private readonly AirlineModel airline;

    public FlightPlanningTests()
    {
        // Starts from a reset engine loop, and Dispose resets it again when the test ends.
        EngineLoop.Reset();
        GameSettingManager.GameSettings = new GameSetting();
        time = new GameObject("Time").AddComponent<TimeController>();
        time.InitializeTime();
        new GameObject("Connections").AddComponent<ConnectionManager>();
        buildings = new GameObject("Buildings").AddComponent<BuildingController>();
        new GameObject("Airport").AddComponent<AirportController>().AirportData.enableAutoPlanner = true;
        new GameObject("Business").AddComponent<BusinessController>();
        new GameObject("Jobs").AddComponent<JobTaskController>().InitializeJobTaskController();
        atc = new GameObject("ATC").AddComponent<AirTrafficController>();
        // A medium A320, which the airline's fleet uses, and a small helicopter H135, which the
        // add-on ownership test asks about.
        atc.aircraftPrefabs = new[] { Prefab("A320", Enums.ThreeStepScale.Medium, false), Prefab("H135", Enums.ThreeStepScale.Small, true) };
        // The prefix is lower case, yet the first test expects departure numbers to start with
        // "TA".
        airline = new AirlineModel(new Airline { name = "Test Air", flightPrefix = "ta", fleet = new[] { "A320" }, fleetCount = new[] { 1 } });
        Register<PlaceableStructure>(tower => tower.structureType = Enums.StructureType.ATCTower);
    }

    public void Dispose()
    {
        SteamApps.SetDlcInstalledForTest(new AppId_t(HelicopterDlc), false);
        // These blocked flags are static and outlive the test instance; after a failed medium
        // request, mediumBlocked stays true and would make later medium requests fail at once.
        AutoPlannerSystem.smallBlocked = AutoPlannerSystem.mediumBlocked = AutoPlannerSystem.largeBlocked = false;
        GameSettingManager.GameSettings = null;
        EngineLoop.Reset();
    }

    private static GameObject Prefab(string type, Enums.ThreeStepScale size, bool helicopter)
    {
        GameObject go = new GameObject(type);
        // Deactivating the object before AddComponent holds back Unity's Awake and OnEnable on the
        // new component, so the prefab stays inert.
        go.SetActive(false);
        go.AddComponent<AircraftController>().am = new AircraftModel { aircraftType = type, weightClass = size, isHelicopter = helicopter, maxPax = 120, seatRows = 6 };
        return go;
    }

    // Placed objects as the building controller keeps them (kept inactive: no art to wake up).
    private T Register<T>(Action<T> setUp) where T : PlaceableObject
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T plo = go.AddComponent<T>();
        plo.reference = new Reference();
        plo.isBuilt = true;
        plo.isActivated = true;
        // The callback runs after the built and activated defaults, so it can override them, as
        // the closed boarding desk does with isActivated.
        setUp(plo);
        // The object is added only after set-up, so the controller receives it in its final state.
        buildings.AddToObjectsList(plo);
        return plo;
    }

    private StandModel Stand()
    {
        return Register<StandModel>(stand =>
        {
            stand.structureType = Enums.StructureType.AircraftStand;
            stand.objectSize = Enums.ThreeStepScale.Medium;
            stand.isTaxiwayConnected = stand.isSecurityCheckpointConnected = stand.isBoardingDeskConnected = true;
            stand.acceptNightFlights = true;
            // Starts empty so that a test can attach boarding desks later.
            stand.boardingDeskReferenceIDs = new System.Collections.Generic.List<string>();
        });
    }

    private CommercialFlightModel Flight()
    {
        CommercialFlightModel flight = new CommercialFlightModel(airline.referenceID, false, "A320", new Route(1, 1, 500f), new Route(1, 1, 500f));
        // Adding the flight to the controller's list lets its status, its stand bookings and its
        // lookup by reference find it.
        atc.AddToFlightList(flight);
        return flight;
    }

    private static void RequestPlanning(CommercialFlightModel flight, DateTime arrival)
    {
        // Each request gets a fresh planner, and Initialize must run before Request.
        AutoPlannerSystem planner = new GameObject("Planner").AddComponent<AutoPlannerSystem>();
        planner.Initialize();
        // Set before the request; both planner tests expect the flag to be false again afterwards,
        // whether or not a stand was found.
        flight.BeingAutoPlanned = true;
        // A 15-minute separator and a one-day planning window; the placement test checks its
        // result against that separator.
        planner.Request(new PlannerRequest { flightModel = flight, flightsInSerie = new[] { flight }, aircraftSize = flight.weightClass,
            requestedArrivalTime = arrival, maxDateForAutoPlan = arrival.AddDays(1), turnaroundTime = flight.TurnaroundTime,
            flightSeparator = 15, hasNightFlightUpgrade = true });
    }

    [Fact]
    public void CommercialFlightIsAllocatedToAStandAndKeepsItsTurnaround()
    {
        StandModel stand = Stand();
        CommercialFlightModel flight = Flight();
        Assert.StartsWith("TA", flight.departureFlightNbr);
        // Before allocation, a medium flight has the default two-hour turnaround.
        Assert.Equal(TimeSpan.FromHours(2), flight.TurnaroundTime);
        Assert.Equal(Enums.MessageSeverity.Medium, atc.GetFlightStatus(flight).statusSeverity);

        DateTime arrival = time.GetCurrentContinuousTime().AddDays(1);
        // Allocating with departure 150 minutes after arrival replaces the default, so the
        // turnaround becomes 150 minutes.
        flight.AllocateFlight(arrival, arrival.AddMinutes(150), stand);
        Assert.Same(stand, flight.Stand);
        Assert.True(atc.StandHasAllocatedFlights(stand.ReferenceID));
        Assert.Equal(TimeSpan.FromMinutes(150), flight.TurnaroundTime);
        Assert.Equal(Enums.MessageSeverity.Low, atc.GetFlightStatus(flight).statusSeverity);

        // Delaying arrival by 40 minutes moves departure by the same amount: 150 + 40 gives 190
        // minutes after the original arrival.
        flight.DelayArrival(TimeSpan.FromMinutes(40));
        Assert.Equal(arrival.AddMinutes(190), flight.departureTimeDT);
        // Arrival now sits at +40 minutes, and departure is set to +240, so the turnaround becomes
        // 240 − 40 = 200 minutes.
        flight.DelayDeparture(arrival.AddHours(4));
        Assert.Equal(TimeSpan.FromMinutes(200), flight.TurnaroundTime);

        // Cancelling the stand's flights marks this flight canceled, drops it from the
        // controller's list and frees the stand.
        atc.CancelFlightsOnStand(stand.ReferenceID);
        Assert.True(flight.isCanceled);
        Assert.Null(atc.GetFlightByReferenceID(flight.referenceID));
        Assert.False(atc.StandHasAllocatedFlights(stand.ReferenceID));
        // Large: 3 h, plus 30 min on a remote stand and 1 h for an emergency.
        Assert.Equal(TimeSpan.FromMinutes(270), AirTrafficController.GetTurnaroundTime(Enums.ThreeStepScale.Large, true, true));
    }

    [Fact]
    public void AddOnAircraftStayUnusableWithoutAStoreClient()
    {
        Assert.False(SteamManager.Initialized);
        // The A320 needs no add-on, so it counts as owned; the helicopter does not.
        Assert.True(AirTrafficController.OwnsDLCAircraft("A320"));
        Assert.False(AirTrafficController.OwnsDLCAircraft("H135"));

        // Marks the helicopter add-on as installed through Steamworks' test hook; Dispose clears
        // it again.
        SteamApps.SetDlcInstalledForTest(new AppId_t(HelicopterDlc), true);

        // Even with the add-on installed, ownership stays false, because no store client is
        // initialized.
        Assert.False(DLCManager.OwnsHelicopterDLC);
        Assert.False(AirTrafficController.OwnsDLCAircraft("H135"));
    }

    [Fact]
    public void AutoPlannerPlacesTheFlightAfterTheStandsBookedSlot()
    {
        StandModel stand = Stand();
        DateTime day = time.GetCurrentContinuousTime().Date.AddDays(1);
        // The only stand is booked from 10:00 to 12:00 tomorrow, so a request for 11:00 overlaps
        // that booking.
        Flight().AllocateFlight(day.AddHours(10), day.AddHours(12), stand);
        CommercialFlightModel flight = Flight();

        RequestPlanning(flight, day.AddHours(11));

        // Runs the engine loop until the planner allocates the flight, within a bound of 5.
        Assert.True(EngineLoop.RunUntil(() => flight.isAllocated, 5));
        Assert.Same(stand, flight.Stand);
        // The earliest slot is the booked departure plus the 15-minute separator, which gives
        // 12:15.
        Assert.True(flight.arrivalTimeDT >= day.AddHours(12).AddMinutes(15));
        Assert.Equal(TimeSpan.FromHours(2), flight.departureTimeDT - flight.arrivalTimeDT);
        Assert.False(flight.BeingAutoPlanned);
    }

    [Fact]
    public void AutoPlannerLeavesStandsOfOtherAirlinesAlone()
    {
        StandModel stand = Stand();
        // The only stand is reserved for an ID that no airline here has, so the planner finds
        // nowhere to put the flight.
        stand.acceptOnlyAirline = "another airline";
        CommercialFlightModel flight = Flight();

        RequestPlanning(flight, time.GetCurrentContinuousTime().AddDays(1));
        EngineLoop.RunFrames(3);

        Assert.False(flight.isAllocated);
        Assert.False(flight.BeingAutoPlanned);
        Assert.True(AutoPlannerSystem.mediumBlocked);   // later medium requests fail at once
    }

    [Fact]
    public void BoardingFallsBackToAnyDeskOfTheStand()
    {
        StandModel stand = Stand();
        // The callback overrides Register's default, so this desk belongs to the stand but is not
        // activated.
        BoardingDeskController closed = Register<BoardingDeskController>(desk => desk.isActivated = false);
        stand.boardingDeskReferenceIDs.Add(closed.ReferenceID);
        CommercialFlightModel flight = Flight();
        flight.AllocateFlight(time.GetCurrentContinuousTime().AddDays(1), time.GetCurrentContinuousTime().AddDays(1).AddHours(2), stand);

        // When no desk is operated, asking without fallback yields null; asking with fallback
        // returns the stand's only desk.
        Assert.Null(flight.GetRandomBoardingDesk(false));
        Assert.Same(closed, flight.GetRandomBoardingDesk(true));

        BoardingDeskController open = Register<BoardingDeskController>(desk => desk.isOperated = true);
        stand.boardingDeskReferenceIDs.Add(open.ReferenceID);
        // Five draws in a row all pick the operated desk, so the closed one is not chosen while an
        // operated desk exists.
        for (int i = 0; i < 5; i++)
            Assert.Same(open, flight.GetRandomBoardingDesk(true));
    }

    // A flight whose aircraft holds the given meals and waste (of 100 seats), being cleaned.
    private CommercialFlightModel ServicedFlight(int meals, int waste)
    {
        CommercialFlightModel flight = Flight();
        flight.currentTotalNbrOfDepartingPassengers = 100;
        GameObject go = new GameObject("Aircraft");
        go.SetActive(false);
        flight.Aircraft = go.AddComponent<AircraftController>();
        // This model replaces the prefab-free aircraft, with 200 seats and a serialized part.
        flight.Aircraft.am = new AircraftModel { maxPax = 200, modelSerialized = new AircraftModelSerialized() };
        flight.Aircraft.am.CurrentCateringMealsStored = meals;
        flight.Aircraft.am.CurrentWasteStored = waste;
        flight.cabinCleaningServiceInProgress = true;
        return flight;
    }

    [Theory]
    [InlineData("CateringStatus")]
    [InlineData("CleaningStatus")]
    [InlineData("NotificationStatus")]
    public void FlightProcessPanelSortsByTheServiceAndNotificationColumns(string column)
    {
        // The panel's UI data needs filled arrays and ten notification icon slots before
        // notifications can spawn.
        PeopleWorld.AddWith<DataPlaceholderUI>(ui =>
        {
            PeopleWorld.FillArrays(ui);
            ui.notificationTypeIcons = new Sprite[10];
        });
        PeopleWorld.AddWith<DataPlaceholderColors>(PeopleWorld.FillArrays);
        PeopleWorld.Add<NotificationController>().InitializeNotificationSystem();
        // Meals 60, 20, 40 of 100; cleaning done 90%, 30%, 60%; notifications 2, 0, 1.
        CommercialFlightModel most = ServicedFlight(60, 10), least = ServicedFlight(20, 70), middle = ServicedFlight(40, 40);
        // Two emergencies go to the "most" flight and one to the middle flight, giving the 2, 0, 1
        // notification counts.
        foreach (string text in new[] { "Fire on board", "Bird strike" })
            NotificationController.Instance.SpawnNotification(Enums.NotificationType.Emergency, Vector3.zero, false, most.ReferenceBytes, text, Enums.NotificationOnClickAction.None, true);
        NotificationController.Instance.SpawnNotification(Enums.NotificationType.Emergency, Vector3.zero, false, middle.ReferenceBytes, "Fire on board", Enums.NotificationOnClickAction.None, true);

        FlightProcessPanelUI panel = new GameObject("FlightProcessPanel").AddComponent<FlightProcessPanelUI>();
        // The column name from InlineData is parsed into the panel's private nested sorting enum.
        object sorting = Enum.Parse(typeof(FlightProcessPanelUI).GetNestedType("SortingOptions", BindingFlags.NonPublic), column);
        // With the third argument true, every column is expected to sort from lowest to highest,
        // so the least-served flight comes first.
        CommercialFlightModel[] sorted = (CommercialFlightModel[])typeof(FlightProcessPanelUI).GetMethod("SortList", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(panel, new object[] { new[] { most, least, middle }, sorting, true });

        Assert.Equal(new[] { least, middle, most }, sorted);
    }

    [Fact]
    public void AirlineListOfSeveralSelectedStandsOpensWithoutChangingTheirAirlines()
    {
        new GameObject("UI").AddComponent<DataPlaceholderUI>();
        new GameObject("Selection").AddComponent<SelectionController>();
        // An accepted contract is what puts the airline into the stand panel's list.
        BusinessController.Instance.AddToBusinessList(airline);
        airline.contract.isAccepted = true;
        StandModel shown = Stand();
        shown.acceptOnlyAirline = airline.referenceID;
        StandModel open = Stand();
        foreach (StandModel stand in new[] { shown, open })
        {
            // The stand's place and outline, which rebranding looks for logotypes within.
            stand.overlay = VehicleWorld.Child(stand.gameObject, "Overlay").AddComponent<OverlayHandler>();
            // Each stand gets a one-unit boundary, whose border is then wired from the child
            // objects it creates.
            VehicleWorld.Boundary(stand.gameObject, 1);
            stand.boundary = stand.transform.Find("Boundary").GetComponent<BoundaryHandler>();
            Transform border = stand.boundary.transform.Find("Border");
            stand.boundary.border = new Boundary(BoundaryHandler.BoundaryType.Border, border.GetChild(0), border.GetChild(1), border.gameObject);
        }
        // Both stands go into the controller's private multi-selection list, so the panel sees two
        // stands selected.
        List<IMultiSelectable> selected = (List<IMultiSelectable>)typeof(SelectionController)
            .GetField("multipleSelected", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SelectionController.Instance);
        selected.Add(shown);
        selected.Add(open);
        // The stand panel's airline list, as its set-up finds it.
        StandUI panel = new GameObject("StandPanel").AddComponent<StandUI>();
        TMP_Dropdown dropdown = UiWorld.Child<TMP_Dropdown>(panel.transform, "InteractionDisplay/AirlineDropdown");
        dropdown.captionText = UiWorld.Child<TextMeshProUGUI>(dropdown.transform, "Label");
        dropdown.captionImage = UiWorld.Child<Image>(dropdown.transform, "Logo");
        dropdown.itemImage = UiWorld.Child<Image>(dropdown.transform, "Template/Item/Logo");
        // The panel's private field is pointed at the dropdown built above.
        VehicleWorld.SetField(panel, "airlineDropdown", dropdown);
        panel.stand = shown;

        // Loading the list shows the shown stand's airline in the caption but writes nothing to
        // either stand; the open stand stays unreserved.
        SimWorld.Call(panel, "LoadAirlineDropdown");

        Assert.Equal(airline.businessName, dropdown.captionText.text);
        Assert.Equal(airline.referenceID, shown.acceptOnlyAirline);
        Assert.Equal("", open.acceptOnlyAirline);
        // Choosing "none" in the list still clears the airline of every selected stand.
        dropdown.value = 0;
        Assert.Equal("", shown.acceptOnlyAirline);
    }
}
