using System;
using UnityEngine;
using Xunit;

// A turnaround run by the stand's own monitor: the parked jet's refuelling request is dispatched
// to a Jet A-1 truck on its way back to its depot, which turns, drives the service road to the
// stand and refuels the jet; the stand then ends the turnaround and the aircraft leaves. Built on
// the placed stand of the deboarding world.
public class AircraftTurnaroundTests : IDisposable
{
    private readonly BoardingDeboardTests deboard = new BoardingDeboardTests();

    public void Dispose()
    {
        deboard.Dispose();
    }

    [Fact]
    public void AParkedJetIsRefuelledByATruckThatDrivesToItThenItsTurnaroundEndsAndItLeaves()
    {
        VehicleWorld world = deboard.flow.world;
        // The map's grid reaches over the stand and the service area; vehicles ask for their paths.
        GridManager.CreateCustomSizeGrid(new Vector3(160, 60, 5));
        world.Root.AddComponent<PathRequestManagerVehicle>().Initialize();
        // A vehicle depot whose road runs west and then south to the stand's service entry.
        world.Depot(new Vector2(148.5f, 43.5f), 2);
        world.Road(new Vector2(148.5f, 40.5f), new Vector2(128.5f, 40.5f));
        world.Road(new Vector2(128.5f, 40.5f), new Vector2(128.5f, 32.5f));
        StandModel stand = deboard.PlacedStand();
        // The refueller the truck sends out to the aircraft, and the speech bubble he shows.
        ObjectPoolController.Instance.personPrefabs.employee = new GameObject("Employee", typeof(EmployeeController));
        GameObject bubble = new GameObject("SpeechBubble");
        GameObject bubbleSprite = VehicleWorld.Child(bubble, "SpeechBubbleSprite");
        bubbleSprite.AddComponent<SpriteRenderer>();
        bubbleSprite.AddComponent<Animator>();
        VehicleWorld.Child(bubbleSprite, "SpeechBubbleIcon").AddComponent<SpriteRenderer>();
        ObjectPoolController.Instance.speechBubblesPool = new PoolHandler<SpeechBubbleUI>(bubble.AddComponent<SpeechBubbleUI>().gameObject, null, 1, false);
        // The airport refuels Jet A-1 and, having no ramp agents, runs no ramp agent round.
        AirportController.Instance.AirportData.jetA1RefuelingServiceEnabled = true;
        AirportController.Instance.AirportData.rampAgentServiceRoundEnabled = false;
        CommercialFlightModel flight = deboard.flow.Flight(stand);
        // No one departs on it (this world has no terminal): besides deboarding, refuelling is
        // its only service.
        flight.ResetDeparingPassengers();
        EngineLoop.FrameDelta = 1f / 3f;
        Assert.True(EngineLoop.RunUntil(() => flight.Aircraft != null, 50));
        AircraftController aircraft = flight.Aircraft;
        AircraftModel model = aircraft.am;
        float fuel = model.CurrentFuelTankLevelLiters;
        // Once the jet is shut down, the stand's monitor asks for refuelling.
        Assert.True(EngineLoop.RunUntil(() => flight.refuelingInProgress || world.Errors.Count > 0, 200));
        world.AssertNoErrors();

        // A loaded Jet A-1 truck of the airport, back from an earlier job, on its way to its depot.
        FuelTruckController truck = world.FuelTruck(128.5f, 36.5f);
        truck.vehicleModel.isAtAirport = true;
        truck.vehicleModel.roadType = Enums.RoadType.ServiceRoad;
        truck.CurrentQuantityLoadedGoods = 20000f;

        Assert.True(EngineLoop.RunUntil(() => stand.CurrentFuelTruck == truck || world.Errors.Count > 0, 100), truck.ServiceVehicleModel.currentActivity + " at " + truck.Position);
        world.AssertNoErrors();
        Assert.True(EngineLoop.RunUntil(() => aircraft == null || world.Errors.Count > 0, 600), aircraft != null ? aircraft.am.AircraftAction + ", refuelled " + flight.refuelingCompleted : "");
        world.AssertNoErrors();
        Assert.True(flight.refuelingCompleted);
        Assert.True(model.CurrentFuelTankLevelLiters >= flight.requestedFuelTankLevel);
        Assert.Equal(20000f - (model.CurrentFuelTankLevelLiters - fuel), truck.CurrentQuantityLoadedGoods, 0);
        Assert.False(flight.isDismissed);
        Assert.True(flight.isCompleted);
        Assert.Equal(1, UnityEngine.Object.FindObjectOfType<RunwayModel>().nbrOfTakeoffs);
    }
}
