/*
 * Defines what a desk saves and how it runs between saves. DeskItemSerializeable holds the desk's
 * job-task data, its queue wait state and, for static queues only, the queue points.
 * DeskController places the desk in the world and ties it to a child QueueController. It turns
 * operation on and off as employees arrive at or leave job tasks, and gives departing staff a
 * 20-minute grace period before queuers stop waiting. Once placed, it gets per-minute callbacks
 * from TimeController that drive counter shutdown and the not-staffed icon, until Remove
 * unsubscribes it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class DeskItemSerializeable : InteractionItemSerializable, IJobTaskItemSerializer
{
    // Queue
    public bool queuersShouldWait;
    /// <summary>
    /// DateTime fields are kept as strings through Utils.GetStringFromDateTime and read back with
    /// Utils.GetDateTimeFromString in DeskController.SetObjectFromSerializer.
    /// </summary>
    public string deskShutdownTimeString;
    public int currentDeskQueuers;
    public List<QueuePointModelSerializeable> queuePoints;

    // JobTask
    public bool hasCreatedJobTasks;
    public string timeToRegenerateJobTasksString;
    public int nbrOfStationedEmployees;

    public bool HasCreatedJobTasks { get { return hasCreatedJobTasks; } set { hasCreatedJobTasks = value; } }
    public int NbrOfStationedEmployees { get { return nbrOfStationedEmployees; } set { nbrOfStationedEmployees = value; } }
    public string TimeToRegenerateJobTasksString { get { return timeToRegenerateJobTasksString; } set { timeToRegenerateJobTasksString = value;  } }

    /// <summary>
    /// Job-task fields are written first, then the base item data, then the queue state;
    /// queuePoints is filled only when the attached queue is Static, so other queue types save no
    /// points.
    /// </summary>
    public void SetObjectForSerializer(DeskController dc)
    {
        hasCreatedJobTasks = dc.HasCreatedJobTasks;
        timeToRegenerateJobTasksString = Utils.GetStringFromDateTime(dc.TimeToRegenerateJobTasks);
        nbrOfStationedEmployees = dc.NbrOfStationedEmployees;
        base.SetObjectForSerializer(dc);

        queuersShouldWait = dc.queuersShouldWait;
        deskShutdownTimeString = Utils.GetStringFromDateTime(dc.deskShutdownTime);
        currentDeskQueuers = dc.GetCurrentQueuerCount();
        if(dc.GetAttachedQueueType() == Enums.QueueType.Static)
        {
            queuePoints = dc.GetAttachedQueueAsSerialized();
        }
    }
}

public class DeskController : InteractionItemModel, IJobTaskObject, IObserverMinutesTimeInstant
{
    [Space]
    [Header("--- Desk Item ---")]
    public Enums.DirectionNonCompass deskExitDirection;

    /// <summary>
    /// Filled elsewhere; GetEmplyeeProductivity averages over every slot of this list, null slots
    /// included.
    /// </summary>
    public List<EmployeeModel> stationedEmployees;
    public bool isAutomated;

    /// <summary>
    /// Exposed only through EmployeeTraitEffect; it is never assigned in this class.
    /// </summary>
    protected float deskSkill;
    public float EmployeeTraitEffect { get { return deskSkill; } }

    public bool shouldNotResetSpecificZone;
    private QueueController attachedQueue;
    public bool queuersShouldWait;
    public DateTime deskShutdownTime;

    public Reference queueReference;

    public override bool DisplayPriceText => false;

    /// <summary>
    /// Counts consecutive per-minute checks with no employee at a counter-type desk; see
    /// UpdateOperationStatus.
    /// </summary>
    private int deactivationTimeCounter;
    private bool notStaffedIconSpawned;
    /// <summary>
    /// Counts per-minute calls that ask for the not-staffed icon to be removed, so a removal is
    /// also sent every 15th such call even when the icon is not marked as spawned.
    /// </summary>
    private int forceRemoveCheckCounter;

    /// <summary>
    /// Builds the build-menu variants for information, boarding and cafe desks; any other item type
    /// gets an empty array. Only boarding-desk variants are filtered by progression.
    /// </summary>
    public override Variation[] GetVariations()
    {
        List<Variation> variations = new List<Variation>();

        if (itemType == Enums.ItemType.InformationDesk)
        {
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0,
                DataPlaceholderItems.Instance.informationDeskIcon, LocalizationManager.GetLocalizedValue("PlaceableStructure.cs.key.1")));
            variations.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0,
                DataPlaceholderItems.Instance.informationDeskIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.3")));
        }
        else if (itemType == Enums.ItemType.BoardingDesk)
        {
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0,
                DataPlaceholderItems.Instance.boardingDeskIcon, LocalizationManager.GetLocalizedValue("PlaceableStructure.cs.key.1")));
            variations.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0,
                DataPlaceholderItems.Instance.boardingDeskIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.3")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 0,
                DataPlaceholderItems.Instance.boardingDeskIcon, LocalizationManager.GetLocalizedValue("object-name.key.automated-boarding-desk")));

            // Walks backwards so that RemoveAt does not shift an entry that has not been checked
            // yet.
            for(int i = variations.Count - 1; i >= 0; i--)
            {
                if(!Singleton<ProgressionManager>.Instance.IsItemUnlocked(this.itemType, variations[i]))
                {
                    variations.RemoveAt(i);
                }
            }
        }
        else if (itemType == Enums.ItemType.CafeCounter)
        {
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0,
                DataPlaceholderItems.Instance.cafeCounterIcon, LocalizationManager.GetLocalizedValue("PlaceableStructure.cs.key.1")));
            variations.Add(new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Low, 0,
                DataPlaceholderItems.Instance.cafeCounterIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.4")));
        }

        return variations.ToArray();
    }

    protected void Awake()
    {
        // The child queue is looked up before base.Awake runs, and almost every queue method below
        // dereferences it.
        attachedQueue =  GetComponentInChildren<QueueController>();
        base.Awake();
        stationedEmployees = new List<EmployeeModel>();
        SubscribeToPlaced(this);
    }

    #region IJobTaskObject
    /// <summary>
    /// A desk inside a room follows the room's job-task state instead of its own activation flag.
    /// </summary>
    public bool JobTaskObjectActive { get { return ParentRoom == null ? isActivated : ParentRoom.JobTaskObjectActive; } }
    public int NbrOfStationedEmployees { get; set; }
    /// <summary>
    /// One slot for each interaction point reserved for employees.
    /// </summary>
    public int MaxNbrOfStationedEmployeesPossible
    {
        get
        {
            return GetNbrOfInteractionPointsByPersonType(Enums.PersonType.Employee);
        }
    }
    public bool HasCreatedJobTasks { get; set; }
    public DateTime TimeToRegenerateJobTasks { get; set; }
    public bool GenerateJobTasksContinuously
    {
        get
        {
            // True only for staffed desks that stand outside a room and are neither check-in nor
            // boarding desks.
            return !isAutomated && ParentRoom == null &&  (itemType != Enums.ItemType.CheckInDesk && itemType != Enums.ItemType.BoardingDesk);
        }
    }
    #endregion

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);

        // A new desk starts with 2 stationed employees and an enabled queue. A desk loaded from a
        // save that was still waiting for staff resumes the grace-period coroutine and keeps its
        // saved shutdown time.
        if (!spawnFromSerializable) // means this is a new desk and should work
        {
            NbrOfStationedEmployees = 2;
            attachedQueue.EnableQueue();
        }
        else
        {
            if(isActivated && !isOperated && queuersShouldWait)
            {
                StartCoroutine(AnalyzeDeskOperationStatus(true));
            }
        }

        if(isAutomated)
        {
            SetDeskAsAutomated();
        }

        // This subscription drives NotifyMinuteHasPassedInstant; Remove undoes it.
        TimeController.Instance.Subscribe((IObserverMinutesTimeInstant)this);
    }

    /// <summary>
    /// First clears the specific zone from the desk's border tiles, except international ones, and
    /// re-merges staff zones. A desk standing in an international zone then has its tiles marked
    /// international again and that zone merged too.
    /// </summary>
    public override void Remove()
    {
        if (!shouldNotResetSpecificZone)
        {
            bool hasChanged = false;

            var positions = GetAllBorderPositions();
            for (int i = 0; i < positions.Length; i++)
            {
                if (GridManager.TryGetPersonNodeFromPosition(positions[i], out var node, true) && node.SpecificZoneType != Enums.SpecificZoneType.InternationalZone)
                {
                    node.SpecificZoneType = Enums.SpecificZoneType.None;
                    hasChanged = true;
                }
            }

            if (hasChanged)
            {
                // Reset all specific zones, enables regenerating the zone if the desk was moved instead of deleted
                TileMerger.MergeSpecificZones(Enums.SpecificZoneType.StaffZone);

                // If this is a desk removed from international zone, reset it
                bool requiresIntlMerge = false;
                if (currentSpecificZoneType == Enums.SpecificZoneType.InternationalZone)
                {
                    for (int i = 0; i < positions.Length; i++)
                    {
                        if (GridManager.TryGetPersonNodeFromPosition(positions[i], out var node, true) && node.SpecificZoneType != Enums.SpecificZoneType.InternationalZone)
                        {
                            node.SpecificZoneType = Enums.SpecificZoneType.InternationalZone;
                            requiresIntlMerge = true;
                        }
                    }
                }

                if (requiresIntlMerge)
                {
                    TileMerger.MergeSpecificZones(Enums.SpecificZoneType.InternationalZone);
                }
            }
        }
        attachedQueue.RemoveQueue();

        TimeController.Instance.Unsubscribe((IObserverMinutesTimeInstant)this);
        base.Remove();
    }

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        bool meetsExtraConditions = true;
        if(itemType == Enums.ItemType.SelfCheckInDesk)
        {
            // A self check-in desk may only go where GetNearestItem, searching from this desk's
            // position on its floor, finds a check-in desk.
            meetsExtraConditions = BuildingController.Instance.GetNearestItem(Enums.ItemType.CheckInDesk, Position.SetZ(Floor), 50f, true, true, false) != null;
        }

        if (!meetsExtraConditions)
            helperText = LocalizationManager.GetLocalizedValue("DeskController.cs.key.1");

        // The base legality check runs only after the self check-in requirement passes, so its
        // helper text is the one shown in that case.
        return !meetsExtraConditions ? false : base.IsLegalPosition(positionArray, ref helperText);
    }

    /// <summary>
    /// A free-standing desk takes the requested status; a desk in a room copies the room's
    /// activation. The dialog flag is always passed on as false.
    /// </summary>
    public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        if (ShouldSelfActivate())
        {
            base.ToggleActivation(status, invokedFromBuild, false);
        }
        else if(ParentRoom != null)
        {
            base.ToggleActivation(ParentRoom.isActivated, invokedFromBuild, false);
        }

        if (attachedQueue != null)
        {
            // Queue occupancy is purged on every toggle, whatever the outcome.
            attachedQueue.PurgeQueueOccupancy();
        }

        if (isActivated)
            NotificationController.Instance.RemoveNotification(Enums.NotificationType.ObjectDeactivated, ReferenceBytes);
    }

    private bool ShouldSelfActivate()
    {
        return ParentRoom == null;
    }

    public override void UpdateObjectFunctionality ()
    {
        base.UpdateObjectFunctionality ();
        // Automated self check-in and passport desks run whenever they are active, because no
        // employee turns them on.
        if (isActivated && isAutomated)
        {
            if(itemType == Enums.ItemType.SelfCheckInDesk || itemType == Enums.ItemType.PassportDesk)
                ToggleOperation(true);
        }
    }

    public override void HighlightInteractors()
    {
        MultipleSelectionHighlightContoller.Instance.CreateSelectionHighlighters(
            AirportController.Instance.GetPersonSelectionHighlighterDatas<EmployeeController>(JobTaskController.Instance.GetEmployeesWorkingAtJobTaskObjectReferenceID(ReferenceID)),
            Enums.InteractableObjectType.Employee, this);
    }

    public override void UnhighlightInteractors()
    {
        MultipleSelectionHighlightContoller.Instance.DeleteSelectionHighlighters(JobTaskController.Instance.GetEmployeesWorkingAtJobTaskObjectReferenceID(ReferenceID));
    }

    public virtual void CreateJobTasks(bool forceCreation)
    {
        // has to be overridden in each DeskController
    }

    /// <summary>
    /// Returns false, and changes nothing, when the employee's current job task can no longer be
    /// found. An arriving employee starts operation, ends any wait and may operate the parent room.
    /// A leaving one stops operation and starts the grace period unless a wait is already running.
    /// </summary>
    public virtual bool ActivateDeactivateJobTaskObject(IJobTaskAgent agent, bool status)
    {
        EmployeeModel em = (agent as EmployeeController).EmployeeModel;
        if (JobTaskController.Instance.GetJobTaskModelByReferenceID<JobTaskModelEmployee>(em.currentJobTaskReferenceID) == null)
        { 
            return false;
        }
        if (status && !isOperated)
        {
            ToggleOperation(true);
            queuersShouldWait = false;
            ActivateDeactivateParentRoom(status);
        }
        else if (!status && isOperated)
        {
            ToggleOperation(false);
            if (!queuersShouldWait)
            {
                StartCoroutine(AnalyzeDeskOperationStatus(false));
            }

            // Franchise staff leaving a desk inside a room are also removed from that room's
            // business.
            if (agent.EmployeeType == Enums.EmployeeType.FranchiseStaff && ParentRoom != null)
            {
                BusinessController.Instance.RemoveStaffFromFranchise(ParentRoom.businessReferenceID, agent.ReferenceID);
            }
        }

        return true;
    }

    /// <summary>
    /// On true, the room is operated only if it has a business. On false, the room stays operated
    /// as long as any other attached desk is still operated.
    /// </summary>
    void ActivateDeactivateParentRoom(bool status)
    {
        if(ParentRoom != null)
        {
            if(status)
            {
                if(ParentRoom.CurrentBusiness != null && !ParentRoom.isOperated)
                {
                    ParentRoom.ToggleOperation(true);
                }
            }
            else
            {
                List<DeskController> deskList = ParentRoom.AttachedDesks;
                for (int i = 0; i < deskList.Count; i++)
                {
                    if (deskList[i] != null)
                    {
                        if (deskList[i].isOperated)
                            return;
                    }
                }

                if (ParentRoom.isOperated)
                {
                    ParentRoom.ToggleOperation(false);
                }
            }
        }
    }

    public bool HasJobTaskAgentTypeAssigned(Enums.JobTaskType agentJobTaskType, Enums.EmployeeType employeeType, Enums.VehicleType vehicleType)
    {
        // getting assigned is not allowed for desk
        return false;
    }

    /// <summary>
    /// Runs the grace period after staff leave. Each half second it checks whether at least 20 game
    /// minutes have passed since deskShutdownTime. For example, a shutdown at 10:00 gives -20 at
    /// 10:20, which clears the wait flag and resets the queuer count. The loop also ends early if
    /// queuersShouldWait is cleared elsewhere, for instance when an employee returns.
    /// </summary>
    protected IEnumerator AnalyzeDeskOperationStatus(bool calledFromSerialization = false)
    {
        // When resumed from a save, the stored shutdown time is kept, so the 20 minutes count from
        // the original shutdown.
        if(!calledFromSerialization)
        {
            queuersShouldWait = true;
            deskShutdownTime = TimeController.Instance.GetCurrentContinuousTime();
        }

        while(true)
        {
            if ((deskShutdownTime - TimeController.Instance.GetCurrentContinuousTime()).TotalMinutes <= -20f)
            {
                queuersShouldWait = false;
                ResetCurrentQueuerCount();
            }

            if (queuersShouldWait)
                yield return Utils.halfSecondWait;
            else
                break;
        }

        // The parent room is deactivated only if no employee has restarted the desk during the
        // wait.
        if (!isOperated)
            ActivateDeactivateParentRoom(false);
    }

    /// <summary>
    /// Fills each employee interaction point with the "auto" occupant and skips verification for
    /// it, so no staff are needed there. Only self check-in desks start operating here and get the
    /// custom activation message; other types have the message cleared.
    /// </summary>
    protected void SetDeskAsAutomated()
    {
        for (int i = 0; i < interactionPoints.Length; i++)
        {
            if(interactionPoints[i].allowedPersonType == Enums.PersonType.Employee)
            {
                interactionPoints[i].ignoreVerification = true;
                OccupyInteractionPoint(interactionPoints[i].index, "auto");
            }
        }

        if (itemType == Enums.ItemType.SelfCheckInDesk)
            ToggleOperation(true);

        overrideActivationMessage = itemType == Enums.ItemType.SelfCheckInDesk ? LocalizationManager.GetLocalizedValueVariables("DeskController.cs.key.2", new string[] { ObjectName }) : "";
    }

    // For passport desk, information desk. Used to play piano keys animation. 
    public virtual void RequestAnimation(int doorIndex)
    {
        // Do nothing here
    }

    protected virtual void AttemptAnimate(int doorIndex)
    {

    }

    protected virtual IEnumerator Animate(int doorIndex)
    {
        yield break;
    }

    /// <summary>
    /// Only cafe counters, shop counters and cooking stations are handled. The desk starts at once
    /// when any employee point is occupied. An operated desk with nobody there shuts down on the
    /// 16th consecutive empty minute, because the counter climbs from 0 to 15 before the shutdown
    /// check passes.
    /// </summary>
    protected virtual void UpdateOperationStatus()
    {
        if (itemType != Enums.ItemType.CafeCounter && itemType != Enums.ItemType.ShopCounter && itemType != Enums.ItemType.CookingStation)
            return;

        int validEmployees = 0;

        for (int i = 0; i < interactionPoints.Length; i++)
        {
            if (interactionPoints[i].allowedPersonType == Enums.PersonType.Employee)
            {
                if (!string.IsNullOrEmpty(interactionPoints[i].OccupyingObjectReferenceID))
                {
                    validEmployees++;
                }
            }
        }

        if (isOperated == false)
        {
            deactivationTimeCounter = 0;
            if(validEmployees > 0)
            {
                ToggleOperation(true);
                ActivateDeactivateParentRoom(true);
            }
        }
        else
        {
            if (validEmployees == 0)
            {
                if (deactivationTimeCounter >= 15)
                {
                    ToggleOperation(false);
                    ActivateDeactivateParentRoom(false);
                    deactivationTimeCounter = 0;
                }
                else
                {
                    deactivationTimeCounter++;
                }
            }
            else
            {
                deactivationTimeCounter = 0;
            }
        }
    }

    #region IObserverMinutesTime
    /// <summary>
    /// Runs once per game minute after placement, and only for built, activated desks.
    /// </summary>
    public void NotifyMinuteHasPassedInstant()
    {
        if(isBuilt && isActivated)
        {
            UpdateOperationStatus();

            // Update staff spawn notification status
            // overriden at boarding desk controller
            if (!isAutomated && !queuersShouldWait && itemType != Enums.ItemType.CheckInDesk && itemType != Enums.ItemType.BoardingDesk)
                UpdateStaffWorldNotificationSpawnStatus(ParentRoom == null ? false : (ParentRoom.CurrentBusiness == null || !AirportController.isBusinessOpenHours) );
        }
    }

    /// <summary>
    /// An operated or forced desk removes the icon, or sends a removal every 15 calls. An unstaffed
    /// desk spawns the icon once and then leaves it in place.
    /// </summary>
    private void UpdateStaffWorldNotificationSpawnStatus(bool forceRemove)
    {
        if (isOperated || forceRemove)
        {
            forceRemoveCheckCounter++;
            if (notStaffedIconSpawned || forceRemoveCheckCounter >= 15)
            {
                NotificationController.Instance.RemoveNotification(Enums.NotificationType.ObjectNotStaffed, ReferenceBytes);
                notStaffedIconSpawned = false;
                forceRemoveCheckCounter = 0;
            }
        }
        else
        {
            if (!notStaffedIconSpawned)
            {
                NotificationController.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotStaffed, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("DeskController.cs.key.0"), this);
                notStaffedIconSpawned = true;
                forceRemoveCheckCounter = 0;
            }
        }
    }
    #endregion

    public virtual void InvokeJobtaskAudio()
    {
        // none by deffault
    }

    #region Queues

    public void SetAttachedQueueType (Enums.QueueType queueType)
    {
        attachedQueue.queueType = queueType;
    }

    public Enums.QueueType GetAttachedQueueType()
    {
        return attachedQueue.queueType;
    }

    public void IncreaseCurrentQueuerCount()
    {
        attachedQueue.IncreaseCurrentQueuerCount();
    }

    public void DecreaseCurrentQueuerCount()
    {
        attachedQueue.DecreaseCurrentQueuerCount();
    }

    public int GetCurrentQueuerCount()
    {
        return attachedQueue.GetCurrentQueuerCount();
    }

    public void ResetCurrentQueuerCount ()
    {
        attachedQueue.ResetCurrentQueuerCount();
    }

    public InteractionItemModel GetFirstStaticQueuePoint()
    {
        return attachedQueue.GetFirstQueuePoint();
    }

    public Transform GetEntryTransform()
    {
        return attachedQueue.queueAnchorPoint;
    }

    public Vector3 GetEntryPosition()
    {
        return attachedQueue.queueAnchorPoint.position;
    }

    public Vector3 GetEntryRotation()
    {
        return attachedQueue.queueAnchorPoint.transform.eulerAngles;
    }

    public Vector3 GetStaticQueueEntryPoint()
    {
        return attachedQueue.GetQueueEntryPoint();
    }

    public InteractionItemModel GetLastStaticQueuePoint()
    {
        return attachedQueue.GetLastQueuePoint();
    }

    /// <summary>
    /// Out-of-range indices are clamped: with 3 points, index 7 gives the last point and -1 the
    /// first. An empty queue gives null.
    /// </summary>
    public InteractionItemModel GetStaticQueuePointAtIndex(int index)
    {
        int count = attachedQueue.queuePointList.Count;

        if (count == 0)
            return null;
        else
            return attachedQueue.queuePointList[Utils.Clamp(index, 0, count - 1)];
    }

    public int GetNbrOfStaticQueuePoints()
    {
        return attachedQueue.queuePointList.Count;
    }

    public QueuePointModel[] GetArrayOfStaticQueuePoints()
    {
        return attachedQueue.queuePointList.ToArray();
    }

    public void ActivateDeactivateStaticQueueOverlay(bool status)
    {
        attachedQueue.ActivateDeactivateQueueOverlay(status);
    }

    public QueueController GetAttachedQueue()
    {
        return attachedQueue;
    }

    public void ReattachQueuePointToStaticQueue(QueuePointModel queuePoint)
    {
        attachedQueue.ReattachQueuePointToStaticQueue(queuePoint);
    }

    public void ValidateQueueOccupancy()
    {
        if (attachedQueue != null)
        {
            attachedQueue.ValidateQueueOccupancy();
        }
    }

    #endregion

    /// <summary>
    /// Automated desks return a fixed 3. Otherwise this is the mean productivity over the list's
    /// length, so null slots lower it. For example, 0.8 and 1.2 give 1.0, and an empty list gives 0
    /// divided by 1, which is 0.
    /// </summary>
    public float GetEmplyeeProductivity()
    {
        if (isAutomated)
        {
            return 3f;
        }

        int cap = stationedEmployees.Count;
        float prod = 0f;

        for (int i = 0; i < cap; i++)
        {
            if (stationedEmployees[i] != null)
            {
                prod += stationedEmployees[i].ProductivityWithProjectBoost;
            }
        }
        return prod / Utils.ClampMin(cap, 1);  // To avoid dividing with zero
    }

    #region ICompareble Methods
    public int CompareTo(IJobTaskObject other)
    {
        if (!other.ReferenceID.Equals(ReferenceID))
            return 1;
        else
            return 0;
    }
    #endregion

    public virtual float GetDeskWaitTime()
    {
        return Utils.RandomShortWait;
    }

    #region IDataPersistence
    /// <summary>
    /// Job-task data is restored before the base item data, and the queue is rebuilt after it. The
    /// saved queuer count is kept only if the desk comes back operated; otherwise it starts at 0.
    /// </summary>
    public void SetObjectFromSerializer(DeskItemSerializeable dis)
    {
        SetJobTaskDataFromSerializer(dis);

        base.SetObjectFromSerializer(dis);

        queuersShouldWait = dis.queuersShouldWait;
        deskShutdownTime = Utils.GetDateTimeFromString(dis.deskShutdownTimeString);
        attachedQueue.SetCurrentQueuerCount(isOperated ? dis.currentDeskQueuers : 0 );

        RegenerateSerializedQueue(dis.queuePoints);

        if(isAutomated)
        {
            SetDeskAsAutomated();
        }

        UpdateActivationWorldNotificationSpawnStatus(); // From InteractionItemModel.cs
    }

    /// <summary>
    /// Fallback order for the regeneration time: the saved value, then the time JobTaskController
    /// reports for this active object, then the current time. At least one stationed employee is
    /// kept.
    /// </summary>
    public void SetJobTaskDataFromSerializer(IJobTaskItemSerializer dis)
    {
        HasCreatedJobTasks = dis.HasCreatedJobTasks;
        TimeToRegenerateJobTasks = Utils.GetDateTimeFromString(dis.TimeToRegenerateJobTasksString);
        NbrOfStationedEmployees = dis.NbrOfStationedEmployees;

        if (TimeToRegenerateJobTasks == default(DateTime) && JobTaskObjectActive)
            TimeToRegenerateJobTasks = JobTaskController.Instance.AttemptGetJobTaskCompletionTimeByObjectReferenceID(ReferenceID);

        if (TimeToRegenerateJobTasks == default(DateTime))
        {
            TimeToRegenerateJobTasks = TimeController.Instance.GetCurrentContinuousTime();
        }
        if (NbrOfStationedEmployees <= 0)
        {
            NbrOfStationedEmployees = 1;
        }
    }

    /// <summary>
    /// Walks the queue points from last to first and skips nulls, so the saved list is reversed:
    /// points A, B, C are saved as C, B, A.
    /// </summary>
    public List<QueuePointModelSerializeable> GetAttachedQueueAsSerialized()
    {
        List<QueuePointModelSerializeable> qpmSrlist = new List<QueuePointModelSerializeable>();

        QueuePointModel[] quePointArray = GetArrayOfStaticQueuePoints();

        for (int i = quePointArray.Length - 1; i >= 0 ; i--)
        {
            if (quePointArray[i] == null)
                continue;

            QueuePointModelSerializeable qpmS = new QueuePointModelSerializeable();
            qpmS.SetObjectForSerializer(quePointArray[i]);

            qpmSrlist.Add(qpmS);
        }

        return qpmSrlist;
    }

    /// <summary>
    /// Reads the reversed list from the end, which adds the points back in their original order.
    /// The last entry is compared with itself, at distance 0. A gap over 1.5 between an entry and
    /// the one read before it stops the rebuild, so that entry and all remaining ones are dropped.
    /// </summary>
    public void RegenerateSerializedQueue(List<QueuePointModelSerializeable> serializedQueue)
    {
        for (int i = serializedQueue.Count -1; i >= 0 ; i--)
        {
            var nextPosition = (Vector2)serializedQueue[Utils.ClampMax(i+1, serializedQueue.Count-1)].position;
            // Outdated queue position is too far -> Assume this queue point is no longer relevant for this queue by desk
            if (Utils.GetDistance2D(serializedQueue[i].position, nextPosition) > 1.5f)
                break;

            GameObject qpmGO = Instantiate(BuildingController.Instance.queuePoint, serializedQueue[i].position, serializedQueue[i].rotation);

            QueuePointModel qpm = qpmGO.GetComponent<QueuePointModel>();
            qpm.SetObjectFromSerializer(serializedQueue[i]);
            qpm.Floor = Floor;

            // Each rebuilt point gets the desk's floor and is placed before being handed to the
            // queue; the sprites are refreshed once after the loop.
            qpm.ChangeToPlaced(false);

			attachedQueue.AddQueuePointToStaticQueue(qpm);
        }

        attachedQueue.UpdateQueuePointSprites();
    }
    #endregion
}
