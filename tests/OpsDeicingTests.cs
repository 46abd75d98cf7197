/*
 * Tests the de-icing services. The fluid depot takes all of a supply truck's load, fills a
 * de-icing truck from its own level, and a de-icing pad clears a medium aircraft in four passes.
 * Depot and DeicingTruck build the prefabs these tests need: the depot's connectors, entry point,
 * two parking spaces and two fluid lines, and the truck's crane hierarchy, registered as the
 * traffic controller's de-icing truck prefab.
 */
using System;
using UnityEngine;
using Xunit;

// De-icing: the fluid depot is filled by a supply truck and fills de-icing trucks; a pad de-ices
// the aircraft standing on it in passes sized by weight class.
public class OpsDeicingTests : IDisposable
{
    private readonly VehicleWorld world = new VehicleWorld();

    public void Dispose()
    {
        world.Dispose();
    }

    private static DeicingFluidDepotController Depot(float liters)
    {
        DeicingFluidDepotController depot = VehicleWorld.Structure<DeicingFluidDepotController>(Enums.StructureType.DeicingFluidDepot, go =>
        {
            VehicleWorld.Child(go, "InputRoadConnector");
            VehicleWorld.Child(go, "OutputRoadConnector");
            VehicleWorld.Child(go, "GenericVehicleEntryPoint");
            VehicleWorld.Child(VehicleWorld.Child(go, "VehicleEntryPoints"), "EntryPoint0");
        }, d =>
        {
            d.parkingSpaces = VehicleWorld.Spaces(2);
            d.fluidLines = new[] { VehicleWorld.Child(d.gameObject, "FluidLine0").AddComponent<ParticleSystem>(), VehicleWorld.Child(d.gameObject, "FluidLine1").AddComponent<ParticleSystem>() };
        });
        // The starting fluid level; each test picks it so the liters moved can be checked by
        // subtraction.
        depot.currentDeicingFluidLevelLiters = liters;
        return depot;
    }

    /// <summary>A de-icing truck as the traffic controller spawns it, with its crane parts, known to traffic.</summary>
    private DeicingTruckController DeicingTruck()
    {
        return world.Truck<DeicingTruckController>(Enums.VehicleType.DeicingTruck, prefab =>
        {
            // The crane parts sit in the nested chain
            // Sprite/CraneBase/CabinExtensionBase/CabinExtension/Cabin, and the soaker, its spray
            // and the spotlight hang from the cabin.
            GameObject cabin = VehicleWorld.Child(VehicleWorld.Child(VehicleWorld.Child(VehicleWorld.Child(prefab.transform.Find("Sprite").gameObject, "CraneBase"), "CabinExtensionBase"), "CabinExtension"), "Cabin");
            GameObject soaker = VehicleWorld.Child(cabin, "SuperSoaker");
            soaker.AddComponent<SpriteRenderer>();
            VehicleWorld.Child(soaker, "Spray").AddComponent<ParticleSystem>();
            VehicleWorld.Child(cabin, "SpotLight").AddComponent<Light>();
            // Set inside the prefab callback, so the truck that world.Truck spawns comes from this
            // prefab.
            world.Traffic.deicingTruckPrefab = prefab;
        });
    }

    [Fact]
    public void ASupplyTruckUnloadsAllItCarriesIntoTheDepot()
    {
        DeicingFluidDepotController depot = Depot(0f);
        // A fuel truck controller is spawned and then given the FluidSupplyTruck type, so the
        // depot treats it as a fluid supply.
        FuelTruckController supply = world.Traffic.SpawnVehicleGameObject(Enums.VehicleType.FuelTruck).GetComponent<FuelTruckController>();
        supply.Initialize();
        supply.vehicleModel.vehicleType = Enums.VehicleType.FluidSupplyTruck;
        // Loaded as a de-icing fluid shipment loads it: the capacity is the shipment's size.
        supply.vehicleModel.maxQuantityLoadedGoods = 10000;
        supply.CurrentQuantityLoadedGoods = 10000f;

        // The supply truck unloads at parking space 0 of the depot.
        depot.StartDeicingFluidTransitProcess(supply, 0);

        Assert.True(EngineLoop.RunUntil(() => !depot.isLoadingDeicingFluid, 2000));
        // The depot starts empty and takes the whole 10000, which leaves the truck at 0 with no
        // transfer still in progress.
        Assert.Equal(10000f, depot.currentDeicingFluidLevelLiters);
        Assert.Equal(0f, supply.CurrentQuantityLoadedGoods);
        Assert.False(supply.vehicleModel.goodsTransferInProgress);
        world.AssertNoErrors();
    }

