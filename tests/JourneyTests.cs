using System;
using UnityEngine;
using Xunit;

// A departing passenger's own journey, run by the engine loop with the person systems of the scene:
// spawned by its flight, launched at the airport, its rights following the flight's check-in.
public class JourneyTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();
    private readonly bool autoSave = GameSettingManager.AutoSave;
    private readonly bool noThreads = GameSettingManager.GameSettings.disableThreading;

    public JourneyTests()
    {
        GameObject root = world.Root;
        root.AddComponent<ProgressionManager>().InitializeProgression();
        root.AddComponent<AirportRatingManager>().InitializeAirportRating();
        root.AddComponent<IncidentController>().InitializeIncidentSystem();
        root.AddComponent<JobTaskController>().InitializeJobTaskController();
        // The world notification marker: its sprite with the background behind it.
        GameObject marker = new GameObject("WorldNotification");
        marker.SetActive(false);
        marker.AddComponent<SpriteRenderer>();
        VehicleWorld.Child(marker, "Background").AddComponent<SpriteRenderer>();
        marker.AddComponent<WorldNotificationHandler>();
        DataPlaceholderUI.Instance.worldNoitificationContainerPrefab = marker;
        NotificationController.Instance.InitializeNotificationSystem();
        ObjectPoolController pools = root.AddComponent<ObjectPoolController>();
        PaxWorld.PassengerPrefab(pools);
        // No taxiways to validate; the connection checker's thread is not started.
        TaxiwayConnectionManager connections = root.AddComponent<TaxiwayConnectionManager>();
        connections.enabled = false;
        connections.hasCheckedConnections = connections.hasValidatedAll = true;
        DataPlaceholder.Instance.bagColors = new[] { Color.white };
        PaxWorld.ConnectionLines();
        GameObject bag = new GameObject("Bag");
        bag.AddComponent<BagController>();
        pools.assetPrefabs.bag = bag;
        PaxWorld.Selection(root);
        // The speech bubbles on screen are at their cap: none is shown.
        GameController.nbrOfShownSpeechBubbles = 50;
        GameSettingManager.GameSettings.disableThreading = true;
        GameSettingManager.AutoSave = false;
        root.AddComponent<PathRequestManagerPerson>().Initialize();
        root.AddComponent<PersonMoveDirectSystem>();
        root.AddComponent<PersonNeedUpdateSystem>();
        root.AddComponent<PersonPercieveTimeSystem>();
        root.AddComponent<PersonPercieveWorldSystem>();
    }

    public void Dispose()
    {
        GameController.nbrOfShownSpeechBubbles = 0;
        PersonNeedUpdateSystem.ToggleUpdateNeeds(false);
        // The person systems' lists are static: emptied as the game controller empties them.
        PersonNeedUpdateSystem.ClearSystem();
        PersonPercieveTimeSystem.ClearSystem();
        PersonPercieveWorldSystem.ClearSystem();
        SaveLoadGameDataController.loadComplete = false;
        GameSettingManager.GameSettings.disableThreading = noThreads;
        GameSettingManager.AutoSave = autoSave;
        EngineLoop.FrameDelta = 1f / 60f;
        world.Dispose();
    }

    private static string Trace(PassengerController p)
    {
        PassengerModel m = p.PassengerModel;
        return $"{m.currentActivity} at {p.Position}, occupied {m.isOccupied}, may check in {m.isAllowedToCheckIn}, checked in {m.isCheckedIn}, leaving {m.shouldLeaveAirport}";
    }

    // The departing passenger is made by its flight, is let in and starts to check in while the flight's
    // desk is open, and once check-in closes without it, is sent home with its rights revoked.
    [Fact]
    public void FlightSpawnsItsDepartingPassengerWhoIsSentHomeWhenCheckInClosesWithoutIt()
    {
        CheckInDeskController desk = PaxCheckInTests.AutomatedDesk(10);
        CommercialFlightModel flight = PaxWorld.Flight(1);
        // A medium airliner: check-in opens 3 hours before arrival and lasts 30 minutes.
        flight.arrivalTimeDT = TimeController.Instance.GetCurrentContinuousTime().AddHours(3);
        flight.checkInDuration = TimeSpan.FromMinutes(30);
        // Active, the flight is given its check-in desk, as the traffic controller's flight loop gives it.
        flight.isActivated = true;
        flight.AssignCheckinDesk();
        Assert.Equal(new[] { desk.ReferenceID }, flight.checkInDeskReferenceIDs);

        // A car at the terminal asks for someone to bring: the flight, its check-in open, makes its passenger.
        PassengerController passenger = (PassengerController)AirportController.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.PersonCar, "");
        Assert.Null(flight.GetPassenger(Enums.TravelDirection.Departure));
        Assert.Equal(new[] { passenger.ReferenceID }, flight.departurePassengersReferenceList);
        Assert.Equal(1, flight.NbrOfArrivedDepartingPassengers);
        Assert.Same(passenger, AirportController.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.PersonCar, ""));
        Assert.Same(flight, passenger.PassengerModel.CurrentFlight);
        Assert.Equal(Enums.GenericZoneType.OpenZone, passenger.PassengerModel.currentGenericZoneType);

        // Stepped off its transport in front of the terminal, as a vehicle's deboarding leaves it.
        passenger.PassengerModel.hasDeboarded = passenger.PassengerModel.isAtAirport = true;
        passenger.Position = new Vector3(20, 20, 0);
        // Loading is done and time runs: the activity loop and the needs updates that drive it are on.
        SaveLoadGameDataController.loadComplete = true;
        PersonNeedUpdateSystem.ToggleUpdateNeeds(true);
        passenger.Launch();
        EngineLoop.FrameDelta = 0.5f;

        Assert.True(EngineLoop.RunUntil(() => passenger.PassengerModel.isAllowedToCheckIn || world.Errors.Count > 0, 600), Trace(passenger));
        Assert.True(EngineLoop.RunUntil(() => passenger.PassengerModel.isCheckingIn || world.Errors.Count > 0, 600), Trace(passenger));
        Assert.True(desk.isOperated);
        Assert.True(EngineLoop.RunUntil(() => passenger.PassengerModel.shouldLeaveAirport || world.Errors.Count > 0, 6000), Trace(passenger));
        world.AssertNoErrors();
        Assert.True(flight.checkinClosed);
        Assert.False(passenger.PassengerModel.isAllowedToCheckIn);
        Assert.False(passenger.PassengerModel.isAllowedToPassSecurity);
        Assert.False(passenger.PassengerModel.isCheckedIn);
    }
}
