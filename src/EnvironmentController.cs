/*
 * Builds and runs the outdoor world around the airport. On initialization it clones the ground
 * materials, reads the climate to set spawn rates, and, for new games, generates ponds, vegetation
 * clusters, starter structures and entrance roads; it also places the world-boundary sprites and
 * wires the unlockable-area buttons. Two endless coroutines then draw the ground layer every frame
 * and move every tracked animal. Time callbacks drive the rest: minute ticks advance the sun once
 * a player airport exists, quarter ticks may spawn an animal, and hour ticks recompute the season
 * blend weights and pass them to season observers. Earth patches and terrain objects are kept in
 * lists that placement, saving and demolition methods add to and prune.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton that is also a subscriber to three time-tick interfaces and to floor changes, and the
/// subject that season-change observers register with.
/// </summary>
public class EnvironmentController : Singleton<EnvironmentController>, IObserverMinutesTime, IObserverQuartersTime, IObserverHoursTime, IMultipleFloorToggler, IIndexable, ISubjectSeasonChange
{
    [Space][Header("Environment vegetation")]
    private readonly List<IObserverSeasonChange> observersSeasonsChange = new List<IObserverSeasonChange>();

    [Header("State")]
    public GameObject grid;
    public GameObject earthPatch;
    /// <summary>
    /// Grid overlay renderers. On Normal world size, ToggleGrid (when enabling) and ShowHide leave
    /// out the last three entries, so those must be the grids for the extra area.
    /// </summary>
    public SpriteRenderer[] allGrids;
    /// <summary>
    /// Animal prefabs, addressed by index. SpawnAnimal gates index 0 on spawnFoxes, 1 on spawnCows,
    /// 2 on spawnCamels and any higher index on spawnBirds, so the array order must match those
    /// flags.
    /// </summary>
    public GameObject[] animalObjects;
    private List<Animal> animals;
    private List<BirdStrikePreventionController> birdStrikePreventions;

    [Space][Header("Positioning")]
    public float offsetSize = 50f;
    [Space]
    public float animalSpawnPercent = 1f;
    /// <summary>
    /// All four start true and are cleared per climate in InitializeEnvironment; SpawnAnimal checks
    /// them only after a spawn position has been chosen.
    /// </summary>
    private bool spawnBirds = true;
    private bool spawnFoxes = true;
    private bool spawnCows = true;
    private bool spawnCamels = true;

    [Space]
    public bool debugSeasons = false;

    /// <summary>
    /// Sample point for the four layover curves. Outside debugSeasons it is overwritten hourly with
    /// day + startDayOffset + hour / 24, so day 5 at 18:00 gives 5 + 2 + 0.75 = 7.75; the Range
    /// attribute only bounds the inspector slider.
    /// </summary>
    [Range(0f, 12f)]
    public float seasonValue = 0.0f;
    /// <summary>
    /// Added to the day count before the curves are sampled, shifting which season the first day
    /// lands in.
    /// </summary>
    public static int startDayOffset = 2;
    public AnimationCurve summerLayover;
    public AnimationCurve springLayover;
    public AnimationCurve winterLayover;
    public AnimationCurve autumLayover;

    public const int nbrOfGrids = 20;
    private IndexWrapper floorManagerIndex;

    /// <summary>
    /// Numerator of the underground tint: SetUndergroundColor divides it by the positive floor
    /// depth, so 0.5 on floor depth 2 gives a grey of 0.25 and deeper floors get darker.
    /// </summary>
    public float undergroundAdjuster = 0.5f;
    public bool showTerrain = true;

    /// <summary>
    /// Scales the world size up to the area that water and outside vegetation sample. That area
    /// starts at minus a quarter of its own size, so with worldSizeY 400 the height is 900 and rows
    /// run from -225 to 674, past the world on both sides.
    /// </summary>
    private float mapSizeModifier = 2.25f;
    /// <summary>
    /// Base noise scale; SpawnWater picks a value within plus or minus waterScaleRandomizer of it,
    /// so 0.0125 with 0.25 yields something between 0.009375 and 0.015625.
    /// </summary>
    [Range(0.01f, 0.02f)]
    public float waterScale = 0.0125f;
    [Range(0f, 1f)]
    public float waterScaleRandomizer = 0.25f;
    [Range(0f, 1f)]
    public float waterDepth = 0.8f;
    [Range(0f, 1f)]
    public float waterDepthRandmizier = 0.25f;

    [Space]
    [Header("Spawn percentages")]
    [Range(0f, 1f)]
    public float treeSpawnPercent = 0f;
    [Range(0f, 1f)]
    public float rockSpawnPercent = 0f;

    /// <summary>
    /// Live earth patches. Entries are added by the placement methods and dropped by the
    /// self-destroy callback or AttemptRemoveEarthPatches; GetAllEarthPatchPositions reads this
    /// list for saving.
    /// </summary>
    public List<EarthPatch> allEarthPatches;
    public DynamicArray<EnvironmentTerrainObject> allEnvironmentTerrainObjects;

    /// <summary>
    /// Scratch list reused by EnableSelfDestroyOnEarthPatchesWithinArea instead of allocating a
    /// list per call; it is cleared before and after each use.
    /// </summary>
    private List<EarthPatch> tempEarthPatchesList;
    private DynamicArray<EnvironmentTerrainObject> environmentTerrainObjectsToRemove;

    /// <summary>
    /// Latched true on the first minute tick where the player airport exists; that tick only sets
    /// the latch, and the sun starts moving from the next one.
    /// </summary>
    private bool canCalculateSunPosition = false;
    /// <summary>
    /// Degrees, advanced 0.2 per minute tick and reset to 0 on the tick after it reaches 360, so a
    /// full cycle takes roughly 1800 ticks.
    /// </summary>
    public float currentSunAngle;
    public float currentSunAltitude;
    /// <summary>
    /// Static, recomputed from currentSunAngle on each minute tick so other code can read the sun
    /// direction without holding a reference to this controller.
    /// </summary>
    public static float sinAngle;
    public static float cosAngle;
    /// <summary>
    /// Starts as the default shadow colour; CalculateSunPosition rewrites only its alpha
    /// afterwards.
    /// </summary>
    private Color currentOutsideShadowColor;
    /// <summary>
    /// Latched true once SaveLoadGameDataController reports load completion; until then SpawnAnimal
    /// returns early.
    /// </summary>
    private bool canSpawnAnimals = false;

    Transform groundFolder;

    MeshRenderer summerOverlayMesh;
    MeshRenderer winterOverlayMesh;
    MeshRenderer springOverlayMesh;
    MeshRenderer autumOverlayMesh;

    /// <summary>
    /// Created in InitializeEnvironment and handed to every terrain object and windsock in
    /// UpdateWindAffectedObjects, so one block carries the shared wind values.
    /// </summary>
    public static MaterialPropertyBlock terrainPropertyBlock;
    public static MaterialPropertyBlock windSockPropertyBlock;

    public Mesh plainMesh;
    public Material undergroundMaterial;
    public Material summerMaterial;
    public Material springMaterial;
    public Material winterMaterial;
    public Material autumnMaterial;
    public Material tropicMaterial;
    public Material desertMaterial;

    public Material currentWaterMaterial;

    bool isSummer = false;
    bool isSpring = false;
    bool isWinter = false;
    bool isAutumn = false;

    /// <summary>
    /// Each draws plainMesh over the world centre at 2000 x 2000 with its own small Z, which sets
    /// the depth order between the ground layers.
    /// </summary>
    Matrix4x4 terrainMatrixSummer;
    Matrix4x4 terrainMatrixSpring;
    Matrix4x4 terrainMatrixWinter;
    Matrix4x4 terrainMatrixAutumn;
    Matrix4x4 terrainMatrixTropic;
    Matrix4x4 terrainMatrixDesert;

    /// <summary>
    /// Set by ShowHide for negative floors; while true, UpdateEnvironment draws the underground
    /// material in place of the climate ground and hides the overlay.
    /// </summary>
    bool showUnderground = false;

    public Vector4 seasonValuesVector;

    public GameObject road;
    Transform roadFolder;
    SpriteRenderer tunnel;

    /// <summary>
    /// Y of the first road tile and of the entrance tunnel; BuildOffWorldRoads computes only the X
    /// from the world width.
    /// </summary>
    const float ROAD_START_Y = 28.5f;
    const float TUNNEL_START_Y = 14.5f;

    public MeshRenderer environmentOverlay;

    public void InitializeEnvironment(AirportData airportData, bool isNewGame)
    {
        // Property blocks and collections are created here, so any call that uses them must come
        // after InitializeEnvironment.
        terrainPropertyBlock = new MaterialPropertyBlock();
        windSockPropertyBlock = new MaterialPropertyBlock();
        allEarthPatches = new List<EarthPatch>();
        allEnvironmentTerrainObjects = new DynamicArray<EnvironmentTerrainObject>(2, true);
        tempEarthPatchesList = new List<EarthPatch>();
        environmentTerrainObjectsToRemove = new DynamicArray<EnvironmentTerrainObject>(2, true);

        // Children are looked up by exact name; if Ground lacks one of the four overlay children,
        // Find returns null and the GetComponent call on it throws.
        groundFolder = transform.Find("Ground");

        summerOverlayMesh = groundFolder.Find("SummerOverlay").GetComponent<MeshRenderer>();
        summerOverlayMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        summerOverlayMesh.receiveShadows = false;

        winterOverlayMesh = groundFolder.Find("WinterOverlay").GetComponent<MeshRenderer>();
        winterOverlayMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        winterOverlayMesh.receiveShadows = false;

        springOverlayMesh = groundFolder.Find("SpringOverlay").GetComponent<MeshRenderer>();
        springOverlayMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        springOverlayMesh.receiveShadows = false;

        autumOverlayMesh = groundFolder.Find("AutumOverlay").GetComponent<MeshRenderer>();
        autumOverlayMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        autumOverlayMesh.receiveShadows = false;

        summerOverlayMesh.gameObject.SetActive(false);
        winterOverlayMesh.gameObject.SetActive(false);
        springOverlayMesh.gameObject.SetActive(false);
        autumOverlayMesh.gameObject.SetActive(false);

        // Null-conditional lookup: without a "Road" object roadFolder is null, and Instantiate
        // then puts the road tiles at the scene root.
        roadFolder = GameObject.Find("Road")?.transform;
        tunnel = transform.Find("Tunnel").GetComponent<SpriteRenderer>();

        // The casts pick the Subscribe overload for each interface, registering this object for
        // minute, quarter and hour ticks separately.
        TimeController.Instance.Subscribe((IObserverMinutesTime)this);
        TimeController.Instance.Subscribe((IObserverQuartersTime)this);
        TimeController.Instance.Subscribe((IObserverHoursTime)this);

        Vector3 size = airportData.worldSizeType == Enums.WorldSize.Large ? new Vector3(2000, 2000, 1) : new Vector3(2000, 2000, 1);
        Vector2 center = GridManager.WorldCenter;
        terrainMatrixSummer = Matrix4x4.TRS(center.SetZ(0.010f), Quaternion.identity, size);
        terrainMatrixSpring = Matrix4x4.TRS(center.SetZ(0.012f), Quaternion.identity, size);
        terrainMatrixWinter = Matrix4x4.TRS(center.SetZ(0.013f), Quaternion.identity, size);
        terrainMatrixAutumn = Matrix4x4.TRS(center.SetZ(0.014f), Quaternion.identity, size);
        terrainMatrixTropic = Matrix4x4.TRS(center.SetZ(0.014f), Quaternion.identity, size);
        terrainMatrixDesert = Matrix4x4.TRS(center.SetZ(0.014f), Quaternion.identity, size);
        // Replaces each assigned material with its own copy, so later edits (the underground tint,
        // the tropical autumn colour) change this instance and not the shared asset.
        undergroundMaterial = new Material(undergroundMaterial);
        summerMaterial = new Material(summerMaterial);
        springMaterial = new Material(springMaterial);
        winterMaterial = new Material(winterMaterial);
        autumnMaterial = new Material(autumnMaterial);
        tropicMaterial = new Material(tropicMaterial);
        desertMaterial = new Material(desertMaterial);

        // Grids start hidden.
        ToggleGrid(false);

        //Spawn environment elements
        Enums.Climate climate = WeatherController.Instance.Climate;

        bool includeGrass = true;
        // Polar and Desert share a case: Polar gets rocks at 0.75, animals at 0.1 and foxes only;
        // Desert gets rocks at 0.5, no animals and camels only. Both turn off grass and the
        // overlay. Tropical raises trees to 0.75 and drops foxes and camels; every other climate
        // keeps the overlay and drops camels.
        switch (climate)
        {
            case Enums.Climate.Polar:
            case Enums.Climate.Desert:
                treeSpawnPercent = 0f;
                rockSpawnPercent = climate == Enums.Climate.Polar ? 0.75f : 0.5f;
                animalSpawnPercent = climate == Enums.Climate.Polar ? 0.1f : 0f;
                spawnBirds = false;
                spawnFoxes = climate == Enums.Climate.Polar;
                spawnCows = false;
                spawnCamels = climate == Enums.Climate.Desert;
                includeGrass = false;
                Utils.AttemptEnableDisableGameObject(environmentOverlay.gameObject, false);
                break;
            case Enums.Climate.Tropical:
                treeSpawnPercent = 0.75f;
                spawnFoxes = false;
                spawnCamels = false;
                Utils.AttemptEnableDisableGameObject(environmentOverlay.gameObject, false);
                break;
            default:
                Utils.AttemptEnableDisableGameObject(environmentOverlay.gameObject, true);
                // Centres the overlay on the world, at half of currentWorldSize, with the same
                // 0.01 Z as the summer ground layer.
                environmentOverlay.transform.position = (GridManager.currentWorldSize / 2).SetZ(0.01f);
                spawnCamels = false;
                break;
        }
        // Stays empty for loaded games and for Desert, which is why the placers test Count before
        // Contains.
        HashSet<Vector2> excludedTilePositions = new HashSet<Vector2>();
        // Water, terrain objects, starter depots and the refund reset run only for NewGame and
        // EditorNewGame; a loaded save restores these itself, so running them here would duplicate
        // them.
        if (Singleton<SaveLoadGameDataController>.Instance.inputGameLoadSetting == Enums.GameLoadSetting.NewGame || Singleton<SaveLoadGameDataController>.Instance.inputGameLoadSetting == Enums.GameLoadSetting.EditorNewGame)
        {
            // Desert skips water, so no positions are excluded from terrain placement.
            if (climate != Enums.Climate.Desert)
                excludedTilePositions = SpawnWater();
            PlaceTerrainObjects(climate, excludedTilePositions);
            SpawnStarterStructures(airportData.useNewWorldSize);
            SetCurrentWaterMaterial(climate, TimeController.Instance.GetCurrentSeason(), WeatherController.Instance.CurrentWeatherTemperatureIsNearSubZero);
            EconomyController.Instance.HourlyEconomy.refunds = 0f;
        }
        // Outside-world grass is placed on every initialization that allows grass, whatever the
        // load setting.
        if (includeGrass)
        {
            PlaceExternalTerrainObjects(climate, excludedTilePositions);
        }
        
        
        // Marks the starting area unlocked on each initialization: Left on Normal world size,
        // Center otherwise.
        if (airportData.worldSizeType == Enums.WorldSize.Normal)
        {
            airportData.leftUnlocked = true;
        }
        else
        {
            airportData.centerUnlocked = true;
        }

        Vector3 gridSize = GridManager.currentWorldSize;

        Transform worldBoundaries = transform.Find("WorldBoundaries");

        // X shift for the top and bottom boundaries, -0.5 on Large and -2.5 otherwise.
        float offsetX = airportData.worldSizeType == Enums.WorldSize.Large ? -0.5f : -2.5f;

        // Left and right boundaries sit at x = -1 and x = width, centred at half the height plus 2
        // and stretched to the full height.
        SpriteRenderer worldBoundaryLeft = worldBoundaries.Find("Left").GetComponent<SpriteRenderer>();
        worldBoundaryLeft.transform.position = new Vector2(-1, gridSize.y / 2 + 2);
        worldBoundaryLeft.size = new Vector3(1, gridSize.y, 1);
        worldBoundaryLeft.transform.eulerAngles = new Vector3(0, 0, 0);

        SpriteRenderer worldBoundaryTop = worldBoundaries.Find("Top").GetComponent<SpriteRenderer>();
        // Top and bottom are rotated 90 degrees so the sprite's long side spans the width; a
        // 400-wide Normal world puts the top boundary at x = 200 - 2.5 = 197.5.
        worldBoundaryTop.transform.position = new Vector2(gridSize.x / 2 + offsetX, gridSize.y);
        worldBoundaryTop.size = new Vector3(1, gridSize.x, 1);
        worldBoundaryTop.transform.eulerAngles = new Vector3(0, 0, 90);

        SpriteRenderer worldBoundaryRight = worldBoundaries.Find("Right").GetComponent<SpriteRenderer>();
        worldBoundaryRight.transform.position = new Vector2(gridSize.x, gridSize.y / 2 + 2);
        worldBoundaryRight.size = new Vector3(1, gridSize.y, 1);
        worldBoundaryRight.transform.eulerAngles = new Vector3(0, 0, 0);

        SpriteRenderer worldBoundaryBottom = worldBoundaries.Find("Bottom").GetComponent<SpriteRenderer>();
        worldBoundaryBottom.transform.position = new Vector2(gridSize.x / 2 + offsetX, -1);
        worldBoundaryBottom.size = new Vector3(1, gridSize.x, 1);
        worldBoundaryBottom.transform.eulerAngles = new Vector3(0, 0, 90);

        // New-size saves get the localized prompt with the cost filled in; old-size saves get a
        // fixed English warning with the cost appended.
        string leftText = airportData.useNewWorldSize ? LocalizationManager.GetLocalizedValueVariables("EnvironmentController.cs.key.unlock-area", new string[] { Utils.GetCurrencyFormat(EconomyController.Instance.UnlockAreaCost) }) : "Your airport are on the old save version. Unlocking all areas are not recommended on this world size. Are you sure you want to unlock this area for " + Utils.GetCurrencyFormat(EconomyController.Instance.UnlockAreaCost) + "?";

        // Every area's button is wired even when the area is then hidden because it is already
        // unlocked.
        Transform corners = transform.Find("UnlockableAreas");
        Transform cornerCenter = corners.Find("Center");
        SetupArea(cornerCenter, UnlockCenterArea, leftText);
        if (AirportController.Instance.AirportData.HasUnlock(Enums.CornerType.Center)) {
            Utils.AttemptEnableDisableGameObject(cornerCenter.gameObject, false);
        }
        Transform cornerLeft = corners.Find("Left");
        SetupArea(cornerLeft, UnlockLeftArea, leftText);
        if (AirportController.Instance.AirportData.HasUnlock(Enums.CornerType.Left)) {
            Utils.AttemptEnableDisableGameObject(cornerLeft.gameObject, false);
        }
        Transform cornerTopLeft = corners.Find("TopLeft");
        SetupArea(cornerTopLeft, UnlockTopLeftArea, leftText);
        if (AirportController.Instance.AirportData.HasUnlock(Enums.CornerType.TopLeft)) {
            Utils.AttemptEnableDisableGameObject(cornerTopLeft.gameObject, false);
        }
        Transform cornerTop = corners.Find("Top");
        SetupArea(cornerTop, UnlockTopArea, leftText);
        // The Top area is keyed by CornerType.Front.
        if (AirportController.Instance.AirportData.HasUnlock(Enums.CornerType.Front)) {
            Utils.AttemptEnableDisableGameObject(cornerTop.gameObject, false);
        }
        Transform cornerTopRight = corners.Find("TopRight");
        SetupArea(cornerTopRight, UnlockTopRightArea, leftText);
        // On Normal world size the TopRight and Right areas are hidden whatever their unlock
        // state.
        if (airportData.worldSizeType == Enums.WorldSize.Normal || AirportController.Instance.AirportData.HasUnlock(Enums.CornerType.TopRight)) {
            Utils.AttemptEnableDisableGameObject(cornerTopRight.gameObject, false);
        }
        Transform cornerRight = corners.Find("Right");
        SetupArea(cornerRight, UnlockRightArea, leftText);
        if (airportData.worldSizeType == Enums.WorldSize.Normal || AirportController.Instance.AirportData.HasUnlock(Enums.CornerType.Right)) {
            Utils.AttemptEnableDisableGameObject(cornerRight.gameObject, false);
        }

        // Both lists must exist before StartCoroutine below, because the coroutine runs its first
        // iteration, which reads animals, during that call.
        birdStrikePreventions = new List<BirdStrikePreventionController>();
        animals = new List<Animal>();

        StartCoroutine(AnimalMovements());

        Utils.AttemptEnableDisableGameObject(groundFolder.gameObject, true);
        showUnderground = false;
        // Keeps the index wrapper FloorManager returns so SwapIndex can update it when the manager
        // reorders its array.
        floorManagerIndex = FloorManager.Subscribe(this, true);

        // Roads depend on isNewGame, separately from the load-setting check that guards water and
        // starter structures.
        if (isNewGame)
        {
            BuildOffWorldRoads(airportData.useNewWorldSize);
        }
        #region Program generated

        // Base shadow colour; only its alpha changes later, in CalculateSunPosition.
        currentOutsideShadowColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.defaultShadowColor;

        #endregion

        // MUST BE AFTER MAIN METHOD
        StartCoroutine(UpdateEnvironment());
    }

    /// <summary>
    /// Runs the hourly season update and the water refresh at once instead of waiting for the next
    /// hour tick; the season part does nothing while debugSeasons is set.
    /// </summary>
    public void AdjustEnvironment()
    {
        NotifyHourHasPassed();
        UpdateWater();
    }

    /// <summary>
    /// Graphics.DrawMesh renders only for the current frame, so the ground layer is reissued every
    /// frame by this endless loop for as long as the component runs.
    /// </summary>
    private IEnumerator UpdateEnvironment()
    {
        // Recolours the cloned autumn material once, before the loop, for tropical worlds.
        if (WeatherController.Instance.Climate == Enums.Climate.Tropical)
        {
            autumnMaterial.color = Color.green;
        }

        while (true)
        {
            if (showTerrain)
            {
                if (showUnderground)
                {
                    // Underground view uses the summer matrix for placement and disables the
                    // overlay; on returning above ground only the Temperate case turns the overlay
                    // back on.
                    Graphics.DrawMesh(plainMesh, terrainMatrixSummer, undergroundMaterial, 0);
                    environmentOverlay.enabled = false;
                }
                else
                {
                    switch (WeatherController.Instance.Climate)
                    {
                        case Enums.Climate.Polar:
                            Graphics.DrawMesh(plainMesh, terrainMatrixWinter, winterMaterial, 0);
                            break;
                        case Enums.Climate.Tropical:
                            Graphics.DrawMesh(plainMesh, terrainMatrixTropic, tropicMaterial, 0);
                            break;
                        case Enums.Climate.Temperate:
                            // Temperate draws no mesh here; its ground comes from the
                            // environmentOverlay renderer.
                            environmentOverlay.enabled =  true;
                            break;
                        case Enums.Climate.Desert:
                            Graphics.DrawMesh(plainMesh, terrainMatrixDesert, desertMaterial, 0);
                            break;
                        default:
                            break;
                    }
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Samples each curve at seasonValue and packs the weights as spring, summer, autumn, winter,
    /// the order the shader's _Blend vector and the season observers receive.
    /// </summary>
    public void UpdateSeasons()
    {
        seasonValuesVector = new Vector4(springLayover.Evaluate(seasonValue), summerLayover.Evaluate(seasonValue), autumLayover.Evaluate(seasonValue), winterLayover.Evaluate(seasonValue));
        // Using .material gives the renderer its own material instance, so these values apply to
        // this overlay only.
        environmentOverlay.material.SetVector("_Blend", seasonValuesVector);
        environmentOverlay.material.SetFloat("_Temperature", WeatherController.Instance.CurrentWeatherTemperatureIsNearSubZero ? 0 : 1);
        NotifyObserversSeasonChange(seasonValuesVector);
    }

    /// <summary>
    /// Places the entrance tunnel and a two-column road leading up from it.
    /// </summary>
    public void BuildOffWorldRoads(bool useNewWorldSize)
    {
        Vector2 worldSize = GridManager.currentWorldSize;
        Vector2 tunnelPosition = new Vector2(Utils.RoundToNearest(worldSize.x / 2, 4f) + 2.5f, TUNNEL_START_Y);
        if (useNewWorldSize && Singleton<AirportController>.Instance.AirportData.worldSizeType == Enums.WorldSize.Normal)
        {
            // New-size Normal worlds anchor on a quarter of the width: a width of 400 puts the
            // tunnel at x = 103.5 and the road columns at 101.5 and 105.5.
            tunnelPosition = new Vector2(worldSize.x / 4 + 3.5f, TUNNEL_START_Y);
        }
        PlaceableObject worldTunnel = UnityEngine.Object.Instantiate(Singleton<BuildingController>.Instance.GetStructureGameObject(Enums.StructureType.WorldEntranceTunnel), new Vector2(tunnelPosition.x, tunnelPosition.y), Quaternion.Euler(new Vector3(0, 0, 90)), FolderController.Instance.GetFolder(Enums.StructureType.WorldEntranceTunnel)).GetComponent<PlaceableObject>();
        worldTunnel.isBuilt = true;
        worldTunnel.shouldNotConstruct = true;
        worldTunnel.ChangeToPlaced();

        Vector2 roadStartPosition = new Vector2(Utils.RoundToNearest(worldSize.x / 2, 4f) + 0.5f, ROAD_START_Y);
        if (useNewWorldSize && Singleton<AirportController>.Instance.AirportData.worldSizeType == Enums.WorldSize.Normal)
        {
            roadStartPosition = new Vector2(worldSize.x / 4 + 1.5f, ROAD_START_Y);
        }
        // 20 rows by 2 columns gives 40 road tiles 4 units apart, climbing from y 28.5 to 104.5;
        // each is pre-built, asphalt, costs nothing to operate and skips construction.
        float maxRoadRight = 20f;
        for (int y = 0; y < maxRoadRight; y++)
        {
            for (int x = 0; x < 2; x++)
            {
                PlaceableRoad placedRoad = UnityEngine.Object.Instantiate(road, new Vector2(roadStartPosition.x + (x * 4), roadStartPosition.y + y * 4), road.transform.rotation, roadFolder).GetComponent<PlaceableRoad>();
                placedRoad.isBuilt = true;
                placedRoad.operationsCost = 0f;
                placedRoad.shouldNotConstruct = true;
                placedRoad.SetFoundationType(Enums.FoundationType.Asphalt);
                placedRoad.ChangeToPlaced();
            }
        }
    }

    /// <summary>
    /// Places the contractor transfer site at y 82.5 and the delivery site 16 units above it at
    /// 98.5, both at the same X, pre-built and skipping construction.
    /// </summary>
    private void SpawnStarterStructures(bool useNewSize)
    {
        Vector2 worldSize = GridManager.currentWorldSize;
        Vector2 airportEntity = new Vector2(worldSize.x / 2, worldSize.y / 2);
        if (useNewSize && Singleton<AirportController>.Instance.AirportData.worldSizeType == Enums.WorldSize.Normal)
        {
            airportEntity = new Vector2(worldSize.x / 4, worldSize.y / 2);
        }
        float posX = airportEntity.x - 3.5f;
        if (useNewSize)
        {
            // New-size worlds use the rounded anchor minus 5.5; old-size worlds use the anchor
            // minus 3.5, so a 400-wide world puts both sites at x = 196.5.
            posX = Utils.RoundToNearest(airportEntity.x, 4f) - 5.5f;
        }
        PlaceableObject placedCTS = UnityEngine.Object.Instantiate(Singleton<BuildingController>.Instance.GetStructureGameObject(Enums.StructureType.ContractorTransferSite), new Vector2(posX, 82.5f), Quaternion.Euler(new Vector3(0, 0, 90)), FolderController.Instance.GetFolder(Enums.StructureType.ContractorTransferSite)).GetComponent<PlaceableObject>();
        placedCTS.isBuilt = true;
        placedCTS.shouldNotConstruct = true;
        placedCTS.ChangeToPlaced();

        PlaceableObject placedDS = UnityEngine.Object.Instantiate(Singleton<BuildingController>.Instance.GetStructureGameObject(Enums.StructureType.DeliverySite), new Vector2(posX, 98.5f), Quaternion.Euler(new Vector3(0, 0, 90)), FolderController.Instance.GetFolder(Enums.StructureType.ContractorTransferSite)).GetComponent<PlaceableObject>();
        placedDS.isBuilt = true;
        placedDS.shouldNotConstruct = true;
        placedDS.ChangeToPlaced();
    }

    /// <summary>
    /// Places at most one patch in the first free 4-unit cell found from a random starting column
    /// and row; cells before that start are not visited, so it can place nothing even when earlier
    /// cells are free.
    /// </summary>
    public void AttemptPlaceRandomEarthPatch(Vector2 position, Vector2 size, bool setLongDestroyTime, int floor)
    {
        // Top-left corner of the area; cells step right along X and down along Y from here.
        Vector2 startPosition = new Vector2(position.x - (size.x / 2), position.y + (size.y / 2));

        int maxWidth = Utils.RoundToIntLikeANormalPerson(size.x / 4);
        int maxHeight = Utils.RoundToIntLikeANormalPerson(size.y / 4);

        int columnIndex = Utils.RandomRangeI(0, maxWidth);
        int rowIndex = Utils.RandomRangeI(0, maxHeight);
        // An 8 x 8 area gives a 2 x 2 grid with cell centres 2 and 6 units in from the corner.
        for (int x = columnIndex; x < maxWidth; x++)
        {
            for (int y = rowIndex; y < maxHeight; y++)
            {
                Vector2 newPosition = new Vector2(startPosition.x + 2 + (x * 4), startPosition.y - 2 - (y * 4));
                if (EarthPathDoesNotExistAtPosition(newPosition))
                {
                    allEarthPatches.Add(PlaceEarthPatch(newPosition, setLongDestroyTime, 15, floor));
                    // Setting x to maxWidth makes the outer loop end as well once the inner break
                    // fires.
                    x = maxWidth;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Fills every 4-unit cell with no duplicate check; a 4 x 4 area yields one patch, centred
    /// exactly on position.
    /// </summary>
    public void PlaceEarthPatches(Vector2 position, Vector2 size, bool setLongDestroyTime, int floor)
    {
        Vector2 startPosition = new Vector2(position.x - (size.x / 2), position.y + (size.y / 2));

        int maxWidth = Utils.RoundToIntLikeANormalPerson(size.x / 4);
        int maxHeight = Utils.RoundToIntLikeANormalPerson(size.y / 4);
        for (int x = 0; x < maxWidth; x++)
        {
            for (int y = 0; y < maxHeight; y++)
            {
                allEarthPatches.Add(PlaceEarthPatch(new Vector2(startPosition.x + 2 + (x * 4), startPosition.y - 2 - (y * 4)), setLongDestroyTime, 15, floor));
            }
        }
    }

    /// <summary>
    /// Patches come from the object pool and are wrapped in an EarthPatch. Without
    /// setLongDestroyTime no timer or callback is set, so the patch leaves the list only through
    /// AttemptRemoveEarthPatches.
    /// </summary>
    private EarthPatch PlaceEarthPatch(Vector3 spawnPosition, bool setLongDestroyTime, int yieldTime, int floor)
    {
        GameObject go = Singleton<ObjectPoolController>.Instance.GetObject(Enums.ObjectPoolType.EarthPatch);
        EarthPatch eap = new EarthPatch(go.transform, go.GetComponent<SelfDestroy>(), go.GetComponent<FloorSpriteRenderToggler>(), go.GetComponent<SpriteRenderer>());
        // Z is forced to 0.01, so the Z of the position passed in does not survive; the floor
        // travels in the separate parameter.
        eap.transform.position = spawnPosition.SetZ(0.01f);
        eap.spriteRenderer.sortingLayerName = "Default";
        eap.spriteRenderer.sortingOrder = 0;
        eap.floorSpriteRenderToggler.Floor = floor;
        eap.floorSpriteRenderToggler.Subscribe();
        // The callback keeps allEarthPatches in step when the timer returns the object.
        if (setLongDestroyTime)
        {
            eap.selfDestroy.SetSelfDestroyer(yieldTime, true);
            eap.selfDestroy.onDestroy = RemoveEarthPatch;
        }
        return eap;
    }

    /// <summary>
    /// Matches by transform reference and removes the first match only.
    /// </summary>
    private void RemoveEarthPatch(Transform transform)
    {
        for (int x = 0; x < allEarthPatches.Count; x++)
        {
            if (allEarthPatches[x].transform == transform)
            {
                allEarthPatches.Remove(allEarthPatches[x]);
                break;
            }
        }
    }

    /// <summary>
    /// Collects matches first and removes them afterwards, so the scan is not disturbed by the list
    /// shrinking; each match goes back to the pool.
    /// </summary>
    public void AttemptRemoveEarthPatches(PlaceableObject plo)
    {
        List<EarthPatch> earthPatchesToRemove = new List<EarthPatch>();
        Vector2 position = plo.boundary.GetBorderCenter();
        Vector2 size = plo.GetAdjustedObjectAreaSize();
        // The search area is 25% larger than the structure, so an 8 x 4 footprint searches 10 x 5
        // around its border centre.
        size = new Vector2(size.x * 1.25f, size.y * 1.25f);
        for (int i = 0; i < allEarthPatches.Count; i++)
        {
            if (allEarthPatches[i] != null)
            {
                if (Utils.IsPositionWithinArea(position, size, allEarthPatches[i].transform.position))
                {
                    earthPatchesToRemove.Add(allEarthPatches[i]);
                }
            }
        }
        // Removal from the list happens before the object returns to the pool.
        for (int i = 0; i < earthPatchesToRemove.Count; i++)
        {
            allEarthPatches.Remove(earthPatchesToRemove[i]);
            Singleton<ObjectPoolController>.Instance.RestoreObjectToPool(earthPatchesToRemove[i].GameObject);
        }
    }

    /// <summary>
    /// Uses the same 25% enlargement but starts each matched patch's self-destroy with a value of
    /// 30 rather than removing it at once; entries whose transform is null are skipped.
    /// </summary>
    public void EnableSelfDestroyOnEarthPatchesWithinArea(Vector2 position, Vector2 size)
    {
        tempEarthPatchesList.Clear();
        Vector2 updatedSize = size;
        updatedSize = new Vector2(updatedSize.x * 1.25f, updatedSize.y * 1.25f);
        for (int i = 0; i < allEarthPatches.Count; i++)
        {
            if (allEarthPatches[i] != null)
            {
                if (allEarthPatches[i].transform == null)
                {
                    continue;
                }
                if (Utils.IsPositionWithinArea(position, updatedSize, allEarthPatches[i].Position))
                {
                    tempEarthPatchesList.Add(allEarthPatches[i]);
                }
            }
        }
        for (int i = 0; i < tempEarthPatchesList.Count; i++)
        {
            tempEarthPatchesList[i].selfDestroy.SetSelfDestroyer(30f, true);
        }
        tempEarthPatchesList.Clear();
    }

    /// <summary>
    /// Compares X and Y exactly and ignores Z, so only positions produced by the same 4-unit cell
    /// arithmetic will match.
    /// </summary>
    private bool EarthPathDoesNotExistAtPosition(Vector2 position)
    {
        for (int i = 0; i < allEarthPatches.Count; i++)
        {
            if (allEarthPatches[i].transform.position.ToVector2() == position)
            {
                return false;
            }
        }
        return true;
    }



    /// <summary>
    /// RegenerateSerializedEarthPatchPositions reads each Z back as the floor, so the positions
    /// saved from here must carry the floor in Z.
    /// </summary>
    public List<Vector3> GetAllEarthPatchPositions()
    {
        List<Vector3> positions = new List<Vector3>();
        for (int i = 0; i < allEarthPatches.Count; i++)
        {
            positions.Add(allEarthPatches[i].Position);
        }
        return positions;
    }

    /// <summary>
    /// Each saved position is replayed as a 4 x 4 PlaceEarthPatches call, which creates exactly one
    /// patch centred on it, with the long destroy time.
    /// </summary>
    public void RegenerateSerializedEarthPatchPositions(List<Vector3> serializedEarthPatchPositions)
    {
        for (int i = 0; i < serializedEarthPatchPositions.Count; i++)
        {
            PlaceEarthPatches(serializedEarthPatchPositions[i], new Vector2(4, 4), true, (int)serializedEarthPatchPositions[i].z);
        }
    }

    /// <summary>
    /// Thresholds a noise map into pond tiles and returns their rounded positions so the vegetation
    /// placers can avoid them.
    /// </summary>
    private HashSet<Vector2> SpawnWater()
    {
        HashSet<Vector2> exclusionHashSet = new HashSet<Vector2>();

        float randomizedWaterScale = Utils.RandomRangeF(waterScale * (1 - waterScaleRandomizer), waterScale * (1 + waterScaleRandomizer));
        float randomizedWaterDepth = Utils.RandomRangeF(waterDepth * (1 - waterDepthRandmizier), waterDepth * (1 + waterDepthRandmizier));

        // The worldSizeX factors cancel, leaving about defaultGrid.x * 2.25: a default width of
        // 400 gives 900 columns whatever the current world width, while the height follows
        // worldSizeY.
        int width = (int)(GridManager.worldSizeX * (mapSizeModifier * (GridManager.defaultGrid.x / GridManager.worldSizeX)));
        int height = (int)(GridManager.worldSizeY * mapSizeModifier);

        Vector2 startPosition = new Vector2(-(width / 4f), -(height / 4f));

        float[,] noiseMap = Utils.GenerateNoiseMap(width, height, randomizedWaterScale);
        for (int y = 0; y < noiseMap.GetLength(1); y++)
        {
            for (int x = 0; x < noiseMap.GetLength(0); x++)
            {
                if (noiseMap[x, y] > randomizedWaterDepth)
                {
                    // Rounded so lookups in the returned set, which the placers also make with
                    // rounded positions, match exactly.
                    Vector2 location = new Vector2(startPosition.x + x, startPosition.y + y).RoundVectorToInt();
                    Singleton<TiledObjectsManager>.Instance.AddTileable(new PondTile(location, false));
                    exclusionHashSet.Add(location);
                }
            }
        }
        return exclusionHashSet;
    }

    /// <summary>
    /// Scatters vegetation outside the world border: each cell of the enlarged area has a 0.1%
    /// chance, is jittered by up to 25 units, and is kept only if it ends up outside the world, up
    /// to 2500 placements.
    /// </summary>
    private void PlaceExternalTerrainObjects(Enums.Climate climate, HashSet<Vector2> blockedPositions)
    {
        int width = (int)(GridManager.worldSizeX * (mapSizeModifier));
        int height = (int)(GridManager.worldSizeY * mapSizeModifier);
        Vector2 startPosition = new Vector2(-(width / 4f), -(height / 4f));
        GameObject vegetationPrefab = Singleton<BuildingController>.Instance.GetStructureGameObject(Enums.StructureType.Vegetation);
        int maxSpawned = 2500;
        int spawned = 0;
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // The break leaves only the inner loop; after the cap, every remaining column
                // breaks on its first row.
                if (spawned >= maxSpawned)
                {
                    break;
                }
                if (Utils.ChanceOccured(0.001f))
                {
                    Vector2 position = new Vector2((int)(startPosition.x + x + Utils.RandomRangeF(-25, 25)), (int)(startPosition.y + y + Utils.RandomRangeF(-25, 25)));
                    // Positions strictly inside the world are discarded.
                    if (position.x > 0 && position.x < GridManager.worldSizeX - 1 && position.y > 0 && position.y < GridManager.worldSizeY - 1)
                    {
                        continue;
                    }
                    // Positions lying exactly on a border line are skipped too.
                    if (position.x != 0 && position.x != GridManager.worldSizeX - 1 && position.y != 0 && position.y != GridManager.worldSizeY - 1)
                    {
                        if (blockedPositions.Count > 0 && blockedPositions.Contains(position.RoundVectorToInt()))
                        {
                            continue;
                        }
                        // Nearly every hit tries a terrain object, marked fixed through
                        // ignoreSerialization; the rest become flower beds.
                        if (Utils.ChanceOccured(0.9999f))
                        {
                            SpawnTerrainObject(vegetationPrefab, position, climate, true);
                        }
                        else
                        {
                            Singleton<TiledObjectsManager>.Instance.AddTileable(new FlowerBed(position.RoundVectorToInt(), false, (byte)Utils.RandomRangeI(0, 2)));
                        }
                        // Counts the attempt even when SpawnTerrainObject rolls neither a tree nor
                        // a rock.
                        spawned++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Three phases: pick cluster centres on a grid, fill each cluster with jittered attempts, then
    /// make one scattered attempt per grid point.
    /// </summary>
    private void PlaceTerrainObjects(Enums.Climate climate, HashSet<Vector2> blockedPositions)
    {
        //Set offset
        List<Vector2> spawnPoints = new List<Vector2>();
        Vector2 position = new Vector2(offsetSize / 2, offsetSize / 2);
        // Integer division first: a worldSizeX of 450 gives 450 / 100 * 2 = 8 columns.
        int countX = GridManager.worldSizeX / 100 * 2;
        int countY = GridManager.worldSizeY / 100 * 2;
        GameObject vegetationPrefab = Singleton<BuildingController>.Instance.GetStructureGameObject(Enums.StructureType.Vegetation);

        // Returns before any randomness when both chances are effectively zero, so nothing is
        // placed.
        if (Mathf.Approximately(treeSpawnPercent, 0f) && Mathf.Approximately(rockSpawnPercent, 0f))
        {
            return;
        }
        int maxSpawnPoints = Utils.RandomRangeI(25, 35);
        for (int x = 0; x < countX; x++)
        {
            for (int y = 0; y < countY; y++)
            {
                // Each grid point becomes a cluster centre with a 7% chance until the cap of 25 to
                // 35 centres is reached.
                if (Utils.ChanceOccured(0.07f) && spawnPoints.Count < maxSpawnPoints)
                {
                    spawnPoints.Add(new Vector2(position.x + offsetSize * x + Utils.RandomRangeI(-50, 50), position.y + offsetSize * y + Utils.RandomRangeI(-50, 50)));
                }
            }
        }
        for (int i = 0; i < spawnPoints.Count; i++)
        {
            int amountPerArea = Utils.RandomRangeI(10, 75);
            for (int j = 0; j < amountPerArea; j++)
            {
                // Each cluster makes 10 to 75 attempts within 50 units of its centre; attempts
                // within 25 units of the world edge are skipped.
                Vector2 newPosition = new Vector2(((int)(spawnPoints[i].x + Utils.RandomRangeI(-50, 50))), ((int)(spawnPoints[i].y + Utils.RandomRangeI(-50, 50))));
                if (newPosition.x < 25 || newPosition.x > GridManager.worldSizeX - 25 || newPosition.y < 25 || newPosition.y > GridManager.worldSizeY - 25)
                {
                    continue;
                }
                if (newPosition.x == 0 || newPosition.x == GridManager.worldSizeX - 1 || newPosition.y == 0 || newPosition.y == GridManager.worldSizeY - 1)
                {
                    continue;
                }
                if (blockedPositions.Count > 0 && blockedPositions.Contains(newPosition.RoundVectorToInt()))
                {
                    continue;
                }
                // Four in five attempts try a tree or rock, whose own rolls may place nothing; the
                // rest become flower beds.
                if (Utils.ChanceOccured(0.8f))
                {
                    SpawnTerrainObject(vegetationPrefab, newPosition, climate);
                }
                else
                {
                    Singleton<TiledObjectsManager>.Instance.AddTileable(new FlowerBed(newPosition.RoundVectorToInt(), false, (byte)Utils.RandomRangeI(0, 2)));
                }
            }
        }
        // The scatter pass keeps points anywhere inside the world except the outermost lines.
        for (int x = 0; x < countX; x++)
        {
            for (int y = 0; y < countY; y++)
            {
                Vector2 newPosition = new Vector2((int)(position.x + offsetSize * x + Utils.RandomRangeF(-25, 25)), (int)(position.y + offsetSize * y + Utils.RandomRangeF(-25, 25)));
                if (newPosition.x < 0 || newPosition.x > GridManager.worldSizeX - 1 || newPosition.y < 0 || newPosition.y > GridManager.worldSizeY - 1)
                {
                    continue;
                }
                if (newPosition.x == 0 || newPosition.x == GridManager.worldSizeX - 1 || newPosition.y == 0 || newPosition.y == GridManager.worldSizeY - 1)
                {
                    continue;
                }
                if (blockedPositions.Count > 0 && blockedPositions.Contains(newPosition.RoundVectorToInt()))
                {
                    continue;
                }
                if (Utils.ChanceOccured(0.8f))
                {
                    SpawnTerrainObject(vegetationPrefab, newPosition, climate);
                }
                else
                {
                    Singleton<TiledObjectsManager>.Instance.AddTileable(new FlowerBed(newPosition.RoundVectorToInt(), false, (byte)Utils.RandomRangeI(0, 2)));
                }
            }
        }
    }

    /// <summary>
    /// Rolls tree then rock and places a vegetation object only if one succeeds;
    /// ignoreSerialization is stored as isFixedObject.
    /// </summary>
    private void SpawnTerrainObject(GameObject vegetationPrefab, Vector2 position, Enums.Climate climate, bool ignoreSerialization = false)
    {
        //Set horizontal types
        bool spawnTree = Utils.ChanceOccured(treeSpawnPercent);
        // The rock roll happens only when the tree roll failed, so one call yields at most one
        // object.
        bool spawnRock = !spawnTree && Utils.ChanceOccured(rockSpawnPercent);

        if (!spawnTree && !spawnRock)
        {
            return;
        }
        GameObject vegetationObject = UnityEngine.Object.Instantiate(vegetationPrefab);
        EnvironmentTerrainObject objectBehaviour = vegetationObject.GetComponent<EnvironmentTerrainObject>();
        vegetationObject.transform.position = position.RoundVectorToInt();
        // Raw integers are cast to the enum: a tree is 1 on tropical worlds and 2 elsewhere, and a
        // rock is 0, so the enum's numbering must keep those values.
        objectBehaviour.terrainObjectType = (Enums.EnvironmentTerrainObjectType)(spawnTree ? climate == Enums.Climate.Tropical ? 1 : 2 : 0);
        // Only the Bush type gets variation 1.
        objectBehaviour.variationIndex = objectBehaviour.terrainObjectType != Enums.EnvironmentTerrainObjectType.Bush ? 0 : 1;
        objectBehaviour.isFixedObject = ignoreSerialization;
        objectBehaviour.isBuilt = true;
        objectBehaviour.ChangeToPlaced(true);
        objectBehaviour.SetForClimate(climate);
        allEnvironmentTerrainObjects.Add(objectBehaviour);
    }

    /// <summary>
    /// For each rounded position, demolishes any vegetation there and clears pond, flower bed and
    /// fence tiles, whether or not vegetation was found.
    /// </summary>
    public void AttemptRemoveTerrainObjects(Vector3[] positions)
    {
        for (int i = 0; i < positions.Length; i++)
        {
            Vector3 newPosition = positions[i].RoundVectorToInt();
            EnvironmentTerrainObject eto = SingletonNonDestroy<GridController>.Instance.GetStructureByTypeFromPosition<EnvironmentTerrainObject>(newPosition, Enums.StructureType.Vegetation);
            if (eto != null)
            {
                allEnvironmentTerrainObjects.Remove(eto);
                Singleton<DemolitionController>.Instance.DemolishObject(eto);
            }
            // Tile removal runs for every position, including those with no vegetation.
            Singleton<TiledObjectsManager>.Instance.RemoveTileable(newPosition, Enums.TileType.Pond, true);
            Singleton<TiledObjectsManager>.Instance.RemoveTileable(newPosition, Enums.TileType.FlowerBed, true);
            Singleton<TiledObjectsManager>.Instance.RemoveTileable(newPosition, Enums.TileType.Fence, true);
        }
    }

    private void SpawnSpecialTerrain(Vector2 startPosition, Enums.Climate climate)
    {
        if (climate == Enums.Climate.Temperate)
        {
            SpawnSpecialTemperate(startPosition);
        }
    }

    private void SpawnSpecialTemperate(Vector2 startPosition)
    {
        bool isVertical = Utils.ChanceOccured(0.5f);
        int xLength = Utils.RandomRangeI(25, 40);
        const int treeMaxTotalSpawn = 4 * 2;
        int treeSpawncount = 0;
        GameObject vegetationPrefab = Singleton<BuildingController>.Instance.GetStructureGameObject(Enums.StructureType.Vegetation);
        for (int x = 0; x < xLength; x++)
        {
            for (int y = 0; y < 4; y++)
            {
                Vector2 position = new Vector2(isVertical ? startPosition.x + x : startPosition.y + y, isVertical ? startPosition.y + y : startPosition.x + x);
                bool atEdge = isVertical ? (y == 0 || y == 4) : (x == 0 || x == 4);
                if (atEdge)
                {
                    if (Utils.ChanceOccured(0.2f))
                    {
                        if (treeSpawncount++ < treeMaxTotalSpawn)
                        {
                            SpawnTerrainObject(vegetationPrefab, position, Enums.Climate.Temperate, Enums.EnvironmentTerrainObjectType.Tree);
                        }
                    }
                }
                else
                {
                    if (Utils.ChanceOccured(0.9f))
                    {
                        SpawnTerrainObject(vegetationPrefab, position, Enums.Climate.Temperate, Enums.EnvironmentTerrainObjectType.Rock);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as the rolling overload but with the type given, the position left unrounded and
    /// isFixedObject left unset.
    /// </summary>
    private void SpawnTerrainObject(GameObject vegetationPrefab, Vector2 position, Enums.Climate climate, Enums.EnvironmentTerrainObjectType terrainObjectType)
    {
        GameObject vegetationObject = UnityEngine.Object.Instantiate(vegetationPrefab);
        EnvironmentTerrainObject objectBehaviour = vegetationObject.GetComponent<EnvironmentTerrainObject>();
        vegetationObject.transform.position = position;
        objectBehaviour.terrainObjectType = terrainObjectType;
        objectBehaviour.variationIndex = objectBehaviour.terrainObjectType != Enums.EnvironmentTerrainObjectType.Bush ? 0 : 1;
        objectBehaviour.isBuilt = true;
        objectBehaviour.ChangeToPlaced(true);
        objectBehaviour.SetForClimate(climate);
        allEnvironmentTerrainObjects.Add(objectBehaviour);
    }

    /// <summary>
    /// Pushes the shared property block to each terrain object, spreading the work across frames
    /// through the counter check; an exception from any object ends the pass.
    /// </summary>
    private IEnumerator UpdateTerrainObjects()
    {
        int counter = 0;
        // Length is read once, so objects added during the pass are not visited.
        for (int i = 0, length = allEnvironmentTerrainObjects.Length; i < length; i++)
        {
            try
            {
                allEnvironmentTerrainObjects.array[i].SetMaterialProperties(terrainPropertyBlock);
            }
            catch
            {
                break;
            }
            if (Utils.CheckCounter(ref counter, 100))
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Each windsock structure must have a "Sock" child under its sprite transform carrying a
    /// Windsock component.
    /// </summary>
    private void UpdateWindSocks()
    {
        foreach (PlaceableStructure windsockStructure in Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.Windsock))
        {
            windsockStructure.spriteTransform.Find("Sock").GetComponent<Windsock>().UpdateWindSpeed(windSockPropertyBlock);
        }
    }

    /// <summary>
    /// Temperate water turns to ice only in winter under freezing conditions. There is no default
    /// case, so any other climate value leaves the previous material in place.
    /// </summary>
    private void SetCurrentWaterMaterial(Enums.Climate climate, Enums.Season season, bool isFreezingCondition)
    {
        switch (climate)
        {
            case Enums.Climate.Polar:
                currentWaterMaterial = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.iceTile;
                break;
            case Enums.Climate.Temperate:
                currentWaterMaterial = season == Enums.Season.Winter && isFreezingCondition ? SingletonNonDestroy<DataPlaceholderMaterials>.Instance.iceTile : SingletonNonDestroy<DataPlaceholderMaterials>.Instance.temperateWaterTile;
                break;
            case Enums.Climate.Tropical:
                currentWaterMaterial = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.tropicalWaterTile;
                break;
            case Enums.Climate.Desert:
                currentWaterMaterial = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.desertWaterTile;
                break;
        }
    }

    /// <summary>
    /// Recomputes the material from the current climate, season and temperature, then applies it to
    /// every pond tile's renderer.
    /// </summary>
    public void UpdateWater()
    {
        SetCurrentWaterMaterial(WeatherController.Instance.Climate, TimeController.Instance.GetCurrentSeason(), WeatherController.Instance.CurrentWeatherTemperatureIsNearSubZero);
        SetWaterMaterial(currentWaterMaterial);
    }

    public void SetWaterMaterial(Material material)
    {
        List<ITileable> allPondTiles = Singleton<TiledObjectsManager>.Instance.GetAllTiles(Enums.TileType.Pond);
        for (int i = 0; i < allPondTiles.Count; i++)
        {
            allPondTiles[i].Parent.spriteRenderer.material = material;
        }
    }

    #region Animals
    /// <summary>
    /// Chooses a spawn position either at a random vegetation object or just outside the world
    /// edge, then checks the species flag and instantiates the prefab.
    /// </summary>
    private void SpawnAnimal(int animalIndex, bool fromVegetation)
    {
        if (!canSpawnAnimals)
        {
            // Latches once the load has completed, so this check stops running after the first
            // success.
            canSpawnAnimals = SaveLoadGameDataController.loadComplete;
            if (!canSpawnAnimals)
            {
                return;
            }
        }
 
        Vector3 spawnPos;
        Vector3 rotation;
        Animal animal;
        if (fromVegetation)
        {
            PlaceableStructure[] vegetation = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.Vegetation);
            // With fewer than 100 vegetation objects the vegetation path proceeds with a chance of
            // count / 100: 40 objects give 40%, and otherwise it falls back to an edge spawn.
            if (vegetation.Length < 100 && !Utils.ChanceOccured((float)vegetation.Length / 100))
            {
                SpawnAnimal(animalIndex, false);
                return;
            }
            spawnPos = Utils.RandomItemInCollection(vegetation).Position;
            if (!GridManager.IsValidGridPosition(new Vector3(spawnPos.x, spawnPos.y, 0)))
            {
                SpawnAnimal(animalIndex, false);
                return;
            }
            // A spawn point inside a bird deterrent cancels the spawn outright instead of falling
            // back.
            if (IsPositionInsideBirdDeterent(spawnPos)) {
                return;
            }
            rotation = new Vector3(0, 0, Utils.RandomRangeF(0f, 360f));
        }
        else
        {
            float maxX = GridManager.worldSizeX;
            float maxY = GridManager.worldSizeY;
            // Edge spawns face a random heading back into the world from GetRandomTargetAngle.
            spawnPos = Utils.GetRandom2DPointOutside(0, maxX - 1, 0, maxY - 1);
            rotation = new Vector3(0, 0, GetRandomTargetAngle(spawnPos));

            //Animal specific start position conditionals
            Nodes.PersonNode personNode;
            _ = GridManager.TryGetPersonNodeFromPosition(spawnPos, out personNode, true);
            // Ground animals (index 2 or less) cancel on a non-walkable person node; any animal
            // cancels on a tile.
            if (animalIndex <= 2 && personNode != null && !personNode.isWalkable)
            {
                return;
            }
            if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(spawnPos, out _))
            {
                return;
            }
        }

        // The species flags are checked last, so a disabled species uses up the spawn attempt
        // without falling back.
        if (animalIndex == 0 && !spawnFoxes)
        {
            return;
        }
        if (animalIndex == 1 && !spawnCows)
        {
            return;
        }
        if (animalIndex == 2 && !spawnCamels)
        {
            return;
        }
        if (animalIndex > 2 && !spawnBirds)
        {
            return;
        }

        // Added to animals so AnimalMovements moves it and IsAnimalDisruptingPath can see it.
        animal = UnityEngine.Object.Instantiate(animalObjects[animalIndex], Singleton<GameController>.Instance.transform.parent).GetComponent<Animal>();
        animals.Add(animal);
        animal.Spawn(spawnPos, rotation, animalIndex);
    }

    /// <summary>
    /// Duplicate registrations are ignored.
    /// </summary>
    public void AddBirdDeterent(BirdStrikePreventionController bsps)
    {
        if (!birdStrikePreventions.Contains(bsps))
        {
            birdStrikePreventions.Add(bsps);
        }
    }

    public void RemoveBirdDeterent(BirdStrikePreventionController bsps)
    {
        if (birdStrikePreventions.Contains(bsps))
        {
            birdStrikePreventions.Remove(bsps);
        }
    }

    public void RemoveAnimal(Animal animal)
    {
        if (animals.Contains(animal))
        {
            animals.Remove(animal);
        }
    }

    /// <summary>
    /// Calls Move on every animal each frame. Destroyed animals compare equal to null through the
    /// engine's overloaded equality, so they are skipped until RemoveAnimal drops them.
    /// </summary>
    private IEnumerator AnimalMovements()
    {
        while (true)
        {
            for (int i = 0; i < animals.Count; i++)
            {
                if (animals[i] != null)
                {
                    animals[i].Move();
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Uses 2D distance with a strict less-than, so a point exactly on the radius counts as
    /// outside.
    /// </summary>
    public bool IsPositionInsideBirdDeterent(Vector3 position)
    {
        for (int i = 0; i < birdStrikePreventions.Count; i++)
        {
            if (Vector2.Distance(position, birdStrikePreventions[i].Position) < birdStrikePreventions[i].Radius)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The out values start as non-avian and null, so a caller that finds no animal in range sees
    /// true and null. When several animals are in range under kill, the out values describe the
    /// last one.
    /// </summary>
    public bool IsAnimalDisruptingPath(Vector3 position, bool kill, float distance, out bool isNonAvian, out IStrikeable struckAnimal, float altLandAnimalDistance = -1) {
        // Defaults hold when no strikeable animal is within distance.
        isNonAvian = true;
        struckAnimal = null;
        //No emergencies active or airport is on lockdown. No bird strike or roadkill Happening.
        //Directly return false.
        if (kill) {
            if (!Singleton<IncidentController>.Instance.IncidentSystemActive || Singleton<IncidentController>.Instance.IsActiveEmergencyBlockingAirTraffic()) { return false; }
        }
        //Sus out the animals that are triggering the aircraft avoidance
        //Kill it, if that's what we're doing here
        bool val = false;
        for (int i = 0; i < animals.Count; i++) {
            IStrikeable strikeableAnimal = animals[i] as IStrikeable;
            if (strikeableAnimal != null) {
                //"kill" dictates whether or not we actually "kill" the animal. It bypasses the distance
                //check for non avian animals.
                if (Vector3.Distance(strikeableAnimal.Position, position) < distance) {
                    isNonAvian = !strikeableAnimal.IsAvian;
                    struckAnimal = strikeableAnimal;
                    //Determine if we care about air & land animals beyond this point
                    //If we do, it's not like we're gonna kill them. So we can return early.
                    if (isNonAvian && altLandAnimalDistance > -1) {
                        //If the animal is out of range
                        if (Vector3.Distance(strikeableAnimal.Position, position) >= altLandAnimalDistance) {
                            // Returns at once and does not check later animals: with distance 10
                            // and an alternate distance of 3, a ground animal at 5 makes the call
                            // return false.
                            return false;
                        }
                    }
                    // Under kill every animal in range is killed and the loop continues; otherwise
                    // the first animal in range decides the result, so an avian one returns false.
                    if (kill) {
                        val = true;
                        strikeableAnimal.Kill();
                    }
                    else {
                        return isNonAvian;
                    }
                }
            }
        }
        return val;
    }
    #endregion Animals

    public Color GetCurrentOutsideShadowColor()
    {
        return currentOutsideShadowColor;
    }

    /// <summary>
    /// Besides the angle, it rescales the shadow alpha by sun intensity: a default alpha of 0.5 at
    /// intensity 0.4 gives 0.2.
    /// </summary>
    private void CalculateSunPosition()
    {
        if (currentSunAngle < 360)
        {
            currentSunAngle += 0.2f;
        }
        else
        {
            currentSunAngle = 0f;
        }
        currentOutsideShadowColor.a = SingletonNonDestroy<DataPlaceholderColors>.Instance.defaultShadowColor.a * Singleton<LightController>.Instance.SunIntensity;
    }

    /// <summary>
    /// Converts the degrees to radians and stores cosine and sine in the static fields.
    /// </summary>
    private void CalculateOtherValues()
    {
        double angleInRadian = Utils.DegreeToRadian(currentSunAngle);
        cosAngle = (float)Math.Cos(angleInRadian);
        sinAngle = (float)Math.Sin(angleInRadian);
    }

    #region State
    /// <summary>
    /// Disabling covers every grid; enabling leaves out the last three on Normal world size.
    /// </summary>
    public void ToggleGrid(bool value)
    {
        for (int i = 0; i < allGrids.Length; i++)
        {
            if (value && Singleton<AirportController>.Instance.AirportData.worldSizeType == Enums.WorldSize.Normal && i >= allGrids.Length - 3)
            {
                // skip the last 3 grids on small world size
                break;
            }
            allGrids[i].enabled = value;
        }
    }

    /// <summary>
    /// Picks a 90-degree window centred on the direction back into the world from the edge the
    /// spawn lies on, with 0 degrees along +X; any position not on the left, right or bottom edge
    /// gets the downward window.
    /// </summary>
    float GetRandomTargetAngle(Vector3 startPos)
    {
        if (startPos.x <= 1)
        {
            return Utils.RandomRangeF(-45f, 45f);
        }
        if (startPos.x >= GridManager.worldSizeX - 1)
        {
            return Utils.RandomRangeF(135f, 225f);
        }
        if (startPos.y <= 1)
        {
            return Utils.RandomRangeF(45f, 135f);
        }
        return Utils.RandomRangeF(225f, 315f);
    }

    /// <summary>
    /// Returns a point on the world rectangle grown by distanceFromBorder: half the time on a
    /// vertical side, otherwise on a horizontal one. A 400 x 300 world with a distance of 10 gives
    /// x of -10 or 410 with y in -10..310, or the reverse.
    /// </summary>
    public Vector3 GetRandomPositionOutsideWorldBounds(float distanceFromBorder, float positionHeight)
    {
        Vector3 gridSize = GridManager.currentWorldSize;
        float lBound = 0 - distanceFromBorder;
        float rBound = gridSize.x + distanceFromBorder;
        float dBound = 0 - distanceFromBorder;
        float uBound = gridSize.y + distanceFromBorder;
        float x;
        float y;
        if (Utils.ChanceOccured(0.5f))
        {
            x = Utils.ChanceOccured(0.5f) ? lBound : rBound;
            y = Utils.RandomRangeF(dBound, uBound);
        }
        else
        {
            x = Utils.RandomRangeF(lBound, rBound);
            y = Utils.ChanceOccured(0.5f) ? dBound : uBound;
        }
        return new Vector3(x, y, positionHeight);
    }

    /// <summary>
    /// Clicking opens a yes/no dialog, and the unlock action runs only on yes. Each call adds
    /// another listener.
    /// </summary>
    private void SetupArea(Transform area, Action unlockAction, string buttonText)
    {
        area.Find("UnlockButton").GetComponent<Button>().onClick.AddListener(delegate {
            DialogPanel.Instance.ShowQuestionPanel(delegate (bool value)
            {
                if (value)
                {
                    unlockAction();
                }
            }, buttonText);
        });
    }

    /// <summary>
    /// Expects the floor depth as a positive number; the tint is the same grey on all three
    /// channels with full alpha.
    /// </summary>
    public void SetUndergroundColor(int floorInPositive)
    {
        float color = undergroundAdjuster / floorInPositive;
        undergroundMaterial.SetColor("_Tint", new Color(color, color, color, 1f));
    }

    /// <summary>
    /// Negative floors switch to the underground ground and hide the tunnel.
    /// </summary>
    public void ShowHide(int floor)
    {
        showUnderground = floor < 0;
        tunnel.enabled = floor >= 0;

        for (int i = 0; i < allGrids.Length; i++)
        {
            if (Singleton<AirportController>.Instance.AirportData.worldSizeType == Enums.WorldSize.Normal && i >= allGrids.Length - 3)
            {
                // skip the last 3 grids on small world size
                break;
            }
            // Upper floors lift the grids by TERMINAL_FLOOR_SHIFT in Z; floor 0 and the
            // underground floors put them back at 0.
            allGrids[i].transform.position = allGrids[i].transform.position.SetZ(floor > 0 ? FloorManager.TERMINAL_FLOOR_SHIFT : 0);
        }
    }

    /// <summary>
    /// Terrain objects update over several frames through the coroutine, while windsocks update at
    /// once.
    /// </summary>
    public void UpdateWindAffectedObjects()
    {
        StartCoroutine(UpdateTerrainObjects());
        UpdateWindSocks();
    }

    /// <summary>
    /// Each unlock method passes its AirportData flag by ref, so UnlockArea sets it in place
    /// together with hiding the matching area.
    /// </summary>
    public void UnlockCenterArea()
    {
        UnlockArea(ref Singleton<AirportController>.Instance.AirportData.centerUnlocked, transform.Find("UnlockableAreas").Find("Center").gameObject);
    }

    public void UnlockLeftArea()
    {
        UnlockArea(ref Singleton<AirportController>.Instance.AirportData.leftUnlocked, transform.Find("UnlockableAreas").Find("Left").gameObject);
    }

    public void UnlockTopLeftArea()
    {
        UnlockArea(ref Singleton<AirportController>.Instance.AirportData.topLeftUnlocked, transform.Find("UnlockableAreas").Find("TopLeft").gameObject);
    }

    public void UnlockTopArea()
    {
        UnlockArea(ref Singleton<AirportController>.Instance.AirportData.topUnlocked, transform.Find("UnlockableAreas").Find("Top").gameObject);
    }

    public void UnlockRightArea()
    {
        UnlockArea(ref Singleton<AirportController>.Instance.AirportData.rightUnlocked, transform.Find("UnlockableAreas").Find("Right").gameObject);
    }

    public void UnlockTopRightArea()
    {
        UnlockArea(ref Singleton<AirportController>.Instance.AirportData.topRightUnlocked, transform.Find("UnlockableAreas").Find("TopRight").gameObject);
    }

    /// <summary>
    /// Unlocks all six areas with no affordability check or payment.
    /// </summary>
    public void SandboxUnlockAllAreas()
    {
        UnlockArea(ref Singleton<AirportController>.Instance.AirportData.centerUnlocked,   transform.Find("UnlockableAreas").Find("Center").gameObject, false);
        UnlockArea(ref Singleton<AirportController>.Instance.AirportData.leftUnlocked,     transform.Find("UnlockableAreas").Find("Left").gameObject, false);
        UnlockArea(ref Singleton<AirportController>.Instance.AirportData.topLeftUnlocked,  transform.Find("UnlockableAreas").Find("TopLeft").gameObject, false);
        UnlockArea(ref Singleton<AirportController>.Instance.AirportData.topUnlocked,      transform.Find("UnlockableAreas").Find("Top").gameObject, false);
        UnlockArea(ref Singleton<AirportController>.Instance.AirportData.topRightUnlocked, transform.Find("UnlockableAreas").Find("TopRight").gameObject, false);
        UnlockArea(ref Singleton<AirportController>.Instance.AirportData.rightUnlocked,    transform.Find("UnlockableAreas").Find("Right").gameObject, false);
    }

    /// <summary>
    /// With cost, the flag is set and the area hidden only when the cost is affordable, and payment
    /// follows; otherwise a localized message is shown and nothing changes.
    /// </summary>
    private void UnlockArea(ref bool unlockBool, GameObject objectToDisable, bool unlockCost = true)
    {
        if (unlockCost) {
            if (EconomyController.Instance.CanAffordObject(EconomyController.Instance.UnlockAreaCost)) {
                unlockBool = true;
                Utils.AttemptEnableDisableGameObject(objectToDisable, false);
                EconomyController.Instance.PayForProcurements(EconomyController.Instance.UnlockAreaCost);
            } else {
                GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("EnvironmentController.cs.key.41"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, true, SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack);
            }
        }
        else {
            unlockBool = true;
            Utils.AttemptEnableDisableGameObject(objectToDisable, false);
        }
    }
    #endregion

    #region Subscription service
    /// <summary>
    /// Updates the stored index only when the array being reordered is the one this object is in.
    /// </summary>
    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
    }

    /// <summary>
    /// The first minute tick with a player airport only sets the latch; later ticks advance the sun
    /// and refresh the static sine and cosine.
    /// </summary>
    public void NotifyMinuteHasPassed()
    {
        if (!canCalculateSunPosition)
        {
            if (GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport != null)
            {
                canCalculateSunPosition = true;
            }
        }
        else
        {
            CalculateSunPosition();
            CalculateOtherValues();
        }
    }

    /// <summary>
    /// Spawns at most one animal per quarter, while fewer than 30 entries are tracked and sandbox
    /// settings allow animals.
    /// </summary>
    public void NotifyQuarterHasPassed()
    {
        if (animals.Count < 30 && !GameDataController.Sandbox.AnimalsDisabled)
        {
            int animalToSpawn = Utils.RandomIndexInCollection(animalObjects);
            // Only birds (index above 2) may spawn from vegetation, with a 75% chance.
            SpawnAnimal(animalToSpawn, animalToSpawn > 2 && Utils.ChanceOccured(0.75f));
        }
    }

    /// <summary>
    /// Skipped while debugSeasons is set, leaving seasonValue under manual control.
    /// </summary>
    public void NotifyHourHasPassed()
    {
        if (!debugSeasons)
        {
            // Fractional hours make the blend move smoothly between days: day 10 at 06:00 gives 10
            // + 2 + 0.25 = 12.25.
            seasonValue = TimeController.Instance.GetCurrentWorldTime().day + startDayOffset + (TimeController.Instance.GetCurrentContinuousTime().Hour / 24f);
            UpdateSeasons();
        }
    }

    /// <summary>
    /// Null entries are skipped with the null-conditional call.
    /// </summary>
    public void NotifyObserversSeasonChange(Vector4 seasonValues)
    {
        for (int i = 0; i < observersSeasonsChange.Count; i++)
        {
            observersSeasonsChange[i]?.NotifySeasonChanged(seasonValues);
        }
    }

    /// <summary>
    /// Repeated subscriptions are ignored.
    /// </summary>
    public void SubscribeToSeasonChange(IObserverSeasonChange observer)
    {
        Utils.AddIfNotContains(observersSeasonsChange, observer);
    }

    public void UnsubscribeFromSeasonChange(IObserverSeasonChange observer)
    {
        observersSeasonsChange.Remove(observer);
    }
    #endregion
}
