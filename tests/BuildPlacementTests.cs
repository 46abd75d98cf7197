/*
 * Exercises building placement against a BuildWorld fixture that each test builds in its
 * constructor and disposes afterwards: objects are created with PlacementUtils.InstantiateObject
 * and then looked up, demolished, queued for construction or confirmed from planning through the
 * singleton controllers. Construction and demolition only go through the ConstructionController
 * queue once simulateConstruction is set; before that they take effect at once. The last two tests
 * reach into lights and the build menu's description cache, which holds its state for the whole
 * process and so is cleared and rebuilt by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BuildPlacementTests : IDisposable
{
    /// <summary>
    /// Fresh per test, since xUnit builds a new class instance for each fact; its Errors list is
    /// checked empty at the end of most tests.
    /// </summary>
    private readonly BuildWorld world;

    public BuildPlacementTests()
    {
        world = new BuildWorld();
    }

    public void Dispose()
    {
        world.Dispose();
    }

    [Fact]
    public void PlacedObjectIsFoundByReferenceUntilDemolished()
    {
        // One prefab serves all three objects, so they share a structure type and the count checks
        // below count exactly these.
        AirportDecoration prefab = BuildWorld.Prefab<AirportDecoration>();
        PlaceableObject[] placed = new PlaceableObject[3];
        for (int i = 0; i < placed.Length; i++)
        {
            // Consecutive x positions (10, 11 and 12 at y 10) keep the three objects on separate
            // grid cells, which the cell lookup at x 12 relies on.
            placed[i] = PlacementUtils.InstantiateObject(prefab, new Vector2(10 + i, 10), 0, 0);
        }

        Assert.Same(placed[1], BuildingController.Instance.GetObjectByReferenceID<AirportDecoration>(placed[1].ReferenceID));
        // The same object must come back through both the int ReferenceID and the ReferenceBytes
        // form of its key.
        Assert.True(BuildingController.Instance.TryGetObjectByReferenceID(placed[1].ReferenceBytes, out PlaceableStructure byBytes));
        Assert.Same(placed[1], byBytes);
        Assert.Same(placed[2], GridController.Instance.GetListOfAllObjectsFromVector<PlaceableObject>(new Vector3(12, 10, 0))[0]);
        Assert.True(placed[0].isBuilt);

        // Removing the first object moves the last one into its slot; the moved one must still be removable.
        DemolitionController.Instance.DemolishSinglePlaceableObject(placed[0]);
        DemolitionController.Instance.DemolishSinglePlaceableObject(placed[2]);

        // Existence is checked by ID for one object and by bytes for the other, so both key forms
        // are shown to be dropped.
        Assert.False(BuildingController.Instance.CheckIfObjectExists(placed[0].ReferenceID));
        Assert.False(BuildingController.Instance.CheckIfObjectExists(placed[2].ReferenceBytes));
        Assert.Empty(GridController.Instance.GetListOfAllObjectsFromVector<PlaceableObject>(new Vector3(12, 10, 0)));
        // Only placed[1] is left, so it must be the sole entry of its type, the only object listed
        // and absent from the cleared cell.
        Assert.Same(placed[1], BuildingController.Instance.GetArrayOfSpecificStructureType(prefab.structureType)[0]);
        Assert.Equal(1, BuildingController.Instance.GetNbrOfSpecificStructureTypesInWorld(prefab.structureType));
        Assert.Equal(1, BuildingController.Instance.GetObjectListCount());
        Assert.Empty(world.Errors);
    }

    [Fact]
    public void DemolishingRefundsHalfWhenBuiltAndAllWhenNotYetStarted()
    {
        AirportDecoration prefab = BuildWorld.Prefab<AirportDecoration>(cost: 100f, overlay: true);
        prefab.objectQuality = Enums.QualityType.High;
        prefab.operationsCost = 35f;
        // Taken before either placement, so the later funds checks are cumulative: the second one
        // requires 200 more on top of the first demolition's 100.
        float funds = world.Economy.economyData.funds;

        PlaceableObject built = PlacementUtils.InstantiateObject(prefab, new Vector2(10, 10), 0, 0);
        Assert.Equal(20f, world.Economy.TotalOperationCost);
        DemolitionController.Instance.DemolishSinglePlaceableObject(built);
        Assert.Equal(funds + 100f, world.Economy.economyData.funds);
        Assert.Equal(100f, world.Economy.HourlyEconomy.refunds);
        Assert.Equal(0f, world.Economy.TotalOperationCost);

        // Set only now, after the first object was built at once, so that this placement is queued
        // and not yet started when it is demolished.
        ConstructionController.Instance.simulateConstruction = true;
        PlaceableObject queued = PlacementUtils.InstantiateObject(prefab, new Vector2(12, 10), 0, 0);
        Assert.False(queued.isBuilt);
        DemolitionController.Instance.DemolishSinglePlaceableObject(queued);
        Assert.Equal(funds + 300f, world.Economy.economyData.funds);
        // Demolishing an unstarted object must also drop its pending construction orders.
        Assert.Equal(0, ConstructionController.Instance.constructionData.Count);
        Assert.False(BuildingController.Instance.CheckIfObjectExists(queued.ReferenceID));
        Assert.Empty(world.Errors);
    }

    [Fact]
    public void QueuedConstructionIsWorkedOffAndCompletes()
    {
        ConstructionController.Instance.simulateConstruction = true;
        AirportDecoration prefab = BuildWorld.Prefab<AirportDecoration>(overlay: true);
        // With 20 units of energy required, each 10-unit call below moves completion by 0.5.
        prefab.constructionEnergyRequired = 20;
        prefab.nbrOfContractorsPossible = 2;

        PlaceableObject placed = PlacementUtils.InstantiateObject(prefab, new Vector2(10, 10), 0, 0);
        ConstructionSimulationData data = ConstructionController.Instance.constructionData;
        Assert.False(placed.isBuilt);
        Assert.True(placed.constructionInProgress);
        // Two possible contractors produce two orders for the one object.
        Assert.Equal(2, data.GetOrdersByObjectReferenceID(placed.ReferenceID).Count);
        Assert.Equal(1, BuildingController.Instance.GetNbrOfObjectsToConstruct().Item1);

        // What a contractor does with its order: put work in until complete, then report it.
        ConstructionOrder order = data.orderQueue[0];
        placed.ConstructObject(10f, order.operationType);
        Assert.Equal(0.5f, placed.GetConstructionCompletionPercentage());
        placed.ConstructObject(10f, order.operationType);
        // Only one of the two orders is reported, yet the queue must end empty and the object
        // built.
        ConstructionController.Instance.ReportOperationCompletion(order);

        Assert.True(placed.isBuilt);
        Assert.False(placed.constructionInProgress);
        Assert.Equal(0, data.Count);
        Assert.Equal(0, BuildingController.Instance.GetNbrOfObjectsToConstruct().Item1);
        Assert.Equal(1f, StatisticsRepository.Instance.GetCurrentStatisticValue(Enums.StatisticType.StructuresBuilt));
        Assert.Empty(world.Errors);
    }

    [Fact]
    public void PlannedObjectWithoutOverlayIsBuiltWhenConfirmed()
    {
        AirportDecoration prefab = BuildWorld.Prefab<AirportDecoration>();
        // Marked planned on the prefab, so the instance starts planned and, having no overlay,
        // unbuilt until confirmed.
        prefab.IsPlanned = true;
        PlaceableObject planned = PlacementUtils.InstantiateObject(prefab, new Vector2(10, 10), 0, 0);
        Assert.False(planned.isBuilt);

        BuildingController.Instance.BuildPlannedObjects(new System.Collections.Generic.List<PlaceableObject> { planned });

        Assert.False(planned.IsPlanned);
        Assert.True(planned.isBuilt);
        Assert.Empty(world.Errors);
    }

    [Fact]
    public void DemolitionOfBuiltObjectIsQueuedCancellableAndWorkedOff()
    {
        AirportDecoration prefab = BuildWorld.Prefab<AirportDecoration>(cost: 100f, overlay: true);
        prefab.constructionEnergyRequired = 20;
        PlaceableObject placed = PlacementUtils.InstantiateObject(prefab, new Vector2(10, 10), 0, 0);
        // Set after placement: the object is already built, and only its demolition goes through
        // the queue.
        ConstructionController.Instance.simulateConstruction = true;
        ConstructionSimulationData data = ConstructionController.Instance.constructionData;
        float funds = world.Economy.economyData.funds;

        DemolitionController.Instance.DemolishSinglePlaceableObject(placed);
        Assert.True(placed.isMarkedForDemolish);
        Assert.Equal(Enums.ConstructionOperation.Deconstruct, data.orderQueue[0].operationType);
        // One deconstruction pending and nothing to construct.
        Assert.Equal(new Tuple<int, int, int>(0, 0, 1), BuildingController.Instance.GetNbrOfObjectsToConstruct());

        // Asking again before any work is done takes it off the queue, still built.
        DemolitionController.Instance.DemolishSinglePlaceableObject(placed);
        Assert.True(placed.isBuilt);
        Assert.False(placed.isMarkedForDemolish);
        Assert.Equal(0, data.Count);

        DemolitionController.Instance.DemolishSinglePlaceableObject(placed);
        ConstructionOrder order = data.orderQueue[0];
        // Deconstruction counts down: 20 units against 20 required take completion from 1 to 0.
        placed.ConstructObject(20f, order.operationType);
        Assert.Equal(0f, placed.GetConstructionCompletionPercentage());
        ConstructionController.Instance.ReportOperationCompletion(order);

        Assert.False(BuildingController.Instance.CheckIfObjectExists(placed.ReferenceID));
        Assert.Equal(0, data.Count);
        // Refunds 50 for a built object costing 100, half its cost.
        Assert.Equal(funds + 50f, world.Economy.economyData.funds);
        Assert.Empty(world.Errors);
    }

    [Fact]
    public void LightsHiddenWhileATimedSwitchOnIsUnderWayStayOff()
    {
        // The game controller is not launched: its Start, which would start the whole game, stays off.
        world.Root.GetComponent<GameController>().enabled = false;
        // The controller's private sun field is filled by reflection with a bare Light.
        VehicleWorld.SetField(world.Root.AddComponent<LightController>(), "sun", new GameObject("Sun").AddComponent<Light>());
        // Hour 0 as the tarmac lights' switch-on hour.
        AirportController.Instance.AirportData.tarmacLightsOnTimeHour = 0;
        AirportDecoration decoration = BuildWorld.Prefab<AirportDecoration>();
        decoration.isPlaced = decoration.isBuilt = decoration.isActivated = true;
        GameobjectToggler[] lamps = { new GameObject("Lamp").AddComponent<GameobjectToggler>(), new GameObject("Lamp").AddComponent<GameobjectToggler>() };
        GameObject lightsObject = new GameObject("Lights");
        // Kept inactive until every field below is set, so the handler's Unity lifecycle callbacks
        // run only once its parent, lamps and empty material arrays are in place.
        lightsObject.SetActive(false);
        ObjectLightHandler lights = lightsObject.AddComponent<ObjectLightHandler>();
        lights.parentObject = decoration;
        lights.lights = new[] { lamps[0].transform, lamps[1].transform };
        lights.lightingMode = Enums.LightingMode.Timed;
        lights.spriteMaterialToToggle = new SpriteRenderer[0];
        lights.meshRendererMaterialToToggle = new MeshRenderer[0];
        lightsObject.SetActive(true);

        // Activated, the lamps come on one by one; hidden meanwhile, all go off at once.
        lights.NotifyOnActivate();
        lights.NotifyOnShowHide(false);
        // Sixty frames give any timed switch-on time to reach the lamps; both must still be off.
        EngineLoop.RunFrames(60);

        Assert.False(lamps[0].state || lamps[1].state);
        Assert.Empty(world.Errors);
    }

    /// <summary>
    /// The object is deactivated before the component is added, so the component's Awake does not
    /// run on these bare menu prefabs.
    /// </summary>
    private static GameObject Described<T>() where T : PlaceableObject
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.AddComponent<T>();
        return go;
    }

    [Fact]
    public void BuildMenuDescribesBaggageClaimAreasByTheirOwnRoomPrefab()
    {
        BuildingController buildings = BuildingController.Instance;
        buildings.genericZone = Described<GenericZone>();
        buildings.specificZone = Described<SpecificZone>();
        buildings.room = Described<PlaceableRoom>();
        buildings.baggageClaimRoom = Described<BaggageClaimRoom>();
        // The descriptions are cached once per process: take them again from these prefabs.
        List<PlaceableObject> cached = (List<PlaceableObject>)typeof(ObjectDescriptionController).GetField("listOfObjects", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        cached.Clear();
        typeof(ObjectDescriptionController).GetMethod("GenerateZoneAndRoomDescriptions", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);

        // The baggage claim area must resolve to the baggageClaimRoom prefab's component, while
        // another room type such as Bathroom still resolves to the generic room prefab.
        Assert.Same(buildings.baggageClaimRoom.GetComponent<BaggageClaimRoom>(), ObjectDescriptionController.GetObjectDescription(Enums.RoomType.BaggageClaimArea));
        Assert.Same(buildings.room.GetComponent<PlaceableRoom>(), ObjectDescriptionController.GetObjectDescription(Enums.RoomType.Bathroom));
    }
}
