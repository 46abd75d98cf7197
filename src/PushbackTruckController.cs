/*
 * Drives a pushback truck that parks at a stand or hangar, waits out severe weather, lines up with
 * the aircraft and tows it until the flight's pushback flag is set or the aircraft leaves its
 * pushback action. PerformWork holds that sequence, and the private helpers pick the towing point,
 * spawn or clear the tow bar and reverse state, and steer the truck. For Large aircraft the truck
 * reverses against the aircraft's own tow point; for lighter ones it drags a spawned tow bar.
 * Initialize must run before Launch, SetColor or SetMaterial, because it creates
 * CombinedVehicleSprite.
 */
using System.Collections;
using UnityEngine;

public class PushbackTruckController : ServiceVehicleController, ICombineMaterialSprite {
    [Space]
    [Header("Pushback Truck Controller")]
    private GameObject currentTowBar;
    public GameObject towBarPrefab;

    #region Models and Sprites
    private PushbackTruckModel PushbackTruckModel {
        get {
            return GetModel<PushbackTruckModel>();
        }
    }

    public override float ImageSize {
        get {
            // Large trucks report an image size of 50; every other type keeps the base size.
            return vehicleModel.vehicleType == Enums.VehicleType.LargePushbackTruck ? 50f : base.ImageSize;
        }
    }

