/*
 * Drives a catering truck through its work cycle: Initialize creates and sets up its model, and
 * Launch starts a dispatcher loop that takes AnalyzeState as its decision step. The coroutines
 * then carry out the restocking and stand-service activities. AnalyzeState and
 * WaitForCateringTruckRestockCompletion compute the same meal target from the departing passenger
 * count, so a truck that is short goes to the depot and one that is loaded serves the stand.
 * During service the lift is deployed, and the truck waits until its goods run out or the flight's
 * catering ends, then retracts the lift. ResetServiceVehicleActivity clears the unloading flag and
 * empties the load after a successful return to parking.
 */
using UnityEngine;
using System.Collections;

public class CateringTruckController : ServiceVehicleController
{
    private Animator deploymentAnimator;
    /// <summary>
    /// Public flag that is cleared whenever the stand unloading loop exits or an activity is reset;
    /// the code here never sets it to true.
    /// </summary>
    public bool isUnloadingMealsAtStand = false;

    private CateringTruckModel CateringTruckModel => GetModel<CateringTruckModel>();

    public override float ImageSize {
        get { return 40f; }
    }

    public override string HauledGoodsTypeString {
        get { return LocalizationManager.GetLocalizedValue("generic.key.meals");}
    }

    public override void Initialize()
    {
        // A model may already be present, so a new one is created only if none exists and an
        // existing one is kept.
        if (vehicleModel == null)
            vehicleModel = new CateringTruckModel();

        CateringTruckModel.Initialize();
        base.Initialize();

        // The Animator on the same object drives the lift; DeployLift and RetractLift depend on
        // it, so Initialize must run before them.
        deploymentAnimator = transform.GetComponent<Animator>();
    }

    public override void Launch()
    {
        base.Launch();
        StartCoroutine(ActivityDispatcher(AnalyzeState));
    }

