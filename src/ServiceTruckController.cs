/*
 * Runs a service truck that carries cargo on an attached trailer between a cargo bay and an
 * aircraft stand. The work is a chain of coroutine steps: MoveToCargoBay,
 * WaitForCargoBayOccupancy, ParkAtCargoBay, WaitForCargoBayTransitCompletion and ExitCargoBay at
 * the bay, then PerformWork at the stand. Every step re-resolves the current job task object
 * through CantProceedWithAction, and the steps call cancellationAction when the object has the
 * wrong type. Initialize must run before Launch, because Launch and the SetColor and SetMaterial
 * overrides use the CombinedVehicleSprite that Initialize creates. The variation index chooses
 * texture offsets and the positions of the lights, exhaust and trailer hitch, while
 * ResetServiceVehicleActivity decides whether a finished or failed job task is completed, reset or
 * kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ServiceTruckController : ServiceVehicleController, ICombineMaterialSprite
{
    /// <summary>
    /// Returns the vehicle model as a ServiceTruckModel through GetModel; Initialize creates one
    /// when vehicleModel is null.
    /// </summary>
    public ServiceTruckModel ServiceTruckModel
    {
        get
        {
            return GetModel<ServiceTruckModel>();
        }
    }
    public override float ImageSize
    {
        get
        {
            return 500f;
        }
    }
    public override float MaxImageSize
    {
        get
        {
            return 25f;
        }
    }
    /// <summary>
    /// Adds small, medium and large aircraft stands to the base list through Utils.Concat, with the
    /// truck's own entries passed first.
    /// </summary>
    public override Tuple<Enums.StructureType, Enums.ThreeStepScale>[] ConnectableStructureTypes
    {
        get
        {
            return Utils.Concat(new Tuple<Enums.StructureType, Enums.ThreeStepScale>[]
            {
                new Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.AircraftStand, Enums.ThreeStepScale.Small),
                new Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.AircraftStand, Enums.ThreeStepScale.Medium),
                new Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.AircraftStand, Enums.ThreeStepScale.Large)
            }, base.ConnectableStructureTypes);
        }
    }
    /// <summary>
    /// Picks the texture offset for the combined sprite by variation. Variations 0, 1 and 2 each
    /// have their own offset with the full 0 to 1 boundary, and any other index gets a
    /// default-constructed MaterialOffsetData.
    /// </summary>
    protected override MaterialOffsetData MaterialOffsetData
    {
        get
        {
            switch (vehicleModel.variationIndex)
            {
                case 0:
                    return new MaterialOffsetData()
                    {
                        offset = new Vector2(-0.00146f, -0.14012f),
                        boundary = new Vector4(0f, 1f, 0f, 1f)
                    };
                case 1:
                    return new MaterialOffsetData()
                    {
                        offset = new Vector2(-0.0012f, -0.137f),
                        boundary = new Vector4(0f, 1f, 0f, 1f)
                    };
                case 2:
                    return new MaterialOffsetData()
                    {
                        offset = new Vector2(0.2015f, 0.1765f),
                        boundary = new Vector4(0f, 1f, 0f, 1f)
                    };
                default:
                    return new MaterialOffsetData();
            }
        }
    }

    /// <summary>
    /// Set in Initialize from the MainSprite child of spriteTransform and null until then, so
    /// Launch, SetColor and SetMaterial depend on Initialize having run.
    /// </summary>
    public CombinedVehicleSprite CombinedVehicleSprite { get; set; }

    /// <summary>
    /// A model that already exists is kept, and a new ServiceTruckModel is made only when there is
    /// none. The model's own Initialize runs before base.Initialize, so the vehicle type and node
    /// count are already set when the base runs. The combined sprite is built last.
    /// </summary>
    public override void Initialize()
    {
        if (vehicleModel == null)
            vehicleModel = new ServiceTruckModel();

        ServiceTruckModel.Initialize();
        base.Initialize();

        CombinedVehicleSprite = new CombinedVehicleSprite(spriteTransform.Find("MainSprite"));
    }
    public override void Launch()
    {
        base.Launch();

        // After the base launch, the chassis sprite is chosen by vehicle type, sub type and
        // variation index. It is then tinted and combined with serviceTexture1 using this
        // variation's offsets, and only after that does the activity dispatcher start.
        CombinedVehicleSprite.SetSprite(SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetVehicleSpriteByVariationIndex(vehicleModel.vehicleType, vehicleModel.vehicleSubType, Enums.VehicleSpriteType.Chassie, vehicleModel.variationIndex));
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture1, isInside);

        StartCoroutine(ActivityDispatcher());
    }
    public override void SetVehicleVariation()
    {
        base.SetVehicleVariation();

        // Only variations 0, 1 and 2 move parts below; any other index keeps the layout from
        // base.SetVehicleVariation.
        Transform exhaust = transform.Find("Exhaust");

        switch (vehicleModel.variationIndex)
        {
            default:
                break;
            case 0:
                // Variation 0 has no operator. DestroyImmediate removes the object at once rather
                // than at frame end, so it is already gone when UpdateSpritesInObject runs, and
                // the field is nulled so that no later code touches it.
                DestroyImmediate(operatorSprite.gameObject);
                operatorSprite = null;
                UpdateSpritesInObject();

                lightManager.SetWarningLightPosition(0, new Vector2(-0.8f, -0.515f));
                // Four decoration light positions, in two pairs mirrored across y = 0, one pair at
                // the +x end and one at the -x end.
                lightManager.SetFrontAndRearDecorationLights(new Vector2[]
                {
                    new Vector2(1.38f, 0.5f),
                    new Vector2(1.38f, -0.5f),
                    new Vector2(-1.36f, 0.45f),
                    new Vector2(-1.36f, -0.45f)
                });

                exhaust.localPosition = new Vector2(0.15f, -0.5f);
                trailerAttachmentPoint.localPosition = new Vector2(-1.25f, 0f);
                break;
            case 1:
                // Variations 1 and 2 keep the operator sprite and only move it.
                operatorSprite.transform.localPosition = new Vector2(-0.225f, 0.4f);

                lightManager.SetWarningLightPosition(0, new Vector2(-1.15f, -0.625f));
                lightManager.SetFrontAndRearDecorationLights(new Vector2[]
                {
                    new Vector2(1.38f, 0.5f),
                    new Vector2(1.38f, -0.5f),
                    new Vector2(-1.36f, 0.45f),
                    new Vector2(-1.36f, -0.45f)
                });

                exhaust.localPosition = new Vector2(0.1509f, -0.449f);
                trailerAttachmentPoint.localPosition = new Vector2(-1.2519f, 0f);
                break;
            case 2:
                operatorSprite.transform.localPosition = new Vector2(-0.27f, 0f);

                lightManager.SetWarningLightPosition(0, new Vector2(-0.97f, -0.52f));
                lightManager.SetFrontAndRearDecorationLights(new Vector2[]
                {
                    new Vector2(1.07f, 0.42f),
                    new Vector2(1.07f, -0.42f),
                    new Vector2(-1.06f, 0.324f),
                    new Vector2(-1.06f, -0.324f)
                });

                exhaust.localPosition = new Vector2(0.35f, -0.35f);
                trailerAttachmentPoint.localPosition = new Vector2(-1f, 0f);
                break;
        }
    }

    /// <summary>
    /// The combined sprite is tinted before the base applies its own colouring.
    /// </summary>
    protected override void SetColor()
    {
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);

        base.SetColor();
    }
    /// <summary>
    /// The combined sprite is rebuilt from the current isInside flag before the base applies the
    /// new material; the material argument itself is not passed to the combined sprite.
    /// </summary>
    protected override void SetMaterial(Material material)
    {
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture1, isInside);

        base.SetMaterial(material);
    }

    /// <summary>
    /// Needs an attached trailer and a valid job task. It then drives to the bay's entry/exit point
    /// for this task direction and parking space index, on the bay's floor.
    /// </summary>
    public IEnumerator MoveToCargoBay()
    {
        // Prerequisites
        if (!vehicleModel.HasAttachedTrailer)
        {
            cancellationAction(true, "no trailer attached (UE3)");
            yield break;
        }
        if (CantProceedWithActionJobTask("S25")) yield break;

        // Getting the next structure (active job task object)
        if (CantProceedWithAction(SetCurrentJobTaskObject, 0, "S1")) yield break;

        #region Job Task Object Validation
        // The resolved object has to be a CargoBayController; anything else cancels the activity.
        if (!(currentJobTaskObject is CargoBayController))
        {
            cancellationAction(true, "unexpected structure type returned (UE2)");
            yield break;
        }
        #endregion

        IVehicleAccessible structureVA = currentJobTaskObject.GetComponent<IVehicleAccessible>();
        // GoToPosition is awaited, so the step ends only when the truck reaches the point.
        yield return StartCoroutine(GoToPosition(true, structureVA.GetEntryExitPoint(vehicleModel.vehicleType, currentJobTask.flightJobTaskDirection, vehicleModel.parkingSpaceIndex), true, structureVA.Floor));
    }

    /// <summary>
    /// Revalidates the trailer, the job task and the bay type, then waits one frame and finishes.
    /// </summary>
    public IEnumerator WaitForCargoBayOccupancy()
    {
        // Prerequisites
        if (!vehicleModel.HasAttachedTrailer)
        {
            cancellationAction(true, "no trailer attached (UE57)");
            yield break;
        }
        if (CantProceedWithActionJobTask("S11")) yield break;

        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "S2")) yield break;

        #region Job Task Object Validation
        if (!(currentJobTaskObject is CargoBayController))
        {
            cancellationAction(true, "unexpected structure type returned (UE56)");
            yield break;
        }
        #endregion

        yield return null;
    }

    public IEnumerator ParkAtCargoBay()
    {
        // Prerequisites
        if (!vehicleModel.HasAttachedTrailer)
        {
            cancellationAction(true, "no trailer attached (UE77)");
            yield break;
        }
        if (CantProceedWithActionJobTask("S500")) yield break;

        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "S3")) yield break;

        #region Job Task Object Validation
        if (!(currentJobTaskObject is CargoBayController))
        {
            cancellationAction(true, "unexpected structure type returned (UE13)");
            yield break;
        }
        #endregion

        CargoBayController baggageBay = currentJobTaskObject as CargoBayController;
        // Polls once per frame. It cancels if the bay is missing or unavailable, and claims the
        // bay with Occupy as soon as IsOccupiedByVehicle(this, false) returns false, then leaves
        // the loop.
        while (true)
        {
            if (baggageBay == null || !baggageBay.IsAvailable())
            {
                cancellationAction(true, "cargo bay not available (S4)");
                yield break;
            }

            if (!baggageBay.IsOccupiedByVehicle(this, false))
            {
                baggageBay.Occupy(this);
                break;
            }

            yield return null;
        }

        ForceSpriteMaterials(true);

        IVehicleAccessible structureVA = currentJobTaskObject.GetComponent<IVehicleAccessible>();
        // Follows the bay's entry path forward from the current position. The path nodes are then
        // released and the truck parks, in that order.
        yield return StartCoroutine(MoveThroughDirectPath(structureVA.GetEntryPath(vehicleModel.vehicleType, currentJobTask.flightJobTaskDirection, vehicleModel.parkingSpaceIndex, transform.position, false), Enums.PathDirection.Forward));

        ReleaseAllNodes();

        ParkSelf();
    }

    /// <summary>
    /// Lines the truck up, parks it and keeps it parked while cargo moves between the trailer and
    /// the bay for the job task's direction, polling once per second.
    /// </summary>
    public IEnumerator WaitForCargoBayTransitCompletion()
    {
        // Prerequisites
        if (CantProceedWithActionJobTask("S5")) yield break;

        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "S6")) yield break;

        if (!vehicleModel.HasAttachedTrailer)
        {
            cancellationAction(true, "no trailer attached (UE167)");
            yield break;
        }

        #region Job Task Object Validation
        CargoBayController baggageBay = currentJobTaskObject as CargoBayController;
        if (baggageBay == null)
        {
            cancellationAction(true, "unexpected structure type returned (UE56)");
            yield break;
        }
        #endregion

        // The current z angle is cast to int and rounded to a quarter direction before the
        // rotation runs.
        yield return StartCoroutine(PerformSingleRotation(new Vector3(0, 0, Utils.RoundAngleDirectionToQuarterValue((int)transform.eulerAngles.z))));

        // The task and object are checked again because the rotation coroutine took time.
        if (CantProceedWithActionJobTask("S6.1")) yield break;
        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "S6.2")) yield break;

        ParkSelf();
        ForceSpriteMaterialsOnTrailers(SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetLitNonLitMateral(false, false, true), true);

        // The flight's baggage transit state for this direction is refreshed before polling
        // starts.
        CommercialFlight.ForceCargoTransitUpdateAllBaggageByDirection(currentJobTask.flightJobTaskDirection);

        // Counts polling passes. The re-park check first fires on the 11th pass, when the count
        // has reached 10 and the bay has no vehicle ID recorded for this direction. The count is
        // then reset to 0 and straight away incremented to 1, so later checks come every 10
        // passes.
        int parkingValidationCounter = 0;
        switch (currentJobTask.flightJobTaskDirection)
        {
            case Enums.TravelDirection.Arrival:
                while (true)
                {
                    // Prerequisites
                    if (CantProceedWithActionFlight("S7")) yield break;
                    if (CantProceedWithActionJobTask("S8")) yield break;

                    // Arrival ends when unloading to the bay is complete, when the flight is
                    // complete, or when the truck hauls no assets (for example 0).
                    if (CommercialFlight.cargoUnloadingToCargoBayCompleted || CommercialFlight.isCompleted || GetNbrOfHauledAssets() <= 0)
                        break;

                    // Safeguard for random crash in which a vehicle parks, something forces it to move, and the final removal of the parking space is never reached.
                    if (parkingValidationCounter >= 10 && string.IsNullOrEmpty(baggageBay.currentUnloadingVehicleReferenceID))
                    {
                        ParkSelf();
                        parkingValidationCounter = 0;
                    }
                    parkingValidationCounter++;

                    yield return Utils.oneSecondWait;
                }

                // ClearTrailer is called on the attached trailer when one is set; the
                // null-conditional skips the call otherwise.
                currentAttachedTrailer?.ClearTrailer();
                break;
            case Enums.TravelDirection.Departure:
                while (true)
                {
                    // Prerequisites
                    if (CantProceedWithActionFlight("S9")) yield break;
                    if (CantProceedWithActionJobTask("S10")) yield break;

                    if (CommercialFlight.isCompleted)
                        break;

                    // When loading from the bay is flagged complete, the truck waits three seconds
                    // and revalidates. It then keeps waiting one second at a time while the bay
                    // still reports departure loading, and only then leaves.
                    if (CommercialFlight.cargoLoadingFromCargoBayCompleted)
                    {
                        yield return Utils.threeSecondWait;

                        // Prerequisites
                        if (CantProceedWithActionFlight("S9.1")) yield break;
                        if (CantProceedWithActionJobTask("S10.1")) yield break;

                        while (baggageBay.CargoLoadingIsOngoingByDirection(Enums.TravelDirection.Departure))
                            yield return Utils.oneSecondWait;

                        break;
                    }

                    // Safeguard for random crash in which a vehicle parks, something forces it to move, and the final removal of the parking space is never reached.
                    if (parkingValidationCounter >= 10 && string.IsNullOrEmpty(baggageBay.currentLoadingVehicleReferenceID))
                    {
                        ParkSelf();
                        parkingValidationCounter = 0;
                    }
                    parkingValidationCounter++;

                    yield return Utils.oneSecondWait;
                }
                break;
        }
    }

    /// <summary>
    /// Waits three seconds, then unparks and drives the bay's exit path forward from the current
    /// Position. At the end it calls AttemptAdvancedJobTaskProgression.
    /// </summary>
    public IEnumerator ExitCargoBay()
    {
        yield return Utils.threeSecondWait;

        // Prerequisites
        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "S11")) yield break;

        #region Job Task Object Validation
        if (!(currentJobTaskObject is CargoBayController))
        {
            cancellationAction(true, "unexpected structure type returned (UE4)");
            yield break;
        }
        #endregion

        UnparkSelf();

        IVehicleAccessible structureVA = currentJobTaskObject.GetComponent<IVehicleAccessible>();
        yield return StartCoroutine(MoveThroughDirectPath(structureVA.GetExitPath(vehicleModel.vehicleType, currentJobTask.flightJobTaskDirection,
                                                                                  vehicleModel.parkingSpaceIndex, Position), Enums.PathDirection.Forward));

        AttemptAdvancedJobTaskProgression();
    }

    /// <summary>
    /// Works at the stand: the resolved object has to be a StandModel. The truck parks, refreshes
    /// baggage transit for the task direction, validates the hauled cargo and then waits for the
    /// cargo transfer with the aircraft.
    /// </summary>
    public override IEnumerator PerformWork()
    {
        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "S12")) yield break;

        #region Job Task Object Validation
        if (!(currentJobTaskObject is StandModel))
        {
            cancellationAction(true, "unexpected structure type returned (UE1)");
            yield break;
        }
        #endregion

        ParkSelf();

        (CurrentFlight as CommercialFlightModel).ForceCargoTransitUpdateAllBaggageByDirection(currentJobTask.flightJobTaskDirection);
        ChainValidateHauledCargo();

        // Cargo transfer
        switch (currentJobTask.flightJobTaskDirection)
        {
            case Enums.TravelDirection.Arrival:
                // On arrival the loop polls every two seconds with isLoading set. Once unloading
                // from the aircraft completes, it waits two seconds, then one second at a time
                // while the stand still reports cargo loading, and then ends.
                while (true)
                {
                    vehicleModel.isLoading = true;

                    // Prerequisites
                    if (CantProceedWithActionFlight("S13") || CantProceedWithActionJobTask("S14"))
                    {
                        // An early exit clears only the flag this branch set.
                        vehicleModel.isLoading = false;
                        yield break;
                    }

                    if (CommercialFlight.isCompleted)
                    {
                        break;
                    }

                    if (CommercialFlight.cargoUnloadingFromAircraftCompleted)
                    {
                        yield return Utils.twoSecondWait;

                        while (true)
                        {
                            StandModel sm;
                            if ((sm = currentJobTaskObject as StandModel) != null && sm.CargoLoadingIsOngoing())
                            {
                                yield return Utils.oneSecondWait;
                            }
                            else
                            {
                                break;
                            }
                        }

                        break;
                    }

                    yield return Utils.twoSecondWait;
                }
                break;
            case Enums.TravelDirection.Departure:
                // On departure, isUnloading stays set for the whole loop. Each pass re-parks the
                // truck. The loop ends when loading to the aircraft completes, the flight
                // completes or nothing is hauled, and then the departure cargo transfer is
                // completed on the flight.
                vehicleModel.isUnloading = true;

                while (true)
                {
                    // Prerequisites
                    if (CantProceedWithActionFlight("S15") || CantProceedWithActionJobTask("S16"))
                    {
                        vehicleModel.isUnloading = false;
                        yield break;
                    }

                    // If hauled cargo is 0, nothing to load, so it's nothing to wait for
                    // Safe guard against potential race condition, in the case where the next task is performed quickly, after having completed this one
                    if (CommercialFlight.cargoLoadingToAircraftCompleted || CommercialFlight.isCompleted || GetNbrOfHauledAssets() <= 0)
                    {
                        break;
                    }

                    ParkSelf();

                    yield return Utils.twoSecondWait;
                }

                CurrentFlight.CompleteCargoTransfer(Enums.TravelDirection.Departure);
                break;
        }

        // When the loop ends normally, both flags are cleared after a final three-second wait.
        yield return Utils.threeSecondWait;

        vehicleModel.isLoading = false;
        vehicleModel.isUnloading = false;
    }
    /// <summary>
    /// Acts only while the current activity is PerformingJobTask. The job task is reset when there
    /// is no task, or after success once CompleteJobTask has run. On failure, the task is handed
    /// back and its ID stored only when the flight is missing, turned around or completed, or when
    /// no cargo is hauled; the trailer is cleared first. Otherwise the task is kept, and a
    /// failed-path notification is shown if no path was found. The base reset always runs last.
    /// </summary>
    protected override void ResetServiceVehicleActivity(Enums.ServiceVehicleActivity serviceVehicleActivity, bool activityUnsuccessful, string evaluationMessage)
    {
        #region Job Task Handling
        bool forceResetDefaultActivity = false;
        if (ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask)
        {
            SetCurrentJobTask();

            if (currentJobTask != null)
            {
                if (activityUnsuccessful)
                {
                    // Unsuccessful activity

                    if (CurrentFlight == null || CurrentFlight.TurnaroundComplete || CurrentFlight.isCompleted || !IsHaulingCargo())
                    {
                        SetCurrentAttachedTrailer();
                        currentAttachedTrailer?.ClearTrailer();

                        forceResetDefaultActivity = true;
                    }

                    if (forceResetDefaultActivity)
                    {
                        // The failed task's reference ID is stored before JobTaskController resets
                        // the task.
                        recentlyFailedJobTaskReferenceID = currentJobTask.referenceID;

                        JobTaskController.Instance.ResetJobTask(currentJobTask, this, pathFound, ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex);
                    }
                    else if (!pathFound)
                    {
                        NotificationController.Instance.SpawnWorldNotification(Enums.NotificationType.VehicleFailedPath, FloorPosition, false, null, LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.16"),
                                                                                this, new FailedActivityData(Enums.ServiceVehicleActivity.PerformingJobTask, currentJobTask.jobTaskLocationData.jobTaskStartLocation, FloorPosition, true));
                    }
                }
                else
                {
                    // Successful activity

                    JobTaskController.Instance.CompleteJobTask(currentJobTask);

                    forceResetDefaultActivity = true;
                }
            }
            else
            {
                forceResetDefaultActivity = true;
            }

            if (forceResetDefaultActivity)
                ResetServiceVehicleJobTask();
        }
        #endregion

        base.ResetServiceVehicleActivity(serviceVehicleActivity, activityUnsuccessful, evaluationMessage);
    }
}
