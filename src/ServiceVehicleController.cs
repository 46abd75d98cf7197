/*
 * Runs the behaviour of one airport service vehicle as a loop that repeatedly picks an activity,
 * expands it into a sequence of step enums stored on the vehicle's model, and plays those steps as
 * coroutines. ActivityDispatcher polls once a second while vehicleModel.isOccupied is false.
 * GenericAnalyzeState chooses the activity, GenerateActionList writes the steps, and
 * ProcessNextActivityAction converts and runs them, removing each finished step from the front of
 * the model's list so a saved list can resume. Before every step,
 * InteractionObjectDependencyIssueFound checks the objects that step relies on. Every cancellation
 * goes through cancellationAction, which Initialize points at EvaluateActivityExecution. That
 * method clears per-activity state and records the failed activity, which the selector avoids
 * until AnalyzeRecentlyFailedActivitity lets it expire. Job task assignment and availability are
 * coordinated with the JobTaskController singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Type-specific behaviour comes from companion components fetched with GetComponent, such as
/// FuelTruckController or ServiceTruckController, and from the virtual PerformWork,
/// ConnectableStructureTypes and ResetServiceVehicleActivity. Shared run state lives partly in
/// cached object references here and partly in reference IDs on ServiceVehicleModel, so a cached
/// reference can be rebuilt from its ID after a load.
/// </summary>
public class ServiceVehicleController : VehicleController, IJobTaskAgent, IFloorPosition, IObjectConnectable, IMultiSelectable, IGameWorldClickHandler, ITrailerParent
{
    //Service Vehicle Controller
    [Space, Header("--- Service Vehicle Controller ---")]
    IEnumerator processActionListCoroutine = null;
    /// <summary>
    /// Rebuilt from the model's description list at the start of every run. Index i of this list
    /// lines up with the front of currentActionDescriptionList because the front description is
    /// removed after each completed step.
    /// </summary>
    List<ActionOrder> actionList = null;
    /// <summary>
    /// Set to the next pending step each time a step finishes, and reset to None by
    /// EvaluateActivityExecution. InteractionObjectDependencyIssueFound reads it so that
    /// ExitJobTaskObject is exempt from the turnaround-complete check.
    /// </summary>
    Enums.ServiceVehicleAction currentAction = Enums.ServiceVehicleAction.None;
    /// <summary>
    /// A value of -1 means not yet seeded. UpdateTerminalAssignment copies the assigned terminal
    /// here on its first run and compares against it afterwards to detect a terminal change.
    /// </summary>
    int currentTerminalNbr = -1;

    public ServiceVehicleModel ServiceVehicleModel { get { return GetModel<ServiceVehicleModel>(); } }
    /// <summary>
    /// True whenever the model carries a non-empty job task reference ID, whether or not the task
    /// still exists in JobTaskController.
    /// </summary>
    public bool HasAssignedJobTask { get { return !string.IsNullOrEmpty(ServiceVehicleModel.currentJobTaskReferenceID); } }

    /// <summary>
    /// Optional child sprite found under spriteTransform in Initialize. It stays null when the
    /// prefab has no "AirportLogo" child, and every use checks for that.
    /// </summary>
    protected SpriteRenderer airportLogo = null;

    //Interaction objects
    [Space, Header("Interaction objects")]
    protected JobTaskModelVehicle currentJobTask = null;
    /// <summary>
    /// The cached object references below act as lazy caches. A null value makes the matching
    /// SetCurrent method reload the object from the reference ID kept on the model, and
    /// ResetServiceVehicleActivity nulls them together with their IDs when an activity ends.
    /// </summary>
    protected PlaceableObject currentJobTaskObject = null;
    protected PlaceableObject currentStaticJobTaskObject = null;
    protected FuelDepotController currentFuelDepot = null;
    public CateringDepotController currentCateringDepot = null;
    protected WasteDepotController currentWasteDepot = null;
    protected DeicingFluidDepotController currentDeicingFluidDepot = null;
    protected IPersonTransportationObject currentTransitStructure = null;

    /// <summary>
    /// One-shot flag. ResetServiceVehicleActivity sets it when a checkpoint failed while other
    /// checkpoints remain, and EvaluateActivityExecution consumes it, skipping the failure record
    /// exactly once so GoingToAirport is not blocked.
    /// </summary>
    bool ignoreSetFailedActivity = false;
    public int AssignedTerminalNbr { get { return ServiceVehicleModel.assignedTerminalNbr; } set { ServiceVehicleModel.assignedTerminalNbr = value; } }

    //Job task
    [Space, Header("Job task")]
    public bool hasAddedSelfToJobTaskAvailabilityList = false;
    /// <summary>
    /// Written when a job task fails. CanAssignJobTask refuses a task with this exact ID until
    /// ResetRecentlyFailedActivity clears it after a PerformingJobTask failure expires or is reset.
    /// </summary>
    public string recentlyFailedJobTaskReferenceID = "";

    /// <summary>
    /// Incremented by every JobTaskDemandExists call that ends without a valid task. Once it
    /// exceeds 10 while the vehicle is at its assigned aircraft stand, that method asks
    /// JobTaskController for a task queued for this vehicle.
    /// </summary>
    int orphanedJobTaskAssignmentCounter = 0;

    /// <summary>
    /// These agent-interface members return fixed values. A vehicle is never reported as blocked,
    /// fatigued or paused, and it always reports the Vehicle job task type and the All employee
    /// type.
    /// </summary>
    public bool JobTaskExecutionBlocked { get { return false; } }
    public bool IsFatigued { get { return false; } }
    public string IdentifyingName { get { return vehicleModel.licensePlateNbr; } }
    public bool IsPaused { get { return false; } }
    public Enums.JobTaskType AgentJobTaskType { get { return Enums.JobTaskType.Vehicle; } }
    public Enums.EmployeeType EmployeeType { get { return Enums.EmployeeType.All; } }
    public string CurrentJobTaskReferenceID { get { return ServiceVehicleModel.currentJobTaskReferenceID; } }
    public string AssignedJobTaskObject { get { return vehicleModel.assignedParkingObjectReferenceID; } }
    /// <summary>
    /// Builds the status text from the current activity's enum name, passed through
    /// Utils.ConvertEnumStringToReadableString, so renaming an activity enum value changes the text
    /// shown.
    /// </summary>
    public override string CurrentStatus { get { return Utils.ConvertEnumStringToReadableString(ServiceVehicleModel.currentActivity.ToString()); } }

    protected List<PersonController> spawnedDummyAgents = null;

    //Flight job task
    public CommercialFlightModel CommercialFlight { get { return CurrentFlight as CommercialFlightModel; } }
    /// <summary>
    /// Looked up from the flight registry on every access, using the cached job task's
    /// businessObjectReferenceID. It returns null when no job task is cached, so callers that rely
    /// on it usually call SetCurrentJobTask first.
    /// </summary>
    public FlightModel CurrentFlight
    {
        get
        {
            if(currentJobTask != null)
            {
                return Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(currentJobTask.businessObjectReferenceID);
            }
            return null;
        }
    }

    /// <summary>
    /// The three types listed here get sirens and emergency lights through SetEmergencyState, use
    /// EmergencyResponseObject or SecurityObject parking, and are not put back on the availability
    /// list by the resets that pass !IsEmergencyVehicle.
    /// </summary>
    public bool IsEmergencyVehicle
    {
        get
        {
            return vehicleModel.vehicleType == Enums.VehicleType.AirportPoliceCar ||
                vehicleModel.vehicleType == Enums.VehicleType.Ambulance ||
                vehicleModel.vehicleType == Enums.VehicleType.FireTruck;
        }
    }

    /// <summary>
    /// A new array is allocated on every read, so CanConnectWithStructure allocates once per loop
    /// test. Subclasses may override it to allow other structure type and size pairs.
    /// </summary>
    virtual public System.Tuple<Enums.StructureType, Enums.ThreeStepScale>[] ConnectableStructureTypes
    {
        get
        {
            return new System.Tuple<Enums.StructureType, Enums.ThreeStepScale>[]
            {
                new System.Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.VehicleDepot, Enums.ThreeStepScale.Small),
                new System.Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.ServiceVehicleParkingLot, Enums.ThreeStepScale.Small)
            };
        }
    }

    /// <summary>
    /// True only for the seven listed vehicle types. Every other type, emergency vehicles and goods
    /// trucks among them, reports false.
    /// </summary>
    public bool CanBeAssignedToStaticJobTaskObject
    {
        get
        {
            return vehicleModel.vehicleType == Enums.VehicleType.ServiceTruck ||
                vehicleModel.vehicleType == Enums.VehicleType.BeltLoaderTruck ||
                vehicleModel.vehicleType == Enums.VehicleType.PushbackTruck ||
                vehicleModel.vehicleType == Enums.VehicleType.StairTruck ||
                vehicleModel.vehicleType == Enums.VehicleType.AirsideShuttleBus ||
                vehicleModel.vehicleType == Enums.VehicleType.LargePushbackTruck ||
                vehicleModel.vehicleType == Enums.VehicleType.LargeBeltLoaderTruck;
        }
    }

    /// <summary>
    /// Requires both the at-airport flag and being on a service road. A vehicle flagged at the
    /// airport but still on a public road counts as away, which sends GenericAnalyzeState to
    /// GoingToAirport.
    /// </summary>
    bool IsAtAirport { get { return vehicleModel.isAtAirport && vehicleModel.roadType == Enums.RoadType.ServiceRoad; } }


    /// <summary>
    /// Resets all cached interaction objects to null so every lookup starts from the model's saved
    /// reference IDs. It also wires the three delegates before base.Initialize runs, so they are
    /// already set while the base initialization executes.
    /// </summary>
    public override void Initialize()
    {
        // A controller without a model gets a fresh ServiceVehicleModel. The ServiceVehicleModel
        // property casts through GetModel, so a model of the base type would not carry the service
        // fields.
        if (vehicleModel == null)
        {
            vehicleModel = new ServiceVehicleModel();
        }
        // The list must exist before the first ProcessNextActivityAction run, because that run
        // calls Clear on it before replacing it.
        actionList = new List<ActionOrder>();
        currentJobTask = null;
        currentJobTaskObject = null;
        currentStaticJobTaskObject = null;
        currentFuelDepot = null;
        currentCateringDepot = null;
        currentWasteDepot = null;
        currentDeicingFluidDepot = null;
        currentTransitStructure = null;
        // Every cancellation path in this class calls cancellationAction, so all failures and
        // early completions end in EvaluateActivityExecution, which clears isOccupied and lets the
        // dispatcher choose again.
        cancellationAction = EvaluateActivityExecution;
        dependencyObjectCheckFunc = CantProceedWithAction;
        failedPathCheckFunc = CantProceedWithActionFailedPath;
        base.Initialize();
        // The null-conditional call yields null when the child transform is missing, and the logo
        // logic here and in AttemptSetSpecialVehicleGraphics is then skipped.
        airportLogo = spriteTransform.Find("AirportLogo")?.GetComponent<SpriteRenderer>();
        if(airportLogo != null)
        {
            // Enlarges the logo relative to its current prefab scale.
            // AttemptSetSpecialVehicleGraphics later replaces the scale outright for certain fuel
            // truck and service truck variants.
            airportLogo.transform.localScale *= 1.5f;
        }
    }

    /// <summary>
    /// The GameObject is activated before base.Launch, presumably so coroutines can be started on
    /// it. Logos are applied last, once the vehicle exists in the world.
    /// </summary>
    public override void Launch()
    {
        gameObject.SetActive(true);
        base.Launch();
        AttemptSetSpecialVehicleGraphics();
    }

    /// <summary>
    /// Main loop of the vehicle. It waits for save loading to finish, staggers start-up, resumes
    /// any saved step list, and then evaluates once per second whenever the vehicle is not
    /// occupied. A caller can pass analyzeStateAction to replace GenericAnalyzeState while keeping
    /// the rest of the loop.
    /// </summary>
    protected IEnumerator ActivityDispatcher(System.Action analyzeStateAction = null)
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }
        // A random delay of 0 to 1 second spreads vehicles so that they do not all run their first
        // evaluation on the same frame.
        yield return new WaitForSeconds(Utils.RandomRangeF(0.0f, 1.0f));
        // On a restore from a save, trailers are checked first because the resumed steps may
        // expect them. A vehicle with saved steps resumes them, and one without has isOccupied
        // cleared so that the loop below picks a new activity.
        if (vehicleModel.spawnFromSerializer)
        {
            VerifyTrailerState();
            if (ServiceVehicleModel.ActionDescriptionCount > 0)
            {
                InitiateProcessActionList();
            }
            else
            {
                vehicleModel.isOccupied = false;
            }
        }
        while (true)
        {
            // Evaluation runs only while nothing is in progress. InitiateProcessActionList sets
            // isOccupied, and EvaluateActivityExecution clears it when the sequence ends or is
            // cancelled.
            if (!vehicleModel.isOccupied)
            {
                // Order matters here. Expired failures are cleared before selection so that an
                // activity can be chosen again, and the terminal update runs before selection so
                // any parking lookup uses the new terminal.
                AnalyzeRecentlyFailedActivitity();
                UpdateTerminalAssignment();
                if(analyzeStateAction != null)
                {
                    analyzeStateAction();
                }
                else
                {
                    GenericAnalyzeState();
                }
                ActivateGenericServiceVehicleActivity();
            }
            yield return Utils.oneSecondWait;
        }
    }

    /// <summary>
    /// Picks the next activity by strict priority: persons onboard at the airport, then dismissal
    /// or world exit, then reaching the airport, then job work, then parking, and finally roaming
    /// or idling. Nearly every branch falls back to Roaming when its preferred activity recently
    /// failed. Example: at the airport with passengers onboard and no job demand, it picks
    /// DeboardOnboardPersons, or Roaming if that activity recently failed.
    /// </summary>
    public void GenericAnalyzeState()
    {
        ServiceVehicleModel pvc = ServiceVehicleModel;
        // Evaluated once up front because JobTaskDemandExists has side effects. It may reset a
        // stale job task, register the vehicle as available, or pull a queued task, so it runs on
        // every evaluation, not only when its result is needed.
        bool jobTaskDemand = JobTaskDemandExists();
        if (pvc.onboardPersonReferenceIDs.Count > 0 && IsAtAirport)
        {
            if (jobTaskDemand)
            {
                if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.PerformingJobTask))
                {
                    pvc.currentActivity = Enums.ServiceVehicleActivity.PerformingJobTask;
                }
                else
                {
                    pvc.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                }
            }
            else
            {
                if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.DeboardOnboardPersons))
                {
                    pvc.currentActivity = Enums.ServiceVehicleActivity.DeboardOnboardPersons;
                }
                else
                {
                    pvc.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                }
            }
        }
        else if(pvc.isDismissed || pvc.completeJobTaskThroughWorldExit)
        {
            if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.LeavingAirport))
            {
                pvc.currentActivity = Enums.ServiceVehicleActivity.LeavingAirport;
            }
            else
            {
                pvc.currentActivity = Enums.ServiceVehicleActivity.Roaming;
            }
        }
        else if (!IsAtAirport)
        {
            if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToAirport))
            {
                pvc.currentActivity = Enums.ServiceVehicleActivity.GoingToAirport;
            }
            else
            {
                pvc.currentActivity = Enums.ServiceVehicleActivity.Roaming;
            }
        }
        else if (jobTaskDemand && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.PerformingJobTask))
        {
            pvc.currentActivity = Enums.ServiceVehicleActivity.PerformingJobTask;
        }
        else if (!IsAtCurrentParkingObject() && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
        {
            pvc.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
        }
        else
        {
            // Reached when the vehicle is parked at its current parking object, or when the
            // GoingToParkingObject trip recently failed.
            if (IsAtCurrentParkingObject())
            {
                if (HasAssignedParkingObject())
                {
                    // Moving from a current spot to the assigned one skips the recent-failure
                    // check, unlike the other parking branches.
                    if (!IsAtAssignedParkingObject())
                    {
                        pvc.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                    }
                    else
                    {
                        // Parked at the assigned object but the object reports itself unavailable,
                        // so the vehicle looks for parking again. If that recently failed, it
                        // roams instead.
                        if (!IsCurrentParkingObjectAvailable())
                        {
                            if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
                            {
                                pvc.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                            }
                            else
                            {
                                pvc.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                            }
                        }
                        else
                        {
                            // The vehicle is parked at its assigned object and that object is
                            // available, which is the normal resting state, so it stays idle.
                            pvc.currentActivity = Enums.ServiceVehicleActivity.Idling;
                        }
                    }
                }
                else
                {
                    if (!IsCurrentParkingObjectAvailable())
                    {
                        if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
                        {
                            pvc.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                        }
                        else
                        {
                            pvc.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                        }
                    }
                    else
                    {
                        pvc.currentActivity = Enums.ServiceVehicleActivity.Idling;
                    }
                }
            }
            else
            {
                // Not parked and the parking trip recently failed. Roaming is tried, and if
                // roaming has failed too, the vehicle idles until the failure record expires.
                if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.Roaming))
                {
                    pvc.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                }
                else
                {
                    pvc.currentActivity = Enums.ServiceVehicleActivity.Idling;
                }
            }
        }
    }

    /// <summary>
    /// Idling starts no steps and clears any failure record at once. Because isOccupied stays
    /// false, the dispatcher evaluates again on its next one-second tick.
    /// </summary>
    protected void ActivateGenericServiceVehicleActivity()
    {
        if (ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.Idling)
        {
            ResetRecentlyFailedActivity();
            return;
        }
        GenerateActionList();
        InitiateProcessActionList();
    }

    /// <summary>
    /// isOccupied is set before the coroutine starts so that the dispatcher's next tick does not
    /// begin a second, overlapping sequence.
    /// </summary>
    protected void InitiateProcessActionList()
    {
        vehicleModel.isOccupied = true;
        processActionListCoroutine = ProcessNextActivityAction();
        StartCoroutine(processActionListCoroutine);
    }

    /// <summary>
    /// Runs the model's step descriptions in order. The coroutine list is rebuilt from the model
    /// each time, so inserted or resumed descriptions are included.
    /// </summary>
    IEnumerator ProcessNextActivityAction()
    {
        actionList.Clear();
        actionList = ConvertDescriptionsToActions();
        for (int i = 0; i < actionList.Count; i++)
        {
            // Dependencies are rechecked before every step. An issue calls cancellationAction,
            // which clears isOccupied, and the check just below then ends the run before the step
            // executes.
            tempInteractionDependencyValidationData = InteractionObjectDependencyIssueFound();

            if (tempInteractionDependencyValidationData.interactionDependencyIssueFound)
            {
                cancellationAction(true, tempInteractionDependencyValidationData.interactionDependencyIssueMessage);
            }
            if (!vehicleModel.isOccupied)
            {
                yield break;
            }
            if(actionList[i].coroutineAction != null)
            {
                // A coroutine step is started and awaited to completion before the loop continues.
                // A direct step runs synchronously in the same frame.
                yield return StartCoroutine(actionList[i].coroutineAction);
            }
            else if(actionList[i].directAction != null)
            {
                actionList[i].directAction();
            }
            // A step can cancel itself through a CantProceed check. Exiting here before the
            // removal keeps the failed step at the front of the description list, which lets a
            // kept PerformingJobTask list be resumed by GenerateActionList.
            if (!vehicleModel.isOccupied)
            {
                yield break;
            }
            // Removes the finished step from the front of the model's list so that a save taken
            // mid-sequence resumes at the next step. Example: [MoveToJobTaskObject,
            // ParkAtJobTaskObject, PerformJobTask] becomes [ParkAtJobTaskObject, PerformJobTask]
            // after the move, and currentAction becomes ParkAtJobTaskObject.
            int ntmpDescriptionCount = ServiceVehicleModel.ActionDescriptionCount;
            if (ntmpDescriptionCount > 0)
            {
                ServiceVehicleModel.currentActionDescriptionList.RemoveAt(0);
                if (ntmpDescriptionCount - 1 > 0)
                {
                    currentAction = ServiceVehicleModel.currentActionDescriptionList[0];
                }
            }
        }
        // Reaching the end with no cancellation counts as success.
        EvaluateActivityExecution(false, "");
    }

    /// <summary>
    /// Common end point for success and failure. It clears per-activity state through
    /// ResetServiceVehicleActivity, records or clears the failure, decides whether to keep the step
    /// list, and releases isOccupied so the dispatcher can choose again.
    /// </summary>
    public void EvaluateActivityExecution(bool activityUnsuccessful, string evaluationMessage)
    {
        ResetServiceVehicleActivity(ServiceVehicleModel.currentActivity, activityUnsuccessful, evaluationMessage);
        if (activityUnsuccessful)
        {
            // The failure is recorded with whether pathfinding failed and the start and target
            // positions. InvokeInvestigationState later uses these to show the broken path.
            if (!ignoreSetFailedActivity)
            {
                AddActivityAsRecentlyFailed(ServiceVehicleModel.currentActivity, !pathFound, startPosition, targetPosition);
            }
            else
            {
                ignoreSetFailedActivity = false;
            }
            ServiceVehicleModel.currentActivity = Enums.ServiceVehicleActivity.Idling;
            // The timestamp is compared by AnalyzeRecentlyFailedActivitity to expire the failure
            // after 2.5 or 5 minutes.
            vehicleModel.failedActivityRecordingTime = Singleton<TimeController>.Instance.GetCurrentWorldTime();
        }
        else
        {
            ServiceVehicleModel.currentActivity = Enums.ServiceVehicleActivity.Idling;
            ResetRecentlyFailedActivity();
        }
        // The step list survives only when the failure was in PerformingJobTask and a job task is
        // still assigned. GenerateActionList then resumes those remaining steps instead of
        // rebuilding them, and every other outcome clears the list.
        if(ServiceVehicleModel.recentFailedActivity != Enums.ServiceVehicleActivity.PerformingJobTask ||
            ServiceVehicleModel.currentJobTaskReferenceID.Equals(""))
        {
            ServiceVehicleModel.ClearActionList();
        }
        vehicleModel.isOccupied = false;
        currentAction = Enums.ServiceVehicleAction.None;
    }

    /// <summary>
    /// Fills the model's step list for the chosen activity. A failed job task with remaining steps
    /// is resumed. Otherwise the list is cleared, exit-parking steps are added when needed, and the
    /// activity-specific steps are appended.
    /// </summary>
    void GenerateActionList()
    {
        ServiceVehicleModel pvc = ServiceVehicleModel;
        bool systemAtStartingPoint = false;

        // Resume path. It applies only when no one is onboard and steps remain. Inserting
        // ParkAtJobTaskObject at 0 and then MoveToJobTaskObject at 0 gives [MoveToJobTaskObject,
        // ParkAtJobTaskObject, ...remaining steps], so the vehicle returns to the job object
        // before continuing.
        if(pvc.recentFailedActivity == Enums.ServiceVehicleActivity.PerformingJobTask &&
            pvc.ActionDescriptionCount > 0 &&
            pvc.onboardPersonReferenceIDs.Count == 0)
        {
            pvc.InstertActionAt(Enums.ServiceVehicleAction.ParkAtJobTaskObject, 0);
            pvc.InstertActionAt(Enums.ServiceVehicleAction.MoveToJobTaskObject, 0);
            return;
        }

        pvc.ClearActionList();
        // A vehicle already at its assigned aircraft stand is unparked in place and treated as not
        // at a starting point, so it does not queue the exit-parking steps or a move to the job
        // object.
        if (!IsAtAssignedParkingObjectAircraftStand())
        {
            systemAtStartingPoint = true;
        }
        else
        {
            UnparkSelf();
        }
        // Parked at a normal spot, the vehicle first waits for the exit to clear and then leaves
        // the spot before the activity's own steps run.
        if (IsAtCurrentParkingObject() && systemAtStartingPoint)
        {
            pvc.AddToActionList(Enums.ServiceVehicleAction.WaitAtParkingObjectForExit, false);
            pvc.AddToActionList(Enums.ServiceVehicleAction.ExitParkingObject, false);
        }
        switch (pvc.currentActivity)
        {
            case Enums.ServiceVehicleActivity.GoingToAirport:
                pvc.AddToActionList(Enums.ServiceVehicleAction.MoveToCheckPoint, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.PassCheckPoint, false);
                break;
            case Enums.ServiceVehicleActivity.GoingToParkingObject:
                // The exit step can be added here a second time, after one already added above
                // when the vehicle starts parked. RestoreVehicleFromSerialization removes
                // duplicate actions for non-fire trucks.
                if (IsAtCurrentParkingObject())
                {
                    pvc.AddToActionList(Enums.ServiceVehicleAction.ExitParkingObject, false);
                }
                pvc.AddToActionList(Enums.ServiceVehicleAction.MoveToParkingObject, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.WaitAtParkingObjectForEntry, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.ParkAtParkingObject, false);
                break;
            case Enums.ServiceVehicleActivity.PerformingJobTask:
                // The job task is reloaded from its ID. When it no longer exists, no job steps are
                // added, and the dependency check at the start of processing cancels the activity
                // with a null job task message.
                SetCurrentJobTask();
                if (currentJobTask != null)
                {
                    if (currentJobTask.isTrailerRequired)
                    {
                        AttemptSpawnJobTaskTrailers();
                    }
                    currentJobTask.isStarted = true;
                    // The pre-work chain applies to types that must first visit a baggage bay,
                    // depot or transit stop. Its steps end away from the stand, so
                    // systemAtStartingPoint is forced true and a MoveToJobTaskObject step is added
                    // below.
                    if(AttemptGenerateSpecificVehicleJobTaskActionChain(true, currentJobTask.flightJobTaskDirection, pvc.vehicleType, pvc.onboardPersonReferenceIDs.Count))
                    {
                        systemAtStartingPoint = true;
                        GenerateSpecificServiceVehicleJobTaskActionChain();
                    }
                    // For a shuttle bus on an arrival with persons onboard, or a service car on a
                    // departure with persons onboard, the stand steps are skipped and only the
                    // post-work chain runs.
                    if (!ShouldSkipGenerateWorkActions(pvc.vehicleType, currentJobTask.flightJobTaskDirection, pvc.onboardPersonReferenceIDs.Count))
                    {
                        if (currentJobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
                        {
                            // The move step is needed only when the vehicle is not already at the
                            // stand. Job tasks without a physical object get just PerformJobTask.
                            if (systemAtStartingPoint)
                            {
                                pvc.AddToActionList(Enums.ServiceVehicleAction.MoveToJobTaskObject, false);
                            }
                            pvc.AddToActionList(Enums.ServiceVehicleAction.ParkAtJobTaskObject, false);
                        }
                        pvc.AddToActionList(Enums.ServiceVehicleAction.PerformJobTask, false);
                        if (currentJobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
                        {
                            pvc.AddToActionList(Enums.ServiceVehicleAction.ExitJobTaskObject, false);
                        }
                    }
                    // The post-work chain runs after the stand work. It covers, for example, a
                    // shuttle bus taking arriving passengers to a stop, or a fire truck's
                    // emergency run.
                    if(AttemptGenerateSpecificVehicleJobTaskActionChain(false, currentJobTask.flightJobTaskDirection, pvc.vehicleType, pvc.onboardPersonReferenceIDs.Count))
                    {
                        GenerateSpecificServiceVehicleJobTaskActionChain();
                    }

                }
                break;
            case Enums.ServiceVehicleActivity.Roaming:
                // Roaming is a single step that is added straight to the description list.
                pvc.currentActionDescriptionList.Add(Enums.ServiceVehicleAction.MoveToRoamingPosition);
                break;
            case Enums.ServiceVehicleActivity.LeavingAirport:
                // A vehicle that leaves while holding a job task returns the task to
                // JobTaskController and drops it, without re-registering for work, before driving
                // away.
                if (!string.IsNullOrEmpty(pvc.currentJobTaskReferenceID))
                {
                    SetCurrentJobTask();
                    Singleton<JobTaskController>.Instance.ResetJobTask(currentJobTask, this, true, pvc.currentJobTaskObjectReferenceIDIndex);
                    ResetServiceVehicleJobTask(false);
                }
                // The checkpoint is passed only when the vehicle is currently inside the airport.
                // A vehicle already outside goes straight to the world exit.
                if (pvc.isAtAirport)
                {
                    pvc.AddToActionList(Enums.ServiceVehicleAction.MoveToCheckPoint, false);
                    pvc.AddToActionList(Enums.ServiceVehicleAction.PassCheckPoint, false);
                }
                pvc.AddToActionList(Enums.ServiceVehicleAction.MoveToWorldExit, false);
                break;
            case Enums.ServiceVehicleActivity.InteractingWithGoodsDepot:
                GenerateSpecificServiceVehicleJobTaskActionChain();
                break;
            case Enums.ServiceVehicleActivity.DeboardOnboardPersons:
                pvc.AddToActionList(Enums.ServiceVehicleAction.MoveToTransitStructure, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.WaitForTransitStructureOccupation, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.ParkAtTransitStructure, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.DeboardPersonsAtTransitStructure, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.ExitTransitStructure, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Decides whether the type-specific chain runs before the stand work (isPreWorkCheck true) or
    /// after it. Service trucks and shuttle buses run it before departures when empty and after
    /// arrivals. Service cars are the mirror case, running it after departures and before arrivals
    /// when empty. Fire trucks run it only after. Every other type never runs it.
    /// </summary>
    bool AttemptGenerateSpecificVehicleJobTaskActionChain(bool isPreWorkCheck, Enums.TravelDirection travelDirection, Enums.VehicleType serviceVehicleType, int nbrOfPersonsOnboard)
    {
        switch (serviceVehicleType)
        {
            case Enums.VehicleType.ServiceTruck:
            case Enums.VehicleType.AirsideShuttleBus:
                if (travelDirection == Enums.TravelDirection.Departure && isPreWorkCheck && nbrOfPersonsOnboard <= 0)
                {
                    //Enter facility
                    return true;
                }
                else if (travelDirection == Enums.TravelDirection.Arrival && !isPreWorkCheck)
                {
                    //Exit facility
                    return true;
                }
                break;
            case Enums.VehicleType.ServiceCar:
                if (travelDirection == Enums.TravelDirection.Departure && !isPreWorkCheck)
                {
                    return true;
                }
                else if (travelDirection == Enums.TravelDirection.Arrival && isPreWorkCheck && nbrOfPersonsOnboard <= 0)
                {
                    return true;
                }
                break;
            case Enums.VehicleType.FireTruck:
                {
                    return !isPreWorkCheck;
                }
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// Only shuttle buses and service cars can skip the stand steps, and only when persons are
    /// onboard in the listed directions. Every other type and direction returns false.
    /// </summary>
    bool ShouldSkipGenerateWorkActions(Enums.VehicleType serviceVehicleType, Enums.TravelDirection currentJobTaskTransitDirection, int nbrOfPersonsOnboard)
    {
        switch (currentJobTaskTransitDirection)
        {
            case Enums.TravelDirection.Arrival:
                switch (serviceVehicleType)
                {
                    case Enums.VehicleType.AirsideShuttleBus:
                        return nbrOfPersonsOnboard > 0;
                    case Enums.VehicleType.ServiceCar:
                        return false;
                    default:
                        break;
                }
                break;
            case Enums.TravelDirection.Departure:
                switch (serviceVehicleType)
                {
                    case Enums.VehicleType.AirsideShuttleBus:
                        return false;
                    case Enums.VehicleType.ServiceCar:
                        return nbrOfPersonsOnboard > 0;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// Appends the steps for the vehicle type's secondary site, such as a baggage bay, goods depot
    /// or transit stop. It also sets currentJobTaskObjectReferenceIDIndex, which picks which of the
    /// job task's object IDs the transit and job object lookups use.
    /// </summary>
    void GenerateSpecificServiceVehicleJobTaskActionChain()
    {
        ServiceVehicleModel pvc = ServiceVehicleModel;
        switch (pvc.vehicleType)
        {
            case Enums.VehicleType.ServiceTruck:
                // For a service truck, index 1 is used on departures and index 0 on arrivals. The
                // direction values are read from the job task.
                if (currentJobTask != null)
                {
                    if (currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Departure)
                    {
                        pvc.currentJobTaskObjectReferenceIDIndex = 1;
                    }
                    else if (currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Arrival)
                    {
                        pvc.currentJobTaskObjectReferenceIDIndex = 0;
                    }
                }
                pvc.AddToActionList(Enums.ServiceVehicleAction.MoveToBaggageBay, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.WaitForBaggageBayOccupancy, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.ParkAtBaggageBay, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.WaitForBaggageBayTransitCompletion, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.ExitBaggageBay, false);
                break;
            case Enums.VehicleType.FuelTruck:
            case Enums.VehicleType.FuelTruckAvgas100LL:
            case Enums.VehicleType.FuelTruckJetA1:
            case Enums.VehicleType.FluidSupplyTruck:
            case Enums.VehicleType.CateringTruck:
            case Enums.VehicleType.DeicingTruck:
            case Enums.VehicleType.AircraftCabinCleaningTruck:
                // Depot visits reuse the generic parking-object coroutines (see
                // ConvertDescriptionsToActions), so the depot has to be made the current parking
                // object. UpdateJobTaskParkingObjectByActivityType does that when the activity is
                // InteractingWithGoodsDepot.
                pvc.AddToActionList(Enums.ServiceVehicleAction.MoveToGoodsDepot, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.WaitAtGoodsDepot, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.ParkAtGoodsDepot, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.WaitForGoodsDepotInteractionCompletion, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.ExitGoodsDepot, false);
                break;
            case Enums.VehicleType.AirsideShuttleBus:
            case Enums.VehicleType.ServiceCar:
                // The index depends on both direction and load. Example: a departing shuttle bus
                // with nobody onboard uses index 1, and with passengers onboard uses index 0.
                // Arrivals invert that.
                if (currentJobTask != null)
                {
                    if (currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Departure)
                    {
                        if (pvc.onboardPersonReferenceIDs.Count == 0)
                        {
                            pvc.currentJobTaskObjectReferenceIDIndex = 1;
                        }
                        else
                        {
                            pvc.currentJobTaskObjectReferenceIDIndex = 0;
                        }
                    }
                    else if (currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Arrival)
                    {
                        if (pvc.onboardPersonReferenceIDs.Count == 0)
                        {
                            pvc.currentJobTaskObjectReferenceIDIndex = 0;
                        }
                        else
                        {
                            pvc.currentJobTaskObjectReferenceIDIndex = 1;
                        }
                    }
                }
                pvc.AddToActionList(Enums.ServiceVehicleAction.MoveToTransitStructure, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.WaitForTransitStructureOccupation, false);
                pvc.AddToActionList(Enums.ServiceVehicleAction.ParkAtTransitStructure, false);
                // Service cars board at the stop for arrivals and deboard for departures. Shuttle
                // buses do the reverse.
                if (pvc.vehicleType == Enums.VehicleType.ServiceCar)
                {
                    if(currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Arrival)
                    {
                        pvc.AddToActionList(Enums.ServiceVehicleAction.BoardPersonsAtTransitStructure, false);
                    }
                    else if(currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Departure)
                    {
                        pvc.AddToActionList(Enums.ServiceVehicleAction.DeboardPersonsAtTransitStructure, false);
                    }
                }
                else
                {
                    if(currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Arrival)
                    {
                        pvc.AddToActionList(Enums.ServiceVehicleAction.DeboardPersonsAtTransitStructure, false);
                    }
                    else if (currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Departure)
                    {
                        pvc.AddToActionList(Enums.ServiceVehicleAction.BoardPersonsAtTransitStructure, false);
                    }
                }
                pvc.AddToActionList(Enums.ServiceVehicleAction.ExitTransitStructure, false);
                break;
            case Enums.VehicleType.FireTruck:
                pvc.AddToActionList(Enums.ServiceVehicleAction.MoveToJobTaskObject, true);
                pvc.AddToActionList(Enums.ServiceVehicleAction.ParkAtJobTaskObject, true);
                pvc.AddToActionList(Enums.ServiceVehicleAction.PerformJobTask, true);
                pvc.AddToActionList(Enums.ServiceVehicleAction.ExitJobTaskObject, true);
                break;
            // These types have no secondary chain and add nothing.
            case Enums.VehicleType.BeltLoaderTruck:
            case Enums.VehicleType.AirportPoliceCar:
            case Enums.VehicleType.DeliveryTruck:
            case Enums.VehicleType.Subway:
            case Enums.VehicleType.Aircraft:
            case Enums.VehicleType.All:
            case Enums.VehicleType.PushbackTruck:
            case Enums.VehicleType.StairTruck:
            case Enums.VehicleType.MiniBus:
            default:
                break;
        }
    }

    /// <summary>
    /// Maps each step enum to a new coroutine instance. Calling an iterator method only creates the
    /// enumerator, and none of its code runs until ProcessNextActivityAction starts it. One
    /// ActionOrder is added per description even when nothing matches, which keeps indices aligned
    /// with the model list. An unmatched entry has both actions null and is simply removed when its
    /// turn comes.
    /// </summary>
    List<ActionOrder> ConvertDescriptionsToActions()
    {
        List<ActionOrder> actionList = new List<ActionOrder>();
        for(int i = 0; i < ServiceVehicleModel.currentActionDescriptionList.Count; i++)
        {
            ActionOrder tempOrder = new ActionOrder();
            switch (ServiceVehicleModel.currentActionDescriptionList[i])
            {
                case Enums.ServiceVehicleAction.MoveToCheckPoint:
                    tempOrder.coroutineAction = MoveToCheckPoint();
                    break;
                case Enums.ServiceVehicleAction.PassCheckPoint:
                    tempOrder.coroutineAction = PassCheckPoint();
                    break;
                case Enums.ServiceVehicleAction.MoveToParkingObject:
                    tempOrder.coroutineAction = MoveToParkingObject();
                    break;
                case Enums.ServiceVehicleAction.WaitAtParkingObjectForEntry:
                    tempOrder.coroutineAction = WaitAtParkingObjectForEntry();
                    break;
                case Enums.ServiceVehicleAction.ParkAtParkingObject:
                    tempOrder.coroutineAction = ParkAtParkingObject();
                    break;
                case Enums.ServiceVehicleAction.WaitAtParkingObjectForExit:
                    tempOrder.coroutineAction = WaitAtParkingObjectForExit();
                    break;
                case Enums.ServiceVehicleAction.ExitParkingObject:
                    tempOrder.coroutineAction = ExitParkingObject();
                    break;
                case Enums.ServiceVehicleAction.MoveToJobTaskObject:
                    tempOrder.coroutineAction = MoveToJobTaskObject();
                    break;
                case Enums.ServiceVehicleAction.ParkAtJobTaskObject:
                    tempOrder.coroutineAction = ParkAtJobTaskObject();
                    break;
                case Enums.ServiceVehicleAction.PerformJobTask:
                    tempOrder.coroutineAction = PerformJobTask();
                    break;
                case Enums.ServiceVehicleAction.ExitJobTaskObject:
                    tempOrder.coroutineAction = ExitJobTaskObject();
                    break;
                case Enums.ServiceVehicleAction.MoveToRoamingPosition:
                    tempOrder.coroutineAction = MoveToRoamingPosition();
                    break;
                case Enums.ServiceVehicleAction.MoveToWorldExit:
                    tempOrder.coroutineAction = MoveToWorldExit();
                    break;
                // The goods depot steps reuse the parking object coroutines, which operate on
                // whatever currentParkingObject currently holds.
                case Enums.ServiceVehicleAction.MoveToGoodsDepot:
                    tempOrder.coroutineAction = MoveToParkingObject();
                    break;
                case Enums.ServiceVehicleAction.WaitAtGoodsDepot:
                    tempOrder.coroutineAction = WaitAtParkingObjectForEntry();
                    break;
                case Enums.ServiceVehicleAction.ParkAtGoodsDepot:
                    tempOrder.coroutineAction = ParkAtParkingObject();
                    break;
                case Enums.ServiceVehicleAction.WaitForGoodsDepotInteractionCompletion:
                    // Each branch fetches a companion controller component, so the vehicle's
                    // GameObject must carry the matching controller for its type. A fluid supply
                    // truck without a current shipment, or any other type, leaves the step with no
                    // action.
                    if (vehicleModel.vehicleType == Enums.VehicleType.FuelTruckAvgas100LL || vehicleModel.vehicleType == Enums.VehicleType.FuelTruckJetA1)
                    {
                        tempOrder.coroutineAction = GetComponent<FuelTruckController>().WaitForFuelTruckRefuelingCompletion();
                    }
                    else if(vehicleModel.vehicleType == Enums.VehicleType.FluidSupplyTruck && currentShipment != null)
                    {
                        // A fluid supply truck carrying one of the two fuel content types refills
                        // a fuel depot. Any other content goes to the de-icing fluid depot refill.
                        if(currentShipment.contentType == Enums.DeliveryContentType.Avgas100LL || currentShipment.contentType == Enums.DeliveryContentType.JetA1)
                        {
                            tempOrder.coroutineAction = GetComponent<FuelTruckController>().WaitForFuelDepotRefillingCompletion();
                        }
                        else
                        {
                            tempOrder.coroutineAction = GetComponent<FuelTruckController>().WaitForDeicingFluidDepotRefillingCompletion();
                        }
                    }
                    else if (vehicleModel.vehicleType == Enums.VehicleType.CateringTruck)
                    {
                        tempOrder.coroutineAction = GetComponent<CateringTruckController>().WaitForCateringTruckRestockCompletion();
                    }
                    else if (vehicleModel.vehicleType == Enums.VehicleType.AircraftCabinCleaningTruck)
                    {
                        tempOrder.coroutineAction = GetComponent<AircraftCabinCleaningTruckController>().WaitForAircraftCabinCleaningTruckWasteOffloadCompletion();
                    }
                    else if (vehicleModel.vehicleType == Enums.VehicleType.DeicingTruck)
                    {
                        tempOrder.coroutineAction = GetComponent<DeicingTruckController>().WaitForDeicingTruckRefuelingCompletion();
                    }
                    break;
                case Enums.ServiceVehicleAction.ExitGoodsDepot:
                    tempOrder.coroutineAction = ExitParkingObject();
                    break;
                case Enums.ServiceVehicleAction.MoveToBaggageBay:
                    tempOrder.coroutineAction = GetComponent<ServiceTruckController>().MoveToCargoBay();
                    break;
                case Enums.ServiceVehicleAction.WaitForBaggageBayOccupancy:
                    tempOrder.coroutineAction = GetComponent<ServiceTruckController>().WaitForCargoBayOccupancy();
                    break;
                case Enums.ServiceVehicleAction.ParkAtBaggageBay:
                    tempOrder.coroutineAction = GetComponent<ServiceTruckController>().ParkAtCargoBay();
                    break;
                case Enums.ServiceVehicleAction.WaitForBaggageBayTransitCompletion:
                    tempOrder.coroutineAction = GetComponent<ServiceTruckController>().WaitForCargoBayTransitCompletion();
                    break;
                case Enums.ServiceVehicleAction.ExitBaggageBay:
                    tempOrder.coroutineAction = GetComponent<ServiceTruckController>().ExitCargoBay();
                    break;
                case Enums.ServiceVehicleAction.MoveToTransitStructure:
                    tempOrder.coroutineAction = MoveToTransitStructure();
                    break;
                case Enums.ServiceVehicleAction.WaitForTransitStructureOccupation:
                    tempOrder.coroutineAction = WaitForTransitStructureOccupation();
                    break;
                case Enums.ServiceVehicleAction.ParkAtTransitStructure:
                    tempOrder.coroutineAction = ParkAtTransitStructure();
                    break;
                case Enums.ServiceVehicleAction.DeboardPersonsAtTransitStructure:
                    tempOrder.coroutineAction = DeboardPersonsAtTransitStructure();
                    break;
                case Enums.ServiceVehicleAction.BoardPersonsAtTransitStructure:
                    // Only shuttle buses and service cars can board. Any other type leaves the
                    // step empty.
                    switch (vehicleModel.vehicleType)
                    {
                        case Enums.VehicleType.AirsideShuttleBus:
                            tempOrder.coroutineAction = GetComponent<AirsideShuttleBusController>().BoardPassengersAtTransitStructure();
                            break;
                        case Enums.VehicleType.ServiceCar:
                            tempOrder.coroutineAction = GetComponent<ServiceCarController>().BoardEmployeesAtTransitStructure();
                            break;
                    }
                    break;
                case Enums.ServiceVehicleAction.ExitTransitStructure:
                    tempOrder.coroutineAction = ExitTransitStructure();
                    break;
            }
            actionList.Add(tempOrder);
        }
        return actionList;
    }

    /// <summary>
    /// Validates what the current activity relies on and returns the shared
    /// tempInteractionDependencyValidationData, which it resets on entry. Job tasks are checked
    /// first for existence and flight state. The activity's target object is then resolved lazily,
    /// from the saved ID through a SetCurrent method or by a fresh search through a Get method. A
    /// required target that is null or being deconstructed is reported as an issue.
    /// </summary>
    InteractionDependencyValidationData InteractionObjectDependencyIssueFound()
    {
        ServiceVehicleModel pvc = ServiceVehicleModel;
        dependencyObject = null;
        bool dependencyIsRequired = true;
        tempInteractionDependencyValidationData.interactionDependencyIssueFound = false;
        tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "";
        if (pvc.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
        {
            SetCurrentJobTask();
            // A missing job task and one flagged for removal both fail at once, each with its own
            // message.
            if (currentJobTask == null || currentJobTask.shouldBeRemoved)
            {
                if (currentJobTask == null)
                {
                    tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "job task is null (NULL1)";

                }
                else if (currentJobTask.shouldBeRemoved)
                {
                    tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "job task should be removed (REMOV1)";
                }
                tempInteractionDependencyValidationData.interactionDependencyIssueFound = true;
                return tempInteractionDependencyValidationData;
            }
            if (currentJobTask.isFlightJobTask)
            {
                // ExitJobTaskObject is exempt from the turnaround-complete check so a vehicle can
                // still drive off a stand whose turnaround has just finished. A missing flight
                // fails the check for every step.
                if (CurrentFlight == null || (currentAction != Enums.ServiceVehicleAction.ExitJobTaskObject && CurrentFlight.IsTurnaroundComplete(vehicleModel.vehicleType)))
                {
                    tempInteractionDependencyValidationData.interactionDependencyIssueFound = true;
                    // Shows "?" for the flight number when the flight is gone.
                    tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "flight (" + (CurrentFlight != null ? CurrentFlight.departureFlightNbr : "?") + ") dissapeared (DIS1)";
                    return tempInteractionDependencyValidationData;
                }
            }
        }
        switch (pvc.currentActivity)
        {
            case Enums.ServiceVehicleActivity.GoingToAirport:
                // Each case sets its message first, so the message is ready if the dependency
                // check at the end finds the object missing.
                tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not reach airport";
                // Follows the pattern used by every case: reload from the saved ID if one exists,
                // otherwise search for a new object, which also saves its ID for later reloads.
                if (currentCheckPoint == null && !vehicleModel.currentCheckPointReferenceID.Equals(""))
                {
                    SetCurrentCheckPoint();
                }
                else if (currentCheckPoint == null && vehicleModel.currentCheckPointReferenceID.Equals(""))
                {
                    GetCheckPoint();
                }
                dependencyObject = currentCheckPoint;
                break;
            case Enums.ServiceVehicleActivity.GoingToParkingObject:
                tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not reach parking object";
                if (currentParkingObject == null && !vehicleModel.currentParkingObjectReferenceID.Equals(""))
                {
                    SetCurrentParkingObject();
                }
                else if (currentParkingObject == null && vehicleModel.currentParkingObjectReferenceID.Equals(""))
                {
                    // A new parking object is searched by parking type and assigned terminal.
                    // Emergency vehicles get their own parking category through
                    // GetVehicleParkingObjectType.
                    GetParkingObject(GetVehicleParkingObjectType(), AssignedTerminalNbr, true, IsEmergencyVehicle);
                }
                dependencyObject = currentParkingObject as PlaceableStructure;
                break;
            case Enums.ServiceVehicleActivity.PerformingJobTask:
                tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not find job task object";
                // Job tasks without a physical object require no dependency object, so the check
                // at the end is skipped for them.
                if (currentJobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
                {
                    if (currentJobTaskObject == null)
                    {
                        SetCurrentJobTaskObject();
                    }
                    dependencyObject = currentJobTaskObject;
                }
                else
                {
                    dependencyIsRequired = false;
                    dependencyObject = null;
                }
                break;
            case Enums.ServiceVehicleActivity.Idling:
                tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not idle";
                dependencyIsRequired = false;
                break;
            case Enums.ServiceVehicleActivity.Roaming:
                tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not roam";
                dependencyIsRequired = false;
                break;
            case Enums.ServiceVehicleActivity.LeavingAirport:
                tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not leave airport";
                // Leaving from a service road requires a checkpoint. A vehicle already on a public
                // road needs none.
                if (vehicleModel.roadType == Enums.RoadType.ServiceRoad)
                {
                    if (currentCheckPoint == null && !vehicleModel.currentCheckPointReferenceID.Equals(""))
                    {
                        SetCurrentCheckPoint();
                    }
                    else if (currentCheckPoint == null && vehicleModel.currentCheckPointReferenceID.Equals(""))
                    {
                        GetCheckPoint();
                    }
                    dependencyObject = currentCheckPoint;
                }
                else
                {
                    dependencyIsRequired = false;
                }
                break;
            case Enums.ServiceVehicleActivity.InteractingWithGoodsDepot:
                // A fluid supply truck carrying de-icing fluid is routed to the de-icing fluid
                // depot, the same as a de-icing truck.
                bool alternativeCheck = vehicleModel.vehicleType == Enums.VehicleType.FluidSupplyTruck && currentShipment != null && currentShipment.contentType == Enums.DeliveryContentType.DeicingFluid;
                if (vehicleModel.vehicleType == Enums.VehicleType.CateringTruck)
                {
                    tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not find catering depot";
                    if (currentCateringDepot == null && !pvc.currentCateringDepotReferenceID.Equals(""))
                    {
                        SetCurrentCateringDepot();
                    }
                    else if (currentCateringDepot == null && pvc.currentCateringDepotReferenceID.Equals(""))
                    {
                        GetCateringDepot();
                    }
                    dependencyObject = currentCateringDepot;
                }
                else if(vehicleModel.vehicleType == Enums.VehicleType.AircraftCabinCleaningTruck)
                {
                    tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not find waste depot";
                    if (currentWasteDepot == null && !pvc.currentWasteDepotReferenceID.Equals(""))
                    {
                        SetCurrentWasteDepot();
                    }
                    else if (currentWasteDepot == null && pvc.currentWasteDepotReferenceID.Equals(""))
                    {
                        GetWasteDepot();
                    }
                    dependencyObject = currentWasteDepot;
                }
                else if(vehicleModel.vehicleType == Enums.VehicleType.DeicingTruck || alternativeCheck)
                {
                    tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not find de-icing fluid depot";
                    if (currentDeicingFluidDepot == null && !pvc.currentDeicingFluidDepotReferenceID.Equals(""))
                    {
                        SetCurrentDeicingFluidDepot();
                    }
                    else if (currentDeicingFluidDepot == null && pvc.currentDeicingFluidDepotReferenceID.Equals(""))
                    {
                        GetDeicingFluidDepot();
                    }
                    dependencyObject = currentDeicingFluidDepot;
                }
                else
                {
                    // The final branch covers the fuel trucks and a fluid supply truck carrying
                    // fuel.
                    tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not find refuel depot";
                    if (currentFuelDepot == null && !pvc.currentFuelDepotReferenceID.Equals(""))
                    {
                        SetCurrentFuelDepot();
                    }
                    else if (currentFuelDepot == null && pvc.currentFuelDepotReferenceID.Equals(""))
                    {
                        GetFuelDepot();
                    }
                    dependencyObject = currentFuelDepot;
                }
                break;
            case Enums.ServiceVehicleActivity.DeboardOnboardPersons:
                tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not find transit structure";
                if (currentTransitStructure == null && !pvc.currentTransitStructureReferenceID.Equals(""))
                {
                    SetCurrentTransitStructure();
                }
                else if (currentTransitStructure == null && pvc.currentTransitStructureReferenceID.Equals(""))
                {
                    GetTransitStructure();
                }
                dependencyObject = currentTransitStructure as PlaceableObject;
                break;
            default:
                tempInteractionDependencyValidationData.interactionDependencyIssueFound = false;
                break;
        }
        // Idling, roaming and object-less job tasks set dependencyIsRequired to false and never
        // report an issue here. Every other activity fails when its object is null or being
        // deconstructed.
        if (dependencyIsRequired)
        {
            if (dependencyObject == null)
            {
                tempInteractionDependencyValidationData.interactionDependencyIssueFound = true;
            }
            else if (dependencyObject.deconstructionInProgress)
            {
                tempInteractionDependencyValidationData.interactionDependencyIssueFound = true;
            }
        }
        return tempInteractionDependencyValidationData;
    }

    /// <summary>
    /// Shared guard used at the top of the step coroutines. The setter refreshes dependencyObject.
    /// A maxDistance of 0 checks only that the object exists. Otherwise the vehicle must be within
    /// maxDistance of it. Example: with maxDistance 50 and a distance of 62.3, the activity is
    /// cancelled as a failure. A true result means cancellation has already happened and the caller
    /// should yield break.
    /// </summary>
    protected bool CantProceedWithAction(System.Action setDependencyObject, int maxDistance, string logString)
    {
        setDependencyObject();
        if (dependencyObject != null)
        {
            if (maxDistance == 0)
            {
                return false;
            }
            else
            {
                float distance = Utils.GetDistance(dependencyObject.Position, Position);
                if (distance > maxDistance)
                {
                    cancellationAction(true, "positioned too far (" + distance + ") from " + dependencyObject.name + " (ID: " + logString + ")");
                    return true;
                }
            }
        }
        else
        {
            cancellationAction(true, "dependency object disappeared (ID: " + logString + ")");
            return true;
        }
        return false;
    }

    /// <summary>
    /// True once the activity has ended, meaning isOccupied has been cleared.
    /// </summary>
    protected bool CantProceedWithActionFailedPath()
    {
        return !vehicleModel.isOccupied;
    }

    /// <summary>
    /// Reloads the job task when it is not cached. Non-flight tasks that finished are cancelled as
    /// a success (false), so the vehicle is not marked as failing. Flight task completion is
    /// checked by CantProceedWithActionFlight instead.
    /// </summary>
    protected bool CantProceedWithActionJobTask(string logString)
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
        else
        {
            if (!currentJobTask.isFlightJobTask)
            {
                if (currentJobTask.isCompleted)
                {
                    cancellationAction(false, "job task completed (ID: " + logString + ")");
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// requireAircraftObject also fails when the flight exists but has no aircraft.
    /// breakForFlightCompletion also cancels once the flight is completed, and that case counts as
    /// a failure.
    /// </summary>
    protected bool CantProceedWithActionFlight(string logString, bool breakForFlightCompletion = false, bool requireAircraftObject = false)
    {
        if (CurrentFlight == null || (requireAircraftObject && CurrentFlight.Aircraft == null))
        {
            cancellationAction(true, "flight or aircraft disappeared (ID: " + logString + ")");
            return true;
        }
        if (breakForFlightCompletion && CurrentFlight.isCompleted)
        {
            cancellationAction(true, "flight job task completed (ID: " + logString + ")");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same checks as CantProceedWithActionFlight, but against the flight cast to
    /// CommercialFlightModel, so a non-commercial flight also counts as gone.
    /// </summary>
    protected bool CantProceedWithActionCommercialFlight(string logString, bool breakForFlightCompletion = false)
    {
        if (CommercialFlight == null)
        {
            cancellationAction(true, "flight disappeared (ID: " + logString + ")");
            return true;
        }
        if (breakForFlightCompletion && CommercialFlight.isCompleted)
        {
            cancellationAction(true, "flight job task completed (ID: " + logString + ")");
            return true;
        }
        return false;
    }

    /// <summary>
    /// A task is accepted only from a vehicle that registered as available, is owned by the
    /// airport, is not dismissed, is on a service road, and did not just fail this same task.
    /// </summary>
    public bool CanAssignJobTask(string jobTaskReferenceID)
    {
        return hasAddedSelfToJobTaskAvailabilityList && vehicleModel.isOwnedByAirport && !vehicleModel.isDismissed &&
            vehicleModel.roadType == Enums.RoadType.ServiceRoad && !jobTaskReferenceID.Equals(recentlyFailedJobTaskReferenceID);
    }

    /// <summary>
    /// Accepting a task drops the availability flag and asks any running non-idle activity to
    /// cancel, so the dispatcher's next evaluation finds the job demand. A vehicle that is neither
    /// parked nor holding an assigned parking object releases its current parking reservation,
    /// which keeps it from holding a spot it will not return to.
    /// </summary>
    virtual public bool AttemptAssignJobTask(JobTaskModel jobTask)
    {
        if (CanAssignJobTask(jobTask.referenceID))
        {
            ServiceVehicleModel.currentJobTaskReferenceID = jobTask.referenceID;
            hasAddedSelfToJobTaskAvailabilityList = false;
            if (ServiceVehicleModel.currentActivity != Enums.ServiceVehicleActivity.Idling)
            {
                shouldCancelCurrentActivity = true;
            }
            if (!vehicleModel.isParked && !HasAssignedParkingObject())
            {
                SetCurrentParkingObject();
                if (currentParkingObject != null)
                {
                    // CurrentJobTaskReferenceID was just set, so the fourth argument reflects
                    // whether the new task's ID is non-empty.
                    currentParkingObject.UnparkVehicle(vehicleModel.referenceID, vehicleModel.vehicleType, vehicleModel.parkingSpaceIndex, !CurrentJobTaskReferenceID.Equals(""));
                    ResetCurrentParkingObject();
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only empty, airport-owned, non-dismissed vehicles register. The flag stops repeated calls
    /// from JobTaskDemandExists and the resets from adding the vehicle twice.
    /// </summary>
    public void AttemptAddSelfAsAvailableForJobTask()
    {
        if (!hasAddedSelfToJobTaskAvailabilityList && vehicleModel.isOwnedByAirport && !vehicleModel.isDismissed && vehicleModel.onboardPersonReferenceIDs.Count == 0)
        {
            Singleton<JobTaskController>.Instance.AddToJobTaskAgentAvailabilityList(this);
            hasAddedSelfToJobTaskAvailabilityList = true;
        }
    }

    public void RemoveSelfAsAvailableForJobTask()
    {
        Singleton<JobTaskController>.Instance.RemoveFromJobTaskAgentAvailabilityList(this);
    }

    /// <summary>
    /// Returns true only when the assigned task exists and, if it has a physical object, its first
    /// object ID still exists in the world. A task missing either way is dropped through
    /// ResetServiceVehicleJobTask, and every false path tries to register the vehicle as available.
    /// </summary>
    protected bool JobTaskDemandExists()
    {
        if (!vehicleModel.isOwnedByAirport || vehicleModel.isDismissed)
        {
            return false;
        }
        if (!ServiceVehicleModel.currentJobTaskReferenceID.Equals(""))
        {
            JobTaskModelVehicle jobTask = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelVehicle>(ServiceVehicleModel.currentJobTaskReferenceID);
            if (jobTask != null)
            {
                // Only the object at index 0 is checked for existence, even for tasks that list
                // several objects.
                if(jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject && !Singleton<BuildingController>.Instance.CheckIfObjectExists(jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[0]))
                {
                    ResetServiceVehicleJobTask(true);
                }
                else
                {
                    if (!hasAddedSelfToJobTaskAvailabilityList)
                    {
                        hasAddedSelfToJobTaskAvailabilityList = false;
                    }
                    return true;
                }
            }
            else
            {
                ResetServiceVehicleJobTask(true);
            }
        }
        else
        {
            Think("no job assigned");
        }
        // The counter grows by one on each call that reaches this point. Example: on the 11th such
        // call, and every call after it, a vehicle sitting at its assigned aircraft stand asks the
        // controller for a task queued under its ReferenceID. A task it cannot accept is handed
        // back with ResetJobTask.
        AttemptAddSelfAsAvailableForJobTask();
        orphanedJobTaskAssignmentCounter++;
        if(orphanedJobTaskAssignmentCounter > 10 && IsAtAssignedParkingObjectAircraftStand())
        {
            JobTaskModel queuedJobTask = Singleton<JobTaskController>.Instance.GetAssignedJobTask(ReferenceID, Enums.JobTaskType.Vehicle);
            if(queuedJobTask != null && !AttemptAssignJobTask(queuedJobTask))
            {
                Singleton<JobTaskController>.Instance.ResetJobTask(queuedJobTask, this, true, 0);
            }
        }
        return false;
    }

    /// <summary>
    /// A value of -1 means the vehicle serves no specific terminal, and the method returns at once.
    /// An assigned terminal whose area no longer exists falls back to 0. When the assignment
    /// changes, the current parking object is dropped unless it already belongs to the new
    /// terminal. Example: a vehicle moved from terminal 2 to 3 while parked in terminal 2 loses
    /// that parking object.
    /// </summary>
    private void UpdateTerminalAssignment()
    {
        if (AssignedTerminalNbr == -1)
        {
            return;
        }
        if(AreaManager<TerminalArea>.GetArea(AssignedTerminalNbr) == null)
        {
            AssignedTerminalNbr = 0;
        }
        int newTerminalNbr = AssignedTerminalNbr;
        if (currentTerminalNbr == -1)
        {
            currentTerminalNbr = newTerminalNbr;
        }
        if(newTerminalNbr != currentTerminalNbr)
        {
            if(currentParkingObject == null || currentParkingObject.TerminalNumber != newTerminalNbr)
            {
                ResetCurrentParkingObject();
            }
            currentTerminalNbr = newTerminalNbr;
        }
    }

    /*
     * When a vehicle is dispached to perform work on multiple points (transiting to two points, refuelling two aircraft, etc) the index should be incremented after a
     * work cycle is completed (once returning at the airport from a checkpoint).
     */
    protected void AttemptAdvancedJobTaskProgression()
    {
        // Only tasks with more than one object alternate the index between 0 and 1, and an index
        // above 1 is left unchanged. The cached job object is cleared so the next lookup resolves
        // the new index, and then the parking object is re-pointed for the current activity.
        SetCurrentJobTask();
        if (currentJobTask != null && currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs.Length > 1)
        {
            if (ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex == 0)
            {
                ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex++;
            }
            else if (ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex == 1)
            {
                ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex--;
            }
            currentJobTaskObject = null;
        }
        UpdateJobTaskParkingObjectByActivityType();
    }

    /* 
     * Regardless of advanced progression, continuosly invoked jo tasks for vehicles should flip between two vehicle job task object.
     */
    protected void FlipJobTaskProgression()
    {
        // Any index other than 1 becomes 1, and 1 becomes 0.
        ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex = ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex == 1 ? 0 : 1;
    }

    public void AttemptSpawnJobTaskTrailers()
    {
        // Skipped once the vehicle is about to be destroyed after a successful departure, as set
        // in ResetServiceVehicleActivity.
        if (destroyImminent)
        {
            return;
        }
        int nbrOfAttachedTrailers = GetNbrOfAttachedTrailers();
        if (ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
        {
            SetCurrentJobTask();
            if (currentJobTask != null)
            {
                if (currentJobTask.isTrailerRequired)
                {
                    // The task's trailer type and count are used. The third argument is 1 only for
                    // ULD carts on departure tasks and 0 otherwise. Vehicles with
                    // shouldAttachTrailer and no trailer attached get one compatible trailer when
                    // the task does not require any, or when they are not on a job task.
                    AttachTrailer(currentJobTask.trailerType, currentJobTask.nbrOfTrailers, currentJobTask.trailerType == Enums.TrailerType.ULDCart && currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Departure ? 1 : 0);
                }
                else if (shouldAttachTrailer && nbrOfAttachedTrailers == 0)
                {
                    AttachTrailer(compatibleTrailerType, 1, 0);
                }
            }
        }
        else if (shouldAttachTrailer && nbrOfAttachedTrailers == 0)
        {
            AttachTrailer(compatibleTrailerType, 1, 0);
        }
    }

    /// <summary>
    /// Makes the job object or the right depot the current parking object, so the generic parking
    /// coroutines drive to it. The parking space index is reset to -1, except for a fluid supply
    /// truck delivering de-icing fluid, which uses space 0. When the object cannot be found, the
    /// previous parking object stays in place.
    /// </summary>
    public void UpdateJobTaskParkingObjectByActivityType()
    {
        if (ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
        {
            SetCurrentJobTaskObject();
            if (currentJobTaskObject != null)
            {
                currentParkingObject = currentJobTaskObject as IVehicleAccessible;
                vehicleModel.currentParkingObjectReferenceID = currentJobTaskObject.ReferenceID;
                vehicleModel.parkingSpaceIndex = -1;
                return;
            }
        }
        else if (ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.InteractingWithGoodsDepot)
        {
            bool alternativeCheck = vehicleModel.vehicleType == Enums.VehicleType.FluidSupplyTruck && currentShipment != null && currentShipment.contentType == Enums.DeliveryContentType.DeicingFluid;
            if (vehicleModel.vehicleType == Enums.VehicleType.CateringTruck)
            {
                SetCurrentCateringDepot();
                if (currentCateringDepot != null)
                {
                    currentParkingObject = currentCateringDepot;
                    vehicleModel.currentParkingObjectReferenceID = currentCateringDepot.ReferenceID;
                    vehicleModel.parkingSpaceIndex = -1;
                    return;
                }
            }
            else if (vehicleModel.vehicleType == Enums.VehicleType.AircraftCabinCleaningTruck)
            {
                SetCurrentWasteDepot();
                if (currentWasteDepot != null)
                {
                    currentParkingObject = currentWasteDepot;
                    vehicleModel.currentParkingObjectReferenceID = currentWasteDepot.ReferenceID;
                    vehicleModel.parkingSpaceIndex = -1;
                    return;
                }
            }
            else if(vehicleModel.vehicleType == Enums.VehicleType.DeicingTruck || alternativeCheck)
            {
                SetCurrentDeicingFluidDepot();
                if (currentDeicingFluidDepot != null)
                {
                    currentParkingObject = currentDeicingFluidDepot;
                    vehicleModel.currentParkingObjectReferenceID = currentDeicingFluidDepot.ReferenceID;
                    if (alternativeCheck)
                    {
                        vehicleModel.parkingSpaceIndex = 0;
                    }
                    else
                    {
                        vehicleModel.parkingSpaceIndex = -1;
                    }
                    return;
                }
            }
            else
            {
                SetCurrentFuelDepot();
                if (currentFuelDepot != null)
                {
                    currentParkingObject = currentFuelDepot;
                    vehicleModel.currentParkingObjectReferenceID = currentFuelDepot.ReferenceID;
                    vehicleModel.parkingSpaceIndex = -1;
                    return;
                }
            }
        }
    }

    public override void Startup(bool launchActivityCoroutine, bool suppressAudio = false)
    {
        base.Startup(launchActivityCoroutine, suppressAudio);
    }

    protected override void ShutDown(bool suppressAudio = false)
    {
        base.ShutDown(suppressAudio);
    }

    /// <summary>
    /// Drives to the job object. The distance check is 0, so only the object's existence is
    /// checked. Emergency vehicles turn on sirens and lights, others turn on warning lights.
    /// Vehicle-accessible objects are approached at their entry point for the task's direction and
    /// space, and runways at their floor position. Any other object type causes no movement.
    /// </summary>
    protected IEnumerator MoveToJobTaskObject()
    {
        if (CantProceedWithAction(SetCurrentJobTaskObject, 0, "J1"))
        {
            yield break;
        }
        if (IsEmergencyVehicle)
        {
            SetEmergencyState(true);
        }
        else
        {
            lightManager.EnableDisableWarningLights(true);
        }
        UpdateJobTaskParkingObjectByActivityType();
        IVehicleAccessible jobTaskObj = currentJobTaskObject as IVehicleAccessible;
        if (jobTaskObj != null)
        {
            yield return StartCoroutine(GoToPosition(true, jobTaskObj.GetEntryExitPoint(vehicleModel.vehicleType, currentJobTask.flightJobTaskDirection, vehicleModel.parkingSpaceIndex), true, jobTaskObj.Floor));
        }
        else
        {
            RunwayModel rm = currentJobTaskObject as RunwayModel;
            if (rm != null)
            {
                yield return StartCoroutine(GoToPosition(true, rm.FloorPosition, true, rm.Floor));
            }
        }
    }

    /// <summary>
    /// Parks at the job object, guarded by distance (50 units, unlimited for fire trucks), job task
    /// and flight checks. At a stand the vehicle may have to wait in the stand's wait area until
    /// the stand admits it, and then it follows the stand's entry path. On a runway, a fire truck
    /// waits until the burning aircraft vacates the runway and then drives to it.
    /// </summary>
    protected IEnumerator ParkAtJobTaskObject()
    {
        if (CantProceedWithAction(SetCurrentJobTaskObject, vehicleModel.vehicleType == Enums.VehicleType.FireTruck ? 0 : 50, "J2"))
        {
            yield break;
        }
        if (CantProceedWithActionJobTask("J2.1"))
        {
            yield break;
        }
        // Only RampAgentFromStandTransfer tasks continue after the flight completes. All other
        // flight tasks cancel at that point.
        bool breakForFlightCompletion = currentJobTask.vehicleJobTaskType != Enums.VehicleJobTaskType.RampAgentFromStandTransfer;
        if (currentJobTask.isFlightJobTask && CantProceedWithActionFlight("J2.2", breakForFlightCompletion))
        {
            yield break;
        }
        if (IsEmergencyVehicle)
        {
            SetEmergencyState(true, true);
        }
        ReleaseAllNodes();
        vehicleModel.parkingSpaceIndex = currentJobTask.assignedParkingSpaceIndex;
        if (currentJobTaskObject is IVehicleAccessible)
        {
            StandModel stand = currentJobTaskObject as StandModel;
            if (stand != null)
            {
                // Shuttle buses pick a free bus space at the stand each time they check, and write
                // it back to the task so the exit path later uses the same space.
                if (vehicleModel.vehicleType == Enums.VehicleType.AirsideShuttleBus)
                {
                    vehicleModel.parkingSpaceIndex = stand.GetAvailableAirsideShuttleBusParkingSpaceIndex(vehicleModel.parkingSpaceIndex);
                    currentJobTask.assignedParkingSpaceIndex = vehicleModel.parkingSpaceIndex;
                }
                else if(vehicleModel.vehicleType == Enums.VehicleType.FireTruck && CurrentFlight.Aircraft.IsOnFire)
                {
                    cancellationAction(true, "aircraft still on fire (SC45)");
                    yield break;
                }
                // When the stand refuses the vehicle, it waits in the wait area and re-runs the
                // guards and the stand check every three seconds, using a 40-unit distance limit,
                // until it is admitted or cancelled.
                if (!stand.CanVehicleParkAtStand(this, currentJobTask.vehicleJobTaskType))
                {
                    Transform waitingPosition = stand.GetWaitAreaPosition(vehicleModel.vehicleType, vehicleModel.parkingSpaceIndex);
                    yield return StartCoroutine(GoToPosition(false, waitingPosition.position));
                    yield return StartCoroutine(PerformSingleRotation(waitingPosition.eulerAngles));
                    AlignTrailers(true);
                    while (true)
                    {
                        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "J2.4"))
                        {
                            yield break;
                        }
                        if (CantProceedWithActionJobTask("J2.5"))
                        {
                            yield break;
                        }
                        if (CantProceedWithActionFlight("J2.6", false))
                        {
                            yield break;
                        }
                        if (vehicleModel.vehicleType == Enums.VehicleType.AirsideShuttleBus)
                        {
                            vehicleModel.parkingSpaceIndex = stand.GetAvailableAirsideShuttleBusParkingSpaceIndex(vehicleModel.parkingSpaceIndex);
                            currentJobTask.assignedParkingSpaceIndex = vehicleModel.parkingSpaceIndex;
                        }
                        if (stand.CanVehicleParkAtStand(this, currentJobTask.vehicleJobTaskType))
                        {
                            break;
                        }
                        else
                        {
                            yield return Utils.threeSecondWait;
                        }
                    }
                }
            }
            PreParkSelf(currentJobTaskObject as IVehicleAccessible);
            // Stair trucks raise their stairs here, after the stand admits them and before they
            // drive in. ExitJobTaskObject lowers the stairs again.
            if (vehicleModel.vehicleType == Enums.VehicleType.StairTruck)
            {
                (this as StairTruckController).RaiseLowerStairs(true);
            }
            if (IsEmergencyVehicle)
            {
                audioManager.StopSirenSound();
            }
            // A negative space index, such as the -1 set by
            // UpdateJobTaskParkingObjectByActivityType, is clamped to 0 so the entry path lookup
            // gets a valid space.
            if (vehicleModel.parkingSpaceIndex < 0)
            {
                vehicleModel.parkingSpaceIndex = 0;
            }
            VehicleNonNodePath fpp = (currentJobTaskObject as IVehicleAccessible).GetEntryPath(vehicleModel.vehicleType, currentJobTask.flightJobTaskDirection, vehicleModel.parkingSpaceIndex, transform.position, vehicleModel.vehicleType == Enums.VehicleType.ServiceCar);
            yield return StartCoroutine(MoveThroughDirectPath(fpp));
        }
        else if (currentJobTaskObject is RunwayModel)
        {
            AircraftController aircraft = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID<FlightModel>(currentJobTask.businessObjectReferenceID)?.Aircraft;
            // Polls once a second. The aircraft being gone or the fire being out ends the activity
            // as a success (false), and the vehicle moves only once the aircraft is vacating the
            // runway.
            while (true)
            {
                if (aircraft == null)
                {
                    cancellationAction(false, "aircraft disappeared");
                    yield break;
                }
                if (!aircraft.IsOnFire)
                {
                    cancellationAction(false, "aircraft no longer on fire");
                    yield break;
                }
                if (aircraft.am.AircraftAction == Enums.AircraftAction.VacateRunway)
                {
                    break;
                }
                yield return new WaitForSeconds(1.0f);
            }
            if (IsEmergencyVehicle)
            {
                SetEmergencyState(true);
            }
            yield return StartCoroutine(GoToPosition(false, aircraft.FloorPosition, false, 0, 40.0f));
        }
        // The object is checked again after the drive and after parking, because it can disappear
        // while those steps run.
        if (CantProceedWithAction(SetCurrentJobTaskObject, 0, "J3"))
        {
            yield break;
        }
        ParkSelf();
        if (CantProceedWithAction(SetCurrentJobTaskObject, 0, "J4"))
        {
            yield break;
        }
        if (IsEmergencyVehicle)
        {
            SetEmergencyState(true, true);
        }
    }

    /// <summary>
    /// Performs the work at the parked position. It checks the task, and for tasks with an object
    /// also the object at 40 units (unlimited for fire trucks), activates the job object for this
    /// vehicle, and then awaits the virtual PerformWork.
    /// </summary>
    protected IEnumerator PerformJobTask()
    {
        if (CantProceedWithActionJobTask("J5.0"))
        {
            yield break;
        }
        if (currentJobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
        {
            if (CantProceedWithAction(SetCurrentJobTaskObject, vehicleModel.vehicleType == Enums.VehicleType.FireTruck ? 0 : 40, "J5"))
            {
                yield break;
            }
        }
        ParkSelf();
        if (IsEmergencyVehicle)
        {
            SetEmergencyState(true, true);
        }
        else
        {
            lightManager.EnableDisableWarningLights(true);
        }
        if (currentJobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject && currentJobTaskObject is IJobTaskObject)
        {
            (currentJobTaskObject as IJobTaskObject).ActivateDeactivateJobTaskObject(this, true);
        }
        yield return StartCoroutine(PerformWork());
    }

    /// <summary>
    /// Hook for subclasses to run their type-specific work. The base version only waits one frame.
    /// </summary>
    virtual public IEnumerator PerformWork()
    {
        yield return null;
    }

    /// <summary>
    /// Leaves the job object along its exit path. Pushback trucks and fire trucks skip the distance
    /// check, and all other types must still be within 40 units. Emergency lights stay on only when
    /// the vehicle will leave through the world exit. Afterwards the job object index advances for
    /// multi-object tasks.
    /// </summary>
    protected IEnumerator ExitJobTaskObject()
    {
        if (IsEmergencyVehicle)
        {
            SetEmergencyState(ServiceVehicleModel.completeJobTaskThroughWorldExit);
        }
        int missCheckCount = vehicleModel.vehicleType == Enums.VehicleType.PushbackTruck || vehicleModel.vehicleType == Enums.VehicleType.LargePushbackTruck || vehicleModel.vehicleType == Enums.VehicleType.FireTruck ? 0 : 40;
        if (CantProceedWithAction(SetCurrentJobTaskObject, missCheckCount, "J6"))
        {
            yield break;
        }
        if (vehicleModel.vehicleType == Enums.VehicleType.StairTruck)
        {
            (this as StairTruckController).RaiseLowerStairs(false);
        }
        UnparkSelf();
        IVehicleAccessible jobTaskObj = currentJobTaskObject as IVehicleAccessible;
        if (jobTaskObj != null)
        {

            VehicleNonNodePath fpp = jobTaskObj.GetExitPath(vehicleModel.vehicleType, currentJobTask.flightJobTaskDirection, vehicleModel.parkingSpaceIndex, Position);
            // Reverse driving is enabled only when the exit path marks a toggle index, meaning
            // toggleReverseIndex is not -1.
            yield return StartCoroutine(MoveThroughDirectPath(fpp, Enums.PathDirection.Forward, fpp.toggleReverseIndex != -1, true));
        }
        AttemptAdvancedJobTaskProgression();
    }

    /// <summary>
    /// Drives to the transit structure's arrival entry point. An index of -1 means no particular
    /// space is requested.
    /// </summary>
    public IEnumerator MoveToTransitStructure()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 0, "TR1"))
        {
            yield break;
        }
        yield return StartCoroutine(GoToPosition(true, currentTransitStructure.GetEntryExitPoint(vehicleModel.vehicleType, Enums.TravelDirection.Arrival, -1), true, currentTransitStructure.Floor));
    }

    /// <summary>
    /// Waits, checking once a second, until no other vehicle occupies the stop, then occupies it so
    /// that later vehicles wait here in turn. ExitTransitStructure releases the occupation.
    /// </summary>
    public IEnumerator WaitForTransitStructureOccupation()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 30, "TR2"))
        {
            yield break;
        }
        while (true)
        {
            if (CantProceedWithAction(SetCurrentTransitStructure, 0, "TR2.5"))
            {
                yield break;
            }
            if (!((ITransportationObject)currentTransitStructure).IsOccupied(vehicleModel.referenceID, false))
            {
                break;
            }
            yield return Utils.oneSecondWait;
        }
        currentTransitStructure.Occupy(vehicleModel.referenceID);
    }

    /// <summary>
    /// Follows the entry path, turns to the stop's parking rotation, releases road nodes and parks.
    /// The structure is rechecked after the drive because it may vanish during it.
    /// </summary>
    public IEnumerator ParkAtTransitStructure()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 30, "TR3"))
        {
            yield break;
        }
        yield return StartCoroutine(MoveThroughDirectPath(currentTransitStructure.GetEntryPath(vehicleModel.vehicleType, Enums.TravelDirection.Arrival, -1, Position, false), Enums.PathDirection.Forward));
        if (CantProceedWithAction(SetCurrentTransitStructure, 0, "TR4"))
        {
            yield break;
        }
        yield return StartCoroutine(PerformSingleRotation(currentTransitStructure.GetVehicleParkingRotation()));
        ReleaseAllNodes();
        ParkSelf();
    }

    /// <summary>
    /// Lets every onboard person out one by one at a door's boarding point, with a short random
    /// pause between them, and then closes the doors. Persons from a shuttle bus whose flight is
    /// gone or dismissed are told to leave the airport. The onboard list is cleared at the end,
    /// which also drops IDs that did not resolve to a person.
    /// </summary>
    public IEnumerator DeboardPersonsAtTransitStructure()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 40, "TR5"))
        {
            yield break;
        }
        if (!vehicleModel.doorsOpen)
        {
            yield return StartCoroutine(OpenDoors(currentTransitStructure != null ? currentTransitStructure.UseAlternativeEntry : false));
        }
        PersonController[] persons = Singleton<AirportController>.Instance.GetPersonsByReferenceIDs<PersonController>(vehicleModel.onboardPersonReferenceIDs);
        SetCurrentTransitStructure();
        // Evaluated once before the loop, so a flight that is dismissed part-way through does not
        // change the persons still to come.
        bool personsShouldLeave = vehicleModel.vehicleType == Enums.VehicleType.AirsideShuttleBus && (CurrentFlight == null || CurrentFlight.isDismissed);
        for (int i = 0; i < persons.Length; i++)
        {
            if (CantProceedWithAction(SetCurrentTransitStructure, 40, "TR6"))
            {
                yield break;
            }
            PersonController pc = persons[i];
            if(pc != null)
            {
                Transform boardingPoint = doorManager.GetBoardingPoint(Enums.VehicleDoorType.RandomAccessDoor);
                if (personsShouldLeave)
                {
                    pc.PersonModel.shouldLeaveAirport = true;
                }
                pc.PersonModel.Position = boardingPoint.position;
                pc.PersonModel.Rotation = boardingPoint.rotation;
                pc.PersonModel.shouldRun = false;
                pc.PersonModel.currentTransitStructureReferenceID = ServiceVehicleModel.currentTransitStructureReferenceID;
                pc.Floor = Floor;
                pc.Resume();
                // Removing each person as they leave keeps the onboard list accurate if the step
                // is cancelled midway through the loop.
                vehicleModel.onboardPersonReferenceIDs.Remove(pc.ReferenceID);
            }
            yield return Utils.RandomShortWaitForSeconds;
        }
        yield return StartCoroutine(CloseDoors(currentTransitStructure != null ? currentTransitStructure.UseAlternativeEntry : false));
        yield return Utils.oneSecondWait;
        if(CommercialFlight != null && vehicleModel.vehicleType == Enums.VehicleType.AirsideShuttleBus)
        {
            // Remote deboarding for the flight is marked complete when every deboarded arrival was
            // remotely deboarded, or when the job task controller reports no uncompleted
            // RemoteDeboardAircraft tasks for the flight. The current task ID is passed along with
            // the flight ID.
            if(CommercialFlight.nbrOfDeboardedArrivingPassengers == CommercialFlight.nbrOfRemoteDeboardedArrivingPassengers ||
                !Singleton<JobTaskController>.Instance.DoesUncompletedJobTasksByBusinessAndJobTaskTypeExist(CurrentJobTaskReferenceID, CommercialFlight.referenceID, Enums.VehicleJobTaskType.RemoteDeboardAircraft))
            {
                CommercialFlight.remoteDeboardingInProgress = false;
                CommercialFlight.remoteDeboardingCompleted = true;
            }
        }
        vehicleModel.onboardPersonReferenceIDs.Clear();
    }

    /// <summary>
    /// Pulls out of a transit stop. It closes the doors, waits for the service road node nearest
    /// the departure point to be free, claims that node so no other vehicle enters it while this
    /// one leaves, and then unparks and drives the exit path before releasing both the node and the
    /// stop.
    /// </summary>
    public IEnumerator ExitTransitStructure()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 30, "TR7"))
        {
            yield break;
        }
        if (vehicleModel.doorsOpen)
        {
            yield return StartCoroutine(CloseDoors(currentTransitStructure != null ? currentTransitStructure.UseAlternativeEntry : false));
        }
        Nodes.RoadNode nearestRoadNode = Singleton<TrafficController>.Instance.GetNearestNode(currentTransitStructure.GetEntryExitPoint(vehicleModel.vehicleType, Enums.TravelDirection.Departure, -1), Enums.RoadType.ServiceRoad);
        while (nearestRoadNode.IsOccupied(vehicleModel.referenceID, true, 1))
        {
            if (CantProceedWithAction(SetCurrentTransitStructure, 0, "TR8"))
            {
                yield break;
            }
            yield return Utils.veryShortWait;
        }
        nearestRoadNode.Occupy(vehicleModel.referenceID, false);
        UnparkSelf();
        if (CantProceedWithAction(SetCurrentTransitStructure, 0, "TR9"))
        {
            yield break;
        }
        yield return StartCoroutine(MoveThroughDirectPath(currentTransitStructure.GetExitPath(vehicleModel.vehicleType, Enums.TravelDirection.Departure, -1, Position), Enums.PathDirection.Forward));
        if (CantProceedWithAction(SetCurrentTransitStructure, 0, "TR10"))
        {
            yield break;
        }
        currentTransitStructure.Unoccupy(vehicleModel.referenceID);
        nearestRoadNode.Unoccupy(vehicleModel.referenceID);
        // Only job-task stops advance the object index. A DeboardOnboardPersons visit does not.
        if (ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
        {
            AttemptAdvancedJobTaskProgression();
        }
    }

    /// <summary>
    /// Each of these accessors reloads before returning, so callers outside the class get the
    /// current state rather than a stale cache. An empty string means there is no task.
    /// </summary>
    public string GetCurrentJobTaskFlightReferenceID()
    {
        SetCurrentJobTask();
        if (currentJobTask != null)
        {
            return currentJobTask.businessObjectReferenceID;
        }
        return "";
    }

    public JobTaskModelVehicle GetCurrentJobTask()
    {
        SetCurrentJobTask();
        return currentJobTask;
    }

    public PlaceableObject GetCurrentJobTaskObject()
    {
        SetCurrentJobTaskObject();
        return currentJobTaskObject;
    }

    /// <summary>
    /// Fuel trucks search for the nearest available depot by position, Unloading direction and
    /// hauled fuel type. A fluid supply truck uses its shipment's delivery target. Any other type
    /// leaves currentFuelDepot unchanged, and the ID is saved only when a depot was found.
    /// </summary>
    void GetFuelDepot()
    {
        if (vehicleModel.vehicleType == Enums.VehicleType.FuelTruckAvgas100LL || vehicleModel.vehicleType == Enums.VehicleType.FuelTruckJetA1)
        {
            currentFuelDepot = Singleton<BuildingController>.Instance.GetAvailableFuelDepot(transform.position, Enums.TransitDirection.Unloading, GetModel<FuelTruckModel>().hauledFuelType);
        }
        else if (vehicleModel.vehicleType == Enums.VehicleType.FluidSupplyTruck)
        {
            SetCurrentShipment();
            if (currentShipment != null)
            {
                currentFuelDepot = Singleton<BuildingController>.Instance.GetObjectByReferenceID<FuelDepotController>(currentShipment.shipmentDeliveryObjectReferenceID);
            }
            else
            {
                currentFuelDepot = null;
            }
        }
        if (currentFuelDepot != null)
        {
            ServiceVehicleModel.currentFuelDepotReferenceID = currentFuelDepot.ReferenceID;
        }
    }

    /// <summary>
    /// Searches by position within the assigned terminal. The ID is saved only on success, so a
    /// failed search is retried on the next check.
    /// </summary>
    void GetCateringDepot()
    {
        currentCateringDepot = Singleton<BuildingController>.Instance.GetAvailableCateringDepot(transform.position, AssignedTerminalNbr);
        if (currentCateringDepot != null)
        {
            ServiceVehicleModel.currentCateringDepotReferenceID = currentCateringDepot.ReferenceID;
        }
    }

    void GetWasteDepot()
    {
        currentWasteDepot = Singleton<BuildingController>.Instance.GetAvailableWasteDepot(transform.position, AssignedTerminalNbr);
        if (currentWasteDepot != null)
        {
            ServiceVehicleModel.currentWasteDepotReferenceID = currentWasteDepot.ReferenceID;
        }
    }

    /// <summary>
    /// De-icing trucks load fluid from the depot, and fluid supply trucks unload into it.
    /// </summary>
    void GetDeicingFluidDepot()
    {
        currentDeicingFluidDepot = Singleton<BuildingController>.Instance.GetAvailableDeicingFluidDepot(transform.position, vehicleModel.vehicleType == Enums.VehicleType.DeicingTruck ? Enums.TransitDirection.Loading : Enums.TransitDirection.Unloading);
        if (currentDeicingFluidDepot != null)
        {
            ServiceVehicleModel.currentDeicingFluidDepotReferenceID = currentDeicingFluidDepot.ReferenceID;
        }
    }

    /// <summary>
    /// Only shuttle buses and service cars have stop types, and each picks a random available stop
    /// of its kind. Other types leave the field unchanged.
    /// </summary>
    void GetTransitStructure()
    {
        if (vehicleModel.vehicleType == Enums.VehicleType.AirsideShuttleBus)
        {
            currentTransitStructure = Singleton<AirportController>.Instance.GetAvailableTransitStructure(Enums.StructureType.AirsideShuttleBusStop, Enums.QueueableObjectPreferenceType.Random, transform.position);
        }
        else if (vehicleModel.vehicleType == Enums.VehicleType.ServiceCar)
        {
            currentTransitStructure = Singleton<AirportController>.Instance.GetAvailableTransitStructure(Enums.StructureType.ServiceCarStop, Enums.QueueableObjectPreferenceType.Random, transform.position);
        }
        if (currentTransitStructure != null)
        {
            ServiceVehicleModel.currentTransitStructureReferenceID = currentTransitStructure.ReferenceID;
        }
    }

    /// <summary>
    /// Matches both the structure type and the size against every entry.
    /// </summary>
    public bool CanConnectWithStructure(Enums.StructureType structure, Enums.ThreeStepScale size)
    {
        for (int i = 0; i < ConnectableStructureTypes.Length; i++)
        {
            if (ConnectableStructureTypes[i].Item1 == structure && ConnectableStructureTypes[i].Item2 == size)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsConnected(Enums.ConnectableObjectType connectableObjectType)
    {
        return false;
    }

    public bool ConnectionExists(string attemptedConnectionObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
    {
        return false;
    }

    public bool MultipleConnectionsPossible(Enums.ConnectableObjectType connectableObjectType)
    {
        return false;
    }

    /// <summary>
    /// Connecting to a structure makes it the vehicle's assigned parking object. The other
    /// connection members report no connections and ignore removals.
    /// </summary>
    public void ConnectObject(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
    {
        AssignParkingObject(connectedObjectReferenceID);
    }

    public List<ConnectedObjectDataPackage> GetConnectedObjects()
    {
        return new List<ConnectedObjectDataPackage>();
    }

    public void ClearConnectedObjectConnection(string connectedObjectReferenceIDToRemove)
    {
    }

    /// <summary>
    /// Police cars use security parking, ambulances and fire trucks use emergency response parking,
    /// and every other type may use any non-job-task parking.
    /// </summary>
    Enums.VehicleParkingObjectType GetVehicleParkingObjectType()
    {
        if (vehicleModel.vehicleType == Enums.VehicleType.AirportPoliceCar)
        {
            return Enums.VehicleParkingObjectType.SecurityObject;
        }
        else if (vehicleModel.vehicleType == Enums.VehicleType.Ambulance || vehicleModel.vehicleType == Enums.VehicleType.FireTruck)
        {
            return Enums.VehicleParkingObjectType.EmergencyResponseObject;
        }
        return Enums.VehicleParkingObjectType.AnyNonJobTask;
    }

    /// <summary>
    /// Advances one Z rotation step. The caller raises lerpValue from 0 to 1 over successive
    /// frames, and LerpAngle takes the shortest way round. X is forced to 0 and Y is kept. It
    /// reports completion once the normalized angle is within 0.1 degrees of the target. Example:
    /// start 0, target 90, lerp 0.5 sets 45 and returns false, and lerp 1 sets 90 and returns true.
    /// </summary>
    protected bool IsZTransformRotationComplete(Transform transformToRotate, float startRotation, float targetRotation, float lerpValue, bool rotateLocally = false)
    {
        float rotationZ = Mathf.LerpAngle(startRotation, targetRotation, lerpValue);
        if (rotateLocally)
        {
            transformToRotate.localEulerAngles = new Vector3(0.0f, transformToRotate.localEulerAngles.y, rotationZ);
        }
        else
        {
            transformToRotate.eulerAngles = new Vector3(0.0f, transformToRotate.eulerAngles.y, rotationZ);
        }
        return Utils.Approximately(Utils.CorrectNegativeAngleValueAlt(rotateLocally ? transformToRotate.localEulerAngles.z : transformToRotate.eulerAngles.z), Utils.CorrectNegativeAngleValueAlt(targetRotation), 0.1f);
    }

    /// <summary>
    /// Same as the Z version but always in local space, with X forced to 0 and Z kept.
    /// </summary>
    protected bool IsYTransformRotationComplete(Transform transformToRotate, float startRotation, float targetRotation, float lerpValue)
    {
        float rotationY = Mathf.LerpAngle(startRotation, targetRotation, lerpValue);
        transformToRotate.localEulerAngles = new Vector3(0.0f, rotationY, transformToRotate.localEulerAngles.z);
        return Utils.Approximately(Utils.CorrectNegativeAngleValueAlt(transformToRotate.localEulerAngles.y), Utils.CorrectNegativeAngleValueAlt(targetRotation), 0.1f);
    }

    /// <summary>
    /// Moves the transform along local X only, zeroing local Y and Z. Mathf.Approximately uses a
    /// very small tolerance, so in practice this returns true only when lerpValue reaches 1.
    /// </summary>
    protected bool IsTransformExtensionComplete(Transform transformToExtend, float startPosition, float targetPosition, float lerpValue)
    {
        float tempSX = Mathf.Lerp(startPosition, targetPosition, lerpValue);
        transformToExtend.localPosition = new Vector3(tempSX, 0.0f, 0.0f);
        return Mathf.Approximately(transformToExtend.localPosition.x, targetPosition);
    }

    /*
     * Set current parking object methods
     */
    protected void SetCurrentFuelDepot()
    {
        // The SetCurrent methods keep a cached object, or reload it from the saved ID. They always
        // copy the result into dependencyObject, so CantProceedWithAction cancels when it is null.
        if (currentFuelDepot == null)
        {
            currentFuelDepot = Singleton<BuildingController>.Instance.GetObjectByReferenceID<FuelDepotController>(ServiceVehicleModel.currentFuelDepotReferenceID);
        }
        dependencyObject = currentFuelDepot;
    }

    protected void SetCurrentCateringDepot()
    {
        if (currentCateringDepot == null)
        {
            currentCateringDepot = Singleton<BuildingController>.Instance.GetObjectByReferenceID<CateringDepotController>(ServiceVehicleModel.currentCateringDepotReferenceID);
        }
        dependencyObject = currentCateringDepot;
    }

    protected void SetCurrentWasteDepot()
    {
        if (currentWasteDepot == null)
        {
            currentWasteDepot = Singleton<BuildingController>.Instance.GetObjectByReferenceID<WasteDepotController>(ServiceVehicleModel.currentWasteDepotReferenceID);
        }
        dependencyObject = currentWasteDepot;
    }

    protected void SetCurrentDeicingFluidDepot()
    {
        if (currentDeicingFluidDepot == null)
        {
            currentDeicingFluidDepot = Singleton<BuildingController>.Instance.GetObjectByReferenceID<DeicingFluidDepotController>(ServiceVehicleModel.currentDeicingFluidDepotReferenceID);
        }
        dependencyObject = currentDeicingFluidDepot;
    }

    /// <summary>
    /// During a job task the stop comes from the job task's object list at
    /// currentJobTaskObjectReferenceIDIndex. Otherwise it comes from the saved stop ID. A cached
    /// stop writes its ID back to the model so the ID matches the cache. A structure that is not a
    /// TransitStructureController gives null.
    /// </summary>
    protected void SetCurrentTransitStructure()
    {
        if (currentTransitStructure == null)
        {
            if (ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
            {
                SetCurrentJobTask();
                currentTransitStructure = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex]) as TransitStructureController;
            }
            else
            {
                currentTransitStructure = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(ServiceVehicleModel.currentTransitStructureReferenceID) as TransitStructureController;
            }
        }
        else
        {
            ServiceVehicleModel.currentTransitStructureReferenceID = currentTransitStructure.ReferenceID;
        }
        dependencyObject = currentTransitStructure as PlaceableObject;
    }

    /// <summary>
    /// Never cached. It re-queries JobTaskController on each call, so a task removed there shows up
    /// as null on the next call.
    /// </summary>
    protected void SetCurrentJobTask()
    {
        currentJobTask = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelVehicle>(ServiceVehicleModel.currentJobTaskReferenceID);
    }

    /// <summary>
    /// The index is clamped to the last valid entry. Example: a task with one object and index 1
    /// resolves to object 0, so single-object tasks still work after the index flips.
    /// </summary>
    protected void SetCurrentJobTaskObject()
    {
        SetCurrentJobTask();
        if (currentJobTask != null)
        {
            currentJobTaskObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[Utils.ClampMax(ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex, currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs.Length - 1)]);
        }
        else if (currentJobTask == null)
        {
            currentJobTaskObject = null;
        }
        dependencyObject = currentJobTaskObject;
    }

    /// <summary>
    /// Shows the current supplier's logo on fuel, fluid supply and catering trucks, passing null
    /// when no supplier exists. Airport-owned vehicles with a logo sprite get the rendered airport
    /// logo, and some variants get a different placement.
    /// </summary>
    public void AttemptSetSpecialVehicleGraphics()
    {
        switch (vehicleModel.vehicleType)
        {
            case Enums.VehicleType.FuelTruck:
            case Enums.VehicleType.FuelTruckAvgas100LL:
            case Enums.VehicleType.FuelTruckJetA1:
                if (SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier != null)
                {
                    SetCompanyLogo(SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier.BusinessLogo);
                }
                else
                {
                    SetCompanyLogo(null);
                }
                break;
            case Enums.VehicleType.FluidSupplyTruck:
                SetCurrentShipment();
                if (currentShipment != null)
                {
                    // The supplier is chosen by the shipment's content. De-icing fluid uses the
                    // de-icing fluid supplier, and any other content uses the aviation fuel
                    // supplier. A fluid supply truck without a shipment keeps whatever logo it
                    // had.
                    if (currentShipment.contentType == Enums.DeliveryContentType.DeicingFluid && SingletonNonDestroy<BusinessController>.Instance.CurrentDeicingFluidSupplier != null)
                    {
                        SetCompanyLogo(SingletonNonDestroy<BusinessController>.Instance.CurrentDeicingFluidSupplier.BusinessLogo);
                    }
                    else if (currentShipment.contentType != Enums.DeliveryContentType.DeicingFluid && SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier != null)
                    {
                        SetCompanyLogo(SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier.BusinessLogo);
                    }
                    else
                    {
                        SetCompanyLogo(null);
                    }
                }
                break;
            case Enums.VehicleType.CateringTruck:
                if (SingletonNonDestroy<BusinessController>.Instance.CurrentCateringFoodSupplier != null)
                {
                    SetCompanyLogo(SingletonNonDestroy<BusinessController>.Instance.CurrentCateringFoodSupplier.BusinessLogo);
                }
                else
                {
                    SetCompanyLogo(null);
                }
                break;
            default:
                break;
        }
        if (vehicleModel.isOwnedByAirport && airportLogo != null)
        {
            airportLogo.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.GetRenderedAirportLogo();
            if (vehicleModel.vehicleType == Enums.VehicleType.FuelTruckAvgas100LL || vehicleModel.vehicleType == Enums.VehicleType.FuelTruckJetA1)
            {
                // Fuel truck variant 1 with a trailer gets its logo moved, turned 90 degrees and
                // shrunk to 0.3. This replaces the 1.5 times enlargement applied in Initialize.
                if (vehicleModel.variationIndex == 1 && shouldAttachTrailer)
                {
                    airportLogo.transform.localPosition = new Vector2(0.75f, 0.0f);
                    airportLogo.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
                    airportLogo.transform.localScale = new Vector3(0.3f, 0.3f, 1.0f);
                }
            }
            else if(vehicleModel.vehicleType == Enums.VehicleType.ServiceTruck)
            {
                if(vehicleModel.variationIndex == 2)
                {
                    airportLogo.transform.localPosition = new Vector2(0.6f, 0.0f);
                    airportLogo.transform.localScale = new Vector3(0.2f, 0.2f, 1.0f);
                }
            }
        }
    }

    public void IncreaseNodeOccupation(Enums.TrailerType trailerType)
    {
        IncreaseNodesToOccupyByTrailerType(1, trailerType);
    }

    /// <summary>
    /// Spawns a scripted walker for visual work at the vehicle. Employees come from the object
    /// pool, are marked as hired and working, and are registered with the airport's person list.
    /// Passengers are taken from the current commercial flight's arrivals, so CommercialFlight must
    /// exist for that branch. Every agent is tracked in spawnedDummyAgents for removal.
    /// </summary>
    protected void SpawnDummyAgent(Transform spawnPoint, Transform targetPoint, Enums.PersonType personType, Enums.EmployeeType employeeType = Enums.EmployeeType.All, bool disableRenderingOnComplete = true)
    {
        if(spawnedDummyAgents == null)
        {
            spawnedDummyAgents = new List<PersonController>();
        }
        PersonController pc;
        if (personType == Enums.PersonType.Employee)
        {
            EmployeeController ec = Singleton<ObjectPoolController>.Instance.GetEmployee();
            ec.Initialize(employeeType);
            pc = ec;
            ec.EmployeeModel.isHired = true;
            ec.EmployeeModel.isWorking = true;
            ec.EmployeeModel.isPerformingJobTask = true;
        }
        else
        {
            PassengerController passengerController = CommercialFlight.GetPassenger(Enums.TravelDirection.Arrival, true);
            passengerController.Initialize();
            pc = passengerController;
        }
        // Each agent is given global zone access on floor 0 and placed at the spawn point before
        // launch, and is then sent to the target at walking speed 2.5 when a target is given.
        pc.PersonModel.ignoreActivityExecution = true;
        pc.PersonModel.isAtAirport = true;
        pc.PersonModel.permissions.globalAccess = true;
        pc.PersonModel.currentGenericZoneType = Enums.GenericZoneType.GlobalZone;
        pc.PersonModel.currentSpecificZoneType = Enums.SpecificZoneType.None;
        pc.PersonModel.permissions.AddToAllowedGenericZoneType(Enums.GenericZoneType.GlobalZone);
        pc.isInside = false;
        pc.Position = spawnPoint.position;
        pc.Rotation = Quaternion.Euler(spawnPoint.eulerAngles);
        pc.Floor = 0;
        if(personType == Enums.PersonType.Employee)
        {
            Singleton<AirportController>.Instance.AddPersonToList(pc);
        }
        spawnedDummyAgents.Add(pc);
        pc.Launch();
        pc.PersonModel.moveData.SetSpeed(2.5f, true);
        if (targetPoint != null)
        {
            pc.InvokeGoToPosition(targetPoint.position, targetPoint.eulerAngles, disableRenderingOnComplete);
        }
    }

    /// <summary>
    /// Called at the end of every ResetServiceVehicleActivity, so dummy agents never outlive the
    /// activity that spawned them.
    /// </summary>
    protected void RemoveSpawnedJobTaskAgents()
    {
        if(spawnedDummyAgents != null)
        {
            for(int i = 0; i < spawnedDummyAgents.Count; i++)
            {
                spawnedDummyAgents[i].RemovePersonFromWorld(true);
            }
            spawnedDummyAgents.Clear();
        }
    }

    /// <summary>
    /// Clears everything tied to the ending activity: road nodes, checkpoint, depot and stop
    /// references, parking when appropriate, job task outcome, the highlight, emergency state and
    /// dummy agents. It runs before EvaluateActivityExecution records the failure, so it can
    /// suppress that record for checkpoint retries.
    /// </summary>
    virtual protected void ResetServiceVehicleActivity(Enums.ServiceVehicleActivity serviceVehicleActivity, bool activityUnsuccessful, string evaluationMessage)
    {
        ServiceVehicleModel pvc = ServiceVehicleModel;
        ReleaseAllNodes();
        if (activityUnsuccessful)
        {
            if (!string.IsNullOrEmpty(vehicleModel.currentCheckPointReferenceID))
            {
                // A checkpoint that fails on the way in is remembered. Unless every road
                // checkpoint in the world has failed, the failure is not recorded, so
                // GoingToAirport stays selectable and is retried. Example: with 3 checkpoints and
                // 1 failed, the vehicle retries, and once all 3 have failed the failure is
                // recorded normally.
                if (serviceVehicleActivity == Enums.ServiceVehicleActivity.GoingToAirport)
                {
                    failedCheckPointsList.Add(vehicleModel.currentCheckPointReferenceID);
                    if (failedCheckPointsList.Count != Singleton<BuildingController>.Instance.GetNbrOfSpecificStructureTypesInWorld(Enums.StructureType.RoadCheckPoint))
                    {
                        ignoreSetFailedActivity = true;
                        pvc.recentFailedActivity = Enums.ServiceVehicleActivity.None;
                    }
                }
            }
        }
        vehicleModel.currentCheckPointReferenceID = "";
        currentCheckPoint = null;

        currentFuelDepot = null;
        pvc.currentFuelDepotReferenceID = "";
        currentCateringDepot = null;
        pvc.currentCateringDepotReferenceID = "";
        currentWasteDepot = null;
        pvc.currentWasteDepotReferenceID = "";
        currentDeicingFluidDepot = null;
        pvc.currentDeicingFluidDepotReferenceID = "";

        currentTransitStructure = null;
        pvc.currentTransitStructureReferenceID = "";

        // Set only when leaving the airport succeeded. AttemptSpawnJobTaskTrailers checks it to
        // avoid adding trailers to a vehicle about to go.
        destroyImminent = serviceVehicleActivity == Enums.ServiceVehicleActivity.LeavingAirport && !activityUnsuccessful;
        bool currentlyParked = IsAtCurrentParkingObject();
        // Parking is dropped when the vehicle is not parked at its current object, or when that
        // object is a generic job task object it only occupied for the task.
        if (!currentlyParked || (activityUnsuccessful && !currentlyParked) || currentParkingObject.ParkingObjectType == Enums.VehicleParkingObjectType.GeneircJobTaskObject)
        {
            ResetCurrentParkingObject();
            UnparkSelf();
        }
        // Service trucks and fire trucks skip the job task outcome handling below.
        if (vehicleModel.vehicleType != Enums.VehicleType.ServiceTruck && vehicleModel.vehicleType != Enums.VehicleType.FireTruck)
        {
            if (pvc.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
            {
                // An empty vehicle completes or fails the task according to the outcome. A vehicle
                // still carrying persons returns the task only when its flight is gone or its
                // turnaround is complete, and otherwise keeps it to carry on.
                if (pvc.onboardPersonReferenceIDs.Count == 0)
                {
                    EvaluateServiceVehicleJobTaskExecution(activityUnsuccessful);
                }
                else if (CurrentFlight == null || CurrentFlight.IsTurnaroundComplete(vehicleModel.vehicleType))
                {
                    Singleton<JobTaskController>.Instance.ResetJobTask(currentJobTask, this, pathFound, pvc.currentJobTaskObjectReferenceIDIndex);
                    ResetServiceVehicleJobTask(!IsEmergencyVehicle);
                }
            }
            else if (HasAssignedJobTask && vehicleModel.roadType == Enums.RoadType.PublicRoad)
            {
                vehicleModel.isAtAirport = false;
                EvaluateServiceVehicleJobTaskExecution(true);
            }
        }
        shouldCancelCurrentActivity = false;
        Singleton<MultipleSelectionHighlightContoller>.Instance.AttemptDeleteSelectionHighlighter(Reference);
        if (IsEmergencyVehicle)
        {
            SetEmergencyState(false);
        }
        ForceSetNonReverse();
        RemoveSpawnedJobTaskAgents();
    }

    /// <summary>
    /// Failure remembers the task ID, which keeps CanAssignJobTask from giving it back at once, and
    /// returns it to JobTaskController. Success completes it. Either way the vehicle drops the
    /// task, and non-emergency vehicles re-register as available.
    /// </summary>
    protected void EvaluateServiceVehicleJobTaskExecution(bool activityUnsuccessful)
    {
        SetCurrentJobTask();
        if (currentJobTask != null)
        {
            if (activityUnsuccessful)
            {
                recentlyFailedJobTaskReferenceID = currentJobTask.referenceID;
                Singleton<JobTaskController>.Instance.ResetJobTask(currentJobTask, this, pathFound, ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex);
            }
            else
            {
                Singleton<JobTaskController>.Instance.CompleteJobTask(currentJobTask, true);
            }
        }
        ResetServiceVehicleJobTask(!IsEmergencyVehicle);
    }

    /// <summary>
    /// Clears the task ID and both cached task references. Passing false keeps the vehicle off the
    /// availability list, as the leaving and emergency paths do.
    /// </summary>
    protected void ResetServiceVehicleJobTask(bool shouldAttemptToAddSelfAsAvailableForJobTask = true)
    {
        ServiceVehicleModel.currentJobTaskReferenceID = "";
        currentJobTask = null;
        currentJobTaskObject = null;
        if (shouldAttemptToAddSelfAsAvailableForJobTask)
        {
            AttemptAddSelfAsAvailableForJobTask();
        }
    }

    /// <summary>
    /// The failed-path notification is removed only while the vehicle is on a job task whose
    /// physical object still exists.
    /// </summary>
    public override void AttemptRemoveWorldNotification()
    {
        if(ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
        {
            SetCurrentJobTask();
            if(currentJobTask != null && currentJobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
            {
                SetCurrentJobTaskObject();
                if(currentJobTaskObject != null)
                {
                    Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.VehicleFailedPath, ReferenceBytes);
                }
            }
        }
    }

    /// <summary>
    /// Stores the failure together with its path data for GenericAnalyzeState and
    /// InvokeInvestigationState. Only one failed activity is held at a time, and a new one
    /// overwrites the old.
    /// </summary>
    void AddActivityAsRecentlyFailed(Enums.ServiceVehicleActivity failedActivity, bool activityFailureCausedByPathIssue, Vector3 activityStartPosition, Vector3 activityTargetPosition)
    {
        ServiceVehicleModel pvc = ServiceVehicleModel;
        pvc.recentFailedActivity = failedActivity;
        pvc.recentFailedActivityCausedByPathError = activityFailureCausedByPathIssue;
        pvc.recentFailedActivityStartPos = activityStartPosition;
        pvc.recentFailedActivityEndPos = activityTargetPosition;
    }

    protected bool ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity serviceVehicleActivity)
    {
        return ServiceVehicleModel.recentFailedActivity != serviceVehicleActivity;
    }

    /// <summary>
    /// The recorded time minus the current time becomes more negative as time passes. Job task
    /// failures expire after 2.5 minutes and all others after 5. Example: recorded at 10:00 and
    /// checked at 10:03 gives -3 minutes, which clears a job task failure but not a parking
    /// failure.
    /// </summary>
    void AnalyzeRecentlyFailedActivitity()
    {
        if (ServiceVehicleModel.recentFailedActivity != Enums.ServiceVehicleActivity.None)
        {
            if(vehicleModel.failedActivityRecordingTime != null)
            {
                System.TimeSpan recordedTimeDifference = vehicleModel.failedActivityRecordingTime.Time - Singleton<TimeController>.Instance.GetCurrentContinuousTime();
                float refreshTime = -5.0f;

                if (ServiceVehicleModel.recentFailedActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
                {
                    refreshTime = -2.5f;
                }

                if (recordedTimeDifference.TotalMinutes <= refreshTime)
                {
                    ResetRecentlyFailedActivity();
                }
            }
        }
    }

    /// <summary>
    /// The failed job task ID is cleared only when the failure being reset is a job task failure,
    /// which lets CanAssignJobTask offer that task again.
    /// </summary>
    protected void ResetRecentlyFailedActivity()
    {
        ServiceVehicleModel pvc = ServiceVehicleModel;
        if (pvc.recentFailedActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
        {
            recentlyFailedJobTaskReferenceID = "";
        }
        pvc.recentFailedActivity = Enums.ServiceVehicleActivity.None;
        pvc.recentFailedActivityCausedByPathError = false;
        pvc.recentFailedActivityStartPos = Vector3.zero;
        pvc.recentFailedActivityEndPos = Vector3.zero;
    }

    /// <summary>
    /// Turning on lights and flashing with sirens disabled is used once parked at the scene.
    /// Turning the state off also stops the siren.
    /// </summary>
    protected void SetEmergencyState(bool status, bool disableSirens = false)
    {
        lightManager.EnableDisableEmergencyLights(status);
        if (status)
        {
            lightManager.InitiateFlashEmergencyLights();
            if (!disableSirens)
            {
                audioManager.PlaySirenSound();
            }
            else
            {
                audioManager.StopSirenSound();
            }
        }
        else
        {
            audioManager.StopSirenSound();
        }
    }

    /// <summary>
    /// Acts only for failures caused by pathfinding. It reveals zones and rooms, shows the failed
    /// path between the recorded start and end, and centers the camera. It returns false in both
    /// cases.
    /// </summary>
    public override bool InvokeInvestigationState()
    {
        if (ServiceVehicleModel.recentFailedActivityCausedByPathError)
        {
            Singleton<UIController>.Instance.ShowHideZones(true);
            Singleton<UIController>.Instance.ShowHideRooms(true);
            SelectionHighlighterData targetSelectionHighlighterData = new SelectionHighlighterData(this, Reference, Vector3.one, 0);
            Singleton<AirportController>.Instance.InvestigateFailedPath(ServiceVehicleModel.recentFailedActivityStartPos, ServiceVehicleModel.recentFailedActivityEndPos, Enums.InteractableObjectType.Vehicle, targetSelectionHighlighterData);
            Singleton<CameraController>.Instance.CenterCameraOnObject(FloorPosition, 5.0f);
        }
        return false;
    }

    /// <summary>
    /// Any ServiceVehicleController, subclasses included, can be multi-selected together.
    /// </summary>
    public bool IsMultiCompatible(IMultiSelectable other)
    {
        if(other is ServiceVehicleController)
        {
            return true;
        }
        return false;
    }

    public void HighlightSelected(bool status)
    {
        
    }

    /// <summary>
    /// After loading, duplicate step descriptions are removed for every type except fire trucks,
    /// whose chain deliberately repeats job object steps.
    /// </summary>
    public override void RestoreVehicleFromSerialization(VehicleModel vm)
    {
        base.RestoreVehicleFromSerialization(vm);
        if (vehicleModel.vehicleType != Enums.VehicleType.FireTruck)
        {
            ServiceVehicleModel.RemoveActionDuplicates();
        }
    }

    /// <summary>
    /// Restores trailers after a load. A vehicle mid-way through a task that needs trailers but has
    /// none attached gets them again, with 0 as the third argument whatever the task's direction.
    /// </summary>
    protected void VerifyTrailerState()
    {
        if(ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
        {
            SetCurrentJobTask();
            if(currentJobTask != null && currentJobTask.isTrailerRequired)
            {
                SetCurrentAttachedTrailer();
                if(currentAttachedTrailer == null)
                {
                    AttachTrailer(currentJobTask.trailerType, currentJobTask.nbrOfTrailers, 0);
                }
            }
        }
    }
}
