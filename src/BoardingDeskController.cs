/*
 * Runs the boarding desk of an aircraft stand: it links to one stand and, for remote stands, to an
 * airside shuttle bus stop, then boards passengers onto the stand's current flight. Activation
 * comes from a stationed employee or, on automated desks, from UpdateOperationStatus, and passes
 * through ActivateDeactivateJobTaskObject into the StartBoarding coroutine. That coroutine waits
 * for check-in, cabin cleaning and stair or bus access, then calls OpenBoarding. OpenBoarding
 * starts AnalyzeBoardingCompletion, which polls until it calls CloseBoarding. Passengers enter the
 * queue through AddPassengerToBoardingQueue and leave it through RequestBoarding, and
 * BoardingDeskSeralizable saves and restores the connections and the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BoardingDeskController : DeskController, IObjectConnectable, IJobTaskObject, IMultiSelectable, IGameWorldClickHandler
{
    [Space]
    [Header("--- Boarding Desk Controller ---")]
    //Boarding
    public List<string> currentlyBoardingPassengersRefIDs;
    /// <summary>
    /// Empty string means no stand; the Connected* properties resolve these IDs again on each read,
    /// so clearing an ID also ends the link.
    /// </summary>
    public string assignedStandReferenceID;
    public string assignedAirsideShuttleBusStopReferenceID;

    public Transform passengerExitPoint;

    //Animations
    public Animator[] doorAnimators;
    /// <summary>
    /// Both arrays are sized to doorAnimators in ChangeToPlaced, so door requests depend on that
    /// having run.
    /// </summary>
    bool[] doorIsOpen;
    bool[] doorShouldOpen;

    AudioSource boardingCallAudio, boardingBeepAudio, keyboardAudio;

    /// <summary>
    /// Reused scratch buffer for ValidateBoardingList so entries are not removed from the list
    /// while it is being looped over; it is cleared after each use.
    /// </summary>
    readonly List<string> referenceIDsToRemove = new List<string>();

    /// <summary>
    /// Set while a StartBoarding run is pending or open and reset in CloseBoarding; it stops the
    /// automated check from starting a second run.
    /// </summary>
    bool boardingInProgress;
    //Count boarding at stand
    bool canCountLastBoarding;
    bool isAllowedToCountLastBoarding;
    /// <summary>
    /// Counts polling ticks of AnalyzeBoardingCompletion since the last boarding, not real seconds;
    /// RequestBoarding sets it back to zero.
    /// </summary>
    int secondsSinceLastBoardingCounter;

    #region Properties

    public bool GenerateJobTasksContinuously { get { return false; } }

    public CommercialFlightModel CurrentFlight
    {
        get { return (ConnectedStand?.CurrentFlight as CommercialFlightModel); }
    }

    CommercialFlightModel NextFlight
    {
        // Next flight scheduled to board at the assigned stand, used only for highlighting when no
        // flight is at the stand.
        get { return Singleton<AirTrafficController>.Instance.GetNextBoardingFlightByStand(assignedStandReferenceID); }
    }

    public StandModel ConnectedStand
    {
        get { return Singleton<BuildingController>.Instance.GetObjectByReferenceID<StandModel>(assignedStandReferenceID); }
    }

    public TransitStructureController ConnectedAirsideShuttleBusStop
    {
        get { return Singleton<BuildingController>.Instance.GetObjectByReferenceID<TransitStructureController>(assignedAirsideShuttleBusStopReferenceID); }
    }

    public override Transform Transform { get { return overlay.transform; } }

    #endregion

    #region Initialization

    void Awake()
    {
        base.Awake();

        // Automated desks use an exit point and no keyboard sound, so keyboardAudio is only looked
        // up for staffed desks; PlayStopAudio is likewise only called when the desk is not
        // automated.
        if (isAutomated)
        {
            passengerExitPoint = transform.Find("InteractionPoints/PassengerExitPoint");
        }
        else
        {
            keyboardAudio = transform.Find("KeyboardAudio").GetComponent<AudioSource>();
        }

        boardingCallAudio = transform.Find("BoardingCall").GetComponent<AudioSource>();
        boardingBeepAudio = transform.Find("BoardingBeep").GetComponent<AudioSource>();

        SubscribeToPlaced(this);
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        // When restored from a save, the desk takes on the stand's activation state without a
        // dialog.
        if (spawnFromSerializable && ConnectedStand != null)
        {
            ToggleActivation(ConnectedStand.isActivated, false, false);
        }

        //Update InternationalZones if necessary
        if (ConnectedStand != null && ConnectedStand.onlyAcceptInternational)
        {
            // A stand limited to international flights marks the desk's border cells as
            // international zone on this floor.
            SingletonNonDestroy<GridController>.Instance.SetSpecificZoneTypeAtPositions(Enums.SpecificZoneType.InternationalZone, Floor, GetAllBorderPositions());
        }

        doorShouldOpen = new bool[doorAnimators.Length];
        doorIsOpen = new bool[doorAnimators.Length];

        base.ChangeToPlaced(setFolder);
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        // With auto-connect on, the desk links to the nearest free stand within reach and is
        // activated; if there is no such stand, activation is turned off whatever the caller
        // asked. With auto-connect off, the caller's value is passed on unchanged.
        if (GameSettingManager.AutoConnectBoardingDeskToStand)
        {
            StandModel standModel = GetNearestBoardingPoint(Position);
            if (standModel != null && !standModel.IsHandlingFlight)
            {
                ConnectObject(standModel.ReferenceID, Enums.ConnectableObjectType.AircraftStand);
                activateOnBuild = true;
            }
            else
            {
                activateOnBuild = false;
            }
        }

        base.ChangeToBuilt(activateOnBuild);
    }


    /// <summary>
    /// Demolition is refused with a message while the linked stand is active; otherwise the stand
    /// link is removed first and the base rules decide.
    /// </summary>
    public override bool CanDemolish()
    {
        if (ConnectedStand != null)
        {
            if (!ConnectedStand.isActivated)
            {//Allow demolishing if connected stand is not activated
                ObjectPanelUI.Instance.RemoveConnectableObjectConnection(assignedStandReferenceID, this);
                return base.CanDemolish();
            }
            else
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("BoardingDeskController.cs.key.4"), false, TextAlignmentOptions.Center);
                return false;
            }
        }
        return base.CanDemolish();
    }

    #endregion

    #region Object Interaction

    /// <summary>
    /// The status argument is ignored: the desk always follows its stand's activation and is never
    /// active without a stand.
    /// </summary>
    public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        if (ConnectedStand != null)
        {
            shouldBeActivated = ConnectedStand.isActivated;
            base.ToggleActivation(ConnectedStand.isActivated, invokedFromBuild, allowDialog);
        }
        else
        {
            base.ToggleActivation(false, invokedFromBuild, allowDialog);
        }
    }

    public override void ToggleOperation(bool status)
    {
        base.ToggleOperation(status);

        if (!isAutomated)
        {
            PlayStopAudio(status);
        }
    }

    /// <summary>
    /// Only automated desks start boarding on their own; staffed desks rely on an employee taking
    /// the job task.
    /// </summary>
    protected override void UpdateOperationStatus()
    {
        if (isAutomated)
        {
            AutomatedActivateDeactivateJobTaskObject();
        }
    }

    void AutomatedActivateDeactivateJobTaskObject()
    {
        // Boarding starts only when all of these hold: the flight is in turnaround, deboarding is
        // done, boarding is not closed, the desk is idle or the flight is not yet boarding, the
        // boarding open time has passed (zero or negative minutes left), and no StartBoarding run
        // is pending here.
        if (CurrentFlight != null && CurrentFlight.turnaroundInProgress && CurrentFlight.deboardingCompleted && !CurrentFlight.boardingClosed && (!isOperated || !CurrentFlight.boardingInProgress) && (CurrentFlight.BoardingOpenTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime()).TotalMinutes <= 0 && !boardingInProgress)
        {
            ActivateDeactivateJobTaskObject(null, true);
        }
    }

    /// <summary>
    /// The status flag drives the whole lifecycle: true starts a boarding run and false closes it.
    /// On staffed desks the agent is also added to or removed from the stationed employees. The
    /// return value is always true.
    /// </summary>
    public override bool ActivateDeactivateJobTaskObject(IJobTaskAgent agent, bool status)
    {
        EmployeeModel employeeModel = (agent as EmployeeController)?.EmployeeModel;

        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectDeactivated, ReferenceBytes);

        if (!isAutomated)
        {
            if (status)
            {
                stationedEmployees.Add(employeeModel);
            }
            else if (!status)
            {
                stationedEmployees.Remove(employeeModel);
            }
        }

        if (status)
        {
            StartCoroutine(StartBoarding());
        }
        else if (!status && isOperated)
        {
            // Deactivation only has effect while boarding is open: it empties the queue, marks the
            // desk idle and closes boarding on the flight, so a second false call does nothing.
            currentlyBoardingPassengersRefIDs.Clear();
            isOperated = false;

            if (CurrentFlight != null)
            {
                CurrentFlight.IsBoarding = false;
                CurrentFlight.boardingClosed = true;
            }

            ResetCurrentQueuerCount();
        }

        return true;
    }

    /// <summary>
    /// The stand and flight are captured at the start; each waiting loop compares them with the
    /// live CurrentFlight and force-closes if the stand has moved on to another flight.
    /// </summary>
    IEnumerator StartBoarding()
    {
        boardingInProgress = true;

        StandModel standModel = ConnectedStand;
        CommercialFlightModel currentFlight = CurrentFlight;
        // A flight whose aircraft has an unknown issue never boards; boarding is closed and
        // completed at once.
        if (currentFlight == null || (CurrentFlight.Aircraft != null && CurrentFlight.Aircraft.HasUnknownIssue))
        {
            CloseBoarding(true);
            yield break;
        }

        CurrentFlight.boardingInProgress = true;

        //Wait until checkin is closed or boarding open time is reached
        if (!currentFlight.checkinClosed)
        {
            while (true)
            {
                if (CurrentFlight != currentFlight)
                {
                    CloseBoarding(true);
                    yield break;
                }

                // The check-in wait ends as soon as check-in closes or the current time passes the
                // boarding open time, polling every two seconds.
                if (currentFlight.checkinClosed || Singleton<TimeController>.Instance.GetCurrentContinuousTime() > CurrentFlight.BoardingOpenTime)
                {
                    break;
                }

                yield return Utils.twoSecondWait;
            }
        }

        //Wait until aircraft is cleaned
        if (currentFlight.cabinCleaningServiceRequested && !currentFlight.cabinCleaningServiceCompleted)
        {
            // A world notification is raised only if cleaning was requested but has not started
            // yet; it is removed once cleaning completes.
            if (!currentFlight.cabinCleaningServiceInProgress)
            {//Spawn aircraft dirty notification
                Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNotCleaned, standModel.FloorPosition, true, currentFlight.ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("StandModel.cs.key.1337", new string[] { CurrentFlight.departureFlightNbr }), standModel);
            }

            while (true)
            {
                if (CurrentFlight != currentFlight)
                {
                    CloseBoarding(true);
                    yield break;
                }

                if (currentFlight.cabinCleaningServiceCompleted)
                {
                    break;
                }

                yield return Utils.twoSecondWait;
            }

            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNotCleaned, currentFlight.ReferenceBytes);
        }

        CurrentFlight.boardingStarted = true;

        bool elevatedAccessConnectionComplete = false;
        bool busConnectionComplete = false;
        //Wait until stand elevated access extension/retractions complete & remote access conditions complete
        while (true)
        {
            // Both flags start true on each pass, so stands with a jetway and non-remote stands
            // pass their check by default.
            elevatedAccessConnectionComplete = true;
            busConnectionComplete = true;

            if (CurrentFlight == null)
            {
                CloseBoarding(true);
                yield break;
            }

            if (!standModel.hasJetway)
            {
                // Access is ready when the aircraft's need for elevated access matches whether a
                // stair truck is parked: an aircraft that needs it must have a primary or
                // secondary truck parked, and one that does not need it must have neither.
                elevatedAccessConnectionComplete = standModel.currentAircraftHasElevatedAccess == (standModel.CurrentPrimaryStairTruckIsParked || standModel.CurrentSecondaryStairTruckIsParked);
            }

            if (standModel.isRemote)
            {
                // On a remote stand whose remote boarding has already finished, the run ends
                // without forcing completion; CloseBoarding still completes it because
                // remoteBoardingCompleted is set.
                if (CurrentFlight.remoteBoardingCompleted)
                {
                    CloseBoarding();
                    yield break;
                }

                // The bus counts only if the stop reports a shuttle bus available for this flight
                // and the occupying vehicle's current job task is tied to this flight's reference
                // ID.
                if (ConnectedAirsideShuttleBusStop != null && ConnectedAirsideShuttleBusStop.IsVehicleAvailable(Enums.VehicleType.AirsideShuttleBus, CurrentFlight.referenceID))
                {
                    AirsideShuttleBusController bus = ConnectedAirsideShuttleBusStop.GetOccupyingVehicle() as AirsideShuttleBusController;
                    if (bus == null)
                    {
                        busConnectionComplete = false;
                    }
                    else
                    {
                        JobTaskModelVehicle busJobTask = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelVehicle>(bus.ServiceVehicleModel.currentJobTaskReferenceID);
                        busConnectionComplete = CurrentFlight.referenceID.Equals(busJobTask.businessObjectReferenceID);
                    }
                }
                else
                {//Remote stand does not have bus stop connected or bus is not available
                    busConnectionComplete = false;
                }
            }

            if (elevatedAccessConnectionComplete && busConnectionComplete)
            {
                break;
            }

            yield return Utils.oneSecondWait;
        }

        //Start boarding process
        OpenBoarding();
    }

    /// <summary>
    /// Marks the desk as operated, closes check-in and resets the flight's boarding flags before
    /// the queue is emptied.
    /// </summary>
    public void OpenBoarding()
    {
        isOperated = true;
        if (CurrentFlight != null)
        {
            CurrentFlight.isCheckingIn = false;
            CurrentFlight.checkinClosed = true;
        }

        CurrentFlight.IsBoarding = true;
        CurrentFlight.boardingCompleted = false;
        CurrentFlight.boardingClosed = false;

        currentlyBoardingPassengersRefIDs.Clear();

        //Start synced departing passenger boarding process
        if (!ConnectedStand.isRemote)
        {
            ConnectedStand.StartBoardingProcess();
        }
        //Start analyzing if boarding complete
        StartCoroutine(AnalyzeBoardingCompletion());

        boardingCallAudio.Play();
    }

    IEnumerator AnalyzeBoardingCompletion()
    {
        // Waits until loading has finished, since SetObjectFromSerializer can start this coroutine
        // while a save is still loading.
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }

        canCountLastBoarding = !ConnectedStand.isRemote;
        // Counting starts at once if passengers had already boarded, which covers a restart after
        // loading; otherwise RequestBoarding turns it on at the first boarding.
        isAllowedToCountLastBoarding = canCountLastBoarding && CurrentFlight.NbrOfBoardedDepartingPassengers > 0;
        secondsSinceLastBoardingCounter = 0;

        CommercialFlightModel currentFlight;
        while (true)
        {
            currentFlight = CurrentFlight;
            if (currentFlight == null)
            {
                CloseBoarding();
                yield break;
            }

            //Verify if boarding complete or timeout
            if (secondsSinceLastBoardingCounter >= 60 || (secondsSinceLastBoardingCounter % 10 == 0 && !currentFlight.PassengerEligibleForBoardingExistInWorld(-1)) || IsPassengerBoardingComplete(currentFlight))
            {
                CloseBoarding();
                yield break;
            }

            //Verify boarding time
            VerifyBoardingTime(CurrentFlight.departureTimeDT - Singleton<TimeController>.Instance.GetCurrentContinuousTime());

            if (isAllowedToCountLastBoarding)
            {
                secondsSinceLastBoardingCounter++;
            }

            yield return Utils.RandomMediumWaitForSeconds;
        }
    }

    /// <summary>
    /// Checks run in order. A finished flight, closed boarding or completed turnaround ends
    /// boarding at once. Queued passengers or passengers still boarding at a non-remote stand keep
    /// it open. After that it stays open until 45 minutes before departure; for a 10:00 departure,
    /// 09:10 is at or before 09:15, so the result is false. Past that point it closes when no
    /// departing passenger is left in security, or when the boarded count has reached the
    /// checked-in count.
    /// </summary>
    bool IsPassengerBoardingComplete(CommercialFlightModel currentFlight)
    {
        if (currentFlight.isCompleted || currentFlight.boardingClosed || currentFlight.TurnaroundServiceComplete)
        {
            return true;
        }
        if (GetCurrentQueuerCount() > 0)
        {
            return false;
        }
        if (!currentFlight.Stand.isRemote && currentFlight.Stand.GetCurrentBoarders() > 0)
        {
            return false;
        }
        if (Singleton<TimeController>.Instance.GetCurrentContinuousTime() <= currentFlight.departureTimeDT.AddMinutes(-45))
        {
            return false;
        }
        if (!currentFlight.DepartingPassengersInSecurityExistInWorld(Position, false, false))
        {
            return true;
        }
        if (currentFlight.NbrOfBoardedDepartingPassengers >= currentFlight.NbrOfCheckedInPassengers)
        {
            return true;
        }

        return false;
    }


    //Add more time if this is boarding to close
    void VerifyBoardingTime(System.TimeSpan timeUntilDeparture)
    {
        // Called on every poll: while anyone is queued within 5 minutes of departure, each call
        // adds 5 minutes to the boarding duration and to each stationed employee's job task. For
        // example, 3 minutes before departure with 2 queuers, one poll adds 5 minutes to all of
        // them.
        if (GetCurrentQueuerCount() > 0 && timeUntilDeparture.TotalMinutes <= 5)
        {
            CurrentFlight.AddToBoardingDuration(new System.TimeSpan(0, 5, 0));

            //Add more time to employees
            for (int i = 0; i < stationedEmployees.Count; i++)
            {
                JobTaskModelEmployee currentJobTask = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelEmployee>(stationedEmployees[i].currentJobTaskReferenceID);
                if (currentJobTask != null)
                {
                    currentJobTask.completionTime = currentJobTask.completionTime.AddMinutes(5);
                }
            }
        }
    }

    /// <summary>
    /// The flight's CompleteBoarding runs only when forced or once remote boarding is done. Staffed
    /// desks then complete each stationed employee's job task, and automated desks go through the
    /// deactivation path. Clearing boardingInProgress last lets the automated check start a new
    /// run.
    /// </summary>
    public void CloseBoarding(bool forceCloseBoadring = false)
    {
        if (CurrentFlight != null)
        {
            if (forceCloseBoadring || CurrentFlight.remoteBoardingCompleted)
            {
                CurrentFlight.CompleteBoarding();
            }
        }

        if (!isAutomated)
        {
            for (int i = 0; i < stationedEmployees.Count; i++)
            {
                JobTaskModelEmployee currentJobTask = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelEmployee>(stationedEmployees[i].currentJobTaskReferenceID);
                if (currentJobTask != null)
                {
                    Singleton<JobTaskController>.Instance.CompleteJobTask(currentJobTask);
                }
            }
        }
        else
        {
            ActivateDeactivateJobTaskObject(null, false);
        }

        boardingInProgress = false;
    }

    public void AddPassengerToBoardingQueue(string passengerReferenceID)
    {
        currentlyBoardingPassengersRefIDs.Add(passengerReferenceID);
    }

    /// <summary>
    /// Passing true prunes stale entries first, so the count reflects only passengers still walking
    /// here to board.
    /// </summary>
    public int GetCurrentNbrOfBoardingQueuers(bool validateBoardingList)
    {
        if (validateBoardingList)
        {
            ValidateBoardingList();
        }
        return currentlyBoardingPassengersRefIDs.Count;
    }

    void ValidateBoardingList()
    {
        for (int i = 0; i < currentlyBoardingPassengersRefIDs.Count; i++)
        {
            PassengerController passengerController = Singleton<AirportController>.Instance.GetPersonByReferenceID<PassengerController>(currentlyBoardingPassengersRefIDs[i]);
            if (passengerController != null)
            {
                // An entry is stale if its passenger is paused, is no longer boarding an aircraft,
                // or is heading to another object.
                if (passengerController.PassengerModel.isPaused || passengerController.PassengerModel.currentActivity != Enums.PassengerActivity.BoardingAircraft || !passengerController.PassengerModel.currentInteractionItemReferenceID.Equals(ReferenceID))
                {
                    referenceIDsToRemove.Add(currentlyBoardingPassengersRefIDs[i]);
                }
            }
            else
            {
                referenceIDsToRemove.Add(currentlyBoardingPassengersRefIDs[i]);
            }
        }

        for (int i = 0; i < referenceIDsToRemove.Count; i++)
        {
            currentlyBoardingPassengersRefIDs.Remove(referenceIDsToRemove[i]);
        }
        referenceIDsToRemove.Clear();
    }

    /// <summary>
    /// Called when a passenger reaches the desk: updates the flight's boarded count, fees and
    /// departed total, then removes the passenger from the queue and from the world.
    /// </summary>
    public void RequestBoarding(PassengerController passenger)
    {
        if (CurrentFlight != null)
        {
            CurrentFlight.NbrOfBoardedDepartingPassengers++;
        }
        // The second argument is true when the whole-second part of game time is a multiple of 5,
        // for example at 10.7 s but not at 11.2 s.
        Singleton<EconomyController>.Instance.CollectPassengerHandlingFee(passenger, ((int)Time.time % 5) == 0);
        Singleton<AirportController>.Instance.AddPassengerDeparted(1);//Add to total passengers departed each time a passenger departs
        passenger.PassengerModel.isOnAircraft = true;
        currentlyBoardingPassengersRefIDs.Remove(passenger.ReferenceID);
        passenger.RemovePersonFromWorld();

        // Each boarding restarts the inactivity count, and the first boarding at a non-remote
        // stand turns counting on.
        secondsSinceLastBoardingCounter = 0;
        if (canCountLastBoarding && !isAllowedToCountLastBoarding)
        {
            isAllowedToCountLastBoarding = true;
        }
    }

    #endregion

    #region Boarding Desk Stuff

    public void InvokeBoardingDeskEffects()
    {
        boardingBeepAudio.Play();
    }

    #endregion

    #region Mouse Functionality

    public override void Interact(bool useObject = true, string animatorStateName = "", Enums.AudioClip audioClip = Enums.AudioClip.None, float interactionMultiplier = 0, bool affectCondition = true)
    {
        if (isAutomated)
        {
            // Automated desks open door 0 each time the desk is used.
            RequestAnimation(0);
        }
        InvokeBoardingDeskEffects();
        base.Interact();
    }

    #endregion

    #region Object Connection

    public bool IsConnected(Enums.ConnectableObjectType connectableObjectType)
    {
        switch (connectableObjectType)
        {
            case Enums.ConnectableObjectType.AircraftStand:
                return ConnectedStand != null;
            case Enums.ConnectableObjectType.AirsideShuttleBusStop:
                return ConnectedAirsideShuttleBusStop != null;
            default: break;
        }

        return false;
    }

    public bool ConnectionExists(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
    {
        switch (connectableObjectType)
        {
            case Enums.ConnectableObjectType.AircraftStand:
                // Compares against the stored ID directly, so this also matches an ID that no
                // longer resolves to an object.
                return assignedStandReferenceID.Equals(connectedObjectReferenceID);
            case Enums.ConnectableObjectType.AirsideShuttleBusStop:
                return assignedAirsideShuttleBusStopReferenceID.Equals(connectedObjectReferenceID);
            default: break;
        }

        return false;
    }

    /// <summary>
    /// No connection type allows more than one link, so this always returns false.
    /// </summary>
    public bool MultipleConnectionsPossible(Enums.ConnectableObjectType connectableObjectType)
    {
        switch (connectableObjectType)
        {
            default: break;
        }

        return false;
    }

    public void ConnectObject(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
    {
        switch (connectableObjectType)
        {
            // Any existing stand link is removed first so the old stand drops this desk from its
            // list. An ID that does not resolve to a stand leaves the desk unlinked with an empty
            // ID.
            case Enums.ConnectableObjectType.AircraftStand:
                if (ConnectedStand != null)
                {
                    ClearConnectedObjectConnection(ConnectedStand.ReferenceID);
                }
                assignedStandReferenceID = connectedObjectReferenceID;
                if (ConnectedStand != null)
                {
                    ConnectedStand.boardingDeskReferenceIDs.Add(ReferenceID);
                    ConnectedStand.UpdateRemoteStatus();
                    ConnectedStand.PlaceGateDoor();
                }
                else
                {
                    assignedStandReferenceID = "";
                }
                break;
            case Enums.ConnectableObjectType.AirsideShuttleBusStop:
                if (ConnectedAirsideShuttleBusStop != null)
                {
                    ClearConnectedObjectConnection(ConnectedAirsideShuttleBusStop.ReferenceID);
                }
                // The desk registers with the stop, the stand's remote status is refreshed, and
                // the stop takes on the desk's zone type.
                assignedAirsideShuttleBusStopReferenceID = connectedObjectReferenceID;
                ConnectedAirsideShuttleBusStop.connectedBoardingDeskReferenceIDs.Add(ReferenceID);
                ConnectedStand?.UpdateRemoteStatus();
                ConnectedAirsideShuttleBusStop?.SetSpecificZoneType(currentSpecificZoneType);
                break;
            default: break;
        }
    }

    public List<ConnectedObjectDataPackage> GetConnectedObjects()
    {
        // Both entries are always returned, with an empty ID where no link exists.
        return new List<ConnectedObjectDataPackage>() { new ConnectedObjectDataPackage(Enums.ConnectableObjectType.AircraftStand, assignedStandReferenceID), new ConnectedObjectDataPackage(Enums.ConnectableObjectType.AirsideShuttleBusStop, assignedAirsideShuttleBusStopReferenceID) };
    }

    public void ClearConnectedObjectConnection(string connectedObjectReferenceIDToRemove)
    {
        // The stand is unlinked before its ID is cleared, because ConnectedStand resolves through
        // that ID and would be null afterwards.
        if (assignedStandReferenceID.Equals(connectedObjectReferenceIDToRemove))
        {
            ConnectedStand?.boardingDeskReferenceIDs.Remove(ReferenceID);
            ConnectedStand?.UpdateRemoteStatus(ReferenceID);
            assignedStandReferenceID = "";
        }
        else if (assignedAirsideShuttleBusStopReferenceID.Equals(connectedObjectReferenceIDToRemove))
        {
            ConnectedAirsideShuttleBusStop?.connectedBoardingDeskReferenceIDs.Remove(ReferenceID);
            ConnectedAirsideShuttleBusStop?.SetSpecificZoneType(Enums.SpecificZoneType.None);
            assignedAirsideShuttleBusStopReferenceID = "";
            ConnectedStand?.UpdateRemoteStatus(ReferenceID);
        }
    }

    #endregion

    #region Multiple Selection Handling

    /// <summary>
    /// Highlights the departing passengers of the flight at the stand, or of the next flight if
    /// none is present, and turns off highlighter self-deletion while they are shown.
    /// </summary>
    public override void HighlightInteractors()
    {
        base.HighlightInteractors();

        if (CurrentFlight != null)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters(Singleton<AirportController>.Instance.GetPersonSelectionHighlighterDatas<PassengerController>(CurrentFlight.departurePassengersReferenceList), Enums.InteractableObjectType.Passenger, this);
            Singleton<MultipleSelectionHighlightContoller>.Instance.SetAgentSelfDeletionStatus(false);
        }
        else if (NextFlight != null)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters(Singleton<AirportController>.Instance.GetPersonSelectionHighlighterDatas<PassengerController>(NextFlight.departurePassengersReferenceList), Enums.InteractableObjectType.Passenger, this);
            Singleton<MultipleSelectionHighlightContoller>.Instance.SetAgentSelfDeletionStatus(false);
        }
    }

    public override void UnhighlightInteractors()
    {
        base.UnhighlightInteractors();

        if (CurrentFlight != null)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(CurrentFlight.departurePassengersReferenceList);
        }
        else if (NextFlight != null)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(NextFlight.departurePassengersReferenceList);
        }

        // Self-deletion is switched back on even when no flight was highlighted.
        Singleton<MultipleSelectionHighlightContoller>.Instance.SetAgentSelfDeletionStatus(true);
    }

    public bool IsMultiCompatible(IMultiSelectable other)
    {
        return other is BoardingDeskController;
    }

    public void HighlightSelected(bool status)
    {
        overlay.TogglePlacementOverlay(status);
    }

    #endregion

    #region Miscellaneous

    /// <summary>
    /// Relocation is refused while the desk is active or still linked to a stand or bus stop, each
    /// with its own localized reason.
    /// </summary>
    public override bool CanBeRelocated(out string reason)
    {
        if (isActivated)
        {
            reason = LocalizationManager.GetLocalizedValue("RunwayModel.cs.key.3");
            return false;
        }
        else if (IsConnected(Enums.ConnectableObjectType.AircraftStand) || IsConnected(Enums.ConnectableObjectType.AirsideShuttleBusStop))
        {
            reason = LocalizationManager.GetLocalizedValue("BoardingDeskController.cs.key.0");
            return false;
        }

        reason = "";
        return true;
    }

    /// <summary>
    /// Always allowed if the stand is inactive. For an active stand, another desk must remain
    /// linked and this desk must be idle with no staff. Without a stand the result is false.
    /// </summary>
    public bool CanDisconnectFromStand()
    {
        if (ConnectedStand != null && !ConnectedStand.isActivated)
        {
            return true;
        }
        else
        {
            return ConnectedStand != null && ConnectedStand.boardingDeskReferenceIDs.Count > 1 && !isOperated && stationedEmployees.Count == 0;
        }
    }

    /// <summary>
    /// Picks the stand whose boarding door is closest, starting from a search radius of 50, but
    /// returns it only within 10. For example, doors at 8 and 30 give the one at 8, while a nearest
    /// door at 12 gives null. On equal distances the later stand in the array wins.
    /// </summary>
    public StandModel GetNearestBoardingPoint(Vector2 refPosition)
    {
        PlaceableStructure[] allStands = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AircraftStand);
        float nearestDist = 50;
        StandModel nearestStand = null;
        for (int i = 0; i < allStands.Length; i++)
        {
            StandModel standModel = allStands[i] as StandModel;
            float distance = Utils.GetDistance(standModel.BoardingDoorPosition, refPosition);
            if (distance <= nearestDist)
            {
                nearestDist = distance;
                nearestStand = standModel;
            }
        }

        return nearestDist <= 10 ? nearestStand : null;
    }

    #endregion

    #region Animation

    /// <summary>
    /// Door indexes past the animator array are ignored.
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
        // A new coroutine starts only if the door is closed and the object is active; requests
        // made while it is open just set doorShouldOpen again.
        if (gameObject.activeInHierarchy && !doorIsOpen[doorIndex])
        {
            StartCoroutine(Animate(doorIndex));
        }
    }

    /// <summary>
    /// The door stays open for one second. A request made during that second runs the loop again
    /// without closing the door; otherwise it closes and waits half a second before the loop checks
    /// again.
    /// </summary>
    protected override IEnumerator Animate(int doorIndex)
    {
        while (doorShouldOpen[doorIndex])
        {
            doorShouldOpen[doorIndex] = false;
            doorIsOpen[doorIndex] = true;
            doorAnimators[doorIndex].SetBool("OpenDoors", true);
            yield return Utils.oneSecondWait;

            if (!doorShouldOpen[doorIndex])
            {
                doorAnimators[doorIndex].SetBool("OpenDoors", false);
                doorIsOpen[doorIndex] = false;
                yield return Utils.halfSecondWait;
            }
        }
    }

    #endregion

    #region Audio

    void PlayStopAudio(bool status)
    {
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

    #region Serializing

    /// <summary>
    /// Restores both links and the boarding queue, and restarts completion tracking if the flight
    /// was boarding when saved; the coroutine itself waits for loading to finish.
    /// </summary>
    public void SetObjectFromSerializer(BoardingDeskSeralizable bds)
    {
        base.SetObjectFromSerializer(bds);
        assignedStandReferenceID = bds.assignedStandRef;
        assignedAirsideShuttleBusStopReferenceID = bds.assignedAirsideShuttleBusStopReferenceID;
        currentlyBoardingPassengersRefIDs = bds.currentlyBoardingPassengersRefIDs;

        if (CurrentFlight != null && CurrentFlight.boardingInProgress)
        {
            StartCoroutine(AnalyzeBoardingCompletion());
        }
    }

    #endregion
}

/// <summary>
/// Save data for a boarding desk: the stand and bus stop IDs and the queued passenger IDs, filled
/// by SetObjectForSerializer and read back by SetObjectFromSerializer.
/// </summary>
[System.Serializable]
public class BoardingDeskSeralizable : DeskItemSerializeable
{
    public string assignedStandRef;
    public string assignedAirsideShuttleBusStopReferenceID;
    public List<string> currentlyBoardingPassengersRefIDs;

    public void SetObjectForSerializer(BoardingDeskController bdc)
    {
        base.SetObjectForSerializer(bdc);
        assignedStandRef = bdc.assignedStandReferenceID;
        assignedAirsideShuttleBusStopReferenceID = bdc.assignedAirsideShuttleBusStopReferenceID;
        currentlyBoardingPassengersRefIDs = bdc.currentlyBoardingPassengersRefIDs;
    }
}
