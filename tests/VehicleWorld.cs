using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Builds vehicles and vehicle structures with the child objects their Initialize and Awake look up,
// as their prefabs carry them, over the traffic controller, on a BuildWorld grid.
internal sealed class VehicleWorld : IDisposable
{
    public readonly GameObject Root;
    public readonly TrafficController Traffic;
    private readonly BuildWorld build;

    public VehicleWorld()
    {
        build = new BuildWorld();
        Root = new GameObject("VehicleWorld");
        // The game controller is not launched: its Start, which would start the whole game, stays off.
        UnityEngine.Object.FindObjectOfType<GameController>().enabled = false;
        Child(Root, "Folders").AddComponent<FolderController>();
        TerminalAreaManager.InitializeTerminalManager();
        // The area labels over the grid: none shown.
        foreach (string displayer in new[] { "textDisplayerZone", "textDisplayerInternational", "textDisplayerTerminal" })
        {
            FieldInfo field = typeof(GridController).GetField(displayer, BindingFlags.Instance | BindingFlags.NonPublic);
            field.SetValue(GridController.Instance, Activator.CreateInstance(field.FieldType));
        }
        Root.AddComponent<BusinessController>();
        Root.AddComponent<DataPlaceholder>();
        // Two placeholder sprites per vehicle sprite list, as the scene's lists hold one per variation.
        DataPlaceholderVehicles sprites = Root.AddComponent<DataPlaceholderVehicles>();
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        foreach (FieldInfo field in typeof(DataPlaceholderVehicles).GetFields())
        {
            if (field.FieldType == typeof(Sprite[]))
                field.SetValue(sprites, new[] { sprite, sprite });
        }
        // Daylight: the sun the vehicles' lights check is bright.
        Light sun = Child(Root, "Sun").AddComponent<Light>();
        sun.intensity = 1f;
        SetField(Root.AddComponent<LightController>(), "sun", sun);
        Traffic = Root.AddComponent<TrafficController>();
        Traffic.fuelTruckPrefab = Prefab<FuelTruckController>();
        Traffic.busPrefab = Prefab<BusController>();
        Errors.Clear();
    }

