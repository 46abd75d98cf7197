/*
 * Runs a stair truck that is placed at an aircraft stand's primary or secondary stair position. It
 * raises its stairs and stays until the flight's boarding or deboarding work is done, then lowers
 * them. Raising and lowering only move two sprite parts between sorting layers. Initialize must
 * run first, because it finds the access point and creates the combined sprite used by Launch,
 * SetColor and SetMaterial.
 */
using System;
using System.Collections;
using UnityEngine;

public class StairTruckController : ServiceVehicleController, ICombineMaterialSprite
{
    /// <summary>
    /// Found by name in Initialize; AccessPoint reads its world position, so that value is only
    /// usable after Initialize.
    /// </summary>
    Transform accessPoint;

    StairTruckModel StairTruckModel
    {
        get
        {
            return GetModel<StairTruckModel>();
        }
    }

    public Vector3 AccessPoint
    {
        get
        {
            return accessPoint.position;
        }
    }


    public override Tuple<Enums.StructureType, Enums.ThreeStepScale>[] ConnectableStructureTypes
    {
        get
        {
            return Utils.Concat(new Tuple<Enums.StructureType, Enums.ThreeStepScale>[]
            {
                new Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.AircraftStand, Enums.ThreeStepScale.Medium),
                new Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.AircraftStand, Enums.ThreeStepScale.Large)
            }, base.ConnectableStructureTypes);
        }
    }
    /// <summary>
    /// A single fixed offset into serviceTexture2; unlike the service truck, nothing here depends
    /// on the variation.
    /// </summary>
    protected override MaterialOffsetData MaterialOffsetData
    {
        get
        {
            return new MaterialOffsetData()
            {
                offset = new Vector2(-0.0135f, 0.145f),
                boundary = new Vector4(0f, 1f, 0f, 1f)
            };
        }
    }

    public CombinedVehicleSprite CombinedVehicleSprite { get; set; }

    public override void Initialize()
    {
        if (vehicleModel == null)
            vehicleModel = new StairTruckModel();

        accessPoint = transform.Find("AccessPoint");

        StairTruckModel.Initialize();
        base.Initialize();

        CombinedVehicleSprite = new CombinedVehicleSprite(spriteTransform.Find("MainSprite"));
    }
    public override void Launch()
    {
        base.Launch();

        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture2, isInside);

        StartCoroutine(ActivityDispatcher());
    }

    protected override void SetColor()
    {
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);

        base.SetColor();
    }
    protected override void SetMaterial(Material material)
    {
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture2, isInside);

        base.SetMaterial(material);
    }

    /// <summary>
    /// Resolves the stand, job task and flight, raises the stairs and moves the truck into place.
    /// It re-checks after the rotation, parks, and holds with isLoading set and the warning lights
    /// off.
    /// </summary>
    public override IEnumerator PerformWork()
    {
        // Getting the next structure (active job task object)
        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "ST1")) yield break;

        // Prerequisites
        if (CantProceedWithActionJobTask("ST2")) yield break;
        if (CantProceedWithActionFlight("ST3")) yield break;

        RaiseLowerStairs(true);

        Vector3 pos = currentJobTaskObject.transform.position;
        Vector3 rot = Vector3.zero;
        if (currentJobTaskObject is StandModel)
        {
            StandModel tJobTaskObject = (StandModel)currentJobTaskObject;

            // Parking space 0 uses the primary stair position and space 1 the secondary one. The
            // truck goes 1.5 units behind that transform and takes its rotation. Any other index,
            // a missing transform or a non-stand object leaves the object's own position and a
            // zero rotation.
            if (currentJobTask.assignedParkingSpaceIndex == 0 && tJobTaskObject.primaryStairTruckPosition != null)
            {
                pos = Utils.GetPositionBehind(tJobTaskObject.primaryStairTruckPosition, true, 1.5f);
                rot = tJobTaskObject.primaryStairTruckPosition.eulerAngles;
            }
            else if (currentJobTask.assignedParkingSpaceIndex == 1 && tJobTaskObject.secondaryStairTruckPosition != null)
            {
                pos = Utils.GetPositionBehind(tJobTaskObject.secondaryStairTruckPosition, true, 1.5f);
                rot = tJobTaskObject.secondaryStairTruckPosition.eulerAngles;
            }
        }

        // The position is set directly and only the rotation is animated, which is why the checks
        // are repeated afterwards.
        transform.position = pos;
        yield return StartCoroutine(PerformSingleRotation(rot));

        // Getting the next structure (active job task object)
        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "ST1")) yield break;

        // Prerequisites
        if (CantProceedWithActionJobTask("ST2")) yield break;
        if (CantProceedWithActionFlight("ST3")) yield break;

        ParkSelf();

        lightManager.EnableDisableWarningLights(false);
        vehicleModel.isLoading = true;
        // Polls every five seconds. It stops on any failed check or when stair service is already
        // marked complete, and it cancels if the stand no longer handles the flight.
        while (true)
        {
            if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "ST4") ||  CantProceedWithActionJobTask("ST5") || CantProceedWithActionFlight("ST6") ||
                CommercialFlight.stairAccessServiceCompleted)
            {
                break;
            }

            if (!((StandModel)currentJobTaskObject).IsHandlingFlight)
            {
                cancellationAction(true, "flight is no longer being handled (ID: ST7)");
                break;
            }

            // Instead of turning this around, so that the sections are not completed, only set completion when performing the last job tasks of the job (boarding/deboarding or security assistance)
            if (CurrentFlight.boardingRequested && CurrentFlight.deboardingCompleted && CurrentFlight.boardingCompleted ||
                ! CurrentFlight.boardingRequested && CurrentFlight.deboardingCompleted && CurrentFlight.securityAssistanceCompleted && CurrentFlight.medicalAssistanceCompleted)
            {
                break;
            }

            yield return Utils.fiveSecondWait;
        }

        // Stair service is marked complete however the loop ended, as long as a flight is still
        // set.
        if (CurrentFlight != null)
            CurrentFlight.stairAccessServiceCompleted = true;

        vehicleModel.isLoading = false;
        lightManager.EnableDisableWarningLights(true);
        RaiseLowerStairs(false);
 
        yield return Utils.fiveSecondWait;
    }

    /// <summary>
    /// true moves TopChassie and TopWindow to the Aircraft sorting layer, and false moves them back
    /// to VehicleAbove; both children must exist under spriteTransform.
    /// </summary>
    public void RaiseLowerStairs(bool status)
    {
        spriteTransform.Find("TopChassie").GetComponent<SpriteRenderer>().sortingLayerName = status ? "Aircraft" : "VehicleAbove";
        spriteTransform.Find("TopWindow").GetComponent<SpriteRenderer>().sortingLayerName = status ? "Aircraft" : "VehicleAbove";
    }

    /// <summary>
    /// The base reset runs first. The stairs are then lowered for a stair-truck type, so an
    /// interrupted job does not leave them raised.
    /// </summary>
    protected override void ResetServiceVehicleActivity(Enums.ServiceVehicleActivity serviceVehicleActivity, bool activityUnsuccessful, string evaluationMessage)
    {
        StairTruckController currentServiceVehicleController = this;

        base.ResetServiceVehicleActivity(serviceVehicleActivity, activityUnsuccessful, evaluationMessage);

        if (vehicleModel.vehicleType == Enums.VehicleType.StairTruck)
            currentServiceVehicleController.RaiseLowerStairs(false);
    }
}
