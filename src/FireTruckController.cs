/*
 * Runs a fire truck's work. Launch starts the activity dispatcher coroutine. PerformWork branches
 * on the current job task object: for a runway it swings a crane toward the burning engine of the
 * flight's aircraft, sprays until the fire is out and retracts the crane; for a stand it sends
 * firefighter agents between doors. DeployHose and RetractHose move the same three crane
 * transforms that Initialize looks up, so Initialize must run first. ResetServiceVehicleActivity
 * decides whether the job task is completed or reset, then hands off to the base class.
 */
using System;
using System.Collections;
using UnityEngine;

public class FireTruckController : ServiceVehicleController {
    private FireTruckModel FireTruckModel => GetModel<FireTruckModel>();
    public override float ImageSize => 28f;
    /// <summary>
    /// Only small emergency response stations are listed, and a new array is built on every read.
    /// </summary>
    public override Tuple<Enums.StructureType, Enums.ThreeStepScale>[] ConnectableStructureTypes {
        get {
            return new Tuple<Enums.StructureType, Enums.ThreeStepScale>[] {
                new Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.EmergencyResponseStation, Enums.ThreeStepScale.Small)
            };
        }
    }

    /// <summary>
    /// Becomes true only after DeployHose's motion loop ends, and false after RetractHose's loop
    /// ends.
    /// </summary>
    public bool hoseIsDeployed;
    private Transform craneBaseTransform, extensionBaseTransform, extensionTransform;
    private ParticleSystem hoseParticleSystem;
    private Light hoseLight;

    /// <summary>
    /// The model is created and initialized before base.Initialize, so the base setup sees the fire
    /// truck values. Find returns null if the CraneBase/ExtensionBase/Extension path is missing,
    /// and reading .transform on that null then throws.
    /// </summary>
    public override void Initialize() {
        if (vehicleModel == null) { vehicleModel = new FireTruckModel(); }
        FireTruckModel.Initialize();
        base.Initialize();

        craneBaseTransform = spriteTransform.Find("CraneBase").transform;
        extensionBaseTransform = craneBaseTransform.Find("ExtensionBase").transform;
        extensionTransform = extensionBaseTransform.Find("Extension").transform;
        // Passing true includes inactive children, so the particle system and light are found even
        // while disabled.
        hoseParticleSystem = extensionTransform.GetComponentInChildren<ParticleSystem>(true);
        hoseLight = extensionTransform.GetComponentInChildren<Light>(true);
        hoseLight.enabled = false;
    }

    public override void Launch() {
        base.Launch();
        // The dispatcher coroutine starts only after the base launch steps have run.
        StartCoroutine(ActivityDispatcher());
    }

    public override IEnumerator PerformWork() {
        // If any check fails, the coroutine ends without doing work.
        if (CantProceedWithAction(SetCurrentJobTaskObject, 0, "SC12")) { yield break; }
        if (CantProceedWithActionJobTask("SC13")) { yield break; }
        if (CantProceedWithActionFlight("SC14")) { yield break; }

        if (currentJobTaskObject is RunwayModel) {
            // The flight is found by the task's businessObjectReferenceID. The null-conditional
            // leaves aircraft null when no flight is found.
            AircraftController aircraft = AirTrafficController.Instance.GetFlightByReferenceID<FlightModel>(currentJobTask.businessObjectReferenceID)?.Aircraft;
            if (aircraft != null && aircraft.IsOnFire) {
                yield return StartCoroutine(DeployHose(aircraft.GetBrokenEnginePosition()));
                // EngineFirePercentage drops by 0.1 once per second until IsOnFire turns false or
                // the aircraft reference is null.
                while (aircraft != null && aircraft.IsOnFire) {
                    aircraft.EngineFirePercentage -= 0.1f;
                    yield return new WaitForSeconds(1f);
                }
                // Clears the in-progress flag, marks extinguishing completed, and removes that
                // flight's no-fire-truck notification.
                if (CurrentFlight != null) {
                    CurrentFlight.extinguishingInProgress = false;
                    CurrentFlight.extinguishingCompleted = true;
                    NotificationController.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoFireTruck, CurrentFlight.ReferenceBytes);
                }
            }
            // Incident completion is advanced for any aircraft that is not totaled, whether or not
            // a fire was fought.
            if (aircraft != null && !aircraft.IsTotaled) {
                IncidentController.Instance.TryIncreaseIncidentCompletion(aircraft);
            }
            // RetractHose also runs when no hose was deployed; it then animates from the current
            // pose back to zero.
            yield return StartCoroutine(RetractHose());
            yield return new WaitForSeconds(2.5f);
        } else if (currentJobTaskObject is StandModel stand) {
            if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "SC12")) { yield break; }

            // At a stand, the task is cancelled while the flight's aircraft is still burning.
            if (CurrentFlight.Aircraft.IsOnFire) {
                cancellationAction(true, "aircraft still on fire (SC55)");
                yield break;
            }
            // Spawns four firefighters, each after a random medium wait, walking from a random
            // front door to a random ramp agent position of the stand.
            for (int i = 0; i < 4; i++) {
                yield return Utils.RandomMediumWaitForSeconds;
                Transform rampDoorTransform = doorManager.GetRandomFrontDoorPos();
                SpawnDummyAgent(rampDoorTransform, Utils.RandomItemInCollection(stand.RampAgentPositions), Enums.PersonType.Employee, Enums.EmployeeType.FireFighter);
            }
            yield return new WaitForSeconds(5f);
            // These loops cover every entry in spawnedDummyAgents, so they also include agents
            // spawned before this task.
            for (int i = 0; i < spawnedDummyAgents.Count; i++) {
                spawnedDummyAgents[i].Speak(Enums.PersonActivity.Repair, true);
            }
            yield return new WaitForSeconds(5f);
            for (int i = 0; i < spawnedDummyAgents.Count; i++) {
                yield return Utils.RandomMediumWaitForSeconds;
                Transform cargoDoorTransform = doorManager.GetRandomCargoDoorPos();
                spawnedDummyAgents[i].InvokeGoToPosition(cargoDoorTransform.position);
            }
            yield return new WaitForSeconds(15f);
            // Fifteen seconds after the last agent is sent to a cargo door, all task agents are
            // removed.
            RemoveSpawnedJobTaskAgents();
        }
    }

    /// <summary>
    /// One lerpTime drives three moves: the crane base rotates about z toward the aircraft, the
    /// extension base tilts to 20 degrees about y, and the extension slides out to 3.6.
    /// </summary>
    private IEnumerator DeployHose(Vector3 aircraftPosition) {
        yield return Utils.RandomShortWaitForSeconds;

        float startCraneBaseRotation = craneBaseTransform.eulerAngles.z;
        // The angle toward the aircraft is turned by a further 180 degrees.
        float targetCraneBaseRotation = Utils.GetAngleFromPositions(craneBaseTransform.position, aircraftPosition).z + 180f;
        float startExtensionBaseRotation = 0f, targetExtensionBaseRotation = 20f;
        float startExtensionPosition = 0f, targetExtensionPosition = 3.6f;
        // lerpTime gains 0.25 to 0.5 per second. At 0.5 it reaches 1 after 2 s; the 2.5 cap ends
        // the loop after 5 s at 0.5, or 10 s at 0.25.
        float lerpTime = 0f, lerpTimeModifier = Utils.RandomRangeF(0.25f, 0.5f);
        while (true) {
            lerpTime += lerpTimeModifier * Time.deltaTime;

            // The non-short-circuit & calls all three helpers every frame, so each transform keeps
            // moving. Because || binds looser, the loop ends when all three report done or
            // lerpTime exceeds 2.5.
            if (IsZTransformRotationComplete(craneBaseTransform, startCraneBaseRotation, targetCraneBaseRotation, lerpTime) &
                IsYTransformRotationComplete(extensionBaseTransform, startExtensionBaseRotation, targetExtensionBaseRotation, lerpTime) &
                IsTransformExtensionComplete(extensionTransform, startExtensionPosition, targetExtensionPosition, lerpTime) ||
                lerpTime > 2.5f) {
                break;
            }
            yield return null;
        }
        hoseIsDeployed = true;

        hoseParticleSystem.Play();
        audioManager.PlaySuperSoakerSound();
        // The light follows the outside lighting state at the moment of deployment and is not
        // updated while spraying.
        hoseLight.enabled = LightController.Instance.OutsideLightsShouldBeTurnedOn;

        yield return Utils.RandomShortWaitForSeconds;
    }

    /// <summary>
    /// Spray, sound and light stop before the crane moves back.
    /// </summary>
    private IEnumerator RetractHose() {
        hoseParticleSystem.Stop();
        audioManager.StopSuperSoakerSound();
        hoseLight.enabled = false;
        yield return Utils.RandomShortWaitForSeconds;

        // Starts from local angles and position, while DeployHose reads the crane base's world z
        // angle.
        float startCraneRotation = craneBaseTransform.localEulerAngles.z;
        float targetCraneRotation = 0f;
        float startCabinExtensionBaseRotation = extensionBaseTransform.localEulerAngles.y;
        float targetCabinExtensionBaseRotation = 0f;
        float startCabinExtensionPosition = extensionTransform.localPosition.x;
        float targetCabinExtensionPosition = 0f;
        float lerpTime = 0f, lerpTimeModifier = Utils.RandomRangeF(0.25f, 0.5f);
        while (true) {
            lerpTime += lerpTimeModifier * Time.deltaTime;

            if (IsZTransformRotationComplete(craneBaseTransform, startCraneRotation, targetCraneRotation, lerpTime, true) &
                IsYTransformRotationComplete(extensionBaseTransform, startCabinExtensionBaseRotation, targetCabinExtensionBaseRotation, lerpTime) &
                IsTransformExtensionComplete(extensionTransform, startCabinExtensionPosition, targetCabinExtensionPosition, lerpTime) ||
                lerpTime > 2.5f) {
                break;
            }
            yield return null;
        }
        hoseIsDeployed = false;

        yield return Utils.RandomShortWaitForSeconds;
    }

    protected override void ResetServiceVehicleActivity(Enums.ServiceVehicleActivity serviceVehicleActivity, bool activityUnsuccessful, string evaluationMessage) {
        if (ServiceVehicleModel.currentActivity == Enums.ServiceVehicleActivity.PerformingJobTask) {
            // With nobody onboard, the job task is reloaded and then either reset or completed.
            if (vehicleModel.onboardPersonReferenceIDs.Count == 0) {
                SetCurrentJobTask();

                if (currentJobTask != null) {
                    bool aircraftOnFire = (CurrentFlight?.Aircraft != null) && CurrentFlight.Aircraft.IsOnFire;
                    // A task is reset when the aircraft still burns, or after a failure while the
                    // index is below 1. Example: an unsuccessful run at index 1 with no fire goes
                    // to CompleteJobTask.
                    if (aircraftOnFire || (activityUnsuccessful && ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex < 1)) {
                        ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex = 0;
                        if (!aircraftOnFire) {
                            // Only a failure without fire records the task as recently failed.
                            recentlyFailedJobTaskReferenceID = currentJobTask.referenceID;
                        }
                        JobTaskController.Instance.ResetJobTask(currentJobTask, this, pathFound, ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex);
                    } else {
                        JobTaskController.Instance.CompleteJobTask(currentJobTask, true);
                    }
                }
                ResetServiceVehicleJobTask(!IsEmergencyVehicle);
            } else {
                // With people onboard, the task is reset only when there is no flight or the fire
                // truck's turnaround is complete; otherwise nothing changes here.
                if (CurrentFlight == null || CurrentFlight.IsTurnaroundComplete(vehicleModel.vehicleType)) {
                    JobTaskController.Instance.ResetJobTask(currentJobTask, this, pathFound, ServiceVehicleModel.currentJobTaskObjectReferenceIDIndex);
                    ResetServiceVehicleJobTask(!IsEmergencyVehicle);
                }
            }
        }
        // Every path, including other activities, ends in the base reset.
        base.ResetServiceVehicleActivity(serviceVehicleActivity, activityUnsuccessful, evaluationMessage);
    }
}
