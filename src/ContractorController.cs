/*
 * Runs a contractor employee through a repeating cycle: pick an activity, expand it into an
 * ordered list of action descriptions, bind each description to a direct method or a coroutine,
 * then run the steps one at a time. DetermineNextActivity chooses the activity. GenerateActionList
 * fills EmployeeModel.currentActionDescriptionList, and ConvertDescriptionsToActions writes
 * matching bindings into the reusable actionList slots. ProcessNextActivityAction runs the slot at
 * actionListIndex, and each step hands control back by calling processNextActivityAction(false)
 * when it finishes. Any step can end the cycle through cancellationAction, which is
 * EvaluateActivityExecution: it records failures, updates the path and displacement counters,
 * resets activity state and clears isOccupied so a new activity can be chosen. The construction
 * order, object and material are cached fields that are fetched again by their saved reference IDs
 * whenever they are null.
 */
using System;
using System.Collections.Generic;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Enums;

public class ContractorController : PersonController
{
    #region Property Declaration
    /// <summary>
    /// Typed model for this employee. It is filled lazily by the EmployeeModel property and then
    /// kept, so later reads skip GetModel.
    /// </summary>
    public EmployeeModel employeeModel;
    /// <summary>
    /// Reusable slots of action bindings, indexed in step with currentActionDescriptionList. Slot i
    /// runs description i, and the slots are overwritten for each new activity rather than rebuilt.
    /// </summary>
    private DynamicArray<EmployeeActionOrder> actionList;
    /// <summary>
    /// Slot of the step now running. It is reset to 0 when a new list starts and raised by one each
    /// time a step completes and descriptions remain.
    /// </summary>
    private int actionListIndex;
    #endregion

    #region Interaction objects
    [Space]
    [Header("Interaction objects")]
    public ConstructionOrder currentConstructionOrder;
    /// <summary>
    /// Resolved only for physical orders, from the order's constructionObjectReferenceID. Work
    /// reads its completion percentage to decide when the job ends.
    /// </summary>
    public PlaceableObject currentConstructionObject;
    /// <summary>
    /// Goods claimed by this employee for a Construct order. Its reference ID is also stored in
    /// EmployeeModel.currentConstructionMaterialReferenceID, so SetCurrentConstructionMaterial can
    /// fetch it again after the field is cleared.
    /// </summary>
    private GoodsController currentConstructionMaterial;
    [Space]
    public bool nullCheckWithDependencyObject;
    [Space]
    public bool dependencyCheckResult;
    /// <summary>
    /// One instance reused for every dependency check. InteractionObjectDependencyIssueFound
    /// overwrites its two fields and returns this same object.
    /// </summary>
    private InteractionDependencyValidationData interactionData;
    #endregion

    /// <summary>
    /// Scratch list for AnalyzeRecentlyFailedActivities. Expired entries are collected here first,
    /// so recentlyFailedActivities is not changed while it is being iterated.
    /// </summary>
    private List<FailedActivityData> tempEmployeeActivityRecordList;
    /// <summary>
    /// Passed to RequestAvailableConstructionOrder. ResetEmployeeConstruction toggles it between
    /// Construct and Deconstruct after an unfinished order, and ConstructionDemandExists sets it
    /// back to Planned when no order is found.
    /// </summary>
    private Enums.ConstructionOperation preferredConstructionOperation;

    /// <summary>
    /// Result of the last Working activity as judged by ResetEmployeeActivity. It is passed to the
    /// order request, and when false it lets ResetEmployeeConstruction switch the preferred
    /// operation.
    /// </summary>
    private bool orderExecutionSuccessful = true;
    /// <summary>
    /// The pathErrorCounter value at the last switch of preferredConstructionOperation. The switch
    /// happens again only after a new path error has been counted.
    /// </summary>
    private int previousPathErrorCounter;

    #region Base Methods
    public EmployeeModel EmployeeModel
    {
        get
        {
            // Resolved once and cached. Every other member reads the model through this property,
            // so it must run before any model field is touched.
            if (employeeModel == null)
                employeeModel = GetModel<EmployeeModel>();

            return employeeModel;
        }
    }
    public override Enums.ObjectPoolType ObjectPoolType => Enums.ObjectPoolType.Contractor;

    /***
     * Initialize class fields.
     */
    public void Initialize(Enums.EmployeeType employeeType)
    {
        InitializePerson();

        // A fresh EmployeeModel is assigned first. The EmployeeModel property then resolves and
        // caches the typed model, and PersonModel is pointed back at that same instance so both
        // references agree.
        PersonModel = new EmployeeModel();
        EmployeeModel.InitializeEmployee(employeeType);

        PersonModel = EmployeeModel;

        // ConvertDescriptionsToActions and RestartStaticQueueing write into existing slots by
        // index and never add. The slots are therefore created here up front: the longest list
        // built below has five steps, plus three queueing steps that can be inserted at the front.
        actionList = new DynamicArray<EmployeeActionOrder>(32, true);

        for(int a = 0; a < 20; a++)
            actionList.Add(new EmployeeActionOrder());

        actionListIndex = 0;

        currentConstructionOrder = null;
        currentConstructionObject = null;
        currentConstructionMaterial = null;
        interactionData = new InteractionDependencyValidationData();

        tempEmployeeActivityRecordList = new List<FailedActivityData>();

        // The base class calls these delegates. Cancellation goes to EvaluateActivityExecution,
        // and static-queue restarts go to RestartStaticQueueing.
        processNextActivityAction = ProcessNextActivityAction;
        cancellationAction = EvaluateActivityExecution;
        restartStaticQueueingAction = RestartStaticQueueing;
    }

    /***
     * Launch method.
     * 1. Generate Tool: if Employee model has a tool remaining, generate it.
     * 2. Add employee into Selectable Clickable Objects List.
     * 3. Family launch methods.
     * 4. Start the activity determination to launch first activity.
     */
    public override void Launch()
    {
        if (EmployeeModel.HasTool)
        {
            // The tool is generated for fresh spawns, and for loaded employees only while they are
            // still aboard their transport. In effect the condition reduces to
            // !spawnedFromSerializer || !hasDeboarded.
            if (!PersonModel.spawnedFromSerializer || (PersonModel.spawnedFromSerializer && !PersonModel.hasDeboarded))
                GenerateTool(Enums.ToolType.Hammer);
        }

        Singleton<SelectionController>.Instance.AddClickableObjectToList(this);

        base.Launch();

        // Employees flagged to ignore activity execution are launched without ever entering the
        // activity cycle.
        if (!PersonModel.ignoreActivityExecution)
            Timing.RunCoroutine(InitiateActivityDetermination());
    }

    /***
     * Pause method.
     */
    public override void Pause(bool removeFromAirport, bool disable = true)
    {
        base.Pause(removeFromAirport, disable);

        // Ends the current activity as a non-failure. This clears the description list, the slot
        // index and isOccupied, so Resume can start a clean determination.
        cancellationAction(false, "paused");
    }

    /***
     * Resume method.
     */
    public override bool Resume()
    {
        if (base.Resume())
        {
            // Determination restarts only when the base resume reports success. Otherwise nothing
            // is scheduled and false is returned.
            Timing.RunCoroutine(InitiateActivityDetermination());
            return true;
        }

        return false;
    }

    /***
     * Reset the employee back to the time of its initialization.
     */
    public override void Reset()
    {
        // Coroutines are stopped first so a running Work loop or movement cannot call back into
        // the state cleared below.
        StopAllCoroutines();

        if (actionList != null)
            actionList.Clear();

        currentConstructionOrder = null;
        currentConstructionObject = null;
        currentConstructionMaterial = null;
        dependencyObject = null;
        nullCheckWithDependencyObject = false;
        dependencyCheckResult = false;
        orderExecutionSuccessful = true;

        if (tempEmployeeActivityRecordList != null)
            tempEmployeeActivityRecordList.Clear();

        base.Reset();
    }
    #endregion

