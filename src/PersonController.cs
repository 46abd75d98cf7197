/*
 * Runs one simulated person: it launches, pauses and resumes the person, walks it along grid paths
 * from PathRequestManagerPerson, and provides the activity steps (queues, desks, security,
 * transit, relief items, rooms, wandering) that subclasses chain together. Most steps check their
 * target with a CantProceedWith helper, then start a GoToPosition or Wait coroutine that names a
 * callback. ContinueNextActivityAction later fires that callback, resumes a paused coroutine or
 * starts a stored one. Steps usually end by invoking processNextActivityAction or
 * cancellationAction, which this class never assigns. VerifyCurrentPosition keeps zone permissions
 * in line with the node underfoot and teleports displaced people, and a mind-control mode hands
 * the person to keyboard input.
 */
using static Enums;
using MEC;
using Nodes;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract base for people. The interfaces are served by members below: SwapIndex keeps index
/// wrappers current, CompareTo only tests reference equality, GetGameWorldClickData and CanClickOn
/// handle clicks, and Transform and floor visibility serve camera following and multi-floor
/// display.
/// </summary>
public abstract class PersonController : MonoBehaviour, IPoolableObject, IGameWorldClickHandler, IMultipleHighlightInvoker, IInvestigatable, IIndexable, System.IComparable<PersonController>, ICameraFollowable, IMultipleFloorObject
{
    /// <summary>
    /// Secure-zone exits whose paths failed. GetSecureZoneExit passes this set to
    /// ItemsManager.GetSecureZoneExit, and SetCurrentSecureZoneExit empties it once no exit is
    /// assigned.
    /// </summary>
    protected HashSet<byte[]> failedSecureZoneExitReferences = new HashSet<byte[]>();
    /// <summary>
    /// -1 means not yet computed. Otherwise it holds the number of SecureAreaExit items in the
    /// person's area. GetSecureZoneExit or SetCurrentSecureZoneExit fills it in on first use, and
    /// it returns to -1 together with the failed set.
    /// </summary>
    protected int maxAllowedLeaveSecureZonePathAttempts = -1;

    [Header("--- Person Controller ---")]
    public PersonModel PersonModel;
    /// <summary>
    /// Set by Launch and Resume. Resume runs a full Launch while this is false, and
    /// RemovePersonFromWorld unsubscribes from FloorManager only when it is true.
    /// </summary>
    public bool hasBeenLaunched;

    protected int incidentThresholdCounter;

    [Header("Positioning Variables")]

    #region POSITIONING VARIABLES
    protected bool activityDeterminationInitialized;
    /// <summary>
    /// Continuation after a step succeeds. Most steps pass false. MoveThroughStaticQueue passes
    /// actionsHasBeenReset. It is not assigned in this class.
    /// </summary>
    protected Action<bool> processNextActivityAction;
    /// <summary>
    /// Invoked with true and a reason string whenever a step cannot go on, including every
    /// CantProceedWith failure and every walk that ends with a message. It is not assigned in this
    /// class.
    /// </summary>
    protected Action<bool, string> cancellationAction;
    /// <summary>
    /// Invoked when the static queue points no longer match what the person expects (the back point
    /// changed, the saved index is past the queue, or no next point exists). It is not assigned in
    /// this class.
    /// </summary>
    protected Action restartStaticQueueingAction;
    /// <summary>
    /// Passed as coroutineToPause by detour moves such as sidesteps and short wanders. That
    /// coroutine pauses during the detour, and ContinueNextActivityAction resumes it afterwards. It
    /// is not assigned in this class.
    /// </summary>
    protected CoroutineHandle parentCoroutine;

    /// <summary>
    /// These three fields hold the continuation of the latest GoToPosition or Wait call. Each new
    /// call overwrites all three, so only the most recent continuation fires.
    /// ResetMovementVariables clears them.
    /// </summary>
    private CoroutineHandle coroutineToPause;
    private IEnumerator<float> coroutineToStart;
    private Action actionToInvoke;
    /// <summary>
    /// Waypoints from the last successful path request; null means no path. OnPathFound sets it and
    /// CompleteMovement clears it. GoToPosition treats a path that becomes null mid-walk as
    /// revoked.
    /// </summary>
    protected PersonNode[] currentPath;
    /// <summary>
    /// Index into currentPath of the waypoint being approached. ResetMovementVariables sets it to
    /// -1 and each walk starts at 0. It can run one past the end after the last waypoint.
    /// </summary>
    protected int currentWaypointIndex;
    /// <summary>
    /// Grid node this queueing person holds occupancy on. Occupancy is keyed by this person's bytes
    /// plus the queueing object's bytes; null means no node is held.
    /// </summary>
    public PersonNode currentNode;
    /// <summary>
    /// Waypoint being walked toward. AttemptCycleNode moves occupancy onto it once nobody else
    /// holds it.
    /// </summary>
    public PersonNode nextNode;
    [Space]
    public bool hasRequestedPath;
    /// <summary>
    /// Result of the latest path request, copied in by OnPathFound.
    /// </summary>
    public bool pathFound;
    /// <summary>
    /// False while a path request is outstanding. GoToPosition polls it once per frame, and
    /// OnPathFound sets it true whether or not a path was found.
    /// </summary>
    public bool pathValidated;
    /// <summary>
    /// True only while waiting out a Teleport transition. ShouldShowOnFloor hides the person for
    /// that time.
    /// </summary>
    private bool isTransitioningOnElevator;
    /// <summary>
    /// Floor being moved to during a transition. While isTransitioning is set, ShouldShowOnFloor
    /// shows the person on this floor and on Floor.
    /// </summary>
    public int transitioningFloor;
    /// <summary>
    /// Read by Rest. When true, the rest loop waits a long random time, clears the flag and ends
    /// normally, which runs processNextActivityAction.
    /// </summary>
    public bool shouldBreakActivity;
    /// <summary>
    /// Polled each GoToPosition iteration. When true, the walk ends with the new-task cancellation.
    /// </summary>
    protected bool shouldCancelActivity;
    /// <summary>
    /// Raised by zone mismatches in VerifyCurrentPosition, which attempts a teleport at 5 or more.
    /// SetAsDisplaced and the secure-zone dead-end check set it to 10. SetPersonForGenericZone and
    /// SetPersonForSpecificZone reset it to 0.
    /// </summary>
    protected int displacementErrorCounter;
    /// <summary>
    /// Failed path requests: OnPathFound adds one per failure and zeroes it on success.
    /// VerifyCurrentPosition acts at 3 (secure-zone dead end), 5 (global zone) and 10 (teleport).
    /// </summary>
    protected int pathErrorCounter;
    /// <summary>
    /// Stops ActivateMovement from restarting the walk animation every frame. DeactivateMovement
    /// clears it.
    /// </summary>
    private bool walkingAnimationActivated;
    /// <summary>
    /// Origin for every WalkAround attempt after the first, so repeated attempts stay around the
    /// spot where walking around began.
    /// </summary>
    private Vector3 startWalkAroundPosition;
    protected bool hasAttemptedWalkingAround;
    /// <summary>
    /// Whether the current walk uses running speed. GoToPosition compares it with
    /// PersonModel.shouldRun at each waypoint. OnUpdateNeeds drains energy while it is true and the
    /// person is not queueing.
    /// </summary>
    protected bool isRunning;
    /// <summary>
    /// Passed to processNextActivityAction when a static queue finishes. It is not set in this
    /// class.
    /// </summary>
    protected bool actionsHasBeenReset;
    /// <summary>
    /// Set when security or a secure-zone exit changes the person's zone. It is not read in this
    /// class.
    /// </summary>
    protected bool hasTransitionedArea;
    #endregion

    #region INTERACTION VARIABLES
    /// <summary>
    /// Transform the person goes to for the current interaction. SetCurrentInteractionItemPoint
    /// rebuilds it from the item and the stored index when it is null.
    /// </summary>
    protected Transform currentInteractionPoint;
    /// <summary>
    /// Static queue point this person holds occupancy on. nextQueuePoint is the point they are
    /// moving toward.
    /// </summary>
    protected InteractionItemModel currentQueuePoint;
    protected InteractionItemModel nextQueuePoint;
    /// <summary>
    /// Start of queueing in continuous game time, used for time-queued ratings. DateTime.MinValue
    /// means not started, so re-entering a queue keeps the first start time until
    /// ResetMovementVariables.
    /// </summary>
    protected DateTime timeStartedQueueing;
    /// <summary>
    /// Object the current step depends on. Each SetCurrent... helper overwrites it, and
    /// CantProceedWithAction cancels when it comes back null.
    /// </summary>
    public PlaceableObject dependencyObject;
    /// <summary>
    /// Transit structure in use. SetCurrentTransitStructure rebuilds it from
    /// currentTransitStructureReferenceID when it is null.
    /// </summary>
    protected IPersonTransportationObject currentTransitStructure;
    protected InteractionItemModel currentInteractionItem;
    protected PlaceableRoom currentRoom;
    protected SecurityAreaExitController currentSecureZoneExit;
    /// <summary>
    /// Object whose reference bytes, together with this person's, key grid node occupancy.
    /// SetCurrentInteractionItem, SetCurrentTransitStructure and OverridePreferredDesk set it.
    /// </summary>
    protected PlaceableObject currentQueueingObject;
    /// <summary>
    /// Desk whose queuer count includes this person.
    /// IncreaseDecreaseCurrentQueueingObjectCount(false) lowers the count and clears this field.
    /// </summary>
    protected DeskController currentQueueingDesk;
    protected int nbrOfAllowedActivityAttempts;
    /// <summary>
    /// Deadline in continuous game time, shared by several steps: being stuck in a queue (30
    /// minutes), waiting at transit (120) and using a relief item (10). Starting one of these
    /// overwrites any earlier deadline.
    /// </summary>
    protected DateTime activityCompletionTime;
    protected TimeSpan activityCompletionSpan;
    #endregion

    #region BEHAVIOURAL VARIBLES
    /// <summary>
    /// Pooled UI pieces. ShowHide toggles whichever of them are present to match the person's
    /// visibility.
    /// </summary>
    protected ProgressBarUI progressBar;
    protected InteractionEffectHandler interactionEffect;
    /// <summary>
    /// Non-null only while a bubble is shown. StopSpeaking is handed to the bubble as its callback
    /// and clears this field together with isSpeaking.
    /// </summary>
    SpeechBubbleUI speechBubble;
    protected bool isSpeaking;
    #endregion

    #region PROPERTIES
    [HideInInspector]
    public Vector2[] personHitboxes;
    public List<string> log;

    /// <summary>
    /// Chosen in Launch. It selects which X-ray drop point, asset start point and metal detector
    /// entry, detection and exit points this person uses.
    /// </summary>
    protected int deskPositioningIndex;
    protected bool cameraFollows;

    /// <summary>
    /// Longest 2D distance allowed for the final direct leg in GoToPosition. A farther secondary
    /// target cancels the walk instead.
    /// </summary>
    protected virtual float MaxDirectAdjustmentDistance => 50f;

    protected PersonNode currentInteractionNode;
    protected DynamicArray<PersonNode> tempPersonNodeList;
    protected Transform tempTransformPosition;

    // building keys
    public bool hasTerminalAbove;
    public bool isInside;
    /// <summary>
    /// Last isInside value pushed to the asset renderer. UpdateSpriteMaterials only refreshes when
    /// isInside differs from it.
    /// </summary>
    bool isInsideReference;

    protected CommercialFlightModel tempFlight;
    protected DeskController tempDesk;

    public bool showGizmos;
    /// <summary>
    /// Start and target nodes reported by a failed path request whenever it returns a two-node
    /// array.
    /// </summary>
    protected PersonNode latestStartNode;
    protected PersonNode latestTargetNode;

    /// <summary>
    /// Shortcuts into PersonModel; each of them needs PersonModel to be set.
    /// </summary>
    public string ObjectName => PersonModel.FullName;
    public Reference Reference => PersonModel.reference;
    public string ReferenceID => PersonModel.ReferenceID;
    public byte[] ReferenceBytes => Reference.referenceBytes;
    public AssetHandler AssetHandler => PersonModel.assetHandler;
    public MoveData MoveData => PersonModel.moveData;
    public Vector3 Position
    {
        get => MoveData.position;
        set => MoveData.Position = value;
    }
    public Quaternion Rotation
    {
        get => MoveData.rotation;
        set => MoveData.rotation = value;
    }
    /// <summary>
    /// Position with its z replaced by Floor. Setting it also sets Floor from the truncated z; for
    /// example, z = 2.7 puts the person on floor 2.
    /// </summary>
    public Vector3 FloorPosition
    {
        get => Utils.SetZ(Position, Floor);
        set
        {
            Position = value;
            Floor = (int)value.z;
        }
    }
    /// <summary>
    /// Derived controllers override this to choose their pool; the base reports Unspecified.
    /// </summary>
    public virtual ObjectPoolType ObjectPoolType => ObjectPoolType.Unspecified;
    public Vector2 ObjectAreaSize => personHitboxes[0];
    /// <summary>
    /// True from the start of GoToPosition until CompleteMovement.
    /// </summary>
    public bool currentlyGoingToPosition;
    public Vector3 WorldNotificationContainerDimensions => new Vector3(0.5f, 0.1f, 1);
    public Transform Transform => transform;
    public int Index { get; set; }
    /// <summary>
    /// Always returns a new empty list and ignores assignment, so anything added to the returned
    /// list is not kept.
    /// </summary>
    public List<WorldNotificationHandler> WorldNotifications { get => new List<WorldNotificationHandler>(); set { } }
    /// <summary>
    /// Set by Wander after it picks a slow speed, so GoToPosition does not replace that speed.
    /// ResetMovementVariables clears it.
    /// </summary>
    protected bool customSpeedSet;

    /// <summary>
    /// Positions of this person in FloorManager's array and the airport controller's array.
    /// SwapIndex updates them when those arrays move entries.
    /// </summary>
    public IndexWrapper floorManagerIndex;
    public IndexWrapper airportControllerIndex;
    /// <summary>
    /// Assigning a different floor re-evaluates visibility for the viewed floor and moves MoveData
    /// to that z. Assigning the current floor does nothing.
    /// </summary>
    public int Floor
    {
        get => PersonModel.floor;
        set
        {
            if (PersonModel.floor != value)
            {
                PersonModel.floor = value;
                ShowHide(FloorManager.currentFloor);
                MoveData.SetZ(Floor);
            }
        }
    }
    #endregion

    #region OVERRIDABLE
    /// <summary>
    /// Pool setup only hides the object. Person state is prepared later by InitializePerson and
    /// Launch.
    /// </summary>
    public void Initialize()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Drops every cached reference from a previous use, so a pooled controller starts clean.
    /// Overrides extend this.
    /// </summary>
    public virtual void InitializePerson()
    {
        // One hitbox of size 1 by 1, read by ObjectAreaSize and the click data.
        personHitboxes = new Vector2[1] { Vector2.one };
        currentInteractionPoint = null;
        currentQueuePoint = null;
        nextQueuePoint = null;
        dependencyObject = null;
        currentTransitStructure = null;
        currentInteractionItem = null;
        currentRoom = null;
        currentSecureZoneExit = null;
        currentQueueingObject = null;
        currentQueueingDesk = null;
    }

    /// <summary>
    /// Brings the person into the world: activates it, subscribes it to need updates (unless
    /// activity execution is ignored), movement and floor visibility, and sets it idle. A person
    /// restored from a save gets its position verified; a new one records its arrival time.
    /// </summary>
    public virtual void Launch()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        if (!PersonModel.ignoreActivityExecution)
        {
            // The needs system calls back OnUpdateNeeds, which leads to
            // AttemptDetermineNextActivity.
            PersonNeedUpdateSystem.SubscribeToSystem(new PersonNeedUpdateSystem.PersonNeedData { referenceBytes = ReferenceBytes, needs = PersonModel.needs, updateNeedsCallback = OnUpdateNeeds });
        }
        deskPositioningIndex = Utils.RandomRangeI(0, 1);
        MoveData.SubscribeToMovement();
        // Registers for floor visibility. The returned index is kept current by SwapIndex and
        // released in RemovePersonFromWorld.
        floorManagerIndex = FloorManager.Subscribe(this, false);

