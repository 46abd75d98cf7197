/*
 * Runs one passenger agent as a loop of activities. DetermineNextActivity picks an activity from
 * the passenger's travel direction, zone, flags and needs. GenerateActionList expands it into
 * ordered action descriptions, and ConvertDescriptionsToActions binds each description to a
 * callback or coroutine at the same index of actionList. ProcessNextActivityAction runs those
 * steps one by one, and before each step it checks that the room, desk, item or transit structure
 * the activity needs still exists. Each step ends by calling processNextActivityAction(false). An
 * empty list or a failed check leads to EvaluateActivityExecution, which records repeated
 * failures, resets state and clears isOccupied so the next activity can be chosen.
 */
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;

/// <summary>
/// Extends PersonController by supplying the delegates the base class calls
/// (processNextActivityAction, cancellationAction, restartStaticQueueingAction) and by overriding
/// its lifecycle, interruption, highlighting and investigation hooks. Most per-passenger state
/// lives in PassengerModel rather than in fields of this class.
/// </summary>
public class PassengerController : PersonController
{
    /// <summary>
    /// Backing field for the PassengerModel property. It is public, so it can be assigned from
    /// outside; the property only looks the model up while this field is still null.
    /// </summary>
    public PassengerModel passengerModel;

    public PassengerModel PassengerModel
    {
        get
        {
            // Lazy lookup: the first read with an empty field asks GetModel for the PassengerModel
            // and keeps it, so later reads return the same instance without another lookup.
            if (passengerModel == null)
            {
                passengerModel = GetModel<PassengerModel>();
            }

            return passengerModel;
        }
    }

    /// <summary>
    /// Tells the object pool which pool this controller is taken from and returned to.
    /// </summary>
    public override Enums.ObjectPoolType ObjectPoolType => Enums.ObjectPoolType.Passenger;
    
    /// <summary>
    /// Cached by IsAtGate and IsInDepartureArea from the current flight's default boarding desk.
    /// Once a desk is found, later reads reuse it instead of asking the flight again.
    /// </summary>
    private BoardingDeskController defaultBoardingDesk;

    /// <summary>
    /// Executable counterpart of PassengerModel.currentActionDescriptionList. Slot n holds the
    /// callback or coroutine for description n, and actionListIndex walks the slots in step with
    /// removals from the head of the description list.
    /// </summary>
    private DynamicArray<PassengerActionOrder> actionList;
    
    /// <summary>
    /// Index into actionList of the step now running. It is set to 0 when processing starts, when
    /// an activity ends and when the action lists are rebuilt.
    /// </summary>
    private int actionListIndex;
    
    [UnityEngine.Space]
    [UnityEngine.Header("Interaction objects")]
    public bool nullCheckWithDependencyObject;
    [UnityEngine.Space]
    public bool dependencyCheckResult;
    [UnityEngine.Space]
    public bool allBagsAccountedFor;
    
    /// <summary>
    /// Scratch list reused by AnalyzeRecentlyFailedActivities to collect expired failure records.
    /// The records are removed after the scan, so the index loop over recentlyFailedActivities
    /// never sees that list shift under it.
    /// </summary>
    private List<FailedActivityData> activityRecords;
    /// <summary>
    /// Result object reused by InteractionObjectDependencyIssueFound; its flag and message are
    /// overwritten on every call.
    /// </summary>
    private InteractionDependencyValidationData interactionData;

    public List<PassengerActionOrder> actionListReference;

    /// <summary>
    /// Scratch references: DetermineNextActivity uses the boarding desk one, and DropBags uses the
    /// bag one for the bag being checked in.
    /// </summary>
    private BoardingDeskController tempBoardingDesk;
    private BagController tempBagToCheckIn;

    #region Functions called by PersonController

    /// <summary>
    /// Setup for a pooled passenger. It creates a fresh model, pre-fills the action slots and
    /// points the base class's delegates at this class's methods. Launch must follow before the
    /// passenger acts.
    /// </summary>
    public override void InitializePerson()
    {
        base.InitializePerson();
        
        // The order of these steps matters. PersonModel first receives a new model, the
        // PassengerModel property then initializes the model it resolves, and PersonModel is set
        // again to that instance so the base class and this class read and write the same object.
        PersonModel = new PassengerModel();
        PassengerModel.InitializePassenger(false);

        PersonModel = PassengerModel;

        // Slots are reused for every activity. ConvertDescriptionsToActions writes into
        // actionList.array by index, so there must be at least as many slots as the longest
        // description list; PassingSecurity builds up to 14 descriptions.
        actionList = new DynamicArray<PassengerActionOrder>(32, true);
        
        // Twenty empty orders are added up front, so every index the conversion writes to already
        // holds an order object.
        for (int n = 0; n < 20; n++)
        {
            actionList.Add(new PassengerActionOrder());
        }

        activityRecords = new List<FailedActivityData>();
        interactionData = new InteractionDependencyValidationData();

        // The base class invokes these delegates. processNextActivityAction advances the step
        // list, cancellationAction ends the activity (a true first argument means failure), and
        // restartStaticQueueingAction rebuilds the static-queue steps.
        processNextActivityAction = ProcessNextActivityAction;
        cancellationAction = EvaluateActivityExecution;
        restartStaticQueueingAction = RestartStaticQueueing;
    }

    /// <summary>
    /// Launch order: baggage, selection registration, time and world perception subscriptions, base
    /// launch, and then the activity loop.
    /// </summary>
    public override void Launch()
    {
        // Only newly spawned, activity-running, non-visitor passengers get generated bags.
        // Passengers restored from a save, ignored ones and visitors keep what they have, and
        // their carried assets are deduplicated instead.
        if (!PassengerModel.spawnedFromSerializer && !PassengerModel.ignoreActivityExecution && !PassengerModel.isVisitor)
        {
            GenerateBaggage();
        }
        else
        {
            AssetHandler.CorrectDuplicateCarriedAssets();
        }
        
        Singleton<SelectionController>.Instance.AddClickableObjectToList(this);
        
        // The time system receives RemoveUnclaimedPassengerBaggage so it can call back to destroy
        // this passenger's unclaimed bags.
        PersonPercieveTimeSystem.SubscribeToSystem(
            new PersonPercieveTimeSystem.PersonPercieveTimeData
            {
                referenceBytes = ReferenceBytes,
                passengerModel = PassengerModel,
                removeUnclaimedPassengerBaggage = RemoveUnclaimedPassengerBaggage
            });

        // The world system receives the recently-failed check, plus two callbacks. OnBreakActivity
        // only sets shouldBreakActivity; OnCancelActivity cancels the current activity as a
        // failure with the given message.
        PersonPercieveWorldSystem.SubscribeToSystem(
            new PersonPercieveWorldSystem.PersonPercieveWorldData
            {
                referenceBytes = ReferenceBytes,
                passengerModel = PassengerModel,
                activityNotRecentlyFailed = ActivityNotRecentlyFailed,
                onBreakActivity = OnBreakActivity,
                onCancelActivity = OnCancelActivity
            });
        
        base.Launch();

        // Passengers flagged ignoreActivityExecution are placed and perceived but never choose
        // activities.
        if (!PassengerModel.ignoreActivityExecution)
        {
            Timing.RunCoroutine(InitiateActivityDetermination());
        }
    }

    /// <summary>
    /// Pausing ends the current activity with unsuccessful set to false, so the interrupted
    /// activity is not recorded as failed and takes the success path, which also resolves any open
    /// problem of its kind. EvaluateActivityExecution does nothing if the passenger was not
    /// occupied.
    /// </summary>
    public override void Pause(bool removeFromAirport, bool disable = true)
    {
        base.Pause(removeFromAirport, disable);
        
        cancellationAction(false, "paused");
    }

    /// <summary>
    /// Activity determination restarts only if the base class accepted the resume. The coroutine
    /// still waits for loading to finish before choosing anything.
    /// </summary>
    public override bool Resume()
    {
        bool resumeResult = base.Resume();

        if (resumeResult)
        {
            Timing.RunCoroutine(InitiateActivityDetermination());
        }
        
        return resumeResult;
    }

    /// <summary>
    /// Coroutines stop first, so no running step calls back into the systems this controller is
    /// leaving.
    /// </summary>
    public override void Reset()
    {
        StopAllCoroutines();
        
        PersonNeedUpdateSystem.UnSubscribeFromSystem(Reference);
        PersonPercieveTimeSystem.UnSubscribeFromSystem(Reference);
        PersonPercieveWorldSystem.UnSubscribeFromSystem(Reference);
        
        base.Reset();
    }

    #endregion

    #region Activity determination