    /// <summary>
    /// Chooses the next activity by checking conditions in priority order and returning at the
    /// first match: dismissal, getting to the airport, pending job work, parking, then roaming.
    /// Each preferred activity that failed recently is replaced by Roaming, and Idling is the final
    /// fallback.
    /// </summary>
    public void AnalyzeState()
    {
        CateringTruckModel cateringTruckModel = CateringTruckModel;

        if(cateringTruckModel.isDismissed)
        {
            if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.LeavingAirport))
            {
                cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.LeavingAirport;
                return;
            }
            else
            {
                cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                return;
            }
        }

        if(! cateringTruckModel.isAtAirport)
        {
            if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToAirport))
            {
                cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.GoingToAirport;
                return;
            }
            else
            {
                cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                return;
            }
        }
        
        // Job work needs both the depot visit and the job task to be free of recent failure, since
        // either may be required depending on the current load.
        if(JobTaskDemandExists() && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.InteractingWithGoodsDepot) && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.PerformingJobTask))
        {
            SetCurrentJobTask();
            
            int expectedCapacity = 0;
            if(CommercialFlight != null && CommercialFlight.Aircraft != null)
            {
                if(CommercialFlight.Aircraft.am.weightClass == Enums.ThreeStepScale.Large && ! CommercialFlight.Aircraft.onlyUseOneCateringTruck)
                {
                    // Large aircraft split catering over two trucks unless flagged otherwise, so
                    // each truck carries half the passengers rounded up plus one spare meal: 151
                    // passengers gives CeilToInt(75.5) + 1 = 77; otherwise 151 gives 152.
                    expectedCapacity = Mathf.CeilToInt(CommercialFlight.currentTotalNbrOfDepartingPassengers / 2f) + 1;
                }
                else
                {
                    expectedCapacity = CommercialFlight.currentTotalNbrOfDepartingPassengers + 1;
                }
            }

            // With no flight or aircraft the target stays 0, so the truck skips the depot and goes
            // straight to the job task.
            if(CommercialFlight != null && CommercialFlight.Aircraft != null && CurrentQuantityLoadedGoods < expectedCapacity)
            {
                if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.InteractingWithGoodsDepot))
                {
                    cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.InteractingWithGoodsDepot;
                    return;
                }
                else
                {
                    cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                    return;
                }
            }
            else if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.PerformingJobTask))
            {
                cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.PerformingJobTask;
                return;
            }
            else
            {
                cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                return;
            }
        }

        // If going to parking failed recently and the truck is away from its parking object,
        // neither this nor the next block matches, and it falls through to roaming.
        if(! IsAtCurrentParkingObject() && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
        {
            cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
            return;
        }

        if(IsAtCurrentParkingObject())
        {
            if(HasAssignedParkingObject())
            {
                // A truck parked somewhere other than its assigned object is sent to the assigned
                // one without a recent-failure check.
                if(! IsAtAssignedParkingObject())
                {
                    cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                    return;
                }
                else if(! IsCurrentParkingObjectAvailable())
                {
                    if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
                    {
                        cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                        return;
                    }
                    else
                    {
                        cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                        return;
                    }
                }
                else
                {
                    cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.Idling;
                    return;
                }
            }
            else if(! IsCurrentParkingObjectAvailable())
            {
                if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
                {
                    cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                    return;
                }
                else
                {
                    cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                    return;
                }
            }
            else
            {
                cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.Idling;
                return;
            }
        }

        if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.Roaming))
        {
            cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.Roaming;
            return;
        }

        cateringTruckModel.currentActivity = Enums.ServiceVehicleActivity.Idling;
    }

    /// <summary>
    /// Restocks at the current catering depot for the current commercial flight, and returns only
    /// once the transfer flag clears.
    /// </summary>
    public IEnumerator WaitForCateringTruckRestockCompletion()
    {
        if(CantProceedWithAction(SetCurrentCateringDepot, 40, "CAT0")) yield break;
        if(CantProceedWithActionCommercialFlight("CAT1", true)) yield break;

        int expectedCapacity = 0;
        if(CommercialFlight.Aircraft.am.weightClass == Enums.ThreeStepScale.Large && ! CommercialFlight.Aircraft.onlyUseOneCateringTruck)
        {
            expectedCapacity = Mathf.CeilToInt(CommercialFlight.currentTotalNbrOfDepartingPassengers / 2f);
        }
        else
        {
            expectedCapacity = CommercialFlight.currentTotalNbrOfDepartingPassengers;
        }

        // The +1 here matches the spare meal in AnalyzeState, so the depot is asked for exactly
        // the target that AnalyzeState compared against.
        currentCateringDepot.StartMealLoadingProcess(this, vehicleModel.parkingSpaceIndex, expectedCapacity + 1);
        yield return Utils.oneSecondWait;

        // Polls every three seconds, and the first check only happens after the one-second wait.
        while(vehicleModel.goodsTransferInProgress)
        {
            yield return Utils.threeSecondWait;
        }
    }

    /// <summary>
    /// Serves a stand: after validating the job task, flight and stand, it parks, turns to the
    /// stand's catering position, deploys the lift and unloads until a stop condition holds.
    /// </summary>
    public override IEnumerator PerformWork()
    {
        if(CantProceedWithAction(SetCurrentJobTaskObject, 40, "CAT9")) 
        {
            yield break;
        }
        
        if(CantProceedWithActionJobTask("CAT10")) 
        {
            yield break;
        }

        if(CantProceedWithActionFlight("CAT11", false, false)) 
        {
            yield break;
        }

        // Both the stand and the flight must still be active; otherwise the job is cancelled
        // before the truck parks.
        if(! ((StandModel) currentJobTaskObject).IsHandlingFlight)
        {
            cancellationAction(true, "flight is no longer being handled (ID: CAT11)");
            yield break;
        }

        if(CurrentFlight == null || ! CurrentFlight.AircraftIsAssigned)
        {
            cancellationAction(true, "flight is no longer being handled (ID: CAT11)");
            yield break;
        }

        ParkSelf();

        Vector3 standOrientation = new Vector3();
        if(currentJobTaskObject is StandModel standModel)
        {
            // Parking space 0 faces the primary position. Any other index, or a missing primary,
            // uses the secondary one, and with neither the rotation target stays at zero.
            if(currentJobTask.assignedParkingSpaceIndex == 0 && standModel.primaryCateringTruckPosition != null)
            {
                standOrientation = standModel.primaryCateringTruckPosition.eulerAngles;
            }
            else if(standModel.secondaryCateringTruckPosition != null)
            {
                standOrientation = standModel.secondaryCateringTruckPosition.eulerAngles;
            }
        }

        yield return StartCoroutine(PerformSingleRotation(standOrientation));
        
        DeployLift();
        yield return Utils.twoSecondWait;

        // Re-checks after every very short wait, and the job task object is revalidated on each
        // pass.
        while(true)       
        {
            if(CantProceedWithAction(SetCurrentJobTaskObject, 0, "CAT12"))
            {
                isUnloadingMealsAtStand = false;
                yield break;
            }

            // Unloading stops when the truck is empty, when the stand no longer handles a flight,
            // or when the flight's catering service is not in progress or is already completed.
            if(vehicleModel.currentQuantityLoadedGoods <= 0 || ! ((StandModel) currentJobTaskObject).IsHandlingFlight || ! ((StandModel) currentJobTaskObject).CurrentFlight.cateringServiceInProgress || ((StandModel) currentJobTaskObject).CurrentFlight.cateringServiceCompleted)
            {
                isUnloadingMealsAtStand = false;
                break;
            }

            yield return Utils.veryShortWait;
        }

        RetractLift();
        // The three-second wait runs after the retract call, before the coroutine ends.
        yield return Utils.threeSecondWait;
    }

    public void DeployLift()
    {
        deploymentAnimator.SetBool("deploy", true);
        audioManager.PlayLiftDeploySound();
    }

    public void RetractLift()
    {
        deploymentAnimator.SetBool("deploy", false);
        audioManager.PlayLiftRetractSound();
    }

    protected override void ResetServiceVehicleActivity(Enums.ServiceVehicleActivity serviceVehicleActivity, bool activityUnsuccessful, string evaluationMessage)
    {
        // The unloading flag is cleared for any activity before handing on to the base reset.
        isUnloadingMealsAtStand = false;
        
        if(serviceVehicleActivity == Enums.ServiceVehicleActivity.GoingToParkingObject && ! activityUnsuccessful)
        {
            // A successful return to parking discards any leftover meals, so the next job starts
            // below its target and AnalyzeState sends the truck to restock first.
            vehicleModel.currentQuantityLoadedGoods = 0;
        }
        
        base.ResetServiceVehicleActivity(serviceVehicleActivity, activityUnsuccessful, evaluationMessage);
    }
}