    public override System.Tuple<Enums.StructureType, Enums.ThreeStepScale>[] ConnectableStructureTypes {
        get {
            // The extra stand entry goes in front of the base list: a Large aircraft stand for the
            // large truck, a Medium one otherwise.
            return vehicleModel.vehicleType == Enums.VehicleType.LargePushbackTruck ? Utils.Concat(new[] { new System.Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.AircraftStand, Enums.ThreeStepScale.Large) }
                                                                                                 , base.ConnectableStructureTypes)
                                                                                    : Utils.Concat(new[] { new System.Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.AircraftStand, Enums.ThreeStepScale.Medium) }
                                                                                                  , base.ConnectableStructureTypes);
        }
    }

    protected override MaterialOffsetData MaterialOffsetData {
        get {
            // The large truck and the regular one each use their own offset and boundary pair,
            // matched to the texture that DetailTexture picks.
            return vehicleModel.vehicleType == Enums.VehicleType.LargePushbackTruck ? new MaterialOffsetData() {
                                                                                          offset = new Vector2(0.5293f, -0.4378f)
                                                                                        , boundary = new Vector4(0f, 1f, 0f, 1f)
                                                                                      }
                                                                                    : new() {
                                                                                      offset = new Vector2(0.0658f, 0.1820f)
                                                                                    , boundary = new Vector4(0.5100f, 1f, 0.5150f, 1f)
                                                                                    };
        }
    }
    public CombinedVehicleSprite CombinedVehicleSprite { get; set; }

    private Texture2D DetailTexture {
        get {
            // Both callers of SetComibinedSprite pass this texture together with
            // MaterialOffsetData, so the two must stay paired per truck type.
            return vehicleModel.vehicleType == Enums.VehicleType.LargePushbackTruck ? SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture3 : SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture2;
        }
    }
    #endregion

    #region Init & Event Functions
    public override void Initialize() {
        if (vehicleModel == null) {
            vehicleModel = new PushbackTruckModel();
        }

        // vehicleType must be set before PushbackTruckModel.Initialize, which picks name, speed
        // and node count from it.
        vehicleModel.vehicleType = initializationVehilceType;
        PushbackTruckModel.Initialize();
        base.Initialize();
        // Created last, so CombinedVehicleSprite stays null until Initialize has finished.
        CombinedVehicleSprite = new(spriteTransform.Find("MainSprite"));
    }

    public override void Launch() {
        base.Launch();
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, DetailTexture, isInside);
        StartCoroutine(ActivityDispatcher(null));
    }

    public override void ShowHide(int floor) {
        base.ShowHide(floor);

        if (currentTowBar is not null) {
            // The tow bar is shown only on floors at or above zero; the call is skipped while no
            // bar has been spawned.
            Utils.AttemptEnableDisableGameObject(currentTowBar, floor >= 0);
        }
    }

    protected override void SetColor() {
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        base.SetColor();
    }

    protected override void SetMaterial(Material material) {
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, DetailTexture, isInside);
        base.SetMaterial(material);
    }

    public override bool AttemptAssignJobTask(JobTaskModel jobTask) {
        // No job is accepted while severe weather is active; PerformWork also waits for it to pass
        // after parking.
        return Singleton<WeatherController>.Instance.SevereWeatherInEffect ? false : base.AttemptAssignJobTask(jobTask);
    }
    #endregion

    #region State Functions
    public override IEnumerator PerformWork() {
        // The checks run twice: with access size S before parking, then with size None after the
        // weather wait, because the job object or flight can change while the truck waits.
        if (CantProceedWithAction(SetCurrentJobTaskObject, Enums.PlaceableWithAccessSize.S, "P1")) {
            yield break;
        }

        if (CantProceedWithActionFlight("P2", true)) {
            yield break;
        }

        ParkSelf();

        // Polled in Utils.RandomVeryLongWait steps, so towing may start some time after the
        // weather has cleared.
        while (Singleton<WeatherController>.Instance.SevereWeatherInEffect) {
            yield return Utils.RandomVeryLongWait;
        }

        if (CantProceedWithAction(SetCurrentJobTaskObject, Enums.PlaceableWithAccessSize.None, "P1.5")) {
            yield break;
        }

        if (CantProceedWithActionFlight("P2.5", true)) {
            yield break;
        }

        AircraftController aircraftToPushBack = CurrentFlight.Aircraft;
        // A hangar job follows hangarPushbackCompleted and the PushBackFromHangar action; a stand
        // job follows pushbackCompleted and PushBack.
        bool isPushingBackFromHangar = (currentJobTaskObject as PlaceableStructure).structureType == Enums.StructureType.AircraftHangar;

        if (aircraftToPushBack != null && !IsPushbackCompleted(isPushingBackFromHangar)) {
            Transform towingPoint = transform;

            // Large aircraft get the truck attached at once; lighter ones are first awaited in
            // one-second steps until they enter the matching pushback action.
            if (aircraftToPushBack.am.weightClass == Enums.ThreeStepScale.Large) {
                // A false result ends the coroutine without calling cancellationAction.
                if (!CanPreapreAircraftForTowing(aircraftToPushBack, out towingPoint)) {
                    yield break;
                }
            } else {
                while (aircraftToPushBack != null && (!isPushingBackFromHangar ? aircraftToPushBack.am.AircraftAction != Enums.AircraftAction.PushBack
                                                                              : aircraftToPushBack.am.AircraftAction != Enums.AircraftAction.PushBackFromHangar)) {
                    yield return Utils.oneSecondWait;
                }

                if (!CanPreapreAircraftForTowing(aircraftToPushBack, out towingPoint)) {
                    yield break;
                }
            }

            //Move towards the front of the plane
            do {
                // Checked before each alignment step, so the job ends through FinishTowing as soon
                // as the aircraft vanishes or its pushback is flagged done.
                if (aircraftToPushBack == null || IsPushbackCompleted(isPushingBackFromHangar)) {
                    FinishTowing();
                    cancellationAction(false, "pushback completed (ID: P3)");
                    yield break;
                }

                yield return null;
            } while (NotAlignedWithPushbackPoint(towingPoint));

            // Waits frame by frame until the aircraft is in the pushback action; for Large
            // aircraft this is the first such wait.
            while (true) {
                if (aircraftToPushBack == null || IsPushbackCompleted(isPushingBackFromHangar)) {
                    FinishTowing();
                    cancellationAction(false, "pushback completed (ID: P3)");
                    yield break;
                }

                if (!isPushingBackFromHangar ? aircraftToPushBack.am.AircraftAction == Enums.AircraftAction.PushBack
                                             : aircraftToPushBack.am.AircraftAction == Enums.AircraftAction.PushBackFromHangar) {
                    break;
                }

                yield return null;
            }

            // Tow-bar steering is chosen here by truck type, while CanPreapreAircraftForTowing
            // spawns a bar based on the aircraft's weight class.
            bool isUsingTowBar = PushbackTruckModel.vehicleType != Enums.VehicleType.LargePushbackTruck;

            while (true) {
                // IsAircraftPushingBack is false once the aircraft is null or has left the action,
                // which ends the tow without a cancellation call.
                if (IsPushbackCompleted(isPushingBackFromHangar) || !IsAircraftPushingBack(aircraftToPushBack, isPushingBackFromHangar)) {
                    break;
                }

                if (isUsingTowBar) {
                    // The bar slides to the aircraft's tow point at the aircraft's pushback speed
                    // and turns slowly (0.2) toward the aircraft, while the truck turns faster (3)
                    // to face that tow point.
                    MovementManager.Move(currentTowBar.transform, aircraftToPushBack.towBarPoint.position, aircraftToPushBack.currentPushbackSpeed);
                    MovementManager.RotateTowards(currentTowBar.transform, aircraftToPushBack.Position, 0.2f);
                    MovementManager.RotateTowards(transform, aircraftToPushBack.towBarPoint.position, 3f);
                } else {
                    MovementManager.RotateTowards(transform, towingPoint.position, 3f);
                }

                // With a bar, towingPoint is the bar's TowBarPullPoint child, so the truck trails
                // the moving bar at the same speed.
                MovementManager.Move(transform, towingPoint.position, aircraftToPushBack.currentPushbackSpeed);
                yield return null;
            }

            yield return Utils.oneSecondWait;
            // Destroys the tow bar and takes the truck out of reverse. The early cancellations
            // above also call it before leaving.
            FinishTowing();
            yield return new WaitForSeconds(Utils.RandomRangeF(0f, 1f));
        } else {
            // Also reached when the pushback was already completed before the truck attached, not
            // only when the aircraft is gone.
            cancellationAction(true, "aircraft disappeared (ID: P4)");
            yield break;
        }
    }

    private bool IsPushbackCompleted(bool isPushingBackFromHangar) {
        // Without a current flight the pushback counts as not completed.
        return CurrentFlight != null ? (isPushingBackFromHangar ? CurrentFlight.hangarPushbackCompleted : CurrentFlight.pushbackCompleted) : false;
    }

    private bool IsAircraftPushingBack(AircraftController aircraft, bool isPushingBackFromHangar) {
        return aircraft != null ? aircraft.am.AircraftAction == (isPushingBackFromHangar ? Enums.AircraftAction.PushBackFromHangar : Enums.AircraftAction.PushBack) : false;
    }

    private bool CanPreapreAircraftForTowing(AircraftController aircraftToPushBack, out Transform towingPoint) {
        // For non-Large aircraft a bar is placed on the aircraft's tow point, turned 180 degrees
        // from the aircraft's z heading and shown only on floors at or above zero; the truck then
        // aims for the bar's TowBarPullPoint child.
        if (aircraftToPushBack.am.weightClass != Enums.ThreeStepScale.Large) {
            // Without a tow point no bar can be placed, so the method returns false with a null
            // towing point.
            if (aircraftToPushBack.towBarPoint == null) {
                towingPoint = null;
                return false;
            }

            currentTowBar = Instantiate(towBarPrefab);
            currentTowBar.transform.position = aircraftToPushBack.towBarPoint.position;
            currentTowBar.transform.eulerAngles = new(0, 0, aircraftToPushBack.Transform.eulerAngles.z - 180f);
            Utils.AttemptEnableDisableGameObject(currentTowBar, FloorManager.currentFloor >= 0);
            towingPoint = currentTowBar.transform.Find("TowBarPullPoint");
        } else {
            // Large aircraft are towed from their own tow point with the truck in reverse;
            // isReversing tells FinishTowing to toggle reverse back.
            towingPoint = aircraftToPushBack.towBarPoint;
            TogglePutInReverse();
            vehicleModel.isReversing = true;
        }

        return true;
    }

    private void FinishTowing() {
        if (currentTowBar != null) {
            Destroy(currentTowBar);
        }

        if (vehicleModel.isReversing) {
            TogglePutInReverse();
        }
    }

    private bool NotAlignedWithPushbackPoint(Transform towingPoint) {
        // Within 0.1 units of the towing point counts as aligned; otherwise the truck steps toward
        // it at speed 3 and turns toward it, and the caller yields a frame and checks again.
        if (Utils.IsPositionWithinArea(transform.position, 0.1f, towingPoint.position)) {
            return false;
        }

        MovementManager.Move(transform, towingPoint.position, 3f);
        MovementManager.RotateTowards(transform, towingPoint.position, 3f);
        return true;
    }
    #endregion
}
