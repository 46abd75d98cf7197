using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Builds the baggage handling system's pieces with the child objects their Awake looks up, as their
// prefabs carry them, and places them as the player does: belt lines dragged cell by cell, a cargo bay,
// a bag-drop check-in desk and belt scanners; and the service truck with its baggage cart and the ramp
// agents that move bags between a cargo bay and an aircraft. Belt nodes sit one unit apart on whole
// positions; a belt node's rotation is its heading (0 east, 90 north, 180 west, 270 south).
internal static class BaggageWorld
{
    /// <summary>The scene's belt node registry and belt path requester (one request a frame, no thread),
    /// and the vehicle path requester the trucks ask for their routes (with the person systems in place,
    /// threads are off: a path comes in the frame it is asked for), if the scene has none yet.</summary>
    public static void BeltSystem(GameObject root)
    {
        root.AddComponent<ConveyorBeltSystemController>();
        root.AddComponent<PathRequestManagerConveyorBelt>().Initialize();
        if (UnityEngine.Object.FindObjectOfType<PathRequestManagerVehicle>() == null)
            root.AddComponent<PathRequestManagerVehicle>().Initialize();
    }

    /// <summary>The placement and construction overlay the item's prefab carries.</summary>
    private static void Overlay(GameObject go)
    {
        GameObject overlay = VehicleWorld.Child(go, "Overlay");
        VehicleWorld.Child(overlay, "OverlaySprite").AddComponent<SpriteRenderer>();
        overlay.AddComponent<OverlayHandler>();
    }

    /// <summary>The baggage cart prefab the traffic controller hitches to service trucks: its chassis, the
    /// slots bags ride in, its hitch points and the points bags are handed on and off at; with the link
    /// prefab a cart is towed by.</summary>
    public static void BaggageCartPrefab(VehicleWorld world)
    {
        GameObject go = new GameObject("BaggageCart");
        go.SetActive(false);
        VehicleWorld.Child(VehicleWorld.Child(go, "Sprite"), "Chassie").AddComponent<SpriteRenderer>();
        GameObject slots = VehicleWorld.Child(go, "CargoStoragePositions");
        for (int i = 0; i < 8; i++)
            VehicleWorld.Child(slots, "Slot" + i, -0.5f + (i % 2), -0.75f + (i / 2) * 0.5f);
        VehicleWorld.Child(go, "RearTrailerAttachmentPosition", -1.2f, 0);
        VehicleWorld.Child(go, "FrontTrailerPosition", 1.2f, 0);
        VehicleWorld.Child(go, "TrailerResetPosition", -2.4f, 0);
        VehicleWorld.Child(go, "InteractionLoadingPosition", 0, 1.5f);
        VehicleWorld.Child(go, "InteractionUnloadingPosition", 0, -1.5f);
        go.AddComponent<TrailerController>();
        world.Traffic.baggageCartPrefab = go;
        GameObject link = new GameObject("TrailerLink");
        link.SetActive(false);
        link.AddComponent<SpriteRenderer>();
        VehicleWorld.Child(link, "AttachmentPoint", -0.5f, 0);
        DataPlaceholderVehicles.Instance.trailerLink = link;
    }

    /// <summary>What moves bags between a cargo bay and an aircraft: the employee prefab the pool makes
    /// hired staff from, the baggage cart prefab, an airport service truck with its operator, the
    /// airliner's cargo door behind its wing; the player runs the ramp agents' service round.</summary>
    public static ServiceTruckController Ramp(VehicleWorld world)
    {
        ObjectPoolController.Instance.personPrefabs.employee = new GameObject("Employee", typeof(EmployeeController));
        BaggageCartPrefab(world);
        ServiceTruckController truck = world.Truck<ServiceTruckController>(Enums.VehicleType.ServiceTruck, prefab =>
        {
            VehicleWorld.Child(prefab.transform.Find("Sprite").gameObject, "Operator").AddComponent<SpriteRenderer>();
            world.Traffic.serviceTruckPrefab = prefab;
        });
        AircraftDoorManager doors = AirTrafficController.Instance.aircraftPrefabs[0].GetComponentInChildren<AircraftDoorManager>();
        doors.cargoDoors = new[] { VehicleWorld.Child(doors.gameObject, "CargoDoor0", 1, -1).transform };
        AirportController.Instance.AirportData.rampAgentServiceRoundEnabled = true;
        return truck;
    }

    /// <summary>The truck on its way along the service road at the given place, and the four ramp agents
    /// the baggage system asks for, arrived side by side from the other place.</summary>
    public static void Crew(ServiceTruckController truck, Vector3 truckAt, Vector3 agentsAt)
    {
        truck.transform.position = truckAt;
        truck.vehicleModel.isAtAirport = true;
        truck.vehicleModel.roadType = Enums.RoadType.ServiceRoad;
        truck.Launch();
        for (int i = 0; i < 4; i++)
            StaffWorkTests.Hired(Enums.EmployeeType.RampAgent, agentsAt + Vector3.right * i);
    }

