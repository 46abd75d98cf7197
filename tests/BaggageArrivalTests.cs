using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The arriving side of the baggage handling system, on the placed stand of the deboarding world: the
// arriving passengers' checked bags wait in the hold; the stand's ramp agent carries them to the baggage
// cart of a service truck, which tows them along the service road to the arrival cargo bay; the bay's
// ramp agent puts them on the belt that runs to the carousel of the baggage claim area, where their
// owners pick them up before they leave the secure zone and the airport.
public class BaggageArrivalTests : IDisposable
{
    private readonly BoardingDeboardTests arrival = new BoardingDeboardTests();
    private Action clear = () => { };

    public void Dispose()
    {
        clear();
        arrival.Dispose();
    }

    [Fact]
    public void ArrivingFlightsCheckedBagsReachTheClaimAreaAndTheirOwnersPickThemUpAndLeave()
    {
        VehicleWorld world = arrival.flow.world;
        // The map's grid reaches over the stand, the terminal side and the service road.
        GridManager.CreateCustomSizeGrid(new Vector3(160, 60, 5));
        StandModel stand = arrival.PlacedStand();
        clear = PaxWorld.People(world.Root);
        // The movement system runs its jobs at once in its Update, so a bag's belt coroutine, which
        // resumes after Update, reads the distance to the target it set the frame before.
        world.Root.GetComponent<PersonMoveDirectSystem>().runInstantly = true;
        BaggageWorld.BeltSystem(world.Root);
        RoomsRoomTests.RoomPanels();
        ServiceTruckController truck = BaggageWorld.Ramp(world);
        // The player runs the baggage system and has late flights wait.
        AirportData airport = AirportController.Instance.AirportData;
        airport.baggageHandlingSystemEnabled = true;
        airport.delayActionType = Enums.DelayActionType.AlwaysDelay;

        // The secure zone from the stand's gate door down to its exit on the zone's edge at y = 21, the
        // subway on the open ground below it.
        PaxWorld.Ground(new Vector2(60, 4), new Vector2(118, 20), false);
        PaxWorld.Ground(new Vector2(84, 21), new Vector2(118, 42), true);
        PlacementUtils.InstantiateObject(JourneyExitTests.ExitPrefab(), new Vector2(100, 21), 0, 0);
        PlacementUtils.InstantiateObject(JourneyExitTests.SubwayPrefab(), new Vector2(70, 10), 0, 0);
        // The baggage system, as a saved airport's is restored: the cargo bay at the service road, its
        // arrival belt running south into the carousel, a loop turning anticlockwise inside the claim area.
        SaveLoadGameDataController.loadComplete = false;
        CargoBayController bay = BaggageWorld.CargoBay(new Vector2(93, 40));
        world.Road(new Vector2(128.5f, 32.5f), new Vector2(128.5f, 44.5f));
        world.Road(new Vector2(128.5f, 44.5f), new Vector2(92.5f, 44.5f));
        BaggageClaimRoom room = RoomsRoomTests.Room<BaggageClaimRoom>(Enums.RoomType.BaggageClaimArea, new Vector2(88, 29), new Vector2(98, 22));
        // The claim belt: a passenger waits for a bag beside each piece.
        ConveyorBeltModel belt = BaggageWorld.BeltPrefab();
        VehicleWorld.Child(belt.transform.Find("InteractionPoints").gameObject, "Point0", 0, -1);
        belt.interactionPoints = new[] { new InteractionOccupancyData { allowedPersonType = Enums.PersonType.Passenger, oppositeInteractionPointTransformIndex = -1 } };
        BaggageWorld.BeltLine(belt, new Vector2(94, 37), new Vector2(94, 29));
        BaggageWorld.BeltLine(belt, new Vector2(91, 24), new Vector2(95, 24));
        BaggageWorld.BeltLine(belt, new Vector2(95, 25), new Vector2(95, 28));
        BaggageWorld.BeltLine(belt, new Vector2(94, 28), new Vector2(91, 28));
        BaggageWorld.BeltLine(belt, new Vector2(91, 27), new Vector2(91, 25));
        // The player links the claim area and the stand to the bay, stations one agent at it per
        // direction and switches bay and claim area on.
        room.ConnectObject(bay.ReferenceID, Enums.ConnectableObjectType.BaggageBay);
        stand.ConnectObject(bay.ReferenceID, Enums.ConnectableObjectType.BaggageBay);
        bay.NbrOfStationedEmployees = 1;
        bay.ToggleActivation(true, false, true);
        room.ToggleActivation(true);
        SaveLoadGameDataController.loadComplete = true;
        // Time runs.
        PersonNeedUpdateSystem.ToggleUpdateNeeds(true);
        Assert.True(bay.isActivated);
        Assert.True(room.isActivated);
        world.AssertNoErrors();

        // The truck on its way along the service road; the ramp agents by the bay.
        BaggageWorld.Crew(truck, new Vector3(128.5f, 40.5f, 0), new Vector3(100, 38, 0));
        // Six arrive on the flight, each with a carry-on and a checked bag; no one departs on it.
        int[] bagCount = Utils.bagCount;
        Action clearPeople = clear;
        clear = () => { Utils.bagCount = bagCount; clearPeople(); };
        Utils.bagCount = new[] { 2 };
        CommercialFlightModel flight = arrival.flow.Flight(stand);
        flight.currentTotalNbrOfArrivingPassengers = 6;
        flight.ResetDeparingPassengers();
        float handled = StatisticsRepository.Instance.GetCurrentStatisticValue(Enums.StatisticType.PassengersHandled);
        EngineLoop.FrameDelta = 1f / 3f;

        Assert.True(EngineLoop.RunUntil(() => flight.deboardingCompleted || world.Errors.Count > 0, 6000), flight.nbrOfDeboardedArrivingPassengers + " of " + flight.currentTotalNbrOfArrivingPassengers);
        world.AssertNoErrors();
        PassengerController[] passengers = flight.arrivalPassengersReferenceList.Select(id => AirportController.Instance.GetPersonByReferenceID<PassengerController>(id)).ToArray();
        List<BagController> bags = AirportController.Instance.GetAssetListByReferenceIDs<BagController>(flight.arrivalBaggageReferenceList);
        // Their checked bags stay in the hold, to be claimed in the claim area the bay serves.
        Assert.Equal(6, bags.Count);
        Assert.All(bags, b => Assert.True(b.AssetModel.isOnAircraft && b.BagModel.containerType == Enums.DeliveryContainerType.CheckedInBaggage));
        Assert.All(passengers, p => Assert.True(p.PassengerModel.hasBaggageToClaim));
        Assert.Same(room, flight.BaggageClaimArea);

        // The bags are loaded onto the truck's cart at the stand, and the truck parks at the bay with them.
        Assert.True(EngineLoop.RunUntil(() => bay.currentUnloadingVehicleReferenceID == truck.ReferenceID || world.Errors.Count > 0, 3000), BaggageWorld.Trace(truck, bags));
        world.AssertNoErrors();
        Assert.True(flight.cargoUnloadingFromAircraftCompleted);
        Assert.All(bags, b => Assert.True(b.AssetModel.isOnTrailer));
        // The bay's agent puts them on the belt; they ride to the claim area, where each owner takes
        // its own bag off the carousel as it comes by.
        HashSet<BagController> claimed = new HashSet<BagController>();
        Func<bool> claiming = () =>
        {
            claimed.UnionWith(bags.Where(b => b.BagModel.isBeingHandledByOwner));
            return world.Errors.Count > 0;
        };
        Assert.True(EngineLoop.RunUntil(() => claiming() || bags.All(b => b.TransportableAssetModel.hasArrivedToCargoClaimArea), 3000), BaggageWorld.Trace(truck, bags));
        world.AssertNoErrors();
        Assert.True(flight.cargoUnloadingToCargoBayCompleted);
        Assert.True(flight.cargoHasArrivedToCargoClaimArea);
        Assert.True(EngineLoop.RunUntil(() => claiming() || claimed.Count == bags.Count, 3000), BaggageWorld.Trace(truck, bags) + "\n" + string.Join("\n", passengers.Where(p => p != null).Select(PaxWorld.Trace)));
        world.AssertNoErrors();
        // Then they leave through the secure zone's exit and take the subway, bags and all.
        Assert.True(EngineLoop.RunUntil(() => passengers.All(p => p == null) || world.Errors.Count > 0, 3000),
            string.Join("\n", passengers.Where(p => p != null).Select(PaxWorld.Trace)));
        world.AssertNoErrors();
        Assert.Equal(handled + passengers.Length, StatisticsRepository.Instance.GetCurrentStatisticValue(Enums.StatisticType.PassengersHandled));
    }

