/*
 * Runs a shuttle bus that carries passengers between an aircraft stand and a transit structure.
 * PerformWork parks the bus and picks a stand routine by the job task's travel direction:
 * BoardPassengersAtStand for arrivals and DeboardPassengersAtStand for departures.
 * BoardPassengersAtTransitStructure fills the bus while RequestBoarding registers each passenger.
 * RequestBoarding adds the passenger to vehicleModel.onboardPersonReferenceIDs, raises the
 * flight's remote counters and resets the idle counter that the transit loop reads. At the end of
 * a routine, the flight's regular and remote passenger counters are compared to decide whether the
 * flight's remote boarding or deboarding vehicle tasks can be force-completed.
 */
using System;
using System.Collections;
using UnityEngine;

public class AirsideShuttleBusController : ServiceVehicleController, ICombineMaterialSprite
{
    /// <summary>
    /// Typed view of vehicleModel; it is only valid once Initialize has stored an
    /// AirsideShuttleBusModel there.
    /// </summary>
    private AirsideShuttleBusModel AirsideShuttleBusModel => GetModel<AirsideShuttleBusModel>();
    public override float ImageSize => 40f;
    /// <summary>
    /// Adds the small, medium and large aircraft stand sizes to the base list, so the bus can serve
    /// any stand size.
    /// </summary>
    public override Tuple<Enums.StructureType, Enums.ThreeStepScale>[] ConnectableStructureTypes => Utils.Concat(new Tuple<Enums.StructureType, Enums.ThreeStepScale>[]
    {
        new Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.AircraftStand, Enums.ThreeStepScale.Small),
        new Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.AircraftStand, Enums.ThreeStepScale.Medium),
        new Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.AircraftStand, Enums.ThreeStepScale.Large)
    }, base.ConnectableStructureTypes);
    public override string HauledGoodsTypeString => "PAX";
    /// <summary>
    /// A new instance is built on each read; Launch and SetMaterial pass it to the combined sprite.
    /// </summary>
    protected override MaterialOffsetData MaterialOffsetData => new MaterialOffsetData
    {
        offset = new Vector2(0.0024f, -0.2057f),
        boundary = new Vector4(0f, 1f, 0.593f, 1f)
    };
    public CombinedVehicleSprite CombinedVehicleSprite { get; set; }

    #region INITIALIZE, LAUNCH
    public override void Initialize()
    {
        // A model that already exists, such as one restored from a save, is kept; a new one is
        // created only when none is present.
        if (vehicleModel == null) vehicleModel = new AirsideShuttleBusModel();
        AirsideShuttleBusModel.Initialize();
        base.Initialize();
        // Must run before Launch, SetColor or SetMaterial, since all three dereference
        // CombinedVehicleSprite.
        CombinedVehicleSprite = new CombinedVehicleSprite(spriteTransform.Find("MainSprite"));
    }

    public override void Launch()
    {
        base.Launch();
        // Colour and combined sprite are applied before ActivityDispatcher starts, so the bus is
        // drawn correctly before it begins work.
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData,
            SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture1,
            isInside);
        StartCoroutine(ActivityDispatcher());
    }

    protected override void SetColor()
    {
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);

        base.SetColor();
    }

    protected override void SetMaterial(Material material)
    {
        // Rebuilds the combined sprite from the service texture, independent of the material
        // argument, before the base applies that material.
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture1, isInside);
        base.SetMaterial(material);
    }
    #endregion
    #region PERFORM WORK
    public override IEnumerator PerformWork()
    {
        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "ASB1"))
            yield break;
        if (CantProceedWithActionJobTask("ASB2"))
            yield break;
        if (CantProceedWithActionFlight("ASB3", false, false))
            yield break;

        ParkSelf();

        // An arrival task loads arriving passengers at the stand, and a departure task unloads
        // departing passengers there; any other direction ends without work.
        if (currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Arrival)
            yield return StartCoroutine(BoardPassengersAtStand());
        else if (currentJobTask.flightJobTaskDirection == Enums.TravelDirection.Departure)
            yield return StartCoroutine(DeboardPassengersAtStand());
        else
            yield break;
    }

    public IEnumerator BoardPassengersAtStand()
    {
        if (CantProceedWithActionJobTask("ASB11"))
            yield break;
        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "ASB12"))
            yield break;
        if (CantProceedWithActionFlight("ASB1013", false, false))
            yield break;

        if (!(currentJobTaskObject is StandModel))
        {
            // A transit structure here means the task sequence is out of step, so the progression
            // is flipped before cancelling; any other object only cancels.
            if (currentJobTaskObject is TransitStructureController)
                FlipJobTaskProgression();

            cancellationAction(true, "job task object mismatch (was not stand) (ASB1337)");
            yield break;
        }

        // Caps the load at half the arriving passengers plus 10 for large aircraft; for example,
        // 300 arriving gives 160. Other aircraft allow every arriving passenger.
        int maxBoardingAmount = CommercialFlight.Aircraft.am.weightClass == Enums.ThreeStepScale.Large
            ? (int)(CommercialFlight.currentTotalNbrOfArrivingPassengers / 2f) + 10
            : CommercialFlight.currentTotalNbrOfArrivingPassengers;

        // Concorde overrides the cap to all arriving passengers plus 10; for example, 100 arriving
        // gives 110.
        if (CommercialFlight.Aircraft.isConcorde)
            maxBoardingAmount = CommercialFlight.currentTotalNbrOfArrivingPassengers + 10;

        vehicleModel.isLoading = true;
        if (!vehicleModel.doorsOpen)
        {
            // The argument is true only when a transit structure exists and uses its alternative
            // entry; the same expression is used for every door call below.
            yield return StartCoroutine(OpenDoors((currentTransitStructure != null && currentTransitStructure.UseAlternativeEntry)));
        }

        bool terminateBoarding = false;
        int paxBoardingValidationCounter = 0;
        // Each pass repeats the guard checks and clears isLoading on any early exit, then waits
        // one second unless boarding ends.
        while (true)
        {
            if (CantProceedWithActionJobTask("ASB14"))
            {
                vehicleModel.isLoading = false;
                yield break;
            }
            if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "ASB15"))
            {
                vehicleModel.isLoading = false;
                yield break;
            }
            if (CantProceedWithActionFlight("ASB16", false, false))
            {
                vehicleModel.isLoading = false;
                yield break;
            }

            // From the 30th pass on, an empty bus closes its doors and cancels with "no pax
            // boarded"; once someone is onboard, this check has no effect.
            if (++paxBoardingValidationCounter >= 30)
            {
                if (vehicleModel.onboardPersonReferenceIDs.Count == 0)
                {
                    vehicleModel.isLoading = false;
                    if (vehicleModel.doorsOpen)
                    {
                        yield return StartCoroutine(CloseDoors((currentTransitStructure != null && currentTransitStructure.UseAlternativeEntry)));
                    }
                    cancellationAction(true, "no pax boarded");
                    break;
                }
            }

            // Boarding ends when regular or remote deboarding is complete, or when the bus reaches
            // maxBoardingAmount.
            if (CommercialFlight.deboardingCompleted
                || vehicleModel.onboardPersonReferenceIDs.Count >= maxBoardingAmount
                || CommercialFlight.remoteDeboardingCompleted)
                terminateBoarding = true;

            if (terminateBoarding)
            {
                vehicleModel.isLoading = false;

                // After a five-second grace period the guard runs again before the doors close two
                // seconds later.
                yield return Utils.fiveSecondWait;
                if (CantProceedWithAction(SetCurrentJobTaskObject, 0, "ASB10.7"))
                    yield break;

                yield return Utils.twoSecondWait;
                if (vehicleModel.doorsOpen)
                {
                    yield return StartCoroutine(CloseDoors((currentTransitStructure != null && currentTransitStructure.UseAlternativeEntry)));
                }
                break;
            }
            else
                yield return Utils.oneSecondWait;
        }

        if (currentJobTask != null && CommercialFlight != null)
        {
            // The counters are equal when every deboarded arriving passenger left by remote
            // deboarding; in that case, the flight's RemoteDeboardAircraft tasks are
            // force-completed, with the current task's ID passed along.
            if (CommercialFlight.nbrOfDeboardedArrivingPassengers == CommercialFlight.nbrOfRemoteDeboardedArrivingPassengers)
            {
                Singleton<JobTaskController>.Instance.ForceCompleteVehicleJobTasksByRelatedBusinessObject(CommercialFlight.referenceID,
                    Enums.VehicleJobTaskType.RemoteDeboardAircraft, currentJobTask.referenceID);
            }
                
        }
    }

    /// <summary>
    /// Shared between BoardPassengersAtTransitStructure, which resets them and counts idle seconds,
    /// and RequestBoarding, which resets the count on each boarding.
    /// </summary>
    int secondsSinceLastBoardingCounter;
    bool isAllowedToCountLastBoarding;

    public IEnumerator BoardPassengersAtTransitStructure()
    {
        // The idle count only runs once somebody is onboard, so an empty bus is not ended by the
        // 60-second idle rule.
        isAllowedToCountLastBoarding = vehicleModel.onboardPersonReferenceIDs.Count > 0;
        secondsSinceLastBoardingCounter = 0;

        if (CantProceedWithActionJobTask("ASB10.1"))
            yield break;
        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "ASB10.2"))
            yield break;
        if (CantProceedWithActionFlight("ASB10.3", false, false))
            yield break;

        if (!(currentJobTaskObject is TransitStructureController))
        {
            if (currentJobTaskObject is StandModel)
                FlipJobTaskProgression();

            cancellationAction(true, "job task object mismatch (wast not transit structure) (ASB1122)");
            yield break;
        }

        if (!vehicleModel.doorsOpen)
        {
            yield return StartCoroutine(OpenDoors((currentTransitStructure != null && currentTransitStructure.UseAlternativeEntry)));
        }

        vehicleModel.isLoading = true;
        TransitStructureController transitStructure = currentJobTaskObject as TransitStructureController;
        // refNbrQueuersCount cycles from 1 to 10: pass 5 runs a plain check, and pass 10 runs a
        // cross-checked one and resets the count to 0.
        int maxRefNbrQueuersCount = 10;
        int refNbrQueuersCount = 0;
        BoardingDeskController boardingDesk = transitStructure.GetConnectedBoardingDesk();
        // Zone 0 is used when no boarding desk is connected.
        int secureAreaNbr = boardingDesk != null ? boardingDesk.ZoneAreaNumber : 0;
        bool terminateBoarding = false;
        while (true)
        {
            if (CantProceedWithActionJobTask("ASB10.4"))
                yield break;
            if (CantProceedWithAction(SetCurrentJobTaskObject, 0, "ASB10.5"))
                yield break;
            if (CantProceedWithActionFlight("ASB10.6", false, false))
                yield break;

            refNbrQueuersCount++;

            // A dismissed, cancelled or completed flight ends boarding at once; otherwise, while
            // boarding is open or closed, each pass adds one idle second.
            if (CommercialFlight.isDismissed || CommercialFlight.isCanceled || CommercialFlight.isCompleted)
                terminateBoarding = true;
            else if (CommercialFlight.IsBoarding || CommercialFlight.boardingClosed)
            {
                if (isAllowedToCountLastBoarding)
                    secondsSinceLastBoardingCounter++;
            }

            if (refNbrQueuersCount == maxRefNbrQueuersCount / 2 || refNbrQueuersCount >= maxRefNbrQueuersCount)
            {
                bool shouldXCheck = refNbrQueuersCount >= maxRefNbrQueuersCount;
                if (transitStructure.GetNbrOfBoardingDeskQueuers(shouldXCheck) == 0
                    && transitStructure.GetCurrentNbrOfBoarders(shouldXCheck, false) == 0)
                {
                    // With no queuers and no boarders, boarding ends after 60 idle passes, or on
                    // pass 10 when the flight has no eligible passenger left in the desk's zone.
                    // For example, if idle seconds reach 60 on pass 7, termination waits for the
                    // check on pass 10.
                    if (secondsSinceLastBoardingCounter >= 60 || (shouldXCheck && !CommercialFlight.PassengerEligibleForBoardingExistInWorld(shouldXCheck ? secureAreaNbr : 0)))
                    {
                        terminateBoarding = true;
                    }
                }

                if (refNbrQueuersCount >= maxRefNbrQueuersCount)
                    refNbrQueuersCount = 0;
            }

            if (terminateBoarding)
            {
                // isLoading is cleared two seconds before the doors close.
                vehicleModel.isLoading = false;
                yield return Utils.twoSecondWait;

                if (vehicleModel.doorsOpen)
                {
                    yield return StartCoroutine(CloseDoors((currentTransitStructure != null && currentTransitStructure.UseAlternativeEntry)));
                }
                break;
            }
            else
                yield return Utils.oneSecondWait;
        }

        if (transitStructure != null && CommercialFlight != null)
        {
            // Completes the task of every connected boarding desk for this flight once the bus has
            // left the loop.
            for (int i = 0; i < transitStructure.connectedBoardingDeskReferenceIDs.Count; i++)
            {
                Singleton<JobTaskController>.Instance.
                    CompleteJobTaskByJobTaskObject(transitStructure.connectedBoardingDeskReferenceIDs[i], false, false, CommercialFlight.referenceID);
            }
        }

        if (CommercialFlight != null)
        {
            // When all boarded departing passengers came through remote boarding, the flight's
            // RemoteBoardAircraft tasks are force-completed.
            if (CommercialFlight.nbrOfBoardedDepartingPassengers == CommercialFlight.nbrOfRemoteBoardedDepartingPassengers)
            {
                Singleton<JobTaskController>.Instance.ForceCompleteVehicleJobTasksByRelatedBusinessObject(CommercialFlight.referenceID, Enums.VehicleJobTaskType.RemoteBoardAircraft, currentJobTask.referenceID);
            }
        }

        // An empty bus can still close remote boarding: this happens when the counters are equal
        // or no uncompleted RemoteBoardAircraft task remains. The job is then cancelled; a bus
        // carrying passengers simply returns.
        if (vehicleModel.onboardPersonReferenceIDs.Count == 0)
        {
            if (CommercialFlight != null)
            {
                if (CommercialFlight.nbrOfBoardedDepartingPassengers == CommercialFlight.nbrOfRemoteBoardedDepartingPassengers ||
                   !Singleton<JobTaskController>.Instance.DoesUncompletedJobTasksByBusinessAndJobTaskTypeExist(CurrentJobTaskReferenceID, CommercialFlight.referenceID, Enums.VehicleJobTaskType.RemoteBoardAircraft))
                {
                    CommercialFlight.remoteBoardingInProgress = false;
                    CommercialFlight.remoteBoardingCompleted = true;
                }
            }

            cancellationAction(false, "no passengers boarded, terminating job");
            yield break;
        }

    }

    public IEnumerator DeboardPassengersAtStand()
    {
        if (CantProceedWithActionJobTask("ASB9.2"))
            yield break;
        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "ASB9.1"))
            yield break;
        if (CantProceedWithActionFlight("ASB9.3", false, false))
            yield break;

        // Mirrors the stand check in BoardPassengersAtStand; on a match, the stand's boarding
        // process starts before the doors open.
        if (!(currentJobTaskObject is StandModel))
        {
            if (currentJobTaskObject is TransitStructureController)
                FlipJobTaskProgression();

            cancellationAction(true, "job task object mismatch (was not stand) (ASB77)");
            yield break;
        }

        (currentJobTaskObject as StandModel).StartBoardingProcess();

        if (!vehicleModel.doorsOpen)
        {
            yield return StartCoroutine(OpenDoors((currentTransitStructure != null && currentTransitStructure.UseAlternativeEntry)));
        }

        // The array is fetched once because the loop removes IDs from onboardPersonReferenceIDs
        // while it walks the passengers; null entries are skipped.
        PassengerController[] passengers = Singleton<AirportController>.Instance.
                GetPersonsByReferenceIDs<PassengerController>(vehicleModel.onboardPersonReferenceIDs);
        // Read once, so every passenger gets the parking space index the bus held when unloading
        // began.
        int currentParkingSpaceIndex = vehicleModel.parkingSpaceIndex;
        for (int i = 0; i < passengers.Length; i++)
        {
            if (CantProceedWithActionJobTask("ASB9.4"))
                yield break;
            if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "ASB9.5"))
                yield break;
            if (CantProceedWithActionFlight("ASB9.6", false, false))
                yield break;

            if (passengers[i] != null)
            {
                // Each passenger is placed at a random access door, marked as at the gate in the
                // secure zone, and resumed, undoing the Pause done in RequestBoarding.
                Transform boardingPoint = doorManager.GetBoardingPoint(Enums.VehicleDoorType.RandomAccessDoor);
                passengers[i].Position = boardingPoint.position;
                passengers[i].Rotation = boardingPoint.rotation;
                passengers[i].Floor = Floor;

                passengers[i].PassengerModel.assignedVehicleParkingSpaceIndex = currentParkingSpaceIndex;
                passengers[i].PassengerModel.isAtGate = true;

                passengers[i].PersonModel.isOnTransferringVehicle = true;
                passengers[i].PersonModel.currentGenericZoneType = Enums.GenericZoneType.SecureZone;
                passengers[i].PersonModel.shouldRun = false;
                passengers[i].GetComponent<PassengerController>().Resume();
                vehicleModel.onboardPersonReferenceIDs.Remove(passengers[i].ReferenceID);
            }

            // The random short wait also runs for null entries, so unloading is spaced per array
            // slot.
            yield return Utils.RandomShortWaitForSeconds;
        }

        // Unlike the boarding routines, the doors are closed here without checking whether they
        // are open.
        yield return StartCoroutine(CloseDoors((currentTransitStructure != null && currentTransitStructure.UseAlternativeEntry)));

        yield return Utils.fiveSecondWait;

        // Same remote-boarding completion rule as the transit structure routine, checked after a
        // five-second wait.
        if (CommercialFlight != null && CommercialFlight.nbrOfBoardedDepartingPassengers == CommercialFlight.nbrOfRemoteBoardedDepartingPassengers)
        {
            CommercialFlight.remoteBoardingInProgress = false;
            CommercialFlight.remoteBoardingCompleted = true;
        }

        // Drops any IDs the loop did not remove, such as those whose passenger was null.
        vehicleModel.onboardPersonReferenceIDs.Clear();
    }

    /// <summary>
    /// Registers a passenger on the bus and pauses them. The passenger's direction picks which
    /// remote counter on the flight is raised; the completion checks compare that counter with the
    /// regular one. It also resets the idle count and enables it for the transit loop.
    /// </summary>
    public void RequestBoarding(PassengerController passenger, CommercialFlightModel passengerFlight)
    {
        vehicleModel.onboardPersonReferenceIDs.Add(passenger.ReferenceID);
        passenger.PassengerModel.isOnTransferringVehicle = true;
        passenger.Pause(false, true);

        if (passengerFlight != null)
        {
            if (passenger.PassengerModel.travelDirection == Enums.TravelDirection.Arrival)
                passengerFlight.nbrOfRemoteDeboardedArrivingPassengers++;
            else if (passenger.PassengerModel.travelDirection == Enums.TravelDirection.Departure)
                passengerFlight.nbrOfRemoteBoardedDepartingPassengers++;
        }

        secondsSinceLastBoardingCounter = 0;
        if (!isAllowedToCountLastBoarding)
            isAllowedToCountLastBoarding = true;
    }
    #endregion
}