    #region Day Routine
    /***
     * Wait for the game data to be loaded, then carry the serialized assets.
     * If the model was loaded with pending actions, resume them; else determine the next activity.
     */
    IEnumerator<float> InitiateActivityDetermination()
    {
        // Polls until loading is done. Employees in a queue or moving through a static queue poll
        // every frame, and the rest wait a random medium interval between checks.
        while (!SaveLoadGameDataController.loadComplete)
        {
            if (PersonModel.isQueueing || PersonModel.isMovingThroughStaticQueue)
                yield return Timing.WaitForOneFrame;
            else
                yield return Timing.WaitForSeconds(Utils.RandomMediumWait);
        }

        AssetHandler.StartCarryAllSerializedAssets(ReferenceID, MoveData, !PersonModel.isPaused);
        AssetHandler.SetAssetFloor(Floor);

        // A loaded employee with saved descriptions resumes them without regenerating (false). The
        // saved list alone drives ConvertDescriptionsToActions. With nothing saved, the employee
        // is marked free and a new activity is chosen.
        if(PersonModel.spawnedFromSerializer)
        {
            if (EmployeeModel.currentActionDescriptionList.Count > 0)
                InitiateActivityActionProcessing(false);
            else
            {
                EmployeeModel.isOccupied = false;
                DetermineNextActivity();
            }
        }
        else
            DetermineNextActivity();

        // Set last. AttemptDetermineNextActivity refuses to run until this is true, so it cannot
        // race the load wait above.
        activityDeterminationInitialized = true;
    }

    /***
     * Invoke DetermineNextActivity if the employee is not occupied.
     */
    protected override void AttemptDetermineNextActivity()
    {
        // The this != null test uses Unity's destroyed-object comparison, so a destroyed
        // contractor ignores late calls.
        if (this != null && gameObject.activeInHierarchy && !EmployeeModel.isOccupied && activityDeterminationInitialized)
            DetermineNextActivity();
    }

    /***
     * Determine which activity the employee should be active on using activity priority.
     * 1. Recently failed activities: Attempt to repeat recently failed activities
     * 2. IsWorking: Attempt next construction orders, going to staff rooms, resting or wandering.
     * 3. IsAtStaffRoom: Attempt resting, wandering or standing still.
     * 4. If not working, leave.
     */
    void DetermineNextActivity()
    {
        // Expired failures are removed first, so the ActivityNotRecentlyFailed checks below see
        // only the failures still in force.
        AnalyzeRecentlyFailedActivities();

        if (!PersonModel.hasDeboarded)
            EmployeeModel.currentActivity = Enums.EmployeeActivity.DeboardingTransport;
        else if (EmployeeModel.isWorking)
        {
            // Priority order. Working is chosen when it has not recently failed and an order was
            // obtained; ConstructionDemandExists also assigns currentConstructionOrder and the job
            // reference ID as a side effect. Otherwise the staff room is chosen when no order is
            // queued at all, the employee is not already there, and that trip has not recently
            // failed. Every other case falls back to a wait activity.
            if (ActivityNotRecentlyFailed(Enums.EmployeeActivity.Working) && ConstructionDemandExists())
                EmployeeModel.currentActivity = Enums.EmployeeActivity.Working;
            else if (!CheckIfConstructionDemanExists() && !EmployeeModel.isAtStaffRoom && ActivityNotRecentlyFailed(Enums.EmployeeActivity.GoingToStaffRoom))
            {
                // Sets currentRoom as a side effect. A null result means no staff room is
                // available from the employee's floor position.
                GetRoom(Enums.RoomType.StaffRoom, EmployeeModel.FloorPosition);

                if (currentRoom != null)
                {
                    if (ActivityNotRecentlyFailed(Enums.EmployeeActivity.GoingToStaffRoom))
                        EmployeeModel.currentActivity = Enums.EmployeeActivity.GoingToStaffRoom;
                    else
                        EmployeeModel.currentActivity = GetRandomWaitActivity();
                }
                else
                    EmployeeModel.currentActivity = GetRandomWaitActivity();
            }
            else if (EmployeeModel.isAtStaffRoom)
                EmployeeModel.currentActivity = GetRandomWaitActivity();
            else
                EmployeeModel.currentActivity = GetRandomWaitActivity();
        }
        else if (!EmployeeModel.isWorking)
            EmployeeModel.currentActivity = Enums.EmployeeActivity.LeavingAirport;

        ActivateGenericEmployeeActivity();
    }

    /***
     * Manage the sub-chance in wandering.
     */
    private Enums.EmployeeActivity GetRandomWaitActivity()
    {
        // After path errors the employee is kept moving instead of idling. More than 5 errors
        // gives Wandering, and 1 to 5 gives WalkingAround.
        if(pathErrorCounter > 0)
        {
            if (pathErrorCounter > 5)
                return Enums.EmployeeActivity.Wandering;
            else
                return Enums.EmployeeActivity.WalkingAround;
        }
        else
        {
            // With no path errors, the Resting roll is tried first and is skipped if Resting
            // recently failed. Wandering is chosen when the 0.85 roll fails, and StandingStill
            // otherwise.
            if (Utils.ChanceOccured(0.25f) && ActivityNotRecentlyFailed(Enums.EmployeeActivity.Resting))
                return Enums.EmployeeActivity.Resting;
            else if (!Utils.ChanceOccured(0.85f))
                return Enums.EmployeeActivity.Wandering;
            else
                return Enums.EmployeeActivity.StandingStill;
        }
    }

    /***
     * Activate an activity if it is not an empty activity; else clean the recentlyFailedActivities.
     */
    protected void ActivateGenericEmployeeActivity()
    {
        // Nothing is started for an Empty activity. The failure list is cleared so that old
        // failures do not keep blocking later determinations.
        if (EmployeeModel.currentActivity == Enums.EmployeeActivity.Empty)
        {
            EmployeeModel.recentlyFailedActivities.Clear();
            return;
        }

        InitiateActivityActionProcessing(true);
    }

    private void InitiateActivityActionProcessing(bool generateActivityActionList)
    {
        // Marked occupied before anything runs, so AttemptDetermineNextActivity cannot start a
        // second activity over this one.
        EmployeeModel.isOccupied = true;

        actionListIndex = 0;

        if (generateActivityActionList)
            GenerateActionList();

        // Conversion runs on both paths, so a description list restored from a save also gets
        // method bindings before the first step.
        ConvertDescriptionsToActions();
        ProcessNextActivityAction(true);
    }
    #endregion

    #region Activity Action and Cancellation
    /***
     * Perform an action on the list of actions.
     * 
     * The action will be interrupted if while executing the action list:
     * 1. Some object/person got deleted/destroyed: The dependencyObject was not found nor initialized.
     * 2. The order got deleted: The constructionOrder in associated list was not found.
     * 
     * Moving actions are coroutines while the other actions are direct actions.
     * 
     * If the order includes different actions, it must have the animations sorted out internally.
     */
    public void ProcessNextActivityAction(bool isFirstIteration)
    {
        if (!isFirstIteration)
        {
            // On later iterations, the head of the description list is the step that just
            // finished. It is removed, and once none remain the activity ends as a success.
            // Example: a Construct job has five descriptions, so the fifth completion empties the
            // list and triggers cancellationAction(false, "success").
            if (EmployeeModel.currentActionDescriptionList.Count > 0)
                EmployeeModel.currentActionDescriptionList.RemoveAt(0);

            if (EmployeeModel.currentActionDescriptionList.Count == 0)
            {
                cancellationAction(false, "success");
                return;
            }
            else
                actionListIndex++;
        }

        // RestartStaticQueueing sets this flag after putting three queueing descriptions at the
        // front. The slot index restarts at 0 to line up with the new head of the list.
        if (actionsHasBeenReset)
        {
            actionListIndex = 0;
            actionsHasBeenReset = false;
        }

        // Dependencies are checked before every step, not just the first. A room, transit
        // structure, order, object or material that disappears mid-activity cancels it as a
        // failure, carrying the message of the missing piece.
        interactionData = InteractionObjectDependencyIssueFound();

        if (interactionData.interactionDependencyIssueFound)
        {
            cancellationAction(true, interactionData.interactionDependencyIssueMessage);
            return;
        }

        if (!actionsHasBeenReset)
        {
            // Coroutine steps are started through Timing and stored in parentCoroutine, so Work
            // can link its side movements to them. Direct steps run synchronously. An unbound slot
            // is skipped by recursing with false, which also drops its description.
            if (actionList.array[actionListIndex].coroutineAction != null)
                parentCoroutine = Timing.RunCoroutine(actionList.array[actionListIndex].coroutineAction);
            else if (actionList.array[actionListIndex].directAction != null)
                actionList.array[actionListIndex].directAction();
            else
                ProcessNextActivityAction(false);
        }
        else
            ProcessNextActivityAction(false);
    }
    protected override void InvokeProcessNextActivityAction()
    {
        // Entry point for base-class and movement callbacks that finish a step. It always advances
        // rather than restarting.
        processNextActivityAction(false);
    }


