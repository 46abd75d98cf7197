/*
 * Runs one airport employee as a chain of activities. DetermineNextActivity picks an activity from
 * hiring and work state, job task demand, security zone, needs and recent failures.
 * GenerateActionList turns that activity into an ordered list of action descriptions on
 * EmployeeModel, and ConvertDescriptionsToActions binds each description to a coroutine or a
 * direct callback in actionList. ProcessNextActivityAction then runs them one at a time: every
 * action ends by calling processNextActivityAction(false) or cancellationAction, and
 * EvaluateActivityExecution closes the activity, records failures and completes or resets the job
 * task. Job tasks arrive through JobTaskController's availability list and AttemptAssignJobTask,
 * and the cached task, object and flight are looked up again by reference ID whenever they may
 * have changed.
 */
using System.Collections.Generic;
using UnityEngine;
using MEC;

public class EmployeeController : PersonController, IJobTaskAgent, IFloorPosition
{
    /// <summary>
    /// Backing field for the EmployeeModel property. It stays null until the property's first read
    /// fills it.
    /// </summary>
    public EmployeeModel employeeModel;
    /// <summary>
    /// Lazy accessor used everywhere in this class. On first read it fetches the model through
    /// GetModel and caches it. Later reads return the cached instance without another lookup.
    /// </summary>
    public EmployeeModel EmployeeModel
    {
        get
        {
            if (employeeModel == null)
                employeeModel = GetModel<EmployeeModel>();

            return employeeModel;
        }
    }

    /// <summary>
    /// Slot i runs the action for position i of EmployeeModel.currentActionDescriptionList as it
    /// was at conversion time. Slots are reused across activities, and ConvertDescriptionsToActions
    /// clears their callbacks before filling them again.
    /// </summary>
    private DynamicArray<EmployeeActionOrder> actionList;
    /// <summary>
    /// Index of the slot being run. It is set to 0 when an activity starts or ends, and
    /// ProcessNextActivityAction raises it by one each time the head description is removed, so
    /// slot and list head stay in step.
    /// </summary>
    private int actionListIndex = 0;

    /// <summary>
    /// Cached results of looking up EmployeeModel.currentJobTaskReferenceID: the task, the object
    /// at jobTaskObjectReferenceIDs[0] and the flight named by businessObjectReferenceID. Any of
    /// them may be stale or null. SetCurrentJobTask, SetCurrentJobTaskObject and
    /// SetCurrentJobTaskFlight refresh them.
    /// </summary>
    [Header("Interaction objects")]
    public JobTaskModelEmployee currentJobTask;
    public PlaceableObject currentJobTaskObject;
    public FlightModel currentJobTaskFlight;

    [Space]
    public int availableJobTasksCount;
    public int timeUntilJobTaskHour;

    [Space]
    public bool nullCheckWithDependencyObject;
    [Space]
    public bool dependencyCheckResult;

    [Space]
    [Header("Job task")]
    public bool hasAddedSelfToJobTaskAvailabilityList = false;

    /// <summary>
    /// True while a service round is carrying or transferring cargo. It is cleared when the loop
    /// falls back to servicing the aircraft and by ResetEmployeeJobTask.
    /// </summary>
    public bool isPerformingSubJobTask;

    /// <summary>
    /// Reference ID of the last job task reset after a non-strike failure; CanAssignJobTask refuses
    /// that task. JobTaskDemandExists clears the ID once recentlyFailedJobTaskCounter passes 10.
    /// </summary>
    public string recentlyFailedJobTaskReferenceID;
    /// <summary>
    /// Set by SetWorkFinishedState. It makes the next ResetEmployeeActivity look at the job task
    /// even when the model is paused or no longer marked as performing a task.
    /// </summary>
    private bool hasCompletedJobTask = false;

    /// <summary>
    /// Energy subtracted on every SimulateWorkEffects call. Launch sets it from the employee type.
    /// </summary>
    private float workEnergyReductionRate;

    /// <summary>
    /// Scratch list for AnalyzeRecentlyFailedActivities. Expired entries are collected here first,
    /// so recentlyFailedActivities is not changed while it is being iterated.
    /// </summary>
    private List<FailedActivityData> activityRecords;
    /// <summary>
    /// One reused result object. InteractionObjectDependencyIssueFound overwrites both fields and
    /// returns this same instance each time.
    /// </summary>
    private InteractionDependencyValidationData interactionData;

    /// <summary>
    /// Number of failed demand checks since the last registration on the availability list. Below
    /// 2, ShouldWaitForPotentialJobTaskDemand keeps the employee standing still instead of starting
    /// other activities.
    /// </summary>
    private int timesCheckedJobTaskDemand = 0;
    /// <summary>
    /// Counts failed demand checks. Past 10 it clears recentlyFailedJobTaskReferenceID and restarts
    /// at 0.
    /// </summary>
    private int recentlyFailedJobTaskCounter = 0;

    /// <summary>
    /// Terminal the employee is currently treated as serving. -1 means not yet seeded.
    /// UpdateTerminalAssignment and ShouldBreakForCriticalEvent compare it with AssignedTerminalNbr
    /// to notice a reassignment.
    /// </summary>
    private int currentTerminalNbr = -1;
    /// <summary>
    /// Room named by jobTaskObjectReferenceIDs[1] of the current task, or null when the task names
    /// only one object. The generic work loop uses it for franchise business checks and for idle
    /// walks.
    /// </summary>
    private PlaceableRoom currentJobTaskObjectRoom;

    /// <summary>
    /// Set by IsOnStrike during work. ResetEmployeeActivity then resets the task without completing
    /// it and without marking its ID as recently failed. ResetEmployeeJobTask clears it.
    /// </summary>
    private bool jobTaskFailedByStrike = false;

    /// <summary>
    /// True only while the PerformAdministrativeWork loop is running. Every exit from that loop and
    /// ResetEmployeeActivity set it back to false.
    /// </summary>
    public bool isPerformingAdministrativeWork = false;

    public override Enums.ObjectPoolType ObjectPoolType => Enums.ObjectPoolType.Employee;

    public string IdentifyingName => EmployeeModel.FullName;
    public bool IsPaused => EmployeeModel.isPaused;

    #region Interface properties

    public Enums.JobTaskType AgentJobTaskType => Enums.JobTaskType.Employee;

    public Enums.EmployeeType EmployeeType => EmployeeModel.employeeType;
    public Enums.VehicleType VehicleType => Enums.VehicleType.All;
    public string CurrentJobTaskReferenceID => EmployeeModel.currentJobTaskReferenceID;
    public string AssignedJobTaskObject => "";
    /// <summary>
    /// Work output per tick. For example, a TotalProductivity of 3 gives 0.3, which is used as the
    /// repair or cleaning amount and is subtracted from cargo handling waits.
    /// </summary>
    public float ProductivityEnergy => EmployeeModel.TotalProductivity / 10;
    /// <summary>
    /// Fifty times the current salary; for example, a salary of 80 costs 4000.
    /// </summary>
    public float TrainingPrice => EmployeeModel.salary * 50;
    public int MaxTrain => 3;
    /// <summary>
    /// Training is allowed while skill is below 1.75 and fewer than MaxTrain (3) trainings have
    /// been done.
    /// </summary>
    public bool CanTrain => EmployeeModel.skill < 1.75f && EmployeeModel.trainedIndex < MaxTrain;
    public float SalaryAfterTrain => EmployeeModel.salary * 1.1f;
    /// <summary>
    /// Scales skill by one plus half the curve value at the current skill. For example, a curve
    /// value of 0.2 at skill 1.0 gives 1.0 × 1.1 = 1.1.
    /// </summary>
    public float SkillAfterTrain => EmployeeModel.skill * (1f + Singleton<AirportController>.Instance.staffTrainCurve.Evaluate(EmployeeModel.skill) / 2f);
    /// <summary>
    /// Executives and admins count as white collar, which AssignedTerminalNbr uses to report no
    /// terminal.
    /// </summary>
    public bool IsWhiteCollar => (EmployeeModel.isExecutive || EmployeeModel.employeeType == Enums.EmployeeType.Admin);

    /// <summary>
    /// White-collar staff always read -1 here, so the terminal logic in UpdateTerminalAssignment
    /// and ShouldBreakForCriticalEvent skips them. The setter still writes to the model, but that
    /// value stays hidden while the employee is white collar.
    /// </summary>
    public int AssignedTerminalNbr
    {
        get
        {
            return (IsWhiteCollar ? -1 : EmployeeModel.assignedTerminalNbr);
        }

        set
        {
            EmployeeModel.assignedTerminalNbr = value;
        }
    }

    /// <summary>
    /// Only strike status blocks job task execution for this agent.
    /// </summary>
    public bool JobTaskExecutionBlocked => EmployeeModel.isOnStrike;

    /// <summary>
    /// Energy below 0.5 counts as fatigued. At the default work drain of 0.0001 per tick, a full
    /// 1.0 reaches that level after 5000 work ticks.
    /// </summary>
    public bool IsFatigued => (EmployeeModel.needs.Energy < 0.5f);

    #endregion

    #region Initialization

    public void Initialize(Enums.EmployeeType employeeType)
    {
        // InitializePerson runs first, then a new EmployeeModel is installed and initialized for
        // the given type.
        InitializePerson();
        PersonModel = new EmployeeModel();
        EmployeeModel.InitializeEmployee(employeeType);

        PersonModel = EmployeeModel;

        // Capacity 32, pre-filled with 20 orders, so ConvertDescriptionsToActions can write into
        // slots by index. The longest list built here is 14 entries, for PassingSecurity with a
        // carried bag: 1 start step, 3 queue steps, 3 drop steps, 4 metal detector steps, 2 pickup
        // steps and 1 leaving step.
        actionList = new DynamicArray<EmployeeActionOrder>(32, true);
        for (int i = 0; i < 20; i++)
        {
            actionList.Add(new EmployeeActionOrder());
        }

        // Scratch containers reused by AnalyzeRecentlyFailedActivities and the dependency check.
        activityRecords = new List<FailedActivityData>();
        interactionData = new InteractionDependencyValidationData();

        currentJobTask = null;
        currentJobTaskObject = null;
        currentJobTaskFlight = null;

        // Binds the shared callback fields to this class. From here on, every
        // cancellationAction(failed, message) call in this class lands in
        // EvaluateActivityExecution, and each action's completion goes through
        // processNextActivityAction.
        processNextActivityAction = ProcessNextActivityAction;
        cancellationAction = EvaluateActivityExecution;
        restartStaticQueueingAction = RestartStaticQueueing;
    }

    #endregion Initialization

    #region Beginning, pausing, resuming, stopping

    public override void Launch()
    {
        // A tool is created only for an employee that has not yet deboarded, has a tool and does
        // not ignore activity execution. Only janitors (broom) and service technicians (wrench)
        // get one here.
        if ((!EmployeeModel.hasDeboarded) && EmployeeModel.HasTool && (!EmployeeModel.ignoreActivityExecution))
        {
            switch (EmployeeModel.employeeType)
            {
                case Enums.EmployeeType.Janitor:
                    GenerateTool(Enums.ToolType.Broom);
                    break;
                case Enums.EmployeeType.ServiceTechnician:
                    GenerateTool(Enums.ToolType.Wrench);
                    break;
            }
        }

        // Registers the employee for selection and reports executive presence before the base
        // launch.
        Singleton<SelectionController>.Instance.AddClickableObjectToList(this);
        Singleton<AirportController>.Instance.SetExecutivePresenceStatus(EmployeeModel.employeeType, EmployeeModel); 
        base.Launch();

        // Activity determination starts only after base.Launch. Employees flagged to ignore
        // activity execution never start it.
        if (!EmployeeModel.ignoreActivityExecution)
        {
            Timing.RunCoroutine(InitiateActivityDetermination());
        }

        AssetHandler.SetAssetFloor(Floor);

        // Per-tick energy drain during work: 0.00001 for franchise staff, 0.00005 for ramp agents
        // and 0.0001 for everyone else, so franchise staff tire ten times more slowly than the
        // default.
        workEnergyReductionRate = EmployeeType == Enums.EmployeeType.FranchiseStaff ? 0.00001f : EmployeeType == Enums.EmployeeType.RampAgent ? 0.00005f : 0.0001f;
    }

    public override void Pause(bool removeFromAirport, bool disable = true)
    {
        base.Pause(removeFromAirport, disable);
        
        // Executive presence is cleared only when the pause also removes the employee from the
        // airport.
        if (removeFromAirport)
            Singleton<AirportController>.Instance.SetExecutivePresenceStatus(EmployeeModel.employeeType, null);

        // Passing false ends the current activity without recording a failure.
        // EvaluateActivityExecution does nothing if no activity was occupying the employee.
        cancellationAction(false, "paused");
    }

    public override bool Resume()
    {
        // Determination restarts and presence is restored only when the base resume succeeds.
        bool returnValue = base.Resume();
        if (returnValue)
        {
            Timing.RunCoroutine(InitiateActivityDetermination());
            Singleton<AirportController>.Instance.SetExecutivePresenceStatus(EmployeeModel.employeeType, EmployeeModel);
        }

        return returnValue;
    }

    public override void Reset()
    {
        StopAllCoroutines();

        // Clears action slots, cached job task references, dependency flags and failure scratch
        // data before the base reset, then unsubscribes from need updates using Reference.
        if (actionList != null)
            actionList.Clear();

        currentJobTask = null;
        currentJobTaskObject = null;
        availableJobTasksCount = 0;
        timeUntilJobTaskHour = 0;

        dependencyObject = null;
        nullCheckWithDependencyObject = false;
        dependencyCheckResult = false;
        if (activityRecords != null)
            activityRecords.Clear();

        PersonNeedUpdateSystem.UnSubscribeFromSystem(Reference);
        base.Reset();
    }

    #endregion Beginning, pausing, resuming, stopping

    #region Activity determination

