/*
 * Runs a service car that carries ramp agents between a transit structure and an aircraft stand.
 * Employees join through RequestBoarding, which adds them to
 * vehicleModel.onboardPersonReferenceIDs when their job task shares the car's business object. The
 * boarding coroutines wait on that list's count, and DeboardEmployeesAtStand takes agents off it
 * at the stand. PerformWork parks the car and, by the job task's travel direction, drops agents on
 * arrival jobs or picks them up on departure jobs. Initialize must precede the sprite and color
 * calls, since it creates CombinedVehicleSprite.
 */
using System.Collections;
using UnityEngine;

public class ServiceCarController : ServiceVehicleController, ICombineMaterialSprite {
    #region Models and Sprites
    private ServiceCarModel ServiceCarModel {
        get {
            return GetModel<ServiceCarModel>();
        }
    }

    protected override MaterialOffsetData MaterialOffsetData {
        get {
            // A fixed offset and boundary, combined with serviceTexture1 in both Launch and
            // SetMaterial.
            return new() {
                       offset = new Vector2(0.0067f, 0.1518f)
                     , boundary = new Vector4(0f, 1f, 0.1650f, 1f)
                   };
        }
    }
    public CombinedVehicleSprite CombinedVehicleSprite { get; set; }
    #endregion

    #region Init & Event Functions
    public override void Initialize() {
        if (vehicleModel == null) {
            vehicleModel = new ServiceCarModel();
        }

        // ServiceCarModel.Initialize sets vehicleType itself, so nothing is copied in beforehand.
        ServiceCarModel.Initialize();
        base.Initialize();
        CombinedVehicleSprite = new(spriteTransform.Find("MainSprite"));
    }

