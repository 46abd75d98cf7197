/*
 * Runs a belt loader truck's service at an aircraft stand as coroutines. PerformWork first turns
 * the truck to the stand's belt loader rotation and parks it. A BeltLoaderTruck then feeds arrival
 * bags from a queue onto a belt that holds up to eight, and public getters hand bags off the belt.
 * A LargeBeltLoaderTruck waits for a service truck and animates dummy ULD objects between the
 * aircraft point and the truck's trailers in SimulateULDTransfer, raising and lowering the level
 * loader through ToggleLevelLoader. The baggageTransferInProgress flag is shared: PerformWork or
 * ResetServiceVehicleActivity clears it, and the running transfer then stops at its next check and
 * destroys its ULD objects. Bags on the belt are saved as reference IDs and relaunched after a
 * load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Enums;

public class BeltLoaderTruckController : ServiceVehicleController, ICombineMaterialSprite
{
    /// <summary>
    /// Initialize overwrites this with the child transform named EmployeeInteractionPoint.
    /// </summary>
    public Transform employeeInteractionPosition;

    public Transform levelLoaderTransform;
    /// <summary>
    /// ToggleLevelLoader flips this after each move of the loader. A z of -0.08 is the raised depth
    /// and -0.001 the lowered one. SimulateULDTransfer and ForceResetLevelLoader set it back to
    /// false.
    /// </summary>
    bool levelLoaderRaised;

    private BeltLoaderTruckModel BeltLoaderTruckModel => GetModel<BeltLoaderTruckModel>();

    /// <summary>
    /// Bags still waiting to go onto the belt, in first-in first-out order. EnqueAssetsToBeltLoader
    /// fills it, PerformWork takes one bag per loop pass, and it is not saved.
    /// </summary>
    private readonly Queue<TransportableAssetController> handledAssets = new Queue<TransportableAssetController>();
    /// <summary>
    /// Bags moving on the belt or waiting at its end. PerformWork keeps this below eight before
    /// adding a bag, the getters remove bags from it, and SetVehicleForSerialization saves it.
    /// </summary>
    public List<TransportableAssetController> assetsOnBelt = new List<TransportableAssetController>();

    /// <summary>
    /// Counts copied at the top of each BeltLoaderTruck loop pass in PerformWork. This code does
    /// not update them anywhere else.
    /// </summary>
    public int cargoOnBeltLoader;
    public int cargoLeftToTransfer;

    /// <summary>
    /// End of the belt, used as each launched bag's movement target.
    /// </summary>
    public Vector3 CargoTransferPosition => cargoTransferPointA.position;

    /// <summary>
    /// Start of the belt, where a bag still on the aircraft is placed before it moves.
    /// </summary>
    public Vector3 CargoAircraftPosition => cargoAircraftPoint.position;

    /// <summary>
    /// Set while bags or ULDs are moving. Each wait and move step in SimulateULDTransfer checks it,
    /// so clearing it stops a running transfer.
    /// </summary>
    public bool baggageTransferInProgress;

    /// <summary>
    /// Dummy ULD objects created for each trailer pass and destroyed at the end of the pass or on
    /// abort. ULDB is null when only one trailer is handled.
    /// </summary>
    private GameObject ULDA, ULDB;
    private Transform cargoAircraftPoint;
    private Transform cargoTransferPointA, cargoTransferPointB;
    private Transform cargoTransferDirectionPointA;

    /// <summary>
    /// Adds the aircraft stand in front of the base list, with Large scale for LargeBeltLoaderTruck
    /// and Medium scale for every other type.
    /// </summary>
    public override Tuple<StructureType, ThreeStepScale>[] ConnectableStructureTypes
    {
        get
        {
            if (this.vehicleModel.vehicleType == VehicleType.LargeBeltLoaderTruck)
            {
                return Utils.Concat(new Tuple<StructureType, ThreeStepScale>[]
                {
                    new Tuple<StructureType, ThreeStepScale>(StructureType.AircraftStand, ThreeStepScale.Large)
                }, base.ConnectableStructureTypes);
            }
            return Utils.Concat(new Tuple<StructureType, ThreeStepScale>[]
            {
            new Tuple<StructureType, ThreeStepScale>(StructureType.AircraftStand, ThreeStepScale.Medium),
            }, base.ConnectableStructureTypes);
        }
    }

    public override float ImageSize => this.vehicleModel.vehicleType == VehicleType.LargeBeltLoaderTruck ? 50 : base.ImageSize;

    /// <summary>
    /// Chooses one of two fixed offset and boundary sets by vehicle type. Launch and SetMaterial
    /// pass it to SetComibinedSprite together with DetailTexture.
    /// </summary>
    protected override MaterialOffsetData MaterialOffsetData => this.vehicleModel.vehicleType == VehicleType.LargeBeltLoaderTruck ? new MaterialOffsetData
    {
        offset = new Vector2(-0.0157f, 0.1967f),
        boundary = new Vector4(0.00f, 1f, 0.00f, 1f)
    }
        : new MaterialOffsetData
        {
            offset = new Vector2(0.002f, 0.152f),
            boundary = new Vector4(0.51f, 1f, 0.515f, 1f)
        };

    public CombinedVehicleSprite CombinedVehicleSprite { get; set; }

    /// <summary>
    /// Both textures come from the persistent vehicle data singleton and are chosen by vehicle
    /// type.
    /// </summary>
    private Texture2D DetailTexture => this.vehicleModel.vehicleType == VehicleType.LargeBeltLoaderTruck ? SingletonNonDestroy<DataPlaceholderVehicles>.Instance.roadTexture1 : SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture2;

    public override void Initialize()
    {
        // Creates a fresh model when none was given to this controller beforehand.
        if (this.vehicleModel == null)
        {
            this.vehicleModel = new BeltLoaderTruckModel();
        }
        // The type must be set before the model's Initialize, which reads vehicleType to choose
        // name, speed and occupied nodes.
        this.vehicleModel.vehicleType = this.initializationVehilceType;

        this.BeltLoaderTruckModel.Initialize();
        base.Initialize();

        // transform.Find returns null when a child is missing. The transfer points are later
        // dereferenced without checks, so the child names must match.
        this.cargoAircraftPoint = transform.Find("CargoAircraftPoint");
        this.cargoTransferPointA = transform.Find("CargoTransferPointA");
        this.cargoTransferPointB = transform.Find("CargoTransferPointB");
        this.cargoTransferDirectionPointA = transform.Find("CargoTransferDirectionPointA");

        this.employeeInteractionPosition = transform.Find("EmployeeInteractionPoint");
        // The level loader is searched under the sprite transform, not the root transform.
        this.levelLoaderTransform = spriteTransform.Find("LevelLoader");

        this.CombinedVehicleSprite = new CombinedVehicleSprite(spriteTransform.Find("MainSprite"));
    }

    public override void Launch()
    {
        base.Launch();

        this.CombinedVehicleSprite.SetColor(this.vehicleModel.vehicleColor);
        this.CombinedVehicleSprite.SetComibinedSprite(this.MaterialOffsetData, this.DetailTexture,
            this.isInside);

        // Starts the inherited dispatcher loop only after the sprite has been set up.
        StartCoroutine(ActivityDispatcher());
    }

    protected override void SetMaterial(Material material)
    {
        // Rebuilds the combined sprite before the base material change so the detail texture and
        // offsets follow the new inside or outside state.
        this.CombinedVehicleSprite.SetComibinedSprite(this.MaterialOffsetData, this.DetailTexture,
            this.isInside);

        base.SetMaterial(material);
    }

    public override IEnumerator PerformWork()
    {
        // These checks run before the rotation; the same checks run again after it, because
        // rotating yields frames in which the job or flight can change.
        if (this.CantProceedWithAction(SetCurrentJobTaskObject, (int)AircraftStatus.TravellingToDestination, "BL1"))
            yield break;
        if (this.CantProceedWithActionJobTask("BL2"))
            yield break;
        if (this.CantProceedWithActionFlight("BL3", false))
            yield break;

        StandModel standModel = (currentJobTaskObject as StandModel);
        yield return StartCoroutine(this.PerformSingleRotation(standModel.beltLoaderTruckPosition.eulerAngles));
        // Resets z to 0 after the rotation and keeps x and y.
        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 0f);

        if (this.CantProceedWithAction(SetCurrentJobTaskObject, (int)AircraftStatus.TravellingToDestination, "BL4"))
            yield break;
        if (this.CantProceedWithActionJobTask("BL5"))
            yield break;
        // Past this check, CommercialFlight is relied on for the rest of the method.
        if (this.CantProceedWithActionCommercialFlight("BL6"))
            yield break;

        this.ParkSelf();

        // Both flags stay set for the whole service. They are cleared at the end of this method
        // and in ResetServiceVehicleActivity.
        this.vehicleModel.isUnloading = true;
        this.vehicleModel.isLoading = true;

        if (this.vehicleModel.vehicleType == VehicleType.BeltLoaderTruck)
        {
            // A truck restored from a save puts the bags recorded in its model back onto the belt.
            if (this.vehicleModel.spawnFromSerializer)
            {
                this.ResetBaggageOnBelt();
            }

            yield return Utils.twoSecondWait;

            // Queues bags only while unloading is requested and neither completion flag is set.
            if (CommercialFlight.cargoUnloadingRequested && !CommercialFlight.cargoUnloadingCompleted &&
                !CommercialFlight.cargoUnloadingFromAircraftCompleted)
            {
                // Enque each asset currently on the aircraft
                // for transfer
                this.EnqueAssetsToBeltLoader();
            }

            yield return null;

            while (true)
            {
                this.cargoOnBeltLoader = this.assetsOnBelt.Count;
                this.cargoLeftToTransfer = this.handledAssets.Count;

                if (this.CantProceedWithAction(SetCurrentJobTaskObject, (int)AircraftStatus.TravellingToDestination, "BL7"))
                    yield break;
                if (this.CantProceedWithActionJobTask("BL8"))
                    yield break;
                if (this.CantProceedWithActionFlight("BL9", false))
                    yield break;

                // The normal way out of the loop; the shared cleanup runs after the if/else.
                if (CommercialFlight.cargoTransferAssistanceCompleted)
                {
                    break;
                }

                if (!standModel.IsHandlingFlight)
                {
                    cancellationAction(true, "flight is no longer being handled (ID: BL7)");
                    yield break;
                }

                // Removes at most one destroyed entry per pass. The break avoids skipping the
                // element that slides into the removed index; any other null entries are removed
                // on later passes.
                for (int i = 0; i < this.assetsOnBelt.Count; i++)
                {
                    if(this.assetsOnBelt[i] == null)
                    {
                        this.assetsOnBelt.RemoveAt(i);
                        break;
                    }
                }

                // With bags queued, launches one bag per second while fewer than eight are on the
                // belt. At eight it pauses every bag on the belt. For example, with 8 on the belt
                // and 3 queued, nothing moves until a getter removes a bag; at 7 the belt resumes
                // and the next bag launches.
                if (this.handledAssets.Count > 0)
                {
                    if (this.assetsOnBelt.Count < 8)
                    {
                        ToggleMovementOnAllAssetsOnBelt(true);

                        var nextAsset = this.handledAssets.Dequeue();
                        this.LaunchAssetOnBeltLoader(nextAsset);

                        // Keeps the belt list free of duplicates if the same asset comes out of
                        // the queue twice.
                        if(!this.assetsOnBelt.Contains(nextAsset))
                        {
                            this.assetsOnBelt.Add(nextAsset);
                            this.baggageTransferInProgress = true;
                        }
                    }
                    else
                    {
                        ToggleMovementOnAllAssetsOnBelt(false);
                        for (int i = 0; i < this.assetsOnBelt.Count; i++)
                        {
                            if (this.assetsOnBelt[i] == null)
                            {
                                this.assetsOnBelt.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // With the queue empty, scans the flight again for bags still on the aircraft
                    // and waits an extra half second.
                    this.EnqueAssetsToBeltLoader();

                    yield return Utils.halfSecondWait;
                }

                yield return Utils.oneSecondWait;
            }
        }
        else
        {
            // LargeBeltLoaderTruck path. Every exit clears baggageTransferInProgress so a running
            // SimulateULDTransfer stops at its next check.
            while (true)
            {
                if(this.CantProceedWithAction(SetCurrentJobTaskObject, (int)AircraftStatus.TravellingToDestination, "BL7.2"))
                {
                    this.baggageTransferInProgress = false;
                    yield break;
                }
                if(this.CantProceedWithActionJobTask("BL8.2"))
                {
                    this.baggageTransferInProgress = false;
                    yield break;
                }
                if(this.CantProceedWithActionFlight("BL9.2", false))
                {
                    this.baggageTransferInProgress = false;
                    yield break;
                }

                if (CommercialFlight.cargoTransferAssistanceCompleted)
                {
                    this.baggageTransferInProgress = false;
                    break;
                }

                if (!standModel.IsHandlingFlight)
                {
                    this.baggageTransferInProgress = false;
                    cancellationAction(true, "flight is no longer being handled (ID: BL7.2)");
                    yield break;
                }

                // Starts a transfer only when none is running and a service truck is at the stand.
                // It waits six seconds and checks again because the truck may have left by then.
                if (!this.baggageTransferInProgress && standModel.CurrentServiceTruckIsAvailable)
                {
                    yield return new WaitForSeconds(6f);
                    if(standModel.CurrentServiceTruckIsAvailable)
                    {
                        // The transfer direction comes from the service truck's current job task.
                        // The exit path is computed here, using the truck's position at this
                        // moment.
                        var transferDirection = standModel.CurrentServiceTruck.GetCurrentJobTask().flightJobTaskDirection;

                        this.baggageTransferInProgress = true;
                        // Started without a yield so this loop keeps running its checks every
                        // second while the transfer animates. The flag set just before blocks a
                        // second start.
                        StartCoroutine(this.SimulateULDTransfer(standModel.CurrentServiceTruck, transferDirection, standModel.GetExitPath(VehicleType.ServiceTruck, transferDirection, 0, standModel.CurrentServiceTruck.Position), standModel.CurrentServiceTruck.GetAttachedTrailers()));
                    }
                }

                yield return Utils.oneSecondWait;
            }
        }

        this.baggageTransferInProgress = false;

        this.vehicleModel.isUnloading = false;
        this.vehicleModel.isLoading = false;

        // Clearing both collections means a later service starts with an empty belt.
        this.assetsOnBelt.Clear();
        this.handledAssets.Clear();

        yield return Utils.fiveSecondWait;
    }

    // 2-pass operation (if a following trailer is attached)
    // 1-pass operation (single ULD either way)

    IEnumerator SimulateULDTransfer(ServiceTruckController currentServiceTruck, TravelDirection transferDirection, VehicleNonNodePath currentServiceTruckExitPath, List<TrailerController> attachedTrailers)
    {
        // Sets the flag again, because PerformWork only sets it just before starting this
        // coroutine. Each transfer starts with the level loader treated as lowered.
        this.baggageTransferInProgress = true;

        this.levelLoaderRaised = false;

        // Sets one expected ULD per attached trailer, whatever the trailers' current state.
        if (transferDirection == TravelDirection.Arrival)
        {
            CommercialFlight.expectedULDsToUnload = attachedTrailers.Count;
        }
        else
        {
            CommercialFlight.expectedULDsToLoad = attachedTrailers.Count;
        }

        for (int i = 0; i < attachedTrailers.Count; i++)
        {
            // Arrivals handle trailers without a ULD and departures handle trailers with one. When
            // pass i also handles trailer i+1, that trailer's status is flipped (attached at the
            // end of an arrival pass, detached during a departure pass), so the loop skips it. For
            // example, 2 empty trailers on arrival give one pass at i=0, and i=1 is skipped.
            if ((transferDirection == TravelDirection.Arrival) != (attachedTrailers[i].TrailerModel.hasULDAttached))
            {
                // True whenever any trailer follows, even one whose status was not checked here.
                // For example, with 3 trailers, i=0 gives true and i=2 gives false.
                bool simulateMultipleULDs = i + 1 < attachedTrailers.Count;

                this.ULDA = UnityEngine.Object.Instantiate(SingletonNonDestroy<DataPlaceholderVehicles>.Instance.dummyBaggageULD);
                this.ULDB = simulateMultipleULDs ? UnityEngine.Object.Instantiate(SingletonNonDestroy<DataPlaceholderVehicles>.Instance.dummyBaggageULD) : null;

                // Raises the loader for an arrival when it is down, and lowers it for a departure
                // when it is up. On the first pass, raised is false: an arrival raises it and a
                // departure leaves it down.
                if ((transferDirection == TravelDirection.Arrival) == !this.levelLoaderRaised)
                {
                    yield return StartCoroutine(this.ToggleLevelLoader());
                }

                if (transferDirection == TravelDirection.Arrival)
                {
                    for (int k = 0; k < (simulateMultipleULDs ? 2 : 1); k++)
                    {
                        GameObject tempULD = (k == 0 ? ULDA : ULDB);

                        //Set the Z of the ULD to -0.08f
                        tempULD.transform.position = new Vector3(this.cargoAircraftPoint.position.x,
                            this.cargoAircraftPoint.position.y,
                            -0.08f);

                        tempULD.transform.eulerAngles = this.cargoAircraftPoint.eulerAngles;

                        // The first ULD stops at transfer point A and turns toward the direction
                        // point when within 0.5. The second ULD stops at point B without turning.
                        bool finalPositionIsPreLoading = k == 0;

                        Vector3 ULDTargetPosition = finalPositionIsPreLoading ? this.cargoTransferPointA.position : this.cargoTransferPointB.position;
                        Vector3 ULDTargetRotationPosition = this.cargoTransferDirectionPointA.position;

                        float distance = Utils.GetDistance2D(tempULD.transform.position, ULDTargetPosition);
                        // Distance is measured before the move, so the loop ends the frame after
                        // the ULD is exactly on target. The loop relies on Move reaching the point
                        // exactly.
                        while (!Mathf.Approximately(distance, 0f))
                        {
                            distance = Utils.GetDistance2D(tempULD.transform.position, ULDTargetPosition);

                            MovementManager.Move(tempULD.transform, ULDTargetPosition, 1f);
                            if (finalPositionIsPreLoading && distance < 0.5f)
                            {
                                MovementManager.RotateTowards(tempULD.transform, ULDTargetRotationPosition, 3f);
                            }

                            yield return null;
                        }

                        if (!this.baggageTransferInProgress)
                        {
                            UnityEngine.Object.Destroy(this.ULDA);
                            UnityEngine.Object.Destroy(this.ULDB);
                            yield break;
                        }

                        yield return Utils.fiveSecondWait;

                        if (!this.baggageTransferInProgress)
                        {
                            UnityEngine.Object.Destroy(this.ULDA);
                            UnityEngine.Object.Destroy(this.ULDB);
                            yield break;
                        }
                    }

                    // Close the level loader
                    yield return StartCoroutine(this.ToggleLevelLoader(this.ULDA?.transform, this.ULDB?.transform));

                    // Gently move onto the service truck trailers
                    for (int k = 0; k < (simulateMultipleULDs ? 2 : 1); k++)
                    {
                        GameObject tempULD = (k == 0 ? ULDA : ULDB);
                        // ULD k goes to trailer i+k. It turns toward the trailer front once within
                        // 3 units.
                        int trailerIndex = i + k;
                        Vector3 ULDTargetPosition = attachedTrailers[trailerIndex].centerPosition.position;
                        Vector3 ULDTargetRotationPosition = attachedTrailers[trailerIndex].frontTrailerPosition.position;

                        float distance = Utils.GetDistance2D(tempULD.transform.position, ULDTargetPosition);
                        while (!Mathf.Approximately(distance, 0f))
                        {
                            distance = Utils.GetDistance2D(tempULD.transform.position, ULDTargetPosition);

                            MovementManager.Move(tempULD.transform, ULDTargetPosition, 1f);
                            if (distance < 3f)
                            {
                                MovementManager.RotateTowards(tempULD.transform, ULDTargetRotationPosition, 1f);
                            }

                            // While the first ULD drives to its trailer, the second slides from
                            // point B to point A and turns once within 0.5.
                            if (simulateMultipleULDs && k == 0)
                            {
                                MovementManager.Move(this.ULDB.transform,
                                    this.cargoTransferPointA.transform.position, 1f);
                                if (Utils.GetDistance2D(this.ULDB.transform.position, this.cargoTransferPointA.position) < 0.5f)
                                {
                                    MovementManager.RotateTowards(this.ULDB.transform,
                                        this.cargoTransferDirectionPointA.position, 4f);
                                }
                            }

                            yield return null;
                        }

                        if (!this.baggageTransferInProgress)
                        {
                            UnityEngine.Object.Destroy(this.ULDA);
                            UnityEngine.Object.Destroy(this.ULDB);
                            yield break;
                        }

                        CommercialFlight.currentULDUnloaded++;

                        yield return Utils.fiveSecondWait;

                        if (!this.baggageTransferInProgress)
                        {
                            UnityEngine.Object.Destroy(this.ULDA);
                            UnityEngine.Object.Destroy(this.ULDB);
                            yield break;
                        }
                    }

                    // After both ULDs are placed, they are destroyed and the trailers' ULD status
                    // shows the cargo instead.
                    UnityEngine.Object.Destroy(this.ULDA);
                    UnityEngine.Object.Destroy(this.ULDB);

                    if (!this.baggageTransferInProgress)
                    {
                        yield break;
                    }

                    attachedTrailers[i].SetULDAttachmentStatus(true);

                    if (simulateMultipleULDs)
                    {
                        attachedTrailers[i + 1].SetULDAttachmentStatus(true);
                    }

                    // The next trailer pass waits until the service truck has driven its exit
                    // path.
                    yield return StartCoroutine(currentServiceTruck.PassSlowlyThroughDirectPath(currentServiceTruckExitPath, 2.5f));
                }
                else
                {
                    for (int k = 0; k < (simulateMultipleULDs ? 2 : 1); k++)
                    {
                        // Takes ULDA for k=0 and ULDB for k=1, and uses the other one if the
                        // chosen one is null. When both are null, it destroys them and leaves the
                        // loop.
                        GameObject tempULD;
                        if (k == 0)
                        {
                            tempULD = this.ULDA;
                            if (tempULD == null)
                            {
                                tempULD = this.ULDB;
                            }
                        }
                        else
                        {
                            tempULD = this.ULDB;
                            if (tempULD == null)
                            {
                                tempULD = this.ULDA;
                            }
                        }

                        int trailerIndex = i + k;

                        if (tempULD == null)
                        {
                            UnityEngine.Object.Destroy(this.ULDA);
                            UnityEngine.Object.Destroy(this.ULDB);
                            break;
                        }

                        if (attachedTrailers[trailerIndex].centerPosition != null)
                        {
                            tempULD.transform.position = attachedTrailers[trailerIndex].centerPosition.position;
                        }

                        tempULD.transform.eulerAngles = attachedTrailers[trailerIndex].transform.eulerAngles;
                        // Detaches the trailer's ULD at the moment the dummy appears at the
                        // trailer centre, so the cargo is never shown twice.
                        attachedTrailers[trailerIndex].SetULDAttachmentStatus(false);

                        // The first ULD goes to point B and the second to point A. Each turns
                        // toward the aircraft point once within 2.5.
                        Vector3 ULDTargetPosition = k == 0 ? this.cargoTransferPointB.position : this.cargoTransferPointA.position;
                        Vector3 ULDTargetRotationPosition = this.cargoAircraftPoint.position;

                        float distance = Utils.GetDistance2D(tempULD.transform.position, ULDTargetPosition);
                        while (!Mathf.Approximately(distance, 0f))
                        {
                            distance = Utils.GetDistance2D(tempULD.transform.position, ULDTargetPosition);

                            MovementManager.Move(tempULD.transform, ULDTargetPosition, 1f);
                            if (distance < 2.5f)
                            {
                                MovementManager.RotateTowards(tempULD.transform, ULDTargetRotationPosition, 2.5f);
                            }

                            yield return null;
                        }

                        if (!this.baggageTransferInProgress)
                        {
                            UnityEngine.Object.Destroy(this.ULDA);
                            UnityEngine.Object.Destroy(this.ULDB);
                            yield break;
                        }
                    }

                    // The loader is down here, so this raises it to -0.08 together with both ULDs.
                    // On the next departure pass, the check near the top of the loop lowers it
                    // first.
                    yield return StartCoroutine(this.ToggleLevelLoader(this.ULDA?.transform, this.ULDB?.transform));

                    //Gently move into position on the loader
                    for (int k = 0; k < (simulateMultipleULDs ? 2 : 1); k++)
                    {
                        // Both ULDs move together toward the aircraft point, and a missing ULD
                        // counts as distance 0. On the k=1 pass both are already there, so only
                        // the loaded count increases. The count therefore goes up once per ULD.
                        Vector3 ULDTargetRotationPosition = this.cargoAircraftPoint.position;

                        float ULDADistance = this.ULDA != null ? Utils.GetDistance2D(this.ULDA.transform.position, this.cargoAircraftPoint.position) : 0;
                        float ULDBDistance = this.ULDB != null ? Utils.GetDistance2D(this.ULDB.transform.position, this.cargoAircraftPoint.position) : 0;

                        while (!Mathf.Approximately(ULDADistance, 0f) || !Mathf.Approximately(ULDBDistance, 0f))
                        {
                            if (this.ULDA != null)
                            {
                                MovementManager.Move(this.ULDA.transform, ULDTargetRotationPosition, 1f);
                                MovementManager.RotateTowards(this.ULDA.transform, ULDTargetRotationPosition, 1f);

                                ULDADistance = Utils.GetDistance2D(this.ULDA.transform.position,
                                    this.cargoAircraftPoint.position);
                            }

                            if (this.ULDB != null)
                            {
                                MovementManager.Move(this.ULDB.transform, ULDTargetRotationPosition, 1f);
                                MovementManager.RotateTowards(this.ULDB.transform, ULDTargetRotationPosition, 2.5f);

                                ULDBDistance = Utils.GetDistance2D(this.ULDB.transform.position,
                                    this.cargoAircraftPoint.position);
                            }

                            yield return null;
                        }

                        if (!this.baggageTransferInProgress)
                        {
                            UnityEngine.Object.Destroy(this.ULDA);
                            UnityEngine.Object.Destroy(this.ULDB);
                            yield break;
                        }

                        CommercialFlight.currentULDLoaded++;
                    }

                    UnityEngine.Object.Destroy(this.ULDA);
                    UnityEngine.Object.Destroy(this.ULDB);

                    if (!this.baggageTransferInProgress)
                    {
                        yield break;
                    }

                    yield return StartCoroutine(currentServiceTruck.PassSlowlyThroughDirectPath(currentServiceTruckExitPath, 2.5f));
                }
            }
        }

        if (!this.baggageTransferInProgress)
        {
            yield break;
        }

        // Arrivals stay open, checking once per second, until deboarding has finished. The wait
        // stops if the flag is cleared.
        if (transferDirection == TravelDirection.Arrival)
        {
            while (true)
            {
                if (!this.baggageTransferInProgress)
                {
                    yield break;
                }

                if (CommercialFlight.deboardingCompleted)
                {
                    break;
                }

                yield return Utils.oneSecondWait;
            }
        }

        // once all passengers are off the aircraft (arrivals)
        // finish the process i.e. forcefully load any remaining luggage
        if (transferDirection == TravelDirection.Arrival)
        {
            // Remaining bags go onto the first trailer, however many trailers were handled.
            ForceLoadAllBaggageOntoServiceTruckTrailers(attachedTrailers[0]);
        }
        else
        {
            ForceLoadAllBaggageOntoAircraft();
        }

        CommercialFlight.CompleteCargoTransfer(transferDirection);

        // Cleared before the last loader animation so PerformWork's large loop can start another
        // transfer if a truck is still available.
        this.baggageTransferInProgress = false;

        // forceReset makes the lowered depth -0.001 the target whatever levelLoaderRaised says.
        yield return StartCoroutine(this.ToggleLevelLoader(forceReset: true));
    }

    void ForceLoadAllBaggageOntoServiceTruckTrailers(TrailerController firstAttachedTrailer)
    {
        // Resolves each arrival reference ID. A bag leaves the aircraft only when the first
        // trailer accepts it; a refused bag stays marked as on the aircraft.
        List<string> assets = CommercialFlight.arrivalBaggageReferenceList;

        for (int i = 0; i < assets.Count; i++)
        {
            if (Singleton<AirportController>.Instance.GetAssetByReferenceID(assets[i]) is TransportableAssetController asset
                && asset.AssetModel.isOnAircraft)
            {
                // try and load all baggage onto the first attached trailer
                if (firstAttachedTrailer.AttemptLoadCargo(asset))
                {
                    asset.AssetModel.isOnAircraft = false;
                }
            }
        }

        // collect payment for all outstanding baggage transfers
        Singleton<EconomyController>.Instance.CollectBaggageHandlingFeeViaULD<BeltLoaderTruckController>(this, assets.Count);
    }

    void ForceLoadAllBaggageOntoAircraft()
    {
        for (var i = 0; i < CommercialFlight.departureBaggageReferenceList.Count; i++)
        {
            // Each departure bag not yet on board is marked on board and removed from the scene.
            if (Singleton<AirportController>.Instance.GetAssetByReferenceID(CommercialFlight.departureBaggageReferenceList[i]) is TransportableAssetController asset
                && !asset.AssetModel.isOnAircraft)
            {
                asset.AssetModel.isOnAircraft = true;
                asset.RemoveSelf(true);
            }

            // Runs for every list entry, including bags already on board or IDs that don't
            // resolve. LoadedCargo therefore rises by the full list length.
            CurrentFlight.Aircraft.am.LoadedCargo++;
        }

        // collect payment for all outstanding baggage transfers
        Singleton<EconomyController>.Instance.CollectBaggageHandlingFeeViaULD<BeltLoaderTruckController>(this, CommercialFlight.departureBaggageReferenceList.Count);
    }

    IEnumerator ToggleLevelLoader(Transform ULDA = null, Transform ULDB = null, bool? forceReset = null)
    {
        // The target depth depends on levelLoaderRaised. When the loader is lowered and not
        // forced, everything moves to -0.08; otherwise everything moves to -0.001. Each ULD keeps
        // its x and y. The loop stops on the loader's z alone, and the flag is flipped even on a
        // forced reset.
        yield return Utils.oneSecondWait;

        this.audioManager.PlayLevelLoaderSound();

        Vector3 levelLoaderTargetVector = new Vector3(this.levelLoaderTransform.transform.position.x,
            this.levelLoaderTransform.transform.position.y,
            !this.levelLoaderRaised && forceReset != true ? -0.08f : -0.001f);

        // A missing ULD falls back to the loader's target, but that value is only used when the
        // ULD exists.
        Vector3 ULDAtargetVector = ULDA != null ? new Vector3(ULDA.position.x,
            ULDA.position.y,
            !this.levelLoaderRaised && forceReset != true ? -0.08f : -0.001f) :
            levelLoaderTargetVector;

        Vector3 ULDBtargetVector = ULDB != null ? new Vector3(ULDB.position.x,
            ULDB.position.y,
            !this.levelLoaderRaised && forceReset != true ? -0.08f : -0.001f) :
            levelLoaderTargetVector;

        while (!Mathf.Approximately(this.levelLoaderTransform.transform.position.z, levelLoaderTargetVector.z))
        {
            MovementManager.Move(this.levelLoaderTransform, levelLoaderTargetVector, 1f);

            if (ULDA != null)
            {
                MovementManager.Move(ULDA, ULDAtargetVector, 1f);
            }
            if (ULDB != null)
            {
                MovementManager.Move(ULDB, ULDBtargetVector, 1f);
            }

            yield return null;
        }

        this.levelLoaderRaised = !this.levelLoaderRaised;

        yield return Utils.oneSecondWait;
    }

    void EnqueAssetsToBeltLoader()
    {
        // Doesn't check whether an asset is already queued. PerformWork calls this at the start
        // and only again when the queue is empty.
        for (int i = 0; i < CommercialFlight.arrivalBaggageReferenceList.Count; i++)
        {
            if (Singleton<AirportController>.Instance.GetAssetByReferenceID(CommercialFlight.arrivalBaggageReferenceList[i]) is TransportableAssetController asset
                && asset != null && asset.AssetModel.isOnAircraft)
            {
                this.handledAssets.Enqueue(asset);

                this.baggageTransferInProgress = true;
            }
        }
    }

    /// <summary>
    /// Bags still on the aircraft are moved to the belt start. Restored bags are already off the
    /// aircraft, so they keep their current position and head for the belt end.
    /// </summary>
    void LaunchAssetOnBeltLoader(TransportableAssetController asset)
    {
        if (asset.AssetModel.isOnAircraft)
        {
            asset.moveData.Position = this.CargoAircraftPosition;
        }

        asset.AssetModel.isOnAircraft = false;
        asset.AssetModel.isInside = false;
        asset.TransportableAssetModel.assetAction = TransportableAssetAction.OnBeltLoaderFromAircraft;
        asset.moveData.SetTarget(CargoTransferPosition, true);
        // Gives each bag a random first angle between 0 and 359.
        asset.moveData.SetRotationAndTargetRotation(new Vector3(Utils.RandomRangeF(0, 359), -90, 1));
        asset.ActivateMovement(true);
    }

    void ToggleMovementOnAllAssetsOnBelt(bool move)
    {
        for (int i = 0; i < this.assetsOnBelt.Count; i++)
        {
            if (move)
            {
                // Resumes or pauses every bag on the belt; PerformWork pauses them at eight.
                this.assetsOnBelt[i].ActivateMovement(true);
            }
            else
            {
                this.assetsOnBelt[i].DeActivateMovement();
            }
        }
    }

    /// <summary>
    /// Returns the first bag in belt order that is within 0.5 of the belt end, or null if none is.
    /// Removing it frees a slot, so PerformWork can launch another bag.
    /// </summary>
    public TransportableAssetController GetNextArrivalBag()
    {
        if (this.assetsOnBelt.Count == 0)
            return null;

        TransportableAssetController closestAsset = null;
        for (int i = 0; i < this.assetsOnBelt.Count; i++)
        {
            var asset = this.assetsOnBelt[i];

            if (asset.moveData.distanceToTarget < 0.5f)
            {
                closestAsset = asset;
                break;
            }
        }

        if (closestAsset != null)
        {
            closestAsset.AssetModel.isOnTrailer = false;
            this.assetsOnBelt.Remove(closestAsset);
        }

        return closestAsset;
    }

    /// <summary>
    /// Returns the bag closest to its target, with no distance limit. Ties go to the earlier bag;
    /// for example, distances 2.0, 0.7 and 0.7 return the second bag.
    /// </summary>
    public TransportableAssetController GetNearestArrivalBag()
    {
        if (this.assetsOnBelt.Count == 0)
            return null;

        TransportableAssetController closestAsset = null;
        float maxDistToTarget = float.MaxValue;
        for (int i = 0; i < this.assetsOnBelt.Count; i++)
        {
            var asset = this.assetsOnBelt[i];

            var targetDistance = asset.moveData.distanceToTarget;
            if (targetDistance < maxDistToTarget)
            {
                closestAsset = asset;
                maxDistToTarget = targetDistance;
            }
        }

        if (closestAsset != null)
        {
            closestAsset.AssetModel.isOnTrailer = false;
            this.assetsOnBelt.Remove(closestAsset);
        }

        return closestAsset;
    }

    public int AssetsLeftToTransfer()
    {
        // if there are assets still on the belt loader
        // not yet collected OR are in the queue, show the belt loader
        return this.assetsOnBelt.Count + this.handledAssets.Count;
    }

    protected override void SetColor()
    {
        this.CombinedVehicleSprite.SetColor(this.vehicleModel.vehicleColor);
        base.SetColor();
    }

    /// <summary>
    /// Snaps the loader down at once without animation. The null check covers a controller whose
    /// Initialize has not run.
    /// </summary>
    public void ForceResetLevelLoader()
    {
        if(this.levelLoaderTransform != null)
        {
            this.levelLoaderTransform.transform.position = Utils.SetZ(this.levelLoaderTransform.transform.position, -0.001f);
        }
        this.levelLoaderRaised = false;
    }

    public override void ShowHide(int floor)
    {
        bool shouldShowOnThisFloor = this.ShouldShowOnFloor(floor);

        // The ULDs are created without a parent, so the base ShowHide does not reach them and they
        // are shown or hidden here.
        this.ULDA?.Let(x => Utils.AttemptEnableDisableGameObject(x, shouldShowOnThisFloor));
        this.ULDB?.Let(x => Utils.AttemptEnableDisableGameObject(x, shouldShowOnThisFloor));

        base.ShowHide(floor);
    }

    /// <summary>
    /// Clearing the flag makes a running SimulateULDTransfer stop and destroy its ULDs at its next
    /// check.
    /// </summary>
    protected override void ResetServiceVehicleActivity(ServiceVehicleActivity serviceVehicleActivity, bool activityUnsuccessful, string evaluationMessage)
    {
        this.ForceResetLevelLoader();
        this.baggageTransferInProgress = false;
        this.vehicleModel.isUnloading = false;
        this.vehicleModel.isLoading = false;

        this.assetsOnBelt.Clear();
        this.handledAssets.Clear();

        base.ResetServiceVehicleActivity(serviceVehicleActivity, activityUnsuccessful, evaluationMessage);
    }

    public void ResetBaggageOnBelt()
    {
        for (int i = 0; i < BeltLoaderTruckModel.currentlyHandlingBaggage.Count; i++)
        {
            // Bags whose action is UnParkAtBaggageBay are skipped; every other resolved bag is
            // launched again.
            if (Singleton<AirportController>.Instance.GetAssetByReferenceID(BeltLoaderTruckModel.currentlyHandlingBaggage[i]) is TransportableAssetController asset
                && asset.TransportableAssetModel.assetAction != TransportableAssetAction.UnParkAtBaggageBay)
            {
                this.LaunchAssetOnBeltLoader(asset);

                if (!this.assetsOnBelt.Contains(asset))
                {
                    this.assetsOnBelt.Add(asset);
                    this.baggageTransferInProgress = true;
                }
            }
        }
    }

    public override void SetVehicleForSerialization()
    {
        base.SetVehicleForSerialization();

        this.BeltLoaderTruckModel.currentlyHandlingBaggage.Clear();

        // Queued bags are not saved. After a load, bags still marked on the aircraft are found
        // again by EnqueAssetsToBeltLoader.
        for (int i = 0; i < this.assetsOnBelt.Count; i++)
        {
            // The list is rebuilt on each save from the bags currently on the belt.
            if (!this.BeltLoaderTruckModel.currentlyHandlingBaggage.Contains(this.assetsOnBelt[i].ReferenceID))
            {
                this.BeltLoaderTruckModel.currentlyHandlingBaggage.Add(this.assetsOnBelt[i].ReferenceID);
            }
        }
    }
}
