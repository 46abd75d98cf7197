using System;
using UnityEngine;
using Xunit;

// A departing passenger's own journey, run by the engine loop with the person systems of the scene:
// spawned by its flight, launched at the airport, its rights following the flight's check-in.
public class JourneyTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();
    private readonly Action clear;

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
        PaxWorld.PassengerPrefab(root.AddComponent<ObjectPoolController>());
        // No taxiways to validate; the connection checker's thread is not started.
        TaxiwayConnectionManager connections = root.AddComponent<TaxiwayConnectionManager>();
        connections.enabled = false;
        connections.hasCheckedConnections = connections.hasValidatedAll = true;
        PaxWorld.Selection(root);
        clear = PaxWorld.People(root);
    }

    public void Dispose()
    {
        clear();
        world.Dispose();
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

        PaxWorld.StepOff(passenger, new Vector3(20, 20, 0));
        EngineLoop.FrameDelta = 0.5f;

        Assert.True(EngineLoop.RunUntil(() => passenger.PassengerModel.isAllowedToCheckIn || world.Errors.Count > 0, 600), PaxWorld.Trace(passenger));
        Assert.True(EngineLoop.RunUntil(() => passenger.PassengerModel.isCheckingIn || world.Errors.Count > 0, 600), PaxWorld.Trace(passenger));
        Assert.True(desk.isOperated);
        Assert.True(EngineLoop.RunUntil(() => passenger.PassengerModel.shouldLeaveAirport || world.Errors.Count > 0, 6000), PaxWorld.Trace(passenger));
        world.AssertNoErrors();
        Assert.True(flight.checkinClosed);
        Assert.False(passenger.PassengerModel.isAllowedToCheckIn);
        Assert.False(passenger.PassengerModel.isAllowedToPassSecurity);
        Assert.False(passenger.PassengerModel.isCheckedIn);
    }
}