    public override void Launch() {
        base.Launch();
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture1, isInside);
        StartCoroutine(ActivityDispatcher(null));
    }

    protected override void SetColor() {
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        base.SetColor();
    }

    protected override void SetMaterial(Material material) {
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture1, isInside);
        base.SetMaterial(material);
    }
    #endregion

    #region State Functions
    public override IEnumerator PerformWork() {
        if (CantProceedWithAction(SetCurrentJobTaskObject, Enums.PlaceableWithAccessSize.S, "SC12")) {
            yield break;
        }

        if (CantProceedWithActionJobTask("SC13")) {
            yield break;
        }

        if (CantProceedWithActionFlight("SC14")) {
            yield break;
        }

        ParkSelf();

        // yield return on StartCoroutine makes PerformWork wait for the nested coroutine to end; a
        // job with neither direction ends with no action.
        if (currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Arrival) {
            yield return StartCoroutine(DeboardEmployeesAtStand());
        } else if (currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Departure) {
            yield return StartCoroutine(BoardEmployeesAtStand());
        } else {
            yield break;
        }
    }

    /// <summary>
    /// Transit-side pickup: after opening the doors it polls once per pass until enough agents have
    /// boarded, the waiting has run out, or the ramp agent service has finished with nobody left
    /// queueing.
    /// </summary>
    public IEnumerator BoardEmployeesAtTransitStructure() {
        if (CantProceedWithActionJobTask("SC28")) {
            yield break;
        }

        if (CantProceedWithAction(SetCurrentJobTaskObject, Enums.PlaceableWithAccessSize.S, "SC29")) {
            yield break;
        }

        if (CantProceedWithActionCommercialFlight("SC31")) {
            yield break;
        }

        if (CommercialFlight.Stand == null) {
            cancellationAction(false, "stand disappeared");
            yield break;
        }

        if (!vehicleModel.doorsOpen) {
            yield return StartCoroutine(OpenDoors());
        }

        vehicleModel.isLoading = true;
        // Capacity is the stand's RequiredRampAgents; for example, 3 means boarding stops once the
        // third agent is on.
        int maxBoardAmount = CommercialFlight.Stand.RequiredRampAgents;
        int secondsWaited = 0;
        bool terminateBoarding = false;
        const int maxWaitTimeSeconds = 60;
        // Game-time deadline: the loop stops once continuous time passes this point, 60 minutes
        // after the start.
        System.DateTime activityCompletionTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime().AddMinutes(maxWaitTimeSeconds);
        System.TimeSpan timeDifference = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();

        while (true) {
            if (CantProceedWithActionJobTask("SC31")) {
                yield break;
            }

            if (CantProceedWithAction(SetCurrentJobTaskObject, Enums.PlaceableWithAccessSize.S, "SC32")) {
                yield break;
            }

            if (CantProceedWithActionFlight("SC33")) {
                yield break;
            }

            // secondsWaited counts passes of about one second. With 1 agent aboard after 60
            // passes, boarding ends; with 0 aboard, the car keeps waiting until the game-time
            // deadline.
            if (vehicleModel.onboardPersonReferenceIDs.Count == maxBoardAmount || currentJobTaskObject == null
                                                                               || (secondsWaited >= maxWaitTimeSeconds && vehicleModel.onboardPersonReferenceIDs.Count > 0)) {
                terminateBoarding = true;
            } else if (CommercialFlight.rampAgentServiceCompleted && currentJobTaskObject != null && ((currentJobTaskObject as TransitStructureController).currentlyQueueingPersonReferenceIDs.Count == 0)) {
                terminateBoarding = true;
            }

            if (terminateBoarding) {
                vehicleModel.isLoading = false;

                if (CantProceedWithAction(SetCurrentJobTaskObject, Enums.PlaceableWithAccessSize.S, "SC31")) {
                    yield break;
                }

                yield return Utils.twoSecondWait;

                if (vehicleModel.doorsOpen) {
                    // The doors close on the alternative entry when the transit structure uses
                    // one.
                    yield return StartCoroutine(CloseDoors(currentTransitStructure != null ? currentTransitStructure.UseAlternativeEntry : false));
                }

                break;
            }

            timeDifference = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();

            // The deadline exit skips the door and isLoading steps above and goes straight to the
            // empty-car check below.
            if (timeDifference.TotalMinutes <= 0) {
                break;
            }

            ++secondsWaited;
            yield return Utils.oneSecondWait;
        }

        // An empty car raises a no-remote-service notification, gives priority to the flight's
        // ServiceRound tasks and cancels with reset.
        if (vehicleModel.onboardPersonReferenceIDs.Count == 0 && currentTransitStructure != null && CommercialFlight != null) {
            Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.AircraftFlightNoRemoteService, currentTransitStructure.FloorPosition
                                                                       , false, CommercialFlight.ReferenceBytes, LocalizationManager.GetLocalizedValue("ServiceCarController.cs.key.0")
                                                                       , Enums.NotificationOnClickAction.None, false, this, false);
            Singleton<JobTaskController>.Instance.PrioritizeAllJobTasksByBusinessObjectAndJobTaskType(CommercialFlight.referenceID, Enums.EmployeeJobTaskType.ServiceRound);
            cancellationAction(true, "no ramp agents showed up");
            yield break;
        }

        // Otherwise the flight's ServiceRound tasks are force-completed for the agents on board.
        Singleton<JobTaskController>.Instance.ForceCompleteEmployeeJobTasksByRelatedBusinessObject(CommercialFlight.referenceID, Enums.EmployeeJobTaskType.ServiceRound, vehicleModel.onboardPersonReferenceIDs);
    }

    public IEnumerator DeboardEmployeesAtStand() {
        if (CantProceedWithActionJobTask("SC32")) {
            yield break;
        }

        if (CantProceedWithAction(SetCurrentJobTaskObject, Enums.PlaceableWithAccessSize.S, "SC33")) {
            yield break;
        }

        if (CantProceedWithActionFlight("SC34")) {
            yield break;
        }

        if (!vehicleModel.doorsOpen) {
            yield return StartCoroutine(OpenDoors());
        }

        // The loop walks this array, so removing IDs from the onboard list does not shift its
        // indices. Null entries are skipped and their IDs stay listed.
        EmployeeController[] employees = Singleton<AirportController>.Instance.GetPersonsByReferenceIDs<EmployeeController>(vehicleModel.onboardPersonReferenceIDs);

        for (int i = 0; i < employees.Length; ++i) {
            if (CantProceedWithActionJobTask("SC35")) {
                yield break;
            }

            if (CantProceedWithAction(SetCurrentJobTaskObject, Enums.PlaceableWithAccessSize.S, "SC36")) {
                yield break;
            }

            if (CantProceedWithActionFlight("SC37")) {
                yield break;
            }

            if (employees[i] != null) {
                // Each agent is placed at a random access door's boarding point on the car's
                // floor, marked as off the vehicle, at the job location and in the secure zone,
                // then resumed.
                Transform deboardingPoint = doorManager.GetBoardingPoint(Enums.VehicleDoorType.RandomAccessDoor);

                employees[i].Position = deboardingPoint.position;
                employees[i].Rotation = deboardingPoint.rotation;
                employees[i].Floor = Floor;
                employees[i].EmployeeModel.isOnTransferringVehicle = false;
                employees[i].EmployeeModel.isAtJobTaskLocation = true;
                employees[i].EmployeeModel.currentGenericZoneType = Enums.GenericZoneType.SecureZone;
                employees[i].Resume();
                vehicleModel.onboardPersonReferenceIDs.Remove(employees[i].ReferenceID);
            }

            // A random short pause follows each entry, null ones included.
            yield return Utils.RandomShortWaitForSeconds;
        }

        yield return Utils.twoSecondWait;
    }

    public IEnumerator BoardEmployeesAtStand() {
        if (CantProceedWithAction(SetCurrentJobTaskObject, Enums.PlaceableWithAccessSize.S, "SC16")) {
            yield break;
        }

        if (CantProceedWithActionFlight("SC16.2", false)) {
            vehicleModel.isLoading = false;
            yield break;
        }

        // There is nothing to pick up when the flight has no uncompleted ServiceRound task.
        if (!Singleton<JobTaskController>.Instance.DoesUncompletedJobTasksByBusinessAndJobTaskTypeExist("", CommercialFlight.referenceID, Enums.EmployeeJobTaskType.ServiceRound)) {
            yield break;
        }

        if (!vehicleModel.doorsOpen) {
            yield return StartCoroutine(OpenDoors());
        }

        vehicleModel.isLoading = true;

        // Capacity is the number of employees working at the job object; with 0, the first pass
        // finds the count equal and ends boarding.
        int maxBoardAmount = Singleton<JobTaskController>.Instance.GetEmployeesWorkingAtJobTaskObjectReferenceID(currentJobTaskObject.ReferenceID).Count;

        bool terminateBoarding = false;

        while (true) {
            // Every early exit in this loop clears isLoading before leaving, so the car is not
            // left marked as loading.
            if (CantProceedWithActionJobTask("SC19")) {
                vehicleModel.isLoading = false;
                yield break;
            }

            if (CantProceedWithAction(SetCurrentJobTaskObject, Enums.PlaceableWithAccessSize.S, "SC19.1")) {
                vehicleModel.isLoading = false;
                yield break;
            }

            if (CantProceedWithActionFlight("SC19.2", false)) {
                vehicleModel.isLoading = false;
                yield break;
            }

            if (vehicleModel.onboardPersonReferenceIDs.Count == maxBoardAmount) {
                Think("Boarding terminated (1)");
                terminateBoarding = true;
            }

            if (!terminateBoarding) {
                // Cargo work holds boarding open: while any requested loading or unloading is
                // unfinished, the flag stays false and the loop waits another second.
                bool cargoRequested = CurrentFlight.cargoUnloadingRequested || CurrentFlight.cargoLoadingRequested;

                if (cargoRequested) {
                    terminateBoarding = true;

                    if ((CurrentFlight.cargoUnloadingRequested && !CurrentFlight.cargoUnloadingFromAircraftCompleted)
                      || (CurrentFlight.cargoLoadingRequested && !CurrentFlight.cargoLoadingToAircraftCompleted)) {
                        terminateBoarding = false;
                    }
                }

                // Reached when all requested cargo is done or none was requested; the flag is
                // reset, and only a finished ramp agent service can end boarding here.
                if (terminateBoarding || !cargoRequested) {
                    terminateBoarding = false;

                    if (CurrentFlight.rampAgentServiceCompleted) {
                        // Example: with 2 of 3 agents aboard, the counter passes 30 on the 31st
                        // check, about 30 seconds later, and boarding ends short; a full car ends
                        // it sooner. This inner wait runs without the job, object and flight
                        // checks.
                        int maxSecondsAllowedToWait = 30;
                        int secondCounter = 0;

                        while (true) {
                            if (vehicleModel.onboardPersonReferenceIDs.Count == maxBoardAmount) {
                                Think("Boarding terminated (2)");
                                terminateBoarding = true;
                                break;
                            }

                            if (++secondCounter > maxSecondsAllowedToWait) {
                                Think("Boarding terminated (3)");
                                terminateBoarding = true;
                                break;
                            }

                            yield return Utils.oneSecondWait;
                        }
                    }
                }
            }

            if (terminateBoarding) {
                yield return Utils.oneSecondWait;

                if (vehicleModel.doorsOpen) {
                    // The doors close before isLoading is cleared, on the alternative entry when
                    // the transit structure has one.
                    yield return StartCoroutine(CloseDoors(currentTransitStructure != null ? currentTransitStructure.UseAlternativeEntry : false));
                }

                vehicleModel.isLoading = false;
                yield break;
            }

            yield return Utils.oneSecondWait;
        }
    }

    public void RequestBoarding(EmployeeController employee) {
        bool isValidJobTask = false;
        // Refreshes currentJobTask first; with no current task the employee is neither boarded nor
        // re-verified.
        SetCurrentJobTask();

        if (currentJobTask != null) {
            JobTaskModelEmployee jobTaskModel = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelEmployee>(employee.EmployeeModel.currentJobTaskReferenceID);

            if (jobTaskModel != null) {
                // Valid only when the employee's job task and the car's task point to the same
                // business object.
                isValidJobTask = currentJobTask.businessObjectReferenceID.Equals(jobTaskModel.businessObjectReferenceID);

                if (isValidJobTask) {
                    vehicleModel.onboardPersonReferenceIDs.Add(employee.ReferenceID);

                    // Both branches pause the employee and set isOnTransferringVehicle; only the
                    // order differs.
                    if (!employee.EmployeeModel.isAtJobTaskLocation) {
                        employee.EmployeeModel.isOnTransferringVehicle = true;
                        employee.Pause(false, true);
                    } else {
                        employee.Pause(false, true);
                        employee.EmployeeModel.isOnTransferringVehicle = true;
                    }
                }
            }

            if (!isValidJobTask) {
                // Rejected employees, including those whose job task model was not found, re-check
                // their position.
                employee.VerifyCurrentPosition();
            }
        }
    }
    #endregion
}