    /***
     * Check for activity cancellation due to:
     * 1. Environnment has changed from when the activity cancellation occured.
     * 2. There just has been an error concerning the creation of the path; tag the location as an error zone.
     * 
     * Used to balance the flow of the employee activity.
     */
    private void EvaluateActivityExecution(bool activityUnsuccessful, string evaluationMessage)
    {
        shouldBreakActivity = false;

        if (activityUnsuccessful)
        {
            // An activity is listed as recently failed only on its second failure in a row. The
            // first failure is only remembered in justNowFailedActivity. Example: Working fails,
            // so justNowFailedActivity becomes Working; Working fails again, so an entry is added
            // and DetermineNextActivity skips Working until the entry expires.
            if (EmployeeModel.justNowFailedActivity == EmployeeModel.currentActivity)
            {
                // A failure counts as a path issue when a path was requested and none was found.
                // Missing start or target nodes fall back to the current floor position and the
                // final position.
                AddActivityAsRecentlyFailed(EmployeeModel.currentActivity, hasRequestedPath && !pathFound, latestStartNode != null ? latestStartNode.worldPosition : PersonModel.FloorPosition, latestTargetNode != null ? latestTargetNode.worldPosition : PersonModel.finalPosition);
                EmployeeModel.justNowFailedActivity = Enums.EmployeeActivity.Empty;
            }
            else
                EmployeeModel.justNowFailedActivity = EmployeeModel.currentActivity;

            // Any message containing "path" counts as a path error. The counter wraps back to 0
            // once it passes 10, and its value feeds both GetRandomWaitActivity and the operation
            // switch in ResetEmployeeConstruction.
            if (evaluationMessage != null && !evaluationMessage.Equals("") && evaluationMessage.Contains("path"))
            {
                pathErrorCounter++;

                VerifyCurrentPosition(true);

                if (pathErrorCounter > 10)
                    pathErrorCounter = 0;

                if (currentConstructionOrder != null)
                {
                    // Each path failure on an order raises displacedCounter. Past 5, a
                    // non-physical order's location has its z lowered to 0. Past 10, a
                    // not-reachable notification with localized text is shown at the location if
                    // the order has an investigable object.
                    currentConstructionOrder.displacedCounter++;

                    if (currentConstructionOrder.displacedCounter > 5 && !currentConstructionOrder.IsPhysical)
                    {
                        if (currentConstructionOrder.constructionLocation.z > 0)
                            currentConstructionOrder.constructionLocation = Utils.SetZ(currentConstructionOrder.constructionLocation, 0);
                    }

                    if(currentConstructionOrder.displacedCounter > 10)
                    {
                        if(currentConstructionOrder.InvestigateableObject != null)
                            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotReachable, currentConstructionOrder.constructionLocation, false, currentConstructionOrder.InvestigateableObject.ReferenceBytes, LocalizationManager.GetLocalizedValue("ContractorController.cs.key.0"), currentConstructionOrder.InvestigateableObject);
                    }
                }
            }
        }
        else
        {
            // On success, any open problem tied to this activity is resolved. A pending first
            // failure of the same activity is forgotten, so a later failure again needs two in a
            // row.
            AttemptResolveEmployeeProblem(EmployeeModel.currentActivity);

            if (EmployeeModel.currentActivity == EmployeeModel.justNowFailedActivity)
                EmployeeModel.justNowFailedActivity = Enums.EmployeeActivity.Empty;
        }

        // Runs while currentActivity still holds the finished activity, because
        // ResetEmployeeActivity branches on it. The fields are cleared only afterwards.
        ResetEmployeeActivity(EmployeeModel.currentActivity, activityUnsuccessful, evaluationMessage);