    /// <summary>
    /// Entry point of the activity loop, run on Launch and on Resume. It polls until the save game
    /// has loaded: passengers already queueing check every 3 seconds, others after a random medium
    /// wait. It then re-attaches serialized carried assets and either resumes the saved actions or
    /// chooses a new activity.
    /// </summary>
    private IEnumerator<float> InitiateActivityDetermination()
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            if (PassengerModel.isQueueing || PassengerModel.isMovingThroughStaticQueue)
            {
                yield return Timing.WaitForSeconds(3f);
            }
            else
            {
                yield return Timing.WaitForSeconds(Utils.RandomMediumWait);
            }
        }

        // The third argument is true when the passenger is not paused.
        AssetHandler.StartCarryAllSerializedAssets(ReferenceID, MoveData, !PersonModel.isPaused);
        AssetHandler.SetAssetFloor(Floor);

        // A restored passenger with saved action descriptions continues them without regenerating
        // the list, through InitiateActivityActionProcessing(false). One with no saved
        // descriptions is forced unoccupied so DetermineNextActivity starts cleanly.
        if (PassengerModel.spawnedFromSerializer)
        {
            if (PassengerModel.currentActionDescriptionList.Count > 0)
            {
                InitiateActivityActionProcessing(false);
            }
            else
            {
                PassengerModel.isOccupied = false;
                DetermineNextActivity();
            }
        }
        else
        {
            DetermineNextActivity();
        }

        // Set only after the first activity has started, so AttemptDetermineNextActivity ignores
        // requests that arrive earlier.
        activityDeterminationInitialized = true;
    }

    /// <summary>
    /// Called by the base class when a new activity may be chosen. It does nothing while the
    /// passenger is busy, inactive, destroyed or not yet initialized. The this != null test uses
    /// Unity's overloaded equality, which treats a destroyed component as null.
    /// </summary>
    protected override void AttemptDetermineNextActivity()
    {
        if (this != null && gameObject.activeInHierarchy && !PassengerModel.isOccupied && activityDeterminationInitialized)
        {
            DetermineNextActivity();
        }
    }

    /// <summary>
    /// Decision tree for the next activity. Each leaf writes PassengerModel.currentActivity, and
    /// ActivateGenericPassengerActivity then starts it. Visitors, departing and arriving passengers
    /// take separate branches. Most specific choices are gated by ActivityNotRecentlyFailed, so
    /// when the obvious next step failed recently the tree falls back to a leisure or wait
    /// activity.
    /// </summary>
    private void DetermineNextActivity()
    {
        // Expired failure records are dropped first, so the ActivityNotRecentlyFailed checks below
        // see only failures that are still current.
        AnalyzeRecentlyFailedActivities();

        if (!PassengerModel.isVisitor)
        {
            // Departing passengers are first brought in by transport (DeboardingTransport). After
            // that they either leave, when shouldLeaveAirport is set, or progress through
            // check-in, security, passport control and the gate.
            if (PassengerModel.travelDirection == Enums.TravelDirection.Departure)
            {
                if (!PassengerModel.hasDeboarded)
                {
                    PassengerModel.currentActivity = Enums.PassengerActivity.DeboardingTransport;
                }
                else if (PassengerModel.shouldLeaveAirport)
                {
                    // Leaving unwinds the zones outward: the international zone first, then the
                    // secure zone, then the airport from the open zone.
                    if (PassengerModel.currentSpecificZoneType == Enums.SpecificZoneType.InternationalZone &&
                        ActivityNotRecentlyFailed(Enums.PassengerActivity.LeavingInternationalZone))
                    {
                        PassengerModel.currentActivity = Enums.PassengerActivity.LeavingInternationalZone;
                    }
                    else if (PassengerModel.currentSpecificZoneType != Enums.SpecificZoneType.InternationalZone && PassengerModel.currentGenericZoneType == Enums.GenericZoneType.SecureZone)
                    {
                        // If leaving the secure zone failed recently, passport control is tried
                        // instead, but only when the zone area here has at least one passport
                        // checkpoint. A missing area makes the null-conditional comparison false,
                        // so the passenger waits instead.
                        if (ActivityNotRecentlyFailed(Enums.PassengerActivity.LeavingSecureZone))
                        {
                            PassengerModel.currentActivity = Enums.PassengerActivity.LeavingSecureZone;
                        }
                        else if (PassengerModel.currentSpecificZoneType != Enums.SpecificZoneType.InternationalZone && ActivityNotRecentlyFailed(Enums.PassengerActivity.PassingPassportCheckpoint) &&
                            AreaManager<ZoneArea>.GetArea(FloorPosition)?.PassportCheckpointCount > 0)
                        {
                            PassengerModel.currentActivity = Enums.PassengerActivity.PassingPassportCheckpoint;
                        }
                        else
                        {
                            PassengerModel.currentActivity = GetRandomWaitActivity(true);
                        }
                    }
                    else if (PassengerModel.currentGenericZoneType == Enums.GenericZoneType.OpenZone && ActivityNotRecentlyFailed(Enums.PassengerActivity.LeavingAirport))
                    {
                        PassengerModel.currentActivity = Enums.PassengerActivity.LeavingAirport;
                    }
                    else
                    {
                        PassengerModel.currentActivity = GetRandomWaitActivity(false);
                    }
                }
                else
                {
                    // Landside departure: wait while check-in is not open, check in once allowed,
                    // and pass security once checked in and allowed.
                    if (PassengerModel.currentGenericZoneType != Enums.GenericZoneType.SecureZone)
                    {
                        // Not checked in and not yet allowed to check in: spend the time on needs
                        // until check-in opens.
                        if (!PassengerModel.isCheckedIn && !PassengerModel.isAllowedToCheckIn)
                        {
                            PassengerModel.currentActivity = GetLeisureActivity();
                        }
                        else if (PassengerModel.isAllowedToCheckIn && !PassengerModel.isCheckedIn && ActivityNotRecentlyFailed(Enums.PassengerActivity.CheckingIn))
                        {
                            PassengerModel.currentActivity = Enums.PassengerActivity.CheckingIn;
                        }
                        else if (PassengerModel.isCheckedIn && !PassengerModel.hasPassedSecurity && PassengerModel.isAllowedToPassSecurity && ActivityNotRecentlyFailed(Enums.PassengerActivity.PassingSecurity))
                        {
                            PassengerModel.currentActivity = Enums.PassengerActivity.PassingSecurity;
                        }
                        else
                        {
                            PassengerModel.currentActivity = GetRandomWaitActivity(false);
                        }
                    }
                    else if (PassengerModel.currentGenericZoneType == Enums.GenericZoneType.SecureZone)
                    {
                        // The area numbers of the flight's default boarding desk decide whether
                        // the passenger is in the right secure area. -1 stands for no desk and
                        // leads to leaving the secure zone.
                        tempBoardingDesk = PassengerModel.CurrentFlight?.DefaultBoardingDesk;
                        
                        int zoneAreaNumber = tempBoardingDesk != null ? tempBoardingDesk.ZoneAreaNumber : -1;
                        int internationalAreaNumber = tempBoardingDesk != null ? tempBoardingDesk.InternationalAreaNumber : -1;

                        // Passengers who have boarded skip the area comparison. A passenger who
                        // has not boarded and stands in a different zone area than the desk leaves
                        // the secure zone.
                        if (zoneAreaNumber == -1 || (!PassengerModel.hasBoarded && AreaManager<ZoneArea>.GetAreaNumber(PassengerModel.FloorPosition) != zoneAreaNumber))
                        {
                            PassengerModel.currentActivity = Enums.PassengerActivity.LeavingSecureZone;
                        }
                        else if ((PassengerModel.currentSpecificZoneType == Enums.SpecificZoneType.InternationalZone &&
                                  (internationalAreaNumber == -1 || (!PassengerModel.hasBoarded && AreaManager<InternationalArea>.GetAreaNumber(PassengerModel.FloorPosition) != internationalAreaNumber))))
                        {
                            // A passenger in the international zone but outside the desk's
                            // international area, or whose desk has none, leaves the international
                            // zone.
                            PassengerModel.currentActivity = Enums.PassengerActivity.LeavingInternationalZone;
                        }
                        else if (!PassengerModel.hasBoarded && PassengerModel.currentSpecificZoneType != Enums.SpecificZoneType.InternationalZone && internationalAreaNumber > 0 && ActivityNotRecentlyFailed(Enums.PassengerActivity.PassingPassportCheckpoint))
                        {
                            // The desk lies in an international area (number above 0) and the
                            // passenger is outside international zones, so passport control comes
                            // next.
                            PassengerModel.currentActivity = Enums.PassengerActivity.PassingPassportCheckpoint;
                        }
                        else if (PassengerModel.shouldGoToGate)
                        {
                            // Once shouldGoToGate is set, the passenger goes to the gate, boards
                            // when allowed, and rests at the gate while boarding has not opened.
                            if (!IsAtGate && ActivityNotRecentlyFailed(Enums.PassengerActivity.GoingToGate))
                            {
                                PassengerModel.currentActivity = Enums.PassengerActivity.GoingToGate;
                            }
                            else if ((IsAtGate && PassengerModel.isAllowedToBoard) || (PassengerModel.hasBoarded && ActivityNotRecentlyFailed(Enums.PassengerActivity.BoardingAircraft)))
                            {
                                // hasBoarded also selects boarding, so a passenger who passed the
                                // desk but has not yet reached the aircraft picks the activity up
                                // again.
                                PassengerModel.currentActivity = Enums.PassengerActivity.BoardingAircraft;
                            }
                            else if (IsAtGate && !PassengerModel.isAllowedToBoard && ActivityNotRecentlyFailed(Enums.PassengerActivity.Resting))
                            {
                                PassengerModel.currentActivity = Enums.PassengerActivity.Resting;
                            }
                            else
                            {
                                PassengerModel.currentActivity = GetRandomWaitActivity(true);
                            }
                        }
                        else if (!PassengerModel.shouldGoToGate)
                        {
                            // Before being called to the gate, a passenger with unmet needs tends
                            // to them. Otherwise, one who may go to the gate walks there early,
                            // and one already at the gate or in a lounge rests.
                            if (!PassengerModel.feelsFine)
                            {
                                PassengerModel.currentActivity = GetLeisureActivity();
                            }
                            else if (!PassengerModel.isInAirlineLounge && PassengerModel.canGoToGate && !IsAtGate && ActivityNotRecentlyFailed(Enums.PassengerActivity.GoingToGate))
                            {
                                PassengerModel.currentActivity = Enums.PassengerActivity.GoingToGate;
                            }
                            else if (IsAtGate || PassengerModel.isInAirlineLounge)
                            {
                                if (ActivityNotRecentlyFailed(Enums.PassengerActivity.Resting))
                                {
                                    PassengerModel.currentActivity = Enums.PassengerActivity.Resting;
                                }
                                else
                                {
                                    PassengerModel.currentActivity = GetRandomWaitActivity(true);
                                }
                            }
                            else
                            {
                                PassengerModel.currentActivity = GetRandomWaitActivity(true);
                            }
                        }
                    }
                }
            }
            else if (PassengerModel.travelDirection == Enums.TravelDirection.Arrival)
            {
                // Arrivals first deboard the aircraft, then visit the bathroom if needed, leave
                // the international zone, then collect baggage or leave the secure zone, and
                // finally leave the airport.
                if (!PassengerModel.hasDeboarded)
                {
                    PassengerModel.currentActivity = Enums.PassengerActivity.DeboardingAircraft;
                }
                else
                {
                    if (PassengerModel.needs.IsInNeedOfBathroom && ActivityNotRecentlyFailed(Enums.PassengerActivity.UsingBathroom))
                    {
                        PassengerModel.currentActivity = Enums.PassengerActivity.UsingBathroom;
                    }
                    else if (PassengerModel.currentSpecificZoneType == Enums.SpecificZoneType.InternationalZone)
                    {
                        if (ActivityNotRecentlyFailed(Enums.PassengerActivity.LeavingInternationalZone))
                        {
                            PassengerModel.currentActivity = Enums.PassengerActivity.LeavingInternationalZone;
                        }
                        else
                        {
                            PassengerModel.currentActivity = GetRandomWaitActivity(false);
                        }
                    }
                    else if (PassengerModel.currentGenericZoneType == Enums.GenericZoneType.SecureZone)
                    {
                        // Where baggage is claimed depends on the flight's claim area. A claim
                        // area inside the secure zone is used from here; any other claim area
                        // means leaving the secure zone first.
                        if (PassengerModel.hasBaggageToClaim)
                        {
                            if (PassengerModel.CurrentFlight?.BaggageClaimArea?.genericZoneType == Enums.GenericZoneType.SecureZone)
                            {
                                // Claiming starts only after the flight's cargo has reached the
                                // claim area. Until then the passenger moves to the claim area,
                                // and once there fills the wait with needs.
                                if (PassengerModel.CurrentFlight.cargoHasArrivedToCargoClaimArea && ActivityNotRecentlyFailed(Enums.PassengerActivity.ClaimingBaggage))
                                {
                                    PassengerModel.currentActivity = Enums.PassengerActivity.ClaimingBaggage;
                                }
                                else if (!PassengerModel.isAtBaggageClaim && ActivityNotRecentlyFailed(Enums.PassengerActivity.MovingToBaggageClaimArea))
                                {
                                    PassengerModel.currentActivity = Enums.PassengerActivity.MovingToBaggageClaimArea;
                                }
                                else
                                {
                                    PassengerModel.currentActivity = GetLeisureActivity();
                                }
                            }
                            else
                            {
                                if (ActivityNotRecentlyFailed(Enums.PassengerActivity.LeavingSecureZone))
                                {
                                    PassengerModel.currentActivity = Enums.PassengerActivity.LeavingSecureZone;
                                }
                                else
                                {
                                    PassengerModel.currentActivity = GetRandomWaitActivity(false);
                                }
                            }
                        }
                        else
                        {
                            if (ActivityNotRecentlyFailed(Enums.PassengerActivity.LeavingSecureZone))
                            {
                                PassengerModel.currentActivity = Enums.PassengerActivity.LeavingSecureZone;
                            }
                            else
                            {
                                PassengerModel.currentActivity = GetRandomWaitActivity(false);
                            }
                        }
                    }
                    else if (PassengerModel.currentGenericZoneType != Enums.GenericZoneType.SecureZone)
                    {
                        // Landside arrivals with baggage and a flight follow the same claim order.
                        // Others may, with a 25% chance while a need is critical, see to needs
                        // before leaving.
                        if (PassengerModel.hasBaggageToClaim && PassengerModel.CurrentFlight != null)
                        {
                            if (PassengerModel.CurrentFlight.cargoHasArrivedToCargoClaimArea &&
                                ActivityNotRecentlyFailed(Enums.PassengerActivity.ClaimingBaggage))
                            {
                                PassengerModel.currentActivity = Enums.PassengerActivity.ClaimingBaggage;
                            }
                            else if (!PassengerModel.isAtBaggageClaim &&
                                     ActivityNotRecentlyFailed((Enums.PassengerActivity.MovingToBaggageClaimArea)))
                            {
                                PassengerModel.currentActivity = Enums.PassengerActivity.MovingToBaggageClaimArea;
                            }
                            else
                            {
                                PassengerModel.currentActivity = GetLeisureActivity();
                            }
                        }
                        else if (PassengerModel.needs.NeedIsCritical && Utils.ChanceOccured(0.25f))
                        {
                            PassengerModel.currentActivity = GetLeisureActivity();
                        }
                        else if (ActivityNotRecentlyFailed(Enums.PassengerActivity.LeavingAirport))
                        {
                            PassengerModel.currentActivity = Enums.PassengerActivity.LeavingAirport;
                        }
                        else
                        {
                            PassengerModel.currentActivity = GetRandomWaitActivity(true);
                        }
                    }
                }
            }
        }
        else
        {
            // Visitors arrive by transport and stay until two hours have passed or visiting stops
            // being allowed.
            if (!PassengerModel.hasDeboarded)
            {
                PassengerModel.currentActivity = Enums.PassengerActivity.DeboardingTransport;
            }
            else
            {
                if (!PassengerModel.shouldLeaveAirport)
                {
                    // Set once and then kept. For an arrival at 10:00, HoursSpentAtAirport is 1.98
                    // at 11:59 and 2.0 at 12:00, when shouldLeaveAirport turns true and is no
                    // longer re-evaluated.
                    PassengerModel.shouldLeaveAirport = HoursSpentAtAirport >= 2;
                }
                
                if (PassengerModel.shouldLeaveAirport || !IsVisitAllowed)
                {
                    if (ActivityNotRecentlyFailed(Enums.PassengerActivity.LeavingAirport))
                    {
                        PassengerModel.currentActivity = Enums.PassengerActivity.LeavingAirport;
                    }
                    else
                    {
                        PassengerModel.currentActivity = GetRandomWaitActivity(true);
                    }
                }
                else
                {
                    PassengerModel.currentActivity = GetLeisureActivity();
                }
            }
        }
        
        // An activity left at Empty is not started; see ActivateGenericPassengerActivity.
        ActivateGenericPassengerActivity();
    }

    /// <summary>
    /// Picks what to do with spare time, in this priority order: path-trouble fallbacks, airline
    /// lounge, bathroom, eating, snacking, throwing trash, resting, fun, then a random wait
    /// activity. pathErrorCounter overrides everything: 1 to 5 gives WalkingAround and 6 or more
    /// gives Wandering, so a counter of 3 gives WalkingAround.
    /// </summary>
    private Enums.PassengerActivity GetLeisureActivity()
    {
        if (pathErrorCounter > 0)
        {
            if (pathErrorCounter > 5)
            {
                return Enums.PassengerActivity.Wandering;
            }
            
            return Enums.PassengerActivity.WalkingAround;
        }

        // Only wealthy departing passengers outside a lounge go to one, and only when the lounge
        // upgrade exists and businesses are open.
        if (!PassengerModel.isInAirlineLounge && PassengerModel.travelDirection == Enums.TravelDirection.Departure && PassengerModel.wealthClass == Enums.PersonWealthClass.High &&
            ActivityNotRecentlyFailed(Enums.PassengerActivity.MovingToAirlineLounge) && AirportController.hasAirlineLoungeUpgrade && AirportController.isBusinessOpenHours)
        {
            return Enums.PassengerActivity.MovingToAirlineLounge;
        }

        if (PassengerModel.needs.IsInNeedOfBathroom && ActivityNotRecentlyFailed(Enums.PassengerActivity.UsingBathroom))
        {
            return Enums.PassengerActivity.UsingBathroom;
        }

        if (WantsEat)
        {
            return Enums.PassengerActivity.Eating;
        }

        if (PassengerModel.needs.WantsSnack && ActivityNotRecentlyFailed(Enums.PassengerActivity.Snacking))
        {
            return Enums.PassengerActivity.Snacking;
        }
        
        if (PassengerModel.isCarryingTrash && ActivityNotRecentlyFailed(Enums.PassengerActivity.ThrowingTrash))
        {
            return Enums.PassengerActivity.ThrowingTrash;
        }

        // A tired passenger who may go to the gate and is not there yet walks to the gate instead
        // of resting where they stand.
        if (PassengerModel.needs.IsTired && ActivityNotRecentlyFailed(Enums.PassengerActivity.Resting))
        {
            if (!PassengerModel.isInAirlineLounge && PassengerModel.canGoToGate && !IsAtGate && ActivityNotRecentlyFailed(Enums.PassengerActivity.GoingToGate))
            {
                return Enums.PassengerActivity.GoingToGate;
            }

            return Enums.PassengerActivity.Resting;
        }

        if (PassengerModel.needs.WantsHaveFun)
        {
	        // Inside a lounge, the wish for fun is met by resting 90% of the time.
	        if (PassengerModel.isInAirlineLounge && Utils.ChanceOccured(0.9f) && ActivityNotRecentlyFailed(Enums.PassengerActivity.Resting))
	        {
		        return Enums.PassengerActivity.Resting;
	        }
	        
            if (WantsShop(true))
            {
                return Enums.PassengerActivity.Shopping;
            }
            
            return GetRandomWaitActivity(true);
        }
        
        return GetRandomWaitActivity(true);
    }

    /// <summary>
    /// Fallback when nothing specific applies; inside an airline lounge the answer is always
    /// Resting. Otherwise, with sitting allowed and Resting not recently failed, 95% rest. A
    /// departing passenger in the departure area but not at the gate heads there. Of the rest, 50%
    /// stand still, 25% walk around, and the last 25% check the flight status or get information
    /// (12.5% each). If GettingInformation failed recently, that last 25% wanders instead.
    /// </summary>
    private Enums.PassengerActivity GetRandomWaitActivity(bool isAllowedToSit)
    {
        if (pathErrorCounter > 0)
        {
            if (pathErrorCounter > 5)
            {
                return Enums.PassengerActivity.Wandering;
            }
            
            return Enums.PassengerActivity.WalkingAround;
        }

        if (!PassengerModel.isInAirlineLounge)
        {
            if (isAllowedToSit && Utils.ChanceOccured(.95f) && ActivityNotRecentlyFailed(Enums.PassengerActivity.Resting))
            {
                return Enums.PassengerActivity.Resting;
            }

            if (PassengerModel.travelDirection == Enums.TravelDirection.Departure && ActivityNotRecentlyFailed(Enums.PassengerActivity.GoingToGate) && !IsAtGate && IsInDepartureArea)
            {
                return Enums.PassengerActivity.GoingToGate;
            }

            if (Utils.ChanceOccured(0.5f))
            {
                return Enums.PassengerActivity.StandingStill;
            }

            if (Utils.ChanceOccured(0.5f))
            {
                return Enums.PassengerActivity.WalkingAround;
            }

            if (ActivityNotRecentlyFailed(Enums.PassengerActivity.GettingInformation))
            {
                if (Utils.ChanceOccured(0.5f))
                {
                    return Enums.PassengerActivity.CheckingFlightStatus;
                }

                return Enums.PassengerActivity.GettingInformation;
            }
            
            return Enums.PassengerActivity.Wandering;
        }

        return Enums.PassengerActivity.Resting;
    }

    /// <summary>
    /// Starts the chosen activity. For Empty, nothing starts and the whole recently-failed list is
    /// cleared, so the next determination may retry every activity.
    /// </summary>
    protected void ActivateGenericPassengerActivity()
    {
        if (PassengerModel.currentActivity == Enums.PassengerActivity.Empty)
        {
            PassengerModel.recentlyFailedActivities.Clear();
            return;
        }

        InitiateActivityActionProcessing(true);
    }

    /// <summary>
    /// Common start for fresh and restored activities. It marks the passenger occupied, rewinds to
    /// the first step, optionally rebuilds the description list, binds the steps and runs the first
    /// one. A restored passenger passes false so the saved descriptions are kept.
    /// </summary>
    private void InitiateActivityActionProcessing(bool generateActivityActionList)
    {
        PassengerModel.isOccupied = true;
        actionListIndex = 0;

        if (generateActivityActionList)
        {
            GenerateActionList();
        }

        ConvertDescriptionsToActions();
        ProcessNextActivityAction(true);
    }

    #endregion

    #region Helper functions

    /// <summary>
    /// True only for a hungry passenger who is not leaving and has not recently failed to eat. Food
    /// must also be available, either through the food upgrade or in a lounge once the
    /// UltimateCommercialLicense project is complete, and businesses must be open.
    /// </summary>
    protected bool WantsEat
    {
        get
        {
            if (!PassengerModel.shouldLeaveAirport && PassengerModel.needs.IsHungry && ActivityNotRecentlyFailed(Enums.PassengerActivity.Eating))
            {
                if (AirportController.hasFoodUpgrade || (PassengerModel.isInAirlineLounge && Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.UltimateCommercialLicense)))
                {
                    return AirportController.isBusinessOpenHours;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Reads and refreshes PassengerModel.isAtGate, and a stored true wins. Otherwise the flag is
    /// recomputed only while shouldGoToGate is set and a default boarding desk is known: same floor
    /// and within GetMaxDistanceByTimeDeadline, which is 35 units while heading to the gate.
    /// </summary>
    protected bool IsAtGate
    {
        get
        {
            if (PassengerModel.isAtGate)
            {
                return true;
            }
            
            if (PassengerModel.shouldGoToGate)
            {
                if (defaultBoardingDesk == null)
                {
                    defaultBoardingDesk = PassengerModel.CurrentFlight?.DefaultBoardingDesk;
                }

                if (defaultBoardingDesk != null)
                {
                    PassengerModel.isAtGate = (Floor == defaultBoardingDesk.Floor && Utils.GetDistance2D(defaultBoardingDesk.Position, Position) < GetMaxDistanceByTimeDeadline());
                }
                else
                {
                    return PassengerModel.isAtGate;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Used to ask for gate seating when searching for a seat. It needs a 95% roll, presence at the
    /// gate, and that the previous attempt did not just fail at resting.
    /// </summary>
    protected bool PreferGateSeating
    {
        get
        {
            return Utils.ChanceOccured(0.95f) && IsAtGate && PassengerModel.justNowFailedActivity != Enums.PassengerActivity.Resting;
        }
    }

    /// <summary>
    /// True when both the security area number and the international area number match those of the
    /// flight's default boarding desk; false when there is no desk.
    /// </summary>
    protected bool IsInDepartureArea
    {
        get
        {
            if (defaultBoardingDesk == null)
            {
                defaultBoardingDesk = PassengerModel.CurrentFlight?.DefaultBoardingDesk;
            }

            return defaultBoardingDesk != null && (PassengerModel.SecurityAreaNumber == defaultBoardingDesk.ZoneAreaNumber && PassengerModel.InternationalAreaNumber == defaultBoardingDesk.InternationalAreaNumber);
        }
    }

    /// <summary>
    /// Fractional game hours since arrival; 90 minutes gives 1.5.
    /// </summary>
    private float HoursSpentAtAirport => (float)((Singleton<TimeController>.Instance.GetCurrentContinuousTime() - PassengerModel.timeArrivedAtAirport.Time).TotalHours);

    /// <summary>
    /// Visiting requires the airport setting, an open airport, visiting hours and no leave order,
    /// all at once.
    /// </summary>
    private bool IsVisitAllowed => (Singleton<AirportController>.Instance.AirportData.allowVisitors && Singleton<AirportController>.Instance.IsAirportOpen && AirportController.isVisitingHours && !AirportController.visitorsShouldLeave);

    #endregion
    
    #region Action Execution

    /// <summary>
    /// Arrived passengers who have left the aircraft may be moved directly over a larger distance
    /// of 10 units; everyone else uses the base value.
    /// </summary>
    protected override float MaxDirectAdjustmentDistance => PassengerModel.travelDirection == Enums.TravelDirection.Arrival && PassengerModel.hasDeboarded ? 10f : base.MaxDirectAdjustmentDistance;

    /// <summary>
    /// Advances the step list. On a later iteration the finished head description is removed and
    /// actionListIndex moves on, so description 0 and slot actionListIndex keep naming the same
    /// step. For example, with [A, B, C] and A done, the list becomes [B, C] and index 1 runs B.
    /// Before each step the activity's dependencies are checked, and the step then runs as a
    /// coroutine, as a direct call, or is skipped.
    /// </summary>
    public void ProcessNextActivityAction(bool isFirstIteration)
    {
        if (!isFirstIteration)
        {
            if (PassengerModel.currentActionDescriptionList.Count > 0)
            {
                PassengerModel.currentActionDescriptionList.RemoveAt(0);
            }
            
            //cancels activity if no more actions are queued
            if (PassengerModel.currentActionDescriptionList.Count == 0)
            {
                cancellationAction(false, "success");
                return;
            }

            actionListIndex++;
        }

        // RestartStaticQueueing and AdaptCheckInProcedure rebuild both lists and set
        // actionsHasBeenReset. The index rewinds so stepping starts from the first slot again.
        if (actionsHasBeenReset)
        {
            actionListIndex = 0;
            actionsHasBeenReset = false;
        }
        
        // Checked before every step, so a room, desk or vehicle stop removed mid-activity ends the
        // activity at the next step with the matching message.
        interactionData = InteractionObjectDependencyIssueFound();

        if (interactionData.interactionDependencyIssueFound)
        {
            cancellationAction(true, interactionData.interactionDependencyIssueMessage);
            return;
        }

        // The dependency check can itself rebuild the lists, because a found automated check-in
        // desk calls AdaptCheckInProcedure and sets actionsHasBeenReset again. In that case the
        // call restarts as a first iteration instead of running a stale slot.
        if (!actionsHasBeenReset)
        {
            if (actionList.array[actionListIndex].coroutineAction != null)
            {
                // The handle is kept in parentCoroutine, which later steps pass to GoToPosition.
                parentCoroutine = Timing.RunCoroutine(actionList.array[actionListIndex].coroutineAction);
            }
            else if (actionList.array[actionListIndex].directAction != null)
            {
                // Direct actions end either by calling processNextActivityAction themselves or by
                // starting a walk or wait whose completion callback does.
                actionList.array[actionListIndex].directAction();
            }
            else
            {
                //if there is no action defined for a given action order, recursion is used to move on to the next.
                ProcessNextActivityAction(false);
            }
        }
        else
        {
            ProcessNextActivityAction(true);
        }
    }

    /// <summary>
    /// Completion callback passed to GoToPosition and Wait; it always advances as a non-first
    /// iteration.
    /// </summary>
    protected override void InvokeProcessNextActivityAction()
    {
        processNextActivityAction(false);
    }

    /// <summary>
    /// Ends the current activity once; calls while not occupied are ignored. A failure is recorded
    /// only after the same activity fails twice in a row: the first failure sets
    /// justNowFailedActivity, and the second identical one adds a recently-failed record and clears
    /// it. For example, Resting fails, is chosen again and fails again, and only then is Resting
    /// blocked until AnalyzeRecentlyFailedActivities expires the record.
    /// </summary>
    private void EvaluateActivityExecution(bool activityUnsuccessful, string evaluationMessage)
    {
        if (PassengerModel.isOccupied)
        {
            shouldBreakActivity = false;

            if (activityUnsuccessful)
            {
                if (PassengerModel.justNowFailedActivity == PassengerModel.currentActivity)
                {
                    // The record marks a path issue when a path was requested and not found. It
                    // keeps the latest path nodes' positions, or the model's start and final
                    // positions, for InvokeInvestigationState.
                    AddActivityAsRecentlyFailed(PassengerModel.currentActivity, hasRequestedPath && !pathFound, latestStartNode != null ? latestStartNode.worldPosition : PassengerModel.startPosition, latestTargetNode != null ? latestTargetNode.worldPosition : PassengerModel.finalPosition);
                    PassengerModel.justNowFailedActivity = Enums.PassengerActivity.Empty;
                }
                else
                {
                    PassengerModel.justNowFailedActivity = PassengerModel.currentActivity;
                }
            }
            else
            {
                // Success closes any open problem report of the kind this activity produces.
                AttemptResolvePassengerProblem(PassengerModel.currentActivity);

                // "justNowFailedActivity" indicates that a certain activity has been executed on the immediately previous iteration.
                // It shouldn't be the case that it is the same as "currentActivity", as this would give the impression of repetition.
                // For that reason, they should always be different.
                if (PassengerModel.currentActivity == PassengerModel.justNowFailedActivity)
                {
                    PassengerModel.justNowFailedActivity = Enums.PassengerActivity.Empty;
                }
            }

            // Reset runs before currentActivity is cleared, because it receives the finished
            // activity and uses it to decide which state to undo.
            ResetPassengerActivity(PassengerModel.currentActivity, activityUnsuccessful);
            
            PassengerModel.currentActivity = Enums.PassengerActivity.Empty;
            PassengerModel.currentActionDescriptionList.Clear();
            
            PassengerModel.personAnimationData.Idle();

            actionListIndex = 0;

            // Clearing isOccupied last lets AttemptDetermineNextActivity choose the next activity.
            PassengerModel.isOccupied = false;
        }
    }
    
    /// <summary>
    /// Rebuilds PassengerModel.currentActionDescriptionList for currentActivity. Before the switch,
    /// it drops gate presence for activities that leave the gate, and drops lounge or baggage-claim
    /// membership when the room no longer matches or the activity does not belong there. Queue
    /// steps come from GenerateQueueActions: static queues add three and dynamic queues add one.
    /// </summary>
    private void GenerateActionList()
    {
        PassengerModel.currentActionDescriptionList.Clear();

        // Choosing to leave the airport is final; the flag stays set even if this attempt fails.
        if (PassengerModel.currentActivity == Enums.PassengerActivity.LeavingAirport)
        {
            PassengerModel.shouldLeaveAirport = true;
        }

        // Boarding, resting, wandering and standing still keep the passenger at the gate; any
        // other activity clears isAtGate.
        if (IsAtGate && PassengerModel.currentActivity != Enums.PassengerActivity.BoardingAircraft
                     && PassengerModel.currentActivity != Enums.PassengerActivity.Resting
                     && PassengerModel.currentActivity != Enums.PassengerActivity.Wandering
                     && PassengerModel.currentActivity != Enums.PassengerActivity.StandingStill)
        {
            ResetPassengerGatePrecense();
        }

        if (PassengerModel.isInAirlineLounge || PassengerModel.isAtBaggageClaim)
        {
            bool attemptRoomReset = false;
            
            SetCurrentRoom();

            // Lounge members must be in the lounge or a bathroom, and claim-area members in the
            // claim area. A missing room also resets membership.
            if (currentRoom == null || (PassengerModel.isInAirlineLounge && currentRoom.roomType != Enums.RoomType.AirlineLounge && currentRoom.roomType != Enums.RoomType.Bathroom) || (PassengerModel.isAtBaggageClaim && currentRoom.roomType != Enums.RoomType.BaggageClaimArea))
            {
                attemptRoomReset = true;
            }
            else if (PassengerModel.isInAirlineLounge && PassengerModel.currentActivity != Enums.PassengerActivity.UsingBathroom && PassengerModel.currentActivity != Enums.PassengerActivity.ThrowingTrash &&
                        PassengerModel.currentActivity != Enums.PassengerActivity.Eating && PassengerModel.currentActivity != Enums.PassengerActivity.Resting)
            {
                // Inside the lounge, only bathroom, trash, eating and resting keep the passenger a
                // lounge member.
                attemptRoomReset = true;
            }
            else if (PassengerModel.isAtBaggageClaim && PassengerModel.currentActivity != Enums.PassengerActivity.Resting && PassengerModel.currentActivity != Enums.PassengerActivity.StandingStill &&
                     PassengerModel.currentActivity != Enums.PassengerActivity.Wandering && PassengerModel.currentActivity != Enums.PassengerActivity.WalkingAround)
            {
                // At the baggage claim, only resting, standing still, wandering and walking around
                // keep the membership.
                attemptRoomReset = true;
            }

            if (attemptRoomReset)
            {
                ResetPassengerRoom();
            }
        }
        
        switch (PassengerModel.currentActivity)
        {
            // Arriving by transport: step off the vehicle, collect checked bags from its cargo
            // point when carrying any, then walk through the transit structure.
            case Enums.PassengerActivity.DeboardingTransport:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.DeboardingTransportationVehicle);

                if (IsCarryingAssetByContainer(Enums.DeliveryContainerType.CheckedInBaggage))
                {
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToTransportVehicleBaggageClaimPoint);
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.ClaimingTransportationVehicleBaggage);
                }
              
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToTransitStructureDeboarding);
                break;
            }
            // Always generated as the manual desk sequence. The dependency check may switch it to
            // the automated sequence once it finds a self-service desk.
            case Enums.PassengerActivity.CheckingIn:
            {
                PassengerModel.hasAttemptedToCheckIn = true;

                Singleton<AirportController>.Instance.RegisterPersonDepartureTransitAttempt(true);

                GenerateCheckInActions(false);
                
                break;
            }
            case Enums.PassengerActivity.PassingSecurity:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InitiatingPassSecurity);
                // Security uses a static queue and, being a SecurityCheckpoint, gets no
                // desk-interaction steps from GenerateQueueActions.
                GenerateQueueActions(Enums.QueueType.Static, Enums.ItemType.SecurityCheckpoint);

                // The X-ray drop and pick-up steps are included only when the asset check for
                // Unspecified containers returns true; shouldProcessObjectThroughSecurity is set
                // along with them.
                if (IsCarryingAssetByContainer(Enums.DeliveryContainerType.Unspecified))
                {
                    PassengerModel.shouldProcessObjectThroughSecurity = true;
                    
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.WaitingForXRayDropBagPointAvailability);
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToXRayDropBagPoint);
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.DroppingBagAtXRay);
                }

                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.WaitingForMetalDetectorAvailability);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToMetalDetectorEntryPoint);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.EnteringMetalDetector);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingThroughMetalDetector);

                if (IsCarryingAssetByContainer(Enums.DeliveryContainerType.Unspecified))
                {
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToXRayBagPickUpPoint);
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.PickingUpBagAtXRay);
                }
                
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.LeavingSecurity);
                
                break;
            }
            // Both directions share these steps. The desk's passthroughDirection, read in
            // TransitionPassportCheckpoint, decides whether international access is granted or
            // removed.
            case Enums.PassengerActivity.PassingPassportCheckpoint:
            case Enums.PassengerActivity.LeavingInternationalZone:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InitiatingPassPassportCheckpoint);
                GenerateQueueActions(Enums.QueueType.Static, Enums.ItemType.PassportDesk);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.TransitioningPassportCheckpoint);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.LeavingPassportCheckpoint);
                break;
            }
            // Ten steps: walk to the bathroom; use a relief item, with open and close steps on
            // entering and leaving; then move to and use a further interaction item; then leave.
            case Enums.PassengerActivity.UsingBathroom:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToRoom);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToReliefItem);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.EnteringOpenReliefItem);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.EnteringCloseReliefItem);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InteractingWithReliefItem);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.LeavingOpenReliefItem);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.LeavingCloseReliefItem);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToInteractionItem);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InteractingWithInteractionItem);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.LeavingBathroom);

                break;
            }
            // Outside a lounge, food comes from a cafe counter through a dynamic queue; inside,
            // from a food item. Either way, a second MovingToInteractionItem precedes the Eating
            // and LeavingEatingSeat steps.
            case Enums.PassengerActivity.Eating:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InitiatingEating);

                if (!PassengerModel.isInAirlineLounge)
                {
                    GenerateQueueActions(Enums.QueueType.Dynamic, Enums.ItemType.CafeCounter);
                }
                else
                {
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToInteractionItem);
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InteractingWithInteractionItem);
                }

                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToInteractionItem);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.Eating);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.LeavingEatingSeat);

                break;
            }
            case Enums.PassengerActivity.Snacking:
            case Enums.PassengerActivity.ThrowingTrash:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToInteractionItem);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InteractingWithInteractionItem);

                break;
            }
            case Enums.PassengerActivity.CheckingFlightStatus:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToInteractionItem);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InteractingWithInteractionItem);

                break;
            }
            case Enums.PassengerActivity.Resting:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToInteractionItem);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.Resting);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.LeavingRestingItem);

                break;
            }
            // Browsing comes first and paying at the shop counter queue second. Shop switches the
            // item dependency to Desks before the queue steps run.
            case Enums.PassengerActivity.Shopping:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToRoom);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.Shopping);
                GenerateQueueActions(Enums.QueueType.Dynamic, Enums.ItemType.ShopCounter);

                break;
            }
            // Entering the lounge is modelled as a dynamic queue at an information desk.
            case Enums.PassengerActivity.MovingToAirlineLounge:
            {
                GenerateQueueActions(Enums.QueueType.Dynamic, Enums.ItemType.InformationDesk);

                break;
            }
            case Enums.PassengerActivity.GettingInformation:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InitiateGettingInformation);
                GenerateQueueActions(Enums.QueueType.Dynamic, Enums.ItemType.InformationDesk);

                break;
            }
            case Enums.PassengerActivity.StandingStill:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.StandingStill);
                break;
            }
            case Enums.PassengerActivity.Wandering:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.Wandering);
                break;
            }
            case Enums.PassengerActivity.WalkingAround:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.WalkingAround);
                break;
            }
            case Enums.PassengerActivity.GoingToGate:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToGateArea);
                break;
            }
            // A passenger who has already boarded at the desk skips the desk steps. For a remote
            // stand without a transfer vehicle yet, the transit-structure steps are added.
            case Enums.PassengerActivity.BoardingAircraft:
            {
                if (!PassengerModel.hasBoarded)
                {
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InitiatingAircraftBoarding);
                    GenerateQueueActions(Enums.QueueType.Dynamic, Enums.ItemType.BoardingDesk);
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.FinishingAircraftBoarding);
                }

                if (PassengerModel.CurrentFlight.Stand.isRemote && !PassengerModel.isOnTransferringVehicle)
                {
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToTransitStructureBoardingPoint);
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.WaitingForTransportationVehicle);
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.BoardingTransferVehicleAtTransitStructure);
                }
                else
                {
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.BoardingAircraft);
                }

                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.BoardingAircraft);
                break;
            }
            case Enums.PassengerActivity.DeboardingAircraft:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.DeboardingAircraft);
                break;
            }
            case Enums.PassengerActivity.MovingToBaggageClaimArea:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToRoom);
                break;
            }
            // Passengers already in the claim area skip the room move.
            case Enums.PassengerActivity.ClaimingBaggage:
            {
                if (!PassengerModel.isAtBaggageClaim)
                {
                    PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToRoom);
                }
                
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToConveyorBelt);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.WaitingForBaggageToAppear);
                break;
            }
            case Enums.PassengerActivity.LeavingSecureZone:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToSecureZoneExitEntryPoint);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingThroughSecureZoneExit);
                break;
            }
            // Leaving means walking to the transit structure's boarding point, waiting for a
            // vehicle and getting in.
            case Enums.PassengerActivity.LeavingAirport:
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToTransitStructureBoardingPoint);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.WaitingForTransportationVehicle);
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.BoardingTransportationVehicle);
                break;
            }
        }
    }

    /// <summary>
    /// Builds the check-in steps. The automated form first self-checks-in at a self check-in desk
    /// unless already done, and adds the bag-drop sequence only when carrying checked baggage. The
    /// manual form always uses the bag-drop sequence through a static queue. For example, automated
    /// with carry-on only gives InitiatingSelfCheckIn, MovingThroughDynamicQueue,
    /// WaitingForDeskInteractionPoint, InteractingWithDesk, LeavingQueue, CompleteSelfCheckIn.
    /// </summary>
    private void GenerateCheckInActions(bool isAutomated)
    {
        if (isAutomated && !PassengerModel.isSelfCheckedIn)
        {
            PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InitiatingSelfCheckIn);
            GenerateQueueActions(Enums.QueueType.Dynamic, Enums.ItemType.SelfCheckInDesk);
            PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.CompleteSelfCheckIn);
        }
        
        if (!isAutomated || AssetHandler.IsCarryingAsset(Enums.DeliveryContainerType.CheckedInBaggage))
        {
            PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InitiatingCheckIn);
            GenerateQueueActions(isAutomated ? Enums.QueueType.Dynamic : Enums.QueueType.Static, Enums.ItemType.CheckInDesk);
            PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.CheckingIn);
            PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.DroppingBags);
        }
    }

    /// <summary>
    /// Appends queue steps. Static queues walk to the entry point, enter and move through; dynamic
    /// ones use a single step. Every desk except a security checkpoint adds waiting for and using
    /// an interaction point. For example, ShopCounter with a dynamic queue gives
    /// MovingThroughDynamicQueue, WaitingForDeskInteractionPoint, InteractingWithDesk,
    /// LeavingQueue.
    /// </summary>
    private void GenerateQueueActions(Enums.QueueType queueType, Enums.ItemType itemType)
    {
        if (queueType == Enums.QueueType.Static)
        {
            PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingToQueueEntryPoint);
            PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.EnteringQueue);
            PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingThroughStaticQueue);
        }
        else
        {
            PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.MovingThroughDynamicQueue);
        }

        //desk interaction for any desk that isn't the security checkpoint
        if (itemType != Enums.ItemType.SecurityCheckpoint)
        {
            PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.WaitingForDeskInteractionPoint);
            PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.InteractingWithDesk);

            //check-in, passport and boarding desks have no separate leave queue action
            if (itemType != Enums.ItemType.CheckInDesk && itemType != Enums.ItemType.PassportDesk && itemType != Enums.ItemType.BoardingDesk)
            {
                PassengerModel.currentActionDescriptionList.Add(Enums.PassengerAction.LeavingQueue);
            }
        }
    }

    /// <summary>
    /// Binds each description to its executable step at the same index. Every slot is cleared
    /// first, so bindings left from a longer previous activity cannot run. A description with no
    /// case keeps null bindings, and ProcessNextActivityAction skips it.
    /// </summary>
    private void ConvertDescriptionsToActions()
    {
        #region Removing all coroutines and direct actions

        for (int n = 0; n < actionList.Length; n++)
        {
            PassengerActionOrder actionData = actionList.array[n];
        
            actionData.coroutineAction = null;
            actionData.directAction = null;
        }
        
        #endregion

        #region Converting state data into interaction functions
        
        // Coroutine steps are bound by calling their iterator methods now. C# iterator bodies do
        // not run until the coroutine is started, and each iterator instance can be run only once.
        Enums.PassengerAction[] playedActions = PassengerModel.currentActionDescriptionList.ToArray();
        for (int n = 0; n < playedActions.Length; n ++)
        {
            actionList.array[n].passengerAction = playedActions[n];

            switch (playedActions[n])
            {
                case Enums.PassengerAction.MovingToQueueEntryPoint:
                {
                    actionList.array[n].directAction = MoveToQueueEntryPoint;
                    break;
                }
                case Enums.PassengerAction.EnteringQueue:
                {
                    actionList.array[n].coroutineAction = EnterQueue();
                    break;
                }
                case Enums.PassengerAction.MovingThroughStaticQueue:
                {
                    actionList.array[n].coroutineAction = MoveThroughStaticQueue();
                    break;
                }
                case Enums.PassengerAction.MovingThroughDynamicQueue:
                {
                    actionList.array[n].directAction = MoveThroughDynamicQueue;
                    break;
                }
                case Enums.PassengerAction.WaitingForDeskInteractionPoint:
                {
                    actionList.array[n].coroutineAction = WaitForDeskInteractionPoint();
                    break;
                }
                case Enums.PassengerAction.InteractingWithDesk:
                {
                    actionList.array[n].directAction = InteractWithDesk;
                    break;
                }
                case Enums.PassengerAction.LeavingQueue:
                {
                    actionList.array[n].directAction = LeaveQueue;
                    break;
                }
                case Enums.PassengerAction.DeboardingTransportationVehicle:
                {
                    actionList.array[n].directAction = DeboardTransportationVehicle;
                    break;
                }
                case Enums.PassengerAction.MovingToTransportVehicleBaggageClaimPoint:
                {
                    actionList.array[n].directAction = MoveToTransportVehicleBaggageClaimPoint;
                    break;
                }
                case Enums.PassengerAction.ClaimingTransportationVehicleBaggage:
                {
                    actionList.array[n].coroutineAction = ClaimTransportationVehicleBaggage();
                    break;
                }
                case Enums.PassengerAction.MovingToTransitStructureDeboarding:
                {
                    actionList.array[n].directAction = MoveToTransitStructureDeboarding;
                    break;
                }
                case Enums.PassengerAction.InitiatingCheckIn:
                {
                    actionList.array[n].directAction = InitiateCheckIn;
                    break;
                }
                case Enums.PassengerAction.InitiatingSelfCheckIn:
                {
                    actionList.array[n].directAction = InitiateSelfCheckIn;
                    break;
                }
                case Enums.PassengerAction.CompleteSelfCheckIn:
                {
                    actionList.array[n].directAction = CompleteSelfCheckIn;
                    break;
                }
                case Enums.PassengerAction.CheckingIn:
                {
                    actionList.array[n].coroutineAction = CheckingIn();
                    break;
                }
                case Enums.PassengerAction.DroppingBags:
                {
                    actionList.array[n].coroutineAction = DropBags();
                    break;
                }
                case Enums.PassengerAction.InitiatingPassSecurity:
                {
                    actionList.array[n].directAction = InitiatePassSecurity;
                    break;
                }
                case Enums.PassengerAction.WaitingForXRayDropBagPointAvailability:
                {
                    actionList.array[n].coroutineAction = WaitForXRayDropBagPointAvailability();
                    break;
                }
                case Enums.PassengerAction.MovingToXRayDropBagPoint:
                {
                    actionList.array[n].directAction = MoveToXRayDropBagPoint;
                    break;
                }
                case Enums.PassengerAction.DroppingBagAtXRay:
                {
                    actionList.array[n].coroutineAction = DropBagAtXRay();
                    break;
                }
                case Enums.PassengerAction.WaitingForMetalDetectorAvailability:
                {
                    actionList.array[n].coroutineAction = WaitForMetalDetectorAvailability();
                    break;
                }
                case Enums.PassengerAction.MovingToMetalDetectorEntryPoint:
                {
                    actionList.array[n].directAction = MoveToMetalDetectorEntryPoint;
                    break;
                }
                case Enums.PassengerAction.EnteringMetalDetector:
                {
                    actionList.array[n].directAction = EnterMetalDetector;
                    break;
                }
                case Enums.PassengerAction.MovingThroughMetalDetector:
                {
                    actionList.array[n].directAction = MoveThroughMetalDetector;
                    break;
                }
                case Enums.PassengerAction.MovingToXRayBagPickUpPoint:
                {
                    actionList.array[n].directAction = MoveToXRayBagPickUpPoint;
                    break;
                }
                case Enums.PassengerAction.PickingUpBagAtXRay:
                {
                    actionList.array[n].coroutineAction = PickUpBagAtXRay();
                    break;
                }
                case Enums.PassengerAction.LeavingSecurity:
                {
                    actionList.array[n].directAction = LeaveSecurity;
                    break;
                }
                case Enums.PassengerAction.InitiatingPassPassportCheckpoint:
                {
                    actionList.array[n].directAction = InitiatePassPassportCheckpoint;
                    break;
                }
                case Enums.PassengerAction.TransitioningPassportCheckpoint:
                {
                    actionList.array[n].directAction = TransitionPassportCheckpoint;
                    break;
                }
                case Enums.PassengerAction.LeavingPassportCheckpoint:
                {
                    actionList.array[n].directAction = LeavePassportCheckpoint;
                    break;
                }
                case Enums.PassengerAction.MovingToReliefItem:
                {
                    actionList.array[n].directAction = MoveToReliefItem;
                    break;
                }
                case Enums.PassengerAction.EnteringOpenReliefItem:
                {
                    actionList.array[n].directAction = EnterOpenReliefItem;
                    break;
                }
                case Enums.PassengerAction.EnteringCloseReliefItem:
                {
                    actionList.array[n].directAction = EnterCloseReliefItem;
                    break;
                }
                case Enums.PassengerAction.InteractingWithReliefItem:
                {
                    actionList.array[n].coroutineAction = InteractWithReliefItem();
                    break;
                }
                case Enums.PassengerAction.LeavingOpenReliefItem:
                {
                    actionList.array[n].directAction = LeaveOpenReliefItem;
                    break;
                }
                case Enums.PassengerAction.LeavingCloseReliefItem:
                {
                    actionList.array[n].directAction = LeaveCloseReliefItem;
                    break;
                }
                case Enums.PassengerAction.LeavingBathroom:
                {
                    actionList.array[n].directAction = LeaveBathroom;
                    break;
                }
                case Enums.PassengerAction.InitiatingEating:
                {
                    actionList.array[n].directAction = InitiateEating;
                    break;
                }
                case Enums.PassengerAction.Eating:
                {
                    actionList.array[n].coroutineAction = Eating();
                    break;
                }
                case Enums.PassengerAction.LeavingEatingSeat:
                {
                    actionList.array[n].directAction = LeaveEatingSeat;
                    break;
                }
                case Enums.PassengerAction.Resting:
                {
                    actionList.array[n].coroutineAction = Rest();
                    break;
                }
                case Enums.PassengerAction.LeavingRestingItem:
                {
                    actionList.array[n].directAction = LeaveRestingItem;
                    break;
                }
                case Enums.PassengerAction.Shopping:
                {
                    actionList.array[n].coroutineAction = Shop();
                    break;
                }
                case Enums.PassengerAction.InitiateGettingInformation:
                {
                    actionList.array[n].directAction = InitiateGettingInformation;
                    break;
                }
                case Enums.PassengerAction.MovingToInteractionItem:
                {
                    actionList.array[n].directAction = MoveToInteractionItem;
                    break;
                }
                case Enums.PassengerAction.InteractingWithInteractionItem:
                {
                    actionList.array[n].directAction = InteractWithInteractionItem;
                    break;
                }
                case Enums.PassengerAction.MovingToRoom:
                {
                    actionList.array[n].directAction = MoveToRoom;
                    break;
                }
                case Enums.PassengerAction.StandingStill:
                {
                    actionList.array[n].directAction = StandStill;
                    break;
                }
                case Enums.PassengerAction.Wandering:
                {
                    actionList.array[n].directAction = Wander;
                    break;
                }
                case Enums.PassengerAction.WalkingAround:
                {
                    actionList.array[n].directAction = WalkAround;
                    break;
                }
                case Enums.PassengerAction.MovingToGateArea:
                {
                    actionList.array[n].directAction = MoveToGateArea;
                    break;
                }
                case Enums.PassengerAction.InitiatingAircraftBoarding:
                {
                    actionList.array[n].directAction = InitiateAircraftBoarding;
                    break;
                }
                case Enums.PassengerAction.FinishingAircraftBoarding:
                {
                    actionList.array[n].directAction = FinishAircraftBoarding;
                    break;
                }
                case Enums.PassengerAction.BoardingTransferVehicleAtTransitStructure:
                {
                    actionList.array[n].directAction = BoardTransferVehicleAtTransitStructure;
                    break;
                }
                case Enums.PassengerAction.BoardingAircraft:
                {
                    actionList.array[n].coroutineAction = BoardingAircraft();
                    break;
                }
                case Enums.PassengerAction.DeboardingAircraft:
                {
                    actionList.array[n].coroutineAction = DeboardingAircraft();
                    break;
                }
                case Enums.PassengerAction.MovingToConveyorBelt:
                {
                    actionList.array[n].coroutineAction = MoveToConveyorBelt();
                    break;
                }
                case Enums.PassengerAction.WaitingForBaggageToAppear:
                {
                    actionList.array[n].coroutineAction = WaitForBaggageToAppear();
                    break;
                }
                case Enums.PassengerAction.MovingToSecureZoneExitEntryPoint:
                {
                    actionList.array[n].directAction = MoveToSecureZoneExitEntryPoint;
                    break;
                }
                case Enums.PassengerAction.MovingThroughSecureZoneExit:
                {
                    actionList.array[n].directAction = MoveThroughSecureZoneExit;
                    break;
                }
                case Enums.PassengerAction.MovingToTransitStructure:
                {
                    actionList.array[n].directAction = MoveToTransitStructure;
                    break;
                }
                case Enums.PassengerAction.WaitingAtTransitStructure:
                {
                    actionList.array[n].coroutineAction = WaitAtTransitStructure();
                    break;
                }
                case Enums.PassengerAction.MovingToTransitStructureBoardingPoint:
                {
                    actionList.array[n].directAction = MoveToTransitStructureBoardingPoint;
                    break;
                }
                case Enums.PassengerAction.WaitingForTransportationVehicle:
                {
                    actionList.array[n].coroutineAction = WaitForTransportationVehicle();
                    break;
                }
                case Enums.PassengerAction.BoardingTransportationVehicle:
                {
                    actionList.array[n].directAction = BoardTransportationVehicle;
                    break;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Finds and validates the object the current activity needs, setting dependencyObject and the
    /// failure message. For most activities, a null cached reference with a saved reference ID is
    /// restored by ID, and a null reference with an empty ID triggers a fresh search. After the
    /// switch, a closed room or an unavailable desk clears the dependency. A null or deconstructing
    /// dependency then marks an issue unless the activity needs none.
    /// </summary>
    private InteractionDependencyValidationData InteractionObjectDependencyIssueFound()
    {
        dependencyObject = null;
        nullCheckWithDependencyObject = true;
        interactionData.interactionDependencyIssueFound = false;
        interactionData.interactionDependencyIssueMessage = "";

        switch (PassengerModel.currentActivity)
        {
            case Enums.PassengerActivity.DeboardingTransport:
            case Enums.PassengerActivity.LeavingAirport:
            {
                // The message is set before any lookup, so it is in place whichever check fails.
                interactionData.interactionDependencyIssueMessage = "can't find a transit structure";

                if (currentTransitStructure == null && !PassengerModel.currentTransitStructureReferenceID.Equals(""))
                {
                    SetCurrentTransitStructure();
                }
                else if (currentTransitStructure == null && PassengerModel.currentTransitStructureReferenceID.Equals(""))
                {
                    // A quarter of new searches also exclude delivery sites. The exclusion is
                    // written to PersonModel and stays there for later searches.
                    if (Utils.ChanceOccured(0.25f))
                    {
                        PersonModel.structureTypeToIgnore = Enums.StructureType.DeliverySite;
                    }
                    
                    GetTransitStructure(PersonModel.structureTypeToIgnore);
                }

                if (PassengerModel.currentActivity == Enums.PassengerActivity.LeavingAirport)
                {
                    // A departing passenger who never checked in or tried to, and who leaves after
                    // check-in closed on a flight that was not canceled, is reported as a failed
                    // departure transit.
                    if (PassengerModel.travelDirection == Enums.TravelDirection.Departure && !PassengerModel.isCheckedIn
                        && !PassengerModel.hasAttemptedToCheckIn && PassengerModel.CurrentFlight != null
                        && !PassengerModel.CurrentFlight.isCanceled && PassengerModel.CurrentFlight.checkinClosed)
                    {
                        Singleton<AirportController>.Instance.RegisterPersonDepartureTransitAttempt(false);
                    }

                    // An unavailable transit structure is reported and the dependency cleared, so
                    // leaving fails at this step.
                    if (currentTransitStructure != null && !currentTransitStructure.IsAvailable())
                    {
                        Singleton<AirportController>.Instance.RegisterPersonArrivalTransitAttempt(true);

                        dependencyObject = null;
                        break;
                    }
                    
                    if (currentTransitStructure == null)
                    {
                        Singleton<AirportController>.Instance.RegisterPersonArrivalTransitAttempt(false);
                    }
                }
                
                dependencyObject = currentTransitStructure as PlaceableObject;

                break;
            }
            case Enums.PassengerActivity.CheckingIn:
            {
                interactionData.interactionDependencyIssueMessage = "can't find my check-in desk";
                
                // A restored item is accepted only if it is a check-in or self check-in desk, and
                // the attempted desk type is restored from it.
                if (currentInteractionItem == null && !PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    SetCurrentInteractionItem();

                    if (currentInteractionItem != null)
                    {
                        if (currentInteractionItem.itemType != Enums.ItemType.CheckInDesk && currentInteractionItem.itemType != Enums.ItemType.SelfCheckInDesk)
                        {
                            currentInteractionItem = null;
                        }
                        else
                        {
                            attemptedPreferredDeskType = currentInteractionItem.itemType == Enums.ItemType.CheckInDesk ? Enums.DeskType.CheckInDesk : Enums.DeskType.SelfCheckInDesk;
                        }
                    }
                }
                else if (currentInteractionItem == null && PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    // A new search for a check-in desk may return an automated desk. The steps are
                    // then rebuilt in automated form, which sets actionsHasBeenReset for
                    // ProcessNextActivityAction.
                    GetPreferredDesk(Enums.DeskType.CheckInDesk, FloorPosition, Enums.TravelDirection.Unspecified, false, false);

                    if (currentInteractionItem is DeskController { isAutomated: true })
                    {
                        AdaptCheckInProcedure(true);
                    }
                }
                
                dependencyObject = currentInteractionItem;

                break;
            }
            case Enums.PassengerActivity.PassingSecurity:
            {
                interactionData.interactionDependencyIssueMessage = "can't find a suitable security checkpoint";

                if (currentInteractionItem == null && !PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    attemptedPreferredDeskType = Enums.DeskType.SecurityCheckpoint;
                    SetCurrentInteractionItem();

                    if (currentInteractionItem != null && currentInteractionItem.itemType != Enums.ItemType.SecurityCheckpoint)
                    {
                        currentInteractionItem = null;
                    }
                }
                else if (currentInteractionItem == null && PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    // Departing passengers look for the checkpoint from their boarding desk's
                    // position. If the fetch position equals the passenger's own floor position,
                    // no search is made and no checkpoint is chosen.
                    Vector3 attemptedPreferredDeskFetchPosition = GetAttemptedPreferredDeskFetchPosition(Enums.DeskType.SecurityCheckpoint, Enums.TravelDirection.Departure);
                    
                    if (attemptedPreferredDeskFetchPosition != FloorPosition)
                    {
                        GetPreferredDesk(Enums.DeskType.SecurityCheckpoint, attemptedPreferredDeskFetchPosition, Enums.TravelDirection.Unspecified, false, false);
                    }
                    else
                    {
                        currentInteractionItem = null;
                    }
                }

                if (currentInteractionItem != null)
                {
                    // A checkpoint that does not accept passengers is dropped; the cast assumes
                    // the item is a SecurityStationController.
                    if (!((SecurityStationController) currentInteractionItem).acceptPAX)
                    {
                        currentInteractionItem = null;
                    }
                }

                dependencyObject = currentInteractionItem;

                break;
            }
            case Enums.PassengerActivity.PassingPassportCheckpoint:
            case Enums.PassengerActivity.LeavingInternationalZone:
            {
                interactionData.interactionDependencyIssueMessage = "can't find a suitable passport checkpoint";

                if (currentInteractionItem == null && !PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    attemptedPreferredDeskType = Enums.DeskType.PassportDesk;
                    SetCurrentInteractionItem();

                    if (currentInteractionItem != null && currentInteractionItem.itemType != Enums.ItemType.PassportDesk)
                    {
                        currentInteractionItem = null;
                    }
                }
                else if (currentInteractionItem == null && PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    // Passing outbound uses the Departure direction and leaving the international
                    // zone uses Arrival. The last two arguments say whether a flight exists and
                    // whether this activity just failed once.
                    Enums.TravelDirection travelDirection = PassengerModel.currentActivity == Enums.PassengerActivity.PassingPassportCheckpoint ? Enums.TravelDirection.Departure : Enums.TravelDirection.Arrival;
                    GetPreferredDesk(Enums.DeskType.PassportDesk, GetAttemptedPreferredDeskFetchPosition(Enums.DeskType.PassportDesk, travelDirection), travelDirection, PassengerModel.CurrentFlight != null, PassengerModel.currentActivity == passengerModel.justNowFailedActivity);
                }

                dependencyObject = currentInteractionItem;

                break;
            }
            case Enums.PassengerActivity.UsingBathroom:
            {
                interactionData.interactionDependencyIssueMessage = "can't find a bathroom";

                // Outside a lounge, any bathroom near the preferred position in the same terminal
                // will do. Inside, the bathroom must be a child room of the lounge, and having the
                // lounge itself as current room triggers that search.
                if (!PassengerModel.isInAirlineLounge)
                {
                    if (currentRoom == null && !PassengerModel.currentRoomReferenceID.Equals(""))
                    {
                        SetCurrentRoom();
                    }
                    else if ((currentRoom == null && PassengerModel.currentRoomReferenceID.Equals("")) || !IsCurrentRoomStillAvailable())
                    {
                        GetRoom(Enums.RoomType.Bathroom, GetPreferredRequestPosition(), PassengerModel.TerminalNumber);
                    }
                }
                else
                {
                    if (currentRoom == null && !PassengerModel.currentRoomReferenceID.Equals(""))
                    {
                        SetCurrentRoom();
                    }

                    if ((currentRoom == null && PassengerModel.currentRoomReferenceID.Equals("")) || (currentRoom != null && currentRoom.roomType == Enums.RoomType.AirlineLounge) || !IsCurrentRoomStillAvailable())
                    {
                        GetChildRoom(Enums.RoomType.Bathroom);
                    }
                }

                // Until a step sets an item group dependency, only the room is needed; once one is
                // set, the specific item must be found.
                if (PassengerModel.currentInteractionItemGroupDependency != Enums.InteractionItemGroup.None && currentRoom != null)
                {
                    if (currentInteractionItem == null && !PassengerModel.currentInteractionItemReferenceID.Equals(""))
                    {
                        SetCurrentInteractionItem();
                    }
                    else if (currentInteractionItem == null && PassengerModel.currentInteractionItemReferenceID.Equals(""))
                    {
                        GetInteractionItem(PassengerModel.currentInteractionItemGroupDependency, interactionObjectPersonType: Enums.PersonType.Any, 
                                                   currentRoom: currentRoom, maxRange: 30);
                    }

                    dependencyObject = currentInteractionItem;
                }
                else
                {
                    dependencyObject = currentRoom;
                }
                
                break;
            }
            case Enums.PassengerActivity.Eating:
            {
                interactionData.interactionDependencyIssueMessage = "can't find somewhere to eat";

                // A room restored by ID is kept as it is; a new room is searched for only outside
                // lounges.
                if (currentRoom == null && !PassengerModel.currentRoomReferenceID.Equals(""))
                {
                    SetCurrentRoom();
                }
                else if (!PassengerModel.isInAirlineLounge)
                {
                    if ((currentRoom == null && PassengerModel.currentRoomReferenceID.Equals("")) || !IsCurrentRoomStillAvailable())
                    {
                        GetRoom(Enums.RoomType.FoodRoom, GetPreferredRequestPosition(), PassengerModel.TerminalNumber);
                    }
                }

                if (PassengerModel.currentInteractionItemGroupDependency != Enums.InteractionItemGroup.None && currentRoom != null)
                {
                    if (currentInteractionItem == null && !PassengerModel.currentInteractionItemReferenceID.Equals(""))
                    {
                        if (!PassengerModel.isInAirlineLounge)
                        {
                            attemptedPreferredDeskType = Enums.DeskType.CafeCounter;
                        }
                        
                        SetCurrentInteractionItem();
                    }
                    else if (currentInteractionItem == null && PassengerModel.currentInteractionItemGroupDependency == Enums.InteractionItemGroup.Desks)
                    {
                        GetPreferredDesk(Enums.DeskType.CafeCounter, FloorPosition, Enums.TravelDirection.Unspecified, false, false);
                    }
                    else if (currentInteractionItem == null && PassengerModel.currentInteractionItemGroupDependency != Enums.InteractionItemGroup.Desks)
                    {
                        // Two searches: a random item within 30 units inside the room, then,
                        // outside lounges, a wider search within 75 units from the passenger's
                        // position.
                        GetInteractionItem(PassengerModel.currentInteractionItemGroupDependency, interactionObjectPersonType: Enums.PersonType.Any, 
                                                   interactionObjectDistanceType: Enums.DistanceType.Random, currentRoom: currentRoom, maxRange:30);
                        if (currentInteractionItem == null && !PassengerModel.isInAirlineLounge)
                        {
                            GetInteractionItem(PassengerModel.currentInteractionItemGroupDependency, interactionObjectPersonType: Enums.PersonType.Any,
                                                       sourceFloorPosition: FloorPosition, maxRange: 75);
                        }
                    }
                    
                    dependencyObject = currentInteractionItem;
                }
                else
                {
                    dependencyObject = currentRoom;
                }

                break;
            }
            case Enums.PassengerActivity.Resting:
            case Enums.PassengerActivity.Snacking:
            case Enums.PassengerActivity.ThrowingTrash:
            {
                interactionData.interactionDependencyIssueMessage =
                    PassengerModel.currentActivity == Enums.PassengerActivity.Resting
                        ? "can't find a resting seat"
                        : PassengerModel.currentActivity == Enums.PassengerActivity.Snacking
                            ? "can't find a resting seat"
                            : "can't find a garbage container";

                if (currentInteractionItem == null && !PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    SetCurrentInteractionItem();
                }
                else if (currentInteractionItem == null && PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    // In a lounge, the room is refreshed first and lounge membership is dropped
                    // when the room is not an airline lounge.
                    if (PassengerModel.isInAirlineLounge)
                    {
                        SetCurrentRoom();

                        if (currentRoom == null || (currentRoom.roomType != Enums.RoomType.AirlineLounge))
                        {
                            ResetPassengerRoom();
                        }
                    }

                    // Item group and search range depend on the activity. Resting searches seats
                    // within 35 units while heading to the gate and 100 otherwise; Snacking
                    // searches food items within 40; ThrowingTrash searches trash items within 20.
                    Enums.InteractionItemGroup interactionItemGroup = PassengerModel.currentActivity == Enums.PassengerActivity.Resting
                        ? Enums.InteractionItemGroup.Seats
                        : PassengerModel.currentActivity == Enums.PassengerActivity.Snacking
                            ? Enums.InteractionItemGroup.FoodItems
                            : Enums.InteractionItemGroup.TrashItems;
                    
                    int maxRange = PassengerModel.currentActivity == Enums.PassengerActivity.Resting ? GetMaxDistanceByTimeDeadline() : PassengerModel.currentActivity == Enums.PassengerActivity.Snacking ? 40 : 20;
                    
                    // The preferred item type is gate seating when PreferGateSeating holds, and
                    // Hedge otherwise.
                    GetInteractionItem(interactionItemGroup, Enums.PersonType.Any, Enums.DistanceType.Nearest, currentRoom != null ? currentRoom : null, 
                                               GetPreferredRequestPosition(), maxRange, PreferGateSeating ? Enums.ItemType.GateSeating : Enums.ItemType.Hedge);
                }
                
                dependencyObject = currentInteractionItem;

                break;
            }
            case Enums.PassengerActivity.Shopping:
            {
                interactionData.interactionDependencyIssueMessage = "can't find somewhere to shop";

                if (currentRoom == null && !PassengerModel.currentRoomReferenceID.Equals(""))
                {
                    SetCurrentRoom();
                }
                else if ((currentRoom == null && PassengerModel.currentRoomReferenceID.Equals("")) || !IsCurrentRoomStillAvailable())
                {
                    GetRoom(Enums.RoomType.ShopRoom, GetPreferredRequestPosition(), PassengerModel.TerminalNumber);
                }

                // Browsing needs only the shop room; once Shop sets the Desks group, the shop
                // counter must be found as well.
                if (PassengerModel.currentInteractionItemGroupDependency != Enums.InteractionItemGroup.None && currentRoom != null)
                {
                    if (currentInteractionItem == null && !PassengerModel.currentInteractionItemReferenceID.Equals(""))
                    {
                        attemptedPreferredDeskType = Enums.DeskType.ShopCounter;
                        SetCurrentInteractionItem();
                    }
                    else if (currentInteractionItem == null && PassengerModel.currentInteractionItemGroupDependency == Enums.InteractionItemGroup.Desks)
                    {
                        GetPreferredDesk(Enums.DeskType.ShopCounter, FloorPosition, Enums.TravelDirection.Unspecified, false, false);
                    }
                    else if (currentInteractionItem == null && PassengerModel.currentInteractionItemReferenceID.Equals(""))
                    {
                        GetInteractionItem(PassengerModel.currentInteractionItemGroupDependency, interactionObjectPersonType: Enums.PersonType.Any, 
                                                   interactionObjectDistanceType: Enums.DistanceType.Nearest, currentRoom: currentRoom, maxRange:30);
                    }
                    
                    dependencyObject = currentInteractionItem;
                }
                else
                {
                    dependencyObject = currentRoom;
                }

                break;
            }
            case Enums.PassengerActivity.MovingToAirlineLounge:
            {
                interactionData.interactionDependencyIssueMessage = "can't find an airline lounge";

                if (currentRoom == null && !PassengerModel.currentRoomReferenceID.Equals(""))
                {
                    SetCurrentRoom();
                }
                else if ((currentRoom == null && PassengerModel.currentRoomReferenceID.Equals("")) || !IsCurrentRoomStillAvailable())
                {
                    GetRoom(Enums.RoomType.AirlineLounge, GetPreferredRequestPosition(), PassengerModel.TerminalNumber);
                }

                // Without a lounge room there is nothing to queue for, so the check fails.
                if (currentRoom != null)
                {
                    if (currentInteractionItem == null && !PassengerModel.currentInteractionItemReferenceID.Equals(""))
                    {
                        attemptedPreferredDeskType = Enums.DeskType.InformationDesk;
                        SetCurrentInteractionItem();
                    }
                    else if (currentInteractionItem == null && PassengerModel.currentInteractionItemReferenceID.Equals(""))
                    {
                        GetPreferredDesk(Enums.DeskType.InformationDesk, FloorPosition, Enums.TravelDirection.Unspecified, false, false);
                    }

                    dependencyObject = currentInteractionItem;
                }
                else
                {
                    dependencyObject = null;
                }

                break;
            }
            case Enums.PassengerActivity.StandingStill:
            {
                interactionData.interactionDependencyIssueMessage = "can't stand still";
                // Standing still, walking around and deboarding an aircraft need no object.
                nullCheckWithDependencyObject = false;

                break;
            }
            case Enums.PassengerActivity.Wandering:
            {
                interactionData.interactionDependencyIssueMessage = "could not move";

                // Wandering depends on the current room only if the passenger has one.
                if (!PassengerModel.currentRoomReferenceID.Equals(""))
                {
                    SetCurrentRoom();
                    dependencyObject = currentRoom;
                }
                else if (PassengerModel.currentRoomReferenceID.Equals(""))
                {
                    nullCheckWithDependencyObject = false;
                }
                break;
            }
            case Enums.PassengerActivity.WalkingAround:
            {
                interactionData.interactionDependencyIssueMessage = "can't walk around";
                nullCheckWithDependencyObject = false;

                break;
            }
            case Enums.PassengerActivity.GoingToGate:
            {
                interactionData.interactionDependencyIssueMessage = "can't find my boarding desk";

                if (currentInteractionItem == null && !PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    attemptedPreferredDeskType = Enums.DeskType.BoardingDesk;
                    SetCurrentInteractionItem();

                    if (currentInteractionItem != null && currentInteractionItem.itemType != Enums.ItemType.BoardingDesk)
                    {
                        currentInteractionItem = null;
                    }
                }
                else if (currentInteractionItem == null && PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    // A new gate comes from the flight's boarding desks, and its ID is saved so
                    // later checks restore the same desk.
                    CommercialFlightModel flightModel = ((PassengerModel) PersonModel).CurrentFlight;
                    
                    if (flightModel != null)
                    {
                        currentInteractionItem = flightModel.GetRandomBoardingDesk(false, true);
                    }

                    if (currentInteractionItem != null)
                    {
                        PersonModel.currentInteractionItemReferenceID = currentInteractionItem.ReferenceID;
                    }
                }

                dependencyObject = currentInteractionItem;

                break;
            }
            case Enums.PassengerActivity.BoardingAircraft:
            {
                // Before boarding, or while on a transfer vehicle, the boarding desk is needed.
                // After boarding, a remote stand needs the airside shuttle bus stop, and a missing
                // flight fails the check.
                if (!PassengerModel.hasBoarded || PassengerModel.isOnTransferringVehicle)
                {
                    interactionData.interactionDependencyIssueMessage = "can't find my boarding desk";
                    
                    if (currentInteractionItem == null && !PassengerModel.currentInteractionItemReferenceID.Equals(""))
                    {
                        attemptedPreferredDeskType = Enums.DeskType.BoardingDesk;
                        SetCurrentInteractionItem();
                    }
                    else if (currentInteractionItem == null && PassengerModel.currentInteractionItemReferenceID.Equals(""))
                    {
                        GetPreferredDesk(Enums.DeskType.BoardingDesk, FloorPosition, Enums.TravelDirection.Unspecified, false, false);
                    }
                    
                    dependencyObject = currentInteractionItem;
                }
                else
                {
                    interactionData.interactionDependencyIssueMessage = "could not resume after boarding or vehicle";
                    
                    if (PassengerModel.CurrentFlight == null)
                    {
                        dependencyObject = null;
                    }
                    else if (PassengerModel.CurrentFlight.StandIsRemote && !PassengerModel.isOnTransferringVehicle)
                    {
                        if (currentTransitStructure == null && !PassengerModel.currentTransitStructureReferenceID.Equals(""))
                        {
                            SetCurrentTransitStructure();
                        }
                        else if (currentInteractionItem == null && PassengerModel.currentInteractionItemReferenceID.Equals(""))
                        {
                            GetSpecialTransitStructure(Enums.StructureType.AirsideShuttleBusStop, PassengerModel.CurrentFlight);
                        }
                        
                        dependencyObject = currentTransitStructure as PlaceableObject;
                    }
                }

                break;
            }
            case Enums.PassengerActivity.DeboardingAircraft:
            {
                interactionData.interactionDependencyIssueMessage = "can't deboard aircraft";
                nullCheckWithDependencyObject = false;
                break;
            }
            case Enums.PassengerActivity.ClaimingBaggage:
            case Enums.PassengerActivity.MovingToBaggageClaimArea:
            {
                interactionData.interactionDependencyIssueMessage = "can't find my baggage claim area";

                // The claim area is taken from the flight when no room is saved.
                if (currentRoom == null && !PassengerModel.currentRoomReferenceID.Equals(""))
                {
                    SetCurrentRoom();
                }
                else if (currentRoom == null && PassengerModel.currentRoomReferenceID.Equals(""))
                {
                    GetBaggageClaimArea();
                }

                dependencyObject = currentRoom;

                break;
            }
            case Enums.PassengerActivity.LeavingSecureZone:
            {
                interactionData.interactionDependencyIssueMessage = "can't find a secure zone exit";

                if (currentSecureZoneExit == null && !PassengerModel.currentSecureZoneExitReferenceID.Equals(""))
                {
                    SetCurrentSecureZoneExit();
                }
                else if (currentSecureZoneExit == null && PassengerModel.currentSecureZoneExitReferenceID.Equals(""))
                {
                    GetSecureZoneExit();
                }

                dependencyObject = currentSecureZoneExit;

                break;
            }
            case Enums.PassengerActivity.CheckingFlightStatus:
            {
                interactionData.interactionDependencyIssueMessage = "can't find an information display";

                if (currentInteractionItem == null && !PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    SetCurrentInteractionItem();
                }
                else if (currentInteractionItem == null && PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    GetInteractionItem(Enums.InteractionItemGroup.InformationDisplays, Enums.PersonType.Passenger, maxRange: 30);
                }

                dependencyObject = currentInteractionItem;

                break;
            }
            case Enums.PassengerActivity.GettingInformation:
            {
                interactionData.interactionDependencyIssueMessage = "can't find an information desk";

                if (currentInteractionItem == null && !PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    SetCurrentInteractionItem();
                }
                else if (currentInteractionItem == null && PassengerModel.currentInteractionItemReferenceID.Equals(""))
                {
                    GetInteractionItem(Enums.InteractionItemGroup.InformationDesks, Enums.PersonType.Passenger, sourceFloorPosition: FloorPosition, maxRange: GetMaxDistanceByTimeDeadline());
                }

                dependencyObject = currentInteractionItem;

                break;
            }
            default:
            {
                interactionData.interactionDependencyIssueFound = false;
                break;
            }
        }

        // A room that is neither activated nor operated fails any activity that depends on it,
        // with its own message.
        if (currentRoom != null && !currentRoom.isActivated && !currentRoom.isOperated)
        {
            interactionData.interactionDependencyIssueMessage = "room was not open";
            
            dependencyObject = null;
        }

        // For desk-based steps, a boarded passenger no longer requires the desk. An unoperated
        // desk fails the check unless its queuers are told to wait.
        if (PassengerModel.currentInteractionItemGroupDependency == Enums.InteractionItemGroup.Desks)
        {
            if (PassengerModel.hasBoarded)
            {
                nullCheckWithDependencyObject = false;
            }
            else if (currentInteractionItem != null && currentInteractionItem is DeskController deskController && !currentInteractionItem.isOperated && !deskController.queuersShouldWait)
            {
                interactionData.interactionDependencyIssueMessage = "desk was not available";
                dependencyObject = null;
            }
        }

        // Final verdict: with the null check on, a missing dependency or one being deconstructed
        // is an issue; with it off there is none.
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
    /// Guard helpers. Each cancels the activity as failed, with the given code in the message, and
    /// returns true, so callers return or yield break at once.
    /// </summary>
    protected bool CantProceedWithActionFlightAndAircraft(string logString)
    {
        if (PassengerModel.CurrentFlight == null || PassengerModel.CurrentFlight.Aircraft == null)
        {
            cancellationAction(true, $"Aircraft or flight disappeared (ID: {logString})");
            return true;
        }

        return false;
    }

    protected bool CantProceedWithActionFlight(string logString)
    {
        if (PassengerModel.CurrentFlight == null)
        {
            cancellationAction(true, $"Flight disappeared (ID: {logString})");
            return true;
        }

        return false;
    }

    #endregion

    #region General Passenger Functions

    /// <summary>
    /// True when the passenger is not leaving; is either rested and bored or, with allowChance,
    /// wins a 25% roll; has not recently failed shopping; and the shop upgrade exists while
    /// businesses are open.
    /// </summary>
    public bool WantsShop(bool allowChance = false)
    {
        if (!PassengerModel.shouldLeaveAirport)
        {
            if (((PassengerModel.needs.IsRested && PassengerModel.needs.IsBored) || allowChance && Utils.ChanceOccured(0.25f)) && ActivityNotRecentlyFailed(Enums.PassengerActivity.Shopping) && AirportController.hasShopUpgrade)
            {
                return AirportController.isBusinessOpenHours;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Asked whether the current activity should be interrupted. A disallowed visit, or a pending
    /// departure that has not recently failed, interrupts at once. A passenger called to the gate
    /// is interrupted exactly when not at the gate, without looking at needs. Otherwise the base
    /// verdict can be raised by bathroom, eating or, outside lounges, shopping wishes.
    /// </summary>
    public override bool ShouldBreakForCriticalEvent()
    {
        bool result = base.ShouldBreakForCriticalEvent();

        if (PassengerModel.isVisitor && !IsVisitAllowed)
        {
            return true;
        }
        
        //It's important that these two cases are checked first
        if (PassengerModel.shouldLeaveAirport && ActivityNotRecentlyFailed(Enums.PassengerActivity.LeavingAirport))
        {
            return true;
        }
        
        if (PassengerModel.shouldGoToGate)
        {
            return !IsAtGate;
        }

        if (!result && PassengerModel.needs.IsInNeedOfBathroom)
        {
            result = ActivityNotRecentlyFailed(Enums.PassengerActivity.UsingBathroom);
        }

        if (!result && WantsEat)
        {
            result = true;
        }

        if (!result && !PassengerModel.isInAirlineLounge && PassengerModel.needs.WantsHaveFun && WantsShop())
        {
            result = true;
        }
        
        return result;
    }
    
    /// <summary>
    /// Only sets the flag; long steps such as Eating and Shop read it and end early.
    /// </summary>
    public void OnBreakActivity()
    {
        shouldBreakActivity = true;
    }

    public void OnCancelActivity(string value)
    {
        cancellationAction(true, value);
    }
    
    #endregion

    /// <summary>
    /// Walks to the cargo point of the vehicle's assigned parking space, falling back to the
    /// structure's assembly point. When neither exists it goes straight to the next step.
    /// </summary>
    private void MoveToTransportVehicleBaggageClaimPoint()
    {
        if(CantProceedWithAction(SetCurrentTransitStructure, 0f, "P1")) return;
        
        tempTransformPosition = currentTransitStructure.GetRandomVehicleCargoPoint(PassengerModel.assignedVehicleParkingSpaceIndex);
        
        if (tempTransformPosition != null)
        {
            Timing.RunCoroutine(GoToPosition(true, tempTransformPosition.position, tempTransformPosition.position, tempTransformPosition.eulerAngles, true, false, new CoroutineHandle(), null, InvokeProcessNextActivityAction, true, currentTransitStructure.Floor));
        }
        else
        {
            tempTransformPosition = currentTransitStructure.GetPersonAssemblyPoint();
            
            if (tempTransformPosition != null)
            {
                Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, tempTransformPosition.eulerAngles, true, false, new CoroutineHandle(), null, InvokeProcessNextActivityAction, true, currentTransitStructure.Floor));
            }
            else
            {
                InvokeProcessNextActivityAction();
            }
        }
    }

    private IEnumerator<float> ClaimTransportationVehicleBaggage()
    {
        // MEC treats float.NegativeInfinity as a one-frame wait, so this coroutine and the others
        // below begin on a later frame.
        yield return float.NegativeInfinity;
        
        yield return Timing.WaitForSeconds(Utils.RandomVeryShortWait);

        //Spawn the luggage at the right location
        AssetHandler.ActivateDeactivateCarriedAssets(true, PersonModel.moveData.position, PersonModel.moveData.rotation);

        processNextActivityAction(false);
    }

    /// <summary>
    /// Finds a self check-in desk near the saved persistent check-in desk, which must still exist;
    /// failure of either lookup cancels the activity.
    /// </summary>
    private void InitiateSelfCheckIn()
    {
        DeskController persistentDesk = Singleton<BuildingController>.Instance.GetObjectByReferenceID<CheckInDeskController>(PassengerModel.persistentDeskReferenceID);

        if (persistentDesk == null)
        {
            cancellationAction(true, "persistent check-in desk removed (PAX45)");
            return;
        }

        PassengerModel.isCheckingIn = true;
        
        //first preferred queue point index must be -1 to allow for the right ray intersection
        PassengerModel.currentQueuePointIndex = -1;

        PassengerModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.Desks;
        attemptedPreferredDeskType = Enums.DeskType.SelfCheckInDesk;
        Speak(Enums.PersonActivity.SelfCheckIn, true, false);
        GetPreferredDesk(Enums.DeskType.SelfCheckInDesk, persistentDesk.FloorPosition, Enums.TravelDirection.Unspecified, false, false);

        if (currentInteractionItem == null)
        {
            cancellationAction(true, "cannot find self check-in desk (PAX46)");
            return;
        }

        processNextActivityAction(false);
    }

    /// <summary>
    /// Runs after the self check-in desk interaction and needs the flight to still exist.
    /// </summary>
    private void CompleteSelfCheckIn()
    {
        if(CantProceedWithActionFlight("P11")) return;
        
        PassengerModel.isSelfCheckedIn = true;

        // Without checked bags, self check-in completes the whole check-in. Otherwise the
        // persistent counter becomes the interaction item for the bag drop steps, which complete
        // and count it whether or not the desk takes the bags.
        if (!AssetHandler.IsCarryingAsset(Enums.DeliveryContainerType.CheckedInBaggage))
        {
            PassengerModel.isCheckedIn = true;
            PassengerModel.CurrentFlight.NbrOfCheckedInPassengers++;
        }
        else
        {
            currentInteractionItem = Singleton<BuildingController>.Instance.GetObjectByReferenceID<InteractionItemModel>(PassengerModel.persistentDeskReferenceID);
            
            if (currentInteractionItem != null)
            {
                PassengerModel.currentInteractionItemReferenceID = currentInteractionItem.ReferenceID;
                attemptedPreferredDeskType = Enums.DeskType.CheckInDesk;
            }
            else
            {
                cancellationAction(true, "persistent check-in desk no longer available (PAX47)");
                return;
            }
        }

        processNextActivityAction(false);
    }

    /// <summary>
    /// Prepares the desk queue, with Desks as the item dependency checked before each later step.
    /// The cast assumes the current item is a DeskController.
    /// </summary>
    private void InitiateCheckIn()
    {
        PassengerModel.isCheckingIn = true;
        
        //first preferred queue point index must be -1 to allow for the right ray intersection
        PassengerModel.currentQueuePointIndex = -1;
        
        PassengerModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.Desks;
        attemptedPreferredDeskType = Enums.DeskType.CheckInDesk;
        Speak(((DeskController) currentInteractionItem).isAutomated ? Enums.PersonActivity.SelfCheckIn : Enums.PersonActivity.CheckIn, true, false);

        processNextActivityAction(false);
    }

    /// <summary>
    /// Desk processing time is RandomLongWait, minus the productivity term (Utils.ClampMin with
    /// 0.5), plus 10 seconds per missing unit of desk condition; a desk at condition 0.7 adds 3
    /// seconds.
    /// </summary>
    private IEnumerator<float> CheckingIn()
    {
        yield return float.NegativeInfinity;

        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P2")) yield break;
        
        currentInteractionItem.Interact(false, "", Enums.AudioClip.ConfirmCheckin, 0f, true);

        float doWaitTime = Utils.RandomLongWait - Utils.ClampMin((((DeskController)currentInteractionItem).GetEmplyeeProductivity()), 0.5f) + (1f - currentInteractionItem.condition) * 10f;
        yield return Timing.WaitForSeconds(doWaitTime);

        processNextActivityAction(false);
    }

    /// <summary>
    /// Bag drop. Only when the desk accepts bags for this flight does the passenger walk to the
    /// drop point and hand over each carried checked bag. Each such bag is added to the flight's
    /// cargo, put down at the drop point, marked checked in, sent into the conveyor system and
    /// counted, with a short wait per carried bag. Guards run before every bag. Afterwards the
    /// passenger counts as checked in either way.
    /// </summary>
    private IEnumerator<float> DropBags()
    {
        yield return float.NegativeInfinity;

        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P4")) yield break;
        
        if(CantProceedWithActionFlight("P4.1")) yield break;
        
        // Automated desks play animation 0 before the drop.
        if (currentInteractionItem is CheckInDeskController checkInDesk && checkInDesk.CanAcceptBag(PassengerModel.CurrentFlight))
        {
            if (checkInDesk.isAutomated)
            {
                checkInDesk.RequestAnimation(0);
            }
            
            tempTransformPosition = ((CheckInDeskController) currentInteractionItem).GetPassengerBagDropPoint(PassengerModel.currentInteractionPointIndex);
            Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, tempTransformPosition.eulerAngles, true, false, parentCoroutine, null, null, true, currentInteractionItem.Floor));
            
            yield return float.NegativeInfinity;

            if (CantProceedWithAction(SetCurrentInteractionItem, 0f, "P6")) yield break;
            
            if(CantProceedWithActionInteractionPoint(0, "P7")) yield break;
            
            if(CantProceedWithActionFlight("P7.1")) yield break;

            List<AssetController> assets = AssetHandler.ownedAssetsList;
            for (int n = 0; n < assets.Count; n++)
            {
                if (CantProceedWithAction(SetCurrentInteractionItem, 0f, "P8")) yield break;
            
                if(CantProceedWithActionFlight("P8.1")) yield break;
                
                tempBagToCheckIn = assets[n] as BagController;
                
                if (tempBagToCheckIn != null)
                {
                    if (AssetHandler.IsCarryingAssetByReferenceID(tempBagToCheckIn.ReferenceID, false))
                    {
                        if (tempBagToCheckIn.BagModel.containerType == Enums.DeliveryContainerType.CheckedInBaggage)
                        {
                            PassengerModel.CurrentFlight.AddCargoToFlight(tempBagToCheckIn.ReferenceID, Enums.TravelDirection.Departure);
                            // Bags are placed at the desk's drop point, on the passenger's floor.
                            Vector3 baggagePosition = Utils.SetZ(((CheckInDeskController) currentInteractionItem).GetBagDropPoint(currentInteractionPoint), Floor);
                            PersonModel.assetHandler.PutDownAsset(tempBagToCheckIn, false, false, baggagePosition);
                            tempBagToCheckIn.TransportableAssetModel.hasBeenCheckedIn = true;

                            tempBagToCheckIn.EnterConveyorBeltSystem(baggagePosition);
                            
                            Singleton<StatisticsRepository>.Instance.ReportStatistic(Enums.StatisticType.BaggageHandled);
                        }
                        
                        yield return Timing.WaitForSeconds(Utils.RandomShortWait);
                    }
                }
            }
        }
        
        //Reset element floor in an attempt to prevent the bags getting confused between their destination floor and the passenger destination floor.
        AssetHandler.SetAssetFloor(Floor);

        if (CantProceedWithAction(SetCurrentInteractionItem, 0f, "P10")) yield break;
        
        if(CantProceedWithActionFlight("P10.1")) yield break;
        
        PassengerModel.isCheckedIn = true;
        PassengerModel.CurrentFlight.NbrOfCheckedInPassengers++;

        processNextActivityAction(false);
    }

    /// <summary>
    /// Prepares the passport desk queue, with Desks as the item dependency.
    /// </summary>
    private void InitiatePassPassportCheckpoint()
    {
        //first preferred queue point index must be -1 to allow for the right ray intersection
        PassengerModel.currentQueuePointIndex = -1;
        
        PassengerModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.Desks;
        Speak(Enums.PersonActivity.PassportCheckpoint, true, false);

        processNextActivityAction(false);
    }

    /// <summary>
    /// Applies the checkpoint's direction. Departure enters the international zone and grants its
    /// access; Arrival leaves it and removes access; any other direction fails the activity. The
    /// flight's counter only rises for passengers who had not passed before.
    /// </summary>
    private void TransitionPassportCheckpoint()
    {
        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "PP1")) return;
        
        if (!PassengerModel.hasPassedPassportCheckpoint && PassengerModel.CurrentFlight != null)
        {
            PassengerModel.CurrentFlight.NbrOfPassengersPassedPassportCheckpoint++;
        }

        Enums.TravelDirection passportCheckpointTravelDirection = ((PassportDeskController) currentInteractionItem).passthroughDirection;
        if (passportCheckpointTravelDirection == Enums.TravelDirection.Departure)
        {
            PassengerModel.currentSpecificZoneType = Enums.SpecificZoneType.InternationalZone;
            PassengerModel.permissions.internationalAccess = true;
            PassengerModel.permissions.AddToAllowedSpecificZoneType(Enums.SpecificZoneType.InternationalZone);
            PassengerModel.hasPassedPassportCheckpoint = true;
            // hasTransitionedArea makes the next default-case expiry in
            // AnalyzeRecentlyFailedActivities immediate.
            hasTransitionedArea = true;
        }
        else if (passportCheckpointTravelDirection == Enums.TravelDirection.Arrival)
        {
            PassengerModel.currentSpecificZoneType = Enums.SpecificZoneType.None;
            PassengerModel.permissions.internationalAccess = false;
            PassengerModel.permissions.RemoveAllowedSpecificZoneType(Enums.SpecificZoneType.InternationalZone);
            PassengerModel.hasPassedPassportCheckpoint = false;
            hasTransitionedArea = true;
        }
        else
        {
            cancellationAction(true, "incorrect passport checkpoint passthrough direction (PAX47)");
            return;
        }

        processNextActivityAction(false);
    }

    /// <summary>
    /// Automated desks animate and need one hop to the first exit point. Staffed desks chain a
    /// second hop, to the second exit point, through CompleteLeavePassportCheckpoint.
    /// </summary>
    private void LeavePassportCheckpoint()
    {
        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "PP2")) return;

        Action postAction = null;
        
        if (((PassportDeskController) currentInteractionItem).isAutomated)
        {
            ((PassportDeskController) currentInteractionItem).RequestAnimation(1);
            postAction = InvokeProcessNextActivityAction;
        }
        else
        {
            postAction = CompleteLeavePassportCheckpoint;
        }
        
        Timing.RunCoroutine(GoToPosition(false, ((PassportDeskController) currentInteractionItem).GetPassengerExitPath()[0].position, Vector3.zero, Vector3.zero, false, false, new CoroutineHandle(), null, postAction, true, currentInteractionItem.Floor));
    }

    private void CompleteLeavePassportCheckpoint()
    {
        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "PP3")) return;
        
        Timing.RunCoroutine(GoToPosition(false, ((PassportDeskController) currentInteractionItem).GetPassengerExitPath()[1].position, Vector3.zero, Vector3.zero, false, false, new CoroutineHandle(), null, InvokeProcessNextActivityAction, true, currentInteractionItem.Floor));
    }

    /// <summary>
    /// Outside lounges food is bought at a desk and inside it is taken from food items, which
    /// decides what the dependency check looks for.
    /// </summary>
    private void InitiateEating()
    {
        if(CantProceedWithAction(SetCurrentRoom, 0f, "P31")) return;
        
        Speak(Enums.PersonActivity.Eat, true, false);
        
        if (!PassengerModel.isInAirlineLounge)
        {
            PassengerModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.Desks;
        }
        else
        {
            PassengerModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.FoodItems;
        }
        
        processNextActivityAction(false);
    }

    /// <summary>
    /// Seated meal of 45 to 120 game minutes. Each pass, about once a second, re-checks the item
    /// and raises Hunger by 0.05 to 0.075. The meal ends when time runs out, when
    /// shouldBreakActivity is set, or when hunger reaches 1 with under 30 game minutes left.
    /// Starting from 0.4, about 10 passes reach 1. The passenger then carries trash.
    /// </summary>
    private IEnumerator<float> Eating()
    {
        yield return float.NegativeInfinity;
        
        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P36")) yield break;
        
	    PassengerModel.personAnimationData.SitDown();
        AssetHandler.SetAssetInFront(Rotation);

        activityCompletionTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime().AddMinutes(Utils.RandomRangeI(45, 120));
        activityCompletionSpan = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime(); //Might become negative, check below at cancellationCondition
        
        while (activityCompletionSpan.TotalMinutes > 0)
        {
            if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P37")) yield break;
            
            //Increase need every second
            activityCompletionSpan = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime(); 
            PassengerModel.needs.Hunger += Utils.RandomRangeF(0.05f, 0.075f);
            
            if (shouldBreakActivity)
            {
                shouldBreakActivity = false;
                break;
            }
            
            if (PassengerModel.needs.hunger >= 1)
            {
                PassengerModel.needs.Hunger = 1;
                
                if (activityCompletionSpan.TotalMinutes < 30)
                {
                    break;
                }
            }
            
            yield return Timing.WaitForSeconds(1);
        }

        PassengerModel.isCarryingTrash = true;

        processNextActivityAction(false);
    }

    /// <summary>
    /// Stands up, waits one second, walks to the item's access node, and only then frees the seat's
    /// interaction point.
    /// </summary>
    private void LeaveEatingSeat()
    {
        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P38")) return;
        
        if(CantProceedWithActionInteractionPoint(0, "P39")) return;
        
        PassengerModel.personAnimationData.StandUp();

        Timing.RunCoroutine(Wait(1f, new CoroutineHandle(), null, LeaveEatingSeatStepTwo));
    }

    private void LeaveEatingSeatStepTwo()
    {
        if(CantProceedWithActionInteractionItemAccessPoint("A39.1")) return;
        
        Timing.RunCoroutine(GoToPosition(false, currentInteractionNode.worldPosition, Vector3.zero, Vector3.zero, false, false, new CoroutineHandle(), null, CompleteLeaveEatingSeat));
    }

    private void CompleteLeaveEatingSeat()
    {
        currentInteractionItem.UnoccupyInteractionPoint(PassengerModel.currentInteractionPointIndex);
        processNextActivityAction(false);
    }

    /// <summary>
    /// Browses shelves for 20 game minutes. Each round picks a random shelf within 30 units in the
    /// shop, walks there, turns to face it, browses for a long random wait, frees it and gains 0.33
    /// to 0.66 fun. Finishing, at full fun or on a break request, may cancel as success instead of
    /// paying, with chance 1 - 1/businessClass + 0.2; class 2 gives 0.7. Otherwise Desks becomes
    /// the dependency and the counter queue steps follow.
    /// </summary>
    private IEnumerator<float> Shop()
    {
        yield return float.NegativeInfinity;
        
        if(CantProceedWithAction(SetCurrentRoom, 0f, "P41")) yield break;
        
        activityCompletionTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime().AddMinutes(20);
        activityCompletionSpan = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime(); //Might become negative, check below at cancellationCondition
        
        int interactionRetrievalFailCounter = 0;
        
        while (activityCompletionSpan.TotalMinutes > 0)
        {
            while (currentInteractionItem == null)
            {
                GetInteractionItem(Enums.InteractionItemGroup.Shelves, Enums.PersonType.Any, Enums.DistanceType.Random, currentRoom: currentRoom, sourceFloorPosition: FloorPosition, maxRange: 30);

                // The counter is not reset between rounds, so more than 30 searches over the whole
                // visit with no shelf found end browsing: fun is set full and the passenger moves
                // on to pay.
                if (++interactionRetrievalFailCounter > 30 && currentInteractionItem == null)
                {
                    PassengerModel.needs.fun = 1f;
                    
                    PassengerModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.Desks;
                
                    processNextActivityAction(false);

                    yield break;
                }

                yield return Timing.WaitForSeconds(1);
            }

            if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P43")) yield break;
            
            if(CantProceedWithActionInteractionPoint(0, "P44")) yield break;
            
            Timing.RunCoroutine(GoToPosition(true, currentInteractionPoint.position, Vector3.zero, Vector3.zero, false, false, parentCoroutine, null, null, true, currentInteractionItem.Floor));
            yield return float.NegativeInfinity;
            
            if (currentInteractionPoint != null)
            {
                Vector3 targetAngle = Utils.GetAngleFromPositions(currentInteractionPoint.position, PersonModel.Position);

                ActivateMovement(false);
                
                // Turns in place until CompleteRotation reports the target angle reached, checking
                // once per frame.
                while (true)
                {
                    if (CompleteRotation(targetAngle))
                        break;
                
                    yield return float.NegativeInfinity;
                }
            }
            
            yield return Timing.WaitForSeconds(Utils.RandomLongWait);
            
            if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P45")) yield break;
            
            if(CantProceedWithActionInteractionPoint(0, "P46")) yield break;

            currentInteractionItem.UnoccupyInteractionPoint(PassengerModel.currentInteractionPointIndex);
            
            // The shelf choice is cleared so the next round searches again.
            currentInteractionItem = null;
            currentInteractionPoint = null;
            
            PassengerModel.currentInteractionItemReferenceID = "";
            PassengerModel.currentInteractionPointIndex = -1;

            activityCompletionSpan = activityCompletionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime(); //Might become negative, check below at cancellationCondition
            PassengerModel.needs.Fun += Utils.RandomRangeF(.33f, 0.66f);

            if (PassengerModel.needs.fun >= 1 || shouldBreakActivity)
            {
                if (shouldBreakActivity)
                {
                    shouldBreakActivity = false;
                }

                SetCurrentRoom();
                
                if (currentRoom != null && currentRoom.CurrentBusiness != null && currentRoom.CurrentBusiness.businessClass > 0 && Utils.ChanceOccured(1f - 1f / (int)currentRoom.CurrentBusiness.businessClass + .2f))
                {
                    cancellationAction(false, "don't want to make purchase");
                    yield break;
                }

                break;
            }
            
            yield return Timing.WaitForSeconds(1);
        }
        
        PassengerModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.Desks;
        
        processNextActivityAction(false);
    }

    /// <summary>
    /// Targets a point 1 to 3 units behind the boarding desk's entry transform.
    /// </summary>
    private void MoveToGateArea()
    {
        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P47")) return;
        
        Timing.RunCoroutine(GoToPosition(true, Utils.GetPositionBehind(((BoardingDeskController) currentInteractionItem).GetEntryTransform(), true, Utils.RandomRangeF(1f, 3f), true, currentInteractionItem.Floor), Vector3.zero, Vector3.zero, false, false, new CoroutineHandle(), null, CompleteMoveToGateArea));
    }

    /// <summary>
    /// isAtGate is set only after the walk succeeded and the desk still exists.
    /// </summary>
    private void CompleteMoveToGateArea()
    {
        if(CantProceedWithActionFailedPath()) return;
        
        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P47.5")) return;
        
        PassengerModel.isAtGate = true;
        
        processNextActivityAction(false);
    }

    /// <summary>
    /// Starts the desk queue for boarding, then waits a medium random time (75% of the time) or a
    /// long one before the next step.
    /// </summary>
    private void InitiateAircraftBoarding()
    {
        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P48")) return;
        
        Speak(Enums.PersonActivity.BoardAircraft, true, false);
        
        PassengerModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.Desks;

        PassengerModel.isBoarding = true;
        
        
        PassengerModel.assignedVehicleParkingSpaceIndex = -1;//Just in case, this also avoid multiple service vehicles being attributed to the same person.
        
        
        Timing.RunCoroutine(Wait(Utils.ChanceOccured(.75f) ? Utils.RandomMediumWait : Utils.RandomLongWait, new CoroutineHandle(), null, InvokeProcessNextActivityAction));
    }

    /// <summary>
    /// Leaves the boarding desk: frees its interaction point, marks the passenger boarded and
    /// enters the desk's boarding queue. For a remote stand, the transit structure becomes the
    /// desk's airside shuttle bus stop, which the later transit steps use. Automated desks first
    /// walk the passenger to the exit point.
    /// </summary>
    private void FinishAircraftBoarding()
    {
        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P49")) return;
        
        if(CantProceedWithActionInteractionPoint(0, "P50")) return;
        
        if(CantProceedWithActionFlight("P51")) return;

        currentInteractionItem.UnoccupyInteractionPoint(PassengerModel.currentInteractionPointIndex);
        PassengerModel.isBoarding = false;
        PassengerModel.hasBoarded = true;

        if (currentInteractionItem is BoardingDeskController boardingDesk)
        {
            boardingDesk.AddPassengerToBoardingQueue(PassengerModel.ReferenceID);

            //Transit structure is only altered if stand is remote
            if (PassengerModel.CurrentFlight.StandIsRemote)
            {
                PassengerModel.currentTransitStructureReferenceID = boardingDesk.assignedAirsideShuttleBusStopReferenceID;
            }

            boardingDesk.Interact(true, "", Enums.AudioClip.None, 0f, true);
            
            if (boardingDesk.isAutomated)
            {
                Timing.RunCoroutine(GoToPosition(false, boardingDesk.passengerExitPoint.position, Vector3.zero, Vector3.zero, false, false, new CoroutineHandle(), null, InvokeProcessNextActivityAction));
            }
            else
            {
                processNextActivityAction(false);
            }
        }
        else
        {
            processNextActivityAction(false);
        }
    }

    /// <summary>
    /// Joins the shuttle bus at the stop: the passenger is listed for boarding and walks to a
    /// random access door. Neither this method nor its completion calls processNextActivityAction;
    /// the step ends in RequestBoarding on the vehicle.
    /// </summary>
    private void BoardTransferVehicleAtTransitStructure()
    {
        if(CantProceedWithAction(SetCurrentTransitStructure, 0f, "A25")) return;

        AirsideShuttleBusController tempVehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<AirsideShuttleBusController>(currentTransitStructure.OccupyingObjectReferenceID);

        if (tempVehicle != null)
        {
            currentTransitStructure.AddPersonToBoardingList(ReferenceID);
            
            tempTransformPosition = tempVehicle.doorManager.GetBoardingPoint(Enums.VehicleDoorType.RandomAccessDoor);
            Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, new CoroutineHandle(), null, CompleteBoardTransferVehicleAtTransitStructure, true, currentTransitStructure.Floor));
        }
        else
        {
            cancellationAction(true, "transportation vehicle left");
        }
    }

    private void CompleteBoardTransferVehicleAtTransitStructure()
    {
        if(CantProceedWithAction(SetCurrentTransitStructure, 0f, "A26")) return;
        
        AirsideShuttleBusController tempVehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<AirsideShuttleBusController>(currentTransitStructure.OccupyingObjectReferenceID);

        if (tempVehicle != null)
        {
            AssetHandler.ShowHideCarriedAssets(false, Position, Rotation);

            tempVehicle.RequestBoarding(this, PassengerModel.CurrentFlight);
        }
        else
        {
            cancellationAction(true, "my transportation vehicle left");
        }
    }

    /// <summary>
    /// Walks from the desk to the aircraft and hands the passenger to the desk's RequestBoarding;
    /// no next step is started here. A stand or flight that has vanished cancels the activity.
    /// </summary>
    private IEnumerator<float> BoardingAircraft()
    {
        yield return float.NegativeInfinity;

        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P51")) yield break;
        
        if(CantProceedWithActionFlightAndAircraft("P52")) yield break;

        StandModel currentStand = PassengerModel.CurrentFlight.Stand;
        
        if (currentStand == null)
        {
            cancellationAction(true, "cannot find stand while board");
            yield break;
        }

        FlightModel currentFlight = currentStand.CurrentFlight;
        if (currentFlight == null)
        {
            cancellationAction(true, "flight cleared from stand while boarding");
            yield break;
        }
        
        // Chooses a door side (0 primary, 1 secondary) when no valid side is set. On large stands:
        // side 0 when the secondary stair truck is not available, side 1 when the primary is not,
        // and otherwise a coin flip. Flights of Medium weight or less use side 0.
        if (PassengerModel.assignedVehicleParkingSpaceIndex < 0 || PassengerModel.assignedVehicleParkingSpaceIndex >= 2)
        {
            if (currentStand.objectSize == Enums.ThreeStepScale.Large)
            {
                if (!currentStand.CurrentSecondaryStairTruckIsAvailable)
                {
                    PassengerModel.assignedVehicleParkingSpaceIndex = 0;
                }
                else if (!currentStand.CurrentPrimaryStairTruckIsAvailable)
                {
                    PassengerModel.assignedVehicleParkingSpaceIndex = 1;
                }
                else
                {
                    PassengerModel.assignedVehicleParkingSpaceIndex = Utils.ChanceOccured(.5f) ? 0 : 1;
                }
            }
            else if (currentFlight.weightClass <= Enums.ThreeStepScale.Medium)
            {
                PassengerModel.assignedVehicleParkingSpaceIndex = 0;
            }
        }

        // Aircraft limited to one jetway always use side 0.
        if (PassengerModel.CurrentFlight.Aircraft.onlyUseOneJetway)
        {
            PassengerModel.assignedVehicleParkingSpaceIndex = 0;
        }
        
        // A failed path is tolerated when the passenger already stands inside the stand's area.
        if (!currentStand.isRemote)
        {
            Timing.RunCoroutine(GoToPosition(true, currentStand.GetPassengerTransitPoint(Enums.TravelDirection.Departure), Vector3.zero, Vector3.zero, false, false, parentCoroutine, null, null, false, 0, false, true));
            yield return float.NegativeInfinity;

            if (CantProceedWithActionFailedPath() && !Utils.IsPositionWithinArea(currentStand.boundary.GetBorderCenter(), currentStand.objectGridSize, FloorPosition))
                yield break;
            
            if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P53")) yield break;
            
            if(CantProceedWithActionFlightAndAircraft("P54")) yield break;
        }

        // Walking speed is fixed at 2.75 for the apron.
        MoveData.SetSpeed(2.75f, true);

        // Without a jetway, the passenger walks the stand's transit path (contact stands only),
        // climbs the stair truck when the aircraft has elevated access, and walks to the door of
        // the chosen side.
        if (!currentStand.hasJetway)
        {
            ForceSpriteMaterials(false);
            
            if (!currentStand.isRemote)
            {
                Transform[] directPath = currentStand.GetPassengerTransitPath(PassengerModel.assignedVehicleParkingSpaceIndex);

                for (int n = 0; n < directPath.Length; n++)
                {
                    Timing.RunCoroutine(GoToPosition(false, directPath[n].position, Vector3.zero, Vector3.zero, false, false, parentCoroutine));
                    yield return float.NegativeInfinity;
                }
            }

            if (currentStand.currentAircraftHasElevatedAccess)
            {
                Timing.RunCoroutine(GoToPosition(false, PassengerModel.assignedVehicleParkingSpaceIndex == 0 ? currentStand.CurrentPrimaryStairTruckAccessPosition : currentStand.CurrentSecondaryStairTruckAccessPosition, Vector3.zero, Vector3.zero, false, false, parentCoroutine));
                yield return float.NegativeInfinity;
            }

            Timing.RunCoroutine(GoToPosition(false, PassengerModel.assignedVehicleParkingSpaceIndex == 0 ? currentStand.BoardingDoorPosition : currentStand.SecondaryBoardingDoorPosition, Vector3.zero, Vector3.zero, false, false, parentCoroutine));
            yield return float.NegativeInfinity;
        }

        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P57")) yield break;
        
        if(CantProceedWithActionFlightAndAircraft("P58")) yield break;
        
        // Reports a passenger delay rating against the flight's departure time.
        Singleton<AirportRatingManager>.Instance.ReportTimeRating(Enums.RatingType.PassengerDelaysRating, Enums.RatingEvaluationType.PassengerAircraftDelayed, PassengerModel.CurrentFlight.departureTimeDT);

        ((BoardingDeskController) currentInteractionItem).RequestBoarding(this);
    }

    /// <summary>
    /// Leaves the aircraft or transfer vehicle. With a jetway the passenger is simply marked
    /// deboarded and inside. Without one, the passenger takes the stairs (1.5 second wait) and then
    /// walks the stand's transit path in reverse to the stand's transit point; on a remote stand,
    /// BoardTransferVehicleAtStand takes over instead. Passengers arriving on a transfer vehicle
    /// step to a random walkable spot in the transit structure.
    /// </summary>
    private IEnumerator<float> DeboardingAircraft()
    {
        if (!PassengerModel.isOnTransferringVehicle)
        {
            MoveData.SetSpeed(2.75f, true);
                
            StandModel currentStand = PassengerModel.CurrentFlight?.Stand;
            // With no stand, the passenger is treated as deboarded and moves on.
            if(currentStand == null)
            {
                PassengerModel.isOnAircraft = false;
                PassengerModel.hasDeboarded = true;

                processNextActivityAction(false);
                yield break;
            }
            
            if (!currentStand.hasJetway)
            {
                if (currentStand.currentAircraftHasElevatedAccess && PassengerModel.isOnAircraft)
                {
                    Timing.RunCoroutine(GoToPosition(false, PassengerModel.assignedVehicleParkingSpaceIndex == 0 ? currentStand.CurrentPrimaryStairTruckAccessPosition : currentStand.CurrentSecondaryStairTruckAccessPosition, Vector3.zero, Vector3.zero, false, false, parentCoroutine));
                        
                    yield return Timing.WaitForSeconds(1.5f);
                     
                    PassengerModel.isOnAircraft = false;
                }
                    
                if (!currentStand.isRemote)
                {
                    Transform[] directPath = currentStand.GetPassengerTransitPath(PassengerModel.assignedVehicleParkingSpaceIndex);
                    
                    for (int n = directPath.Length - 1; n >= 0; n--)
                    {
                        Timing.RunCoroutine(GoToPosition(false, directPath[n].position, Vector3.zero, Vector3.zero, false, false, parentCoroutine));
                        yield return float.NegativeInfinity;
                    }

                    Timing.RunCoroutine(GoToPosition(false, currentStand.GetPassengerTransitPoint(PassengerModel.travelDirection), Vector3.zero, Vector3.zero, false, false, parentCoroutine));
                    yield return float.NegativeInfinity;
                }
                else
                {
                    Timing.RunCoroutine(BoardTransferVehicleAtStand());
                    yield break;
                }

                PassengerModel.isOnAircraft = false;
                PassengerModel.hasDeboarded = true;
            }
            else
            {
                PassengerModel.isOnAircraft = false;
                PassengerModel.hasDeboarded = true;
                isInside = true;
            }

            // Walking speed is randomized between 2.75 and 3.4 after leaving the apron.
            MoveData.SetSpeed(Utils.RandomRangeF(2.75f, 3.4f), true);
        }
        else
        {
            if(CantProceedWithAction(SetCurrentTransitStructure, 0f, "A20")) yield break;
            
            PersonModel.isAtAirport = true;
            
            Vector3 playerFloorPosition = currentTransitStructure.GetRandomWalkablePositionWithinBorder();
            Timing.RunCoroutine(GoToPosition(false, playerFloorPosition, Vector3.zero, Vector3.zero, false, false, parentCoroutine, null, null, true, currentTransitStructure.Floor));
            yield return float.NegativeInfinity;

            PersonModel.isOnTransferringVehicle = false;
            PassengerModel.isOnAircraft = false;
            PassengerModel.hasDeboarded = true;
        }

        UpdateSpriteMaterials(false);
        
        yield return float.NegativeInfinity;
        
        processNextActivityAction(false);
    }

    /// <summary>
    /// Walks the stand's transit path in reverse and boards the shuttle bus of the chosen side. A
    /// missing bus marks the passenger displaced and fails the activity.
    /// </summary>
    private IEnumerator<float> BoardTransferVehicleAtStand()
    {
        yield return float.NegativeInfinity;

        StandModel currentStand = PassengerModel.CurrentFlight.Stand;
        Transform[] directPath = currentStand.GetPassengerTransitPath(PassengerModel.assignedVehicleParkingSpaceIndex);
        
        for (int n = directPath.Length - 1; n >= 0; n--)
        {
            Timing.RunCoroutine(GoToPosition(false, directPath[n].position, Vector3.zero, Vector3.zero, false, false, parentCoroutine));
            yield return float.NegativeInfinity;
        }

        AirsideShuttleBusController tempVehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<AirsideShuttleBusController>(PassengerModel.assignedVehicleParkingSpaceIndex == 0 ? currentStand.currentPrimaryAirsideShuttleBusReferenceID : currentStand.currentSecondaryAirsideShuttleBusReferenceID);

        if (tempVehicle != null)
        {
            tempTransformPosition = tempVehicle.doorManager.GetBoardingPoint(Enums.VehicleDoorType.RandomAccessDoor);
        }
        else
        {
            SetAsDisplaced();
            cancellationAction(true, "airside shuttle bus missing (PAX48)");
            yield break;
        }
        
        Timing.RunCoroutine(GoToPosition(false, tempTransformPosition.position, Vector3.zero, Vector3.zero, false, false, new CoroutineHandle(), null, CompleteBoardTransferVehicleAtStand));
    }

    private void CompleteBoardTransferVehicleAtStand()
    {
        AirsideShuttleBusController tempVehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<AirsideShuttleBusController>(PassengerModel.assignedVehicleParkingSpaceIndex == 0 ? PassengerModel.CurrentFlight.Stand
            .currentPrimaryAirsideShuttleBusReferenceID : PassengerModel.CurrentFlight.Stand.currentSecondaryAirsideShuttleBusReferenceID);
        
        if (tempVehicle != null)
        {
            AssetHandler.ShowHideCarriedAssets(false, Position, Rotation);
            tempVehicle.RequestBoarding(this, PassengerModel.CurrentFlight);
        }
        else
        {
            SetAsDisplaced();
            cancellationAction(true, "airside shuttle bus missing (PAX48)");
        }
    }

    /// <summary>
    /// Finds a conveyor belt in the claim room. While none is found, the room is re-checked, the
    /// passenger wanders a little with a 5% chance, and a long random wait follows. The walk ends
    /// at the item's access node, facing the belt.
    /// </summary>
    private IEnumerator<float> MoveToConveyorBelt()
    {
        yield return float.NegativeInfinity;

        // No owned assets means nothing to claim: the claim flag is dropped and the activity ends
        // as success.
        if (AssetHandler.ownedAssetsList.Count == 0)
        {
            PassengerModel.hasBaggageToClaim = false;
            cancellationAction(false, "all my bags diappeared (PAX49)");
            yield break;
        }

        if(CantProceedWithAction(SetCurrentRoom, 0f, "P61")) yield break;
        
        SetCurrentInteractionItem();
        
        Speak(Enums.PersonActivity.BaggageClaim, true, false);
        
        PassengerModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.ConveyorBelts;
        GetInteractionItem(PassengerModel.currentInteractionItemGroupDependency, Enums.PersonType.Passenger, currentRoom: currentRoom, maxRange: 30);
        
        while (currentInteractionItem == null)
        {
            if(CantProceedWithAction(SetCurrentRoom, 0f, "P62")) yield break;
            
            GetInteractionItem(PassengerModel.currentInteractionItemGroupDependency, Enums.PersonType.Passenger, currentRoom: currentRoom, maxRange: 30);
            
            if (currentInteractionItem == null)
            {
                if (Utils.ChanceOccured(.05f))
                {
                    AgentPositioningData destination = GenerateWanderPosition();
                    if (destination.position != PersonModel.FloorPosition)
                    {
                        Timing.RunCoroutine(GoToPosition(destination.usePath, destination.position, Vector3.zero, Vector3.zero, false, false, parentCoroutine));
                        yield return float.NegativeInfinity;

                        if (!destination.usePath)
                        {
                            UpdateSpriteMaterials(false);
                        }
                    }
                }
		                
                yield return Timing.WaitForSeconds(Utils.RandomLongWait);
            }

            yield return float.NegativeInfinity;
        }
        
        if(CantProceedWithActionInteractionItemAccessPoint("P702.5")) yield break;
        
        Timing.RunCoroutine(GoToPosition(true, currentInteractionNode.worldPosition, Vector3.zero, currentInteractionItem.FloorPosition, true, true, parentCoroutine));
        
        yield return float.NegativeInfinity;
        
        if(CantProceedWithActionFailedPath()) yield break;
        
        processNextActivityAction(false);
    }
    
    /// <summary>
    /// Waits at the belt for up to 45 to 90 game minutes, polling after each very short random
    /// wait. A bag that has arrived and lies within 3 units is picked up and rated. The wait ends
    /// when all owned bags are handled. At the limit the passenger walks to each arrived, idle bag
    /// and rechecks; if bags are still missing, the passenger drops the claim, destroys the
    /// unclaimed bags and fails.
    /// </summary>
    private IEnumerator<float> WaitForBaggageToAppear()
    {
        yield return float.NegativeInfinity;
        
        if (AssetHandler.ownedAssetsList.Count == 0)
        {
            PassengerModel.hasBaggageToClaim = false;
            cancellationAction(false, "all my bags diappeared (PAX100)");
            yield break;
        }

        if(CantProceedWithAction(SetCurrentRoom, 0f, "P63")) yield break;
        
        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P64")) yield break;
        
        if(CantProceedWithActionInteractionPoint(0, "P65")) yield break;
        
        // The limit is drawn once per wait. For example, starting at 14:00 with a 60-minute limit,
        // the give-up branch runs from 15:00.
        int maxActivityWaitingTimeMinutes = Utils.RandomRangeI(45, 90);
        PassengerModel.timeStartedWaitingForActivity = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        
        while (true)
        {
            if(CantProceedWithAction(SetCurrentRoom, 0f, "P66")) yield break;
            
            if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P67")) yield break;
            
            if(CantProceedWithActionInteractionPoint(0, "P68")) yield break;
            
            allBagsAccountedFor = true;
            
            List<AssetController> ownedAssets = AssetHandler.ownedAssetsList;
            for (int n = 0; n < ownedAssets.Count; n++)
            {
                if (ownedAssets[n] is BagController tempBag)
                {
                    if (!tempBag.BagModel.isBeingHandledByOwner)
                    {
                        allBagsAccountedFor = false;
                 
                        if (tempBag.BagModel.hasArrivedToCargoClaimArea && Utils.GetDistance2D(PassengerModel.Position, tempBag.Position) <= 3)
                        {
                            if (AssetHandler.StartCarryAsset(tempBag, ReferenceID, Floor))
                                AssetHandler.CarryAsset(Position, Rotation);
                     
                            Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.AirlineBaggageUnloadedRating, 1f);//increase baggage handled
                        }
                    }
                }
            }
            
            if (allBagsAccountedFor)
            {
                break;
            }
            
            if ((Singleton<TimeController>.Instance.GetCurrentContinuousTime() - PassengerModel.timeStartedWaitingForActivity).TotalMinutes >= maxActivityWaitingTimeMinutes)
            {
                if (currentInteractionItem != null)
                {
                    currentInteractionItem.UnoccupyInteractionPoint(PassengerModel.currentInteractionPointIndex);
                }

                for (int i = 0; i < ownedAssets.Count; i++)
                {
                    if (ownedAssets[i] is BagController bag)
                    {
                        if (!bag.BagModel.isBeingHandledByOwner && bag.BagModel.hasArrivedToCargoClaimArea && !bag.BagModel.isMoving)
                        {
                            Timing.RunCoroutine(GoToPosition(true, bag.FloorPosition, Vector3.zero, Utils.GetAngleFromPositions(PassengerModel.Position, bag.Position),
                                true, false, parentCoroutine, null, null, true, bag.Floor));
                            yield return float.NegativeInfinity;
                        
                            if (Utils.GetDistance2D(PassengerModel.Position, bag.Position) <= 3)
                            {
                                if (AssetHandler.StartCarryAsset(bag, ReferenceID, Floor))
                                    AssetHandler.CarryAsset(Position, Rotation);
                        
                                Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.AirlineBaggageUnloadedRating, 1f);//increase baggage handled
                            }
                        }
                    }
                }
                
                // The recheck counts every owned asset, not only bags, and rates each one still
                // missing at 0.
                allBagsAccountedFor = true;
                for (int n = 0; n < ownedAssets.Count; n++)
                {
                    if (ownedAssets[n] != null)
                    {
                        if (!ownedAssets[n].AssetModel.isBeingHandledByOwner)
                        {
                            allBagsAccountedFor = false;
                            Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.AirlineBaggageUnloadedRating, 0f);
                        }
                    }
                }

                if (allBagsAccountedFor)
                {
                    break;
                }

                Singleton<AirportRatingManager>.Instance.ReportGenericRating(Enums.RatingType.PassengerDelaysRating, 0);
                PassengerModel.hasBaggageToClaim = false;
                RemoveUnclaimedPassengerBaggage();
                cancellationAction(true, "bags not found");
                yield break;
            }
            
            yield return Timing.WaitForSeconds(Utils.RandomVeryShortWait);
        }
        
        if (currentInteractionItem != null)
        {
            currentInteractionItem.UnoccupyInteractionPoint(PassengerModel.currentInteractionPointIndex);
        }

        if (PassengerModel.CurrentFlight != null)
        {
            Singleton<AirportRatingManager>.Instance.ReportTimeRating(Enums.RatingType.PassengerDelaysRating, Enums.RatingEvaluationType.PassengerBaggageDelayed, PassengerModel.CurrentFlight.arrivalTimeDT);
        }
        
        PassengerModel.hasBaggageToClaim = false;

        processNextActivityAction(false);
    }
    
    /// <summary>
    /// Prepares the information desk queue, with Desks as the item dependency; the desk must still
    /// exist.
    /// </summary>
    private void InitiateGettingInformation()
    {
        if(CantProceedWithAction(SetCurrentInteractionItem, 0f, "P80")) return;
        
        //first preferred queue point index must be -1 to allow for the right ray intersection
        PassengerModel.currentQueuePointIndex = -1;
        
        PassengerModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.Desks;

        processNextActivityAction(false);
    }

    /// <summary>
    /// For security checkpoints and passport desks on the way out, the search centres on the
    /// flight's default boarding desk. Other desk types, and passengers without such a desk, fall
    /// back to the base position with an Unspecified direction.
    /// </summary>
    protected override Vector3 GetAttemptedPreferredDeskFetchPosition(Enums.DeskType deskType, Enums.TravelDirection passthroughDirection = Enums.TravelDirection.Departure)
    {
        if (deskType == Enums.DeskType.SecurityCheckpoint || deskType == Enums.DeskType.PassportDesk)
        {
            if (passthroughDirection == Enums.TravelDirection.Departure)
            {
                tempDesk = PassengerModel.CurrentFlight?.DefaultBoardingDesk;

                if (tempDesk != null)
                {
                    return tempDesk.FloorPosition;
                }
            }
        }

        return base.GetAttemptedPreferredDeskFetchPosition(deskType, Enums.TravelDirection.Unspecified);
    }
    
    /// <summary>
    /// Search and gate radius: 35 units once called to the gate, 100 otherwise.
    /// </summary>
    protected int GetMaxDistanceByTimeDeadline()
    {
        return PassengerModel.shouldGoToGate ? 35 : 100;
    }

    /// <summary>
    /// Search origin for rooms and items. Unchecked departures search near a random check-in desk
    /// of their flight, and arrivals at the baggage claim search from the claim room. Everyone
    /// else, and anyone whose current activity failed recently, searches from their own position.
    /// </summary>
    private Vector3 GetPreferredRequestPosition()
    {
        if (PassengerModel.CurrentFlight != null && ActivityNotRecentlyFailed(PassengerModel.currentActivity))
        {
            if (PassengerModel.travelDirection == Enums.TravelDirection.Departure)
            {
                if (!PassengerModel.isCheckedIn)
                {
                    tempDesk = PassengerModel.CurrentFlight.GetRandomCheckInDesk(); 
                    
                    if (tempDesk != null)
                    {
                        return tempDesk.FloorPosition;
                    }
                }
            }
            else if (PassengerModel.travelDirection == Enums.TravelDirection.Arrival)
            {
                if (PassengerModel.isAtBaggageClaim)
                {
                    SetCurrentRoom();

                    if (currentRoom != null && currentRoom.roomType == Enums.RoomType.BaggageClaimArea)
                    {
                        return currentRoom.FloorPosition;
                    }
                }
            }
        }

        return FloorPosition;
    }

    /// <summary>
    /// Returns 0 for low-wealth passengers and 6 for all others.
    /// </summary>
    public override float GetPersonType()
    {
        return PassengerModel.wealthClass == Enums.PersonWealthClass.Low ? 0 : 6;
    }

    /// <summary>
    /// Takes the flight's claim area as current room and saves its ID for later restoring.
    /// </summary>
    private void GetBaggageClaimArea()
    {
        currentRoom = PassengerModel.CurrentFlight?.BaggageClaimArea;

        if (currentRoom != null)
        {
            PassengerModel.currentRoomReferenceID = currentRoom.ReferenceID;
        }
    }

    private bool IsActivityWaitActivity(Enums.PassengerActivity passengerActivity)
    {
        return (passengerActivity == Enums.PassengerActivity.StandingStill || passengerActivity == Enums.PassengerActivity.Wandering || passengerActivity == Enums.PassengerActivity.WalkingAround);
    }
    
    /// <summary>
    /// Undoes what the finished activity left behind: queue and item occupancy, movement, transit
    /// structure, room, item and flags. Successful moves into a lounge or claim area set
    /// membership, and a bathroom visit inside a lounge restores the lounge as current room. A
    /// failed bathroom visit in a lounge blocks returning to the lounge and leaves it. Failed exits
    /// from the secure zone raise pathErrorCounter, which steers GetLeisureActivity and
    /// GetRandomWaitActivity.
    /// </summary>
    private void ResetPassengerActivity(Enums.PassengerActivity passengerActivity, bool activityUnsuccessful)
    {
        AttemptResetQueueingInteraction();
        AttemptResetInteractionItemOccupancy();
        
        ResetMovementVariables();
        
        if (currentTransitStructure != null)
        {
            currentTransitStructure.RemovePersonFromQueueingList(ReferenceID);

            // A failed activity at a parking lot puts the assigned vehicle back into the traffic
            // queue.
            if (activityUnsuccessful)
            {
                if (currentTransitStructure is ParkingLotController parkingLot)
                {
		            Singleton<TrafficController>.Instance.AddParkedPersonAccessibleVehicleToQueue(PassengerModel.assignedVehicleParkingSpaceIndex, parkingLot);
                }
            }
        }
        
        PassengerModel.currentTransitStructureReferenceID = "";
        currentTransitStructure = null;

        SetCurrentRoom();

        if (currentRoom != null)
        {
            if (!activityUnsuccessful)
            {
                if (passengerActivity == Enums.PassengerActivity.MovingToAirlineLounge || passengerActivity == Enums.PassengerActivity.MovingToBaggageClaimArea)
                {
                    if (currentRoom.roomType == Enums.RoomType.AirlineLounge)
                    {
                        PassengerModel.isInAirlineLounge = true;
                    }
                    else if (currentRoom.roomType == Enums.RoomType.BaggageClaimArea)
                    {
                        PassengerModel.isAtBaggageClaim = true;
                    }
                }
            }
        }

        bool attemptRoomReset = false;
        
        if (PassengerModel.isInAirlineLounge || PassengerModel.isAtBaggageClaim)
        {
            if (currentRoom == null || (!(currentRoom.isActivated && currentRoom.isOperated)))
            {
                attemptRoomReset = true;
            }
            else
            {
                // The lounge ID saved on entering a child bathroom becomes the current room again.
                if (currentRoom.roomType == Enums.RoomType.Bathroom)
                {
                    ResetRoom();
                    
                    PassengerModel.currentRoomReferenceID = PassengerModel.currentAirlineLoungeReferenceID;
                    PassengerModel.currentAirlineLoungeReferenceID = "";
                    
                    SetCurrentRoom();
                }
                else if (PassengerModel.isInAirlineLounge && activityUnsuccessful)
                {
                    if (passengerActivity == Enums.PassengerActivity.UsingBathroom)
                    {
                        AddActivityAsRecentlyFailed(Enums.PassengerActivity.MovingToAirlineLounge, false, FloorPosition, currentRoom.FloorPosition);
                        attemptRoomReset = true;
                    }
                }
            }
        }
        else
        {
            attemptRoomReset = true;
        }
        
        if (attemptRoomReset)
        {
            ResetPassengerRoom();
        }

        PassengerModel.currentInteractionItemGroupDependency = Enums.InteractionItemGroup.None;

        // The interaction item ID survives while the passenger is on a transfer vehicle. Leaving
        // the international zone, secure zone or airport ends the vehicle state instead.
        if (PassengerModel.isOnTransferringVehicle && CanResetVehcileDeboardStatus(passengerActivity))
        {
            PassengerModel.isOnTransferringVehicle = false;
        }
        else if (!PassengerModel.isOnTransferringVehicle)
        {
            PassengerModel.currentInteractionItemReferenceID = "";
        }
        
        currentInteractionItem = null;
        PassengerModel.currentInteractionPointIndex = -1;
        currentInteractionPoint = null;

        if (passengerActivity == Enums.PassengerActivity.LeavingSecureZone)
        {
            PassengerModel.currentSecureZoneExitReferenceID = "";
            currentSecureZoneExit = null;

            if (activityUnsuccessful)
            {
                pathErrorCounter++;
            }
        }
        else if (passengerActivity == Enums.PassengerActivity.PassingSecurity)
        {
            // After security, the passenger picks all non-checked-in assets back up.
            AssetHandler.StartCarryAllNonCheckedInAssets(ReferenceID, MoveData);
        }
        else if (passengerActivity == Enums.PassengerActivity.CheckingIn)
        {
            PassengerModel.isCheckingIn = false;
        }
        
        currentQueueingObject = null;
        currentQueueingDesk = null;

        shouldCancelActivity = false;

        if (activityUnsuccessful && passengerActivity == Enums.PassengerActivity.GoingToGate)
        {
            ResetPassengerGatePrecense();
        }

        if (!activityUnsuccessful && !IsActivityWaitActivity(passengerActivity))
        {
            hasAttemptedWalkingAround = false;
        }
        
        // After a successful activity, visitors with hunger or fun above 0.9 decide to leave with
        // an 85% chance.
        if (PassengerModel.isVisitor && !activityUnsuccessful)
        {
            if (PassengerModel.needs.Hunger > 0.9f || PassengerModel.needs.Fun > 0.9f)
            {
                if (Utils.ChanceOccured(0.85f))
                {
                    PassengerModel.shouldLeaveAirport = true;
                }
            }
        }
        
        Singleton<MultipleSelectionHighlightContoller>.Instance.AttemptDeleteSelectionHighlighter(Reference);
    }

    private void ResetPassengerGatePrecense()
    {
        PassengerModel.isAtGate = false;
    }

    private void ResetPassengerRoom()
    {
        PassengerModel.isInAirlineLounge = false;
        PassengerModel.isAtBaggageClaim = false;
        PassengerModel.currentAirlineLoungeReferenceID = "";
        ResetRoom();
    }

    private bool CanResetVehcileDeboardStatus(Enums.PassengerActivity activity)
    {
        return activity == Enums.PassengerActivity.LeavingInternationalZone ||
               activity == Enums.PassengerActivity.LeavingSecureZone || activity == Enums.PassengerActivity.LeavingAirport;
    }

    /// <summary>
    /// Puts the passenger back at the start of the static queue. The three queue descriptions are
    /// removed (the first occurrence of each) and reinserted at the front. Their slots get new
    /// iterators, since a started iterator cannot be run again.
    /// </summary>
    private void RestartStaticQueueing()
    {
        AttemptResetQueueingInteraction();

        PassengerModel.currentActionDescriptionList.Remove(Enums.PassengerAction.MovingThroughStaticQueue);
        PassengerModel.currentActionDescriptionList.Remove(Enums.PassengerAction.EnteringQueue);
        PassengerModel.currentActionDescriptionList.Remove(Enums.PassengerAction.MovingToQueueEntryPoint);

        // Inserting at 0 in reverse order leaves the three steps in forward order:
        // MovingToQueueEntryPoint, EnteringQueue, MovingThroughStaticQueue.
        PassengerModel.currentActionDescriptionList.Insert(0, Enums.PassengerAction.MovingThroughStaticQueue);
        PassengerModel.currentActionDescriptionList.Insert(0, Enums.PassengerAction.EnteringQueue);
        PassengerModel.currentActionDescriptionList.Insert(0, Enums.PassengerAction.MovingToQueueEntryPoint);

        for(int n = 0; n < actionList.Length; n++)
        {
            switch (actionList.array[n].passengerAction)
            {
                case Enums.PassengerAction.MovingThroughStaticQueue:
                {
                    actionList.array[n] = new PassengerActionOrder
                    {
                        passengerAction = Enums.PassengerAction.MovingThroughStaticQueue,
                        coroutineAction = MoveThroughStaticQueue()
                    };
                    break;
                }
                case Enums.PassengerAction.EnteringQueue:
                {
                    actionList.array[n] = new PassengerActionOrder
                    {
                        passengerAction = Enums.PassengerAction.EnteringQueue,
                        coroutineAction = EnterQueue()
                    };
                    break;
                }
                case Enums.PassengerAction.MovingToQueueEntryPoint:
                {
                    actionList.array[n] = new PassengerActionOrder
                    {
                        passengerAction = Enums.PassengerAction.MovingToQueueEntryPoint,
                        directAction = MoveToQueueEntryPoint
                    };
                    break;
                }
            }
        }
        
        PassengerModel.currentQueuePointIndex = -1;
        PassengerModel.isMovingThroughStaticQueue = false;
        
        actionsHasBeenReset = true;
    }

    /// <summary>
    /// Rebuilds the check-in steps in automated or manual form. It replaces every slot with an
    /// empty order before binding, and flags the rebuild so ProcessNextActivityAction restarts at
    /// slot 0.
    /// </summary>
    public void AdaptCheckInProcedure(bool isAutomated)
    {
        PassengerModel.currentActionDescriptionList.Clear();

        for (int n = 0; n < actionList.Length; n++)
        {
            actionList.array[n] = new PassengerActionOrder
            {
                passengerAction = Enums.PassengerAction.Unspecified,
                directAction = null,
                coroutineAction = null
            };
        }

        GenerateCheckInActions(isAutomated);
        
        ConvertDescriptionsToActions();
        
        PassengerModel.currentQueuePointIndex = -1;
        PassengerModel.isMovingThroughStaticQueue = false;
        
        actionsHasBeenReset = true;
    }

    private void RemoveUnclaimedPassengerBaggage()
    {
        AssetHandler.DestroyUnclaimedBaggage();
    }

    /// <summary>
    /// Maps a successful activity to the problem kind it clears; activities without a problem kind
    /// are ignored.
    /// </summary>
    private void AttemptResolvePassengerProblem(Enums.PassengerActivity passengerActivity)
    {
        switch (passengerActivity)
        {
            case Enums.PassengerActivity.CheckingIn:
            {
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.CheckIn, ReferenceBytes);
                break;
            }
            case Enums.PassengerActivity.PassingSecurity:
            {
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.SecurityCheckpoint, ReferenceBytes);
                break;
            }
            case Enums.PassengerActivity.PassingPassportCheckpoint:
            case Enums.PassengerActivity.LeavingInternationalZone:
            {
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.PassportCheckpoint, ReferenceBytes);
                break;
            }
            case Enums.PassengerActivity.GoingToGate:
            case Enums.PassengerActivity.DeboardingAircraft:
            {
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.PathIssue, ReferenceBytes);
                break;
            }
            case Enums.PassengerActivity.BoardingAircraft:
            {
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.BoardAircraft, ReferenceBytes);
                break;
            }
            case Enums.PassengerActivity.LeavingSecureZone:
            {
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.SecurityExit, ReferenceBytes);
                break;
            }
            case Enums.PassengerActivity.ClaimingBaggage:
            {
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.BaggageClaim, ReferenceBytes);
                break;
            }
            case Enums.PassengerActivity.LeavingAirport:
            {
                PersonProblemHandler.ResolvePersonProblem(Enums.PersonActivity.Bus, ReferenceBytes);
                break;
            }
        }
    }

    /// <summary>
    /// Records a failure and reports a problem. Path failures when leaving the secure zone are
    /// first spread over exits: each failing exit is remembered, pathErrorCounter is reset and no
    /// failure is recorded. Once the remembered exits reach maxAllowedLeaveSecureZonePathAttempts,
    /// the list is cleared, the cap set to -1 and the failure recorded. With a cap of 3 and 3 exits
    /// remembered, the next path failure is recorded. While the cap is -1 the first branch does not
    /// apply.
    /// </summary>
    private void AddActivityAsRecentlyFailed(Enums.PassengerActivity failedActivity, bool activityFailureCausedByPathIssue, Vector3 activityStartPosition, Vector3 activityTargetPosition)
    {
        bool addToFailed = true;
        
        if (failedActivity == Enums.PassengerActivity.LeavingSecureZone)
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
                    addToFailed = false;
                }
            }
            else
            {
                failedSecureZoneExitReferences.Clear();
                maxAllowedLeaveSecureZonePathAttempts = -1;
            }
        }

        FailedActivityData failedActivityData = new FailedActivityData(failedActivity, activityStartPosition, activityTargetPosition, activityFailureCausedByPathIssue);

        if (addToFailed)
        {
            PassengerModel.recentlyFailedActivities.Add(failedActivityData);
        }

        Enums.PersonActivity problemActivity = Enums.PersonActivity.Neutral;
        
        // Path issues map to PathIssue except while walking around. Neutral, which includes
        // LeavingAirport, reports nothing.
        if (activityFailureCausedByPathIssue && failedActivity != Enums.PassengerActivity.WalkingAround)
        {
            problemActivity = Enums.PersonActivity.PathIssue;
        }
        else
        {
            switch (failedActivity)
            {
                case Enums.PassengerActivity.CheckingIn:
                {
                    problemActivity = Enums.PersonActivity.CheckIn;
                    break;
                }
                case Enums.PassengerActivity.PassingSecurity:
                {
                    problemActivity = Enums.PersonActivity.SecurityCheckpoint;
                    break;
                }
                case Enums.PassengerActivity.PassingPassportCheckpoint:
                case Enums.PassengerActivity.LeavingInternationalZone:
                {
                    problemActivity = Enums.PersonActivity.PassportCheckpoint;
                    break;
                }
                case Enums.PassengerActivity.Eating:
                {
                    problemActivity = Enums.PersonActivity.Eat;
                    break;
                }
                case Enums.PassengerActivity.Shopping:
                {
                    problemActivity = Enums.PersonActivity.Shop;
                    break;
                }
                case Enums.PassengerActivity.Resting:
                {
                    problemActivity = Enums.PersonActivity.Rest;
                    break;
                }
                case Enums.PassengerActivity.GoingToGate:
                {
                    problemActivity = Enums.PersonActivity.PathIssue;
                    break;
                }
                case Enums.PassengerActivity.BoardingAircraft:
                {
                    problemActivity = Enums.PersonActivity.BoardAircraft;
                    break;
                }
                case Enums.PassengerActivity.DeboardingAircraft:
                {
                    problemActivity = Enums.PersonActivity.PathIssue;
                    break;
                }
                case Enums.PassengerActivity.LeavingSecureZone:
                {
                    problemActivity = Enums.PersonActivity.SecurityExit;
                    break;
                }
                case Enums.PassengerActivity.ClaimingBaggage:
                {
                    problemActivity = Enums.PersonActivity.BaggageClaim;
                    break;
                }
                case Enums.PassengerActivity.LeavingAirport:
                {
                    problemActivity = Enums.PersonActivity.Neutral;
                    break;
                }
            }
        }

        if (problemActivity != Enums.PersonActivity.Neutral)
        {
            PersonProblemHandler.ReportPersonProblem(problemActivity, this, failedActivityData, ref incidentThresholdCounter, Speak, false);
        }
    }

    /// <summary>
    /// Linear scan: any record of the activity blocks it, and with no model every activity counts
    /// as recently failed.
    /// </summary>
    public bool ActivityNotRecentlyFailed(Enums.PassengerActivity passengerActivity)
    {
        if (PassengerModel == null)
        {
            return false;
        }
        
        for (int n = 0; n < PassengerModel.recentlyFailedActivities.Count; n++)
        {
            if (PassengerModel.recentlyFailedActivities[n].passengerActivity == passengerActivity)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Expires failure records by age: 10 game minutes for check-in, security and passport control;
    /// 20 for leaving zones and baggage claim; 0 for boarding and deboarding; 60 otherwise. After
    /// an area transition, the next default-case record expires at once and clears
    /// hasTransitionedArea. For example, a Resting failure 30 minutes old stays, and at 60 minutes
    /// it is removed and its problem resolved.
    /// </summary>
    public override void AnalyzeRecentlyFailedActivities()
    {
        activityRecords.Clear();
        
        int minutesBeforeResolution;

        int activityFailCounter = PassengerModel.recentlyFailedActivities.Count;
        DateTime timeNow = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        
        for (int n = 0; n < activityFailCounter; n++)
        {
            Enums.PassengerActivity failedActivity = PassengerModel.recentlyFailedActivities[n].passengerActivity;
            
            if (failedActivity == Enums.PassengerActivity.CheckingIn || failedActivity == Enums.PassengerActivity.PassingSecurity || failedActivity == Enums.PassengerActivity.PassingPassportCheckpoint)
            {
                minutesBeforeResolution = 10;
            }
            else
            {
                switch (failedActivity)
                {
                    case Enums.PassengerActivity.LeavingSecureZone:
                    case Enums.PassengerActivity.LeavingInternationalZone:
                    case Enums.PassengerActivity.ClaimingBaggage:
                    {
                        minutesBeforeResolution = 20;
                        break;
                    }
                    default:
                    {
                        if (failedActivity == Enums.PassengerActivity.BoardingAircraft || failedActivity == Enums.PassengerActivity.DeboardingAircraft)
                        {
                            minutesBeforeResolution = 0;
                        }
                        else
                        {
                            if (!hasTransitionedArea)
                            {
                                minutesBeforeResolution = 60;
                            }
                            else
                            {
                                hasTransitionedArea = false;
                                
                                minutesBeforeResolution = 0;
                            }
                        }
                        break;
                    }
                }
            }
            
            if ((timeNow - PassengerModel.recentlyFailedActivities[n].ActivityOccuranceDateTime).TotalMinutes >= minutesBeforeResolution)
            {
                activityRecords.Add(PassengerModel.recentlyFailedActivities[n]);
            }
        }

        int activityResetCounter = activityRecords.Count;
        for (int n = 0; n < activityResetCounter; n++)
        {
            AttemptResolvePassengerProblem(activityRecords[n].passengerActivity);
            PassengerModel.recentlyFailedActivities.Remove(activityRecords[n]);
        }
    }

    /// <summary>
    /// Takes a bag count from Utils.bagCount: 0 returns at once, 1 is a carry-on, 2 adds a checked
    /// bag and 3 adds two; other values build an empty list. Arrivals whose flight requested cargo
    /// unloading will have baggage to claim.
    /// </summary>
    private void GenerateBaggage()
    {
        List<Enums.DeliveryContainerType> bagsToGenerate = new List<Enums.DeliveryContainerType>();

        int totalBagCount = Utils.RandomItemInCollection(Utils.bagCount);

        if (totalBagCount == 0)
        {
            return;
        }

        if (totalBagCount == 1)
        {
            bagsToGenerate.Add(Enums.DeliveryContainerType.CarryOnBaggage);
        } else if (totalBagCount == 2)
        {
            bagsToGenerate.Add(Enums.DeliveryContainerType.CarryOnBaggage);
            bagsToGenerate.Add(Enums.DeliveryContainerType.CheckedInBaggage);
        } else if (totalBagCount == 3)
        {
            bagsToGenerate.Add(Enums.DeliveryContainerType.CarryOnBaggage);
            bagsToGenerate.Add(Enums.DeliveryContainerType.CheckedInBaggage);
            bagsToGenerate.Add(Enums.DeliveryContainerType.CheckedInBaggage);
        }
        
        if (PassengerModel.travelDirection == Enums.TravelDirection.Arrival && PassengerModel.CurrentFlight.cargoUnloadingRequested)
        {
            PassengerModel.hasBaggageToClaim = true;
        }

        CreateBag(bagsToGenerate);
    }

    /// <summary>
    /// Creates the bags. Carry-ons and departing passengers' bags are carried. An arrival's checked
    /// bag goes into the aircraft's cargo at the primary cargo door when the flight requested
    /// unloading and has an aircraft; otherwise it is carried. Any exception is logged with its
    /// stack trace and stops the remaining bags.
    /// </summary>
    private void CreateBag(List<Enums.DeliveryContainerType> bagsToGenerate)
    {
        try
        {
            if (PersonModel == null)
            {
                return;
            }

            // One bag model type per bag, taken as a set for the requested count.
            Enums.BagModelType[] baggageTypes = DataPlaceholder.GetBagModelSet(bagsToGenerate.Count);
        
            for (int n = 0; n < bagsToGenerate.Count; n++)
            {
                BagController newBag = Singleton<ObjectPoolController>.Instance.GetBaggage();
                newBag.Initialize();
                // The second argument is true only for a departing passenger's non-carry-on bag.
                newBag.SetBagValues(baggageTypes[n], PassengerModel.travelDirection == Enums.TravelDirection.Departure && bagsToGenerate[n] != Enums.DeliveryContainerType.CarryOnBaggage);
                Singleton<AirportController>.Instance.AddAssetToList(newBag);
                newBag.BagModel.destinationObjectReferenceID = PassengerModel.flightReferenceID;
                newBag.BagModel.travelDirection = PassengerModel.travelDirection;
                newBag.BagModel.containerType = bagsToGenerate[n];

                AssetHandler.AddOwnedAsset(newBag);
                newBag.ClaimAsset(ReferenceID);

                bool carry = false;
                
                if (newBag.BagModel.containerType == Enums.DeliveryContainerType.CarryOnBaggage)
                {
                    carry = true;
                }
                else if (newBag.BagModel.travelDirection == Enums.TravelDirection.Departure)
                {
                    carry = true;
                }
                else if (!PassengerModel.CurrentFlight.cargoUnloadingRequested)
                {
                    carry = true;
                }
                else if (PassengerModel.CurrentFlight != null && PassengerModel.CurrentFlight.Aircraft != null)
                {
                    newBag.TransportableAssetModel.hasBeenCheckedIn = true;
                    newBag.TransportableAssetModel.assetAction = Enums.TransportableAssetAction.Wait;
                    newBag.AssetModel.isOnAircraft = true;
                    newBag.AssetModel.isInside = false;
                    PassengerModel.CurrentFlight.AddCargoToFlight(newBag.ReferenceID, Enums.TravelDirection.Arrival);
                    newBag.SetHoldingParentReferenceID("");
                    
                    Transform cargoPoint = PassengerModel.CurrentFlight.Aircraft.GetDoorPoint(Enums.VehicleDoorType.PrimaryCargoDoor);
                    newBag.Position = cargoPoint != null ? cargoPoint.position : Position;

                    Singleton<StatisticsRepository>.Instance.ReportStatistic(Enums.StatisticType.BaggageHandled);
                }
                else
                {
                    carry = true;
                }
                
                if (carry && AssetHandler.StartCarryAsset(newBag, ReferenceID, Floor))
                    AssetHandler.CarryAsset(Position, Rotation);

                newBag.Launch();
            }
        }
        catch (Exception exception)
        {
            Debug.Log($"Exception in create bag: {exception.StackTrace}");
        }
    }

    /// <summary>
    /// Parks the new shopping bag far off the map at (-5000, -5000) until the passenger starts
    /// carrying it. It is launched only when carrying starts.
    /// </summary>
    public void GenerateShoppingBag(Color color)
    {
        BagController newBag = Singleton<ObjectPoolController>.Instance.GetBaggage();
        newBag.Initialize();
        newBag.Position = new Vector3(-5000, -5000);
        newBag.SetBagValues(Enums.BagModelType.ShoppingBag, false);
        newBag.SetColor(color);
        Singleton<AirportController>.Instance.AddAssetToList(newBag);
        newBag.AssetModel.isInside = true;
        newBag.AssetModel.destinationObjectReferenceID = PassengerModel.flightReferenceID;
        newBag.AssetModel.travelDirection = PassengerModel.travelDirection;
        newBag.AssetModel.containerType = Enums.DeliveryContainerType.CarryOnBaggage;
        newBag.Floor = Floor;

        AssetHandler.AddOwnedAsset(newBag);
        newBag.ClaimAsset(ReferenceID);

        if (AssetHandler.StartCarryAsset(newBag, ReferenceID, Floor))
        {
            AssetHandler.CarryAsset(Position, Rotation);
            newBag.Launch();
        }
    }

    /// <summary>
    /// Highlights the owned assets the passenger is not carrying, and turns off the agent's
    /// self-deletion of highlights while they are shown.
    /// </summary>
    public override void HighlightInteractors()
    {
        if (PassengerModel != null)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters(
                Singleton<AirportController>.Instance.GetAssetSelectionHighlighterDatas<TransportableAssetController>(
                    AssetHandler.GetOwnedNonCarriedAssetReferenceIDs()), Enums.InteractableObjectType.Asset,
                this, true);
            
            Singleton<MultipleSelectionHighlightContoller>.Instance.SetAgentSelfDeletionStatus(false);
        }
    }
    
    /// <summary>
    /// Removes those highlights and turns self-deletion back on, even when there is no model.
    /// </summary>
    public override void UnhighlightInteractors()
    {
        if (PassengerModel != null)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(
                AssetHandler.GetOwnedNonCarriedAssetReferenceIDs());
        }
        
        Singleton<MultipleSelectionHighlightContoller>.Instance.SetAgentSelfDeletionStatus(true);
    }
    
    /// <summary>
    /// Investigates the first recently-failed record marked as a path issue. It shows zones and
    /// rooms, investigates the failed path from the record's origin to its target, centres the
    /// camera on the passenger and returns true; it returns false when no such record exists.
    /// </summary>
    public override bool InvokeInvestigationState()
    {
        for (int n = 0; n < PassengerModel.recentlyFailedActivities.Count; n++)
        {
            if (PassengerModel.recentlyFailedActivities[n].PathIssue)
            {
                Singleton<UIController>.Instance.ShowHideZones(true);
                Singleton<UIController>.Instance.ShowHideRooms(true);
                
                SelectionHighlighterData selectionHighlighterData = new SelectionHighlighterData(this, Reference, personHitboxes[0], 0);
                Singleton<AirportController>.Instance.InvestigateFailedPath(PassengerModel.recentlyFailedActivities[n].OriginPosition, PassengerModel.recentlyFailedActivities[n].TargetPosition, Enums.InteractableObjectType.Person, selectionHighlighterData);
                Singleton<CameraController>.Instance.CenterCameraOnObject(PassengerModel.FloorPosition, 5f);

                return true;
            }
        }

        return false;
    }
}
