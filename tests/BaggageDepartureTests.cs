using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Departing checked bags on the baggage handling system, run by the engine loop with the person systems of
// the scene: a flight's passengers drop their checked bags at an automated bag-drop desk, the bags ride the
// belts laid from the desk, through a belt scanner, into the flight's departure cargo bay and are parked
// there; once the aircraft is in, its stand asks for a service truck, which parks at the bay, where the
// bay's ramp agent puts the bags on its cart, tows them to the stand, where the ramp agents of the
// aircraft's service round carry them into the aircraft, and the aircraft departs with them.
public class BaggageDepartureTests : IDisposable
{
    private readonly JourneyDepartureTests departure = new JourneyDepartureTests();
    private readonly int[] bagCount = Utils.bagCount, threatLevels = Utils.threatLevels;

    public void Dispose()
    {
        Utils.bagCount = bagCount;
        Utils.threatLevels = threatLevels;
        departure.Dispose();
    }

    private static string Trace(BagController bag)
    {
        TransportableAssetModel m = bag.TransportableAssetModel;
        return $"bag {m.assetAction} at {bag.Position}, on belts {m.isInConveyorBeltSystem}, in bay {m.isInCargoBay}, checked in {m.hasBeenCheckedIn}";
    }

    [Fact]
    public void CheckedBagsRideTheBeltsIntoTheCargoBayAndByCartOntoTheAircraftThatDepartsWithThemWhileASmallDeskTakesNone()
    {
        VehicleWorld world = departure.arrival.flow.world;
        CheckInDeskController desk = null, small = null;
        CargoBayController bay = null;
        ServiceTruckController truck = null;
        // The airport as JourneyDepartureTests lays it out, its check-in: the kiosk and the bag-drop desk
        // beside it, a small desk, the cargo bay, the belts from the desk's output to the bay's departure
        // input (north, east, north through the scanner into the bay).
        StandModel stand = departure.Airport(() =>
        {
            BaggageWorld.BeltSystem(world.Root);
            AirportController.Instance.AirportData.baggageHandlingSystemEnabled = true;
            PaxCheckInTests.Kiosk(66);
            desk = BaggageWorld.BagDropDesk(new Vector2(62, 10));
            small = PaxCheckInTests.AutomatedDesk(74);
            bay = BaggageWorld.CargoBay(new Vector2(70, 30));
            ConveyorBeltModel belt = BaggageWorld.BeltPrefab();
            BaggageWorld.BeltLine(belt, new Vector2(62, 12), new Vector2(62, 20));
            BaggageWorld.BeltLine(belt, new Vector2(63, 20), new Vector2(69, 20));
            BaggageWorld.BeltLine(belt, new Vector2(69, 21), new Vector2(69, 22));
            BaggageWorld.PlacedScanner(new Vector2(69, 24));
            BaggageWorld.BeltLine(belt, new Vector2(69, 26), new Vector2(69, 27));
            // The truck with its cart and the airliner's cargo door; the places round the airliner its
            // ramp agents service it from, so that their round ends; late flights wait. The service road
            // from the stand's side up and along to the bay's top.
            truck = BaggageWorld.Ramp(world);
            GameObject servicePoints = AirTrafficController.Instance.aircraftPrefabs[0].transform.Find("Positions/RampAgentPositions").gameObject;
            VehicleWorld.Child(servicePoints, "RampAgentPosition0", -2, -1);
            VehicleWorld.Child(servicePoints, "RampAgentPosition1", -2, 1);
            AirportController.Instance.AirportData.delayActionType = Enums.DelayActionType.AlwaysDelay;
            world.Road(new Vector2(128.5f, 32.5f), new Vector2(128.5f, 36.5f));
            world.Road(new Vector2(128.5f, 36.5f), new Vector2(68.5f, 36.5f));
        });
        // Both desks and the stand connected to the bay, one agent stationed at it, and it switched on;
        // the truck on the service road by the stand, the ramp agents by the bay.
        desk.ConnectObject(bay.ReferenceID, Enums.ConnectableObjectType.BaggageBay);
        small.ConnectObject(bay.ReferenceID, Enums.ConnectableObjectType.BaggageBay);
        stand.ConnectObject(bay.ReferenceID, Enums.ConnectableObjectType.BaggageBay);
        bay.NbrOfStationedEmployees = 1;
        bay.ToggleActivation(true, false, true);
        BaggageWorld.Crew(truck, new Vector3(128.5f, 36.5f, 0), new Vector3(72, 33, 0));
        // The flight of two passengers, its aircraft due in just over two hours: check-in opens in 5 minutes.
        AirlineModel airline = new AirlineModel(new Airline { name = "Test Air", flightPrefix = "ta", fleet = new[] { "SMALLJET" }, fleetCount = new[] { 1 } });
        CommercialFlightModel flight = new CommercialFlightModel(airline.referenceID, false, "SMALLJET", new Route(1, 1, 500f), new Route(1, 1, 500f));
        AirTrafficController.Instance.AddToFlightList(flight);
        DateTime arrivalTime = TimeController.Instance.GetCurrentContinuousTime().AddMinutes(125);
        flight.AllocateFlight(arrivalTime, arrivalTime.AddHours(1), stand);
        flight.currentTotalNbrOfDepartingPassengers = 2;
        EngineLoop.FrameDelta = 1f / 3f;
        Assert.True(EngineLoop.RunUntil(() => flight.isCheckingIn || world.Errors.Count > 0, 600));
        world.AssertNoErrors();
        Assert.Same(flight, desk.GetFirstFlight());

        // Each passenger brings a carry-on and a checked bag, none holding a threat.
        Utils.bagCount = new[] { 2 };
        Utils.threatLevels = new[] { 0 };
        List<PassengerController> passengers = new List<PassengerController>();
        for (int i = 0; i < 2; i++)
        {
            PassengerController passenger = (PassengerController)AirportController.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.PersonCar, "");
            PaxWorld.StepOff(passenger, new Vector3(80, 16 - i, 0));
            passengers.Add(passenger);
        }
        List<BagController> bags = passengers.SelectMany(p => p.AssetHandler.ownedAssetsList.OfType<BagController>())
            .Where(b => b.BagModel.containerType == Enums.DeliveryContainerType.CheckedInBaggage).ToList();
        Assert.Equal(2, bags.Count);
        // Both checked bags are backpacks, carried on the back: a ramp agent has room for one at a time.
        bags.ForEach(b => b.SetBagValues(Enums.BagModelType.Backpack, true));

