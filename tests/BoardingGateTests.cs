using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The departing side at the gate: a staffed boarding desk connected to the stand; once the stand's
// aircraft is deboarded the flight turns to departure and asks for boarding.
public class BoardingGateTests : IDisposable
{
    private readonly BoardingDeboardTests arrival = new BoardingDeboardTests();
    private readonly AircraftFlowTests flow;

    public BoardingGateTests()
    {
        flow = arrival.flow;
    }

    public void Dispose()
    {
        arrival.Dispose();
    }

    private StandModel PlacedStand()
    {
        return arrival.PlacedStand();
    }

    [Fact]
    public void DeskConnectedToStandFollowsItAndItsDeboardedFlightTurnsToDeparture()
    {
        StandModel stand = PlacedStand();
        // No sound sources in this world: the switch-on sounds are muted.
        AudioController.Instance.MuteAllAudio(true);
        BoardingDeskController desk = PaxWorld.BoardingDesk(110, 30, false);
        SimWorld.BalanceDisplay(flow.world.Root.AddComponent<InteractionPanelUI>());
        PaxWorld.Gate(desk, stand);
        Assert.Equal(new[] { desk.ReferenceID }, stand.boardingDeskReferenceIDs);
        CommercialFlightModel flight = flow.Flight(stand);
        EngineLoop.FrameDelta = 1f / 3f;
        flow.world.AssertNoErrors();

        Assert.True(EngineLoop.RunUntil(() => flight.currentTravelDirection == Enums.TravelDirection.Departure || flow.world.Errors.Count > 0, 9000));
        flow.world.AssertNoErrors();
        // The desk follows its stand's activation; the turned flight asks for boarding.
        Assert.True(desk.isActivated);
        Assert.True(flight.boardingRequested);
    }

    [Fact]
    public void DeskWaitingForCheckInToCloseStopsBoardingWhenTheFlightLeavesTheStand()
    {
        StandModel stand = PlacedStand();
        AudioController.Instance.MuteAllAudio(true);
        BoardingDeskController desk = PaxWorld.BoardingDesk(110, 30, true);
        PaxWorld.Gate(desk, stand);
        // The flight holds the stand, its check-in still open and boarding hours away: the desk waits.
        CommercialFlightModel flight = flow.Flight(stand, 600);
        stand.Occupy(flight.referenceID);
        flight.checkinClosed = false;
        flight.BoardingOpenTime = TimeController.Instance.GetCurrentContinuousTime().AddHours(10);
        Assert.Same(flight, desk.CurrentFlight);
        desk.ActivateDeactivateJobTaskObject(null, true);
        Assert.True(flight.boardingInProgress);
        FieldInfo deskBoarding = typeof(BoardingDeskController).GetField("boardingInProgress", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.True((bool)deskBoarding.GetValue(desk));

        // The flight is taken off the stand: the desk gives up boarding it and is free for the next one.
        stand.Unoccupy(flight.referenceID);
        EngineLoop.FrameDelta = 1f / 3f;
        Assert.True(EngineLoop.RunUntil(() => !(bool)deskBoarding.GetValue(desk) || flow.world.Errors.Count > 0, 60));
        flow.world.AssertNoErrors();
    }
}
