using System;
using UnityEngine;
using Xunit;

public class VehicleServiceTests : IDisposable
{
    private readonly VehicleWorld world = new VehicleWorld();

    public void Dispose()
    {
        world.Dispose();
    }

    [Fact]
    public void ServiceVehicleStartedSilentlyPlaysNoStartSound()
    {
        FuelTruckController truck = world.FuelTruck();

        truck.Startup(false, true);

        Assert.True(truck.IsOperated);
        Assert.False(VehicleWorld.Source(truck, "StartAudioSource").isPlaying);
        world.AssertNoErrors();
    }

    [Fact]
    public void InstantSpawnsJoinTheQueueBehindItsHeadAndFluidTrucksWaitForACheckpoint()
    {
        FuelTruckController truck = world.FuelTruck();

        world.Traffic.SpawnVehicleInstantly(Enums.VehicleType.Bus);
        world.Traffic.SpawnVehicleInstantly(Enums.VehicleType.ContractorShuttle);
        world.Traffic.SpawnVehicleInstantly(Enums.VehicleType.FluidSupplyTruck);

        Assert.Equal(3, world.Traffic.vehicleQueue.Count);
        Assert.Same(truck, world.Traffic.vehicleQueue[0].Item1);
        VehicleController shuttle = world.Traffic.vehicleQueue[1].Item1;
        VehicleController bus = world.Traffic.vehicleQueue[2].Item1;
        Assert.Equal(Enums.VehicleType.ContractorShuttle, shuttle.VehicleType);
        Assert.Equal(Enums.VehicleType.Bus, bus.VehicleType);
        Assert.IsType<BusController>(shuttle);
        Assert.Same(bus, world.Traffic.GetVehicleByReferenceID<BusController>(bus.ReferenceID));
        Assert.Equal(3, world.Traffic.GetVehicleArray().Length);
        Assert.False(bus.gameObject.activeSelf);
        world.AssertNoErrors();
    }

    [Fact]
    public void FuelTruckRefillingAtADepotGetsWhatTheTankGivesUp()
    {
        FuelDepotController depot = world.FuelDepot(new Vector2(10, 10), 5000f);
        FuelTruckController truck = world.FuelTruck(12, 10);
        truck.ServiceVehicleModel.currentFuelDepotReferenceID = depot.ReferenceID;
        truck.vehicleModel.parkingSpaceIndex = 0;

        truck.StartCoroutine(truck.WaitForFuelTruckRefuelingCompletion());
        EngineLoop.RunUntil(() => !truck.vehicleModel.goodsTransferInProgress, 2000);

        Assert.False(truck.vehicleModel.goodsTransferInProgress);
        Assert.Equal(5000f, truck.CurrentQuantityLoadedGoods);
        Assert.Equal(0f, depot.mainFuelTanks[0].CurrentFuelLevel);
        Assert.False(depot.isOffloadingFuel);
        world.AssertNoErrors();
    }

    [Fact]
    public void AFuelDepotFilledToItsRefillCapWantsNoMoreShipments()
    {
        FuelDepotController depot = world.FuelDepot(new Vector2(10, 10), 0f);
        depot.RefillMaxPercentage = 0.5f;
        depot.mainFuelTanks[0].CurrentFuelLevel = depot.mainFuelTanks[0].TankCapacity * 0.25f;
        Assert.True(depot.IsIncomingShipmentStillDesired());

        depot.mainFuelTanks[0].CurrentFuelLevel = depot.mainFuelTanks[0].TankCapacity * 0.5f;
        Assert.False(depot.IsIncomingShipmentStillDesired());
        world.AssertNoErrors();
    }
}
