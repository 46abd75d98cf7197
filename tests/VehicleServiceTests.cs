/*
 * Each test gets its own VehicleWorld, since xUnit builds a new instance of the class per test and
 * disposes it afterwards. The tests drive fuel trucks, buses, baggage carts and a fuel depot
 * through their public methods, reach private members such as ShutDown, MoveThroughDirectPath and
 * currentTrailerLink by reflection, and advance the engine with EngineLoop when coroutines or
 * deferred destruction must run. Every test ends with AssertNoErrors, so a logged error or
 * exception fails the test even when its other assertions pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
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

        // The second argument true is the silent case: the truck must end up operated while its
        // StartAudioSource stays quiet.
        truck.Startup(false, true);

        Assert.True(truck.IsOperated);
        Assert.False(VehicleWorld.Source(truck, "StartAudioSource").isPlaying);
        world.AssertNoErrors();
    }

    [Fact]
    public void ServiceVehicleWithoutAnEngineLoopStartsRunsAndShutsDown()
    {
        // A prefab without the engine loop child: its manager never finds the source.
        Transform audio = world.Traffic.fuelTruckPrefab.transform.Find("Audio");
        // The child is removed from the prefab before spawning, so the spawned copy has no engine
        // loop object at all.
        UnityEngine.Object.DestroyImmediate(audio.Find("PersistentEngineAudioSource").gameObject);
        // The manager's field is cleared as well, so the copy carries no reference to the removed
        // source.
        audio.GetComponent<VehicleAudioManager>().persistentEngineAudioSource = null;
        FuelTruckController truck = world.FuelTruck();

        truck.Startup(false);
        // Three frames let the start sound begin before shutdown; ShutDown is non-public on
        // VehicleController and is invoked with a single false argument.
        EngineLoop.RunFrames(3);
        Assert.True(VehicleWorld.Source(truck, "StartAudioSource").isPlaying);
        typeof(VehicleController).GetMethod("ShutDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(truck, new object[] { false });

        Assert.False(truck.IsOperated);
        world.AssertNoErrors();
    }

    [Fact]
    public void ABusWhoseDoorsHaveNoAnimatorFlipsThemWhenItTurnsAround()
    {
        // The lambda stores the freshly built prefab as the bus prefab, so the traffic controller
        // spawns this bus from it.
        BusController bus = world.Truck<BusController>(Enums.VehicleType.Bus, p => world.Traffic.busPrefab = p);
        bus.canFlipSprites = true;
        bus.doorManager.doorsToFlipX = new SpriteRenderer[0];
        // Only the Y list gets a renderer, added straight onto the front door point, which has no
        // animator.
        bus.doorManager.doorsToFlipY = new[] { bus.doorManager.frontDoorPoints[0].gameObject.AddComponent<SpriteRenderer>() };

        bus.FlipSprites(true);

        Assert.True(bus.doorManager.doorsToFlipY[0].flipY);
        world.AssertNoErrors();
    }

    [Fact]
    public void ABusThatTurnsAroundMirrorsTheDoorsItFlipsOnXAcrossX()
    {
        BusController bus = world.Truck<BusController>(Enums.VehicleType.Bus, p => world.Traffic.busPrefab = p);
        bus.canFlipSprites = true;
        Transform door = bus.doorManager.frontDoorPoints[0];
        // Worked example: the door sits at (-1, 1); flipping mirrors x only, giving (1, 1) as
        // asserted below.
        door.localPosition = new Vector3(-1, 1, 0);
        bus.doorManager.doorsToFlipX = new[] { door.gameObject.AddComponent<SpriteRenderer>() };
        bus.doorManager.doorsToFlipY = new SpriteRenderer[0];

        bus.FlipSprites(true);

        Assert.True(bus.doorManager.doorsToFlipX[0].flipX);
        Assert.Equal(new Vector3(1, 1, 0), door.localPosition);
        world.AssertNoErrors();
    }

    [Fact]
    public void ForcedMaterialsReachEveryCartAndLinkOfAChainAlreadyInside()
    {
        BaggageWorld.BaggageCartPrefab(world);
        TrailerController first = world.Traffic.SpawnTrailer(Enums.TrailerType.BaggageCart);
        // Attaching two carts gives a chain of three, so the loop checks three chassis and two
        // links, because the last cart has no child.
        first.AttachTrailer(Enums.TrailerType.BaggageCart, 2, Color.white, 0);
        first.isInside = true;
        Material forced = new Material((Shader)null);

        first.ForceSpriteMaterials(forced, true);

        // currentTrailerLink is private and is read by reflection for each cart in turn.
        FieldInfo link = typeof(TrailerController).GetField("currentTrailerLink", BindingFlags.Instance | BindingFlags.NonPublic);
        TrailerController cart = first;
        for (int i = 0; i < 3; i++)
        {
            Assert.Same(forced, cart.transform.Find("Sprite/Chassie").GetComponent<SpriteRenderer>().sharedMaterial);
            if (i < 2)
            {
                Assert.Same(forced, ((GameObject)link.GetValue(cart)).GetComponent<SpriteRenderer>().sharedMaterial);
                // The walk moves to the child cart through its attached child reference ID.
                cart = world.Traffic.GetTrailerByReferenceID<TrailerController>(cart.TrailerModel.attachedChildTrailerReferenceID);
            }
        }
        world.AssertNoErrors();
    }

    [Fact]
    public void ARemovedCartTakesTheLinkToItsChildAlong()
    {
        BaggageWorld.BaggageCartPrefab(world);
        TrailerController first = world.Traffic.SpawnTrailer(Enums.TrailerType.BaggageCart);
        first.AttachTrailer(Enums.TrailerType.BaggageCart, 1, Color.white, 0);
        GameObject link = (GameObject)typeof(TrailerController).GetField("currentTrailerLink", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(first);
        Assert.NotNull(link);

        first.RemoveSelf();
        // One frame is run because Unity destroys objects at the end of a frame, not during the
        // call.
        EngineLoop.RunFrames(1);

        // The == operator uses Unity's overloaded null check, which sees the destroyed object;
        // Assert.Null would still see a live managed reference.
        Assert.True(link == null);
        world.AssertNoErrors();
    }

    [Fact]
    public void InstantSpawnsJoinTheQueueBehindItsHeadAndFluidTrucksWaitForACheckpoint()
    {
        // The fuel truck is already at the head of the spawn queue before the instant spawns.
        FuelTruckController truck = world.FuelTruck();

        world.Traffic.SpawnVehicleInstantly(Enums.VehicleType.Bus);
        world.Traffic.SpawnVehicleInstantly(Enums.VehicleType.ContractorShuttle);
        world.Traffic.SpawnVehicleInstantly(Enums.VehicleType.FluidSupplyTruck);

        // Only three entries: the fluid supply truck does not join the queue. The shuttle, spawned
        // after the bus, ends up ahead of it, right behind the head.
        Assert.Equal(3, world.Traffic.vehicleQueue.Count);
        Assert.Same(truck, world.Traffic.vehicleQueue[0].Item1);
        VehicleController shuttle = world.Traffic.vehicleQueue[1].Item1;
        VehicleController bus = world.Traffic.vehicleQueue[2].Item1;
        Assert.Equal(Enums.VehicleType.ContractorShuttle, shuttle.VehicleType);
        Assert.Equal(Enums.VehicleType.Bus, bus.VehicleType);
        // A contractor shuttle is spawned as a BusController.
        Assert.IsType<BusController>(shuttle);
        Assert.Same(bus, world.Traffic.GetVehicleByReferenceID<BusController>(bus.ReferenceID));
        Assert.Equal(3, world.Traffic.GetVehicleArray().Length);
        // The queued bus has not launched yet, so its object stays inactive.
        Assert.False(bus.gameObject.activeSelf);
        world.AssertNoErrors();
    }

    [Fact]
    public void FuelTruckRefillingAtADepotGetsWhatTheTankGivesUp()
    {
        // The depot at (10, 10) holds 5000 fuel, and the truck stands two units away at (12, 10).
        FuelDepotController depot = world.FuelDepot(new Vector2(10, 10), 5000f);
        FuelTruckController truck = world.FuelTruck(12, 10);
        truck.ServiceVehicleModel.currentFuelDepotReferenceID = depot.ReferenceID;
        truck.vehicleModel.parkingSpaceIndex = 0;

        truck.StartCoroutine(truck.WaitForFuelTruckRefuelingCompletion());
        // The loop is bounded at 2000; the result is all 5000 in the truck and an empty tank.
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
        // With a cap of 0.5, a tank at 25 percent still wants fuel, and a tank at exactly 50
        // percent does not, so reaching the cap ends the demand.
        depot.RefillMaxPercentage = 0.5f;
        depot.mainFuelTanks[0].CurrentFuelLevel = depot.mainFuelTanks[0].TankCapacity * 0.25f;
        Assert.True(depot.IsIncomingShipmentStillDesired());

        depot.mainFuelTanks[0].CurrentFuelLevel = depot.mainFuelTanks[0].TankCapacity * 0.5f;
        Assert.False(depot.IsIncomingShipmentStillDesired());
        world.AssertNoErrors();
    }

    [Fact]
    public void ATruckThatPassedSlowlyOutOfItsSpotStillDrivesItsNextPath()
    {
        FuelTruckController truck = world.FuelTruck(10, 10);
        truck.vehicleModel.isOccupied = true;
        bool passed = false, driven = false;
        // Out of its spot as a belt loader lets a service truck out: a short way, given 2.5 seconds.
        truck.StartCoroutine(Then(truck.PassSlowlyThroughDirectPath(new VehicleNonNodePath(new List<Vector2> { new Vector2(10, 10), new Vector2(12, 10) }), 2.5f), () => passed = true));
        EngineLoop.RunUntil(() => passed, 3000);
        Assert.True(passed);
        Vector3 before = truck.transform.position;

        // MoveThroughDirectPath is non-public; it is invoked forward along (12, 10) to (12, 20),
        // with two false flags.
        IEnumerator next = (IEnumerator)typeof(VehicleController).GetMethod("MoveThroughDirectPath", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(truck, new object[] { new VehicleNonNodePath(new List<Vector2> { new Vector2(12, 10), new Vector2(12, 20) }), Enums.PathDirection.Forward, false, false });
        truck.StartCoroutine(Then(next, () => driven = true));
        EngineLoop.RunUntil(() => driven, 3000);

        Assert.True(driven);
        // Moving more than 5 units shows the second path was actually driven and did not end at
        // once.
        Assert.True(Vector3.Distance(before, truck.transform.position) > 5f, before + " -> " + truck.transform.position);
        world.AssertNoErrors();
    }

    // The click test of a vehicle's hitbox, as the selection runs it: the truck spans x 3..7 and y 4..6.
    [Fact]
    public void AClickSelectsATruckOnlyWithinItsHitbox()
    {
        // The truck is placed at (5, 5), so its hitbox covers x 3..7 and y 4..6.
        GameWorldClickData click = world.FuelTruck(5, 5).GetGameWorldClickData();

        // (6.5, 5.97) lies just inside the top edge; (7.02, 5) lies just past the front edge at x
        // 7.
        Assert.True(Utils.IsPointWithinRectangle(click.worldPosition, click.hitboxes[0], click.rotation, new Vector2(6.5f, 5.97f)));
        Assert.False(Utils.IsPointWithinRectangle(click.worldPosition, click.hitboxes[0], click.rotation, new Vector2(7.02f, 5f)));
        // In line with its front edge, but well below the truck.
        Assert.False(Utils.IsPointWithinRectangle(click.worldPosition, click.hitboxes[0], click.rotation, new Vector2(7f, 1f)));
        world.AssertNoErrors();
    }

    /// <summary>
    /// In a Unity coroutine, yielding a nested IEnumerator runs it to completion first, so after
    /// only runs once the wrapped routine has finished.
    /// </summary>
    private static IEnumerator Then(IEnumerator routine, Action after)
    {
        yield return routine;
        after();
    }
}
