/*
 * Runs a passenger check-in desk: it tracks the commercial flights the desk serves, opens and
 * closes check-in on them, and tests whether the desk can reach its linked cargo bay over conveyor
 * belts. Manned desks are driven by employee job tasks through ActivateDeactivateJobTaskObject.
 * Automated desks open check-in themselves from CheckConnections, through
 * TryActivateAutomatedCheckInDesk and AutomatedActivateDeactivateJobTaskObject. Both paths start
 * the AnalyzeCheckInCompletion coroutine, which polls once per second to extend check-in while
 * passengers queue and to end it once IsPassengerCheckInComplete holds. The currentFlights list is
 * state shared by demolition, deactivation, highlighting and bag handling, and ClearOldFlights
 * prunes it before most of those checks. CheckInDeskSerializable saves the cargo bay link and
 * flight reference IDs, and SetObjectFromSerializer rebuilds the list from them and resumes the
 * coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CheckInDeskController : DeskController, IObserverOnPlaced, IObjectConnectable, IJobTaskObject, System.IComparable<IJobTaskObject>, IMultiSelectable, IGameWorldClickHandler, IAreaObject, IConnectionObserver
{
    [Header("--- Check-In Desk Controller ---")]
    [Space]
    public bool connectedToBaggageBay;
    /// <summary>
    /// Holds the one linked cargo bay, with an empty string meaning no link. Awake and
    /// ClearConnectedObjectConnection reset it, ConnectObject sets it, and SetObjectFromSerializer
    /// restores it from a save.
    /// </summary>
    public string connectedCargoBayReferenceID;
    /// <summary>
    /// Order matters because several checks look only at the first entry or at GetFirstFlight.
    /// Entries may be null; ClearOldFlights removes those along with closed, completed, unallocated
    /// or canceled flights.
    /// </summary>
    public List<CommercialFlightModel> currentFlights;

    /// <summary>
    /// Filled in Awake from named children of interactionPointFolder: two entries for manned desks,
    /// one for automated desks. GetPassengerBagDropPoint indexes into it.
    /// </summary>
    public Transform[] passengerBagDropPoints;
    /// <summary>
    /// Belt positions set in ChangeToPlaced for medium desks only, with Z replaced by the floor
    /// value. GetBagDropPoint picks an entry by passenger interaction point index.
    /// </summary>
    public Vector3[] bagDropPoints;

    public Animator[] doorAnimators;
    /// <summary>
    /// Both arrays run parallel to doorAnimators and are sized in ChangeToPlaced. doorIsOpen stops
    /// a second Animate coroutine from starting for an open door, and doorShouldOpen holds a
    /// pending open request that keeps the door open for another cycle.
    /// </summary>
    bool[] doorIsOpen;
    bool[] doorShouldOpen;

    public SpriteRenderer[] allSpriteRenderers;

    //prevates
    AudioSource keyboardAudio;

    /// <summary>
    /// Set while an AnalyzeCheckInCompletion coroutine runs, so at most one runs per desk; any
    /// later start exits at once.
    /// </summary>
    bool isAnalyzingCheckIn = false;

    /// <summary>
    /// Starts empty, so desks that never get exit points (every small desk) skip the conveyor
    /// reachability test.
    /// </summary>
    Vector3[] bagExitPoints = new Vector3[0];

    /// <summary>
    /// Resolves the bay by reference ID on every access rather than caching it, so a removed bay
    /// yields whatever the lookup returns for a missing ID.
    /// </summary>
    public CargoBayController ConnectedBaggageBay { get => Singleton<BuildingController>.Instance.GetObjectByReferenceID<CargoBayController>(connectedCargoBayReferenceID); }
    public bool GenerateJobTasksContinuously { get { return false; } }

    /// <summary>
    /// The queue type and the set of child lookups both depend on isAutomated. The named children
    /// must exist in the prefab or the Find calls return null.
    /// </summary>
    void Awake()
    {
        base.Awake();

        // Cleared before any load; SetObjectFromSerializer later overwrites it from the saved
        // data.
        connectedCargoBayReferenceID = "";

        // Gives every other method a non-null list before placement or loading.
        ResetCurrentFlights();

        if (!isAutomated)
        {
            SetAttachedQueueType(Enums.QueueType.Static);
        }
        else
        {
            SetAttachedQueueType(Enums.QueueType.Dynamic);
        }

        if (!isAutomated)
        {
            // Manned desks have two bag drop children and a keyboard audio source. Automated desks
            // have one drop point and no audio, which is why ToggleOperation only plays audio when
            // the desk is not automated.
            passengerBagDropPoints = new Transform[2];
            passengerBagDropPoints[0] = interactionPointFolder.Find("PassengerBagDropPoint1");
            passengerBagDropPoints[1] = interactionPointFolder.Find("PassengerBagDropPoint2");
            keyboardAudio = transform.Find("KeyboardAudio").GetComponent<AudioSource>();
        }
        else
        {
            passengerBagDropPoints = new Transform[1];
            passengerBagDropPoints[0] = interactionPointFolder.Find("PassengerBagDropPoint1");
        }
    }

    void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Runs on placement. It fixes the employee count, builds conveyor geometry for medium desks,
    /// sizes the door state arrays, prunes flights, applies the current operation state and
    /// subscribes to ConnectionManager. Remove undoes the subscription.
    /// </summary>
    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        // Small check-in desks only allow 1 stationed employee
        if (objectSize == Enums.ThreeStepScale.Small && !isAutomated)
        {
            NbrOfStationedEmployees = 1;
        }

        if (objectSize == Enums.ThreeStepScale.Medium)
        {
            if (variationIndex == 0)
            {
                // Variation 0 has two output nodes and two belt spawn points, with nodes rotated
                // 180 degrees from the desk. Variation 1 has one of each, with a 90 degree offset.
                bagExitPoints = new Vector3[2];
                bagExitPoints[0] = base.transform.Find("AttachedBaggageNodes/OutputNodeA").position.SetZ((float)Floor);
                bagExitPoints[1] = base.transform.Find("AttachedBaggageNodes/OutputNodeB").position.SetZ((float)Floor);

                bagDropPoints = new Vector3[2];
                bagDropPoints[0] = spriteTransform.Find("Belts/Right/BagSpawnPoint").position.SetZ((float)Floor);
                bagDropPoints[1] = spriteTransform.Find("Belts/Left/BagSpawnPoint").position.SetZ((float)Floor);

                UpdateNodes(180);
            }
            else if (variationIndex == 1)
            {
                bagExitPoints = new Vector3[1];
                bagExitPoints[0] = base.transform.Find("AttachedBaggageNodes/OutputNode").position.SetZ((float)Floor);

                bagDropPoints = new Vector3[1];
                bagDropPoints[0] = spriteTransform.Find("BagDropPoint").position.SetZ((float)Floor);

                UpdateNodes(90);
            }
        }

        // Sized here rather than in Awake; RequestAnimation and Animate index these by door.
        doorShouldOpen = new bool[doorAnimators.Length];
        doorIsOpen = new bool[doorAnimators.Length];

        // Drops stale flights first, so the operation state applied next matches what is still
        // assigned.
        ClearOldFlights();
        ActivateDeactivateStaticQueueOverlay(false);
        ToggleOperation(isOperated);

        Singleton<ConnectionManager>.Instance.SubscribeDeskObject(this);
    }

    public override void Remove()
    {
        base.Remove();

        Singleton<ConnectionManager>.Instance.Unsubscribe(this);
    }

    /// <summary>
    /// Takes the desk's Z rotation, corrects negative angles, and adds the variation's offset. It
    /// then writes the result to every node under AttachedBaggageNodes, registers each node with
    /// the conveyor system, and refreshes it. Every child must carry a ConveyorBeltNodeAttacher.
    /// </summary>
    private void UpdateNodes(int rotation)
    {
        int newNodeRotation = Utils.AlterAngleValueByInputValue(Utils.CorrectNegativeAngleValue((int)this.transform.eulerAngles.z), rotation, Enums.DirectionNonCompass.Front);
        Transform attachedNodes = transform.Find("AttachedBaggageNodes");
        for (int i = 0; i < attachedNodes.childCount; i++)
        {
            ConveyorBeltNodeAttacher cbna = attachedNodes.GetChild(i).GetComponent<ConveyorBeltNodeAttacher>();
            cbna.node.rotation = newNodeRotation;
            Singleton<ConveyorBeltSystemController>.Instance.AddConveyorBeltNode(cbna.node);
            cbna.UpdateNodeAction();
        }
    }

    /// <summary>
    /// Keeps the base placement rules, then rejects any footprint cell whose person node lies in a
    /// secure zone.
    /// </summary>
    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        bool result = base.IsLegalPosition(positionArray, ref helperText);

        if (result)
        {
            GridReference[] checkedGridReferences = SingletonNonDestroy<GridController>.Instance.GetGridReferencesArrayFromPositions(positionArray);
            for (int i = 0; i < checkedGridReferences.Length; i++)
            {
                // A null grid reference makes the comparison false, so cells without a grid
                // reference never block placement.
                if (checkedGridReferences[i]?.personNode.GenericZoneType == Enums.GenericZoneType.SecureZone)
                {
                    result = false;
                    // Stops at the first secure cell with a localized explanation in helperText.
                    helperText = LocalizationManager.GetLocalizedValue("CheckInDeskController.cs.key.18");
                    return result;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Demolition is refused while the first flight is still open for check-in. Otherwise old flights
    /// are cleared and the list re-checked, and any flight still left also blocks demolition.
    /// </summary>
    public override bool CanDemolish()
    {
        // GetFlightCount counts only entries whose check-in is not closed. GetFirstFlight then
        // picks the first non-null entry, whether closed or not.
        if (GetFlightCount() > 0)
        {
            CommercialFlightModel flight = GetFirstFlight();
            if (flight != null)
            {
                if (!flight.isCompleted && !flight.checkinClosed && !flight.isCanceled)
                {
                    DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("CheckInDeskController.cs.key.20"), false, TMPro.TextAlignmentOptions.Center);
                    return false;
                }
            }
            else
            {
                // Reached only when every entry is null, so the list is replaced with an empty
                // one.
                ResetCurrentFlights();
            }
        }
        else
        {
            // With no open flights, the list is replaced rather than pruned, so the
            // ClearOldFlights call below has nothing left to remove.
            ResetCurrentFlights();
        }

        ClearOldFlights();

        // After pruning, any remaining flight is still open, allocated and not canceled (and for
        // manned desks still has a job task), so demolition is refused.
        if (currentFlights.Count > 0)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("CheckInDeskController.cs.key.23"), false, TMPro.TextAlignmentOptions.Center);
            return false;
        }

        return base.CanDemolish();
    }

    /// <summary>
    /// Each entry gives size, quality and variation index. Medium with high quality is the only
    /// entry using variation index 1, which is the single-belt layout in ChangeToPlaced.
    /// </summary>
    public override Variation[] GetVariations()
    {
        List<Variation> returnArray = new List<Variation>
        {
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.checkinDeskIcon, LocalizationManager.GetLocalizedValue("generic.key.small")),
            new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.checkinDeskIcon, LocalizationManager.GetLocalizedValue("generic.key.medium")),
            new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.High, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.checkinDeskIcon, LocalizationManager.GetLocalizedValue("CheckInDeskUI.cs.key.0")),
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.checkinDeskIcon, LocalizationManager.GetLocalizedValue("object-name.key.self-check-in-desk")),
        };

        // Iterates backwards so RemoveAt does not shift entries that have not been checked yet.
        for (int i = returnArray.Count - 1; i >= 0; i--)
        {
            if (!Singleton<ProgressionManager>.Instance.IsItemUnlocked(itemType, returnArray[i]))
            {
                returnArray.RemoveAt(i);
            }
        }

        return returnArray.ToArray();
    }

    /// <summary>
    /// Sends one conveyor path request per exit point toward the bay's departure node, up to two,
    /// and the second only for variation 0. Both requests report to Callback.
    /// </summary>
    private void PerformConnectedBaggageBayReachabilityTest(Nodes.ConveyorBeltNode targetNode)
    {
        if (bagExitPoints.Length > 0)
        {
            Singleton<PathRequestManagerConveyorBelt>.Instance.RequestPath(bagExitPoints[0], targetNode, Callback);
        }

        if (variationIndex == 0 && bagExitPoints.Length > 1)
        {
            Singleton<PathRequestManagerConveyorBelt>.Instance.RequestPath(bagExitPoints[1], targetNode, Callback);
        }
    }

    /// <summary>
    /// Only the success flag is used. It raises the not-connected world notification on failure and
    /// removes it on success.
    /// </summary>
    public void Callback(Nodes.ConveyorBeltNode[] path, bool success)
    {
        connectedToBaggageBay = success;
        if (!connectedToBaggageBay)
        {
            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotConnected, FloorPosition, true, ReferenceBytes, LocalizationManager.GetLocalizedValue("generic.key.not-connected"), this);
        }
        else
        {
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotConnected, ReferenceBytes);
        }
    }

    /// <summary>
    /// Does nothing unless the desk is built and activated. It updates the secure-zone warning,
    /// tests conveyor reachability to the linked bay, and lets automated desks open any flights
    /// whose check-in time has come.
    /// </summary>
    public void CheckConnections()
    {
        if (isBuilt && isActivated)
        {
            if (currentGenericZoneType == Enums.GenericZoneType.SecureZone)
            {
                Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotFunctional, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("StandModel.cs.key.4"), this);
            }
            else
            {
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotFunctional, ReferenceBytes);
            }

            CargoBayController cbc = ConnectedBaggageBay;
            if (cbc != null)
            {
                PerformConnectedBaggageBayReachabilityTest(cbc.GetAttachedConveyorBeltNode(Enums.ConveyorBeltNodeType.BaggageBayDeparture));
            }
            else
            {
                // With no linked bay there is nothing to reach, so any earlier not-connected
                // warning is withdrawn.
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotConnected, ReferenceBytes);
            }

            if (isAutomated)
            {
                TryActivateAutomatedCheckInDesk();
            }
        }
    }

    /// <summary>
    /// Deactivation is refused while flights remain after pruning, and the base method is then not
    /// called, so activation stays as it was. Activating an automated desk needs GetNearestItem to
    /// find a SelfCheckInDesk within 50 units of FloorPosition, unless the desk is being spawned
    /// from saved data. Otherwise the desk is forced inactive.
    /// </summary>
    public override void ToggleActivation(bool status, bool invokedFromBuild, bool allowDialog = false)
    {
        if (!status && !CanCheckInDeskBeDeactivated())
        {
            if (allowDialog)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("CheckInDeskController.cs.key.29"), false, TMPro.TextAlignmentOptions.Center);
            }
        }
        else
        {
            // Attempt to activate automated check-in desk
            if (status && isAutomated)
            {
                DeskController attemptedConnectedDeskObject = Singleton<BuildingController>.Instance.GetNearestItem(Enums.ItemType.SelfCheckInDesk, FloorPosition, 50f, false) as DeskController;
        
                if(attemptedConnectedDeskObject != null || spawnFromSerializable)
                {
                    base.ToggleActivation(true, invokedFromBuild, allowDialog);
                } 
                else
                {
                    if (allowDialog)
                    {
                        DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("CheckInDeskController.cs.key.0"), false, TMPro.TextAlignmentOptions.Center);
                    }

                    base.ToggleActivation(false, invokedFromBuild, allowDialog);
                }

                // Returns so the generic base call below does not run a second time for automated
                // activation.
                return;
            }

            base.ToggleActivation(status, invokedFromBuild, allowDialog);
        }
    }

    public override void ToggleOperation(bool status)
    {
        base.ToggleOperation(status);

        // Only manned desks play keyboard audio
        if(!isAutomated)
        {
            PlayStopAudio(status);
        }
    }

    /// <summary>
    /// Prunes first, so closed, completed, unallocated or canceled flights do not block
    /// deactivation.
    /// </summary>
    bool CanCheckInDeskBeDeactivated()
    {
        ClearOldFlights();
        return currentFlights.Count == 0;
    }

    /// <summary>
    /// Opens every non-null flight whose check-in is not closed and whose open time has been
    /// reached. For example, open time 10:00 and current time 10:05 gives -5 minutes, which is at
    /// most 0, so the flight is activated. A repeat call for a flight already checking in
    /// re-toggles operation but does not restart check-in or start a second analysis.
    /// </summary>
    void TryActivateAutomatedCheckInDesk()
    {
        for (int i = 0; i < currentFlights.Count; i++)
        {
            if (currentFlights[i] != null)
            {
                if (!currentFlights[i].checkinClosed)
                {
                    if ((currentFlights[i].CheckInOpenTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime()).TotalMinutes <= 0)
                    {
                        AutomatedActivateDeactivateJobTaskObject(true, currentFlights[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Manned-desk path, called with the employee taking or leaving the station. The employee's job
    /// task names the flight, and the desk's flight list is replaced by that single flight. If the
    /// job task or flight is missing, or the flight is canceled, the job task is completed as
    /// failed and false is returned.
    /// </summary>
    public override bool ActivateDeactivateJobTaskObject(IJobTaskAgent agent, bool status)
    {
        EmployeeModel employee = agent != null ? (agent as EmployeeController).EmployeeModel : null;

        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectDeactivated, ReferenceBytes);

        if (status)
        {
            stationedEmployees.Add(employee);
        }
        else
        {
            if (!status)
            {
                stationedEmployees.Remove(employee);
            }
        }

        JobTaskModelEmployee jm = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelEmployee>(employee.currentJobTaskReferenceID);
        if (jm == null)
        {
            Singleton<JobTaskController>.Instance.CompleteJobTaskByJobTaskObject(ReferenceID, false); // Should never happen, but removes issue
            return false;
        }

        // Reset current flights and attempt to grab current flight from job task
        ResetCurrentFlights();
        // The job task's businessObjectReferenceID is the flight reference ID.
        CommercialFlightModel flight = Singleton<AirTrafficController>.Instance.GetFlightByReferenceIDAndType<CommercialFlightModel>(jm.businessObjectReferenceID);
        if (flight == null || flight.isCanceled)
        {
            Singleton<JobTaskController>.Instance.CompleteJobTask(jm, false);
            return false;
        }

        // Add current flight
        AddToCurrentFlights(flight);

        if (status)
        {
            ToggleOperation(status);

            // Add more passengers
            CommercialFlightModel cfm = GetFirstFlight();
            // Marks the flight as checking in and reopens it, even if a previous desk owner had
            // closed it.
            cfm.isCheckingIn = true;
            cfm.checkinClosed = false;

            // If the flight requires cargo loading, this check-in desk is connected to a baggage conveyor belt and is assigned a stand connected to a cargo bay, assign the second.
            if (cfm.cargoLoadingRequested)
            {
                // A departure cargo bay is assigned only when baggage handling is on, the flight's
                // stand uses the same bay as this desk, and the flight has no bay yet, so an
                // existing choice is never overwritten.
                if (Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled && IsConnectedToBaggageBay(true) && cfm.DepartureCargoBay == null)
                {
                    cfm.DepartureCargoBay = Singleton<BuildingController>.Instance.GetObjectByReferenceID<CargoBayController>(connectedCargoBayReferenceID);
                }
            }

            // This ensures any passengers in the queue from the previous desk owner don't bypass and leave immediately
            queuersShouldWait = true;

            // If an analysis coroutine is already running, this one exits at once and the running
            // one keeps watching the flight it started with.
            StartCoroutine(AnalyzeCheckInCompletion(cfm));
        }
        else
        {
            // Deactivate
            if (!status && isOperated)
            {
                CommercialFlightModel flightModel = GetFirstFlight();
                // The reference ID match keeps a job task for a different flight from closing the
                // flight this desk is serving.
                if (jm.businessObjectReferenceID == flightModel.referenceID)
                {
                    ToggleOperation(status);

                    if (flightModel != null)
                    {
                        flightModel.isCheckingIn = false;
                        flightModel.checkinClosed = true;
                    }

                    ResetCurrentFlights();

                    // Once the flight is closed, queued passengers are released and the queue
                    // count restarts at zero.
                    queuersShouldWait = false;
                    ResetCurrentQueuerCount();
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Automated-desk path. Unlike the manned path it can hold several flights at once, adding or
    /// removing only the given one.
    /// </summary>
    public bool AutomatedActivateDeactivateJobTaskObject(bool status, CommercialFlightModel currentFlight)
    {
        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectDeactivated, ReferenceBytes);

        if (status)
        {
            ToggleOperation(status);

            // Add current flight
            AddToCurrentFlights(currentFlight);

            // Skips the setup for a flight that is already checking in, so repeated activation
            // from CheckConnections does not restart it.
            if (!currentFlight.isCheckingIn)
            {
                // Add more passengers
                currentFlight.isCheckingIn = true;
                currentFlight.checkinClosed = false;

                // If the flight requires cargo loading, this check-in desk is connected to a baggage conveyor belt and is assigned a stand connected to a cargo bay, assign the second.
                if (currentFlight.cargoLoadingRequested)
                {
                    if (Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled && IsConnectedToBaggageBay(true) && currentFlight.DepartureCargoBay == null)
                    {
                        currentFlight.DepartureCargoBay = Singleton<BuildingController>.Instance.GetObjectByReferenceID<CargoBayController>(connectedCargoBayReferenceID);
                    }
                }

                // This ensures any passengers in the queue from the previous desk owner don't bypass and leave immediately
                queuersShouldWait = true;

                StartCoroutine(AnalyzeCheckInCompletion(currentFlight));
            }
        }
        else
        {
            // Deactivate
            if (!status && isOperated)
            {
                // Only deactivate if we're at 1 flight, other wise continue operating
                if (GetFlightCount() <= 1)
                {
                    ToggleOperation(status);
                }

                // Set flight parameters
                if (currentFlight != null)
                {
                    currentFlight.isCheckingIn = false;
                    currentFlight.checkinClosed = true;
                    Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightCheckInDeskBlocked, currentFlight.ReferenceBytes);
                }
                RemoveFromCurrentFlights(currentFlight);

                // The queue is reset only when no flight is left, so passengers of other flights
                // keep waiting.
                if (currentFlights.Count == 0)
                {
                    queuersShouldWait = false;
                    ResetCurrentQueuerCount();
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Polls the given flight once per second. It first extends check-in if passengers queue past
    /// closing, then ends check-in when IsPassengerCheckInComplete holds.
    /// </summary>
    IEnumerator AnalyzeCheckInCompletion(CommercialFlightModel currentFlight)
    {
        if(isAnalyzingCheckIn)
        {
            yield break;
        }
        
        isAnalyzingCheckIn = true;

        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightCheckInDeskBlocked, currentFlight.ReferenceBytes);

        // Runs once per second until the desk stops operating. On an automated desk, once the
        // watched flight completes, the loop moves on to the next flight the desk still holds.
        while (true)
        {
            // On automated desks currentFlight becomes null once GetFirstFlight finds no flight
            // left, which ends the loop.
            if(currentFlight == null)
            {
                isAnalyzingCheckIn = false;
                yield break;
            }

            DateTime currentContinuousTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();

            // Attempt to extend check-in while passengers are still queuing, in 10 minute steps
            AttemptExtendCheckInTime(currentContinuousTime, currentFlight);

            // Complete the job tasks if check-in is complete
            if (IsPassengerCheckInComplete(currentContinuousTime, currentFlight))
            {
                // Complete the job tasks of all stationed employees, or deactivate the automated desk for this flight
                if(!isAutomated)
                {
                    // Each stationed employee's job task is stamped with the current time before
                    // being completed.
                    for (int i = 0; i < stationedEmployees.Count; i++)
                    {
                        JobTaskModelEmployee jobTaskModel = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelEmployee>(stationedEmployees[i].currentJobTaskReferenceID);
                        if (jobTaskModel != null)
                        {
                            jobTaskModel.completionTime = currentContinuousTime;

                            Singleton<JobTaskController>.Instance.CompleteJobTask(jobTaskModel, false);
                        }
                    }
                }
                else
                {
                    // Closes and removes this flight, then follows the next entry, if any, in the
                    // same coroutine.
                    AutomatedActivateDeactivateJobTaskObject(false, currentFlight);
                    currentFlight = GetFirstFlight();
                }
            }

            // Break out of the loop
            if (!isOperated)
            {
                isAnalyzingCheckIn = false;
                yield break;
            }

            yield return Utils.oneSecondWait;
        }
    }

    // We're good to complete the check-in if we've stayed past 1/2 of the turnaround and no passengers are queuing, if check-in has lasted more than 10 hours and
    // no passengers are queuing, or if we've checked in all passengers
    bool IsPassengerCheckInComplete(DateTime currentContinuousTime, CommercialFlightModel currentFlight)
    {
        // 1.
        if (currentContinuousTime > currentFlight.arrivalTimeDT.AddMinutes(currentFlight.TurnaroundTime.TotalMinutes / 2) && GetCurrentQueuerCount() == 0)
        {
            // Worked example for rule 1: arrival 12:00 with a 90 minute turnaround gives a
            // threshold of 12:45. At 12:46 with an empty queue, check-in completes.
            return true;
        }

        // 2.
        if(currentFlight.checkInDuration > TimeSpan.FromHours(10) && GetCurrentQueuerCount() == 0)
        {
            // Rule 2 also needs an empty queue and compares the flight's checkInDuration against
            // 10 hours.
            return true;
        }

        // 3.
        return currentFlight.NbrOfCheckedInPassengers >= currentFlight.currentTotalNbrOfDepartingPassengers;
    }

    /// <summary>
    /// Once the current time passes the flight's check-in close time while someone is still
    /// queuing, adds 10 minutes to checkInDuration. For example, 2h becomes 2h10m. The extension
    /// applies only if the result stays under 8 hours: 7h45m becomes 7h55m, but 7h50m stays
    /// unchanged.
    /// </summary>
    void AttemptExtendCheckInTime(DateTime currentContinuousTime, CommercialFlightModel flightModel)
    {
        if (currentContinuousTime > flightModel.CheckInCloseTime && GetCurrentQueuerCount() > 0)
        {
            TimeSpan extendedCheckInDuration = flightModel.checkInDuration.Add(new TimeSpan(0, 10, 0));
            if (extendedCheckInDuration < TimeSpan.FromHours(8))
            {
                flightModel.checkInDuration = extendedCheckInDuration;

                if (!isAutomated)
                {
                    // Keeps each manned employee's job task completion time in step with the
                    // extension, 10 minutes at a time.
                    for (int i = 0; i < stationedEmployees.Count; i++)
                    {
                        if (stationedEmployees[i] != null)
                        {
                            JobTaskModelEmployee jobTaskModel = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelEmployee>(stationedEmployees[i].currentJobTaskReferenceID);
                            if (jobTaskModel != null)
                            {
                                jobTaskModel.completionTime = jobTaskModel.completionTime.AddMinutes(10);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns false when baggage handling is off, the desk is small, or no departure cargo bay can
    /// be found. As a side effect, it assigns this desk's linked bay to a flight that has none,
    /// without the stand check IsConnectedToBaggageBay performs.
    /// </summary>
    public bool CanAcceptBag(CommercialFlightModel flight)
    {
        if(!Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled)
        {
            return false;
        }

        if (objectSize == Enums.ThreeStepScale.Small)
        {
            return false;
        }

        if(flight.DepartureCargoBay == null)
        {
            flight.DepartureCargoBay = Singleton<BuildingController>.Instance.GetObjectByReferenceID<CargoBayController>(connectedCargoBayReferenceID);
            if(flight.DepartureCargoBay == null)
            {
                return false;
            }
        }

        return true;
    }

    public void AddToCurrentFlights(CommercialFlightModel flight)
    {
        // Adding a flight that is already listed leaves the list unchanged.
        Utils.AddIfNotContains(currentFlights, flight);
    }

    public void RemoveFromCurrentFlights(CommercialFlightModel flight)
    {
        currentFlights.Remove(flight);
    }

    /// <summary>
    /// Walks backwards so removals do not skip entries. Each removed flight also drops this desk's
    /// ID from its checkInDeskReferenceIDs, unless the entry is null.
    /// </summary>
    void ClearOldFlights()
    {
        // Remove flights we don't need
        for (int i = currentFlights.Count - 1; i >= 0; i--)
        {
            if (currentFlights[i] == null || currentFlights[i].checkinClosed || currentFlights[i].isCompleted || !currentFlights[i].isAllocated || currentFlights[i].isCanceled)
            {
                if (currentFlights[i] != null)
                {
                    currentFlights[i].checkInDeskReferenceIDs.Remove(ReferenceID);
                }

                RemoveFromCurrentFlights(currentFlights[i]);

                // After the removal, index i no longer points to the flight just checked, so the
                // job task test below must not run for it.
                continue;
            }

            // Manned desks also drop flights that no longer have a CheckInDesk job task, since
            // only that task keeps a flight on such a desk.
            if(!isAutomated)
            {
                if (!Singleton<JobTaskController>.Instance.CheckIfJobTaskExists(currentFlights[i].referenceID, Enums.EmployeeJobTaskType.CheckInDesk, false))
                {
                    currentFlights[i].checkInDeskReferenceIDs.Remove(ReferenceID);
                    RemoveFromCurrentFlights(currentFlights[i]);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first non-null entry even if its check-in is closed, or null for an empty or
    /// all-null list.
    /// </summary>
    public CommercialFlightModel GetFirstFlight()
    {
        for (int i = 0; i < currentFlights.Count; i++)
        {
            if (currentFlights[i] != null)
            {
                return currentFlights[i];
            }
        }

        return null;
    }

    void ResetCurrentFlights()
    {
        currentFlights = new List<CommercialFlightModel>();
    }

    #region IOBJECT CONNECTABLE
    /// <summary>
    /// Only the baggage bay type is connectable here. It counts as connected when an object with
    /// the stored ID exists.
    /// </summary>
    public bool IsConnected(Enums.ConnectableObjectType connectableObjectType)
    {
        switch (connectableObjectType)
        {
            case Enums.ConnectableObjectType.BaggageBay:
                return Singleton<BuildingController>.Instance.CheckIfObjectExists(connectedCargoBayReferenceID);
        }

        return false;
    }

    public bool ConnectionExists(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
    {
        switch (connectableObjectType)
        {
            case Enums.ConnectableObjectType.BaggageBay:
                return connectedCargoBayReferenceID.Equals(connectedObjectReferenceID);
        }

        return false;
    }

    /// <summary>
    /// Returns true only for SecurityStation; a baggage bay link holds a single ID.
    /// </summary>
    public bool MultipleConnectionsPossible(Enums.ConnectableObjectType connectableObjectType)
    {
        switch (connectableObjectType)
        {
            case Enums.ConnectableObjectType.SecurityStation:
                return true;
        }

        return false;
    }

    /// <summary>
    /// A new baggage bay link replaces the previous one; other types are ignored.
    /// </summary>
    public void ConnectObject(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
    {
        switch (connectableObjectType)
        {
            case Enums.ConnectableObjectType.BaggageBay:
                connectedCargoBayReferenceID = connectedObjectReferenceID;
                break;
        }
    }

    /// <summary>
    /// Always returns one package, even when the stored ID is empty.
    /// </summary>
    public List<ConnectedObjectDataPackage> GetConnectedObjects()
    {
        return new List<ConnectedObjectDataPackage>
        {
            new ConnectedObjectDataPackage(Enums.ConnectableObjectType.BaggageBay, connectedCargoBayReferenceID),
        };
    }

    public void ClearConnectedObjectConnection(string connectedObjectReferenceIDToRemove)
    {
        if (connectedCargoBayReferenceID.Equals(connectedObjectReferenceIDToRemove))
        {
            connectedCargoBayReferenceID = "";
        }
    }
    #endregion

    /// <summary>
    /// Returns false when the linked bay does not exist. With mustHaveFlightAndStandAssigned false,
    /// an existing bay is enough. With it true, the first list entry must be non-null, have a
    /// stand, and that stand's bay ID must equal this desk's. For example, desk and stand both
    /// linked to the same bay gives true; a different bay, no stand, or an empty list gives false.
    /// </summary>
    public bool IsConnectedToBaggageBay(bool mustHaveFlightAndStandAssigned)
    {
        if (Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(connectedCargoBayReferenceID))
        {
            // Check first flight only for baggage delivery request
            if (currentFlights.Count > 0 && currentFlights[0] != null && mustHaveFlightAndStandAssigned)
            {
                // Test if flight has a connected departure bay at its assigned stand
                StandModel connectedStand = currentFlights[0].Stand;
                
                if (connectedStand != null && mustHaveFlightAndStandAssigned)
                {
                    if (connectedStand.connectedCargoBayReferenceID.Equals(connectedCargoBayReferenceID))
                    {
                        return true;
                    }

                    return false;
                }
                else if(mustHaveFlightAndStandAssigned)
                {
                    return false;
                }

                return true;
            }
            else if(mustHaveFlightAndStandAssigned)
            {
                return false;
            }

            // Reached only when no flight or stand is required and the bay exists.
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only checks that an ID is stored, not that the bay still exists.
    /// </summary>
    public bool IsTutorialConnected()
    {
        return !string.IsNullOrEmpty(connectedCargoBayReferenceID);
    }

    #region IMULTISELECTABLE, IAREAOBJECT
    /// <summary>
    /// With at least one open flight, highlights the departure passengers of the first list entry.
    /// It also turns off agent self-deletion until UnhighlightInteractors turns it back on.
    /// </summary>
    public override void HighlightInteractors()
    {
        base.HighlightInteractors();

        // Passengers in queue or boarding this flight
        if (GetFlightCount() > 0)
        {
            if(currentFlights[0] != null)
            {
                Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters(Singleton<AirportController>.Instance.GetPersonSelectionHighlighterDatas<PassengerController>(currentFlights[0].departurePassengersReferenceList), Enums.InteractableObjectType.Passenger, this);
                Singleton<MultipleSelectionHighlightContoller>.Instance.SetAgentSelfDeletionStatus(false);
            }
        }
    }
    public override void UnhighlightInteractors()
    {
        base.UnhighlightInteractors();

        // Passengers in queue or boarding this flight
        if (GetFlightCount() > 0 && currentFlights[0] != null)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(currentFlights[0].departurePassengersReferenceList);
        }

        // Restored whether or not any highlighters were deleted above.
        Singleton<MultipleSelectionHighlightContoller>.Instance.SetAgentSelfDeletionStatus(true);
    }

    public bool IsMultiCompatible(IMultiSelectable other)
    {
        // Only check-in desks of the same size can be selected together.
        if (other is CheckInDeskController otherController && otherController.objectSize == this.objectSize)
        {
            return true;
        }

        return false;
    }

    public void HighlightSelected(bool status)
    {
        overlay.TogglePlacementOverlay(status);
    }

    public void AddObjectToArea()
    {
        // Finds the terminal area by FloorPosition; with no area there, nothing happens.
        AreaManager<TerminalArea>.GetArea(FloorPosition)?.AddAreaObject(this);
    }

    public void RemoveObjectFromArea()
    {
        AreaManager<TerminalArea>.GetArea(FloorPosition)?.RemoveAreaObject(this);
    }
    #endregion

    /// <summary>
    /// Counts entries whose check-in is not closed, so it can be lower than currentFlights.Count.
    /// </summary>
    public int GetFlightCount()
    {
        int res = 0;
        for (int i = 0; i < currentFlights.Count; i++)
        {
            if (!currentFlights[i].checkinClosed)
            {
                res++;
            }
        }

        return res;
    }

    /// <summary>
    /// Variation 0 maps check-in point indexes 2 and 3 to bag drops 0 and 1; for example, index 3
    /// returns passengerBagDropPoints[1]. Any other index falls back to the desk's own transform.
    /// Other variations always use drop point 0.
    /// </summary>
    public Transform GetPassengerBagDropPoint(int checkInPointIndex)
    {
        // Variation 0 has 2 bag drops
        if (variationIndex == 0)
        {
            if (checkInPointIndex == 2)
            {
                return passengerBagDropPoints[0];
            }
            else if (checkInPointIndex == 3)
            {
                return passengerBagDropPoints[1];
            }
        }
        else // Other variations have 1 bag drop
        {
            return passengerBagDropPoints[0];
        }

        return transform;
    }

    /// <summary>
    /// Finds the index of the given passenger interaction point and uses it to pick a belt
    /// position. For example, with two belt points, index 1 gives bagDropPoints[1], while index 2
    /// exceeds the last slot and gives bagDropPoints[0]. A point that is not found also gives slot
    /// 0.
    /// </summary>
    public Vector3 GetBagDropPoint(Transform checkInPoint)
    {
        int totalPoints = GetNbrOfInteractionPointsByPersonType(Enums.PersonType.Passenger);
        for (int i = 0; i < totalPoints; i++)
        {
            if (checkInPoint == GetInteractionPointByIndexAndPersonType(i, Enums.PersonType.Passenger))
            {
                if (i > bagDropPoints.Length - 1)
                {
                    return bagDropPoints[0];
                }
                else
                {
                    return bagDropPoints[Utils.Clamp(i, 0, bagDropPoints.Length)];
                }
            }
        }

        return bagDropPoints[0];
    }

    public override bool CanBeRelocated(out string reason)
    {
        // The desk must be deactivated and not linked to an existing baggage bay before it can be
        // relocated.
        if (isActivated)
        {
            reason = LocalizationManager.GetLocalizedValue("RunwayModel.cs.key.3");
            return false;
        }

        if (IsConnectedToBaggageBay(false))
        {
            reason = LocalizationManager.GetLocalizedValue("BoardingDeskController.cs.key.0");
            return false;
        }

        reason = "";
        return true;
    }

    #region OBJECT VISUALS
    /// <summary>
    /// Door indexes beyond the animator array are ignored. Otherwise the request is recorded before
    /// trying to animate, so a coroutine that is already running sees it.
    /// </summary>
    public override void RequestAnimation(int doorIndex)
    {
        if (doorIndex >= doorAnimators.Length)
        {
            return;
        }

        doorShouldOpen[doorIndex] = true;
        AttemptAnimate(doorIndex);
    }

    protected override void AttemptAnimate(int doorIndex)
    {
        // Unity cannot start coroutines on an inactive object. An open door already has a
        // coroutine that will pick up the pending request.
        if (gameObject.activeInHierarchy && !doorIsOpen[doorIndex])
        {
            StartCoroutine(Animate(doorIndex));
        }
    }

    /// <summary>
    /// Each pass consumes the pending request, opens the door and waits two seconds. A new request
    /// in that time keeps the door open for another pass; otherwise it closes and waits half a
    /// second.
    /// </summary>
    protected override IEnumerator Animate(int doorIndex)
    {
        while (doorShouldOpen[doorIndex])
        {
            doorShouldOpen[doorIndex] = false;
            doorIsOpen[doorIndex] = true;
            doorAnimators[doorIndex].SetBool("OpenDoors", true);
            yield return Utils.twoSecondWait;

            // Close door if no other animation request has come through
            if (!doorShouldOpen[doorIndex])
            {
                doorAnimators[doorIndex].SetBool("OpenDoors", false);
                doorIsOpen[doorIndex] = false;
                yield return Utils.halfSecondWait;
            }
        }
    }

    public override void ToggleSprite(bool value)
    {
        base.ToggleSprite(value);
        // Also toggles the desk's extra sprite renderers, which the base call does not know about.
        for (int i = 0; i < allSpriteRenderers.Length; i++)
        {
            allSpriteRenderers[i].enabled = value;
        }
    }

    /// <summary>
    /// Play or stop keyboard audio
    /// </summary>
    /// <param name="status"></param>
    private void PlayStopAudio(bool status)
    {
        // keyboardAudio is looked up only for manned desks, so only manned desks call this,
        // through ToggleOperation.
        if (status)
        {
            keyboardAudio.Play();
        }
        else
        {
            keyboardAudio.Stop();
        }
    }
    #endregion

    #region SERIALIZING
    /// <summary>
    /// Restores the bay link and flight list from saved data, then prunes the list. If the desk is
    /// operating with open flights left, it resumes check-in analysis on the first entry.
    /// </summary>
    public void SetObjectFromSerializer(CheckInDeskSerializable cds)
    {
        base.SetObjectFromSerializer(cds);

        // A broken desk is never marked to activate, even if it was saved as activated.
        shouldBeActivated = !cds.isBroken && cds.isActivated;

        connectedCargoBayReferenceID = cds.connectedCargoBayReferenceID;

        // Reset current flights
        ResetCurrentFlights();
        if (cds.currentFlightsReferenceID != null)
        {
            for (int i = 0; i < cds.currentFlightsReferenceID.Length; i++)
            {
                // Each saved reference ID is resolved to a flight model; entries that resolve to
                // null are removed by ClearOldFlights below.
                currentFlights.Add(Singleton<AirTrafficController>.Instance.GetFlightByReferenceIDAndType<CommercialFlightModel>(cds.currentFlightsReferenceID[i]));
            }
        }

        // Clear our old set-up, and resume analyzing
        ClearOldFlights();
        if (isOperated && GetFlightCount() > 0)
        {
            // After pruning, the first entry is non-null, since ClearOldFlights removes null
            // entries.
            StartCoroutine(AnalyzeCheckInCompletion(currentFlights[0]));
        }
    }
    #endregion
}

/// <summary>
/// Save data for a check-in desk: the cargo bay link and the reference IDs of the flights the desk
/// serves, on top of the desk base data.
/// </summary>
[Serializable]
public class CheckInDeskSerializable : DeskItemSerializeable
{
    public string connectedCargoBayReferenceID;
    public string[] currentFlightsReferenceID;

    public void SetObjectForSerializer(CheckInDeskController cdc)
    {
        base.SetObjectForSerializer(cdc);

        connectedCargoBayReferenceID = cdc.connectedCargoBayReferenceID;

        // Gives the controller an empty list if it has none, so the count below is defined.
        if (cdc.currentFlights == null)
        {
            cdc.currentFlights = new List<CommercialFlightModel>();
        }
        // The array has one slot per list entry; a null flight leaves its slot null.
        currentFlightsReferenceID = new string[cdc.currentFlights.Count];
        for (int i = 0; i < cdc.currentFlights.Count; i++)
        {
            if (cdc.currentFlights[i] != null)
            {
                currentFlightsReferenceID[i] = cdc.currentFlights[i].referenceID;
            }
        }
    }
}