    /// <summary>What the truck is doing and where, and where its bags are, for failure messages.</summary>
    public static string Trace(ServiceTruckController truck, IEnumerable<BagController> bags)
    {
        return $"truck {truck.ServiceVehicleModel.currentActivity} at {truck.Position}; bags: " + string.Join(", ", bags.Select(b => $"{b.TransportableAssetModel.assetAction} at {b.Position}, on cart {b.AssetModel.isOnTrailer}, on aircraft {b.AssetModel.isOnAircraft}"));
    }

    /// <summary>A belt node attacher on its own child (its connector), owned by the item it belongs to.</summary>
    public static ConveyorBeltNodeAttacher Node(GameObject parent, string name, float x, float y, Enums.ConveyorBeltNodeType type)
    {
        GameObject child = VehicleWorld.Child(parent, name, x, y);
        ConveyorBeltNodeAttacher attacher = child.AddComponent<ConveyorBeltNodeAttacher>();
        attacher.connector = child.transform;
        attacher.inputNodeType = type;
        attacher.autoFindNeighbours = true;
        attacher.nonAllowedTransforms = new Transform[0];
        attacher.cantGetPlaceableObject = true;
        return attacher;
    }

    /// <summary>The plain belt piece prefab (variation 0): its node on itself, the frame sprite and the
    /// arrow and belt quads its builder turns.</summary>
    public static ConveyorBeltModel BeltPrefab()
    {
        MeshFlipAnimator[] quads = new MeshFlipAnimator[2];
        ConveyorBeltModel prefab = PaxWorld.Item<ConveyorBeltModel>(Enums.ItemType.ConveyorBelt, new Enums.PersonType[0], go =>
        {
            VehicleWorld.Child(go.transform.Find("Sprite").gameObject, "Frame").AddComponent<SpriteRenderer>();
            string[] names = { "ArrowQuad", "BeltQuad" };
            for (int i = 0; i < quads.Length; i++)
            {
                GameObject quad = VehicleWorld.Child(go, names[i]);
                quad.AddComponent<MeshRenderer>();
                quads[i] = quad.AddComponent<MeshFlipAnimator>();
            }
            ConveyorBeltNodeAttacher attacher = go.AddComponent<ConveyorBeltNodeAttacher>();
            attacher.connector = go.transform;
            attacher.inputNodeType = Enums.ConveyorBeltNodeType.OvergroundBelt;
            attacher.autoFindNeighbours = true;
            attacher.nonAllowedTransforms = new Transform[0];
            go.AddComponent<ConveyorBeltBuilder>().enableBuilder = true;
            Overlay(go);
        }, belt =>
        {
            belt.hasOverlaySprite = true;
            belt.conveyorBeltNodeType = Enums.ConveyorBeltNodeType.OvergroundBelt;
            belt.objectSize = Enums.ThreeStepScale.Small;
            belt.objectQuality = Enums.QualityType.Low;
            foreach (MeshFlipAnimator quad in quads)
                quad.parentObject = belt;
        });
        return prefab;
    }

    /// <summary>A straight belt line dragged from one cell to the other, both included, with the plain belt
    /// chosen and the piece turned to the line's heading, as the player lays it; the pieces it placed.</summary>
    public static List<ConveyorBeltModel> BeltLine(ConveyorBeltModel prefab, Vector2 from, Vector2 to, int floor = 0)
    {
        Vector2 step = to - from;
        int cells = (int)Mathf.Max(Mathf.Abs(step.x), Mathf.Abs(step.y));
        step = cells == 0 ? Vector2.zero : step / cells;
        int heading = step.x > 0 ? 0 : step.y > 0 ? 90 : step.x < 0 ? 180 : step.y < 0 ? 270 : (int)prefab.transform.eulerAngles.z;
        VariationsHandler.CurrentVariationSizeType = Enums.ThreeStepScale.Small;
        VariationsHandler.CurrentVariationQualityType = Enums.QualityType.Low;
        VariationsHandler.currentVariationIndex = 0;
        prefab.transform.eulerAngles = new Vector3(0, 0, heading);
        List<ConveyorBeltModel> placed = new List<ConveyorBeltModel>();
        for (int i = 0; i <= cells; i++)
        {
            Vector2 cell = from + step * i;
            PlacementUtils.InstantiateTiles(prefab, cell, heading, floor);
            ConveyorBeltModel belt = GridManager.GetItemByTypeFromPosition<ConveyorBeltModel>(Utils.SetZ(cell, floor));
            if (belt != null)
                placed.Add(belt);
        }
        // Once the drag is let go, the pieces in and around the line take their shapes.
        Vector2 max = new Vector2(Mathf.Max(from.x, to.x), Mathf.Max(from.y, to.y));
        Vector2 min = new Vector2(Mathf.Min(from.x, to.x), Mathf.Min(from.y, to.y));
        prefab.UpdateBuilders(max + Vector2.one / 2f, min - Vector2.one / 2f);
        return placed;
    }