    /// <summary>
    /// Polls until the save load completes. It waits 3 seconds while queueing, moving through a
    /// static queue or working, and a random medium wait otherwise.
    /// </summary>
    private IEnumerator<float> InitiateActivityDetermination()
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            if (EmployeeModel.isQueueing || EmployeeModel.isMovingThroughStaticQueue || EmployeeModel.isWorking)
            {
                yield return Timing.WaitForSeconds(3f);
            }
            else
            {
                yield return Timing.WaitForSeconds(Utils.RandomMediumWait);
            }
        }

        // Restores carried assets and their floor once data is loaded. Carrying starts active only
        // when the person is not paused.
        AssetHandler.StartCarryAllSerializedAssets(ReferenceID, MoveData, !PersonModel.isPaused);
        AssetHandler.SetAssetFloor(Floor);

        // An employee restored from a save with remaining descriptions resumes them without
        // regenerating the list. An empty saved list clears isOccupied so a fresh activity can be
        // chosen.
        if (EmployeeModel.spawnedFromSerializer)
        {
            if (EmployeeModel.currentActionDescriptionList.Count > 0)
            {
                InitiateActivityActionProcessing(false);
            }
            else
            {
                EmployeeModel.isOccupied = false;
                DetermineNextActivity();
            }
        }
        else
        {
            DetermineNextActivity();
        }

        // AttemptDetermineNextActivity does nothing to choose activities until this flag is set.
        activityDeterminationInitialized = true;
    }

    protected override void AttemptDetermineNextActivity()
    {
        // The Unity null comparison also catches a destroyed component. Inactive objects are
        // skipped entirely.
        if (this != null)
        {
            if (gameObject.activeInHierarchy)
            {
                // A free, initialized employee chooses a new activity at once. A busy employee at
                // the airport only perceives the world, which can raise shouldBreakActivity or set
                // shouldRun.
                if (!EmployeeModel.isOccupied && activityDeterminationInitialized)
                {
                    DetermineNextActivity();
                    return;
                }

                if (EmployeeModel.isAtAirport)
                    PercieveWorld();
            }
        }
    }

    private void DetermineNextActivity()
    {
        // PercieveWorld runs first so break and run flags reflect the current state.
        // AnalyzeRecentlyFailedActivities then expires old failures so those activities can be
        // chosen again in this pass.
        PercieveWorld();
        AnalyzeRecentlyFailedActivities();

        // Deboarding takes priority over everything while the employee has not left its arrival
        // vehicle or is on a transferring vehicle.
        if (!EmployeeModel.hasDeboarded || EmployeeModel.isOnTransferringVehicle)
        {
            EmployeeModel.currentActivity = Enums.EmployeeActivity.DeboardingTransport;
        }
        else if (EmployeeModel.isHired && EmployeeModel.isWorking)
        {
            // The terminal is updated before the demand check so that a changed assignment drops
            // the old staff room first.
            UpdateTerminalAssignment();

            // JobTaskDemandExists also sets isPerformingJobTask, and when it finds no demand it
            // may register the employee or fire franchise staff.
            if (JobTaskDemandExists())
            {
                SetCurrentJobTask();

                if (currentJobTask != null)
                {
                    // Employees with unrestricted access ignore zones and go straight to work
                    // unless Working recently failed.
                    if (EmployeeModel.permissions.unrestrictedAccess)
                    {
                        if (ActivityNotRecentlyFailed(Enums.EmployeeActivity.Working))
                        {
                            EmployeeModel.currentActivity = Enums.EmployeeActivity.Working;
                        }
                        else
                        {
                            EmployeeModel.currentActivity = GetRandomWaitActivity();
                        }
                    }
                    else
                    {
                        // A secure area number of 0 puts the task in the open zone. For example,
                        // an employee in the open zone with a task in secure area 3 passes
                        // security. Once in the secure zone, area 3 gives Working, while area 2
                        // gives LeavingSecureZone first.
                        int secureAreaNumber = currentJobTask.SecureAreaNumber;

                        if (EmployeeModel.currentGenericZoneType == Enums.GenericZoneType.OpenZone && secureAreaNumber == 0 && ActivityNotRecentlyFailed(Enums.EmployeeActivity.Working))
                        {
                            EmployeeModel.currentActivity = Enums.EmployeeActivity.Working;
                        }
                        else if (EmployeeModel.currentGenericZoneType == Enums.GenericZoneType.SecureZone && secureAreaNumber == 0 && ActivityNotRecentlyFailed(Enums.EmployeeActivity.LeavingSecureZone))
                        {
                            EmployeeModel.currentActivity = Enums.EmployeeActivity.LeavingSecureZone;
                        }
                        else if (EmployeeModel.currentGenericZoneType == Enums.GenericZoneType.OpenZone && secureAreaNumber > 0 && ActivityNotRecentlyFailed(Enums.EmployeeActivity.PassingSecurity))
                        {
                            EmployeeModel.currentActivity = Enums.EmployeeActivity.PassingSecurity;
                        }
                        else if (EmployeeModel.currentGenericZoneType == Enums.GenericZoneType.SecureZone && secureAreaNumber > 0)
                        {
                            // Being already at the job task location also counts as being in the
                            // right area.
                            if (AreaManager<ZoneArea>.GetAreaNumber(PersonModel.FloorPosition) == secureAreaNumber || EmployeeModel.isAtJobTaskLocation)
                            {
                                if (ActivityNotRecentlyFailed(Enums.EmployeeActivity.Working))
                                {
                                    EmployeeModel.currentActivity = Enums.EmployeeActivity.Working;
                                }
                                else
                                {
                                    EmployeeModel.currentActivity = Enums.EmployeeActivity.Wandering;
                                }
                            }
                            else if (ActivityNotRecentlyFailed(Enums.EmployeeActivity.LeavingSecureZone))
                            {
                                EmployeeModel.currentActivity = Enums.EmployeeActivity.LeavingSecureZone;
                            }
                            else
                            {
                                EmployeeModel.currentActivity = GetRandomWaitActivity();
                            }
                        }
                        else
                        {
                            EmployeeModel.currentActivity = GetRandomWaitActivity();
                        }
                    }
                }
                else
                {
                    EmployeeModel.currentActivity = GetRandomWaitActivity();
                }
            }
            else
            {
                // The first failed demand check after registering gives count 1 and the employee
                // stands still. The next gives count 2 and needs are considered.
                if (ShouldWaitForPotentialJobTaskDemand())
                {
                    EmployeeModel.currentActivity = Enums.EmployeeActivity.StandingStill;
                }
                else
                {
                    // Needs are tried in a fixed order: bathroom, then snack, then throwing trash.
                    // An activity that recently failed is skipped.
                    if (EmployeeModel.needs.IsInNeedOfBathroom && ActivityNotRecentlyFailed(Enums.EmployeeActivity.UsingBathroom))
                    {
                        EmployeeModel.currentActivity = Enums.EmployeeActivity.UsingBathroom;
                    }
                    else if (EmployeeModel.needs.WantsSnack && ActivityNotRecentlyFailed(Enums.EmployeeActivity.Snacking))
                    {
                        EmployeeModel.currentActivity = Enums.EmployeeActivity.Snacking;
                    }
                    else if (EmployeeModel.isCarryingTrash && ActivityNotRecentlyFailed(Enums.EmployeeActivity.ThrowingTrash))
                    {
                        EmployeeModel.currentActivity = Enums.EmployeeActivity.ThrowingTrash;
                    }
                    else
                    {
                        // Security officers head for a staff room even when GoingToStaffRoom
                        // recently failed. Other types need that activity to be free of recent
                        // failures.
                        if (!EmployeeModel.isAtStaffRoom && (EmployeeModel.employeeType == Enums.EmployeeType.SecurityOfficer || (EmployeeModel.employeeType != Enums.EmployeeType.SecurityOfficer && ActivityNotRecentlyFailed(Enums.EmployeeActivity.GoingToStaffRoom))))
                        {
                            // GetRoom fills currentRoom with a staff room for the assigned
                            // terminal. It is tested for null right after.
                            GetRoom(Enums.RoomType.StaffRoom, EmployeeModel.FloorPosition, AssignedTerminalNbr);

                            if (currentRoom != null)
                            {
                                if (!EmployeeModel.permissions.unrestrictedAccess)
                                {
                                    // Restricted staff in the secure zone first leave it when the
                                    // room is outside the secure zone or in another secure area.
                                    if (EmployeeModel.currentGenericZoneType == Enums.GenericZoneType.SecureZone && (currentRoom.genericZoneType != Enums.GenericZoneType.SecureZone || (currentRoom.genericZoneType == Enums.GenericZoneType.SecureZone && AreaManager<ZoneArea>.GetAreaNumber(FloorPosition) != currentRoom.ZoneAreaNumber)) && ActivityNotRecentlyFailed(Enums.EmployeeActivity.LeavingSecureZone))
                                    {
                                        EmployeeModel.currentActivity = Enums.EmployeeActivity.LeavingSecureZone;
                                    }
                                    else if (currentRoom.genericZoneType == Enums.GenericZoneType.SecureZone && EmployeeModel.currentGenericZoneType != Enums.GenericZoneType.SecureZone && (!EmployeeModel.permissions.unrestrictedAccess && ActivityNotRecentlyFailed(Enums.EmployeeActivity.PassingSecurity)))
                                    {
                                        EmployeeModel.currentActivity = Enums.EmployeeActivity.PassingSecurity;
                                    }
                                    else if (currentRoom.genericZoneType == EmployeeModel.currentGenericZoneType)
                                    {
                                        EmployeeModel.currentActivity = Enums.EmployeeActivity.GoingToStaffRoom;
                                    }
                                    else
                                    {
                                        EmployeeModel.currentActivity = GetRandomWaitActivity();
                                    }
                                }
                                else
                                {
                                    // Unrestricted staff prefer the staff room. They fall back to
                                    // leaving the secure zone only when not already in the open
                                    // zone.
                                    if (ActivityNotRecentlyFailed(Enums.EmployeeActivity.GoingToStaffRoom) || ActivityNotRecentlyFailed(Enums.EmployeeActivity.LeavingSecureZone))
                                    {
                                        if (ActivityNotRecentlyFailed(Enums.EmployeeActivity.GoingToStaffRoom))
                                        {
                                            EmployeeModel.currentActivity = Enums.EmployeeActivity.GoingToStaffRoom;
                                        }
                                        else if (ActivityNotRecentlyFailed(Enums.EmployeeActivity.LeavingSecureZone) && EmployeeModel.currentGenericZoneType != Enums.GenericZoneType.OpenZone)
                                        {
                                            EmployeeModel.currentActivity = Enums.EmployeeActivity.LeavingSecureZone;
                                        }
                                        else
                                        {
                                            EmployeeModel.currentActivity = GetRandomWaitActivity();
                                        }
                                    }
                                    else
                                    {
                                        EmployeeModel.currentActivity = GetRandomWaitActivity();
                                    }
                                }
                            }
                            else
                            {
                                EmployeeModel.currentActivity = GetRandomWaitActivity();
                            }
                        }
                        else if (EmployeeModel.isAtStaffRoom)
                        {
                            // In the staff room, admins do administrative work unless it recently
                            // failed. An admin on strike keeps the current activity value; if that
                            // is Empty, ActivateGenericEmployeeActivity only clears the failure
                            // list.
                            if ((EmployeeModel.employeeType == Enums.EmployeeType.Admin && ActivityNotRecentlyFailed(Enums.EmployeeActivity.PerformingAdministrativeWork)))
                            {
                                if (EmployeeModel.isOnStrike == false) 
                                    EmployeeModel.currentActivity = Enums.EmployeeActivity.PerformingAdministrativeWork;
                                
                            }
                            else
                            {
                                EmployeeModel.currentActivity = GetRandomWaitActivity();
                            }
                        }
                        else
                        {
                            EmployeeModel.currentActivity = GetRandomWaitActivity();
                        }
                    }
                }
            }
        }
        else
        {
            // Employees who are not hired or not working first leave the secure zone, then leave
            // the airport.
            if ((!EmployeeModel.isWorking) || (!EmployeeModel.isHired))
            {
                if (EmployeeModel.currentGenericZoneType == Enums.GenericZoneType.SecureZone)
                {
                    EmployeeModel.currentActivity = Enums.EmployeeActivity.LeavingSecureZone;
                }
                else if (EmployeeModel.currentGenericZoneType != Enums.GenericZoneType.SecureZone)
                {
                    EmployeeModel.currentActivity = Enums.EmployeeActivity.LeavingAirport;
                }
            }
        }

        // Starts the chosen activity. An Empty activity starts nothing.
        ActivateGenericEmployeeActivity();
    }

    private Enums.EmployeeActivity GetRandomWaitActivity()
    {
        // Path trouble changes the choice: more than 5 errors gives Wandering, and 1 to 5 gives
        // WalkingAround.
        if (pathErrorCounter > 0)
        {
            if (pathErrorCounter > 5)
            {
                return Enums.EmployeeActivity.Wandering;
            }
            return Enums.EmployeeActivity.WalkingAround;
        }
        // Assuming ChanceOccured(p) succeeds with probability p, and Resting is not blocked:
        // Resting 0.25, Wandering 0.75 × 0.15 = 0.1125, StandingStill 0.6375.
        if ((Utils.ChanceOccured(0.25f)) && ActivityNotRecentlyFailed(Enums.EmployeeActivity.Resting))
        {
            return Enums.EmployeeActivity.Resting;
        }
        if (!Utils.ChanceOccured(0.85f))
        {
            return Enums.EmployeeActivity.Wandering;
        }
        return Enums.EmployeeActivity.StandingStill;
    }

    protected void ActivateGenericEmployeeActivity()
    {
        // Choosing nothing wipes the recent failure memory, so every activity becomes available on
        // the next pass.
        if (EmployeeModel.currentActivity == Enums.EmployeeActivity.Empty)
        {
            EmployeeModel.recentlyFailedActivities.Clear();
            return;
        }

        InitiateActivityActionProcessing(true);
    }

    private void InitiateActivityActionProcessing(bool generateActivityActionList)
    {
        // isOccupied keeps AttemptDetermineNextActivity from choosing again until
        // EvaluateActivityExecution clears it.
        EmployeeModel.isOccupied = true;
        actionListIndex = 0;

        // A saved description list is kept when resuming from a save. Otherwise a new one is built
        // from currentActivity.
        if (generateActivityActionList)
        {
            GenerateActionList();
        }

        ConvertDescriptionsToActions();
        ProcessNextActivityAction(true);
    }

    public void ProcessNextActivityAction(bool isFirstIteration)
    {
        // After an action completes, its head description is removed. When none remain, the
        // activity ends as a success. For example, with descriptions [A, B, C] in slots 0 to 2,
        // finishing A leaves [B, C] and moves the index to slot 1.
        if (!isFirstIteration)
        {
            if (EmployeeModel.currentActionDescriptionList.Count > 0)
                EmployeeModel.currentActionDescriptionList.RemoveAt(0);

            if (EmployeeModel.currentActionDescriptionList.Count == 0)
            {
                cancellationAction(false, "success");
                return;
            }

            actionListIndex++;
        }

        // RestartStaticQueueing sets this flag, and the next call starts again from slot 0.
        if (actionsHasBeenReset)
        {
            actionListIndex = 0;
            actionsHasBeenReset = false;
        }

        // Before every action the activity's target object is checked again. A missing or
        // deconstructing object cancels the activity as a failure, using the check's message.
        interactionData = InteractionObjectDependencyIssueFound();

        if (interactionData.interactionDependencyIssueFound)
        {
            cancellationAction(true, interactionData.interactionDependencyIssueMessage);
            return;
        }

        if (!actionsHasBeenReset)
        {
            // A coroutine action runs through Timing, and its handle is kept in parentCoroutine so
            // the movement coroutines it starts can be tied to it. A direct action runs at once
            // and calls back itself.
            if (actionList.array[actionListIndex].coroutineAction != null)
            {
                parentCoroutine = Timing.RunCoroutine(actionList.array[actionListIndex].coroutineAction);
                return;
            }
            else if (actionList.array[actionListIndex].directAction != null)
            {
                actionList.array[actionListIndex].directAction();
                return;
            }
            else
            {
                // A slot with neither callback is skipped. The recursive call also removes its
                // description, so an unmapped description is dropped silently.
                ProcessNextActivityAction(false);
                return;
            }
        }
        else
        {
            ProcessNextActivityAction(true);
        }
    }

    protected override void InvokeProcessNextActivityAction()
    {
        // Base-class callers advance through the delegate, which always runs the
        // non-first-iteration path.
        processNextActivityAction(false);
    }

    private void EvaluateActivityExecution(bool activityUnsuccessful, string evaluationMessage)
    {
        // Only an occupied employee is evaluated, so a second cancellation for an activity that
        // has already ended does nothing.
        if (EmployeeModel.isOccupied)
        {
            shouldBreakActivity = false;

            if (activityUnsuccessful)
            {
                // A failure is recorded during job task work, or when the same activity fails
                // twice in a row. For example, a first failed Snacking only sets
                // justNowFailedActivity; a second failed Snacking records it and clears the
                // marker.
                if (EmployeeModel.isPerformingJobTask || EmployeeModel.justNowFailedActivity == EmployeeModel.currentActivity)
                {
                    // A failure counts as a path issue when a path was requested but not found,
                    // and always for LeavingSecureZone. Positions come from the latest path nodes,
                    // falling back to the current position and to the task start or final
                    // position.
                    AddActivityAsRecentlyFailed(EmployeeModel.currentActivity, (hasRequestedPath && !pathFound) || EmployeeModel.currentActivity == Enums.EmployeeActivity.LeavingSecureZone, (latestStartNode != null ? latestStartNode.worldPosition : PersonModel.FloorPosition), (latestTargetNode != null ? latestTargetNode.worldPosition : (EmployeeModel.isPerformingJobTask ? (currentJobTask != null ? currentJobTask.jobTaskLocationData.JobTaskStartLocation : PersonModel.finalPosition) : PersonModel.finalPosition)));
                    EmployeeModel.justNowFailedActivity = Enums.EmployeeActivity.Empty;
                }
                else
                {
                    EmployeeModel.justNowFailedActivity = EmployeeModel.currentActivity;
                }
            }
            else
            {
                // A success clears any problem report for this activity and clears the
                // single-failure marker when it matches.
                AttemptResolveEmployeeProblem(EmployeeModel.currentActivity);

                if (EmployeeModel.currentActivity == EmployeeModel.justNowFailedActivity)
                {
                    EmployeeModel.justNowFailedActivity = Enums.EmployeeActivity.Empty;
                }
            }

            // ResetEmployeeActivity needs the activity still set, so it runs before
            // currentActivity is cleared. isOccupied is cleared last to free the employee for the
            // next choice.
            ResetEmployeeActivity(EmployeeModel.currentActivity, activityUnsuccessful);
            EmployeeModel.currentActivity = Enums.EmployeeActivity.Empty;
            EmployeeModel.currentActionDescriptionList.Clear();
            EmployeeModel.personAnimationData.Idle();

            actionListIndex = 0;
            EmployeeModel.isOccupied = false;
        }
    }

    private void GenerateActionList()
    {
        // The previous description list is always discarded, even for an activity this switch does
        // not handle.
        EmployeeModel.currentActionDescriptionList.Clear();

        // Any activity other than wandering, standing still, resting or administrative work means
        // leaving the staff room.
        if ((EmployeeModel.currentActivity != Enums.EmployeeActivity.Wandering) && (EmployeeModel.currentActivity != Enums.EmployeeActivity.StandingStill) && (EmployeeModel.currentActivity != Enums.EmployeeActivity.Resting) && (EmployeeModel.currentActivity != Enums.EmployeeActivity.PerformingAdministrativeWork))
        {
            if (EmployeeModel.isAtStaffRoom) ResetEmployeeStaffRoom();
        }


        switch (EmployeeModel.currentActivity)
        {
            // An unhandled activity leaves the list empty. ProcessNextActivityAction then finds
            // nothing in slot 0 and ends the activity as a success.
            default:
                return;

            case Enums.EmployeeActivity.DeboardingTransport:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.DeboardingTransportationVehicle);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToTransitStructureDeboarding);

                break;

            case Enums.EmployeeActivity.GoingToStaffRoom:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToRoom);

                break;

            case Enums.EmployeeActivity.PassingSecurity:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.InitiatePassingSecurity);
                // A security checkpoint queue adds only the entry, enter and static queue steps.
                // Desk interaction steps are added only for other item types.
                GenerateQueueActionList(Enums.ItemType.SecurityCheckpoint);

                // The X-ray drop and pickup steps are added only while the employee carries an
                // asset in an unspecified container. The flag marks that the object must go
                // through security.
                if (IsCarryingAssetByContainer(Enums.DeliveryContainerType.Unspecified))
                {
                    EmployeeModel.shouldProcessObjectThroughSecurity = true;
                    EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.WaitingForXRayDropBagPointAvailability);
                    EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToXRayDropBagPoint);
                    EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.DroppingBagAtXRay);
                }

                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.WaitingForMetalDetectorAvailability);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.GoingToMetalDetectorEntryPoint);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.EnteringMetalDetector);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingThroughMetalDetector);

                if (IsCarryingAssetByContainer(Enums.DeliveryContainerType.Unspecified))
                {
                    EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToXRayBagPickUpPoint);
                    EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.PickingUpBagAtXRay);
                }
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.LeavingSecurity);

                break;

            case Enums.EmployeeActivity.Working:
                SetCurrentJobTask();
                SetCurrentJobTaskObject();

                // Working at a remote stand from elsewhere becomes a service car trip. The transit
                // structure is set to the stand's service car stop, and five steps end with
                // boarding the transfer vehicle.
                if ((currentJobTaskObject != null) && (currentJobTaskObject is StandModel) && (currentJobTaskObject as StandModel).isRemote && (!EmployeeModel.isAtJobTaskLocation))
                {
                    SetCurrentJobTaskFlight();

                    if ((currentJobTaskFlight is CommercialFlightModel) && ((currentJobTaskFlight as CommercialFlightModel).Stand != null))
                    {
                        PersonModel.currentTransitStructureReferenceID = (currentJobTaskFlight as CommercialFlightModel).Stand.connectedServiceCarStopReferenceID;

                        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToTransitStructure);
                        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.WaitingAtTransitStructure);
                        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToTransitStructureBoardingPoint);
                        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.WaitingForTransportationVehicle);
                        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.BoardingTransferVehicleAtTransitStructure);
                    }
                }
                else
                {
                    EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToJobTaskLocation);
                    // Maintenance, object cleaning, floor cleaning and patrol tasks start work on
                    // arrival. Other task types first wait for the site to be free and for the
                    // start time.
                    if ((currentJobTask.employeeJobTaskType != Enums.EmployeeJobTaskType.ObjectMaintenance) && (currentJobTask.employeeJobTaskType != Enums.EmployeeJobTaskType.ObjectCleaning) && (currentJobTask.employeeJobTaskType != Enums.EmployeeJobTaskType.FloorCleaning) && (currentJobTask.employeeJobTaskType != Enums.EmployeeJobTaskType.ConductSecurityPatrol))
                    {
                        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.WaitingForJobSiteOccupancy);
                        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.WaitingForWorkToStart);
                    }
                    EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.Working);
                    EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.FinishingWork);

                    // At a remote stand reached by service car, work ends by boarding the transfer
                    // vehicle back.
                    if ((currentJobTaskObject != null) && (currentJobTaskObject is StandModel) && (currentJobTaskObject as StandModel).isRemote && EmployeeModel.isAtJobTaskLocation)
                    {
                        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.BoardingTransferVehicleAtStand);
                    }
                }

                break;

            case Enums.EmployeeActivity.PerformingAdministrativeWork:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToInteractionItem);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.PerformingAdministrativeWork);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.LeavingRestingItem);
                break;

            case Enums.EmployeeActivity.UsingBathroom:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToRoom);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToReliefItem);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.EnteringOpenReliefItem);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.EnteringCloseReliefItem);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.InteractingWithReliefItem);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.LeavingOpenReliefItem);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.LeavingCloseReliefItem);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToInteractionItem);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.InteractingWithInteractionItem);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.LeavingBathroom);

                break;

            case Enums.EmployeeActivity.Snacking:
            case Enums.EmployeeActivity.ThrowingTrash:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToInteractionItem);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.InteractingWithInteractionItem);

                break;

            case Enums.EmployeeActivity.Resting:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToInteractionItem);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.Resting);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.LeavingRestingItem);

                break;

            case Enums.EmployeeActivity.Wandering:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.Wandering);

                break;

            case Enums.EmployeeActivity.WalkingAround:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.WalkingAround);

                break;

            case Enums.EmployeeActivity.StandingStill:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.StandingStill);

                break;

            case Enums.EmployeeActivity.LeavingSecureZone:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToSecureZoneExitEntryPoint);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingThroughSecureZoneExit);

                break;

            case Enums.EmployeeActivity.LeavingAirport:
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToTransitStructureBoardingPoint);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.WaitingForTransportationVehicle);
                EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.BoardingTransportationVehicle);
                break;
        }
    }

    private void GenerateQueueActionList(Enums.ItemType itemType)
    {
        // Every queue starts by moving to the entry point, entering, and moving through the static
        // queue.
        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingToQueueEntryPoint);
        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.EnteringQueue);
        EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.MovingThroughStaticQueue);

        if (itemType != Enums.ItemType.SecurityCheckpoint)
        {
            EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.WaitingForInteractionPoint);
            EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.InteractingWithDesk);
            EmployeeModel.currentActionDescriptionList.Add(Enums.EmployeeAction.LeavingQueue);
        }
    }

    private void ConvertDescriptionsToActions()
    {
        // Every slot is cleared first, so callbacks left from a longer earlier activity cannot
        // run.
        for (int i = 0; i < actionList.Length; i++)
        {
            actionList.array[i].coroutineAction = null;
            actionList.array[i].directAction = null;
        }

        // The list is copied, so the loop reads a fixed snapshot while the descriptions themselves
        // may change later.
        Enums.EmployeeAction[] employeeActions = EmployeeModel.currentActionDescriptionList.ToArray();
        for (int i = 0; i < employeeActions.Length; i++)
        {
            actionList.array[i].employeeAction = employeeActions[i];

            // Calling an iterator method only creates the iterator, and its body does not run
            // until Timing starts it. Each conversion therefore makes fresh coroutine objects,
            // while direct actions are stored as method references.
            switch (employeeActions[i])
            {
                case Enums.EmployeeAction.MovingToQueueEntryPoint:
                    actionList.array[i].directAction = MoveToQueueEntryPoint;
                    break;
                case Enums.EmployeeAction.EnteringQueue:
                    actionList.array[i].coroutineAction = EnterQueue();
                    break;
                case Enums.EmployeeAction.MovingThroughStaticQueue:
                    actionList.array[i].coroutineAction = MoveThroughStaticQueue();
                    break;
                case Enums.EmployeeAction.MovingThroughDynamicQueue:
                    actionList.array[i].directAction = MoveThroughDynamicQueue;
                    break;
                case Enums.EmployeeAction.WaitingForInteractionPoint:
                    actionList.array[i].coroutineAction = WaitForDeskInteractionPoint();
                    break;
                case Enums.EmployeeAction.InteractingWithDesk:
                    actionList.array[i].directAction = InteractWithDesk;
                    break;
                case Enums.EmployeeAction.LeavingQueue:
                    actionList.array[i].directAction = LeaveQueue;
                    break;
                case Enums.EmployeeAction.DeboardingTransportationVehicle:
                    actionList.array[i].directAction = DeboardTransportationVehicle;
                    break;
                case Enums.EmployeeAction.MovingToTransitStructureDeboarding:
                    actionList.array[i].directAction = MoveToTransitStructureDeboarding;
                    break;
                case Enums.EmployeeAction.InitiatePassingSecurity:
                    actionList.array[i].directAction = InitiatePassSecurity;
                    break;
                case Enums.EmployeeAction.WaitingForXRayDropBagPointAvailability:
                    actionList.array[i].coroutineAction = WaitForXRayDropBagPointAvailability();
                    break;
                case Enums.EmployeeAction.MovingToXRayDropBagPoint:
                    actionList.array[i].directAction = MoveToXRayDropBagPoint;
                    break;
                case Enums.EmployeeAction.DroppingBagAtXRay:
                    actionList.array[i].coroutineAction = DropBagAtXRay();
                    break;
                case Enums.EmployeeAction.WaitingForMetalDetectorAvailability:
                    actionList.array[i].coroutineAction = WaitForMetalDetectorAvailability();
                    break;
                case Enums.EmployeeAction.GoingToMetalDetectorEntryPoint:
                    actionList.array[i].directAction = MoveToMetalDetectorEntryPoint;
                    break;
                case Enums.EmployeeAction.EnteringMetalDetector:
                    actionList.array[i].directAction = EnterMetalDetector;
                    break;
                case Enums.EmployeeAction.MovingThroughMetalDetector:
                    actionList.array[i].directAction = MoveThroughMetalDetector;
                    break;
                case Enums.EmployeeAction.MovingToXRayBagPickUpPoint:
                    actionList.array[i].directAction = MoveToXRayBagPickUpPoint;
                    break;
                case Enums.EmployeeAction.PickingUpBagAtXRay:
                    actionList.array[i].coroutineAction = PickUpBagAtXRay();
                    break;
                case Enums.EmployeeAction.LeavingSecurity:
                    actionList.array[i].directAction = LeaveSecurity;
                    break;
                case Enums.EmployeeAction.BoardingTransferVehicleAtTransitStructure:
                    actionList.array[i].directAction = BoardTransferVehicleAtTransitStructure;
                    break;
                case Enums.EmployeeAction.MovingToJobTaskLocation:
                    actionList.array[i].directAction = MoveToJobTaskLocation;
                    break;
                case Enums.EmployeeAction.WaitingForJobSiteOccupancy:
                    actionList.array[i].coroutineAction = WaitForJobSiteOccupancy();
                    break;
                case Enums.EmployeeAction.WaitingForWorkToStart:
                    actionList.array[i].coroutineAction = WaitForWorkToStart();
                    break;
                case Enums.EmployeeAction.Working:
                    actionList.array[i].coroutineAction = Work();
                    break;
                case Enums.EmployeeAction.BoardingTransferVehicleAtStand:
                    actionList.array[i].coroutineAction = BoardTransferVehicleAtStand();
                    break;
                case Enums.EmployeeAction.FinishingWork:
                    actionList.array[i].directAction = FinishWork;
                    break;
                case Enums.EmployeeAction.PerformingAdministrativeWork:
                    actionList.array[i].coroutineAction = PerformAdministrativeWork();
                    break;
                case Enums.EmployeeAction.StandingStill:
                    actionList.array[i].directAction = StandStill;
                    break;
                case Enums.EmployeeAction.Wandering:
                    actionList.array[i].directAction = Wander;
                    break;
                case Enums.EmployeeAction.WalkingAround:
                    actionList.array[i].directAction = WalkAround;
                    break;
                case Enums.EmployeeAction.MovingToReliefItem:
                    actionList.array[i].directAction = MoveToReliefItem;
                    break;
                case Enums.EmployeeAction.EnteringOpenReliefItem:
                    actionList.array[i].directAction = EnterOpenReliefItem;
                    break;
                case Enums.EmployeeAction.EnteringCloseReliefItem:
                    actionList.array[i].directAction = EnterCloseReliefItem;
                    break;
                case Enums.EmployeeAction.InteractingWithReliefItem:
                    actionList.array[i].coroutineAction = InteractWithReliefItem();
                    break;
                case Enums.EmployeeAction.LeavingOpenReliefItem:
                    actionList.array[i].directAction = LeaveOpenReliefItem;
                    break;
                case Enums.EmployeeAction.LeavingCloseReliefItem:
                    actionList.array[i].directAction = LeaveCloseReliefItem;
                    break;
                case Enums.EmployeeAction.LeavingBathroom:
                    actionList.array[i].directAction = LeaveBathroom;
                    break;
                case Enums.EmployeeAction.Resting:
                    actionList.array[i].coroutineAction = Rest();
                    break;
                case Enums.EmployeeAction.LeavingRestingItem:
                    actionList.array[i].directAction = LeaveRestingItem;
                    break;
                case Enums.EmployeeAction.MovingToInteractionItem:
                    actionList.array[i].directAction = MoveToInteractionItem;
                    break;
                case Enums.EmployeeAction.InteractingWithInteractionItem:
                    actionList.array[i].directAction = InteractWithInteractionItem;
                    break;
                case Enums.EmployeeAction.MovingToRoom:
                    actionList.array[i].directAction = MoveToRoom;
                    break;
                case Enums.EmployeeAction.MovingToSecureZoneExitEntryPoint:
                    actionList.array[i].directAction = MoveToSecureZoneExitEntryPoint;
                    break;
                case Enums.EmployeeAction.MovingThroughSecureZoneExit:
                    actionList.array[i].directAction = MoveThroughSecureZoneExit;
                    break;
                case Enums.EmployeeAction.MovingToTransitStructure:
                    actionList.array[i].directAction = MoveToTransitStructure;
                    break;
                case Enums.EmployeeAction.WaitingAtTransitStructure:
                    actionList.array[i].coroutineAction = WaitAtTransitStructure();
                    break;
                case Enums.EmployeeAction.MovingToTransitStructureBoardingPoint:
                    actionList.array[i].directAction = MoveToTransitStructureBoardingPoint;
                    break;
                case Enums.EmployeeAction.WaitingForTransportationVehicle:
                    actionList.array[i].coroutineAction = WaitForTransportationVehicle();
                    break;
                case Enums.EmployeeAction.BoardingTransportationVehicle:
                    actionList.array[i].directAction = BoardTransportationVehicle;
                    break;
            }
        }
    }

    private InteractionDependencyValidationData InteractionObjectDependencyIssueFound()
    {
        // Starts each check with no object, null checking on, and a cleared flag and message. The
        // message set by a case stays in place even when no issue is found, and only the flag
        // decides the result.
        dependencyObject = null;
        nullCheckWithDependencyObject = true;

        interactionData.interactionDependencyIssueFound = false;
        interactionData.interactionDependencyIssueMessage = "";

        // During job task work with no cached task, the task is looked up again. A missing or
        // removal-flagged task, or a flight task whose flight is gone, ends the check at once with
        // an issue.
        if ((EmployeeModel.isPerformingJobTask) && (currentJobTask == null))
        {
            SetCurrentJobTask();

            if ((currentJobTask == null) || currentJobTask.shouldBeRemoved)
            {
                if (currentJobTask == null)
                {
                    interactionData.interactionDependencyIssueMessage = "job task is null";
                }
                else if (currentJobTask.shouldBeRemoved)
                {
                    interactionData.interactionDependencyIssueMessage = "job task shoudl be removed";
                }   

                interactionData.interactionDependencyIssueFound = true;
                return interactionData;
            }

            if (currentJobTask.isFlightJobTask)
            {
                SetCurrentJobTaskFlight();

                if (currentJobTaskFlight == null)
                {
                    interactionData.interactionDependencyIssueFound = true;
                    interactionData.interactionDependencyIssueMessage = "flight dissapeared";
                    return interactionData;
                }
            }
        }

        switch (EmployeeModel.currentActivity)
        {
            case Enums.EmployeeActivity.DeboardingTransport:
            case Enums.EmployeeActivity.LeavingAirport:
                interactionData.interactionDependencyIssueMessage = "could not find transit structure";
                // Each lookup follows the same pattern: resolve a saved reference ID when one
                // exists, otherwise search for a new target.
                if ((currentTransitStructure == null) && (!EmployeeModel.currentTransitStructureReferenceID.Equals("")))
                {
                    SetCurrentTransitStructure();
                }
                else if ((currentTransitStructure == null) && (EmployeeModel.currentTransitStructureReferenceID.Equals("")))
                {
                    // A 25% chance sets delivery sites as the structure type to ignore. The
                    // setting stays on PersonModel for later searches.
                    if (Utils.ChanceOccured(0.25f))
                    {
                        PersonModel.structureTypeToIgnore = Enums.StructureType.DeliverySite;
                    }
                    GetTransitStructure(PersonModel.structureTypeToIgnore);
                }
                // Leaving the airport from a transit structure that is not activated counts as
                // having no dependency.
                if (EmployeeModel.currentActivity == Enums.EmployeeActivity.LeavingAirport && currentTransitStructure != null && !currentTransitStructure.IsActivated)
                {
                    dependencyObject = null;
                }
                else
                {
                    dependencyObject = currentTransitStructure as PlaceableObject;
                }
                break;

            case Enums.EmployeeActivity.GoingToStaffRoom:
                interactionData.interactionDependencyIssueMessage = "could not find staff room";
                if ((currentRoom == null) && (!EmployeeModel.currentRoomReferenceID.Equals("")))
                {
                    SetCurrentRoom();
                }
                else if (((currentTransitStructure == null) && (EmployeeModel.currentRoomReferenceID.Equals(""))) || (!IsCurrentRoomStillAvailable()))
                {
                    GetRoom(Enums.RoomType.StaffRoom, EmployeeModel.FloorPosition, AssignedTerminalNbr);
                }

                // An unrestricted employee's zone type is set to the room's zone type here, before
                // the trip begins.
                if ((currentRoom != null) && EmployeeModel.permissions.unrestrictedAccess)
                    EmployeeModel.currentGenericZoneType = currentRoom.genericZoneType;

                dependencyObject = currentRoom;
                break;

            case Enums.EmployeeActivity.PassingSecurity:
                interactionData.interactionDependencyIssueMessage = "could not find a suitable security checkpoint";
                if ((currentInteractionItem == null) && (!EmployeeModel.currentInteractionItemReferenceID.Equals("")))
                {
                    // A saved reference that resolves to something other than a security
                    // checkpoint is discarded.
                    attemptedPreferredDeskType = Enums.DeskType.SecurityCheckpoint;
                    SetCurrentInteractionItem();
                    if (currentInteractionItem != null && currentInteractionItem.itemType != Enums.ItemType.SecurityCheckpoint)
                    {
                        currentInteractionItem = null;
                    }
                }
                else if ((currentInteractionItem == null) && (EmployeeModel.currentInteractionItemReferenceID.Equals("")))
                {
                    Vector3 fetchPosition = GetAttemptedPreferredDeskFetchPosition(Enums.DeskType.SecurityCheckpoint, Enums.TravelDirection.Unspecified);

                    // When the fetch position equals the employee's own position, no desk search
                    // runs and no checkpoint is chosen.
                    if (fetchPosition != FloorPosition)
                    {
                        GetPreferredDesk(Enums.DeskType.SecurityCheckpoint, fetchPosition, Enums.TravelDirection.Unspecified, false, false);
                    }
                    else
                    {
                        currentInteractionItem = null;
                    }

                    // When no checkpoint is found during a service round at a non-remote stand,
                    // the task switches to a non-vehicle transfer point at the stand's gate door.
                    // MoveToJobTaskLocation then walks there first.
                    if (currentInteractionItem == null)
                    {
                        SetCurrentJobTask();

                        if (currentJobTask != null && currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.ServiceRound && currentJobTask.jobTaskLocationData.jobTaskHasNonVehicleBasedTransferPoint == false)
                        {
                            StandModel stand = Singleton<BuildingController>.Instance.GetObjectByReferenceID<StandModel>(currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[0]);
                            if (stand != null && stand.isRemote == false)
                            {
                                currentJobTask.jobTaskLocationData.jobTaskHasNonVehicleBasedTransferPoint = true;
                                currentJobTask.jobTaskLocationData.jobTaskTransferLocation = stand.GateDoorWallD;
                            }
                        }
                    }
                }

                // A checkpoint that does not accept employees (acceptEMP false) is rejected even
                // when found.
                if (currentInteractionItem != null && (currentInteractionItem as SecurityStationController).acceptEMP == false)
                {
                    currentInteractionItem = null;
                }

                dependencyObject = currentInteractionItem;
                break;

            case Enums.EmployeeActivity.UsingBathroom:
                interactionData.interactionDependencyIssueMessage = "can't find a bathroom";
                if ((currentRoom == null) && (!EmployeeModel.currentRoomReferenceID.Equals("")))
                {
                    SetCurrentRoom();
                }
                else if (((currentRoom == null) && (EmployeeModel.currentRoomReferenceID.Equals(""))) || (!IsCurrentRoomStillAvailable()))
                {
                    GetRoom(Enums.RoomType.Bathroom, FloorPosition, AssignedTerminalNbr);
                }

                // When an item group dependency is set, the bathroom item is searched within the
                // room, nearest first, range 30. Otherwise the room itself is the dependency.
                if ((EmployeeModel.currentInteractionItemGroupDependency != Enums.InteractionItemGroup.None) && (currentRoom != null))
                {
                    if ((currentInteractionItem == null) && (!EmployeeModel.currentInteractionItemReferenceID.Equals("")))
                    {
                        SetCurrentInteractionItem();
                    }
                    else if ((currentInteractionItem == null) && (EmployeeModel.currentInteractionItemReferenceID.Equals("")))
                    {
                        GetInteractionItem(EmployeeModel.currentInteractionItemGroupDependency, Enums.PersonType.Any, Enums.DistanceType.Nearest, currentRoom, default(Vector3), 30);
                    }

                    dependencyObject = currentInteractionItem;
                }
                else
                {
                    dependencyObject = currentRoom;
                }
                break;

            case Enums.EmployeeActivity.Working:
                interactionData.interactionDependencyIssueMessage = "could not find my work object";
                // Tasks without a physical object turn the null check off, so only a missing task
                // fails here.
                if (currentJobTask == null)
                {
                    interactionData.interactionDependencyIssueMessage = "job task disappeared";

                    dependencyObject = null;
                }
                else if (currentJobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
                {
                    if (currentJobTaskObject == null)
                    {
                        SetCurrentJobTaskObject();
                    }

                    dependencyObject = currentJobTaskObject;
                }
                else
                {
                    nullCheckWithDependencyObject = false;
                }
                break;

            case Enums.EmployeeActivity.PerformingAdministrativeWork:
                interactionData.interactionDependencyIssueMessage = "could not find a work station";
                if ((currentInteractionItem == null & (!EmployeeModel.currentInteractionItemReferenceID.Equals(""))))
                {
                    SetCurrentInteractionItem();
                }
                else if ((currentInteractionItem == null & EmployeeModel.currentInteractionItemReferenceID.Equals("")))
                {
                    // Administrative work only finds a work station from inside the staff room,
                    // choosing a random work item within range 30.
                    if (EmployeeModel.isAtStaffRoom)
                    {
                        SetCurrentRoom();

                        if (currentRoom != null)
                        {
                            GetInteractionItem(Enums.InteractionItemGroup.WorkItems, Enums.PersonType.Any, Enums.DistanceType.Random, currentRoom, default(Vector3), 30);
                        }
                        else
                        {
                            currentInteractionItem = null;
                        }
                    }
                    else
                    {
                        currentInteractionItem = null;
                    }
                }

                dependencyObject = currentInteractionItem;
                break;

            case Enums.EmployeeActivity.Snacking:
            case Enums.EmployeeActivity.ThrowingTrash:
                interactionData.interactionDependencyIssueMessage = (EmployeeModel.currentActivity == Enums.EmployeeActivity.Snacking ? "can't find a vending machine" : "can't find a garbage container");
                if ((currentInteractionItem == null && (!EmployeeModel.currentInteractionItemReferenceID.Equals(""))))
                {
                    SetCurrentInteractionItem();
                }
                else if (((currentInteractionItem == null) && (EmployeeModel.currentInteractionItemReferenceID.Equals(""))))
                {
                    Enums.InteractionItemGroup interactionGroupType = (EmployeeModel.currentActivity == Enums.EmployeeActivity.Snacking ? Enums.InteractionItemGroup.FoodItems : Enums.InteractionItemGroup.TrashItems);

                    // Vending machines are searched within range 50 and garbage containers within
                    // range 25.
                    int maxRange = (EmployeeModel.currentActivity == Enums.EmployeeActivity.Snacking ? 50 : 25);

                    GetInteractionItem(interactionGroupType, Enums.PersonType.Any, Enums.DistanceType.Nearest, null, FloorPosition, maxRange);
                }

                dependencyObject = currentInteractionItem;

                break;

            case Enums.EmployeeActivity.Resting:
                interactionData.interactionDependencyIssueMessage = "could not find a seat";
                if ((currentInteractionItem == null & (!EmployeeModel.currentInteractionItemReferenceID.Equals(""))))
                {
                    SetCurrentInteractionItem();
                }
                else if ((currentInteractionItem == null & EmployeeModel.currentInteractionItemReferenceID.Equals("")))
                {
                    // Resting picks a random seat in the staff room when there is one. Otherwise
                    // it picks the nearest seat within range 200.
                    if (EmployeeModel.isAtStaffRoom)
                    {
                        SetCurrentRoom();

                        if (currentRoom != null)
                        {
                            GetInteractionItem(Enums.InteractionItemGroup.Seats, Enums.PersonType.Any, Enums.DistanceType.Random, currentRoom, default(Vector3), 30);
                        }
                        else
                        {
                            GetInteractionItem(Enums.InteractionItemGroup.Seats, Enums.PersonType.Any, Enums.DistanceType.Nearest, null, FloorPosition, 200);
                        }
                    }
                    else
                    {
                        GetInteractionItem(Enums.InteractionItemGroup.Seats, Enums.PersonType.Any, Enums.DistanceType.Nearest, null, FloorPosition, 200);
                    }
                }

                dependencyObject = currentInteractionItem;

                break;

            case Enums.EmployeeActivity.StandingStill:
                interactionData.interactionDependencyIssueMessage = "stand still";
                nullCheckWithDependencyObject = false;

                break;

            case Enums.EmployeeActivity.Wandering:
                interactionData.interactionDependencyIssueMessage = "could not move";

                // Wandering inside a saved room depends on that room. Wandering without a room
                // needs no object.
                if (!(EmployeeModel.currentRoomReferenceID.Equals("")))
                {
                    SetCurrentRoom();
                    dependencyObject = currentRoom;
                }
                else if (EmployeeModel.currentRoomReferenceID.Equals(""))
                {
                    nullCheckWithDependencyObject = false;
                }

                break;

            case Enums.EmployeeActivity.WalkingAround:
                interactionData.interactionDependencyIssueMessage = "can't walk around";

                nullCheckWithDependencyObject = false;
                break;

            case Enums.EmployeeActivity.LeavingSecureZone:
                interactionData.interactionDependencyIssueMessage = "could not find a suitable security exit";
                if ((currentSecureZoneExit == null) && (!EmployeeModel.currentSecureZoneExitReferenceID.Equals("")))
                {
                    SetCurrentSecureZoneExit();
                }
                else if ((currentSecureZoneExit == null) && (EmployeeModel.currentSecureZoneExitReferenceID.Equals("")))
                {
                    GetSecureZoneExit();
                }

                dependencyObject = currentSecureZoneExit;
                break;

            default:
                // Unhandled activities leave dependencyObject null with null checking on, so the
                // final check also reports an issue.
                interactionData.interactionDependencyIssueFound = true;
                break;
        }

        // A room that is neither activated nor operated clears the dependency for any activity
        // where currentRoom is set. This matters only while null checking is on.
        if (currentRoom != null && !currentRoom.isActivated && !currentRoom.isOperated)
        {
            interactionData.interactionDependencyIssueMessage = "room was not open";
            dependencyObject = null;
        }

        if (EmployeeModel.currentInteractionItemGroupDependency == Enums.InteractionItemGroup.Desks)
        {
            // A desk that is not operated and does not tell queuers to wait counts as unavailable.
            DeskController desk = currentInteractionItem as DeskController;
            if (desk != null && currentInteractionItem.isOperated == false && desk.queuersShouldWait == false)
            {
                interactionData.interactionDependencyIssueMessage = "desk was not available";
                dependencyObject = null;
            }
        }

        // Final verdict: with null checking on, a null or deconstructing object is an issue. With
        // it off there is never an issue.
        if (nullCheckWithDependencyObject)
        {
            if (dependencyObject == null)
            {
                interactionData.interactionDependencyIssueFound = true;
            }
            else if (dependencyObject.deconstructionInProgress)
            {
                interactionData.interactionDependencyIssueFound = true;
            }
            else
            {
                interactionData.interactionDependencyIssueFound = false;
            }
        }
        else
        {
            interactionData.interactionDependencyIssueFound = false;
        }

        return interactionData;
    }

    /// <summary>
    /// Returns true after the activity has already been cancelled, so every caller must stop its
    /// action at once. logString only labels the cancellation message.
    /// </summary>
    public bool CantProceedWithActionJobTask(bool checkShouldCancel, string logString)
    {
        if (currentJobTask == null)
        {
            SetCurrentJobTask();
        }

        if (currentJobTask == null)
        {
            cancellationAction(true, "job task disappeared (ID: " + logString + ")");
            return true;
        }

        // The should-cancel query to JobTaskController runs only when checkShouldCancel is true.
        // Losing hired status always cancels.
        if ((checkShouldCancel && Singleton<JobTaskController>.Instance.ShouldCancelJobTask(currentJobTask, currentJobTaskObject)) || (EmployeeModel.isHired == false))
        {
            cancellationAction(true, "my services were no longer required (ID: " + logString + ")");
            return true;
        }

        if (currentJobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
        {
            if (currentJobTaskObject == null)
            {
                SetCurrentJobTaskObject();
            }

            if (currentJobTaskObject == null)
            {
                cancellationAction(true, "job task object disappeared (ID: " + logString + ")");
                return true;
            }
        }

        if (currentJobTask.isFlightJobTask)
        {
            if (currentJobTaskFlight == null)
            {
                SetCurrentJobTaskFlight();
            }

            bool isRampAgentTask = EmployeeType == Enums.EmployeeType.RampAgent;
            // Ramp agents also need the flight's aircraft to exist.
            if ((currentJobTaskFlight == null) || (isRampAgentTask && currentJobTaskFlight.Aircraft == null))
            {
                cancellationAction(true, "the job task's flight disappeared (ID: " + logString + ")");
                return true;
            }

            if (EmployeeModel.employeeType == Enums.EmployeeType.RampAgent)
            {
                if (currentJobTaskFlight.isCompleted == false)
                {
                    // When all six ramp agent, unloading and loading flags are both requested and
                    // completed, a ramp agent ends the activity as a success at a non-remote
                    // stand. At a remote stand this happens only if the agent is away from the
                    // site and the task is completed.
                    if (currentJobTaskFlight.rampAgentServiceRequested &&
                        currentJobTaskFlight.rampAgentServiceCompleted &&
                        currentJobTaskFlight.cargoUnloadingRequested &&
                        currentJobTaskFlight.cargoUnloadingCompleted &&
                        currentJobTaskFlight.cargoLoadingRequested &&
                        currentJobTaskFlight.cargoLoadingCompleted)
                    {
                        if (currentJobTaskFlight.Stand != null && currentJobTaskFlight.Stand.isRemote == false)
                        {
                            cancellationAction(false, "all relevant ramp agent activities completed (ID: " + logString + ")");
                            return true;
                        }
                        else if (EmployeeModel.isAtJobTaskLocation == false && currentJobTask.isCompleted)
                        {
                            cancellationAction(false, "I did not make the service car transfer (ID: " + logString + ")");
                            return true;
                        }
                    }
                }
                else
                {
                    // A finished turnaround also ends the activity as a success.
                    cancellationAction(false, "the flight turnaround is completed (ID: " + logString + ")");
                    return true;
                }
            }
        }

        return false;
    }

    public override bool ShouldBreakForCriticalEvent()
    {
        bool shouldBreakBaseValue = base.ShouldBreakForCriticalEvent();

        int assignedTerminalNbr = AssignedTerminalNbr;
        // A terminal reassignment interrupts the current activity. White-collar staff report -1
        // and never trigger it.
        if (assignedTerminalNbr != -1 && currentTerminalNbr != assignedTerminalNbr)
        {
            shouldBreakBaseValue = true;
        }

        // A bathroom need interrupts only when bathroom use has not recently failed.
        if (shouldBreakBaseValue == false && EmployeeModel.needs.IsInNeedOfBathroom)
        {
            shouldBreakBaseValue = ActivityNotRecentlyFailed(Enums.EmployeeActivity.UsingBathroom);
        }

        return shouldBreakBaseValue;
    }

    private void PercieveWorld()
    {
        // Resting is broken by job task demand. JobTaskDemandExists also updates counters and
        // registration here.
        if (EmployeeModel.currentActivity == Enums.EmployeeActivity.Resting)
        {
            if (JobTaskDemandExists())
            {
                shouldBreakActivity = true;
            }
        }

        // An employee who is not hired or not working always breaks the current activity.
        if (!EmployeeModel.isHired || !EmployeeModel.isWorking)
        {
            shouldBreakActivity = true;
        }

        if (EmployeeModel.currentActivity == Enums.EmployeeActivity.Working)
        {
            SetCurrentJobTask();

            // Staff other than technicians and janitors run once an unstarted task's start time
            // has passed.
            if (currentJobTask != null && ((currentJobTask.isStarted == false) && (EmployeeType != Enums.EmployeeType.ServiceTechnician && EmployeeType != Enums.EmployeeType.Janitor)))
            {
                if ((currentJobTask.startTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime()).TotalMinutes <= 0)
                {
                    EmployeeModel.shouldRun = true;
                }
            }
        }
        else
        {
            // Running stops whenever the activity is not Working.
            EmployeeModel.shouldRun = false;
        }
    }

    public bool CanAssignJobTask(string jobTaskReferenceID)
    {
        // A task is accepted only while the employee is registered, unpaused, active, hired, not
        // striking and working, and only if it is not the recently failed task.
        return (hasAddedSelfToJobTaskAvailabilityList && (!EmployeeModel.isPaused) && gameObject.activeInHierarchy && EmployeeModel.isHired && (!EmployeeModel.isOnStrike) && EmployeeModel.isWorking && (!jobTaskReferenceID.Equals(recentlyFailedJobTaskReferenceID)));
    }

    public bool AttemptAssignJobTask(JobTaskModel jobTask)
    {
        if (CanAssignJobTask(jobTask.referenceID))
        {
            EmployeeModel.currentJobTaskReferenceID = jobTask.referenceID;
            // Clearing the flag lets the employee register again after this task is reset.
            hasAddedSelfToJobTaskAvailabilityList = false;

            // The current activity is cancelled only if it is breakable and the waiting window is
            // over. For example, Snacking after two demand checks is cancelled. Resting and wait
            // activities are not, but PercieveWorld breaks Resting when demand exists.
            if (IsAllowedToBreakActivityForJobTaskDemand() && (!ShouldWaitForPotentialJobTaskDemand()))
            {
                shouldCancelActivity = true;
            }

            return true;
        }

        return false;
    }

    private void AttemptAddSelfAsAvailableForJobTask()
    {
        // Registers once, and restarts the demand check count from zero.
        if (!hasAddedSelfToJobTaskAvailabilityList && EmployeeModel.isHired && EmployeeModel.isWorking)
        {
            Singleton<JobTaskController>.Instance.AddToJobTaskAgentAvailabilityList(this);
            hasAddedSelfToJobTaskAvailabilityList = true;
            timesCheckedJobTaskDemand = 0;
        }
    }

    public void RemoveSelfAsAvailableForJobTask()
    {
        // Removes this agent from JobTaskController's availability list without changing the local
        // registration flag.
        Singleton<JobTaskController>.Instance.RemoveFromJobTaskAgentAvailabilityList(this);
    }

    protected bool JobTaskDemandExists()
    {
        // Admins, and anyone not hired or not working, never have job task demand.
        if (!EmployeeModel.isHired || !EmployeeModel.isWorking || EmployeeModel.employeeType == Enums.EmployeeType.Admin)
        {
            return false;
        }

        if (!EmployeeModel.currentJobTaskReferenceID.Equals(""))
        {
            JobTaskModelEmployee jobTask = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelEmployee>(EmployeeModel.currentJobTaskReferenceID);

            if (jobTask != null)
            {
                // A task whose physical object no longer exists is reset, and the check falls
                // through to report no demand.
                if (jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject && !Singleton<BuildingController>.Instance.CheckIfObjectExists(jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[0]))
                {
                    ResetEmployeeJobTask();
                }
                else
                {
                    if (!hasAddedSelfToJobTaskAvailabilityList)
                    {
                        hasAddedSelfToJobTaskAvailabilityList = false;
                    }

                    EmployeeModel.isPerformingJobTask = true;

                    return true;
                }
            }
            else
            {
                ResetEmployeeJobTask();
            }
        }

        EmployeeModel.isPerformingJobTask = false;

        // Franchise staff without a task are fired here. Other staff are registered as available
        // instead.
        if (EmployeeModel.employeeType == Enums.EmployeeType.FranchiseStaff)
        {
            FireEmployee();
        }
        else
        {
            AttemptAddSelfAsAvailableForJobTask();
        }
        
        timesCheckedJobTaskDemand = timesCheckedJobTaskDemand + 1;

        // On the check that takes the counter from 10 to 11, the recently failed task ID is
        // cleared, so that task can be assigned again.
        recentlyFailedJobTaskCounter = recentlyFailedJobTaskCounter + 1;
        if (recentlyFailedJobTaskCounter > 10)
        {
            recentlyFailedJobTaskReferenceID = "";
            recentlyFailedJobTaskCounter = 0;
        }

        return false;
    }

    private bool ShouldWaitForPotentialJobTaskDemand()
    {
        // Admins never wait, so they go to their other activities at once.
        return ((EmployeeModel.employeeType != Enums.EmployeeType.Admin) && (timesCheckedJobTaskDemand < 2));
    }

    private void UpdateTerminalAssignment()
    {
        // White-collar staff have no terminal and skip this.
        if (AssignedTerminalNbr == -1) { return; }

        // If the assigned terminal area no longer exists, the employee is reassigned to terminal
        // 0.
        if (AreaManager<TerminalArea>.GetArea(AssignedTerminalNbr) == null)
            AssignedTerminalNbr = 0;

        int assignedTerminalNbr = AssignedTerminalNbr;
        if (currentTerminalNbr == -1)
        {
            currentTerminalNbr = assignedTerminalNbr;
        }
        // On a terminal change, the staff room is dropped unless it already belongs to the new
        // terminal.
        if (assignedTerminalNbr != currentTerminalNbr)
        {
            if (currentRoom == null || currentRoom.TerminalNumber != assignedTerminalNbr)
            {
                ResetEmployeeStaffRoom();
            }

            currentTerminalNbr = assignedTerminalNbr;
        }
    }

    private void PerformWork(bool animateWork)
    {
        // Plain work tick: energy drain and animation only, with no audio, progress bar or effect.
        SimulateWorkEffects(animateWork, Enums.AudioClip.None, false, 0, false, Color.white);
    }

    private void PerformWork(bool animateWork, Enums.AudioClip audioClip, float workProgressPercentage, Color effectColor)
    {
        // Work tick with audio, a progress bar at the given percentage and a colored effect.
        SimulateWorkEffects(animateWork, audioClip, true, workProgressPercentage, true, effectColor);
    }

    private void SimulateWorkEffects(bool animateWork, Enums.AudioClip audioClip, bool showWorkProgression, float workProgressPercentage, bool simulateEffect, Color effectColor)
    {
        // Energy drops by the rate set in Launch on every tick, with no lower bound here.
        EmployeeModel.needs.Energy = EmployeeModel.needs.Energy - workEnergyReductionRate;

        // Employees with a tool, or carrying one in a tool container, play the work animation.
        // Seated employees at a job task object instead get a 60% chance per tick to play the
        // object's audio with the computer animation.
        if (animateWork && (EmployeeModel.HasTool || IsCarryingAssetByContainer(Enums.DeliveryContainerType.Tool)))
        {
            EmployeeModel.personAnimationData.Work();
        }
        else if (animateWork && EmployeeModel.personAnimationData.IsSittingDown())
        {
            if (currentJobTaskObject as IJobTaskObject != null)
            {
                bool invokeAudio = Utils.ChanceOccured(0.6f);
                UpdateWorkingAtComputerAnimationState(invokeAudio);

                if (invokeAudio)
                {
                    (currentJobTaskObject as IJobTaskObject).InvokeJobtaskAudio();
                }
            }
        }

        if (audioClip != Enums.AudioClip.None)
        {
            Singleton<AudioController>.Instance.PlayAudio(audioClip, 0.5f, Position, 20f);
        }

        // The progress bar and effect appear only when the employee is visible on the current
        // floor, and both are created on first use.
        if (showWorkProgression && ShouldShowOnFloor(FloorManager.currentFloor))
        {
            if (progressBar == null)
            {
                EnableDisableProgressBar(true);
                progressBar.UpdatePosition();
                progressBar.Launch();
            }

            progressBar.SetProgressBarPercentage(workProgressPercentage);
        }

        if (simulateEffect && ShouldShowOnFloor(FloorManager.currentFloor))
        {
            if (interactionEffect == null)
            {
                EnableDisableInteractionEffect(true);
            }

            interactionEffect.transform.position = PersonModel.Position;
            interactionEffect.SimulateEffect(isInside, effectColor);
        }
    }

    private void BoardTransferVehicleAtTransitStructure()
    {
        // The service car is found as the transit structure's occupying vehicle. The employee
        // joins the boarding list and walks to the driver door.
        // CompleteBoardTransferVehicleAtTransitStructure continues on arrival.
        if (CantProceedWithAction(SetCurrentTransitStructure, 0f, "A25"))
        {
            return;
        }

        ServiceCarController serviceCar = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceCarController>(currentTransitStructure.OccupyingObjectReferenceID);
        if (serviceCar != null)
        {
            currentTransitStructure.AddPersonToBoardingList(ReferenceID);
            Transform boardingPoint = serviceCar.doorManager.GetBoardingPoint(Enums.VehicleDoorType.DriverDoor);
            Timing.RunCoroutine(GoToPosition(true, boardingPoint.position, default(Vector3), default(Vector3), false, false, default(CoroutineHandle), null, CompleteBoardTransferVehicleAtTransitStructure, true, currentTransitStructure.Floor));
        }
        else
        {
            cancellationAction(true, "service car left");
        }
    }

    private void CompleteBoardTransferVehicleAtTransitStructure()
    {
        // The car is looked up again on arrival, because it may have left during the walk.
        ServiceCarController serviceCar = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceCarController>(currentTransitStructure.OccupyingObjectReferenceID);
        if (serviceCar != null)
        {
            if (CantProceedWithAction(SetCurrentTransitStructure, 0f, "A26"))
            {
                return;
            }

            serviceCar.RequestBoarding(this);
        }
        else
        {
            cancellationAction(true, "my service car left");
        }
    }

    private void MoveToJobTaskLocation()
    {
        // Checks the task and asks JobTaskController whether to cancel before moving.
        if (CantProceedWithActionJobTask(true, "J1"))
        {
            return;
        }

        Speak(Enums.PersonActivity.Work, true);

        PersonModel.assetHandler.ActivateDeactivateCarriedAssets(true, PersonModel.moveData.position, PersonModel.moveData.rotation);

        // A task with a non-vehicle transfer point is walked in two legs: first to the transfer
        // location, then from there to the start location.
        bool hasTransferPoint = currentJobTask.jobTaskLocationData.jobTaskHasNonVehicleBasedTransferPoint;
        System.Action moveCompleteFunctionCall = hasTransferPoint ? CompleteMoveToJobTaskLocationWithNonVehicleBasedTransferPoint : (System.Action)CompleteMoveToJobTaskLocation;
        Timing.RunCoroutine(GoToPosition(true, hasTransferPoint ? currentJobTask.jobTaskLocationData.jobTaskTransferLocation : currentJobTask.jobTaskLocationData.jobTaskStartLocation, default(Vector3), default(Vector3), false, false, default(CoroutineHandle), null, moveCompleteFunctionCall));
    }

    private void CompleteMoveToJobTaskLocationWithNonVehicleBasedTransferPoint()
    {
        if (CantProceedWithActionFailedPath()) { return; }
        // After the transfer leg the floor is forced to 0 before walking on to the start location.
        Floor = 0;

        Timing.RunCoroutine(GoToPosition(true, currentJobTask.jobTaskLocationData.jobTaskStartLocation, default(Vector3), default(Vector3), false, false, default(CoroutineHandle), null, CompleteMoveToJobTaskLocation));
    }

    private void CompleteMoveToJobTaskLocation()
    {
        if (CantProceedWithActionFailedPath()) { return; }

        processNextActivityAction(false);
    }

    private IEnumerator<float> WaitForJobSiteOccupancy()
    {
        // In MEC, yielding float.NegativeInfinity waits one frame, so the body starts on the frame
        // after the action is launched.
        yield return float.NegativeInfinity;
        if (CantProceedWithActionJobTask(true, "J2"))
        {
            yield break;
        }

        EmployeeModel.isAtJobTaskLocation = true;

        if (currentJobTaskObject as InteractionItemModel != null)
        {
            // The interaction point matching the task start location is polled once per second
            // while it is occupied. After more than 60 polls, about a minute, the activity is
            // cancelled.
            EmployeeModel.currentInteractionPointIndex = (currentJobTaskObject as InteractionItemModel).GetInteractionPointIndexByVector(currentJobTask.jobTaskLocationData.jobTaskStartLocation);
            int maxAttemptCounter = 0;
            int distanceCheckCounter = 0;
            // distanceCheckCounter reaches 10 on every eleventh poll, and only that poll passes
            // true for the distance check; the counter then wraps to 0.
            while ((currentJobTaskObject as InteractionItemModel).IsInteractionPointOccupied(EmployeeModel.currentInteractionPointIndex, EmployeeModel.ReferenceID, distanceCheckCounter == 10, -1))
            {
                if (CantProceedWithActionJobTask(true, "J3"))
                {
                    yield break;
                }

                maxAttemptCounter++;
                distanceCheckCounter++;

                if (maxAttemptCounter > 60)
                {
                    cancellationAction(true, "could not occupy job task site");
                    yield break;
                }

                if (distanceCheckCounter > 10)
                {
                    distanceCheckCounter = 0;
                }

                yield return Timing.WaitForSeconds(1);
            }

            (currentJobTaskObject as InteractionItemModel).OccupyInteractionPoint(EmployeeModel.currentInteractionPointIndex, ReferenceID);
        }

        if (CantProceedWithActionJobTask(true, "J3.5"))
        {
            yield break;
        }

        // The final positioning coroutine receives parentCoroutine. The one-frame yield follows
        // before the next action is requested.
        Timing.RunCoroutine(GoToPosition(false, currentJobTask.jobTaskLocationData.jobTaskStartLocation, default(Vector3), currentJobTask.jobTaskLocationData.jobTaskStartRotation, true, false, parentCoroutine, null, null, false, 0));
        yield return float.NegativeInfinity;

        processNextActivityAction(false);
    }

    private IEnumerator<float> WaitForWorkToStart()
    {
        yield return float.NegativeInfinity;
        if (CantProceedWithActionJobTask(true, "J5"))
        {
            yield break;
        }

        // Marks the task as started, which stops PercieveWorld from setting shouldRun.
        currentJobTask.isStarted = true;

        if (currentJobTaskObject as DeskController != null)
        {
            // Check-in, passport and information desks, and larger security stations, are worked
            // seated.
            if ((currentJobTaskObject as DeskController).itemType == Enums.ItemType.CheckInDesk || (currentJobTaskObject as DeskController).itemType == Enums.ItemType.InformationDesk || (currentJobTaskObject as DeskController).itemType == Enums.ItemType.PassportDesk || ((currentJobTaskObject as DeskController).objectSize != Enums.ThreeStepScale.Small && currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.SecurityStationOperation))
            {
                PersonModel.personAnimationData.SitDown();
            }
        }

        // Waits in one-second steps until the start time. The time-based break checks are skipped
        // (false), so only completion, the object, hiring and strike can end the wait early.
        System.TimeSpan timeUntilStart = currentJobTask.startTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        int jobTaskPositionReoccupyAttemptCounter = 0;

        while (timeUntilStart.TotalMinutes > 0)
        {
            if (CantProceedWithActionJobTask(true, "J6"))
            {
                yield break;
            }

            if (ShouldBreakWorkProcedure(false))
            {
                cancellationAction(true, "work cancelled before start");
                yield break;
            }

            timeUntilStart = currentJobTask.startTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();

            // The interaction point is occupied again on every sixth loop, roughly every six
            // seconds, after five waits without it.
            if (jobTaskPositionReoccupyAttemptCounter == 5)
            {
                (currentJobTaskObject as InteractionItemModel).OccupyInteractionPoint(EmployeeModel.currentInteractionPointIndex, ReferenceID);
                jobTaskPositionReoccupyAttemptCounter = 0;
            }
            else
            {
                jobTaskPositionReoccupyAttemptCounter++;
            }

            yield return Timing.WaitForSeconds(1);
        }

        processNextActivityAction(false);
    }

    private IEnumerator<float> Work()
    {
        yield return float.NegativeInfinity;
        System.TimeSpan timeUntilStart;
        if (CantProceedWithActionJobTask(true, "J7"))
        {
            yield break;
        }

        // Types other than maintenance and cleaning that have a physical object must activate it
        // first. A refusal cancels the activity.
        if (currentJobTask.employeeJobTaskType != Enums.EmployeeJobTaskType.ObjectMaintenance && currentJobTask.employeeJobTaskType != Enums.EmployeeJobTaskType.ObjectCleaning && currentJobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
        {
            if (currentJobTaskObject as IJobTaskObject != null)
            {
                if (!(currentJobTaskObject as IJobTaskObject).ActivateDeactivateJobTaskObject(this, true))
                {
                    cancellationAction(true, "job task object not activatable");
                    yield break;
                }
            }
        }

        if (currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.ObjectMaintenance)
        {
            if (CantProceedWithActionJobTask(true, "J9"))
            {
                yield break;
            }

            // The employee turns to face the object, checking once per frame until the turn
            // completes, before repairs begin.
            Vector3 targetAngle = Utils.GetAngleFromPositions(currentJobTaskObject.Position, PersonModel.Position);
            while (!CompleteRotation(targetAngle))
            {
                yield return float.NegativeInfinity;
            }

            while (true)
            {
                // Repairs once per second by ProductivityEnergy until the condition reaches about
                // 1, a strike starts, or the task can no longer proceed.
                if (CantProceedWithActionJobTask(true, "J10") || Mathf.Approximately(currentJobTaskObject.Condition, 1f) || IsOnStrike())
                {
                    EnableDisableProgressBar(false, true);
                    EnableDisableInteractionEffect(false);

                    // An intact object is reactivated if it should be, and any active incident for
                    // its item type gets credit. PowerSurge incidents pass no room.
                    if (currentJobTaskObject != null && !currentJobTaskObject.isBroken)
                    {
                        if (currentJobTaskObject.shouldBeActivated)
                        {
                            currentJobTaskObject.ToggleActivation(true);
                        }

                        if (currentJobTaskObject as PlaceableItem != null)
                        {
                            Enums.IncidentType incidentType = Singleton<IncidentController>.Instance.GetActiveIncidentTypeByItemType((currentJobTaskObject as PlaceableItem).itemType);
                            if ((incidentType != Enums.IncidentType.Unspecified))
                            {
                                Singleton<IncidentController>.Instance.TryIncreaseIncidentCompletion(incidentType == Enums.IncidentType.PowerSurge ? null : (currentJobTaskObject as PlaceableItem).ParentRoom, incidentType);
                            }
                        }                       
                    }

                    processNextActivityAction(false);
                    yield break;
                }

                currentJobTaskObject.RepairObject(ProductivityEnergy);
                PerformWork(true, Enums.AudioClip.None, currentJobTaskObject.GetConditionPercentage(), Utils.RandomItemInCollection<Color>(SingletonNonDestroy<DataPlaceholderColors>.Instance.dustFilthTileColors));

                yield return Timing.WaitForSeconds(1);
            }
        }
        else if (currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.ObjectCleaning || currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.FloorCleaning)
        {
            if (CantProceedWithActionJobTask(true, "J12"))
            {
                yield break;
            }

            if (currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.ObjectCleaning)
            {
                Vector3 targetAngle = Utils.GetAngleFromPositions(currentJobTaskObject.Position, PersonModel.Position);
                while (!CompleteRotation(targetAngle))
                {
                    yield return float.NegativeInfinity;
                }
            }

            // Floor cleaning cleans the node at the start location once and exits after a single
            // pass. Object cleaning repeats every second until cleanliness is exactly 1 or a
            // strike starts.
            do
            {
                if (CantProceedWithActionJobTask(true, "J13"))
                {
                    yield break;
                }

                if (currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.ObjectCleaning)
                {
                    currentJobTaskObject.CleanObject(ProductivityEnergy);
                    PerformWork(true, Enums.AudioClip.None, currentJobTaskObject.GetCleanlinessPercentage(), Utils.RandomItemInCollection<Color>(SingletonNonDestroy<DataPlaceholderColors>.Instance.waterFilthTileColors));
                }
                else if (currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.FloorCleaning)
                {
                    GridManager.GetPersonNodeFromPosition(currentJobTask.jobTaskLocationData.jobTaskStartLocation).Clean();
                    PerformWork(true, Enums.AudioClip.None, 1f, Utils.RandomItemInCollection<Color>(SingletonNonDestroy<DataPlaceholderColors>.Instance.waterFilthTileColors));
                }

                yield return Timing.WaitForSeconds(1);

                if (CantProceedWithActionJobTask(true, "J14"))
                {
                    yield break;
                }
            }
            while (!((currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.FloorCleaning) || (currentJobTaskObject.Cleanliness == 1f || IsOnStrike())));

            EnableDisableProgressBar(false, true);
            EnableDisableInteractionEffect(false);

            processNextActivityAction(false);
        }
        else if (currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.ConductSecurityPatrol)
        {
            int routeLength = currentJobTask.jobTaskLocationData.jobTaskPositions.Length;

            // The patrol resumes at the saved route index, raised from -1 to 0, so a restored
            // patrol continues where it stopped.
            EmployeeModel.currentInteractionPointIndex = Utils.ClampMin(EmployeeModel.currentInteractionPointIndex, 0);

            // A custom walking speed between 1 and 1.5 is set for the patrol.
            MoveData.SetSpeed(Utils.RandomRangeF(1f, 1.5f), true);
            customSpeedSet = true;

            while (true)
            {
                if (EmployeeModel.currentInteractionPointIndex >= routeLength)
                {
                    break;
                }

                if (CantProceedWithActionJobTask(true, "PR1"))
                {
                    yield break;
                }

                Vector3 routePosition = currentJobTask.jobTaskLocationData.jobTaskPositions[EmployeeModel.currentInteractionPointIndex];

                // Each route point is walked in turn. A failed path cancels the activity, and half
                // the time the employee pauses 0.5 to 2.5 seconds.
                Timing.RunCoroutine(GoToPosition(true, routePosition, default(Vector3), default(Vector3), false, false, parentCoroutine, null, null, true, (int)routePosition.z, true));
                yield return float.NegativeInfinity;

                if (CantProceedWithActionFailedPath())
                {
                    cancellationAction(true, "path issue " + EmployeeModel.currentInteractionPointIndex);
                    yield break;
                }

                if (Utils.ChanceOccured(0.5f))
                {
                    yield return Timing.WaitForSeconds(Utils.RandomRangeF(0.5f, 2.5f));
                }

                EmployeeModel.currentInteractionPointIndex = EmployeeModel.currentInteractionPointIndex + 1;
            }

            processNextActivityAction(false);
        }
        else if (currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.ServiceRound)
        {
            if (CantProceedWithActionJobTask(true, "J15"))
            {
                yield break;
            }

            // Tools are put away before the round begins.
            SetCurrentJobTaskFlight();
            StopCarryingAssetByContainerType(Enums.DeliveryContainerType.Tool, true);

            StandModel currentStand = currentJobTaskObject as StandModel;
            AircraftController currentAircraft = currentJobTaskFlight.Aircraft;

            // Waits once per second for the turnaround to start. If the flight's turnaround
            // service finishes first, carried items are dropped and the action ends.
            while (!currentStand.TurnaroundInProgress)
            {
                if (CantProceedWithActionJobTask(true, "J16"))
                {
                    yield break;
                }

                if (currentJobTaskFlight.TurnaroundServiceComplete)
                {
                    StopCarryingAssetByContainerType(Enums.DeliveryContainerType.Unspecified, true);
                    processNextActivityAction(false);
                    yield break;
                }

                yield return Timing.WaitForSeconds(1);
            }

            while (true)
            {
                if (CantProceedWithActionJobTask(true, "J17"))
                {
                    AssetHandler.ClearAllCarriedAssets();
                    yield break;
                }

                // When carrying checked-in assets, the employee walks to the stand's transfer
                // position, or stays in place when there is none, and hands each asset over. For
                // example, a ProductivityEnergy of 0.3 gives a 0.25-second wait per asset, and 0.5
                // or more hits the 0.1 floor.
                if ((currentAircraft.HasUnknownIssue == false) && AssetHandler.IsCarryingCheckedInAsset())
                {
                    isPerformingSubJobTask = true;
                    Transform transferPosition = currentStand.GetTransferPosition(true);

                    Vector3 finalTransferPosition;
                    Quaternion finalTransferRotation;
                    if (transferPosition == null)
                    {
                        finalTransferPosition = PersonModel.FloorPosition;
                        finalTransferRotation = PersonModel.Rotation;
                    }
                    else
                    {
                        finalTransferPosition = transferPosition.position;
                        finalTransferRotation = transferPosition.rotation;
                    }

                    Timing.RunCoroutine(GoToPosition(false, finalTransferPosition, default(Vector3), finalTransferRotation.eulerAngles, false, false, parentCoroutine, null, null, true, 0));
                    yield return float.NegativeInfinity;

                    if (CantProceedWithActionJobTask(true, "J18"))
                    {
                        AssetHandler.ClearAllCarriedAssets();
                        yield break;
                    }

                    while (AssetHandler.CarriedAssetsCount > 0)
                    {
                        if (CantProceedWithActionJobTask(true, "J19"))
                        {
                            AssetHandler.ClearAllCarriedAssets();
                            yield break;
                        }

                        TransportableAssetController asset = PersonModel.assetHandler.GetCarriedAssetByContainer<TransportableAssetController>(Enums.DeliveryContainerType.Unspecified);
                        if (asset != null)
                        {
                            PersonModel.assetHandler.PutDownAsset(asset, true, false, FloorPosition);

                            currentStand.TransferCargo(asset);
                            PerformWork(false);
                            yield return Timing.WaitForSeconds(Utils.ClampMin(0.55f - ProductivityEnergy, 0.1f));
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else if ((currentAircraft.HasUnknownIssue == false) && currentStand.CanTransferCargo())
                {
                    isPerformingSubJobTask = true;
                    StopCarryingAssetByContainerType(Enums.DeliveryContainerType.Tool, true);

                    Transform transferPosition = currentStand.GetTransferPosition(false);

                    Vector3 finalTransferPosition;
                    Quaternion finalTransferRotation;
                    if (transferPosition == null)
                    {
                        finalTransferPosition = PersonModel.FloorPosition;
                        finalTransferRotation = PersonModel.Rotation;
                    }
                    else
                    {
                        finalTransferPosition = transferPosition.position;
                        finalTransferRotation = transferPosition.rotation;
                    }

                    Timing.RunCoroutine(GoToPosition(false, finalTransferPosition, default(Vector3), finalTransferRotation.eulerAngles, true, false, parentCoroutine, null, null, true, 0));
                    yield return float.NegativeInfinity;

                    if (CantProceedWithActionJobTask(true, "J20"))
                    {
                        AssetHandler.ClearAllCarriedAssets();
                        yield break;
                    }

                    // Picks up cargo until two assets are carried or no more can be carried.
                    while (AssetHandler.CanCarryAsset() && AssetHandler.CarriedAssetsCount < 2)
                    {
                        if (CantProceedWithActionJobTask(true, "J21"))
                        {
                            AssetHandler.ClearAllCarriedAssets();
                            yield break;
                        }

                        List<Enums.AssetCarryType> carryPositions = AssetHandler.GetPossibleCarryingPositions();
                        AssetController asset = currentStand.GetCargoToTransfer(carryPositions, false);

                        // For arrivals with nothing ready, the employee waits 2 seconds and tries
                        // again, then waits 2 more and tries a final time with the true flag.
                        if (currentStand.currentTransitDirection == Enums.TravelDirection.Arrival && asset == null)
                        {
                            yield return Timing.WaitForSeconds(2);
                            asset = currentStand.GetCargoToTransfer(carryPositions, false);

                            if (asset == null)
                            {
                                yield return Timing.WaitForSeconds(2);
                                asset = currentStand.GetCargoToTransfer(carryPositions, true);
                            }
                        }

                        if (asset != null)
                        {
                            // The fee call's second argument is true when the whole-second game
                            // time is divisible by 5.
                            Singleton<EconomyController>.Instance.CollectBaggageHandlingFee(asset, ((int)Time.time) % 5 == 0);

                            AssetHandler.StartCarryAsset(asset, ReferenceID, Floor);
                            PerformWork(false);
                        }
                        else
                        {
                            // With nothing to pick up, the employee waits 5 seconds. The stand's
                            // cargo transfer is completed once hands are empty, no cargo remains
                            // and deboarding is done.
                            yield return Timing.WaitForSeconds(5);

                            if ((AssetHandler.CarriedAssetsCount == 0) && (currentStand.RemainingCargoCount(carryPositions) == 0) && (currentJobTaskFlight.deboardingCompleted))
                            {
                                currentStand.CompleteCargoTransfer();
                            }
                            
                            break;
                        }

                        yield return Timing.WaitForSeconds(1);
                    }
                }
                else
                {
                    isPerformingSubJobTask = false;

                    // Without cargo work, the employee services the aircraft from a random service
                    // point. No free point, or a lost flight, ends the action.
                    currentInteractionPoint = currentStand.GetRandomAvailableEmployeeServicePoint();
                    if (currentInteractionPoint == null || currentJobTaskFlight == null)
                    {
                        AssetHandler.ClearAllCarriedAssets();
                        processNextActivityAction(false);
                        yield break;
                    }
                    else
                    {
                        Timing.RunCoroutine(GoToPosition(true, Utils.RoundVectorToInt(currentInteractionPoint.position), default(Vector3), currentInteractionPoint.eulerAngles, true, false, parentCoroutine, null, null, true, 0));
                        yield return float.NegativeInfinity;

                        if (CantProceedWithActionJobTask(true, "J22"))
                        {
                            AssetHandler.ClearAllCarriedAssets();
                            yield break;
                        }

                        currentStand.ServiceAircraft(ProductivityEnergy);
                        PerformWork(true);

                        yield return Timing.WaitForSeconds(3);

                        // An aircraft with an unknown issue gets a departure cancellation attempt
                        // after each 3-second service.
                        if (currentAircraft.HasUnknownIssue)
                        {
                            currentJobTaskFlight.TryCancelDeparture();
                        }

                        if (CantProceedWithActionJobTask(true, "J23"))
                        {
                            AssetHandler.ClearAllCarriedAssets();
                            processNextActivityAction(false);
                            yield break;
                        }

                        timeUntilStart = currentJobTask.completionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();
                        // Servicing ends when unloading, loading and ramp service are all
                        // complete, or at a non-remote stand when a strike starts.
                        if ((currentJobTaskFlight as CommercialFlightModel).cargoUnloadingFromAircraftCompleted && (currentJobTaskFlight as CommercialFlightModel).cargoLoadingToAircraftCompleted && (currentJobTaskFlight as CommercialFlightModel).rampAgentServiceCompleted || (!currentStand.isRemote && (IsOnStrike())))
                        {
                            AssetHandler.ClearAllCarriedAssets();
                            processNextActivityAction(false);
                            yield break;
                        }
                    }
                }

                yield return Timing.WaitForSeconds(Utils.RandomVeryShortWait);
            }
        }
        else if (currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.BaggageBayLoading || currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.BaggageBayUnloading)
        {
            if (CantProceedWithActionJobTask(true, "J25"))
            {
                yield break;
            }

            bool isInIdlePosition = false;
            StopCarryingAssetByContainerType(Enums.DeliveryContainerType.Tool, true);

            while (true)
            {
                if (CantProceedWithActionJobTask(true, "J26"))
                {
                    yield break;
                }

                // Carried bags go to the bay's transfer position. For arrivals the employee stands
                // one node behind it.
                if (AssetHandler.CarriedAssetsCount > 0)
                {
                    Transform transferPosition = (currentJobTaskObject as CargoBayController).GetTransferPosition(currentJobTask.flightJobTaskDirection, true);

                    if (transferPosition != null)
                    {
                        switch (currentJobTask.flightJobTaskDirection)
                        {
                            case Enums.TravelDirection.Arrival:
                                Timing.RunCoroutine(GoToPosition(false, SingletonNonDestroy<GridController>.Instance.GetNearestNodePositionInDirection(transferPosition.position, transferPosition.rotation.eulerAngles, Enums.DirectionNonCompass.Back, 1, currentJobTaskObject.Floor), default(Vector3), transferPosition.eulerAngles, true, false, parentCoroutine, null, null, true, currentJobTaskObject.Floor));
                                yield return float.NegativeInfinity;
                                break;
                            case Enums.TravelDirection.Departure:
                                Timing.RunCoroutine(GoToPosition(false, transferPosition.position, default(Vector3), transferPosition.eulerAngles, true, false, parentCoroutine, null, null, true, currentJobTaskObject.Floor));
                                yield return float.NegativeInfinity;
                                break;
                        }

                        isInIdlePosition = false;

                        if (CantProceedWithActionJobTask(true, "J27"))
                        {
                            yield break;
                        }

                        while (AssetHandler.CarriedAssetsCount > 0)
                        {
                            if (CantProceedWithActionJobTask(true, "J28"))
                            {
                                yield break;
                            }

                            BagController bag = PersonModel.assetHandler.GetCarriedAssetByContainer<BagController>(Enums.DeliveryContainerType.Unspecified);

                            if (bag != null)
                            {
                                AssetHandler.PutDownAsset(bag, true, false, FloorPosition);

                                if (currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Arrival)
                                {
                                    (currentJobTaskObject as CargoBayController).UnloadCargo(bag, Position - (Rotation * Vector3.left));
                                    PerformWork(false);
                                }
                                else if (currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Departure)
                                {
                                    (currentJobTaskObject as CargoBayController).LoadCargo(bag);
                                    PerformWork(false);
                                }

                                // Each bag takes a random medium wait minus ProductivityEnergy,
                                // never less than 0.1 seconds.
                                yield return Timing.WaitForSeconds(Utils.ClampMin(Utils.RandomMediumWait - ProductivityEnergy, 0.1f));
                            }
                            else
                            {
                                PersonModel.assetHandler.VerifyCarriedAssets();
                                break;
                            }
                        }
                    }
                }
                else if ((currentJobTaskObject as CargoBayController).CanTransferCargo(currentJobTask.flightJobTaskDirection))
                {
                    Transform transferPosition = (currentJobTaskObject as CargoBayController).GetTransferPosition(currentJobTask.flightJobTaskDirection, false);

                    Vector3 finalTransferPosition;
                    Quaternion finalTransferRotation;
                    if (transferPosition == null)
                    {
                        finalTransferPosition = PersonModel.Position;
                        finalTransferRotation = PersonModel.Rotation;
                    }
                    else
                    {
                        finalTransferPosition = transferPosition.position;
                        finalTransferRotation = transferPosition.rotation;
                    }

                    Timing.RunCoroutine(GoToPosition(false, SingletonNonDestroy<GridController>.Instance.GetNearestNodePositionInDirection(finalTransferPosition, finalTransferRotation.eulerAngles, Enums.DirectionNonCompass.Back, 1, currentJobTaskObject.Floor), default(Vector3), finalTransferRotation.eulerAngles, true, false, parentCoroutine, null, null, true, currentJobTaskObject.Floor));
                    yield return float.NegativeInfinity;

                    if (CantProceedWithActionJobTask(true, "J29"))
                    {
                        yield break;
                    }

                    if ((currentJobTaskObject as CargoBayController).CanTransferCargo(currentJobTask.flightJobTaskDirection))
                    {
                        // Picks up to two bags per trip. Finding none with empty hands completes
                        // the bay's current transfer for this direction.
                        while (AssetHandler.CanCarryAsset() && AssetHandler.CarriedAssetsCount < 2)
                        {
                            if (CantProceedWithActionJobTask(true, "J30"))
                            {
                                yield break;
                            }

                            TransportableAssetController asset = (currentJobTaskObject as CargoBayController).GetCargoToTransfer(currentJobTask.flightJobTaskDirection, PersonModel.Position, AssetHandler.GetPossibleCarryingPositions());

                            if (asset != null)
                            {
                                PersonModel.assetHandler.StartCarryAsset(asset, ReferenceID, Enums.AssetCarryType.AnyHand, Floor);

                                PersonModel.assetHandler.CarryAsset(Position, Rotation);
                                PerformWork(false);
                            }
                            else
                            {
                                if (AssetHandler.CarriedAssetsCount == 0)
                                {
                                    (currentJobTaskObject as CargoBayController).CompleteCurrentCargoTransfer(currentJobTask.flightJobTaskDirection);
                                }

                                break;
                            }

                            yield return Timing.WaitForSeconds(Utils.ClampMin(0.55f - ProductivityEnergy, 0.1f));
                        }
                    }
                }
                else
                {
                    if (CantProceedWithActionJobTask(true, "J31"))
                    {
                        yield break;
                    }

                    // With nothing to move, the employee walks back to the start location once and
                    // then idles in one-second steps.
                    if (!isInIdlePosition)
                    {
                        Timing.RunCoroutine(GoToPosition(true, currentJobTask.jobTaskLocationData.jobTaskStartLocation, default(Vector3), currentJobTask.jobTaskLocationData.jobTaskStartRotation, true, false, parentCoroutine, null, null, false, 0));
                        yield return float.NegativeInfinity;

                        isInIdlePosition = true;
                    }
                    else
                    {
                        yield return Timing.WaitForSeconds(1f);
                    }

                    if (currentJobTask != null)
                    {
                        timeUntilStart = currentJobTask.completionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();

                        // Bay work ends when the completion time has passed, the task is
                        // completed, a strike starts, or the task is gone.
                        if ((timeUntilStart.TotalMinutes <= 0 || currentJobTask.isCompleted || IsOnStrike()))
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                yield return float.NegativeInfinity;
            }

            StopCarryingAssetByContainerType(Enums.DeliveryContainerType.Unspecified, true);
            processNextActivityAction(false);
        }
        else
        {
            (currentJobTaskObject as InteractionItemModel)?.OccupyInteractionPoint(EmployeeModel.currentInteractionPointIndex, ReferenceID);
            Floor = currentJobTaskObject.Floor;

            DeskController currentJobTaskObjectDesk = currentJobTaskObject as DeskController;
            // A second reference ID names the task's room. The generic loop uses it for franchise
            // checks and idle walks.
            currentJobTaskObjectRoom = currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs.Length > 1 ? Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableRoom>(currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[1]) : null;

            bool isInIdlePosition = false;

            if (currentJobTaskObjectDesk != null)
            {
                // Seated desk work snaps the position onto the interaction point and starts the
                // computer animation and audio. Cafe, shop and cooking counters are worked
                // standing at the start location.
                if (currentJobTaskObjectDesk.itemType == Enums.ItemType.CheckInDesk || currentJobTaskObjectDesk.itemType == Enums.ItemType.InformationDesk || currentJobTaskObjectDesk.itemType == Enums.ItemType.PassportDesk || (currentJobTaskObjectDesk.objectSize != Enums.ThreeStepScale.Small && currentJobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.SecurityStationOperation))
                {
                    Position = currentJobTaskObjectDesk.GetInteractionPointByIndex(EmployeeModel.currentInteractionPointIndex).position;
                    SetWorkingAtComputerAnimationState();
                    currentJobTaskObjectDesk.InvokeJobtaskAudio();
                }
                else if (currentJobTaskObjectDesk.itemType == Enums.ItemType.CafeCounter || currentJobTaskObjectDesk.itemType == Enums.ItemType.ShopCounter)
                {
                    isInIdlePosition = true;
                }
                else if (currentJobTaskObjectDesk.itemType == Enums.ItemType.CookingStation)
                {
                    isInIdlePosition = true;
                }
            }

            if (isInIdlePosition)
            {
                Vector3 jobStartPosition = currentJobTask.jobTaskLocationData.jobTaskStartLocation;

                if (FloorPosition != jobStartPosition)
                {
                    Timing.RunCoroutine(GoToPosition(true, jobStartPosition, jobStartPosition, currentJobTask.jobTaskLocationData.jobTaskStartRotation, true, false, parentCoroutine, null, null, false, 0));
                    yield return float.NegativeInfinity;

                    (currentJobTaskObject as InteractionItemModel)?.OccupyInteractionPoint(EmployeeModel.currentInteractionPointIndex, ReferenceID);
                }
            }

            while (true)
            {
                // The should-cancel query is skipped here (false). ShouldBreakWorkProcedure
                // decides when generic work stops.
                if (CantProceedWithActionJobTask(false, "J8"))
                {
                    yield break;
                }

                PerformWork(true);

                if (ShouldBreakWorkProcedure())
                {
                    break;
                }

                yield return Timing.WaitForSeconds(1);

                if (isInIdlePosition)
                {
                    // At a standing counter with no queuers, a 0.5% chance per second, about once
                    // every 200 seconds, sends the employee to a random spot in the room and back.
                    // The interaction point is released for the trip and taken again on return.
                    if (Utils.ChanceOccured(0.005f))
                    {
                        if (currentJobTaskObjectDesk.GetCurrentQueuerCount() == 0)
                        {
                            (currentJobTaskObject as InteractionItemModel)?.SafeUnoccupyInteractionPoint(EmployeeModel.currentInteractionPointIndex, ReferenceID);

                            Timing.RunCoroutine(GoToPosition(true, GetWorkProcedurePosition(currentJobTaskObjectRoom), default(Vector3), default(Vector3), false, false, parentCoroutine, null, null, false, 0));
                            yield return float.NegativeInfinity;
                            yield return Timing.WaitForSeconds(1);

                            Vector3 jobStartPosition = currentJobTask.jobTaskLocationData.jobTaskStartLocation;
                            Timing.RunCoroutine(GoToPosition(true, jobStartPosition, jobStartPosition, currentJobTask.jobTaskLocationData.jobTaskStartRotation, true, false, parentCoroutine, null, null, false, 0));
                            yield return float.NegativeInfinity;

                            (currentJobTaskObject as InteractionItemModel)?.OccupyInteractionPoint(EmployeeModel.currentInteractionPointIndex, ReferenceID);
                        }
                    }
                }
            }

            processNextActivityAction(false);
        }
    }

    private bool ShouldBreakWorkProcedure(bool timeCheck = true)
    {
        if (timeCheck)
        {
            // Continuous tasks end when their completion time passes. Only the default time check
            // tests this.
            if ((currentJobTask.completionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime()).TotalMinutes <= 0f && currentJobTask.occuranceType == Enums.JobTaskOccuranceType.Continuous)
            {
                return true;
            }
        }

        if (currentJobTask.isCompleted)
        {
            return true;
        }

        bool hasFailedWork = false;

        // Tasks other than franchise staffing fail when their object is inactive or marked for
        // demolition.
        if (currentJobTask.employeeJobTaskType != Enums.EmployeeJobTaskType.FranchiseStaffing)
        {
            if (!((currentJobTaskObject as IJobTaskObject).JobTaskObjectActive) || (currentJobTaskObject.isMarkedForDemolish))
            {
                hasFailedWork = true;
            }
        }

        if (timeCheck)
        {
            // Franchise staff also fail without a room, without a business in it, or outside
            // pre-business working hours. This is tested only with the time check.
            if (EmployeeModel.employeeType == Enums.EmployeeType.FranchiseStaff)
            {
                if (currentJobTaskObjectRoom == null || currentJobTaskObjectRoom.CurrentBusiness == null || AirportController.isPreBusinessWorkingHours == false)
                {
                    hasFailedWork = true;
                }
            }
        }

        if (!EmployeeModel.isHired)
        {
            hasFailedWork = true;
        }

        if (IsOnStrike())
        {
            hasFailedWork = true;
        }

        // Any failure marks the task as completed, which ResetEmployeeActivity then treats as
        // finished work.
        if (hasFailedWork)
        {
            currentJobTask.isCompleted = true;
        }

        return hasFailedWork;
    }

    private bool IsOnStrike()
    {
        // Besides answering, this records the strike on jobTaskFailedByStrike, which changes how
        // ResetEmployeeActivity handles the task.
        if (EmployeeModel.isOnStrike)
        {
            jobTaskFailedByStrike = true;
            return true;
        }

        return false;
    }

    private Vector3 GetWorkProcedurePosition(PlaceableRoom currentJobTaskObjectRoom)
    {
        // A random walkable spot in the task room. Without a room the employee stays where it
        // stands.
        if (currentJobTaskObjectRoom != null)
        {
            return currentJobTaskObjectRoom.GetRandomWalkableRoomPosition(EmployeeModel.permissions);
        }

        return FloorPosition;
    }

    private void FinishWork()
    {
        if (CantProceedWithActionJobTask(false, "J9"))
        {
            return;
        }

        // For types other than cleaning and maintenance, the job task object is deactivated and
        // its interaction point released.
        if (currentJobTask.employeeJobTaskType != Enums.EmployeeJobTaskType.ObjectCleaning && (currentJobTask.employeeJobTaskType != Enums.EmployeeJobTaskType.ObjectMaintenance) && currentJobTaskObject != null)
        {
            if (currentJobTaskObject as IJobTaskObject != null)
            {
                (currentJobTaskObject as IJobTaskObject).ActivateDeactivateJobTaskObject(this, false);
                (currentJobTaskObject as InteractionItemModel)?.SafeUnoccupyInteractionPoint(EmployeeModel.currentInteractionPointIndex, ReferenceID);
            }
        }

        // False leaves task completion to ResetEmployeeActivity once the activity ends as a
        // success.
        SetWorkFinishedState(false);

        processNextActivityAction(false);
    }

    private IEnumerator<float> PerformAdministrativeWork()
    {
        yield return float.NegativeInfinity;
        // The staff room and the work station must both still resolve before work starts.
        if (CantProceedWithAction(SetCurrentRoom, 0f, "X1"))
        {
            yield break;
        }

        if (CantProceedWithAction(SetCurrentInteractionItem, 0f, "X2"))
        {
            yield break;
        }

        if (currentInteractionItem.itemType == Enums.ItemType.OfficeDesk)
        {
            PersonModel.personAnimationData.WorkAtComputer();
        }

        currentInteractionItem.Interact(true);

        Position = currentInteractionItem.GetInteractionPointByIndex(PersonModel.currentInteractionPointIndex).position;

        // The session lasts a random 180 to 300 game minutes, or 60 to 120 when the employee needs
        // a bathroom.
        activityCompletionTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime().AddMinutes(!EmployeeModel.needs.IsInNeedOfBathroom ? Utils.RandomRangeI(180f, 300f) : Utils.RandomRangeI(60f, 120f));
        activityCompletionSpan = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();

        isPerformingAdministrativeWork = true;

        while (true)
        {
            if (CantProceedWithAction(SetCurrentRoom, 0f, "X43"))
            {
                isPerformingAdministrativeWork = false;
                yield break;
            }

            if (CantProceedWithAction(SetCurrentInteractionItem, 0f, "X4"))
            {
                isPerformingAdministrativeWork = false;
                yield break;
            }

            // Work stops with a failure once the room is neither activated nor operated, or no
            // longer allows this employee type.
            if (!((currentRoom.isActivated || currentRoom.isOperated) && (currentRoom.allowedEmployeeTypes.Contains(EmployeeModel.employeeType)) ))
            {
                isPerformingAdministrativeWork = false;
                cancellationAction(true, "Staff room does no longer want me around (X5)");
                yield break;
            }

            activityCompletionSpan = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();

            // Work ends normally when the time is up, on a strike, on a break request, or outside
            // the type's working hours. A broken station is a failure instead.
            if (activityCompletionSpan.TotalMinutes <= 0 || EmployeeModel.isOnStrike)
            {
                break;
            }

            if (shouldBreakActivity)
            {
                shouldBreakActivity = false;
                break;
            }

            if (currentInteractionItem.isBroken)
            {
                PersonModel.personAnimationData.StandUp();
                isPerformingAdministrativeWork = false;

                cancellationAction(true, "Work station broke (X6)");
                yield break;
            }

            if (!(Singleton<JobTaskController>.Instance.IsEmployeeWorkingHours(EmployeeModel.employeeType)) || EmployeeModel.isOnStrike)
            {
                break;
            }

            yield return Timing.WaitForSeconds(1);
        }

        isPerformingAdministrativeWork = false;
        processNextActivityAction(false);
    }

    private IEnumerator<float> BoardTransferVehicleAtStand()
    {
        // Requests a ramp agent transfer from the remote stand, then waits once per second for the
        // stand's service car to park and to be set.
        if (CantProceedWithActionJobTask(true, "J50"))
        {
            SetAsDisplaced();
            yield break;
        }

        SetCurrentJobTaskFlight();
        if (currentJobTaskFlight != null)
        {
            (currentJobTaskFlight as CommercialFlightModel).RequestRampAgentTransferFromRemoteStand();
        }
        else
        {
            SetAsDisplaced();
            cancellationAction(true, "missing flight");
        }

        while(true)
        {
            if (CantProceedWithAction(SetCurrentJobTaskObject, 0f, "J51"))
            {
                SetAsDisplaced();
                yield break;
            }

            if ((currentJobTaskObject as StandModel).CurrentServiceCarIsParked)
                break;

            yield return Timing.WaitForSeconds(1);
        }

        ServiceCarController serviceCar = (currentJobTaskObject as StandModel).CurrentServiceCar;
        
        while(true)
        {
            if (CantProceedWithAction(SetCurrentJobTaskObject, 0f, "J52"))
            {
                SetAsDisplaced();
                yield break;
            }

            serviceCar = (currentJobTaskObject as StandModel).CurrentServiceCar;
            if (serviceCar != null)
                break;

            yield return Timing.WaitForSeconds(1);
        }

        // Walks to the car's driver door. CompleteBoardTransferVehicleAtStand runs on arrival.
        Transform boardingPoint = serviceCar.doorManager.GetBoardingPoint(Enums.VehicleDoorType.DriverDoor);
        Timing.RunCoroutine(GoToPosition(true, boardingPoint.position, default(Vector3), default(Vector3), false, false, default(CoroutineHandle), null, CompleteBoardTransferVehicleAtStand));
    }

    private void CompleteBoardTransferVehicleAtStand()
    {
        if (CantProceedWithAction(SetCurrentJobTaskObject, 0f, "J53"))
        {
            SetAsDisplaced();
            return;
        }

        ServiceCarController serviceCar = (currentJobTaskObject as StandModel).CurrentServiceCar;
        if (serviceCar != null)
        {
            // Asks the service car to board this employee.
            serviceCar.RequestBoarding(this);
        }
        else
        {
            SetAsDisplaced();
            cancellationAction(true, "missing service car");
        }

        // Leaving a remote stand completes the task here, because the employee departs with the
        // car.
        bool standAndRemote = (currentJobTaskObject as StandModel != null && (currentJobTaskObject as StandModel).isRemote);
        SetWorkFinishedState(standAndRemote);
    }

    private void SetCurrentJobTask()
    {
        // Always looks up the task again from the model's reference ID. An empty or unknown ID
        // leaves it null.
        currentJobTask = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelEmployee>(EmployeeModel.currentJobTaskReferenceID);
    }

    private void SetCurrentJobTaskObject()
    {
        SetCurrentJobTask();

        // The first object reference ID names the task's physical object. With no task, the cached
        // object is left unchanged.
        if (currentJobTask != null)
        {
            currentJobTaskObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[0]);
        }
    }

    private void SetCurrentJobTaskFlight()
    {
        SetCurrentJobTask();

        // The flight is found through the task's business object reference ID. With no task, the
        // cached flight is left unchanged.
        if (currentJobTask != null)
        {
            currentJobTaskFlight = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(currentJobTask.businessObjectReferenceID);
        }
    }

    private void SetWorkFinishedState(bool setJobTaskAsCompleted)
    {
        // Franchise staff are fired as soon as their work finishes.
        if (EmployeeModel.employeeType == Enums.EmployeeType.FranchiseStaff)
        {
            FireEmployee();
        }

        if (setJobTaskAsCompleted)
        {
            Singleton<JobTaskController>.Instance.CompleteJobTask(currentJobTask);
            ResetEmployeeJobTask();
        }

        EmployeeModel.isAtJobTaskLocation = false;
        // Marks work as done, so the next ResetEmployeeActivity evaluates the task even when the
        // model is paused.
        hasCompletedJobTask = true;

        PersonModel.assetHandler.ActivateDeactivateCarriedAssets(false, PersonModel.moveData.position, PersonModel.moveData.rotation);
    }

    protected override Vector3 GetAttemptedPreferredDeskFetchPosition(Enums.DeskType deskType, Enums.TravelDirection passthroughDirection = Enums.TravelDirection.Unspecified)
    {
        if (deskType == Enums.DeskType.SecurityCheckpoint)
        {
            // For security checkpoints, the search centers on the task's transfer point or start
            // location during job task work, and otherwise on the staff room. It stays at
            // Vector3.zero when neither exists.
            Vector3 fetchPosition = Vector3.zero;

            if (EmployeeModel.isPerformingJobTask)
            {
                SetCurrentJobTask();

                if (currentJobTask != null)
                {
                    if (currentJobTask.jobTaskLocationData.JobTaskHasTransferPoint)
                    {
                        fetchPosition = currentJobTask.jobTaskLocationData.jobTaskTransferLocation;
                    }
                    else
                    {
                        fetchPosition = currentJobTask.jobTaskLocationData.jobTaskStartLocation;
                    }
                }
            }
            else
            {
                SetCurrentRoom();

                if (currentRoom != null)
                {
                    fetchPosition = currentRoom.GenericRoomPosition;
                }
            }

            return fetchPosition;
        }
        else
        {
            return base.GetAttemptedPreferredDeskFetchPosition(deskType);
        }
    }

    public override float GetPersonType()
    {
        // Maps employee types to numeric person categories: service agents 1, security 2, janitors
        // and technicians 3, ramp agents 4, franchise staff 5, executives 6. Other types use the
        // base value.
        switch (EmployeeModel.employeeType)
        {
            case Enums.EmployeeType.PassengerServiceAgent:
                return 1f;
            case Enums.EmployeeType.SecurityOfficer:
                return 2f;
            case Enums.EmployeeType.Janitor:
            case Enums.EmployeeType.ServiceTechnician:
                return 3f;
            case Enums.EmployeeType.RampAgent:
                return 4f;
            case Enums.EmployeeType.FranchiseStaff:
                return 5f;
            case Enums.EmployeeType.CEO:
            case Enums.EmployeeType.CFO:
            case Enums.EmployeeType.CIO:
            case Enums.EmployeeType.COO:
            case Enums.EmployeeType.HRDirector:
            case Enums.EmployeeType.ProcurementDirector:
            case Enums.EmployeeType.StrategyDirector:
                return 6f;
        }

        return base.GetPersonType();
    }

    public Enums.ToolType GetEmployeeToolType()
    {
        // Passenger service agents map to a hammer, janitors to a broom and technicians to a
        // wrench. Every other type has no tool.
        switch (EmployeeModel.employeeType)
        {
            case Enums.EmployeeType.PassengerServiceAgent:
                return Enums.ToolType.Hammer;
            case Enums.EmployeeType.Janitor:
                return Enums.ToolType.Broom;
            case Enums.EmployeeType.ServiceTechnician:
                return Enums.ToolType.Wrench;
            default:
                return Enums.ToolType.None; 
        }
    }

    private bool IsActivityWaitActivity(Enums.EmployeeActivity employeeActivity)
    {
        // Standing still, wandering and walking around count as wait activities.
        return employeeActivity == Enums.EmployeeActivity.StandingStill ||  employeeActivity == Enums.EmployeeActivity.Wandering || employeeActivity == Enums.EmployeeActivity.WalkingAround;
    }

    private bool IsAllowedToBreakActivityForJobTaskDemand()
    {
        Enums.EmployeeActivity currentActivity = EmployeeModel.currentActivity;

        // Only activities that are not Empty, Working, Resting or a wait activity may be cut short
        // for a new job task.
        return !(currentActivity == Enums.EmployeeActivity.Empty || currentActivity == Enums.EmployeeActivity.Working || currentActivity == Enums.EmployeeActivity.Resting ||  IsActivityWaitActivity(currentActivity));
    }

    private void ResetEmployeeActivity(Enums.EmployeeActivity employeeActivity, bool activityUnsuccessful)
    {
        // Queue, interaction item and movement state are released first. On failure, a parking lot
        // puts the employee's vehicle back in the traffic queue.
        AttemptResetQueueingInteraction();
        AttemptResetInteractionItemOccupancy();
        ResetMovementVariables();
        if (currentTransitStructure != null)
        {
            currentTransitStructure.RemovePersonFromQueueingList(ReferenceID);

            if (activityUnsuccessful)
            {
                ParkingLotController paringLot = (currentTransitStructure as ParkingLotController);
                if (paringLot != null)
                {
                    Singleton<TrafficController>.Instance.AddParkedPersonAccessibleVehicleToQueue(EmployeeModel.assignedVehicleParkingSpaceIndex, paringLot);
                }
            }
        }
        EmployeeModel.currentTransitStructureReferenceID = "";
        currentTransitStructure = null;

        // The job task is evaluated when work just finished, or when the employee is unpaused and
        // still performing a task.
        if (hasCompletedJobTask || (!EmployeeModel.isPaused && EmployeeModel.isPerformingJobTask))
        {
            hasCompletedJobTask = false;

            SetCurrentJobTask();

            if (currentJobTask == null)
            {
                ResetEmployeeJobTask();
            }
            else
            {
                SetCurrentJobTaskObject();

                if (currentJobTaskObject != null)
                {
                    Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighter(currentJobTaskObject.reference);
                }

                // A task marked completed, or a Working activity that ended as a success, is
                // completed unless a strike failed it. For example, PassingSecurity failing on the
                // way to work resets the task and records its ID, so CanAssignJobTask refuses it
                // for the next eleven demand checks.
                if ((currentJobTask.isCompleted || ((activityUnsuccessful == false) && (employeeActivity == Enums.EmployeeActivity.Working))) && !jobTaskFailedByStrike)
                {
                    Singleton<JobTaskController>.Instance.CompleteJobTask(currentJobTask);
                    ResetEmployeeJobTask();
                }
                else if (((activityUnsuccessful == true) && (EmployeeModel.employeeType != Enums.EmployeeType.FranchiseStaff)) || jobTaskFailedByStrike)
                {
                    if (!jobTaskFailedByStrike)
                        recentlyFailedJobTaskReferenceID = currentJobTask.referenceID;
                    Singleton<JobTaskController>.Instance.ResetJobTask(currentJobTask, this, pathFound);
                    ResetEmployeeJobTask();
                }
            }

        }

        // A successful staff room trip marks the employee as in the staff room. A failed trip or
        // failed administrative work drops it.
        if (employeeActivity == Enums.EmployeeActivity.GoingToStaffRoom)
        {
            if (activityUnsuccessful)
            {
                ResetEmployeeStaffRoom();
            }
            else
            {
                EmployeeModel.isAtStaffRoom = true;
            }
        }
        else if (employeeActivity == Enums.EmployeeActivity.PerformingAdministrativeWork)
        {
            if (activityUnsuccessful)
            {
                ResetEmployeeStaffRoom();
            }
        }
        else if (employeeActivity == Enums.EmployeeActivity.LeavingSecureZone)
        {
            if (activityUnsuccessful)
            {
                // Each failed secure zone exit raises pathErrorCounter, which steers
                // GetRandomWaitActivity toward walking around and wandering.
                pathErrorCounter++;
            }
        }

        if (EmployeeModel.isAtStaffRoom)
        {
            // The staff room is checked again. A missing, closed or no longer permitted room is
            // dropped.
            SetCurrentRoom();

            if ((currentRoom == null) || (!(currentRoom.isActivated || currentRoom.isOperated)) || (!(currentRoom.allowedEmployeeTypes.Contains(EmployeeModel.employeeType))))
            {
                ResetEmployeeStaffRoom();
            }
        }

        EmployeeModel.isAtJobTaskLocation = false;
        isPerformingAdministrativeWork = false;

        // Every per-activity target is cleared, so the next dependency check starts a fresh
        // search.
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

        // The walking-around attempt flag is cleared only after a successful activity that is not
        // a wait activity.
        if (!activityUnsuccessful && !IsActivityWaitActivity(employeeActivity))
        {
            hasAttemptedWalkingAround = false;
        }

        Singleton<MultipleSelectionHighlightContoller>.Instance.AttemptDeleteSelectionHighlighter(PersonModel.reference);
    }

    public void ResetEmployeeStaffRoom()
    {
        // Clears the staff room flag and the current room.
        EmployeeModel.isAtStaffRoom = false;
        ResetRoom();
    }

    private void ResetEmployeeJobTask()
    {
        // Clears every trace of the task and registers the employee as available again.
        isPerformingSubJobTask = false;
        EmployeeModel.isPerformingJobTask = false;
        EmployeeModel.currentJobTaskReferenceID = "";
        currentJobTask = null;
        currentJobTaskObject = null;
        currentJobTaskFlight = null;
        jobTaskFailedByStrike = false;

        AttemptAddSelfAsAvailableForJobTask();
    }


    #endregion Activity determination

    private void RestartStaticQueueing()
    {
        // Moves the three queue descriptions back to the front of the list in their original
        // order.
        AttemptResetQueueingInteraction();

        EmployeeModel.currentActionDescriptionList.Remove(Enums.EmployeeAction.MovingThroughStaticQueue);
        EmployeeModel.currentActionDescriptionList.Remove(Enums.EmployeeAction.EnteringQueue);
        EmployeeModel.currentActionDescriptionList.Remove(Enums.EmployeeAction.MovingToQueueEntryPoint);

        EmployeeModel.currentActionDescriptionList.Insert(0, Enums.EmployeeAction.MovingThroughStaticQueue);
        EmployeeModel.currentActionDescriptionList.Insert(0, Enums.EmployeeAction.EnteringQueue);
        EmployeeModel.currentActionDescriptionList.Insert(0, Enums.EmployeeAction.MovingToQueueEntryPoint);

        // Finished iterators cannot run again, so the queue slots get new coroutine objects and a
        // new direct action reference.
        for (int i = 0; i < actionList.Length; i++)
        {
            switch (actionList.array[i].employeeAction)
            {
                case Enums.EmployeeAction.MovingThroughStaticQueue:
                    actionList.array[i] = new EmployeeActionOrder { employeeAction = Enums.EmployeeAction.MovingThroughStaticQueue, coroutineAction = MoveThroughStaticQueue() };
                    break;
                case Enums.EmployeeAction.EnteringQueue:
                    actionList.array[i] = new EmployeeActionOrder { employeeAction = Enums.EmployeeAction.EnteringQueue, coroutineAction = EnterQueue() };
                    break;
                case Enums.EmployeeAction.MovingToQueueEntryPoint:
                    actionList.array[i] = new EmployeeActionOrder { employeeAction = Enums.EmployeeAction.MovingToQueueEntryPoint, directAction = MoveToQueueEntryPoint };
                    break;
            }
        }

        // The queue position is reset. The flag makes ProcessNextActivityAction restart from slot
        // 0 on its next call.
        EmployeeModel.currentQueuePointIndex = -1;
        EmployeeModel.isMovingThroughStaticQueue = false;

        actionsHasBeenReset = true;
    }

    public override void AttemptRemoveWorldNotification()
    {
        // While working on a physical object, removes that object's failed-path notification.
        if (EmployeeModel.currentActivity == Enums.EmployeeActivity.Working)
        {
            SetCurrentJobTask();

            if (currentJobTask != null && currentJobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
            {
                SetCurrentJobTaskObject();
                if (currentJobTaskObject != null)
                {
                    Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.PersonFailedPath, currentJobTaskObject.ReferenceBytes);
                }
            }
        }
    }

    private void AttemptResolveEmployeeProblem(Enums.EmployeeActivity employeeActivity)
    {
        // Clears the matching problem report for activities that can report one: staff room,
        // security checkpoint, work, security exit and bus.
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

    private void AddActivityAsRecentlyFailed(Enums.EmployeeActivity failedActivity, bool activityFailureCausedByPathIssue, Vector3 activityStartPosition, Vector3 activityTargetPosition)
    {
        bool addFailedActivityToList = true;

        // Path failures when leaving the secure zone are first tracked per exit and not recorded
        // as failed activities. Once the failed exit count reaches the set limit, the list is
        // cleared, the limit is set to -1 and the failure is recorded. A limit of -1 means no
        // limit is checked.
        if (failedActivity == Enums.EmployeeActivity.LeavingSecureZone)
        {
            if (activityFailureCausedByPathIssue)
            {
                if (maxAllowedLeaveSecureZonePathAttempts != -1 && failedSecureZoneExitReferences.Count >= maxAllowedLeaveSecureZonePathAttempts)
                {
                    failedSecureZoneExitReferences.Clear();
                    maxAllowedLeaveSecureZonePathAttempts = -1;
                }
                else if (currentSecureZoneExit != null)
                {
                    pathErrorCounter = 0;
                    failedSecureZoneExitReferences.Add(currentSecureZoneExit.ReferenceBytes);
                    activityFailureCausedByPathIssue = false;
                    addFailedActivityToList = false;
                }
            }
            else
            {
                // A failure to leave the secure zone that is not caused by a path clears the exit
                // list and the limit.
                failedSecureZoneExitReferences.Clear();
                maxAllowedLeaveSecureZonePathAttempts = -1;
            }
        }

        FailedActivityData failedActivityData = new FailedActivityData(failedActivity, activityStartPosition, activityTargetPosition, activityFailureCausedByPathIssue);
        if (addFailedActivityToList)
            EmployeeModel.recentlyFailedActivities.Add(failedActivityData);

        // Only staff room, security, work, security exit and airport departure failures are
        // reported as person problems.
        Enums.PersonActivity personActivity = Enums.PersonActivity.Neutral;
        switch (failedActivity)
        {
            case Enums.EmployeeActivity.GoingToStaffRoom:
                personActivity = Enums.PersonActivity.StaffRoom;
                break;
            case Enums.EmployeeActivity.PassingSecurity:
                personActivity = Enums.PersonActivity.SecurityCheckpoint;
                break;
            case Enums.EmployeeActivity.Working:
                personActivity = Enums.PersonActivity.Work;
                break;
            case Enums.EmployeeActivity.LeavingSecureZone:
                personActivity = Enums.PersonActivity.SecurityExit;
                break;
            case Enums.EmployeeActivity.LeavingAirport:
                personActivity = Enums.PersonActivity.Bus;
                break;
        }

        if (personActivity != Enums.PersonActivity.Neutral)
        {
            PersonProblemHandler.ReportPersonProblem(personActivity, this, failedActivityData, ref incidentThresholdCounter, Speak, EmployeeModel.isPerformingJobTask);
        }
    }

    private bool ActivityNotRecentlyFailed(Enums.EmployeeActivity employeeActivity)
    {
        // A missing model makes every activity count as recently failed.
        if (EmployeeModel == null)
            return false;

        for (int i = 0; i < EmployeeModel.recentlyFailedActivities.Count; i++)
        {
            if (EmployeeModel.recentlyFailedActivities[i].employeeActivity == employeeActivity)
            {
                return false;
            }
        }

        return true;
    }

    public override void AnalyzeRecentlyFailedActivities()
    {
        activityRecords.Clear();

        for (int i = 0; i < EmployeeModel.recentlyFailedActivities.Count; i++)
        {
            int activityMinimumOnMapTime;

            // Failures expire after 5 game minutes for security, work and administrative work, 60
            // for snacking and trash, and 30 for everything else.
            switch (EmployeeModel.recentlyFailedActivities[i].employeeActivity)
            {
                case Enums.EmployeeActivity.PassingSecurity:
                case Enums.EmployeeActivity.Working:
                case Enums.EmployeeActivity.PerformingAdministrativeWork:
                    activityMinimumOnMapTime = 5;
                    break;
                case Enums.EmployeeActivity.Snacking:
                case Enums.EmployeeActivity.ThrowingTrash:
                    activityMinimumOnMapTime = 60;
                    break;
                default:
                    activityMinimumOnMapTime = 30;
                    break;
            }

            System.TimeSpan timeOnMap = Singleton<TimeController>.Instance.GetCurrentContinuousTime() - EmployeeModel.recentlyFailedActivities[i].ActivityOccuranceDateTime;
            // For example, a Snacking failure 40 minutes old stays, while one 61 minutes old is
            // removed and its problem report resolved.
            if (timeOnMap.TotalMinutes >= activityMinimumOnMapTime)
            {
                activityRecords.Add(EmployeeModel.recentlyFailedActivities[i]);
            }
        }

        // Removal happens in a second pass, so the list being scanned is never changed during the
        // scan.
        for (int i = 0; i < activityRecords.Count; i++)
        {
            AttemptResolveEmployeeProblem(activityRecords[i].employeeActivity);
            EmployeeModel.recentlyFailedActivities.Remove(activityRecords[i]);
        }
    }

    public void FireEmployee()
    {
        // Admins are removed from progression tracking before being fired.
        if(EmployeeType == Enums.EmployeeType.Admin)
        {
            Singleton<ProgressionManager>.Instance.RemoveAdminReasonFired(this);
        }
        // Leaves the availability list and clears the working and hired flags, so later demand
        // checks and assignment checks reject the employee.
        RemoveSelfAsAvailableForJobTask();
        EmployeeModel.isWorking = false;
        EmployeeModel.isHired = false;
        EmployeeModel.isFired = true;
    }

    /// <summary>
    /// The price shown before training is charged, then skill and salary are raised. Example: a
    /// salary of 100 costs 5000 and becomes 110.
    /// </summary>
    public void TrainEmployee()
    {
        // The price is paid at the old salary, and both new values are computed from the values
        // before this training.
        Singleton<EconomyController>.Instance.PayForStaffTraining(TrainingPrice);
        EmployeeModel.trainedIndex++;
        EmployeeModel.skill = SkillAfterTrain;
        EmployeeModel.salary = SalaryAfterTrain;
    }

    public override void HighlightInteractors()
    {
        // Highlights the physical job task object, using its first hitbox, while working.
        if (EmployeeModel.currentActivity == Enums.EmployeeActivity.Working && currentJobTask != null && currentJobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
        {
            SetCurrentJobTaskObject();

            if (currentJobTaskObject != null && EmployeeModel != null)
            {
                SelectionHighlighterData selectionHighlighterData = new SelectionHighlighterData(currentJobTaskObject, currentJobTaskObject.reference, currentJobTaskObject.GetGameWorldClickData().hitboxes[0], 0);
                Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighter(selectionHighlighterData, Enums.InteractableObjectType.JobTask, this, true);
            }
        }
    }

    public override void UnhighlightInteractors()
    {
        // Removes highlights from the task object and from the employee itself.
        if (currentJobTask != null && currentJobTask.jobTaskLocationData != null && currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs.Length > 0)
        {
            PlaceableObject jobTaskObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[0]);
            if (jobTaskObject != null)
            {
                Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighter(jobTaskObject.reference);
            }
        }

        if (EmployeeModel != null)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighter(PersonModel.reference);
        }
    }

    public override bool InvokeInvestigationState()
    {
        // Investigates the first failure whose start and target positions are both set, showing
        // zones and rooms and centering the camera. Returns false when no failure qualifies.
        for (int i = 0; i < EmployeeModel.recentlyFailedActivities.Count; i++)
        {
            Singleton<UIController>.Instance.ShowHideZones(true);
            Singleton<UIController>.Instance.ShowHideRooms(true);

            if (EmployeeModel.recentlyFailedActivities[i].OriginPosition != default(Vector3) && EmployeeModel.recentlyFailedActivities[i].TargetPosition != default(Vector3))
            {
                SelectionHighlighterData selectionHighlighterData = new SelectionHighlighterData(this, PersonModel.reference, GetGameWorldClickData().hitboxes[0], 0);

                Singleton<AirportController>.Instance.InvestigateFailedPath(EmployeeModel.recentlyFailedActivities[i].OriginPosition, EmployeeModel.recentlyFailedActivities[i].TargetPosition, Enums.InteractableObjectType.Person, selectionHighlighterData);
                Singleton<CameraController>.Instance.CenterCameraOnObject(FloorPosition, 5f);
                return true;
            }
        }

        return false;
    }
}
