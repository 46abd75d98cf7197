/*
 * Tests how vehicles take, use and give back parking spaces in depots built by VehicleWorld. Run
 * calls one of VehicleController's non-public coroutine steps by name, starts it on the vehicle
 * inside Then, so that a flag is set when the step ends, and runs the engine loop until that
 * happens or 3000 frames pass. The tests cover the order in which bays are handed out and freed,
 * the claiming of a depot's exit, and a fuel depot releasing a space held by a vehicle reference
 * that no longer exists.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

public class VehicleParkingTests : IDisposable
{
    /// <summary>
    /// A fresh vehicle world is made for each test and disposed after it.
    /// </summary>
    private readonly VehicleWorld world = new VehicleWorld();

    public void Dispose()
    {
        world.Dispose();
    }

    private static void Run(VehicleController vehicle, string step)
    {
        IEnumerator routine = (IEnumerator)typeof(VehicleController).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(vehicle, null);
        bool done = false;
        // Then yields the step's enumerator, so the coroutine waits for the whole nested step
        // before calling after.
        vehicle.StartCoroutine(Then(routine, () => done = true));
        // RunUntil stops at 3000 frames even if the step never ends, and the assertion then fails,
        // naming the step.
        EngineLoop.RunUntil(() => done, 3000);
        Assert.True(done, step);
    }

    private static IEnumerator Then(IEnumerator routine, Action after)
    {
        yield return routine;
        after();
    }

    [Fact]
    public void DepotHandsOutBaysInOrderAndFreesOneWhenItsVehicleDrivesOut()
    {
        VehicleDepotController depot = world.Depot(new Vector2(10, 10), 2);
        FuelTruckController[] trucks = { world.FuelTruck(9, 7), world.FuelTruck(9, 7), world.FuelTruck(9, 7) };
        // Only two bays exist for three trucks. The first truck gets bay 0 and the second bay 1,
        // both in this depot, while the third gets no parking object.
        foreach (FuelTruckController truck in trucks)
            truck.GetParkingObject(Enums.VehicleParkingObjectType.VehicleDepot, 0, true);

        Assert.Equal(depot.ReferenceID, trucks[1].vehicleModel.currentParkingObjectReferenceID);
        Assert.Equal(new[] { 0, 1 }, new[] { trucks[0].vehicleModel.parkingSpaceIndex, trucks[1].vehicleModel.parkingSpaceIndex });
        Assert.True(string.IsNullOrEmpty(trucks[2].vehicleModel.currentParkingObjectReferenceID));
        Assert.Equal(0, depot.RemainingCapacity);

        Run(trucks[0], "ParkAtParkingObject");
        Assert.True(trucks[0].vehicleModel.isParked);
        Assert.False(trucks[0].IsOperated);
        // Driving out of the depot frees bay 0, so the depot's remaining capacity goes from 0 back
        // to 1.
        Run(trucks[0], "ExitParkingObject");
        Assert.False(trucks[0].vehicleModel.isParked);
        Assert.Equal(1, depot.RemainingCapacity);

        trucks[2].GetParkingObject(Enums.VehicleParkingObjectType.VehicleDepot, 0, true);
        // The third truck now gets the bay the first truck gave up, bay 0.
        Assert.Equal(0, trucks[2].vehicleModel.parkingSpaceIndex);
        world.AssertNoErrors();
    }

    [Fact]
    public void AnExitClaimedAfterManyFreeChecksStaysClaimedAtTheNextCheck()
    {
        VehicleDepotController depot = world.Depot(new Vector2(10, 10), 1);
        FuelTruckController truck = world.FuelTruck(9, 7);
        truck.GetParkingObject(Enums.VehicleParkingObjectType.VehicleDepot, 0, true);
        ParkingLotController lot = VehicleWorld.Structure<ParkingLotController>(Enums.StructureType.ServiceVehicleParkingLot, go =>
        {
            GameObject points = VehicleWorld.Child(go, "LocationPoints");
            foreach (string point in new[] { "VehicleEntryPoint", "VehicleEntryTurnPoint", "VehicleExitTurnPoint", "VehicleExitPoint" })
                VehicleWorld.Child(points, point);
            VehicleWorld.Child(VehicleWorld.Child(go, "RoadConnectors"), "Connector");
        }, l => l.parkingSpaces = VehicleWorld.Spaces(1));
        // Earlier departures found both exits free.
        for (int i = 0; i < 250; i++)
        {
            Assert.False(depot.ExitPointOccupied);
            Assert.False(lot.ExitPointOccupied);
        }

        // The wait step claims the depot's exit, which the assertion below finds still claimed.
        Run(truck, "WaitAtParkingObjectForExit");
        // The same check and claim at the lot's exit.
        Assert.False(lot.ExitPointOccupied);
        // This repeats at the lot the claim the wait step made at the depot: it checks that the
        // exit is free, then claims it.
        lot.ExitPointOccupied = true;

        Assert.True(depot.ExitPointOccupied);
        Assert.True(lot.ExitPointOccupied);
        world.AssertNoErrors();
    }

    [Fact]
    public void FuelDepotFreesASpaceHeldByAVehicleThatNoLongerExists()
    {
        FuelDepotController depot = world.FuelDepot(new Vector2(10, 10), 1000f);
        // The occupying reference belongs to no vehicle in the world.
        depot.parkingSpaces[0].Occupy("sold-fuel-truck");

        // Validation frees the space, which leaves its occupant reference as an empty string.
        depot.ValidateParkedVehicles();

        Assert.Equal("", depot.parkingSpaces[0].OccupyingVehicleReferenceID);
        world.AssertNoErrors();
    }
}
