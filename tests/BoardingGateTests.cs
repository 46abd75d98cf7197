using System;
using System.Linq;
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
}
