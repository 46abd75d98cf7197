/*
 * Keeps every employee and vehicle job task of the airport and, about once per wait interval,
 * matches tasks that are due to agents that are free. InitializeJobTaskController builds the
 * collections, subscribes to minute ticks and starts the AnalyzeJobTaskDemand coroutine. After
 * loading finishes, each tick of that coroutine checks every task, regenerates continuous and
 * patrol tasks, drops flagged tasks, and runs two dispatch passes: prioritized tasks first, then
 * all tasks. Tasks enter through the Create methods or deserialization via AddJobTaskToCollections
 * and leave through RemoveJobTaskFromCollections inside the tick. Agents are added to and removed
 * from the availability lists from outside. The rest of the class tracks white-collar working
 * hours, patrol routes, terminal assignments of agents and the notification for unclaimed tasks.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs as a scene singleton. Because it implements IObserverMinutesTimeInstant and subscribes to
/// TimeController in InitializeJobTaskController, it gets NotifyMinuteHasPassedInstant once per
/// game minute from then on.
/// </summary>
public class JobTaskController : Singleton<JobTaskController>, IObserverMinutesTimeInstant
{
    //All Jobtask Collections
    private Dictionary<string, JobTaskModel> allJobTasksDictionary = null;
    /// <summary>
    /// Master list of every live task, in insertion order, and the list most queries scan.
    /// allJobTasksDictionary holds the same tasks keyed by referenceID. The two are only changed
    /// together, in AddJobTaskToCollections and RemoveJobTaskFromCollections, so they must stay in
    /// step.
    /// </summary>
    public DynamicArray<JobTaskModel> allJobTasksArray = null;
    /// <summary>
    /// Employee-only subset of allJobTasksArray, filled and emptied alongside it.
    /// GetNbrOfJobTasksByAgentType reads it so it does not have to type-check the master list.
    /// </summary>
    public DynamicArray<JobTaskModelEmployee> allEmployeeJobTasksArray = null;
    /// <summary>
    /// Vehicle-only subset of allJobTasksArray, kept in step with it the same way as the employee
    /// subset.
    /// </summary>
    public DynamicArray<JobTaskModelVehicle> allVehicleJobTasksArray = null;

    //Calculated Jobtask Collections
    private List<JobTaskModel>[] availableSortedEmployeeJobTaskLists = null;
    /// <summary>
    /// Tasks waiting for an agent, bucketed by (int)EmployeeType or (int)VehicleType. Bucket i of
    /// the task lists pairs with bucket i of the agent lists in dispatch, so an agent is only ever
    /// matched with tasks of its own employee or vehicle type.
    /// </summary>
    private List<JobTaskModel>[] availableSortedVehicleJobTaskLists = null;

    //Patrol Route
    public const int MAX_PATROL_ROUTE_LENGTH = 50;

    //Availability Lists
    private List<IJobTaskAgent> availableJobTaskAgents = null;
    /// <summary>
    /// Free agents bucketed with the same enum indexing as the task buckets. Entries are added by
    /// AddToJobTaskAgentAvailabilityList and taken out when an agent is given a task.
    /// </summary>
    private List<IJobTaskAgent>[] availableSortedEmployeeJobTaskAgentLists = null;
    /// <summary>
    /// Vehicle counterpart of the employee agent buckets, indexed by (int)VehicleType.
    /// </summary>
    private List<IJobTaskAgent>[] availableSortedVehicleJobTaskAgentLists = null;

    //White Collar Employees
    private List<EmployeeModel> allAdmins = new List<EmployeeModel>();
    private List<EmployeeModel> allExecutives = new List<EmployeeModel>();
    /// <summary>
    /// Last applied working state for each white-collar group. CheckShouldEmployeesWork compares
    /// against it so that isWorking is written to the employees only when the state flips, not
    /// every minute.
    /// </summary>
    private bool adminsAreWorking;
    private bool executivesAreWorking;
    /// <summary>
    /// Buffer for tasks flagged during the tick loop. They are removed only after the loop
    /// finishes, so allJobTasksArray is never shrunk while it is being indexed.
    /// </summary>
    private List<JobTaskModel> jobTasksToRemove = null;

    //JobTaskController Data
    private JobTaskData jobTaskData = new JobTaskData();

    //Working References
    private IJobTaskObject tempJobTaskObject;
    /// <summary>
    /// During a dispatch pass these two fields point at either the employee or the vehicle bucket
    /// arrays. AssignClosestJobTaskAgentToClosestJobTask reads the agent field again to get the
    /// live bucket, so it must not be retargeted while that coroutine runs.
    /// </summary>
    private List<IJobTaskAgent>[] availableSortedJobTaskAgentLists;
    private List<JobTaskModel>[] availableSortedJobTaskLists;
    private JobTaskModel tempJobTask;
    private IJobTaskAgent tempJobTaskAgent;
    private List<IJobTaskAgent> tempAvailableSortedJobTaskAgentsList;
    private List<JobTaskModel> tempAvailableSortedJobTaskList;
    private JobTaskModelEmployee tempEmployeeJobTask;
    private JobTaskModelVehicle tempVehicleJobTask;
    /// <summary>
    /// Start location of the first unclaimed task found by the terminal queries. It is used as the
    /// position of the unclaimed-terminal notification and is reset to default when no terminal has
    /// unclaimed tasks.
    /// </summary>
    private Vector3 defaultUnassignedJobTaskTerminalPosition;
    /// <summary>
    /// True while an unclaimed-terminal notification is shown, so a second one is not spawned and
    /// the shown one can be removed later.
    /// </summary>
    private bool hasSpawnedUnclaimedTerminalNotification;
    /// <summary>
    /// Working copy of one agent bucket for a dispatch pass. Agents bound to a stand are dropped
    /// from this copy without touching the live bucket.
    /// </summary>
    private List<IJobTaskAgent> availableSortedJobTaskAgentsListToSort = new List<IJobTaskAgent>();
    private List<JobTaskModel> availableSortedJobTaskListToSort = new List<JobTaskModel>();
    /// <summary>
    /// Reused across calls to avoid allocations. AssignClosestJobTaskAgentToClosestJobTask clears
    /// both lists on entry. This is safe only because the tick runs one dispatch at a time and
    /// waits for each to finish.
    /// </summary>
    private readonly List<ClosestJobTaskPair> closestJobTaskPairs = new List<ClosestJobTaskPair>();
    private readonly List<JobTaskModel> unassignedJobTaskBacklog = new List<JobTaskModel>();

    //Properties
    public int nbrAvailableJobTaskAgents = 0;
    public List<JobTaskModelEmployee> allEmployeeJobTasksReferenceList = null;
    public List<JobTaskModelVehicle> allVehicleJobTasksReferenceList = null;
    /// <summary>
    /// Set when a patrol with a route length of at least 4 exists, by CreateNewPatrol or recomputed
    /// in SetJobTaskData. RemovePatrol never clears these flags.
    /// </summary>
    public bool hasInsidePatrol = false;
    public bool hasOutsidePatrol = false;
    /// <summary>
    /// Latches true the first time a patrol is removed with fromButton set, and is never reset in
    /// this class.
    /// </summary>
    public bool hasDeletedPatrol = false;
    public JobTaskData JobTaskData { get => jobTaskData; }

    /// <summary>
    /// Must run before any other member is used, because every collection stays null until here.
    /// The subscription and the coroutine come last so that minute ticks and the first tick only
    /// ever see built collections.
    /// </summary>
    public void InitializeJobTaskController()
    {
        //Initialize Dictionaries
        allJobTasksDictionary = new Dictionary<string, JobTaskModel>();
        allJobTasksArray = new DynamicArray<JobTaskModel>(64, true);
        allEmployeeJobTasksArray = new DynamicArray<JobTaskModelEmployee>(64, true);
        allVehicleJobTasksArray = new DynamicArray<JobTaskModelVehicle>(64, true);

        //Initialize Calculated Lists
        availableSortedEmployeeJobTaskLists = new List<JobTaskModel>[Enum.GetNames(typeof(Enums.EmployeeType)).Length];
        availableSortedVehicleJobTaskLists = new List<JobTaskModel>[Enum.GetNames(typeof(Enums.VehicleType)).Length];
        // One list per enum name, so any employee or vehicle type value cast to int selects an
        // existing bucket.
        for (int i = 0; i < availableSortedEmployeeJobTaskLists.Length; i++)
        {
            availableSortedEmployeeJobTaskLists[i] = new List<JobTaskModel>();
        }
        for (int i = 0; i < availableSortedVehicleJobTaskLists.Length; i++)
        {
            availableSortedVehicleJobTaskLists[i] = new List<JobTaskModel>();
        }

        //Initialize Availability Lists
        availableJobTaskAgents = new List<IJobTaskAgent>();
        availableSortedEmployeeJobTaskAgentLists = new List<IJobTaskAgent>[Enum.GetNames(typeof(Enums.EmployeeType)).Length];
        availableSortedVehicleJobTaskAgentLists = new List<IJobTaskAgent>[Enum.GetNames(typeof(Enums.VehicleType)).Length];
        for (int i = 0; i < availableSortedEmployeeJobTaskAgentLists.Length; i++)
        {
            availableSortedEmployeeJobTaskAgentLists[i] = new List<IJobTaskAgent>();
        }
        for (int i = 0; i < availableSortedVehicleJobTaskAgentLists.Length; i++)
        {
            availableSortedVehicleJobTaskAgentLists[i] = new List<IJobTaskAgent>();
        }

        jobTasksToRemove = new List<JobTaskModel>();

        //Initialize Admins and Executives
        adminsAreWorking = IsEmployeeWorkingHours(Enums.WhiteCollarEmployeeType.Admin);
        // Seeds the cached flags from the current time. The first minute tick then only pushes a
        // working state when it really changes.
        executivesAreWorking = IsEmployeeWorkingHours(Enums.WhiteCollarEmployeeType.Executive);

        // From now on NotifyMinuteHasPassedInstant is called every game minute to update
        // white-collar working status.
        Singleton<TimeController>.Instance.Subscribe(this);

        // Starts the endless tick loop. It waits on its own until loading is complete.
        StartCoroutine(AnalyzeJobTaskDemand());
    }

    /// <summary>
    /// Endless per-tick loop that drives the whole task lifecycle. The order inside one tick is:
    /// validate and time out tasks, regenerate continuous tasks, add patrol tasks, remove flagged
    /// tasks, then dispatch twice. Each dispatch is awaited before the next, then housekeeping
    /// counters run and the loop waits.
    /// </summary>
    private IEnumerator AnalyzeJobTaskDemand()
    {
        PlaceableObject tempPlaceableObject = null;
        IJobTaskObject tempJobTaskObject = null;

        // Counts ticks. When it reaches 10, orphaned terminal assignments are reset and the count
        // restarts at 0, so the reset runs on every 11th tick.
        int jobTaskAgentTerminalOrphanCounter = 0;
        // Drives the unclaimed-task notifications over a 61-tick cycle. At 30 the employee check
        // runs and the count moves on. At 60 the vehicle check runs and the count returns to 0.
        // Every other value just increments.
        int unclaimedJobTasksInTerminalCounter = 0;

        // Nothing is checked or dispatched until saved data is fully loaded, so tasks restored
        // from a save are never judged half-built.
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }

        while (true)
        {
            //Timer processing
            DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();

            // Validation pass. It only sets shouldBeRemoved on invalid tasks; the actual removal
            // happens after the loop, through jobTasksToRemove.
            for (int i = 0; i < allJobTasksArray.Length; i++)
            {
                JobTaskModel jobTask = allJobTasksArray.array[i];

                // A task with a zero start location has no place to be worked at, so it is
                // dropped.
                if (jobTask.jobTaskLocationData.JobTaskStartLocation == Vector3.zero)
                {
                    jobTask.shouldBeRemoved = true;
                }

                else if (jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject && jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs.Length != 0)
                {
                    // Only the first referenced object is looked up. Tasks spanning several
                    // objects are judged by that first one.
                    tempPlaceableObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[0]);

                    //Assigned object was removed
                    if (tempPlaceableObject == null)
                    {
                        // The object the task belongs to no longer exists in the building, so the
                        // task cannot be done.
                        jobTask.shouldBeRemoved = true;
                    }

                    else if (tempJobTaskObject != null && tempJobTaskObject.JobTaskObjectActive == false)
                    {
                        jobTask.shouldBeRemoved = true;
                    }
                }

                else if (jobTask.jobTaskLocationData.HasMultiplePositions && PatrolJobTaskValid(jobTask) == false)
                {
                    // Multi-position tasks are patrols. When no stored patrol route equals the
                    // task's positions any more, for example after RemovePatrol, the task is
                    // dropped.
                    jobTask.shouldBeRemoved = true;
                }

                // The removal flag can also come from earlier code, such as CompleteJobTask with
                // markForDeletion or ResetJobTask.
                if (jobTask.shouldBeRemoved)
                {
                    jobTasksToRemove.Add(jobTask);
                }
                else
                {
                    // A task can be completed while still marked as assigned. ResetJobTask clears
                    // both flags and re-queues it when it is still available.
                    if (jobTask.isCompleted && jobTask.isAssigned)
                    {
                        ResetJobTask(jobTask, null, true, 0);
                    }

                    // Negative once the completion time has passed. For example, a completion at
                    // 10:00 checked at 10:15 gives -15 minutes.
                    TimeSpan deltaTime = jobTask.completionTime - currentTime;

                    // Completed tasks are kept for 12 game hours after their completion time and
                    // then dropped. For example, a task completed at 08:00 is flagged on the first
                    // tick after 20:00.
                    if (jobTask.isCompleted && currentTime > jobTask.completionTime.AddHours(12))
                    {
                        jobTask.shouldBeRemoved = true;
                    }

                    // A continuous task that reaches its completion time without having been
                    // started is closed out. It is also marked for deletion only when nobody is
                    // assigned to it.
                    if (jobTask.occuranceType == Enums.JobTaskOccuranceType.Continuous && deltaTime.TotalMinutes <= 0 && !jobTask.isStarted)
                    {
                        // Passing !isAssigned means an unassigned task is completed and flagged in
                        // one step, while an assigned one stays in the lists for now.
                        CompleteJobTask(jobTask, !jobTask.isAssigned);
                    }

                    // For tasks with a physical object, the existence flag is whether
                    // tempPlaceableObject is non-null. Other tasks pass false, which
                    // UpdateJobTaskStatus only looks at for physical-object tasks.
                    UpdateJobTaskStatus(jobTask, jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject ? tempPlaceableObject != null : false, currentTime);
                }
            }

            // Runs before the removal step, so tasks regenerated for an object are added in the
            // same tick as old tasks for that object are taken out.
            RegenerateContinuousJobTasks();
            GeneratePatrolJobTasks();

            // Removal happens only here. Tasks flagged later in this tick, for example by dispatch
            // or status checks, are taken out on the next tick.
            for (int i = 0; i < jobTasksToRemove.Count; i++)
            {
                RemoveJobTaskFromCollections(jobTasksToRemove[i]);
            }
            jobTasksToRemove.Clear();

            // The first pass (i == 0) looks only at prioritized tasks, so they get the free agents
            // before ordinary tasks compete for them in the second pass. yield return waits for
            // each pass to finish.
            for (int i = 0; i < 2; i++)
            {
                yield return StartCoroutine(DispatchJobTasksToAvailableAgents(currentTime, i == 0));
            }

            if (jobTaskAgentTerminalOrphanCounter >= 10)
            {
                jobTaskAgentTerminalOrphanCounter = 0;
                ResetOrphanedJobTaskAgentToPreferredTerminal();
            }
            else
            {
                jobTaskAgentTerminalOrphanCounter += 1;
            }

            // At 30 the employee notification is checked. At 60 or more the vehicle notification
            // is checked and the count restarts. This spreads the two checks half a cycle apart.
            if (unclaimedJobTasksInTerminalCounter == 30 || unclaimedJobTasksInTerminalCounter >= 60)
            {
                SpawnUnclaimedJobTasksInTerminalNotification(unclaimedJobTasksInTerminalCounter == 30 ? Enums.JobTaskType.Employee : Enums.JobTaskType.Vehicle);

                if (unclaimedJobTasksInTerminalCounter >= 60)
                {
                    unclaimedJobTasksInTerminalCounter = 0;
                }
                else
                {
                    unclaimedJobTasksInTerminalCounter += 1;
                }
            }
            else
            {
                unclaimedJobTasksInTerminalCounter += 1;
            }

            // The loop waits Utils.oneSecondWait between ticks, which sets how often tasks are
            // validated and dispatched.
            yield return Utils.oneSecondWait;
        }
    }

    /// <summary>
    /// Tells each object that generates tasks continuously to create its next batch once its
    /// regeneration time is at most 20 minutes away or already past. A default regeneration time
    /// means none is scheduled, and inactive objects are skipped.
    /// </summary>
    private void RegenerateContinuousJobTasks()
    {
        DynamicArray<IJobTaskObject> allJobTaskObjects = Singleton<BuildingController>.Instance.allJobTaskArray;
        DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();

        for (int i = 0; i < allJobTaskObjects.Length; i++)
        {
            tempJobTaskObject = allJobTaskObjects.array[i];

            if (tempJobTaskObject.GenerateJobTasksContinuously)
            {
                if (tempJobTaskObject.TimeToRegenerateJobTasks != default && tempJobTaskObject.JobTaskObjectActive)
                {
                    // Minutes until regeneration. For example, a regeneration time of 10:30 at
                    // 10:15 gives 15, which is within 20, so tasks are created. A past time gives
                    // a negative value and also triggers creation.
                    var timesDifference = (tempJobTaskObject.TimeToRegenerateJobTasks - currentTime).TotalMinutes;

                    if (timesDifference <= 20)
                    {
                        tempJobTaskObject.CreateJobTasks(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds a fresh patrol task for each valid patrol whose last generation is at least one patrol
    /// separation interval old. CreatePatrolJobTask stamps the new generation time, so the next
    /// task waits a full interval.
    /// </summary>
    private void GeneratePatrolJobTasks()
    {
        DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();

        for (int i = 0; i < jobTaskData.patrols.Count; i++)
        {
            if (IsPatrolValid(jobTaskData.patrols[i]))
            {
                // For example, with a separation of 2 hours and a last generation at 08:00, a new
                // task appears on the first tick at or after 10:00.
                if ((currentTime - jobTaskData.patrols[i].JobTaskGenerationTime).TotalMinutes >= GetEmployeeJobTaskShiftLength(Enums.EmployeeJobTaskType.ConductSecurityPatrol).TotalMinutes)
                {
                    CreatePatrolJobTask(jobTaskData.patrols[i]);
                }
            }
        }
    }

    /// <summary>
    /// Returns true when some stored patrol's full route has the same length as the task's
    /// positions and matches them element by element in order. A route that is reversed, shortened
    /// or edited no longer matches, which makes the tick drop the old task.
    /// </summary>
    private bool PatrolJobTaskValid(JobTaskModel jobtask)
    {
        Vector3[] jobTaskPositions = jobtask.jobTaskLocationData.jobTaskPositions;

        for (int i = 0; i < jobTaskData.patrols.Count; i++)
        {
            Vector3[] routeArray = jobTaskData.patrols[i].GetFullRouteArray();

            if (routeArray.Length == jobTaskPositions.Length)
            {
                bool arraysMatch = true;

                for (int j = 0; j < routeArray.Length; j++)
                {
                    if (routeArray[j] != jobTaskPositions[j])
                    {
                        arraysMatch = false;
                        break;
                    }
                }

                if (arraysMatch)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Derives the display status in priority order: Completed, then Cancelled for a missing object
    /// (which also flags the task for removal), then Blocked for unavailable tasks, then timing.
    /// When none of the three timing cases match, the previous statusType is kept.
    /// </summary>
    public void UpdateJobTaskStatus(JobTaskModel jobTask, bool jobTaskObjectExists, DateTime currentTime)
    {
        if (jobTask.isCompleted)
        {
            jobTask.statusType = Enums.JobTaskStatusType.Completed;
        }
        else if (jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject && !jobTaskObjectExists)
        {
            jobTask.statusType = Enums.JobTaskStatusType.Cancelled;
            jobTask.shouldBeRemoved = true;
        }
        else if (!jobTask.isAvailable)
        {
            jobTask.statusType = Enums.JobTaskStatusType.Blocked;
        }
        else
        {
            TimeSpan startTimeDifference = jobTask.startTime - currentTime;
            TimeSpan endTimeDifference = jobTask.completionTime - currentTime;
            // For example, a task starting at 11:00 checked at 10:50 is OnTime. The same task
            // unstarted at 11:05 is Delayed. Once started after 11:00 it is Initiated.
            if (!jobTask.isStarted && startTimeDifference.TotalMinutes > 0)
            {
                jobTask.statusType = Enums.JobTaskStatusType.OnTime;
            }
            else if (jobTask.isStarted && startTimeDifference.TotalMinutes < 0)
            {
                jobTask.statusType = Enums.JobTaskStatusType.Initiated;
            }
            else if ((!jobTask.isStarted && startTimeDifference.TotalMinutes < 0) || (!jobTask.isCompleted && endTimeDifference.TotalMinutes < 0))
            {
                jobTask.statusType = Enums.JobTaskStatusType.Delayed;
            }
        }
    }

    /// <summary>
    /// Called by TimeController once per game minute after the subscription in
    /// InitializeJobTaskController.
    /// </summary>
    public void NotifyMinuteHasPassedInstant()
    {
        UpdateWhiteCollarWorkingStatus();
    }

    #region JobTaskCreation

    /// <summary>
    /// Builds an employee task scheduled today at the given hour and minute, sizes it by the shift
    /// length for its type, registers it, and returns it so the caller can keep a reference.
    /// </summary>
    public JobTaskModelEmployee CreateGenericJobTask(TimeSpan jobTaskTimeToday, Enums.JobTaskOccuranceType occuranceType, string businessObjectReferenceID, Enums.EmployeeType employeeType, Enums.EmployeeJobTaskType jobTaskType, string[] jobTaskObjectReferenceIDs, bool jobTaskObjectCanBeAssignedJobTaskAgents, Vector3 jobTaskStartLocation, Vector3 jobTaskStartRotation, Enums.GenericZoneType genericZoneType, Vector3[] jobTaskPositions = null)
    {
        JobTaskModelEmployee jobTask = new JobTaskModelEmployee();

        // The duration comes from GetEmployeeJobTaskShiftLength. For example, a 4-hour shift
        // starting today at 08:30 completes at 12:30.
        jobTask.jobTaskTimeLength = GetEmployeeJobTaskShiftLength(jobTaskType);
        jobTask.startTime = Singleton<TimeController>.Instance.GetTodaysContinuousTimeAtHourMinute(jobTaskTimeToday.Hours, jobTaskTimeToday.Minutes);
        jobTask.completionTime = jobTask.startTime.Add(jobTask.jobTaskTimeLength);

        jobTask.occuranceType = occuranceType;
        jobTask.businessObjectReferenceID = businessObjectReferenceID;

        // Only the two baggage-bay types carry a travel direction: loading is departure and
        // unloading is arrival. Every other employee task is Unspecified.
        if (jobTaskType == Enums.EmployeeJobTaskType.BaggageBayLoading)
        {
            jobTask.flightJobTaskDirection = Enums.TravelDirection.Departure;
        }
        else if (jobTaskType == Enums.EmployeeJobTaskType.BaggageBayUnloading)
        {
            jobTask.flightJobTaskDirection = Enums.TravelDirection.Arrival;
        }
        else
        {
            jobTask.flightJobTaskDirection = Enums.TravelDirection.Unspecified;
        }

        jobTask.employeeType = employeeType;
        jobTask.employeeJobTaskType = jobTaskType;

        // Floor cleaning and patrols are tied to floor positions rather than a placed object. This
        // keeps the tick and ResetJobTask from dropping them for lacking an object.
        if (jobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.FloorCleaning || jobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.ConductSecurityPatrol)
        {
            jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject = false;
        }
        else
        {
            jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject = true;
        }

        jobTask.jobTaskLocationData.jobTaskStartLocation = jobTaskStartLocation;
        jobTask.jobTaskLocationData.jobTaskStartRotation = jobTaskStartRotation;
        jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs = jobTaskObjectReferenceIDs;
        jobTask.jobTaskLocationData.jobTaskObjectCanBeAssignedJobTaskAgents = jobTaskObjectCanBeAssignedJobTaskAgents;
        jobTask.jobTaskLocationData.jobGenericZoneType = genericZoneType;

        // Positions are only overwritten when given. Otherwise whatever jobTaskLocationData
        // already holds is kept.
        if (jobTaskPositions != null)
        {
            jobTask.jobTaskLocationData.jobTaskPositions = jobTaskPositions;
        }

        // Franchise staffing starts unavailable. It still enters the sorted lists, but
        // CanJobTaskBeAssigned rejects it until something sets isAvailable.
        if (jobTask.employeeJobTaskType == Enums.EmployeeJobTaskType.FranchiseStaffing)
        {
            jobTask.isAvailable = false;
        }
        else
        {
            jobTask.isAvailable = true;
        }

        // Registers the task in all collections and queues it for dispatch. A referenceID that
        // already exists is ignored there.
        AddJobTaskToCollections(jobTask);

        return jobTask;
    }

    /// <summary>
    /// Builds a one-off employee task for a flight at an explicit start time. The first object ID
    /// must exist in the array, since it is read directly to check for a remote stand.
    /// </summary>
    public void CreateGenericFlightJobTask(DateTime jobTaskStartTime, TimeSpan jobTaskTimeLength, string flightReferenceID, Enums.TravelDirection flightJobTaskDirection, Enums.EmployeeType employeeType, Enums.EmployeeJobTaskType jobTaskType, string[] jobTaskObjectReferenceIDs, bool jobTaskObjectCanBeAssignedJobTaskAgents, Vector3 jobTaskStartLocation, Vector3 jobTaskStartRotation, Enums.GenericZoneType genericZoneType)
    {
        JobTaskModelEmployee jobTask = new JobTaskModelEmployee();

        jobTask.isFlightJobTask = true;
        jobTask.startTime = jobTaskStartTime;
        jobTask.jobTaskTimeLength = jobTaskTimeLength;
        jobTask.completionTime = jobTask.startTime.Add(jobTaskTimeLength);

        jobTask.occuranceType = Enums.JobTaskOccuranceType.Once;
        jobTask.businessObjectReferenceID = flightReferenceID;
        jobTask.flightJobTaskDirection = flightJobTaskDirection;

        jobTask.employeeType = employeeType;
        jobTask.employeeJobTaskType = jobTaskType;

        jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject = true;
        jobTask.jobTaskLocationData.jobTaskStartLocation = jobTaskStartLocation;
        jobTask.jobTaskLocationData.jobTaskStartRotation = jobTaskStartRotation;
        jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs = jobTaskObjectReferenceIDs;
        jobTask.jobTaskLocationData.jobTaskObjectCanBeAssignedJobTaskAgents = jobTaskObjectCanBeAssignedJobTaskAgents;
        jobTask.jobTaskLocationData.jobGenericZoneType = genericZoneType;

        PlaceableObject jobObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(jobTaskObjectReferenceIDs[0]);
        // Remote stands are served through the stand's service car stop. The task records that
        // stop's floor position as a transfer location.
        if (jobObject is StandModel && (jobObject as StandModel).isRemote)
        {
            jobTask.jobTaskLocationData.jobTaskHasTransferPoint = true;

            // The flight is cast to CommercialFlightModel, so this path assumes flights reaching a
            // remote stand are commercial.
            jobObject = (Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(flightReferenceID) as CommercialFlightModel).Stand?.ServiceCarStop;

            if (jobObject != null)
            {
                jobTask.jobTaskLocationData.jobTaskTransferLocation = (Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(flightReferenceID) as CommercialFlightModel).Stand.ServiceCarStop.FloorPosition;
            }
            else
            {
                // Without a service car stop the task is never registered, and the caller gets no
                // sign of it because the method returns nothing.
                jobTask = null;
                return;
            }

        }
        // Flight employee tasks are always available at creation, unlike generic franchise
        // staffing.
        jobTask.isAvailable = true;

        AddJobTaskToCollections(jobTask);
    }

    /// <summary>
    /// Vehicle task for today that is not tied to a flight. It converts the time of day to a
    /// continuous DateTime and delegates to InvokeCreateGenericJobTask.
    /// </summary>
    public void CreateGenericJobTask(TimeSpan jobTaskStartTimeToday, TimeSpan jobTaskTimeLength, Enums.VehicleType vehicleType, Enums.VehicleJobTaskType jobTaskType, string[] jobTaskObjectReferenceIDs, Vector3 jobTaskStartLocation, Vector3 jobTaskStartRotation, bool isAvailable, bool isTrailerRequired, Enums.TrailerType trailerType, int nbrOfTrailers, int assignedParkingSpaceIndex = 0, Vector3[] jobTaskPositions = null)
    {
        DateTime jobTaskStartTime = Singleton<TimeController>.Instance.GetTodaysContinuousTimeAtHourMinute(jobTaskStartTimeToday.Hours, jobTaskStartTimeToday.Minutes);

        InvokeCreateGenericJobTask(jobTaskStartTime, jobTaskTimeLength, vehicleType, jobTaskType, jobTaskObjectReferenceIDs, jobTaskStartLocation, jobTaskStartRotation, isAvailable, isTrailerRequired, trailerType, nbrOfTrailers, assignedParkingSpaceIndex, jobTaskPositions);
    }

    /// <summary>
    /// Flight vehicle task given as a time of day. This is the only public vehicle overload that
    /// can mark the task prioritized for the first dispatch pass.
    /// </summary>
    public void CreateGenericFlightJobTask(TimeSpan jobTaskStartTimeToday, TimeSpan jobTaskTimeLength, string flightReferenceID, Enums.TravelDirection flightJobTaskDirection, Enums.VehicleType vehicleType, Enums.VehicleJobTaskType jobTaskType, string[] jobTaskObjectReferenceIDs, bool jobTaskObjectCanBeAssignedJobTaskAgents, Vector3 jobTaskStartLocation, Vector3 jobTaskStartRotation, bool isAvailable, bool isTrailerRequired, Enums.TrailerType trailerType, int nbrOfTrailers, int assignedParkingSpaceIndex = 0, bool isPrioritized = false)
    {
        DateTime jobTaskStartTime = Singleton<TimeController>.Instance.GetTodaysContinuousTimeAtHourMinute(jobTaskStartTimeToday.Hours, jobTaskStartTimeToday.Minutes);

        InvokeCreateGenericFlightJobTask(jobTaskStartTime, jobTaskTimeLength, flightReferenceID, flightJobTaskDirection, vehicleType, jobTaskType, jobTaskObjectReferenceIDs, jobTaskObjectCanBeAssignedJobTaskAgents, jobTaskStartLocation, jobTaskStartRotation, isAvailable, isTrailerRequired, trailerType, nbrOfTrailers, assignedParkingSpaceIndex, isPrioritized);
    }

    /// <summary>
    /// Flight vehicle task with an explicit DateTime, for start times that do not fall on today's
    /// date. isPrioritized keeps its false default.
    /// </summary>
    public void CreateGenericFlightJobTask(DateTime jobTaskStartTime, TimeSpan jobTaskTimeLength, string flightReferenceID, Enums.TravelDirection flightJobTaskDirection, Enums.VehicleType vehicleType, Enums.VehicleJobTaskType jobTaskType, string[] jobTaskObjectReferenceIDs, bool jobTaskObjectCanBeAssignedJobTaskAgents, Vector3 jobTaskStartLocation, Vector3 jobTaskStartRotation, bool isAvailable, bool isTrailerRequired, Enums.TrailerType trailerType, int nbrOfTrailers, int assignedParkingSpaceIndex = 0)
    {
        InvokeCreateGenericFlightJobTask(jobTaskStartTime, jobTaskTimeLength, flightReferenceID, flightJobTaskDirection, vehicleType, jobTaskType, jobTaskObjectReferenceIDs, jobTaskObjectCanBeAssignedJobTaskAgents, jobTaskStartLocation, jobTaskStartRotation, isAvailable, isTrailerRequired, trailerType, nbrOfTrailers, assignedParkingSpaceIndex);
    }

    /// <summary>
    /// Shared builder for non-flight vehicle tasks. It leaves the business reference empty,
    /// disables object-bound assignment and always places the task in the secure zone.
    /// </summary>
    private void InvokeCreateGenericJobTask(DateTime jobTaskStartTime, TimeSpan jobTaskTimeLength, Enums.VehicleType vehicleType, Enums.VehicleJobTaskType jobTaskType, string[] jobTaskObjectReferenceIDs, Vector3 jobTaskStartLocation, Vector3 jobTaskStartRotation, bool isAvailable, bool isTrailerRequired, Enums.TrailerType trailerType, int nbrOfTrailers, int assignedParkingSpaceIndex, Vector3[] jobTaskPositions)
    {
        JobTaskModelVehicle jobTask = new JobTaskModelVehicle();

        jobTask.jobTaskTimeLength = jobTaskTimeLength;
        jobTask.startTime = jobTaskStartTime;
        jobTask.completionTime = jobTask.startTime.Add(jobTaskTimeLength);

        jobTask.occuranceType = Enums.JobTaskOccuranceType.Once;
        jobTask.businessObjectReferenceID = "";
        jobTask.flightJobTaskDirection = Enums.TravelDirection.Unspecified;

        jobTask.vehicleType = vehicleType;
        jobTask.vehicleJobTaskType = jobTaskType;

        // Only patrols lack a physical object, so every other vehicle task is validated against
        // its first referenced object during the tick.
        jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject = jobTaskType != Enums.VehicleJobTaskType.ConductSecurityPatrol;
        jobTask.jobTaskLocationData.jobTaskStartLocation = jobTaskStartLocation;
        jobTask.jobTaskLocationData.jobTaskStartRotation = jobTaskStartRotation;
        jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs = jobTaskObjectReferenceIDs;
        // Forced off, so dispatch always sends these tasks to distance-based matching rather than
        // to stand-bound agents.
        jobTask.jobTaskLocationData.jobTaskObjectCanBeAssignedJobTaskAgents = false;
        jobTask.assignedParkingSpaceIndex = assignedParkingSpaceIndex;

        if (jobTaskPositions != null)
        {
            jobTask.jobTaskLocationData.jobTaskPositions = jobTaskPositions;
        }

        jobTask.jobTaskLocationData.jobGenericZoneType = Enums.GenericZoneType.SecureZone;

        jobTask.isTrailerRequired = isTrailerRequired;
        jobTask.trailerType = trailerType;
        jobTask.nbrOfTrailers = nbrOfTrailers;

        jobTask.isFlightJobTask = false;

        jobTask.isAvailable = isAvailable;

        AddJobTaskToCollections(jobTask);
    }

    /// <summary>
    /// Shared builder for flight vehicle tasks. The business reference is the flight ID, which the
    /// flight lookups in ResetJobTask and GetJobTaskTypeText rely on.
    /// </summary>
    private void InvokeCreateGenericFlightJobTask(DateTime jobTaskStartTime, TimeSpan jobTaskTimeLength, string flightReferenceID, Enums.TravelDirection flightJobTaskDirection, Enums.VehicleType vehicleType, Enums.VehicleJobTaskType jobTaskType, string[] jobTaskObjectReferenceIDs, bool jobTaskObjectCanBeAssignedJobTaskAgents, Vector3 jobTaskStartLocation, Vector3 jobTaskStartRotation, bool isAvailable, bool isTrailerRequired, Enums.TrailerType trailerType, int nbrOfTrailers, int assignedParkingSpaceIndex = -1, bool isPrioritized = false)
    {
        JobTaskModelVehicle jobTask = new JobTaskModelVehicle();

        jobTask.jobTaskTimeLength = jobTaskTimeLength;
        jobTask.startTime = jobTaskStartTime;
        jobTask.completionTime = jobTask.startTime.Add(jobTaskTimeLength);

        jobTask.occuranceType = Enums.JobTaskOccuranceType.Once;
        jobTask.businessObjectReferenceID = flightReferenceID;
        jobTask.flightJobTaskDirection = flightJobTaskDirection;

        jobTask.vehicleType = vehicleType;
        jobTask.vehicleJobTaskType = jobTaskType;

        jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject = true;
        jobTask.jobTaskLocationData.jobTaskStartLocation = jobTaskStartLocation;
        jobTask.jobTaskLocationData.jobTaskStartRotation = jobTaskStartRotation;
        jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs = jobTaskObjectReferenceIDs;
        jobTask.jobTaskLocationData.jobTaskObjectCanBeAssignedJobTaskAgents = jobTaskObjectCanBeAssignedJobTaskAgents;
        jobTask.assignedParkingSpaceIndex = assignedParkingSpaceIndex;

        jobTask.jobTaskLocationData.jobGenericZoneType = Enums.GenericZoneType.SecureZone;

        jobTask.isTrailerRequired = isTrailerRequired;
        jobTask.trailerType = trailerType;
        jobTask.nbrOfTrailers = nbrOfTrailers;

        jobTask.isFlightJobTask = true;

        // Prioritized tasks are the only ones considered by the first dispatch pass of each tick.
        jobTask.isPrioritized = isPrioritized;
        jobTask.isAvailable = isAvailable;

        AddJobTaskToCollections(jobTask);
    }
    #endregion

    #region AvailabilityLists
    /// <summary>
    /// Registers a free agent both in the flat list and in its type bucket. Nothing checks for
    /// duplicates, so adding the same agent twice puts it twice in each list.
    /// </summary>
    public void AddToJobTaskAgentAvailabilityList(IJobTaskAgent agent)
    {
        availableJobTaskAgents.Add(agent);
        AddJobTaskAgentToSortedAvailabilityLists(agent);
    }

    /// <summary>
    /// List.Remove takes out only the first occurrence from each list.
    /// </summary>
    public void RemoveFromJobTaskAgentAvailabilityList(IJobTaskAgent agent)
    {
        availableJobTaskAgents.Remove(agent);
        RemoveJobTaskAgentFromSortedAvailabilityLists(agent);
    }

    /// <summary>
    /// Tasks go into the bucket of the employee or vehicle type that must serve them. Any other
    /// jobTaskType value is ignored.
    /// </summary>
    public void AddJobTaskToSortedAvailabilityLists(JobTaskModel jobTask)
    {
        switch (jobTask.jobTaskType)
        {
            case Enums.JobTaskType.Employee:
                availableSortedEmployeeJobTaskLists[(int)(jobTask as JobTaskModelEmployee).employeeType].Add(jobTask);
                break;
            case Enums.JobTaskType.Vehicle:
                availableSortedVehicleJobTaskLists[(int)(jobTask as JobTaskModelVehicle).vehicleType].Add(jobTask);
                break;
        }
    }

    /// <summary>
    /// The agent must really be an EmployeeController or ServiceVehicleController matching its
    /// AgentJobTaskType. Otherwise the cast gives null and reading its model fails.
    /// </summary>
    public void AddJobTaskAgentToSortedAvailabilityLists(IJobTaskAgent jobTaskAgent)
    {
        switch (jobTaskAgent.AgentJobTaskType)
        {
            case Enums.JobTaskType.Employee:
                availableSortedEmployeeJobTaskAgentLists[(int)(jobTaskAgent as EmployeeController).EmployeeModel.employeeType].Add(jobTaskAgent);
                break;
            case Enums.JobTaskType.Vehicle:
                availableSortedVehicleJobTaskAgentLists[(int)(jobTaskAgent as ServiceVehicleController).vehicleModel.vehicleType].Add(jobTaskAgent);
                break;
        }
    }

    /// <summary>
    /// Called right after a successful assignment, so that neither side is offered again in the
    /// same or a later pass.
    /// </summary>
    private void RemoveJobTaskPairFromAvailabilityLists(IJobTaskAgent jobTaskAgent, JobTaskModel jobTask)
    {
        RemoveFromJobTaskAgentAvailabilityList(jobTaskAgent);
        RemoveJobTaskFromSortedAvailabilityLists(jobTask);
    }

    /// <summary>
    /// Mirror of AddJobTaskToSortedAvailabilityLists. Removing a task that is not in its bucket
    /// does nothing.
    /// </summary>
    public void RemoveJobTaskFromSortedAvailabilityLists(JobTaskModel jobTask)
    {
        switch (jobTask.jobTaskType)
        {
            case Enums.JobTaskType.Employee:
                availableSortedEmployeeJobTaskLists[(int)(jobTask as JobTaskModelEmployee).employeeType].Remove(jobTask);
                break;
            case Enums.JobTaskType.Vehicle:
                availableSortedVehicleJobTaskLists[(int)(jobTask as JobTaskModelVehicle).vehicleType].Remove(jobTask);
                break;
        }
    }

    public void RemoveJobTaskAgentFromSortedAvailabilityLists(IJobTaskAgent jobTaskAgent)
    {
        switch (jobTaskAgent.AgentJobTaskType)
        {
            case Enums.JobTaskType.Employee:
                availableSortedEmployeeJobTaskAgentLists[(int)(jobTaskAgent as EmployeeController).EmployeeModel.employeeType].Remove(jobTaskAgent);
                break;
            case Enums.JobTaskType.Vehicle:
                availableSortedVehicleJobTaskAgentLists[(int)(jobTaskAgent as ServiceVehicleController).vehicleModel.vehicleType].Remove(jobTaskAgent);
                break;
        }
    }
    #endregion

    #region Dispatch
    /// <summary>
    /// Runs one dispatch pass. It handles vehicles first (j == 0) and then employees, one type
    /// bucket at a time, and only buckets where both agents and tasks are waiting. Stand-bound
    /// agents are matched directly to tasks on their own stand. All remaining candidate tasks are
    /// then handed to distance matching.
    /// </summary>
    private IEnumerator DispatchJobTasksToAvailableAgents(DateTime currentContinuousTime, bool checkPrioritizedJobTasksOnly)
    {
        for (int j = 0; j < 2; j++)
        {
            Enums.JobTaskType jobTaskType;

            if (j == 1)
            {
                availableSortedJobTaskAgentLists = availableSortedEmployeeJobTaskAgentLists;
                availableSortedJobTaskLists = availableSortedEmployeeJobTaskLists;
                jobTaskType = Enums.JobTaskType.Employee;
            }
            else
            {
                availableSortedJobTaskAgentLists = availableSortedVehicleJobTaskAgentLists;
                availableSortedJobTaskLists = availableSortedVehicleJobTaskLists;
                jobTaskType = Enums.JobTaskType.Vehicle;
            }

            for (int jobTaskAgentTypeIndex = 0; jobTaskAgentTypeIndex < availableSortedJobTaskAgentLists.Length; jobTaskAgentTypeIndex++)
            {
                if (availableSortedJobTaskAgentLists[jobTaskAgentTypeIndex].Count > 0 && availableSortedJobTaskLists[jobTaskAgentTypeIndex].Count > 0)
                {
                    tempAvailableSortedJobTaskAgentsList = availableSortedJobTaskAgentLists[jobTaskAgentTypeIndex];
                    tempAvailableSortedJobTaskList = availableSortedJobTaskLists[jobTaskAgentTypeIndex];

                    // A copy, so stand-bound agents can be dropped from distance matching while
                    // the live bucket is left as it is.
                    availableSortedJobTaskAgentsListToSort = new List<IJobTaskAgent>(tempAvailableSortedJobTaskAgentsList);
                    availableSortedJobTaskListToSort.Clear();

                    for (int jobTaskIndex = 0; jobTaskIndex < tempAvailableSortedJobTaskList.Count; jobTaskIndex++)
                    {
                        tempJobTask = tempAvailableSortedJobTaskList[jobTaskIndex];

                        // In the prioritized-only pass, ordinary tasks are left for the second
                        // pass of the same tick.
                        if(checkPrioritizedJobTasksOnly && !tempJobTask.isPrioritized)
                        {
                            continue;
                        }
                        
                        // CanJobTaskBeAssigned has side effects. It clears hasBeenFailed and may
                        // reset an orphaned started task before allowing it.
                        if (CanJobTaskBeAssigned(tempJobTask, currentContinuousTime))
                        {
                            bool jobTaskWasAssigned = false;

                            if (tempJobTask.jobTaskLocationData.jobTaskObjectCanBeAssignedJobTaskAgents)
                            {
                                for (int jobTaskAgentIndex = 0; jobTaskAgentIndex < tempAvailableSortedJobTaskAgentsList.Count; jobTaskAgentIndex++)
                                {
                                    tempJobTaskAgent = tempAvailableSortedJobTaskAgentsList[jobTaskAgentIndex];
                                    string assignedObjRefId = tempJobTaskAgent.AssignedJobTaskObject;
                                    // An agent that carries an AssignedJobTaskObject reference
                                    // counts as bound to that object.
                                    bool jobAgentAlreadyAssignedToJobTaskForObject = !string.IsNullOrEmpty(assignedObjRefId);

                                    // Only a binding to an aircraft stand counts. Such an agent is
                                    // offered only tasks that list that same stand among their
                                    // object IDs.
                                    if (jobAgentAlreadyAssignedToJobTaskForObject && Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(assignedObjRefId) is IVehicleAccessible co && co.ParkingObjectType == Enums.VehicleParkingObjectType.AircraftStand)
                                    {
                                        // Any position in the task's object list may match the
                                        // stand. The first match decides, whether or not the
                                        // assignment succeeds.
                                        for (int innerLoop = 0; innerLoop < tempJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs.Length; innerLoop++)
                                        {
                                            if (tempJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[innerLoop].Equals(assignedObjRefId))
                                            {
                                                jobTaskWasAssigned = AttemptAssignJobTaskToJobTaskAgent(tempJobTaskAgent, tempJobTask);

                                                if (jobTaskWasAssigned)
                                                {
                                                    RemoveJobTaskPairFromAvailabilityLists(tempJobTaskAgent, tempJobTask);
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A binding to anything that is not a stand is ignored,
                                        // and the agent stays in the pool for distance matching.
                                        jobAgentAlreadyAssignedToJobTaskForObject = false;
                                    }

                                    // A stand-bound agent never enters distance matching, even
                                    // when it got no task here, so it only serves its own stand.
                                    if (jobAgentAlreadyAssignedToJobTaskForObject)
                                    {
                                        availableSortedJobTaskAgentsListToSort.Remove(tempJobTaskAgent);
                                    }

                                    if (jobTaskWasAssigned)
                                    {
                                        break;
                                    }
                                }
                                // Object-bound tasks that found no stand agent still go to
                                // distance matching with the remaining agents.
                                if (!jobTaskWasAssigned)
                                {
                                    availableSortedJobTaskListToSort.Add(tempJobTask);
                                }
                            }
                            else
                            {
                                availableSortedJobTaskListToSort.Add(tempJobTask);
                            }

                        }
                    }
                    if (availableSortedJobTaskAgentsListToSort.Count > 0 && availableSortedJobTaskListToSort.Count > 0)
                    {
                        // Waits until the matching coroutine ends before moving to the next
                        // bucket, because that coroutine reuses shared fields.
                        yield return StartCoroutine(AssignClosestJobTaskAgentToClosestJobTask(availableSortedJobTaskAgentsListToSort, availableSortedJobTaskListToSort, jobTaskType, jobTaskAgentTypeIndex));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches tasks to agents by distance in three phases. First it collects every allowed
    /// agent-task pair. Then it assigns pairs from the shortest distance upward, skipping busy
    /// agents and tasks already taken. Finally it offers tasks still unassigned to the nearest idle
    /// agent of the live bucket, stopping after one success.
    /// </summary>
    public IEnumerator AssignClosestJobTaskAgentToClosestJobTask(List<IJobTaskAgent> allAvailableJobTaskAgents, List<JobTaskModel> allAvailableJobTasks, Enums.JobTaskType jobTaskType, int jobTaskAgentTypeIndex)
    {
        closestJobTaskPairs.Clear();
        unassignedJobTaskBacklog.Clear();

        // Employees, except janitors, may only take tasks whose start lies in the same zone
        // area as their own floor position.
        bool checkWithSecureZone = jobTaskType == Enums.JobTaskType.Employee && jobTaskAgentTypeIndex != (int)Enums.EmployeeType.Janitor;

        // Terminal matching applies to every employee type except service technicians, and
        // to every vehicle type except the four listed here. Those exempt types may serve any
        // terminal.
        bool checkWithTerminalArea = ((jobTaskType == Enums.JobTaskType.Vehicle && jobTaskAgentTypeIndex != (int)Enums.VehicleType.ThirdPartyToEquipmentManagementVehicle
                                                                                 && jobTaskAgentTypeIndex != (int)Enums.VehicleType.EquipmentManagementVehicle
                                                                                 && jobTaskAgentTypeIndex != (int)Enums.VehicleType.ServiceCar
                                                                                 && jobTaskAgentTypeIndex != (int)Enums.VehicleType.LostAndFoundVan)
                                                 || jobTaskType == Enums.JobTaskType.Employee && jobTaskAgentTypeIndex != (int)Enums.EmployeeType.ServiceTechnician);

        // Only employee buckets run two passes: the first leaves out fatigued agents and the
        // second does not. Both passes add their pairs to the same list.
        bool canIgnoreFatiguedAgent = jobTaskType == Enums.JobTaskType.Employee;

        // For vehicle type indices 19 and 20 the pairs are not sorted, so they are tried in task
        // order and then agent order.
        bool ignoreClosestPair = jobTaskType == Enums.JobTaskType.Vehicle && (jobTaskAgentTypeIndex == 19 || jobTaskAgentTypeIndex == 20);

        int yieldCounter = 0;

        for (int jobTaskIndex = 0; jobTaskIndex < allAvailableJobTasks.Count; jobTaskIndex++)
        {
            // Yields a frame once more than 100 tasks have been processed. For example, with 250
            // tasks it pauses before the 101st and the 202nd task to spread the work over frames.
            if (++yieldCounter > 100)
            {
                yieldCounter = 0;
                yield return null;
            }

            JobTaskModel jobTask = allAvailableJobTasks[jobTaskIndex];
            Vector3 jobTaskStartLocation = jobTask.jobTaskLocationData.JobTaskStartLocation;
            bool agentWasFound = false;

            for (int limiter = 0; limiter < (canIgnoreFatiguedAgent ? 2 : 1); limiter++)
            {
                bool shouldCheckForFatiguedAgents = canIgnoreFatiguedAgent && limiter == 0;

                for (int i = 0; i < allAvailableJobTaskAgents.Count; i++)
                {
                    tempJobTaskAgent = allAvailableJobTaskAgents[i];

                    // Agents whose execution is blocked are never paired, in either pass.
                    if (!tempJobTaskAgent.JobTaskExecutionBlocked)
                    {
                        if (shouldCheckForFatiguedAgents && tempJobTaskAgent.IsFatigued)
                        {
                            continue;
                        }

                        // For tasks that take agents on their objects, an object that already has
                        // an agent of the same kind assigned rules this agent out, so one object
                        // does not collect two agents of one type.
                        if (jobTask.jobTaskLocationData.jobTaskObjectCanBeAssignedJobTaskAgents)
                        {
                            bool tempJobTaskObjectIsAlreadyAssignedToSameJobTaskAgentType = false;

                            for (int j = 0; j < jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs.Length; j++)
                            {
                                if (Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[j]) is IJobTaskObject tempJobTaskObject)
                                {
                                    if (tempJobTaskObject.HasJobTaskAgentTypeAssigned(tempJobTaskAgent.AgentJobTaskType, tempJobTaskAgent.EmployeeType, tempJobTaskAgent.VehicleType))
                                    {
                                        tempJobTaskObjectIsAlreadyAssignedToSameJobTaskAgentType = true;
                                    }
                                }

                                if (tempJobTaskObjectIsAlreadyAssignedToSameJobTaskAgentType)
                                {
                                    break;
                                }
                            }

                            if (tempJobTaskObjectIsAlreadyAssignedToSameJobTaskAgentType)
                            {
                                continue;
                            }
                        }

                        // The task's terminal must equal the agent's assigned terminal. Exempt
                        // types skip this check and may serve any terminal.
                        if (checkWithTerminalArea && jobTask.jobTaskLocationData.TerminalNumber != tempJobTaskAgent.AssignedTerminalNbr)
                        {
                            continue;
                        }

                        Vector3 tempJobTaskAgentLocation = tempJobTaskAgent.FloorPosition;
                        // The agent's floor position and the task start must lie in the same zone
                        // area number.
                        if (checkWithSecureZone && !AreaManager<ZoneArea>.DoAreaNumberMatch(tempJobTaskAgentLocation, jobTaskStartLocation))
                        {
                            continue;
                        }

                        // One pair per allowed agent-task combination. Its distance is the sort
                        // key for the greedy assignment below.
                        closestJobTaskPairs.Add(new ClosestJobTaskPair(tempJobTaskAgent, jobTask, Utils.GetDistance(tempJobTaskAgentLocation, jobTaskStartLocation)));
                        agentWasFound = true;
                    }
                }
            }

            // A task with no allowed agent goes to the backlog, which gets one more, looser
            // attempt at the end.
            if (!agentWasFound)
            {
                unassignedJobTaskBacklog.Add(jobTask);
            }
        }

        if (!ignoreClosestPair)
        {
            // Ascending distance, so the globally closest pairs claim agents first. List.Sort is
            // not stable, so pairs at equal distance may come out in any order.
            closestJobTaskPairs.Sort((x, y) => x.distance.CompareTo(y.distance));
        }

        for (int i = 0; i < closestJobTaskPairs.Count; i++)
        {
            var pair = closestJobTaskPairs[i];

            // Greedy matching: once a task or an agent has been used by a shorter pair, its longer
            // pairs are skipped.
            if (pair.jobTask.isAssigned || !string.IsNullOrEmpty(pair.jobTaskAgent.CurrentJobTaskReferenceID))
            {
                continue;
            }

            // The agent can refuse a task. A refused task is added to the backlog once for that
            // pair.
            if (AttemptAssignJobTaskToJobTaskAgent(pair.jobTaskAgent, pair.jobTask))
            {
                RemoveJobTaskPairFromAvailabilityLists(pair.jobTaskAgent, pair.jobTask);
                unassignedJobTaskBacklog.Remove(pair.jobTask);
                pair.addedToBacklog = false;
            }
            else if (!pair.addedToBacklog)
            {
                unassignedJobTaskBacklog.Add(pair.jobTask);
                pair.addedToBacklog = true;
            }
        }

        // Switches from the copied list to the live bucket. Stand-bound agents dropped earlier
        // become candidates again for backlog tasks, and agents assigned above are already gone.
        allAvailableJobTaskAgents = availableSortedJobTaskAgentLists[jobTaskAgentTypeIndex];

        IJobTaskAgent closestAgent = null;

        float distance;
        float min = float.MaxValue;

        tempJobTaskAgent = null;
        JobTaskModel backlogJobTask = null;

        // Backlog pass. For each unassigned task in order, it finds the nearest idle agent in the
        // same terminal that accepts the task through CanAssignJobTask. Zone and fatigue checks do
        // not apply here.
        for (int i = 0; i < unassignedJobTaskBacklog.Count; i++)
        {
            backlogJobTask = unassignedJobTaskBacklog[i];
            closestAgent = null;
            min = float.MaxValue;

            if (backlogJobTask.isAssigned)
            {
                continue;
            }

            for (int j = 0; j < allAvailableJobTaskAgents.Count; j++)
            {
                tempJobTaskAgent = allAvailableJobTaskAgents[j];

                if (checkWithTerminalArea && backlogJobTask.jobTaskLocationData.TerminalNumber != tempJobTaskAgent.AssignedTerminalNbr)
                {
                    continue;
                }

                if (string.IsNullOrEmpty(tempJobTaskAgent.CurrentJobTaskReferenceID) && tempJobTaskAgent.CanAssignJobTask(backlogJobTask.referenceID))
                {
                    distance = Utils.GetDistance(backlogJobTask.jobTaskLocationData.JobTaskStartLocation, tempJobTaskAgent.FloorPosition);

                    if (distance < min)
                    {
                        closestAgent = tempJobTaskAgent;
                        min = distance;
                    }
                }
            }

            if (closestAgent != null && AttemptAssignJobTaskToJobTaskAgent(closestAgent, backlogJobTask))
            {
                RemoveJobTaskPairFromAvailabilityLists(closestAgent, backlogJobTask);
                // Stops after the first backlog task that gets an agent, so each call assigns at
                // most one task from the backlog.
                break;
            }
        }
    }

    /// <summary>
    /// Gate used by dispatch and by the unclaimed-task queries. It rejects tasks that are gone,
    /// completed, unavailable or taken, and tasks starting more than 30 minutes from now. A started
    /// task whose operator no longer works it is reset before the check passes.
    /// </summary>
    private bool CanJobTaskBeAssigned(JobTaskModel jobTask, DateTime currentContinuousTime)
    {
        if (jobTask == null || jobTask.isCompleted || jobTask.shouldBeRemoved || !jobTask.isAvailable || jobTask.isAssigned)
        {
            return false;
        }

        // A failed task is skipped exactly once. The flag is cleared here, so the next check may
        // accept it again.
        if (jobTask.hasBeenFailed)
        {
            jobTask.hasBeenFailed = false;
            return false;
        }

        // For example, a task starting at 11:00 checked at 10:20 is 40 minutes out and is
        // rejected. At 10:30 it is 30 minutes out and passes.
        if ((jobTask.startTime - currentContinuousTime).TotalMinutes > 30)
        {
            return false;
        }

        if (jobTask.isStarted)
        {
            // The operator is looked up as an employee. When it is missing or now works another
            // task, ResetJobTask returns this task to an unassigned state.
            IJobTaskAgent jobTaskAgent = Singleton<AirportController>.Instance.GetPersonByReferenceID<EmployeeController>(jobTask.jobTaskOperatorReferenceID);

            if (jobTaskAgent == null || !jobTaskAgent.CurrentJobTaskReferenceID.Equals(jobTask.referenceID))
            {
                ResetJobTask(jobTask, null, true, 0);
            }
        }

        return true;
    }

    /// <summary>
    /// Lets the agent accept or refuse the task. On acceptance the task records who runs it, and
    /// any path-failure notifications on its referenced objects are removed, since an agent is on
    /// the way again.
    /// </summary>
    private bool AttemptAssignJobTaskToJobTaskAgent(IJobTaskAgent availableJobTaskAgent, JobTaskModel jobTask)
    {
        bool jobTaskWasAssigned = availableJobTaskAgent.AttemptAssignJobTask(jobTask);

        if (jobTaskWasAssigned)
        {
            jobTask.isAssigned = true;
            jobTask.jobTaskOperatorReferenceID = availableJobTaskAgent.ReferenceID;
            jobTask.jobTaskOperatorIdentifier = availableJobTaskAgent.IdentifyingName;

            // Here we are just throwing blind notification commands. Notifications get removed by bool
            for (int i = 0; i < jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs.Length; i++)
            {
                // Objects that no longer exist pass null reference bytes to RemoveNotification.
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.PersonFailedPath, Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[i])?.ReferenceBytes);
            }
        }

        return jobTaskWasAssigned;
    }

    /// <summary>
    /// Looser than CanJobTaskBeAssigned and free of side effects. A valid unassigned task counts as
    /// due only once its start time is strictly in the past. GetNbrOfJobTasksByAgentType counts
    /// with it.
    /// </summary>
    private bool ShouldJobTaskBeAssigned(JobTaskModel jobTask, DateTime currentContinuousTime)
    {
        if (jobTask == null || jobTask.isCompleted || jobTask.shouldBeRemoved || !jobTask.isAvailable || jobTask.isAssigned)
        {
            return false;
        }

        return jobTask.startTime < currentContinuousTime;
    }

    /// <summary>
    /// Tells an agent whether to abandon a task. Gone or completed tasks always cancel. Tasks with
    /// a physical object cancel when the object is missing or inactive, except maintenance and
    /// franchise staffing, which keep going on inactive objects. Objects that do not implement
    /// IJobTaskObject never cancel.
    /// </summary>
    public bool ShouldCancelJobTask(JobTaskModel jobTask, PlaceableObject jobTaskObject)
    {
        if (jobTask == null || jobTask.isCompleted || jobTask.shouldBeRemoved)
        {
            return true;
        }

        if (jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
        {
            if (jobTaskObject == null)
            {
                return true;
            }

            if (jobTaskObject is IJobTaskObject)
            {
                if (jobTask is JobTaskModelEmployee)
                {
                    if ((jobTask as JobTaskModelEmployee).employeeJobTaskType == Enums.EmployeeJobTaskType.ObjectMaintenance ||
                        (jobTask as JobTaskModelEmployee).employeeJobTaskType == Enums.EmployeeJobTaskType.FranchiseStaffing)
                    {
                        return false;
                    }
                }
                return !(jobTaskObject as IJobTaskObject).JobTaskObjectActive;
            }
            return false;
        }

        return false;
    }

    /// <summary>
    /// Looks for an open employee task of the given type. In object mode it matches the first
    /// object ID. Otherwise it matches the business reference, and when checkIfHasStarted is set
    /// the task must also be started.
    /// </summary>
    public bool CheckIfJobTaskExists(string referenceID, Enums.EmployeeJobTaskType jobTaskType, bool isObjectReference, bool checkIfHasStarted=false)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            tempJobTask = allJobTasksArray.array[i];

            if (tempJobTask != null && !tempJobTask.isCompleted && tempJobTask.jobTaskType == Enums.JobTaskType.Employee && (tempJobTask as JobTaskModelEmployee).employeeJobTaskType == jobTaskType)
            {
                if (isObjectReference)
                {
                    if (tempJobTask.jobTaskLocationData != null && tempJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[0].Equals(referenceID))
                    {
                        return true;
                    }
                }
                else if (tempJobTask is JobTaskModelEmployee && tempJobTask.businessObjectReferenceID.Equals(referenceID))
                {
                    // Equivalent to !checkIfHasStarted || tempJobTask.isStarted. A started task
                    // always matches, and an unstarted one matches only when starts are not
                    // required.
                    if (!checkIfHasStarted || (checkIfHasStarted && tempJobTask.isStarted))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Open vehicle task matching the first object ID, the business reference and the vehicle task
    /// type all at once.
    /// </summary>
    public bool CheckIfJobTaskExists(string objectReferenceID, string businessObjectReferenceID, Enums.VehicleJobTaskType jobTaskType)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            JobTaskModel jobTask = allJobTasksArray.array[i];

            if (jobTask != null && jobTask.jobTaskType == Enums.JobTaskType.Vehicle && jobTask.jobTaskLocationData != null && !jobTask.isCompleted && jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[0].Equals(objectReferenceID) && (jobTask as JobTaskModelVehicle).vehicleJobTaskType == jobTaskType && jobTask.businessObjectReferenceID.Equals(businessObjectReferenceID))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Matches a vehicle task whose object IDs are all in the given list. For example, a task on
    /// {A, B} matches a list of {A, B, C}, but a task on {A, D} does not. Completed tasks are not
    /// excluded, and a task with no object IDs matches any list.
    /// </summary>
    public bool CheckIfJobTaskExists(List<string> objectReferenceIDs, string businessObjectReferenceID, Enums.VehicleJobTaskType jobTaskType)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            JobTaskModel jobTask = allJobTasksArray.array[i];

            if (jobTask != null && jobTask.jobTaskType == Enums.JobTaskType.Vehicle && (jobTask as JobTaskModelVehicle).vehicleJobTaskType == jobTaskType && jobTask.businessObjectReferenceID.Equals(businessObjectReferenceID))
            {
                int validObjects = 0;

                for (int optionalObjectIndex = 0; optionalObjectIndex < jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs.Length; optionalObjectIndex++)
                {
                    if (!objectReferenceIDs.Contains(jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[optionalObjectIndex]))
                    {
                        break;
                    }

                    validObjects++;
                }

                if (validObjects == jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs.Length)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Lookup by referenceID only, through the dictionary.
    /// </summary>
    public bool CheckIfJobTaskExists(JobTaskModel jtm)
    {
        return allJobTasksDictionary.ContainsKey(jtm.referenceID);
    }

    /// <summary>
    /// Completes every open task whose object list contains the given ID. With ignoreStarted set,
    /// tasks already in progress are kept. An empty business reference means tasks of every
    /// business are affected.
    /// </summary>
    public void CompleteJobTaskByJobTaskObject(string jobTaskObjectReferenceID, bool markForDeletion = false, bool ignoreStarted = false, string businessReferenceID = "")
    {
        bool hasBusinessReferenceId = !string.IsNullOrEmpty(businessReferenceID);

        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            tempJobTask = allJobTasksArray.array[i];

            if (!tempJobTask.isCompleted)
            {
                if (!ignoreStarted || !tempJobTask.isStarted)
                {
                    if (!hasBusinessReferenceId || tempJobTask.businessObjectReferenceID.Equals(businessReferenceID))
                    {
                        for (int j = 0; j < tempJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs.Length; j++)
                        {
                            if (tempJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[j].Equals(jobTaskObjectReferenceID))
                            {
                                CompleteJobTask(tempJobTask, markForDeletion);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks a task done and frees its operator. shouldBeRemoved is overwritten with
    /// markForDeletion, not OR-ed, and a statistic is reported on every call.
    /// </summary>
    public void CompleteJobTask(JobTaskModel jobTask, bool markForDeletion = false)
    {
        jobTask.isAssigned = false;
        jobTask.jobTaskOperatorReferenceID = "";
        jobTask.jobTaskOperatorIdentifier = "";
        jobTask.isStarted = false;
        jobTask.isCompleted = true;
        jobTask.isAvailable = false;
        jobTask.shouldBeRemoved = markForDeletion;

        Singleton<StatisticsRepository>.Instance.ReportStatistic(jobTask.jobTaskType == Enums.JobTaskType.Employee ? Enums.StatisticType.ExecutedEmployeeJobTasks : Enums.StatisticType.ExecutedVehicleJobTasks);
    }

    /// <summary>
    /// Closes every open task of a business, except employee service rounds and ramp-agent
    /// transfers from the stand, which are left running.
    /// </summary>
    public void CompleteAllRelatedBusinessJobTasks(string businessReferenceID)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            tempJobTask = allJobTasksArray.array[i];

            if (tempJobTask.businessObjectReferenceID.Equals(businessReferenceID) && !tempJobTask.isCompleted)
            {
                if ((tempJobTask.jobTaskType != Enums.JobTaskType.Employee || (tempJobTask as JobTaskModelEmployee).employeeJobTaskType != Enums.EmployeeJobTaskType.ServiceRound) &&
                    (tempJobTask.jobTaskType != Enums.JobTaskType.Vehicle || (tempJobTask as JobTaskModelVehicle).vehicleJobTaskType != Enums.VehicleJobTaskType.RampAgentFromStandTransfer))
                {
                    CompleteJobTask(tempJobTask, false);
                }
            }
        }
    }

    /// <summary>
    /// Completes employee tasks of one type for a business whose operator is not in the ignore
    /// list. A null ignore list makes the condition false, so nothing is completed.
    /// </summary>
    public void ForceCompleteEmployeeJobTasksByRelatedBusinessObject(string businessReferenceID, Enums.EmployeeJobTaskType employeeJobTaskType, List<string> employeeReferenceIDsToIgnore)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (!(allJobTasksArray.array[i] is JobTaskModelVehicle))
            {
                tempEmployeeJobTask = allJobTasksArray.array[i] as JobTaskModelEmployee;

                if (tempEmployeeJobTask.employeeJobTaskType == employeeJobTaskType && tempEmployeeJobTask.businessObjectReferenceID.Equals(businessReferenceID) &&
                    tempEmployeeJobTask.employeeJobTaskType == employeeJobTaskType && employeeReferenceIDsToIgnore != null
                    && !employeeReferenceIDsToIgnore.Contains(tempEmployeeJobTask.jobTaskOperatorReferenceID))
                {
                    CompleteJobTask(tempEmployeeJobTask, false);
                }
            }
        }
    }

    /// <summary>
    /// Completes vehicle tasks of one type for a business, except the one with the given
    /// referenceID. With the default empty string, no task is excluded.
    /// </summary>
    public void ForceCompleteVehicleJobTasksByRelatedBusinessObject(string businessReferenceID, Enums.VehicleJobTaskType vehicleJobTaskType, string jobTaskReferenceIdToIgnore = "")
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (!(allJobTasksArray.array[i] is JobTaskModelEmployee))
            {
                tempVehicleJobTask = allJobTasksArray.array[i] as JobTaskModelVehicle;

                if ((tempVehicleJobTask.vehicleJobTaskType == vehicleJobTaskType) && tempVehicleJobTask.businessObjectReferenceID.Equals(businessReferenceID) &&
                    tempVehicleJobTask.vehicleJobTaskType == vehicleJobTaskType && !tempVehicleJobTask.referenceID.Equals(jobTaskReferenceIdToIgnore))
                {
                    CompleteJobTask(tempVehicleJobTask, false);
                }
            }
        }
    }

    /// <summary>
    /// Returns a task to the pool after a failed or orphaned run. It flags the task for removal
    /// when its objects or flight are gone. On a path failure it may move the start point, raises a
    /// failure notification and closes floor-cleaning and patrol tasks. Finally it clears the
    /// assignment and re-queues the task when it is still usable.
    /// </summary>
    public void ResetJobTask(JobTaskModel jobTask, IJobTaskAgent jobTaskAgent, bool pathFound, int currentJobTaskObjectReferenceIDIndex = 0)
    {
        if (jobTask == null)
        {
            return;
        }

        if (jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
        {
            for (int i = 0; i < jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs.Length; i++)
            {
                // Any one missing object is enough to retire the task.
                if (!Singleton<BuildingController>.Instance.CheckIfObjectExists(jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[i]))
                {
                    jobTask.isAvailable = false;
                    jobTask.shouldBeRemoved = true;
                }
            }
        }

        if (jobTask.isFlightJobTask)
        {
            var flight = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(jobTask.businessObjectReferenceID);

            // Flight tasks end with their flight: a missing flight or a finished turnaround
            // retires them.
            if (flight == null || flight.TurnaroundComplete || flight.isCompleted)
            {
                jobTask.isAvailable = false;
                jobTask.shouldBeRemoved = true;
            }
        }

        // Path failure handling only happens when pathFound is false. That path reads
        // jobTaskAgent.FloorPosition, so the agent argument may be null only when pathFound is
        // true.
        if (!jobTask.shouldBeRemoved && !pathFound)
        {
            if (jobTask.jobTaskLocationData.hasRelatedPhysicalJobTaskObject)
            {
                PlaceableObject placeableObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(jobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[currentJobTaskObjectReferenceIDIndex]);

                // An item object that is not activated cannot be worked at, so the task is
                // dropped.
                if (placeableObject.objectType == Enums.ObjectType.Item && !placeableObject.isActivated)
                {
                    jobTask.isAvailable = false;
                    jobTask.shouldBeRemoved = true;
                }

                if (placeableObject is InteractionItemModel iim && !(iim is DeskController))
                {
                    // Interaction items other than desks get their start point moved to the
                    // employee access point, so the next agent paths to a different spot.
                    jobTask.jobTaskLocationData.jobTaskStartLocation = iim.GetEmployeeAccessPoint();
                }

                if (jobTask is JobTaskModelEmployee)
                {
                    Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.PersonFailedPath, jobTaskAgent.FloorPosition, false, null, LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.13"), jobTaskAgent as IInvestigatable, new FailedActivityData(Enums.EmployeeActivity.Working, jobTask.jobTaskLocationData.jobTaskStartLocation, jobTaskAgent.FloorPosition, true), false, false, "");
                }
                else if (jobTask is JobTaskModelVehicle)
                {
                    Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.VehicleFailedPath, jobTaskAgent.FloorPosition, false, null, LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.16"), jobTaskAgent as IInvestigatable, new FailedActivityData(Enums.ServiceVehicleActivity.PerformingJobTask, jobTask.jobTaskLocationData.jobTaskStartLocation, jobTaskAgent.FloorPosition, true), false, false, "");
                }
            }

            if (jobTask is JobTaskModelEmployee)
            {
                JobTaskModelEmployee jobTaskEmployee = jobTask as JobTaskModelEmployee;

                // Position-based tasks are not retried after a path failure; they are completed
                // and flagged for removal.
                if (jobTaskEmployee.employeeJobTaskType == Enums.EmployeeJobTaskType.FloorCleaning || jobTaskEmployee.employeeJobTaskType == Enums.EmployeeJobTaskType.ConductSecurityPatrol)
                {
                    CompleteJobTask(jobTask, true);
                }
            }
        }

        jobTask.isAssigned = false;
        jobTask.jobTaskOperatorReferenceID = "";
        jobTask.jobTaskOperatorIdentifier = "";
        jobTask.isStarted = false;
        // isCompleted is always cleared here. For the completed-and-flagged cases above,
        // shouldBeRemoved still keeps them out of the queue.
        jobTask.isCompleted = false;

        // Only tasks that are still available and not flagged go back into the sorted lists for
        // the next dispatch.
        if (jobTask.isAvailable && !jobTask.shouldBeRemoved)
        {
            AddJobTaskToSortedAvailabilityLists(jobTask);
        }
    }

    /// <summary>
    /// Returns the working length of an employee task type, taking most lengths in whole hours from
    /// jobTaskData. Types not listed last 2 hours.
    /// </summary>
    public TimeSpan GetEmployeeJobTaskShiftLength(Enums.EmployeeJobTaskType jobTaskType)
    {
        switch (jobTaskType)
        {
            case Enums.EmployeeJobTaskType.InformationDesk:
                return new TimeSpan(jobTaskData.operateInformationDeskShiftLengthHours, 0, 0);
            case Enums.EmployeeJobTaskType.SecurityStationOperation:
            case Enums.EmployeeJobTaskType.SecurityStationHelp:
            case Enums.EmployeeJobTaskType.SecurityStationSearch:
            case Enums.EmployeeJobTaskType.SecurityStationMetalDetector:
            case Enums.EmployeeJobTaskType.SecurityStationBodyScanner:
                return new TimeSpan(jobTaskData.operateSecurityStationShiftLengthHours, 0, 0);
            case Enums.EmployeeJobTaskType.ConveyorBeltScanningStation:
                return new TimeSpan(jobTaskData.operateConveyorBeltScannerShiftLengthHours, 0, 0);
            case Enums.EmployeeJobTaskType.ConductSecurityPatrol:
                return new TimeSpan(jobTaskData.patrolRoundFrequencySeparationHours, 0, 0);
            case Enums.EmployeeJobTaskType.BaggageBayLoading:
            case Enums.EmployeeJobTaskType.BaggageBayUnloading:
                return new TimeSpan(jobTaskData.operateCargoBayShiftLengthHours, 0, 0);
            case Enums.EmployeeJobTaskType.FranchiseStaffing:
            case Enums.EmployeeJobTaskType.AirlineLoungeInformationDesk:
                // Franchise and lounge shifts last until closing, counted as the closing hour
                // minus the current hour and passed through Utils.ClampMax with 12. For example,
                // closing at 22 with the current hour at 15 gives 7 hours.
                return new TimeSpan(Utils.ClampMax((SingletonNonDestroy<BusinessController>.Instance.hasResearchedNightFlights ? SingletonNonDestroy<BusinessController>.Instance.FranchiseCloseHourNightFlight : SingletonNonDestroy<BusinessController>.Instance.BusinessCloseHour) - Singleton<TimeController>.Instance.GetCurrentContinuousTime().Hour, 12), 0, 0);
            case Enums.EmployeeJobTaskType.PassportDesk:
                return new TimeSpan(jobTaskData.operatePassportCheckpointShiftLengthHours, 0, 0);
            default:
                return new TimeSpan(2, 0, 0);
        }
    }
    #endregion

    #region White Collars

    /// <summary>
    /// Only admins and executives are tracked. Other employee types are ignored.
    /// </summary>
    public void AddWhiteCollarWorkerToList(EmployeeModel employee)
    {
        Enums.WhiteCollarEmployeeType employeeType = GetWhiteCollarEmployeeType(employee.employeeType);

        if (employeeType == Enums.WhiteCollarEmployeeType.Admin)
        {
            allAdmins.Add(employee);
        }
        else if (employeeType == Enums.WhiteCollarEmployeeType.Executive)
        {
            allExecutives.Add(employee);
        }
    }

    public void RemoveWhiteCollarWorkerFromList(EmployeeModel employee)
    {
        Enums.WhiteCollarEmployeeType employeeType = GetWhiteCollarEmployeeType(employee.employeeType);

        if (employeeType == Enums.WhiteCollarEmployeeType.Admin)
        {
            allAdmins.Remove(employee);
        }
        else if (employeeType == Enums.WhiteCollarEmployeeType.Executive)
        {
            allExecutives.Remove(employee);
        }
    }

    /// <summary>
    /// Runs every minute and pushes working state to each group only when its computed
    /// working-hours state differs from the cached one.
    /// </summary>
    private void UpdateWhiteCollarWorkingStatus()
    {
        bool adminIsWorking = IsEmployeeWorkingHours(Enums.WhiteCollarEmployeeType.Admin);
        bool executiveIsWorking = IsEmployeeWorkingHours(Enums.WhiteCollarEmployeeType.Executive);

        CheckShouldEmployeesWork(adminIsWorking, ref adminsAreWorking, ref allAdmins);
        CheckShouldEmployeesWork(executiveIsWorking, ref executivesAreWorking, ref allExecutives);
    }

    /// <summary>
    /// Acts on changes only. Between changes, employees added to a list keep whatever isWorking
    /// they already had.
    /// </summary>
    public void CheckShouldEmployeesWork(bool shouldWork, ref bool areWorking, ref List<EmployeeModel> employees)
    {
        if (shouldWork && !areWorking)
        {
            SetEmployeeWorkingStatus(employees, true);

            areWorking = true;
        }
        else if (!shouldWork && areWorking)
        {
            SetEmployeeWorkingStatus(employees, false);

            areWorking = false;
        }
    }

    private void SetEmployeeWorkingStatus(List<EmployeeModel> employees, bool status)
    {
        for (int i = 0; i < employees.Count; i++)
        {
            employees[i].isWorking = status;
        }
    }

    /// <summary>
    /// A group works from 45 minutes before its start time, exclusive, until its stop time,
    /// exclusive. For example, with an admin start of 09:00 the window opens once the current span
    /// is past 08:15. The None type never works.
    /// </summary>
    public bool IsEmployeeWorkingHours(Enums.WhiteCollarEmployeeType employeeType)
    {
        if (employeeType == Enums.WhiteCollarEmployeeType.None)
        {
            return false;
        }

        TimeSpan currentTimeSpan = Singleton<TimeController>.Instance.GetCurrentContinuousTimeAsTimeSpan();

        if (currentTimeSpan > (employeeType == Enums.WhiteCollarEmployeeType.Admin ? jobTaskData.adminStartTime.Subtract(new TimeSpan(0, 45, 0)) : jobTaskData.executiveStartTime.Subtract(new TimeSpan(0, 45, 0))))
        {
            return currentTimeSpan < (employeeType == Enums.WhiteCollarEmployeeType.Admin ? jobTaskData.adminStopTime : jobTaskData.executiveStopTime);
        }

        return false;
    }

    public bool IsEmployeeWorkingHours(Enums.EmployeeType employeeType)
    {
        return IsEmployeeWorkingHours(GetWhiteCollarEmployeeType(employeeType));
    }

    /// <summary>
    /// Maps the C-level and director types to Executive and the Admin type to Admin. Every other
    /// type is None.
    /// </summary>
    public Enums.WhiteCollarEmployeeType GetWhiteCollarEmployeeType(Enums.EmployeeType employee)
    {
        switch (employee)
        {
            case Enums.EmployeeType.CEO:
            case Enums.EmployeeType.CFO:
            case Enums.EmployeeType.CIO:
            case Enums.EmployeeType.COO:
            case Enums.EmployeeType.HRDirector:
            case Enums.EmployeeType.ProcurementDirector:
            case Enums.EmployeeType.StrategyDirector:
                return Enums.WhiteCollarEmployeeType.Executive;
            case Enums.EmployeeType.Admin:
                return Enums.WhiteCollarEmployeeType.Admin;
            default:
                return Enums.WhiteCollarEmployeeType.None;
        }
    }

    public bool IsWhiteCollarWorker(Enums.EmployeeType employee)
    {
        return GetWhiteCollarEmployeeType(employee) != Enums.WhiteCollarEmployeeType.None;
    }
    #endregion

    #region Patrol
    /// <summary>
    /// Ignores invalid patrols. A valid one is stored, sets the inside or outside flag when its
    /// route has at least 4 points, and gets its first task immediately instead of waiting for the
    /// tick.
    /// </summary>
    public void CreateNewPatrol(Patrol patrol)
    {
        if (!IsPatrolValid(patrol))
        {
            return;
        }

        jobTaskData.patrols.Add(patrol);

        if (patrol.RouteLength >= 4)
        {
            if (patrol.agentType == Enums.JobTaskType.Employee)
            {
                hasInsidePatrol = true;
            }
            else if (patrol.agentType == Enums.JobTaskType.Vehicle)
            {
                hasOutsidePatrol = true;
            }
        }

        CreatePatrolJobTask(patrol);
    }

    /// <summary>
    /// Matches by reference with the default equality of Patrol.
    /// </summary>
    public bool PatrolExists(Patrol patrol)
    {
        return jobTaskData.patrols.Contains(patrol);
    }

    /// <summary>
    /// Only the patrol record is removed here. Its outstanding tasks are dropped on the next tick,
    /// because PatrolJobTaskValid no longer finds a matching route.
    /// </summary>
    public void RemovePatrol(Patrol patrol, bool fromButton=false)
    {
        jobTaskData.patrols.Remove(patrol);

        if (!hasDeletedPatrol && fromButton)
        {
            hasDeletedPatrol = true;
        }
    }

    /// <summary>
    /// Returns the first patrol, in list order, with any route point within 2.5 units of the
    /// position. This is not necessarily the closest patrol, and the result is null when none is
    /// that near.
    /// </summary>
    public Patrol GetNearestPatrolFromPosition(Vector3 position)
    {
        for (int i = 0; i < jobTaskData.patrols.Count; i++)
        {
            for (int j = 0; j < jobTaskData.patrols[i].route.Count; j++)
            {
                if (Utils.GetDistance(jobTaskData.patrols[i].route[j], position) < 2.5f)
                {
                    return jobTaskData.patrols[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// First prunes patrols that have become invalid, then draws each route. Employee routes use
    /// the security staff color and vehicle routes the vehicles color. The highlighted patrol is
    /// drawn at width 2; others at 0.75 for employees and 1 for vehicles.
    /// </summary>
    public void PlotAllPatrols(Patrol patrolToHighlight = null)
    {
        Color employeePathColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.securtyStaffColor;
        Color vehiclePathColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.VehiclesColor;

        List<Patrol> patrolsToRemove = new List<Patrol>();

        for (int i = 0; i < jobTaskData.patrols.Count; i++)
        {
            if (!IsPatrolValid(jobTaskData.patrols[i]))
            {
                patrolsToRemove.Add(jobTaskData.patrols[i]);
            }
        }

        for (int i = 0; i < patrolsToRemove.Count; i++)
        {
            RemovePatrol(patrolsToRemove[i]);
        }

        for (int i = 0; i < jobTaskData.patrols.Count; i++)
        {
            Singleton<InvestigationPanelUI>.Instance.PlotPositionChain(jobTaskData.patrols[i].GetFullRouteArray(), jobTaskData.patrols[i].agentType == Enums.JobTaskType.Employee ? employeePathColor : vehiclePathColor, patrolToHighlight != null && jobTaskData.patrols[i] == patrolToHighlight ? 2f : (jobTaskData.patrols[i].agentType == Enums.JobTaskType.Employee ? 0.75f : 1f), false, true, true, true);
        }
    }

    public int GetNbrPatrols()
    {
        return jobTaskData.patrols.Count;
    }

    /// <summary>
    /// A patrol needs a non-null route with a positive length to generate tasks or be drawn.
    /// </summary>
    public bool IsPatrolValid(Patrol patrol)
    {
        return patrol != null && patrol.route != null && patrol.RouteLength > 0;
    }

    /// <summary>
    /// Creates one patrol run starting now. Employee patrols become continuous security-officer
    /// tasks whose length is the patrol separation. Vehicle patrols become 1-hour police-car tasks.
    /// The object ID array holds one empty string, so code reading index 0 finds an entry.
    /// </summary>
    public void CreatePatrolJobTask(Patrol patrol)
    {
        if (patrol.agentType == Enums.JobTaskType.Employee)
        {
            CreateGenericJobTask(Singleton<TimeController>.Instance.GetCurrentContinuousTimeAsTimeSpan(), Enums.JobTaskOccuranceType.Continuous, "", Enums.EmployeeType.SecurityOfficer, Enums.EmployeeJobTaskType.ConductSecurityPatrol, new string[]{""}, false, patrol.RouteStart, default, patrol.GetRouteStartGenericZoneType(), patrol.GetFullRouteArray());
        }
        else if (patrol.agentType == Enums.JobTaskType.Vehicle)
        {
            CreateGenericJobTask(Singleton<TimeController>.Instance.GetCurrentContinuousTimeAsTimeSpan(), new TimeSpan(1, 0, 0), Enums.VehicleType.AirportPoliceCar, Enums.VehicleJobTaskType.ConductSecurityPatrol, new string[]{""}, patrol.RouteStart, default, true, false, Enums.TrailerType.Unspecified, 0, 0, patrol.GetFullRouteArray());
        }

        // Stamped after creation, so GeneratePatrolJobTasks measures the next interval from this
        // moment.
        patrol.JobTaskGenerationTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
    }
    #endregion

    #region Utils
    /// <summary>
    /// Collects tasks of the runtime type T, including completed ones.
    /// </summary>
    public List<T> GetDictionaryOfJobTaskByType<T>() where T : JobTaskModel
    {
        List<T> list = new List<T>();
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (allJobTasksArray.array[i] is T jobTask)
            {
                list.Add(jobTask);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns null when the ID is unknown or the stored task is not a T.
    /// </summary>
    public T GetJobTaskModelByReferenceID<T>(string referenceID) where T : JobTaskModel
    {
        JobTaskModel jobTask = null;
        allJobTasksDictionary.TryGetValue(referenceID, out jobTask);
        return jobTask as T;
    }

    /// <summary>
    /// First vehicle task of the type for the flight, in insertion order. It may be completed.
    /// </summary>
    public JobTaskModelVehicle GetCurrentVehicleJobTaskModelByJobTaskTypeAndFlightReferenceID(Enums.VehicleJobTaskType vehicleJobTaskType, string flightReferenceID)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (allJobTasksArray.array[i].businessObjectReferenceID == flightReferenceID && allJobTasksArray.array[i] is JobTaskModelVehicle && (allJobTasksArray.array[i] as JobTaskModelVehicle).vehicleJobTaskType == vehicleJobTaskType)
            {
                return allJobTasksArray.array[i] as JobTaskModelVehicle;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds the localized label for a task. Flight tasks whose flight is gone get a fixed
    /// fallback. Flight types insert the departure flight number, and object cleaning or
    /// maintenance inserts the object's name. A null task, an unknown type or a missing object
    /// falls through to the final generic key.
    /// </summary>
    public string GetJobTaskTypeText(JobTaskModel currentJobTask)
    {
        if (currentJobTask != null)
        {
            FlightModel flight = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(currentJobTask.businessObjectReferenceID);
            if (currentJobTask is JobTaskModelEmployee)
            {
                Enums.EmployeeJobTaskType employeeJobTaskType = (currentJobTask as JobTaskModelEmployee).employeeJobTaskType;
                if (currentJobTask.isFlightJobTask && flight == null)
                {
                    return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.22");
                }
                switch (employeeJobTaskType)
                {
                    case Enums.EmployeeJobTaskType.CheckInDesk:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.23", new string[] { flight.departureFlightNbr });
                    case Enums.EmployeeJobTaskType.SecurityStationHelp:
                        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.24");
                    case Enums.EmployeeJobTaskType.SecurityStationMetalDetector:
                        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.25");
                    case Enums.EmployeeJobTaskType.SecurityStationOperation:
                        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.26");
                    case Enums.EmployeeJobTaskType.SecurityStationSearch:
                        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.27");
                    case Enums.EmployeeJobTaskType.SecurityStationBodyScanner:
                        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.0");
                    case Enums.EmployeeJobTaskType.PassportDesk:
                        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.1");
                    case Enums.EmployeeJobTaskType.InformationDesk:
                        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.28");
                    case Enums.EmployeeJobTaskType.BoardingDesk:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.29", new string[] { flight.departureFlightNbr });
                    case Enums.EmployeeJobTaskType.FranchiseStaffing:
                        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.30");
                    case Enums.EmployeeJobTaskType.ConveyorBeltScanningStation:
                        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.31");
                    case Enums.EmployeeJobTaskType.BaggageBayLoading:
                    case Enums.EmployeeJobTaskType.BaggageBayUnloading:
                        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.32");
                    case Enums.EmployeeJobTaskType.ServiceRound:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.33", new string[] { flight.departureFlightNbr });
                    case Enums.EmployeeJobTaskType.ObjectCleaning:
                        PlaceableObject placeableObjectCleaning = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[0]);

                        if (placeableObjectCleaning != null)
                        {
                            return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.34", new string[] { placeableObjectCleaning.ObjectName });
                        }
                        break;
                    case Enums.EmployeeJobTaskType.FloorCleaning:
                        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.35");
                    case Enums.EmployeeJobTaskType.ObjectMaintenance:
                        PlaceableObject placeableObjectProgressing = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[0]);

                        if (placeableObjectProgressing != null)
                        {
                            return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.36", new string[] { placeableObjectProgressing.ObjectName });
                        }
                        break;
                    default:
                        break;
                }
            }
            else if (currentJobTask is JobTaskModelVehicle)
            {
                Enums.VehicleJobTaskType vehicleJobTaskType = (currentJobTask as JobTaskModelVehicle).vehicleJobTaskType;
                if (currentJobTask.isFlightJobTask && flight == null)
                {
                    return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.22");
                }
                switch (vehicleJobTaskType)
                {
                    case Enums.VehicleJobTaskType.RefuelAircraft:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.38", new string[] { flight.departureFlightNbr });
                    case Enums.VehicleJobTaskType.LoadAircraftCargo:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.39", new string[] { flight.departureFlightNbr });
                    case Enums.VehicleJobTaskType.UnloadAircraftCargo:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.39", new string[] { flight.departureFlightNbr });
                    case Enums.VehicleJobTaskType.PushbackAircraft:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.43", new string[] { flight.departureFlightNbr });
                    case Enums.VehicleJobTaskType.TransferAircraftCargo:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.44", new string[] { flight.departureFlightNbr });
                    case Enums.VehicleJobTaskType.AircraftStairAccess:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.45", new string[] { flight.departureFlightNbr });
                    case Enums.VehicleJobTaskType.RemoteDeboardAircraft:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.46", new string[] { flight.departureFlightNbr });
                    case Enums.VehicleJobTaskType.RemoteBoardAircraft:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.47", new string[] { flight.departureFlightNbr });
                    case Enums.VehicleJobTaskType.RampAgentToStandTransfer:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.48", new string[] { flight.departureFlightNbr });
                    case Enums.VehicleJobTaskType.RampAgentFromStandTransfer:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.49", new string[] { flight.departureFlightNbr });
                    case Enums.VehicleJobTaskType.CaterAircraft:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.cater-aircraft", new string[] { flight.departureFlightNbr });
                    case Enums.VehicleJobTaskType.CleanAircraftCabin:
                        return LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.clean-aircraft-cabin", new string[] { flight.departureFlightNbr });
                    case Enums.VehicleJobTaskType.DeiceAircraft:
                        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.de-ice-aircraft");
                    default:
                        break;
                }
            }
        }

        return LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.50");
    }

    /// <summary>
    /// Lists employees actually working on open employee tasks whose first object ID matches. The
    /// operator must exist and be performing a job task. With shouldPerformSubTask set, only those
    /// in a sub task are listed.
    /// </summary>
    public List<EmployeeController> GetEmployeesWorkingAtJobTaskObject(string jobTaskObjectReferenceID, bool jobTaskMustBeStarted, bool shouldPerformSubTask = false)
    {
        List<EmployeeController> employeesInTasks = new List<EmployeeController>();

        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if ((!(allJobTasksArray.array[i] is JobTaskModelVehicle)) && !allJobTasksArray.array[i].isCompleted && !allJobTasksArray.array[i].shouldBeRemoved)
            {
                if (!jobTaskMustBeStarted || allJobTasksArray.array[i].isStarted)
                {
                    if (allJobTasksArray.array[i].jobTaskLocationData.jobTaskObjectReferenceIDs[0].Equals(jobTaskObjectReferenceID))
                    {
                        EmployeeController employee = Singleton<AirportController>.Instance.GetPersonByReferenceID<EmployeeController>(allJobTasksArray.array[i].jobTaskOperatorReferenceID);

                        if (employee != null && employee.EmployeeModel.isPerformingJobTask)
                        {
                            if (shouldPerformSubTask)
                            {
                                if (employee.isPerformingSubJobTask)
                                {
                                    employeesInTasks.Add(employee);
                                }
                            }
                            else
                            {
                                employeesInTasks.Add(employee);
                            }
                        }
                    }
                }
            }
        }

        return employeesInTasks;
    }

    /// <summary>
    /// Vehicle counterpart. A task matches on its first object ID, or also its second when it has
    /// more than one. The vehicle must currently be performing a job task.
    /// </summary>
    public List<ServiceVehicleController> GetVehiclesWorkingWithJobTaskObject(string jobTaskObjectReferenceID, bool jobTaskMustBeStarted)
    {
        List<ServiceVehicleController> vehiclesInTasks = new List<ServiceVehicleController>();

        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if ((!(allJobTasksArray.array[i] is JobTaskModelEmployee)) && !allJobTasksArray.array[i].isCompleted && !allJobTasksArray.array[i].shouldBeRemoved)
            {
                if (!jobTaskMustBeStarted || allJobTasksArray.array[i].isStarted)
                {
                    if (
                        (allJobTasksArray.array[i].jobTaskLocationData.jobTaskObjectReferenceIDs.Length <= 1 && allJobTasksArray.array[i].jobTaskLocationData.jobTaskObjectReferenceIDs[0].Equals(jobTaskObjectReferenceID))
                        ||
                        (allJobTasksArray.array[i].jobTaskLocationData.jobTaskObjectReferenceIDs.Length > 1 && (allJobTasksArray.array[i].jobTaskLocationData.jobTaskObjectReferenceIDs[0].Equals(jobTaskObjectReferenceID) || allJobTasksArray.array[i].jobTaskLocationData.jobTaskObjectReferenceIDs[1].Equals(jobTaskObjectReferenceID)))
                        )
                    {
                        ServiceVehicleController vehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceVehicleController>(allJobTasksArray.array[i].jobTaskOperatorReferenceID);

                        if (vehicle != null && vehicle.ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
                        {
                            vehiclesInTasks.Add(vehicle);
                        }
                    }
                }
            }
        }

        return vehiclesInTasks;
    }

    /// <summary>
    /// Reference IDs of the employees found by GetEmployeesWorkingAtJobTaskObject. Sub-task
    /// filtering is not available here.
    /// </summary>
    public List<string> GetEmployeesWorkingAtJobTaskObjectReferenceID(string jobTaskObjectReferenceID, bool jobTaskMustBeStarted = false)
    {
        List<EmployeeController> employeesInTasks = GetEmployeesWorkingAtJobTaskObject(jobTaskObjectReferenceID, jobTaskMustBeStarted);

        List<string> employeeReferenceIDs = new List<string>();

        for (int i = 0; i < employeesInTasks.Count; i++)
        {
            employeeReferenceIDs.Add(employeesInTasks[i].ReferenceID);
        }

        return employeeReferenceIDs;
    }

    /// <summary>
    /// Reference IDs taken from the vehicle models of the vehicles found by
    /// GetVehiclesWorkingWithJobTaskObject.
    /// </summary>
    public List<string> GetVehiclesWorkingWithJobTaskObjectReferenceID(string jobTaskObjectReferenceID, bool jobTaskMustBeStarted)
    {
        List<ServiceVehicleController> vehiclesInTasks = GetVehiclesWorkingWithJobTaskObject(jobTaskObjectReferenceID, jobTaskMustBeStarted);

        List<string> vehicleReferenceIDs = new List<string>();

        for (int i = 0; i < vehiclesInTasks.Count; i++)
        {
            vehicleReferenceIDs.Add(vehiclesInTasks[i].vehicleModel.referenceID);
        }

        return vehicleReferenceIDs;
    }

    /// <summary>
    /// Vehicles performing open vehicle tasks for a business, for example all vehicles serving one
    /// flight.
    /// </summary>
    public List<ServiceVehicleController> GetVehiclesWorkingWithBusinessObjectReferenceID(string businessObjectReferenceID)
    {
        List<ServiceVehicleController> vehiclesInTasks = new List<ServiceVehicleController>();

        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if ((!(allJobTasksArray.array[i] is JobTaskModelEmployee)) && !allJobTasksArray.array[i].isCompleted && !allJobTasksArray.array[i].shouldBeRemoved)
            {
                if (allJobTasksArray.array[i].businessObjectReferenceID.Equals(businessObjectReferenceID))
                {
                    ServiceVehicleController vehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceVehicleController>(allJobTasksArray.array[i].jobTaskOperatorReferenceID);

                    if (vehicle != null && vehicle.ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
                    {
                        vehiclesInTasks.Add(vehicle);
                    }
                }
            }
        }

        return vehiclesInTasks;
    }

    /// <summary>
    /// Counts every live task of the kind, including completed ones still waiting out their 12-hour
    /// retention.
    /// </summary>
    public int GetNbrOfJobTaskByJobTaskType(Enums.JobTaskType jobTaskType)
    {
        switch (jobTaskType)
        {
            case Enums.JobTaskType.Employee:
                return allEmployeeJobTasksArray.Length;
            case Enums.JobTaskType.Vehicle:
                return allVehicleJobTasksArray.Length;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Counts tasks for one agent type. A terminal number of 0 means all terminals. With
    /// checkAssignedJobs set it counts assigned tasks. Otherwise it counts unassigned valid tasks
    /// whose start has already passed.
    /// </summary>
    public int GetNbrOfJobTasksByAgentType(Enums.JobTaskType agentType, Enums.EmployeeType agentEmployeeType, Enums.VehicleType agentVehicleType, bool checkAssignedJobs, int terminalNbr = 0)
    {
        DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();

        int count = 0;

        switch (agentType)
        {
            case Enums.JobTaskType.Employee:
                for (int i = 0; i < allEmployeeJobTasksArray.Length; i++)
                {
                    if (allEmployeeJobTasksArray.array[i].employeeType == agentEmployeeType)
                    {
                        if (terminalNbr != 0 && allEmployeeJobTasksArray.array[i].jobTaskLocationData.TerminalNumber != terminalNbr)
                        {
                            continue;
                        }

                        if (checkAssignedJobs && allEmployeeJobTasksArray.array[i].isAssigned)
                        {
                            count++;
                            continue;
                        }

                        if (!checkAssignedJobs && ShouldJobTaskBeAssigned(allEmployeeJobTasksArray.array[i], currentTime))
                        {
                            count++;
                        }
                    }
                }
                break;
            case Enums.JobTaskType.Vehicle:
                for (int i = 0; i < allVehicleJobTasksArray.Length; i++)
                {
                    if (allVehicleJobTasksArray.array[i].vehicleType == agentVehicleType)
                    {
                        if (terminalNbr != 0 && allVehicleJobTasksArray.array[i].jobTaskLocationData.TerminalNumber != terminalNbr)
                        {
                            continue;
                        }

                        if (checkAssignedJobs && allVehicleJobTasksArray.array[i].isAssigned)
                        {
                            count++;
                            continue;
                        }

                        if (!checkAssignedJobs && ShouldJobTaskBeAssigned(allVehicleJobTasksArray.array[i], currentTime))
                        {
                            count++;
                        }
                    }
                }
                break;
        }

        return count;
    }

    /// <summary>
    /// Matches on the first object ID and the type only, so completed tasks still waiting for
    /// removal also count.
    /// </summary>
    public bool DoesJobTasksByJobTaskObjectAndJobTaskTypeExist(string jobTaskObjectReferenceID, Enums.EmployeeJobTaskType jobTaskType)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (allJobTasksArray.array[i].jobTaskType == Enums.JobTaskType.Employee && allJobTasksArray.array[i].jobTaskLocationData.jobTaskObjectReferenceIDs[0].Equals(jobTaskObjectReferenceID) && (allJobTasksArray.array[i] as JobTaskModelEmployee).employeeJobTaskType == jobTaskType)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Vehicle counterpart, with the same inclusion of completed tasks.
    /// </summary>
    public bool DoesJobTasksByJobTaskObjectAndJobTaskTypeExist(string jobTaskObjectReferenceID, Enums.VehicleJobTaskType jobTaskType)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (allJobTasksArray.array[i].jobTaskType == Enums.JobTaskType.Vehicle && allJobTasksArray.array[i].jobTaskLocationData.jobTaskObjectReferenceIDs[0].Equals(jobTaskObjectReferenceID) && (allJobTasksArray.array[i] as JobTaskModelVehicle).vehicleJobTaskType == jobTaskType)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Looks for another open employee task of the same business and type, leaving out the task
    /// with the given referenceID.
    /// </summary>
    public bool DoesUncompletedJobTasksByBusinessAndJobTaskTypeExist(string jobTaskRefernceIDToIgnore, string businessReferenceID, Enums.EmployeeJobTaskType jobTaskType)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (allJobTasksArray.array[i].jobTaskType == Enums.JobTaskType.Employee
                && !allJobTasksArray.array[i].referenceID.Equals(jobTaskRefernceIDToIgnore)
                && !allJobTasksArray.array[i].isCompleted
                && allJobTasksArray.array[i].businessObjectReferenceID.Equals(businessReferenceID)
                && (allJobTasksArray.array[i] as JobTaskModelEmployee).employeeJobTaskType == jobTaskType
               )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Vehicle counterpart of the open-task check by business and type.
    /// </summary>
    public bool DoesUncompletedJobTasksByBusinessAndJobTaskTypeExist(string jobTaskRefernceIDToIgnore, string businessReferenceID, Enums.VehicleJobTaskType jobTaskType)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (allJobTasksArray.array[i].jobTaskType == Enums.JobTaskType.Vehicle
                && !allJobTasksArray.array[i].referenceID.Equals(jobTaskRefernceIDToIgnore)
                && !allJobTasksArray.array[i].isCompleted
                && allJobTasksArray.array[i].businessObjectReferenceID.Equals(businessReferenceID)
                && (allJobTasksArray.array[i] as JobTaskModelVehicle).vehicleJobTaskType == jobTaskType
               )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Marks the matching employee tasks so the first, prioritized-only dispatch pass of every tick
    /// considers them. Nothing here clears the mark.
    /// </summary>
    public void PrioritizeAllJobTasksByBusinessObjectAndJobTaskType(string businessReferenceID, Enums.EmployeeJobTaskType jobTaskType)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (allJobTasksArray.array[i].jobTaskType == Enums.JobTaskType.Employee && allJobTasksArray.array[i].businessObjectReferenceID.Equals(businessReferenceID) && (allJobTasksArray.array[i] as JobTaskModelEmployee).employeeJobTaskType == jobTaskType)
            {
                allJobTasksArray.array[i].isPrioritized = true;
            }
        }
    }

    /// <summary>
    /// Builds a table of agent counts per terminal and employee type, counting hired, active
    /// employees. Terminal numbers of -1 or at least the area count are skipped.
    /// </summary>
    public int[,] GetEmployeeTerminalAssignmentStats()
    {
        EmployeeController[] currentEmployees = Singleton<AirportController>.Instance.GetAllEmployees();
        int nbrAreas = AreaManager<TerminalArea>.GetNbrOfAreas();
        int[,] stats = new int[nbrAreas, Enum.GetValues(typeof(Enums.EmployeeType)).Length];

        for (int i = 0; i < currentEmployees.Length; i++)
        {
            int terminalNbr = currentEmployees[i].AssignedTerminalNbr;

            if (currentEmployees[i].EmployeeModel.isHired && !currentEmployees[i].EmployeeModel.ignoreActivityExecution && terminalNbr != -1 && terminalNbr < nbrAreas)
            {
                stats[terminalNbr, (int)currentEmployees[i].EmployeeType] += 1;
            }
        }

        return stats;
    }

    /// <summary>
    /// Same table for service vehicles, indexed by vehicle type.
    /// </summary>
    public int[,] GetServiceVehicleTerminalAssignmentStats()
    {
        VehicleController[] currentVehicles = Singleton<TrafficController>.Instance.GetAllVehicles();
        int nbrAreas = AreaManager<TerminalArea>.GetNbrOfAreas();
        int[,] stats = new int[nbrAreas, Enum.GetValues(typeof(Enums.VehicleType)).Length];

        for (int i = 0; i < currentVehicles.Length; i++)
        {
            if (currentVehicles[i] is ServiceVehicleController equippedVehicle)
            {
                int terminalNbr = equippedVehicle.AssignedTerminalNbr;

                if (terminalNbr != -1 && terminalNbr < nbrAreas)
                {
                    stats[equippedVehicle.AssignedTerminalNbr, (int)equippedVehicle.vehicleModel.vehicleType] += 1;
                }
            }
        }

        return stats;
    }

    /// <summary>
    /// True when some agent type has an assignable task in the terminal but no agent of that type
    /// is assigned to it, which is the condition the terminal-mismatch notification reports.
    /// </summary>
    public bool UnclaimedJobTasksForUnassignedJobTaskAgentTypesInTerminalExist(int terminalNbr, Enums.JobTaskType type)
    {
        if (type == Enums.JobTaskType.Employee)
        {
            Enums.EmployeeType[] allEmployeeTypes = Enum.GetValues(typeof(Enums.EmployeeType)).Cast<Enums.EmployeeType>().ToArray();
            int[,] stats = GetEmployeeTerminalAssignmentStats();
            List<Enums.EmployeeType> employeeTypesWithUnclaimedJobTasks = GetEmployeeTypesWithUnclaimedJobTasksInTerminal(terminalNbr);

            for (int i = 0; i < allEmployeeTypes.Length; i++)
            {
                if (stats[terminalNbr, i] == 0 && employeeTypesWithUnclaimedJobTasks.Contains(allEmployeeTypes[i]))
                {
                    return true;
                }
            }
        }
        else
        {
            Enums.VehicleType[] allVehicleTypes = Enum.GetValues(typeof(Enums.VehicleType)).Cast<Enums.VehicleType>().ToArray();
            int[,] stats = GetServiceVehicleTerminalAssignmentStats();
            List<Enums.VehicleType> vehicleTypesWithUnclaimedJobTasks = GetVehicleTypesWithUnclaimedJobTasksInTerminal(terminalNbr);

            for (int i = 0; i < allVehicleTypes.Length; i++)
            {
                if (stats[terminalNbr, i] == 0 && vehicleTypesWithUnclaimedJobTasks.Contains(allVehicleTypes[i]))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Distinct employee types with unassigned tasks in the terminal that pass
    /// CanJobTaskBeAssigned. Through that check, this query can also reset orphaned tasks. The
    /// first match records the notification position when none is set yet.
    /// </summary>
    public List<Enums.EmployeeType> GetEmployeeTypesWithUnclaimedJobTasksInTerminal(int terminalNbr)
    {
        DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        List<Enums.EmployeeType> employeeTypes = new List<Enums.EmployeeType>();

        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            JobTaskModel currentJobTask = allJobTasksArray.array[i];

            if (currentJobTask.jobTaskType == Enums.JobTaskType.Employee && !currentJobTask.isAssigned 
                && currentJobTask.jobTaskLocationData.TerminalNumber == terminalNbr && CanJobTaskBeAssigned(currentJobTask, currentTime))
            {
                if (currentJobTask is JobTaskModelEmployee employeeTask && !employeeTypes.Contains(employeeTask.employeeType))
                {
                    employeeTypes.Add(employeeTask.employeeType);

                    if (defaultUnassignedJobTaskTerminalPosition == default)
                    {
                        defaultUnassignedJobTaskTerminalPosition = currentJobTask.jobTaskLocationData.JobTaskStartLocation;
                    }
                }
            }
        }


        return employeeTypes;
    }

    /// <summary>
    /// Single-type form of the query above that returns at the first hit. It shares the side
    /// effects of CanJobTaskBeAssigned.
    /// </summary>
    public bool DoesEmployeeTypeHaveUnclaimesJobTasksInTerminal(Enums.EmployeeType employeeType, int terminalNbr)
    {
        DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();

        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            JobTaskModel currentJobTask = allJobTasksArray.array[i];

            if (currentJobTask.jobTaskType == Enums.JobTaskType.Employee && !currentJobTask.isAssigned
                && currentJobTask.jobTaskLocationData.TerminalNumber == terminalNbr && CanJobTaskBeAssigned(currentJobTask, currentTime))
            {
                if (currentJobTask is JobTaskModelEmployee employeeTask && employeeTask.employeeType == employeeType)
                {
                    return true;
                }
            }
        }


        return false;
    }

    /// <summary>
    /// Vehicle counterpart, which also records the first match's start location as the notification
    /// position.
    /// </summary>
    public List<Enums.VehicleType> GetVehicleTypesWithUnclaimedJobTasksInTerminal(int terminalNbr)
    {
        DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        List<Enums.VehicleType> vehicleTypes = new List<Enums.VehicleType>();

        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            JobTaskModel currentJobTask = allJobTasksArray.array[i];

            if (currentJobTask.jobTaskType == Enums.JobTaskType.Vehicle && !currentJobTask.isAssigned
                && currentJobTask.jobTaskLocationData.TerminalNumber == terminalNbr && CanJobTaskBeAssigned(currentJobTask, currentTime))
            {
                if (currentJobTask is JobTaskModelVehicle vehicleTask && !vehicleTypes.Contains(vehicleTask.vehicleType))
                {
                    vehicleTypes.Add(vehicleTask.vehicleType);

                    if (defaultUnassignedJobTaskTerminalPosition == default)
                    {
                        defaultUnassignedJobTaskTerminalPosition = currentJobTask.jobTaskLocationData.JobTaskStartLocation;
                    }
                }
            }
        }
        return vehicleTypes;
    }

    /// <summary>
    /// Any patrol for the agent kind with a route length of at least lengthAtLeast. The default of
    /// 0 accepts any length.
    /// </summary>
    public bool PatrolExistByType(Enums.JobTaskType agent, int lengthAtLeast = 0)
    {
        for (int i = 0; i < jobTaskData.patrols.Count; i++)
        {
            if (jobTaskData.patrols[i].agentType == agent && jobTaskData.patrols[i].RouteLength >= lengthAtLeast)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// First assigned task of the kind whose operator is the given agent.
    /// </summary>
    public JobTaskModel GetAssignedJobTask(string agentReferenceID, Enums.JobTaskType jobTaskType)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            JobTaskModel jobTask = allJobTasksArray.array[i];

            if (jobTask.isAssigned && jobTask.jobTaskType == jobTaskType && jobTask.jobTaskOperatorReferenceID.Equals(agentReferenceID))
            {
                return jobTask;
            }
        }
        return null;
    }

    /// <summary>
    /// Sets the strike flag on hired staff other than franchise staff. When a strike ends, the end
    /// time is recorded even if employee flags were not changed.
    /// </summary>
    public void SetStaffOnStrikeStatus(bool status, bool setEmployeeStrikeStatus)
    {
        if (setEmployeeStrikeStatus)
        {
            EmployeeController[] companyStaff = Singleton<AirportController>.Instance.GetAllEmployees();
            for (int i = 0; i < companyStaff.Length; i++)
            {
                if (companyStaff[i].EmployeeType != Enums.EmployeeType.FranchiseStaff && companyStaff[i].EmployeeModel.isHired)
                {
                    companyStaff[i].EmployeeModel.isOnStrike = status;
                }
            }
        }

        if (!status)
        {
            //When a strike ends, update the most recent time of strike
            SetTimeOfMostRecentStaffStrike(Singleton<TimeController>.Instance.GetCurrentContinuousTime());
        }
    }

    /// <summary>
    /// Assigns the agent to the terminal with the fewest agents of its type. Ties go to the lowest
    /// index because the comparison is strict. Terminal 0 is considered only when this employee
    /// type has unclaimed tasks there; for vehicles the check uses employee type All. For example,
    /// counts of 3, 1, 1 in terminals 1 to 3 pick terminal 2.
    /// </summary>
    public void TryAssignJobTaskAgentToPreferredTerminal(IJobTaskAgent jobTaskAgent)
    {
        Enums.EmployeeType employeeType = jobTaskAgent.EmployeeType;
        Enums.VehicleType vehicleType = jobTaskAgent.VehicleType;

        // An employee type of All marks the agent as a vehicle, whose vehicle type is used as the
        // column.
        int objectTypeIndex = employeeType != Enums.EmployeeType.All ? (int)employeeType : (int)vehicleType;

        int preferableTerminalNbr = 0;
        int minStat = int.MaxValue;

        int[,] stats = employeeType != Enums.EmployeeType.All ? GetEmployeeTerminalAssignmentStats() : GetServiceVehicleTerminalAssignmentStats();
        int nbrAreas = AreaManager<TerminalArea>.GetNbrOfAreas();

        int terminalIndexToStartIteration = DoesEmployeeTypeHaveUnclaimesJobTasksInTerminal(jobTaskAgent.EmployeeType, 0) ? 0 : 1;

        for (int i = terminalIndexToStartIteration; i < nbrAreas; i++)
        {
             int statAmount = stats[i, objectTypeIndex];

             if (statAmount < minStat)
             {
                 minStat = statAmount;
                 preferableTerminalNbr = i;
             }
        }

        jobTaskAgent.AssignedTerminalNbr = preferableTerminalNbr;
    }

    /// <summary>
    /// Moves employees of one type between terminal 0 and a terminal. A positive amount pulls up to
    /// that many from 0 into the terminal; a negative amount sends that many back to 0. The first
    /// pass only takes employees standing inside the terminal area, and the second takes anyone.
    /// </summary>
    public void AlterJobTaskAgentsPreferredTerminal(int terminalAreaNbr, Enums.EmployeeType employeeType, int alterAmount)
    {
        if (alterAmount == 0)
        {
            return;
        }

        bool isExpanding = alterAmount > 0;

        int validTerminalNbr = isExpanding ? terminalAreaNbr : 0;
        int alterCounter = 0;

        EmployeeController[] currentEmployees = Singleton<AirportController>.Instance.GetAllEmployees();

        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < currentEmployees.Length; j++)
            {
                if (currentEmployees[j].EmployeeModel.isHired && currentEmployees[j].EmployeeType == employeeType)
                {
                    if (currentEmployees[j].AssignedTerminalNbr == (isExpanding ? 0 : terminalAreaNbr))
                    {
                        if (i == 0 && AreaManager<TerminalArea>.GetAreaNumber(currentEmployees[j].FloorPosition) != terminalAreaNbr)
                        {
                            continue;
                        }

                        // A moved employee no longer matches the source terminal, so the second
                        // pass never moves it again. For example, an amount of 2 with one employee
                        // standing in the terminal moves that one first and then one more from
                        // anywhere.
                        currentEmployees[j].AssignedTerminalNbr = validTerminalNbr;
                        alterCounter += isExpanding ? 1 : -1;
                    }
                }

                if (alterCounter == alterAmount)
                {
                    break;
                }
            }

            if (alterCounter == alterAmount)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Same two-pass move for service vehicles of one type. Unlike employees, vehicles need no
    /// hired check.
    /// </summary>
    public void AlterJobTaskAgentsPreferredTerminal(int terminalAreaNbr, Enums.VehicleType vehicleType, int alterAmount)
    {
        if (alterAmount == 0)
        {
            return;
        }

        bool isExpanding = alterAmount > 0;

        int validTerminalNbr = isExpanding ? terminalAreaNbr : 0;
        int alterCounter = 0;

        VehicleController[] currentVehicles = Singleton<TrafficController>.Instance.GetAllVehicles();

        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < currentVehicles.Length; j++)
            {
                if (currentVehicles[j] is ServiceVehicleController equippedVehicle && equippedVehicle.vehicleModel.vehicleType == vehicleType)
                {
                    if (equippedVehicle.AssignedTerminalNbr == (isExpanding ? 0 : terminalAreaNbr))
                    {
                        if (i == 0 && AreaManager<TerminalArea>.GetAreaNumber(currentVehicles[j].FloorPosition) != terminalAreaNbr)
                        {
                            continue;
                        }

                        equippedVehicle.AssignedTerminalNbr = validTerminalNbr;
                        alterCounter += isExpanding ? 1 : -1;
                    }
                }

                if (alterCounter == alterAmount)
                {
                    break;
                }
            }

            if (alterCounter == alterAmount)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Sends agents whose terminal number is greater than the area count back to terminal 0, for
    /// example after terminals are removed.
    /// </summary>
    public void ResetOrphanedJobTaskAgentToPreferredTerminal()
    {
        int nbrAreas = AreaManager<TerminalArea>.GetNbrOfAreas();

        EmployeeController[] currentEmployees = Singleton<AirportController>.Instance.GetAllEmployees();

        for (int i = 0; i < currentEmployees.Length; i++)
        {
            if (currentEmployees[i].EmployeeModel.isHired)
            {
                if (currentEmployees[i].AssignedTerminalNbr > nbrAreas)
                {
                    currentEmployees[i].AssignedTerminalNbr = 0;
                }
            }
        }

        VehicleController[] currentVehicles = Singleton<TrafficController>.Instance.GetAllVehicles();

        for (int i = 0; i < currentVehicles.Length; i++)
        {
            if (currentVehicles[i] is ServiceVehicleController vehicle)
            {
                if (vehicle.AssignedTerminalNbr > nbrAreas)
                {
                    vehicle.AssignedTerminalNbr = 0;
                }
            }
        }
    }

    /// <summary>
    /// Moves every employee and service vehicle from one terminal number to another, regardless of
    /// hiring.
    /// </summary>
    public void UpdateJobTaskAgentTerminalAssignment(int currentTerminalNbr, int newTerminalNbr)
    {
        EmployeeController[] currentEmployees = Singleton<AirportController>.Instance.GetAllEmployees();

        for (int i = 0; i < currentEmployees.Length; i++)
        {
            if (currentEmployees[i].AssignedTerminalNbr == currentTerminalNbr)
            {
                currentEmployees[i].AssignedTerminalNbr = newTerminalNbr;
            }
        }

        VehicleController[] currentVehicles = Singleton<TrafficController>.Instance.GetAllVehicles();

        for (int i = 0; i < currentVehicles.Length; i++)
        {
            if (currentVehicles[i] is ServiceVehicleController vehicle)
            {
                if (vehicle.AssignedTerminalNbr == currentTerminalNbr)
                {
                    vehicle.AssignedTerminalNbr = newTerminalNbr;
                }
            }
        }
    }

    /// <summary>
    /// Moves half of the agents in a terminal, rounded down, to a new terminal. For example, 5
    /// employees in the source move 2, and the first ones in list order move.
    /// </summary>
    public void SplitJobTaskAgentTerminalAssignment(int fromArea, int newArea)
    {
        EmployeeController[] currentEmployees = Singleton<AirportController>.Instance.GetAllEmployees();
        List<EmployeeController> employeesInFromArea = new List<EmployeeController>();
        for (int i = 0; i < currentEmployees.Length; i++)
        {
            if (currentEmployees[i].AssignedTerminalNbr == fromArea)
            {
                employeesInFromArea.Add(currentEmployees[i]);
            }
        }

        for (int i = 0; i < employeesInFromArea.Count / 2; i++)
        {
            employeesInFromArea[i].AssignedTerminalNbr = newArea;
        }


        VehicleController[] currentVehicles = Singleton<TrafficController>.Instance.GetAllVehicles();
        List<ServiceVehicleController> vehiclesInFromArea = new List<ServiceVehicleController>();

        for (int i = 0; i < currentVehicles.Length; i++)
        {
            if (currentVehicles[i] is ServiceVehicleController vehicle)
            {
                if (vehicle.AssignedTerminalNbr == fromArea)
                {
                    vehiclesInFromArea.Add(vehicle);
                }
            }
        }

        for (int i = 0; i < vehiclesInFromArea.Count / 2; i++)
        {
            vehiclesInFromArea[i].AssignedTerminalNbr = newArea;
        }
    }

    /// <summary>
    /// Sends all agents of the area back to terminal 0, which all terminals share.
    /// </summary>
    public void UnassignJobTaskAgentTerminalAssignment(int area)
    {
        UpdateJobTaskAgentTerminalAssignment(area, 0);
    }

    /// <summary>
    /// True when any agent type has more than 3 due, unassigned tasks. Index 0 counts across all
    /// terminals, so 4 such tasks anywhere already return true.
    /// </summary>
    public bool DoesExcessiveJobTaskLoadForAgentTypeExist(Enums.JobTaskType agentType)
    {
        int nbrOfAreas = AreaManager<TerminalArea>.AreaCount;

        if (agentType == Enums.JobTaskType.Employee)
        {
            Enums.EmployeeType[] allEmployeeTypes = Utils.nonExecutiveEmployeeTypes;

            for (int i = 0; i < nbrOfAreas + 1; i++)
            {
                for (int j = 0; j < allEmployeeTypes.Length; j++)
                {
                    if (GetNbrOfJobTasksByAgentType(Enums.JobTaskType.Employee, allEmployeeTypes[j], Enums.VehicleType.Unspecified, false, i) > 3)
                    {
                        return true;
                    }
                }
            }
        }
        else if (agentType == Enums.JobTaskType.Vehicle)
        {
            // All service vehicle models
            Enums.VehicleType[] allVehicleTypes = Singleton<TrafficController>.Instance.GetArrayOfServiceVehicleTypes(false);

            for (int i = 0; i < nbrOfAreas + 1; i++)
            {
                for (int j = 0; j < allVehicleTypes.Length; j++)
                {
                    if (GetNbrOfJobTasksByAgentType(Enums.JobTaskType.Vehicle, Enums.EmployeeType.All, allVehicleTypes[j], false, i) > 3)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Shows or removes the unclaimed-task notification. It only applies with more than one
    /// terminal area. Index 0 stands for the unassigned group, and numbered terminals are listed in
    /// the text. The notification is spawned once and removed once no terminal has unclaimed tasks.
    /// </summary>
    public void SpawnUnclaimedJobTasksInTerminalNotification(Enums.JobTaskType jobTaskType)
    {
        // Terminals Only Exist When There Is More Than One Area To Show A Difference
        int nbrOfTerminals = AreaManager<TerminalArea>.GetNbrOfAreas();
        Enums.NotificationType notificationType = jobTaskType == Enums.JobTaskType.Employee ? Enums.NotificationType.TerminalEmployeeJobTaskAssignmentMismatch : Enums.NotificationType.TerminalVehicleJobTaskAssignmentMismatch;

        if (nbrOfTerminals > 1)
        {
            bool[] terminalHasUnassignedJobTasks = new bool[nbrOfTerminals];

            bool anyTerminalHasUnclaimedJobTasks = false;

            for (int i = 0; i < nbrOfTerminals; i++)
            {
                terminalHasUnassignedJobTasks[i] = UnclaimedJobTasksForUnassignedJobTaskAgentTypesInTerminalExist(i, jobTaskType);

                if (!anyTerminalHasUnclaimedJobTasks && terminalHasUnassignedJobTasks[i])
                {
                    anyTerminalHasUnclaimedJobTasks = true;
                }
            }

            if (anyTerminalHasUnclaimedJobTasks)
            {
                // Terminal index 0 is handled apart from the numbered terminals listed below.
                bool isUnassignedTerminal = terminalHasUnassignedJobTasks[0];
                bool unclaimedJobTasksArePresentInMultipleTerminals = false;
                bool foundFirstVisibleTerminalWithUnclaimedJobTasks = false;

                // Finds whether one numbered terminal or several have unclaimed tasks, which
                // decides the wording of the list.
                for (int i = 1; i < terminalHasUnassignedJobTasks.Length; i++)
                {
                    if (!foundFirstVisibleTerminalWithUnclaimedJobTasks && terminalHasUnassignedJobTasks[i])
                    {
                        foundFirstVisibleTerminalWithUnclaimedJobTasks = true;
                        continue;
                    }

                    if (foundFirstVisibleTerminalWithUnclaimedJobTasks && terminalHasUnassignedJobTasks[i])
                    {
                        unclaimedJobTasksArePresentInMultipleTerminals = true;
                        break;
                    }
                }

                string notificationText = "";

                if (isUnassignedTerminal)
                {
                    notificationText = LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.2") + (foundFirstVisibleTerminalWithUnclaimedJobTasks ? " " + LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.3") : " ");
                }

                if (unclaimedJobTasksArePresentInMultipleTerminals || foundFirstVisibleTerminalWithUnclaimedJobTasks)
                {
                    string terminalText = "";
                    if (unclaimedJobTasksArePresentInMultipleTerminals)
                    {
                        terminalText = LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.4");
                    }
                    else if (foundFirstVisibleTerminalWithUnclaimedJobTasks)
                    {
                        terminalText = LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.terminal-header");
                    }
                    notificationText += isUnassignedTerminal ? terminalText.ToLower() : terminalText;

                    // Appends each numbered terminal with unclaimed tasks, followed by a comma
                    // unless it is the last index. When several terminals are listed, an extra
                    // localized word is added just before the last one.
                    for (int i = 1; i < terminalHasUnassignedJobTasks.Length; i++)
                    {
                        bool isLastTerminal = i == terminalHasUnassignedJobTasks.Length - 1;

                        if (isLastTerminal && unclaimedJobTasksArePresentInMultipleTerminals)
                        {
                            notificationText += " " + LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.3");
                        } 

                        if (terminalHasUnassignedJobTasks[i])
                        {
                            notificationText += " " + i + (!isLastTerminal ? "," : " ");
                        }
                    }
                }

                notificationText += LocalizationManager.GetLocalizedValueVariables("JobTaskController.cs.key.5", new string[] {jobTaskType == Enums.JobTaskType.Employee ? LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.6") : LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.7")});
                // Only spawns when none is shown. The return value is kept, so a failed spawn is
                // tried again on the next cycle.
                if (!hasSpawnedUnclaimedTerminalNotification)
                {
                    hasSpawnedUnclaimedTerminalNotification = Singleton<NotificationController>.Instance.SpawnNotification(notificationType, defaultUnassignedJobTaskTerminalPosition, true, null, notificationText, Enums.NotificationOnClickAction.ToggleTerminals);
                }
            }
            else
            {
                if (hasSpawnedUnclaimedTerminalNotification)
                {
                    Singleton<NotificationController>.Instance.RemoveNotification(notificationType);
                    hasSpawnedUnclaimedTerminalNotification = false;
                }

                // Clearing the position lets the next query record a fresh start location.
                defaultUnassignedJobTaskTerminalPosition = default;
            }
        }
        else
        {
            if (hasSpawnedUnclaimedTerminalNotification)
            {
                Singleton<NotificationController>.Instance.RemoveNotification(notificationType);
                hasSpawnedUnclaimedTerminalNotification = false;
            }

            defaultUnassignedJobTaskTerminalPosition = default;
        }
    }
    #endregion
    #region Serialization

    /// <summary>
    /// Registers a task in the dictionary, the master list, its type list and its sorted bucket. A
    /// referenceID that is already present leaves everything unchanged.
    /// </summary>
    private void AddJobTaskToCollections(JobTaskModel jobTask)
    {
        if (!allJobTasksDictionary.ContainsKey(jobTask.referenceID))
        {
            allJobTasksDictionary.Add(jobTask.referenceID, jobTask);
            allJobTasksArray.Add(jobTask);

            if (jobTask.jobTaskType == Enums.JobTaskType.Employee)
            {
                allEmployeeJobTasksArray.Add(jobTask as JobTaskModelEmployee);
            }
            else
            {
                allVehicleJobTasksArray.Add(jobTask as JobTaskModelVehicle);
            }

            AddJobTaskToSortedAvailabilityLists(jobTask);
        }
    }

    /// <summary>
    /// Undoes every step of AddJobTaskToCollections. The tick calls it only after finishing its
    /// pass over allJobTasksArray.
    /// </summary>
    private void RemoveJobTaskFromCollections(JobTaskModel jobTask)
    {
        allJobTasksDictionary.Remove(jobTask.referenceID);
        allJobTasksArray.Remove(jobTask);

        if (jobTask.jobTaskType == Enums.JobTaskType.Employee)
        {
            allEmployeeJobTasksArray.Remove(jobTask as JobTaskModelEmployee);
        }
        else
        {
            allVehicleJobTasksArray.Remove(jobTask as JobTaskModelVehicle);
        }

        RemoveJobTaskFromSortedAvailabilityLists(jobTask);
    }

    /// <summary>
    /// Restores saved tasks after InitializeJobTaskController has built the collections. Tasks
    /// saved with the removal flag are dropped, and times are parsed back from their strings.
    /// </summary>
    public void AddSerializedJobTasksToList<T>(List<T> jobTaskList) where T : JobTaskModel
    {
        for (int i = 0; i < jobTaskList.Count; i++)
        {
            if (!jobTaskList[i].shouldBeRemoved)
            {
                jobTaskList[i].jobTaskTimeLength = Utils.GetTimeSpanFromString(jobTaskList[i].jobTaskTimeLengthString);
                jobTaskList[i].startTime = Utils.GetDateTimeFromString(jobTaskList[i].startTimeString);
                jobTaskList[i].completionTime = Utils.GetDateTimeFromString(jobTaskList[i].completionTimeString);

                if (jobTaskList[i] is JobTaskModelVehicle)
                {
                    JobTaskModelVehicle modelVehicle = jobTaskList[i] as JobTaskModelVehicle;
                    if (modelVehicle.vehicleJobTaskType == Enums.VehicleJobTaskType.TransferAircraftCargo ||
                        modelVehicle.vehicleJobTaskType == Enums.VehicleJobTaskType.LoadAircraftCargo ||
                        modelVehicle.vehicleJobTaskType == Enums.VehicleJobTaskType.UnloadAircraftCargo)
                    {
                        // This modification ensures all load/unload/transfer jobs will always have an assigned trailer
                        modelVehicle.nbrOfTrailers = Utils.ClampMin(modelVehicle.nbrOfTrailers, 1);
                    }
                }

                AddJobTaskToCollections((JobTaskModel)jobTaskList[i]);
            }
        }
    }

    /// <summary>
    /// Restores the flags that depend on the saved data. Working states come from the current time,
    /// and the patrol flags use the same threshold of 4 as CreateNewPatrol.
    /// </summary>
    public void SetJobTaskData(JobTaskData jobTaskData)
    {
        jobTaskData.SetJobTaskDataFromSerialization();

        this.jobTaskData = jobTaskData;

        adminsAreWorking = IsEmployeeWorkingHours(Enums.WhiteCollarEmployeeType.Admin);
        executivesAreWorking = IsEmployeeWorkingHours(Enums.WhiteCollarEmployeeType.Executive);

        hasInsidePatrol = PatrolExistByType(Enums.JobTaskType.Employee, 4);
        hasOutsidePatrol = PatrolExistByType(Enums.JobTaskType.Vehicle, 4);
    }

    /// <summary>
    /// Lets jobTaskData prepare itself for serialization before it is saved.
    /// </summary>
    public void SetJobTaskDataForSerializer()
    {
        jobTaskData.SetJobTaskDataForSerialization();
    }

    /// <summary>
    /// Stored as a string in jobTaskData so it survives serialization.
    /// </summary>
    public void SetTimeOfMostRecentStaffStrike(DateTime time)
    {
        jobTaskData.mostRecentStaffStrikeDateTimeString = Utils.GetStringFromDateTime(time);
    }

    public DateTime GetTimeOfMostRecentStaffStrike()
    {
        return Utils.GetDateTimeFromString(jobTaskData.mostRecentStaffStrikeDateTimeString);
    }

    /// <summary>
    /// Re-applies each open floor-cleaning task's percentage as the cleanliness of its grid node
    /// and redraws the trash, for example after loading.
    /// </summary>
    public void RegenerateFloorCleaningJobTasksFilthTiles()
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (!allJobTasksArray.array[i].isCompleted && allJobTasksArray.array[i] is JobTaskModelEmployee && (allJobTasksArray.array[i] as JobTaskModelEmployee).employeeJobTaskType == Enums.EmployeeJobTaskType.FloorCleaning)
            {
                Nodes.PersonNode personNode = GridManager.GetPersonNodeFromPosition(allJobTasksArray.array[i].jobTaskLocationData.jobTaskStartLocation);

                if (personNode != null)
                {
                    personNode.cleanliness = allJobTasksArray.array[i].percentage;
                    personNode.GenerateTrashTile(true);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds every object's tasks. Old tasks are completed and flagged, so the next tick removes
    /// them, and active objects create new tasks straight away.
    /// </summary>
    public void RegenerateAllContinuousJobTasks()
    {
        DynamicArray<IJobTaskObject> allJobTaskObjects = Singleton<BuildingController>.Instance.allJobTaskArray;

        for (int i = 0; i < allJobTaskObjects.Length; i++)
        {
            allJobTaskObjects.array[i].HasCreatedJobTasks = false;

            CompleteJobTaskByJobTaskObject(allJobTaskObjects.array[i].ReferenceID, true);

            if (allJobTaskObjects.array[i].JobTaskObjectActive)
            {
                allJobTaskObjects.array[i].CreateJobTasks(true);
            }
        }
    }

    /// <summary>
    /// Completes every task. Unassigned tasks are also flagged for removal, while assigned ones
    /// stay in the lists until their agent or the tick resets them.
    /// </summary>
    public void ClearAllJobTasks()
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (allJobTasksArray.array[i].isAssigned)
            {
                CompleteJobTask(allJobTasksArray.array[i], false);
            }
            else
            {
                CompleteJobTask(allJobTasksArray.array[i], true);
            }
        }
    }

    /// <summary>
    /// Cleans the grid node under every floor-cleaning task. The tasks themselves are left in
    /// place.
    /// </summary>
    public void RemoveAllFloorCleaningJobTasks()
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (allJobTasksArray.array[i] is JobTaskModelEmployee && (allJobTasksArray.array[i] as JobTaskModelEmployee).employeeJobTaskType == Enums.EmployeeJobTaskType.FloorCleaning)
            {
                GridManager.GetPersonNodeFromPosition(allJobTasksArray.array[i].jobTaskLocationData.jobTaskStartLocation).Clean();
            }
        }
    }

    /// <summary>
    /// Returns the completion time of the first continuous task whose last object ID matches, or
    /// default(DateTime) when there is none.
    /// </summary>
    public DateTime AttemptGetJobTaskCompletionTimeByObjectReferenceID(string objectReferenceID)
    {
        for (int i = 0; i < allJobTasksArray.Length; i++)
        {
            if (allJobTasksArray.array[i].occuranceType == Enums.JobTaskOccuranceType.Continuous &&
                allJobTasksArray.array[i].jobTaskLocationData.jobTaskObjectReferenceIDs[allJobTasksArray.array[i].jobTaskLocationData.jobTaskObjectReferenceIDs.Length - 1].Equals(objectReferenceID))
            {
                return allJobTasksArray.array[i].completionTime;
            }
        }

        return default;
    }
    #endregion
}