    /// <summary>A cargo bay placed as the player places it, at the given rotation. Unturned, its departure
    /// (input) belt node is 2 below and 1 left of its centre, heading north into it, and its arrival
    /// (output) node 2 below and 1 right, heading south out of it; bags park on its loading or unloading
    /// points inside it, trucks come in at its top.</summary>
    public static CargoBayController CargoBay(Vector2 position, float rotation = 0)
    {
        GameObject go = new GameObject("CargoBay");
        go.SetActive(false);
        VehicleWorld.Boundary(go, 1);
        GameObject sprite = VehicleWorld.Child(go, "Sprite");
        sprite.AddComponent<SpriteRenderer>();
        GameObject belts = VehicleWorld.Child(sprite, "AttachedConveyorBelts");
        ConveyorBeltNodeAttacher input = Node(VehicleWorld.Child(belts, "Input"), "InputConveyorBelt1", -1, -2, Enums.ConveyorBeltNodeType.BaggageBayDeparture);
        ConveyorBeltNodeAttacher output = Node(VehicleWorld.Child(belts, "Output"), "OutputConveyorBelt1", 1, -2, Enums.ConveyorBeltNodeType.BaggageBayArrival);
        GameObject points = VehicleWorld.Child(go, "LocationPoints");
        // Each parking point: where a bag first goes, then where it rests.
        GameObject loading = VehicleWorld.Child(points, "LoadingPoints");
        GameObject unloading = VehicleWorld.Child(points, "UnloadingPoints");
        for (int i = 0; i < 2; i++)
        {
            GameObject load = VehicleWorld.Child(loading, "LoadingPoint" + i);
            VehicleWorld.Child(load, "Entry", -1, -1);
            VehicleWorld.Child(load, "Rest", -1 + i * 0.5f, 0);
            GameObject unload = VehicleWorld.Child(unloading, "UnloadingPoint" + i);
            VehicleWorld.Child(unload, "Entry", 1, 0);
            VehicleWorld.Child(unload, "Rest", 1, -1 + i * 0.5f);
        }
        GameObject employeesLoading = VehicleWorld.Child(points, "EmployeePointsLoading");
        GameObject employeesUnloading = VehicleWorld.Child(points, "EmployeePointsUnloading");
        for (int i = 0; i < 8; i++)
        {
            VehicleWorld.Child(employeesLoading, "Point" + i, -1, 1);
            VehicleWorld.Child(employeesUnloading, "Point" + i, 1, 1);
        }
        VehicleWorld.Child(points, "VehicleEntryPointLoading", -1, 3);
        VehicleWorld.Child(points, "VehicleEntryPointUnloading", 1, 3);
        foreach (string path in new[] { "VehicleEntryPathLoading", "VehicleExitPathLoading", "VehicleEntryPathUnloading", "VehicleExitPathUnloading" })
            VehicleWorld.Child(VehicleWorld.Child(points, path), "Point0", path.EndsWith("Unloading") ? 1 : -1, 2);
        VehicleWorld.Child(VehicleWorld.Child(go, "RoadConnectors"), "Connector", 0, 4);
        VehicleWorld.Child(VehicleWorld.Child(go, "Audio"), "AudioSource").AddComponent<AudioSource>();
        Overlay(go);
        CargoBayController bay = go.AddComponent<CargoBayController>();
        bay.hasOverlaySprite = true;
        bay.itemType = Enums.ItemType.BaggageBay;
        bay.objectGridSize = new Vector2(2, 2);
        bay.colorableSprites = new SpriteRenderer[0];
        bay.nonLegalTiles = new Enums.TileType[0];
        bay.parkingSpaces = VehicleWorld.Spaces(2, Enums.VehicleType.ServiceTruck);
        // The bay's truck and flight references, empty as the engine serializes a prefab's strings.
        bay.currentLoadingVehicleReferenceID = bay.currentUnloadingVehicleReferenceID = bay.currentLoadingFlightReferenceID = bay.currentUnloadingFlightReferenceID = "";
        input.plo = output.plo = bay;
        go.SetActive(true);
        return (CargoBayController)PlacementUtils.InstantiateObject(bay, position, rotation, 0);
    }