    public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        child.transform.localPosition = new Vector3(x, y, 0);
        return child;
    }

    /// <summary>A prefab's Boundary with its Border from the start corner to the end corner around the pivot;
    /// the handler is rebuilt on each copy from the copy's own children.</summary>
    public static void Boundary(GameObject go, float corner)
    {
        GameObject border = Child(Child(go, "Boundary"), "Border");
        Child(border, "Start", corner, corner);
        Child(border, "End", -corner, -corner);
        go.transform.Find("Boundary").gameObject.AddComponent<BoundaryHandler>().border = null;
    }

    public static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>A vehicle prefab of type T; the traffic controller copies it, Initialize finds its parts.</summary>
    public static GameObject Prefab<T>() where T : VehicleController
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        GameObject lights = Child(go, "Lights");
        foreach (string light in new[] { "HeadLightRight", "HeadLightLeft", "RearLightRight", "RearLightLeft" })
            Child(lights, light).AddComponent<Light>();
        Child(lights, "DecorationLights");
        lights.AddComponent<VehicleLightManager>();
        GameObject audio = Child(go, "Audio");
        foreach (string source in new[] { "StartAudioSource", "PersistentEngineAudioSource", "StopAudioSource" })
        {
            AudioSource audioSource = Child(audio, source).AddComponent<AudioSource>();
            audioSource.clip = (AudioClip)Activator.CreateInstance(typeof(AudioClip), true);
            audioSource.loop = true;
        }
        audio.AddComponent<VehicleAudioManager>();
        GameObject exhaust = Child(go, "Exhaust");
        exhaust.AddComponent<ParticleSystem>();
        exhaust.AddComponent<ParticleSystemRenderer>();
        GameObject boundary = Child(go, "Boundary");
        Child(boundary, "StartPos", -2, -1);
        Child(boundary, "EndPos", 2, 1);
        GameObject hitch = Child(go, "TrailerHitch");
        foreach (string point in new[] { "TrailerAttachmentPoint", "TrailerRotationPoint", "TrailerResetPoint" })
            Child(hitch, point);
        GameObject sprite = Child(go, "Sprite");
        foreach (string part in new[] { "Chassie", "Windows", "Shadow", "FuelSign", "FuelTypeSign", "MainSprite" })
            Child(sprite, part).AddComponent<SpriteRenderer>();
        sprite.transform.Find("MainSprite").gameObject.AddComponent<VehicleMaterialSetting>();
        Child(go, "FuelLine").AddComponent<ParticleSystem>();
        GameObject doors = Child(go, "Doors");
        VehicleDoorManager doorManager = doors.AddComponent<VehicleDoorManager>();
        doorManager.frontDoorPoints = new List<Transform> { Child(doors, "FrontDoor", 1, 1).transform };
        doorManager.rearDoorPoints = new List<Transform>();
        doorManager.cargoDoorPoints = new List<Transform>();
        doorManager.transformsToHide = new List<Transform>();
        T vehicle = go.AddComponent<T>();
        vehicle.colorableParts = new SpriteRenderer[0];
        vehicle.cargoDoors = new Transform[0];
        go.SetActive(true);
        return go;
    }

    /// <summary>A Jet A-1 fuel truck spawned and queued the way a procured one is, then launched
    /// at the given place as the spawn queue launches it.</summary>
    public FuelTruckController FuelTruck(float x = 5, float y = 5)
    {
        FuelTruckController truck = Traffic.SpawnVehicleGameObject(Enums.VehicleType.FuelTruck).GetComponent<FuelTruckController>();
        truck.Initialize();
        truck.vehicleModel.vehicleType = Enums.VehicleType.FuelTruckJetA1;
        truck.vehicleModel.isOwnedByAirport = true;
        Traffic.AddVehicleToSpawnQueue(truck, true);
        truck.transform.position = new Vector3(x, y, 0);
        truck.Launch();
        return truck;
    }

    /// <summary>A truck of type T spawned by the traffic controller from the prefab handed to setPrefab,
    /// owned by the airport and known to traffic.</summary>
    public T Truck<T>(Enums.VehicleType type, Action<GameObject> setPrefab) where T : VehicleController
    {
        setPrefab(Prefab<T>());
        T truck = Traffic.SpawnVehicleGameObject(type).GetComponent<T>();
        truck.Initialize();
        truck.vehicleModel.isOwnedByAirport = true;
        Traffic.AddVehicleToList(truck);
        return truck;
    }

    /// <summary>A structure prefab: the BuildWorld boundary and sprite, the named children, then the
    /// component filled by the caller before it wakes.</summary>
    public static T Structure<T>(Enums.StructureType type, Action<GameObject> children, Action<T> fill) where T : PlaceableStructure
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        Boundary(go, 1);
        Child(go, "Sprite");
        children(go);
        T structure = go.AddComponent<T>();
        structure.structureType = type;
        structure.objectGridSize = new Vector2(2, 2);
        structure.colorableSprites = new SpriteRenderer[0];
        structure.nonLegalTiles = new Enums.TileType[0];
        fill(structure);
        go.SetActive(true);
        return structure;
    }

    /// <summary>A small fuel depot placed on the grid, with its tank holding the given fuel.</summary>
    public FuelDepotController FuelDepot(Vector2 position, float fuel)
    {
        FuelDepotController prefab = Structure<FuelDepotController>(Enums.StructureType.FuelDepot, go =>
        {
            Child(go, "InputRoadConnector");
            Child(go, "OutputRoadConnector");
            GameObject signs = Child(go.transform.Find("Sprite").gameObject, "Signs");
            Child(signs, "FuelSign").AddComponent<SpriteRenderer>();
            Child(signs, "FuelTypeSign").AddComponent<SpriteRenderer>();
            Child(go.transform.Find("Sprite").gameObject, "EmissionPoint");
            Child(go, "VehicleEntryPoint");
            Child(go, "VehicleExitPoint");
            Child(Child(go, "FuelLines"), "FuelLine0").AddComponent<ParticleSystem>();
            GameObject paths = Child(go, "VehiclePaths");
            Child(paths, "EntryPaths");
            Child(paths, "ExitPaths");
        }, depot =>
        {
            depot.objectSize = Enums.ThreeStepScale.Small;
            depot.parkingSpaces = Spaces(2, Enums.VehicleType.FuelTruck);
        });
        FuelDepotController placed = (FuelDepotController)PlacementUtils.InstantiateObject(prefab, position, 0, 0);
        placed.mainFuelTanks[0].CurrentFuelLevel = fuel;
        return placed;
    }

    /// <summary>A vehicle depot with the given number of bays, placed on the grid and connected to a service road.</summary>
    public VehicleDepotController Depot(Vector2 position, int bays)
    {
        VehicleDepotController prefab = Structure<VehicleDepotController>(Enums.StructureType.VehicleDepot, go =>
        {
            GameObject points = Child(go, "LocationPoints");
            Child(points, "VehicleEntryPointRoad", -1, -3);
            Child(points, "VehicleRestorePoint", 0, -1);
            Child(points, "VehicleExitPointRoad", 1, -3);
            Child(points, "VehicleSpawnPoint", 1, -1);
            Child(Child(go, "VisualConnectors"), "Connector", 0, -3);
        }, depot =>
        {
            depot.vehicleRestorePoint = depot.transform.Find("LocationPoints/VehicleRestorePoint");
            depot.parkingSpaces = Spaces(bays);
        });
        VehicleDepotController placed = (VehicleDepotController)PlacementUtils.InstantiateObject(prefab, position, 0, 0);
        ConnectRoad(placed.transform.Find("VisualConnectors"));
        placed.CheckConnections();
        return placed;
    }

    /// <summary>An activated service road node under each of the structure's connectors.</summary>
    public void ConnectRoad(Transform connectors)
    {
        foreach (Transform connector in connectors)
            Traffic.CreateNewNode(connector.position, Enums.RoadType.ServiceRoad, false, false, null, 0).activated = true;
    }

    /// <summary>A straight service road from one road node place to another (nodes 4 apart, at 4k + 0.5),
    /// activated and linked both ways as its placed pieces link them.</summary>
    public void Road(Vector2 from, Vector2 to)
    {
        Nodes.RoadNode last = null;
        int steps = (int)(Vector2.Distance(from, to) / 4);
        for (int i = 0; i <= steps; i++)
        {
            Nodes.RoadNode node = Traffic.CreateNewNode(Vector2.Lerp(from, to, (float)i / steps), Enums.RoadType.ServiceRoad, false, false, null, 0);
            node.activated = true;
            if (last != null)
            {
                last.frontNode = node;
                node.backNode = last;
            }
            last = node;
        }
    }

    public static List<ParkingSpace> Spaces(int count, Enums.VehicleType type = Enums.VehicleType.Unspecified)
    {
        List<ParkingSpace> spaces = new List<ParkingSpace>();
        for (int i = 0; i < count; i++)
            spaces.Add(new ParkingSpace { specificVehicleType = type });
        return spaces;
    }

    public static AudioSource Source(VehicleController vehicle, string name)
    {
        return vehicle.transform.Find("Audio/" + name).GetComponent<AudioSource>();
    }

    /// <summary>The errors and exceptions logged, as the BuildWorld under it collects them.</summary>
    public List<string> Errors => build.Errors;

    public void AssertNoErrors()
    {
        Xunit.Assert.True(Errors.Count == 0, string.Join("\n----\n", Errors));
    }

    public void Dispose()
    {
        build.Dispose();
    }
}
