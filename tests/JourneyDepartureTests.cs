using System;
using UnityEngine;
using Xunit;

// A departing passenger's way through the airport, run by the engine loop with the person systems of the
// scene: checked in at the kiosk, through security into the secure zone, to the gate of the stand its
// flight's aircraft parks at, and on board once the automated gate opens.
public class JourneyDepartureTests : IDisposable
{
    public readonly BoardingDeboardTests arrival = new BoardingDeboardTests();
    private Action clear = () => { };

    public void Dispose()
    {
        clear();
        arrival.Dispose();
    }

    // The airport the departing passengers go through, its check-in placed by the given call; its stand.
    public StandModel Airport(Action checkIn)
    {
        VehicleWorld world = arrival.flow.world;
        // The person grid reaches the flow's stand, on the far side of the terminal.
        GridManager.CreateCustomSizeGrid(new Vector3(136, 40, 5));
        StandModel stand = arrival.PlacedStand();
        clear = PaxWorld.People(world.Root);
        // The achievements the departed passengers are counted in.
        world.Root.AddComponent(typeof(DataPlaceholderUI).Assembly.GetType("AchievementManager"));
        // Placed as a saved airport's items are, before its load completes: the check-in, the checkpoint
        // (open to passengers, its officer at the post) and the automated gate.
        SaveLoadGameDataController.loadComplete = false;
        checkIn();
        SecurityStationController station = SecurityStationTests.Station(Enums.ThreeStepScale.Small, 90, 20);
        station.acceptPAX = true;
        station.OccupyInteractionPoint(0, "officer");
        BoardingDeskController gate = PaxWorld.BoardingDesk(106, 30, true);
        PaxWorld.Gate(gate, stand);
        // Open ground from the kerb to the checkpoint; past it the secure zone, up to the gate door.
        PaxWorld.Ground(new Vector2(60, 4), new Vector2(118, 20), false);
        PaxWorld.Ground(new Vector2(84, 21), new Vector2(118, 36), true);
        return stand;
    }

    [Fact]
    public void DepartingPassengerChecksInPassesSecurityReachesTheGateAndBoards()
    {
        VehicleWorld world = arrival.flow.world;
        // The kiosk and bag drop; the flight's aircraft on the way to the stand.
        CommercialFlightModel flight = arrival.flow.Flight(Airport(() => PaxCheckInTests.AutomatedDesk(70)));
        // Its one departing passenger: check-in closes once it is in.
        flight.currentTotalNbrOfDepartingPassengers = 1;
        EngineLoop.FrameDelta = 1f / 3f;
        Assert.True(EngineLoop.RunUntil(() => flight.isCheckingIn || world.Errors.Count > 0, 600));
        world.AssertNoErrors();
        PassengerController passenger = (PassengerController)AirportController.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.PersonCar, "");
        PaxWorld.StepOff(passenger, new Vector3(80, 16, 0));
        PassengerModel model = passenger.PassengerModel;

        Assert.True(EngineLoop.RunUntil(() => model.isCheckedIn || world.Errors.Count > 0, 600), PaxWorld.Trace(passenger));
        Assert.True(EngineLoop.RunUntil(() => model.hasPassedSecurity || world.Errors.Count > 0, 900), PaxWorld.Trace(passenger));
        // The aircraft is in and turned round: the gate opens and its waiting passenger boards.
        Assert.True(EngineLoop.RunUntil(() => model.isOnAircraft || model.shouldLeaveAirport || world.Errors.Count > 0, 1200), PaxWorld.Trace(passenger));
        world.AssertNoErrors();
        Assert.True(model.hasBoarded, PaxWorld.Trace(passenger));
        Assert.Equal(1, flight.NbrOfBoardedDepartingPassengers);
    }
}
