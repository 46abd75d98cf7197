/*
 * Sets up an airport world on a VehicleWorld and adds the game's managers to its root in the
 * constructor. Parts that would need threads, drawing or assets are swapped for inert or
 * hand-built ones: a disabled connection checker marked as already run, a disabled heat-map
 * manager, shared placeholder audio and a hand-assembled aircraft prefab. The test builds a
 * runway, a stand and the taxiway nodes between them through the helpers, which share the atc and
 * taxiways fields. It then updates all nodes, allocates a flight to the stand, and steps
 * EngineLoop in stages, waiting on one flight state at a time and checking counters and state
 * after each. Dispose puts the static frame timing back for the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A small airliner's own flow: spawned for an allocated commercial flight, it lands on a runway,
// vacates it, taxis along the taxiway to its stand, parks, and after the turnaround pushes back,
// taxis out, takes off and leaves, with frames run by the engine loop.
public class AircraftFlowTests : IDisposable
{
    /// <summary>
    /// Created by the field initializer, before the constructor body runs. The constructor relies
    /// on it already holding the root and a GameObject named GameController, and Dispose tears it
    /// down.
    /// </summary>
    internal readonly VehicleWorld world = PaxWorld.World();
    private readonly AirTrafficController atc;
    private readonly TaxiwayController taxiways;
    private readonly TimeController time;

    public AircraftFlowTests()
    {
        GameObject root = world.Root;
        GameObject.Find("GameController").AddComponent<ProgressionManager>().InitializeProgression();
        GameObject.Find("GameController").AddComponent<AirportRatingManager>().InitializeAirportRating();
        time = TimeController.Instance;
        taxiways = root.AddComponent<TaxiwayController>();
        root.AddComponent<PathRequestManagerAircraft>().Initialize();
        // The connection checker's thread is not started; its first pass is taken as done.
        TaxiwayConnectionManager connections = root.AddComponent<TaxiwayConnectionManager>();
        connections.enabled = false;
        connections.hasCheckedConnections = true;
        SimWorld.Weather();
        root.AddComponent<IncidentController>().InitializeIncidentSystem();
        // The overlay maps are not drawn.
        HeatMapManager heatMaps = root.AddComponent<HeatMapManager>();
        heatMaps.taxiwayNodeMap = new TaxiwayNodeMap();
        heatMaps.enabled = false;
        PaxWorld.Selection(root);
        ObjectPoolController pools = root.AddComponent<ObjectPoolController>();
        // The pool's generic spawn point lies at (-500, -500), far from the runway and stand,
        // which lie between x = -60 and 200 and between y = 0 and 30.
        pools.genericSpawnPoint = VehicleWorld.Child(root, "GenericSpawnPoint", -500, -500).transform;
        // No animals on the field.
        VehicleWorld.SetField(EnvironmentController.Instance, "animals", new List<Animal>());
        Audio(root);
        // The object panel, closed.
        GameObject panel = new GameObject("ObjectPanel");
        panel.SetActive(false);
        ObjectPanelUI.Instance = panel.AddComponent<ObjectPanelUI>();
        atc = root.AddComponent<AirTrafficController>();
        atc.aircraftPrefabs = new[] { AircraftPrefab() };
        // AnimationCurve.Linear(0, 0, 1, 1) maps t to t on [0, 1]. The landing, takeoff and both
        // acceleration curves therefore grow evenly with their input rather than following a
        // shaped profile.
        atc.landingCurve = atc.takeoffCurve = AnimationCurve.Linear(0, 0, 1, 1);
        atc.aircraftAccelerationCurve = atc.aircraftEngineAccelerationCurve = AnimationCurve.Linear(0, 0, 1, 1);
        atc.InitializeAirTraffic();
    }

    public void Dispose()
    {
        // Time and EngineLoop values are static and outlive this instance. The test sets
        // FrameDelta to 1/3 s, so both values are put back to 1 and 1/60 s before the world is
        // disposed.
        Time.timeScale = 1f;
        EngineLoop.FrameDelta = 1f / 60f;
        world.Dispose();
    }

    private static void Audio(GameObject root)
    {
        DataPlaceholderAudio audio = root.AddComponent<DataPlaceholderAudio>();
        // Activator with nonPublic true also reaches a non-public constructor. This one clip
        // instance is then shared by every clip field of the package.
        AudioClip clip = (AudioClip)Activator.CreateInstance(typeof(AudioClip), true);
        AircraftAudio package = new AircraftAudio();
        // GetFields() with no flags returns only public fields. Non-public fields and fields of
        // any other type keep their defaults. Each AnimationCurve field gets Linear(0, 1, 1, 1), a
        // flat curve equal to 1 across [0, 1].
        foreach (System.Reflection.FieldInfo field in typeof(AircraftAudio).GetFields())
        {
            if (field.FieldType == typeof(AudioClip))
                field.SetValue(package, clip);
            else if (field.FieldType == typeof(AnimationCurve))
                field.SetValue(package, AnimationCurve.Linear(0, 1, 1, 1));
        }
        audio.aircraftAudios = new[] { package };
        // Three mixer groups are made once, and the same array is assigned to both jetMixerGroups
        // and propMixerGroups.
        audio.jetMixerGroups = audio.propMixerGroups = Enumerable.Range(0, 3).Select(i => (UnityEngine.Audio.AudioMixerGroup)Activator.CreateInstance(typeof(UnityEngine.Audio.AudioMixerGroup), true)).ToArray();
        audio.takeoffSFXObject = SoundPrefab("Takeoff");
        audio.takeoffSFXObject.AddComponent<TakeoffAmbience>();
        audio.engineSoundPrefab = SoundPrefab("Engine");
        audio.flapsSoundPrefab = SoundPrefab("Flaps");
        audio.apuPrefab = SoundPrefab("Apu");
    }

    private static GameObject SoundPrefab(string name)
    {
        GameObject go = new GameObject(name);
        // Each sound prefab is an active object holding one AudioSource and nothing else.
        go.AddComponent<AudioSource>();
        return go;
    }

    // An aircraft prefab with the parts its Awake looks up.
    private static GameObject AircraftPrefab()
    {
        GameObject go = new GameObject("SMALLJET");
        // Under Unity's rules, components added to an inactive object get no Awake until it is
        // activated. Keeping it inactive while the tree is filled means nothing wakes before every
        // child and component exists.
        go.SetActive(false);
        VehicleWorld.Child(go, "Flaps");
        GameObject sprite = VehicleWorld.Child(go, "Sprite");
        VehicleWorld.Child(sprite, "ToggleableSprites");
        VehicleWorld.Child(VehicleWorld.Child(sprite, "Livery"), "Body").AddComponent<SpriteRenderer>();
        VehicleWorld.Child(sprite, "NightWindows");
        VehicleWorld.Child(sprite, "ChristmasHatPos");
        VehicleWorld.Child(VehicleWorld.Child(go, "Positions"), "RampAgentPositions");
        VehicleWorld.Child(go, "Effects").AddComponent<AircraftEffectsManager>();
        GameObject lights = VehicleWorld.Child(go, "Lights");
        AircraftLightManager lightManager = lights.AddComponent<AircraftLightManager>();
        lightManager.beaconLight = VehicleWorld.Child(lights, "Beacon").AddComponent<SpriteRenderer>();
        lightManager.strobes = new SpriteRenderer[0];
        lightManager.landingLights = new Light[0];
        lightManager.taxiLight = VehicleWorld.Child(lights, "TaxiLight").AddComponent<Light>();
        VehicleWorld.Child(lights, "PortLight").AddComponent<SpriteRenderer>();
        VehicleWorld.Child(lights, "StarbordLight").AddComponent<SpriteRenderer>();
        go.AddComponent<AircraftAnimationManager>();
        GameObject audio = VehicleWorld.Child(go, "Audio");
        AircraftAudioManager audioManager = audio.AddComponent<AircraftAudioManager>();
        audioManager.engines = new AudioSource[0];
        audioManager.touchDown = VehicleWorld.Child(audio, "TouchDown").AddComponent<AudioSource>();
        audioManager.reverserEngines = VehicleWorld.Child(audio, "Reverser").AddComponent<AudioSource>();
        VehicleWorld.Child(audio, "Shutdown").AddComponent<AudioSource>();
        VehicleWorld.Child(go, "Doors").AddComponent<AircraftDoorManager>();
        VehicleWorld.Child(go, "ServicePaths").AddComponent<AircraftServiceVehiclePathManager>();
        AircraftController aircraft = go.AddComponent<AircraftController>();
        // aircraftType matches both the prefab name and the airline's single fleet entry in
        // Flight, all SMALLJET. The Small weight class matches the runway's and stand's objectSize
        // and the only takeoff points, which are for Small aircraft.
        aircraft.am = new AircraftModel { aircraftType = "SMALLJET", weightClass = Enums.ThreeStepScale.Small, maxPax = 60, seatRows = 4, rangeKM = 2000, fuelTankCapacityLiters = 5000, fuelType = Enums.FuelType.JetA1, modelSerialized = new AircraftModelSerialized() };
        aircraft.turnPosition = VehicleWorld.Child(go, "TurnPosition", 2, 0).transform;
        // Active, as prefab assets are: a copy wakes as it is made.
        go.SetActive(true);
        return go;
    }

    // Taxiway nodes 4 apart on a straight line between two points, activated and linked.
    private void Line(Vector2 from, Vector2 to)
    {
        // Example: (96, 0) to (140, 0) is 44 long, so steps = 11 and 12 nodes fall at x = 96, 100,
        // …, 140. When the length is not a multiple of 4, the cast truncates and spacing grows: a
        // length of 10 gives steps = 2 and nodes 5 apart. Both ends always get a node.
        int steps = (int)(Vector2.Distance(from, to) / 4);
        for (int i = 0; i <= steps; i++)
            taxiways.CreateNewNode(Vector2.Lerp(from, to, steps == 0 ? 0 : (float)i / steps), Enums.StructureType.Taxiway).activated = true;
    }

    private static TaxiwayNodeAttacher Attacher(GameObject parent, string name, float x, float y, PlaceableObject plo)
    {
        TaxiwayNodeAttacher attacher = VehicleWorld.Child(parent, name, x, y).AddComponent<TaxiwayNodeAttacher>();
        // The attacher's connector is its own transform, and plo ties it to the structure passed
        // in, either the runway entrance or the stand.
        attacher.connector = attacher.transform;
        attacher.plo = plo;
        return attacher;
    }

    // A small runway along +x: approach from x = -60, touchdown at x = -40, one two-way entrance
    // at x = 140 whose stop node leads to the taxiway, takeoff from x = 100.
    internal RunwayModel Runway()
    {
        // The first callback receives the GameObject and adds a DirectionArrow sprite under its
        // Sprite child. The second receives the RunwayModel and sets its size and tear sprites.
        RunwayModel runway = VehicleWorld.Structure<RunwayModel>(Enums.StructureType.Runway, go =>
        {
            VehicleWorld.Child(go.transform.Find("Sprite").gameObject, "DirectionArrow").AddComponent<SpriteRenderer>();
        }, r =>
        {
            r.objectSize = Enums.ThreeStepScale.Small;
            r.tearFront = VehicleWorld.Child(r.gameObject, "TearFront").AddComponent<SpriteRenderer>();
            r.tearBack = VehicleWorld.Child(r.gameObject, "TearBack").AddComponent<SpriteRenderer>();
        });
        runway.reference = new Reference();
        runway.isBuilt = runway.isActivated = true;
        runway.acceptCommercial = true;
        runway.runwayOperationTypes = Enums.RunwayOperationTypes.Both;
        runway.Condition = 1f;
        runway.aircraftSpawnPoints = new[] { VehicleWorld.Child(runway.gameObject, "Spawn0", -60, 0).transform, VehicleWorld.Child(runway.gameObject, "Spawn1", 200, 0).transform };
        // Index 1 of the spawn and touchdown arrays puts the same pair at the east end, at 200 and
        // 180, 20 apart as the western pair is.
        runway.touchDownZones = new[] { VehicleWorld.Child(runway.gameObject, "TouchDown0", -40, 0).transform, VehicleWorld.Child(runway.gameObject, "TouchDown1", 180, 0).transform };
        runway.runwayTakeOffPoints = new[] { new RunwayTakeOffPoint { aircraftSize = Enums.ThreeStepScale.Small, takeOffPoints = new[] { VehicleWorld.Child(runway.gameObject, "Takeoff0", 100, 0).transform, VehicleWorld.Child(runway.gameObject, "Takeoff1", 120, 0).transform } } };
        GameObject entranceObject = new GameObject("RunwayEntrance");
        // The entrance object is inactive and not parented to the runway. Its three attachers
        // stack north at (140, 0), (140, 4) and (140, 8), which coincide with nodes placed by the
        // second Line call below.
        entranceObject.SetActive(false);
        RunwayEntrance entrance = entranceObject.AddComponent<RunwayEntrance>();
        VehicleWorld.SetField(entrance, "entranceOperationType", Enums.RunwayOperationTypes.Both);
        entrance.nodeAttachedToRunway = Attacher(entranceObject, "RunwayNode", 140, 0, entrance);
        entrance.aircraftStopNode = Attacher(entranceObject, "StopNode", 140, 4, entrance);
        entrance.nodeAttachedToTaxiway = Attacher(entranceObject, "TaxiwayNode", 140, 8, entrance);
        runway.runwayEntrances.Add(entrance);
        BuildingController.Instance.AddToObjectsList(runway);
        // Nodes from x = 96 to 140 along y = 0 sit under takeoff point 100 and the entrance's
        // runway node. The second line rises to (140, 20), where the stand's taxiway starts.
        Line(new Vector2(96, 0), new Vector2(140, 0));
        Line(new Vector2(140, 0), new Vector2(140, 20));
        return runway;
    }

    // A small stand north of the taxiway, its entry node on the taxiway at (120, 20), its parking
    // path running north onto the stand and its pushback path back out.
    internal StandModel Stand()
    {
        GameObject go = new GameObject("Stand");
        go.SetActive(false);
        StandModel stand = go.AddComponent<StandModel>();
        stand.reference = new Reference();
        stand.structureType = Enums.StructureType.AircraftStand;
        stand.objectSize = Enums.ThreeStepScale.Small;
        stand.isBuilt = stand.isActivated = true;
        stand.isTaxiwayConnected = true;
        stand.boardingDeskReferenceIDs = new List<string>();
        TaxiwayNodeAttacher entry = Attacher(go, "TaxiwayNodeEntry", 120, 20, stand);
        entry.NotifyOnPlaced();
        VehicleWorld.SetField(stand, "taxiwayNode", entry);
        TaxiwayConnectionValidator connection = new TaxiwayConnectionValidator(Enums.StructureType.Taxiway, () => 0, VehicleWorld.Child(go, "TaxiwayConnector", 124, 20));
        VehicleWorld.SetField(stand, "taxiwayConnectionValidator", connection);
        // The overlay stands for the stand's own place (its Position), on the stand.
        stand.overlay = VehicleWorld.Child(go, "Overlay", 120, 26).AddComponent<OverlayHandler>();
        // The parking path runs north from (120, 24) to (120, 30), the point the test later checks
        // the shut-down aircraft against. The pushback path runs back from (120, 24) to the entry
        // at (120, 20).
        VehicleWorld.SetField(stand, "aircraftParkingPath", new[] { VehicleWorld.Child(go, "Park0", 120, 24).transform, VehicleWorld.Child(go, "Park1", 120, 30).transform });
        stand.pushbackPositions = new[] { VehicleWorld.Child(go, "Push0", 120, 24).transform, VehicleWorld.Child(go, "Push1", 120, 20).transform };
        BuildingController.Instance.AddToObjectsList(stand);
        // The line is 24 long, so steps = 6 and nodes fall at x = 140, 136, …, 116. This puts
        // nodes under both the entry at (120, 20) and the connector at (124, 20) before
        // CheckIfConnected runs.
        Line(new Vector2(140, 20), new Vector2(116, 20));
        connection.CheckIfConnected(false);
        return stand;
    }

    internal CommercialFlightModel Flight(StandModel stand, int minutesToArrival = 20)
    {
        AirlineModel airline = new AirlineModel(new Airline { name = "Test Air", flightPrefix = "ta", fleet = new[] { "SMALLJET" }, fleetCount = new[] { 1 } });
        CommercialFlightModel flight = new CommercialFlightModel(airline.referenceID, false, "SMALLJET", new Route(1, 1, 500f), new Route(1, 1, 500f));
        atc.AddToFlightList(flight);
        // Arrival is the continuous game time plus minutesToArrival, and departure is one hour
        // after arrival. With the default 20, a flight allocated at 08:00 game time arrives at
        // 08:20 and leaves at 09:20.
        DateTime arrival = time.GetCurrentContinuousTime().AddMinutes(minutesToArrival);
        flight.AllocateFlight(arrival, arrival.AddHours(1), stand);
        return flight;
    }

    private static string Trace(AircraftController aircraft)
    {
        // Assertion message: the aircraft's current action and position, then its thoughts joined
        // with " | ".
        return aircraft.am.AircraftAction + " at " + aircraft.Position + ": " + string.Join(" | ", aircraft.thoughts);
    }

    [Fact]
    public void AnAllocatedFlightsAircraftLandsTaxisToItsStandThenDepartsAfterTurnaround()
    {
        RunwayModel runway = Runway();
        StandModel stand = Stand();
        // Run once both structures and all their taxiway lines exist, before the flight is
        // allocated.
        taxiways.UpdateAllTaxiwayNodes();
        CommercialFlightModel flight = Flight(stand);
        // Each frame now advances 1/3 of a simulated second, 20 times the default 1/60, so every
        // wait below covers more game time per frame. Dispose restores 1/60.
        EngineLoop.FrameDelta = 1f / 3f;

        // Every wait also ends on the first logged error. A failure then stops the loop at once
        // and is caught by the world.AssertNoErrors call that follows, rather than running to the
        // limit.
        Assert.True(EngineLoop.RunUntil(() => flight.Aircraft != null || world.Errors.Count > 0, 20));
        world.AssertNoErrors();
        AircraftController aircraft = flight.Aircraft;
        Assert.True(EngineLoop.RunUntil(() => aircraft.am.hasLanded || world.Errors.Count > 0, 600), Trace(aircraft));
        world.AssertNoErrors();
        Assert.Equal(1, runway.nbrOfLandings);
        Assert.True(EngineLoop.RunUntil(() => aircraft.IsShutDown || world.Errors.Count > 0, 2000), Trace(aircraft));
        world.AssertNoErrors();
        // Within 2 units of (120, 30), the last point of the stand's parking path.
        Assert.True(Vector2.Distance(aircraft.Position, new Vector2(120, 30)) < 2f, Trace(aircraft));
        Assert.True(flight.turnaroundInProgress);
        Assert.Same(flight, stand.CurrentFlight);
        // default(DateTime) would mean no arrival time was recorded, so any other value shows that
        // the arrival was logged.
        Assert.NotEqual(default, flight.recordedArrivalTime);

        // The stand starts the aircraft up once the turnaround is done.
        flight.CompleteAllTurnaroundActivities();
        aircraft.StartUpAircraft();
        // The wait ends once aircraft compares equal to null, which for Unity objects includes one
        // that has been destroyed after it leaves.
        Assert.True(EngineLoop.RunUntil(() => aircraft == null || world.Errors.Count > 0, 3000), aircraft != null ? Trace(aircraft) : "");
        world.AssertNoErrors();
        // After departure: pushback is done, the stand is no longer handling the flight, one
        // takeoff and one processed commercial flight are counted, the flight is completed and the
        // runway holds no aircraft.
        Assert.True(flight.pushbackCompleted);
        Assert.False(stand.IsHandlingFlight);
        Assert.Equal(1, runway.nbrOfTakeoffs);
        Assert.Equal(1, AirportController.Instance.AirportData.nbrProcessedCommercialFlighs);
        Assert.True(flight.isCompleted);
        Assert.Null(runway.currentAircraft);
    }
}
