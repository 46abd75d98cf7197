using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Builds the passenger-facing items (desks with their queues, queue points, belt scanners) with the
// child objects their Awake looks up, as their prefabs carry them, on a VehicleWorld grid.
internal static class PaxWorld
{
    /// <summary>The vehicle world with the item data holder the interaction items read their rates from.</summary>
    public static VehicleWorld World()
    {
        VehicleWorld world = new VehicleWorld();
        world.Root.AddComponent<DataPlaceholderItems>();
        // The zone areas nearest-item searches and passengers compare, started as the game controller starts them.
        GenericAreaManager.InitializeGenericManager();
        ZoneAreaManager.InitializeZoneAreaManager();
        InternationalAreaManager.InitializeInternationalAreaManager();
        // Notification icons: placeholder sprites and colours, one per category the lists are indexed by.
        Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        foreach (System.Reflection.FieldInfo field in typeof(DataPlaceholderUI).GetFields())
        {
            if (field.FieldType == typeof(Sprite[]))
                field.SetValue(DataPlaceholderUI.Instance, Enumerable.Repeat(sprite, 64).ToArray());
            else if (field.FieldType == typeof(Color[]))
                field.SetValue(DataPlaceholderUI.Instance, Enumerable.Repeat(Color.white, 64).ToArray());
        }
        return world;
    }