        EmployeeModel.currentActivity = Enums.EmployeeActivity.Empty;
        EmployeeModel.currentActionDescriptionList.Clear();
        EmployeeModel.personAnimationData.Idle();
        actionListIndex = 0;
        // Cleared last. AttemptDetermineNextActivity checks it, so the next activity can start
        // only after the reset is complete.
        EmployeeModel.isOccupied = false;
    }
    #endregion

    #region Activity Action List Creation and Execution
    /***
     * Generate the list that contains the employee actions to be executed.
     */
    private List<EmployeeAction> GenerateActionList()
    {
        // The list is rebuilt from scratch for the new activity. InitiateActivityActionProcessing
        // ignores the returned list and reads the model field instead.
        EmployeeModel.currentActionDescriptionList.Clear();

        if (EmployeeModel.currentActivity != Enums.EmployeeActivity.Wandering && EmployeeModel.currentActivity != Enums.EmployeeActivity.StandingStill && EmployeeModel.currentActivity != Enums.EmployeeActivity.Resting)
        {
            // Any activity other than Wandering, StandingStill or Resting takes the employee out
            // of the staff room.
            if (EmployeeModel.isAtStaffRoom)
                ResetEmployeeStaffRoom();
        }

        if (EmployeeModel.currentActivity != Enums.EmployeeActivity.Working)
            AbandondConstructionMaterial(false);

        switch (EmployeeModel.currentActivity)
        {
            case Enums.EmployeeActivity.DeboardingTransport:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.DeboardingTransportationVehicle);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToTransitStructureDeboarding);

                break;

            case Enums.EmployeeActivity.GoingToStaffRoom:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToRoom);

                break;

            case Enums.EmployeeActivity.Working:
                // The order is re-resolved from currentJobTaskReferenceID. Construct orders add a
                // fetch and pick-up of material, giving five steps; other operations give three.
                // If no order resolves, the list stays empty and the dependency check in
                // ProcessNextActivityAction cancels the activity.
                SetCurrentConstructionOrder();

                if (currentConstructionOrder != null)
                {
                    if (currentConstructionOrder.operationType == Enums.ConstructionOperation.Construct)
                    {
                        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.GoingToJobTaskMaterial);
                        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.PickingUpJobTaskMaterial);
                    }

                    EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToJobTaskLocation);
                    EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.Working);
                    EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.FinishingWork);
                }

                break;

            case Enums.EmployeeActivity.Resting:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToInteractionItem);

                break;

            case Enums.EmployeeActivity.Wandering:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.Wandering);

                break;

            case Enums.EmployeeActivity.StandingStill:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.StandingStill);

                break;

            case Enums.EmployeeActivity.LeavingAirport:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToTransitStructureBoardingPoint);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.WaitingForTransportationVehicle);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.BoardingTransportationVehicle);

                break;
            default:
                break;
        }

        return EmployeeModel.currentActionDescriptionList;
    }

    /***
     * Convert the lists of actions into an array of type EmployeeActionOrder.
     */
    void ConvertDescriptionsToActions()
    {
        // Every slot is unbound first. Without this, bindings left over from a longer earlier list
        // could run in slots the new list does not use.
        for (int actionIndex = 0; actionIndex < actionList.Length; actionIndex++)
        {
            actionList.array[actionIndex].coroutineAction = null;
            actionList.array[actionIndex].directAction = null;
        }

        var actionsArray = EmployeeModel.currentActionDescriptionList.ToArray();

        for (int actionIndex = 0; actionIndex < EmployeeModel.currentActionDescriptionList.Count; actionIndex++)
        {
            actionList.array[actionIndex].employeeAction = actionsArray[actionIndex];

            switch (EmployeeModel.currentActionDescriptionList[actionIndex])
            {
                case Enums.EmployeeAction.DeboardingTransportationVehicle:
                    actionList.array[actionIndex].directAction = DeboardTransportationVehicle;
                    break;

                case Enums.EmployeeAction.MovingToTransitStructureDeboarding:
                    actionList.array[actionIndex].directAction = MoveToTransitStructureDeboarding;
                    break;

                case Enums.EmployeeAction.GoingToJobTaskMaterial:
                    actionList.array[actionIndex].directAction = MoveToJobTaskMaterial;
                    break;

                case Enums.EmployeeAction.PickingUpJobTaskMaterial:
                    actionList.array[actionIndex].directAction = PickUpJobTaskMaterial;
                    break;

                case Enums.EmployeeAction.MovingToJobTaskLocation:
                    actionList.array[actionIndex].directAction = MoveToJobTaskLocation;
                    break;

                case Enums.EmployeeAction.Working:
                    // Work() and WaitForTransportationVehicle() are called here, so each
                    // conversion creates fresh coroutine instances; a C# iterator that has already
                    // run cannot be run again.
                    actionList.array[actionIndex].coroutineAction = Work();
                    break;

                case Enums.EmployeeAction.FinishingWork:
                    actionList.array[actionIndex].directAction = FinishWork;
                    break;

                case Enums.EmployeeAction.MovingToInteractionItem:
                    // The Resting activity's single description is bound to walking to a spot
                    // inside the transit structure.
                    actionList.array[actionIndex].directAction = MoveToContractorDropOffSite;
                    break;

                case Enums.EmployeeAction.Wandering:
                    actionList.array[actionIndex].directAction = Wander;
                    break;

                case Enums.EmployeeAction.StandingStill:
                    actionList.array[actionIndex].directAction = StandStill;
                    break;

                case Enums.EmployeeAction.MovingToRoom:
                    actionList.array[actionIndex].directAction = MoveToRoom;
                    break;

                case Enums.EmployeeAction.MovingToTransitStructureBoardingPoint:
                    actionList.array[actionIndex].directAction = MoveToTransitStructureBoardingPoint;
                    break;

                case Enums.EmployeeAction.WaitingForTransportationVehicle:
                    actionList.array[actionIndex].coroutineAction = WaitForTransportationVehicle();
                    break;

                case Enums.EmployeeAction.BoardingTransportationVehicle:
                    actionList.array[actionIndex].directAction = BoardTransportationVehicle;
                    break;

                default:
                    break;
            }
        }
    }

    /***
     * Attempt to reset queueing if applicable.
     * Add required actions at the beginning of the Employee loop.
     * Change old actions for new actions.
     */
    private void RestartStaticQueueing()
    {
        AttemptResetQueueingInteraction();

        // The queueing descriptions are removed and then inserted at index 0 in reverse order.
        // This leaves exactly one of each at the front, in the order MovingToQueueEntryPoint,
        // EnteringQueue, MovingThroughStaticQueue.
        EmployeeModel.currentActionDescriptionList.Remove(Enums.EmployeeAction.MovingThroughStaticQueue);
        EmployeeModel.currentActionDescriptionList.Remove(Enums.EmployeeAction.EnteringQueue);
        EmployeeModel.currentActionDescriptionList.Remove(Enums.EmployeeAction.MovingToQueueEntryPoint);

        EmployeeModel.currentActionDescriptionList.Insert(0, Enums.EmployeeAction.MovingThroughStaticQueue);
        EmployeeModel.currentActionDescriptionList.Insert(0, Enums.EmployeeAction.EnteringQueue);
        EmployeeModel.currentActionDescriptionList.Insert(0, Enums.EmployeeAction.MovingToQueueEntryPoint);

        // Slots already tagged with one of the three queueing actions are rebuilt with new
        // bindings and fresh coroutines. Slots holding any other action are left as they are.
        for (int a = 0; a < actionList.Length; a++)
        {
            switch (actionList.array[a].employeeAction)
            {
                case Enums.EmployeeAction.MovingThroughStaticQueue:
                    actionList.array[a] = new EmployeeActionOrder() { employeeAction = Enums.EmployeeAction.MovingThroughStaticQueue, coroutineAction = MoveThroughStaticQueue() };
                    break;

                case Enums.EmployeeAction.EnteringQueue:
                    actionList.array[a] = new EmployeeActionOrder() { employeeAction = Enums.EmployeeAction.EnteringQueue, coroutineAction = EnterQueue() };
                    break;

                case Enums.EmployeeAction.MovingToQueueEntryPoint:
                    actionList.array[a] = new EmployeeActionOrder() { employeeAction = Enums.EmployeeAction.MovingToQueueEntryPoint, directAction = MoveToQueueEntryPoint };
                    break;

                default:
                    break;
            }
        }

        EmployeeModel.currentQueuePointIndex = -1;
        EmployeeModel.isMovingThroughStaticQueue = false;

        // Tells ProcessNextActivityAction to restart at slot 0 on its next call, matching the
        // descriptions inserted at the front.
        actionsHasBeenReset = true;
    }

    /// <summary>
    /// Attempt to remove the not-reachable notification from the world.
    /// </summary>
    public override void AttemptRemoveWorldNotification()
    {
        // Only acts during Working. The order and object are resolved first, and the notification
        // is removed only when the order is physical, its object still exists, and it has an
        // investigable object.
        if(EmployeeModel.currentActivity == Enums.EmployeeActivity.Working)
        {
            SetCurrentConstructionOrder();
            SetCurrentConstructionOrderObject();

            if (currentConstructionOrder != null && currentConstructionOrder.IsPhysical && currentConstructionObject != null && currentConstructionOrder.InvestigateableObject != null)
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotReachable, currentConstructionOrder.InvestigateableObject.ReferenceBytes);
        }
    }

    /***
     * Check if an item used for interaction is null or not.
     * 
     * If an issue is found, the activity will be cancelled while being executed.
     */
    private InteractionDependencyValidationData InteractionObjectDependencyIssueFound()
    {
        // State is reset on every call. By the end, dependencyObject must be non-null for the
        // check to pass, unless a case below switches nullCheckWithDependencyObject off.
        dependencyObject = null;
        nullCheckWithDependencyObject = true;
        interactionData.interactionDependencyIssueFound = false;
        interactionData.interactionDependencyIssueMessage = "";

        switch (EmployeeModel.currentActivity)
        {
            case Enums.EmployeeActivity.DeboardingTransport:
            case Enums.EmployeeActivity.Resting:
            case Enums.EmployeeActivity.LeavingAirport:
                interactionData.interactionDependencyIssueMessage = "could not find a transit structure";
                // The message is set first, so it is the one reported if the structure cannot be
                // found. The structure is restored from the saved reference ID, or a new one is
                // looked up that skips structureTypeToIgnore.
                if (currentTransitStructure == null && !PersonModel.currentTransitStructureReferenceID.Equals(""))
                    SetCurrentTransitStructure();
                else if (currentTransitStructure == null && PersonModel.currentTransitStructureReferenceID.Equals(""))
                    GetTransitStructure(PersonModel.structureTypeToIgnore);

                // When leaving, a structure that exists but is not activated counts as missing, so
                // the activity is cancelled.
                if (EmployeeModel.currentActivity == Enums.EmployeeActivity.LeavingAirport && currentTransitStructure != null && !currentTransitStructure.IsActivated)
                    dependencyObject = null;
                else
                    dependencyObject = currentTransitStructure as PlaceableObject;
                break;
            case Enums.EmployeeActivity.GoingToStaffRoom:
                interactionData.interactionDependencyIssueMessage = "could not find staff room";
                // The staff room is restored from the saved room reference ID when one is present,
                // and the room itself becomes the dependency.
                if (currentRoom == null && !PersonModel.currentRoomReferenceID.Equals(""))
                    SetCurrentRoom();
                else if (currentTransitStructure == null && PersonModel.currentRoomReferenceID.Equals(""))
                    GetRoom(Enums.RoomType.StaffRoom, EmployeeModel.FloorPosition);

                dependencyObject = currentRoom;
                break;
            case Enums.EmployeeActivity.Working:
                // Checks proceed from order, to object for physical orders, to material. The
                // message is overwritten at each stage, so a failure names the deepest missing
                // piece. At the job site, or for Deconstruct, only the object matters. Before
                // arrival, material must be found, or a new one claimed; if none exists,
                // incidentThresholdCounter resets and the step fails.
                interactionData.interactionDependencyIssueMessage = "could not find my construction order";
                SetCurrentConstructionOrder();
                if (currentConstructionOrder != null)
                {
                    interactionData.interactionDependencyIssueMessage = "could not find my construction order object";
                    if (currentConstructionOrder.IsPhysical)
                        SetCurrentConstructionOrderObject();

                    if (!currentConstructionOrder.IsPhysical || currentConstructionObject != null)
                    {
                        if (EmployeeModel.isAtJobTaskLocation || currentConstructionOrder.operationType == Enums.ConstructionOperation.Deconstruct)
                        {
                            if (currentConstructionOrder.IsPhysical)
                                dependencyObject = currentConstructionObject;
                            else
                                nullCheckWithDependencyObject = false;
                        }
                        else
                        {
                            SetCurrentConstructionMaterial();

                            if (currentConstructionMaterial == null)
                            {
                                interactionData.interactionDependencyIssueMessage = "could not find any construction material";
                                GetConstructionMaterial();

                                if (currentConstructionMaterial != null)
                                    nullCheckWithDependencyObject = false;
                                else
                                {
                                    incidentThresholdCounter = 0;
                                    dependencyObject = null;
                                }
                            }
                            else
                            {
                                if (currentConstructionOrder.IsPhysical)
                                    dependencyObject = currentConstructionObject;
                                else
                                    nullCheckWithDependencyObject = false;
                            }
                        }
                    }
                    else
                        dependencyObject = null;
                }
                else
                    dependencyObject = null;
                break;
            case Enums.EmployeeActivity.Wandering:
                interactionData.interactionDependencyIssueMessage = "could not move";
                // While assigned to a room, wandering requires that room to still resolve. Outside
                // a room, no object is checked.
                if (!PersonModel.currentRoomReferenceID.Equals(""))
                {
                    SetCurrentRoom();
                    dependencyObject = currentRoom;
                }
                else if (PersonModel.currentRoomReferenceID.Equals(""))
                    nullCheckWithDependencyObject = false;
                break;
            case Enums.EmployeeActivity.StandingStill:
                interactionData.interactionDependencyIssueMessage = "stand still";
                nullCheckWithDependencyObject = false;
                break;
            default:
                interactionData.interactionDependencyIssueFound = false;
                break;
        }

        // Room and desk checks apply after every activity case. A room that is neither activated
        // nor operated, or a desk that is not operated and does not tell queuers to wait, nulls
        // the dependency and so cancels the step.
        if (currentRoom != null)
        {
            if (!currentRoom.isActivated && !currentRoom.isOperated)
            {
                interactionData.interactionDependencyIssueMessage = "room was not open";
                dependencyObject = null;
            }
        }

        if (PersonModel.currentInteractionItemGroupDependency == Enums.InteractionItemGroup.Desks && currentInteractionItem != null)
        {
            if (!currentInteractionItem.isOperated && !(currentInteractionItem as DeskController).queuersShouldWait)
            {
                interactionData.interactionDependencyIssueMessage = "desk was not available";
                dependencyObject = null;
            }
        }

        // The final verdict depends only on the flag and on whether an object survived the checks
        // above.
        if (nullCheckWithDependencyObject)
        {
            if (dependencyObject == null)
                interactionData.interactionDependencyIssueFound = true;
            else
                interactionData.interactionDependencyIssueFound = false;
        }
        else
            interactionData.interactionDependencyIssueFound = false;

        return interactionData;
    }

    /***
     * Check if an item used for interaction fail to meet specific dependency checks.
     */
    protected bool CantProceedWithActionConstructionOrder(string logString)
    {
        // A true result means cancellationAction has already run and the caller must return at
        // once. Non-physical orders pass without an object. The tag argument is placed in the
        // message to identify which step failed.
        if (currentConstructionOrder == null)
            SetCurrentConstructionOrder();

        if (currentConstructionOrder == null)
        {
            cancellationAction(true, "Construction order disappeared (ID: " + logString + ")");
            return true;
        }

        if (!currentConstructionOrder.IsPhysical)
            return false;

        if (currentConstructionObject == null)
            SetCurrentConstructionOrderObject();

        if (currentConstructionObject == null)
        {
            cancellationAction(true, "Construction order object disappeared (ID: " + logString + ")");
            return true;
        }

        return false;
    }
    protected bool CantProceedWithActionConstructionMaterial(string logString)
    {
        // Same pattern as the order check: try the cached or saved material, and cancel with the
        // tagged message if none resolves.
        if (currentConstructionMaterial == null)
            SetCurrentConstructionMaterial();

        if (currentConstructionMaterial == null)
        {
            cancellationAction(true, "Construction material disappeared (ID: " + logString + ")");
            return true;
        }

        return false;
    }
    #endregion

    #region Activities
    #region Working
    /// <summary>
    /// Attempt to find construction demand.
    /// </summary>
    private bool ConstructionDemandExists()
    {
        // After a displacement error, the order is requested with false in place of
        // orderExecutionSuccessful, and the counter is cleared so this happens once per error.
        if (displacementErrorCounter > 0)
        {
            currentConstructionOrder = Singleton<ConstructionController>.Instance.RequestAvailableConstructionOrder(this, false, preferredConstructionOperation);
            displacementErrorCounter = 0;
        }
        else
            currentConstructionOrder = Singleton<ConstructionController>.Instance.RequestAvailableConstructionOrder(this, orderExecutionSuccessful, preferredConstructionOperation);

        if (currentConstructionOrder != null)
        {
            // The order's reference ID is saved on the model, so SetCurrentConstructionOrder can
            // fetch it again after the cached field is cleared or the game is reloaded.
            EmployeeModel.currentJobTaskReferenceID = currentConstructionOrder.constructionOrderReferenceID;
            SetCurrentConstructionOrderObject();

            return true;
        }
        else
        {
            // With no order available, carried material is released, construction state is
            // cleared, and the preference goes back to Planned for the next request.
            if (currentConstructionMaterial != null)
                PutDownConstructionMaterial(true, false);

            ResetEmployeeConstruction(false);
            preferredConstructionOperation = Enums.ConstructionOperation.Planned;

            return false;
        }
    }

    /// <summary>
    /// Check whether any construction order is queued.
    /// </summary>
    private bool CheckIfConstructionDemanExists()
    {
        return Singleton<ConstructionController>.Instance.constructionData.GetConstructionOrderQueueCount() > 0;
    }

    /***
     * Contractor performs work at its object construction position.
     */
    private void PerformWork(bool animateWork, Enums.AudioClip audioClip, float workProgressPercentage, Color effectColor)
    {
        // Work always shows the progress bar and the dust effect. Only the animation, the sound
        // and the percentage vary between calls.
        SimulateWorkEffects(animateWork, audioClip, true, workProgressPercentage, true, effectColor);
    }

    /***
     * Simulate the effects of a contractor at its object construction position.
     */
    private void SimulateWorkEffects(bool animateWork, Enums.AudioClip audioClip, bool showWorkProgression, float workProgressPercentage, bool simulateEffect, Color effectColor)
    {
        // Each call costs 0.001 energy. The physical loop in Work calls this once every 2 seconds,
        // so 100 ticks cost 0.1.
        EmployeeModel.needs.Energy -= 0.001f;

        if (animateWork && EmployeeModel.HasTool)
            PersonModel.personAnimationData.Work();

        if (audioClip != Enums.AudioClip.None)
            Singleton<AudioController>.Instance.PlayAudio(audioClip, 0.25f, Position, 75, false);

        // The progress bar and the effect are created on first use, and only while the employee's
        // floor is shown.
        if (showWorkProgression && ShouldShowOnFloor(FloorManager.currentFloor))
        {
            if (progressBar == null)
            {
                EnableDisableProgressBar(true, false);
                progressBar.UpdatePosition();
                progressBar.Launch();
            }

            progressBar.SetProgressBarPercentage(workProgressPercentage);
        }

        if (simulateEffect && ShouldShowOnFloor(FloorManager.currentFloor))
        {
            if (interactionEffect == null)
                EnableDisableInteractionEffect(true);

            interactionEffect.transform.position = MoveData.position;
            interactionEffect.SimulateEffect(isInside, effectColor);
        }
    }
    #endregion

    #region Move
    /***
     * Go to the position of the material the employee is intending to pick up.
     */
    private void MoveToJobTaskMaterial()
    {
        if (CantProceedWithActionConstructionOrder("C2"))
            return;
        if (CantProceedWithActionConstructionMaterial("C3"))
            return;

        // Only starts the move. The next step runs from CompleteMoveToJobTaskMaterial once the
        // move ends, so pick-up cannot happen before arrival.
        Timing.RunCoroutine(GoToPosition(true, currentConstructionMaterial.FloorPosition, default, default, false, false, default, null, CompleteMoveToJobTaskMaterial));
    }
    private void CompleteMoveToJobTaskMaterial()
    {
        if (CantProceedWithActionFailedPath())
            return;

        processNextActivityAction(false);
    }

    /***
     * Pick up the construction material.
     */
    private void PickUpJobTaskMaterial()
    {
        if (CantProceedWithActionConstructionOrder("C4"))
            return;
        if (CantProceedWithActionConstructionMaterial("C5"))
            return;

        // Pick-up is immediate, so the step advances in the same call.
        PersonModel.assetHandler.StartCarryAsset(currentConstructionMaterial, ReferenceID, Floor);

        processNextActivityAction(false);
    }

    /***
     * Go to the construction order location.
     */
    private void MoveToJobTaskLocation()
    {
        if (CantProceedWithActionConstructionOrder("C6"))
            return;

        // Keeps the target at least 2 units from each world edge on x and y while leaving z
        // unchanged. Example: x = 0.5 becomes 2, and x = worldSizeX becomes worldSizeX - 2.
        currentConstructionOrder.constructionLocation = new Vector3(Utils.Clamp(currentConstructionOrder.constructionLocation.x, 2, GridManager.worldSizeX - 2),
                                                                    Utils.Clamp(currentConstructionOrder.constructionLocation.y, 2, GridManager.worldSizeY - 2),
                                                                    currentConstructionOrder.constructionLocation.z);

        Timing.RunCoroutine(GoToPosition(true, currentConstructionOrder.constructionLocation, default, currentConstructionOrder.constructionObjectLocation, true, true, default, default, CompleteMoveToJobTaskLocation));
    }
    private void CompleteMoveToJobTaskLocation()
    {
        if (CantProceedWithActionFailedPath())
            return;

        // Once this is true, the dependency check stops asking for material and only needs the
        // object. The carried material is dropped nearby.
        EmployeeModel.isAtJobTaskLocation = true;
        PutDownConstructionMaterial(false, false);

        processNextActivityAction(false);
    }
    #endregion

    #region Work
    /***
     * Perform work effects until construction/Removal counter reach the object completion state.
     */
    private IEnumerator<float> Work()
    {
        // Waits one frame so the step that started this coroutine has finished before the loop
        // reads state.
        yield return Timing.WaitForOneFrame;

        while (true)
        {
            if (CantProceedWithActionConstructionOrder("C7"))
                yield break;

            // isOccupied is cleared by EvaluateActivityExecution, so a cancelled activity ends
            // this loop on its next pass.
            if (!PersonModel.isOccupied)
                yield break;

            if (currentConstructionOrder.IsPhysical)
            {
                // Each 2-second tick advances the object by the construction energy quota times
                // the construction speed modifier. The operation type decides whether completion
                // rises or falls.
                float constructionSpeedModifier = Singleton<ProgressionManager>.Instance.GetStaticModifier(Enums.SpecificProjectType.ConstructionSpeed);
                currentConstructionObject.ConstructObject(Singleton<ConstructionController>.Instance.constructionEnergyQuota * constructionSpeedModifier, currentConstructionOrder.operationType);

                PerformWork(true, Enums.AudioClip.PerformConstruction, currentConstructionObject.GetConstructionCompletionPercentage(), Utils.RandomItemInCollection<Color>(SingletonNonDestroy<DataPlaceholderColors>.Instance.dustFilthTileColors));

                yield return Timing.WaitForSeconds(2);

                {
                    if (CantProceedWithActionConstructionOrder("C8"))
                        yield break;

                    // For structures, there is a one-in-three chance per tick of stepping to a
                    // random nearby spot inside the border. That move is linked to
                    // parentCoroutine, and material is then set down again.
                    if (currentConstructionObject != null && currentConstructionObject is PlaceableStructure && Utils.RandomRangeF(0f, 1f) < 0.33f)
                    {
                        Timing.RunCoroutine(GoToPosition(false, currentConstructionObject.GetNearRandomPositionWithinBorder(PersonModel.Position), default, default, false, false, parentCoroutine));
                        yield return Timing.WaitForOneFrame;

                        PutDownConstructionMaterial(false, false);
                    }
                }
            }
            else
            {
                // Non-physical orders run no completion loop: two 1-second pulses showing 50% and
                // then 100%, the construction effect, and then an exit from the loop.
                PerformWork(true, Enums.AudioClip.PerformConstruction, .5f, Utils.RandomItemInCollection<Color>(SingletonNonDestroy<DataPlaceholderColors>.Instance.dustFilthTileColors));
                yield return Timing.WaitForSeconds(1);

                PerformWork(true, Enums.AudioClip.None, 1f, Utils.RandomItemInCollection<Color>(SingletonNonDestroy<DataPlaceholderColors>.Instance.dustFilthTileColors));
                yield return Timing.WaitForSeconds(1);

                if (CantProceedWithActionConstructionOrder("C7.9"))
                    yield break;

                Singleton<ConstructionController>.Instance.TriggerConstructionEffect(currentConstructionOrder.constructionObjectLocation, Floor, isInside, currentConstructionOrder.operationType);
                break;
            }

            if (CantProceedWithActionConstructionOrder("C9"))
                yield break;

            // Construct finishes when completion reaches 1 or more. Deconstruct finishes when it
            // reaches 0 or less.
            if (currentConstructionOrder.operationType == Enums.ConstructionOperation.Construct && currentConstructionObject.GetConstructionCompletionPercentage() >= 1)
                break;

            if (currentConstructionOrder.operationType == Enums.ConstructionOperation.Deconstruct && currentConstructionObject.GetConstructionCompletionPercentage() <= 0)
                break;
        }

        Singleton<ConstructionController>.Instance.ReportOperationCompletion(currentConstructionOrder);
        // Material depletion depends on the order. Physical orders use 10 units. Non-physical
        // orders use 5 when the snap size is about 4, and 1 otherwise.
        PutDownConstructionMaterial(false, true, currentConstructionOrder != null && currentConstructionOrder.IsPhysical ? 10 : Mathf.Approximately(currentConstructionOrder.objectSnapSize, 4f) ? 5 : 1);
        EnableDisableProgressBar(false, true);
        EnableDisableInteractionEffect(false);

        if (currentConstructionOrder.IsPhysical && currentConstructionObject != null && currentConstructionObject is PlaceableStructure && (currentConstructionObject as PlaceableStructure).structureType == Enums.StructureType.TerminalFoundation)
            UpdateSpriteMaterials(false);

        processNextActivityAction(false);
    }

    /***
     * Attempt to walk near the finished object before moving on.
     */
    private void FinishWork()
    {
        if (CantProceedWithActionConstructionOrder("C70"))
            return;

        if (currentConstructionOrder.IsPhysical && currentConstructionOrder.operationType == Enums.ConstructionOperation.Construct)
        {
            // After building a physical object, the employee walks off it: to a random interaction
            // point access node for interaction items, or to a random walkable spot within 1 for
            // walls and fences. The move's callback advances the step. Every other case advances
            // at once.
            if (currentConstructionObject is InteractionItemModel)
            {
                var interactionItemModel = currentConstructionObject as InteractionItemModel;

                Timing.RunCoroutine(GoToPosition(false, interactionItemModel.GetRandomInteractionPointAccessNodePosition(), default, default, false, false, default, null, InvokeProcessNextActivityAction, true, interactionItemModel.Floor));
            }
            else if (currentConstructionObject is PlaceableStructure)
            {
                var structureModel = currentConstructionObject as PlaceableStructure;

                if(structureModel.structureType == Enums.StructureType.TerminalWall || structureModel.structureType == Enums.StructureType.Fence)
                    Timing.RunCoroutine(GoToPosition(false, GridManager.GetRandomWalkablePosition(FloorPosition, PersonModel.permissions, 1), default, default, false, false, default, null, InvokeProcessNextActivityAction, true, structureModel.Floor));
                else
                    processNextActivityAction(false);
            }
            else
                processNextActivityAction(false);
        }
        else
            processNextActivityAction(false);
    }
    /***
     * Put the construction material back on the floor.
     * Used when the employee has no more construction order to go to.
     */
    private void PutDownConstructionMaterial(bool abandon, bool deplete = false, int depletionAmount = 10)
    {
        if (deplete)
        {
            // Depletion spends the given amount. If the asset is no longer available, it is
            // destroyed through AbandondConstructionMaterial; otherwise it is set down within 1
            // unit of the employee on x and y.
            AssetHandler.Interact(depletionAmount);
            if (!AssetHandler.IsAvailable())
            {
                AbandondConstructionMaterial(true);
                return;
            }

            AssetHandler.PutDownAsset(Enums.DeliveryContentType.ConstructionMaterial, new Vector3(Utils.RandomRangeF(FloorPosition.x - 1, FloorPosition.x + 1), Utils.RandomRangeF(FloorPosition.y - 1, FloorPosition.y + 1), Floor));
        }
        else if (abandon)
            AbandondConstructionMaterial(false);
        else
            AssetHandler.PutDownAsset(Enums.DeliveryContentType.ConstructionMaterial, new Vector3(Utils.RandomRangeF(FloorPosition.x - 1, FloorPosition.x + 1), Utils.RandomRangeF(FloorPosition.y - 1, FloorPosition.y + 1), Floor));
    }

    /***
     * Abandon the construction material, open it to access to other employees.
     */
    private void AbandondConstructionMaterial(bool destroy)
    {
        if (currentConstructionMaterial != null)
        {
            // Claim, owner and holder are cleared so any contractor can claim the goods later. The
            // reference is then dropped on both the controller and the model.
            currentConstructionMaterial.AssetModel.isClaimed = false;
            currentConstructionMaterial.AssetModel.owningParentReferenceID = "";
            currentConstructionMaterial.AssetModel.holdingParentReferenceID = "";
        }

        AssetHandler.PutDownAsset(DeliveryContentType.ConstructionMaterial, true, destroy, FloorPosition);

        currentConstructionMaterial = null;
        EmployeeModel.currentConstructionMaterialReferenceID = "";
    }
    #endregion

    #region MoveToContractorDropOffSite
    /***
     * Go to a random position within the transit structure to rest.
     * 
     * The action will be interrupted if something goes wrong mid-action; refer to cancellationAction.
     */
    private void MoveToContractorDropOffSite()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 0f, "C10"))
            return;

        // The target is a random walkable position inside the transit structure's border. The step
        // advances from the completion callback.
        Timing.RunCoroutine(GoToPosition(true, currentTransitStructure.GetRandomWalkablePositionWithinBorder(), default, default, false, false, default, null, CompleteMoveToContractorDropOffSite));
    }
    private void CompleteMoveToContractorDropOffSite()
    {
        if (CantProceedWithActionFailedPath())
            return;

        // The rest spot is treated as ground level, so the floor is forced to 0 on arrival.
        if (Floor != 0)
            Floor = 0;

        processNextActivityAction(false);
    }
    #endregion
    #endregion

    #region Activity Data
    /// <summary>
    /// Set the construction order of the employee.
    /// </summary>
    protected void SetCurrentConstructionOrder()
    {
        // Fills the cache only when it is empty. A cached order stays until
        // ResetEmployeeConstruction clears it, even if the saved ID changes.
        if (currentConstructionOrder == null)
            currentConstructionOrder = Singleton<ConstructionController>.Instance.constructionData.GetOrderByReference(EmployeeModel.currentJobTaskReferenceID);
    }
    /// <summary>
    /// Set the construction location dependency of the employee.
    /// </summary>
    protected void SetCurrentConstructionOrderObject()
    {
        SetCurrentConstructionOrder();

        // The object is looked up by the order's object reference ID, and only when it is not
        // already cached.
        if (currentConstructionOrder != null && currentConstructionObject == null)
            currentConstructionObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(currentConstructionOrder.constructionObjectReferenceID);
    }
    /// <summary>
    /// Set the construction current construction material of the employee.
    /// </summary>
    protected void SetCurrentConstructionMaterial()
    {
        if (currentConstructionMaterial == null)
            currentConstructionMaterial = Singleton<AirportController>.Instance.GetAssetByReferenceID(EmployeeModel.currentConstructionMaterialReferenceID) as GoodsController;
    }
    /// <summary>
    /// Get a new available construction material.
    /// </summary>
    private void GetConstructionMaterial()
    {
        // A new material is looked up from the employee's floor position. If one is found, it is
        // claimed for this employee and its ID is saved on the model.
        currentConstructionMaterial = Singleton<AirportController>.Instance.GetAvailableConstructionMaterial(FloorPosition);

        if (currentConstructionMaterial != null)
        {
            EmployeeModel.currentConstructionMaterialReferenceID = currentConstructionMaterial.ReferenceID;
            currentConstructionMaterial.ClaimAsset(EmployeeModel.ReferenceID);
        }
    }

    /***
     * Set the person type.
     */
    public override float GetPersonType()
    {
        return 7;
    }
    #endregion

    #region Reset Methods
    /***
     * Reset the employee activity by:
     * 1. Reset Queuing (if applicable).
     * 2. Resetting the booked interaction items.
     * 3. Cancel the transitStructures booking.
     * 4. Reset the job task variables.
     * 5. Reset, relocate, update the room position.
     * 6. Reset the various interaction item group.
     * 7. Reset clickable variables.
     * 8. Disable progress bar and effect if applicable.
     * 9. Remove the selection highlighter.
     */
    private void ResetEmployeeActivity(Enums.EmployeeActivity employeeActivity, bool activityUnsuccessful, string evaluationMessage)
    {
        // Queueing, interaction-item occupancy and movement are released first, and the transit
        // structure booking is dropped next, before the construction result is judged.
        AttemptResetQueueingInteraction();
        AttemptResetInteractionItemOccupancy();
        ResetMovementVariables();

        if (currentTransitStructure != null)
            currentTransitStructure.RemovePersonFromQueueingList(ReferenceID);

        EmployeeModel.currentTransitStructureReferenceID = "";
        currentTransitStructure = null;

        // Judges the finished Working activity. Construct counts as successful when the object is
        // gone or built, and as unsuccessful while it is still unbuilt, unless the message
        // mentions construction material. Deconstruct counts as successful once the object is
        // gone. Non-physical orders follow activityUnsuccessful. Example: cancelled at 60% built
        // gives false.
        if (employeeActivity == Enums.EmployeeActivity.Working)
        {
            SetCurrentConstructionOrder();
            if (currentConstructionOrder != null)
            {
                if (currentConstructionOrder.IsPhysical)
                {
                    currentConstructionObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(currentConstructionOrder.constructionObjectReferenceID);

                    if (currentConstructionOrder.operationType == Enums.ConstructionOperation.Construct)
                    {
                        if (currentConstructionObject == null)
                            orderExecutionSuccessful = true;
                        else if (currentConstructionObject != null && !currentConstructionObject.isBuilt)
                            orderExecutionSuccessful = false;
                        else
                            orderExecutionSuccessful = true;

                        if (evaluationMessage.Contains("construction material"))
                            orderExecutionSuccessful = true;

                    }
                    else if (currentConstructionOrder.operationType == Enums.ConstructionOperation.Deconstruct)
                    {
                        if (currentConstructionObject != null)
                            orderExecutionSuccessful = false;
                        else
                            orderExecutionSuccessful = true;
                    }
                }
                else
                    orderExecutionSuccessful = !activityUnsuccessful;

                // The controller is told about the order along with the evaluation message,
                // whatever result was judged above.
                Singleton<ConstructionController>.Instance.ValidateConstructionOrderCompletion(currentConstructionOrder, evaluationMessage);
            }
            else
                orderExecutionSuccessful = true;
        }
        else
            orderExecutionSuccessful = true;

        // Runs after the judgement because it reads orderExecutionSuccessful to decide whether to
        // switch operations.
        ResetEmployeeConstruction(activityUnsuccessful);

        // Only the exact message "path issue" marks the current room as unreachable.
        if (activityUnsuccessful && evaluationMessage.Equals("path issue") && currentRoom != null)
            currentRoom.SetRoomAsUnreachable();

        // A successful staff-room trip marks the employee as present there. A failed one clears
        // the room.
        if (employeeActivity == Enums.EmployeeActivity.GoingToStaffRoom)
        {
            if (activityUnsuccessful)
                ResetEmployeeStaffRoom();
            else
                EmployeeModel.isAtStaffRoom = true;
        }
        // Staying in the staff room requires the room to still resolve, to be open, and to allow
        // this employee type. Otherwise the stay ends.
        if (EmployeeModel.isAtStaffRoom)
        {
            SetCurrentRoom();

            if (currentRoom == null || ((!currentRoom.isActivated && !currentRoom.isOperated) || !currentRoom.allowedEmployeeTypes.Contains(EmployeeModel.employeeType)))
                ResetEmployeeStaffRoom();
        }

        // All interaction links are cleared, both cached objects and saved IDs, so the next
        // activity starts with no leftover targets.
        EmployeeModel.isAtJobTaskLocation = false;
        EmployeeModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.None;
        EmployeeModel.currentInteractionItemReferenceID = "";
        currentInteractionItem = null;
        EmployeeModel.currentInteractionPointIndex = -1;
        currentInteractionPoint = null;
        EmployeeModel.currentSecureZoneExitReferenceID = "";
        currentSecureZoneExit = null;
        currentQueueingObject = null;
        currentQueueingDesk = null;
        shouldCancelActivity = false;

        if (progressBar != null)
            EnableDisableProgressBar(false, true);

        if (interactionEffect != null)
            EnableDisableInteractionEffect(false);

        Singleton<MultipleSelectionHighlightContoller>.Instance.AttemptDeleteSelectionHighlighter(PersonModel.reference);
    }

    /***
     * Reset the employee staff room.
     */
    private void ResetEmployeeStaffRoom()
    {
        // Clears the flag before the room is released.
        EmployeeModel.isAtStaffRoom = false;
        ResetRoom();
    }

    /***
     * Reset the employee construction order and construction material.
     * 
     * If the current construction order exists, but was not fulfilled, decide on another type of operation to execute in case of conflict.
     */
    private void ResetEmployeeConstruction(bool activityUnsuccessful)
    {
        // The operation switches only when pathErrorCounter has changed since the last switch.
        // Example: counter 3, previous 2, last order Construct: the preference becomes Deconstruct
        // and previous becomes 3; a further failure with no new path error keeps Deconstruct.
        if (!orderExecutionSuccessful)
        {
            var operation = currentConstructionOrder != null ? currentConstructionOrder.operationType : preferredConstructionOperation;

            if (pathErrorCounter != previousPathErrorCounter)
            {
                preferredConstructionOperation = operation == Enums.ConstructionOperation.Construct ? Enums.ConstructionOperation.Deconstruct : Enums.ConstructionOperation.Construct;
                previousPathErrorCounter = pathErrorCounter;
            }
        }

        currentConstructionOrder = null;
        currentConstructionObject = null;

        // Material is kept across successful activities so the next order can reuse it. On failure
        // it is marked displaced and released. With no cached material, the saved ID is cleared.
        if (currentConstructionMaterial != null)
        {
            if (activityUnsuccessful)
            {
                currentConstructionMaterial.SetAsDisplaced();
                PutDownConstructionMaterial(true, false);
            }
        }
        else
        {
            EmployeeModel.currentConstructionMaterialReferenceID = "";
            currentConstructionMaterial = null;
        }

        EmployeeModel.currentJobTaskReferenceID = "";
    }
    #endregion

    #region Employee Problem Handling
    /***
     * Perform relevant actions to resolve an employee problem at a specific employee activity.
     */
    private void AttemptResolveEmployeeProblem(Enums.EmployeeActivity employeeActivity)
    {
        // Maps an activity to its problem category. Activities not listed resolve nothing.
        switch (employeeActivity)
        {
            case Enums.EmployeeActivity.GoingToStaffRoom:
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.StaffRoom, ReferenceBytes);
                break;
            case Enums.EmployeeActivity.PassingSecurity:
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.SecurityCheckpoint, ReferenceBytes);
                break;
            case Enums.EmployeeActivity.Working:
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.Work, ReferenceBytes);
                break;
            case Enums.EmployeeActivity.LeavingSecureZone:
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.SecurityExit, ReferenceBytes);
                break;
            case Enums.EmployeeActivity.LeavingAirport:
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.Bus, ReferenceBytes);
                break;
        }
    }

    /***
     * Save the failed activity into the recently failed activity list.
     * 
     * A failed activity is represented by an employee activity, a failure occurance data, a origin position and a target position.
     * 
     * Depending on the type of failure, call PersonProblemHandler.ReportPersonProblem to attempt to tag a problem onto a targeted area.
     */
    private void AddActivityAsRecentlyFailed(Enums.EmployeeActivity failedActivity, bool activityFailureCausedByPathIssue, Vector3 activityStartPosition, Vector3 activityTargetPosition)
    {
        // The entry is stored before reporting. Failures caused by paths stay Neutral and are
        // reported to no problem. The listed activities report under their own category, with
        // incidentThresholdCounter passed by reference.
        FailedActivityData data = new FailedActivityData(failedActivity, activityStartPosition, activityTargetPosition, activityFailureCausedByPathIssue);
        EmployeeModel.recentlyFailedActivities.Add(data);

        PersonActivity personActivity = PersonActivity.Neutral;

        if (activityFailureCausedByPathIssue)
            personActivity = PersonActivity.Neutral;
        else
        {
            switch (failedActivity)
            {
                case Enums.EmployeeActivity.GoingToStaffRoom:
                    personActivity = PersonActivity.StaffRoom;
                    break;
                case Enums.EmployeeActivity.PassingSecurity:
                    personActivity = PersonActivity.SecurityCheckpoint;
                    break;
                case Enums.EmployeeActivity.Working:
                    personActivity = PersonActivity.Work;
                    break;
                case Enums.EmployeeActivity.LeavingAirport:
                    personActivity = PersonActivity.Bus;
                    break;
            }
        }

        if (personActivity != PersonActivity.Neutral)
            PersonProblemHandler.ReportPersonProblem(personActivity, this, data, ref incidentThresholdCounter, Speak);
    }

    /***
     * Verify if the activity has recently failed.
     */
    private bool ActivityNotRecentlyFailed(Enums.EmployeeActivity employeeActivity)
    {
        // Linear scan of the failure list. Any matching entry blocks the activity until
        // AnalyzeRecentlyFailedActivities removes it.
        for (int a = 0; a < EmployeeModel.recentlyFailedActivities.Count; a++)
        {
            if (EmployeeModel.recentlyFailedActivities[a].employeeActivity == employeeActivity)
                return false;
        }

        return true;
    }

    /***
     * Go through the recently failed activity list to attempt to resolve any false positive.
     * 
     * As such, it will clear the recently failed activity list.
     */
    public override void AnalyzeRecentlyFailedActivities()
    {
        tempEmployeeActivityRecordList.Clear();

        for (int a = 0; a < EmployeeModel.recentlyFailedActivities.Count; a++)
        {
            int waitMinutes;
            // Working and PassingSecurity failures expire after 5 minutes of game time, and all
            // others after 30. Example: a Working failure at 10:00 is removed by any check from
            // 10:05 on.
            if (EmployeeModel.recentlyFailedActivities[a].employeeActivity == Enums.EmployeeActivity.PassingSecurity || EmployeeModel.recentlyFailedActivities[a].employeeActivity == Enums.EmployeeActivity.Working)
                waitMinutes = 5;
            else
                waitMinutes = 30;

            if ((Singleton<TimeController>.Instance.GetCurrentContinuousTime() - EmployeeModel.recentlyFailedActivities[a].ActivityOccuranceDateTime).TotalMinutes >= waitMinutes)
                tempEmployeeActivityRecordList.Add(EmployeeModel.recentlyFailedActivities[a]);
        }

        // Removal happens in a second loop over the collected entries, so the list being scanned
        // above is never changed during that scan.
        for (int a = 0; a < tempEmployeeActivityRecordList.Count; a++)
        {
            AttemptResolveEmployeeProblem(EmployeeModel.currentActivity);
            EmployeeModel.recentlyFailedActivities.Remove(tempEmployeeActivityRecordList[a]);
        }
    }

    /// <summary>
    /// Highlight all the interactor objects for isolation.
    /// </summary>
    public override void HighlightInteractors() { }

    /// <summary>
    /// Unhighlight all the interactor objects away from isolation.
    /// </summary>
    public override void UnhighlightInteractors() { }

    /***
     * Invoke the investigation state of a person.
     */
    public override bool InvokeInvestigationState()
    {
        // The first failure caused by a path issue is investigated: zones and rooms are shown, the
        // failed path is highlighted from its stored origin and target, and the camera centres on
        // the employee. It returns false when there is no such failure.
        for(int a = 0; a < EmployeeModel.recentlyFailedActivities.Count; a++)
        {
            if (EmployeeModel.recentlyFailedActivities[a].PathIssue)
            {
                Singleton<UIController>.Instance.ShowHideZones(true);
                Singleton<UIController>.Instance.ShowHideRooms(true);

                SelectionHighlighterData selectionHighlighterData = new SelectionHighlighterData(this, PersonModel.reference, GetGameWorldClickData().hitboxes[0]);
                Singleton<AirportController>.Instance.InvestigateFailedPath(this.EmployeeModel.recentlyFailedActivities[a].OriginPosition, this.EmployeeModel.recentlyFailedActivities[a].TargetPosition, Enums.InteractableObjectType.Person, selectionHighlighterData);
                Singleton<CameraController>.Instance.CenterCameraOnObject(FloorPosition);

                return true;
            }
        }

        return false;
    }
    #endregion
}