    /// <summary>The automated bag-drop check-in desk (medium, variation 1) placed as the player places it:
    /// its passenger drops bags standing on the passenger point below it, the bag is set on the belt
    /// behind it and leaves by the output node above it, heading north.</summary>
    public static CheckInDeskController BagDropDesk(Vector2 position)
    {
        ConveyorBeltNodeAttacher output = null;
        CheckInDeskController prefab = PaxWorld.Item<CheckInDeskController>(Enums.ItemType.CheckInDesk,
            new[] { Enums.PersonType.Employee, Enums.PersonType.Passenger },
            go =>
            {
                PaxWorld.Queue(go, Enums.QueueType.Dynamic, 0, -2, 90);
                VehicleWorld.Child(go.transform.Find("InteractionPoints").gameObject, "PassengerBagDropPoint1", 1, -1);
                VehicleWorld.Child(go.transform.Find("Sprite").gameObject, "BagDropPoint", 0, 0.5f);
                output = Node(VehicleWorld.Child(go, "AttachedBaggageNodes"), "OutputNode", 0, 1, Enums.ConveyorBeltNodeType.CheckInExit);
                output.isOutputBelt = true;
                Overlay(go);
            },
            desk =>
            {
                desk.hasOverlaySprite = true;
                desk.isAutomated = true;
                desk.objectSize = Enums.ThreeStepScale.Medium;
                desk.objectQuality = Enums.QualityType.High;
                desk.variationIndex = 1;
                desk.doorAnimators = new Animator[0];
                desk.allSpriteRenderers = new SpriteRenderer[0];
                output.plo = desk;
            });
        return (CheckInDeskController)PlacementUtils.InstantiateObject(prefab, position, 0, 0);
    }

    /// <summary>A belt scanner prefab with the lights, audio and belt nodes its Awake looks up. Unturned, a
    /// bag comes in at its input node below its centre, is scanned on its centre and leaves north by the
    /// cleared output above it, or west by the diverted output left of its centre.</summary>
    public static T Scanner<T>(Enums.ItemType type, Enums.DeliveryContentType content) where T : ConveyorBeltScannerController
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        VehicleWorld.Boundary(go, 0.5f);
        VehicleWorld.Child(VehicleWorld.Child(go, "Lights"), "DetectionLight").AddComponent<SpriteRenderer>();
        GameObject audio = VehicleWorld.Child(go, "Audio");
        VehicleWorld.Child(audio, "BeepAudioSource").AddComponent<AudioSource>();
        VehicleWorld.Child(audio, "ConveyorAudioSource").AddComponent<AudioSource>();
        GameObject sprite = VehicleWorld.Child(go, "Sprite");
        VehicleWorld.Child(sprite, "Sign").AddComponent<SpriteRenderer>();
        VehicleWorld.Child(sprite, "Base").AddComponent<SpriteRenderer>();
        GameObject effect = VehicleWorld.Child(sprite, "DestructionEffect");
        effect.AddComponent<ParticleSystem>();
        effect.AddComponent<ParticleSystemRenderer>();
        Overlay(go);
        ConveyorBeltNodeAttacher[] nodes =
        {
            Node(sprite, "InputConveyorBelt", 0, -1, Enums.ConveyorBeltNodeType.OvergroundBelt),
            Node(sprite, "ScanPoint", 0, 0, type == Enums.ItemType.ConveyorBeltCargoDestroyer ? Enums.ConveyorBeltNodeType.CargoDestroyer : Enums.ConveyorBeltNodeType.Scanner),
            Node(sprite, "OutputClearedConveyorBelt", 0, 1, Enums.ConveyorBeltNodeType.OvergroundBelt),
            Node(sprite, "OutputDivertedConveyorBelt", -1, 0, Enums.ConveyorBeltNodeType.OvergroundBelt),
        };
        T scanner = go.AddComponent<T>();
        scanner.hasOverlaySprite = true;
        scanner.itemType = type;
        scanner.scannerType = content;
        scanner.objectGridSize = Vector2.one;
        scanner.colorableSprites = new SpriteRenderer[0];
        scanner.nonLegalTiles = new Enums.TileType[0];
        foreach (ConveyorBeltNodeAttacher node in nodes)
            node.plo = scanner;
        go.SetActive(true);
        return scanner;
    }

    /// <summary>A binary belt scanner placed as the player places it, at the given rotation.</summary>
    public static ConveyorBeltScannerController PlacedScanner(Vector2 position, float rotation = 0)
    {
        ConveyorBeltScannerController prefab = Scanner<ConveyorBeltScannerController>(Enums.ItemType.GenericConveyorBeltScanner, Enums.DeliveryContentType.Unspecified);
        return (ConveyorBeltScannerController)PlacementUtils.InstantiateObject(prefab, position, rotation, 0);
    }
}
