/*
 * Base behaviour for every vehicle in the world. It wires up child components, shows the vehicle
 * on the right floor, and moves it along road paths or fixed point paths. Movement runs in
 * coroutines. A path request fills vehiclePathSmooth through OnPathFound, and FollowPath then
 * steps along its turn boundaries while holding road nodes ahead, braking for turns, gaps and
 * other vehicles. Parking, checkpoint and world exit coroutines chain these moves and call the
 * subclass delegates cancellationAction, dependencyObjectCheckFunc and failedPathCheckFunc.
 * Persistent state lives in vehicleModel, and the cached parking object, checkpoint and trailer
 * are looked up again from its reference IDs. vehicleModel must be set before Initialize, which
 * runs before Launch.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Abstract base for vehicle controllers. Subclasses have to set cancellationAction,
/// dependencyObjectCheckFunc and failedPathCheckFunc, because the shared coroutines call them to
/// abort or judge a step. Most reads and writes go through vehicleModel, so the same values survive
/// serialization.
/// </summary>
public abstract class VehicleController : MonoBehaviour, IGameWorldClickHandler, INameableObject, IColorable, IPosition, ITransform, IFloorPosition, IRotation, IComparable<VehicleController>, IMultipleFloorObject, IFloor, IMultipleFloorToggler, IIndexable, IShowOnFloor, ICameraFollowable, IInvestigatable, IReference
{
    /* --- Base vehicle controller script --- 
     * Handles all the sandboxing for vehicle controlers
     * All vehicle controllers inherit from this class*/

    [NonSerialized] public VehicleModel vehicleModel;
    public Enums.VehicleType initializationVehilceType;

    [Header("--- Vehicle controller ---")]
    [Space]

    [Header("Controlling components")]
    protected VehicleLightManager lightManager;
    protected VehicleAudioManager audioManager;
    /// <summary>
    /// Only assigned when the vehicle has a child named Doors; otherwise it stays null.
    /// </summary>
    [HideInInspector] public VehicleDoorManager doorManager;
    /// <summary>
    /// Exhaust particles. UpdateVehicleStates switches their emission by speed, and ShutDown sets
    /// it to zero.
    /// </summary>
    private ParticleSystem exhaust;
    /// <summary>
    /// Every ShadowHandler under the vehicle, collected once in Initialize and switched by
    /// EnableDisableVehicleShadows.
    /// </summary>
    private ShadowHandler[] shadows;

    [Header("Positioning")]
    private Vector3 currentWaypoint;
    /// <summary>
    /// Road nodes this vehicle holds, oldest first. CycleNodes trims the queue to
    /// currentNbrOfNodeToOccupy and ReleaseAllNodes empties it.
    /// </summary>
    private Queue<Nodes.RoadNode> currentNodes;
    /// <summary>
    /// The node after the current path index. FollowPath tests it for an occupant, brakes toward
    /// it, and lowers its NodeUsage when a boundary is crossed.
    /// </summary>
    private Nodes.RoadNode nextNode;
    protected Vector3 startPosition;
    protected Vector3 targetPosition;
    /// <summary>
    /// The smoothed path being followed. OnPathFound, MoveThroughDirectPath and
    /// PassSlowlyThroughDirectPath replace it, and ResetPath clears it.
    /// </summary>
    private SmoothPath<Nodes.RoadNode> vehiclePathSmooth;
    /// <summary>
    /// One-shot stop request. FollowPath exits at its next tick when it sees this flag and clears
    /// it there.
    /// </summary>
    private bool forceBreakFollowPath;
    /// <summary>
    /// Shared index into lookPoints, turnBoundaries and nodes of vehiclePathSmooth.
    /// </summary>
    private int targetIndex;

    /// <summary>
    /// Set true once a path callback has arrived, whether it succeeded or not. PerformPathRequest
    /// resets it, and waiters poll it.
    /// </summary>
    public bool pathValidated;
    /// <summary>
    /// True only when the last path callback succeeded.
    /// </summary>
    public bool pathFound;
    public bool isFollowingNodeBasedPath;
    public bool pathDisruptedByRoad;
    public bool pathDisruptedByVehicle;
    /// <summary>
    /// Set when disruption braking brings speed below 1. Together with timeStartedStandingStill it
    /// drives the 2.5 game-minute re-route timer in FollowPath.
    /// </summary>
    public bool isStandingStill;
    public bool isParking;
    private DateTime timeStartedStandingStill;

    private Transform turnPosition;
    private Transform frontPosition;
    private Transform boundaryStart;
    private Transform boundaryEnd;

    /// <summary>
    /// The cruise speed chosen at the start of FollowPath. AdjustTopSpeedToVehiclesInFront restores
    /// targetSpeed to it once no vehicle is ahead.
    /// </summary>
    public float originalTargetSpeed;
    public float currentSpeed;
    public float targetSpeed;
    /// <summary>
    /// Lowest speed allowed while braking for a turn, set to a third of the cruise speed.
    /// </summary>
    public float turnSpeed;

    /// <summary>
    /// When set, arrival and turn-line checks measure from frontPosition instead of the vehicle
    /// origin and turnPosition. ParkAtParkingObject sets it for some lot types.
    /// </summary>
    public bool checkDistanceWithFrontPosition;

    /// <summary>
    /// How many road nodes the vehicle holds at once: the model's nodesToOccupy plus any extra
    /// added for trailers.
    /// </summary>
    public int currentNbrOfNodeToOccupy;
    /// <summary>
    /// Checked only when a turn boundary is crossed on a node path. At that point it makes
    /// FollowPath invoke cancellationAction with "new task assigned".
    /// </summary>
    protected bool shouldCancelCurrentActivity;
    /// <summary>
    /// Called with a flag and a reason text whenever a movement or parking step gives up.
    /// </summary>
    protected Action<bool, string> cancellationAction;

    [Header("Graphic")]
    public bool randomizeVariation;
    public bool canFlipSprites;
    public bool flipX;
    public bool showQuantityInContainer;
    /// <summary>
    /// Keeps RemoveSelf from tearing the vehicle down twice.
    /// </summary>
    private bool isRemoved;

    [HideInInspector] public Transform spriteTransform;
    protected SpriteRenderer chassieSprite;
    protected SpriteRenderer windowsSprite;
    protected SpriteRenderer operatorSprite;
    private SpriteRenderer shadowSprite;
    private SpriteRenderer goodsLoadSprite;

    public SpriteRenderer companyLogoSprite;
    public SpriteRenderer[] colorableParts;
    public Transform[] cargoDoors;
    public SpriteRenderer[] allSprites;

    /* Trailer and interactions with based on interior/opposing hitch sides*/
    protected Shipment currentShipment;
    /// <summary>
    /// Checkpoint IDs handed to GetPreferredVehicleCheckPoint. PassCheckPoint empties it after a
    /// crossing.
    /// </summary>
    protected List<string> failedCheckPointsList;
    protected CheckPointGateController currentCheckPoint;
    protected WorldEntranceTunnel worldEntranceTunnel;

    public bool shouldAttachTrailer;
    public Enums.TrailerType compatibleTrailerType;
    private Transform trailerHitchTransform;
    protected Transform trailerAttachmentPoint;
    protected Transform trailerRotationPoint;
    protected Transform trailerResetPoint;
    protected TrailerController currentAttachedTrailer;

    /// <summary>
    /// Gates UpdateAttachedTrailerPositioning. A trailer reference alone does not move the trailer.
    /// </summary>
    private bool hasTrailerAttached;
    /// <summary>
    /// Link object between the hitch and a link-attached trailer. A non-null value is what
    /// TrailerAttachesByLink reports.
    /// </summary>
    private GameObject currentTrailerLink;
    private Transform trailerLinkAttachmentTransform;

    protected IVehicleAccessible currentParkingObject;
    /// <summary>
    /// The structure the current step depends on. SetCurrentCheckPoint and SetCurrentParkingObject
    /// set it, and FollowPath compares it with the blocking vehicle's to decide on overriding
    /// occupancy.
    /// </summary>
    protected PlaceableObject dependencyObject;
    protected bool dependencyCheckResult;
    protected InteractionDependencyValidationData tempInteractionDependencyValidationData;
    /// <summary>
    /// Takes a setter for the dependency, an int and a tag string. Every coroutine below returns at
    /// once when it answers true.
    /// </summary>
    protected Func<Action, int, string, bool> dependencyObjectCheckFunc;
    /// <summary>
    /// Queried right after a GoToPosition. A true answer is handled as a failed trip.
    /// </summary>
    protected Func<bool> failedPathCheckFunc;

    /// <summary>
    /// ID of the vehicle found ahead by AdjustTopSpeedToVehiclesInFront. A new ID triggers a fresh
    /// lookup of vehicleInFront.
    /// </summary>
    private string vehicleInFrontReferenceID;
    /// <summary>
    /// Cached vehicle ahead. The bypass search in FollowPath also writes this field while walking
    /// the chain of blocking vehicles.
    /// </summary>
    private VehicleController vehicleInFront;

    public bool shouldDecelerate;
    public bool isDecelerating;

    /// <summary>
    /// Whether the vehicle stands on a floor tile. UpdateSpriteMaterials compares it with
    /// isInsideReference, so materials only change when the value flips.
    /// </summary>
    public bool isInside;
    public bool isInsideReference;
    private Vector3 tempTargetAngle;
    protected TimeSpan tempTimeSpan;

    protected bool isPatrolling;
    /// <summary>
    /// One wait of 5 to 10 seconds picked per vehicle in Initialize. It is the poll interval of
    /// UpdateVehicleLights, so different vehicles check their lights at different rates.
    /// </summary>
    protected WaitForSeconds randomMediumWait;
    public List<string> log;
    protected bool destroyImminent;

    /// <summary>
    /// Exit tunnels whose trip failed. They are excluded from the next tunnel search, and the list
    /// is cleared when no tunnel is left or a service job ends through the exit.
    /// </summary>
    private List<WorldEntranceTunnel> unreachableWorldEntranceTunnels = new List<WorldEntranceTunnel>();

    /* Economy */
    public virtual float OperatingCost { get { return Singleton<EconomyController>.Instance.GetVehicleOperationCost(vehicleModel.vehicleType, vehicleModel.vehicleSubType, vehicleModel.variationIndex); } }
    /// <summary>
    /// A link object exists only for trailers that attach by link, see SpawnLink.
    /// </summary>
    private bool TrailerAttachesByLink { get { return currentTrailerLink != null; } }

    /// <summary>
    /// Created lazily from the model's referenceID and stored back on the model, so every later
    /// read returns the same instance.
    /// </summary>
    public Reference Reference
    {
        get
        {
            if (vehicleModel.reference == null)
            {
                vehicleModel.reference = new Reference(vehicleModel.referenceID);
            }
            return vehicleModel.reference;
        }
    }

    public string ReferenceID { get { return Reference.referenceID; } }
    public byte[] ReferenceBytes { get { return Reference.referenceBytes; } }
    public Enums.VehicleType VehicleType { get { return vehicleModel.vehicleType; } }
    public Enums.VehicleSubType VehicleSubType { get { return vehicleModel.vehicleSubType; } }

    /* Interfaces */
    /*IPosition*/
    public Vector3 Position { get { return Transform.position; } set { Transform.position = value; } }
    /*ITransform*/
    private Transform cachedTransform;
    private bool hasCachedTransform;

    /// <summary>
    /// Caches the component's transform on first use. If the object is already gone before that
    /// first call, it returns null and caches nothing.
    /// </summary>
    public virtual Transform Transform
    {
        get
        {
            if (!hasCachedTransform)
            {
                if (transform == null)
                {
                    return null;
                }
                else
                {
                    cachedTransform = transform;
                    hasCachedTransform = true;
                }
            }
            return cachedTransform;
        }
    }

    /*IFloorPosition*/
    public int Floor
    {
        get { return vehicleModel.floor; }
        set
        {
            if (value != vehicleModel.floor)
            {
                vehicleModel.floor = value;
                ShowHide(FloorManager.currentFloor);
            }
        }
    }

    /// <summary>
    /// Slot handle returned by FloorManager.Subscribe in Launch and handed back to UnSubscribe in
    /// RemoveSelf.
    /// </summary>
    public IndexWrapper floorManagerIndex;
    /// <summary>
    /// Lets the floor manager move this entry inside its array. The index is only taken when the
    /// array ID matches the one this vehicle was filed under.
    /// </summary>
    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
    }

    /// <summary>
    /// Packs the floor into z. Position (12.5, 4, 0) on floor 2 gives (12.5, 4, 2).
    /// </summary>
    public Vector3 FloorPosition { get { return new Vector3(Position.x, Position.y, Floor); } }

    /*IRotation*/
    public Quaternion Rotation { get { return Transform.rotation; } }

    /*IGameWorldClick*/
    public Enums.ObjectPoolType ObjectPoolType { get { return Enums.ObjectPoolType.Unspecified; } }
    public Vector2 ObjectAreaSize { get { return new Vector2(5, 5); } }
    public Vector3 WorldNotificationContainerDimensions { get { return new Vector3(1, 0.1f, 0.5f); } }

    /* INameable */
    public string ObjectName { get { return vehicleModel.vehicleName; } set{ vehicleModel.vehicleName = value; } }
    /// <summary>
    /// Only vehicles owned by the airport can be renamed.
    /// </summary>
    public bool IsNameable { get { return vehicleModel.isOwnedByAirport; } }

    /* IOperateable */
    public bool IsOperated { get { return vehicleModel.isOperated; } set { vehicleModel.isOperated = value; } }

    public bool IsServiceVehicle { get { return this is ServiceVehicleController; } }
    public bool ShouldEnableEffects { get { return IsOperated; } }
    /// <summary>
    /// Lights are on only while the engine runs, outside lights are due, and the vehicle is visible
    /// on the viewed floor.
    /// </summary>
    public bool ShouldEnableLights { get { return ShouldEnableEffects && Singleton<LightController>.Instance.OutsideLightsShouldBeTurnedOn && ShouldShowOnFloor(FloorManager.currentFloor); } }
    public virtual string CurrentStatus { get { return ""; } }

    /// <summary>
    /// Example: with a maximum of 20, writing 25 stores 20 and writing -3 stores 0. With a maximum
    /// of -1, writing 25 stores 25.
    /// </summary>
    public float CurrentQuantityLoadedGoods
    {
        get { return vehicleModel.currentQuantityLoadedGoods; }
        // Stored goods are clamped between zero and the model's maximum. A maximum of -1 only
        // keeps them at or above zero.
        set { vehicleModel.currentQuantityLoadedGoods = vehicleModel.maxQuantityLoadedGoods == -1 ? Mathf.Max(value, 0f) : Utils.Clamp(value, 0f, vehicleModel.maxQuantityLoadedGoods); }
    }

    public virtual string HauledGoodsTypeString { get { return ""; } }
    /// <summary>
    /// World positions of the two boundary markers, start first.
    /// </summary>
    public Vector2[] VehicleBoundary { get { return new Vector2[] { boundaryStart.position, boundaryEnd.position }; } }
    /// <summary>
    /// Built from the start marker's local x and the end marker's local y.
    /// </summary>
    public Vector2 VehicleBoundarySize { get { return new Vector2(boundaryStart.localPosition.x, boundaryEnd.localPosition.y); } }
    public virtual float ImageSize { get { return 100f; } }
    public virtual float MaxImageSize { get { return 15f; } }
    protected virtual MaterialOffsetData MaterialOffsetData { get { return default(MaterialOffsetData); } }

    /// <summary>
    /// Looks up child objects by name. Lights, Audio, Exhaust, Boundary/StartPos, Boundary/EndPos,
    /// TrailerHitch with its three points, and Sprite with Chassie, Windows and Shadow are all
    /// dereferenced, so each must exist. Doors, Operator and GoodsLoad may be missing.
    /// ResetCompanyLogo reads vehicleModel, so the model must already be assigned.
    /// </summary>
    public virtual void Initialize()
    {
        lightManager = Transform.Find("Lights").GetComponent<VehicleLightManager>();
        audioManager = Transform.Find("Audio").GetComponent<VehicleAudioManager>();

        if (Transform.Find("Doors") != null)
        {
            doorManager = Transform.Find("Doors").GetComponent<VehicleDoorManager>();
        }
        exhaust = Transform.Find("Exhaust").GetComponent<ParticleSystem>();
        shadows = Transform.GetComponentsInChildren<ShadowHandler>();

        // Prewarm makes the exhaust start as if already running instead of building up from
        // nothing.
        var main = exhaust.main;
        main.prewarm = true;

        // TurnPosition and FrontPosition fall back to a new empty child at the vehicle origin, so
        // later code can always read them.
        turnPosition = Transform.Find("TurnPosition");
        if (turnPosition == null)
        {
            turnPosition = Instantiate(new GameObject(), Transform).transform;
        }
        frontPosition = Transform.Find("FrontPosition");
        if (frontPosition == null)
        {
            frontPosition = Instantiate(new GameObject(), Transform).transform;
        }
        boundaryStart = this.transform.Find("Boundary/StartPos").transform;
        boundaryEnd = this.transform.Find("Boundary/EndPos").transform;

        trailerHitchTransform = Transform.Find("TrailerHitch");
        trailerAttachmentPoint = trailerHitchTransform.Find("TrailerAttachmentPoint");
        trailerRotationPoint = trailerHitchTransform.Find("TrailerRotationPoint");
        trailerResetPoint = trailerHitchTransform.Find("TrailerResetPoint");
        
        spriteTransform = Transform.Find("Sprite");
        chassieSprite = spriteTransform.Find("Chassie").GetComponent<SpriteRenderer>();
        windowsSprite = spriteTransform.Find("Windows").GetComponent<SpriteRenderer>();
        shadowSprite = spriteTransform.Find("Shadow").GetComponent<SpriteRenderer>();
        operatorSprite = spriteTransform.Find("Operator")?.GetComponent<SpriteRenderer>();
        goodsLoadSprite = spriteTransform.Find("GoodsLoad")?.GetComponent<SpriteRenderer>();

        // Clears any logo, hides the driver until Launch, then fills allSprites, which SetMaterial
        // and ToggleVehicleSprites walk.
        ResetCompanyLogo();
        ToggleDriver(false);
        UpdateSpritesInObject();

        // Fresh containers for node occupancy and failed checkpoints; later code writes to them
        // without creating them.
        currentNodes = new Queue<Nodes.RoadNode>();
        failedCheckPointsList = new List<string>();

        randomMediumWait = new WaitForSeconds(Utils.RandomRangeF(5, 10));
        tempInteractionDependencyValidationData = new InteractionDependencyValidationData();
    }

    /// <summary>
    /// Brings an initialized vehicle into the world. It activates the object and persists the
    /// model, checks its position, and starts the engine or shuts it down silently. It then either
    /// parks or shows doors and driver, applies variation, materials, colour, operator and shadows,
    /// adds the default trailer, and subscribes to floor visibility.
    /// </summary>
    public virtual void Launch()
    {
        gameObject.SetActive(true);
        vehicleModel.shouldSerialize = true;
        // Position keeps z at 0 because the floor is carried separately in vehicleModel.floor.
        Transform.position = new Vector3(Transform.position.x, Transform.position.y, 0);

        /* Verify its actual position */
        if (vehicleModel.isAtAirport && !GridManager.IsValidGridPosition(FloorPosition))
        {
            VerifyPosition();
        }

        // Both calls suppress audio, so a launch is silent.
        if (IsOperated) { Startup(false, true); }
        else
        {
            ShutDown(true);
        }
        
        if (vehicleModel.isParked) 
        { 
            // A saved parked vehicle re-registers with its parking object through ParkSelf instead
            // of being made clickable here.
            ParkSelf(); 
        }
        else
        {
            SetVehicleAnimationState();
            ToggleDriver(true);

            Singleton<SelectionController>.Instance.AddClickableObjectToList(this);
        } 

        SetVehicleVariation();
        UpdateSpriteMaterials();
        SetColor();
        SetOperatorSprite();
        EnableDisableVehicleShadows(true);

        /* Trailers */
        if (!vehicleModel.spawnFromSerializer || !vehicleModel.HasAttachedTrailer) 
        { 
            if (shouldAttachTrailer) { AttachTrailer(compatibleTrailerType, 1); }
        }

        floorManagerIndex = FloorManager.Subscribe(this, true);

        // AttachTrailer may already have set the node count. The zero check only fills in the base
        // count when nothing set it.
        if(currentNbrOfNodeToOccupy == 0)
        {
            ResetNbrOfNodesToOccupy();
        }
    }

    /// <summary>
    /// Full teardown. The trailer chain and link go first, then all coroutines stop, the floor
    /// subscription is dropped and the vehicle goes back to TrafficController. Later calls only
    /// keep isRemoved true.
    /// </summary>
    void RemoveSelf()
    {
        if (!isRemoved)
        {
            if (vehicleModel.HasAttachedTrailer)
            {
                SetCurrentAttachedTrailer();
                if (currentAttachedTrailer != null)
                {
                    currentAttachedTrailer.RemoveSelf();
                    Destroy(currentTrailerLink?.gameObject);
                }
            }
            StopAllCoroutines();
            FloorManager.UnSubscribe(floorManagerIndex);
            
            Singleton<TrafficController>.Instance.ReturnVehicle(this);
        }
        isRemoved = true;
    }

    /// <summary>
    /// Typed access to the model. A missing or mismatched model is logged but the cast result is
    /// still returned, which is null on mismatch.
    /// </summary>
    public T GetModel<T>() where T : VehicleModel
    {
        if (vehicleModel == null)
        {
            Debug.LogError("Model for " + gameObject.name + " has not been initialized!");
        }
        else if (vehicleModel as T == null)
        {
            Debug.LogError("An incorrect type (" + typeof(T) + " for " + gameObject.name + " was entered!");
        }
        return vehicleModel as T;
    }

    /* Serializing */
    public virtual void RestoreVehicleFromSerialization(VehicleModel vehicleModel)
    {
        this.vehicleModel = vehicleModel;
        Transform.position = vehicleModel.position;
        Transform.rotation = vehicleModel.rotation;
    }

    public virtual void SetVehicleForSerialization()
    {
        // Marks the model as coming from a save. SetVehicleVariation, SetColor and Launch then
        // keep stored values instead of randomizing or attaching a new trailer.
        vehicleModel.spawnFromSerializer = true;
        vehicleModel.position = Transform.position;
        vehicleModel.rotation = Transform.rotation;
    }

    /// <summary>
    /// Unity's overloaded equality makes a destroyed component compare equal to null, so this
    /// reports whether the object is still alive.
    /// </summary>
    public bool DoesGameObjectExist()
    {
        return this != null;
    }

    /// <summary>
    /// The click area is centred on the midpoint of the boundary markers and sized by their local
    /// difference. Markers at local (-1, -0.5) and (1, 0.5) give a 2 by 1 area, rotated by the
    /// vehicle's z angle.
    /// </summary>
    public GameWorldClickData GetGameWorldClickData()
    {
        float size_X = boundaryEnd.localPosition.x - boundaryStart.localPosition.x;
        float size_Y = boundaryEnd.localPosition.y - boundaryStart.localPosition.y;

        return new GameWorldClickData(new Vector2((boundaryEnd.position.x + boundaryStart.position.x) / 2, (boundaryEnd.position.y + boundaryStart.position.y) / 2), new Vector2[] { new Vector2(size_X, size_Y) }, Vector2.zero, Transform.eulerAngles.z, true);
    }
    /// <summary>
    /// A vehicle can only be clicked while it is visible on the viewed floor.
    /// </summary>
    public bool CanClickOn(Enums.MouseClick mouseClick)
    {
        return ShouldShowOnFloor(FloorManager.currentFloor);
    }

    /// <summary>
    /// One cached yield object reused by every physics-step loop.
    /// </summary>
    protected WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();
    /// <summary>
    /// Shared entry for all driving. The target is checked unless the vehicle is leaving the
    /// airport; a zero vector counts as no target. The method then records start and target, with
    /// the floor put into z when useFloor is set, and starts the engine silently. Finally it waits
    /// for either the path follower or the straight-line mover.
    /// </summary>
    protected IEnumerator GoToPosition(bool usePath, Vector3 targetPosition, bool useFloor = false, int floor = 0, float maxDistanceAllowed = 0.25f, bool isPatrolling = false, bool isLeavingAirport = false)
    {
        if (!isLeavingAirport)
        {
            if (targetPosition == default(Vector3) || !GridManager.IsValidGridPosition(targetPosition))
            {
                cancellationAction(true, "path issue (from " + FloorPosition + " to " + targetPosition + " )");
                yield break;
            }
        }

        this.startPosition = FloorPosition;
        if (useFloor)
        {
            this.targetPosition = new Vector3(targetPosition.x, targetPosition.y, floor);
        }
        else
        {
            this.targetPosition = targetPosition;
        }

        this.isPatrolling = isPatrolling;
        Startup(false, true);
        ShowHide(FloorManager.currentFloor);

        if (usePath)
        {
            yield return (StartCoroutine(GoToPositionPath()));
        }
        else
        {
            yield return (StartCoroutine(GoToPositionDirect(maxDistanceAllowed)));
        }
    }

    /// <summary>
    /// Turn and stopping distances handed to SmoothPath for road paths. Point paths pass 0 for
    /// both.
    /// </summary>
    readonly float turnDst = 1;
    readonly float stoppingDst = 1;

    /* Moving towards position */
    private IEnumerator GoToPositionDirect(float maxDistanceAllowed)
    {
        Transform distanceCheckingTransform = Transform;
        if (checkDistanceWithFrontPosition)
        {
            distanceCheckingTransform = frontPosition;
        }

        float accelerationCounter = 0;
        float targetSpeed = vehicleModel.topSpeed * 0.75f;

        while (true)
        {
            float distanceToTarget = Utils.GetDistance(distanceCheckingTransform.position, targetPosition);

            if (distanceToTarget <= maxDistanceAllowed)
            {
                break;
            }

            if(currentSpeed < targetSpeed)
            {
                currentSpeed = Mathf.Lerp(currentSpeed, targetSpeed, (accelerationCounter += 0.01f) / targetSpeed);
            }

            MovementManager.Move(Transform, targetPosition, currentSpeed);

            // Steering stops in the last 0.25 units, so the heading does not swing around the
            // target point.
            if (distanceToTarget > 0.25f)
            {
                MovementManager.RotateTowards(Transform, targetPosition, currentSpeed * 1.5f);
            }

            // Dragging the trailer every step keeps it behind the hitch during the move.
            UpdateAttachedTrailerPositioning();

            yield return waitForFixedUpdate;
        }
    }

    /// <summary>
    /// Requests a road path, waits a frame at a time for the callback, then runs FollowPath in node
    /// mode. A failed search waits three seconds before cancelling. A path without look points ends
    /// quietly.
    /// </summary>
    private IEnumerator GoToPositionPath()
    {
        PerformPathRequest(targetPosition);

        while (!pathValidated)
        {
            yield return null;
        }

        if (!pathFound)
        {
            yield return Utils.threeSecondWait;
            cancellationAction(true, "path issue (from " + FloorPosition + " to " + targetPosition + " )");
            yield break;
        }

        AttemptRemoveWorldNotification();

        if (vehiclePathSmooth.lookPoints == null || vehiclePathSmooth.lookPoints.Length <= 0)
        {
            yield break;
        }

        StopCoroutine("FollowPath");
        yield return (StartCoroutine(FollowPath(true)));
    }

    /// <summary>
    /// Both flags are cleared before the request, so pollers block until OnPathFound answers, even
    /// if the answer comes back during this call.
    /// </summary>
    private void PerformPathRequest(Vector3 targetPosition)
    {
        pathFound = false;
        pathValidated = false;

        Singleton<PathRequestManagerVehicle>.Instance.RequestPath(FloorPosition, targetPosition, vehicleModel.roadType, vehicleModel.vehicleType, vehicleModel.vehicleSubType, OnPathFound, true);
    }

    /// <summary>
    /// Counts consecutive failed path callbacks. At 10, VerifyPosition sends the vehicle to a
    /// tunnel and resets the counter.
    /// </summary>
    private int pathFailedCounter;

    /// <summary>
    /// Path callback. The this-null check skips setup for a vehicle destroyed while waiting. On
    /// success it builds the smoothed path from the current position, sets the first waypoint and
    /// final target from the nodes, and occupies the first node when the second is free.
    /// pathValidated is set last, after the path data is in place, because pollers resume as soon
    /// as they see it.
    /// </summary>
    public void OnPathFound(Nodes.RoadNode[] newPath, bool pathSuccessful)
    {
        if (this != null && pathSuccessful)
        {
            pathFound = pathSuccessful;
            vehiclePathSmooth = new SmoothPath<Nodes.RoadNode>(newPath, Position, turnDst, stoppingDst);

            targetIndex = 0;
            if (vehiclePathSmooth.nodes.Length > 1)
            {
                currentWaypoint = vehiclePathSmooth.nodes[0].worldPosition;
                targetPosition = vehiclePathSmooth.nodes[vehiclePathSmooth.nodes.Length - 1].worldPosition;

                if (!vehiclePathSmooth.nodes[targetIndex + 1].IsOccupied(vehicleModel.referenceID, false))
                {
                    CycleNodes(targetIndex);
                }
            }

            pathFailedCounter = 0;
        }
        else
        {
            pathFailedCounter++;
        }

        if(pathFailedCounter >= 10)
        {
            VerifyPosition();
        }

        pathValidated = true;
    }

    /// <summary>
    /// Passed to IsOccupied for the next node. FollowPath decides it once per blockage and turns it
    /// off again after the road clears.
    /// </summary>
    public bool isAllowedToOverrideNodeOccupancy;

    /// <summary>
    /// Physics-step path follower used by both road paths and point paths. Each tick it checks the
    /// exit conditions, advances at crossed turn boundaries, decides whether to brake for a turn,
    /// tests the road and the vehicle ahead, sets speed, moves along local right, steers to the
    /// current look point and drags the trailer. Only node mode occupies nodes and re-routes.
    /// </summary>
    private IEnumerator FollowPath(bool followingNodeBasedPath)
    {
        ToggleDriver(true);
        
        float accelerationCounter = 0;
        float breakValueReference = 0;
        float distanceToTarget = 0;
        float breakForceValue = 0;

        int hornCounter = 0;

        VehicleModel cachedVehicleModel = vehicleModel;

        if (!followingNodeBasedPath)
        {
            // Point paths start at a fixed speed, 3 when reversing and 7.5 otherwise, and clear
            // leftover braking and disruption flags.
            currentSpeed =  (vehicleModel.isReversing ? 3 : 7.5f);
            targetSpeed = currentSpeed;
            isDecelerating = false;
            shouldDecelerate = false;
            pathDisruptedByVehicle = false;
            pathDisruptedByRoad = false;
        }
        else
        {
            // Patrolling vehicles cruise at half of top speed.
            targetSpeed = (isPatrolling ? cachedVehicleModel.topSpeed * 0.5f : cachedVehicleModel.topSpeed);
        }
        originalTargetSpeed = targetSpeed;
        // Example: a top speed of 12 gives a turn speed of 3.96.
        turnSpeed = targetSpeed * 0.33f;
        targetIndex = 0;

        if (vehiclePathSmooth.lookPoints.Length == 0)
        {
            yield break;
        }

        currentWaypoint = vehiclePathSmooth.lookPoints[targetIndex];
        targetPosition = vehiclePathSmooth.lookPoints[vehiclePathSmooth.lookPoints.Length - 1];
        isFollowingNodeBasedPath = followingNodeBasedPath;

        // Drops a stale trailer ID when no trailer can be found for it.
        if (cachedVehicleModel.HasAttachedTrailer)
        {
            VerifyCurrentTrailerAttachment();            
        }

        if (followingNodeBasedPath)
        {
            CycleNodes(targetIndex);
        }

        Transform distanceCheckingTransform = Transform;
        Transform turningCheckingTransform = turnPosition;
        if (checkDistanceWithFrontPosition)
        {
            distanceCheckingTransform = frontPosition;
            turningCheckingTransform = frontPosition;
        }

        // Each run starts with a zero bypass count and a fresh small random threshold from
        // RandomRangeI(0, 3), and may override occupancy at first.
        bypassAttemptCounter = 0;
        bypassAttemptThereshold = Utils.RandomRangeI(0, 3);
        isAllowedToOverrideNodeOccupancy = true;

        while (true)
        {
            Vector2 currentPosition = distanceCheckingTransform.position;
            // The loop ends when the model no longer marks the vehicle as occupied, or when a
            // forced stop was requested. The flag is cleared so a later follower is not cut short.
            if (!vehicleModel.isOccupied || forceBreakFollowPath)
            {
                forceBreakFollowPath = false;
                yield break;
            }

            if(vehiclePathSmooth.turnBoundaries.Length > targetIndex)
            {
                if (vehiclePathSmooth.turnBoundaries[targetIndex].HasCrossedLine(turningCheckingTransform.position))
                {
                    // Cancellation is only taken at a boundary on a road path, so a new task
                    // interrupts between segments.
                    if (shouldCancelCurrentActivity && followingNodeBasedPath)
                    {
                        cancellationAction?.Invoke(false, "new task assigned");
                        yield break;
                    }

                    if (nextNode != null)
                    {
                        nextNode.NodeUsage--;
                    }

                    // Reaching the finish index ends the follow. While time is being advanced the
                    // vehicle is snapped to the target.
                    if (targetIndex == vehiclePathSmooth.finishLineIndex)
                    {
                        shouldDecelerate = false;
                        isDecelerating = false;
                        if (Singleton<TimeController>.Instance.isAdvancingTime)
                        {
                            Transform.position = targetPosition;
                        }
                        yield break;
                    }

                    if (targetIndex < vehiclePathSmooth.turnBoundaries.Length)
                    {
                        vehiclePathSmooth.turnBoundaries[targetIndex].Passed();
                    }
                    // Example: with 5 boundaries, index 4 plus one is clamped back to 4, so the
                    // last boundary stays current until the finish index stops the loop.
                    targetIndex++;
                    targetIndex = Utils.Clamp(targetIndex, 0, vehiclePathSmooth.turnBoundaries.Length - 1);

                    // Moving to the next node shifts the occupied window and adapts cruise speed
                    // to any vehicle ahead.
                    if (followingNodeBasedPath)
                    {
                        CycleNodes(targetIndex);
                        AdjustTopSpeedToVehiclesInFront();
                    }

                    currentWaypoint = vehiclePathSmooth.lookPoints[targetIndex];

					// The floor follows the node being driven to, which updates visibility through
					// the Floor setter.
					if(vehiclePathSmooth.nodes != null)
					{
						Floor = vehiclePathSmooth.nodes[targetIndex].Floor;
					}

                    UpdateSpriteMaterials();
                }
            }
            else if (vehiclePathSmooth.turnBoundaries.Length <= targetIndex)
            {
                yield break;
            }
            distanceToTarget = Utils.GetDistance(currentWaypoint, currentPosition);

            // A turn is expected when the next look point leaves the current line. Heading north,
            // waypoint (10, 5) followed by (14, 5) changes x, so the vehicle brakes. Followed by
            // (10, 9) it keeps going straight. The first and last indices are skipped.
            shouldDecelerate = false;
            if (targetIndex < vehiclePathSmooth.lookPoints.Length - 1 && targetIndex != 0)
            {
                if(cachedVehicleModel.direction == Enums.Direction.N || cachedVehicleModel.direction == Enums.Direction.S)
                {
                    if (!Mathf.Approximately(currentWaypoint.x, vehiclePathSmooth.lookPoints[Utils.Clamp(targetIndex + 1, 0, vehiclePathSmooth.lookPoints.Length)].x))
                    {
                        shouldDecelerate = true;
                    }
                }
                else if(cachedVehicleModel.direction == Enums.Direction.W || cachedVehicleModel.direction == Enums.Direction.E)
                {
                    if (!Mathf.Approximately(currentWaypoint.y, vehiclePathSmooth.lookPoints[Utils.Clamp(targetIndex + 1, 0, vehiclePathSmooth.lookPoints.Length)].y))
                    {
                        shouldDecelerate = true;
                    }
                }
            }

            if (!vehicleModel.isOccupied)
            {
                yield break;
            }

            // On road paths the last two look points always brake, so the vehicle slows into its
            // target.
            if(isFollowingNodeBasedPath && targetIndex >= vehiclePathSmooth.lookPoints.Length - 2)
            {
                shouldDecelerate = true;
            }

            // Blocked by another vehicle. On the first blocked tick, overriding is allowed when no
            // blocking vehicle or dependency is found, or the blocker serves another object, has
            // no next node, or is waiting on a node held by this vehicle.
            if (followingNodeBasedPath)
            {
                if (nextNode != null && nextNode.IsOccupied(cachedVehicleModel.referenceID, isAllowedToOverrideNodeOccupancy))
                {
                    if (!pathDisruptedByVehicle)
                    {
                        VehicleController vehicleInFront = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(nextNode.GetOccupantReferenceID());
                        PlaceableObject vehicleInFrontPobj = vehicleInFront?.dependencyObject;
                        if (vehicleInFront == null || vehicleInFrontPobj == null)
                        {
                            isAllowedToOverrideNodeOccupancy = true;
                        }
                        else
                        {
                            isAllowedToOverrideNodeOccupancy = vehicleInFrontPobj != dependencyObject || vehicleInFront.nextNode == null || vehicleInFront.nextNode.GetOccupantReferenceID().Equals(ReferenceID);
                        }
                    }

                    pathDisruptedByVehicle = true; 
                    
                    // After more than 60 blocked ticks, each tick has a ChanceOccured(0.01f)
                    // chance to sound the horn, and a sounded horn restarts the count.
                    if(++hornCounter > 60 && Utils.ChanceOccured(0.01f))
                    {
                        hornCounter = 0;
                        audioManager.PlayHornSound();
                    }
                }
                else
                {
                    // Once the road ahead clears, overriding is switched off for the rest of the
                    // follow.
                    if(pathDisruptedByVehicle == true)
                    {
                        isAllowedToOverrideNodeOccupancy = false;
                    }
                    pathDisruptedByVehicle = false;
                }

                if(vehiclePathSmooth == null || vehiclePathSmooth.nodes == null || cachedVehicleModel == null)
                {
                    cancellationAction?.Invoke(true, "exception issue");
                    yield break;
                }

                // Checks the window of nodes the vehicle will hold for a null entry, which marks a
                // missing stretch of road. Example: holding 3 nodes at index 2 of 10 checks nodes
                // 2, 3 and 4. Near the path end the check is skipped and the road counts as clear.
                if (targetIndex < vehiclePathSmooth.nodes.Length  - currentNbrOfNodeToOccupy)
                {
                    for(int i = 0; i < currentNbrOfNodeToOccupy; i++)
                    {
                        if(vehiclePathSmooth.nodes[Utils.Clamp(targetIndex + i, 0, vehiclePathSmooth.nodes.Length)] == null)
                        {
                            pathDisruptedByRoad = true;
                            break;
                        }
                        pathDisruptedByRoad = false;
                    }
                }
                else
                {
                    pathDisruptedByRoad = false;
                }
            }

            // Turn braking pulls speed toward 5 with a time-scaled force. Example: speed 10, force
            // 0.25, distance 2 gives factor 0.2, so 5 + (9.75 - 5) × 0.2 = 5.95. Lerp clamps the
            // factor, so far from the turn the speed only drops by the force.
            if (!pathDisruptedByVehicle && !pathDisruptedByVehicle && shouldDecelerate)
            {
                isDecelerating = true;
                accelerationCounter = 0;
                breakValueReference = 5;
                switch (Singleton<TimeController>.Instance.GetCurrentTimeState())
                {
                    case Enums.TimeState.Normal:
                        breakForceValue = 0.25f;
                        break;
                    case Enums.TimeState.Double:
                        breakForceValue = 1;
                        break;
                    case Enums.TimeState.Triple:
                        breakForceValue = 1.75f;
                        break;
                }
                currentSpeed = Mathf.Lerp(breakValueReference, currentSpeed - breakForceValue, distanceToTarget / currentSpeed);

                if (currentSpeed < turnSpeed) { currentSpeed = turnSpeed; }
            }

            // Disruption braking aims at 0 for a road gap or at cruise speed for a vehicle,
            // measured against the next node. Example for a gap: speed 6, force 0.5, distance 1.5
            // gives 5.5 × 0.25 = 1.375. The next tick, with factor 1, gives 0.875, which drops
            // below 1 and stops the vehicle.
            if (pathDisruptedByRoad || pathDisruptedByVehicle)
            {
                isDecelerating = true;
                accelerationCounter = 0;

                if (pathDisruptedByRoad)
                {
                    breakValueReference = 0;
                }
                else if (pathDisruptedByVehicle)
                {
                    breakValueReference = targetSpeed;
                }

                distanceToTarget = Utils.GetDistance(nextNode.worldPosition, currentPosition);

                switch (Singleton<TimeController>.Instance.GetCurrentTimeState())
                {
                    case Enums.TimeState.Normal:
                        breakForceValue = 0.5f;
                        break;
                    case Enums.TimeState.Double:
                        breakForceValue = 1.25f;
                        break;
                    case Enums.TimeState.Triple:
                        breakForceValue = 2;
                        break;
                }
                currentSpeed = Mathf.Lerp(breakValueReference, currentSpeed - breakForceValue, distanceToTarget / currentSpeed);

                if (currentSpeed < 1)
                {
                    currentSpeed = 0;
                    if (!isStandingStill)
                    {
                        isStandingStill = true;
                        timeStartedStandingStill = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
                    }
                }

                // After 2.5 game minutes at a standstill the timer restarts and a recovery is
                // tried: a fresh path for a road gap, or a bypass for a vehicle.
                if(followingNodeBasedPath && isStandingStill && (pathDisruptedByRoad || pathDisruptedByVehicle))
                {
                    if ((timeStartedStandingStill - Singleton<TimeController>.Instance.GetCurrentContinuousTime()).TotalMinutes <= -2.5)
                    {
                        timeStartedStandingStill = Singleton<TimeController>.Instance.GetCurrentContinuousTime();

                        if (pathDisruptedByRoad)
                        {
                            PerformPathRequest(targetPosition);
                        }
                        else if (pathDisruptedByVehicle)
                        {
                            // Each elapsed 2.5-minute period adds one attempt. The continue
                            // re-runs the loop at once, and the reset timer keeps it from counting
                            // twice.
                            if (bypassAttemptCounter > bypassAttemptThereshold)
                            {
                                bypassAttemptCounter = 0;

                                // Walks the chain of vehicles ahead through their next-node
                                // occupants, moving to each one that follows a road path to a
                                // different target and has less path left than this vehicle. It
                                // yields a frame per step. If the chosen blocker has less path
                                // left, a route around it is tried.
                                if (!nextNode.isOccupiedByPasser)
                                {
                                    vehicleInFront = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(nextNode.GetOccupantReferenceID());

                                    if (vehicleInFront != null)
                                    {
                                        VehicleController nextVehicleInFront = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(vehicleInFront.nextNode?.GetOccupantReferenceID());
                                        while (nextVehicleInFront != null)
                                        {
                                            nextVehicleInFront = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(nextVehicleInFront?.nextNode?.GetOccupantReferenceID());
                                            if (nextVehicleInFront != null && nextVehicleInFront != this)
                                            {
                                                if (vehicleInFront != nextVehicleInFront && nextVehicleInFront.isFollowingNodeBasedPath && targetPosition != nextVehicleInFront.targetPosition)
                                                {
                                                    if (GetCurrentPathDistance() > nextVehicleInFront.GetCurrentPathDistance())
                                                    {
                                                        vehicleInFront = nextVehicleInFront;
                                                        yield return null;
                                                        continue;
                                                    }
                                                }
                                            }
                                            break;
                                        }

                                        if (vehicleInFront != null && vehicleInFront.isFollowingNodeBasedPath && targetPosition != vehicleInFront.targetPosition)
                                        {
                                            if (GetCurrentPathDistance() > vehicleInFront.GetCurrentPathDistance())
                                            {
                                                AttemptFindPathAvoidingBlockingVehicle();
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                bypassAttemptCounter++;
                                continue;
                            }
                        }

                        // Waits for any path answer started above; when no request was made the
                        // flag is already set. A missing path cancels the activity.
                        while (!pathValidated)
                        {
                            yield return Utils.veryShortWait;
                        }

                        if (!pathFound)
                        {
                            cancellationAction(true, "path issue");
                            yield break;
                        }
                        continue;
                    }
                }
            }
            else if (!shouldDecelerate && !pathDisruptedByRoad && !pathDisruptedByVehicle)
            {
                // Acceleration only happens below target speed, so a speed above a lowered target
                // is held and not reduced here.
                if (currentSpeed < targetSpeed)
                {
                    bypassAttemptCounter = 0;
                    isDecelerating = false;
                    isStandingStill = false;
                    currentSpeed = Mathf.Lerp(currentSpeed, targetSpeed, (accelerationCounter += 0.01f) / targetSpeed);
                }
            }

            // The vehicle drives along its local right axis, which is the facing
            // TogglePutInReverse flips.
            MovementManager.TranslateDirection(transform, Vector2.right, currentSpeed);

            // Steering needs some speed and stops in the last 0.25 units, so a stopped vehicle
            // does not spin in place.
            if (currentSpeed > 0.1f && distanceToTarget > 0.25f)
            {
                MovementManager.RotateTowards(transform, vehiclePathSmooth.lookPoints[targetIndex], currentSpeed * 0.75f);
            }

            UpdateAttachedTrailerPositioning();

            yield return waitForFixedUpdate;
        }
    }

    /// <summary>
    /// Drops the path; the next follow needs a new one.
    /// </summary>
    protected void ResetPath()
    {
        vehiclePathSmooth = null;
        targetIndex = 0;
    }

    /* Occupying and cycling through nodes */
    private void CycleNodes(int targetIndex)
    {
        if (vehiclePathSmooth.nodes == null)
        {
            return;
        }
        currentNodes.Enqueue(vehiclePathSmooth.nodes[targetIndex]);
        
        vehiclePathSmooth.nodes[targetIndex].Occupy(vehicleModel.referenceID, false);

        if (currentNodes.Count > currentNbrOfNodeToOccupy)
        {
            currentNodes.Dequeue().Unoccupy(vehicleModel.referenceID);
        }

        if (targetIndex < vehiclePathSmooth.nodes.Length - 1)
        {
            nextNode = vehiclePathSmooth.nodes[targetIndex + 1];
        }
        else
        {
            nextNode = vehiclePathSmooth.nodes[targetIndex];
        }

        if(nextNode != null)
        {
            nextNode.Interact(isPatrolling);
        }
    }

    /// <summary>
    /// The count is read once because each Dequeue shrinks the queue.
    /// </summary>
    public void ReleaseAllNodes()
    {
        int count = currentNodes.Count;
        for (int i = 0; i < count; i++)
        {
            currentNodes.Dequeue().Unoccupy(vehicleModel.referenceID);
        }
    }

    /// <summary>
    /// Looks at up to three nodes from the current index for another occupant and, when found,
    /// matches cruise speed to it. Example: a vehicle ahead at 4 while target is 10 lowers target
    /// to 4. One nearly stopped at 0.3 leaves target unchanged, and node blocking handles the
    /// braking. No vehicle ahead restores originalTargetSpeed.
    /// </summary>
    public void AdjustTopSpeedToVehiclesInFront()
    {
        bool recordedVehicleInFront = false;
        string tempResult = "";
        if (vehiclePathSmooth == null || vehiclePathSmooth.nodes == null)
        {
            return;
        }
        for (int i = 0; i < 3; i++)
        {
            int nodeCheckIndex = targetIndex + i;
            if(nodeCheckIndex > vehiclePathSmooth.nodes.Length -1)
            {
                break;
            }

            tempResult = vehiclePathSmooth.nodes[nodeCheckIndex]?.GetOccupantReferenceID() ?? "";
            if (vehiclePathSmooth.nodes[nodeCheckIndex] != null && !tempResult.Equals("") && !tempResult.Equals(ReferenceID))
            {
				recordedVehicleInFront = true;
                
                // Only a newly seen ID causes a lookup. A known ID keeps the cached vehicle and
                // scanning goes on.
                if (!tempResult.Equals(vehicleInFrontReferenceID))
                {
                    vehicleInFrontReferenceID = tempResult;
                    vehicleInFront = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(vehicleInFrontReferenceID);

                    if (vehicleInFront != null)
                    {
						break;
                    }
					else
					{
						recordedVehicleInFront = false;
					}
                }
            }
        }

        if (!recordedVehicleInFront || vehicleInFront == null)
        {
            vehicleInFrontReferenceID = "";
            vehicleInFront = null;
            targetSpeed = originalTargetSpeed;
            return;
        }

        if(vehicleInFront != null)
        {
            float vehicleInFrontSpeed = vehicleInFront.currentSpeed;

            if (vehicleInFrontSpeed > 0.5f && !Mathf.Approximately(targetSpeed, vehicleInFrontSpeed))
            {
                targetSpeed = vehicleInFrontSpeed;
            }
        }
    }

    /* Shortcuts */
    protected IEnumerator MoveThroughDirectPath(VehicleNonNodePath vehicleNonNodePath, Enums.PathDirection direction = Enums.PathDirection.Forward, bool startInReverse = false, bool refinePath = false)
    {
        if (vehicleNonNodePath == null || (vehicleNonNodePath.path == null && vehicleNonNodePath.vectorPath == null))
        {
            yield break;
        }

        var pathToPassThrough = vehicleNonNodePath.path != null ? Utils.ConvertTransformToVectorList(vehicleNonNodePath.path) : vehicleNonNodePath.vectorPath;

        for (int i = 0; i < pathToPassThrough.Count; i++)
        {
            if (pathToPassThrough[i] == default(Vector2) || !GridManager.IsValidGridPosition(pathToPassThrough[i]))
            {
                yield break;
            }
        }

        if (direction == Enums.PathDirection.Backward)
        {
            pathToPassThrough.Reverse();
        }

        if (refinePath)
        {
            pathToPassThrough = Utils.RefinePath(pathToPassThrough, Position);
        }

        if (vehicleNonNodePath != null)
        {
            // A reverse index of -1 means a single forward run through every point.
            if (vehicleNonNodePath.toggleReverseIndex == -1)
            {
                vehiclePathSmooth = new SmoothPath<Nodes.RoadNode>(pathToPassThrough, Position, 0, 0);
                yield return (StartCoroutine(FollowPath(false)));
            }
            else
            {
                // The path is split around the reverse index. Example: 6 points with index 3 gives
                // a first leg of points 0 to 2 and a second leg of points 3 to 5, with a gear
                // change and a one-second pause between. Starting in reverse drives leg one
                // backward and leg two forward; otherwise the opposite. Either way the vehicle
                // ends facing forward.
                if (startInReverse)
                {
                    TogglePutInReverse();
                }
                vehiclePathSmooth = new SmoothPath<Nodes.RoadNode>(pathToPassThrough.GetRange(0, Mathf.Min(vehicleNonNodePath.toggleReverseIndex, pathToPassThrough.Count - 1)), FloorPosition, 0, 0);
                yield return (StartCoroutine(FollowPath(false)));

                TogglePutInReverse();
                yield return Utils.oneSecondWait;

                vehiclePathSmooth = new SmoothPath<Nodes.RoadNode>(pathToPassThrough.GetRange(Mathf.Clamp(vehicleNonNodePath.toggleReverseIndex, 0, pathToPassThrough.Count - 1), Mathf.Clamp(pathToPassThrough.Count - vehicleNonNodePath.toggleReverseIndex, 0, pathToPassThrough.Count - 1)), FloorPosition, 0, 0);
                yield return (StartCoroutine(FollowPath(false)));

                if (!startInReverse)
                {
                    TogglePutInReverse();
                }
            }
        }
        else
        {
            yield break;
        }
    }

    /// <summary>
    /// Follows a refined point path for a fixed time instead of to its end.
    /// </summary>
    public IEnumerator PassSlowlyThroughDirectPath(VehicleNonNodePath vehicleNonNodePath, float distanceToSecondsValue)
    {
        if (vehicleNonNodePath == null || (vehicleNonNodePath.path == null && vehicleNonNodePath.vectorPath == null))
        {
            yield break;
        }

        var pathToPassThrough = vehicleNonNodePath.path != null ? Utils.ConvertTransformToVectorList(vehicleNonNodePath.path) : vehicleNonNodePath.vectorPath;

        vehiclePathSmooth = new SmoothPath<Nodes.RoadNode>(Utils.RefinePath(pathToPassThrough, Position), Position, 0, 0);
        StartCoroutine(FollowSlowPassPath());
        // The drive is limited by time, not distance. After the given seconds a follow loop that
        // is still running is told to stop at its next tick, wherever the vehicle is.
        yield return new WaitForSeconds(distanceToSecondsValue);
        if (isFollowingSlowPassPath)
        {
            forceBreakFollowPath = true;
        }
    }

    /// <summary>
    /// True only while FollowSlowPassPath's follower is running, so the timed stop does not hit a
    /// follower that already ended.
    /// </summary>
    private bool isFollowingSlowPassPath;

    private IEnumerator FollowSlowPassPath()
    {
        isFollowingSlowPassPath = true;
        yield return (StartCoroutine(FollowPath(false)));
        isFollowingSlowPassPath = false;
    }

    /// <summary>
    /// Turns in place to a z angle truncated to whole degrees, so 92.7 becomes 92. It rotates with
    /// step 7 each physics step until Utils.AnglesAlign matches, then snaps exactly.
    /// </summary>
    protected IEnumerator PerformSingleRotation(Vector3 finalRotationVector)
    {
        tempTargetAngle = new Vector3(0, 0, (int)finalRotationVector.z);
        while (true)
        {
            MovementManager.CustomRotate(transform, tempTargetAngle, 7);
            if (Utils.AnglesAlign(tempTargetAngle.z, transform.eulerAngles.z))
            {
                transform.eulerAngles = tempTargetAngle;
                break;
            }
            yield return waitForFixedUpdate;
        }
    }

    /// <summary>
    /// Builds a detour from the nearest node onward. Free nodes before the first blocked node are
    /// dropped. Each blocked node is swapped for the nearest unoccupied node of the same road type
    /// and direction, and then free nodes are kept up to currentNbrOfNodeToOccupy. If a blocked
    /// node shows up after kept free nodes, the earlier kept ones are swapped as well. A node that
    /// cannot be swapped cancels the detour.
    /// </summary>
    private void AttemptFindPathAvoidingBlockingVehicle()
    {
        string referenceID = vehicleModel.referenceID;

        bool blockedFound = false;
        bool reencounteredSelf = false;
        int blockedNodesCounter = 0;

        List<Nodes.RoadNode> fullOccupiedNodes = vehiclePathSmooth.nodes.ToList();
        List<Nodes.RoadNode> newListToAttempt = new List<Nodes.RoadNode>();

        int nearestNodeIndex = GetNearestNodeIndex();
        int totalNodeCount = fullOccupiedNodes.Count;
        fullOccupiedNodes = fullOccupiedNodes.GetRange(nearestNodeIndex, totalNodeCount - nearestNodeIndex);
        List<Nodes.RoadNode> fullOccupiedNodesCopy = new List<Nodes.RoadNode>(fullOccupiedNodes);

        for (int i = 0; i < fullOccupiedNodes.Count; i++)
        {
            bool occupiedByVehicle = fullOccupiedNodes[i].IsOccupied(referenceID, false);

            if (!occupiedByVehicle && !blockedFound)
            {
                fullOccupiedNodesCopy.Remove(fullOccupiedNodes[i]);
                continue;
            }

            if (occupiedByVehicle)
            {
                if (reencounteredSelf && newListToAttempt.Count - blockedNodesCounter > 0)
                {
                    for (int j = newListToAttempt.Count - blockedNodesCounter; j < newListToAttempt.Count - 1; j++)
                    {
                        Nodes.RoadNode freeNode = Singleton<TrafficController>.Instance.GetNearestUnoccupiedRoadNode(newListToAttempt[j].worldPosition, vehicleModel.roadType, referenceID, vehicleModel.direction);
                        if (freeNode != null)
                        {
                            newListToAttempt[j] = freeNode;
                        }
                        else
                        {
                            newListToAttempt.Clear();
                            break;
                        }
                    }
                }

                Nodes.RoadNode selfInBetweenNode = Singleton<TrafficController>.Instance.GetNearestUnoccupiedRoadNode(fullOccupiedNodes[i].worldPosition, vehicleModel.roadType, referenceID, vehicleModel.direction);
                if (selfInBetweenNode != null)
                {
                    newListToAttempt.Add(selfInBetweenNode);
                    fullOccupiedNodesCopy.Remove(fullOccupiedNodes[i]);
                    blockedFound = true;
                }
                else
                {
                    newListToAttempt.Clear();
                    break;
                }
            }
            else if (!occupiedByVehicle && blockedFound)
            {
                reencounteredSelf = true;
                if (blockedNodesCounter >= currentNbrOfNodeToOccupy)
                {
                    break;
                }
                newListToAttempt.Add(fullOccupiedNodes[i]);
                fullOccupiedNodesCopy.Remove(fullOccupiedNodes[i]);
                blockedNodesCounter++;
            }
        }

        if (newListToAttempt.Count > 0)
        {
            for (int i = 0; i < newListToAttempt.Count; i++)
            {
                if (i >= (newListToAttempt.Count - 1) - blockedNodesCounter) break;
                newListToAttempt[i].Occupy(referenceID, true);
            }

            newListToAttempt.AddRange(fullOccupiedNodesCopy);
            OnPathFound(newListToAttempt.ToArray(), true);
        }
    }

    /// <summary>
    /// Remaining road length: distance to the nearest node plus every segment from it to the end.
    /// Example: nodes at (0,0), (0,2), (0,5) with the vehicle at (0,1.8) give 0.2 + 3 = 3.2.
    /// Without a path it returns 0.
    /// </summary>
    public float GetCurrentPathDistance()
    {
        float result = 0;
        float shortestDistance = float.MaxValue;
        int nearestNodeIndex = 0;
        if (vehiclePathSmooth != null)
        {
            for (int i = 0; i < vehiclePathSmooth.nodes.Length; i++)
            {
                float distance = Utils.GetDistance2D(Position, vehiclePathSmooth.nodes[i].worldPosition);
                if (distance < shortestDistance)
                {
                    shortestDistance = distance;
                    nearestNodeIndex = i;
                }
            }
            result += shortestDistance;

            Nodes.RoadNode prevNode = null;
            for (int i = nearestNodeIndex; i < vehiclePathSmooth.nodes.Length; i++)
            {
                Nodes.RoadNode currentNode = vehiclePathSmooth.nodes[i];
                if (prevNode != null)
                {
                    result += Utils.GetDistance2D(currentNode.worldPosition, prevNode.worldPosition);
                }
                prevNode = currentNode;
            }
        }
        return result;
    }

    /// <summary>
    /// Index of the path node closest to the vehicle, or 0 without a path.
    /// </summary>
    private int GetNearestNodeIndex()
    {
        float shortestDistance = float.MaxValue;
        int nearestNodeIndex = 0;
        if (vehiclePathSmooth != null)
        {
            for (int i = 0; i < vehiclePathSmooth.nodes.Length; i++)
            {
                float distance = Utils.GetDistance2D(Position, vehiclePathSmooth.nodes[i].worldPosition);
                if (distance < shortestDistance)
                {
                    shortestDistance = distance;
                    nearestNodeIndex = i;
                }
            }
        }
        return nearestNodeIndex;
    }

    /// <summary>
    /// Baggage carts add one node each and other trailers three. Example: base 2 with 2 ULD carts
    /// gives 8. AttachTrailer passes the count left after its own trailer, and ReattachTrailer
    /// passes 1.
    /// </summary>
    public void IncreaseNodesToOccupyByTrailerType(int nbrOfTrailers, Enums.TrailerType trailerType)
    {
        currentNbrOfNodeToOccupy = vehicleModel.nodesToOccupy + (trailerType == Enums.TrailerType.BaggageCart ? nbrOfTrailers : (nbrOfTrailers * 3));
    }

    public void ResetNbrOfNodesToOccupy()
    {
        currentNbrOfNodeToOccupy = vehicleModel.nodesToOccupy;
    }

    /* World tasks related pathing */
    int bypassAttemptCounter;
    int bypassAttemptThereshold;

    /// <summary>
    /// Leaves the world through a departure tunnel. It tries, in order, the remembered tunnel while
    /// it is built and usable, the tunnel tied to the origin transit structure, and any departure
    /// tunnel not marked unreachable. A non-service vehicle with no origin structure is removed
    /// right away when it is already near any exit point.
    /// </summary>
    protected IEnumerator MoveToWorldExit()
    {
        lightManager.EnableDisableWarningLights(false);
        lightManager.EnableDisableEmergencyLights(false);
        audioManager.StopSirenSound();

        WorldEntranceTunnel exitTunnel = null;

        if (!string.IsNullOrEmpty(vehicleModel.entranceTunnelReferenceID))
        {
            exitTunnel = Singleton<BuildingController>.Instance.GetObjectByReferenceID<WorldEntranceTunnel>(vehicleModel.entranceTunnelReferenceID);
            if (exitTunnel == null || !exitTunnel.isBuilt || !exitTunnel.CanUse(Enums.TravelDirection.Departure))
            {
                exitTunnel = null;
                vehicleModel.entranceTunnelReferenceID = "";
            }
        }

        if (exitTunnel == null)
        {
            if (!string.IsNullOrEmpty(vehicleModel.originTransitStructureReferenceID))
            {
                exitTunnel = Singleton<TrafficController>.Instance.GetStructureConnectedWorldEntranceTunnel(vehicleModel.originTransitStructureReferenceID, Enums.TravelDirection.Departure);
            }
            else
            {
                if (!IsServiceVehicle && Singleton<TrafficController>.Instance.IsNearAnyWorldEntranceTunnelExitPoint(FloorPosition))
                {
                    RemoveSelf();
                    yield break;
                }

                exitTunnel = Singleton<TrafficController>.Instance.GetWorldEntranceTunnel(Enums.TravelDirection.Departure, unreachableWorldEntranceTunnels, Enums.VehicleType.All, Enums.VehicleSubType.Unspecified);
            }
        }

        // With no tunnel left, the exclusions and saved IDs are cleared so a later attempt starts
        // fresh.
        if (exitTunnel == null)
        {
            unreachableWorldEntranceTunnels.Clear();
            vehicleModel.entranceTunnelReferenceID = "";
            vehicleModel.originTransitStructureReferenceID = "";
            cancellationAction?.Invoke(true, "can't find world tunnel exit (W1)");
            yield break;
        }

        vehicleModel.entranceTunnelReferenceID = exitTunnel.ReferenceID;

        // A random departure point of the tunnel, with the tunnel's floor in z.
        Vector3 exitPosition = Utils.SetZ(exitTunnel.GetRandomEntryExitPoint(Enums.TravelDirection.Departure).position, exitTunnel.Floor);

        if (!IsServiceVehicle)
        {
            // Non-service vehicles within 5 node diameters of the exit disappear without driving.
            if (Utils.GetDistance2D(turnPosition.position, exitPosition) < GridController.nodeDiameter * 5)
            {
                RemoveSelf();
                yield break;
            }
        }

        // The leaving flag skips target validation in GoToPosition.
        yield return (StartCoroutine(GoToPosition(true, exitPosition, false, 0, 0.25f, false, true)));

        // A failed trip marks this tunnel unreachable and clears the IDs so the next attempt
        // chooses again.
        if (failedPathCheckFunc())
        {
            if (exitTunnel != null)
            {
                unreachableWorldEntranceTunnels.Add(exitTunnel);
            }
            vehicleModel.entranceTunnelReferenceID = "";
            vehicleModel.originTransitStructureReferenceID = "";

            cancellationAction?.Invoke(false, "origin transit structure caused failed path");
            yield break;
        }

        ServiceVehicleController serviceVehicleController = this as ServiceVehicleController;
        // A service vehicle finishing its job through the exit frees its nodes, leaves the
        // airport, and stays hidden for 30 seconds. isHidden keeps ShowHide from showing it
        // meanwhile.
        if (serviceVehicleController != null && serviceVehicleController.ServiceVehicleModel.completeJobTaskThroughWorldExit)
        {
            ReleaseAllNodes();

            if (exitTunnel == null || !exitTunnel.CanUse(Enums.TravelDirection.Arrival))
            {
                worldEntranceTunnel = null;
                vehicleModel.entranceTunnelReferenceID = "";
            }

            unreachableWorldEntranceTunnels.Clear();
            serviceVehicleController.vehicleModel.isAtAirport = false;
            serviceVehicleController.ServiceVehicleModel.completeJobTaskThroughWorldExit = false;
            EnableDisableAppearance(false);
            isHidden = true;

            yield return new WaitForSeconds(30);

            isHidden = false;
            EnableDisableAppearance(true);
            yield break;
        }

        else if (Utils.GetDistance2D(turnPosition.position, exitPosition) < GridController.nodeDiameter * 20)
        {
            RemoveSelf();
            yield break;
        }

        if (exitTunnel != null)
        {
            unreachableWorldEntranceTunnels.Add(exitTunnel);
        }
        vehicleModel.entranceTunnelReferenceID = "";
        vehicleModel.originTransitStructureReferenceID = "";
        cancellationAction?.Invoke(false, "too far from exit");
        yield break;
    }

    /// <summary>
    /// Drives to the checkpoint entry for the current road type, on the checkpoint's floor. An
    /// airport-owned vehicle on the public road whose trip fails is handed to an arrival tunnel
    /// instead.
    /// </summary>
    protected IEnumerator MoveToCheckPoint()
    {
        if (dependencyObjectCheckFunc(SetCurrentCheckPoint, 0, "V0.1")) { yield break; }

        if (vehicleModel.roadType == Enums.RoadType.PublicRoad)
        {
            // Move To External Checkpoint
            yield return (StartCoroutine(GoToPosition(true, currentCheckPoint.normalRoadEntryPoint.position, true, currentCheckPoint.Floor)));

            if (vehicleModel.isOwnedByAirport && failedPathCheckFunc())
            {
                WorldEntranceTunnel enterTunnel = Singleton<TrafficController>.Instance.GetWorldEntranceTunnel(Enums.TravelDirection.Arrival, unreachableWorldEntranceTunnels, Enums.VehicleType.All, Enums.VehicleSubType.Unspecified);
                if (vehicleModel.vehicleType == Enums.VehicleType.Ambulance){ print(enterTunnel); }
                if (enterTunnel != null)
                {
                    Singleton<TrafficController>.Instance.AssignVehicleToWorldTunnelEntrance(enterTunnel, this);
                }
            }
        }
        else
        {
            yield return (StartCoroutine(GoToPosition(true, currentCheckPoint.serviceRoadEntryPoint.position, true, currentCheckPoint.Floor)));
        }
    }

    /// <summary>
    /// Crosses a checkpoint. It records the checkpoint as origin structure, asks the gate to open,
    /// waits two seconds and checks again. It then drives straight through without road nodes and
    /// switches road type: public becomes service, sets isAtAirport and turns on warning lights,
    /// and service becomes public and clears it.
    /// </summary>
    protected IEnumerator PassCheckPoint()
    {
        if (dependencyObjectCheckFunc(SetCurrentCheckPoint, 15, "V0.2")) { yield break; }

        vehicleModel.originTransitStructureReferenceID = currentCheckPoint.ReferenceID;

        currentCheckPoint.RequestGateOpening();
        yield return Utils.twoSecondWait;

        if (dependencyObjectCheckFunc(SetCurrentCheckPoint, 0, "V0.3")) { yield break; }

        // Cross Checkpoint
        if (vehicleModel.roadType == Enums.RoadType.PublicRoad)
        {
            yield return (StartCoroutine(GoToPosition(false, currentCheckPoint.normalRoadExitPoint.position, true, currentCheckPoint.Floor)));
        }
        else
        {
            yield return (StartCoroutine(GoToPosition(false, currentCheckPoint.serviceRoadEntryPoint.position, true, currentCheckPoint.Floor)));
        }

        // Switch Relative Roadway
        if (vehicleModel.roadType == Enums.RoadType.PublicRoad)
        {
            vehicleModel.roadType = Enums.RoadType.ServiceRoad;
            vehicleModel.isAtAirport = true;
            lightManager.EnableDisableWarningLights(true);
        }
        else if (vehicleModel.roadType == Enums.RoadType.ServiceRoad)
        {
            vehicleModel.roadType = Enums.RoadType.PublicRoad;
            vehicleModel.isAtAirport = false;
        }

        vehicleModel.entryCheckPointReferenceID = currentCheckPoint.ReferenceID;
        failedCheckPointsList.Clear();
    }

    /* --- Parking related functionality --- */
    protected IEnumerator MoveToParkingObject()
    {
        if(this is ServiceVehicleController) { (this as ServiceVehicleController).UpdateJobTaskParkingObjectByActivityType(); }

        if (dependencyObjectCheckFunc(SetCurrentParkingObject, 0, "V1")) { yield break; }

        // Check if parking object is still available
        if (currentParkingObject as StandModel != null ? !((StandModel)currentParkingObject).isBuilt || ((StandModel)currentParkingObject).isMarkedForDemolish : !currentParkingObject.IsAvailable())
        {
            ResetAssignedParkingObject();
            yield break;
        }

        yield return (StartCoroutine(GoToPosition(true, currentParkingObject.GetEntryExitPoint(vehicleModel.vehicleType, Enums.TravelDirection.Arrival, vehicleModel.parkingSpaceIndex), true, currentParkingObject.Floor)));
    }

    /// <summary>
    /// Secures a parking space before entering. Without a stored index it tries to claim a space
    /// six times, one second apart. It then waits while the space reports occupied, cancelling
    /// after eleven one-second waits. Objects that let only one vehicle move at a time are claimed
    /// by setting VehicleInMotion once it is free.
    /// </summary>
    protected IEnumerator WaitAtParkingObjectForEntry()
    {
        if (dependencyObjectCheckFunc(SetCurrentParkingObject, 0, "V2.5")) { yield break; }

        /* Attempt to occupy parking space attempt */
        ParkingSpace parkingSpace = null;
        int maxParkingSpaceOccupationAttemptCounter = 0;
        int maxAllowedParkingSpaceOccupationAttempts = 5;
        if (vehicleModel.parkingSpaceIndex == -1)
        {
            while (parkingSpace == null)
            {
                if (dependencyObjectCheckFunc(SetCurrentParkingObject, 50, "V3.5")) { yield break; }
                
                parkingSpace = currentParkingObject.OccupyAvailableParkingSpace(vehicleModel.referenceID, vehicleModel.vehicleType, false);

                if (parkingSpace != null)
                {
                    vehicleModel.parkingSpaceIndex = parkingSpace.index;
                    break;
                }

                if (++maxParkingSpaceOccupationAttemptCounter > maxAllowedParkingSpaceOccupationAttempts)
                {
                    break;
                }
                yield return Utils.oneSecondWait;
            }
        }
        else
        {
            parkingSpace = currentParkingObject.GetParkingSpaceByIndex(vehicleModel.parkingSpaceIndex);
        }

        // If no space is found, an assignment to this very object is dropped so the vehicle does
        // not keep coming back to it.
        if (parkingSpace == null)
        {
            if (HasAssignedParkingObject() && IsAtAssignedParkingObject())
            {
                ResetAssignedParkingObject();
            }

            cancellationAction?.Invoke(true, "parking space not found (1)");
            yield break;
        }

        maxParkingSpaceOccupationAttemptCounter = 0;
        maxAllowedParkingSpaceOccupationAttempts = 10;
        while (parkingSpace.IsOccupied(vehicleModel.referenceID, vehicleModel.vehicleType, false, 5f))
        {
            if (maxParkingSpaceOccupationAttemptCounter > maxAllowedParkingSpaceOccupationAttempts)
            {
                if(HasAssignedParkingObject() && IsAtAssignedParkingObject())
                {
                    ResetAssignedParkingObject();
                }

                cancellationAction?.Invoke(true, "parking space not found (1.2)");
                yield break;
            }
            else
            {
                maxParkingSpaceOccupationAttemptCounter++;
            }
            yield return Utils.oneSecondWait;
        }

        if (dependencyObjectCheckFunc(SetCurrentParkingObject, 50, "V3.6")) { yield break; }

        if (currentParkingObject.YieldForVehicleInMotion)
        {
            while (currentParkingObject.VehicleInMotion)
            {
                if (dependencyObjectCheckFunc(SetCurrentParkingObject, 50, "V3.7")) { yield break; }
                yield return Utils.halfSecondWait;
            }

            if (dependencyObjectCheckFunc(SetCurrentParkingObject, 50, "V3.8")) { yield break; }
            currentParkingObject.VehicleInMotion = true;
        }
    }

    /// <summary>
    /// Drives from the entry into the space and settles there. Road nodes are freed first because
    /// the entry path is off-road. Some lot types measure from the front of the vehicle. The motion
    /// lock taken in WaitAtParkingObjectForEntry is released after the entry drive.
    /// </summary>
    protected IEnumerator ParkAtParkingObject()
    {
        if (dependencyObjectCheckFunc(SetCurrentParkingObject, 50, "V3")) { yield break; }
        ReleaseAllNodes();

        ParkingSpace parkingSpace = currentParkingObject.GetParkingSpaceByIndex(vehicleModel.parkingSpaceIndex);

        if (parkingSpace == null)
        {
            cancellationAction?.Invoke(true, "parking space not found (2)");
            yield break;
        }

        checkDistanceWithFrontPosition = currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.ServiceVehicleParkingLot ||
            currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.PersonCarParkingLot ||
            currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.EmergencyResponseObject;
        yield return (StartCoroutine(MoveThroughDirectPath(currentParkingObject.GetEntryPath(vehicleModel.vehicleType, Enums.TravelDirection.Unspecified, vehicleModel.parkingSpaceIndex, FloorPosition, true), Enums.PathDirection.Forward, false, false)));
        checkDistanceWithFrontPosition = false;

        if (dependencyObjectCheckFunc(SetCurrentParkingObject, 0, "V4.01")) { yield break; }

        currentParkingObject.VehicleInMotion = false;
        if (currentParkingObject.ParkingObjectType != Enums.VehicleParkingObjectType.VehicleDepot)
        {
            // Every type except the depot turns to the space's rotation plus or minus up to 5
            // degrees, so parked vehicles are not all aligned exactly.
            yield return (StartCoroutine(PerformSingleRotation(new Vector3(0, 0, Utils.RandomRangeF(parkingSpace.Rotation.z - 5f, parkingSpace.Rotation.z + 5f)))));
            if (dependencyObjectCheckFunc(SetCurrentParkingObject, 0, "V5")) { yield break; }
        }

        // Depots and emergency objects snap the vehicle onto the space position.
        if(currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.VehicleDepot || currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.EmergencyResponseObject)
        {
            transform.position = currentParkingObject.GetParkingSpaceByIndex(vehicleModel.parkingSpaceIndex).Position;
        }

        ParkSelf();

        // These parking types switch the engine off; other types leave it running.
        if (currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.ServiceVehicleParkingLot ||
            currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.VehicleDepot ||
            currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.AircraftStand ||
            currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.SecurityObject ||
            currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.EmergencyResponseObject)
        {
            ShutDown();
        }

        ServiceVehicleController serviceVehicleController = this as ServiceVehicleController;
        if (serviceVehicleController != null && serviceVehicleController.IsEmergencyVehicle)
        {
            serviceVehicleController.AttemptAddSelfAsAvailableForJobTask();
        }
    }

    /// <summary>
    /// Polls once a second until the exit point is free, then claims it; ExitParkingObject releases
    /// it.
    /// </summary>
    protected IEnumerator WaitAtParkingObjectForExit()
    {
        if (dependencyObjectCheckFunc(SetCurrentParkingObject, 50, "V6")) { yield break; }

        while (currentParkingObject != null && currentParkingObject.ExitPointOccupied)
        {
            if (dependencyObjectCheckFunc(SetCurrentParkingObject, 50, "V6.2")) { yield break; }
            yield return Utils.oneSecondWait;
        }

        if (dependencyObjectCheckFunc(SetCurrentParkingObject, 50, "V6.5")) { yield break; }
        currentParkingObject.ExitPointOccupied = true;
    }

    /// <summary>
    /// Unparks and drives the exit path. The vehicle starts in reverse when the path has a reverse
    /// index. A null path also passes true, but MoveThroughDirectPath then returns at once.
    /// Afterwards the exit point and the current parking object are released.
    /// </summary>
    protected IEnumerator ExitParkingObject()
    {
        if (dependencyObjectCheckFunc(SetCurrentParkingObject, 50, "V7")) { yield break; }

        UnparkSelf();
        var exitPath = currentParkingObject.GetExitPath(vehicleModel.vehicleType, Enums.TravelDirection.Departure, vehicleModel.parkingSpaceIndex, FloorPosition);
        yield return (StartCoroutine(MoveThroughDirectPath(exitPath, Enums.PathDirection.Forward, (exitPath != null ? exitPath.toggleReverseIndex != -1 : true), false)));

        if (dependencyObjectCheckFunc(SetCurrentParkingObject, 0, "V8")) { yield break; }

        currentParkingObject.ExitPointOccupied = false;
        ResetCurrentParkingObject();
    }

    /// <summary>
    /// Picks the nearest road node. If none exists it retries on floor 0, then on the public road.
    /// The vehicle drives straight onto the node when more than 2.5 units away, then takes a road
    /// path to a random node of its road type.
    /// </summary>
    protected IEnumerator MoveToRoamingPosition()
    {
        Nodes.RoadNode nearestNode = Singleton<TrafficController>.Instance.GetNearestNode(FloorPosition, vehicleModel.roadType);
        if (nearestNode == null)
        {
            Floor = 0;
            nearestNode = Singleton<TrafficController>.Instance.GetNearestNode(FloorPosition, vehicleModel.roadType);
            if (nearestNode == null)
            {
                nearestNode = Singleton<TrafficController>.Instance.GetNearestNode(FloorPosition, Enums.RoadType.PublicRoad);
            }
        }

        yield return null;

        if (Utils.GetDistance2D(Position, nearestNode.worldPosition) > 2.5f)
        {
            yield return (StartCoroutine(GoToPosition(false, nearestNode.worldPosition)));
        }

        Nodes.RoadNode roamingNode = Singleton<TrafficController>.Instance.GetRandomNodeByRoadType(vehicleModel.roadType, FloorPosition, 10);
        if (roamingNode != null)
        {
            yield return (StartCoroutine(GoToPosition(true, roamingNode.worldPosition)));
        }
    }

    /// <summary>
    /// Picks the checkpoint to use. The shipment destination is the reference point when there is
    /// one, otherwise the current position. A saved entry checkpoint is reused; otherwise a
    /// preferred one is chosen from the target, the failed list and the entrance tunnel. If none is
    /// found the tunnel is forgotten too.
    /// </summary>
    protected void GetCheckPoint()
    {
        Vector3 targetPosition = FloorPosition;

        if (!string.IsNullOrEmpty(vehicleModel.currentShipmentReferenceID))
        {
            SetCurrentShipment();
            if (currentShipment != null)
            {
                targetPosition = currentShipment.genericShipmentDestinationPosition;
            }
        }

        if (!string.IsNullOrEmpty(vehicleModel.entryCheckPointReferenceID))
        {
            currentCheckPoint = Singleton<BuildingController>.Instance.GetObjectByReferenceID<CheckPointGateController>(vehicleModel.entryCheckPointReferenceID);
        }

        if (currentCheckPoint == null)
        {
            SetCurrentWorldEntranceTunnel();
            vehicleModel.entryCheckPointReferenceID = "";
            currentCheckPoint = Singleton<TrafficController>.Instance.GetPreferredVehicleCheckPoint(targetPosition, failedCheckPointsList, worldEntranceTunnel);

            if (currentCheckPoint == null)
            {
                worldEntranceTunnel = null;
                vehicleModel.entranceTunnelReferenceID = "";
            }
        }

        if (currentCheckPoint != null)
        {
            vehicleModel.currentCheckPointReferenceID = currentCheckPoint.ReferenceID;
        }
    }

    protected void SetCurrentShipment()
    {
        currentShipment = Singleton<AirportDeliveryController>.Instance.GetShipmentByReferenceID(vehicleModel.currentShipmentReferenceID);
    }

    /// <summary>
    /// Resolves the checkpoint from its saved ID only when none is cached, and makes it the current
    /// dependency.
    /// </summary>
    protected void SetCurrentCheckPoint()
    {
        if (currentCheckPoint == null)
        {
            currentCheckPoint = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(vehicleModel.currentCheckPointReferenceID) as CheckPointGateController;
        }

        dependencyObject = currentCheckPoint;
    }

    protected void SetCurrentWorldEntranceTunnel()
    {
        if (worldEntranceTunnel == null)
        {
            worldEntranceTunnel = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(vehicleModel.entranceTunnelReferenceID) as WorldEntranceTunnel;
        }
    }

    /* --- Applying trailer(s) to vehicle and related functionality --- */
    public void SetCompanyLogo(Sprite companyLogoSprite)
    {  
        if(this.companyLogoSprite != null) { this.companyLogoSprite.sprite = companyLogoSprite; }
        SetCurrentAttachedTrailer();
        currentAttachedTrailer?.SetCompanyLogo(companyLogoSprite);
    }

    /// <summary>
    /// Each movement step, a link more than 0.05 units from the hitch is moved toward it and turned
    /// at five times the speed. The trailer is then told to follow the link's attachment point or
    /// the hitch directly, and takes the vehicle's floor.
    /// </summary>
    private void UpdateAttachedTrailerPositioning()
    {
        if (hasTrailerAttached)
        {
            bool attachesByLink = TrailerAttachesByLink;
            if (attachesByLink)
            {
                if (Vector2.Distance(trailerAttachmentPoint.position, currentTrailerLink.transform.position) > 0.05f)
                {
                    MovementManager.Move(currentTrailerLink.transform, trailerAttachmentPoint.position, currentSpeed);
                }
                MovementManager.RotateTowards(currentTrailerLink.transform, trailerAttachmentPoint.position, currentSpeed * 5);
            }
            
            currentAttachedTrailer.NotifyMovement(attachesByLink ? trailerLinkAttachmentTransform : trailerAttachmentPoint, attachesByLink ? currentSpeed : currentSpeed);
            currentAttachedTrailer.Floor = Floor;
        }
    }

    /// <summary>
    /// Attaches a chain of trailers. One is taken for this vehicle and the remaining count is
    /// handed down the chain. An existing trailer of the same type only updates its ULD state and
    /// passes on. Otherwise the trailer is spawned when missing, or retyped, then configured,
    /// placed at the reset point, and given its own chain or cleared of one. Node count and link
    /// follow.
    /// </summary>
    public void AttachTrailer(Enums.TrailerType trailerType, int nbrOftrailersToAttach, int trailerSpriteIndex = 0)
    {
        if (nbrOftrailersToAttach > 0)
        {
            SetCurrentAttachedTrailer();
            hasTrailerAttached = true;

            nbrOftrailersToAttach--;

            if (currentAttachedTrailer != null && currentAttachedTrailer.TrailerModel.trailerType == trailerType)
            {
                if (trailerType == Enums.TrailerType.ULDCart)
                {
                    if (trailerType == Enums.TrailerType.ULDCart && trailerSpriteIndex == 1)
                    {
                        if(!currentAttachedTrailer.TrailerModel.hasULDAttached)
                        {
                            currentAttachedTrailer.TrailerModel.hasULDAttached = true;
                            currentAttachedTrailer.SetSprite(trailerSpriteIndex);
                        }
                    }
                }
                currentAttachedTrailer.AttachTrailer(trailerType, nbrOftrailersToAttach, vehicleModel.vehicleColor);
            }
            else
            {
                if (currentAttachedTrailer == null)
                {
                    currentAttachedTrailer = Singleton<TrafficController>.Instance.SpawnTrailer(trailerType);
                }
                currentAttachedTrailer.TrailerModel.trailerType = trailerType;
                vehicleModel.attachedTrailerReferenceID = currentAttachedTrailer.ReferenceID;

                // Baggage and ULD carts hang on a link. Baggage carts get a random sprite and no
                // ULD, and ULD sprite index 1 means a ULD is on the cart.
                if(trailerType == Enums.TrailerType.BaggageCart || trailerType == Enums.TrailerType.ULDCart)
                {
                    currentAttachedTrailer.TrailerModel.attachesByLink = true;
                    if (trailerType == Enums.TrailerType.BaggageCart)
                    {
                        currentAttachedTrailer.TrailerModel.hasULDAttached = false;
                        trailerSpriteIndex = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetRandomBaggageTrailerSpriteIndex();
                    }
                    else if (trailerType == Enums.TrailerType.ULDCart)
                    {
                        if(trailerSpriteIndex == 1)
                        {
                            currentAttachedTrailer.TrailerModel.hasULDAttached = true;
                        }
                    }
                }

                currentAttachedTrailer.TrailerModel.connectionType = Enums.TrailerConnectionType.Vehicle;
                currentAttachedTrailer.TrailerModel.parentObjectReferenceID = vehicleModel.referenceID;
                currentAttachedTrailer.SetSprite(trailerSpriteIndex);
                currentAttachedTrailer.SetColor(vehicleModel.vehicleColor);
                currentAttachedTrailer.Position = trailerResetPoint.position;
                currentAttachedTrailer.transform.eulerAngles = trailerResetPoint.eulerAngles;
                currentAttachedTrailer.Floor = Floor;
                currentAttachedTrailer.isInside = true;

                IncreaseNodesToOccupyByTrailerType(nbrOftrailersToAttach, trailerType);

                if (nbrOftrailersToAttach > 0)
                {
                    currentAttachedTrailer.AttachTrailer(trailerType, nbrOftrailersToAttach, vehicleModel.vehicleColor, trailerSpriteIndex);
                }
                else if(nbrOftrailersToAttach == 0 && currentAttachedTrailer != null && currentAttachedTrailer != null)
                {
                    currentAttachedTrailer.RemoveAttachedTrailer();
                }

                // Spawn Traveling Link
                SpawnLink();
            }

            if(this is ServiceVehicleController)
            {
                (this as ServiceVehicleController).AttemptSetSpecialVehicleGraphics();
            }
        }
    }

    /// <summary>
    /// Destroys the first trailer and its link, and always restores the base node count and clears
    /// hasTrailerAttached.
    /// </summary>
    public void RemoveAttachedTrailer()
    {
        ResetNbrOfNodesToOccupy();

        if (vehicleModel.HasAttachedTrailer)
        {
            SetCurrentAttachedTrailer();
            if (currentAttachedTrailer != null)
            {
                currentAttachedTrailer.ClearTrailer();
                currentAttachedTrailer.RemoveAttachedTrailer();
                Singleton<TrafficController>.Instance.RemoveTrailerFromList(currentAttachedTrailer);
                Destroy(currentAttachedTrailer.gameObject);
                vehicleModel.attachedTrailerReferenceID = "";
                currentAttachedTrailer = null;

                Destroy(currentTrailerLink?.gameObject);
                currentTrailerLink = null;
            }
        }

        hasTrailerAttached = false;
    }

    /// <summary>
    /// Adopts a trailer when none is attached or it is the same one. A different trailer is
    /// released from its own chain and sent back to the pool, and the vehicle is marked as pulling
    /// nothing.
    /// </summary>
    public void ReattachTrailer(TrailerController trailer)
    {
        SetCurrentAttachedTrailer();
        if (currentAttachedTrailer == null || currentAttachedTrailer == trailer)
        {
            hasTrailerAttached = true;
            currentAttachedTrailer = trailer;
            vehicleModel.attachedTrailerReferenceID = currentAttachedTrailer.ReferenceID;
            currentAttachedTrailer.SetColor(vehicleModel.vehicleColor);
            IncreaseNodesToOccupyByTrailerType(1, trailer.TrailerModel.trailerType);

            // Spawn Traveling Link
            SpawnLink();

            if(this is ServiceVehicleController)
            {
                (this as ServiceVehicleController).AttemptSetSpecialVehicleGraphics();
            }
        }
        else
        {
            trailer.RemoveAttachedTrailer();
            Singleton<TrafficController>.Instance.RemoveTrailerFromList(trailer);
            Singleton<ObjectPoolController>.Instance.RestoreObjectToPool(trailer.gameObject);
            ResetNbrOfNodesToOccupy();
            hasTrailerAttached = false;
        }
    }

    /// <summary>
    /// Creates the link once, at the vehicle's position; UpdateAttachedTrailerPositioning then
    /// pulls it to the hitch.
    /// </summary>
    private void SpawnLink()
    {
        if (currentAttachedTrailer.TrailerModel.attachesByLink && currentTrailerLink == null)
        {
            currentTrailerLink = UnityEngine.Object.Instantiate(SingletonNonDestroy<DataPlaceholderVehicles>.Instance.trailerLink);
            trailerLinkAttachmentTransform = currentTrailerLink.transform.Find("AttachmentPoint");
            currentTrailerLink.transform.position = transform.position;
        }
    }

    private void VerifyCurrentTrailerAttachment()
    {
        if (currentAttachedTrailer == null)
        {
            SetCurrentAttachedTrailer();
            if (currentAttachedTrailer == null)
            {
                vehicleModel.attachedTrailerReferenceID = "";
            }
        }
    }

    /// <summary>
    /// Resolves the trailer from its saved ID only when none is cached.
    /// </summary>
    protected void SetCurrentAttachedTrailer()
    {
        if (currentAttachedTrailer == null)
        {
            currentAttachedTrailer = Singleton<TrafficController>.Instance.GetTrailerByReferenceID<TrailerController>(vehicleModel.attachedTrailerReferenceID);
        }
    }

    /* Cargo Hauling */
    public int GetNbrOfAttachedTrailers()
    {
        SetCurrentAttachedTrailer();
        return currentAttachedTrailer != null ? currentAttachedTrailer.GetNbrOfAttachedTrailers(0) : 0;
    }

    public List<TrailerController> GetAttachedTrailers()
    {
        SetCurrentAttachedTrailer();
        return currentAttachedTrailer != null ? currentAttachedTrailer.GetAttachedTrailers(new List<TrailerController>()) : null;
    }

    public int GetNbrOfHauledAssets()
    {
        SetCurrentAttachedTrailer();
        return currentAttachedTrailer != null ? currentAttachedTrailer.GetNbrOfHauledAssets(0) : 0;
    }

    public void ChainValidateHauledCargo()
    {
        if (vehicleModel.HasAttachedTrailer)
        {
            SetCurrentAttachedTrailer();
            currentAttachedTrailer?.ChainValidateHauledCargo();
        }
    }

    public bool AttemptLoadCargo(TransportableAssetController cargo)
    {
        if (vehicleModel.HasAttachedTrailer)
        {
            SetCurrentAttachedTrailer();
            return currentAttachedTrailer == null ? false : currentAttachedTrailer.AttemptLoadCargo(cargo);
        }
        return false;
    }

    public TransportableAssetController AttemptUnloadAsset()
    {
        if (vehicleModel.HasAttachedTrailer)
        {
            SetCurrentAttachedTrailer();
            return currentAttachedTrailer != null ? currentAttachedTrailer.AttemptUnloadAsset() : null;
        }
        return null;
    }

    public Transform GetPresumptiveTransferPosition(Enums.TransitDirection transitDirection, bool overrideForStandTrailerPositioning)
    {
        if (vehicleModel.HasAttachedTrailer)
        {
            SetCurrentAttachedTrailer();
            if (currentAttachedTrailer != null)
            {
                return currentAttachedTrailer.GetPresumptiveTransferPosition(transitDirection, overrideForStandTrailerPositioning);
            }
        }
        return transform;
    }

    /// <summary>
    /// Lets the parking object reserve the space ahead of arrival and marks the vehicle as parking.
    /// </summary>
    protected void PreParkSelf(IVehicleAccessible parkingObject)
    {
        parkingObject.PreParkVehicle(vehicleModel.referenceID, vehicleModel.vehicleType, vehicleModel.parkingSpaceIndex);
        isParking = true;
    }

    /// <summary>
    /// Stops the vehicle and registers it with its parking object. A service vehicle on a job takes
    /// its space index from the job task. A trailer other than a fuel tank is removed unless the
    /// job uses it. Otherwise it is aligned, except at an aircraft stand during a job, and parked.
    /// Depots hide the vehicle; person car lots queue it for riders.
    /// </summary>
    protected void ParkSelf()
    {
        isParking = false;
        vehicleModel.isParked = true;
        currentSpeed = 0;

        ServiceVehicleController serviceVehicle = this as ServiceVehicleController;
        bool usesParkingSpaceIndexReference = serviceVehicle != null ? !string.IsNullOrEmpty(serviceVehicle.CurrentJobTaskReferenceID) && serviceVehicle.ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask : false;
        if (usesParkingSpaceIndexReference)
        {
            (this as ServiceVehicleController).UpdateJobTaskParkingObjectByActivityType();
            JobTaskModelVehicle jtm = (this as ServiceVehicleController).GetCurrentJobTask();
            if (jtm != null)
            {
                vehicleModel.parkingSpaceIndex = jtm.assignedParkingSpaceIndex;
            }
        }

        if (currentParkingObject != null)
        {
            currentParkingObject.ParkVehicle(vehicleModel.referenceID, vehicleModel.vehicleType, vehicleModel.parkingSpaceIndex, usesParkingSpaceIndexReference);

            if (currentAttachedTrailer != null)
            {
                if (currentAttachedTrailer.TrailerModel.trailerType != Enums.TrailerType.FuelTank && !usesParkingSpaceIndexReference)
                {
                    RemoveAttachedTrailer();
                }
                else
                {
                    bool shouldAlign = currentParkingObject.ParkingObjectType != Enums.VehicleParkingObjectType.AircraftStand || (currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.AircraftStand && !usesParkingSpaceIndexReference);
                    if (shouldAlign)
                    {
                        AlignTrailers();
                    }
                    currentAttachedTrailer.ParkSelf(shouldAlign);
                }
            }

            if (currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.VehicleDepot)
            {
                ToggleVehicleSprites(false);
                Singleton<SelectionController>.Instance.RemoveClickableObjectFromList(this);    
            }
            else if (currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.PersonCarParkingLot)
            {
                // Only transportation vehicles are expected in person car lots, since the cast
                // result is used without a check.
                TransportationVehicleController transportationVehicleController = (this as TransportationVehicleController);
                transportationVehicleController.TransportationVehicleModel.isArriving = false;
                transportationVehicleController.currentTransitStructure = currentParkingObject as IPersonTransportationObject;
                transportationVehicleController.TransportationVehicleModel.currentTransitStructureReferenceID = currentParkingObject.ReferenceID;
                Singleton<TrafficController>.Instance.AddParkedPersonAccessibleVehicleToQueue(transportationVehicleController, currentParkingObject.StaffOnlyParking, (currentParkingObject as ParkingLotController).isLongTermParking);
            }
            else
            {
                Singleton<SelectionController>.Instance.AddClickableObjectToList(this);  
            }
        }
        else
        {
            Singleton<SelectionController>.Instance.AddClickableObjectToList(this);
        }

        // The driver stays visible only while parked for a job.
        ToggleDriver(usesParkingSpaceIndexReference);
    }

    /// <summary>
    /// Puts the trailer and link back at the hitch with the vehicle's heading. Child trailers
    /// follow only when asked.
    /// </summary>
    protected void AlignTrailers(bool alignChildTrailers = false)
    {
        SetCurrentAttachedTrailer();
        
        if (currentAttachedTrailer != null)
        {
            currentAttachedTrailer.transform.eulerAngles = transform.eulerAngles;
            currentAttachedTrailer.Position = trailerResetPoint.position;
            if (currentTrailerLink != null)
            {
                currentTrailerLink.transform.eulerAngles = trailerAttachmentPoint.eulerAngles;
                currentTrailerLink.transform.position = trailerAttachmentPoint.position;
            }

            if (alignChildTrailers)
            {
                currentAttachedTrailer.AlignTrailers(true);
            }
        }
    }

    /// <summary>
    /// Restarts the engine with sound and frees the space. Depot vehicles first move to the exit
    /// restore point. The vehicle is shown and made clickable again, its trailer unparks, and open
    /// doors start closing.
    /// </summary>
    protected void UnparkSelf()
    {
        Startup(false, false);
        vehicleModel.isParked = false;
        vehicleModel.isLoading = false;

        if(currentParkingObject != null && currentParkingObject as PlaceableObject != null)
        {
            if (currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.VehicleDepot)
            {
                Position = currentParkingObject.ExitRestorePoint.position;
            }
            currentParkingObject.UnparkVehicle(vehicleModel.referenceID, vehicleModel.vehicleType, vehicleModel.parkingSpaceIndex, vehicleModel is ServiceVehicleModel ? !(this as ServiceVehicleController).CurrentJobTaskReferenceID.Equals("") : false);
        }

        Singleton<SelectionController>.Instance.AddClickableObjectToList(this);
        ToggleVehicleSprites(true);

        if (vehicleModel.HasAttachedTrailer)
        {
            SetCurrentAttachedTrailer();
            currentAttachedTrailer?.UnparkSelf();
        }

        if (vehicleModel.doorsOpen)
        {
            StartCoroutine(CloseDoors());
        }

        ToggleDriver(true);
    }

    /// <summary>
    /// Prefers the assigned parking object. If it is gone or unusable, both assignments are cleared
    /// and the search type falls back: emergency vehicles keep theirs, service vehicles use a
    /// service lot, others a depot. Non-service vehicles take a taxi lot half the time when
    /// employees need bringing in. When nothing is found the previous state stays.
    /// </summary>
    public void GetParkingObject(Enums.VehicleParkingObjectType parkingObjectType, int requiredTerminalNbr = 0, bool isServiceVehicle = false, bool isEmergencyVehicle = false)
    {
        if (HasAssignedParkingObject())
        {
            currentParkingObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(vehicleModel.assignedParkingObjectReferenceID) as IVehicleAccessible;

            if(currentParkingObject != null)
            {
                StandModel standModel = currentParkingObject as StandModel;
                if (standModel != null ? !standModel.isBuilt || standModel.isMarkedForDemolish : !currentParkingObject.IsAvailable())
                {
                    ResetAssignedParkingObject();
                    ResetCurrentParkingObject();
                    parkingObjectType = isEmergencyVehicle ? parkingObjectType : isServiceVehicle ? Enums.VehicleParkingObjectType.ServiceVehicleParkingLot : Enums.VehicleParkingObjectType.VehicleDepot;
                }
                else
                {
                    vehicleModel.currentParkingObjectReferenceID = currentParkingObject.ReferenceID;
                    return;
                }
            }
            else
            {
                ResetAssignedParkingObject();
                ResetCurrentParkingObject();
                parkingObjectType = isEmergencyVehicle ? parkingObjectType : isServiceVehicle ? Enums.VehicleParkingObjectType.ServiceVehicleParkingLot : Enums.VehicleParkingObjectType.VehicleDepot;
            }
        }

        var useTaxiParkingLot = !isServiceVehicle && 
            (Utils.ChanceOccured(0.5f) && Singleton<AirportController>.Instance.NeedToBringPersonsToAirportExist(Enums.PersonType.Employee, Enums.PersonWealthClass.Any, Enums.VehicleType.All));
        var parkingData = Singleton<TrafficController>.Instance.GetAvailableParkingObject(parkingObjectType, vehicleModel.referenceID, vehicleModel.vehicleType, parkingObjectType == Enums.VehicleParkingObjectType.PersonCarParkingLot ? Enums.QueueableObjectPreferenceType.Inverted : Enums.QueueableObjectPreferenceType.Preference, useTaxiParkingLot, requiredTerminalNbr);
        
        if (parkingData != null)
        {
            this.currentParkingObject = parkingData.parkingObject;
            vehicleModel.currentParkingObjectReferenceID = currentParkingObject.ReferenceID;
            vehicleModel.parkingSpaceIndex = parkingData.parkingSpaceIndex;
        }
    }

    /// <summary>
    /// Drops an assigned ID whose object no longer resolves.
    /// </summary>
    public bool HasAssignedParkingObject()
    {
        if(string.IsNullOrEmpty(vehicleModel.assignedParkingObjectReferenceID))
        {
            return false;
        }

        var parkingObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(vehicleModel.assignedParkingObjectReferenceID) as IVehicleAccessible;
        if(parkingObject == null)
        {
            ResetAssignedParkingObject();
            return false;
        }
        return true;
    }

    public bool IsAtAssignedParkingObjectAircraftStand()
    {
        if (!IsAtAssignedParkingObject())
        {
            return false;
        }

        return currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.AircraftStand;
    }

    /// <summary>
    /// Service vehicles also take the terminal number of the assigned object.
    /// </summary>
    public void AssignParkingObject(string parkingObjectReferenceID)
    {
        vehicleModel.assignedParkingObjectReferenceID = parkingObjectReferenceID;

        if (this is ServiceVehicleController)
        {
            (this as ServiceVehicleController).AssignedTerminalNbr = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(parkingObjectReferenceID).TerminalNumber;
        }
    }

    /// <summary>
    /// Resolves the parking object from its saved ID only when none is cached, and makes it the
    /// current dependency.
    /// </summary>
    public void SetCurrentParkingObject()
    {
        if (currentParkingObject == null)
        {
            currentParkingObject =  Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(vehicleModel.currentParkingObjectReferenceID) as IVehicleAccessible;
        }
        dependencyObject = currentParkingObject as PlaceableStructure;
    }

    /// <summary>
    /// True only when the assigned and the current parking object are the same object, whatever the
    /// vehicle's position.
    /// </summary>
    protected bool IsAtAssignedParkingObject()
    {
        SetCurrentParkingObject();

        var assignedParkingObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(vehicleModel.assignedParkingObjectReferenceID) as IVehicleAccessible;

        if (assignedParkingObject != null && currentParkingObject != null)
        {
            return assignedParkingObject == currentParkingObject;
        }
        return false;
    }

    /// <summary>
    /// True when the current object's space is within 5 units. A service vehicle not on a job is
    /// turned away from objects that forbid non-job parking. A missing object or space clears the
    /// current parking state.
    /// </summary>
    protected bool IsAtCurrentParkingObject()
    {
        if (!string.IsNullOrEmpty(vehicleModel.currentParkingObjectReferenceID))
        {
            if (currentParkingObject == null)
            {
                currentParkingObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(vehicleModel.currentParkingObjectReferenceID) as IVehicleAccessible;
            }

            if (currentParkingObject != null)
            {
                // Allow for service vehicle parking pass through
                if (this is ServiceVehicleController && (this as ServiceVehicleController).ServiceVehicleModel.currentActivity != Enums.ServiceVehicleActivity.PerformingJobTask && !currentParkingObject.NonJobTaskParkingAllowed)
                {
                    ResetCurrentParkingObject();
                    return false;
                }

                ParkingSpace parkingSpace = currentParkingObject.GetParkingSpaceByIndex(vehicleModel.parkingSpaceIndex);
                if (parkingSpace != null && Utils.GetDistance2D(Position, parkingSpace.Position) <= 5)
                {
                    return true;
                }
                else if (parkingSpace == null)
                {
                    ResetCurrentParkingObject();
                }
                return false;
            }
            else
            {
                ResetCurrentParkingObject();
                return false;
            }
        }
        else
        {
            ResetCurrentParkingObject();
        }
        return false;
    }

    /// <summary>
    /// Stands count as available while built and not marked for demolition; other objects answer
    /// through IsAvailable.
    /// </summary>
    protected bool IsCurrentParkingObjectAvailable()
    {
        SetCurrentParkingObject();
        if (currentParkingObject != null)
        {
            StandModel standModel = currentParkingObject as StandModel;
            if (standModel != null)
            {
                return standModel.isBuilt && !standModel.isMarkedForDemolish;
            }
            else if(currentParkingObject.IsAvailable())
            {
                return true;
            }
        }
        return false;
    }

    public void ResetAssignedParkingObject()
    {
        vehicleModel.assignedParkingObjectReferenceID = "";
    }

    /// <summary>
    /// Clears the ID, the space index (-1 means none) and the cached object together, so the lazy
    /// lookups do not bring back the old object.
    /// </summary>
    public void ResetCurrentParkingObject()
    {
        vehicleModel.currentParkingObjectReferenceID = "";
        vehicleModel.parkingSpaceIndex = -1;
        currentParkingObject = null;
    }

    public IVehicleAccessible GetAssignedParkingObject()
    {
        return Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(vehicleModel.assignedParkingObjectReferenceID) as IVehicleAccessible;
    }

    public IVehicleAccessible GetCurrentParkingObject()
    {
        SetCurrentParkingObject();
        return currentParkingObject;
    }

    /// <summary>
    /// Inside means a floor tile sits at the rounded position on the vehicle's floor.
    /// </summary>
    private bool IsInside()
    {
        return Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.RoundVectorToInt(FloorPosition), Enums.TileType.Floor);
    }

    public bool IsHaulingCargo() 
    {
        if (vehicleModel.HasAttachedTrailer)
        {
            SetCurrentAttachedTrailer();
            return currentAttachedTrailer != null ? currentAttachedTrailer.IsHaulingCargo() : false;
        }
        return false;
    }

    protected void Think(string logMessage)
    {
    }

    /* --- Virtual functions --- */
    public virtual void Startup(bool launchActivityCoroutine = false, bool suppressAudio = false)
    {
        IsOperated = true;

        audioManager.EnableDisableAllAudioSources(true);

        if (!suppressAudio)
        {
            audioManager.PlayStartSound();
            audioManager.PlayStopPersistentEngineSound(true);
        }

        if (!isUpdatingVehicleStates)
        {
            StartCoroutine(UpdateVehicleStates());
        }

        if (!isUpdatingVehicleLights)
        {
            StartCoroutine(UpdateVehicleLights());
        }
    }

    /// <summary>
    /// Clearing IsOperated also makes both update loops end on their next pass.
    /// </summary>
    protected virtual void ShutDown(bool suppressAudio = false)
    {
        IsOperated = false;

        if (!suppressAudio)
        {
            audioManager.PlayStopSound();
            audioManager.PlayStopPersistentEngineSound(false);
        }

        audioManager.EnableDisableAllAudioSources(false);

        ParticleSystemExtension.SetEmissionRate(exhaust, 0);

        lightManager.DisableLights();
    }

    bool isUpdatingVehicleStates;
    /// <summary>
    /// Runs every frame while operated. It derives the compass direction from rotation and raises
    /// engine pitch with speed, so speed 10 gives pitch 1.2. It emits exhaust only at speed 1 or
    /// less and flashes brake lights with sound while decelerating in view.
    /// </summary>
    protected IEnumerator UpdateVehicleStates()
    {
        isUpdatingVehicleStates = true;

        while (true)
        {
            vehicleModel.direction = Utils.GetDirectionBasedOnRotation(Utils.CorrectNegativeAngleValueAlt((int)transform.eulerAngles.z));

            if (audioManager.persistentEngineAudioSource != null)
            {
                audioManager.persistentEngineAudioSource.pitch = (currentSpeed / 50) + 1;
            }

            if (currentSpeed > 1)
            {
                ParticleSystemExtension.SetEmissionRate(exhaust, 0);
            }
            else
            {
                ParticleSystemExtension.SetEmissionRate(exhaust, 10);
            }

            if (isDecelerating && ShouldShowOnFloor(FloorManager.currentFloor))
            {
                lightManager.FlashBreakLights();
                audioManager.PlayBreakSound();
            }
            else
            {
                lightManager.ResetBreakLights();
            }

            if (!IsOperated)
            {
                isUpdatingVehicleStates = false;

                ParticleSystemExtension.SetEmissionRate(exhaust, 0);
                audioManager.EnableDisableAllAudioSources(false);
                break;
            }

            yield return null;
        }
    }

    bool isUpdatingVehicleLights;
    /// <summary>
    /// Switches lights when ShouldEnableLights changes, checking only once per randomMediumWait. It
    /// exits after the vehicle stops operating.
    /// </summary>
    private IEnumerator UpdateVehicleLights()
    {
        isUpdatingVehicleLights = true;

        while (true)
        {
            if (!lightManager.lightsEnabled && ShouldEnableLights)
            {
                lightManager.EnableLights();
            }
            else if (lightManager.lightsEnabled && !ShouldEnableLights)
            {
                lightManager.DisableLights();
            }

            if (!IsOperated)
            {
                isUpdatingVehicleLights = false;

                lightManager.DisableLights();
                break;
            }

            yield return randomMediumWait;
        }
    }

    /// <summary>
    /// The door state is saved on the model first, so a restore shows doors as they were.
    /// </summary>
    protected IEnumerator OpenDoors(bool useAlternativeAnimation = false)
    {
        vehicleModel.doorsOpen = true;
        doorManager.OpenDoors(useAlternativeAnimation);
        yield return Utils.oneSecondWait;
    }
    /// <summary>
    /// Door transforms are hidden one second after closing starts, after the close animation had
    /// time to play.
    /// </summary>
    protected IEnumerator CloseDoors(bool useAlternativeAnimation = false)
    {
        vehicleModel.doorsOpen = false;
        doorManager.CloseDoors(useAlternativeAnimation);
        yield return Utils.oneSecondWait;
        doorManager.ToggleTransformsToHide(false);
    }

    /// <summary>
    /// Only types with several looks get sprites here. Fresh spawns with randomizeVariation roll a
    /// new index, and saved ones keep theirs. The shadow reuses the chassis sprite, so its outline
    /// matches the body. The index values are always applied to the model.
    /// </summary>
    public virtual void SetVehicleVariation()
    {
        if (Singleton<TrafficController>.Instance.VehicleTypeHasMultipleAppearances(vehicleModel.vehicleType))
        {
            if (randomizeVariation && !vehicleModel.spawnFromSerializer)
            {
                vehicleModel.variationIndex = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetRandomSpriteIndexByVehicleType(vehicleModel.vehicleType, vehicleModel.vehicleSubType);
            }

            if (chassieSprite != null) 
            {
                chassieSprite.sprite = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetVehicleSpriteByVariationIndex(vehicleModel.vehicleType, vehicleModel.vehicleSubType, Enums.VehicleSpriteType.Chassie, vehicleModel.variationIndex);
            }
            if (windowsSprite != null)
            {
                windowsSprite.sprite = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetVehicleSpriteByVariationIndex(vehicleModel.vehicleType, vehicleModel.vehicleSubType, Enums.VehicleSpriteType.Windowws, vehicleModel.variationIndex);
            }
            shadowSprite.sprite = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetVehicleSpriteByVariationIndex(vehicleModel.vehicleType, vehicleModel.vehicleSubType, Enums.VehicleSpriteType.Chassie, vehicleModel.variationIndex);
        }

        vehicleModel.SetVehicleVariationIndexValues();
    }

    /// <summary>
    /// Swaps the material only when the inside state flips, then refreshes visibility. The trailer
    /// and link follow whenever the trailer's state differs.
    /// </summary>
    private void UpdateSpriteMaterials()
    {
        isInside = IsInside();

        if (isInsideReference != isInside)
        {
            SetMaterial(SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetLitNonLitMateral(!isInside));

            isInsideReference = isInside;
            ShowHide(FloorManager.currentFloor);
        }

        SetCurrentAttachedTrailer();

        if (currentAttachedTrailer != null)
        {
            if (currentAttachedTrailer.isInside != isInside)
            {
                currentAttachedTrailer.UpdateSpriteMaterials(SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetLitNonLitMateral(!isInside), isInside);
                if (TrailerAttachesByLink)
                {
                    currentTrailerLink.GetComponent<SpriteRenderer>().material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetLitNonLitMateral(!isInside);
                }
            }
        }
    }

    /// <summary>
    /// Applies the material for the given state unconditionally, down the whole trailer chain.
    /// </summary>
    protected void ForceSpriteMaterials(bool isInside)
    {
        Material material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetLitNonLitMateral(!isInside);
        SetMaterial(material);
        ForceSpriteMaterialsOnTrailers(material, isInside);
    }

    protected void ForceSpriteMaterialsOnTrailers(Material material, bool isInside)
    {
        if(vehicleModel.HasAttachedTrailer)
        {
            SetCurrentAttachedTrailer();
            currentAttachedTrailer?.ForceSpriteMaterials(material, isInside);
        }
    }

    /// <summary>
    /// Sprites tagged KeepMaterial keep their own material.
    /// </summary>
    protected virtual void SetMaterial(Material material)
    {
        for (int i = 0; i < allSprites.Length; i++)
        {
            if (allSprites[i] != null && !allSprites[i].gameObject.CompareTag("KeepMaterial"))
            {
                allSprites[i].material = material;
            }
        }
    }

	/// <summary>
	/// Fresh spawns get a contractor-shuttle orange, a fixed taxi yellow, a random chassis colour,
	/// or white. A colour assigned through ColorObject is never replaced. The colour then goes to
	/// the trailer and to every colourable part.
	/// </summary>
	protected virtual void SetColor()
    {
        /* We don't need to randomize if the vehicle spanwed from serialized data */
        if (!vehicleModel.spawnFromSerializer)
        {
            if(vehicleModel.vehicleType == Enums.VehicleType.ContractorShuttle)
            {
                vehicleModel.vehicleColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
            }
            else if (vehicleModel.vehicleSubType == Enums.VehicleSubType.Taxi)
            {
                vehicleModel.vehicleColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
            }
            else if (vehicleModel.RandomizeColor && !vehicleModel.hasAssignedColor)
            {
                vehicleModel.vehicleColor = Utils.RandomItemInCollection(SingletonNonDestroy<DataPlaceholder>.Instance.vehicleChassieColors);
            }
            else if (!vehicleModel.hasAssignedColor)
            {
                vehicleModel.vehicleColor = Color.white;
            }
        }

        if (hasTrailerAttached && currentAttachedTrailer != null)
        {
            currentAttachedTrailer.SetColor(vehicleModel.vehicleColor);
        }

        for (int i = 0; i < colorableParts.Length; i++)
        {
            colorableParts[i].color = vehicleModel.vehicleColor;
        }
    }

    /// <summary>
    /// Marking the colour as assigned keeps SetColor from randomizing it away later.
    /// </summary>
    public void ColorObject(Color color)
    {
        vehicleModel.vehicleColor = color;
        vehicleModel.hasAssignedColor = true;
        SetColor();
    }

    public Sprite GetFirstColorableSprite()
    {
        if(chassieSprite == null)
        {
            print("[WARNING]: Missing chassie sprite (intentional)!");
            return null;
        }
        return chassieSprite.sprite;
    }

    public Color GetFirstColorableSpriteColor()
    {
        if (chassieSprite == null)
        {
            return Color.white;
        }
        return chassieSprite.color;
    }

    /// <summary>
    /// Service vehicles show an employee operator, all others a passenger, picked by the model's
    /// operator index.
    /// </summary>
    public void SetOperatorSprite()
    {
        if (operatorSprite != null)
        {
            operatorSprite.sprite = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetOperatorSprite(this is ServiceVehicleController ? Enums.PersonType.Employee : Enums.PersonType.Passenger, vehicleModel.operatorIndex);
        }
    }

    /// <summary>
    /// Turning on reactivates each shadow at distance 0.25; turning off deactivates them.
    /// </summary>
    protected void EnableDisableVehicleShadows(bool status)
    {
        for (int i = 0; i < shadows.Length; i++)
        {
            ShadowHandler shadow = shadows[i];

            shadow.gameObject.SetActive(status);
            if (status)
            {
                shadow.SetShadowDistance(0.25f);
                if (!shadow.gameObject.activeInHierarchy)
                {
                    shadow.gameObject.SetActive(true);
                }
                shadow.ActivateShadow(false, true);
            }
            else if (shadow.gameObject.activeInHierarchy)
            {
                shadow.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Door animation and cargo door objects follow the saved door state.
    /// </summary>
    protected void SetVehicleAnimationState(bool useAlternativeAnimation = false)
    {
        bool setCargoDoorsState;
        if (vehicleModel.doorsOpen)
        {
            doorManager.OpenDoors(-1, 1, useAlternativeAnimation);
            setCargoDoorsState = true;
        }
        else
        {
            doorManager.CloseDoors(-1, 1, useAlternativeAnimation);
            setCargoDoorsState = false;
        }

        for (int i = 0; i < cargoDoors.Length; i++)
        {
            Utils.AttemptEnableDisableGameObject(cargoDoors[i].gameObject, setCargoDoorsState);
        }
    }

    /// <summary>
    /// Only the renderers are switched; the objects stay active.
    /// </summary>
    protected void ToggleVehicleSprites(bool status)
    {
        for (int i = 0; i < allSprites.Length; i++)
        {
            if (allSprites[i] != null)
            {
                allSprites[i].enabled = status;
            }
        }
    }

    /// <summary>
    /// Negating x and y scale turns the sprite 180 degrees while the -180 rotation turns it back.
    /// The vehicle looks unchanged, but its forward axis now points to the rear, so movement along
    /// local right drives it backward. The turn point is mirrored to match.
    /// </summary>
    protected void TogglePutInReverse()
    {
        transform.localScale = new Vector3(-transform.localScale.x, -transform.localScale.y, transform.localScale.z);
        transform.eulerAngles = new Vector3(0, 0, transform.eulerAngles.z - 180);
        turnPosition.transform.localPosition = new Vector3(-turnPosition.transform.localPosition.x, turnPosition.transform.localPosition.y, turnPosition.transform.localPosition.z);
        vehicleModel.isReversing = !vehicleModel.isReversing;
        if (vehicleModel.isReversing)
        {
            audioManager.PlayReverseSound();
        }
        else
        {
            audioManager.StopReverseSound();
        }
    }
    /// <summary>
    /// Resets scale and turn point without touching rotation. The absolute value applies to all
    /// three turn point components.
    /// </summary>
    protected void ForceSetNonReverse()
    {
        transform.localScale = Vector3.one;
        turnPosition.transform.localPosition = new Vector3(Math.Abs(turnPosition.transform.localPosition.x), Math.Abs(turnPosition.transform.localPosition.y), Math.Abs(turnPosition.transform.localPosition.z));
        vehicleModel.isReversing = false;
        audioManager.StopReverseSound();
    }

    /// <summary>
    /// Flips windows and chassis on x or y depending on flipX, and flips the doors too.
    /// </summary>
    public virtual void FlipSprites(bool value)
    {
        if (canFlipSprites)
        {
            if (flipX)
            {
                if (windowsSprite != null)
                {
                    windowsSprite.flipX = value;
                }

                if (chassieSprite != null)
                {
                    chassieSprite.flipX = value;
                }
            }
            else
            {
                if (windowsSprite != null)
                {
                    windowsSprite.flipY = value;
                }

                if (chassieSprite != null)
                {
                    chassieSprite.flipY = value;
                }
            }
            doorManager.FlipAllDoors(value);
        }
    }

    public void ToggleDriver(bool status)
    {
        Utils.AttemptEnableDisableGameObject(operatorSprite?.gameObject, status);
    }

    /// <summary>
    /// Returns the amount actually removed. Example: with 10 loaded, a request of 4 leaves 6 and
    /// returns 4. A request of 15, or exactly 10, returns 10 and empties the load.
    /// </summary>
    public float UnloadGoods(float requestedUnloadQuantity)
    {
        if ((CurrentQuantityLoadedGoods - requestedUnloadQuantity) > 0)
        {
            CurrentQuantityLoadedGoods -= requestedUnloadQuantity;
        }
        else
        {
            requestedUnloadQuantity = CurrentQuantityLoadedGoods;
            CurrentQuantityLoadedGoods = 0;
        }
        UpdateGoodsLoadSprite();
        return requestedUnloadQuantity;
    }

    /// <summary>
    /// Accepts only loads that fit, unless the maximum is -1. Example: max 20 with 18 loaded
    /// rejects 3 and changes nothing.
    /// </summary>
    public bool AttemptLoadGoods(float requestedLoadQuantity)
    {
        if ((CurrentQuantityLoadedGoods + requestedLoadQuantity) <= vehicleModel.maxQuantityLoadedGoods || vehicleModel.maxQuantityLoadedGoods == -1)
        {
            CurrentQuantityLoadedGoods += requestedLoadQuantity;
            UpdateGoodsLoadSprite();
            return true;
        }
        return false;
    }

    public bool AttemptLoadSingleGoods()
    {
        return AttemptLoadGoods(1);
    }

    public float GetGoodsLoadPercentage()
    {
        return Utils.CalculatePercentage(CurrentQuantityLoadedGoods, vehicleModel.maxQuantityLoadedGoods);
    }

    /// <summary>
    /// Switches between the empty and the loaded sprite at 0.25 of GetGoodsLoadPercentage. It only
    /// reloads the sprite when that state changes or no sprite is set yet.
    /// </summary>
    public void UpdateGoodsLoadSprite()
    {
        if (goodsLoadSprite != null)
        {
            var goodsLoadPercentage = GetGoodsLoadPercentage();
            var haulIsNotEmpty = goodsLoadPercentage >= 0.25f;

            if(haulIsNotEmpty != this.haulIsNotEmpty || goodsLoadSprite.sprite == null)
            {
                goodsLoadSprite.sprite = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetVehicleGoodsLoadSprite(vehicleModel.vehicleType, vehicleModel.vehicleSubType, haulIsNotEmpty);
                goodsLoadSprite.enabled = true;
                this.haulIsNotEmpty = haulIsNotEmpty;
            }
        }
    }
    private bool haulIsNotEmpty = false;
    public virtual void AttemptRemoveWorldNotification()
    {
    }

    public void ResetCompanyLogo()
    {
        if (companyLogoSprite != null)
        {
            companyLogoSprite.sprite = null;
        }
        SetCurrentAttachedTrailer();
        if (currentAttachedTrailer != null)
        {
            currentAttachedTrailer.ResetCompanyLogo();
        }
    }

    /// <summary>
    /// Sends the vehicle to any arrival tunnel with no exclusions and resets the path failure
    /// count.
    /// </summary>
    private void VerifyPosition()
    {
        WorldEntranceTunnel worldEntranceTunnel = Singleton<TrafficController>.Instance.GetWorldEntranceTunnel(Enums.TravelDirection.Arrival, null, Enums.VehicleType.All, Enums.VehicleSubType.Unspecified);
        if (worldEntranceTunnel != null)
        {
            Singleton<TrafficController>.Instance.AssignVehicleToWorldTunnelEntrance(worldEntranceTunnel, this);
        }
        pathFailedCounter = 0;
    }

    /// <summary>
    /// Pauses every onboard person that still exists and drops IDs that no longer resolve. The
    /// removal is a second pass, since removing inside the index loop would skip entries.
    /// </summary>
    public void VerifyAllOnboardPersons()
    {
        var personReferenceIDList = vehicleModel.onboardPersonReferenceIDs;
        List<string> missingReferenceIDs = new List<string>();

        for (int i = 0; i < personReferenceIDList.Count; i++)
        {
            PersonController personController = Singleton<AirportController>.Instance.GetPersonByReferenceID<PersonController>(personReferenceIDList[i]);
            if (personController != null)
            {
                personController.PersonModel.isPaused = true;

                continue;
            }
            missingReferenceIDs.Add(personReferenceIDList[i]);
        }

        for (int i = 0; i < missingReferenceIDs.Count; i++)
        {
            personReferenceIDList.Remove(missingReferenceIDs[i]);
        }
    }

    /// <summary>
    /// Inactive renderers are included, so hidden parts still get materials.
    /// </summary>
    protected void UpdateSpritesInObject()
    {
        allSprites = spriteTransform.GetComponentsInChildren<SpriteRenderer>(true);
    }

    /// <summary>
    /// Only tells sameness: 0 for the same reference ID, otherwise 1, so it does not give an order.
    /// </summary>
    public int CompareTo(VehicleController other)
    {
        if (!other.ReferenceID.Equals(ReferenceID)) return 1;
        return 0;
    }

    /// <summary>
    /// A vehicle hidden for its world exit stays hidden whatever floor is viewed.
    /// </summary>
    public virtual void ShowHide(int floor)
    {
        if (isHidden)
        {
            return;
        }
        EnableDisableAppearance(ShouldShowOnFloor(floor));
    }

    bool isHidden;
    /// <summary>
    /// Switches every visible or audible part together: sprites, link, lights, audio, exhaust and
    /// doors.
    /// </summary>
    void EnableDisableAppearance(bool status)
    {
        Utils.AttemptEnableDisableGameObject(spriteTransform.gameObject, status);
        Utils.AttemptEnableDisableGameObject(currentTrailerLink?.gameObject, status);
        lightManager.ActivateDeactivateLights(status);
        audioManager.ToggleAudioSources(status);
        Utils.AttemptEnableDisableGameObject(exhaust.gameObject, status);
        doorManager.ToggleAllDoors(status);
    }

    /// <summary>
    /// Outside vehicles on non-negative floors show on every non-negative floor view. Example:
    /// outside on floor 0 while viewing floor 2 is shown; inside on floor 0 is hidden. Viewing
    /// floor -1 shows only vehicles on -1.
    /// </summary>
    public bool ShouldShowOnFloor(int floor)
    {
        if (!isInside && floor >= 0)
        {
            return floor >= 0 && Floor >= 0;
        }
        return Floor == floor;
    }

    /* Investigation related */
    public virtual bool InvokeInvestigationState()
    {
        Singleton<CameraController>.Instance.CenterCameraOnObject(FloorPosition, 10);
        return true;
    }
}
