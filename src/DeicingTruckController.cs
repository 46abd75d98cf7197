/*
 * Controls a de-icing truck vehicle. Launch sets up the combined sprite and starts
 * ActivityDispatcher with AnalyzeState, which only picks the next activity. PerformWork stays at a
 * de-icing pad and checks every five seconds until the job's time runs out or de-icing is no
 * longer needed. Each pass runs the DeiceAircraft coroutine, which drives to the pad's de-icing
 * position, deploys the cabin and super soaker, sweeps the wings and then the tail, charges fluid
 * twice and reverses back to the parking space. The flags cabinIsDeployed and
 * superSoakerIsDeployed are shared by the animation coroutines, and Launch relies on Initialize
 * having created CombinedVehicleSprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeicingTruckController : ServiceVehicleController, ICombineMaterialSprite
{


    /// <summary>
    /// Upper limit for the cabin extension's local x target during a sweep; DeiceAircraft clamps
    /// every target into the range 0 to 2.25.
    /// </summary>
    private readonly float CABIN_EXTENSION_MAX_DISTANCE = 2.25f;
    [SpaceAttribute, HeaderAttribute("De-icing Truck Controller")]
    public bool attemptDeiceAircaft;

    /// <summary>
    /// Set true only at the end of DeployCabin and false only at the end of RetractCabin;
    /// ResetCabin leaves it unchanged, so the cabin still counts as deployed between aircraft.
    /// </summary>
    public bool cabinIsDeployed;
    /// <summary>
    /// Set at the end of DeploySuperSoaker and cleared in RetractSuperSoaker; DeiceAircraft reads
    /// it to decide whether to start or await those coroutines.
    /// </summary>
    public bool superSoakerIsDeployed;

    /// <summary>
    /// Crane chain resolved in Initialize, each part a child of the previous one: the crane base
    /// turns on z, the extension base tilts on y, the extension slides on local x, and the cabin
    /// turns on y and z.
    /// </summary>
    Transform craneBaseTransform;
    Transform cabinExtensionBaseTransform;
    Transform cabinExtensionTransform;
    Transform cabinTransform;
    Transform superSoakerTransform;

    SpriteRenderer superSoakerSpriteRenderer;
    ParticleSystem superSoakerParticleSystem;
    Light superSoakerLight;

    DeicingTruckModel DeicingTruckModel
    {
        get
        {
            return GetModel<DeicingTruckModel>();
        }
    }
    public override float ImageSize
    {
        get
        {
            return 60;
        }
    }
    public override string HauledGoodsTypeString
    {
        get
        {
            return LocalizationManager.GetLocalizedValue("generic.key.de-icing-fluid");
        }
    }

    /// <summary>
    /// A new instance is built on every read; Launch and SetMaterial pass it to SetComibinedSprite.
    /// </summary>
    protected override MaterialOffsetData MaterialOffsetData
    {
        get
        {
            return new MaterialOffsetData()
            {
                offset = new Vector2(-0.0171f, 0.196f),
                boundary = new Vector4(0, 1, 0, 1)
            };
        }
    }
    public CombinedVehicleSprite CombinedVehicleSprite { get; set; }
    /// <summary>
    /// A model is created only when vehicleModel is still null, so an existing model is kept. The
    /// model is initialized before base.Initialize runs.
    /// </summary>
    public override void Initialize()
    {
        if (vehicleModel == null)
        {
            vehicleModel = new DeicingTruckModel();
        }

        DeicingTruckModel.Initialize();

        base.Initialize();

        // Find returns null when a child is missing, and the following .transform access then
        // throws, so these names must match the prefab hierarchy exactly and in this nesting
        // order.
        craneBaseTransform = spriteTransform.Find("CraneBase").transform;
        cabinExtensionBaseTransform = craneBaseTransform.Find("CabinExtensionBase").transform;
        cabinExtensionTransform = cabinExtensionBaseTransform.Find("CabinExtension").transform;
        cabinTransform = cabinExtensionTransform.Find("Cabin").transform;
        superSoakerTransform = cabinTransform.Find("SuperSoaker").transform;
        superSoakerSpriteRenderer = superSoakerTransform.GetComponent<SpriteRenderer>();
        superSoakerParticleSystem = superSoakerSpriteRenderer.GetComponentInChildren<ParticleSystem>();
        superSoakerLight = cabinTransform.Find("SpotLight").GetComponent<Light>();
        // The spotlight stays off until DeploySuperSoaker turns it on.
        superSoakerLight.enabled = false;

        CombinedVehicleSprite = new CombinedVehicleSprite(spriteTransform.Find("MainSprite"));
    }
    public override void Launch()
    {
        base.Launch();

        // CombinedVehicleSprite comes from Initialize, so Launch throws if Initialize has not run
        // first.
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture4, isInside);

        StartCoroutine(ActivityDispatcher(AnalyzeState));
    }
    public override void ShowHide(int floor)
    {
        base.ShowHide(floor);
    }
    /// <summary>
    /// The combined sprite is recolored before the base class applies its own coloring.
    /// </summary>
    protected override void SetColor()
    {
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);

        base.SetColor();
    }
    /// <summary>
    /// The combined sprite always uses serviceTexture4 and the current isInside value; only
    /// base.SetMaterial receives the material argument.
    /// </summary>
    protected override void SetMaterial(Material material)
    {
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture4, isInside);

        base.SetMaterial(material);
    }
    /// <summary>
    /// Sets model.currentActivity by checking branches in priority order: dismissed, away from
    /// airport, low fluid, job demand, parking, then roaming. Example: at the airport with load
    /// 0.08 and a recently failed depot activity, the depot branch is skipped and the job branch
    /// also fails because it needs more than 0.1, so the parking checks decide.
    /// </summary>
    public void AnalyzeState()
    {
        DeicingTruckModel model = DeicingTruckModel;

        if (model.isDismissed)
        {
            if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.LeavingAirport))
            {
                model.currentActivity = Enums.ServiceVehicleActivity.LeavingAirport;
                return;
            }
            else
            {
                model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                return;
            }
        }
        else if (!model.isAtAirport)
        {
            if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToAirport))
            {
                model.currentActivity = Enums.ServiceVehicleActivity.GoingToAirport;
                return;
            }
            else
            {
                model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                return;
            }
        }
        //if vehicle is low on fluid, go to the depot
        else if (GetGoodsLoadPercentage() <= 0.1f && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.InteractingWithGoodsDepot))
        {
            // The same 0.1 threshold is used here and in the job branch, so a load of exactly 0.1
            // sends the truck to the depot.
            model.currentActivity = Enums.ServiceVehicleActivity.InteractingWithGoodsDepot;
            return;
        }
        else if (JobTaskDemandExists() && GetGoodsLoadPercentage() > 0.1f && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.PerformingJobTask))
        {
            // A job is taken only when the load is above 0.1.
            model.currentActivity = Enums.ServiceVehicleActivity.PerformingJobTask;
            return;
        }
        //if vehicle is not at parking object and wants to go to a parking object and has no job task
        else if (!IsAtCurrentParkingObject() && ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
        {
            // A truck away from its current parking object goes back there only when no
            // higher-priority activity applied.
            model.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
            return;
        }
        //if vehicle is already at parking object
        else if (IsAtCurrentParkingObject())
        {
            //if the current vehicle has an assigned parking object (this is done to allow the return of same vehicles to the parking object 
            if (HasAssignedParkingObject())
            {
                //if the vehicle is not at its assigned parking object
                if (!IsAtAssignedParkingObject())
                {
                    // Unlike the other parking branches, this one has no recent-failure check.
                    model.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                    return;
                }
                //if the assigned parking object is available, but occupied
                else if (!IsCurrentParkingObjectAvailable())
                {
                    if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
                    {
                        model.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                        return;
                    }
                    else
                    {
                        model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                        return;
                    }
                }
                //if the assigned parking object is available and not occupied
                else
                {
                    // Assigned spot reached and available, so the truck waits there.
                    model.currentActivity = Enums.ServiceVehicleActivity.Idling;
                    return;
                }
            }
            //if current parking object is not available
            else if (!IsCurrentParkingObjectAvailable())
            {
                if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.GoingToParkingObject))
                {
                    model.currentActivity = Enums.ServiceVehicleActivity.GoingToParkingObject;
                    return;
                }
                else
                {
                    model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                    return;
                }
            }
            //if parking object is available, and not already assigned
            else
            {
                // The parking object is available and none is assigned, so the truck idles where
                // it is.
                model.currentActivity = Enums.ServiceVehicleActivity.Idling;
                return;
            }
        }
        else 
        { 
            // Final fallback: roam, or idle if roaming recently failed.
            if (ActivityNotRecentlyFailed(Enums.ServiceVehicleActivity.Roaming))
            {
                model.currentActivity = Enums.ServiceVehicleActivity.Roaming;
                return;
            }
            else
            {
                model.currentActivity = Enums.ServiceVehicleActivity.Idling;
                return;
            }
        }
    }

    /// <summary>
    /// Exits at once if no fluid depot can be set. Otherwise it starts the transfer for this
    /// truck's parking space index and checks goodsTransferInProgress every three seconds until the
    /// flag is false.
    /// </summary>
    public IEnumerator WaitForDeicingTruckRefuelingCompletion()
    {
        if (CantProceedWithAction(SetCurrentDeicingFluidDepot, 40, "DIT1")) { yield break; }

        currentDeicingFluidDepot.StartDeicingFluidTransitProcess(this, vehicleModel.parkingSpaceIndex);
        while (vehicleModel.goodsTransferInProgress)
        {
            yield return Utils.threeSecondWait;
        }
    }
    public override IEnumerator PerformWork()
    {
        // The first guard sets the pad as the job task object; the second checks the job task
        // itself. Failing either ends the coroutine without parking.
        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "DIT9")) { yield break; }
        if (CantProceedWithActionJobTask("DIT10")) { yield break; }

        // Warning lights stay off while parked; DeiceAircraft turns them on for each maneuver and
        // off at its end.
        lightManager.EnableDisableWarningLights(false);

        DeicingPadController currentDeicingStand = currentJobTaskObject as DeicingPadController;

        ParkSelf();

        yield return Utils.oneSecondWait;

        attemptDeiceAircaft = true;

        Transform deicingPosition = null;

        // Game time of the last finished de-icing pass; used for the 30-minute idle retraction.
        System.DateTime timeLastPerformedDeicingAction = Singleton<TimeController>.Instance.GetCurrentContinuousTime();

        while (true)
        {
            // Checked again each iteration so the crane is retracted before the coroutine ends.
            if (CantProceedWithAction(SetCurrentJobTaskObject, 0, "DIT12"))
            {
                if (cabinIsDeployed)
                {
                    yield return StartCoroutine(RetractCabin());
                }
                yield break;
            }

            // If the pad becomes unavailable, the crane is retracted before the job is canceled.
            if (!currentDeicingStand.IsAvailable())
            {
                if (cabinIsDeployed)
                {
                    yield return StartCoroutine(RetractCabin());
                }

                cancellationAction(true, "pad no longer available");
                yield break;
            }

            // Measured in game continuous time, not real seconds.
            System.TimeSpan remainingTime = currentJobTask.completionTime - Singleton<TimeController>.Instance.GetCurrentContinuousTime();

            // The job ends when time runs out or the weather no longer needs de-icing. An
            // unfinished job also deactivates the pad's job task object for this truck. Both cases
            // break to the final retraction.
            if (remainingTime.TotalMinutes <= 0 || !Singleton<WeatherController>.Instance.AircraftDeicingRequired())
            {
                if (!currentJobTask.isCompleted)
                {
                    currentDeicingStand.ActivateDeactivateJobTaskObject(this, false);
                    break;
                }
                else
                {
                    break;
                }
            }
            else if (Utils.Approximately(GetGoodsLoadPercentage(), 0, 0.01f))
            {
                cancellationAction(true, "out of de-icing fluid");
                break;
            }
            else if (attemptDeiceAircaft)
            {
                // A null position clears attemptDeiceAircaft. Nothing in this loop sets it true
                // again, so later iterations only wait, check the end conditions and possibly
                // retract.
                deicingPosition = currentDeicingStand.GetAircraftDeicingPosition(vehicleModel.parkingSpaceIndex);

                attemptDeiceAircaft = deicingPosition != null;
            }

            if (attemptDeiceAircaft)
            {
                // After a pass the position is dropped and the idle timer restarts, so the next
                // iteration asks the pad for a fresh position.
                yield return StartCoroutine(DeiceAircraft(currentDeicingStand, deicingPosition));
                deicingPosition = null;
                timeLastPerformedDeicingAction = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
            }
            else
            {
                if(cabinIsDeployed)
                {
                    // Example: if the last pass ended at 10:00 game time, the first check after
                    // 10:30 retracts the cabin. cabinIsDeployed then becomes false, so this
                    // retraction runs only once.
                    if ((Singleton<TimeController>.Instance.GetCurrentContinuousTime() - timeLastPerformedDeicingAction).TotalMinutes > 30)
                    {
                        yield return StartCoroutine(RetractCabin());
                    }
                }
            }

            yield return Utils.fiveSecondWait;
        }

        // The cabin is retracted on every exit path that breaks out of the loop.
        if (cabinIsDeployed)
        {
            yield return StartCoroutine(RetractCabin());
        }
    }
    /// <summary>
    /// Charges for one de-icing step: Large uses 200 liters, Medium 100, Small 50 and any other
    /// class 200. The liters are removed from the load and reported to the economy. A full sweep
    /// calls this twice, so a Medium aircraft uses 200 in total; it does nothing when the pad has
    /// no aircraft.
    /// </summary>
    private void DeiceAircraft(DeicingPadController deicingStand)
    {
        deicingStand.DeiceAircraft();

        AircraftController aircraft = deicingStand.AircraftToDeice;

        if (aircraft != null)
        {
            int aircraftMultipler = aircraft.am.weightClass switch
            {
                Enums.ThreeStepScale.Large => 200,
                Enums.ThreeStepScale.Medium => 100,
                Enums.ThreeStepScale.Small => 50,
                _ => 200,
            };
            int litersUsed = aircraftMultipler;

            CurrentQuantityLoadedGoods -= litersUsed;

            Singleton<EconomyController>.Instance.CollectDeicingServiceSalePayment(litersUsed, this);
        }
    }
    /// <summary>
    /// Runs one full de-icing pass. The warning lights stay on from the start until the truck has
    /// reversed back to its parking space.
    /// </summary>
    public IEnumerator DeiceAircraft(DeicingPadController currentDeicingStand, Transform deicingPosition)
    {
        lightManager.EnableDisableWarningLights(true);

        if (!cabinIsDeployed)
        {
            // Not awaited, so the cabin deploys while the truck drives to the de-icing position.
            StartCoroutine(DeployCabin());
        }

        yield return new WaitForSeconds(Utils.RandomRangeI(1, 2));

        yield return GoToPosition(false, deicingPosition.position);

        yield return new WaitForSeconds(Utils.RandomRangeI(1, 2));

        if (!superSoakerIsDeployed)
        {
            // Also not awaited; the following wait gives it time to run.
            StartCoroutine(DeploySuperSoaker());
        }

        yield return new WaitForSeconds(Utils.RandomRangeI(1, 2));

        // The aircraft is read after the truck has arrived. If there is none, the sweep is skipped
        // and only the stow-and-return steps run.
        AircraftController aircraft = currentDeicingStand.AircraftToDeice;

        if (currentDeicingStand != null && aircraft != null)
        {
            // Leg flags form a fixed sequence: swing to the wing, spray across to the middle, move
            // without spray to an offset behind the tail, then spray onto the tail.
            bool isInFirstPassPosition = true;
            bool hasDeicedMainWings = false;
            bool isInSecondPassPosition = false;
            bool hasDeicedTail = false;

            bool rotationPositionReached = false;

            // Start angles and extension are taken from the current pose, so each leg interpolates
            // from where the crane actually is.
            float startCraneRotation = craneBaseTransform.eulerAngles.z;

            float startCabinExtensionPosition = cabinExtensionTransform.localPosition.x;

            float startCabinRotation = cabinTransform.eulerAngles.z;

            // The first leg aims at the wing boundary point nearest the truck, with the extension
            // left where it is.
            Transform startPoint = aircraft.GetNearestAircraftWingBoundaryPoint(Position);

            float targetCraneRotation = Utils.GetAngleFromPositions(startPoint.position, craneBaseTransform.position).z;

            float targetCabinExtensionPosition = startCabinExtensionPosition;

            float targetCabinRotation = targetCraneRotation;

            float lerpTime = 0f;

            // lerpTime grows by this factor times deltaTime, so a smaller factor gives a slower
            // leg.
            float lerpTimeModifier = Utils.RandomRangeF(0.5f, 1f);

            while (true)
            {
                lerpTime += lerpTimeModifier * Time.deltaTime;

                // Once a leg is reached, the next target is chosen and the start values are
                // captured again.
                if (rotationPositionReached)
                {
                    // The aircraft is looked up again on each leg; the sweep stops if the pad no
                    // longer has one.
                    AircraftController miniAircraft = currentDeicingStand.AircraftToDeice;

                    if (currentDeicingStand == null || miniAircraft == null)
                    {
                        break;
                    }

                    yield return new WaitForSeconds(Utils.RandomRangeI(1, 2));

                    // The flag may have been cleared meanwhile; the sweep stops without charging
                    // the remaining steps.
                    if(!attemptDeiceAircaft)
                    {
                        break;
                    }

                    // Wing pass: the spray starts and the movement slows to 0.1–0.25. The crane
                    // aims at the aircraft's middle point, and the extension target is the negated
                    // x of the cabin extension's position in that point's local space.
                    if (isInFirstPassPosition && !hasDeicedMainWings) //first pass position
                    {
                        superSoakerParticleSystem.Play();
                        audioManager.PlaySuperSoakerSound();

                        lerpTimeModifier = Utils.RandomRangeF(0.1f, 0.25f);

                        startPoint = miniAircraft.GetAircraftBoundaryPoint(Enums.DirectionNonCompass.Middle);

                        targetCraneRotation = Utils.GetAngleFromPositions(startPoint.position, craneBaseTransform.position).z;

                        targetCabinExtensionPosition = -startPoint.InverseTransformPoint(cabinExtensionTransform.position).x;

                        targetCabinRotation = targetCraneRotation;

                        hasDeicedMainWings = true;

                        currentDeicingStand.ActivateDeactivateDeicingFog(true, true);
                    }
                    else if (hasDeicedMainWings && !isInSecondPassPosition) //second pass first position
                    {
                        // The wings are done, so the first charge is made. The spray stops and the
                        // crane swings faster to a point that GetPositionBehind derives from the
                        // back boundary point, with the extension retracted to 0.
                        DeiceAircraft(currentDeicingStand);

                        superSoakerParticleSystem.Stop();
                        audioManager.StopSuperSoakerSound();

                        lerpTimeModifier = Utils.RandomRangeF(0.25f, 0.5f);

                        startPoint = miniAircraft.GetAircraftBoundaryPoint(Enums.DirectionNonCompass.Back);

                        targetCraneRotation = Utils.GetAngleFromPositions(Utils.GetPositionBehind(startPoint, false, 3f, false, 0), craneBaseTransform.position).z;

                        targetCabinExtensionPosition = 0;

                        targetCabinRotation = targetCraneRotation;

                        isInSecondPassPosition = true;
                    }
                    else if (isInSecondPassPosition && !hasDeicedTail) //second pass final position
                    {
                        // Tail pass: the crane aims at the back point while the cabin turns toward
                        // the offset point.
                        superSoakerParticleSystem.Play();
                        audioManager.PlaySuperSoakerSound();

                        lerpTimeModifier = Utils.RandomRangeF(0.1f, 0.25f);

                        startPoint = miniAircraft.GetAircraftBoundaryPoint(Enums.DirectionNonCompass.Back);

                        targetCraneRotation = Utils.GetAngleFromPositions(startPoint.position, craneBaseTransform.position).z;

                        targetCabinExtensionPosition = -startPoint.InverseTransformPoint(cabinExtensionTransform.position).x;

                        targetCabinRotation = Utils.GetAngleFromPositions(Utils.GetPositionBehind(startPoint, false, 3f, false, 0), craneBaseTransform.position).z;

                        hasDeicedTail = true;

                        currentDeicingStand.ActivateDeactivateDeicingFog(true, false);
                    }
                    else if (hasDeicedTail)
                    {
                        // Second charge, then the sweep ends.
                        DeiceAircraft(currentDeicingStand);

                        superSoakerParticleSystem.Stop();
                        audioManager.StopSuperSoakerSound();

                        break;
                    }

                    // Clamps the target, for example -0.4 becomes 0, 3.1 becomes 2.25 and 1.7
                    // stays 1.7.
                    if(targetCabinExtensionPosition <= 0f)
                    {
                        targetCabinExtensionPosition = 0f;
                    }
                    else
                    {
                        targetCabinExtensionPosition = targetCabinExtensionPosition <= CABIN_EXTENSION_MAX_DISTANCE ? targetCabinExtensionPosition : CABIN_EXTENSION_MAX_DISTANCE;
                    }

                    // The next leg starts from the pose just reached.
                    startCraneRotation = craneBaseTransform.eulerAngles.z;

                    startCabinExtensionPosition = cabinExtensionTransform.localPosition.x;

                    startCabinRotation = cabinTransform.eulerAngles.z;

                    // lerpTime restarts at 0 for the new leg.
                    rotationPositionReached = false;
                    lerpTime = 0;
                }
                else
                {
                    // Uses & rather than &&, so each of the three calls runs every frame even when
                    // an earlier one returns false.
                    rotationPositionReached = IsZTransformRotationComplete(craneBaseTransform, startCraneRotation, targetCraneRotation, lerpTime)
                        & IsTransformExtensionComplete(cabinExtensionTransform, startCabinExtensionPosition, targetCabinExtensionPosition, lerpTime)
                        & IsZTransformRotationComplete(cabinTransform, startCabinRotation, targetCabinRotation, lerpTime);

                    // Fallback cap; with a factor of 0.1 it is reached after about 100 seconds of
                    // frames.
                    if (lerpTime > 10)
                    {
                        rotationPositionReached = true;
                    }
                }

                // Waits one frame between interpolation steps.
                yield return null;
            }
        }

        // Stops the spray however the loop exited, including on an early break.
        superSoakerParticleSystem.Stop();

        yield return new WaitForSeconds(Utils.RandomRangeI(1, 2));

        if (superSoakerIsDeployed)
        {
            yield return StartCoroutine(RetractSuperSoaker());
        }

        yield return new WaitForSeconds(Utils.RandomRangeI(1, 2));

        // Not awaited: the crane returns to a random resting pose while the truck reverses.
        // cabinIsDeployed stays true.
        StartCoroutine(ResetCabin());

        if (currentDeicingStand != null)
        {
            // Reverse mode is toggled on for the move back to the job's assigned parking space and
            // toggled off again afterwards.
            TogglePutInReverse();
            yield return GoToPosition(false, currentDeicingStand.GetParkingSpaceByIndex(currentJobTask.assignedParkingSpaceIndex).transform.position);
            TogglePutInReverse();
        }

        lightManager.EnableDisableWarningLights(false);
    }
    /// <summary>
    /// Tilts the extension base to 15 on y and the cabin to a y angle derived from -15; the
    /// extension stays at 0. Because &amp; binds tighter than ||, the loop ends when all three are
    /// complete or lerpTime passes 2.5, which takes 5 to 10 seconds at factor 0.25–0.5.
    /// </summary>
    IEnumerator DeployCabin()
    {
        yield return Utils.RandomShortWaitForSeconds;

        float startCabinExtensionBaseRotation = 0f;
        float targetCabinExtensionBaseRotation = 15f;

        float startCabinExtensionPosition = 0f;
        float targetCabinExtensionPosition = 0f;

        float startCabinRotation = 0f;
        float targetCabinRotation = Utils.RoundToIntLikeANormalPerson(Utils.CorrectNegativeAngleValueAlt(-15));

        // Puts the super soaker in its stowed pose and sprite before the cabin moves.
        superSoakerTransform.localPosition = new Vector3(0, -0.910f, 0);
        superSoakerTransform.localEulerAngles = new Vector3(0, 0, 0);

        superSoakerSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetSuperSoakerSprite(false);

        float lerpTime = 0f;
        float lerpTimeModifier = Utils.RandomRangeF(0.250f, 0.5f);

        while(true)
        {
            lerpTime += lerpTimeModifier * Time.deltaTime;

            if (IsYTransformRotationComplete(cabinExtensionBaseTransform, startCabinExtensionBaseRotation, targetCabinExtensionBaseRotation, lerpTime)
                & IsTransformExtensionComplete(cabinExtensionTransform, startCabinExtensionPosition, targetCabinExtensionPosition, lerpTime)
                & IsYTransformRotationComplete(cabinTransform, startCabinRotation, targetCabinRotation, lerpTime) || lerpTime > 2.5f)
            {
                break;
            }

            yield return null;
        }

        cabinIsDeployed = true;
        yield return Utils.RandomShortWaitForSeconds;
    }
    /// <summary>
    /// Sets the crane and cabin z to random values between -10 and 10 and the extension to 0. The y
    /// tilt and cabinIsDeployed are left unchanged, so the next pass does not redeploy.
    /// </summary>
    IEnumerator ResetCabin()
    {
        yield return Utils.RandomShortWaitForSeconds;

        float startCraneRotation = craneBaseTransform.localEulerAngles.z;
        float targetCraneRotation = Utils.RandomRangeI(-10, 10);

        float startCabinExtensionPosition = cabinExtensionTransform.localPosition.x;
        float targetCabinExtensionPosition = 0;

        float startCabinZRotation = cabinTransform.localEulerAngles.z;
        float targetCabinZRotation = Utils.RandomRangeI(-10, 10);

        float lerpTime = 0f;
        float lerpTimeModifier = Utils.RandomRangeF(0.25f, 0.5f);

        while (true)
        {
            lerpTime += lerpTimeModifier * Time.deltaTime;

            if (IsZTransformRotationComplete(craneBaseTransform, startCraneRotation, targetCraneRotation, lerpTime, true)
                & IsTransformExtensionComplete(cabinExtensionTransform, startCabinExtensionPosition, targetCabinExtensionPosition, lerpTime)
                & IsZTransformRotationComplete(cabinTransform, startCabinZRotation, targetCabinZRotation, lerpTime, true) || lerpTime > 2.5f)
            {
                break;
            }

            yield return null;
        }

        yield return Utils.RandomShortWaitForSeconds;
    }
    /// <summary>
    /// Returns every crane axis to 0 and clears cabinIsDeployed. Like the other animations, it
    /// stops after lerpTime passes 2.5 even if not every axis is complete.
    /// </summary>
    IEnumerator RetractCabin()
    {
        yield return Utils.RandomShortWaitForSeconds;

        float startCraneRotation = craneBaseTransform.localEulerAngles.z;
        float targetCraneRotation = 0;

        float startCabinExtensionBaseRotation = cabinExtensionBaseTransform.localEulerAngles.y;
        float targetCabinExtensionBaseRotation = 0;

        float startCabinExtensionPosition = cabinExtensionTransform.localPosition.x;
        float targetCabinExtensionPosition = 0;

        float startCabinYRotation = cabinTransform.localEulerAngles.y;
        float targetCabinYRotation = 0;

        float startCabinZRotation = cabinTransform.localEulerAngles.z;
        float targetCabinZRotation = 0;

        float lerpTime = 0f;
        float lerpTimeModifier = Utils.RandomRangeF(0.25f, 0.5f);

        while (true)
        {
            lerpTime += lerpTimeModifier * Time.deltaTime;

            if (IsZTransformRotationComplete(craneBaseTransform, startCraneRotation, targetCraneRotation, lerpTime, true)
                & IsYTransformRotationComplete(cabinExtensionBaseTransform, startCabinExtensionBaseRotation, targetCabinExtensionBaseRotation, lerpTime)
                & IsTransformExtensionComplete(cabinExtensionTransform, startCabinExtensionPosition, targetCabinExtensionPosition, lerpTime)
                & IsYTransformRotationComplete(cabinTransform, startCabinYRotation, targetCabinYRotation, lerpTime)
                & IsZTransformRotationComplete(cabinTransform, startCabinZRotation, targetCabinZRotation, lerpTime, true) || lerpTime > 2.5f)
            {
                break;
            }

            yield return null;
        }

        cabinIsDeployed = false;
        yield return Utils.RandomShortWaitForSeconds;
    }

    /// <summary>
    /// Switches to the deployed sprite and rotates y from 90 to 0. With a factor of 2.5–3, the 2.5
    /// cap takes about 0.83 to 1 second.
    /// </summary>
    public IEnumerator DeploySuperSoaker()
    {
        yield return Utils.RandomShortWaitForSeconds;

        float startSuperSoakerRotation = 90f;
        float targetSuperSoakerRotation = 0f;

        superSoakerTransform.localPosition = new Vector3(0, -0.885f, 0);
        superSoakerTransform.localEulerAngles = new Vector3(0, 90, 0);

        superSoakerSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetSuperSoakerSprite(true);

        float lerpTime = 0f;
        float lerpTimeModifier = Utils.RandomRangeF(2.5f, 3f);

        while (true)
        {
            lerpTime += lerpTimeModifier * Time.deltaTime;

            if (IsYTransformRotationComplete(superSoakerTransform, startSuperSoakerRotation, targetSuperSoakerRotation, lerpTime) || lerpTime > 2.5f)
            {
                break;
            }

            yield return null;
        }

        superSoakerIsDeployed = true;

        yield return Utils.RandomShortWaitForSeconds;

        // The spotlight is turned on only when outside lights should be on.
        superSoakerLight.enabled = Singleton<LightController>.Instance.OutsideLightsShouldBeTurnedOn;

        yield return Utils.RandomShortWaitForSeconds;
    }
    /// <summary>
    /// Stops the spray and the light first, then rotates the deployed sprite from 0 to 90 on y
    /// before restoring the stowed pose.
    /// </summary>
    public IEnumerator RetractSuperSoaker()
    {
        yield return Utils.RandomShortWaitForSeconds;

        superSoakerParticleSystem.Stop();
        yield return Utils.RandomShortWaitForSeconds;

        superSoakerLight.enabled = false;

        yield return Utils.RandomShortWaitForSeconds;

        superSoakerTransform.localPosition = new Vector3(0, -0.885f, 0);
        superSoakerTransform.localEulerAngles = new Vector3(0, 0, 0);

        superSoakerSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetSuperSoakerSprite(true);

        // Always 0, because the line before it set the y angle.
        float startSuperSoakerRotation = superSoakerTransform.localEulerAngles.y;
        float targetSuperSoakerRotation = 90f;

        float lerpTime = 0f;
        float lerpTimeModifier = Utils.RandomRangeF(2.5f, 3f);

        while (true)
        {
            lerpTime += lerpTimeModifier * Time.deltaTime;

            if (IsYTransformRotationComplete(superSoakerTransform, startSuperSoakerRotation, targetSuperSoakerRotation, lerpTime) || lerpTime > 2.5f)
            {
                break;
            }

            yield return null;
        }

        superSoakerIsDeployed = false;

        // Restores the same stowed pose and sprite that DeployCabin uses.
        superSoakerTransform.localPosition = new Vector3(0, -0.910f, 0);
        superSoakerTransform.localEulerAngles = new Vector3(0, 0, 0);

        superSoakerSpriteRenderer.sprite = SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetSuperSoakerSprite(false);

        yield return Utils.RandomShortWaitForSeconds;
    }
}
