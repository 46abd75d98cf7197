/*
 * Drives a passenger or delivery vehicle through repeating airport activities. A dispatcher
 * coroutine ticks once per second. Whenever the vehicle is free, AnalyzeState picks an activity,
 * GenerateActionList expands it into a list of action descriptions on the model, and
 * ProcessActionList runs matching coroutines one at a time, dropping each description once its
 * step finishes. Every step first checks through CantProceedWithAction that its dependency object
 * still exists and is close enough. If a check fails, EvaluateActivityExecution ends the activity,
 * marks it as recently failed and frees the vehicle. The fields currentTransitStructure,
 * dependencyObject and occupiedParkingNode carry state between steps.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using Nodes;

public class TransportationVehicleController : VehicleController, IDeliveryVehicle
{
    [Space]

    [Header("--- Transportation Controller ---")]
    private IEnumerator processActionListCoroutine;
    /// <summary>
    /// Holds the runnable counterpart of TransportationVehicleModel.currentActionDescriptionList.
    /// ConvertDescriptionsToActions rebuilds it each time ProcessActionList starts, with entries at
    /// the same indices as the descriptions.
    /// </summary>
    private List<ActionOrder> actionList;
    /// <summary>
    /// One-shot flag set by ResetTransportationVehicleActivity when a checkpoint failure should not
    /// count as a failed activity. EvaluateActivityExecution reads it once and clears it.
    /// </summary>
    private bool ignoreSetFailedActivity;
    /// <summary>
    /// Deboarding sets these two filters before asking AirportController for people to let out.
    /// PersonType starts as Any in Initialize.
    /// </summary>
    Enums.PersonType deboardingPersonType;
    Enums.PersonWealthClass deboardingPersonWealthClass;

    [Space]

    [Header("Interaction Objects")]
    public ITransportationObject currentTransitStructure;
    /// <summary>
    /// Public road node that WaitAtTransitStructure reserves while the vehicle queues.
    /// ParkAtTransitStructure releases it after the vehicle has driven the entry path, and so does
    /// WaitAtTransitStructure if the structure check fails during the wait.
    /// </summary>
    RoadNode occupiedParkingNode;

    public TransportationVehicleModel TransportationVehicleModel
    {
        get
        {
            return GetModel<TransportationVehicleModel>();
        }
    }
    
    /// <summary>
    /// Shows the current activity enum name, converted to a readable string, as the status text.
    /// </summary>
    public override string CurrentStatus
    {
        get
        {
            return Utils.ConvertEnumStringToReadableString(TransportationVehicleModel.currentActivity.ToString());
        }
    }

    /// <summary>
    /// True for private cars and minibuses but not taxis. AnalyzeState uses it to decide whether
    /// the vehicle may head for a parking lot, and Deboarding uses it when no one got out.
    /// </summary>
    public bool IsPersonVehicle
    {
        get
        {
            return (vehicleModel.vehicleType == Enums.VehicleType.PersonCar || vehicleModel.vehicleType == Enums.VehicleType.MiniBus) && !(vehicleModel.vehicleSubType == Enums.VehicleSubType.Taxi);
        }
    }
    
    public bool IsLeavingAirport
    {
        get
        {
            return TransportationVehicleModel.currentActivity == Enums.TransportationVehicleActivity.LeaveAirport;
        }
    }

    /// <summary>
    /// Wires the callbacks before calling base.Initialize. EvaluateActivityExecution becomes the
    /// cancellation action that CantProceedWithAction invokes on failure.
    /// CantProceedWithActionFailedPath reports a blocked path as soon as the vehicle is no longer
    /// occupied.
    /// </summary>
    public override void Initialize()
    {
        actionList = new List<ActionOrder>();
        currentTransitStructure = null;
        cancellationAction = EvaluateActivityExecution;
        dependencyObjectCheckFunc = CantProceedWithAction;
        failedPathCheckFunc = CantProceedWithActionFailedPath;
        base.Initialize();
        deboardingPersonType = Enums.PersonType.Any;
        // Only passenger-carrying types (PersonCar, Bus, MiniBus) get a wealth class reset here.
        // Deboarding sets the class again for these types and for contractor shuttles before it is
        // used.
        if (vehicleModel.vehicleType == Enums.VehicleType.PersonCar || vehicleModel.vehicleType == Enums.VehicleType.Bus || vehicleModel.vehicleType == Enums.VehicleType.MiniBus)
        {
            deboardingPersonWealthClass = Enums.PersonWealthClass.Any;
        }
    }

    /// <summary>
    /// After the base launch, restores the transit structure from its saved reference ID. If one is
    /// found, sprites and animation are set to match the structure's alternative-entry flag, so a
    /// vehicle spawned at a structure faces the right way.
    /// </summary>
    public override void Launch()
    {
        base.Launch();
        SetCurrentTransitStructure();
        if (currentTransitStructure != null)
        {
            FlipSprites(currentTransitStructure.UseAlternativeEntry);
            SetVehicleAnimationState(currentTransitStructure.UseAlternativeEntry);
        }
    }

    /// <summary>
    /// Main loop of the vehicle. It waits until save data has finished loading. If the vehicle came
    /// from a save while operated, it either resumes the saved action descriptions or marks itself
    /// free. Then, once per second, it picks and starts a new activity whenever the vehicle is not
    /// occupied. The loop ends, and the vehicle is freed, once IsOperated turns false.
    /// </summary>
    protected IEnumerator ActivityDispatcher()
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }

        // A non-empty saved description list means an activity was interrupted mid-way.
        // InitiateProcessActionList resumes it, because ProcessActionList rebuilds its actions
        // from the descriptions that remain.
        if (vehicleModel.spawnFromSerializer && IsOperated)
        {
            if (TransportationVehicleModel.currentActionDescriptionList.Count > 0)
            {
                InitiateProcessActionList();
            }else
            {
                vehicleModel.isOccupied = false;
            }
        }
        while (true)
        {
            if (!IsOperated)
            {
                vehicleModel.isOccupied = false;
                yield break;
            }
            // isOccupied is true for the whole time an action list runs. The one-second tick
            // therefore only plans a new activity after EvaluateActivityExecution or an action has
            // released the vehicle.
            if (!vehicleModel.isOccupied)
            {
                // Expired failure records are cleared before AnalyzeState, so an activity that
                // failed five or more game minutes ago can be chosen again on this same tick.
                AnalyzeRecentlyFailedActivity();
                AnalyzeState();
                // Every activity value currently takes the default branch, so all activities go
                // through the generic planner.
                switch (TransportationVehicleModel.currentActivity)
                {
                    default:
                        ActivateGenericTransportationVehicleActivity();
                        break;
                }
            }
            yield return Utils.oneSecondWait;
        }
    }

    //Analyzes the conditions to determine the recommended state of the vehicle
    private void AnalyzeState()
    {
        TransportationVehicleModel transportationVehicle = TransportationVehicleModel;

        if(transportationVehicle.vehicleType == Enums.VehicleType.PersonCar || transportationVehicle.vehicleType == Enums.VehicleType.Bus ||  transportationVehicle.vehicleType == Enums.VehicleType.MiniBus || transportationVehicle.vehicleType == Enums.VehicleType.ContractorShuttle)
        {
            if (transportationVehicle.isArriving)
            {
                bool isPersonVehicle = this.IsPersonVehicle;
                bool needToTransferPersonsExist = Singleton<AirportController>.Instance.NeedToTransferPersonsWithAirportExist();
                // Passenger types proceed when the airport status flag is true. Contractor
                // shuttles proceed only when AirportController reports people needing transfer;
                // for passenger types, that report also lets them proceed when the status flag is
                // false.
                if ((transportationVehicle.vehicleType != Enums.VehicleType.ContractorShuttle && (Singleton<AirportController>.Instance.AirportData.airportStatus == true)) || needToTransferPersonsExist)
                {
                    // A private car or minibus parks in a lot with the chance given by
                    // personCarParkingLotNeed. Otherwise it goes to the airport only if people
                    // need transfer. Buses, taxis and shuttles always take the GoingToAirport
                    // branch here, even if that activity just failed.
                    if (isPersonVehicle && Utils.ChanceOccured(Singleton<TrafficController>.Instance.personCarParkingLotNeed) && ActivityNotRecentlyFailed(Enums.TransportationVehicleActivity.ParkingAtAirport))
                    {
                        transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.ParkingAtAirport;
                    }
                    else if ((!isPersonVehicle) || (isPersonVehicle && needToTransferPersonsExist && ActivityNotRecentlyFailed(Enums.TransportationVehicleActivity.GoingToAirport)))
                    {
                        transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.GoingToAirport;
                    }
                    else if (ActivityNotRecentlyFailed(Enums.TransportationVehicleActivity.LeaveAirport))
                    {
                        transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.LeaveAirport;
                    }
                    else 
                    {
                        transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.Roam;
                    }
                }
                else if (transportationVehicle.vehicleType == Enums.VehicleType.ContractorShuttle && ActivityNotRecentlyFailed(Enums.TransportationVehicleActivity.GoingToAirport))
                {
                    transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.GoingToAirport;
                }
                else
                {
                    if (ActivityNotRecentlyFailed(Enums.TransportationVehicleActivity.LeaveAirport))
                    {
                        transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.LeaveAirport;
                    }
                    else
                    {
                        transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.Roam;
                    }
                }
            }
            else
            {
                if (ActivityNotRecentlyFailed(Enums.TransportationVehicleActivity.LeaveAirport))
                {
                    transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.LeaveAirport;
                }
                else if (ActivityNotRecentlyFailed(Enums.TransportationVehicleActivity.Roam))
                {
                    transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.Roam;
                }
            }
        }
        else if (transportationVehicle.vehicleType == Enums.VehicleType.DeliveryTruck)
        {
            // A delivery truck only goes to the airport if AirportDeliveryController hands it a
            // shipment matching its container types. The shipment's reference ID is stored on the
            // model, so later lookups through SetCurrentShipment find it.
            if (transportationVehicle.isArriving && ActivityNotRecentlyFailed(Enums.TransportationVehicleActivity.GoingToAirport))
            {
                Shipment pendingShipment = Singleton<AirportDeliveryController>.Instance.GetShipmentToDeliver(vehicleModel.allowedDeliveryContainers, vehicleModel.referenceID);
                if (pendingShipment != null)
                { 
                    transportationVehicle.currentShipmentReferenceID = pendingShipment.referenceID;
                    transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.GoingToAirport;
                }
                else if (ActivityNotRecentlyFailed(Enums.TransportationVehicleActivity.LeaveAirport))
                {
                    transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.LeaveAirport;
                }
                else
                {
                    transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.Roam;
                }
            }
            else
            {
                if (ActivityNotRecentlyFailed(Enums.TransportationVehicleActivity.LeaveAirport))
                {
                    transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.LeaveAirport;
                }
                else if (ActivityNotRecentlyFailed(Enums.TransportationVehicleActivity.Roam))
                {
                    transportationVehicle.currentActivity = Enums.TransportationVehicleActivity.Roam;
                }
            }
        }
    }

    //start evaluation process based on TransportationVehicleModel.currentActivity
    protected void ActivateGenericTransportationVehicleActivity()
    {
        TransportationVehicleModel transportationVehicle = TransportationVehicleModel;
        if (transportationVehicle.currentActivity == Enums.TransportationVehicleActivity.Empty)
        {
            transportationVehicle.recentFailedActivity = Enums.TransportationVehicleActivity.Empty;
            vehicleModel.failedActivityRecordingTime = null;
            return;
        }

        GenerateActionList();
        InitiateProcessActionList();
    }

    /// <summary>
    /// isOccupied is set before the coroutine starts, so the dispatcher will not plan another
    /// activity while this one runs. The enumerator is kept in processActionListCoroutine.
    /// </summary>
    private void InitiateProcessActionList()
    {
        vehicleModel.isOccupied = true;
        processActionListCoroutine = ProcessActionList();
        StartCoroutine(processActionListCoroutine);
    }

    //obeys the order of the actions in the action list and kills the corotine when done.
    private IEnumerator ProcessActionList()
    {
        actionList.Clear();
        // The C# iterators are created here but do not run until StartCoroutine drives them, so
        // each step's code executes only when its turn comes.
        actionList = ConvertDescriptionsToActions();
        for (int i = 0; i < actionList.Count; i++)
        {
            InteractionDependencyValidationData interactionDependencyValidationData = InteractionObjectDependencyIssueFound();
            if (interactionDependencyValidationData.interactionDependencyIssueFound)
            {
                EvaluateActivityExecution(true, interactionDependencyValidationData.interactionDependencyIssueMessage);
                yield break;
            }
            if (actionList[i].coroutineAction != null)
            {
                yield return StartCoroutine(actionList[i].coroutineAction);
            }
            else
            {
                actionList[i].directAction?.Invoke();
            }
            
            // A step that failed has already called cancellationAction, which sets isOccupied to
            // false and clears the descriptions. Stopping here keeps later steps from running and
            // avoids a second evaluation.
            if (!vehicleModel.isOccupied)
            {
                yield break;
            }
            // The finished step's description is removed from the front, so the saved list always
            // holds only the remaining steps. The Count guard covers a list emptied during the
            // step.
            if (TransportationVehicleModel.currentActionDescriptionList.Count > 0)
            {
                TransportationVehicleModel.currentActionDescriptionList.RemoveAt(0);
            }
        }
        EvaluateActivityExecution(false, "");
    }

    /// <summary>
    /// Ends the current activity and frees the vehicle. Per-activity state is reset first, then the
    /// result is recorded. On failure the activity is kept as recentFailedActivity, with the world
    /// time, unless ignoreSetFailedActivity suppresses that once. On success the failure record is
    /// cleared. Both paths empty the activity and its descriptions, and release isOccupied.
    /// </summary>
    private void EvaluateActivityExecution(bool activityUnsuccessful, string evaluationMessage)
    {
        // This runs before currentActivity is set to Empty, because
        // ResetTransportationVehicleActivity branches on the activity that just ended.
        ResetTransportationVehicleActivity(TransportationVehicleModel.currentActivity, activityUnsuccessful);

        if (activityUnsuccessful)
        {
            if (!ignoreSetFailedActivity)
            {
                TransportationVehicleModel.recentFailedActivity = TransportationVehicleModel.currentActivity;
            }
            else 
            {
                ignoreSetFailedActivity = false;
            } 
            TransportationVehicleModel.currentActivity = Enums.TransportationVehicleActivity.Empty;
            vehicleModel.failedActivityRecordingTime = Singleton<TimeController>.Instance.GetCurrentWorldTime();
        }
        else
        {
            TransportationVehicleModel.currentActivity = Enums.TransportationVehicleActivity.Empty;
            TransportationVehicleModel.recentFailedActivity = Enums.TransportationVehicleActivity.Empty;
            vehicleModel.failedActivityRecordingTime = null;
        }
        TransportationVehicleModel.currentActionDescriptionList.Clear();
        vehicleModel.isOccupied = false;
    }

    /// <summary>
    /// Fills the description list for currentActivity. If the vehicle currently sits at its parking
    /// object, it first waits for the exit and leaves. Example: a delivery truck going to a
    /// structure on a service road gets MoveToCheckPoint, PassCheckPoint, MoveToTransitStructure,
    /// WaitAtTransitStructure, ParkAtTransitStructure, then LoadShippment or UnloadShippment.
    /// </summary>
    private void GenerateActionList()
    {
        TransportationVehicleModel transportationVehicle = TransportationVehicleModel;

        transportationVehicle.currentActionDescriptionList.Clear();

        if (IsAtCurrentParkingObject())
        {
            transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.WaitAtParkingObjectForExit);
            transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.ExitParkingObject);
        }

        switch (transportationVehicle.currentActivity)
        {
            case Enums.TransportationVehicleActivity.GoingToAirport:
                if (vehicleModel.vehicleType == Enums.VehicleType.DeliveryTruck)
                {
                    // Only delivery trucks look up the destination here, because the checkpoint
                    // steps depend on the destination's road type. Other vehicle types get their
                    // structure later, inside InteractionObjectDependencyIssueFound.
                    GetTransitStructure();
                    if (currentTransitStructure != null && currentTransitStructure.GetConnectedRoadType() == Enums.RoadType.ServiceRoad)
                    {
                        transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.MoveToCheckPoint);
                        transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.PassCheckPoint);
                    }
                } 
                transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.MoveToTransitStructure);
                transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.WaitAtTransitStructure);
                transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.ParkAtTransitStructure);
                if (vehicleModel.vehicleType == Enums.VehicleType.DeliveryTruck)
                {
                    SetCurrentShipment();
                    // A pickup shipment loads goods onto the truck; any other case, including no
                    // shipment found, unloads. Passenger vehicles always unload, which lets their
                    // people out.
                    if (currentShipment != null && currentShipment.shipmentIsPickup)
                    {
                        transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.LoadShippment);
                    }
                    else
                    {
                        transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.UnloadShippment);
                    }
                }
                else
                {
                    transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.UnloadShippment);
                }
                break;
            case Enums.TransportationVehicleActivity.ParkingAtAirport:
                transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.MoveToParkingObject);
                transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.WaitAtParkingObjectForEntry);
                transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.ParkAtParkingObject);
                transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.UnloadShippment);
                break;
            case Enums.TransportationVehicleActivity.Roam:
                transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.MoveToRoamingPosition);
                break;
            case Enums.TransportationVehicleActivity.LeaveAirport:
                // Seat vehicles parked at a structure first take on waiting people, but only if
                // the structure reports something to load. Any vehicle parked at a structure then
                // drives its exit path before heading for the world exit.
                if (transportationVehicle.allowedDeliveryContainers.Contains(Enums.DeliveryContainerType.Seat) && transportationVehicle.isAtTransitStructure)
                {
                    SetCurrentTransitStructure();
                    if (currentTransitStructure != null && currentTransitStructure.GetNbrOfObjectsToLoad() > 0)
                    {
                        transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.LoadShippment);
                    }
                    transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.ExitTransitStructure);
                }
                else if (transportationVehicle.isAtTransitStructure)
                {
                    transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.ExitTransitStructure);
                }

                if (vehicleModel.vehicleType == Enums.VehicleType.DeliveryTruck)
                {
                    // A delivery truck still inside the airport must pass a checkpoint on the way
                    // out.
                    if (transportationVehicle.isAtAirport)
                    {
                        transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.MoveToCheckPoint);
                        transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.PassCheckPoint);
                    }
                }
                transportationVehicle.currentActionDescriptionList.Add(Enums.TransportationVehicleAction.MoveToWorldExit);
                break;
            default:
                break;
        }
    }

    //converts descriptions from currentActionDescriptionList into actual actions to process
    private List<ActionOrder> ConvertDescriptionsToActions()
    {
        TransportationVehicleModel transportationVehicle = TransportationVehicleModel;

        List<ActionOrder> newActionList = new List<ActionOrder>();
        for (int i = 0; i < transportationVehicle.currentActionDescriptionList.Count; i++)
        {
            ActionOrder actionOrder = new ActionOrder();

            switch (transportationVehicle.currentActionDescriptionList[i])
            {
                case Enums.TransportationVehicleAction.MoveToCheckPoint:
                    actionOrder.coroutineAction = MoveToCheckPoint();
                    break;
                case Enums.TransportationVehicleAction.PassCheckPoint:
                    actionOrder.coroutineAction = PassCheckPoint();
                    break;
                case Enums.TransportationVehicleAction.MoveToTransitStructure:
                    actionOrder.coroutineAction = MoveToTransitStructure();
                    break;
                case Enums.TransportationVehicleAction.WaitAtTransitStructure:
                    actionOrder.coroutineAction = WaitAtTransitStructure();
                    break;
                case Enums.TransportationVehicleAction.ParkAtTransitStructure:
                    actionOrder.coroutineAction = ParkAtTransitStructure();
                    break;
                case Enums.TransportationVehicleAction.ExitTransitStructure:
                    actionOrder.coroutineAction = ExitTransitStructure();
                    break;
                case Enums.TransportationVehicleAction.MoveToParkingObject:
                    actionOrder.coroutineAction = MoveToParkingObject();
                    break;
                case Enums.TransportationVehicleAction.WaitAtParkingObjectForEntry:
                    actionOrder.coroutineAction = WaitAtParkingObjectForEntry();
                    break;
                case Enums.TransportationVehicleAction.ParkAtParkingObject:
                    actionOrder.coroutineAction = ParkAtParkingObject();
                    break;
                case Enums.TransportationVehicleAction.WaitAtParkingObjectForExit:
                    actionOrder.coroutineAction = WaitAtParkingObjectForExit();
                    break;
                case Enums.TransportationVehicleAction.ExitParkingObject:
                    actionOrder.coroutineAction = ExitParkingObject();
                    break;
                case Enums.TransportationVehicleAction.UnloadShippment:
                    actionOrder.coroutineAction = UnloadShippment();
                    break;
                case Enums.TransportationVehicleAction.LoadShippment:
                    actionOrder.coroutineAction = LoadShippment();
                    break;
                case Enums.TransportationVehicleAction.MoveToWorldExit:
                    actionOrder.coroutineAction = MoveToWorldExit();
                    break;
                case Enums.TransportationVehicleAction.MoveToRoamingPosition:
                    actionOrder.coroutineAction = MoveToRoamingPosition();
                    break;
            }
            newActionList.Add(actionOrder);
        }
        return newActionList;
    }

    /// <summary>
    /// Decides whether the current activity can go on before each step. It resolves the object the
    /// activity depends on into dependencyObject: transit structure, checkpoint or parking lot. An
    /// issue is reported when that object is missing or is being deconstructed. Roaming, and
    /// leaving from a public road, check nothing.
    /// </summary>
    private InteractionDependencyValidationData InteractionObjectDependencyIssueFound()
    {
        dependencyObject = null;

        bool evaluateExistenceAndPositionOfObject = true;

        tempInteractionDependencyValidationData.interactionDependencyIssueFound = false;

        tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "";

        switch (TransportationVehicleModel.currentActivity)
        {
            case Enums.TransportationVehicleActivity.GoingToAirport:
                tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not reach airport";

                // A saved reference ID is reloaded first; only when none exists is a new structure
                // requested. This keeps the same destination across save and load.
                if (currentTransitStructure == null && !TransportationVehicleModel.currentTransitStructureReferenceID.Equals(""))
                {
                    SetCurrentTransitStructure();
                }
                else if (currentTransitStructure == null && TransportationVehicleModel.currentTransitStructureReferenceID.Equals(""))
                {
                    GetTransitStructure();
                }

                // Without a shipment, the structure must be available. With a shipment it only
                // needs to be accessible, so a truck can reach a structure it is already assigned
                // to even if the structure counts as busy.
                if (currentTransitStructure != null && ((currentShipment == null && currentTransitStructure.IsAvailable()) || (currentShipment != null && currentTransitStructure.IsAccessible())))
                {
                    // A vehicle not yet on the service road must clear a checkpoint to reach a
                    // service-road structure, so the checkpoint becomes the dependency instead of
                    // the structure.
                    if (currentTransitStructure.GetConnectedRoadType() == Enums.RoadType.ServiceRoad && vehicleModel.roadType != Enums.RoadType.ServiceRoad)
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
                        dependencyObject = currentTransitStructure as PlaceableObject;
                    }
                }
                else
                {
                    dependencyObject = null;
                }
                break;
            case Enums.TransportationVehicleActivity.ParkingAtAirport:
                tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not reach parking lot";

                if (currentParkingObject == null && !TransportationVehicleModel.currentParkingObjectReferenceID.Equals(""))
                {
                    SetCurrentParkingObject();
                }
                else if (currentParkingObject == null && TransportationVehicleModel.currentParkingObjectReferenceID.Equals(""))
                {
                    // Only person car parking lots are requested here. The meaning of the three
                    // trailing arguments is not visible from this code.
                    GetParkingObject(Enums.VehicleParkingObjectType.PersonCarParkingLot, 0, false, false);
                }

                dependencyObject = currentParkingObject as PlaceableStructure;
                break;
            case Enums.TransportationVehicleActivity.Roam:
                tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not roam";
                evaluateExistenceAndPositionOfObject = false;
                break;
            case Enums.TransportationVehicleActivity.LeaveAirport:
                tempInteractionDependencyValidationData.interactionDependencyIssueMessage = "could not leave airport";
                // Leaving from a service road needs a checkpoint; from a public road, leaving has
                // no dependency object to check.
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
                    evaluateExistenceAndPositionOfObject = false;
                }
                break;
            default:
                tempInteractionDependencyValidationData.interactionDependencyIssueFound = false;
                break;
        }

        if (evaluateExistenceAndPositionOfObject)
        {
            if (dependencyObject == null)
            {
                tempInteractionDependencyValidationData.interactionDependencyIssueFound = true;
            }
            else
            {
                if (dependencyObject.deconstructionInProgress)
                {
                    tempInteractionDependencyValidationData.interactionDependencyIssueFound = true;
                }
            }
        }
        return tempInteractionDependencyValidationData;
    }

    /// <summary>
    /// Runs setDependencyObject to refresh dependencyObject, then checks that it exists and lies
    /// within maxDistance of this transform. A maxDistance of 0 skips the distance test. Example:
    /// maxDistance 50 and a gap of 60 cancel the activity as failed and return true. The logString
    /// is appended as an ID to the failure messages.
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
            else if (Utils.GetDistance(dependencyObject.transform.position, transform.position) <= maxDistance)
            {
                return false;
            }
            else
            {
                cancellationAction(true, "positioned too far from " + dependencyObject.name + " (ID: " + logString + ")");
                return true;
            }
        }
        else
        {
            cancellationAction(true, "dependency object disappeared" + " (ID: " + logString + ")");
            return true;
        }
    }

    /// <summary>
    /// Same check as the overload above, but distance is measured between the Position properties
    /// rather than transform positions, and the messages carry no ID.
    /// </summary>
    protected bool CantProceedWithAction(System.Action setDependencyObject, int maxDistance)
    {
        setDependencyObject();

        if (dependencyObject != null)
        {
            if (maxDistance == 0)
            {
                return false;
            }
            else if (Utils.GetDistance(dependencyObject.Position, Position) <= maxDistance)
            {
                return false;
            }
            else
            {
                cancellationAction(true, "positioned too far from " + dependencyObject.name);
                return true;
            }
        }
        else
        {
            cancellationAction(true, "dependency object disappeared");
            return true;
        }
    }

    /// <summary>
    /// A failed path stops the action only when the vehicle has already been released, which
    /// happens when the activity was cancelled.
    /// </summary>
    protected bool CantProceedWithActionFailedPath()
    {
        return !vehicleModel.isOccupied;
    }

    /// <summary>
    /// The dispatcher starts only when asked and when no action list is already running, so at most
    /// one dispatcher loop starts from here.
    /// </summary>
    public override void Startup(bool launchActivityCoroutine, bool suppressAudio = false)
    {
        base.Startup(launchActivityCoroutine, suppressAudio);
        if (launchActivityCoroutine)
        {
            if (!vehicleModel.isOccupied)
            {
                StartCoroutine(ActivityDispatcher());
            }
        }
    }

    /// <summary>
    /// Shutting down ends any activity as a success, so no failure is recorded. The transit
    /// structure is kept only if the vehicle is parked at it.
    /// </summary>
    protected override void ShutDown(bool suppressAudio = false)
    {
        base.ShutDown(suppressAudio);
        EvaluateActivityExecution(false, "shutting down");
    }

    //moves vehicle closer to transit structure and sets initial position
    protected IEnumerator MoveToTransitStructure()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 0)) yield break;
        FlipSprites(currentTransitStructure.UseAlternativeEntry);
        yield return StartCoroutine(GoToPosition(true, currentTransitStructure.GetEntryExitPoint(vehicleModel.vehicleType, Enums.TravelDirection.Arrival, -1), true, currentTransitStructure.Floor, 0.25f));
    }

    /// <summary>
    /// Reserves the nearest public road node at the trailer attachment point so other traffic
    /// treats the spot as taken. It then polls every 2.5 to 5 seconds until the structure is free
    /// for this vehicle and occupies it. The node reservation is undone if the structure check
    /// fails during the wait.
    /// </summary>
    protected IEnumerator WaitAtTransitStructure()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 50)) yield break;
        occupiedParkingNode = Singleton<TrafficController>.Instance.GetNearestNode(trailerAttachmentPoint.position, Enums.RoadType.PublicRoad);

        if (occupiedParkingNode != null && !occupiedParkingNode.IsOccupied(vehicleModel.referenceID, false))
        {
            occupiedParkingNode.Occupy(vehicleModel.referenceID, false);
        }
        while (true)
        {
            if (CantProceedWithAction(SetCurrentTransitStructure, 50))
            {
                if (occupiedParkingNode != null)
                {
                    occupiedParkingNode.Unoccupy(vehicleModel.referenceID);
                    occupiedParkingNode = null;
                }
                yield break;
            }
            if (!currentTransitStructure.IsOccupied(vehicleModel.referenceID, false))
            {
                currentTransitStructure.Occupy(vehicleModel.referenceID);
                break;
            }
            yield return new WaitForSeconds(Utils.RandomRangeF(2.5f, 5f));
        }
    }

    /// <summary>
    /// Drives the arrival entry path, releases the road node reserved while queuing, turns to the
    /// structure's parking rotation, then marks the vehicle as at the structure. Node release and
    /// ParkSelf come only after the final rotation.
    /// </summary>
    protected IEnumerator ParkAtTransitStructure()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 50))
        {
            if (occupiedParkingNode != null)
            {
                occupiedParkingNode.Unoccupy(vehicleModel.referenceID);
                occupiedParkingNode = null;
            }
            yield break;
        }
        yield return StartCoroutine(MoveThroughDirectPath(currentTransitStructure.GetEntryPath(vehicleModel.vehicleType, Enums.TravelDirection.Arrival, -1, transform.position, false), Enums.PathDirection.Forward, false));
        if (occupiedParkingNode != null)
        {
            occupiedParkingNode.Unoccupy(vehicleModel.referenceID);
            occupiedParkingNode = null;
        }

        if (CantProceedWithAction(SetCurrentTransitStructure, 0)) yield break;
        yield return StartCoroutine(PerformSingleRotation(currentTransitStructure.GetVehicleParkingRotation()));
        TransportationVehicleModel.isAtTransitStructure = true;
        ReleaseAllNodes();
        ParkSelf();
    }

    /// <summary>
    /// Chooses the unloading mode by container type. Unspecified containers finish at once with no
    /// transfer. Seats let people out through Deboarding. Anything else moves goods through
    /// Unloading.
    /// </summary>
    protected IEnumerator UnloadShippment()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 50)) yield break;
        if (vehicleModel.allowedDeliveryContainers.Contains(Enums.DeliveryContainerType.Unspecified))
        {
            vehicleModel.unloadingComplete = true;
            TransportationVehicleModel.isArriving = false;
            yield break;
        }
        else if (vehicleModel.allowedDeliveryContainers.Contains(Enums.DeliveryContainerType.Seat))
        {
            yield return StartCoroutine(Deboarding(TransportationVehicleModel));
        }
        else
        {
            yield return StartCoroutine(Unloading(TransportationVehicleModel));
        }
        if (!vehicleModel.isDismissed)
        {
            // A car that unloaded at a person car parking lot and was not dismissed shuts down and
            // stays there instead of continuing.
            if (currentParkingObject != null && ((IPersonTransportationObject)currentParkingObject).ParkingObjectType == Enums.VehicleParkingObjectType.PersonCarParkingLot)
            {
                ShutDown();
            }
        }
    }

    /// <summary>
    /// Seat vehicles wait for people to board, with a time limit. Goods vehicles hand the loading
    /// to the structure through Loading.
    /// </summary>
    protected IEnumerator LoadShippment()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 30))
        {
            yield return StartCoroutine(ResetParkingState());
            yield break;
        }

        if (vehicleModel.allowedDeliveryContainers.Contains(Enums.DeliveryContainerType.Seat))
        {
            yield return StartCoroutine(Boarding(this, true));
        }
        else
        {
            yield return StartCoroutine(Loading(TransportationVehicleModel));
        }
    }

    /// <summary>
    /// Remembers the structure as origin and closes the doors. It waits until the public road node
    /// at the departure point is free, reserves it, unparks and drives the exit path. Only then
    /// does it release the structure and the node. Each check with distance 0 aborts if the
    /// structure vanished while the vehicle waited or moved.
    /// </summary>
    protected IEnumerator ExitTransitStructure()
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 50))
        {
            yield return StartCoroutine(ResetParkingState());
            yield break;
        }

        vehicleModel.originTransitStructureReferenceID = currentTransitStructure.ReferenceID;

        if (vehicleModel.doorsOpen)
        {
            yield return StartCoroutine(CloseDoors(currentTransitStructure != null ? currentTransitStructure.UseAlternativeEntry : false));
        }

        RoadNode nearestRoadNode = Singleton<TrafficController>.Instance.GetNearestNode(currentTransitStructure.GetEntryExitPoint(vehicleModel.vehicleType, Enums.TravelDirection.Departure, -1), Enums.RoadType.PublicRoad);

        // Delivery trucks pass 100 as the occupancy multiplier and other vehicles pass 1. How
        // IsOccupied uses this value is not visible here.
        int overrideMultiplier = vehicleModel.vehicleType == Enums.VehicleType.DeliveryTruck ? 100 : 1;

        while (nearestRoadNode.IsOccupied(vehicleModel.referenceID, true, overrideMultiplier))
        {
            if (CantProceedWithAction(SetCurrentTransitStructure, 0)) yield break;

            yield return Utils.veryShortWait;
        }

        nearestRoadNode.Occupy(vehicleModel.referenceID, false);
        UnparkSelf();
        if (CantProceedWithAction(SetCurrentTransitStructure, 0)) yield break;
        yield return StartCoroutine(MoveThroughDirectPath(currentTransitStructure.GetExitPath(vehicleModel.vehicleType, Enums.TravelDirection.Departure, -1, transform.position), Enums.PathDirection.Forward, false));

        if (CantProceedWithAction(SetCurrentTransitStructure, 0)) yield break;

        currentTransitStructure.Unoccupy(vehicleModel.referenceID);
        TransportationVehicleModel.isAtTransitStructure = false;
        nearestRoadNode.Unoccupy(vehicleModel.referenceID);
    }

    /// <summary>
    /// Lets out up to maxQuantityLoadedGoods people at a random rear door, truncated by the int
    /// cast (4.9 gives 4). Each person is placed at the door, assigned the structure and parking
    /// space, and started, with a random pause between people. The loop stops at the first request
    /// that returns no person.
    /// </summary>
    public IEnumerator Deboarding(TransportationVehicleModel transportationVehicle)
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 30))
        {
            yield return StartCoroutine(ResetParkingState());
            yield break;
        }

        Transform deboardPoint = doorManager.GetRandomRearDoorPos();
        int maxDeboardAmount = (int)transportationVehicle.maxQuantityLoadedGoods;

        if (!vehicleModel.doorsOpen)
        {
            yield return StartCoroutine(OpenDoors(currentTransitStructure != null ? currentTransitStructure.UseAlternativeEntry : false));
        }

        if (CantProceedWithAction(SetCurrentTransitStructure, 30))
        {
            yield return StartCoroutine(ResetParkingState());
            yield break;
        }

        bool ignoreEmployees = false;
        if (vehicleModel.vehicleType == Enums.VehicleType.PersonCar || vehicleModel.vehicleType == Enums.VehicleType.Bus || vehicleModel.vehicleType == Enums.VehicleType.MiniBus)
        {
            // At staff-only parking only employees get out. At an ordinary person car parking lot
            // employees are skipped.
            deboardingPersonType = currentTransitStructure.StaffOnlyParking ? Enums.PersonType.Employee : Enums.PersonType.Any;
            deboardingPersonWealthClass = Enums.PersonWealthClass.Any;
            ignoreEmployees = deboardingPersonType == Enums.PersonType.Any && currentTransitStructure.ParkingObjectType == Enums.VehicleParkingObjectType.PersonCarParkingLot;
        }
        else if (vehicleModel.vehicleType == Enums.VehicleType.ContractorShuttle)
        {
            deboardingPersonType = Enums.PersonType.Employee;
            deboardingPersonWealthClass = Enums.PersonWealthClass.Any;
        }

        int deboardingTerminalNbr = ((PlaceableStructure)currentTransitStructure).TerminalNumber;

        bool hasDeboardedPerson = false;

        for (int i = 0; i < maxDeboardAmount; i++)
        {
            PersonController personController = Singleton<AirportController>.Instance.GetPersonToDeboard(deboardingPersonType, deboardingPersonWealthClass, vehicleModel.vehicleType, "", deboardingTerminalNbr, ignoreEmployees);

            if (personController == null)
            {
                // When no one matches this terminal, the request is repeated with -1 in place of
                // the terminal number.
                personController = Singleton<AirportController>.Instance.GetPersonToDeboard(deboardingPersonType, deboardingPersonWealthClass, vehicleModel.vehicleType, "", -1, ignoreEmployees);
            }


            if (personController != null)
            {
                // Any passenger who gets out while time is being fast-forwarded stops the
                // fast-forward.
                if (Singleton<TimeController>.Instance.isAdvancingTime && personController.PersonModel.personType == Enums.PersonType.Passenger)
                {
                    Singleton<TimeController>.Instance.shouldBreakAdvance = true;
                }

                personController.Position = deboardPoint.position;
                personController.Floor = Floor;
                personController.Rotation = deboardPoint.rotation;
                personController.PersonModel.currentTransitStructureReferenceID = transportationVehicle.currentTransitStructureReferenceID;
                personController.PersonModel.assignedVehicleParkingSpaceIndex = transportationVehicle.parkingSpaceIndex;
                if (!personController.PersonModel.isPaused)
                {
                    personController.Launch();
                }
                else
                {
                    personController.Resume();
                }
                personController.AssetHandler.SetAssetFloor(personController.Floor);
                hasDeboardedPerson = true;
            }
            else
            {
                break;
            }
            yield return Utils.RandomMediumWaitForSeconds;
        }
        // A private car or minibus that let no one out at a staff-only parking lot is dismissed.
        if (!hasDeboardedPerson && IsPersonVehicle)
        {
            if (currentTransitStructure is ParkingLotController parkingLotController && parkingLotController.StaffOnlyParking)
            {
                transportationVehicle.isDismissed = true;
            }
        }
        yield return Utils.fourSecondWait;
        transportationVehicle.unloadingComplete = true;
        transportationVehicle.isArriving = false;
        if (transportationVehicle.doorsOpen && currentTransitStructure != null)
        {
            if (((currentTransitStructure as IPersonTransportationObject) as IPersonTransportationObject).StructureType == Enums.StructureType.PersonCarParkingLot)
            {
                yield return StartCoroutine(CloseDoors(currentTransitStructure != null ? currentTransitStructure.UseAlternativeEntry : false));
            }
        }
    }

    /// <summary>
    /// Opens the doors and marks the vehicle as loading, then checks once per frame whether to
    /// stop. With a time limit, boarding stops when the vehicle is full, when the wait reaches 5
    /// game minutes (20 for a bus, 60 for a contractor shuttle), or when the structure is gone.
    /// Without one, it stops when full or when nothing is left to load.
    /// </summary>
    public IEnumerator Boarding(TransportationVehicleController transportationVehicle, bool hasTimeLimit)
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 30))
        {
            yield return StartCoroutine(ResetParkingState());
            yield break;
        }

        if (!transportationVehicle.vehicleModel.doorsOpen)
        {
            yield return StartCoroutine(OpenDoors(currentTransitStructure != null ? currentTransitStructure.UseAlternativeEntry : false));
        }
        transportationVehicle.vehicleModel.isLoading = true;

        DateTime timeStartedWaiting = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        int maxMinutesAllowedToWait = 5;
        if (transportationVehicle.vehicleModel.vehicleType == Enums.VehicleType.Bus)
        {
            maxMinutesAllowedToWait = 20;
        }
        else if (transportationVehicle.vehicleModel.vehicleType == Enums.VehicleType.ContractorShuttle)
        {
            maxMinutesAllowedToWait = 60;
        }

        bool terminateBoarding = false;

        int boardingTerminationCounter = 0;

        while (true)
        {
            if (hasTimeLimit)
            {
                TimeSpan timeSpent = Singleton<TimeController>.Instance.GetCurrentContinuousTime() - timeStartedWaiting;

                if (transportationVehicle.CurrentQuantityLoadedGoods >= transportationVehicle.vehicleModel.maxQuantityLoadedGoods || timeSpent.TotalMinutes >= maxMinutesAllowedToWait || currentTransitStructure == null)
                {
                    terminateBoarding = true;
                }
            }
            else
            {
                if (Mathf.Approximately(transportationVehicle.CurrentQuantityLoadedGoods, transportationVehicle.vehicleModel.maxQuantityLoadedGoods) || currentTransitStructure == null)
                {
                    terminateBoarding = true;
                }
                else if (currentTransitStructure.GetNbrOfObjectsToLoad() == 0)
                {
                    terminateBoarding = true;
                }
            }
            // After stopping, the vehicle leaves only once no objects are still in the middle of
            // loading. Every 251 frames spent waiting for that, the structure is asked to verify
            // its loading objects, and the counter restarts.
            if (terminateBoarding)
            {
                if (CantProceedWithAction(SetCurrentTransitStructure, 0))
                {
                    yield return StartCoroutine(ResetParkingState());
                    yield break;
                }
                boardingTerminationCounter++;
                transportationVehicle.vehicleModel.isLoading = false;
                if (currentTransitStructure.GetNbrOfObjectsBeingLoaded() == 0)
                {
                    yield return Utils.twoSecondWait;
                    if (transportationVehicle.vehicleModel.doorsOpen)
                    {
                        yield return StartCoroutine(CloseDoors(currentTransitStructure != null ? currentTransitStructure.UseAlternativeEntry : false));
                    }
                    break;
                }
                else
                {
                    if (boardingTerminationCounter > 250)
                    {
                        boardingTerminationCounter = 0;
                        currentTransitStructure.VerifyLoadingObjects();
                    }
                }
            } 
            yield return null;
        }
        transportationVehicle.vehicleModel.loadingComplete = true;
    }

    /// <summary>
    /// Splits the shipment into batches of 10, or 1 for delivery boxes. Example: 100 goods make 10
    /// batches. Each batch the structure accepts spawns goods at a cargo door that travel to the
    /// structure's transfer point, and the shipment quantity drops by the batch size. The first
    /// rejected batch ends unloading.
    /// </summary>
    public IEnumerator Unloading(TransportationVehicleModel transportationVehicle)
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 50))
        {
            yield return StartCoroutine(ResetParkingState());
            yield break;
        }
        currentTransitStructure.EnableDisableDeliveryTransferEffect(-1, true);

        SetCurrentShipment();
        if (currentShipment != null)
        {
            currentShipment.isBeingUnloaded = true;

            Enums.DeliveryContainerType shipmentContainerType = currentShipment.containerType;

            Enums.DeliveryContentType shipmentContentType = currentShipment.contentType;

            // Construction material gets a random height when it arrives, and food is destroyed on
            // arrival.
            bool randomizeGoodsHeightOnUnload = shipmentContentType == Enums.DeliveryContentType.ConstructionMaterial;

            bool destroyGoodOnUnload = shipmentContentType == Enums.DeliveryContentType.Food;

            WaitForSeconds timeToWait = new WaitForSeconds(shipmentContainerType == Enums.DeliveryContainerType.DeliveryBox ? Utils.RandomRangeF(0.1f, 0.15f) : Utils.RandomRangeF(0.025f, 0.05f));

            int quantityToAdd = shipmentContainerType == Enums.DeliveryContainerType.DeliveryBox ? 1 : 10;

            int quantityToUnload = Utils.RoundToIntLikeANormalPerson((float)currentShipment.quantity / (float)quantityToAdd);

            for (int i = 0; i < quantityToUnload; i++)
            {
                if (CantProceedWithAction(SetCurrentTransitStructure, 0))
                {
                    yield return StartCoroutine(ResetParkingState());
                    yield break;
                }
                if (currentTransitStructure.AttemptUnloadObject(shipmentContainerType, shipmentContentType, quantityToAdd))
                {
                    GoodsController goodsController = Singleton<AirportDeliveryController>.Instance.GetShipmentGoods(currentShipment.containerType, currentShipment.contentType);
                    goodsController.Position = doorManager.GetRandomCargoDoorPos().position;
                    goodsController.moveData.rotation.eulerAngles = new Vector3(0, 0, Utils.RandomRangeI(0, 359));
                    goodsController.Floor = Floor;
                    goodsController.Launch();
                    StartCoroutine(goodsController.DeliverToTransitObject(currentTransitStructure.GetDeliveryTransferPosition(), randomizeGoodsHeightOnUnload, destroyGoodOnUnload));
                    currentShipment.quantity -= quantityToAdd;
                }
                else
                {
                    break;
                }
                yield return timeToWait;
            }
        }
        currentTransitStructure.EnableDisableDeliveryTransferEffect(-1, false);
        yield return Utils.threeSecondWait;
        transportationVehicle.unloadingComplete = true;
        transportationVehicle.isArriving = false;
    }

    /// <summary>
    /// The structure runs the goods transfer. This coroutine only waits one second, then polls
    /// goodsTransferInProgress every three seconds until it turns false.
    /// </summary>
    public IEnumerator Loading(TransportationVehicleModel transportationVehicle)
    {
        if (CantProceedWithAction(SetCurrentTransitStructure, 30))
        {
            yield return StartCoroutine(ResetParkingState());
            yield break;
        }
        SetCurrentShipment();
        currentTransitStructure.StartGoodsLoadingProcess(this, vehicleModel.parkingSpaceIndex, currentShipment);
        yield return Utils.oneSecondWait;
        while (vehicleModel.goodsTransferInProgress)
        {
            yield return Utils.threeSecondWait;
        }
        transportationVehicle.unloadingComplete = true;
        transportationVehicle.isArriving = false;
    }

    /// <summary>
    /// Chooses a new transit structure by vehicle type. Buses, shuttles, taxis and cars ask
    /// AirportController for an available stop, transfer site or parking lot with cyclic
    /// preference, near this floor position and entrance tunnel. Trucks take their shipment's
    /// delivery object. The chosen structure's ID is saved on the model so it can be reloaded
    /// later.
    /// </summary>
    private void GetTransitStructure()
    {
        SetCurrentWorldEntranceTunnel();
        if (vehicleModel.vehicleType == Enums.VehicleType.Bus)
        {
            currentTransitStructure = Singleton<AirportController>.Instance.GetAvailableTransitStructure(Enums.StructureType.BusStop, Enums.QueueableObjectPreferenceType.Cyclic, FloorPosition, null, worldEntranceTunnel);
        }
        else if (vehicleModel.vehicleType == Enums.VehicleType.ContractorShuttle)
        {
            currentTransitStructure = Singleton<AirportController>.Instance.GetAvailableTransitStructure(Enums.StructureType.ContractorTransferSite, Enums.QueueableObjectPreferenceType.Cyclic, FloorPosition, null, worldEntranceTunnel);
        }
        else if (vehicleModel.vehicleType == Enums.VehicleType.DeliveryTruck)
        {
            SetCurrentShipment();
            if (currentShipment != null)
            {
                currentTransitStructure = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(currentShipment.shipmentDeliveryObjectReferenceID) as ITransportationObject;
            }
            else
            {
                currentTransitStructure = null;
            }
        }
        else if (vehicleModel.vehicleType == Enums.VehicleType.PersonCar || vehicleModel.vehicleType == Enums.VehicleType.MiniBus)
        {
            currentTransitStructure = Singleton<AirportController>.Instance.GetAvailableTransitStructure(vehicleModel.vehicleSubType == Enums.VehicleSubType.Taxi ? Enums.StructureType.TaxiStop : Enums.StructureType.PersonCarParkingLot, Enums.QueueableObjectPreferenceType.Cyclic, FloorPosition, null, worldEntranceTunnel);
        }

        if (currentTransitStructure != null)
        {
            TransportationVehicleModel.currentTransitStructureReferenceID = currentTransitStructure.ReferenceID;
        }
    }

    /// <summary>
    /// Reloads the transit structure from its saved reference ID only when none is cached, then
    /// makes it the dependency object. Trucks carrying food or waste cast to ITransportationObject.
    /// All other lookups use IPersonTransportationObject, so a structure without that interface
    /// resolves to null.
    /// </summary>
    private void SetCurrentTransitStructure()
    {
        if (currentTransitStructure == null)
        {
            bool deliveryStructureOnly = false;
            if (vehicleModel.vehicleType == Enums.VehicleType.DeliveryTruck)
            {
                SetCurrentShipment();
                if (currentShipment != null)
                {
                    deliveryStructureOnly = currentShipment.contentType == Enums.DeliveryContentType.Food || currentShipment.contentType == Enums.DeliveryContentType.Waste;
                }
            }
            currentTransitStructure = !deliveryStructureOnly ? Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(TransportationVehicleModel.currentTransitStructureReferenceID) as IPersonTransportationObject : Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableStructure>(TransportationVehicleModel.currentTransitStructureReferenceID) as ITransportationObject;
        }
        dependencyObject = currentTransitStructure as PlaceableObject;
    }

    //performs resets in the Transportation Vehicle for a specific activity
    private void ResetTransportationVehicleActivity(Enums.TransportationVehicleActivity transportationVehicleActivity, bool activityUnsuccessful)
    {
        if (!TransportationVehicleModel.isAtTransitStructure)
        {
            TransportationVehicleModel.currentTransitStructureReferenceID = "";
            currentTransitStructure = null;
        }

        if (vehicleModel.vehicleType == Enums.VehicleType.DeliveryTruck)
        {
            SetCurrentShipment();
            if (currentShipment != null)
            {
                Singleton<AirportDeliveryController>.Instance.ReportShipmentDeliveryCompletion(currentShipment, !activityUnsuccessful);
            }
        }
        vehicleModel.currentShipmentReferenceID = "";
        currentShipment = null;
        if (activityUnsuccessful)
        {
            if (transportationVehicleActivity == Enums.TransportationVehicleActivity.GoingToAirport)
            {
                // A failure at a checkpoint is recorded in failedCheckPointsList. Example: with 3
                // checkpoints in the world, the first two failures clear recentFailedActivity and
                // set the one-shot ignore flag, so GoingToAirport stays selectable. When the list
                // count equals 3, the vehicle stops arriving.
                if(!string.IsNullOrEmpty(vehicleModel.currentCheckPointReferenceID))
                {
                    failedCheckPointsList.Add(vehicleModel.currentCheckPointReferenceID);
                    if (failedCheckPointsList.Count == Singleton<BuildingController>.Instance.GetNbrOfSpecificStructureTypesInWorld(Enums.StructureType.RoadCheckPoint))
                    {
                        TransportationVehicleModel.isArriving = false;
                    }
                    else
                    {
                        ignoreSetFailedActivity = true;
                        TransportationVehicleModel.recentFailedActivity = Enums.TransportationVehicleActivity.Empty;
                    }
                }
                else
                {
                    TransportationVehicleModel.isArriving = false;
                }
            }
            else if (transportationVehicleActivity == Enums.TransportationVehicleActivity.ParkingAtAirport)
            {
                TransportationVehicleModel.isArriving = false;
                // A failed parking attempt frees this vehicle's parking space at the parking
                // object.
                if (currentParkingObject != null)
                {
                    ((IPersonTransportationObject)currentParkingObject).UnparkVehicle(ReferenceID, VehicleType, vehicleModel.parkingSpaceIndex, false);
                }
            }
        }
        vehicleModel.currentCheckPointReferenceID = "";
        currentCheckPoint = null;
        ForceSetNonReverse();
    }

    //used by the coroutine ActivityDispatcher to periodically check recent failed activity records to determined reset points
    private void AnalyzeRecentlyFailedActivity()
    {
        if (vehicleModel.failedActivityRecordingTime != null)
        {
            TimeSpan failedActivityTimeSpan = Singleton<TimeController>.Instance.GetCurrentContinuousTime() - vehicleModel.failedActivityRecordingTime.Time;

            if (failedActivityTimeSpan.TotalMinutes >= 5.0)
            {
                TransportationVehicleModel.recentFailedActivity = Enums.TransportationVehicleActivity.Empty;
                vehicleModel.failedActivityRecordingTime = null;
            }
        }
    }

    /// <summary>
    /// Only one activity is remembered as failed, so this returns true for every activity except
    /// that one.
    /// </summary>
    protected bool ActivityNotRecentlyFailed(Enums.TransportationVehicleActivity transportationVehicleActivity)
    {
        if (TransportationVehicleModel.recentFailedActivity == transportationVehicleActivity)
        {
            return false;
        }
        return true;
    }

    protected bool ActivityRecentlyFailed(Enums.TransportationVehicleActivity transportationVehicleActivity)
    {
        if (TransportationVehicleModel.recentFailedActivity == transportationVehicleActivity)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Aborting a load or unload at a structure marks both as complete, opens closed doors, unparks
    /// the vehicle and clears isAtTransitStructure. The dispatcher then sees the vehicle as free of
    /// the structure.
    /// </summary>
    private IEnumerator ResetParkingState()
    {
        vehicleModel.loadingComplete = true;
        vehicleModel.unloadingComplete = true;
        if (!vehicleModel.doorsOpen)
        {
            yield return StartCoroutine(OpenDoors());
        }

        UnparkSelf();
        TransportationVehicleModel.isAtTransitStructure = false;
    }
}
