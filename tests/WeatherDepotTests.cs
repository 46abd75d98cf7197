/*
 * Tests for the catering depot, the waste depot and the cargo bay, each run against a VehicleWorld
 * fixture. xUnit builds a new class instance for every fact, so each test gets its own world, and
 * Dispose tears it down afterwards. The depot tests place the structure, attach trucks through
 * world.Truck, start a transfer and advance the engine with EngineLoop until the transfer settles.
 * They then assert stock levels, door states and that AssertNoErrors passes. The cargo bay test
 * places location points at known x positions, so each handed-out path can be identified by its
 * first point's x.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The catering and waste depots: food deliveries fill the catering store up to its cap, meal carts
// are handed to a catering truck from the meal stock, and a cabin cleaning truck empties its bags
// into the waste depot until the depot is full.
public class WeatherDepotTests : IDisposable
{
    private readonly VehicleWorld world = new VehicleWorld();

    public WeatherDepotTests()
    {
        // The goods the depots launch per cart or bag come from the object pool.
        GameObject goods = new GameObject("Goods");
        // The template is deactivated before GoodsController is added, so Unity does not call that
        // component's Awake on the template itself.
        goods.SetActive(false);
        goods.AddComponent<GoodsController>();
        world.Root.AddComponent<ObjectPoolController>().assetPrefabs = new ObjectPoolController.AssetPrefabs { goods = goods };
        world.Root.AddComponent<AirportDeliveryController>();
    }

    public void Dispose()
    {
        world.Dispose();
    }

    private static CateringDepotController CateringDepot()
    {
        // The depot gets a connector under both PublicRoadConnectors and ServiceRoadConnectors,
        // plus two parking spaces.
        CateringDepotController depot = VehicleWorld.Structure<CateringDepotController>(Enums.StructureType.CateringDepot, go =>
        {
            VehicleWorld.Child(VehicleWorld.Child(go, "PublicRoadConnectors"), "Connector");
            VehicleWorld.Child(VehicleWorld.Child(go, "ServiceRoadConnectors"), "Connector");
        }, d => d.parkingSpaces = VehicleWorld.Spaces(2));
        // The sprite's doors: the delivery door first, then one loading door per bay.
        GameObject doors = VehicleWorld.Child(depot.transform.Find("Sprite").gameObject, "Doors");
        // The array index order is DeliveryDoor, Door0, Door1. The meal test loads at bay 1 and
        // checks Door1, so reordering these names changes which door that test sees.
        VehicleWorld.SetField(depot, "cateringLoadingDoors", Array.ConvertAll(new[] { "DeliveryDoor", "Door0", "Door1" }, name => VehicleWorld.Child(doors, name).transform));
        return depot;
    }

    [Fact]
    public void FoodDeliveriesAreStoredUpToTheRefillCapAndRefusedWholePastIt()
    {
        CateringDepotController depot = CateringDepot();
        // Half the store is the cap. The asserts below expect it to be 5000, so 4980 leaves room
        // for exactly two 10-unit roll containers.
        depot.RefillMaxPercentage = 0.5f;
        depot.StoredFood = 4980;

        Assert.True(depot.AttemptUnloadObject(Enums.DeliveryContainerType.RollContainer, Enums.DeliveryContentType.Food, 10));
        Assert.True(depot.AttemptUnloadObject(Enums.DeliveryContainerType.RollContainer, Enums.DeliveryContentType.Food, 10));
        // 5000 + 10 would pass the cap, so the whole container is refused rather than partly
        // stored. StoredFood stays at 5000.
        Assert.False(depot.AttemptUnloadObject(Enums.DeliveryContainerType.RollContainer, Enums.DeliveryContentType.Food, 10));
        // Food arriving in a meal cart is refused even though nothing has changed about the stock.
        Assert.False(depot.AttemptUnloadObject(Enums.DeliveryContainerType.MealCart, Enums.DeliveryContentType.Food, 10));
        Assert.Equal(5000, depot.StoredFood);
        Assert.Equal("5,000", depot.CustomMaxStoredFood);
        // At the cap, the depot no longer wants the incoming shipment.
        Assert.False(depot.IsIncomingShipmentStillDesired());
    }

    [Fact]
    public void ACateringTruckIsLoadedWithItsOrderFromTheMealStock()
    {
        CateringDepotController depot = CateringDepot();
        depot.StoredMeals = 100;
        CateringTruckController truck = world.Truck<CateringTruckController>(Enums.VehicleType.CateringTruck, p => world.Traffic.cateringTruckPrefab = p);
        Transform door = depot.transform.Find("Sprite/Doors/Door1");

        // The door of the loading bay must be inactive as soon as loading starts, before any frame
        // runs.
        depot.StartMealLoadingProcess(truck, 1, 31);
        Assert.False(door.gameObject.activeSelf);

        // RunUntil returns false if the transfer is still running after the 2000 limit, which
        // fails the test instead of hanging it.
        Assert.True(EngineLoop.RunUntil(() => !truck.vehicleModel.goodsTransferInProgress, 2000));
        Assert.Equal(31f, truck.CurrentQuantityLoadedGoods);
        // The order of 31 meals is taken from the stock: 100 − 31 = 69.
        Assert.Equal(69, depot.StoredMeals);
        Assert.True(door.gameObject.activeSelf);
        world.AssertNoErrors();
    }

    [Fact]
    public void ACabinCleaningTruckEmptiesItsBagsIntoTheWasteDepotButWaitsWhenItIsFull()
    {
        WasteDepotController depot = VehicleWorld.Structure<WasteDepotController>(Enums.StructureType.WasteDepot,
            go => VehicleWorld.Child(VehicleWorld.Child(go, "ServiceRoadConnectors"), "Connector"), d => d.parkingSpaces = VehicleWorld.Spaces(2));
        // The door list is private, so reflection is used to fill it in place. Door0 goes at index
        // 0 and Door1 at index 1, matching bays 0 and 1.
        List<Transform> doors = (List<Transform>)typeof(WasteDepotController).GetField("wasteOffloadingDoors", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(depot);
        doors.Add(VehicleWorld.Child(depot.gameObject, "Door0").transform);
        doors.Add(VehicleWorld.Child(depot.gameObject, "Door1").transform);
        AircraftCabinCleaningTruckController truck = world.Truck<AircraftCabinCleaningTruckController>(Enums.VehicleType.AircraftCabinCleaningTruck, p => world.Traffic.aircraftCabinCleaningTruck = p);
        truck.vehicleModel.currentQuantityLoadedGoods = 30;

        depot.StartWasteOffloadingProcess(truck, 1, 30);
        Assert.True(EngineLoop.RunUntil(() => !truck.vehicleModel.goodsTransferInProgress, 2000));
        Assert.Equal(30, depot.storedWaste);
        Assert.Equal(0f, truck.CurrentQuantityLoadedGoods);
        Assert.True(doors[1].gameObject.activeSelf);

        // Nearly full, with no other depot to go to: the truck hands over what fits and waits.
        depot.storedWaste = 2490;
        truck.vehicleModel.currentQuantityLoadedGoods = 30;
        depot.StartWasteOffloadingProcess(truck, 1, 30);
        // A fixed run of frames is used because the transfer never finishes while the depot is
        // full, so waiting for it to end would only time out.
        EngineLoop.RunFrames(600);
        Assert.Equal(2500, depot.storedWaste);
        Assert.Equal(20f, truck.CurrentQuantityLoadedGoods);
        Assert.True(truck.vehicleModel.goodsTransferInProgress);
        // A full depot refuses even a single one-unit trash bag.
        Assert.False(depot.AttemptUnloadObject(Enums.DeliveryContainerType.TrashBag, Enums.DeliveryContentType.Waste, 1));
        world.AssertNoErrors();
    }
}

// The cargo bay hands trucks' cargo points out: loading points in turn, unloading at the point
// nearest the truck.
public class WeatherCargoBayTests : IDisposable
{
    private readonly VehicleWorld world = new VehicleWorld();

    public void Dispose()
    {
        world.Dispose();
    }

    private static CargoBayController CargoBay()
    {
        GameObject go = new GameObject("CargoBay");
        // The object stays inactive until every child exists. The controller added at 145 is only
        // woken when the object is activated at 148, and by then the children it may look up are
        // already in place.
        go.SetActive(false);
        VehicleWorld.Boundary(go, 1);
        GameObject belts = VehicleWorld.Child(VehicleWorld.Child(go, "Sprite"), "AttachedConveyorBelts");
        foreach (string end in new[] { "Input", "Output" })
        {
            // This produces InputConveyorBelt1 and OutputConveyorBelt1, each using its own
            // transform as the connector.
            GameObject belt = VehicleWorld.Child(VehicleWorld.Child(belts, end), end + "ConveyorBelt1");
            belt.AddComponent<ConveyorBeltNodeAttacher>().connector = belt.transform;
        }
        VehicleWorld.Child(VehicleWorld.Child(go, "Audio"), "AudioSource").AddComponent<AudioSource>();
        VehicleWorld.Child(VehicleWorld.Child(go, "RoadConnectors"), "Connector");
        GameObject points = VehicleWorld.Child(go, "LocationPoints");
        GameObject loading = VehicleWorld.Child(points, "LoadingPoints"), unloading = VehicleWorld.Child(points, "UnloadingPoints");
        for (int i = 0; i < 3; i++)
        {
            // Loading points sit at x = 0, 1, 2 and unloading points at x = 0, 10, 20. This lets
            // the asserts tell the points apart by x alone.
            GameObject pair = VehicleWorld.Child(loading, "Loading" + i, i, 0);
            VehicleWorld.Child(pair, "Park");
            VehicleWorld.Child(pair, "Drop");
            pair = VehicleWorld.Child(unloading, "Unloading" + i, 10 * i, 0);
            VehicleWorld.Child(pair, "Park");
            VehicleWorld.Child(pair, "Drop");
        }
        foreach (string child in new[] { "EmployeePointsLoading", "EmployeePointsUnloading", "VehicleEntryPointLoading", "VehicleEntryPointUnloading",
            "VehicleEntryPathLoading", "VehicleExitPathLoading", "VehicleEntryPathUnloading", "VehicleExitPathUnloading" })
            VehicleWorld.Child(points, child);
        CargoBayController bay = go.AddComponent<CargoBayController>();
        bay.parkingSpaces = VehicleWorld.Spaces(2);
        // An empty array gives the bay no sprites to tint.
        bay.colorableSprites = new SpriteRenderer[0];
        go.SetActive(true);
        return bay;
    }

    [Fact]
    public void LoadingPointsAreHandedOutInTurnAndUnloadingUsesTheNearestPoint()
    {
        CargoBayController bay = CargoBay();

        float[] loadingX = new float[4];
        for (int i = 0; i < 4; i++)
            loadingX[i] = bay.GetAvailableCargoParkingPath(Enums.TravelDirection.Departure, Vector3.zero)[0].x;
        // Four requests with three points wrap back to the first one: 0, 1, 2, 0.
        Assert.Equal(new float[] { 0, 1, 2, 0 }, loadingX);
        // From (12, 1), the distances are about 12.04 to x = 0, 2.24 to x = 10 and 8.06 to x = 20.
        // The point at x = 10 should therefore be chosen, and its path has two entries.
        Vector2[] unloading = bay.GetAvailableCargoParkingPath(Enums.TravelDirection.Arrival, new Vector3(12, 1, 0));
        Assert.Equal(2, unloading.Length);
        Assert.Equal(10f, unloading[0].x);
        world.AssertNoErrors();
    }
}
