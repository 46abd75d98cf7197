/*
 * Drives a cabin cleaning service truck through its work cycle. Launch starts the base
 * ActivityDispatcher with AnalyzeState, which writes one next activity into model.currentActivity
 * per call. The order is: leave when dismissed, drive to the airport, offload at a waste depot
 * when nearly full, take a job, park, roam, and idle last. PerformWork services a stand: it parks,
 * turns to the stand's truck heading, raises the lift, polls until the load or the flight's
 * cleaning state ends collection, then lowers the lift. isLoadingWasteBagsAtStand is shared
 * between that loop and ResetServiceVehicleActivity, which both clear it.
 */
using System.Collections;
using UnityEngine;

public class AircraftCabinCleaningTruckController : ServiceVehicleController
{
    #region Attributes:

    /// <summary>
    /// Typed view of the inherited vehicleModel, so it only works after Initialize has assigned the
    /// model.
    /// </summary>
    private AircraftCabinCleaningTruckModel AircraftCabinCleaningTruckModel
    {   get { return GetModel<AircraftCabinCleaningTruckModel>(); }
    }
    
    /// <summary>
    /// Cached in Initialize; DeployLift and RetractLift toggle its "deploy" bool, so they must not
    /// run before Initialize.
    /// </summary>
    private Animator deploymentAnimator;

    /// <summary>
    /// While true, PerformWork's loop keeps collecting past 95% load and only stops at full
    /// capacity or when the flight's cleaning ends; each exit path and every activity reset clear
    /// it.
    /// </summary>
    public bool isLoadingWasteBagsAtStand;

    #endregion

    #region Overridden Getters:

    public override float ImageSize{
        get { return 50.0f; }}

    public override string HauledGoodsTypeString
    {
        get { return LocalizationManager.GetLocalizedValue("generic.key.trash-bags"); }
    }

    #endregion

    /// <summary>
    /// The model is created and initialized before base.Initialize so the base sees this truck's
    /// speed, capacity and type; a model assigned beforehand is kept and re-initialized.
    /// </summary>
    public override void Initialize()    
    {
        // set the model if it hasn't been set at constract (in case of testing etcss)
        if (vehicleModel == null){ vehicleModel = new AircraftCabinCleaningTruckModel();}
        AircraftCabinCleaningTruckModel.Initialize();
        
        base.Initialize();
        
        // set components
        deploymentAnimator = transform.GetComponent<Animator>();
    }

    public override void Launch()
    {
        // The dispatcher receives AnalyzeState as the delegate it uses to pick activities; the
        // police car passes null here instead.
        base.Launch();

        // start lifeCycle
        StartCoroutine(ActivityDispatcher(AnalyzeState));
    }

    /// <summary>
    /// Each branch returns right after a single assignment, so exactly one activity is set per
    /// call. A preferred activity that failed recently is replaced by Roaming, so the truck does
    /// not retry the same failing step at once.
    /// </summary>
    public void AnalyzeState()
    {
        AircraftCabinCleaningTruckModel model = AircraftCabinCleaningTruckModel;
        
        if (model.isDismissed)
        {
            // truck does not have an activity to leave the airport, go roaming
            if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.LeavingAirport))
            {
                model.currentActivity = Enums.ServiceVehicleActivity.LeavingAirport;
                return;
            }

