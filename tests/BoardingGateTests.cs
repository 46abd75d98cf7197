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

    /// <summary>A staffed boarding desk as its prefab carries it, placed by the player.</summary>
    private static BoardingDeskController Desk(float x, float y)
    {
        BoardingDeskController prefab = PaxWorld.Item<BoardingDeskController>(Enums.ItemType.BoardingDesk, new[] { Enums.PersonType.Employee, Enums.PersonType.Passenger },
            go =>
            {
                foreach (string name in new[] { "KeyboardAudio", "BoardingCall", "BoardingBeep" })
                    VehicleWorld.Child(go, name).AddComponent<AudioSource>();
                PaxWorld.Queue(go, Enums.QueueType.Dynamic, 0, -3, 90);
                GameObject overlay = VehicleWorld.Child(go, "Overlay");
                VehicleWorld.Child(overlay, "OverlaySprite").AddComponent<SpriteRenderer>();
                overlay.AddComponent<OverlayHandler>();
            }, desk =>
            {
                desk.objectSize = Enums.ThreeStepScale.Small;
                desk.hasOverlaySprite = true;
                desk.doorAnimators = new Animator[0];
                desk.currentlyBoardingPassengersRefIDs = new System.Collections.Generic.List<string>();
            });
        return (BoardingDeskController)PlacementUtils.InstantiateObject(prefab, new Vector2(x, y), 0, 0);
    }

    [Fact]
    public void DeskConnectedToStandFollowsItAndItsDeboardedFlightTurnsToDeparture()
    {
        StandModel stand = PlacedStand();
        // No sound sources in this world: the switch-on sounds are muted.
        AudioController.Instance.MuteAllAudio(true);
        BoardingDeskController desk = Desk(110, 30);
        // The gate's secure zone is merged, which recolours the interaction panel's overlay buttons.
        SimWorld.BalanceDisplay(flow.world.Root.AddComponent<InteractionPanelUI>());
        RoomsRoomTests.RoomPanels();
        // The gate door zone corners the stand prefab carries at its boarding position.
        Transform boarding = stand.transform.Find("LocationPoints/BoardingPosition");
        VehicleWorld.Child(boarding.gameObject, "GateDoorZoneA", 112, 29);
        VehicleWorld.Child(boarding.gameObject, "GateDoorZoneB", 114, 31);
        // Connected while the save loads (no construction effects to show).
        SaveLoadGameDataController.loadComplete = false;
        desk.ConnectObject(stand.ReferenceID, Enums.ConnectableObjectType.AircraftStand);
        SaveLoadGameDataController.loadComplete = true;
        Assert.Equal(new[] { desk.ReferenceID }, stand.boardingDeskReferenceIDs);
        CommercialFlightModel flight = flow.Flight(stand);
        EngineLoop.FrameDelta = 1f / 3f;
        flow.world.AssertNoErrors();

        Assert.True(EngineLoop.RunUntil(() => flight.currentTravelDirection == Enums.TravelDirection.Departure || flow.world.Errors.Count > 0, 9000));
        flow.world.AssertNoErrors();
        // The desk follows its stand's activation; the turned flight asks for boarding and ramp service.
        Assert.True(desk.isActivated);
        Assert.True(flight.boardingRequested);
        Assert.True(flight.rampAgentServiceRequested);
    }
}