    [Fact]
    public void AnArrivingBagWaitsOnAClaimBeltThatEndsInItsTargetTurn()
    {
        VehicleWorld world = arrival.flow.world;
        GridManager.CreateCustomSizeGrid(new Vector3(160, 60, 5));
        arrival.PlacedStand();
        clear = PaxWorld.People(world.Root);
        world.Root.GetComponent<PersonMoveDirectSystem>().runInstantly = true;
        BaggageWorld.BeltSystem(world.Root);
        RoomsRoomTests.RoomPanels();
        // A claim belt laid south into the claim area that turns west; the player then takes up the piece
        // after the turn, so the turn the claim area sends its bags to now ends the belt.
        SaveLoadGameDataController.loadComplete = false;
        BaggageClaimRoom room = RoomsRoomTests.Room<BaggageClaimRoom>(Enums.RoomType.BaggageClaimArea, new Vector2(88, 33), new Vector2(98, 26));
        ConveyorBeltModel belt = BaggageWorld.BeltPrefab();
        BaggageWorld.BeltLine(belt, new Vector2(94, 37), new Vector2(94, 30));
        List<ConveyorBeltModel> turnWest = BaggageWorld.BeltLine(belt, new Vector2(94, 29), new Vector2(92, 29));
        room.CheckConnections();
        DemolitionController.Instance.DemolishSinglePlaceableObject(turnWest[1]);
        SaveLoadGameDataController.loadComplete = true;
        Nodes.ConveyorBeltNode end = room.baggageClaimAreaConveyorBeltTargetNode;
        Assert.True(end == turnWest[0].ConveyorBeltNode && end.TrueFrontNode == null);

        // An arriving bag for that claim area, held as the bay's agent holds it, then put on the belt.
        BagController bag = ObjectPoolController.Instance.GetBaggage();
        bag.Initialize();
        bag.BagModel.travelDirection = Enums.TravelDirection.Arrival;
        bag.BagModel.containerType = Enums.DeliveryContainerType.CheckedInBaggage;
        bag.BagModel.hasBeenCheckedIn = true;
        bag.BagModel.cargoClaimAreaReferenceID = room.ReferenceID;
        bag.BagModel.assetAction = Enums.TransportableAssetAction.Wait;
        AirportController.Instance.AddAssetToList(bag);
        bag.Launch();
        bag.EnterConveyorBeltSystem(new Vector3(94, 37, 0));

        EngineLoop.RunUntil(() => Vector2.Distance(bag.Position, end.worldPosition) < 0.1f || world.Errors.Count > 0, 3000);
        EngineLoop.RunFrames(60);

        world.AssertNoErrors();
        Assert.True(Vector2.Distance(bag.Position, end.worldPosition) < 0.1f, bag.Position + " " + bag.TransportableAssetModel.assetAction);
        Assert.True(bag.TransportableAssetModel.isInConveyorBeltSystem);
    }
}