            model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
            return;
        }
        
        if(!model.isAtAirport)
        {
            // truck is not located at the airport, go to the airport
            if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToAirport))
            {
                model.currentActivity = Enums.ServiceVehicleActivity.GoingToAirport;
                return;
            }

            model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
            return;
        }
            
        // Uses a 0.25 tolerance, wider than the 0.05 in AttemptAssignJobTask, so a truck can head
        // for the depot at a load where it still accepts jobs.
        if(Utils.Approximately(GetGoodsLoadPercentage(), 1.0f, 0.25f))
        {
            // truck is full of trash bags, perform an activity to empty the trash bags
            if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.InteractingWithGoodsDepot))
            {
                model.currentActivity = Enums.ServiceVehicleActivity.InteractingWithGoodsDepot;
                return;
            }

            model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
            return;
        }
            
        // Jobs outrank parking, so a parked truck leaves its spot as soon as a job task exists.
        if(JobTaskDemandExists() && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.PerformingJobTask))
        {
            // truck has accepted a job task, perform an activity to complete the job task
            model.currentActivity = Enums.ServiceVehicleActivity.PerformingJobTask;
            return;
        }

        // If going to parking failed recently and the truck is not at its current parking object,
        // neither this branch nor the next applies, and control falls through to roaming.
        if(!IsAtCurrentParkingObject() && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
        {
            // truck is set to park inside of a structure, go to the structure
            model.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
            return;
        }

        if(IsAtCurrentParkingObject())
        {
            // With an assigned parking object that differs from the current one, the truck heads
            // there whether or not that activity failed recently.
            if(HasAssignedParkingObject())
            {
                if(!IsAtAssignedParkingObject())
                {
                    model.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                    return;
                }

                // An unavailable current spot sends the truck to look for parking again, or to
                // roam if that just failed.
                if(!IsCurrentParkingObjectAvailable())
                {
                    if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
                    {
                        model.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                        return;
                    }

                    model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                    return;
                }

                model.currentActivity = Enums.ServiceVehicleActivity.Idling;
                return;
            }

            // Same availability rule for trucks with no assigned parking object; an available spot
            // means idling in place.
            if(!IsCurrentParkingObjectAvailable())
            {
                if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
                {
                    model.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                    return;
                }

                model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                return;
            }

            model.currentActivity = Enums.ServiceVehicleActivity.Idling;
            return;
        }

        // otherwise go roam
        if(ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.Roaming))
        {
            model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
            return;
        }

        // if all possible activities fail for a reason, just idle
        model.currentActivity = Enums.ServiceVehicleActivity.Idling;
    }

    /// <summary>
    /// Refuses new jobs when the load is within 0.05 of full, so the truck is not sent to a stand
    /// it has no room to collect from.
    /// </summary>
    public override bool AttemptAssignJobTask(JobTaskModel jobTask)
    {
        if(Utils.Approximately(GetGoodsLoadPercentage(), 1.0f, 0.05f)) { return false; }
        return base.AttemptAssignJobTask(jobTask);
    }

    /// <summary>
    /// SetCurrentWasteDepot must resolve a depot, or the coroutine ends. The depot gets the parking
    /// space index and the whole current load. The one-second wait delays the first check of
    /// goodsTransferInProgress, which is then polled every three seconds until it clears.
    /// </summary>
    public IEnumerator WaitForAircraftCabinCleaningTruckWasteOffloadCompletion()
    {
        if(CantProceedWithAction(SetCurrentWasteDepot, 40, "ACT0")) { yield break; }
        currentWasteDepot.StartWasteOffloadingProcess(this, vehicleModel.parkingSpaceIndex, CurrentQuantityLoadedGoods);

        yield return Utils.oneSecondWait;
        
        while(vehicleModel.goodsTransferInProgress)
        {
            yield return Utils.threeSecondWait;
        }
    }

    /// <summary>
    /// Each guard ends the coroutine with yield break, so the truck only parks after the job
    /// object, job task and flight checks have all passed.
    /// </summary>
    public override IEnumerator PerformWork()
    {
        if(CantProceedWithAction(SetCurrentJobTaskObject, 40, "CAT9")) { yield break; }
        if(CantProceedWithActionJobTask("CAT10")) { yield break; }

        // currently it is only supported to clean aircraft before they leave the terminal
        if(CantProceedWithActionFlight("CAT11", false, false)) { yield break; }
        
        ParkSelf();

        // currentJobTaskObject is cast to StandModel here and below, so a job object of any other
        // type throws InvalidCastException.
        if(!((StandModel) currentJobTaskObject).IsHandlingFlight)
        {
            cancellationAction(true, "flight is no longer being handled (ID: CAT11)");
            yield break;
        }

        if(CurrentFlight == null || !CurrentFlight.AircraftIsAssigned)
        {
            cancellationAction(true, "flight is no longer being handled (ID: CAT11)");
            yield break;
        }
        
        // Turns to the stand's aircraftCabinCleaningTruckPosition heading before the lift is
        // raised.
        yield return StartCoroutine(PerformSingleRotation(((StandModel) currentJobTaskObject).aircraftCabinCleaningTruckPosition.eulerAngles));
        
        // The two-second wait that follows gives the lift time to deploy before collection starts.
        DeployLift();

        yield return Utils.twoSecondWait;

        // Polls every veryShortWait. Losing the job object returns without lowering the lift; the
        // two breaks below both lead to RetractLift.
        while(true)
        {
            if(CantProceedWithAction(SetCurrentJobTaskObject, 0, "CAT12"))
            {
                isLoadingWasteBagsAtStand = false;
                yield break;
            }

            // With the model's capacity of 500, a load of 480 gives 0.96, so the loop ends here
            // unless bags are still being loaded at the stand.
            if(Utils.CalculatePercentage(vehicleModel.currentQuantityLoadedGoods, vehicleModel.maxQuantityLoadedGoods) > 0.95f && !isLoadingWasteBagsAtStand)
            {
                break;
            }

            // Stops at full capacity, when the stand no longer handles a flight, or when that
            // flight's cleaning is no longer in progress or already completed.
            if(vehicleModel.currentQuantityLoadedGoods >= vehicleModel.maxQuantityLoadedGoods || !((StandModel) currentJobTaskObject).IsHandlingFlight || !((StandModel) currentJobTaskObject).CurrentFlight.cabinCleaningServiceInProgress || ((StandModel) currentJobTaskObject).CurrentFlight.cabinCleaningServiceCompleted)
            {
                isLoadingWasteBagsAtStand = false;
                break;
            }

            yield return Utils.veryShortWait;   
        }
        
        // The three-second wait lets the lift retract before the activity ends.
        RetractLift();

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
        // Cleared before the base reset so a cancelled activity cannot leave the flag set for the
        // next PerformWork run.
        isLoadingWasteBagsAtStand = false;
        base.ResetServiceVehicleActivity(serviceVehicleActivity, activityUnsuccessful, evaluationMessage);
    }
}