    /// <summary>An interaction item prefab: boundary, sprite, an InteractionPoints folder with one child per
    /// given person type, the extra children, then the component filled before it wakes.</summary>
    public static T Item<T>(Enums.ItemType type, Enums.PersonType[] points, Action<GameObject> children, Action<T> fill) where T : InteractionItemModel
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        VehicleWorld.Boundary(go, 0.5f);
        VehicleWorld.Child(go, "Sprite").AddComponent<SpriteRenderer>();
        GameObject folder = VehicleWorld.Child(go, "InteractionPoints");
        for (int i = 0; i < points.Length; i++)
            VehicleWorld.Child(folder, "Point" + i, i, -1);
        children(go);
        T item = go.AddComponent<T>();
        item.itemType = type;
        item.objectGridSize = Vector2.one;
        item.colorableSprites = new SpriteRenderer[0];
        item.nonLegalTiles = new Enums.TileType[0];
        item.interactionPointTransforms = new List<Transform>();
        item.interactionPoints = new InteractionOccupancyData[points.Length];
        // Each employee point faces the passenger point it serves, and that point faces it back.
        for (int i = 0; i < points.Length; i++)
            item.interactionPoints[i] = new InteractionOccupancyData { allowedPersonType = points[i],
                oppositeInteractionPointTransformIndex = Array.IndexOf(points, points[i] == Enums.PersonType.Employee ? Enums.PersonType.Passenger : Enums.PersonType.Employee) };
        fill(item);
        go.SetActive(true);
        return item;
    }

    /// <summary>The queue point prefab the building controller hands to static queues.</summary>
    public static QueuePointModel QueuePointPrefab()
    {
        return Item<QueuePointModel>(Enums.ItemType.QueuePoint, new[] { Enums.PersonType.Passenger }, go =>
        {
            VehicleWorld.Child(VehicleWorld.Child(go, "QueueOverlay"), "DirectionArrow").AddComponent<SpriteRenderer>();
            go.transform.Find("QueueOverlay").gameObject.AddComponent<SpriteRenderer>();
        }, point => { });
    }

    /// <summary>A queue child as desks carry it: the queue area and the anchor the first point stands on.</summary>
    public static void Queue(GameObject desk, Enums.QueueType type, float anchorX, float anchorY, int anchorRotation)
    {
        GameObject queueObject = VehicleWorld.Child(desk, "Queue");
        VehicleWorld.Child(queueObject, "QueueAreaTransform");
        GameObject anchor = VehicleWorld.Child(queueObject, "QueueAnchor", anchorX, anchorY);
        anchor.transform.eulerAngles = new Vector3(0, 0, anchorRotation);
        QueueController queue = queueObject.AddComponent<QueueController>();
        queue.queueType = type;
        queue.queueAnchorPoint = anchor.transform;
    }

    /// <summary>A boarding desk as its prefab carries it, placed by the player: staffed, or automated with the
    /// exit point its passengers leave it by.</summary>
    public static BoardingDeskController BoardingDesk(float x, float y, bool automated)
    {
        BoardingDeskController prefab = Item<BoardingDeskController>(Enums.ItemType.BoardingDesk, new[] { Enums.PersonType.Employee, Enums.PersonType.Passenger },
            go =>
            {
                VehicleWorld.Child(go.transform.Find("InteractionPoints").gameObject, "PassengerExitPoint", 1, 1);
                foreach (string name in new[] { "KeyboardAudio", "BoardingCall", "BoardingBeep" })
                    VehicleWorld.Child(go, name).AddComponent<AudioSource>();
                Queue(go, Enums.QueueType.Dynamic, 0, -3, 90);
                GameObject overlay = VehicleWorld.Child(go, "Overlay");
                VehicleWorld.Child(overlay, "OverlaySprite").AddComponent<SpriteRenderer>();
                overlay.AddComponent<OverlayHandler>();
            }, desk =>
            {
                desk.isAutomated = automated;
                desk.objectSize = Enums.ThreeStepScale.Small;
                desk.hasOverlaySprite = true;
                desk.doorAnimators = new Animator[0];
                desk.currentlyBoardingPassengersRefIDs = new List<string>();
            });
        return (BoardingDeskController)PlacementUtils.InstantiateObject(prefab, new Vector2(x, y), 0, 0);
    }

    /// <summary>A departing commercial flight of a medium airliner, kept in the traffic controller's list.</summary>
    public static CommercialFlightModel Flight(int passengers)
    {
        AirTrafficController atc = AirTrafficController.Instance != null ? AirTrafficController.Instance : new GameObject("ATC").AddComponent<AirTrafficController>();
        if (atc.aircraftPrefabs == null || atc.aircraftPrefabs.Length == 0)
        {
            GameObject aircraft = new GameObject("A320");
            aircraft.SetActive(false);
            aircraft.AddComponent<AircraftController>().am = new AircraftModel { aircraftType = "A320", weightClass = Enums.ThreeStepScale.Medium, maxPax = 120, seatRows = 6 };
            atc.aircraftPrefabs = new[] { aircraft };
        }
        AirlineModel airline = new AirlineModel(new Airline { name = "Test Air", flightPrefix = "ta", fleet = new[] { "A320" }, fleetCount = new[] { 1 } });
        CommercialFlightModel flight = new CommercialFlightModel(airline.referenceID, false, "A320", new Route(1, 1, 500f), new Route(1, 1, 500f));
        flight.isAllocated = true;
        flight.currentTotalNbrOfDepartingPassengers = passengers;
        atc.AddToFlightList(flight);
        return flight;
    }

    /// <summary>The passenger prefab the pool makes new passengers from, with the animations and person colours they take.</summary>
    public static void PassengerPrefab(ObjectPoolController pool)
    {
        PeopleWorld.Animations();
        PeopleWorld.FillArrays(UnityEngine.Object.FindObjectOfType<DataPlaceholderPerson>());
        GameObject prefab = new GameObject("Passenger");
        prefab.AddComponent<PassengerController>();
        pool.personPrefabs.passenger = prefab;
    }

    /// <summary>The scene's person systems that walk passengers and pick their activities, with the bag and
    /// connection lines they use, run frame by frame; returns the clean-up that empties and resets them.</summary>
    public static Action People(GameObject root)
    {
        bool autoSave = GameSettingManager.AutoSave, noThreads = GameSettingManager.GameSettings.disableThreading;
        DataPlaceholder.Instance.bagColors = new[] { Color.white };
        ConnectionLines();
        GameObject bag = new GameObject("Bag");
        bag.AddComponent<BagController>();
        ObjectPoolController.Instance.assetPrefabs.bag = bag;
        // The speech bubbles on screen are at their cap: none is shown. No sound sources: the sounds are muted.
        GameController.nbrOfShownSpeechBubbles = 50;
        AudioController.Instance.MuteAllAudio(true);
        GameSettingManager.GameSettings.disableThreading = true;
        GameSettingManager.AutoSave = false;
        root.AddComponent<PathRequestManagerPerson>().Initialize();
        // The coroutine runner is made before the movement system, so it steps first: a person its
        // coroutines take off the floor is gone before the movement system counts who moves that frame.
        MEC.Timing.Instance.Initialize();
        root.AddComponent<PersonMoveDirectSystem>();
        root.AddComponent<PersonNeedUpdateSystem>();
        root.AddComponent<PersonPercieveTimeSystem>();
        root.AddComponent<PersonPercieveWorldSystem>();
        return () =>
        {
            GameController.nbrOfShownSpeechBubbles = 0;
            PersonNeedUpdateSystem.ToggleUpdateNeeds(false);
            // The person systems' lists are static: emptied as the game controller empties them.
            PersonNeedUpdateSystem.ClearSystem();
            PersonPercieveTimeSystem.ClearSystem();
            PersonPercieveWorldSystem.ClearSystem();
            SaveLoadGameDataController.loadComplete = false;
            GameSettingManager.GameSettings.disableThreading = noThreads;
            GameSettingManager.AutoSave = autoSave;
            EngineLoop.FrameDelta = 1f / 60f;
        };
    }

    /// <summary>The passenger stepped off its transport at the given place, as a vehicle's deboarding leaves it,
    /// and launched with loading done and time running (the needs updates that drive its activities on).</summary>
    public static void StepOff(PassengerController passenger, Vector3 position)
    {
        passenger.PassengerModel.hasDeboarded = passenger.PassengerModel.isAtAirport = true;
        passenger.Position = position;
        SaveLoadGameDataController.loadComplete = true;
        PersonNeedUpdateSystem.ToggleUpdateNeeds(true);
        passenger.Launch();
    }

    /// <summary>The desk connected to the flow's stand by the player while the save loads (no construction effects),
    /// the stand's gate door opening onto the secure zone at the corners its prefab carries at its boarding position.</summary>
    public static void Gate(BoardingDeskController desk, StandModel stand)
    {
        // The gate's secure zone is merged, which recolours the interaction panel's overlay buttons.
        RoomsRoomTests.RoomPanels();
        Transform boarding = stand.transform.Find("LocationPoints/BoardingPosition");
        VehicleWorld.Child(boarding.gameObject, "GateDoorZoneA", 112, 29);
        VehicleWorld.Child(boarding.gameObject, "GateDoorZoneB", 114, 31);
        SaveLoadGameDataController.loadComplete = false;
        desk.ConnectObject(stand.ReferenceID, Enums.ConnectableObjectType.AircraftStand);
        SaveLoadGameDataController.loadComplete = true;
    }

    /// <summary>Sidewalk laid over the cells from one corner to the other, as a saved airport's is restored: open
    /// ground passengers walk on; with secure set, the player's secure zone painted over it.</summary>
    public static void Ground(Vector2 from, Vector2 to, bool secure)
    {
        Vector3[] cells = Utils.GetAllPositionsBetweenPositionsForPlacement(from, to, 0);
        foreach (Vector3 cell in cells)
            TiledObjectsManager.Instance.AddTileable(new SidewalkTile(cell, false));
        if (secure)
        {
            GridController.Instance.SetGenericZoneTypeAtPositions(Enums.GenericZoneType.SecureZone, 0, cells);
            AreaManager<ZoneArea>.UpdateZoneArea(cells);
        }
    }

    /// <summary>What the passenger is doing and where it is on its way, for failure messages.</summary>
    public static string Trace(PassengerController p)
    {
        PassengerModel m = p.PassengerModel;
        return $"{m.currentActivity} at {p.Position} ({string.Join(", ", m.currentActionDescriptionList)}), occupied {m.isOccupied}, may check in {m.isAllowedToCheckIn}, " +
            $"checked in {m.isCheckedIn}, passed security {m.hasPassedSecurity}, at gate {m.isAtGate}, boarded {m.hasBoarded}, leaving {m.shouldLeaveAirport}";
    }

    /// <summary>The selection highlights under root, with the highlighter prefab they copy.</summary>
    public static void Selection(GameObject root)
    {
        GameObject highlighter = new GameObject("Highlighter");
        highlighter.SetActive(false);
        highlighter.AddComponent<MultipleSelectionHighlighterUI>();
        GameObject selection = VehicleWorld.Child(root, "Selection");
        selection.SetActive(false);
        selection.AddComponent<MultipleSelectionHighlightContoller>().multipleSelectionHighlightPrefab = highlighter;
        selection.SetActive(true);
    }

    /// <summary>The connection line drawer with the line renderer and the two line folders its Awake looks up.</summary>
    public static void ConnectionLines()
    {
        GameObject lines = new GameObject("ConnectionLines");
        lines.SetActive(false);
        lines.AddComponent<LineRenderer>();
        VehicleWorld.Child(lines, "StaticConnectionLines");
        VehicleWorld.Child(lines, "MovingConnectionLines");
        lines.AddComponent<ConnectionLineController>().mouseAsITransform = new GameObject("Mouse");
        lines.SetActive(true);
    }

    /// <summary>A passenger known to the airport, standing at the given place.</summary>
    public static PassengerController Passenger(Vector3 position)
    {
        PassengerController passenger = new GameObject("Passenger").AddComponent<PassengerController>();
        passenger.PersonModel = new PassengerModel { reference = new Reference(), moveData = new MoveData(), currentQueuePointIndex = -1 };
        passenger.Position = position;
        AirportController.Instance.AddPersonToList(passenger);
        return passenger;
    }
}
