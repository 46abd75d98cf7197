/*
 * Runs a staffed tier III scanning station that is also a job-task object. CreateJobTasks
 * registers a continuous security-officer task at the station's employee point.
 * ActivateDeactivateJobTaskObject records which employee is operating the station.
 * InteractWithAsset uses that employee's productivity as the chance to reveal a threat, then
 * revokes or passes the asset. Restoring from save resolves the stationed employee, repairs the
 * job-task timing, and then restores the scanner data.
 */
using System;
using UnityEngine;

public class ConveyorBeltScanningStationController : ConveyorBeltScannerController, IJobTaskObject
{
    public EmployeeController stationedEmployee;
    private Transform employeePoint;
    /// <summary>
    /// The employee point's x and y, with z replaced by the object's Floor value.
    /// </summary>
    public Vector3 FlooredEmployeePoint => new Vector3(employeePoint.position.x, employeePoint.position.y, Floor);
    public bool JobTaskObjectActive
    {
        get
        {
            return isActivated;
        }
    }
    /// <summary>
    /// Reads -1 and discards every write.
    /// </summary>
    public int NbrOfStationedEmployees
    {
        get
        {
            return -1;
        }
        set { }
    }
    public int MaxNbrOfStationedEmployeesPossible
    {
        get
        {
            return -1;
        }
    }
    public bool HasCreatedJobTasks { get; set; }
    public DateTime TimeToRegenerateJobTasks { get; set; }
    public bool GenerateJobTasksContinuously
    {
        get
        {
            return true;
        }
    }
    private void Awake()
    {
        base.Awake();
        employeePoint = transform.Find("LocationPoints").Find("EmployeePoint").transform;
    }

    public void CreateJobTasks(bool forceCreation)
    {
        // The task is created once unless forceCreation is set. The non-short-circuit | evaluates
        // both operands but yields the same result as ||. The regeneration time becomes the
        // current time plus the shift length for this task type.
        if (!HasCreatedJobTasks | forceCreation)
        {
            Singleton<JobTaskController>.Instance.CreateGenericJobTask(Singleton<TimeController>.Instance.GetCurrentContinuousTimeAsTimeSpan(), Enums.JobTaskOccuranceType.Continuous, "", Enums.EmployeeType.SecurityOfficer, Enums.EmployeeJobTaskType.ConveyorBeltScanningStation, new string[] { ReferenceID }, false, FlooredEmployeePoint, employeePoint.eulerAngles, currentGenericZoneType);
            TimeToRegenerateJobTasks = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Add(Singleton<JobTaskController>.Instance.GetEmployeeJobTaskShiftLength(Enums.EmployeeJobTaskType.ConveyorBeltScanningStation));

            HasCreatedJobTasks = true;
        }
    }

    public bool ActivateDeactivateJobTaskObject(IJobTaskAgent agent, bool status)
    {
        // The deactivation notification for this object is removed on every call, whether an
        // employee starts or stops using the station.
        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectDeactivated, ReferenceBytes);

