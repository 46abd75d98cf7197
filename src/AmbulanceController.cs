/*
 * Runs an ambulance that is based at an emergency response station and plays a scripted medical
 * call at an aircraft. After parking, two staff agents spawn at random cargo door positions and
 * head for the aircraft's primary door. A patient agent then spawns at that door, and all agents
 * walk back to cargo door positions. The spawned agents are then removed, the flight's medical
 * assistance is marked complete and incident progress is counted. The job finishes when the
 * vehicle exits the world.
 */
using System;
using System.Collections;
using UnityEngine;
public class AmbulanceController : ServiceVehicleController
{
    private AmbulanceModel AmbulanceModel => GetModel<AmbulanceModel>();

    public override Tuple<Enums.StructureType, Enums.ThreeStepScale>[] ConnectableStructureTypes => new Tuple<Enums.StructureType, Enums.ThreeStepScale>
        [] { new Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.EmergencyResponseStation, Enums.ThreeStepScale.Small) };

    #region INITIALIZE, LAUNCH
    public override void Initialize()
    {
        if (vehicleModel == null) vehicleModel = new AmbulanceModel();
        AmbulanceModel.Initialize();
        base.Initialize();

        // Shrinks the airport logo to a quarter of its scale on the ambulance body.
        if (airportLogo != null)
            airportLogo.transform.localScale = new Vector3(0.25f, 0.25f, 1);
    }

    public override void Launch()
    {
        base.Launch();
        StartCoroutine(ActivityDispatcher());
    }
    #endregion
    #region PERFORM WORK
    public override IEnumerator PerformWork()
    {
        if (CantProceedWithAction(SetCurrentJobTaskObject, 40, "SC12"))
            yield break;
        if (CantProceedWithActionJobTask("SC13"))
            yield break;
        if (CantProceedWithActionFlight("SC14", false, false))
            yield break;

        ParkSelf();

        Transform aircraftDoorPoint = CurrentFlight.Aircraft.GetDoorPoint(Enums.VehicleDoorType.PrimaryAccessDoor);
        for (int i = 0; i < 2; i++)
        {
            yield return Utils.RandomMediumWaitForSeconds;
            SpawnDummyAgent(doorManager.GetRandomCargoDoorPos(), aircraftDoorPoint, Enums.PersonType.Employee, Enums.EmployeeType.AmbulanceStaff, true);
        }

        // Only the staff speak here, because the patient is spawned after this loop.
        foreach (var agent in this.spawnedDummyAgents)
            agent.Speak(Enums.PersonActivity.Heal, true, true);

        yield return new WaitForSeconds(15f);

        SpawnDummyAgent(aircraftDoorPoint, null, Enums.PersonType.Passenger, Enums.EmployeeType.All, true);

        // Walks every agent in spawnedDummyAgents at this point, so the patient is sent to a cargo
        // door position along with the staff.
        for (int i = 0; i < spawnedDummyAgents.Count; i++)
        {
            yield return Utils.RandomMediumWaitForSeconds;
            Transform target = doorManager.GetRandomCargoDoorPos();
            spawnedDummyAgents[i].InvokeGoToPosition(target.position, target.eulerAngles, true);
            spawnedDummyAgents[i].Speak(Enums.PersonActivity.Heal, true, true);
        }

        yield return new WaitForSeconds(10f);

        RemoveSpawnedJobTaskAgents();

        if (this.CurrentFlight != null)
        {
            CurrentFlight.medicalAssistanceInProgress = false;
            CurrentFlight.medicalAssistanceCompleted = true;
            Singleton<IncidentController>.Instance.TryIncreaseIncidentCompletion(this.CurrentFlight?.Aircraft);
        }

        // Completion is deferred to the vehicle's world exit rather than happening here.
        this.ServiceVehicleModel.completeJobTaskThroughWorldExit = true;
    }
    #endregion
}
