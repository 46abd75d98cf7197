/*
 * Moves one aircraft through its whole visit to the airport as a chain of coroutines: landing,
 * vacating the runway, taxiing, parking, shutdown, startup, pushback, optional hangar or deicing
 * stops, runway entry, takeoff and climb-out. SetNextActivity is the hub: it stores the new action
 * in am, starts the matching coroutine, and updates travel direction and lights, and each
 * coroutine ends by calling it with the next action. Routes come back asynchronously: PlotPath
 * sets pathRequestInProgress, OnPathFound stores the path and clears the flag, the caller polls
 * the flag and then checks HasPath before GoToPath drives along the nodes. Taxiway nodes are
 * reserved and released under ReferenceID, and runway use is negotiated through AssignRunway and
 * RequestRunwayEntry callbacks that set canEnterRunway. OnRemoveAircraft tears everything down and
 * destroys the object, and several getters call it when the flight can no longer be resolved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The interfaces let the selection, camera, investigation and floor managers handle the aircraft
/// generically; almost every interface member here forwards to the cached transform or to fields of
/// am.
/// </summary>
public class AircraftController : MonoBehaviour, IGameWorldClickHandler, System.IComparable<AircraftController>, IInvestigatable, ICameraFollowable, IMultipleFloorObject
{
    #region Instance Variables

    /// <summary>
    /// Awake calls am.Initialize before anything else and most members read or write am fields, so
    /// this reference must already be set on the prefab when the object wakes.
    /// </summary>
    public AircraftModel am;
    /// <summary>
    /// Filled once in Awake; Transform, Position, Rotation and FloorPosition all go through it, so
    /// none of them are usable before Awake has run.
    /// </summary>
    private Transform cachedTransform;

    /// <summary>
    /// canEnterRunway is set by RunwayEntryApproved and cleared by ReportRunwayExit, and the runway
    /// wait loops spin on it. canMove only gates GoToPositionVectorArray. slowDownForPathEnd and
    /// speedUpForPathStart choose the speed profile GoToPath uses. holdingShortOfRunway marks that
    /// a runway crossing request is outstanding. pathRequestInProgress is polled after PlotPath.
    /// vehiclePathsUpdated makes UpdateServiceVehiclePaths rebuild only once until pushback clears
    /// it.
    /// </summary>
    public bool
        canEnterRunway, //override
        canPushBack,
        canMove,
        slowDownForPathEnd,
        speedUpForPathStart,
        holdingShortOfRunway,
        pathRequestInProgress,
        vehiclePathsUpdated; //used by service vehicle path manager

    /// <summary>
    /// The active smoothed route; null means none. PlotPath keeps any non-empty existing path, so
    /// code that needs a new destination must null it first, through ResetPath, OnPathCompleted or
    /// a direct assignment.
    /// </summary>
    private SmoothPath<Nodes.TaxiwayNode> path;
    /// <summary>
    /// Index into path.nodes of the node GoToPath checks for travelability before moving on; it is
    /// recomputed each time a turn boundary is crossed.
    /// </summary>
    public int CurrentLookAheadIndex { get; private set; }
    public bool HasPath => path != null;
    /// <summary>
    /// Set to full taxi speed for the first pushback leg and half taxi speed for the second leg.
    /// </summary>
    public float currentPushbackSpeed;
    /// <summary>
    /// Rolling log written through Think, which trims it; GetAircraftStatus shows only the newest
    /// entry.
    /// </summary>
    public List<string> thoughts;
    /// <summary>
    /// Filled in Awake from the children of Positions/RampAgentPositions, in child order.
    /// </summary>
    public List<Transform> rampAgentPositions = new List<Transform>();
    protected ShadowHandler[] shadowHandlers;
    /// <summary>
    /// Shared by every movement loop so each iteration advances exactly one physics step.
    /// </summary>
    protected readonly WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate(); //enough do it once only
    public List<string> swapLog = new List<string>();    //debug

    /// <summary>
    /// Only PlayStartUpUntilComplete assigns it, and only to true; the pushback coroutines wait on
    /// it while the startup sound is still playing.
    /// </summary>
    public bool
            startUpUntilComplete; //used by pushback code and startup coroutine

    /// <summary>
    /// Switches on the nose animation, the custom night-window prefab, a nonzero argument to
    /// audioManager.TakeOff and one material exception in LaunchAircraft.
    /// </summary>
    public bool isConcorde;
    /// <summary>
    /// Prevents a second StartUp coroutine from running while one is already in progress; it is
    /// cleared only after StartUp hands over to the pushback action.
    /// </summary>
    protected bool startupInitiated;
    /// <summary>
    /// Set after a path has been fully reserved (pushback) or restored from a save; GoToPath then
    /// skips its own OccupyPathTo once and clears the flag.
    /// </summary>
    private bool pathPreOccupied;
    /// <summary>
    /// Counts AssignRunway calls and is reset only when a new runway is obtained there; above 5 it
    /// relaxes the compatibility rules for departures and above 200 the aircraft is removed.
    /// </summary>
    private int runwayAssignmentCount;
    /// <summary>
    /// Only Landing and VacateRunway store their handle here, which is what lets SendAwayAircraft
    /// stop those two coroutines.
    /// </summary>
    private Coroutine activityCoroutine;

    /// <summary>
    /// Reused as the click-area size, the height of ObjectAreaSize and the radius for the animal
    /// check while taxiing.
    /// </summary>
    private const float TAXI_SAFETY_DISTANCE = 10f;
    #endregion
    #region Aircraft Service Requirements
    [Header("Aircraft Service Requirements"), Space]
    public bool requiresElevatedAccess = false;
    public bool requiresCargoTransferAssistance = false;
    public bool onlyUseOneJetway = false, onlyUseOneCateringTruck = false, doNotUseULD = false;

    /// <summary>
    /// Read by Accelerating: the first time takeoff speed reaches 3 the afterburner effect is
    /// enabled and this flag is cleared, so it fires once per aircraft.
    /// </summary>
    public bool hasAfterburner = false;

    #endregion
    #region Sub Objects

    /// <summary>
    /// The Sprite/ToggleableSprites child; ToggleStandEquipment shows it while shut down at a stand
    /// and hides it otherwise.
    /// </summary>
    private GameObject standEquipment;

    #endregion
    #region Scripts

    /// <summary>
    /// Set true by Landing once the runway-entry wait is over and the approach begins.
    /// </summary>
    public bool isLanding;
    protected AircraftAudioManager audioManager;
    private AircraftLightManager lightManager;
    protected AircraftEffectsManager effectsManager;
    [HideInInspector]
    public AircraftDoorManager doorManager;
    protected AircraftAnimationManager animationManager;
    [HideInInspector]
    public AircraftServiceVehiclePathManager serviceVehiclePathManager;

    #endregion
    #region References

    /// <summary>
    /// Cache for Hangar; resolved lazily from am.HangarReferenceID when empty.
    /// </summary>
    private HangarController hangar;
    /// <summary>
    /// Cache for DeicingStand; resolved lazily from am.DeicingStandReferenceID when empty.
    /// </summary>
    private DeicingPadController deicingStand;
    private Transform liveryTransform, sprite;
    public Transform turnPosition, towBarPoint, rearPoint, customNightWindow;

    #endregion
    #region Sprite Renderers

    /// <summary>
    /// Collected in LaunchAircraft after the livery is added, so Landing, OnTouchDown, LiftOff,
    /// SetAsTotaled and GetNearestEngineTransform rely on LaunchAircraft having run first.
    /// </summary>
    protected SpriteRenderer[] allSprites;

    #endregion
    #region Status parameters

    /// <summary>
    /// Returned by FloorManager.Subscribe in LaunchAircraft, kept current by SwapIndex, and passed
    /// back to FloorManager.UnSubscribe in OnRemoveAircraft.
    /// </summary>
    public IndexWrapper floorManagerIndex;

    #endregion

    #region Properites

    /// <summary>
    /// Not cached: each read asks AirTrafficController by am.FlightRefID, so it can become null
    /// mid-life, and several methods take a null result as the signal to remove the aircraft.
    /// </summary>
    public FlightModel FlightModel => Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(am.FlightRefID);

    #endregion

    #region Inherited Properties

    #region IGameWorldClickHandler

    public bool DoesGameObjectExist()
    {
        // Relies on Unity's overloaded equality, so this returns false once the object has been
        // destroyed even though the C# reference still exists.
        return this != null;
    }

    public GameWorldClickData GetGameWorldClickData()
    {
        // A square click area of TAXI_SAFETY_DISTANCE, 10 by 10, centred on the current position.
        return new GameWorldClickData(Position, new[] { new Vector2(TAXI_SAFETY_DISTANCE, TAXI_SAFETY_DISTANCE) }, Vector2.zero, 0f, false);
    }

    public bool CanClickOn(Enums.MouseClick mouseClick)
    {
        // The click button is ignored; clickability follows floor visibility, so with
        // ShouldShowOnFloor the aircraft is clickable on floor 0 and above.
        return ShouldShowOnFloor(FloorManager.currentFloor);
    }
    #endregion
    #region IInvestigatable
    /// <summary>
    /// Reads through FlightModel, so it depends on the flight still being resolvable.
    /// </summary>
    public string ObjectName => FlightModel.departureFlightNbr;
    #endregion
    #region ITransform

    public Quaternion Rotation
    {
        get => Transform.rotation;
        set => Transform.rotation = value;
    }

    public Transform Transform => cachedTransform;

    public Reference Reference => am.reference;

    public string ReferenceID => am.ReferenceID;

    public byte[] ReferenceBytes => am.ReferenceBytes;

    #endregion
    #region IPosition

    public Vector3 Position
    {
        get => Transform.position;
        set => Transform.position = value;
    }

    #endregion
    #region IFloorPosition

    public Vector3 FloorPosition
    {
        // Replaces the z of Position with the integer Floor, so FloorPosition.z is always a whole
        // floor number regardless of the transform's depth.
        get => Utils.SetZ(Position, Floor);
        set
        {
            // The full vector, z included, goes to the transform while Floor keeps the truncated
            // z; for example (3, 4, 2.7) leaves Position.z at 2.7 and sets Floor to 2.
            Position = value;
            Floor = (int)value.z;
        }
    }

    public int Floor { get; set; }

    #endregion
    #region ICameraFollowable

    public float ZoomLevel
    {
        get
        {
            // Camera zoom when following the aircraft: Small 20, Medium 30, any other weight class
            // 40.
            if (am.weightClass == Enums.ThreeStepScale.Small)
            {
                return 20;
            }
            else if (am.weightClass == Enums.ThreeStepScale.Medium)
            {
                return 30;
            }
            else
            {
                return 40;
            }
        }
    }

    /// <summary>
    /// 20 units wide by TAXI_SAFETY_DISTANCE, 10, deep.
    /// </summary>
    public Vector2 ObjectAreaSize => new Vector2(20, TAXI_SAFETY_DISTANCE);

    public Vector3 WorldNotificationContainerDimensions => new Vector3(2.5f, 0.1f, 1);

    #endregion

    #region Aircraft Activity

    public bool IsShutDown => am.AircraftAction == Enums.AircraftAction.ShutDown;
    public float EngineFirePercentage
    {
        get => am.EngineFirePercentage;
        set
        {
            // Clamped to 0..1, so a setter call with 1.3 stores 1 and one with -0.2 stores 0.
            am.EngineFirePercentage = Utils.Clamp(value, 0f, 1f);
        }
    }

    public float ServiceCondition
    {
        get => am.ServiceCondition;
        set
        {
            // Clamped to 0..1; ServiceAircraft adds to it through this setter, so repeated
            // servicing saturates at 1.
            am.ServiceCondition = Utils.Clamp(value, 0f, 1f);
        }
    }

    public float OperationCondition
    {
        get => am.OperationCondition;
        set
        {
            // Clamped to 0..1; RepairAircraft adds through this setter, so a repair of 0.5 on 0.8
            // stores 1 rather than 1.3.
            am.OperationCondition = Utils.Clamp(value, 0f, 1f);
        }
    }

    public bool IsTotaled
    {
        get => am.IsTotaled;
        set => am.IsTotaled = value;
    }

    public int TargetIndex
    {
        // Stored in am.modelSerialized rather than a local field, so the index into the current
        // path survives saving and loading.
        get => am.modelSerialized.targetIndex;
        set => am.modelSerialized.targetIndex = value;
    }
    /// <summary>
    /// A broken aircraft whose flight is not flagged as an emergency.
    /// </summary>
    public bool HasUnknownIssue => !FlightModel.isEmergency && IsBroken;
    /// <summary>
    /// Anything below full condition counts, so even the 0.99 that SetAsTotaled writes for a
    /// burning aircraft still reads as broken.
    /// </summary>
    public bool IsBroken => OperationCondition < 1;

    public bool IsOnFire => EngineFirePercentage > 0;
    public bool IsHelicopter => am.isHelicopter;
    /// <summary>
    /// Priority order: fire wins over broken, broken over working; a burning aircraft that is also
    /// broken reports OnFire.
    /// </summary>
    public Enums.EngineState EngineState { get { if (IsOnFire) { return Enums.EngineState.OnFire; } else if (IsBroken) { return Enums.EngineState.Broken; } else { return Enums.EngineState.Working; } } }

    #endregion
    #region Flight Related

    public StandModel Stand
    {
        get
        {
            // Reading Stand has a side effect: if the flight can no longer be resolved, the whole
            // aircraft is removed and destroyed before null is returned, and StandIsAssigned and
            // StandIsOccupied inherit that behaviour.
            if (FlightModel == null)
            {
                OnRemoveAircraft();
                return null;
            }
            else
            {
                return FlightModel.Stand;
            }
        }
        // The stand is stored on the flight, not on the aircraft, so FlightModel must resolve for
        // this setter.
        set => FlightModel.Stand = value;
    }
    public bool StandIsAssigned => Stand != null;
    /// <summary>
    /// True only when the stand is busy with some other flight; a stand handling this aircraft's
    /// own flight does not count as occupied.
    /// </summary>
    public bool StandIsOccupied => Stand != null && Stand.IsHandlingFlight && !Stand.CurrentFlight.referenceID.Equals(FlightModel.referenceID);

    public HangarController Hangar
    {
        get
        {
            // Resolved lazily and cached; an empty cache triggers a lookup by the stored reference
            // ID on every read until one is found.
            if (hangar == null)
                hangar = Singleton<BuildingController>.Instance.GetObjectByReferenceID<HangarController>(am.HangarReferenceID);
            return hangar;
        }
        set
        {
            // The cache and the persisted ID are written together; the value must be non-null
            // because its ReferenceID is read.
            hangar = value;
            am.HangarReferenceID = hangar.ReferenceID;
        }
    }

    public bool HangarIsAssigned => Hangar != null;

    public DeicingPadController DeicingStand
    {
        get
        {
            // Same lazy lookup and caching as Hangar, keyed by am.DeicingStandReferenceID.
            if (deicingStand == null)
                deicingStand = Singleton<BuildingController>.Instance.GetObjectByReferenceID<DeicingPadController>(am.DeicingStandReferenceID);
            return deicingStand;
        }
        set
        {
            // Writes both cache and persisted ID; a non-null pad is required because its
            // ReferenceID is read.
            deicingStand = value;
            am.DeicingStandReferenceID = deicingStand.ReferenceID;
        }
    }

    /// <summary>
    /// True only when the pad is handling an aircraft other than this one.
    /// </summary>
    public bool DeicingStandIsOccupied => DeicingStand != null && DeicingStand.IsHandlingAircraft && !DeicingStand.CurrentAircraft.ReferenceID.Equals(ReferenceID);

    public RunwayModel Runway
    {
        // Not cached: every read looks the runway up by am.AssignedRunwayRefID, so it always
        // reflects what BuildingController currently returns for that ID.
        get => Singleton<BuildingController>.Instance.GetObjectByReferenceID<RunwayModel>(am.AssignedRunwayRefID);
        set
        {
            // Assigning null stores an empty ID, which is how the coroutines drop a runway to
            // force AssignRunway to request a fresh one.
            if (value != null)
                am.AssignedRunwayRefID = value.ReferenceID;
            else
                am.AssignedRunwayRefID = "";
        }
    }
    public float RunwayRampDistance
    {
        get
        {
            // Offset handed to GetTakeoffPositon when choosing a departure entry point: 50 for
            // Medium and Large, 20 for Small and any other value.
            switch (am.weightClass)
            {
                case Enums.ThreeStepScale.Large:
                case Enums.ThreeStepScale.Medium:
                    return 50;
                case Enums.ThreeStepScale.Small:
                default:
                    return 20;
            }
        }
    }
    /// <summary>
    /// Resolves the runway on each call, so it costs a lookup every time the loops test it.
    /// </summary>
    public bool RunwayIsAssigned => Runway != null;

    #endregion

    #endregion

    #region Default MonoBehaviour
    protected virtual void Awake()
	{
        // Must come first: later lines read am.regNbr, am.zValue, am.weightClass and other fields
        // that initialization prepares.
        am.Initialize();
		// Transform and every Find below go through cachedTransform, so it has to be set before
		// any of them run.
		if (this != null && cachedTransform == null)
			cachedTransform = base.transform;

        Transform.name = am.regNbr;
        // Parked far away until LaunchAircraft or the landing spawn moves it to a real position.
        Position = new Vector2(-5000, -5000);   //behind the scenes

        thoughts = new List<string>();

        effectsManager = GetComponentInChildren<AircraftEffectsManager>();
        lightManager = GetComponentInChildren<AircraftLightManager>();
        animationManager = GetComponent<AircraftAnimationManager>();
        audioManager = GetComponentInChildren<AircraftAudioManager>();
        doorManager = GetComponentInChildren<AircraftDoorManager>();
        serviceVehiclePathManager = GetComponentInChildren<AircraftServiceVehiclePathManager>();

        // Helicopters skip this because only fixed-wing aircraft are expected to have a Flaps
        // child; the flaps get am.zValue as depth.
        if (!IsHelicopter)
            Transform.Find("Flaps").position = Utils.SetZ(Transform.Find("Flaps").position, am.zValue);

        sprite = Transform.Find("Sprite");
        standEquipment = sprite.Find("ToggleableSprites").gameObject;   //for boarding bridge, catering truck, GPU, heating/cooling
        // Equipment stays hidden from the start; ShutDown shows it again once the aircraft is
        // parked.
        ToggleStandEquipment(false);

        // Starts at child index 2, so the first two toggleable children do not get a positioning
        // handler; each later child gets one that may disappear and is adjusted once immediately.
        for (var i = 2; i < standEquipment.transform.childCount; i++)
        {
            var attachedObject = standEquipment.transform.GetChild(i).gameObject.AddComponent<AttachedObjectPositioningHandler>();
            attachedObject.isAllowedToDisappear = true;
            attachedObject.ExecuteObjectPositioningAdjustment();
        }

        shadowHandlers = GetComponentsInChildren<ShadowHandler>();  //so that shadows are rescaled correctly

        liveryTransform = sprite.Find("Livery");

        // Night windows are registered with the light controller so they switch on and off
        // instantly with the lighting mode.
        Singleton<LightController>.Instance.AddLightToList(sprite.Find("NightWindows").gameObject, Enums.LightingMode.Instant);

        // The Positions holder is activated and re-zeroed before its RampAgentPositions children
        // are collected.
        var agentPositions = Transform.Find("Positions");
        agentPositions.gameObject.SetActive(true);
        agentPositions.transform.localPosition = Vector3.zero;
        var tempHolder = agentPositions.Find("RampAgentPositions");
        for (var i = 0; i < tempHolder.childCount; i++)
        {
            rampAgentPositions.Add(tempHolder.GetChild(i));
        }

        // Optional attachment points: the fields are overwritten only when the child exists,
        // otherwise they keep whatever the prefab serialized.
        if (Transform.Find("TowBarPoint") != null)
            towBarPoint = Transform.Find("TowBarPoint");

        if (Transform.Find("Lights/StrobeLightBack") != null)
            rearPoint = Transform.Find("Lights/StrobeLightBack");

        // Only logs; initialization carries on and the following lines still use these components.
        if (effectsManager == null || lightManager == null || animationManager == null || audioManager == null || doorManager == null || sprite == null || liveryTransform == null || serviceVehiclePathManager == null)
            Debug.Log("ERROR: Check aircraft component connections!");

        // Pushes sprite, lights, effects and animation children to am.zValue depth.
        SetCorrectZTransformValue(am.zValue);

        // The effects manager receives GetNearestEngineTransform as a callback so it can place
        // engine effects on the closest prop or engine sprite.
        effectsManager.Initialize(GetNearestEngineTransform, am.weightClass);
        lightManager.InitializeLights(am);
        audioManager.Initialize(am.weightClass, am.aircraftEngineType);

        // Paired with RemoveClickableObjectFromList in OnRemoveAircraft.
        Singleton<SelectionController>.Instance.AddClickableObjectToList(this);
	}

    #endregion

    #region Launch & Initiation
    public virtual void LaunchAircraft()
    {
        // Registration with AirTrafficController comes first; OnRemoveAircraft undoes it,
        // including on the early exit below.
        Singleton<AirTrafficController>.Instance.AddToAircraftList(this);

        audioManager.SetEngineSound(true, IsBroken);

        // Starts at taxi speed; Breaking and Accelerating overwrite velocitySpeed during runway
        // phases.
        am.velocitySpeed = am.taxiSpeed;
        canMove = true;
        gameObject.SetActive(true);

        // SetLivery runs before the sprite collection so livery renderers are part of allSprites.
        SetLivery();

        allSprites = Transform.GetComponentsInChildren<SpriteRenderer>();
        // With edge smoothing off, every sprite not already on one of the two placeholder
        // materials is switched to externalSpritesMaterial, except the sprite named Window on an
        // isConcorde aircraft whose type string is TU144.
        if (!GameSettingManager.ExteriorEdgeSmooth)
        {
            for (var i = 0; i < allSprites.Length; i++)
            {
                if (allSprites[i].sharedMaterial != SingletonNonDestroy<DataPlaceholderMaterials>.Instance.nonLitMateral && allSprites[i].sharedMaterial != SingletonNonDestroy<DataPlaceholderMaterials>.Instance.spriteDefault)
                {
                    if (!(isConcorde && am.aircraftType.Equals("TU144") && allSprites[i].name.Equals("Window")))
                    {
                        allSprites[i].material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.externalSpritesMaterial;
                    }

                }
            }
        }
        // For aircraft types the player does not own, every sprite is painted black and a
        // question-mark sprite is added under the livery, scaled by 10 and drawn at sorting order
        // 100 on the Aircraft layer.
        if (!AirTrafficController.OwnsDLCAircraft(am.aircraftType))
        {
            void SetAllSpritesBlack()
            {
                for (int i = 0; i < allSprites.Length; i++)
                {
                    allSprites[i].color = Color.black;
                }

                GameObject locked = new GameObject();
                locked.transform.SetParent(liveryTransform);
                locked.transform.localPosition = Vector3.zero;
                locked.transform.localScale = 10f * Vector3.one;
                var spriteRenderer = locked.AddComponent<SpriteRenderer>();
                spriteRenderer.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.UIQuestionMark;
                spriteRenderer.sortingLayerName = "Aircraft";
                spriteRenderer.sortingOrder = 100;
            }

            SetAllSpritesBlack();
        }

        // Custom night windows are parented to the Window child of the first livery child, so the
        // livery must already be attached.
        if (isConcorde)
        {
            GameObject concordeNightWindows = Instantiate(SingletonNonDestroy<DataPlaceholder>.Instance.GetCustomNightWindows(am.aircraftType), liveryTransform.GetChild(0).Find("Window"));
            concordeNightWindows.transform.localPosition = Vector3.zero;
            Singleton<LightController>.Instance.AddLightToList(concordeNightWindows, Enums.LightingMode.Instant);
        }

        // Without a flight there is nothing to drive, so the aircraft removes itself and the
        // launch stops here.
        if (FlightModel == null) {
            OnRemoveAircraft();
            return;
        }

        // A saved aircraft that was parking is moved to the first point of its stand's parking
        // path so ParkAtStand replays the approach from the start.
        if (am.AircraftAction == Enums.AircraftAction.Parking && StandIsAssigned)
            Position = Stand.GetAircraftParkingPath(am.weightClass)[0].position;

        if (!FlightModel.AircraftIsAssigned)
            FlightModel.Aircraft = this;

        am.ChangeActionStatus();

        ToggleChristmasHat(true);

        // Subscribes for floor visibility changes; ShowHide and SwapIndex are the callbacks that
        // follow from this.
        floorManagerIndex = FloorManager.Subscribe(this, true);

        // The actual resumption of the stored action waits in Launch until taxiway connections
        // have been checked.
        StartCoroutine(Launch());
    }
    private IEnumerator Launch()
    {
        // Polled once per frame; no path can be planned reliably until the taxiway connection
        // check has finished.
        while (!Singleton<TaxiwayConnectionManager>.Instance.hasCheckedConnections)
            yield return null;

        //if the aircraft has been already allocated to a stand that has been already cancelled, deal with accordingly
        if (FlightModel.isCanceled)
        {
            // A canceled flight still shut down at its stand is started up so it leaves.
            if (am.AircraftAction == Enums.AircraftAction.ShutDown)
                StartUpAircraft();
            // Taxiing to stand, vacating the runway or landing for a canceled flight are all
            // redirected to taxi to the runway; the taxiing case also gives up its stand
            // reservation first.
            if (am.AircraftAction == Enums.AircraftAction.TaxiingToStand)
            {
                StopCoroutine(TaxiToStand());
                Stand.Unoccupy(ReferenceID);
                SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
            }    
            if (am.AircraftAction == Enums.AircraftAction.VacateRunway)
            {
                StopCoroutine(VacateRunway());
                SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
            }

            if (am.AircraftAction == Enums.AircraftAction.Landing)
            {
                StopCoroutine(Landing());
                SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
            }
        }


        // Starts the coroutine for whatever action am now holds, normally the one restored from a
        // save or set when the aircraft was spawned.
        SetNextActivity(am.AircraftAction);
    }

    public void RunStatusSanityCheck()
    {
        // Removes the aircraft outright if its flight can no longer be resolved.
        if (FlightModel == null)
        {
            OnRemoveAircraft();
            return;
        }

        var shouldStartUp = false;
        // A shut-down aircraft with an unfinished turnaround is started up when its stand is
        // missing, idle, not running a turnaround or serving another aircraft, so it does not stay
        // parked at a stand that is not handling it.
        if (am.AircraftAction == Enums.AircraftAction.ShutDown && !FlightModel.TurnaroundComplete)
        {
            if (FlightModel.Stand == null || !FlightModel.Stand.IsHandlingFlight || !FlightModel.Stand.turnaroundInProgress || !FlightModel.Stand.CurrentFlight.assignedAircraftReferenceID.Equals(ReferenceID))
                shouldStartUp = true;
        }

        if (shouldStartUp)
            StartUpAircraft();
    }
    #endregion
    #region Next Activity Handler

#pragma warning disable IDE0071 // Simplify interpolation
    /// <summary>
    /// The action is written to am before anything else because the started coroutines and the
    /// light configuration read am.AircraftAction; only Landing and VacateRunway keep their handle,
    /// Liftoff runs synchronously, and an action with no case starts nothing.
    /// </summary>
    protected void SetNextActivity(Enums.AircraftAction newAction)
    {
        am.AircraftAction = newAction;

        switch (am.AircraftAction)
        {
            case Enums.AircraftAction.Landing:
                activityCoroutine = StartCoroutine(Landing());
                break;
            case Enums.AircraftAction.VacateRunway:
                activityCoroutine = StartCoroutine(VacateRunway());
                break;
            case Enums.AircraftAction.TaxiingToStand:
                StartCoroutine(TaxiToStand());
                break;
            case Enums.AircraftAction.Parking:
                StartCoroutine(ParkAtStand());
                break;
            case Enums.AircraftAction.ShutDown:
                StartCoroutine(ShutDown());
                break;
            case Enums.AircraftAction.StartUp:
                StartCoroutine(StartUp(false));
                break;
            case Enums.AircraftAction.PushBack:
                StartCoroutine(PushBack());
                break;
            case Enums.AircraftAction.TaxiingToHangar:
                StartCoroutine(TaxiToHangar());
                break;
            case Enums.AircraftAction.ParkingAtHangar:
                StartCoroutine(ParkAtHangar());
                break;
            case Enums.AircraftAction.StartUpHangar:
                StartCoroutine(StartUp(true));
                break;
            case Enums.AircraftAction.PushBackFromHangar:
                StartCoroutine(PushBackFromHangar());
                break;
            case Enums.AircraftAction.TaxiingToDeicingStand:
                StartCoroutine(TaxiToDeicingStand());
                break;
            case Enums.AircraftAction.ApproachingDeicingStand:
                StartCoroutine(ApproachDeicingStand());
                break;
            case Enums.AircraftAction.Deicing:
                StartCoroutine(Deice());
                break;
            case Enums.AircraftAction.TaxiingToRunway:
                StartCoroutine(TaxiToRunway());
                break;
            case Enums.AircraftAction.EnterRunway:
                StartCoroutine(EnterRunway());
                break;
            case Enums.AircraftAction.Takeoff:
                StartCoroutine(TakeOff());
                break;
            case Enums.AircraftAction.Liftoff:
                LiftOff();
                break;
        }

        // Landing through ShutDown count as arrival and every later action, including hangar and
        // deicing detours, as departure; an action with no case leaves the previous direction in
        // place.
        switch (am.AircraftAction)
        {
            case Enums.AircraftAction.Landing:
            case Enums.AircraftAction.VacateRunway:
            case Enums.AircraftAction.TaxiingToStand:
            case Enums.AircraftAction.Parking:
            case Enums.AircraftAction.ShutDown:
                am.TravelDirection = Enums.TravelDirection.Arrival;
                break;
            case Enums.AircraftAction.StartUp:
            case Enums.AircraftAction.PushBack:
            case Enums.AircraftAction.TaxiingToRunway:
            case Enums.AircraftAction.EnterRunway:
            case Enums.AircraftAction.Takeoff:
            case Enums.AircraftAction.Liftoff:
            case Enums.AircraftAction.TaxiingToDeicingStand:
            case Enums.AircraftAction.ApproachingDeicingStand:
            case Enums.AircraftAction.Deicing:
            case Enums.AircraftAction.TaxiingToHangar:
            case Enums.AircraftAction.ParkingAtHangar:
            case Enums.AircraftAction.StartUpHangar:
            case Enums.AircraftAction.PushBackFromHangar:
                am.TravelDirection = Enums.TravelDirection.Departure;
                break;
        }

        // The flight is told the current direction when it still exists; AssignRunway and PlotPath
        // pass the direction on to runway and path requests.
        if (FlightModel != null)
            FlightModel.SetCurrentTravelDirection(am.TravelDirection);

        am.ChangeActionStatus();

        // Lights follow the new action and are only shown when the aircraft should be visible and
        // its floor is displayed.
        lightManager.ConfigureLightsForActivity(am.AircraftAction, am.shouldBeVisible && ShouldShowOnFloor(FloorManager.currentFloor));
    }
#pragma warning restore IDE0071 // Simplify interpolation

    #endregion
    #region Coroutines
    #region Landing & Runway Leaving
    protected virtual IEnumerator Landing()
    {
        // The aircraft stays hidden and unshadowed while it waits for a runway and permission to
        // land.
        Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.3"));
        am.shouldBeVisible = false;
        ToggleShouldUpdateShadows(false);
        UpdateShadowsColor();
        HideShowAircraft(false);

        canEnterRunway = false;

        ExtendFlaps();
        SetConcordeNose(true);

        audioManager.SetEnginePower(0.75f);

        // Airborne aircraft draw on AircraftAbove; OnTouchDown moves every sprite back to the
        // Aircraft layer.
        for (var i = 0; i < allSprites.Length; i++)
        {
            if (allSprites[i] != null)
                allSprites[i].sortingLayerName = "AircraftAbove";
        }

        // One attempt per second; the 181st failed attempt pushes the counter past 180 and removes
        // the aircraft, roughly three minutes after the first try.
        var counter = 0;
        while (AssignRunway() == false)
        {
            yield return Utils.oneSecondWait;
            counter++;
            if (counter > 180)
            {
                OnRemoveAircraft();
                yield break;
            }
        }


        // Placed at the runway's spawn point and heading before asking to enter, so Flying starts
        // from there.
        Position = Runway.GetAircraftSpawnPositon();
        Transform.rotation = Runway.GetAircraftSpawnRotation();

        // Arrival request; the runway later calls RunwayEntryApproved, which sets canEnterRunway,
        // or RunwayEntryDenied, which clears the runway.
        Runway.RequestRunwayEntry(new AircraftQueueItem
        {
            runwayEntryCallback = RunwayEntryApproved,
            runwayEntryDenied = RunwayEntryDenied,
            aircraftAction = am.AircraftAction,
            runwayRequest = Enums.RunwayRequest.Arrival,
            flightType = FlightModel.flightType,
            scheduled = FlightModel.ScheduledTime,
            referenceID = ReferenceID,
            isEmergency = FlightModel.isEmergency
        });

        // A restored aircraft is put back at its saved position instead of the spawn point.
        if (am.spawnFromSerializable)
            Transform.position = am.modelSerialized.position; //force position

        // Leaves the wait when entry is approved, when a denial has cleared the runway, or when
        // the runway is deactivated.
        while (canEnterRunway == false && RunwayIsAssigned && Runway.isActivated)
        {
            Think(LocalizationManager.GetLocalizedValue("thought.key.waiting-to-enter-runway"));
            yield return Utils.oneSecondWait;
        }
        //land 
        isLanding = true;

        if (IsOnFire)
        {
            // A burning arrival waits an extra 30 seconds before it begins the approach.
            Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.4"));
            yield return new WaitForSeconds(30f);
        }

        // Only an aircraft still marked as flying runs the approach; otherwise it is made visible
        // and touches down in place.
        if (am.isFlying)
        {
            // A denial may have cleared the runway during the wait, so one is assigned again
            // before the approach.
            while (AssignRunway() == false)
                yield return Utils.oneSecondWait;

            while (Singleton<WeatherController>.Instance.SevereWeatherInEffect)
            {
                yield return Utils.oneSecondWait;
            }

            // Visibility is switched on only now, once the approach is certain to start.
            am.HasInitiatedLanding = true;
            am.shouldBeVisible = true;
            ShowHide(FloorManager.currentFloor);

            // The straight-line distance from spawn to touchdown normalizes Flying's progress
            // value for the altitude curve.
            var runwayThreshold = Runway.GetTouchDownPosition();
            var distanceToRunwayStart = Utils.GetDistance2D(runwayThreshold, Runway.GetAircraftSpawnPositon());

            // The random draw must exceed the runway's go-around probability to land; broken or
            // emergency flights use 0, so any draw above 0 lands. With a draw of 0.4 against 0.6
            // the aircraft overflies, and Flying resets it to the spawn with a new draw once it
            // leaves the world bounds.
            StartCoroutine(Flying(OnTouchDown, runwayThreshold, Singleton<AirTrafficController>.Instance.landingCurve, distanceToRunwayStart, Utils.RandomRangeF(0f, 1f), IsBroken || FlightModel != null && FlightModel.isEmergency ? 0f : Runway.GetGoAroundProbablity(), Runway.GetAircraftSpawnPositon(), Runway.GetAircraftSpawnRotation()));
        }
        else
        {
            am.shouldBeVisible = true;
            ShowHide(FloorManager.currentFloor);
            OnTouchDown();
        }
    }
    private IEnumerator VacateRunway()
    {
        // The heading at touchdown, converted to a direction, steers the choice of exit node.
        var landingDirection = Utils.GetDirectionBasedOnRotation((int)Transform.eulerAngles.z);

        // While burning on the runway the aircraft blocks it and wears it by 0.0075 each second;
        // it is totaled after 60 seconds if the fire is at full strength, or after 120 seconds
        // regardless.
        if (IsOnFire)
        {
            Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.5"));
            // Assigned here because the fire wait keeps the aircraft on the runway even if it was
            // not yet registered as the current one.
            Runway.currentAircraft = this; //just in case already aligned, we need this now

            var onFireTimeoutConter = 0;
            while (IsOnFire)
            {
                yield return new WaitForSeconds(1f);

                Runway?.UseObject(0.0075f, true, false);

                onFireTimeoutConter++;
                if (onFireTimeoutConter >= 60 && Mathf.Approximately(EngineFirePercentage, 1f) || onFireTimeoutConter >= 120)
                {
                    SetAsTotaled();
                    break;
                }
            }

            // An aircraft that survives the fire keeps a broken-engine effect instead of the fire
            // effect.
            if (!IsTotaled)
                effectsManager.ConvertAircraftEngineEffect(Enums.EngineState.Broken, false);

            yield return new WaitForSeconds(5f);
        }

        Think(LocalizationManager.GetLocalizedValue("thought.key.now-exit-runway"));

        // Each pass looks for an arrival exit toward the stand, or toward the aircraft's own
        // position when no stand is assigned; a successful plot leaves the loop before the
        // notification, and every failure shows the no-exit notification and waits one second.
        var failCounter = 0;
        while (true)
        {
            var targetPosition = StandIsAssigned ? Stand.Position : Position;
            var nearestRunway = Singleton<AirTrafficController>.Instance.GetNearestRunwayEntryExit(Enums.RunwayOperationTypes.Arrival, turnPosition.position, targetPosition, landingDirection, Runway);
            if (nearestRunway != null)
            {
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoRunwayExit, FlightModel.ReferenceBytes);

                // After more than 60 failures the path is requested from the runway's position
                // instead of the aircraft's own.
                if (failCounter > 60)
                    PlotPath(Runway.Position, nearestRunway.worldPosition, false);
                else
                    PlotPath(Position, nearestRunway.worldPosition, false);



                // Polled once per frame until OnPathFound clears the flag; HasPath then tells
                // success from failure.
                while (pathRequestInProgress)
                    yield return null;

                if (HasPath)
                {
                    Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoRunwayExit, FlightModel.ReferenceBytes);
                    break;
                }
                else
                {
                    failCounter++;
                    Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.6"));
                }
            }
            else
            {
                Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.6"));
            }

            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoRunwayExit,
                FloorPosition, FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                LocalizationManager.GetLocalizedValueVariables("AircraftController.cs.key.23", new string[] { FlightModel.departureFlightNbr }) + ". " + LocalizationManager.GetLocalizedValue("AircraftController.cs.key.24"),
                this, null, false, false, "");
            yield return Utils.oneSecondWait;
        }
        // With both flags false GoToPath starts at full taxi speed and does not brake at the end.
        slowDownForPathEnd = false;
        speedUpForPathStart = false;
        yield return StartCoroutine(GoToPath(true, 3f));
        // Every reserved node is released once the exit point is reached.
        Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);

        // The runway is freed and forgotten and the path cleared so the next taxi plots from
        // scratch.
        ReportRunwayExit(Runway);
        Runway = null;
        path = null;

        // A broken general-aviation arrival goes to a hangar; every other arrival heads for its
        // stand.
        SetNextActivity(FlightModel.flightType == Enums.FlightType.GeneralAviation && IsBroken ? Enums.AircraftAction.TaxiingToHangar : Enums.AircraftAction.TaxiingToStand);
    }
    #endregion

    #region Parking & Shutting Down
    private IEnumerator TaxiToStand()
    {
        // Flaps go up as the aircraft leaves the runway.
        RetractFlaps();
        // Waits while another flight still holds the stand, repeating the notification each
        // second.
        while (StandIsOccupied)
        {
            Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.7"));

            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightStandOccupied, FloorPosition,
                FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                LocalizationManager.GetLocalizedValueVariables("AircraftController.cs.key.27", new string[] { FlightModel.departureFlightNbr }) + ". " + LocalizationManager.GetLocalizedValue("AircraftController.cs.key.28"),
                this, null, false, false, "");

            yield return Utils.oneSecondWait;
        }

        // Reports the occupation when a stand is assigned, otherwise asks for one and retries each
        // second.
        while (true)
        {
            if (StandIsAssigned)
            {
                Singleton<AirTrafficController>.Instance.ReportStandOccupation(this, Stand);
                break;
            }
            Singleton<AirTrafficController>.Instance.GetAndAssignAvailableStand(this);
            yield return Utils.oneSecondWait;
        }

        var counter = 0;
        while (true)
        {
            // The path request uses the taxiway penalty option and targets the stand's taxiway
            // node.
            PlotPath(Position, Stand.TaxiwayNode.worldPosition, true);

            while (pathRequestInProgress)
                yield return null;

            if (HasPath)
                break;

            Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.8"));

            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightFailedPath, FloorPosition,
                FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                LocalizationManager.GetLocalizedValueVariables("AircraftController.cs.key.33", new string[] { FlightModel.departureFlightNbr, FlightModel.Stand.ObjectName }),
                this, null, false, false, "");

            counter++;
            // From the 181st failure on, the aircraft is moved onto the stand's position so later
            // requests start there.
            if (counter > 180)
                Position = Stand.Position; //teleport to stand to avoid failed path loop

            yield return Utils.oneSecondWait;
        }

        Think(LocalizationManager.GetLocalizedValue("thought.key.taxiing-to-stand"));

        // Both notifications are cleared once a path exists.
        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightStandOccupied, FlightModel.ReferenceBytes);
        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightFailedPath, FlightModel.ReferenceBytes);

        // Starts at full speed without braking at the end; the parking path handles the final
        // stop.
        slowDownForPathEnd = false;
        speedUpForPathStart = false;
        yield return StartCoroutine(GoToPath(true, 3f));

        am.AircraftAction = Enums.AircraftAction.Parking;
        SetNextActivity(am.AircraftAction);
    }
    private IEnumerator ParkAtStand()
    {
        // Without a stand the aircraft skips parking and heads back to a runway.
        if (!StandIsAssigned)
        {
            SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
            yield break;
        }

        // The parking path is built from the stand's transforms for this weight class rather than
        // from taxiway nodes, and brakes toward its end.
        path = new SmoothPath<Nodes.TaxiwayNode>(Utils.ConvertTransformToVector(Stand.GetAircraftParkingPath(am.weightClass)), Position, 3f, 3f);
        speedUpForPathStart = false;
        slowDownForPathEnd = true;
        // Taxiway reservations are dropped before driving onto the stand because the parking path
        // is not node-based.
        Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);
        // Passing false makes GoToPath skip all node reservation and look-ahead checks.
        yield return StartCoroutine(GoToPath(false, 3f));

        // Clearing the runway ID makes the departure request a fresh runway.
        am.AssignedRunwayRefID = "";

        Think(LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.55"));

        //config rating status
        if (!FlightModel.turnaroundInProgress && !FlightModel.isEmergency && Singleton<IncidentController>.Instance.AdjustedOhNo)
            OperationCondition = Utils.RandomRangeF(0.1f, 0.75f);
        FlightModel.turnaroundInProgress = true;

        CorrectRotation();

        SetNextActivity(Enums.AircraftAction.ShutDown);
    }

    /// <summary>
    /// In Use by FlightModel
    /// </summary>
    public void ShutDownAircraft()
    {
        // Starts the shutdown coroutine directly, without SetNextActivity, so am's action, travel
        // direction and lights are not changed here.
        StartCoroutine(ShutDown());
    }
    private void CorrectRotation()
    {
        // Only Medium and Large stands are corrected; the target heading is the stand rotation
        // minus 90 degrees, normalized, so a stand at 180 degrees gives 90.
        if (StandIsAssigned && Stand.objectSize != Enums.ThreeStepScale.Small)
        {
            int taxiwayDirection = Utils.CorrectNegativeAngleValue((int)(Stand.Rotation.eulerAngles.z - 90));

            if (taxiwayDirection == 0)
            {
                if (Rotation.eulerAngles.z >= 5 || Rotation.eulerAngles.z >= 355)
                {
                    Rotation = Quaternion.Euler(0, 0, taxiwayDirection);
                }
            }
            else if (Mathf.Abs(Rotation.eulerAngles.z - taxiwayDirection) > 5)
            {
                // Snaps to that heading when the current one differs by more than 5 degrees; for a
                // target of 90, a heading of 97 is snapped and one of 93 is kept.
                Rotation = Quaternion.Euler(0, 0, taxiwayDirection);
            }
        }
    }

    public virtual IEnumerator ShutDown()
    {
        Think(LocalizationManager.GetLocalizedValue("generic.key.shutdown"));

        // Service vehicles get fresh routes as soon as the aircraft starts shutting down.
        UpdateServiceVehiclePaths();
        audioManager.PlayStopParkedAmbiance(true);
        audioManager.ShutDown();

        // All taxiway reservations are released because the aircraft is now parked.
        ResetPath(true);
        SetConcordeNose(false);

        // The sequence is timed: engine sound stops after one second, exhaust two seconds later,
        // then the prop, the stand equipment and the doors.
        yield return Utils.oneSecondWait;
        audioManager.SetEngineSound(false, IsBroken);

        yield return Utils.twoSecondWait;

        am.BrokenEngineIndex = effectsManager.StartStopEngineExhaust(false, EngineState, false, am.BrokenEngineIndex);

        animationManager.SetProp(false);

        // Equipment appears only when the aircraft's floor is displayed.
        ToggleStandEquipment(ShouldShowOnFloor(FloorManager.currentFloor));
        animationManager.OpenDoors();
    }
    #endregion

    #region Start Up & Pushbacks
    public void StartUpAircraft(bool pushbackHangar = false)
    {
        // The hangar variant leads into PushBackFromHangar instead of PushBack; service paths are
        // refreshed either way.
        if (!pushbackHangar)
            SetNextActivity(Enums.AircraftAction.StartUp);
        else
            SetNextActivity(Enums.AircraftAction.StartUpHangar);
        UpdateServiceVehiclePaths();
    }
    protected virtual IEnumerator StartUp(bool pushbackHangar)
    {
        // A startup already running swallows the new request.
        if (startupInitiated)
            yield break;

        Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.9"));

        startupInitiated = true;

        // The startup sound length drives PlayStartUpUntilComplete, which flags when the engines
        // are running.
        var startUpLength = audioManager.StartUp();
        StartCoroutine(PlayStartUpUntilComplete(startUpLength));

        animationManager.CloseDoors();
        ToggleStandEquipment(false);

        // A selection highlight still attached to this aircraft is removed as it prepares to
        // leave.
        Singleton<MultipleSelectionHighlightContoller>.Instance.AttemptDeleteSelectionHighlighter(am.reference);

        // Five seconds after the doors close the prop starts, then the pushback action begins.
        yield return Utils.fiveSecondWait;
        animationManager.SetProp(true);

        if (!pushbackHangar)
            SetNextActivity(Enums.AircraftAction.PushBack);
        else
            SetNextActivity(Enums.AircraftAction.PushBackFromHangar);

        // Cleared only after the pushback coroutine has been started, so a second request during
        // these five seconds is ignored.
        startupInitiated = false;
    }
    protected IEnumerator PlayStartUpUntilComplete(float startUplength)
    {

        // Waits whole seconds while the counter is below the sound length minus 1.25; a 6-second
        // startup gives five one-second waits, after which running engine sound plays at zero
        // power.
        for (var counter = 0; counter < startUplength - 1.25f; counter++)
        {
            yield return Utils.oneSecondWait;
        }

        audioManager.SetEngineSound(true, IsBroken);
        audioManager.SetEnginePower(0);
        startUpUntilComplete = true;
    }
    //aircraft synced level movement
    private IEnumerator PushBack()
    {
        // Chooses the post-pushback destination (hangar if broken, deicing pad if needed, else a
        // runway entry), plots the route from the stand's pushback point, reserves it, pushes back
        // by truck or under own power, charges the flight and frees the stand.
        Think(LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.49"));

        // Without a stand there is nothing to push back from, so the aircraft taxis straight to a
        // runway.
        if (!StandIsAssigned)
        {
            SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
            yield break;
        }

        // Stands that need a pushback truck refresh service vehicle paths so a truck can be routed
        // to this aircraft.
        if (Stand.requiresPushbackTruck)
            UpdateServiceVehiclePaths();

        audioManager.SetEnginePower(0);
        ToggleStandEquipment(false);
        // The runway is dropped so AssignRunway below picks one suited to the departure.
        Runway = null;
        // Waits, notifying every two seconds, until the stand is linked to the taxiway network.
        while (!Stand.HasTaxiwayConnection)
        {
            Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.10"));

            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoPushback, FloorPosition,
                FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                LocalizationManager.GetLocalizedValueVariables("AircraftController.cs.key.46", new string[] { FlightModel.departureFlightNbr }),
                this, null, false, false, "");

            yield return Utils.twoSecondWait;
        }

        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoPushback, FlightModel.ReferenceBytes);

        // A runway is needed first because the hangar and pad searches and the entry lookup use
        // its takeoff position.
        while (!AssignRunway())
            yield return Utils.twoSecondWait;

        while (Singleton<WeatherController>.Instance.SevereWeatherInEffect)
        {
            yield return Utils.oneSecondWait;
        }
        
        var pushPosition = Stand.PushbackPosition;

        var errorCounter = 0;

        // Broken aircraft go to a hangar; otherwise a pad is sought when the aircraft has not been
        // deiced and the weather requires it.
        var plotPathToHangar = IsBroken;

        var plotPathToDeicingStand = !plotPathToHangar && !am.hasBeenDeiced && Singleton<WeatherController>.Instance.AircraftDeicingRequired();
        // When deicing is not needed the aircraft is marked as deiced, which later skips the
        // warm-up wait in TaxiToRunway and tells AssignRunway deicing is settled.
        if (!plotPathToDeicingStand)
            am.hasBeenDeiced = true;

        var plotPathToAdditionaAircraftObject = plotPathToHangar || plotPathToDeicingStand;

        // Detours are staggered by a random whole-second delay from Utils.RandomRangeI(0, 5).
        if (plotPathToAdditionaAircraftObject)
            yield return new WaitForSeconds(Utils.RandomRangeI(0, 5));

        // Candidate lists are built only for the chosen detour; the other stays null.
        var availableHangars = plotPathToHangar ? Singleton<AirTrafficController>.Instance.GetAvailableHangars(am.weightClass, FlightModel.flightType, Runway.GetTakeoffPositon(am.weightClass, true, 20f), FlightModel.flightType == Enums.FlightType.Commercial ? ((CommercialFlightModel)FlightModel).airlineReferenceID : "", ReferenceID) : null;
        var availableDeicingStands = plotPathToDeicingStand ? Singleton<AirTrafficController>.Instance.GetAvailableDeicingStands(am.weightClass, FlightModel.flightType, Runway.GetTakeoffPositon(am.weightClass, true, 20f)) : null;

        // One plot attempt per candidate; with no detour the maximum is 0, so the first pass
        // immediately falls into the runway-entry branch.
        int maxPlotAttempts = plotPathToHangar ? availableHangars.Count : plotPathToDeicingStand ? availableDeicingStands.Count : 0;
        int plotAttemptCounter = 0;

        HangarController currentHangar = null;
        DeicingPadController currentDeicingStand = null;

        // Each pass tries the next candidate; once candidates run out the deicing detour is
        // abandoned, the hangar list is fetched again and restarted, and only without any detour
        // is a runway entry looked up. Every failed pass waits two seconds.
        while (true)
        {
            // The runway can be dropped by AssignRunway or the error branch below, so it is
            // re-acquired on every pass.
            while (AssignRunway() == false)
            {
                yield return Utils.twoSecondWait;
            }

            Nodes.TaxiwayNode nearestRunway = null;
            if (plotAttemptCounter == maxPlotAttempts)
            {
                plotPathToDeicingStand = false;

                if (plotPathToHangar)
                {
                    availableHangars = plotPathToHangar ? Singleton<AirTrafficController>.Instance.GetAvailableHangars(am.weightClass, FlightModel.flightType, Runway.GetTakeoffPositon(am.weightClass, true, 20f), FlightModel.flightType == Enums.FlightType.Commercial ? ((CommercialFlightModel)FlightModel).airlineReferenceID : "", ReferenceID) : null;

                    maxPlotAttempts = availableHangars.Count;
                    plotAttemptCounter = 0;
                }
                else
                {
                    // The entry is searched from the pushback point toward the takeoff position
                    // offset by RunwayRampDistance.
                    nearestRunway = !plotPathToHangar && !plotPathToDeicingStand ? Singleton<AirTrafficController>.Instance.GetNearestRunwayEntryExit(Enums.RunwayOperationTypes.Departure, pushPosition, Runway.GetTakeoffPositon(am.weightClass, true, RunwayRampDistance), Enums.Direction.N, Runway) : null;
                }
            }
            else
            {
                if (plotPathToHangar)
                {
                    currentHangar = availableHangars[plotAttemptCounter];
                    nearestRunway = currentHangar.TaxiwayNode;
                }
                else if (plotPathToDeicingStand)
                {
                    currentDeicingStand = availableDeicingStands[plotAttemptCounter];
                    nearestRunway = currentDeicingStand.TaxiwayNode;
                }
                plotAttemptCounter++;
            }

            if (nearestRunway != null)
            {
                // Planned from the pushback point, not the stand, because taxiing starts after the
                // push.
                PlotPath(pushPosition, nearestRunway.worldPosition, true);
                while (pathRequestInProgress)
                    yield return null;

                if (HasPath)
                {
                    // The hangar becomes the aircraft's target, but the path is kept only if the
                    // hangar is not held by someone else; otherwise the path is discarded and the
                    // loop moves to the next candidate.
                    if (plotPathToHangar)
                    {
                        Hangar = currentHangar;
                        if (!currentHangar.IsOccupied(ReferenceID))
                        {
                            currentHangar.Occupy(ReferenceID);
                        }
                        else
                        {
                            ResetPath(true);
                            nearestRunway = null;
                        }
                    }
                    else if (plotPathToDeicingStand)
                    {
                        // For a pad the aircraft only joins the queue; ApproachDeicingStand takes
                        // actual occupancy later.
                        DeicingStand = currentDeicingStand;
                        currentDeicingStand.AddAircraftToDeicingQueue(ReferenceID);
                    }

                    if (HasPath)
                        break;
                }
            }

            // With no detour, the seventh consecutive failed pass finds errorCounter at 6, drops
            // the runway and starts over with a reset counter; earlier passes show the
            // no-runway-entry notification.
            if (!plotPathToAdditionaAircraftObject)
            {
                if (errorCounter > 5)
                {
                    Runway = null;
                    errorCounter = 0;
                    yield return null;
                    continue;
                }

                Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoRunwayEntry, FloorPosition,
                    FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                    LocalizationManager.GetLocalizedValueVariables("AircraftController.cs.key.51", new string[] { FlightModel.departureFlightNbr }) + ". " + LocalizationManager.GetLocalizedValue("AircraftController.cs.key.52"),
                    this, null, false, false, "");
            }
            else if (plotAttemptCounter == maxPlotAttempts)
            {
                if (plotPathToHangar)
                    Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoHangar, FloorPosition,
                    FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                    FlightModel.departureFlightNbr + LocalizationManager.GetLocalizedValue("AircraftController.cs.key.1"),
                    this, null, false, false, "");
                else if (plotPathToDeicingStand)
                    Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoDeicingPad, FloorPosition,
                        FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                        LocalizationManager.GetLocalizedValueVariables("AircraftController.cs.key.could-not-find-deicing-pad-desc", new string[] { FlightModel.departureFlightNbr }),
                        this, null, false, false, "");

                if (plotPathToHangar)
                {

                    availableHangars = plotPathToHangar ? Singleton<AirTrafficController>.Instance.GetAvailableHangars(am.weightClass, FlightModel.flightType, Runway.GetTakeoffPositon(am.weightClass, true, 20f), FlightModel.flightType == Enums.FlightType.Commercial ? ((CommercialFlightModel)FlightModel).airlineReferenceID : "", ReferenceID) : null;

                    maxPlotAttempts = availableHangars.Count;
                    plotAttemptCounter = 0;
                }
                else
                {
                    plotPathToDeicingStand = false;
                }
            }

            errorCounter++;
            yield return Utils.twoSecondWait;
        }

        // All three route notifications are cleared once a path exists.
        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoRunwayEntry, FlightModel.ReferenceBytes);
        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoHangar, FlightModel.ReferenceBytes);
        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoDeicingPad, FlightModel.ReferenceBytes);
        // The whole route is reserved without priority before the push so other traffic sees it;
        // pathPreOccupied stops GoToPath reserving it again.
        OccupyFullPath(path.nodes);
        pathPreOccupied = true;

        var firstNode = path.nodes[0];

        var timeoutCounter = 0;
        // Waits for the first node; when path timeouts are enabled and the count exceeds the
        // limit, every claim is dropped and re-added with priority, then the count restarts.
        while (!firstNode.IsTravelable(ReferenceID))
        {
            timeoutCounter++;
            if (Singleton<TaxiwayController>.Instance.enableAircraftPathTimeout && timeoutCounter > Singleton<TaxiwayController>.Instance.aircraftPathTimeout)
            {
                Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);
                OccupyPathTo(path.nodes, path.nodes.Length, true, 0);
                timeoutCounter = 0;
            }
            yield return Utils.oneSecondWait;
        }

        if (Stand.requiresPushbackTruck)
        {
            var counter = 0;
            // Waits up to 180 seconds for the truck to be in place, stopping earlier if the
            // turnaround completes or the flight is dismissed.
            while (!Stand.CurrentPushbackTruckIsParked && !FlightModel.TurnaroundComplete && !FlightModel.isDismissed)
            {
                counter++;
                if (counter > 180)
                    break;

                yield return Utils.oneSecondWait;
            }

            yield return Utils.fiveSecondWait;
            // Cleared so the next UpdateServiceVehiclePaths call rebuilds paths again.
            vehiclePathsUpdated = false;

            currentPushbackSpeed = am.taxiSpeed;

            // First leg: backward to the pushback point at full taxi speed.
            yield return StartCoroutine(GoToPositionDirect(pushPosition, true, am.turnSpeed, currentPushbackSpeed));

            if (path != null && path.nodes.Length > 0)
            {
                // Second leg: 13 units for Medium, 26 otherwise, added along x only for stands
                // rotated 0 or 180 and along y only for 90 or 270. For a Medium stand at 0 with
                // pushback point (100, 50) and first node (80, 50) the target is (113, 50); other
                // rotations add nothing.
                var pushBackDistance = am.weightClass == Enums.ThreeStepScale.Medium ? 13 : 26;
                Vector2 targetPosition = pushPosition;

                var nodePosition = (Vector2)path.nodes[0].worldPosition;

                var standRotation = (int)Stand.Rotation.eulerAngles.z;

                if (pushPosition.x > nodePosition.x)
                {
                    if (standRotation == 0 || standRotation == 180)
                    {
                        targetPosition += new Vector2(pushBackDistance, 0);
                    }
                }
                else if (pushPosition.x < nodePosition.x)
                {
                    if (standRotation == 0 || standRotation == 180)
                    {
                        targetPosition -= new Vector2(pushBackDistance, 0);
                    }
                }

                if (pushPosition.y < nodePosition.y)
                {
                    if (standRotation == 90 || standRotation == 270)
                    {
                        targetPosition -= new Vector2(0, pushBackDistance);
                    }
                }
                else if (pushPosition.y > nodePosition.y)
                {
                    if (standRotation == 90 || standRotation == 270)
                    {
                        targetPosition += new Vector2(0, pushBackDistance);
                    }
                }

                currentPushbackSpeed = am.taxiSpeed * 0.5f;

                // The second leg runs only if the nearest other aircraft to the target is more
                // than 18 units away for Large aircraft or 11 otherwise, and turns at a tenth of
                // the normal rate at half taxi speed.
                if (Singleton<AirTrafficController>.Instance.GetDistanceToNearestAircraft(targetPosition, ReferenceID) > (am.weightClass == Enums.ThreeStepScale.Large ? 18 : 11))
                    yield return StartCoroutine(GoToPositionDirect(targetPosition, true, am.turnSpeed / 10, currentPushbackSpeed));
            }
        }
        else
        {
            // Self-propelled stands wait until the startup sound has finished, then reverse along
            // the stand's own pushback points.
            while (startUpUntilComplete == false && audioManager.StartIsPlaying)
                yield return Utils.oneSecondWait;

            yield return StartCoroutine(GoToPositionVectorArray(Stand.PushbackPositionsAsVectors, false));
        }

        SetConcordeNose(true);
        // Income is charged and the flight marked pushed back before the stand is released.
        ChargeFlightIncome();
        FlightModel?.CompletePushback();

        if (StandIsAssigned)
            Stand.Unoccupy(FlightModel.referenceID);

        if (Stand.requiresPushbackTruck)
            yield return Utils.twoSecondWait;

        while (startUpUntilComplete == false && audioManager.StartIsPlaying)
            yield return Utils.oneSecondWait;

        yield return Utils.twoSecondWait;

        // The detour flags decided above pick the next action; a deicing flag dropped in the loop
        // sends the aircraft to the runway instead.
        SetNextActivity(plotPathToHangar ? Enums.AircraftAction.TaxiingToHangar : plotPathToDeicingStand ? Enums.AircraftAction.TaxiingToDeicingStand : Enums.AircraftAction.TaxiingToRunway);
    }
    #endregion
    #region Hangar Servicing
    private IEnumerator TaxiToHangar()
    {
        Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.11"));

        // Both flags true: GoToPath accelerates from standstill and brakes near the hangar entry.
        slowDownForPathEnd = true;
        speedUpForPathStart = true;
        audioManager.SetEnginePower(0f);
        audioManager.PlayStopParkedAmbiance(false);

        // Exhaust effects start only when the aircraft's floor is displayed.
        if (ShouldShowOnFloor(FloorManager.currentFloor))
            am.BrokenEngineIndex = effectsManager.StartStopEngineExhaust(true, EngineState, false, am.BrokenEngineIndex);

        yield return am.weightClass == Enums.ThreeStepScale.Small ? Utils.oneSecondWait : Utils.threeSecondWait;

        // Only a broken aircraft continues to a hangar; a repaired one goes straight to a runway.
        var plotPathToHangar = IsBroken;

        if (plotPathToHangar)
        {
            yield return new WaitForSeconds(Utils.RandomRangeI(0, 5));
        }
        else
        {
            SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
            yield break;
        }

        // Candidates are searched around the aircraft's current position.
        var availableHangars = plotPathToHangar ? Singleton<AirTrafficController>.Instance.GetAvailableHangars(am.weightClass, FlightModel.flightType, Position, FlightModel.flightType == Enums.FlightType.Commercial ? ((CommercialFlightModel)FlightModel).airlineReferenceID : "", ReferenceID) : null;

        HangarController currentHangar = null;

        int maxHangarPlotAttempts = plotPathToHangar ? availableHangars.Count : 0;
        int hangarPlotAttemptCounter = 0;

        // Planning is skipped when a path already exists, such as the one plotted during pushback
        // toward the hangar.
        if (path == null)
        {
            while (true)
            {
                Nodes.TaxiwayNode nearestRunway = null;
                // An already assigned hangar is targeted directly; otherwise the next candidate is
                // used if nobody else holds it.
                if (Hangar != null)
                {
                    nearestRunway = Hangar.TaxiwayNode;
                }
                else
                {
                    if (availableHangars.Count > hangarPlotAttemptCounter)
                    {
                    currentHangar = availableHangars[hangarPlotAttemptCounter];
                        if (!currentHangar.IsOccupied(ReferenceID))
                        {
                            nearestRunway = currentHangar.TaxiwayNode;
                        }
                        else
                        {
                            nearestRunway = null;
                        }
                        hangarPlotAttemptCounter++;
                    }
                }

                if (nearestRunway != null)
                {
                    PlotPath(Position, nearestRunway.worldPosition, false);
                    while (pathRequestInProgress)
                        yield return null;

                    // A newly found hangar is claimed only after a path to it succeeds.
                    if (HasPath)
                    {
                        if (Hangar == null)
                        {
                            Hangar = currentHangar;
                            currentHangar.Occupy(ReferenceID);
                        }
                        break;
                    }
                }

                // When the attempt count reaches the candidate count, including zero candidates,
                // the aircraft gives up with a notification and taxis to a runway; otherwise it
                // retries after two seconds.
                if (hangarPlotAttemptCounter == maxHangarPlotAttempts)
                {
                    Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoHangar, FloorPosition,
                        FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                        FlightModel.departureFlightNbr + LocalizationManager.GetLocalizedValue("AircraftController.cs.key.1"),
                        this, null, false, false, "");
                    SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
                    yield break;
                }
                else
                {
                    yield return Utils.twoSecondWait;
                }
            }
        }
        yield return StartCoroutine(GoToPath(true, 3f));
        var engineSpoolCount = 0f;
        while (engineSpoolCount > 50)
        {
            audioManager.SetEnginePower(Mathf.Lerp(0.25f, 0, engineSpoolCount / 50));
            engineSpoolCount++;
            yield return null;
        }

        SetNextActivity(Enums.AircraftAction.ParkingAtHangar);

    }
    private IEnumerator ParkAtHangar()
    {
        // Without a hangar the detour is abandoned; the reset restores full condition and sends
        // the aircraft to a runway.
        if (Hangar == null)
        {
            ResetAdditionalAircraftActivityState(Enums.AircraftAction.TaxiingToHangar);
            yield break;
        }

        // Doors open three seconds before the aircraft drives in along the hangar's parking path.
        Hangar.OpenCloseDoors(true, 0f);

        yield return new WaitForSeconds(3f);

        path = new SmoothPath<Nodes.TaxiwayNode>(Utils.ConvertTransformToVector(Hangar.aircraftParkingPath), Position, 3f, 3f);
        speedUpForPathStart = false;
        slowDownForPathEnd = true;
        yield return StartCoroutine(GoToPath(false, 3f));
        // Reservations are released after the parking path, which itself does not reserve nodes.
        Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);

        am.AssignedRunwayRefID = "";

        // Shutdown starts before the doors close; the runway ID was cleared so departure asks for
        // a new one.
        SetNextActivity(Enums.AircraftAction.ShutDown);
        Hangar.OpenCloseDoors(false, 0f);

        Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.12"));
    }
    private IEnumerator PushBackFromHangar()
    {
        Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.13"));
        // Without a hangar the aircraft taxis straight to a runway.
        if (!HangarIsAssigned)
        {
            SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
            yield break;
        }

        // As with stands, hangars that need a truck refresh service vehicle paths.
        if (Hangar.requiresPushbackTruck)
            UpdateServiceVehiclePaths();

        audioManager.SetEnginePower(0f);
        ToggleStandEquipment(false);
        // The runway is dropped and doors opened before waiting for a taxiway connection.
        Runway = null;
        Hangar.OpenCloseDoors(true, 0f);
        while (!Hangar.HasTaxiwayConnection)
        {
            Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.10"));

            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoPushback, FloorPosition,
                FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                LocalizationManager.GetLocalizedValueVariables("AircraftController.cs.key.46", new string[] { FlightModel.departureFlightNbr }),
                this, null, false, false, "");

            yield return Utils.twoSecondWait;
        }
        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoPushback, FlightModel.ReferenceBytes);

        while (!AssignRunway())
            yield return Utils.twoSecondWait;

        var pushPosition = Hangar.PushbackPosition;

        Nodes.TaxiwayNode nearestRunway;
        // Always heads for a runway entry; on each failure the runway is dropped and reassigned,
        // the notification is shown, and the loop waits two seconds.
        while (true)
        {
            nearestRunway = Singleton<AirTrafficController>.Instance.GetNearestRunwayEntryExit(Enums.RunwayOperationTypes.Departure, pushPosition, Runway.GetTakeoffPositon(am.weightClass, true, RunwayRampDistance), Enums.Direction.N, Runway);
            if (nearestRunway != null)
            {
                PlotPath(pushPosition, nearestRunway.worldPosition, true);
                while (pathRequestInProgress)
                    yield return null;

                if (HasPath)
                    break;
            }

            Runway = null;
            while (!AssignRunway())
                yield return Utils.twoSecondWait;

            Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.14"));

            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoRunwayEntry, FloorPosition,
                FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                LocalizationManager.GetLocalizedValueVariables("AircraftController.cs.key.51", new string[] { FlightModel.departureFlightNbr }) + ". " + LocalizationManager.GetLocalizedValue("AircraftController.cs.key.52"),
                this, null, false, false, "");

            yield return Utils.twoSecondWait;
        }

        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoRunwayExit, FlightModel.ReferenceBytes);

        // The route is reserved in full before the push and GoToPath is told not to reserve it
        // again.
        OccupyFullPath(path.nodes);
        pathPreOccupied = true;

        var firstNode = path.nodes[0];

        var timeoutCounter = 0;
        // Same first-node wait and priority re-reservation on timeout as stand pushback.
        while (!firstNode.IsTravelable(ReferenceID))
        {
            timeoutCounter++;
            if (Singleton<TaxiwayController>.Instance.enableAircraftPathTimeout && timeoutCounter > Singleton<TaxiwayController>.Instance.aircraftPathTimeout)
            {
                Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);
                OccupyPathTo(path.nodes, path.nodes.Length, true, 0);
                timeoutCounter = 0;
            }
            yield return Utils.oneSecondWait;
        }

        if (Hangar.requiresPushbackTruck)
        {
            // Waits up to 180 seconds for the hangar's truck, with the same early exits as stand
            // pushback.
            var counter = 0;
            while (!Hangar.CurrentPushbackTruckIsParked && !FlightModel.TurnaroundComplete && !FlightModel.isDismissed)
            {
                counter++;
                if (counter > 180)
                    break;

                yield return Utils.oneSecondWait;
            }

            yield return Utils.fiveSecondWait;
            vehiclePathsUpdated = false;

            currentPushbackSpeed = am.taxiSpeed;

            yield return StartCoroutine(GoToPositionDirect(pushPosition, true, am.turnSpeed, currentPushbackSpeed));


            if (path != null && path.nodes.Length > 0)
            {
                // Same second-leg offset as stand pushback, using the hangar's rotation; unlike
                // the stand case it is driven without checking for nearby aircraft.
                var pushBackDistance = am.weightClass == Enums.ThreeStepScale.Medium ? 13 : 26;
                Vector2 targetPosition = pushPosition;

                var nodePosition = (Vector2)path.nodes[0].worldPosition;

                var standRotation = (int)Hangar.Rotation.eulerAngles.z;

                if (pushPosition.x > nodePosition.x)
                {
                    if (standRotation == 0 || standRotation == 180)
                    {
                        targetPosition += new Vector2(pushBackDistance, 0);
                    }
                }
                else if (pushPosition.x < nodePosition.x)
                {
                    if (standRotation == 0 || standRotation == 180)
                    {
                        targetPosition -= new Vector2(pushBackDistance, 0);
                    }
                }

                if (pushPosition.y < nodePosition.y)
                {
                    if (standRotation == 90 || standRotation == 270)
                    {
                        targetPosition -= new Vector2(0, pushBackDistance);
                    }
                }
                else if (pushPosition.y > nodePosition.y)
                {
                    if (standRotation == 90 || standRotation == 270)
                    {
                        targetPosition += new Vector2(0, pushBackDistance);
                    }
                }

                currentPushbackSpeed = am.taxiSpeed * 0.5f;
                yield return StartCoroutine(GoToPositionDirect(targetPosition, true, am.turnSpeed / 10, currentPushbackSpeed));
            }
        }
        else
        {
            // Self-propelled aircraft wait for the startup sound, then reverse along the hangar's
            // own pushback points.
            while (startUpUntilComplete == false && audioManager.StartIsPlaying)
                yield return Utils.oneSecondWait;

            yield return StartCoroutine(GoToPositionVectorArray(Hangar.PushbackPositionsAsVectors, false));
        }

        FlightModel.CompleteHangarPushback();

        // The hangar is released after the flight is marked as pushed back.
        if (Hangar != null)
            Hangar.Unoccupy(ReferenceID);

        if (Hangar.requiresPushbackTruck)
            yield return Utils.twoSecondWait;

        while (startUpUntilComplete == false && audioManager.StartIsPlaying)
            yield return Utils.oneSecondWait;

        SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
    }
    #endregion

    #region Deicing
    private IEnumerator TaxiToDeicingStand()
    {
        // Runs after a pushback that chose a pad: warms up, re-checks that deicing is still
        // needed, plots a route to a pad and queues there.
        Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.15"));

        slowDownForPathEnd = true;
        speedUpForPathStart = true;
        audioManager.SetEnginePower(0f);
        audioManager.PlayStopParkedAmbiance(false);

        if (ShouldShowOnFloor(FloorManager.currentFloor))
            am.BrokenEngineIndex = effectsManager.StartStopEngineExhaust(true, EngineState, false, am.BrokenEngineIndex);

        animationManager.ExtendFlaps();

        yield return am.weightClass == Enums.ThreeStepScale.Small ? Utils.oneSecondWait : Utils.threeSecondWait;

        // Re-evaluated here because the weather may have changed since pushback.
        var plotPathToDeicingStand = !am.hasBeenDeiced && Singleton<WeatherController>.Instance.AircraftDeicingRequired();

        if (plotPathToDeicingStand)
        {
            // Ice is set to full; LiftOff spawns a not-deiced incident when ice is full and the
            // aircraft was never deiced in near-freezing weather.
            am.IceBuildupPercentage = 1f;
            yield return new WaitForSeconds(Utils.RandomRangeI(0, 5));
        }
        else
        {
            // When deicing is no longer needed the aircraft is marked deiced and goes to the
            // runway.
            am.hasBeenDeiced = true;
            SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
            yield break;
        }

        // The runway's takeoff position is the reference for choosing a pad.
        while (!AssignRunway())
        {
            yield return Utils.oneSecondWait;
        }

        List<DeicingPadController> availableDeicingStands = new List<DeicingPadController>();
        if (plotPathToDeicingStand)
            availableDeicingStands = Singleton<AirTrafficController>.Instance.GetAvailableDeicingStands(am.weightClass, FlightModel.flightType, Runway.GetTakeoffPositon(am.weightClass, true, 20f));

        DeicingPadController currentDeicingStand = null;
        var maxDeicingStandPlotAttempts = plotPathToDeicingStand ? availableDeicingStands.Count : 0;
        var deicingStandPlotAttemptCounter = 0;

        // Planning is skipped when a path already exists, for example the one plotted toward the
        // pad during pushback.
        if (path == null)
        {
            while (true)
            {
                Nodes.TaxiwayNode nearestRunway = null;
                // A pad assigned earlier is targeted directly; otherwise candidates are tried in
                // list order.
                if (DeicingStand != null)
                {
                    nearestRunway = DeicingStand.TaxiwayNode;
                }
                else
                {
                    if (availableDeicingStands.Count > deicingStandPlotAttemptCounter)
                    {
                        currentDeicingStand = availableDeicingStands[deicingStandPlotAttemptCounter];
                        nearestRunway = currentDeicingStand.TaxiwayNode;
                        deicingStandPlotAttemptCounter++;
                    }
                }

                if (nearestRunway != null)
                {
                    PlotPath(Position, nearestRunway.worldPosition, false);
                    while (pathRequestInProgress)
                        yield return null;

                    if (HasPath)
                    {
                        // A newly found pad is assigned and joined only after a path to it
                        // succeeds.
                        if (DeicingStand == null)
                        {
                            DeicingStand = currentDeicingStand;
                            currentDeicingStand.AddAircraftToDeicingQueue(ReferenceID);
                        }

                        break;
                    }
                }

                // When every candidate has been tried, including the case of none, the aircraft
                // gives up with a notification and taxis to a runway.
                if (deicingStandPlotAttemptCounter == maxDeicingStandPlotAttempts)
                {
                    Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoDeicingPad, FloorPosition,
    FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
    LocalizationManager.GetLocalizedValueVariables("AircraftController.cs.key.could-not-find-deicing-pad-desc", new string[] { FlightModel.departureFlightNbr }),
    this, null, false, false, "");
                    SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
                    yield break;
                }
                else
                {
                    yield return Utils.twoSecondWait;
                }
            }
        }
        // Marked before moving so AssignRunway and any later reset treat deicing as attempted.
        am.hasAttemptedDeicing = true;
        yield return StartCoroutine(GoToPath(true, 3f));
        var engineSpoolCount = 0f;
        while (engineSpoolCount > 50)
        {
            audioManager.SetEnginePower(Mathf.Lerp(0.25f, 0, engineSpoolCount / 50));
            engineSpoolCount++;
            yield return null;
        }

        SetNextActivity(Enums.AircraftAction.ApproachingDeicingStand);
    }
    private IEnumerator ApproachDeicingStand()
    {
        am.hasAttemptedDeicing = true;
        bool deicingStandHasBeenOccupied = false;
        int timeoutCount = 0;
        // The aircraft waits for the pad in veryShortWait steps, up to 300 times. The extra
        // 5-second wait after a wait lets the previous aircraft clear the pad.
        while (true)
        {
            // Gives up when the pad is gone, deicing is no longer required, or more than 300 short
            // waits have passed; the reset marks deicing as attempted, clears runway and path and
            // taxis to a runway.
            if (DeicingStand == null || !Singleton<WeatherController>.Instance.AircraftDeicingRequired() || timeoutCount > 300)
            {
                ResetAdditionalAircraftActivityState(Enums.AircraftAction.ApproachingDeicingStand);
                yield break;
            }
            if (!DeicingStand.IsOccupied(am.ReferenceID))
            {
                DeicingStand.Occupy(am.ReferenceID);
                if (deicingStandHasBeenOccupied)
                    yield return Utils.fiveSecondWait;
                break;
            }
            else
            {
                deicingStandHasBeenOccupied = true;
                timeoutCount++;
                yield return Utils.veryShortWait;
            }
        }

        // Drives onto the pad along its parking transforms, braking at the end, then drops taxiway
        // reservations.
        path = new SmoothPath<Nodes.TaxiwayNode>(Utils.ConvertTransformToVector(DeicingStand.aircraftParkingPath), Position, 3f, 3f);
        speedUpForPathStart = false;
        slowDownForPathEnd = true;
        yield return StartCoroutine(GoToPath(false, 3f));
        Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);
        SetNextActivity(Enums.AircraftAction.Deicing);
    }
    private IEnumerator Deice()
    {
        Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.16"));

        am.hasAttemptedDeicing = true;
        // Without a pad the deicing attempt is reset and the aircraft taxis to a runway.
        if (DeicingStand == null)
        {
            ResetAdditionalAircraftActivityState(Enums.AircraftAction.Deicing);
            yield break;
        }

        // Trucks are told an aircraft of this weight class needs deicing, and the pad's node is
        // held with priority while it waits.
        DeicingStand.NotifyDeicingTrucksOfAircraftDeicingDeploymentStatus(true, am.weightClass);
        DeicingStand.TaxiwayNode.AddToOccupeeList(ReferenceID, true);
        var timeStartedWaiting = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        // Waits in two-second steps for the deiced flag, leaving after 30 game-clock minutes or
        // once the weather no longer requires deicing.
        while (!am.hasBeenDeiced)
        {
            if ((Singleton<TimeController>.Instance.GetCurrentContinuousTime() - timeStartedWaiting).TotalMinutes > 30)
            {
                // A timeout with no vehicles parked at the pad raises a notification that no
                // deicing was received.
                if (DeicingStand.CurrentParkedVehicles == 0)
                {
                    Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoDeicing, DeicingStand.FloorPosition, FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                        LocalizationManager.GetLocalizedValueVariables("AircraftController.cs.key.not-deicing-received", new string[] { FlightModel.departureFlightNbr }),
                        this, null, false, false, "");
                }
                break;
            }

            if (!Singleton<WeatherController>.Instance.AircraftDeicingRequired())
                break;
            yield return Utils.twoSecondWait;
        }
        // Marked deiced whichever way the loop ended, so the aircraft does not return to a pad.
        am.hasBeenDeiced = true;

        //add rating for using deicing fluid only once its finished
        Singleton<AirportRatingManager>.Instance.ReportCostRating(FlightModel.flightType == Enums.FlightType.GeneralAviation ? Enums.RatingType.GAGoodsCostRating : Enums.RatingType.AirlineGoodsCostRating, Enums.RatingEvaluationType.DeicingFluid, Enums.ThreeStepScale.Small);

        // The pad node and pad are released ten seconds later, then all reservations before
        // taxiing to the runway.
        yield return new WaitForSeconds(10f); //quick rest for animation to complete

        if (DeicingStand != null)
        {
            DeicingStand.TaxiwayNode.RemoveFromOccupeeList(ReferenceID);
            DeicingStand.Unoccupy(am.ReferenceID, false);
        }

        Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);
        SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
    }

    private void ResetAdditionalAircraftActivityState(Enums.AircraftAction action)
    {
        // Common fallback when a hangar or deicing step cannot go on: the hangar case restores
        // full condition so the aircraft no longer counts as broken, deicing cases mark deicing as
        // attempted.
        switch (action)
        {
            case Enums.AircraftAction.TaxiingToHangar:
                am.OperationCondition = 1f;
                break;
            case Enums.AircraftAction.TaxiingToDeicingStand:
            case Enums.AircraftAction.ApproachingDeicingStand:
            case Enums.AircraftAction.Deicing:
                am.hasAttemptedDeicing = true;
                break;
            default:
                break;
        }

        // Reservations, runway and path are all cleared so TaxiToRunway starts from scratch.
        Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);
        am.AssignedRunwayRefID = "";
        path = null;
        SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
    }
    #endregion
    #region Taking-Off
    private IEnumerator TaxiToRunway()
    {
        Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.17"));

        //actions
        slowDownForPathEnd = true;
        // Both flags true: GoToPath accelerates from standstill and brakes before the runway
        // entry.
        speedUpForPathStart = true;
        audioManager.SetEnginePower(0f);
        audioManager.PlayStopParkedAmbiance(false);

        if (ShouldShowOnFloor(FloorManager.currentFloor))
            am.BrokenEngineIndex = effectsManager.StartStopEngineExhaust(true, EngineState, false, am.BrokenEngineIndex);

        // Flaps are extended for departure before the route is taken.
        ExtendFlaps();

        // The warm-up wait is skipped whenever the aircraft is marked deiced, including when
        // pushback decided deicing was unnecessary.
        if (!am.hasBeenDeiced)
            yield return am.weightClass == Enums.ThreeStepScale.Small ? Utils.oneSecondWait : Utils.threeSecondWait;

        while (AssignRunway() == false)
        {
            yield return Utils.oneSecondWait;
        }

        var errorCounter = 0;

        // Even when this branch runs, PlotPath keeps an existing non-empty path, so a route
        // plotted during pushback is reused; the loop only plans when path is null.
        if (path == null || am.hasBeenDeiced)
        {
            while (true)
            {
                // The entry is searched from the turn position toward the takeoff position offset
                // by RunwayRampDistance.
                var nearestRunway = Singleton<AirTrafficController>.Instance.GetNearestRunwayEntryExit(Enums.RunwayOperationTypes.Departure, turnPosition.position, Runway.GetTakeoffPositon(am.weightClass, true, RunwayRampDistance), Enums.Direction.N, Runway);
                if (nearestRunway != null)
                {
                    PlotPath(turnPosition.position, nearestRunway.worldPosition, false);
                    while (pathRequestInProgress)
                        yield return null;

                    if (HasPath)
                        break;
                }

                // The third consecutive failure finds errorCounter at 2, so the runway is dropped
                // and reassigned; the first two failures show the notification and wait two
                // seconds each.
                if (errorCounter > 1)
                {
                    Runway = null;
                    while (AssignRunway() == false)
                    {
                        yield return Utils.oneSecondWait;
                    }
                    errorCounter = 0;
                    yield return null;
                    continue;
                }

                Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoRunwayEntry, FloorPosition,
                    FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                    FlightModel.departureFlightNbr + LocalizationManager.GetLocalizedValue("AircraftController.cs.key.52"),
                    this, null, false, false, "");

                errorCounter++;

                yield return Utils.twoSecondWait;
            }
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoRunwayEntry, FlightModel.ReferenceBytes);
        }

        yield return StartCoroutine(GoToPath(true, 3f));
        var engineSpoolCount = 0f;
        while (engineSpoolCount > 50)
        {
            audioManager.SetEnginePower(Mathf.Lerp(0.25f, 0f, engineSpoolCount / 50));
            engineSpoolCount++;
            yield return null;
        }

        am.AircraftAction = Enums.AircraftAction.EnterRunway;
        SetNextActivity(am.AircraftAction);
    }

    private IEnumerator EnterRunway()
    {
        Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.18"));

        // Cleared so the loop below waits for a fresh approval from this request.
        canEnterRunway = false;

        audioManager.SetEnginePower(0f);

        while (AssignRunway() == false)
        {
            yield return Utils.oneSecondWait;
        }

        // No entry is requested while severe weather is in effect.
        while (Singleton<WeatherController>.Instance.SevereWeatherInEffect)
        {
            yield return Utils.oneSecondWait;
        }

        Runway.RequestRunwayEntry(new AircraftQueueItem()
        {
            runwayEntryCallback = RunwayEntryApproved,
            runwayEntryDenied = RunwayEntryDenied,
            aircraftAction = am.AircraftAction,
            runwayRequest = Enums.RunwayRequest.Departure,
            flightType = FlightModel.flightType,
            scheduled = FlightModel.ScheduledTime,
            referenceID = ReferenceID,
            isEmergency = FlightModel.isEmergency
        });

        // Waits each second while the runway is still assigned; a denial clears the runway and
        // ends the wait.
        while (canEnterRunway == false)
        {
            if (RunwayIsAssigned)
            {
                Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.19"));
                yield return Utils.oneSecondWait;
                continue;
            }
            break;
        }

        // Re-acquires a runway if the denial removed it.
        while (!AssignRunway())
        {
            if (RunwayIsAssigned)
                break;
            yield return Utils.threeSecondWait;
        }
        var currentRunway = Runway;
        // Plans the final leg to the lined-up takeoff position, offset 20, then drops all
        // reservations before moving.
        PlotPath(Position, currentRunway.GetTakeoffPositon(am.weightClass, false, 20f), false);
        while (pathRequestInProgress)
            yield return null;

        Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);
        slowDownForPathEnd = true;
        speedUpForPathStart = true;
        // Without a path the aircraft drives straight to the takeoff point; with one it follows
        // the path and then drives straight to the same point, both with engine sound following
        // distance.
        if (!HasPath)
            yield return StartCoroutine(GoToPositionDirect(currentRunway.GetTakeoffPositon(am.weightClass, false, 20f), false, am.turnSpeed, am.taxiSpeed, true));
        else
        {
            yield return StartCoroutine(GoToPath(true, 1f));
            yield return StartCoroutine(GoToPositionDirect(currentRunway.GetTakeoffPositon(am.weightClass, false, 20f), false, am.turnSpeed, am.taxiSpeed, true));
        }

        SetNextActivity(Enums.AircraftAction.Takeoff);
    }
    protected virtual IEnumerator TakeOff()
    {
        Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.20"));

        Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);

        // Without a runway it keeps identity rotation and takes off from where it stands.
        Quaternion takeOffRotation = Quaternion.identity;
        Vector2 takeOffPos;
        if (RunwayIsAssigned)
        {
            takeOffRotation = Runway.GetTouchDownRotationQuaternion(true);
            takeOffPos = Runway.GetTakeoffPositon(am.weightClass, false, 20f);
        }
        else
        {
            takeOffPos = Position;
        }

        audioManager.SetEnginePower(0f);

        // Each physics step blends the rotation toward the takeoff heading by counter/200 while
        // creeping forward at speed 1; the loop ends when the integer headings match or after 201
        // steps, then snaps to the exact heading.
        var counter = 0;
        var max = 200f;
        while (true)
        {
            Transform.rotation = Quaternion.Lerp(Transform.rotation, takeOffRotation, counter / max);
            MovementManager.MoveDirection(Transform, Transform.right, 1f);

            if (Mathf.Approximately((int)Rotation.eulerAngles.z, (int)takeOffRotation.eulerAngles.z) || counter > max)
                break;
            counter++;
            yield return new WaitForFixedUpdate();
        }

        Transform.eulerAngles = new Vector3(0, 0, takeOffRotation.eulerAngles.z);

        audioManager.TakeOff(isConcorde ? 0.9f : 0f);
        effectsManager.TakeOff();

        yield return Utils.oneSecondWait;
        // Acceleration runs in the background while the departure rating and statistics are
        // reported immediately.
        StartCoroutine(Accelerating(takeOffPos));

        var isGa = FlightModel.flightType == Enums.FlightType.GeneralAviation;

        Singleton<AirportRatingManager>.Instance.ReportTimeRating(isGa ? Enums.RatingType.GADepartureTimeRating : Enums.RatingType.AirlineDepartureTimeRating, isGa ? Enums.RatingEvaluationType.GATimeDelayed : Enums.RatingEvaluationType.AirlineTimeDelayed, FlightModel.departureTimeDT);
        Singleton<StatisticsRepository>.Instance.ReportStatistic(isGa ? Enums.StatisticType.GAFlightsHandled : Enums.StatisticType.CommercialFlightsHandled);
        Singleton<StatisticsRepository>.Instance.ReportStatistic(am.weightClass == Enums.ThreeStepScale.Small ? Enums.StatisticType.SmallAircraftHandled : am.weightClass == Enums.ThreeStepScale.Medium ? Enums.StatisticType.MediumAircrafHandled : Enums.StatisticType.LargeAircraftHandled);
    }
    protected virtual void LiftOff()
    {
        Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.21"));
        // Marked as departed before any incident rolls.
        am.hasDeparted = true;
        ToggleShouldUpdateShadows(false);

        // An animal within 25 units of the lift-off point sets the engine on fire and flags the
        // flight for an emergency reset; so does a runway in condition 0.25 or worse when OhNo
        // holds and no incident exists yet; otherwise incident progress is advanced.
        if (Singleton<IncidentController>.Instance.IncidentSystemActive && Singleton<EnvironmentController>.Instance.IsAnimalDisruptingPath(Position, true, 25, out var swapAnimalSides, out IStrikeable animalStruck, 5f))
        {
            am.BrokenEngineIndex = effectsManager.InvokeAnimalStrikeEffect(swapAnimalSides, animalStruck.Index);
            am.EngineFirePercentage = 1f;
            if (FlightModel != null)
                FlightModel.resetByEmergency = true;
        }
        else if (RunwayIsAssigned && Runway.Condition <= 0.25f && Singleton<IncidentController>.Instance.OhNo && !Singleton<IncidentController>.Instance.DoesIncidentExistForObject(this))
        {
            if (FlightModel != null)
                FlightModel.resetByEmergency = true;
        }
        else
        {
            Singleton<IncidentController>.Instance.TryIncreaseIncidentCompletion(this);
        }

        // Near-freezing weather with full ice on an aircraft never deiced spawns a not-deiced
        // incident.
        if (Singleton<WeatherController>.Instance.CurrentWeatherTemperatureIsNearSubZero && Mathf.Approximately(am.IceBuildupPercentage, 1f) && !am.hasBeenDeiced)
            Singleton<IncidentController>.Instance.SpawnIncident(Enums.IncidentType.AircraftNotDeiced, this, Enums.InteractableObjectType.Aircraft);

        for (var i = 0; i < allSprites.Length; i++)
        {
            if (allSprites[i] != null)
                allSprites[i].sortingLayerName = "AircraftAbove";
        }


        RecordTime(Enums.TravelDirection.Departure);

        // Departure statistics and the takeoff report apply only with a runway; without one the
        // aircraft is removed at once.
        if (RunwayIsAssigned)
        {
            if (FlightModel != null)
            {
                if (FlightModel.flightType == Enums.FlightType.Commercial)
                {
                    var comm = (CommercialFlightModel)FlightModel;
                    Singleton<AirportController>.Instance.AirportData.nbrProcessedCommercialFlighs++;
                    if (comm.cargoLoadingRequested)
                    {
                        if (comm.cargoLoadingCompleted)
                        {
                            Singleton<AirportController>.Instance.AirportData.nbrProcessedCommercialFlightsWithBaggageHandling++;
                        }
                    }
                    if (Stand != null)
                    {
                        if (Stand.isRemote)
                        {
                            Singleton<AirportController>.Instance.AirportData.nbrProcessedCommercialFlighsOnRemoteStand++;
                        }
                    }
                }

                Singleton<AirTrafficController>.Instance.AircraftDeparted(FlightModel);
                if (Runway != null)
                    Runway.ReportTakeoff(am.weightClass, FlightModel.flightType == Enums.FlightType.GeneralAviation, FlightModel.ReferenceBytes);
            }
        }
        else
        {
            OnRemoveAircraft();
        }
        // Climbs out until far outside the world, then OnRemoveAircraft runs as the callback.
        StartCoroutine(Flying(OnRemoveAircraft, Position, Singleton<AirTrafficController>.Instance.takeoffCurve, 0, 0, 0));
    }
    #endregion
    #region Gates & Stopping
    void ResetPath(bool resetOccupiedNodes = false)
    {
        // Passing true also drops every taxiway reservation held under this aircraft's ID.
        if (resetOccupiedNodes)
            Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);

        path = null;
    }
    IEnumerator GoToPath(bool followingNodeBasedPath = true, float breakDistanceMultiplier = 3f)
    {
        var timeOutCounter = 0;
        var shouldBreakForObject = false;
        var shouldBreakForAnimal = false;
        var shouldBreakPathEnd = false;
        var timeout = false;
    
        // Speed ramps through tVal, a 0..1 factor changed by 0.01 per physics step, so a full ramp
        // from standstill takes 100 steps.
        var currentTaxiSpeed = 0f;

        var targetSpeed = am.taxiSpeed;
        
        var tVal = 0f;
        float accelerator = 0.01f;
        // Braking toward the end starts this far from the finish point; taxi speed 2 with
        // multiplier 3 gives 6 units.
        var breakDistance = am.taxiSpeed * breakDistanceMultiplier;
        RunwayModel runway = null;

        Nodes.TaxiwayNode lookAheadNode = null, lookBackNode = null, currentNode = null;

        // Both branches reduce to "not speeding up at the start", in which case the aircraft
        // begins at full taxi speed.
        if (slowDownForPathEnd && !speedUpForPathStart || !slowDownForPathEnd && !speedUpForPathStart)
        {
            tVal = 1;
            currentTaxiSpeed = targetSpeed;
        }

        CurrentLookAheadIndex = 0;
        // For node paths the saved TargetIndex is clamped to the path, the rest of the path is
        // reserved from there unless already reserved, and the look-ahead and look-back nodes are
        // placed around it.
        if (followingNodeBasedPath && path != null && path.nodes.Length > 0)
        {
            TargetIndex = Utils.Clamp(TargetIndex, 0, path.nodes.Length - 1);
            if (!pathPreOccupied)
                OccupyPathTo(path.nodes, path.nodes.Length, false, TargetIndex);
            pathPreOccupied = false;

            CurrentLookAheadIndex = Mathf.Clamp(am.lookAheadCount, 0, path.nodes.Length - 1);
            lookAheadNode = path.nodes[CurrentLookAheadIndex];
            lookBackNode = path.nodes[Mathf.Clamp(TargetIndex - am.lookBackCount, 0, path.nodes.Length)];
            currentNode = path.nodes[TargetIndex];
        }
        else
            TargetIndex = 0;

        Singleton<HeatMapManager>.Instance.UpdateTaxiwayOverlay();

        // Read once, before the loop, for the quality rating reports below.
        var flightType = FlightModel.flightType;

        while (true)
        {
            // A null path means something else cleared it, such as AssignRunway dropping the
            // runway, so the move ends.
            if (path == null)
            {
                OnPathAborted("Path is null!");
                yield break;
            }

            // Ends the move when any tracked node has been removed from the taxiway network.
            if (followingNodeBasedPath && !Singleton<TaxiwayController>.Instance.TaxiwayNodeExist(lookAheadNode, currentNode, lookBackNode))
            {
                OnPathAborted("Node is null!");
                yield break;
            }

            // A segment ends when the turn position crosses its boundary line; crossing the finish
            // boundary completes the path and clears it.
            if (path.turnBoundaries[TargetIndex].HasCrossedLine(turnPosition.position))
            {
                Singleton<HeatMapManager>.Instance.UpdateTaxiwayOverlay();
                if (TargetIndex == path.finishLineIndex)
                {
                    OnPathCompleted();
                    yield break;
                }
                else
                {
                    path.turnBoundaries[TargetIndex].Passed();

                    TargetIndex++;
                    TargetIndex = Utils.Clamp(TargetIndex, 0, path.turnBoundaries.Length - 1);

                    if (followingNodeBasedPath)
                    {
                        //"Leaving" Node
                        lookBackNode.RemoveFromOccupeeList(ReferenceID);
                        var nextAlignmentIndex = Mathf.Clamp(TargetIndex - am.lookBackCount, 0, path.nodes.Length);
                        lookBackNode = path.nodes[nextAlignmentIndex];
                        // Look-ahead is TargetIndex plus min(lookAheadCount, remaining nodes)
                        // minus 1: with 10 nodes and lookAheadCount 3, TargetIndex 4 gives node 6
                        // and TargetIndex 8 gives node 9, the last.
                        var nextLookAheadIndex = Mathf.Clamp(am.lookAheadCount, 0, path.nodes.Length - TargetIndex);
                        CurrentLookAheadIndex = TargetIndex + nextLookAheadIndex - 1;
                        lookAheadNode = path.nodes[CurrentLookAheadIndex];
                        // A second look-ahead one node further, clamped the same way, is used only
                        // to spot runway nodes early; with 10 nodes, lookAheadCount 3 and
                        // TargetIndex 4 it is node 7.
                        var nextLookAheadIndex2 = Mathf.Clamp(am.lookAheadCount + 1, 0, path.nodes.Length - (TargetIndex + 1));
                        var lookAheadNode2 = path.nodes[TargetIndex + nextLookAheadIndex2 - 1];
                        currentNode = path.nodes[TargetIndex];
                        // About one in ten advances reports the quality of the node the aircraft
                        // is on.
                        if (Utils.ChanceOccured(0.1f) && currentNode != null)
                            Singleton<AirportRatingManager>.Instance.ReportQualityRating(flightType == Enums.FlightType.GeneralAviation  ? Enums.RatingType.GAInfraQualityRating : Enums.RatingType.AirlineInfraQualityRating, currentNode.GetQuality(), false);

                        shouldBreakForAnimal = Singleton<EnvironmentController>.Instance.IsAnimalDisruptingPath(Position, false, TAXI_SAFETY_DISTANCE, out shouldBreakForAnimal, out var animalStruck);
                        if (shouldBreakForAnimal)
                            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftAnimalBlocksPath, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("AircraftController.cs.key.2"), this, null, false, false, "");

                        // When the current or second look-ahead node is a runway while taxiing to
                        // the runway or a stand, one crossing request is sent to the runway found
                        // there and the aircraft blocks until approved; if no runway is found it
                        // proceeds at once.
                        if ((currentNode.structureType == Enums.StructureType.Runway || lookAheadNode2.structureType == Enums.StructureType.Runway)
                            && (am.AircraftAction == Enums.AircraftAction.TaxiingToRunway || am.AircraftAction == Enums.AircraftAction.TaxiingToStand))
                        {
                            if (!holdingShortOfRunway)
                            {
                                holdingShortOfRunway = true;
                                if (SingletonNonDestroy<GridController>.Instance.TryGetStructureFromPosition<RunwayModel>(lookAheadNode2.worldPosition, Enums.StructureType.Runway, out runway))
                                {
                                    canEnterRunway = false;
                                    runway.RequestRunwayEntry(new AircraftQueueItem
                                    {
                                        runwayEntryCallback = RunwayEntryApproved,
                                        runwayEntryDenied = RunwayEntryDenied,
                                        aircraftAction = am.AircraftAction,
                                        runwayRequest = Enums.RunwayRequest.Cross,
                                        flightType = FlightModel.flightType,
                                        scheduled = FlightModel.ScheduledTime,
                                        referenceID = ReferenceID,
                                        isEmergency = FlightModel.isEmergency
                                    });
                                }
                                else
                                {
                                    canEnterRunway = true;
                                }

                                Think(LocalizationManager.GetLocalizedValue("thought.key.waiting-to-enter-runway"));
                                while (!canEnterRunway)
                                {
                                    yield return Utils.oneSecondWait;
                                }
                            }
                        }
                        else
                        {
                            // Once clear of runway nodes after a crossing, the crossed runway is
                            // released.
                            if (holdingShortOfRunway)
                            {
                                ReportRunwayExit(runway);
                            }
                            holdingShortOfRunway = false;
                        }

                        // Repeats once per second until the look-ahead node is free, a runway
                        // clearance overrides the wait, or a timeout has switched blocking off for
                        // the rest of this move.
                        while (true)
                        {
                            if (!shouldBreakForAnimal)
                            {
                                if (!lookAheadNode.IsTravelable(ReferenceID) && !ShouldOverrideRunwayWait() && !timeout)
                                {
                                    //Check whether node ahead of aircraft is occupied by another aircraft that is still far away,
                                    //while the following node is free. Move ahead of it in the queue.
                                    if (CurrentLookAheadIndex + 1 <= path.nodes.Length - 1)
                                    {
                                        if (path.nodes[CurrentLookAheadIndex + 1].IsTravelable(ReferenceID))
                                        {
                                            var occupee = lookAheadNode.PeekFirstOccupee();
                                            var aircraft = Singleton<AirTrafficController>.Instance.GetAircraftByReferenceID(occupee);

                                            if (aircraft != null && Utils.GetDistance2D(Position, aircraft.Position) > 30f)
                                            {
                                                lookAheadNode.SortUp(ReferenceID, lookAheadNode.PeekFirstOccupee());
                                                if (lookAheadNode.IsTravelable(ReferenceID))
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }



                                    //Make sure we have not already moved on to next node(no longer exists)
                                    if (!Singleton<TaxiwayController>.Instance.TaxiwayNodeExist(currentNode, lookAheadNode))
                                    {
                                        OnPathAborted("Node is null!");
                                        yield break;
                                    }

                                    if (am.AircraftAction == Enums.AircraftAction.TaxiingToRunway)
                                    {
                                        // Within the last 4 nodes of a runway taxi, if the blocker
                                        // is farther from the final node than this aircraft, all
                                        // claims are dropped and re-added with priority from the
                                        // current index.
                                        if (path.nodes.Length - CurrentLookAheadIndex <= 4)
                                        {
                                            var occupee = lookAheadNode.PeekFirstOccupee();
                                            var aircraft = Singleton<AirTrafficController>.Instance.GetAircraftByReferenceID(occupee);
                                            if (aircraft != null && Utils.GetDistance2D(path.nodes[path.nodes.Length - 1].worldPosition, aircraft.Position) > Utils.GetDistance2D(path.nodes[path.nodes.Length - 1].worldPosition, Position))
                                            {
                                                Think("Skipping final section of path");
                                                UnoccupyPathTo(path.nodes, path.nodes.Length);
                                                OccupyPathTo(path.nodes, path.nodes.Length, true, TargetIndex);
                                                break;
                                            }
                                        }
                                    }
                                    Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.22"));
                                    shouldBreakForObject = true;
                                    timeOutCounter++;
                                }
                                else
                                {
                                    shouldBreakForObject = false;
                                    break;
                                }
                            }

                            if (shouldBreakForObject || shouldBreakForAnimal)
                            {
                                tVal = Utils.Clamp(tVal -= accelerator, 0f, 1f);
                                currentTaxiSpeed = Mathf.Lerp(0, targetSpeed, 1f - tVal / 1f);
                            }

                            // When timeouts are enabled and the limit is exceeded, every claim is
                            // dropped and re-added with priority, all braking flags are cleared
                            // and node blocking is ignored until this move ends.
                            if (timeOutCounter > Singleton<TaxiwayController>.Instance.aircraftPathTimeout && Singleton<TaxiwayController>.Instance.enableAircraftPathTimeout)
                            {
                                timeOutCounter = 0;
                                timeout = true;
                                shouldBreakForObject = false;
                                shouldBreakForAnimal = false;
                                shouldBreakPathEnd = false;
                                Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);
                                OccupyPathTo(path.nodes, path.nodes.Length, true, TargetIndex);
                            }
                            else
                            {
                                if (shouldBreakForAnimal)
                                {
                                    Think(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.25"));
                                    timeOutCounter++;
                                    if (200 % timeOutCounter == 0)
                                        shouldBreakForAnimal = Singleton<EnvironmentController>.Instance.IsAnimalDisruptingPath(Position, false, TAXI_SAFETY_DISTANCE, out shouldBreakForAnimal, out animalStruck);
                                    // Once no animal blocks the path, this aircraft's
                                    // notifications are cleared and the counter restarts.
                                    if (!shouldBreakForAnimal)
                                    {
                                        Singleton<NotificationController>.Instance.RemoveAllInvestigatableObjectNotifications(ReferenceBytes);
                                        timeOutCounter = 0;
                                    }
                                }
                            }

                            yield return Utils.oneSecondWait;
                        }

                        // The move ends if the node the aircraft is on has been removed while it
                        // waited.
                        if (!Singleton<TaxiwayController>.Instance.TaxiwayNodeExist(currentNode))
                        {
                            //if current node no longer exist abandon movement
                            OnPathAborted("Node is null!");
                            yield break;
                        }
                    }
                }
            }

            // Within the braking distance speed scales with distance left: braking distance 6, 3
            // units left and taxi speed 2 give 0.1 + 0.5 × 1.9 = 1.05; outside it braking is off.
            if (slowDownForPathEnd)
            {
                var distanceFromTaxiway = Utils.GetDistance2D(path.lookPoints[path.finishLineIndex], Position);
                if (distanceFromTaxiway < breakDistance)
                {
                    shouldBreakPathEnd = true;
                    tVal = Utils.Clamp(tVal -= accelerator, 0f, 1f);
                    currentTaxiSpeed = Mathf.Lerp(0.1f, am.taxiSpeed, distanceFromTaxiway / breakDistance);
                }
                else
                {
                    shouldBreakPathEnd = false;
                }
            }
            else if (!shouldBreakPathEnd)
            {
                tVal = Utils.Clamp(tVal += accelerator, 0, 1);
                currentTaxiSpeed = Mathf.Lerp(0, am.taxiSpeed, tVal);
            }

            // The start ramp raises speed toward taxi speed unless end braking has taken over.
            if (speedUpForPathStart && !shouldBreakPathEnd)
            {
                tVal = Utils.Clamp(tVal += accelerator, 0, 1);
                currentTaxiSpeed = Mathf.Lerp(0, am.taxiSpeed, tVal);
            }

            // Engine power follows the ramp factor between 0 and 0.25.
            audioManager.SetEnginePower(Mathf.Lerp(0, 0.25f, tVal));

            // Moves along the aircraft's local right, its nose direction, and turns toward the
            // current look point; parking turns at full turn speed, other taxiing at turnSpeed /
            // 1.4.
            MovementManager.TranslateDirection(Transform, Vector2.right, currentTaxiSpeed);
            MovementManager.RotateTowards(Transform, path.lookPoints[TargetIndex], (am.AircraftAction == Enums.AircraftAction.Parking || am.AircraftAction == Enums.AircraftAction.ParkingAtHangar ? am.turnSpeed : am.turnSpeed / 1.4f));

            yield return waitForFixedUpdate;
        }
    }

    enum IntersectionDirection { Opposite, Same };
    bool SkipPath(Nodes.TaxiwayNode occupiedNode, int targetIndex, bool allowSame = true, bool allowOpposite = true)
    {
        if (targetIndex >= path.nodes.Length - 1)
            return false;

        var occupeeRefs = occupiedNode.occupeeRefs.ToArray();

        var occupiedByMe = 0;
        for (int i = 0; i < occupeeRefs.Length; i++)
        {
            if (occupeeRefs[i] == ReferenceID)
            {
                occupiedByMe = i;
                break;
            }
        }

        if (occupiedByMe == 0)
            return false;


        var targetAircraft = Singleton<AirTrafficController>.Instance.GetAircraftByReferenceID(occupeeRefs[occupiedByMe - 1]);
        if (targetAircraft == null)
            return false;

        if (targetAircraft.path == null || targetAircraft.path.nodes == null)
            return false;

        if (targetAircraft.am.AircraftAction == Enums.AircraftAction.PushBack)
            return false;

        var swapDistanceRequirement = Singleton<TaxiwayController>.Instance.requredSwapDistance;

        if (targetAircraft.path.nodes.Length < swapDistanceRequirement || targetAircraft.path.nodes.Length - targetAircraft.TargetIndex < swapDistanceRequirement)
            return false;

        IntersectionDirection intersectionDirection = IntersectionDirection.Same;
        var countDifference = 0;
        bool intersectionFound = false;
        for (int i = 0; i < targetAircraft.path.nodes.Length - 1; i++)
        {
            if (path.nodes[targetIndex + 1] == targetAircraft.path.nodes[i])
            {
                intersectionDirection = path.nodes[targetIndex] == targetAircraft.path.nodes[i + 1] ? IntersectionDirection.Opposite : IntersectionDirection.Same;
                countDifference = i - targetAircraft.CurrentLookAheadIndex;
                intersectionFound = true;
                break;
            }
        }

        if (!intersectionFound)
            return false;

        if (intersectionDirection == IntersectionDirection.Same && Singleton<TaxiwayController>.Instance.enableSameSwap && allowSame)
        {
            if (countDifference > swapDistanceRequirement)
            {
                var nodesChecked = 0;

                for (int i = targetIndex; i < path.nodes.Length; i ++)
                {
                    if (path.nodes[i].SortUp(ReferenceID, targetAircraft.ReferenceID) == false)
                        break;
                    nodesChecked++;
                }
            }
            else
            {
                return false;
            }
        }
        else if (Singleton<TaxiwayController>.Instance.enableOppositeSwap && allowOpposite)
        {
            var nodesChecked = 0;

            for (int i = targetIndex; i < path.nodes.Length; i ++)
            {
                if (path.nodes[i].IsAheadOfIndex(ReferenceID, targetAircraft.ReferenceID) == false)
                    break;
                nodesChecked++;
            }

            if (countDifference - nodesChecked > swapDistanceRequirement)
            {
                for (int i = targetIndex; i < path.nodes.Length; i ++)
                {
                    if (path.nodes[i].SortUp(ReferenceID, targetAircraft.ReferenceID) == false)
                        break;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }

        return true;

    }
    void PlotPath(Vector3 requestPostition, Vector3 targetPosition, bool enablePenalty)
    {
        // An empty path counts as no path so a new request is made.
        if (path != null && path.nodes.Length == 0)
            path = null;

        // An existing path is kept and the flag cleared at once, so callers' polling loops fall
        // straight through to HasPath.
        if (HasPath)
        {
            pathRequestInProgress = false;
            return;
        }

        // The flag stays set until OnPathFound runs; the path and TargetIndex are reset so the new
        // route starts at its first node.
        pathRequestInProgress = true;
        path = null;
        TargetIndex = 0;

        Singleton<PathRequestManagerAircraft>.Instance.RequestPath(requestPostition, targetPosition, OnPathFound, enablePenalty, am.weightClass, am.TravelDirection);
    }
    IEnumerator GoToPositionDirect(Vector2 targetPosition, bool backwards, float turnSpeed, float taxiSpeed, bool setEngineAudio = false)
    {
        var currenTransform = Transform;
        while (true)
        {
            // Moves straight toward the target at a third of the given speed until within 0.1
            // units; backwards turns the tail toward the target for pushbacks.
            var distance = Utils.GetDistance2D(currenTransform.position, targetPosition);
            if (distance < 0.1f)
                break;
            MovementManager.Move(currenTransform, targetPosition, taxiSpeed / 3);
            MovementManager.RotateTowards(currenTransform, targetPosition, turnSpeed, backwards);
            // Power is Lerp(0, 0.15, distance), which clamps, so it stays at 0.15 until the
            // aircraft is within one unit.
            if (setEngineAudio)
                audioManager.SetEnginePower(Mathf.Lerp(0, 0.15f, distance));

            yield return waitForFixedUpdate;
        }
    }
    IEnumerator GoToPositionVectorArray(Vector2[] pathArray, bool backwards)
    {
        // Builds a throwaway smoothed path from plain points at half taxi speed and half turn
        // speed; no taxiway nodes are reserved.
        var speed = am.taxiSpeed / 2;

        var index = 0;
        var unTouchedPath = new SmoothPath<Nodes.TaxiwayNode>(pathArray, Position, 3f, 3f);
        while (true)
        {
            // Advances to the next look point when the turn position crosses a boundary and stops
            // at the finish boundary.
            if (unTouchedPath.turnBoundaries[index].HasCrossedLine(turnPosition.position))
            {
                if (index == unTouchedPath.finishLineIndex)
                    break;

                index++;
                index = Utils.Clamp(index, 0, unTouchedPath.turnBoundaries.Length - 1);
            }


            // Movement pauses while canMove is false, but boundary checks continue.
            if (canMove)
            {
                MovementManager.TranslateDirection(Transform, Vector2.right, speed);
                MovementManager.RotateTowards(Transform, unTouchedPath.lookPoints[index], (am.turnSpeed / 2), backwards);
            }
            yield return waitForFixedUpdate;
        }

    }
    void OccupyFullPath(Nodes.TaxiwayNode[] taxiwayPath)
    {
        // Adds a non-priority claim on every node of the path.
        for (var i = 0; i < taxiwayPath.Length; i++)
        {
            taxiwayPath[i].AddToOccupeeList(ReferenceID, false);
        }
    }
    void UnoccupyPathTo(Nodes.TaxiwayNode[] taxiwayPath, int index)
    {
        // Removes claims on nodes 0 up to index minus 1.
        for (var i = 0; i < index; i++)
        {
            taxiwayPath[i].RemoveFromOccupeeList(ReferenceID);
        }
    }
    void OccupyPathTo(Nodes.TaxiwayNode[] taxiwayPath, int index, bool priority, int targetIndex)
    {
        // Adds claims from targetIndex up to index minus 1, stopping at the end of the array; null
        // does nothing.
        if (taxiwayPath == null)
            return;

        for (var i = targetIndex; i < index; i++)
        {
            if (i >= taxiwayPath.Length)
                break;

            taxiwayPath[i].AddToOccupeeList(ReferenceID, priority);
        }
    }
    #endregion

    #region Overridables

    bool ShouldOverrideRunwayWait()
    {
        // Runway phases always override node blocking; during other actions an approved runway
        // entry does, so an aircraft cleared onto a runway is not stopped by occupied nodes.
        var currentAction = am.AircraftAction;
        switch (currentAction)
        {
            //unique cases
            case Enums.AircraftAction.Landing:
            case Enums.AircraftAction.EnterRunway:
            case Enums.AircraftAction.Takeoff:
            case Enums.AircraftAction.Liftoff:
                return true;
            default:
                return canEnterRunway;
        }
    }

    /// <summary>
    /// Moves the attached aircraft.
    /// </summary>
    /// <param name="onStopFlying">Callback invoked when the departing flight leaves the world</param>
    /// <param name="runwayTouchDownPos">touch down position on the runway</param>
    /// <param name="curve">animation curve to change wingspan depending how far along processes is</param>
    /// <param name="distanceToRunwayStart">distance at beginning of runway</param>
    /// <param name="currentGoAroundProbability">probabilty calculated by game</param>
    IEnumerator Flying(Action onStopFlying, Vector2 runwayTouchDownPos, AnimationCurve curve, float distanceToRunwayStart = 0, float currentGoAroundProbability = 0f, float goAroundProbability = 0f, Vector2 spawnPos = default, Quaternion spawnRot = default)
    {
        // Bounds for deciding an aircraft has left the world: 1.5 times the world diagonal.
        var maxWorldValue = GridManager.WorldDiagonal * 1.5f;

        while (true)
        {
            ToggleShouldUpdateShadows(false);

            var distance = Math.Abs(Utils.GetDistance2D(runwayTouchDownPos, Transform.position));
            // Progress for the altitude curve: arrivals use the covered fraction of the
            // spawn-to-touchdown distance (1000 total with 250 left gives 0.75); departures use
            // distance / 2500 capped at 1 (1250 gives 0.5).
            var custom = am.TravelDirection == Enums.TravelDirection.Arrival ? (distanceToRunwayStart - distance) / distanceToRunwayStart : Utils.ClampMax(distance / 1000 / 2.5f, 1.0f);

            // Altitude is shown as negative z from the curve, and shadows are offset by the same
            // value along the sun angle so they separate from the aircraft.
            transform.position = Utils.SetZ(transform.position, -curve.Evaluate(custom));
            var whenToShow = curve.Evaluate(custom);
            UpdateShadowsLocalPosition(new Vector3(whenToShow * EnvironmentController.sinAngle, whenToShow * EnvironmentController.cosAngle, Mathf.Abs(Transform.position.z))); //to support dynamic shadows


            if (am.TravelDirection == Enums.TravelDirection.Arrival)
            {
                // Engine power eases from 0.75 at 70 or more units out down to 0.25 at the
                // touchdown point.
                audioManager.SetEnginePower(Mathf.Lerp(0.25f, 0.75f, Utils.Clamp(distance, 0, 70) / 70));
                // Touches down only within 20 units of the touchdown point and when the draw beats
                // the go-around probability; otherwise it flies on over the runway.
                if (Utils.IsPositionWithinArea(transform.position, 20f, runwayTouchDownPos) && currentGoAroundProbability > goAroundProbability)
                {
                    OnTouchDown();
                    break;
                }

                // Once past the world bounds the aircraft returns to its spawn point and heading,
                // rolls a new draw, raises the go-around notification and tries again.
                if (Math.Abs(Transform.position.x) > maxWorldValue || Mathf.Abs(Transform.position.y) > maxWorldValue)
                {
                    Transform.position = spawnPos;
                    Transform.rotation = spawnRot;

                    currentGoAroundProbability = Utils.RandomRangeF(0f, 1f);
                    OnGoAround();
                    yield return null;
                    continue;
                }
            }
            else
            {
                // Departures end with the callback once more than 1.25 times the bounds away from
                // their start point.
                if (distance > maxWorldValue * 1.25f)
                {
                    onStopFlying();
                    break;
                }
            }

            MovementManager.MoveDirection(Transform, Transform.right, am.flyingSpeed);
            yield return waitForFixedUpdate;
        }
    }

    /// <param name="touchDownPosition">where plane lands</param>
    IEnumerator Breaking(Vector2 touchDownPosition)
    {
        while (true)
        {
            // Speed falls from flying to taxi speed in proportion to distance rolled over
            // runwayUseDistance; with 100 and 50 rolled it is halfway, and at 100 braking
            // completes.
            am.velocitySpeed = Mathf.Lerp(am.flyingSpeed, am.taxiSpeed, Utils.GetDistance2D(touchDownPosition, Transform.position) / am.runwayUseDistance);
            // Reverser volume is loud right after touchdown, when taxi speed is a small fraction
            // of current speed, and fades to 0 as the two meet.
            audioManager.SetReverserVolume(Mathf.Lerp(1f, 0f, am.taxiSpeed / am.velocitySpeed));

            if (am.velocitySpeed <= am.taxiSpeed)
            {
                OnBreakingComplete();
                break;
            }

            MovementManager.MoveDirection(Transform, Transform.right, am.velocitySpeed);
            yield return waitForFixedUpdate;
        }
    }

    IEnumerator Accelerating(Vector2 takeoffPosition)
    {
        while (true)
        {
            // Speed is the acceleration curve at distance from the takeoff point over 90% of
            // runwayUseDistance, times flying speed; the distance is clamped to at least 0.1 so
            // the first step has a nonzero input.
            am.velocitySpeed = Singleton<AirTrafficController>.Instance.aircraftAccelerationCurve.Evaluate(Utils.ClampMin(Utils.GetDistance2D(Transform.position, takeoffPosition), 0.1f) / (am.runwayUseDistance * 0.9f)) * am.flyingSpeed;
            // Past flyingSpeed / 3.5 the runway is released; with flying speed 7 that happens from
            // speed 2 onward.
            if (am.velocitySpeed >= am.flyingSpeed / 3.5f)
                ReportRunwayExit(Runway);

            if (hasAfterburner)
            {
                if (am.velocitySpeed >= 3f)
                {
                    effectsManager.EnableAfterBurners();
                    hasAfterburner = false;
                }
            }
            // At full flying speed acceleration ends and lift-off begins.
            if (am.velocitySpeed >= am.flyingSpeed)
            {
                OnAccelerationComplete();
                break;
            }

            MovementManager.MoveDirection(Transform, Transform.right, am.velocitySpeed);
            yield return waitForFixedUpdate;
        }
    }
    #endregion

    #endregion

    #region CallBacks
    public void OnPathFound(Nodes.TaxiwayNode[] waypoints, bool pathSuccessful)
    {
        // A successful path is smoothed from the aircraft's current position; on failure path
        // stays null, as PlotPath left it.
        if (pathSuccessful)
        {
            path = new SmoothPath<Nodes.TaxiwayNode>(waypoints, Position, 3f, 3f);
        }
        // Cleared in both cases so waiting coroutines resume and can test HasPath.
        pathRequestInProgress = false;
    }
    void OnTouchDown()
    {
        am.isFlying = false;
        am.touchDown = true;

        // Back on the ground layer once on the runway.
        for (var i = 0; i < allSprites.Length; i++)
        {
            if (allSprites[i] != null)
                allSprites[i].sortingLayerName = "Aircraft";
        }

        // Touchdown sound and effects play only when the aircraft's floor is displayed.
        if (ShouldShowOnFloor(FloorManager.currentFloor))
        {
            audioManager.TouchDown(am.weightClass, Runway != null ? Runway.Foundation : Enums.FoundationType.Unspecified);
            effectsManager.PlayTouchDownFX(am.flyingSpeed);
        }
        // z returns to 0 after the flying altitude offsets.
        Position = Utils.SetZ(Position, 0f);

        if (RunwayIsAssigned)
            Runway.ReportLanding(am.weightClass, FlightModel.flightType == Enums.FlightType.GeneralAviation, FlightModel.ReferenceBytes);

        audioManager.SetEnginePower(0.25f);

        ToggleShouldUpdateShadows(true);

        // hasLanded stays false until braking completes; HideShowAircraft uses it when starting
        // engine effects.
        am.hasLanded = false;

        if (FlightModel.flightType == Enums.FlightType.GeneralAviation)
        {
            Singleton<AirportController>.Instance.AirportData.nbrProcessedGAFlights++;
            
        }
        // Braking is measured from the runway touchdown point, or from the current position
        // without a runway.
        StartCoroutine(Breaking(RunwayIsAssigned ? Runway.GetTouchDownPosition() : Utils.ToVector2(Position)));

         var isGa = FlightModel.flightType == Enums.FlightType.GeneralAviation;
        // A burning aircraft switches to the fire effect on the ground.
        if (IsOnFire) //engine fire on landing
            effectsManager.ConvertAircraftEngineEffect(Enums.EngineState.OnFire, false);

        Singleton<AirportRatingManager>.Instance.ReportTimeRating(isGa ? Enums.RatingType.GAArrivalTimeRating : Enums.RatingType.AirlineArrivalTimeRating, isGa ? Enums.RatingEvaluationType.GATimeDelayed : Enums.RatingEvaluationType.AirlineTimeDelayed, FlightModel.arrivalTimeDT);
    }

    void OnGoAround()
    {
        if (FlightModel == null)
            return;

        // A lighting hint is added only at night or in the evening on a runway without approach
        // lights, and a second hint when the commercial licence project is complete but advanced
        // runway lights are not.
        var runwayLightingIssue = "";
        if (RunwayIsAssigned)
        {
            if (!Runway.hasApproachLights)
                if (Singleton<TimeController>.Instance.GetCurrentDayState() == Enums.DayState.Night || Singleton<TimeController>.Instance.GetCurrentDayState() == Enums.DayState.Evening)
                    runwayLightingIssue = LocalizationManager.GetLocalizedValue("AircraftController.cs.key.forced-go-around2");
        }

        if (!Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.AdvanceRunwayLights))
        {
            if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense))
                runwayLightingIssue += LocalizationManager.GetLocalizedValue("AircraftController.cs.key.0");
        }

        Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.AircraftFlightCantLand, RunwayIsAssigned ? Runway.FloorPosition : new Vector3(), false, FlightModel.ReferenceBytes,
            LocalizationManager.GetLocalizedValueVariables("AircraftController.cs.key.forced-go-around", new string[] { FlightModel.departureFlightNbr }) + " " + runwayLightingIssue,
            Enums.NotificationOnClickAction.None, true, this, false);
    }

    void OnBreakingComplete()
    {

        // Set before the flight check so a missing flight still ends braking in the landed state.
        am.hasLanded = true;

        if (FlightModel == null)
            return;

        // Landing is counted, the arrival time recorded, and the controller told before the
        // aircraft starts vacating.
        Singleton<AirportController>.Instance.AddLanded(FlightModel.flightType, Position, FlightModel.ReferenceBytes);
        RecordTime(Enums.TravelDirection.Arrival);

        Singleton<AirTrafficController>.Instance.AircraftLanded(FlightModel);
        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightCantLand, FlightModel.ReferenceBytes);

        audioManager.reverserEngines.Stop();
        SetNextActivity(Enums.AircraftAction.VacateRunway);
    }

    void OnPathAborted(string reasonForAbort)
    {
        // The reason is logged as a thought, reservations are dropped, and the path is cleared
        // like a completed one.
        Think(reasonForAbort);

        Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);
        OnPathCompleted();
    }

    void OnPathCompleted()
    {
        // Clears the path without releasing nodes; node release on completion is left to the
        // calling coroutines.
        ResetPath();
    }

    void OnAccelerationComplete()
    {
        // The runway is released only while an approved entry is still recorded.
        if (canEnterRunway)
            ReportRunwayExit(Runway);
        SetNextActivity(Enums.AircraftAction.Liftoff);
    }

    public void OnRemoveAircraft()
    {
        // Once Unity has destroyed the object this returns, so repeated removal requests do
        // nothing.
        if (this == null)
            return;

        if (FlightModel != null)
        {
            Singleton<NotificationController>.Instance.RemoveAllAssociatedNotifications(FlightModel.ReferenceBytes);

            // An emergency-flagged flight first tries to become a departure emergency, bird strike
            // if burning and wheel puncture otherwise; if it is not flagged or that fails, the
            // flight is completed.
            if (!FlightModel.resetByEmergency || !FlightModel.TrySetDepartureEmergency(IsOnFire ? Enums.IncidentType.BirdStrike : Enums.IncidentType.WheelPuncture))
                FlightModel.CompleteFlight();

            var commercialFlight = FlightModel as CommercialFlightModel;
            // For ambulance flights the airline's contract is cancelled once it has no active,
            // allocated or unallocated flights left.
            if (commercialFlight != null && commercialFlight.isAmbulance)
            {
                commercialFlight.Airline?.CountAllFlights();
                if (commercialFlight.Airline?.ActiveCount == 0 && commercialFlight.Airline?.AllocatedCount == 0 && commercialFlight.Airline?.UnAllocatedCount == 0)
                    commercialFlight.Airline?.CancelContract();
            }
        }

        try
        {
            // Every coroutine on this component stops before reservations, floor subscription,
            // lists, notifications and clickability are undone and the object is destroyed.
            StopAllCoroutines();
        }
        catch (Exception) { }
        Singleton<TaxiwayController>.Instance.ReleaseAllNodes(ReferenceID);
        FloorManager.UnSubscribe(floorManagerIndex);
        Singleton<AirTrafficController>.Instance.RemoveFromAircraftList(this);
        Singleton<NotificationController>.Instance.RemoveAllAssociatedNotifications(ReferenceBytes);
        Singleton<SelectionController>.Instance.RemoveClickableObjectFromList(this);
        Destroy(gameObject);
    }

    #endregion

    #region Runway Assignment
    bool AssignRunway()
    {
        var runwayAssignmentSuccess = false;
        runwayAssignmentCount++;
        // An assigned runway is re-checked; from the sixth call on, departures use the relaxed
        // check. A failed check drops the path, releases the runway and clears it.
        if (RunwayIsAssigned)
        {
            if (!Singleton<AirTrafficController>.Instance.IsRunwayCompatible(FlightModel, Runway, out _, runwayAssignmentCount > 5 && am.TravelDirection == Enums.TravelDirection.Departure))
            {
                ResetPath(true);
                ReportRunwayExit(Runway);
                Runway = null;
                runwayAssignmentSuccess = false;
            }
            else
            {
                runwayAssignmentSuccess = true;
            }
        }
        else
        {
            ResetPath(true);
            // Without a runway one is requested with the same relaxation and the deicing status;
            // success resets the counter, failure shows the reason in a notification.
            Runway = Singleton<AirTrafficController>.Instance.RequestRunway(FlightModel, out var failedReason, runwayAssignmentCount > 5 && am.TravelDirection == Enums.TravelDirection.Departure, am.TravelDirection, am.hasBeenDeiced || am.hasAttemptedDeicing);
            var landOrTakeOff = am.TravelDirection == Enums.TravelDirection.Arrival ? LocalizationManager.GetLocalizedValue("AircraftController.cs.key.80") : LocalizationManager.GetLocalizedValue("AircraftController.cs.key.43");
            if (RunwayIsAssigned)
            {
                runwayAssignmentCount = 0;
                runwayAssignmentSuccess = true;
            }
            else
            {
                if (FlightModel != null)
                    Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightRunwayAssignmentIssue, FloorPosition,
                        FlightModel.flightType == Enums.FlightType.Commercial, FlightModel.ReferenceBytes,
                        LocalizationManager.GetLocalizedValueVariables("AircraftController.cs.key.87", new string[] { FlightModel.departureFlightNbr, landOrTakeOff, failedReason }),
                        this, null, false, false, "");
            }
        }

        if (runwayAssignmentSuccess)
        {
            // On success the assignment notification is cleared and a burning aircraft asks for
            // extinguishing.
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightRunwayAssignmentIssue, FlightModel.ReferenceBytes);
            if (IsOnFire)
                FlightModel?.RequestExtinguishing(true);
        }

        // The 201st call without a new runway being obtained removes the aircraft; callers poll
        // every one to three seconds.
        if (runwayAssignmentCount > 200)
            OnRemoveAircraft();
        return runwayAssignmentSuccess;
    }
    void RunwayEntryApproved()
    {
        // Callback from the runway queue; ends the wait loops in Landing, EnterRunway and
        // GoToPath.
        canEnterRunway = true;
    }

    void RunwayEntryDenied()
    {
        // Callback on denial: clearing the runway ends the wait loops and makes the next
        // AssignRunway request a new one.
        Runway = null;
    }

    void ReportRunwayExit(RunwayModel rm)
    {
        // Releases the given runway when there is one, and always clears the approval flag.
        if (rm != null)
            rm.ReportRunwayExit(ReferenceID);
        canEnterRunway = false;
    }
    #endregion
    #region Misc

    protected void RecordTime(Enums.TravelDirection direction)
    {
        // Arrival and departure times are written onto the flight from the continuous game clock.
        if (FlightModel != null)
        {
            if (direction == Enums.TravelDirection.Arrival)
                FlightModel.recordedArrivalTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
            else
                FlightModel.recordedDepartureTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        }
    }
    protected void Think(string thought)
    {
        // Once the log holds more than 20 entries the oldest 10 are dropped first; at 21 it drops
        // to 11 and the new thought makes 12.
        if (thoughts.Count > 20)
            thoughts.RemoveRange(0, 10);
        thoughts.Add(thought);
    }
    protected virtual void SetCorrectZTransformValue(float zValue)
    {
        //flying is handled by sprite based behaviour only
        sprite.localPosition = Utils.SetZ(sprite.localPosition, zValue);
        lightManager.transform.localPosition = Utils.SetZ(lightManager.transform.localPosition, zValue);
        effectsManager.transform.localPosition = Utils.SetZ(effectsManager.transform.localPosition, zValue);
        animationManager.transform.localEulerAngles = Utils.SetZ(animationManager.transform.localPosition, zValue);
    }
    protected void ChargeFlightIncome()
    {
        if (FlightModel == null)
        {
            return;
        }

        // Only commercial flights with an airline are charged.
        var commModel = FlightModel as CommercialFlightModel;

        if (commModel != null)
        {
            if (commModel.Airline == null)
            {
                return;
            }

            float payment;
            // Payment is reduced by the factor 1 − delayCounter / 600 once the delay counter
            // exceeds 60.
            if (commModel.delayCounter > 60)
            {
                payment = commModel.Airline.GetPaymentPerFlight(commModel.weightClass) * (1 - (commModel.delayCounter / 600));
            }
            else
            {
                payment = commModel.Airline.GetPaymentPerFlight(commModel.weightClass);
            }

            // Delay tiers: up to 120 Small, 121 to 179 Medium, above 180 Large; exactly 180
            // matches neither test and stays Small.
            var rating = Enums.ThreeStepScale.Small;
            if (commModel.delayCounter > 60)
            {
                if (commModel.delayCounter > 120 && commModel.delayCounter < 180)
                    rating = Enums.ThreeStepScale.Medium;
                else if (commModel.delayCounter > 180)
                    rating = Enums.ThreeStepScale.Large;
            }

            // The airline rates the flight as good only when the delay counter is below 30.
            commModel.Airline.ReportRating((commModel.delayCounter < 30), rating);

            if (!IsTotaled)
            {
                // A totaled aircraft earns nothing; otherwise negative payments are raised to 0.
                Singleton<EconomyController>.Instance.CollectFlightCompletionFee(Utils.ClampMin(payment, 0), this);
            }

        }
    }
    public void SendAwayAircraft()
    {
        if (this == null)
            return;

        // Only arrival-side actions react: an aircraft not yet down leaves through lift-off, one
        // that has touched down or is vacating is sent to the runway, and a parked or parking one
        // is started up.
        switch (am.AircraftAction)
        {
            case Enums.AircraftAction.Landing:
                if (activityCoroutine != null)
                    StopCoroutine(activityCoroutine);
                if (!am.touchDown)
                    SetNextActivity(Enums.AircraftAction.Liftoff);
                else
                    SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
                break;
            case Enums.AircraftAction.VacateRunway:
                if (activityCoroutine != null)
                    StopCoroutine(activityCoroutine);
                SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
                break;
            case Enums.AircraftAction.TaxiingToStand:
                StopCoroutine(TaxiToStand());
                SetNextActivity(Enums.AircraftAction.TaxiingToRunway);
                break;
            case Enums.AircraftAction.Parking:
                StopCoroutine(ParkAtStand());
                StartUpAircraft();
                break;
            case Enums.AircraftAction.ShutDown:
                StartUpAircraft();
                break;
            default:
                break;
        }
    }

    public void RepairAircraft(float value)
    {
        // Goes through the clamped setter, so condition never exceeds 1.
        OperationCondition += value;
    }

    public void ServiceAircraft(float value)
    {
        // Adds am.serviceValue on top of the given amount, clamped to 1.
        ServiceCondition += am.serviceValue + value;
    }

    protected void HideShowAircraft(bool value)
    {
        // Sprite, shadows, lights, audio and animation sprites follow visibility together.
        Utils.AttemptEnableDisableGameObject(sprite.gameObject, value);
        ShowHideShadows(value);
        lightManager.ConfigureLightsForActivity(am.AircraftAction, value);
        audioManager.ToggleAllAudio(value);
        animationManager.ToggleAnimationSprites(value);
        // Prop and exhaust run only when visible and not shut down; stand equipment shows only
        // when visible and shut down.
        animationManager.SetProp(!(am.AircraftAction == Enums.AircraftAction.ShutDown) && value);
        am.BrokenEngineIndex = effectsManager.StartStopEngineExhaust(!(am.AircraftAction == Enums.AircraftAction.ShutDown) && value, EngineState, !am.hasLanded, am.BrokenEngineIndex);
        ToggleStandEquipment(am.AircraftAction == Enums.AircraftAction.ShutDown && value);
    }

    public Transform GetDoorPoint(Enums.VehicleDoorType doorType)
    {
        return doorManager.GetDoorPoint(doorType);
    }

    public Transform GetSpecialPoint(int positionIndex)
    {
        return doorManager.GetSpecaialPosition(am.AircraftAction, positionIndex);
    }

    public Transform GetAircraftBoundaryPoint(Enums.DirectionNonCompass direction)
    {
        return doorManager.GetAircraftBoundaryPoint(direction);
    }
    public Transform GetNearestAircraftWingBoundaryPoint(Vector3 referencePosition)
    {
        return doorManager.GetAircraftBoundaryPoint(referencePosition);
    }
    public void UpdateServiceVehiclePaths()
    {
        //So that only one vehicle triggers the update without the need for lock code
        if (!vehiclePathsUpdated)
            serviceVehiclePathManager.UpdateAllPaths();
        // Stays true until pushback clears it, so later calls skip the rebuild.
        vehiclePathsUpdated = true;
    }
    public List<BezierPathHandler> GetServiceVehiclePath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int priorityOrder = 0)
    {
        return serviceVehiclePathManager.GetServiceVehiclePath(vehicleType, travelDirection, priorityOrder);
    }
    public string GetAircraftStatus()
    {
        // Shows the newest thought, or a default text when there is none.
        return thoughts.Count <= 0 ? LocalizationManager.GetLocalizedValue("AssetUI.cs.key.18") : LocalizationManager.GetLocalizedValue(thoughts[thoughts.Count - 1]);
    }

    public Transform GetNearestEngineTransform(Transform referenceTransform)
    {
        var possibleTransforms = new List<Transform>();
        for (var i = 0; i < allSprites.Length; i++)
        {
            // Candidates are sprites whose names contain "prop" or "engine", case-insensitively.
            if (allSprites[i].name.ToLower().Contains("prop") || allSprites[i].name.ToLower().Contains("engine"))
                possibleTransforms.Add(allSprites[i].transform);
        }

        Transform closestTransform = null;
        float shortestDistance = float.MaxValue;
        for (var i = 0; i < possibleTransforms.Count; i++)
        {
            var distance = Utils.GetDistance2D(referenceTransform.position, possibleTransforms[i].position);
            if (distance < shortestDistance)
            {
                closestTransform = possibleTransforms[i];
                shortestDistance = distance;
            }
        }

        // Returns the closest candidate by 2D distance, or the reference itself when no candidate
        // exists.
        if (closestTransform != null)
            return closestTransform;
        else
            return referenceTransform;
    }

    public Vector3 GetBrokenEnginePosition()
    {
        return effectsManager.GetBrokenEnginePosition();
    }

    #endregion

    #region IMultipleFloorObject
    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        // Only applies when the swap concerns the array this aircraft was subscribed to.
        if (floorManagerIndex.ArrayID.Equals(arrayHashCode))
            floorManagerIndex.Index = newIndex;
    }
    public void ShowHide(int floor)
    {
        // Visible only when both the aircraft should be visible and the floor qualifies.
        HideShowAircraft(am.shouldBeVisible && ShouldShowOnFloor(floor));
    }

    public bool ShouldShowOnFloor(int floor)
    {
        // Any floor of 0 or above shows the aircraft; negative floors hide it.
        return floor >= 0;
    }
    #endregion
    #region Sprite Configuration and Livery
    public void SetLivery()
    {
        // A livery already attached is kept, so repeated launches do not stack liveries.
        if (liveryTransform.childCount > 0)
            return;

        var comm = FlightModel as CommercialFlightModel;

        if (comm != null) //set theme for commercial lowcost and regular airlines
        {
            // Commercial liveries are keyed by the airline's business name, or an empty key when
            // there is no airline.
            var airlineKey = "";
            if(comm.Airline != null)
                airlineKey = comm.Airline.businessName;
            if (SingletonNonDestroy<LiveryController>.Instance.TryGetLivery(am.aircraftType, airlineKey, out var livery))
            {
                ResetLivery(Instantiate(livery));
            }
        }
        else
        {
            //default to blank white
            SetLivery(LocalizationManager.GetLocalizedValue("AircraftController.cs.key.94"));
        }
    }

    public void SetLivery(string liveryName)
    {
        if (SingletonNonDestroy<LiveryController>.Instance.TryGetLivery(am.aircraftType, liveryName, out var livery))
        {
            ResetLivery(Instantiate(livery));
        }
    }

    void ResetLivery(GameObject livery)
    {
        if (livery != null)
        {
            // The instantiated livery is parented to the Livery transform and re-zeroed in
            // position and rotation.
            livery.transform.SetParent(liveryTransform);
            livery.transform.localPosition = Vector3.zero;
            livery.transform.localEulerAngles = Vector3.zero;
        }
    }
    #endregion
    #region Base Interface
    public int CompareTo(AircraftController other)
    {
        if (!other.ReferenceID.Equals(ReferenceID))
            return 1;
        return 0;
    }
    public void ExtendFlaps()
    {
        animationManager.ExtendFlaps();
        audioManager.PlayWingflapSound(1f);
    }
    public void RetractFlaps()
    {
        animationManager.RetractFlaps();
        audioManager.PlayWingflapSound(1f);
    }
    public void SetAsTotaled()
    {
        // Totaling puts out the fire, darkens every sprite without a ShadowHandler and ends any
        // active incident as unextinguished.
        IsTotaled = true;

        //prevent excess payments to airline for costs
        if (IsOnFire)
            OperationCondition = 0.99f;
        EngineFirePercentage = 0;

        // The effect is told whether the aircraft is still flying.
        effectsManager.ConvertAircraftEngineEffect(Enums.EngineState.Totaled, am.isFlying);

        for (var i = 0; i < allSprites.Length; i++)
        {
            if (allSprites[i].transform.GetComponent<ShadowHandler>() == null)
                allSprites[i].color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray;
        }

        var incident = Singleton<IncidentController>.Instance.GetIncident(this);
        if (incident != null)
        {
            if (incident.isActive)
                Singleton<IncidentController>.Instance.StopIncident(incident, Enums.IncidentResolveReason.NoExtinguish, false);
        }
    }
    #endregion
    #region ICameraFollowable
    public virtual bool InvokeInvestigationState()
    {
        // Centres at ground level, z 0, using ZoomLevel for the weight class.
        Singleton<CameraController>.Instance.CenterCameraOnObject(new Vector3(Position.x, Position.y, 0), ZoomLevel);

        return true;
    }
    #endregion

    protected void ToggleStandEquipment(bool value)
    {
        if (value)
        {

            // Nudged slightly toward the camera before showing so it draws above the aircraft.
            standEquipment.transform.position = Utils.SetZ(standEquipment.transform.position, -0.0001f);
        }
        Utils.AttemptEnableDisableGameObject(standEquipment, value);
    }

    #region Saving & Loading

    public void SetAircraftForSerializer()
    {
        // Saves the transform through am, then the current look points so a load can rebuild the
        // route.
        am.SetAircraftForSerializer(transform);
        if (path != null)
            am.modelSerialized.path = path.lookPoints; //for easy access with pathrequestmanageraircraft
    }

    public void RestoreAircraftFromSerializer(AircraftModelSerialized model)
    {
        // The route is rebuilt from the taxiway nodes found at the saved look points and marked as
        // reserved so GoToPath does not reserve it again; without a saved path all reservations
        // are cleared.
        am.RestoreAircraftFromSerializer(model, transform);
        if (model.path != null && model.path.Length > 0)
        {
            Think("Restore path");
            var converted = Singleton<TaxiwayController>.Instance.GetNodesAtPositions(model.path).ToArray();

            path = new SmoothPath<Nodes.TaxiwayNode>(Utils.ConvertNodesToVectors2(converted), model.position, 3f, 3f)
            {
                nodes = converted,
            };
            pathPreOccupied = true;
        }
        else
            ResetPath(true);

        // LaunchAircraft must run before SetAsTotaled because it collects allSprites, which
        // SetAsTotaled darkens.
        LaunchAircraft();

        if (IsTotaled)
            SetAsTotaled();
    }
    #endregion

    protected void ToggleShouldUpdateShadows(bool value)
    {
        // Altitude offsets in Flying take over while this is false; OnTouchDown turns updating
        // back on.
        for (int i = 0; i < shadowHandlers.Length; i++)
        {
            shadowHandlers[i].shouldUpdateShadow = value;
        }
    }

    protected void ShowHideShadows(bool value)
    {
        for (int i = 0; i < shadowHandlers.Length; i++)
        {
            Utils.AttemptEnableDisableGameObject(shadowHandlers[i].gameObject, value);
        }
    }

    protected void UpdateShadowsColor()
    {
        for (int i = 0; i < shadowHandlers.Length; i++)
        {
            shadowHandlers[i].SetCurrentShadowColor();
        }
    }

    protected void UpdateShadowsLocalPosition(Vector3 localPosition)
    {
        for (int i = 0; i < shadowHandlers.Length; i++)
        {
            shadowHandlers[i].SetShadowLocalPosition(localPosition);
        }
    }

    void SetConcordeNose(bool value)
    {
        if (isConcorde)
        {
            // Drives the nose flag of the Animator under the livery and plays the wing-flap sound
            // at 2.
            liveryTransform.GetComponentInChildren<Animator>().SetBool("nose", value);
            audioManager.PlayWingflapSound(2f, true);
        }
    }

    public void ToggleChristmasHat(bool toggle)
    {
        // With easter eggs allowed, Utils.IsChristmas true and toggle true, a hat is added with a
        // 25% chance when none exists, scaled 1, 1.5 or 2 by weight class and tilted by up to 25
        // degrees.
        if (GameSettingManager.AllowEasterEggs && Utils.IsChristmas() && toggle && Utils.ChanceOccured(0.25f) && sprite.Find("ChristmasHatPos").childCount == 0)
        {
            var hat = Instantiate(SingletonNonDestroy<DataPlaceholder>.Instance.christmasHat, sprite.Find("ChristmasHatPos")).transform;
            hat.localPosition = Vector3.zero;
            hat.localScale = Vector3.one;
            if (am.weightClass == Enums.ThreeStepScale.Medium)
                hat.localScale = Vector3.one * 1.5f;
            else if (am.weightClass == Enums.ThreeStepScale.Large)
                hat.localScale = Vector3.one * 2f;
            hat.localEulerAngles = new Vector3(0f, 0f, Utils.RandomRangeF(-25f, 25f));
        }
        else
        {
            // In every other case, including toggle true with a hat already present or a failed
            // chance, any existing hats are destroyed.
            if (sprite.Find("ChristmasHatPos").childCount > 0)
            {
                for (int i = 0; i < sprite.Find("ChristmasHatPos").childCount; i++)
                {
                    Destroy(sprite.Find("ChristmasHatPos").GetChild(i).gameObject);
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
    }
}