        if (status) //Status 'true' means the employee has started using the object
        {
            isOperated = true;
            stationedEmployee = agent as EmployeeController;
        }
        else if (agent as EmployeeController == stationedEmployee)
        {
            // Reached only when the stopping agent is the stationed employee; a stop from any
            // other agent leaves the station operated.
            isOperated = false;
            stationedEmployee = null;
        }
        return true;
    }

    /// <summary>
    /// Return true if given agent type are assigned to given object
    /// </summary>
    public bool HasJobTaskAgentTypeAssigned(Enums.JobTaskType agentJobTaskType, Enums.EmployeeType employeeType, Enums.VehicleType vehicleType)
    {
        return false;
    }

    public override bool InteractWithAsset(TransportableAssetController asset)
    {
        UseObject(0f, true, false);
        Singleton<AirportController>.Instance.AirportData.nbrBagsScanned++;
        TransportableAssetModel transportableAssetModel = asset.TransportableAssetModel;
        // The reveal chance is the stationed employee's productivity including project boost, or
        // 0.5 when nobody is stationed.
        bool threatRevealed = Utils.ChanceOccured(stationedEmployee != null ? stationedEmployee.EmployeeModel.ProductivityWithProjectBoost : 0.5f); //Include project boost for passing test
        // Examples: threat level 2 revealed is revoked, and level 2 not revealed passes; level 0
        // revealed passes, and level 0 not revealed is revoked.
        bool revokeCargoFromFlight = (transportableAssetModel.threatLevel == 2  & threatRevealed) || (transportableAssetModel.threatLevel < 2 & !threatRevealed);
        // Rating, statistics and the manual-scan count run only on an asset's first tier III scan.
        if (transportableAssetModel.maxTierScanned < 2)
        {
            // True when a level 2 asset is revoked or a below-2 asset is passed; that case reports
            // rating 1 and a correct scan, and any other case reports rating 0 and an incorrect
            // scan.
            bool falsePositiveDetection = (transportableAssetModel.threatLevel == 2 & revokeCargoFromFlight) || (transportableAssetModel.threatLevel < 2 & !revokeCargoFromFlight);
            Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.CargoScannedSecurityTierIIIRating, falsePositiveDetection ? 1f : 0f);
            Singleton<StatisticsRepository>.Instance.ReportStatistic(falsePositiveDetection ? Enums.StatisticType.BaggageCorrectlyScanned : Enums.StatisticType.BaggageIncorrectlyScanned); //Mapping to bagggage stats since the message is not overly specific to security only as baggage and security staff have shared labels
            Singleton<AirportController>.Instance.ManuallyScanBag(1);
        }
        // The tier is set to 2 whatever the outcome, so a later pass through any station skips the
        // rating block above.
        transportableAssetModel.maxTierScanned = 2;

        if (revokeCargoFromFlight)
        {
            transportableAssetModel.hasBeenRevokedFromFlight = true;
            if (ShouldShowOnFloor(FloorManager.currentFloor))
            {
                StartCoroutine(FlashDetectionLight(0.25f, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed));
                beepAudioSource.Play();
            }
            return false;
        }
        //Reset false flag
        if (transportableAssetModel.threatLevel < 2)
        {
            // Undoes the falsePositive mark that a tier II scanner sets on flagged assets below
            // threat level 2.
            transportableAssetModel.falsePositive = false;
        }
        if (ShouldShowOnFloor(FloorManager.currentFloor))
        {
            StartCoroutine(FlashDetectionLight(0.25f, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen));
        }
        return true;
    }

    public override void HighlightInteractors()
    {
        // Highlights the employees whose job tasks point at this object's reference ID.
        Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters(Singleton<AirportController>.Instance.GetPersonSelectionHighlighterDatas<EmployeeController>(Singleton<JobTaskController>.Instance.GetEmployeesWorkingAtJobTaskObjectReferenceID(ReferenceID)), Enums.InteractableObjectType.Employee, this);
    }
    public override void UnhighlightInteractors()
    {
        Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(Singleton<JobTaskController>.Instance.GetEmployeesWorkingAtJobTaskObjectReferenceID(ReferenceID));
    }

    /// <summary>
    /// Returns 0 for a matching reference ID and 1 otherwise, so the result signals equality only
    /// and gives no ordering.
    /// </summary>
    public int CompareTo(IJobTaskObject other)
    {
        if (other.ReferenceID.Equals(ReferenceID))
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }

    public void InvokeJobtaskAudio()
    {
    }

    public void SetObjectFromSerializer(ConveyorBeltScanningStationSerializable cbss)
    {
        // The employee is resolved by saved reference ID before the job data and then the base
        // scanner data are restored.
        stationedEmployee = Singleton<AirportController>.Instance.GetPersonByReferenceID<EmployeeController>(cbss.stationedEmployeeReferenceID);

        SetJobTaskDataFromSerializer(cbss);
        SetObjectFromSerializer(cbss as ConveyorBeltScannerControllerSerializable);
    }
    public void SetJobTaskDataFromSerializer(IJobTaskItemSerializer cbss)
    {
        HasCreatedJobTasks = cbss.HasCreatedJobTasks;
        // The regeneration time is parsed back from the saved string.
        TimeToRegenerateJobTasks = Utils.GetDateTimeFromString(cbss.TimeToRegenerateJobTasksString);
        NbrOfStationedEmployees = cbss.NbrOfStationedEmployees;

        //Handle case if value was reset due to reset of jobtask controller
        if (TimeToRegenerateJobTasks == default && JobTaskObjectActive)
        {
            TimeToRegenerateJobTasks = Singleton<JobTaskController>.Instance.AttemptGetJobTaskCompletionTimeByObjectReferenceID(ReferenceID);
        }
        // If neither the saved value nor the job controller supplied a time, it falls back to the
        // current time.
        if (TimeToRegenerateJobTasks == default)
        {
            TimeToRegenerateJobTasks = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        }
        // A count of zero or less is raised to 1.
        if (NbrOfStationedEmployees <= 0)
        {
            NbrOfStationedEmployees = 1;
        }
    }
}