        Assert.True(EngineLoop.RunUntil(() => bags.All(b => b.TransportableAssetModel.isInCargoBay) || world.Errors.Count > 0, 900),
            string.Join("\n", passengers.Select(PaxWorld.Trace).Concat(bags.Select(Trace))));
        world.AssertNoErrors();
        // Dropped at the bag-drop desk, scanned once on the way, parked in the bay for this flight.
        Assert.All(passengers, p => Assert.True(p.PassengerModel.isCheckedIn));
        Assert.Equal(2, flight.NbrOfCheckedInPassengers);
        Assert.True(desk.connectedToBaggageBay);
        Assert.Equal(bags.Select(b => b.ReferenceID).OrderBy(id => id), flight.departureBaggageReferenceList.OrderBy(id => id));
        Assert.Equal(bags.Select(b => b.ReferenceID).OrderBy(id => id), bay.containedDepartureCargoReferenceIDs.OrderBy(id => id));
        Assert.Equal(2, AirportController.Instance.AirportData.nbrBagsScanned);
        Assert.All(bags, b => Assert.Equal(0, b.TransportableAssetModel.maxTierScanned));
        Assert.All(bags, b => Assert.True(Vector2.Distance(b.Position, bay.Position) < 2f, Trace(b)));
        // The small desk, though connected to the same bay, takes no bags.
        Assert.False(small.CanAcceptBag(flight));

        // The aircraft is in: its stand starts the loading and asks for the truck that fetches the bags.
        Assert.True(EngineLoop.RunUntil(() => flight.cargoLoadingInitiated || world.Errors.Count > 0, 900));
        world.AssertNoErrors();
        Assert.True(JobTaskController.Instance.CheckIfJobTaskExists(stand.ReferenceID, flight.referenceID, Enums.VehicleJobTaskType.LoadAircraftCargo));
        Assert.All(bags, b => Assert.True(b.TransportableAssetModel.isInCargoBay && b.TransportableAssetModel.assetAction == Enums.TransportableAssetAction.Wait, Trace(b)));

        // The truck comes along the service road with its cart and parks at the bay, whose agent puts
        // the bags on the cart.
        Assert.True(EngineLoop.RunUntil(() => bay.currentLoadingVehicleReferenceID == truck.ReferenceID || world.Errors.Count > 0, 3000), BaggageWorld.Trace(truck, bags));
        world.AssertNoErrors();
        Assert.True(truck.vehicleModel.HasAttachedTrailer);
        Assert.True(EngineLoop.RunUntil(() => bags.All(b => b.AssetModel.isOnTrailer) || world.Errors.Count > 0, 600), BaggageWorld.Trace(truck, bags));
        world.AssertNoErrors();
        Assert.Empty(bay.containedDepartureCargoReferenceIDs);
        // It tows them to the stand and parks there; the ramp agents of the aircraft's service round
        // carry them from the cart into the aircraft.
        Assert.True(EngineLoop.RunUntil(() => stand.CurrentServiceTruck == truck || world.Errors.Count > 0, 3000), BaggageWorld.Trace(truck, bags));
        world.AssertNoErrors();
        Assert.All(bags, b => Assert.True(b.AssetModel.isOnTrailer));
        AircraftController aircraft = flight.Aircraft;
        Assert.True(EngineLoop.RunUntil(() => bags.All(b => b.AssetModel.isOnAircraft) || world.Errors.Count > 0, 600), BaggageWorld.Trace(truck, bags));
        world.AssertNoErrors();
        Assert.Equal(2, aircraft.am.LoadedCargo);
        // With its bags and passengers aboard and its service round done, the aircraft departs.
        Assert.True(EngineLoop.RunUntil(() => flight.isCompleted || world.Errors.Count > 0, 3000), BaggageWorld.Trace(truck, bags));
        world.AssertNoErrors();
        Assert.True(flight.cargoLoadingCompleted);
        Assert.Equal(2, flight.NbrOfBoardedDepartingPassengers);
        Assert.Equal(2, aircraft.am.LoadedCargo);
    }
}