        MoveData.SetZ(Floor);
        hasBeenLaunched = true;
        PersonModel.personAnimationData.Idle();
        if (!PersonModel.spawnedFromSerializer)
        {
            PersonModel.timeArrivedAtAirport = Singleton<TimeController>.Instance.GetCurrentWorldTime();
        }
        else
        {
            VerifyCurrentPosition();
        }
        UpdateSpriteMaterials(true);
    }

    /// <summary>
    /// StopAllCoroutines affects Unity coroutines started on this behaviour, such as
    /// ControlSubject; coroutines run through Timing are separate. With disable the object is
    /// hidden and marked paused. With removeFromAirport the person also leaves the airport, loses
    /// leaving and deboarding flags, and rests at home.
    /// </summary>
    public virtual void Pause(bool removeFromAirport, bool disable = true)
    {
        StopAllCoroutines();
        if (disable)
        {
            gameObject.SetActive(false);
            PersonModel.isPaused = true;
        }
        activityDeterminationInitialized = false;
        if (removeFromAirport)
        {
            PersonModel.isAtAirport = false;
            PersonModel.isLeaving = false;
            PersonModel.hasDeboarded = false;
            PersonModel.needs.isRestingAtHome = true;
        }
        // Not clickable until Resume adds it back.
        Singleton<SelectionController>.Instance.RemoveClickableObjectFromList(this);
    }

    /// <summary>
    /// Returns true only when a paused, already launched person is simply reactivated. Otherwise it
    /// runs a full Launch and returns false. In both cases the person stops resting at home, is
    /// unpaused, and becomes clickable again.
    /// </summary>
    public virtual bool Resume()
    {
        bool resumed;
        // A person that was never paused, or never launched, gets a full Launch.
        if (!PersonModel.isPaused || !hasBeenLaunched)
        {
            Launch();
            resumed = false;
        }
        else
        {
            gameObject.SetActive(true);
            resumed = true;
        }
        PersonModel.needs.isRestingAtHome = false;
        PersonModel.isPaused = false;
        hasBeenLaunched = true;
        Singleton<SelectionController>.Instance.AddClickableObjectToList(this);
        return resumed;
    }

    public virtual void Reset() { }

    /// <summary>
    /// Hooks for subclasses; the base versions do nothing.
    /// </summary>
    protected virtual void AttemptDetermineNextActivity() { }

    protected virtual void InvokeProcessNextActivityAction() { }

    /// <summary>
    /// Fires the stored continuation by priority: the action if one is set, otherwise resume the
    /// paused coroutine, otherwise start the stored coroutine. At most one of the three runs.
    /// </summary>
    protected void ContinueNextActivityAction()
    {
        if (actionToInvoke != null)
        {
            actionToInvoke?.Invoke();
        }
        else if (coroutineToPause != default(CoroutineHandle))
        {
            Timing.ResumeCoroutines(coroutineToPause);
        }
        else if (coroutineToStart != null)
        {
            Timing.RunCoroutine(coroutineToStart);
        }
    }

    /// <summary>
    /// Called when an indexed array moves this entry to a new slot. The wrapper whose ArrayID
    /// matches gets the new index, and FloorManager's wrapper is checked first.
    /// </summary>
    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
            return;
        }
        if (airportControllerIndex.ArrayID == arrayHashCode)
        {
            airportControllerIndex.Index = newIndex;
        }
    }
    #endregion

    #region INTERACTORS
    /// <summary>
    /// Returns null when the model is not of type T.
    /// </summary>
    public T GetModel<T>() where T : PersonModel { return PersonModel as T; }
    /// <summary>
    /// Unity overloads equality for destroyed objects, so this reports false once the controller
    /// has been destroyed.
    /// </summary>
    public bool DoesGameObjectExist() { return this != null; }
    public GameWorldClickData GetGameWorldClickData()
    {
        return new GameWorldClickData(PersonModel.Position, personHitboxes, Vector2.zero, 0f, false);
    }
    /// <summary>
    /// Clickable only while the person is visible on the floor being viewed.
    /// </summary>
    public bool CanClickOn(Enums.MouseClick mouseClick) { return ShouldShowOnFloor(FloorManager.currentFloor); }
    #endregion

    #region POSITIONING
    /// <summary>
    /// Walks the person to a target, then fires the continuation stored in the three shared fields.
    /// With usePath it requests a grid path and walks it node by node, handling transitions, queue
    /// occupancy, disruption and desk switching. Then, or directly without a path, it walks
    /// straight to secondaryTargetVector and can rotate. Every exit goes through CompleteMovement,
    /// which either cancels with a reason or continues.
    /// </summary>
    public IEnumerator<float> GoToPosition(bool usePath, Vector3 primaryTargetVector, Vector3 secondaryTargetVector, Vector3 rotationVector, bool shouldRotate, bool rotationVectorIsPosition, CoroutineHandle coroutineToPause, IEnumerator<float> coroutineToStart = null, Action actionToInvoke = null, bool setFloor = false, int floor = 0, bool secureNode = false, bool allowFailedPath = false)
    {
        // Overwrites any continuation stored by an earlier, unfinished walk or wait.
        this.coroutineToPause = coroutineToPause;
        this.coroutineToStart = coroutineToStart;
        this.actionToInvoke = actionToInvoke;
        // The given coroutine waits while this one walks; ContinueNextActivityAction resumes it at
        // the end.
        if (coroutineToPause != default(CoroutineHandle))
        {
            Timing.PauseCoroutines(coroutineToPause);
        }
        // The zero vector means "no secondary target". With setFloor it gets the same SetZ as the
        // targets, so a zero secondary target still compares equal to it at the final check.
        Vector3 adjustedDefaultVector = Vector3.zero;
        if (setFloor)
        {
            primaryTargetVector = Utils.SetZ(primaryTargetVector, floor);
            secondaryTargetVector = Utils.SetZ(secondaryTargetVector, floor);
            adjustedDefaultVector = Utils.SetZ(adjustedDefaultVector, floor);
        }
        // canMove starts true so a blocked state left from an earlier queue does not stall this
        // walk.
        PersonModel.canMove = true;
        PersonModel.startPosition = PersonModel.FloorPosition;
        // Field declared further down. It counts disrupted checks, and a re-path at 5 or more ends
        // the walk.
        pathDisruptionCounter = 0;

        currentlyGoingToPosition = true;
        // Arrival radius in world units for waypoints and for the final target.
        float currentAcceptedTargetDistance = 0.1f;

        // A queueing person always walks, even when asked to run.
        isRunning = PersonModel.shouldRun && !PersonModel.isQueueing;

        if (!customSpeedSet)
        {
            // Running speed is drawn from 5 to 7 and walking speed from 2.75 to 3.4, unless Wander
            // already set a custom speed.
            MoveData.SetSpeed(isRunning ? Utils.RandomRangeF(5f, 7f) : Utils.RandomRangeF(2.75f, 3.4f), true);
        }

        if (!PersonModel.permissions.globalAccess)
        {
            // Without global access, a running person uses a node usage modifier of 0.25 instead
            // of 1.
            PersonModel.permissions.nodeUsageModifier = isRunning ? 0.25f : 1f;
        }

        // For a direct move, the final leg below goes straight to the primary target.
        if (!usePath)
        {
            secondaryTargetVector = primaryTargetVector;
        }

        if (usePath)
        {
            // Re-requests after a disruption also path to finalPosition, so retargeting means
            // rewriting this value.
            PersonModel.finalPosition = primaryTargetVector;

            // Limit on how often the static queue entry target may be reset before the walk gives
            // up.
            int finalPositionAlternationCounter = 0;
            int maxFinalPositionAlternationsAllowed = 5;

            if (!PersonModel.ignoreActivityExecution)
            {
                // A new walk clears any path-issue problem recorded for this person.
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.PathIssue, ReferenceBytes);
            }

            // A path is requested only when none is held; an existing currentPath is walked as it
            // is.
            if (currentPath == null)
            {
                pathFound = false;
                pathValidated = false;
                hasRequestedPath = true;

                // Contractors use their own request method. Both request types report to
                // OnPathFound and pass Think as the log callback.
                if (this is ContractorController)
                {
                    Singleton<PathRequestManagerPerson>.Instance.RequestContractorPath(PersonModel.FloorPosition, PersonModel.finalPosition, OnPathFound, PersonModel.permissions, Think);
                }
                else
                {
                    Singleton<PathRequestManagerPerson>.Instance.RequestPath(PersonModel.FloorPosition, PersonModel.finalPosition, OnPathFound, PersonModel.permissions, Think);
                }
                // Waits one frame at a time; OnPathFound sets pathValidated whether or not a path
                // was found.
                while (!pathValidated)
                {
                    yield return Timing.WaitForOneFrame;
                }

                if (!pathFound)
                {
                    // allowFailedPath makes a failed request continue to the next action instead
                    // of cancelling.
                    CompleteMovement("path not found: from " + PersonModel.FloorPosition + " to " + PersonModel.finalPosition, allowFailedPath);
                    yield break;
                }

                // Hook for subclasses to clear a path-problem notification after a successful
                // request.
                AttemptRemoveWorldNotification();
            }

            if (currentPath != null)
            {
                currentWaypointIndex = 0;
                nextNode = currentPath[currentWaypointIndex];
                PersonModel.moveData.SetTarget(nextNode.worldPosition, true);
                // finalPosition becomes the path's last node, which can differ from the point that
                // was requested.
                PersonModel.finalPosition = currentPath[currentPath.Length - 1].worldPosition;

                // A queueing person first claims the node it stands on. It waits in short random
                // intervals while someone else holds that node, and stops waiting after a random
                // limit of 15 to 30 checks.
                if (PersonModel.isQueueing && currentQueueingObject != null)
                {
                    currentNode = SingletonNonDestroy<GridController>.Instance.GetNearestNode(PersonModel.FloorPosition, PersonModel.permissions, true);
                    int timeoutCounter = 0;
                    int timeoutLimit = Utils.RandomRangeI(15f, 30f);
                    while (currentNode != null && currentQueueingObject != null && currentNode.IsOccupied(ReferenceBytes, currentQueueingObject.ReferenceBytes))
                    {
                        yield return Timing.WaitForSeconds(Utils.RandomVeryShortWait);
                        if (++timeoutCounter > timeoutLimit)
                        {
                            break;
                        }
                    }
                    // Anything revoked during those waits ends the walk.
                    if (currentPath == null || currentNode == null || currentQueueingObject == null)
                    {
                        CompleteMovement("path revoked");
                        yield break;
                    }
                    // Occupancy is taken only if the wait did not time out. After a timeout the
                    // person walks on without holding the node.
                    if (timeoutCounter < timeoutLimit)
                    {
                        currentNode.Occupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
                    }
                }
                else
                {
                    // Without a queueing object, the walk is not treated as queueing.
                    PersonModel.isQueueing = false;
                }

                // Countdown to the next check for a better desk. It drops at 692 and while blocked
                // at 775, and is redrawn from 15 to 30 after a switch.
                int updatePreferredDeskReductionCounter = Utils.RandomRangeI(15, 30);
                DeskController potentialPreferredDesk = null;
                while (true)
                {
                    if (shouldCancelActivity)
                    {
                        CompleteMovement("new task assigned");
                        yield break;
                    }

                    // The current waypoint is reached: handle any transition on it, then advance
                    // to the next waypoint.
                    if (PersonModel.moveData.distanceToTarget <= currentAcceptedTargetDistance)
                    {
                        // transition
                        if (nextNode != null && nextNode.IsTransitionNode && nextNode.transitionData.isActivated && nextNode.transitionData.transitionType != Enums.TransitionType.None)
                        {
                            // Passengers skip Stand transitions and just walk on; everyone else
                            // uses them.
                            if (nextNode.transitionData.transitionItemType != Enums.TransitionItemType.Stand || !(this is PassengerController))
                            {
                                // A transition needs a following waypoint to land on, so the last
                                // waypoint cannot transition.
                                if (currentPath.Length > (currentWaypointIndex + 1))
                                {
                                    PersonNode nodeToTransitionTo = currentPath[currentWaypointIndex + 1];

                                    // Walkalator: ride to the next waypoint on the same floor with
                                    // movement and the walk animation on.
                                    if (nextNode.transitionData.transitionItemType == TransitionItemType.Walkalator)
                                    {
                                        PersonModel.isTransitioning = true;
                                        transitioningFloor = Floor;
                                        ActivateMovement(true);
                                        float originalSpeed = MoveData.speed;
                                        MoveData.SetTarget(nodeToTransitionTo.worldPosition, true);
                                        int updateSpeedCounter = 0;
                                        bool hasSpeedUp = false;
                                        float originalDistance = MoveData.distanceToTarget;
                                        // Leaves the held node so others in the queue can take it.
                                        if (currentNode != null && currentQueueingObject != null)
                                        {
                                            currentNode.Unoccupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
                                        }
                                        while (true)
                                        {
                                            float newDistance = MoveData.distanceToTarget;
                                            // Within 1.5 units of the end the original speed
                                            // returns. Once more than 1 unit has been covered, the
                                            // speed doubles, once. Example: on a 6 unit walkalator
                                            // the speed doubles after 1 unit and drops back with
                                            // 1.5 units left.
                                            if (newDistance < 1.5f)
                                            {
                                                MoveData.SetSpeed(originalSpeed);
                                            }
                                            if (!hasSpeedUp)
                                            {
                                                if (originalDistance - newDistance > 1f)
                                                {
                                                    MoveData.SetSpeed(originalSpeed * 2f);
                                                    hasSpeedUp = true;
                                                }
                                            }
                                            // Leaves on arrival, after more than 7200 loop passes
                                            // (120 s at 60 frames a second), or when the
                                            // transition is switched off mid-ride.
                                            if (newDistance <= currentAcceptedTargetDistance || (updateSpeedCounter / 60f) > 120f || (nextNode != null && nextNode.transitionData != null && !nextNode.transitionData.isActivated))
                                            {
                                                break;
                                            }
                                            updateSpeedCounter++;
                                            yield return Timing.WaitForOneFrame;
                                        }
                                        // The ride is over: speed restored, movement stopped,
                                        // assets still updated.
                                        PersonModel.isTransitioning = false;
                                        MoveData.SetSpeed(originalSpeed, true);
                                        DeactivateMovement(true);
                                    }
                                    else if (nodeToTransitionTo.Floor != Floor)
                                    {
                                        if (currentNode != null && currentQueueingObject != null)
                                        {
                                            currentNode.Unoccupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
                                        }

                                        TransitionData transition = nodeToTransitionTo.transitionData;
                                        if (transition == null)
                                        {
                                            MoveData.Position = nodeToTransitionTo.worldPosition;
                                            Floor = nodeToTransitionTo.Floor;
                                            AssetHandler.SetAssetFloor(Floor);
                                            AssetHandler.ShowHide(FloorManager.currentFloor);
                                        }
                                        else
                                        {
                                            // Teleport: the person is hidden, its assets are moved
                                            // to floor -5, and it waits 5 seconds per floor
                                            // crossed (floor 0 to 3 waits 15 s) before being
                                            // placed on the landing node.
                                            if (transition.transitionType == TransitionType.Teleport)
                                            {
                                                DeactivateMovement();
                                                PersonModel.shouldRender = false;
                                                isTransitioningOnElevator = true;
                                                AssetHandler.SetTransitionStatus(true);
                                                AssetHandler.SetAssetFloor(-5);
                                                AssetHandler.SetTransitionFloor(-5);
                                                AssetHandler.ShowHide(FloorManager.currentFloor);
                                                yield return Timing.WaitForSeconds(Mathf.Abs(Floor - nodeToTransitionTo.Floor) * 5);
                                                isTransitioningOnElevator = false;
                                                MoveData.Position = nodeToTransitionTo.worldPosition;
                                                Floor = nodeToTransitionTo.Floor;
                                                AssetHandler.SetAssetFloor(Floor);
                                                AssetHandler.SetTransitionStatus(false);
                                                AssetHandler.ShowHide(FloorManager.currentFloor);
                                                ActivateMovement();
                                            }
                                            else
                                            {
                                                // Other types travel to the landing node over time.
                                                // Only Walk plays the walk animation.
                                                ActivateMovement(transition.transitionType == TransitionType.Walk);
                                                PersonModel.isTransitioning = true;
                                                transitioningFloor = nodeToTransitionTo.Floor;
                                                bool hasSpeedUp = false;
                                                // If the person is on the viewed floor, transition
                                                // visuals switch on at once; otherwise they switch
                                                // on after 1 unit of travel (533). hasSpeedUp only
                                                // guards that one-time switch here.
                                                if (Floor == FloorManager.currentFloor)
                                                {
                                                    AssetHandler.SetTransitionStatus(PersonModel.isTransitioning);
                                                    AssetHandler.SetTransitionFloor(transitioningFloor);
                                                    AssetHandler.ShowHide(FloorManager.currentFloor);
                                                    ShowHide(FloorManager.currentFloor);
                                                    hasSpeedUp = true;
                                                }
                                                // originalDistance holds the speed before the
                                                // transition and is restored at 562. Move
                                                // transitions use a fixed 1.5; other types run at
                                                // 75%, so 3.0 becomes 2.25.
                                                float originalDistance = MoveData.speed;
                                                MoveData.SetSpeed(transition.transitionType == TransitionType.Move ? 1.5f : originalDistance * 0.75f, true);
                                                MoveData.SetTarget(nodeToTransitionTo.worldPosition, true);
                                                Vector2 startPos = Position;
                                                float startDistance = MoveData.distanceToTarget;
                                                // For non-negative floors, z is interpolated between
                                                // the two floors' offsets as distance shrinks. When
                                                // climbing, t = newDistance/startDistance runs from
                                                // 1 to 0 and takes z from the current floor's offset
                                                // to the target's. The descending branch swaps the
                                                // two endpoints.
                                                float zOffset = -0.05f;
                                                int updateSpeedCounter = 0;
                                                while (true)
                                                {
                                                    float newDistance = MoveData.distanceToTarget;
                                                    if (transitioningFloor >= 0 && Floor >= 0)
                                                    {
                                                        if (transitioningFloor > Floor)
                                                        {
                                                            MoveData.ModifyZ(Mathf.Lerp(zOffset + (transitioningFloor * FloorManager.TERMINAL_FLOOR_SHIFT), zOffset + (Floor * FloorManager.TERMINAL_FLOOR_SHIFT), newDistance / startDistance));
                                                        }
                                                        else
                                                        {
                                                            MoveData.ModifyZ(Mathf.Lerp(zOffset + (Floor * FloorManager.TERMINAL_FLOOR_SHIFT), zOffset + (transitioningFloor * FloorManager.TERMINAL_FLOOR_SHIFT), newDistance / startDistance));
                                                        }
                                                    }
                                                    if (!hasSpeedUp && Utils.GetDistance2D(Position, startPos) > 1f)
                                                    {
                                                        AssetHandler.SetTransitionStatus(PersonModel.isTransitioning);
                                                        AssetHandler.SetTransitionFloor(transitioningFloor);
                                                        AssetHandler.ShowHide(FloorManager.currentFloor);
                                                        ShowHide(FloorManager.currentFloor);
                                                        hasSpeedUp = true;
                                                    }
                                                    if (newDistance <= currentAcceptedTargetDistance)
                                                    {
                                                        break;
                                                    }
                                                    else if (PersonModel.isTransitioning && newDistance <= 1f)
                                                    {
                                                        PersonModel.isTransitioning = false;
                                                        AssetHandler.SetTransitionStatus(PersonModel.isTransitioning);
                                                        Floor = nodeToTransitionTo.Floor;
                                                        AssetHandler.SetAssetFloor(Floor);
                                                    }
                                                    // Same 7200-pass safety limit as the walkalator.
                                                    if (updateSpeedCounter / 60f > 120f)
                                                    {
                                                        break;
                                                    }
                                                    updateSpeedCounter++;
                                                    yield return Timing.WaitForOneFrame;
                                                }
                                                // Floor may already be the new floor from 549. In
                                                // that case the assignment below is a no-op, and
                                                // this SetZ has already applied the new floor's z.
                                                MoveData.SetZ(Floor);
                                                Floor = nodeToTransitionTo.Floor;
                                                AssetHandler.SetAssetFloor(Floor);
                                                MoveData.SetSpeed(originalDistance, true);
                                                PersonModel.isTransitioning = false;
                                                hasSpeedUp = false;
                                                // Re-checks zones after changing floors, with
                                                // cancellation allowed.
                                                VerifyCurrentPosition();
                                                DeactivateMovement(true);
                                            }

                                        }
                                    }
                                }
                            }
                        }

                        // Leaving the waypoint gives back one unit of its usage count.
                        if (nextNode != null)
                        {
                            nextNode.NodeUsage--;
                        }
                        currentWaypointIndex++;
                        // currentPath can become null while this coroutine was yielding, for
                        // example through a failed re-request.
                        if (currentPath == null)
                        {
                            CompleteMovement("path revoked");
                            yield break;
                        }
                        // Past the last waypoint: leave the path loop and go on to the final leg.
                        if (currentWaypointIndex >= currentPath.Length)
                        {
                            DeactivateMovement(true);
                            break;
                        }
                        nextNode = currentPath[currentWaypointIndex];
                        if (nextNode == null)
                        {
                            DeactivateMovement(true);
                            break;
                        }
                        // Waypoint target; MoveData moves toward it while shouldMove is set.
                        PersonModel.moveData.SetTarget(nextNode.worldPosition, true);
                        // Tells the node the person is entering it (inside flag, carried trash,
                        // secure flag), then adopts the node's inside flag for rendering.
                        nextNode.Interact(isInside, PersonModel.isCarryingTrash, secureNode);
                        isInside = nextNode.isInside;
                        UpdateSpriteMaterials();
                        PersonModel.assetHandler.SetAssetFloor(Floor);

                        // shouldRun can change mid-walk; speed and node usage follow at the next
                        // waypoint.
                        if (PersonModel.shouldRun != isRunning)
                        {
                            isRunning = PersonModel.shouldRun;
                            MoveData.SetSpeed(isRunning ? Utils.RandomRangeF(5f, 7f) : Utils.RandomRangeF(2.75f, 3.4f), true);

                            if (!PersonModel.permissions.globalAccess)
                            {
                                PersonModel.permissions.nodeUsageModifier = isRunning ? 0.25f : 1f;
                            }
                        }

                    }
                    // Runs every frame, not only at waypoints.
                    if (currentPath != null)
                    {
                        CheckForPathDisruption();
                    }
                    // A queueing walk ends when the queue object goes away, retargets when a
                    // static desk's entry has moved, and advances one node at a time through
                    // AttemptCycleNode.
                    if (PersonModel.isQueueing)
                    {
                        if (currentQueueingObject == null || !currentQueueingObject.isActivated)
                        {
                            CompleteMovement("queueing object deactivated");
                            yield break;
                        }

                        // For a static-queue desk whose entry point no longer equals
                        // finalPosition: retarget and force a new path request below.
                        if (currentQueueingDesk != null && currentQueueingDesk.GetAttachedQueueType() == Enums.QueueType.Static && PersonModel.finalPosition != Utils.SetZ(currentQueueingDesk.GetStaticQueueEntryPoint(), currentQueueingDesk.Floor))
                        {
                            PersonModel.pathDisrupted = true;
                            PersonModel.finalPosition = Utils.SetZ(currentQueueingDesk.GetStaticQueueEntryPoint(), currentQueueingDesk.Floor);
                            // Counts retargets against the limit of five, checked just below.
                            finalPositionAlternationCounter++;
                            PersonNode nodeToDetermine = GridManager.GetPersonNodeFromPosition(PersonModel.finalPosition);
                            if (nodeToDetermine != null)
                            {
                                // An unwalkable entry node, or too many retargets, ends the walk.
                                if (!nodeToDetermine.isWalkable || finalPositionAlternationCounter >= maxFinalPositionAlternationsAllowed)
                                {
                                    CompleteMovement("queue entry not reacheable");
                                    yield break;
                                }
                            }
                        }
                        finalPositionAlternationCounter = 0;

                        AttemptCycleNode();
                    }
                    // Set by AttemptCycleNode after 30 game minutes stuck. The person releases its
                    // node, waits until nobody else holds it, then takes it again before moving
                    // on.
                    if (PersonModel.shouldBreakDynamicQueue)
                    {
                        if (currentQueueingObject == null || !currentQueueingObject.isActivated)
                        {
                            CompleteMovement("queueing object deactivated");
                            yield break;
                        }

                        if (currentNode != null && currentQueueingObject != null)
                        {
                            currentNode.Unoccupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
                        }

                        yield return Timing.WaitForSeconds(Utils.RandomVeryShortWait);
                        while (currentNode != null && currentQueueingObject != null && currentNode.IsOccupied(ReferenceBytes, currentQueueingObject.ReferenceBytes))
                        {
                            yield return Timing.WaitForSeconds(Utils.RandomVeryShortWait);
                        }
                        if (currentNode == null || currentPath == null)
                        {
                            CompleteMovement("path was revoked");
                            yield break;
                        }
                        if (currentQueueingObject != null)
                        {
                            currentNode.Occupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
                        }
                    }

                    // Every 15 to 30 iterations a queueing person looks for a better desk.
                    // Switching makes the new desk's static entry the target and forces a new
                    // path.
                    if (PersonModel.isQueueing && updatePreferredDeskReductionCounter <= 0 && currentQueueingDesk != null)
                    {
                        potentialPreferredDesk = GetPotentialPreferredDesk();
                        if (potentialPreferredDesk != null && currentQueueingDesk != potentialPreferredDesk)
                        {
                            OverridePreferredDesk(potentialPreferredDesk);
                            PersonModel.finalPosition = Utils.SetZ(currentQueueingDesk.GetStaticQueueEntryPoint(), currentQueueingDesk.Floor);
                            PersonModel.pathDisrupted = true;
                            updatePreferredDeskReductionCounter = Utils.RandomRangeI(15, 30);
                        }
                        else
                        {
                            // When a self check-in search finds nothing better, the next search
                            // uses ordinary check-in desks instead. The countdown is not lowered
                            // on that pass.
                            if (attemptedPreferredDeskType == Enums.DeskType.SelfCheckInDesk && (potentialPreferredDesk == null || currentQueueingDesk == potentialPreferredDesk))
                            {
                                attemptedPreferredDeskType = Enums.DeskType.CheckInDesk;
                            }
                            else
                            {
                                updatePreferredDeskReductionCounter--;
                            }
                        }
                        potentialPreferredDesk = null;
                    }

                    // && binds tighter than ||. Re-path when the person cannot move and is not
                    // queueing, or whenever the path is disrupted.
                    if (!PersonModel.canMove && !PersonModel.isQueueing || PersonModel.pathDisrupted)
                    {
                        // Reset the request state before asking again; OnPathFound fills it back
                        // in.
                        pathFound = false;
                        pathValidated = false;
                        currentWaypointIndex = 0;
                        hasRequestedPath = true;

                        if (this is ContractorController)
                        {
                            Singleton<PathRequestManagerPerson>.Instance.RequestContractorPath(PersonModel.FloorPosition, PersonModel.finalPosition, OnPathFound, PersonModel.permissions, Think);
                        }
                        else
                        {
                            // Non-contractors re-check their zone before re-pathing, without
                            // cancellation.
                            VerifyCurrentPosition(false);
                            Singleton<PathRequestManagerPerson>.Instance.RequestPath(PersonModel.FloorPosition, PersonModel.finalPosition, OnPathFound, PersonModel.permissions, Think);
                        }
                        while (!pathValidated)
                        {
                            yield return Timing.WaitForOneFrame;
                        }
                        if (pathFound)
                        {
                            // Five or more disrupted checks end the walk even though a new path
                            // was found.
                            if (pathDisruptionCounter < 5)
                            {
                                PersonModel.pathDisrupted = false;
                                PersonModel.canMove = true;
                                // The new path starts elsewhere, so the held node is released;
                                // AttemptCycleNode claims a node again.
                                if (PersonModel.isQueueing && currentNode != null && currentQueueingObject != null)
                                {
                                    currentNode.Unoccupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
                                }
                                // A found but empty path leaves currentPath null (see
                                // OnPathFound). The path loop then ends and the final leg follows.
                                if (currentPath == null)
                                {
                                    DeactivateMovement(true);
                                    break;
                                }
                            }
                            else
                            {
                                if (PersonModel.isQueueing && currentNode != null && currentQueueingObject != null)
                                {
                                    currentNode.Unoccupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
                                }
                                CompleteMovement("path not found: from " + PersonModel.FloorPosition + " to " + PersonModel.finalPosition);
                                yield break;
                            }
                        }
                        else
                        {
                            if (PersonModel.isQueueing && currentNode != null && currentQueueingObject != null)
                            {
                                currentNode.Unoccupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
                            }
                            CompleteMovement("path not found: from " + PersonModel.FloorPosition + " to " + PersonModel.finalPosition);
                            yield break;
                        }
                    }
                    else if (PersonModel.canMove && !PersonModel.pathDisrupted)
                    {
                        ActivateMovement(true);
                    }
                    else if (!PersonModel.canMove)
                    {
                        DeactivateMovement();
                        switch (Singleton<TimeController>.Instance.GetCurrentTimeState())
                        {
                            case Enums.TimeState.Normal:
                                yield return Timing.WaitForSeconds(Utils.RandomVeryShortWait);
                                break;
                            case Enums.TimeState.Double:
                                yield return Timing.WaitForSeconds(Utils.RandomShortWait);
                                break;
                            case Enums.TimeState.Triple:
                                yield return Timing.WaitForSeconds(Utils.RandomMediumWait);
                                break;
                        }
                        // Time spent blocked also counts down to the next better-desk check.
                        if (PersonModel.isQueueing && currentQueueingDesk != null)
                        {
                            updatePreferredDeskReductionCounter--;
                        }
                    }
                    yield return Timing.WaitForOneFrame;
                }
            }
            else
            {
                CompleteMovement("path was infact null");
                yield break;
            }
        }
        // Final direct leg with no pathfinding. It is skipped, rotation included, when there is no
        // secondary target.
        if (secondaryTargetVector != adjustedDefaultVector)
        {
            // Targets more than MaxDirectAdjustmentDistance (50 by default) away in 2D cancel
            // instead.
            if (Utils.GetDistance2D(PersonModel.FloorPosition, secondaryTargetVector) > MaxDirectAdjustmentDistance)
            {
                CompleteMovement("too far away to manually adjust");
                yield break;
            }
            PersonModel.finalPosition = secondaryTargetVector;
            PersonModel.moveData.SetTarget(PersonModel.finalPosition, true);
            ActivateMovement(true);
            while (true)
            {
                if (PersonModel.moveData.distanceToTarget <= currentAcceptedTargetDistance)
                {
                    break;
                }
                else
                {
                    yield return Timing.WaitForOneFrame;
                }
            }
            // Movement stops on arrival while assets still update.
            DeactivateMovement(true);
            if (shouldRotate)
            {
                // The target angle is either taken from the positions of rotationVector and the
                // person, or is rotationVector.z truncated to whole degrees.
                Vector3 targetAngle = rotationVectorIsPosition ? Utils.GetAngleFromPositions(rotationVector, PersonModel.Position) : new Vector3(0f, 0f, (int)rotationVector.z);
                while (true)
                {
                    if (CompleteRotation(targetAngle))
                    {
                        break;
                    }
                    else
                    {
                        yield return Timing.WaitForOneFrame;
                    }
                }
            }
        }
        // An empty message tells CompleteMovement the walk succeeded, so the continuation fires.
        CompleteMovement("");
    }

    /// <summary>
    /// Callback for path requests. A usable path is stored and its first node targeted. A failure
    /// counts a path error, may record the start and target nodes, and marks the current room
    /// unreachable. Both cases end by setting pathValidated, which wakes GoToPosition.
    /// </summary>
    private void OnPathFound(PersonNode[] newPath, bool pathFound)
    {
        // A destroyed Unity object tests false, so a path that arrives after destruction is
        // dropped.
        if (this && pathFound && newPath.Length > 0)
        {
            currentPath = newPath;
            PersonModel.moveData.SetTarget(currentPath[0].worldPosition, false);
            pathErrorCounter = 0;
            if (currentRoom != null)
            {
                currentRoom.SetRoomAsReachable();
            }
        }
        else
        {
            // A found path with zero nodes also lands here: currentPath stays null while pathFound
            // stays true, and GoToPosition then cancels at 783.
            if (!pathFound)
            {
                pathErrorCounter++;
                if (newPath != null && newPath.Length == 2)
                {
                    latestStartNode = newPath[0];
                    latestTargetNode = newPath[1];
                }
                if (currentRoom != null)
                {
                    currentRoom.SetRoomAsUnreachable();
                }
            }
            currentPath = null;
        }
        pathValidated = true;
        this.pathFound = pathFound;
    }

    /// <summary>
    /// Lets MoveData move the person and the assets follow it. animate false forces idle, as on
    /// Move transitions. true starts the walk animation only when it is not already playing.
    /// </summary>
    protected void ActivateMovement(bool animate = true)
    {
        AssetHandler.shouldUpdatePosition = true;
        PersonModel.moveData.shouldMove = true;
        if (!animate)
        {
            PersonModel.personAnimationData.Idle();
            walkingAnimationActivated = false;
        }
        else if (!walkingAnimationActivated)
        {
            PersonModel.personAnimationData.Walk(AssetHandler.isCarryingAssetRightHand, AssetHandler.isCarryingAssetLeftHand, AssetHandler.isCarryingAssetFront);
            walkingAnimationActivated = true;
        }
    }

    /// <summary>
    /// Ends every GoToPosition walk; the queue coroutines also use it to cancel. It stops movement
    /// and drops the path and queue-break state. Then it cancels with the message, or fires the
    /// stored continuation when the message is empty or allowFailedPath is set.
    /// </summary>
    private void CompleteMovement(string cancellationInvokationMessage, bool allowFailedPath = false)
    {
        AssetHandler.shouldUpdatePosition = false;
        currentlyGoingToPosition = false;
        DeactivateMovement();
        currentPath = null;
        nextNode = null;
        PersonModel.isStandingStill = false;
        PersonModel.shouldBreakDynamicQueue = false;
        pathDisruptionCounter = 0;

        if (!allowFailedPath && !cancellationInvokationMessage.Equals(""))
        {
            cancellationAction.Invoke(true, cancellationInvokationMessage);
        }
        else
        {
            ContinueNextActivityAction();
        }
    }

    /// <summary>
    /// Stops MoveData, refreshes its distance to target and idles the animation. The flag is passed
    /// to the asset handler's shouldUpdatePosition.
    /// </summary>
    private void DeactivateMovement(bool shouldUpdateAssetPos = false)
    {
        AssetHandler.shouldUpdatePosition = shouldUpdateAssetPos;
        PersonModel.moveData.shouldMove = false;
        PersonModel.moveData.SetDistanceToTarget();
        PersonModel.personAnimationData.Idle();
        walkingAnimationActivated = false;
    }

    /// <summary>
    /// Fire-and-forget direct move. A non-default rotation makes the person turn to rotation.z at
    /// the end, and disableRenderingOnComplete hides the person on arrival.
    /// </summary>
    public void InvokeGoToPosition(Vector3 position, Vector3 rotation = default(Vector3), bool disableRenderingOnComplete = true)
    {
        if (ShouldShowOnFloor(FloorManager.currentFloor))
        {
            PersonModel.shouldRender = true;
        }
        Action onCompletionAction = null;
        if (disableRenderingOnComplete)
        {
            onCompletionAction = OnInvokeGoToPositionComplete;
        }
        Timing.RunCoroutine(GoToPosition(false, position, Vector3.zero, rotation, rotation != default(Vector3), false, default(CoroutineHandle), null, onCompletionAction));
    }

    private void OnInvokeGoToPositionComplete()
    {
        PersonModel.shouldRender = false;
    }
    #endregion

    /// <summary>
    /// One queue step. If someone else holds the next node, the person stops. Otherwise occupancy
    /// moves from currentNode to nextNode. After 30 game minutes stuck, shouldBreakDynamicQueue is
    /// raised for GoToPosition to handle.
    /// </summary>
    private void AttemptCycleNode()
    {
        // Nothing to do until both nodes and the queueing object are known.
        if (nextNode == null || currentNode == null || currentQueueingObject == null) { return; }
        if (nextNode.IsOccupied(ReferenceBytes, currentQueueingObject.ReferenceBytes))
        {
            PersonModel.canMove = false;
        }
        else
        {
            if (currentNode != nextNode)
            {
                currentNode.Unoccupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
                currentNode = nextNode;
                currentNode.Occupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
                if (PersonModel.personType == Enums.PersonType.Passenger)
                {
                    // For passengers, one step in ten (on average) reports the node's cleanliness.
                    if (Utils.ChanceOccured(0.1f))
                    {
                        Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.PassengerCleanlinessRating, currentNode.cleanliness);
                    }
                }
                // Counts nodes actually taken. RemovePersonFromWorld reports the total as distance
                // walked.
                PersonModel.nbrOfNodesWalked++;
            }
            PersonModel.canMove = true;
            PersonModel.isStandingStill = false;
            PersonModel.shouldBreakDynamicQueue = false;
        }
        // The 30-minute timer starts only on the first blocked step of a stretch.
        if (!PersonModel.canMove && !PersonModel.isStandingStill)
        {
            PersonModel.isStandingStill = true;
            // Deadline 30 minutes ahead in continuous game time.
            activityCompletionTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Add(new TimeSpan(0, 30, 0));
        }
        if (PersonModel.isStandingStill)
        {
            activityCompletionSpan = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();
            // Once the deadline passes, every later blocked step keeps the break flag raised until
            // the person moves.
            if (activityCompletionSpan.TotalMinutes <= 0)
            {
                PersonModel.shouldBreakDynamicQueue = true;
            }
        }
    }

    /// <summary>
    /// Disrupted checks counted by CheckForPathDisruption and reset by a walkable waypoint.
    /// GoToPosition ends the walk when a re-path finds it at 5 or more.
    /// </summary>
    int pathDisruptionCounter = 0;
    /// <summary>
    /// Lets VerifyCurrentPosition check an employee's terminal only on every fifth call.
    /// </summary>
    int terminalVerificationCounter;
    /// <summary>
    /// At 10 or more, VerifyCurrentPosition forces its teleport attempt. Nothing in this class
    /// raises it.
    /// </summary>
    int attemptedTeleportCounter;
    /// <summary>
    /// Marks the path disrupted and stops movement while the waypoint being approached is
    /// unwalkable, counting each hit. A walkable waypoint, or an index out of range, clears both.
    /// </summary>
    private void CheckForPathDisruption()
    {
        // After the last waypoint the index runs past the end; that counts as undisrupted.
        if (currentWaypointIndex >= 0 && currentWaypointIndex <= currentPath.Length - 1)
        {
            if (!currentPath[currentWaypointIndex].isWalkable)
            {
                pathDisruptionCounter++;
                PersonModel.pathDisrupted = true;
                PersonModel.canMove = false;
            }
            else
            {
                PersonModel.pathDisrupted = false;
                pathDisruptionCounter = 0;
            }
        }
        else
        {
            PersonModel.pathDisrupted = false;
            pathDisruptionCounter = 0;
        }
    }

    /// <summary>
    /// Turns part of the way toward the target each frame (slerp factor 7 × deltaTime). Once
    /// AnglesAlign accepts the z angles, it snaps to the exact target and returns true.
    /// </summary>
    protected bool CompleteRotation(Vector3 targetAngle)
    {
        PersonModel.moveData.rotation = Quaternion.Slerp(PersonModel.moveData.rotation, Quaternion.Euler(targetAngle), Time.deltaTime * 7f);
        if (Utils.AnglesAlign(targetAngle.z, PersonModel.moveData.rotation.eulerAngles.z))
        {
            PersonModel.moveData.rotation.eulerAngles = targetAngle;
            DeactivateMovement();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Wander target: a random walkable spot in the current room, reached by path, when the person
    /// is inside that room. Otherwise a nearby walkable spot, reached directly.
    /// </summary>
    protected AgentPositioningData GenerateWanderPosition()
    {
        SetCurrentRoom();
        AgentPositioningData newAgentPositionData;
        if (currentRoom != null && IsPersonInCurrentRoom())
        {
            newAgentPositionData.position = currentRoom.GetRandomWalkableRoomPosition(PersonModel.permissions);
            newAgentPositionData.usePath = true;
        }
        else
        {
            newAgentPositionData.position = SingletonNonDestroy<GridController>.Instance.GetNearestRandomWalkablePosition(PersonModel.FloorPosition, PersonModel.permissions);
            newAgentPositionData.usePath = false;
        }
        return newAgentPositionData;
    }

    /// <summary>
    /// Creates a pooled tool of the given type, registers it with the airport, gives it to this
    /// person, and carries it if StartCarryAsset succeeds.
    /// </summary>
    public void GenerateTool(Enums.ToolType tooltype)
    {
        ToolController toolController = Singleton<ObjectPoolController>.Instance.GetTool();
        toolController.Initialize();
        toolController.Launch();
        toolController.SetToolValues(tooltype);
        Singleton<AirportController>.Instance.AddAssetToList(toolController);

        AssetHandler.AddOwnedAsset(toolController);
        // Claimed by this person's reference ID before the carry attempt.
        toolController.ClaimAsset(ReferenceID);
        if (AssetHandler.StartCarryAsset(toolController, ReferenceID, Floor))
        {
            AssetHandler.CarryAsset(Position, Rotation);
        }
    }

    /// <summary>
    /// true adds a queuer to the current desk. false removes one and forgets the desk, so a second
    /// false does nothing.
    /// </summary>
    public void IncreaseDecreaseCurrentQueueingObjectCount(bool status)
    {
        if (currentQueueingDesk != null)
        {
            if (status) { currentQueueingDesk.IncreaseCurrentQueuerCount(); }
            else
            {
                currentQueueingDesk.DecreaseCurrentQueuerCount();
                currentQueueingDesk = null;
            }
        }
    }

    /// <summary>
    /// Runs the given SetCurrent... helper, which refreshes dependencyObject, then decides. It
    /// returns true, after invoking cancellationAction with logString, when the object is gone or
    /// farther than a non-zero maxDistance in 2D. Callers stop on true. Example: maxDistance 5 with
    /// the object 6 away cancels.
    /// </summary>
    protected bool CantProceedWithAction(Action setDependencyObject, float maxDistance, string logString)
    {
        setDependencyObject.Invoke();
        if (dependencyObject != null)
        {
            // maxDistance 0 only requires the object to exist.
            if (maxDistance == 0)
            {
                return false;
            }
            else
            {
                if (Utils.GetDistance2D(dependencyObject.Position, PersonModel.Position) <= maxDistance)
                {
                    return false;
                }
                cancellationAction.Invoke(true, "positioned too far from " + dependencyObject.name + " (" + logString + ")");
                return true;
            }
        }
        cancellationAction.Invoke(true, "dependency object disappeared (" + logString + ")");
        return true;
    }

    /// <param name="maxDistance">If value equals 0, no distance check will be performed</param>
    protected bool CantProceedWithActionInteractionPoint(int maxDistance, string logString)
    {
        if (currentInteractionPoint == null)
        {
            SetCurrentInteractionItemPoint();
        }
        if (currentInteractionPoint != null)
        {
            if (maxDistance == 0)
            {
                return false;
            }
            else
            {
                if (Utils.GetDistance2D(currentInteractionPoint.position, PersonModel.Position) <= maxDistance)
                {
                    return false;
                }
                cancellationAction.Invoke(true, "positioned too far from interaction point (" + logString + ")");
                return true;
            }
        }
        cancellationAction.Invoke(true, "interaction point disappeared (" + logString + ")");
        return true;
    }

    /// <summary>
    /// True when PersonModel.isOccupied is false. Callers then return without further steps; no
    /// cancellation is invoked here.
    /// </summary>
    protected bool CantProceedWithActionFailedPath()
    {
        return !PersonModel.isOccupied;
    }

    /// <summary>
    /// Resolves the access node for the stored interaction point index into currentInteractionNode.
    /// A missing item or a missing node cancels.
    /// </summary>
    protected bool CantProceedWithActionInteractionItemAccessPoint(string logString)
    {
        if (currentInteractionItem == null)
        {
            cancellationAction.Invoke(true, "interaction point disappeared (" + logString + ")");
            return true;
        }
        currentInteractionNode = currentInteractionItem.GetInteractionPointAccessNodeByIndex(PersonModel.currentInteractionPointIndex);
        if (currentInteractionNode == null)
        {
            cancellationAction.Invoke(true, "interaction item became unaccessible (" + logString + ")");
            return true;
        }
        return false;
    }

    public void StopCarryingAssetByContainerType(Enums.DeliveryContainerType containerType, bool abandonAsset, bool destroyAsset = false)
    {
        PersonModel.assetHandler.PutDownAsset(containerType, abandonAsset, destroyAsset, PersonModel.moveData.position);
    }

    public bool IsCarryingAssetByContainer(Enums.DeliveryContainerType containerType)
    {
        return PersonModel.assetHandler.IsCarryingAsset(containerType);
    }

    #region ACTIVITIES
    #region QUEUEING
    #region STATIC
    /// <summary>
    /// Static queue, first step: walk to the desk's static queue entry on the desk's floor.
    /// Dynamic-queue desks are refused. The queuer count rises only on first entry, and an existing
    /// queueing start time is kept.
    /// </summary>
    protected void MoveToQueueEntryPoint()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A1"))
        {
            return;
        }
        // Non-desk items skip the desk checks and queuer counts.
        if (currentInteractionItem is DeskController)
        {
            currentQueueingDesk = currentInteractionItem as DeskController;
            if (currentQueueingDesk.GetAttachedQueueType() == Enums.QueueType.Dynamic)
            {
                cancellationAction.Invoke(true, "desk queue type incorrect (CA16)");
                return;
            }
            // Re-entering while already queueing does not add a second queuer.
            if (!PersonModel.isQueueing)
            {
                IncreaseDecreaseCurrentQueueingObjectCount(true);
            }
        }

        PersonModel.isQueueing = true;
        if (timeStartedQueueing == DateTime.MinValue)
        {
            timeStartedQueueing = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        }
        Timing.RunCoroutine(GoToPosition(true, (currentInteractionItem as DeskController).GetStaticQueueEntryPoint(), Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteMoveToQueueEntryPoint, true, currentInteractionItem.Floor));
    }

    /// <summary>
    /// Arrival at the entry: the queueing flag goes off, passengers report time queued, and the
    /// next step runs.
    /// </summary>
    protected void CompleteMoveToQueueEntryPoint()
    {
        if (CantProceedWithActionFailedPath())
        {
            return;
        }
        PersonModel.isQueueing = false;
        if (PersonModel.personType == Enums.PersonType.Passenger)
        {
            Singleton<AirportRatingManager>.Instance.ReportTimeRating(Enums.RatingType.PassengerTimeSpentRating, Enums.RatingEvaluationType.TimeQueued, timeStartedQueueing);
        }
        processNextActivityAction.Invoke(false);
    }
    #endregion
    #region DYNAMIC
    /// <summary>
    /// Waits to join the back of a static queue; the last queue point must be free of others. While
    /// waiting it restarts if the desk's last point changes and cancels if a better desk appears
    /// (checked every 15 to 30 passes). Once the point is free it takes it, releases its grid node
    /// and marks itself as moving through the queue.
    /// </summary>
    protected IEnumerator<float> EnterQueue()
    {
        // One frame of delay before the first checks, as in the other activity coroutines.
        yield return Timing.WaitForOneFrame;
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A2"))
        {
            yield break;
        }

        currentQueueingDesk = currentInteractionItem as DeskController;
        // Only static-queue desks are accepted here.
        if (currentQueueingDesk.GetAttachedQueueType() == Enums.QueueType.Dynamic)
        {
            cancellationAction.Invoke(true, "desk queue type incorrect (CA1)");
            yield break;
        }
        // Holds the current grid node while waiting, keyed with the item.
        if (currentNode == null)
        {
            currentNode = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(PersonModel.FloorPosition);
            currentNode?.Occupy(ReferenceBytes, currentInteractionItem.ReferenceBytes);
        }

        // Index count-1 is the back of the queue. MoveThroughStaticQueue counts down from count
        // toward 0.
        nextQueuePoint = currentQueueingDesk.GetStaticQueuePointAtIndex(currentQueueingDesk.GetNbrOfStaticQueuePoints() - 1);

        string tempReferenceID = PersonModel.ReferenceID;
        int updatePreferredDeskReductionCounter = Utils.RandomRangeI(15f, 30f);
        int queuePointDistanceCheckCounter = 0;
        // The third argument is true on the sixth check and every fifth check after it (11th,
        // 16th, ...). That is when the counter has just reached 5 before being reset.
        while (nextQueuePoint != null && nextQueuePoint.IsInteractionPointOccupied(0, tempReferenceID, queuePointDistanceCheckCounter == 5))
        {
            // Refreshing the item on each pass cancels the wait if the desk disappears.
            if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A3"))
            {
                yield break;
            }
            if (queuePointDistanceCheckCounter == 5)
            {
                queuePointDistanceCheckCounter = 0;
            }
            queuePointDistanceCheckCounter++;

            currentQueueingDesk = currentInteractionItem as DeskController;
            // The desk's back point changed, so the queue layout no longer matches and queueing
            // restarts.
            if (nextQueuePoint == null || nextQueuePoint != currentQueueingDesk.GetLastStaticQueuePoint())
            {
                restartStaticQueueingAction.Invoke();
                break;
            }

            if (updatePreferredDeskReductionCounter <= 0)
            {
                DeskController potentialPreferredDesk = GetPotentialPreferredDesk();
                if (potentialPreferredDesk != null && currentQueueingDesk != potentialPreferredDesk)
                {
                    // CompleteMovement with a message invokes cancellationAction, so the person
                    // drops this queue.
                    CompleteMovement("found a better queue");
                    yield break;
                }
                updatePreferredDeskReductionCounter = Utils.RandomRangeI(15f, 30f);
            }
            else
            {
                updatePreferredDeskReductionCounter--;
            }

            yield return Timing.WaitForSeconds(Utils.RandomShortWait);
        }

        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A4"))
        {
            yield break;
        }
        // Takes the back point. The grid node is no longer needed once the person is on static
        // queue points.
        currentQueuePoint = nextQueuePoint;
        currentQueuePoint?.OccupyInteractionPoint(0, ReferenceID);
        if (currentNode != null)
        {
            currentNode.Unoccupy(ReferenceBytes, currentInteractionItem.ReferenceBytes);
            currentNode = null;
        }
        PersonModel.isMovingThroughStaticQueue = true;
        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Walks up a static queue one point at a time. PersonModel.currentQueuePointIndex counts down:
    /// reaching nextQueuePoint lowers it and targets index-1; at 0 the front point is kept; below 0
    /// the loop ends. With 4 points: 4 targets point 3, then 3 targets 2, 2 targets 1, 1 targets 0,
    /// 0 stays on point 0, and -1 leaves.
    /// </summary>
    protected IEnumerator<float> MoveThroughStaticQueue()
    {
        yield return Timing.WaitForOneFrame;

        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A5"))
        {
            yield break;
        }
        UpdateSpriteMaterials();

        currentQueueingDesk = currentInteractionItem as DeskController;
        // -1 means not yet in the queue. Count stands for the place behind the last point.
        if (PersonModel.currentQueuePointIndex == -1)
        {
            PersonModel.currentQueuePointIndex = currentQueueingDesk.GetNbrOfStaticQueuePoints();
        }

        bool shouldBreakQueueing = false;
        // Restored from a save: rebuild the current and next points from the saved index, clamped
        // to the desk's points, or restart when the index lies beyond the queue.
        if (PersonModel.spawnedFromSerializer)
        {
            if (PersonModel.currentQueuePointIndex == currentQueueingDesk.GetNbrOfStaticQueuePoints())
            {
                nextQueuePoint = currentQueueingDesk.GetStaticQueuePointAtIndex(PersonModel.currentQueuePointIndex - 1);
                currentQueuePoint = nextQueuePoint;
            }
            else if (PersonModel.currentQueuePointIndex >= currentQueueingDesk.GetNbrOfStaticQueuePoints())
            {
                restartStaticQueueingAction.Invoke();
                shouldBreakQueueing = true;
            }
            else
            {
                int maxAllowedIndex = currentQueueingDesk.GetNbrOfStaticQueuePoints() - 1;
                currentQueuePoint = currentQueueingDesk.GetStaticQueuePointAtIndex(Utils.Clamp(PersonModel.currentQueuePointIndex, 0, maxAllowedIndex));
                nextQueuePoint = currentQueueingDesk.GetStaticQueuePointAtIndex(Utils.Clamp(PersonModel.currentQueuePointIndex - 1, 0, maxAllowedIndex));
            }
        }

        int checkOccupationWithQueuePointIndexCounter = 0;
        int queuePointDistanceCheckCounter = 0;
        while (true)
        {
            if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A6"))
            {
                yield break;
            }
            if (shouldBreakQueueing)
            {
                DeactivateMovement();
                yield break;
            }
            else if (nextQueuePoint == null)
            {
                restartStaticQueueingAction.Invoke();
                break;
            }
            // Arrival radius of 0.1 units at a queue point.
            if (Utils.GetDistance2D(PersonModel.Position, nextQueuePoint.Position) <= 0.1f)
            {
                PersonModel.currentQueuePointIndex--;
                if (PersonModel.currentQueuePointIndex > 0)
                {
                    if (PersonModel.currentQueuePointIndex >= currentQueueingDesk.GetNbrOfStaticQueuePoints())
                    {
                        restartStaticQueueingAction.Invoke();
                        break;
                    }
                    nextQueuePoint = currentQueueingDesk.GetStaticQueuePointAtIndex(PersonModel.currentQueuePointIndex - 1);
                }
                else if (PersonModel.currentQueuePointIndex == 0)
                {
                    nextQueuePoint = currentQueueingDesk.GetStaticQueuePointAtIndex(0);
                }
                else
                {
                    break;
                }
            }
            int checkWithQueuePointIndex = 0;
            // After more than 25 blocked checks, the occupancy test also gets this person's index;
            // otherwise it gets -1. A distance check is requested on every fifteenth test.
            if (checkOccupationWithQueuePointIndexCounter > 25)
            {
                checkWithQueuePointIndex = PersonModel.currentQueuePointIndex;
                checkOccupationWithQueuePointIndexCounter = 0;
            }
            else
            {
                checkWithQueuePointIndex = -1;
            }
            if (nextQueuePoint.IsInteractionPointOccupied(0, PersonModel.ReferenceID, (++queuePointDistanceCheckCounter == 15), checkWithQueuePointIndex))
            {
                PersonModel.canMove = false;
                checkOccupationWithQueuePointIndexCounter++;
            }
            else
            {
                checkOccupationWithQueuePointIndexCounter = 0;
                queuePointDistanceCheckCounter = 0;
                if (currentQueuePoint == null)
                {
                    currentQueuePoint = nextQueuePoint;
                }
                // Moving up: release the old point and hold the new one before walking to it.
                if (currentQueuePoint != nextQueuePoint)
                {
                    currentQueuePoint.UnoccupyInteractionPoint(0);
                    currentQueuePoint = nextQueuePoint;
                    currentQueuePoint.OccupyInteractionPoint(0, ReferenceID);
                }
                PersonModel.canMove = true;
            }

            if (queuePointDistanceCheckCounter == 15)
            {
                queuePointDistanceCheckCounter = 0;
            }
            // Walk toward the held point; if no point is held here, the step cancels.
            if (PersonModel.canMove)
            {
                if (currentQueuePoint == null)
                {
                    cancellationAction.Invoke(true, "queue point is null (A6.5)");
                    yield break;
                }
                ActivateMovement(true);
                PersonModel.moveData.SetTarget(currentQueuePoint.Position, true);
            }
            else
            {
                // Blocked: the desk must still exist, then the person stands and waits a short
                // time.
                if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A7"))
                {
                    yield break;
                }
                DeactivateMovement(true);
                yield return Timing.WaitForSeconds(Utils.RandomShortWait);
            }
            yield return Timing.WaitForOneFrame;
        }
        // At the front. Wait until the desk is operated. While staff ask queuers to wait, keep
        // waiting. Otherwise step one unit left (except at a security checkpoint), take back
        // unchecked bags at a security station, and cancel.
        DeactivateMovement(false);

        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A8"))
        {
            yield break;
        }
        while (!currentInteractionItem.isOperated)
        {
            if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A9"))
            {
                yield break;
            }
            if ((currentInteractionItem as DeskController).queuersShouldWait)
            {
                yield return Timing.WaitForSeconds(Utils.RandomShortWait);
            }
            else
            {
                if (currentInteractionItem.itemType != Enums.ItemType.SecurityCheckpoint)
                {
                    // The sidestep runs as its own coroutine that pauses parentCoroutine; this
                    // coroutine still cancels one frame later.
                    Timing.RunCoroutine(GoToPosition(false, Utils.GetPositionInLocalDirectionAndRange(Enums.DirectionNonCompass.Left, PersonModel.FloorPosition, PersonModel.Rotation, 1f), Vector3.zero, Vector3.zero, false, false, parentCoroutine, null, null));
                }

                yield return Timing.WaitForOneFrame;
                if (currentInteractionItem is SecurityStationController)
                {
                    AssetHandler.StartCarryAllNonCheckedInAssets(ReferenceID, MoveData);
                }
                CompleteMovement("the desk I was queueing to was closed!");
                yield break;
            }
        }
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A10"))
        {
            yield break;
        }
        // Leaving the queue lowers the desk's queuer count.
        IncreaseDecreaseCurrentQueueingObjectCount(false);
        PersonModel.isMovingThroughStaticQueue = false;
        processNextActivityAction.Invoke(actionsHasBeenReset);
    }

    /// <summary>
    /// Dynamic queue: a single pathed walk to the desk entry, or to the item itself for non-desks,
    /// with node-by-node occupancy inside GoToPosition. Static-queue desks are refused.
    /// </summary>
    protected void MoveThroughDynamicQueue()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A11"))
        {
            return;
        }

        if (timeStartedQueueing == DateTime.MinValue)
        {
            timeStartedQueueing = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        }

        if (currentInteractionItem is DeskController)
        {
            currentQueueingDesk = currentInteractionItem as DeskController;
            if (currentQueueingDesk.GetAttachedQueueType() == Enums.QueueType.Static)
            {
                cancellationAction.Invoke(true, "desk queue type incorrect (CA2)");
                return;
            }
            if (!PersonModel.isQueueing)
            {
                IncreaseDecreaseCurrentQueueingObjectCount(true);
            }
            PersonModel.isQueueing = true;
            // Desk entries use the desk's floor; non-desk items below use their own floor position
            // with no floor override.
            Timing.RunCoroutine(GoToPosition(true, currentQueueingDesk.GetEntryPosition(), Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteMoveThroughDynamicQueue, true, currentQueueingDesk.Floor));
        }
        else
        {
            PersonModel.isQueueing = true;
            Timing.RunCoroutine(GoToPosition(true, currentInteractionItem.FloorPosition, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteMoveThroughDynamicQueue));
        }
    }

    /// <summary>
    /// End of the dynamic queue: lower the queuer count if still flagged as queueing, report time
    /// queued for passengers, continue.
    /// </summary>
    protected void CompleteMoveThroughDynamicQueue()
    {
        if (CantProceedWithActionFailedPath())
        {
            return;
        }
        if (PersonModel.isQueueing)
        {
            IncreaseDecreaseCurrentQueueingObjectCount(false);
        }
        PersonModel.isQueueing = false;
        if (PersonModel.personType == Enums.PersonType.Passenger)
        {
            Singleton<AirportRatingManager>.Instance.ReportTimeRating(Enums.RatingType.PassengerTimeSpentRating, Enums.RatingEvaluationType.TimeQueued, timeStartedQueueing);
        }
        processNextActivityAction.Invoke(false);
    }
    #endregion
    #endregion

    #region DESK INTERACTIONS
    /// <summary>
    /// At the front of a desk queue. Hold the queue point or the grid node, and wait until the desk
    /// is operated; if staff stop taking queuers, sidestep and cancel. Then poll up to 15 times for
    /// a free serving point, cancelling with "no access" after that.
    /// </summary>
    protected IEnumerator<float> WaitForDeskInteractionPoint()
    {
        yield return Timing.WaitForOneFrame;
        if (CantProceedWithAction(SetCurrentInteractionItem, 10, "A12"))
        {
            yield break;
        }
        if (currentInteractionItem is DeskController)
        {
            if ((currentInteractionItem as DeskController).GetAttachedQueueType() == Enums.QueueType.Static)
            {
                // Static queue: make sure the front point is held while being served.
                if (currentQueuePoint == null)
                {
                    SetCurrentQueuePointAsLast();
                }
                currentQueuePoint.OccupyInteractionPoint(0, ReferenceID);
            }
            else if ((currentInteractionItem as DeskController).GetAttachedQueueType() == Enums.QueueType.Dynamic)
            {
                // Dynamic queue: hold the node underfoot, keyed with the desk.
                if (currentNode == null)
                {
                    currentNode = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(PersonModel.FloorPosition);
                    currentNode?.Occupy(ReferenceBytes, currentInteractionItem.ReferenceBytes);
                }
            }
            while (true)
            {
                if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A13"))
                {
                    yield break;
                }
                if (currentInteractionItem.isOperated)
                {
                    break;
                }
                if ((currentInteractionItem as DeskController).queuersShouldWait)
                {
                    yield return Timing.WaitForSeconds(Utils.RandomShortWait);
                }
                else
                {
                    Timing.RunCoroutine(GoToPosition(false, Utils.GetPositionInLocalDirectionAndRange(Enums.DirectionNonCompass.Left, PersonModel.FloorPosition, PersonModel.Rotation, 1f), Vector3.zero, Vector3.zero, false, false, parentCoroutine, null, null));
                    yield return Timing.WaitForOneFrame;
                    cancellationAction.Invoke(true, "desk was closed (CA2)");
                    yield break;
                }
            }
        }
        currentInteractionPoint = null;
        int iterationsWaitedCounter = 0;
        int checkWithDistanceCounter = 0;
        while (currentInteractionPoint == null)
        {
            // Every fifth poll also checks that the desk is within 10 units.
            if (CantProceedWithAction(SetCurrentInteractionItem, checkWithDistanceCounter >= 5 ? 10 : 0, "A14"))
            {
                yield break;
            }
            if (checkWithDistanceCounter >= 5)
            {
                checkWithDistanceCounter = 0;
            }

            // A point this person can be served at; its index is stored for later steps.
            InteractionOccupancyData pointOccupationData = currentInteractionItem.GetRandomEmployeeServeableInteractionPoint(ReferenceID);
            if (pointOccupationData != null)
            {
                currentInteractionPoint = pointOccupationData.transform;
                PersonModel.currentInteractionPointIndex = pointOccupationData.index;
            }
            if (currentInteractionPoint == null)
            {
                yield return Timing.WaitForSeconds(Utils.RandomShortWait);
            }
            iterationsWaitedCounter++;
            checkWithDistanceCounter++;
            if (iterationsWaitedCounter >= 15)
            {
                cancellationAction.Invoke(true, "no access given (CA33)");
                yield break;
            }
        }
        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Releases the queue place (static point or grid node), triggers the animation of an automated
    /// passport desk, and walks directly to the serving point, turning to its orientation on the
    /// desk's floor.
    /// </summary>
    protected void InteractWithDesk()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A15"))
        {
            return;
        }
        if (CantProceedWithActionInteractionPoint(0, "A16"))
        {
            return;
        }

        if ((currentInteractionItem as DeskController).GetAttachedQueueType() == Enums.QueueType.Static)
        {
            if (currentQueuePoint == null)
            {
                SetCurrentQueuePointAsLast();
            }
            currentQueuePoint.UnoccupyInteractionPoint(0);
        }
        else if ((currentInteractionItem as DeskController).GetAttachedQueueType() == Enums.QueueType.Dynamic)
        {
            if (currentNode != null)
            {
                currentNode.Unoccupy(ReferenceBytes, currentInteractionItem.ReferenceBytes);
                currentNode = null;
            }
        }

        if (currentInteractionItem.itemType == Enums.ItemType.PassportDesk && (currentInteractionItem as DeskController).isAutomated)
        {
            (currentInteractionItem as DeskController).RequestAnimation(0);
        }
        Timing.RunCoroutine(GoToPosition(false, currentInteractionPoint.position, Vector3.zero, currentInteractionPoint.eulerAngles, true, false, default(CoroutineHandle), null, InteractWithDeskStepTwo, true, currentInteractionItem.Floor));
    }

    protected void InteractWithDeskStepTwo()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A15"))
        {
            return;
        }
        // Service time is 1 second plus twice the missing employee effect plus the missing
        // condition. Example: effect 0.5 and condition 0.8 give 1 + 1 + 0.2 = 2.2 seconds.
        float waitTime = 1f;
        if (currentInteractionItem is DeskController deskController)
        {
            waitTime += (1 - deskController.EmployeeTraitEffect) * 2f + (1 - deskController.Condition);
        }
        Timing.RunCoroutine(Wait(waitTime, default(CoroutineHandle), null, CompleteInteractWithDesk));
    }

    /// <summary>
    /// After the wait: ConsumeService applies ratings and economy, then the subclass chooses the
    /// next step.
    /// </summary>
    protected void CompleteInteractWithDesk()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A16"))
        {
            return;
        }
        ConsumeService();
        InvokeProcessNextActivityAction();
    }

    /// <summary>
    /// Frees the serving point. Cafe counters also clear the item, point and queue references and
    /// point the person at seats next.
    /// </summary>
    protected void LeaveQueue()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A17"))
        {
            return;
        }
        if (CantProceedWithActionInteractionPoint(0, "A18"))
        {
            return;
        }

        currentInteractionItem.UnoccupyInteractionPoint(PersonModel.currentInteractionPointIndex);
        if (currentInteractionItem.itemType == Enums.ItemType.CafeCounter)
        {
            PersonModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.Seats;
            PersonModel.currentInteractionItemReferenceID = "";
            PersonModel.currentInteractionPointIndex = -1;
            currentInteractionItem = null;
            currentInteractionPoint = null;
            currentQueueingObject = null;
            currentQueueingDesk = null;
        }
        processNextActivityAction.Invoke(false);
    }
    #endregion

    #region TRANSPORTATION
    /// <summary>
    /// Leaving a vehicle: the person is marked as at the airport and walks to the deboarding point
    /// for its parking space index. Parking lots, or a missing point, skip the walk.
    /// </summary>
    protected void DeboardTransportationVehicle()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 0, "A20"))
        {
            return;
        }

        PersonModel.isAtAirport = true;
        if (currentTransitStructure.StructureType != Enums.StructureType.PersonCarParkingLot)
        {
            tempTransformPosition = currentTransitStructure.GetPersonDeboardingPoint(PersonModel.assignedVehicleParkingSpaceIndex);
        }
        else
        {
            tempTransformPosition = null;
        }

        if (tempTransformPosition != null)
        {
            Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteDeboardTransportationVehicle, true, currentTransitStructure.Floor));
        }
        else
        {
            CompleteDeboardTransportationVehicle();
        }
    }

    protected void CompleteDeboardTransportationVehicle()
    {
        PersonModel.isOnTransferringVehicle = false;
        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Walks to a random spot inside the structure's border, except at subway entrances and parking
    /// lots, then marks the person deboarded.
    /// </summary>
    protected void MoveToTransitStructureDeboarding()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 0, "A21"))
        {
            return;
        }

        if (currentTransitStructure.StructureType != Enums.StructureType.SubwayEntrance && currentTransitStructure.StructureType != Enums.StructureType.PersonCarParkingLot)
        {
            Timing.RunCoroutine(GoToPosition(true, currentTransitStructure.GetRandomWalkablePositionWithinBorder(), Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteMoveToTransitStructureDeboarding));
        }
        else
        {
            PersonModel.hasDeboarded = true;
            processNextActivityAction.Invoke(false);
        }
    }

    protected void CompleteMoveToTransitStructureDeboarding()
    {
        PersonModel.hasDeboarded = true;
        processNextActivityAction.Invoke(false);
    }

    protected void MoveToTransitStructure()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 0, "A21"))
        {
            return;
        }

        Timing.RunCoroutine(GoToPosition(true, currentTransitStructure.GetRandomWalkablePositionWithinBorder(), Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, InvokeProcessNextActivityAction));
    }

    /// <summary>
    /// Waits at a transit structure until a vehicle is available. It cancels if the structure shuts
    /// down, if the employee's job task says stop, or, except at airside shuttle stops, after 120
    /// minutes of continuous game time. Each pass has a 5% chance of a short wander inside the
    /// border instead of a short wait.
    /// </summary>
    protected IEnumerator<float> WaitAtTransitStructure()
    {
        yield return Timing.WaitForOneFrame;
        if (CantProceedWithAction(SetCurrentTransitStructure, 0, "A23"))
        {
            yield break;
        }

        // Working employees other than franchise staff tie the vehicle check to their job task's
        // business object.
        bool checkJobTaskStatus = this is EmployeeController && ((EmployeeController)this).EmployeeModel.isWorking && !(((EmployeeController)this).EmployeeModel.employeeType == Enums.EmployeeType.FranchiseStaff);
        string relatedBusinessObjectReferenceID = "";
        if (checkJobTaskStatus)
        {
            relatedBusinessObjectReferenceID = ((EmployeeController)this).currentJobTask?.businessObjectReferenceID ?? "";
        }
        bool shouldWaitMaxAmountTime = currentTransitStructure.StructureType != Enums.StructureType.AirsideShuttleBusStop;
        if (shouldWaitMaxAmountTime)
        {
            activityCompletionTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime().AddMinutes(120);
            activityCompletionSpan = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        }

        while (!currentTransitStructure.IsVehicleAvailable(Enums.VehicleType.Unspecified, relatedBusinessObjectReferenceID))
        {
            if (CantProceedWithAction(SetCurrentTransitStructure, 0, "A24"))
            {
                yield break;
            }
            if (!currentTransitStructure.IsActivated)
            {
                cancellationAction.Invoke(true, "transit structure was shut down (CA4)");
                yield break;
            }
            if (checkJobTaskStatus)
            {
                if (((EmployeeController)this).CantProceedWithActionJobTask(true, "A24.6"))
                {
                    yield break;
                }
            }
            if (Utils.ChanceOccured(0.05f))
            {
                Timing.RunCoroutine(GoToPosition(true, currentTransitStructure.GetRandomWalkablePositionWithinBorder(), Vector3.zero, Vector3.zero, false, false, parentCoroutine, null, null));
                yield return Timing.WaitForOneFrame;
            }
            else
            {
                yield return Timing.WaitForSeconds(Utils.RandomShortWait);
            }

            if (shouldWaitMaxAmountTime)
            {
                activityCompletionSpan = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();
                if (activityCompletionSpan.TotalMinutes <= 0)
                {
                    cancellationAction.Invoke(true, "my transportation never arrived (CA5)");
                    yield break;
                }
            }
        }

        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Chooses where to board. Subway entrances draw a space index and walk straight to that point.
    /// Other structures add the person to the queue list and walk to the boarding point of its
    /// assigned space. An airside shuttle stop with no shuttle present cancels.
    /// </summary>
    protected void MoveToTransitStructureBoardingPoint()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 0, "A22"))
        {
            return;
        }
        Transform targetTransform = null;
        Vector3 targetPosition = FloorPosition;
        Enums.StructureType structureType = currentTransitStructure.StructureType;
        switch (structureType)
        {
            case Enums.StructureType.SubwayEntrance:
                Speak(PersonActivity.Subway, true, false);
                // Random space index drawn from 0 to 2 for the subway point.
                PersonModel.assignedVehicleParkingSpaceIndex = Utils.RandomRangeI(0, 2);
                targetTransform = currentTransitStructure.GetPersonDeboardingPoint(PersonModel.assignedVehicleParkingSpaceIndex);
                if (targetTransform != null)
                {
                    targetPosition = targetTransform.position;
                }
                else
                {
                    cancellationAction.Invoke(true, "could not fetch boarding position (CA7)");
                    return;
                }
                Timing.RunCoroutine(GoToPosition(true, targetPosition, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteMoveToTransitStructureBoardingPoint, true, currentTransitStructure.Floor));
                return;
            case Enums.StructureType.AirsideShuttleBusStop:
            case Enums.StructureType.ServiceCarStop:
                Speak(PersonActivity.RemoteTransfer, true, false);
                break;
            case Enums.StructureType.PersonCarParkingLot:
                // Parking lots are not queued; other structures under default are.
                PersonModel.isQueueing = false;
                Speak(PersonActivity.RemoteTransfer, true, false);
                break;
            default:
                PersonModel.isQueueing = true;
                if (structureType == Enums.StructureType.BusStop || structureType == Enums.StructureType.CarStop || structureType == Enums.StructureType.TaxiStop)
                {
                    Speak(PersonActivity.RemoteTransfer, true, false);
                }
                break;
        }

        // Shuttle stops and service car stops do not start the queueing clock.
        if (structureType != Enums.StructureType.AirsideShuttleBusStop && structureType != Enums.StructureType.ServiceCarStop && timeStartedQueueing == DateTime.MinValue)
        {
            timeStartedQueueing = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        }

        if (currentTransitStructure.StructureType == Enums.StructureType.AirsideShuttleBusStop && !currentTransitStructure.IsVehicleAvailable(Enums.VehicleType.AirsideShuttleBus))
        {
            ((PassengerController)this).PassengerModel.hasBoarded = false;
            cancellationAction.Invoke(true, "transportation vehicle left");
            return;
        }
        else
        {
            // Joining the structure's queue list before walking to the boarding point.
            currentTransitStructure.AddPersonToQueueingList(ReferenceID);
            targetTransform = currentTransitStructure.GetPersonBoardingPoint(PersonModel.assignedVehicleParkingSpaceIndex);
            if (targetTransform != null)
            {
                targetPosition = targetTransform.position;
            }
            else
            {
                cancellationAction.Invoke(true, "could not fetch boarding position (CA6)");
                return;
            }
        }
        Timing.RunCoroutine(GoToPosition(true, targetPosition, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteMoveToTransitStructureBoardingPoint, true, currentTransitStructure.Floor));
    }

    /// <summary>
    /// Arrival at the boarding point: passengers not boarding an aircraft, and employees not
    /// working, are marked as leaving.
    /// </summary>
    protected void CompleteMoveToTransitStructureBoardingPoint()
    {
        if (CantProceedWithActionFailedPath())
        {
            return;
        }
        if (PersonModel.personType == Enums.PersonType.Passenger)
        {
            if (GetModel<PassengerModel>().currentActivity != Enums.PassengerActivity.BoardingAircraft)
            {
                PersonModel.isLeaving = true;
            }
        }
        else
        {
            if (GetModel<EmployeeModel>().currentActivity != Enums.EmployeeActivity.Working)
            {
                PersonModel.isLeaving = true;
            }
        }

        PersonModel.isQueueing = false;
        if (PersonModel.personType == Enums.PersonType.Passenger)
        {
            Singleton<AirportRatingManager>.Instance.ReportTimeRating(Enums.RatingType.PassengerTimeSpentRating, Enums.RatingEvaluationType.TimeQueued, timeStartedQueueing);
        }

        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Near the stop, the person holds its grid node and waits for a vehicle, cancelling on
    /// shutdown or job-task changes. Subway entrances and parking lots skip the wait.
    /// </summary>
    protected IEnumerator<float> WaitForTransportationVehicle()
    {
        yield return Timing.WaitForOneFrame;
        if (CantProceedWithAction(SetCurrentTransitStructure, 0, "A23"))
        {
            yield break;
        }

        if (currentTransitStructure.StructureType != Enums.StructureType.SubwayEntrance && currentTransitStructure.StructureType != Enums.StructureType.PersonCarParkingLot)
        {
            if (currentNode == null)
            {
                currentNode = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(PersonModel.FloorPosition);
                if (currentNode != null)
                {
                    currentNode.Occupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
                }
            }
            EmployeeController employeeController = this as EmployeeController;

            bool checkJobTaskStatus = employeeController != null && employeeController.EmployeeModel.isWorking && !(employeeController.EmployeeModel.employeeType == Enums.EmployeeType.FranchiseStaff);
            string relatedBusinessObjectReferenceID = "";
            if (checkJobTaskStatus)
            {
                if (employeeController.currentJobTask != null)
                {
                    // The job task counts as started once the employee waits for its vehicle.
                    employeeController.currentJobTask.isStarted = true;
                    relatedBusinessObjectReferenceID = employeeController.currentJobTask.businessObjectReferenceID;
                }
                else
                {
                    // A working white-collar employee without a task is sent back to work.
                    if (Singleton<JobTaskController>.Instance.IsWhiteCollarWorker(employeeController.EmployeeType) && employeeController.EmployeeModel.isWorking)
                    {
                        cancellationAction.Invoke(true, "called back to work (CA8)");
                        yield break;
                    }
                }
            }
            if (CantProceedWithAction(SetCurrentTransitStructure, 0, "A24"))
            {
                yield break;
            }
            if (checkJobTaskStatus)
            {
                if (((EmployeeController)this).CantProceedWithActionJobTask(true, "A24.7"))
                {
                    yield break;
                }
            }

            while (true)
            {
                // From here the person must stay within 5 units of the structure.
                if (CantProceedWithAction(SetCurrentTransitStructure, 5f, "A24"))
                {
                    yield break;
                }
                if (!currentTransitStructure.IsActivated)
                {
                    cancellationAction.Invoke(true, "transit structure was shut down (CA9)");
                    yield break;
                }
                if (checkJobTaskStatus)
                {
                    if (((EmployeeController)this).CantProceedWithActionJobTask(true, "A24.7"))
                    {
                        yield break;
                    }
                }
                if (currentTransitStructure.IsVehicleAvailable(Enums.VehicleType.Unspecified, relatedBusinessObjectReferenceID))
                {
                    break;
                }
                yield return Timing.WaitForSeconds(Utils.RandomShortWait);
            }

            // The node is released once a vehicle is there.
            if (currentNode != null)
            {
                currentNode.Unoccupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
                currentNode = null;
            }
        }

        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Walks to the vehicle's driver door boarding point and registers as boarding; subway
    /// entrances use the structure's own boarding point. A vehicle that is no longer there cancels.
    /// </summary>
    protected void BoardTransportationVehicle()
    {
        if (currentTransitStructure.StructureType != Enums.StructureType.SubwayEntrance)
        {
            if (CantProceedWithAction(SetCurrentTransitStructure, 0, "A25"))
            {
                return;
            }
            // Parking lots can hold several vehicles, so the one for this person's space is looked
            // up; other structures have a single occupying vehicle.
            TransportationVehicleController transportationVehicleController = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<TransportationVehicleController>(currentTransitStructure.StructureType != Enums.StructureType.PersonCarParkingLot ? currentTransitStructure.OccupyingObjectReferenceID : currentTransitStructure.GetOccupyingObjectReferenceIDByParkingSpaceIndex(PersonModel.assignedVehicleParkingSpaceIndex));
            if (transportationVehicleController != null)
            {
                currentTransitStructure.AddPersonToBoardingList(ReferenceID);
                tempTransformPosition = transportationVehicleController.doorManager.GetBoardingPoint(Enums.VehicleDoorType.DriverDoor);
                Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteBoardTransportationVehicle, true, currentTransitStructure.Floor));
            }
            else
            {
                cancellationAction.Invoke(true, "transportation vehicle left (CA10)");
            }
        }
        else
        {
            tempTransformPosition = currentTransitStructure.GetPersonBoardingPoint(PersonModel.assignedVehicleParkingSpaceIndex);
            Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteBoardTransportationVehicle, true, currentTransitStructure.Floor));
        }
    }

    /// <summary>
    /// Hands off to the structure through RequestBoarding with this person and its space index.
    /// </summary>
    protected void CompleteBoardTransportationVehicle()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 0, "A26"))
        {
            return;
        }
        currentTransitStructure.RequestBoarding(this, PersonModel.assignedVehicleParkingSpaceIndex);
    }
    #endregion

    #region SECURITY
    /// <summary>
    /// Starts security: the queue index resets so the static queue begins from the back, desks
    /// become the item group, and a speech bubble shows.
    /// </summary>
    protected void InitiatePassSecurity()
    {
        Speak(PersonActivity.SecurityCheckpoint, true, false);
        PersonModel.currentQueuePointIndex = -1;
        PersonModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.Desks;

        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Holds the back queue point and waits for the checkpoint to be operated, cancelling with a
    /// sidestep if it closes. Then it waits for the X-ray drop point, polling at the desk's wait
    /// time, and takes it.
    /// </summary>
    protected IEnumerator<float> WaitForXRayDropBagPointAvailability()
    {
        yield return Timing.WaitForOneFrame;
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A28"))
        {
            yield break;
        }

        if (currentQueuePoint == null)
        {
            SetCurrentQueuePointAsLast();
            currentQueuePoint.OccupyInteractionPoint(0, ReferenceID);
        }

        while (!currentInteractionItem.isOperated)
        {
            if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A29"))
            {
                yield break;
            }
            if ((currentInteractionItem as DeskController).queuersShouldWait)
            {
                yield return Timing.WaitForSeconds(Utils.RandomShortWait);
            }
            else
            {
                Timing.RunCoroutine(GoToPosition(false, Utils.GetPositionInLocalDirectionAndRange(Enums.DirectionNonCompass.Left, PersonModel.FloorPosition, PersonModel.Rotation, 1f), Vector3.zero, Vector3.zero, false, false, parentCoroutine, null, null));
                yield return Timing.WaitForOneFrame;
                cancellationAction.Invoke(true, "security checkpoint was shut down (CA11)");
                yield break;
            }
        }

        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A30"))
        {
            yield break;
        }

        while ((currentInteractionItem as SecurityStationController).IsXRaySystemAssetDropPointOccupied(ReferenceID))
        {
            if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A31"))
            {
                yield break;
            }
            yield return Timing.WaitForSeconds((currentInteractionItem as SecurityStationController).GetDeskWaitTime());
        }
        (currentInteractionItem as SecurityStationController).OccupyXRaySystemAssetDropPoint(ReferenceID);
        // Short pause after taking the drop point.
        yield return Timing.WaitForSeconds(Utils.RandomShortWait);

        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A32"))
        {
            yield break;
        }
        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Leaves the queue point and walks to this person's drop point.
    /// </summary>
    protected void MoveToXRayDropBagPoint()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A33"))
        {
            return;
        }
        currentQueuePoint?.SafeUnoccupyInteractionPoint(0, ReferenceID);
        tempTransformPosition = (currentInteractionItem as SecurityStationController).GetPersonAssetDropPoint(deskPositioningIndex);
        Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, InvokeProcessNextActivityAction, true, currentInteractionItem.Floor));
    }

    /// <summary>
    /// Puts each bag that is not checked in onto the X-ray start point. The wait per transportable
    /// asset is 2 minus the employee effect, plus 2 at a small checkpoint, at least 0.1 s. Example:
    /// effect 0.8 at a small checkpoint waits 3.2 s per asset.
    /// </summary>
    protected IEnumerator<float> DropBagAtXRay()
    {
        yield return Timing.WaitForOneFrame;

        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A34"))
        {
            yield break;
        }

        Vector3 putDowPosition = (currentInteractionItem as SecurityStationController).GetAssetStartPoint(deskPositioningIndex).position;
        yield return Timing.WaitForSeconds((currentInteractionItem as SecurityStationController).GetDeskWaitTime());

        foreach (AssetController carriedAsset in AssetHandler.carriedAssets)
        {
            if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A35"))
            {
                yield break;
            }
            TransportableAssetController tempTsc = carriedAsset as TransportableAssetController;
            if (tempTsc != null)
            {
                TransportableAssetModel tam = carriedAsset.GetModel<TransportableAssetModel>();
                if (!tam.hasBeenCheckedIn)
                {
                    if (PersonModel.personType == Enums.PersonType.Passenger)
                    {
                        // Passengers' unchecked bags go through as carry-on.
                        tam.containerType = Enums.DeliveryContainerType.CarryOnBaggage;
                    }
                    PersonModel.assetHandler.PutDownAsset(tempTsc, false, false, putDowPosition);
                    tempTsc.ProcessAssetInXRayScanner(putDowPosition, currentInteractionItem.ReferenceID);
                }
                float watAuj = 2f - (currentInteractionItem as DeskController).EmployeeTraitEffect;
                if (currentInteractionItem.objectSize == Enums.ThreeStepScale.Small)
                {
                    watAuj += 2f;
                }
                yield return Timing.WaitForSeconds(Utils.ClampMin(watAuj, 0.1f));
            }
        }

        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Before the metal detector: hold the back queue point unless bags went through the X-ray. If
    /// the checkpoint closes, take back unchecked bags once they are off the belt, walk out the
    /// open exit and cancel. Otherwise wait for the detector passage, take it, then free the drop
    /// point or the queue point.
    /// </summary>
    protected IEnumerator<float> WaitForMetalDetectorAvailability()
    {
        yield return Timing.WaitForOneFrame;
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A36"))
        {
            yield break;
        }

        if (!PersonModel.shouldProcessObjectThroughSecurity && currentQueuePoint == null)
        {
            SetCurrentQueuePointAsLast();
            currentQueuePoint.OccupyInteractionPoint(0, ReferenceID);
        }

        while (!currentInteractionItem.isOperated)
        {
            if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A37"))
            {
                yield break;
            }
            if ((currentInteractionItem as DeskController).queuersShouldWait)
            {
                yield return Timing.WaitForSeconds(Utils.RandomShortWait);
            }
            else
            {
                if (PersonModel.shouldProcessObjectThroughSecurity)
                {
                    (currentInteractionItem as SecurityStationController).SafeUnoccupyXRaySystemAssetDropPoint(ReferenceID);
                }

                foreach (AssetController carriedAsset in AssetHandler.carriedAssets)
                {
                    if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A38"))
                    {
                        yield break;
                    }
                    if (carriedAsset is TransportableAssetController)
                    {
                        TransportableAssetModel tam = carriedAsset.GetModel<TransportableAssetModel>();
                        if (!tam.hasBeenCheckedIn)
                        {
                            // Bags already in the scanner must come off the conveyor before they
                            // can be taken back.
                            while (tam.isInConveyorBeltSystem)
                            {
                                if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A39"))
                                {
                                    yield break;
                                }
                                yield return Timing.WaitForOneFrame;
                            }
                            if (AssetHandler.StartCarryAsset(carriedAsset, ReferenceID, Floor))
                            {
                                AssetHandler.CarryAsset(Position, Rotation);
                            }
                            yield return Timing.WaitForSeconds(Utils.RandomVeryShortWait);
                        }
                    }
                }

                if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A30"))
                {
                    yield break;
                }
                Timing.RunCoroutine(GoToPosition(false, (currentInteractionItem as SecurityStationController).XRaySystemOpenExitPoint.position, Vector3.zero, Vector3.zero, false, false, parentCoroutine, null, null, true, currentInteractionItem.Floor));
                yield return Timing.WaitForOneFrame;
                cancellationAction.Invoke(true, "Security checkpoint was shut down (CA12)");
                yield break;
            }
        }

        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A37.8"))
        {
            yield break;
        }
        while ((currentInteractionItem as SecurityStationController).IsMetalDetectorPassageOccupied(ReferenceID))
        {
            if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A31"))
            {
                yield break;
            }
            yield return Timing.WaitForOneFrame;
        }
        (currentInteractionItem as SecurityStationController).OccupyMetalDetectorPassage(ReferenceID);
        yield return Timing.WaitForSeconds(Utils.RandomShortWait);

        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A42"))
        {
            yield break;
        }
        // People whose bags went through the X-ray free the drop point; the others free their
        // queue point.
        if (PersonModel.shouldProcessObjectThroughSecurity)
        {
            (currentInteractionItem as SecurityStationController).SafeUnoccupyXRaySystemAssetDropPoint(ReferenceID);
        }
        else
        {
            currentQueuePoint?.SafeUnoccupyInteractionPoint(0, ReferenceID);
        }

        processNextActivityAction.Invoke(false);
    }

    protected void MoveToMetalDetectorEntryPoint()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A43"))
        {
            return;
        }
        if (!PersonModel.shouldProcessObjectThroughSecurity)
        {
            if (currentQueuePoint == null)
            {
                SetCurrentQueuePointAsLast();
            }
            currentQueuePoint.UnoccupyInteractionPoint(0);
        }

        // Remembers which checkpoint was passed.
        PersonModel.passedSecurityCheckpointReferenceID = currentInteractionItem.ReferenceID;
        tempTransformPosition = (currentInteractionItem as SecurityStationController).GetMetalDetectorEntry(deskPositioningIndex);
        Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, InvokeProcessNextActivityAction, true, currentInteractionItem.Floor));
    }

    protected void EnterMetalDetector()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A44"))
        {
            return;
        }

        tempTransformPosition = (currentInteractionItem as SecurityStationController).GetMetalDetectorDetection(deskPositioningIndex);
        Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, InvokeProcessNextActivityAction, true, currentInteractionItem.Floor));
    }

    /// <summary>
    /// If RequestMetalDetectionAnalysis returns false, the person goes to the search point for a
    /// short wait; if true, straight to the exit.
    /// </summary>
    protected void MoveThroughMetalDetector()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A45"))
        {
            return;
        }

        if (!(currentInteractionItem as SecurityStationController).RequestMetalDetectionAnalysis())
        {
            tempTransformPosition = (currentInteractionItem as SecurityStationController).metalDetectorPassengerSearchPoint;
            Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, WaitForMetalDetectorSearch, true, currentInteractionItem.Floor));
        }
        else
        {
            tempTransformPosition = (currentInteractionItem as SecurityStationController).GetMetalDetectorExit(deskPositioningIndex);
            Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteMoveThroughMetalDetector, true, currentInteractionItem.Floor));
        }
    }

    protected void WaitForMetalDetectorSearch()
    {
        Timing.RunCoroutine(Wait(Utils.RandomShortWait, default(CoroutineHandle), null, CompleteMoveThroughMetalDetector));
    }

    protected void CompleteMoveThroughMetalDetector()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A47"))
        {
            return;
        }
        (currentInteractionItem as SecurityStationController).SafeUnoccupyMetalDetectorPassage(ReferenceID);
        processNextActivityAction.Invoke(false);
    }

    protected void MoveToXRayBagPickUpPoint()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A48"))
        {
            return;
        }

        tempTransformPosition = (currentInteractionItem as SecurityStationController).XRaySystemPersonAssetPickupPoint;
        Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, InvokeProcessNextActivityAction, true, currentInteractionItem.Floor));
    }

    /// <summary>
    /// For each owned asset that is not checked in: wait until it is off the conveyor and pick it
    /// up. Then carry all assets that are not checked in.
    /// </summary>
    protected IEnumerator<float> PickUpBagAtXRay()
    {
        yield return Timing.WaitForOneFrame;

        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A49"))
        {
            yield break;
        }

        for (int i = 0; i < AssetHandler.ownedAssetsList.Count; i++)
        {
            AssetController tempAsset = AssetHandler.ownedAssetsList[i];
            if (tempAsset != null)
            {
                if (!tempAsset.GetModel<TransportableAssetModel>().hasBeenCheckedIn)
                {
                    while (tempAsset.GetModel<TransportableAssetModel>().isInConveyorBeltSystem)
                    {
                        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A50"))
                        {
                            yield break;
                        }
                        yield return Timing.WaitForOneFrame;
                    }
                    AssetHandler.StartCarryAsset(tempAsset, ReferenceID, Floor);
                    yield return Timing.WaitForSeconds(Utils.RandomShortWait);
                }
            }
        }

        AssetHandler.StartCarryAllNonCheckedInAssets(ReferenceID, MoveData);

        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Makes the person airside. On the first pass, Fun may drop (33% chance, by 0.5 to 0.75) and
    /// the passenger counts toward their flight. Zone permissions switch from open to secure,
    /// search points are freed, the person walks to the secure exit, and staff treatment is
    /// reported, capped at 1.
    /// </summary>
    protected void LeaveSecurity()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A51"))
        {
            return;
        }
        SecurityStationController tempSc = currentInteractionItem as SecurityStationController;
        if (!PersonModel.hasPassedSecurity)
        {
            if (PersonModel is PassengerModel pm)
            {
                if (Utils.ChanceOccured(0.33f))
                {
                    pm.needs.Fun -= Utils.RandomRangeF(0.5f, 0.75f);
                }
                if (pm.CurrentFlight != null)
                {
                    pm.CurrentFlight.NbrOfPassengersPassedSecurity++;
                }
            }
        }
        PersonModel.hasPassedSecurity = true;
        PersonModel.currentGenericZoneType = Enums.GenericZoneType.SecureZone;
        PersonModel.permissions.RemoveAllowedGenericZoneType(Enums.GenericZoneType.OpenZone);
        PersonModel.permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
        hasTransitionedArea = true;
        tempSc.SafeUnoccupyAllPersonSearchPoints(ReferenceID);
        Timing.RunCoroutine(GoToPosition(false, tempSc.XRaySystemSecureExitPoint.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, InvokeProcessNextActivityAction, true, currentInteractionItem.Floor));
        if (tempSc != null)
        {
            Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.PassengerStaffTreatmentRating, Utils.ClampMax(tempSc.GetEmplyeeProductivity(), 1f));
        }
    }
    #endregion

    #region SECURE ZONE EXITS
    /// <summary>
    /// Leaving the secure zone: pick an entry/exit point index and walk to its entry. Later steps
    /// count the person on that point, walk to the matching exit point, uncount, and switch
    /// permissions back to the open zone.
    /// </summary>
    protected void MoveToSecureZoneExitEntryPoint()
    {
        if (CantProceedWithAction(SetCurrentSecureZoneExit, 0, "A52"))
        {
            return;
        }

        Speak(Enums.PersonActivity.SecurityExit, true, false);

        PersonModel.currentInteractionPointIndex = currentSecureZoneExit.GetEntryExitPointIndex();
        tempTransformPosition = currentSecureZoneExit.GetEntryPointByIndex(PersonModel.currentInteractionPointIndex);
        Timing.RunCoroutine(GoToPosition(true, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteMoveToSecureZoneExitEntryPoint, true, currentSecureZoneExit.Floor));
    }

    protected void CompleteMoveToSecureZoneExitEntryPoint()
    {
        if (CantProceedWithActionFailedPath())
        {
            return;
        }
        if (CantProceedWithAction(SetCurrentSecureZoneExit, 0, "A54"))
        {
            return;
        }
        // Counted on the chosen point until CompleteMoveThroughSecureZoneExit subtracts it.
        currentSecureZoneExit.IncreaseDecreaseOccupyingPesons(PersonModel.currentInteractionPointIndex, Enums.OperatorType.Add);
        processNextActivityAction.Invoke(false);
    }

    protected void MoveThroughSecureZoneExit()
    {
        if (CantProceedWithAction(SetCurrentSecureZoneExit, 0, "A55"))
        {
            return;
        }

        tempTransformPosition = currentSecureZoneExit.GetExitPointByIndex(PersonModel.currentInteractionPointIndex);
        Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteMoveThroughSecureZoneExit, true, currentSecureZoneExit.Floor));
    }

    protected void CompleteMoveThroughSecureZoneExit()
    {
        if (CantProceedWithAction(SetCurrentSecureZoneExit, 0, "A56"))
        {
            return;
        }
        currentSecureZoneExit.IncreaseDecreaseOccupyingPesons(PersonModel.currentInteractionPointIndex, Enums.OperatorType.Subtract);
        PersonModel.hasPassedSecurity = false;
        PersonModel.currentGenericZoneType = Enums.GenericZoneType.OpenZone;
        PersonModel.permissions.RemoveAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
        PersonModel.permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.OpenZone);
        hasTransitionedArea = true;
        processNextActivityAction.Invoke(false);
    }
    #endregion

    #region RELIEF ITEMS
    /// <summary>
    /// Relief items in order: a pathed walk to the item's access node, a direct walk to interaction
    /// point 0, then a turn to face it.
    /// </summary>
    protected void MoveToReliefItem()
    {
        if (CantProceedWithActionInteractionItemAccessPoint("A12.9"))
        {
            return;
        }
        Timing.RunCoroutine(GoToPosition(true, currentInteractionNode.worldPosition, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, MoveToReliefItemStepTwo));
    }

    protected void MoveToReliefItemStepTwo()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P13"))
        {
            return;
        }
        tempTransformPosition = currentInteractionItem.interactionPoints[0].transform;
        Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, MoveToReliefItemStepThree, true, currentInteractionItem.Floor));
    }

    protected void MoveToReliefItemStepThree()
    {
        if (CantProceedWithActionFailedPath())
        {
            return;
        }
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P13"))
        {
            return;
        }
        // Same point again, now turning to its orientation.
        Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, tempTransformPosition.eulerAngles, true, false, default(CoroutineHandle), null, InvokeProcessNextActivityAction, true, currentInteractionItem.Floor));
    }

    /// <summary>
    /// Toilets: open the door, walk to point 1 facing its orientation, close the door. Other items
    /// continue at once.
    /// </summary>
    protected void EnterOpenReliefItem()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P15"))
        {
            return;
        }
        if (currentInteractionItem.itemType == Enums.ItemType.Toilet)
        {
            currentInteractionItem.Interact(false, "ToiletDoorOpen", Enums.AudioClip.None);
            tempTransformPosition = currentInteractionItem.interactionPoints[1].transform;
            Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, tempTransformPosition.eulerAngles, true, false, parentCoroutine, null, CompleteEnterOpenReliefItem, true, currentInteractionItem.Floor));
        }
        else
        {
            processNextActivityAction.Invoke(false);
        }
    }

    protected void CompleteEnterOpenReliefItem()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P16"))
        {
            return;
        }
        currentInteractionItem.Interact(false, "ToiletDoorClose", Enums.AudioClip.None);
        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Toilets: sit down, with assets in front, then wait 1 s. Other items continue at once.
    /// </summary>
    protected void EnterCloseReliefItem()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P17"))
        {
            return;
        }
        if (currentInteractionItem.itemType == Enums.ItemType.Toilet)
        {
            PersonModel.personAnimationData.SitDown();
            AssetHandler.SetAssetInFront(Rotation);
            Timing.RunCoroutine(Wait(1f, default(CoroutineHandle), null, InvokeProcessNextActivityAction));
        }
        else
        {
            processNextActivityAction.Invoke(false);
        }
    }

    /// <summary>
    /// Uses the item for up to 10 minutes of continuous game time, adding 0.1 to 0.15 to Bladder on
    /// each one-second pass and leaving early once bladder reaches 1; starting from 0.4 that takes
    /// 4 to 6 passes. A broken item makes the person stand, leave a toilet through its door, free
    /// the point and cancel.
    /// </summary>
    protected IEnumerator<float> InteractWithReliefItem()
    {
        yield return Timing.WaitForOneFrame;
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P18"))
        {
            yield break;
        }

        activityCompletionTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime().AddMinutes(10.0f);
        activityCompletionSpan = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();

        while (activityCompletionSpan.TotalMinutes > 0)
        {
            if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P19"))
            {
                yield break;
            }
            activityCompletionSpan = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();
            PersonModel.needs.Bladder += Utils.RandomRangeF(0.1f, 0.15f);
            if (PersonModel.needs.bladder >= 1)
            {
                break;
            }

            if (currentInteractionItem.isBroken)
            {
                if (currentInteractionItem.itemType == Enums.ItemType.Toilet)
                {
                    PersonModel.personAnimationData.StandUp();
                    yield return Timing.WaitForSeconds(1f);
                    if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P20.1"))
                    {
                        yield break;
                    }
                    currentInteractionItem.Interact(false, "ToiletDoorOpen", Enums.AudioClip.None);
                    tempTransformPosition = currentInteractionItem.interactionPoints[0].transform;
                    Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, parentCoroutine, null, null, true, currentInteractionItem.Floor));
                    yield return Timing.WaitForOneFrame;
                    if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P20.2"))
                    {
                        yield break;
                    }
                    currentInteractionItem.Interact(false, "ToiletDoorClose", Enums.AudioClip.None);
                }
                currentInteractionItem.UnoccupyInteractionPoint(0);
                cancellationAction.Invoke(true, "relief item broke (P20)");
                yield break;
            }
            else
            {
                yield return Timing.WaitForSeconds(1);
            }
        }
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P21"))
        {
            yield break;
        }
        // Flush, then rate cleanliness for passengers.
        currentInteractionItem.Interact(true, "", Enums.AudioClip.FlushToilet);
        if (PersonModel.personType == Enums.PersonType.Passenger)
        {
            Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.PassengerCleanlinessRating, currentInteractionItem.cleanliness);
        }
        else
        {
            if (((object)this) is EmployeeController employee)
            {
                // Executive employees using an item in a high wealth class room unlock an
                // achievement.
                if (employee.EmployeeModel.isExecutive && currentInteractionItem.ParentRoom.allowedWealthClass == PersonWealthClass.High)
                {
                    SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.TravelToExecutiveBathroomIsland);
                }
            }
        }
        ConsumeService();

        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Toilets make the person stand for 1 s before continuing.
    /// </summary>
    protected void LeaveOpenReliefItem()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P22"))
        {
            return;
        }
        if (currentInteractionItem.itemType == Enums.ItemType.Toilet)
        {
            PersonModel.personAnimationData.StandUp();
            Timing.RunCoroutine(Wait(1f, default(CoroutineHandle), null, InvokeProcessNextActivityAction));
        }
        else
        {
            processNextActivityAction.Invoke(false);
        }
    }

    /// <summary>
    /// Toilets: open the door and walk to point 0, then close the door. Then, for any item, go to
    /// the access node.
    /// </summary>
    protected void LeaveCloseReliefItem()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P23"))
        {
            return;
        }
        if (currentInteractionItem.itemType == Enums.ItemType.Toilet)
        {
            currentInteractionItem.Interact(false, "ToiletDoorOpen", Enums.AudioClip.None);
            tempTransformPosition = currentInteractionItem.interactionPoints[0].transform;
            Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, LeaveCloseReliefItemStepTwo, true, currentInteractionItem.Floor));
        }
        else
        {
            LeaveCloseReliefItemStepThree();
        }
    }

    protected void LeaveCloseReliefItemStepTwo()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P24"))
        {
            return;
        }
        currentInteractionItem.Interact(false, "ToiletDoorClose", Enums.AudioClip.None);
        LeaveCloseReliefItemStepThree();
    }

    /// <summary>
    /// Point 0 is freed before the access node check, so it is released even if the step then
    /// cancels.
    /// </summary>
    protected void LeaveCloseReliefItemStepThree()
    {
        currentInteractionItem.UnoccupyInteractionPoint(0);

        if (CantProceedWithActionInteractionItemAccessPoint("P24.1"))
        {
            return;
        }
        Timing.RunCoroutine(GoToPosition(false, currentInteractionNode.worldPosition, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteLeaveCloseReliefItem));
    }

    /// <summary>
    /// Clears the item and makes wash items the next target group.
    /// </summary>
    protected void CompleteLeaveCloseReliefItem()
    {
        PersonModel.currentInteractionItemReferenceID = "";
        currentInteractionItem = null;
        PersonModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.WashItems;

        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Walks back to the access node, then frees point 0.
    /// </summary>
    protected void LeaveBathroom()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P29"))
        {
            return;
        }
        if (CantProceedWithActionInteractionItemAccessPoint("P29.1"))
        {
            return;
        }
        Timing.RunCoroutine(GoToPosition(false, currentInteractionNode.worldPosition, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteLeaveBathroom));
    }

    protected void CompleteLeaveBathroom()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "P30"))
        {
            return;
        }
        currentInteractionItem.UnoccupyInteractionPoint(0);
        processNextActivityAction.Invoke(false);
    }
    #endregion

    #region ROOMS
    /// <summary>
    /// Sits at the item's interaction point, or works at it if it is an office desk, and passengers
    /// rate it. Then it loops once a second, adding 0.01 to 0.015 Energy, plus Fun for employees or
    /// in airline lounges. It ends on a critical event or shouldBreakActivity, and cancels when the
    /// room closes or bars the employee type, or the item breaks.
    /// </summary>
    protected IEnumerator<float> Rest()
    {
        yield return Timing.WaitForOneFrame;
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A61"))
        {
            yield break;
        }

        // Moving to the item's floor also updates visibility through the Floor setter.
        if (currentInteractionItem.Floor != Floor)
        {
            Floor = currentInteractionItem.Floor;
            AssetHandler.SetAssetFloor(Floor);
        }
        if (currentInteractionItem.itemType == Enums.ItemType.OfficeDesk)
        {
            PersonModel.personAnimationData.WorkAtComputer();
        }
        else
        {
            PersonModel.personAnimationData.SitDown();
            AssetHandler.SetAssetInFront(Rotation);
        }
        currentInteractionItem.Interact(true, "", Enums.AudioClip.None);
        // Snaps onto the exact interaction point.
        PersonModel.moveData.Position = currentInteractionItem.GetInteractionPointByIndex(PersonModel.currentInteractionPointIndex).position;
        if (PersonModel.personType == Enums.PersonType.Passenger)
        {
            if (currentInteractionItem.itemType != Enums.ItemType.GateSeating)
            {
                Singleton<AirportRatingManager>.Instance.ReportQualityRating(Enums.RatingType.PassengerQualityRating, currentInteractionItem.objectQuality, currentInteractionItem.isBroken);
            }
            Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.PassengerCleanlinessRating, currentInteractionItem.cleanliness);
        }
        // A room known only by ID is resolved so the room checks in the loop apply.
        if (!String.IsNullOrEmpty(PersonModel.currentRoomReferenceID) && currentRoom == null)
        {
            SetCurrentRoom();
        }
        bool isEmployee = PersonModel.personType == Enums.PersonType.Employee;
        while (true)
        {
            if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A63"))
            {
                yield break;
            }
            PersonModel.needs.Energy += Utils.RandomRangeF(0.01f, 0.015f);
            if (currentRoom != null)
            {
                if (isEmployee || currentRoom.roomType == Enums.RoomType.AirlineLounge)
                {
                    PersonModel.needs.Fun += Utils.RandomRangeF(0.005f, 0.01f);
                }
                if (!currentRoom.isActivated || !currentRoom.isOperated || (isEmployee && !currentRoom.allowedEmployeeTypes.Contains(((EmployeeModel)PersonModel).employeeType)))
                {
                    cancellationAction.Invoke(true, " room does no longer want me around (A63.15)");
                    yield break;
                }
            }
            if (ShouldBreakForCriticalEvent())
            {
                yield return Timing.WaitForSeconds(Utils.RandomShortWait);
                break;
            }
            if (shouldBreakActivity)
            {
                yield return Timing.WaitForSeconds(Utils.RandomLongWait);
                shouldBreakActivity = false;
                break;
            }
            if (currentInteractionItem.isBroken)
            {
                PersonModel.personAnimationData.StandUp();
                cancellationAction.Invoke(true, "rest item broke (A63.2)");
                yield break;
            }
            else
            {
                yield return Timing.WaitForSeconds(1f);
            }
        }

        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Stand up, wait 1 s, walk to the item's access node, then free the interaction point.
    /// </summary>
    protected void LeaveRestingItem()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A65"))
        {
            return;
        }
        PersonModel.personAnimationData.StandUp();
        Timing.RunCoroutine(Wait(1f, default(CoroutineHandle), null, LeaveRestingItemStepTwo));
    }

    protected void LeaveRestingItemStepTwo()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A67"))
        {
            return;
        }
        if (CantProceedWithActionInteractionPoint(0, "A68"))
        {
            return;
        }
        if (CantProceedWithActionInteractionItemAccessPoint("A68.5"))
        {
            return;
        }
        Timing.RunCoroutine(GoToPosition(false, currentInteractionNode.worldPosition, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteLeaveRestingItem));
    }

    protected void CompleteLeaveRestingItem()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "A69"))
        {
            return;
        }
        if (CantProceedWithActionInteractionPoint(0, "A70"))
        {
            return;
        }
        currentInteractionItem.UnoccupyInteractionPoint(PersonModel.currentInteractionPointIndex);
        processNextActivityAction.Invoke(false);
    }

    /// <summary>
    /// Speaks according to the room type and walks a path to a random walkable spot in the room.
    /// </summary>
    protected void MoveToRoom()
    {
        if (CantProceedWithAction(SetCurrentRoom, 0, "RO1"))
        {
            return;
        }
        switch (currentRoom.roomType)
        {
            case Enums.RoomType.Bathroom:
                Speak(PersonActivity.ReliefSelf, true, false);
                break;
            case Enums.RoomType.StaffRoom:
                Speak(PersonActivity.StaffRoom, true, false);
                break;
            case Enums.RoomType.ShopRoom:
                Speak(PersonActivity.Shop, true, false);
                break;
            case Enums.RoomType.AirlineLounge:
                Speak(PersonActivity.AirlineLounge, true, false);
                break;
            case Enums.RoomType.BaggageClaimArea:
                Speak(PersonActivity.BaggageClaim, true, false);
                break;
        }
        Timing.RunCoroutine(GoToPosition(true, currentRoom.GetRandomWalkableRoomPosition(PersonModel.permissions), Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteMoveToRoom));
    }

    private void CompleteMoveToRoom()
    {
        if (CantProceedWithActionFailedPath())
        {
            return;
        }
        if (CantProceedWithAction(SetCurrentRoom, 0, "RO2"))
        {
            return;
        }
        // In a bathroom, the next item search targets relief items.
        if (currentRoom.roomType == Enums.RoomType.Bathroom)
        {
            PersonModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.ReliefItems;
        }
        processNextActivityAction.Invoke(false);
    }
    #endregion

    #region GENERAL
    /// <summary>
    /// Speaks for the item type, walks a path to the item's access node, then directly to the
    /// interaction point and turns to its orientation. Trashcans and buffet tables have no direct
    /// leg.
    /// </summary>
    protected void MoveToInteractionItem()
    {
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "GN1"))
        {
            return;
        }
        if (CantProceedWithActionInteractionPoint(0, "GN2"))
        {
            return;
        }
        if (CantProceedWithActionInteractionItemAccessPoint("GN3"))
        {
            return;
        }
        Enums.ItemType interactionItemType = currentInteractionItem.itemType;
        bool hasInteractionPoint = true;
        switch (interactionItemType)
        {
            case ItemType.InformationDesk:
            case ItemType.FlightInformationScreen:
                Speak(PersonActivity.InformSelf, true, false);
                break;
            case ItemType.VendingMachine:
                Speak(PersonActivity.Snack, true, false);
                break;
            case ItemType.Trashcan:
                hasInteractionPoint = false;
                Speak(PersonActivity.Trash, true, false);
                break;
            case ItemType.BuffetTable:
                hasInteractionPoint = false;
                Speak(PersonActivity.Eat, true, false);
                break;
            default:
                if (this is PassengerController pc && pc.PassengerModel.currentActivity == Enums.PassengerActivity.Eating)
                {
                    Speak(PersonActivity.Eat, true, false);
                }
                else
                {
                    Speak(PersonActivity.Rest, true, false);
                }
                break;
        }
        // A zero secondary target skips the whole direct leg, including the final turn.
        Timing.RunCoroutine(GoToPosition(true, currentInteractionNode.worldPosition, hasInteractionPoint ? currentInteractionPoint.position : Vector3.zero, currentInteractionPoint.eulerAngles, true, false, default(CoroutineHandle), null, InvokeProcessNextActivityAction));
    }

    /// <summary>
    /// Applies item effects. Sinks take longer and play a rinse sound; vending machines add 0.25
    /// Hunger and charge; trashcans drop carried trash; buffet tables send the person to seats and
    /// clear the item. Any item except a trashcan has a 25% chance to give the person trash.
    /// </summary>
    protected void InteractWithInteractionItem()
    {
        if (CantProceedWithActionFailedPath())
        {
            return;
        }
        if (CantProceedWithAction(SetCurrentInteractionItem, 0, "GN4"))
        {
            return;
        }
        float coroutineWaitTime = Utils.RandomVeryShortWait;
        bool shouldHaveCheckForCarryingTrash = true;
        bool shouldClearAll = false;
        Enums.AudioClip audioClip = Enums.AudioClip.None;
        if (currentInteractionItem.itemType == Enums.ItemType.Sink)
        {
            coroutineWaitTime = Utils.RandomMediumWait;
            audioClip = Enums.AudioClip.RinseSink;
        }
        else if (currentInteractionItem.itemType == Enums.ItemType.VendingMachine)
        {
            coroutineWaitTime = Utils.RandomShortWait;
            PersonModel.needs.Hunger += 0.25f;
            ConsumeService();
        }
        else if (currentInteractionItem.itemType == Enums.ItemType.Trashcan)
        {
            coroutineWaitTime = Utils.RandomVeryShortWait;
            PersonModel.isCarryingTrash = false;
            shouldHaveCheckForCarryingTrash = false;
        }
        else if (currentInteractionItem.itemType == Enums.ItemType.BuffetTable)
        {
            coroutineWaitTime = Utils.RandomLongWait;
            PersonModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.Seats;
            shouldClearAll = true;
        }
        currentInteractionItem.Interact(true, "", audioClip);
        if (shouldHaveCheckForCarryingTrash && Utils.ChanceOccured(0.25f))
        {
            PersonModel.isCarryingTrash = true;
        }
        if (shouldClearAll)
        {
            PersonModel.currentInteractionItemReferenceID = "";
            currentInteractionItem = null;
        }
        Timing.RunCoroutine(Wait(coroutineWaitTime, default(CoroutineHandle), null, InvokeProcessNextActivityAction));
    }

    /// <summary>
    /// Like GenerateWanderPosition, but walks there at a speed of 1 to 1.5, which customSpeedSet
    /// keeps through GoToPosition. If no move is needed, it completes at once.
    /// </summary>
    protected void Wander()
    {
        SetCurrentRoom();
        bool usesPath;
        Vector3 position = PersonModel.FloorPosition;
        if (currentRoom != null && IsPersonInCurrentRoom())
        {
            position = currentRoom.GetRandomWalkableRoomPosition(PersonModel.permissions);
            usesPath = true;
        }
        else
        {
            position = SingletonNonDestroy<GridController>.Instance.GetNearestRandomWalkablePosition(position, PersonModel.permissions);
            usesPath = false;
        }
        if (position != PersonModel.FloorPosition)
        {
            MoveData.SetSpeed(Utils.RandomRangeF(1f, 1.5f), true);
            customSpeedSet = true;
            Timing.RunCoroutine(GoToPosition(usesPath, position, Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, CompleteWander));
        }
        else
        {
            CompleteWander();
        }
    }

    /// <summary>
    /// Continues only while the model's current activity is Wandering; otherwise nothing follows.
    /// </summary>
    protected void CompleteWander()
    {
        UpdateSpriteMaterials();
        if ((PersonModel is PassengerModel && ((PassengerModel)PersonModel).currentActivity == Enums.PassengerActivity.Wandering) || (PersonModel is EmployeeModel && ((EmployeeModel)PersonModel).currentActivity == Enums.EmployeeActivity.Wandering))
        {
            processNextActivityAction.Invoke(false);
        }
    }

    /// <summary>
    /// Waits a very long random time. The next step follows only if the current activity is
    /// StandingStill.
    /// </summary>
    protected void StandStill()
    {
        if ((PersonModel is PassengerModel && ((PassengerModel)PersonModel).currentActivity == Enums.PassengerActivity.StandingStill) || (PersonModel is EmployeeModel && ((EmployeeModel)PersonModel).currentActivity == Enums.EmployeeActivity.StandingStill))
        {
            Timing.RunCoroutine(Wait(Utils.RandomVeryLongWait, default(CoroutineHandle), null, InvokeProcessNextActivityAction));
        }
        else
        {
            Timing.RunCoroutine(Wait(Utils.RandomVeryLongWait, default(CoroutineHandle), null, null));
        }
    }

    /// <summary>
    /// Walks to a random walkable spot around where walking around began: within 20 outside, 15
    /// inside on the first try and 10 on later tries.
    /// </summary>
    protected void WalkAround()
    {
        if (!hasAttemptedWalkingAround)
        {
            startWalkAroundPosition = FloorPosition;
        }
        Vector3 originPos = startWalkAroundPosition;
        float walkingVariance;
        if (!isInside)
        {
            walkingVariance = 20f;
        }
        else
        {
            walkingVariance = hasAttemptedWalkingAround ? 10f : 15f;
        }
        hasAttemptedWalkingAround = true;
        Timing.RunCoroutine(GoToPosition(true, GridManager.GetRandomWalkablePosition(originPos, PersonModel.permissions, walkingVariance), default(Vector3), default(Vector3), false, false, default(CoroutineHandle), null, InvokeProcessNextActivityAction));
    }

    /// <summary>
    /// Timed counterpart of GoToPosition: pauses the given coroutine, waits, then fires the
    /// continuation the same way.
    /// </summary>
    protected IEnumerator<float> Wait(float secondsToWait, CoroutineHandle coroutineToPause, IEnumerator<float> coroutineToStart, Action actionToInvoke)
    {
        this.coroutineToPause = coroutineToPause;
        this.coroutineToStart = coroutineToStart;
        this.actionToInvoke = actionToInvoke;
        if (coroutineToPause != default(CoroutineHandle))
        {
            Timing.PauseCoroutines(coroutineToPause);
        }
        yield return Timing.WaitForSeconds(secondsToWait);
        ContinueNextActivityAction();
    }

    /// <summary>
    /// The base runs the failure-analysis hook and never breaks; overrides decide.
    /// </summary>
    public virtual bool ShouldBreakForCriticalEvent()
    {
        AnalyzeRecentlyFailedActivities();
        return false;
    }

    /// <summary>
    /// Tests the model position against the room's size around the midpoint of its start and end.
    /// Callers here check currentRoom for null first.
    /// </summary>
    protected bool IsPersonInCurrentRoom()
    {
        SetCurrentRoom();
        return Utils.IsPositionWithinArea(PersonModel.Position, currentRoom.roomSize, Utils.GetCenterPoint(currentRoom.roomStartPos, currentRoom.roomEndPos));
    }
    #endregion
    #endregion

    /// <summary>
    /// Callback from the needs system. It records whether the person feels fine, drains energy
    /// while running outside a queue, and asks the subclass to pick the next activity.
    /// </summary>
    public void OnUpdateNeeds(bool isInNeed, bool critical)
    {
        if (PersonModel == null) { return; }

        PersonModel.feelsFine = !isInNeed;

        if (isRunning && !PersonModel.isQueueing)
        {
            PersonModel.needs.Energy -= Utils.RandomRangeF(0.0025f, 0.005f);
        }

        AttemptDetermineNextActivity();
    }

    /// <summary>
    /// Log callback for path requests; it is empty here.
    /// </summary>
    protected void Think(string logMessage)
    {
    }

    /// <summary>
    /// Shows a pooled speech bubble when fewer than 50 are shown (or forced), the person is not
    /// speaking and is visible, and either the activity is impossible or a 50% roll passes. A
    /// person already speaking only restyles the bubble, and only for possible activities. | and
    /// &amp; evaluate both sides.
    /// </summary>
    public void Speak(PersonActivity activity, bool activityPossible, bool forceShow = false)
    {
        if (GameController.nbrOfShownSpeechBubbles < 50 | forceShow)
        {
            if ((!isSpeaking && (!activityPossible || Utils.ChanceOccured(0.5f)) && ShouldShowOnFloor(FloorManager.currentFloor)) | forceShow)
            {
                if (Singleton<ObjectPoolController>.Instance.speechBubblesPool.TryGetPoolObject(true, out speechBubble))
                {
                    speechBubble.Speak(activity, activityPossible, StopSpeaking, this);
                    isSpeaking = true;
                }
            }
            else if (isSpeaking & activityPossible)
            {
                speechBubble?.OverrideSpeechBubbleGraphics(activity, activityPossible);
            }
        }
    }

    /// <summary>
    /// Applies economy effects and ratings for a used service. In a room: passengers in bathrooms
    /// pay the usage fee (a transaction when the fee is above zero), franchise food and shop rooms
    /// record a sale, lounges count a transaction. Without a room: desks rate staff for passengers,
    /// and vending machines charge.
    /// </summary>
    protected void ConsumeService()
    {
        bool incrementedServedCount = false;
        if (currentRoom != null)
        {
            RatingEvaluationType ratingEvaluationType = RatingEvaluationType.None;
            if (PersonModel.personType == Enums.PersonType.Passenger && currentRoom.roomType == Enums.RoomType.Bathroom)
            {
                ratingEvaluationType = RatingEvaluationType.BathroomEntrance;
                Singleton<EconomyController>.Instance.CollectAirportBathroomUsageFee(currentInteractionItem);
                if (Singleton<EconomyController>.Instance.economyData.bathroomEntranceFee > 0)
                {
                    incrementedServedCount = true;
                }
            }
            else
            {
                if (currentRoom.roomType == Enums.RoomType.FoodRoom || currentRoom.roomType == Enums.RoomType.ShopRoom)
                {
                    if (currentRoom.CurrentBusiness is FranchiseModel franchiseModel)
                    {
                        Product product = franchiseModel.GetRandomProduct();
                        if (product != null)
                        {
                            // Sale value is the product price × passenger share × marketing
                            // modifier, passed through ClampMin with 1. For example 10 × 0.2 × 1
                            // gives 2 before ClampMin.
                            float additionalSalesValue = Utils.ClampMin(product.pricePerUnit * franchiseModel.PassengerSalesPercentage * Singleton<ProgressionManager>.Instance.GetStaticModifier(SpecificProjectType.Marketing), 1f);
                            franchiseModel.AddSale(Singleton<EconomyController>.Instance.CollectFranchiseSalesCut(additionalSalesValue, this, franchiseModel.businessRoomTypeRequired));
                        }
                        else
                        {
                            // Without a product the base is a random 1 to 5.
                            float additionalSalesValue = Utils.ClampMin(Utils.RandomRangeF(1f, 5f) * franchiseModel.PassengerSalesPercentage * Singleton<ProgressionManager>.Instance.GetStaticModifier(SpecificProjectType.Marketing), 1f);
                            franchiseModel.AddSale(Singleton<EconomyController>.Instance.CollectFranchiseSalesCut(additionalSalesValue, this, franchiseModel.businessRoomTypeRequired));
                        }

                        if (franchiseModel.businessRoomTypeRequired == Enums.RoomType.ShopRoom && PersonModel.personType == Enums.PersonType.Passenger)
                        {
                            // Passengers in franchise shops get a bag in the franchise colour
                            // unless they already carry one.
                            if (!AssetHandler.IsCarryingShoppingBag())
                            {
                                ((PassengerController)this).GenerateShoppingBag(franchiseModel.backgroundColor);
                            }
                        }
                        incrementedServedCount = true;
                    }
                }
                else if (currentRoom.roomType == Enums.RoomType.AirlineLounge)
                {
                    incrementedServedCount = true;
                }
            }
            if (ratingEvaluationType != RatingEvaluationType.None)
            {
                Singleton<AirportRatingManager>.Instance.ReportCostRating(Enums.RatingType.PassengerCostRating, ratingEvaluationType, Enums.ThreeStepScale.Small);
            }
        }
        else if (currentInteractionItem != null)
        {
            switch (currentInteractionItem.itemType)
            {
                case ItemType.CheckInDesk:
                case ItemType.BoardingDesk:
                case ItemType.InformationDesk:
                    if (PersonModel.personType == Enums.PersonType.Passenger)
                    {
                        Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.PassengerStaffTreatmentRating, Utils.ClampMax(((DeskController)currentInteractionItem).GetEmplyeeProductivity(), 1f));
                    }
                    break;
                case ItemType.VendingMachine:
                    incrementedServedCount = true;
                    Singleton<EconomyController>.Instance.CollectVendingMachineItemMarkupCost(currentInteractionItem);
                    if (PersonModel.personType == Enums.PersonType.Passenger)
                    {
                        Singleton<AirportRatingManager>.Instance.ReportCostRating(Enums.RatingType.PassengerCostRating, RatingEvaluationType.SnackPrice, Enums.ThreeStepScale.Small);
                    }
                    break;
            }
        }
        // Only passengers add to the transactions statistic.
        if (incrementedServedCount && PersonModel.personType == Enums.PersonType.Passenger)
        {
            Singleton<StatisticsRepository>.Instance.ReportStatistic(StatisticType.PassengerTransactionsMade);
        }
    }

    /// <summary>
    /// Final removal. Reports passenger stats and clears executive presence for employees.
    /// Unregisters from selection, notifications, movement, floor visibility (only if launched) and
    /// the airport list. Then calls Reset and destroys the object.
    /// </summary>
    public void RemovePersonFromWorld(bool destroyNonCarriedAssets = false)
    {
        if (PersonModel.personType == Enums.PersonType.Passenger)
        {
            Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.PassengerDistanceWalkedRating, Enums.RatingEvaluationType.DistanceWalked, PersonModel.nbrOfNodesWalked);
            Singleton<StatisticsRepository>.Instance.ReportStatistic(StatisticType.PassengersHandled);
            if (PersonModel.isVisitor)
            {
                Singleton<AirportController>.Instance.DecreaseVisitorCount();
            }
        }
        else
        {
            if (this is EmployeeController employeeController)
            {
                Singleton<AirportController>.Instance.SetExecutivePresenceStatus(employeeController.EmployeeModel.employeeType, null);
            }
        }

        Singleton<SelectionController>.Instance.RemoveClickableObjectFromList(this);
        Singleton<NotificationController>.Instance.RemoveAllInvestigatableObjectNotifications(ReferenceBytes);
        AssetHandler.ClearAllCarriedAssets();
        if (destroyNonCarriedAssets)
        {
            AssetHandler.DestroyAllOwnedAssets();
        }
        MoveData.UnSubscribeFromMovement();
        if (hasBeenLaunched)
        {
            FloorManager.UnSubscribe(floorManagerIndex);
        }
        Singleton<AirportController>.Instance.RemoveFromPersonList(this);
        Reset();
        Destroy(gameObject);
    }

    /// <summary>
    /// Clears all walk and queue state and re-checks the position without cancelling. canMove ends
    /// up true.
    /// </summary>
    protected void ResetMovementVariables()
    {
        coroutineToPause = default(CoroutineHandle);
        coroutineToStart = null;
        actionToInvoke = null;
        PersonModel.finalPosition = Vector3.zero;
        currentPath = null;
        currentWaypointIndex = -1;
        PersonModel.currentQueuePointIndex = -1;
        PersonModel.canMove = false;
        PersonModel.isQueueing = false;
        timeStartedQueueing = DateTime.MinValue;
        PersonModel.isMovingThroughStaticQueue = false;
        PersonModel.isStandingStill = false;
        PersonModel.shouldBreakDynamicQueue = false;
        currentNode = null;
        nextNode = null;
        hasRequestedPath = false;
        pathFound = false;
        pathValidated = false;
        PersonModel.canMove = true;
        PersonModel.shouldProcessObjectThroughSecurity = false;
        customSpeedSet = false;
        VerifyCurrentPosition(false);
    }

    /// <summary>
    /// Undoes queue participation: lowers the desk's count, releases the grid node unless its world
    /// position is the origin, releases the static point, and forgets the persistent desk.
    /// </summary>
    protected void AttemptResetQueueingInteraction()
    {
        IncreaseDecreaseCurrentQueueingObjectCount(false);
        currentQueueingDesk = null;
        if (currentNode != null && currentNode.worldPosition != Vector3.zero)
        {
            currentNode.Unoccupy(ReferenceBytes, currentQueueingObject != null ? currentQueueingObject.ReferenceBytes : null);
        }
        if (currentQueuePoint != null)
        {
            currentQueuePoint?.SafeUnoccupyInteractionPoint(0, ReferenceID);
        }
        currentQueuePoint = null;
        nextQueuePoint = null;
        PersonModel.persistentDeskReferenceID = "";
    }

    protected void ResetRoom()
    {
        PersonModel.currentRoomReferenceID = "";
        currentRoom = null;
    }

    /// <summary>
    /// Frees the person's interaction point when the stored item and index still resolve.
    /// </summary>
    public void AttemptResetInteractionItemOccupancy()
    {
        SetCurrentInteractionItem();
        if (currentInteractionItem != null && PersonModel.currentInteractionPointIndex > -1)
        {
            SetCurrentInteractionItemPoint();
            if (currentInteractionPoint != null)
            {
                currentInteractionItem.SafeUnoccupyInteractionPoint(PersonModel.currentInteractionPointIndex, ReferenceID);
            }
        }
    }

    /// <summary>
    /// Checks the position against the grid and zones. Returns false when the person was teleported
    /// (after cancelling if allowCancellation is set), and true otherwise. Paused people and people
    /// not at the airport are left alone.
    /// </summary>
    public bool VerifyCurrentPosition(bool allowCancellation = true)
    {
        if (!PersonModel.isAtAirport || PersonModel.isPaused)
        {
            return true;
        }
        Vector3 position = PersonModel.FloorPosition;
        float x = position.x;
        float y = position.y;
        // At the origin or outside the world bounds: reset to the open zone and force a teleport.
        // If that fails, the checks go on.
        if (position == default(Vector3) || x < 0f || x > GridManager.worldSizeX || y < 0f || y > GridManager.worldSizeY)
        {
            SetPersonForGenericZone(GenericZoneType.OpenZone);
            if (AttemptTeleportPersonToReachablePosition(true))
            {
                if (allowCancellation)
                {
                    cancellationAction.Invoke(true, "was teleported (0)");
                }
                return false;
            }
        }
        // Nearest node, searched without a permissions filter.
        PersonNode personNodeAtFeet = SingletonNonDestroy<GridController>.Instance.GetNearestNode(position, null, false);
        if (personNodeAtFeet == null)
        {
            SetPersonForGenericZone(GenericZoneType.OpenZone);
            if (AttemptTeleportPersonToReachablePosition(true))
            {
                if (allowCancellation)
                {
                    cancellationAction.Invoke(true, "was teleported (1)");
                }
                return false;
            }
            else
            {
                return true;
            }
        }
        isInside = personNodeAtFeet.isInside;
        // Global zone. People with global access stay unless they are off floor 0 or have 5 path
        // failures, in which case they are teleported or moved to floor 0. Others are reset to the
        // open zone and teleported.
        if (personNodeAtFeet.GenericZoneType == Enums.GenericZoneType.GlobalZone)
        {
            if (PersonModel.permissions.globalAccess)
            {
                if (personNodeAtFeet.Floor > 0 || personNodeAtFeet.Floor < 0 || pathErrorCounter >= 5)
                {
                    if (AttemptTeleportPersonToReachablePosition(true))
                    {
                        if (allowCancellation)
                        {
                            cancellationAction.Invoke(true, "was teleported (2)");
                        }
                        return false;
                    }
                    else
                    {
                        Floor = 0;
                    }
                }
                return true;
            }
            else
            {
                SetPersonForGenericZone(GenericZoneType.OpenZone);
                if (AttemptTeleportPersonToReachablePosition(true))
                {
                    if (allowCancellation)
                    {
                        cancellationAction.Invoke(true, "was teleported (3)");
                    }
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        // Three path failures on a plain secure-zone node with no secure exit in the area mark the
        // person displaced (10), which triggers the teleport below.
        if (pathErrorCounter >= 3 && personNodeAtFeet.GenericZoneType == Enums.GenericZoneType.SecureZone && personNodeAtFeet.SpecificZoneType == Enums.SpecificZoneType.None && !ZoneAreaManager.DoesItemExistInArea(Enums.ItemType.SecureAreaExit, FloorPosition, false))
        {
            displacementErrorCounter = 10;
        }

        // More than 2.5 units from the nearest node: snap onto it.
        if (Utils.GetDistance2D(FloorPosition, personNodeAtFeet.worldPosition) > 2.5f)
        {
            PersonModel.moveData.Position = personNodeAtFeet.worldPosition;
        }

        Enums.GenericZoneType newGenericZone = personNodeAtFeet.GenericZoneType;
        Enums.SpecificZoneType newSpecificZone = personNodeAtFeet.SpecificZoneType;

        // Because the specific zone is stored here, the passenger check below comes down to the
        // permission and conflict tests.
        PersonModel.currentSpecificZoneType = personNodeAtFeet.SpecificZoneType;

        bool hasChangedLocation = false;
        // Without unrestricted access, a zone change or a disallowed or conflicting zone rewrites
        // permissions; any other zone type counts as displacement.
        if (!PersonModel.permissions.unrestrictedAccess)
        {
            if (newGenericZone != PersonModel.currentGenericZoneType || !PersonModel.permissions.GenericZoneTypeAllowed(newGenericZone) || PersonModel.permissions.ConflictingGenericZoneAllowances)
            {
                hasChangedLocation = true;
                switch (newGenericZone)
                {
                    case GenericZoneType.OpenZone:
                        SetPersonForGenericZone(GenericZoneType.OpenZone);
                        break;
                    case GenericZoneType.SecureZone:
                        SetPersonForGenericZone(GenericZoneType.SecureZone);
                        break;
                    default:
                        displacementErrorCounter++;
                        break;
                }
            }
        }
        if (PersonModel.personType == Enums.PersonType.Passenger)
        {
            if (newSpecificZone != PersonModel.currentSpecificZoneType || !PersonModel.permissions.SpecificZoneTypeAllowed(newSpecificZone) || PersonModel.permissions.ConflictingSpecificZoneAllowances)
            {
                hasChangedLocation = true;
                switch (newSpecificZone)
                {
                    case Enums.SpecificZoneType.None:
                        SetPersonForSpecificZone(Enums.SpecificZoneType.None);
                        break;
                    case Enums.SpecificZoneType.InternationalZone:
                        SetPersonForSpecificZone(Enums.SpecificZoneType.InternationalZone);
                        break;
                    default:
                        // Unhandled specific zones add 2 to displacement when the node's specific
                        // zone is None, and 1 otherwise.
                        if (personNodeAtFeet.SpecificZoneType == Enums.SpecificZoneType.None)
                        {
                            displacementErrorCounter += 2;
                        }
                        else
                        {
                            displacementErrorCounter++;
                        }
                        break;
                }
            }
        }
        // Every fifth check, an employee without a terminal takes the terminal number of the node
        // it stands on.
        if (PersonModel.personType == Enums.PersonType.Employee)
        {
            terminalVerificationCounter++;
            if (terminalVerificationCounter >= 5)
            {
                terminalVerificationCounter = 0;
                if (((EmployeeModel)PersonModel).assignedTerminalNbr == 0)
                {
                    if (personNodeAtFeet.TerminalNbr > 0)
                    {
                        ((EmployeeModel)PersonModel).assignedTerminalNbr = personNodeAtFeet.TerminalNbr;
                    }
                }
            }
        }

        // A zone change drops the current room.
        if (hasChangedLocation)
        {
            ResetRoom();
        }

        // 5 displacement errors or 10 path errors reset both counters and attempt a teleport,
        // forced once attemptedTeleportCounter reaches 10.
        if (displacementErrorCounter >= 5 || pathErrorCounter >= 10)
        {
            displacementErrorCounter = 0;
            pathErrorCounter = 0;
            if (AttemptTeleportPersonToReachablePosition(attemptedTeleportCounter >= 10))
            {
                Singleton<NotificationController>.Instance.RemoveAllInvestigatableObjectNotifications(ReferenceBytes);
                if (allowCancellation)
                {
                    cancellationAction.Invoke(true, "was teleported (4)");
                }
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Open zone removes secure access and clears passed security; secure zone does the reverse.
    /// Any other value only resets the displacement counter and sets the zone.
    /// </summary>
    public void SetPersonForGenericZone(Enums.GenericZoneType genericZone)
    {
        switch (genericZone)
        {
            case GenericZoneType.OpenZone:
                PersonModel.currentGenericZoneType = Enums.GenericZoneType.OpenZone;
                PersonModel.permissions.RemoveAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
                PersonModel.permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.OpenZone);
                PersonModel.hasPassedSecurity = false;
                break;
            case GenericZoneType.SecureZone:
                PersonModel.currentGenericZoneType = Enums.GenericZoneType.SecureZone;
                PersonModel.permissions.RemoveAllowedGenericZoneType(Enums.GenericZoneType.OpenZone);
                PersonModel.permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.SecureZone);
                PersonModel.hasPassedSecurity = true;
                break;
        }
        displacementErrorCounter = 0;
        PersonModel.currentGenericZoneType = genericZone;
    }

    /// <summary>
    /// Reached here only for passengers (3368). None removes international access and the passport
    /// flag; InternationalZone grants both.
    /// </summary>
    public void SetPersonForSpecificZone(Enums.SpecificZoneType specificZone)
    {
        switch (specificZone)
        {
            case Enums.SpecificZoneType.None:
                PersonModel.currentSpecificZoneType = Enums.SpecificZoneType.None;
                PersonModel.permissions.RemoveAllowedSpecificZoneType(Enums.SpecificZoneType.InternationalZone);
                PersonModel.permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.None);
                PersonModel.permissions.internationalAccess = false;
                ((PassengerModel)PersonModel).hasPassedPassportCheckpoint = false;
                break;
            case Enums.SpecificZoneType.InternationalZone:
                PersonModel.currentSpecificZoneType = Enums.SpecificZoneType.InternationalZone;
                PersonModel.permissions.RemoveAllowedSpecificZoneType(Enums.SpecificZoneType.None);
                PersonModel.permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.InternationalZone);
                PersonModel.permissions.internationalAccess = true;
                ((PassengerModel)PersonModel).hasPassedPassportCheckpoint = true;
                break;
        }
        displacementErrorCounter = 0;
        PersonModel.currentSpecificZoneType = specificZone;
    }

    /// <summary>
    /// Unless forced, a person in an accessible zone area stays put. Otherwise, in order: a
    /// contractor transfer site for contractors; in the secure zone, an airside shuttle stop and
    /// then, for employees, a service car stop; then a taxi stop if past security else a bus stop,
    /// a car stop, a taxi stop and a parking lot; finally a terminal foundation. Departing
    /// passengers moved this way count as deboarded.
    /// </summary>
    private bool AttemptTeleportPersonToReachablePosition(bool forceTeleport)
    {
        if (!forceTeleport)
        {
            if (AreaManager<ZoneArea>.GetArea(FloorPosition) is ZoneArea zoneArea)
            {
                if (zoneArea.IsAccessible)
                {
                    return false;
                }
            }
        }
        bool teleportationSuccesful = false;
        if (PersonModel.personType == Enums.PersonType.Employee && this is ContractorController)
        {
            teleportationSuccesful = Singleton<AirportController>.Instance.DumpPersonOnNearestStructure(this, Enums.StructureType.ContractorTransferSite);
        }
        if (!teleportationSuccesful)
        {
            if (PersonModel.currentGenericZoneType == Enums.GenericZoneType.SecureZone)
            {
                teleportationSuccesful = Singleton<AirportController>.Instance.DumpPersonOnNearestStructure(this, Enums.StructureType.AirsideShuttleBusStop);
                if (!teleportationSuccesful && PersonModel.personType == Enums.PersonType.Employee)
                {
                    teleportationSuccesful = Singleton<AirportController>.Instance.DumpPersonOnNearestStructure(this, Enums.StructureType.ServiceCarStop);
                }
            }
            if (!teleportationSuccesful || PersonModel.currentGenericZoneType == Enums.GenericZoneType.OpenZone || PersonModel.currentGenericZoneType == Enums.GenericZoneType.RestrictedZone)
            {
                bool allowProperAreaOnly = PersonModel.hasPassedSecurity;
                teleportationSuccesful = Singleton<AirportController>.Instance.DumpPersonOnNearestStructure(this, allowProperAreaOnly ? Enums.StructureType.TaxiStop : Enums.StructureType.BusStop);
                if (!teleportationSuccesful)
                {
                    teleportationSuccesful = Singleton<AirportController>.Instance.DumpPersonOnNearestStructure(this, Enums.StructureType.CarStop);
                }
                if (!teleportationSuccesful)
                {
                    teleportationSuccesful = Singleton<AirportController>.Instance.DumpPersonOnNearestStructure(this, Enums.StructureType.TaxiStop);
                }
                if (!teleportationSuccesful)
                {
                    teleportationSuccesful = Singleton<AirportController>.Instance.DumpPersonOnNearestStructure(this, Enums.StructureType.PersonCarParkingLot);
                }
            }
        }
        if (!teleportationSuccesful)
        {
            teleportationSuccesful = Singleton<AirportController>.Instance.DumpPersonOnNearestStructure(this, Enums.StructureType.TerminalFoundation);
        }
        if (teleportationSuccesful && PersonModel.personType == Enums.PersonType.Passenger && ((PassengerModel)PersonModel).travelDirection == Enums.TravelDirection.Departure)
        {
            ((PassengerModel)PersonModel).hasDeboarded = true;
        }
        return teleportationSuccesful;
    }

    /// <summary>
    /// 10 is above the teleport threshold of 5 in VerifyCurrentPosition.
    /// </summary>
    protected void SetAsDisplaced()
    {
        displacementErrorCounter = 10;
    }

    public virtual void AttemptRemoveWorldNotification() { }

    public void ForceCancelCurrentActivity()
    {
        cancellationAction.Invoke(true, "external forced cancelled");
    }

    /// <summary>
    /// Passengers and employees ask for the nearest available structure, others for the nearest.
    /// The type to ignore defaults to DeliverySite.
    /// </summary>
    protected void GetTransitStructure(Enums.StructureType structureTypeToIgnore = Enums.StructureType.DeliverySite)
    {
        currentTransitStructure = Singleton<AirportController>.Instance.GetAvailableTransitStructure(PersonModel, this as PassengerController != null || this as EmployeeController != null ? QueueableObjectPreferenceType.NearestAvailable : QueueableObjectPreferenceType.Nearest, structureTypeToIgnore);
        if (currentTransitStructure != null)
        {
            PersonModel.currentTransitStructureReferenceID = currentTransitStructure.ReferenceID;
        }
    }

    /// <summary>
    /// Airside shuttle stops come from the nearest operating boarding desk of the flight. Other
    /// types, or no flight, leave the current structure unchanged.
    /// </summary>
    protected void GetSpecialTransitStructure(Enums.StructureType structureType, CommercialFlightModel flight = null)
    {
        if (structureType == Enums.StructureType.AirsideShuttleBusStop && flight != null)
        {
            BoardingDeskController boardingDeskController = flight.GetNearestOperatingBoardingDesk(FloorPosition);
            if (boardingDeskController != null)
            {
                currentTransitStructure = boardingDeskController.ConnectedAirsideShuttleBusStop;
                if (currentTransitStructure != null)
                {
                    PersonModel.currentTransitStructureReferenceID = currentTransitStructure.ReferenceID;
                }
            }
        }
    }

    /// <summary>
    /// Parameters of the last GetPreferredDesk call, kept so GetPotentialPreferredDesk can repeat
    /// the search while queueing.
    /// </summary>
    protected Enums.DeskType attemptedPreferredDeskType;
    private Vector3 attemptedPreferredDeskFetchPosition;
    private Enums.TravelDirection attemptedPassthroughDirection;
    private bool attemptedIncludeInternationalZone;
    /// <summary>
    /// Speed saved when mind control starts.
    /// </summary>
    private float originalSpeed;

    /// <summary>
    /// Picks the desk to use. Check-in and boarding desks come from the passenger's flight, chosen
    /// by distance and queue load. Information desks prefer the current room. Shop and cafe
    /// counters need a room and otherwise leave the item unchanged. Passport and other desks use
    /// the general search. A found check-in desk also becomes the persistent desk.
    /// </summary>
    protected void GetPreferredDesk(Enums.DeskType deskType, Vector3 targetPosition, Enums.TravelDirection passthroughDirection = Enums.TravelDirection.Unspecified, bool includeInternationalZone = false, bool includeGenericArea = false)
    {
        attemptedPreferredDeskType = deskType;
        attemptedPreferredDeskFetchPosition = targetPosition;
        attemptedPassthroughDirection = passthroughDirection;
        attemptedIncludeInternationalZone = includeInternationalZone;
        switch (deskType)
        {
            case Enums.DeskType.CheckInDesk:
            case Enums.DeskType.BoardingDesk:
                CommercialFlightModel flight = ((PassengerModel)PersonModel).CurrentFlight;
                if (flight != null)
                {
                    currentInteractionItem = Singleton<AirportController>.Instance.GetPreferredDeskByDistanceAndQueueLoad(flight.GetAllDesksByDeskType(deskType), FloorPosition);
                }
                else
                {
                    currentInteractionItem = null;
                }
                break;
            case Enums.DeskType.PassportDesk:
                currentInteractionItem = Singleton<AirportController>.Instance.GetPreferredDesk(deskType, FloorPosition, targetPosition, PersonModel.personType, passthroughDirection, includeInternationalZone, includeGenericArea);
                break;
            case Enums.DeskType.InformationDesk:
                SetCurrentRoom();
                if (currentRoom != null)
                {
                    currentInteractionItem = Singleton<AirportController>.Instance.GetPreferredDeskByDistanceAndQueueLoad(ItemsManager.GetListOfRoomItems<DeskController>(currentRoom, true, Enums.ItemType.InformationDesk), FloorPosition);
                }
                else
                {
                    currentInteractionItem = Singleton<AirportController>.Instance.GetPreferredDesk(deskType, FloorPosition, targetPosition, PersonModel.personType);
                }
                break;
            case DeskType.ShopCounter:
            case DeskType.CafeCounter:
                SetCurrentRoom();
                if (currentRoom != null)
                {
                    Enums.ItemType itemType = Enums.ItemType.CafeCounter;
                    if (deskType == DeskType.ShopCounter)
                    {
                        itemType = Enums.ItemType.ShopCounter;
                    }
                    currentInteractionItem = Singleton<AirportController>.Instance.GetPreferredDeskByDistanceAndQueueLoad(ItemsManager.GetListOfRoomItems<DeskController>(currentRoom, true, itemType), FloorPosition);
                }
                break;
            default:
                currentInteractionItem = Singleton<AirportController>.Instance.GetPreferredDesk(deskType, FloorPosition, targetPosition, PersonModel.personType);
                break;
        }
        if (currentInteractionItem != null)
        {
            PersonModel.currentInteractionItemReferenceID = currentInteractionItem.ReferenceID;
            if (deskType == Enums.DeskType.CheckInDesk)
            {
                PersonModel.persistentDeskReferenceID = currentInteractionItem.ReferenceID;
            }
        }
    }

    /// <summary>
    /// Repeats the stored search. In the default case it first caches the fetch position from
    /// GetAttemptedPreferredDeskFetchPosition when that position was zero.
    /// </summary>
    protected DeskController GetPotentialPreferredDesk()
    {
        switch (attemptedPreferredDeskType)
        {
            case Enums.DeskType.CheckInDesk:
            case Enums.DeskType.BoardingDesk:
                CommercialFlightModel flight = ((PassengerModel)PersonModel).CurrentFlight;
                return Singleton<AirportController>.Instance.GetPreferredDeskByDistanceAndQueueLoad(flight?.GetAllDesksByDeskType(attemptedPreferredDeskType), FloorPosition);
            case Enums.DeskType.PassportDesk:
                return Singleton<AirportController>.Instance.GetPreferredDesk(attemptedPreferredDeskType, FloorPosition, attemptedPreferredDeskFetchPosition, PersonModel.personType, attemptedPassthroughDirection, attemptedIncludeInternationalZone);
            case Enums.DeskType.ShopCounter:
            case Enums.DeskType.CafeCounter:
                SetCurrentRoom();
                if (currentRoom != null)
                {
                    Enums.ItemType itemType = Enums.ItemType.CafeCounter;
                    if (attemptedPreferredDeskType == DeskType.ShopCounter)
                    {
                        itemType = Enums.ItemType.ShopCounter;
                    }
                    return Singleton<AirportController>.Instance.GetPreferredDeskByDistanceAndQueueLoad(ItemsManager.GetListOfRoomItems<DeskController>(currentRoom, true, itemType), FloorPosition);
                }
                return null;
            default:
                if (attemptedPreferredDeskFetchPosition == Vector3.zero)
                {
                    attemptedPreferredDeskFetchPosition = GetAttemptedPreferredDeskFetchPosition(attemptedPreferredDeskType, Enums.TravelDirection.Unspecified);
                }
                return Singleton<AirportController>.Instance.GetPreferredDesk(attemptedPreferredDeskType, FloorPosition, attemptedPreferredDeskFetchPosition, PersonModel.personType, attemptedPassthroughDirection, attemptedIncludeInternationalZone);
        }
    }

    /// <summary>
    /// The base uses the current floor position; subclasses can aim elsewhere.
    /// </summary>
    protected virtual Vector3 GetAttemptedPreferredDeskFetchPosition(Enums.DeskType deskType, Enums.TravelDirection passthroughDirection = Enums.TravelDirection.Unspecified)
    {
        return FloorPosition;
    }

    /// <summary>
    /// Passengers report amenity availability: 1 when a room was found and 0 when not.
    /// </summary>
    protected void GetRoom(Enums.RoomType roomType, Vector3 requestPosition, int requiredTerminalNbr = 0)
    {
        currentRoom = Singleton<AirportController>.Instance.GetRoom(roomType, requestPosition, requiredTerminalNbr, PersonModel);
        if (currentRoom != null)
        {
            PersonModel.currentRoomReferenceID = currentRoom.ReferenceID;
            if (PersonModel as PassengerModel != null && currentRoom.roomType == Enums.RoomType.AirlineLounge)
            {
                ((PassengerModel)PersonModel).currentAirlineLoungeReferenceID = currentRoom.ReferenceID;
            }
        }
        if (PersonModel.personType == Enums.PersonType.Passenger)
        {
            Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.PassengerAmenitiesAvailableRating, currentRoom != null ? 1 : 0);
        }
    }

    /// <summary>
    /// Replaces currentRoom with its child room of the given type. When no child is found,
    /// currentRoom becomes null while currentRoomReferenceID still names the parent, so
    /// SetCurrentRoom would reload the parent.
    /// </summary>
    protected void GetChildRoom(Enums.RoomType roomType)
    {
        if (currentRoom == null) { return; }
        currentRoom = currentRoom.GetChildRoom(roomType, currentRoom.FloorPosition, PersonModel);
        if (currentRoom != null)
        {
            PersonModel.currentRoomReferenceID = currentRoom.ReferenceID;
        }
    }

    /// <summary>
    /// Returns false, and resets the room, when there is no room, it is deactivated, or its gender
    /// rule excludes the person.
    /// </summary>
    protected bool IsCurrentRoomStillAvailable()
    {
        if (currentRoom != null)
        {
            Gender allowedGenderSetting = currentRoom.allowedGender;
            if (!currentRoom.isActivated || (allowedGenderSetting != Gender.Any && allowedGenderSetting != PersonModel.gender))
            {
                ResetRoom();
                return false;
            }
            return true;
        }
        ResetRoom();
        return false;
    }

    /// <summary>
    /// The currentRoom parameter shadows the field and only narrows the search; the field is left
    /// unchanged. A zero source position means the person's own floor position. A found item sets
    /// the item, point and stored IDs; none clears them to null, empty and -1.
    /// </summary>
    protected void GetInteractionItem(Enums.InteractionItemGroup interactionItemGroup, Enums.PersonType interactionObjectPersonType, Enums.DistanceType interactionObjectDistanceType = Enums.DistanceType.Nearest, PlaceableRoom currentRoom = null, Vector3 sourceFloorPosition = default(Vector3), int maxRange = 30, Enums.ItemType preferredItem = Enums.ItemType.Hedge)
    {
        if (sourceFloorPosition == default(Vector3) || sourceFloorPosition == Vector3.zero)
        {
            sourceFloorPosition = FloorPosition;
        }
        InteractionItemAndPointPackage interactionItem = Singleton<BuildingController>.Instance.GetInteractionItemByInteractionItemGroup(interactionItemGroup, interactionObjectPersonType, interactionObjectDistanceType, maxRange, sourceFloorPosition, PersonModel, currentRoom, false, preferredItem);
        if (interactionItem != null)
        {
            currentInteractionItem = interactionItem.interactionItem;
            currentInteractionPoint = interactionItem.interactionPoint.transform;
            PersonModel.currentInteractionItemReferenceID = currentInteractionItem.ReferenceID;
            PersonModel.currentInteractionPointIndex = interactionItem.interactionPoint.index;
        }
        else
        {
            currentInteractionItem = null;
            currentInteractionPoint = null;
            PersonModel.currentInteractionItemReferenceID = "";
            PersonModel.currentInteractionPointIndex = -1;
        }
        if (PersonModel.personType == Enums.PersonType.Passenger)
        {
            Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.PassengerAmenitiesAvailableRating, interactionItem != null ? 1 : 0);
        }
    }

    /// <summary>
    /// Finds an exit that is not in the failed set. On the first success it fixes the attempt limit
    /// to the number of exits in the area.
    /// </summary>
    public void GetSecureZoneExit()
    {
        currentSecureZoneExit = ItemsManager.GetSecureZoneExit(PersonModel.personType, PersonModel.FloorPosition, failedSecureZoneExitReferences);
        if (currentSecureZoneExit != null)
        {
            PersonModel.currentSecureZoneExitReferenceID = currentSecureZoneExit.ReferenceID;
            if (maxAllowedLeaveSecureZonePathAttempts == -1)
            {
                maxAllowedLeaveSecureZonePathAttempts = ZoneAreaManager.GetItemsInSameArea<SecurityAreaExitController>(Enums.ItemType.SecureAreaExit, FloorPosition, false, false).Count;
            }
        }
    }

    public virtual float GetPersonType()
    {
        return 0f;
    }

    /// <summary>
    /// Looks the item up by its stored reference ID when it is missing, then makes it the queueing
    /// and dependency object, so CantProceedWithAction checks it.
    /// </summary>
    protected void SetCurrentInteractionItem()
    {
        if (currentInteractionItem == null)
        {
            currentInteractionItem = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableItem>(PersonModel.currentInteractionItemReferenceID) as InteractionItemModel;
        }
        currentQueueingObject = currentInteractionItem;
        dependencyObject = currentInteractionItem;
    }

    protected void SetCurrentInteractionItemPoint()
    {
        SetCurrentInteractionItem();
        if (currentInteractionItem != null)
        {
            currentInteractionPoint = currentInteractionItem.GetInteractionPointByIndex(PersonModel.currentInteractionPointIndex);
        }
        else
        {
            currentInteractionPoint = null;
        }
    }

    /// <summary>
    /// Sets currentQueuePoint from the desk's GetFirstStaticQueuePoint.
    /// </summary>
    protected void SetCurrentQueuePointAsLast()
    {
        SetCurrentInteractionItem();
        if (currentInteractionItem != null)
        {
            currentQueuePoint = (currentInteractionItem as DeskController).GetFirstStaticQueuePoint();
        }
    }

    /// <summary>
    /// Moves the queuer count, references and persistent check-in desk to preferredDesk, and
    /// releases the held grid node. When a check-in desk switch changes the queue type, the
    /// passenger controller adapts its check-in steps.
    /// </summary>
    protected void OverridePreferredDesk(DeskController preferredDesk)
    {
        currentQueueingDesk.DecreaseCurrentQueuerCount();
        preferredDesk.IncreaseCurrentQueuerCount();

        if (PersonModel.isQueueing && currentNode != null && currentQueueingObject != null)
        {
            currentNode.Unoccupy(ReferenceBytes, currentQueueingObject.ReferenceBytes);
        }
        Enums.QueueType preferredDeskQueueType = preferredDesk.GetAttachedQueueType();
        Enums.QueueType currentDeskQueueType = currentQueueingDesk.GetAttachedQueueType();
        if (preferredDeskQueueType != currentDeskQueueType)
        {
            if (preferredDesk.itemType == Enums.ItemType.CheckInDesk)
            {
                ((PassengerController)this).AdaptCheckInProcedure(preferredDeskQueueType == Enums.QueueType.Dynamic);
            }
        }
        currentInteractionItem = preferredDesk;
        PersonModel.currentInteractionItemReferenceID = preferredDesk.ReferenceID;
        if (preferredDesk.itemType == Enums.ItemType.CheckInDesk)
        {
            PersonModel.persistentDeskReferenceID = preferredDesk.ReferenceID;
        }
        currentQueueingObject = preferredDesk;
        currentQueueingDesk = preferredDesk;
        dependencyObject = preferredDesk;
    }

    /// <summary>
    /// Looks the room up by stored ID when it is missing, and makes it the dependency object.
    /// </summary>
    protected void SetCurrentRoom()
    {
        if (currentRoom == null)
        {
            currentRoom = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableRoom>(PersonModel.currentRoomReferenceID);
        }
        dependencyObject = currentRoom;
    }

    /// <summary>
    /// Looks the exit up by stored ID when it is missing. A found exit fixes the attempt limit
    /// once; a missing one clears the failed set and the limit.
    /// </summary>
    protected void SetCurrentSecureZoneExit()
    {
        if (currentSecureZoneExit == null)
        {
            currentSecureZoneExit = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableItem>(PersonModel.currentSecureZoneExitReferenceID) as SecurityAreaExitController;
        }
        if (currentSecureZoneExit != null && maxAllowedLeaveSecureZonePathAttempts == -1)
        {
            maxAllowedLeaveSecureZonePathAttempts = ZoneAreaManager.GetItemsInSameArea<SecurityAreaExitController>(Enums.ItemType.SecureAreaExit, FloorPosition, false, false).Count;
        }
        else if (currentSecureZoneExit == null)
        {
            failedSecureZoneExitReferences.Clear();
            maxAllowedLeaveSecureZonePathAttempts = -1;
        }
        dependencyObject = currentSecureZoneExit;
    }

    /// <summary>
    /// Looks the structure up by stored ID when it is missing, and makes it the queueing and
    /// dependency object.
    /// </summary>
    protected void SetCurrentTransitStructure()
    {
        if (currentTransitStructure == null)
        {
            currentTransitStructure = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(PersonModel.currentTransitStructureReferenceID) as IPersonTransportationObject;
        }
        currentQueueingObject = currentTransitStructure as PlaceableObject;
        dependencyObject = currentTransitStructure as PlaceableObject;
    }

    /// <summary>
    /// Pushes inside/outside rendering to the assets only when isInside has changed, unless forced.
    /// </summary>
    protected void UpdateSpriteMaterials(bool overrideCheck = false)
    {
        if (isInsideReference != isInside || overrideCheck)
        {
            isInsideReference = isInside;
            AssetHandler.SetAssetRenderStatus(isInside);
            ShowHide(FloorManager.currentFloor);
        }
    }

    /// <summary>
    /// Sets isInside directly and refreshes visibility and asset rendering. Unlike
    /// UpdateSpriteMaterials, it does not update isInsideReference.
    /// </summary>
    protected void ForceSpriteMaterials(bool insideStatus)
    {
        isInside = insideStatus;
        ShowHide(FloorManager.currentFloor);
        AssetHandler.SetAssetRenderStatus(isInside);
    }

    /// <summary>
    /// true takes a fresh bar from the pool and attaches it to this person; false returns the
    /// current bar, if any.
    /// </summary>
    protected void EnableDisableProgressBar(bool status, bool launch = true)
    {
        if (status)
        {
            progressBar = null;
            if (Singleton<ObjectPoolController>.Instance.progressBarsPool.TryGetPoolObject(launch, out progressBar))
            {
                progressBar.SetParentToFollow(this);
            }
        }
        else
        {
            if (progressBar != null)
            {
                Singleton<ObjectPoolController>.Instance.progressBarsPool.ReturnPoolObject(progressBar);
                progressBar = null;
            }
        }
    }

    public void StopSpeaking()
    {
        isSpeaking = false;
        speechBubble = null;
    }

    /// <summary>
    /// true parents a pooled interaction effect to this person; false stops that effect and returns
    /// it to the pool.
    /// </summary>
    protected void EnableDisableInteractionEffect(bool status)
    {
        if (status)
        {
            interactionEffect = Singleton<ObjectPoolController>.Instance.GetObject(Enums.ObjectPoolType.InteractionEffect).GetComponent<InteractionEffectHandler>();
            interactionEffect.transform.SetParent(transform);
        }
        else
        {
            if (interactionEffect != null)
            {
                interactionEffect.StopSimulation();
                Singleton<ObjectPoolController>.Instance.RestoreObjectToPool(interactionEffect.gameObject);
                interactionEffect = null;
            }
        }
    }

    /// <summary>
    /// Writes the render state to the model and toggles the attached UI to match.
    /// </summary>
    public void ShowHide(int floor)
    {
        bool shouldRender = ShouldShowOnFloor(floor);
        PersonModel.shouldRender = shouldRender;
        interactionEffect?.ToggleInteraction(shouldRender);
        progressBar?.ToggleProgressBar(shouldRender);
        speechBubble?.ToggleSpeechBubble(shouldRender);
    }

    /// <summary>
    /// Hidden while in an elevator. While transitioning, visible on both floors. Outside on a
    /// non-negative floor, visible from every non-negative floor. Otherwise only on its own floor.
    /// Example: outside on floor 0 it shows while viewing floor 2; inside on floor 0 it does not.
    /// </summary>
    public virtual bool ShouldShowOnFloor(int floor)
    {
        if (isTransitioningOnElevator)
        {
            return false;
        }
        if (PersonModel.isTransitioning)
        {
            return (floor == Floor || floor == transitioningFloor);
        }
        else
        {
            if (!isInside && Floor == floor)
            {
                return true;
            }
            if (!isInside && Floor >= 0)
            {
                return floor >= 0;
            }
        }
        return floor == Floor;
    }

    protected void SetWorkingAtComputerAnimationState()
    {
        PersonModel.personAnimationData.SitAndWorkAtComputer();
    }

    protected void UpdateWorkingAtComputerAnimationState(bool activeWorkState)
    {
        PersonModel.personAnimationData.UpdateWorkingAtComputerAnimationState(activeWorkState);
    }

    #region MULTIPLE CYCLE ACTIONS

    #region ROTATING HIGHLIGHTERS
    public virtual void AnalyzeRecentlyFailedActivities() { }
    /// <summary>
    /// Returns 1 when the references differ and 0 when they are equal, so it gives no ordering
    /// beyond equality.
    /// </summary>
    public int CompareTo(PersonController other)
    {
        if (!other.Reference.Equals(Reference))
        {
            return 1;
        }
        return 0;
    }

    public virtual void HighlightInteractors() { }

    public virtual void UnhighlightInteractors() { }

    public virtual bool InvokeInvestigationState() { return false; }

    /// <summary>
    /// Endless test loop: walks directly to random points from 1 to 100 on each axis and repeats on
    /// arrival.
    /// </summary>
    protected void PerformDebugActivity()
    {
        Timing.RunCoroutine(GoToPosition(false, new Vector3(Utils.RandomRangeI(1f, 100f), Utils.RandomRangeI(1f, 100f), Floor), Vector3.zero, Vector3.zero, false, false, default(CoroutineHandle), null, PerformDebugActivity));
    }

    /// <summary>
    /// Editor gizmos for the rest of the path. Queue nodes held by others are red, nodes held by
    /// this person blue, and all others green; larger spheres mark interactable nodes.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (showGizmos)
        {
            if (PersonModel != null)
            {
                if (currentPath != null)
                {
                    for (int i = currentWaypointIndex; i < currentPath.Length; i++)
                    {
                        if (PersonModel.isQueueing && currentQueueingObject != null)
                        {
                            if (currentPath[i].IsOccupied(ReferenceBytes, currentQueueingObject.ReferenceBytes))
                            {
                                Gizmos.color = Color.red;
                            }
                            else if (currentPath[i].IsOccupiedBySelf(ReferenceBytes))
                            {
                                Gizmos.color = Color.blue;
                            }
                            else
                            {
                                Gizmos.color = Color.green;
                            }
                        }
                        else
                        {
                            Gizmos.color = Color.green;
                        }

                        if (currentPath[i].iNodeInteractable != null)
                        {
                            Gizmos.DrawWireSphere(currentPath[i].worldPosition, 0.3f);
                        }
                        else
                        {
                            Gizmos.DrawWireSphere(currentPath[i].worldPosition, 0.1f);
                        }

                        if (i == currentWaypointIndex)
                        {
                            Gizmos.DrawLine(PersonModel.Position, currentPath[i].worldPosition);
                        }
                        else
                        {
                            Gizmos.DrawLine(currentPath[i - 1].worldPosition, currentPath[i].worldPosition);
                        }
                    }
                }
            }
        }
    }
    #endregion
    #region MIND CONTROL
    /// <summary>
    /// Stops the person without removing or hiding it, frees its interaction point, resets an
    /// employee's staff room, locks camera positioning, sets normal time, starts keyboard control
    /// and opens the context panel.
    /// </summary>
    public void EnableMindControl()
    {
        Pause(false, false);
        originalSpeed = MoveData.speed;
        SetCurrentInteractionItem();
        if (currentInteractionItem != null)
        {
            currentInteractionItem.SafeUnoccupyInteractionPoint(PersonModel.currentInteractionPointIndex, ReferenceID);
        }
        if (this is EmployeeController e)
        {
            e.ResetEmployeeStaffRoom();
        }
        Singleton<CameraController>.Instance.BlockCameraPositioning(true);
        Singleton<TimeController>.Instance.NormalTime();
        StartCoroutine(ControlSubject());
        Singleton<MainInteractionPanelUI>.Instance.EnableContextPanel(Enums.ContextType.MindControl);
    }

    /// <summary>
    /// Returns the person to simulation with a walking speed from 2.75 to 3.4, a position check and
    /// Resume.
    /// </summary>
    public void DisableMindControl()
    {
        PersonModel.personAnimationData.Idle();
        MoveData.SetSpeed(Utils.RandomRangeF(2.75f, 3.4f), true);
        VerifyCurrentPosition();
        Resume();
        Singleton<CameraController>.Instance.BlockCameraPositioning(false);
        Singleton<MainInteractionPanelUI>.Instance.DisableContextPanel();
    }

    /// <summary>
    /// Keyboard control loop, one frame per pass. Arrows move and turn the person. Shift walks at
    /// 2.5, Less or Backslash runs at 7.5, and otherwise the speed is 5. A move happens only if the
    /// node half a step ahead is walkable. E tries a transition, then a greeting, then sitting at a
    /// nearby item. The cancel key, or any unlisted key, ends control.
    /// </summary>
    public IEnumerator<float> ControlSubject()
    {
        Vector3 directionInput;
        Vector3 rotationInput;
        PersonController instance = this;
        const float normalSpeed = 5f;
        const float runningSpeed = 7.5f;
        const float walkingSpeed = 2.5f;
        float currentSpeed = normalSpeed;
        float rotationSpeed = 15f;
        // Syncs the transform to the simulated position before taking over.
        transform.position = instance.MoveData.position;
        instance.PersonModel.moveData.SetSpeed(currentSpeed, true);
        Singleton<CameraController>.Instance.SetTargetToFollow(true, instance);
        bool isMoving = false;
        bool isInteracting = false;
        directionInput = Vector3.zero;
        rotationInput = Vector3.zero;
        PersonNode referenceNode = null;
        InteractionItemAndPointPackage interactionPackage = null;

        // All KeyCode values, scanned every frame by IsDisallowedKeyPressed.
        Array keyCodes = Enum.GetValues(typeof(KeyCode));
        List<KeyCode> allowedKeyCodes = new List<KeyCode> { KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.LeftShift, KeyCode.Less, KeyCode.Backslash, KeyCode.E };

        StopMoving();

        while (true)
        {
            bool shouldMindControlMove = false;
            // Angles around z in degrees: 0 right, 45 up-right, 90 up, 135 up-left, 180 left, 225
            // down-left, 270 down, 315 down-right.
            if (Input.GetKey(KeyCode.UpArrow))
            {
                directionInput = Vector3.up;
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    directionInput += Vector3.left;
                    rotationInput = new Vector3(0f, 0f, 135f);
                }
                else if (Input.GetKey(KeyCode.RightArrow))
                {
                    directionInput += Vector3.right;
                    rotationInput = new Vector3(0f, 0f, 45f);
                }
                else
                {
                    rotationInput = new Vector3(0f, 0f, 90f);
                }
                shouldMindControlMove = true;
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                directionInput = Vector3.down;
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    directionInput += Vector3.left;
                    rotationInput = new Vector3(0f, 0f, 225f);
                }
                else if (Input.GetKey(KeyCode.RightArrow))
                {
                    directionInput += Vector3.right;
                    rotationInput = new Vector3(0f, 0f, 315f);
                }
                else
                {
                    rotationInput = new Vector3(0f, 0f, 270f);
                }
                shouldMindControlMove = true;
            }
            else if (Input.GetKey(KeyCode.LeftArrow))
            {
                directionInput = Vector3.left;
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    directionInput += Vector3.up;
                    rotationInput = new Vector3(0f, 0f, 135f);
                }
                else if (Input.GetKey(KeyCode.DownArrow))
                {
                    directionInput += Vector3.down;
                    rotationInput = new Vector3(0f, 0f, 225f);
                }
                else
                {
                    rotationInput = new Vector3(0f, 0f, 180f);
                }
                shouldMindControlMove = true;
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                directionInput = Vector3.right;
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    directionInput += Vector3.up;
                    rotationInput = new Vector3(0f, 0f, 45f);
                }
                else if (Input.GetKey(KeyCode.DownArrow))
                {
                    directionInput += Vector3.down;
                    rotationInput = new Vector3(0f, 0f, 315f);
                }
                else
                {
                    rotationInput = new Vector3(0f, 0f, 0f);
                }
                shouldMindControlMove = true;
            }

            if (Input.GetKey(KeyCode.LeftShift))
            {
                currentSpeed = walkingSpeed;
            }
            else if (Input.GetKey(KeyCode.Less) || Input.GetKey(KeyCode.Backslash))
            {
                currentSpeed = runningSpeed;
            }
            else
            {
                currentSpeed = normalSpeed;
            }

            if (shouldMindControlMove)
            {
                // Looks half a step ahead in the input direction, rounded onto the grid at the
                // person's floor.
                PersonNode potentialNextNode = SingletonNonDestroy<GridController>.Instance.GetPersonNodeFromPosition(Utils.SetZ(Utils.RoundVectorLikeANormalPerson(instance.MoveData.position + directionInput / 2f), instance.Floor));
                if (potentialNextNode != null)
                {
                    // A newly entered walkable node is told about the person, and rendering is
                    // refreshed.
                    if (potentialNextNode != referenceNode)
                    {
                        if (potentialNextNode.isWalkable)
                        {
                            instance.UpdateSpriteMaterials();
                            potentialNextNode.Interact(instance.isInside, false, true);
                        }
                        referenceNode = potentialNextNode;
                    }

                    if (referenceNode.isWalkable)
                    {
                        instance.MoveData.SetSpeed(currentSpeed, true);
                        MovementManager.MoveDirection(transform, directionInput, currentSpeed);
                        MovementManager.CustomRotate(transform, rotationInput, rotationSpeed);
                        // The transform drives movement here, and MoveData copies it back.
                        instance.MoveData.Position = transform.position;
                        instance.MoveData.rotation = transform.rotation;
                        if (!isMoving)
                        {
                            StartMoving();
                        }
                        // Moving off a seat or desk frees its interaction point.
                        if (isInteracting)
                        {
                            StopInteracting();
                        }
                    }
                    else
                    {
                        if (isMoving)
                        {
                            StopMoving();
                        }
                    }
                }
                else
                {
                    if (isMoving)
                    {
                        StopMoving();
                    }
                }
            }
            else
            {
                if (isMoving)
                {
                    StopMoving();
                }
            }

            // && stops at the first success, so a transition beats a greeting, which beats
            // interacting.
            if (Input.GetKeyDown(KeyCode.E) && !AttemptUseTransition() && !AttemptGreetPerson())
            {
                AttemptInteractWithNearbyItem();
            }

            if (Singleton<PlayerInputController>.Instance.IsCancelKeyPressed() || IsDisallowedKeyPressed())
            {
                DisableMindControl();
                yield break;
            }
            yield return Timing.WaitForOneFrame;
        }

        void StartMoving()
        {
            PersonModel.personAnimationData.Walk(AssetHandler.isCarryingAssetRightHand, AssetHandler.isCarryingAssetLeftHand, AssetHandler.isCarryingAssetFront);
            isMoving = true;
        }

        void StopMoving()
        {
            PersonModel.personAnimationData.Idle();
            isMoving = false;
        }

        // Jumps straight to the transition's target node and floor with no travel time.
        bool AttemptUseTransition()
        {
            if (referenceNode != null && referenceNode.IsTransitionNode && referenceNode.transitionData.transitionType != Enums.TransitionType.None)
            {
                PersonNode transitionNode = referenceNode.transitionData.transitionNode;
                MoveData.Position = transitionNode.worldPosition;
                Floor = transitionNode.Floor;
                MoveData.SetZ(Floor);
                AssetHandler.SetAssetFloor(Floor);
                AssetHandler.ShowHide(FloorManager.currentFloor);
                transform.position = MoveData.position;
                return true;
            }
            return false;
        }

        // Greets any other person on the node ahead. Employees gain 0.1 Energy; passengers give a
        // full staff treatment rating.
        bool AttemptGreetPerson()
        {
            if (referenceNode != null)
            {
                PersonController otherPerson = Singleton<AirportController>.Instance.GetPersonFromPosition(referenceNode.worldPosition, Floor, this);
                if (otherPerson != null)
                {
                    if (otherPerson is EmployeeController otherEmployee)
                    {
                        otherEmployee.EmployeeModel.needs.Energy += 0.1f;
                    }
                    else if (otherPerson is PassengerController)
                    {
                        Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.PassengerStaffTreatmentRating, 1f);
                    }
                    Speak(Enums.PersonActivity.Happy, true, true);
                    return true;
                }
            }
            return false;
        }

        // Only when the node ahead is unwalkable. Take the nearest work item within 2, else a
        // seat, then snap to its point and sit or work.
        void AttemptInteractWithNearbyItem()
        {
            if (isInteracting)
            {
                return;
            }
            if (referenceNode != null && !referenceNode.isWalkable)
            {
                interactionPackage = Singleton<BuildingController>.Instance.GetInteractionItemByInteractionItemGroup(Enums.InteractionItemGroup.WorkItems, Enums.PersonType.Employee, Enums.DistanceType.Nearest, 2, FloorPosition, PersonModel, null, true);
                if (interactionPackage == null)
                {
                    interactionPackage = Singleton<BuildingController>.Instance.GetInteractionItemByInteractionItemGroup(Enums.InteractionItemGroup.Seats, Enums.PersonType.Any, Enums.DistanceType.Nearest, 2, FloorPosition, PersonModel, null, true);
                }
                if (interactionPackage != null)
                {
                    Transform interactionTransform = interactionPackage.interactionPoint.transform;
                    MoveData.Position = interactionTransform.position;
                    MoveData.rotation = Quaternion.Euler(interactionTransform.eulerAngles);
                    if (interactionPackage.interactionItem.itemType == Enums.ItemType.OfficeDesk)
                    {
                        Speak(Enums.PersonActivity.Work, true, true);
                        PersonModel.personAnimationData.SitAndWorkAtComputer();
                    }
                    else
                    {
                        Speak(Enums.PersonActivity.Rest, true, true);
                        PersonModel.personAnimationData.SitDown();
                    }
                    isInteracting = true;
                }
            }
        }

        // Frees the interaction point taken by AttemptInteractWithNearbyItem.
        void StopInteracting()
        {
            if (interactionPackage != null)
            {
                interactionPackage.interactionItem.UnoccupyInteractionPoint(interactionPackage.interactionPoint.index);
                interactionPackage = null;
            }
            isInteracting = false;
        }

        // Any key pressed this frame that is not in allowedKeyCodes ends mind control.
        bool IsDisallowedKeyPressed()
        {
            for (int i = 0; i < keyCodes.Length; i++)
            {
                KeyCode currentKeyCode = (KeyCode)keyCodes.GetValue(i);
                if (Input.GetKeyDown(currentKeyCode) && !allowedKeyCodes.Contains(currentKeyCode))
                {
                    return true;
                }
            }
            return false;
        }
    }
    #endregion

    #endregion
}