    [Fact]
    public void ADeicingTruckFillsUpAtTheDepotAndTheDepotGoesDown()
    {
        DeicingFluidDepotController depot = Depot(7000f);
        DeicingTruckController truck = DeicingTruck();

        // The de-icing truck takes fluid at parking space 1.
        depot.StartDeicingFluidTransitProcess(truck, 1);

        Assert.True(EngineLoop.RunUntil(() => !truck.vehicleModel.goodsTransferInProgress, 2000));
        // The truck ends with 5000 liters, and the depot drops by the same amount: 7000 - 5000 =
        // 2000.
        Assert.Equal(5000f, truck.CurrentQuantityLoadedGoods);
        Assert.Equal(2000f, depot.currentDeicingFluidLevelLiters);
        Assert.False(depot.isOffloadingDeicingFluid);
        world.AssertNoErrors();
    }

    [Fact]
    public void APadDeicesAMediumAircraftInFourPassesThenStandsItsTrucksDown()
    {
        // The pad and the traffic controller need a taxiway controller in the scene.
        new GameObject("Taxiways").AddComponent<TaxiwayController>();
        AirTrafficController atc = new GameObject("ATC").AddComponent<AirTrafficController>();
        DeicingPadController pad = VehicleWorld.Structure<DeicingPadController>(Enums.StructureType.AircraftDeicingStand, go =>
        {
            VehicleWorld.Child(go, "TaxiwayNodeEntry").AddComponent<TaxiwayNodeAttacher>();
            VehicleWorld.Child(go, "TaxiwayConnectors");
            VehicleWorld.Child(go, "RoadConnectors");
            GameObject points = VehicleWorld.Child(go, "LocationPoints");
            VehicleWorld.Child(points, "AircraftParkingPath");
            foreach (string point in new[] { "ServiceVehicleEntryPosition", "ServiceVehicleExitPosition", "ServiceVehicleTurnPosition" })
                VehicleWorld.Child(points, point);
            VehicleWorld.Child(go, "MainWingsDeicingFog").AddComponent<ParticleSystem>();
            VehicleWorld.Child(go, "TailWingDeicingFog").AddComponent<ParticleSystem>();
        }, p => p.parkingSpaces = VehicleWorld.Spaces(2));
        GameObject aircraftObject = new GameObject("Aircraft");
        aircraftObject.SetActive(false);
        AircraftController aircraft = aircraftObject.AddComponent<AircraftController>();
        // The aircraft stays inactive and is fully iced (build-up 1), so only the pad's passes
        // change its state.
        aircraft.am = new AircraftModel { weightClass = Enums.ThreeStepScale.Medium, reference = new Reference(), modelSerialized = new AircraftModelSerialized { iceBuildupPercentage = 1f } };
        atc.AddToAircraftList(aircraft);
        DeicingTruckController truck = DeicingTruck();
        // The truck holds the pad's first parking space and is flagged to de-ice, which makes it
        // the truck the pad works with.
        pad.parkingSpaces[0].Occupy(truck.vehicleModel.referenceID);
        truck.attemptDeiceAircaft = true;
        pad.Occupy(aircraft.ReferenceID);

        // Three passes are not enough for a medium aircraft; the fourth finishes the job.
        for (int pass = 0; pass < 3; pass++)
            pad.DeiceAircraft();

        Assert.False(aircraft.am.hasBeenDeiced);
        Assert.Same(aircraft, pad.AircraftToDeice);
        pad.DeiceAircraft();
        Assert.True(aircraft.am.hasBeenDeiced);
        Assert.Equal(1f, aircraft.am.GlycolCoveragePercentage);
        // The ice build-up is compared to 0 with 4 decimal places, so small float remainders left
        // by the passes still pass.
        Assert.Equal(0f, aircraft.am.IceBuildupPercentage, 4);
        // When de-icing ends, the truck's flag and the pad's aircraft are cleared, and one de-iced
        // aircraft is counted.
        Assert.False(truck.attemptDeiceAircaft);
        Assert.Null(pad.AircraftToDeice);
        Assert.Equal(1f, StatisticsRepository.Instance.GetCurrentStatisticValue(Enums.StatisticType.AircraftDeiced));
    }
}
