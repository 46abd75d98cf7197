/*
 * Runs an airport police car linked to a large airport police station. Launch colours the combined
 * sprite, maps it onto the shared service texture, and starts the dispatcher with no analyzer
 * delegate. PerformWork branches on the job type. A security emergency spawns officers at the
 * aircraft door, then a passenger, walks them away and marks the flight's security assistance
 * done. A patrol drives through the job's positions, using parkingSpaceIndex as its cursor.
 */
using System;
using System.Collections;
using UnityEngine;

public class AirportPoliceCarController : ServiceVehicleController, ICombineMaterialSprite
{
    #region Attributes:

    private AirportPoliceCarModel AirportPoliceCarModel
    {   get { return GetModel<AirportPoliceCarModel>(); }
    }

    /// <summary>
    /// Builds a new array on every access.
    /// </summary>
    public override Tuple<Enums.StructureType, Enums.ThreeStepScale>[] ConnectableStructureTypes{
        get{
            return new [] {new Tuple<Enums.StructureType, Enums.ThreeStepScale>(Enums.StructureType.AirportPoliceStation, Enums.ThreeStepScale.Large)};
        }
    }
    
    /// <summary>
    /// Selects this car's region of serviceTexture2; Launch and SetMaterial both pass it, so a
    /// rebuilt material keeps the same region.
    /// </summary>
    protected override MaterialOffsetData MaterialOffsetData
    {   get{ return new MaterialOffsetData {offset = new Vector2(0.0066f, 0.1587f), boundary = new Vector4(0f, 1, 0.18f, 0.33f)};
        }
    }
    
    // ------------- SPRITES: -------------
    public CombinedVehicleSprite CombinedVehicleSprite
    {   get; set; }

    #endregion

    #region Overridden Functions:

    public override void Initialize()
    {
        // set the model if it hasn't been set at constract (in case of testing etcss)
        if (vehicleModel == null){ vehicleModel = new AirportPoliceCarModel(); }
        AirportPoliceCarModel.Initialize();

        base.Initialize();

        // set combined vehicle for the reuseable texture
        CombinedVehicleSprite = new CombinedVehicleSprite(spriteTransform.Find("MainSprite"));
    }

    public override void Launch()
    {
        base.Launch();
        
        // set sprite and model specific stuff (texture)
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture2, isInside); // parse texture near chassie, offset (and boundary - not required yet respectivly)
        
        // start lifeCycle of car model
        StartCoroutine(ActivityDispatcher(null));
    }

    protected override void SetColor()
    {
        // The combined sprite is recoloured before the base colour logic runs.
        CombinedVehicleSprite.SetColor(vehicleModel.vehicleColor);
        base.SetColor();
    }

    protected override void SetMaterial(Material material)
    {
        // Reapplies the combined sprite so a material swap keeps the service texture region.
        CombinedVehicleSprite.SetComibinedSprite(MaterialOffsetData, SingletonNonDestroy<DataPlaceholderVehicles>.Instance.serviceTexture2, isInside);
        
        base.SetMaterial(material);
    }

    public override IEnumerator PerformWork()
    {
        if(CantProceedWithActionJobTask("SC13")) { yield break; }

        if(currentJobTask.vehicleJobTaskType == Enums.VehicleJobTaskType.HandleSecurityEmergency)
        {
            // WAITING FOR ONE FLIGHT TO COMMENCE SECURITY ASSISTANCE  ------------

            if(CantProceedWithAction(SetCurrentJobTaskObject, 40, "SC12")) { yield break; }

            if(CantProceedWithActionFlight("SC14", false, false)) { yield break; }
            ParkSelf();
            
            // SECURITY
            // STEP 0:              two police spawns

            Transform aircraftDoorPoint = CurrentFlight.Aircraft.GetDoorPoint(Enums.VehicleDoorType.PrimaryAccessDoor);

            // Spawns two officers, each after a random medium wait, walking from a random front
            // door of the car to the aircraft's primary access door.
            for(int i=0;i<2;i++)
            {
                yield return Utils.RandomMediumWaitForSeconds;
                SpawnDummyAgent(doorManager.GetRandomFrontDoorPos(), aircraftDoorPoint, Enums.PersonType.Employee, Enums.EmployeeType.AirportPolice, true);
            }

            // step 1:              play 'secure area' animation
            for(int i = 0; i < spawnedDummyAgents.Count; i++)
            {
                // Every agent in spawnedDummyAgents plays the secure animation.
                spawnedDummyAgents[i].Speak(Enums.PersonActivity.Secure, true, true);
            }

            // WAIT FOR SOME SECONDS
            yield return new WaitForSeconds(10f);

            // STEP 2:               spawn a passenger at the aircraft door
            SpawnDummyAgent(aircraftDoorPoint, null, Enums.PersonType.Passenger, Enums.EmployeeType.All, true);

            // STEP 3:               walk away
            for(int i = 0; i < spawnedDummyAgents.Count ; i++)
            {
                // Each agent walks to a random vehicle door point after its own random wait, still
                // playing the secure animation.
                yield return Utils.RandomMediumWaitForSeconds;
                Transform destination = doorManager.GetRandomVehicleDoorPoint();
                spawnedDummyAgents[i].InvokeGoToPosition(destination.position, destination.eulerAngles, true);
                spawnedDummyAgents[i].Speak(Enums.PersonActivity.Secure, true, true);
            }

            yield return new WaitForSeconds(10f);
            // Agents are removed after a further ten seconds, and the flight flags are only
            // updated if the flight still exists.
            RemoveSpawnedJobTaskAgents();
            if (CurrentFlight != null)
            {
                CurrentFlight.securityAssistanceInProgress = false;
                CurrentFlight.securityAssistanceCompleted = true;
                Singleton<IncidentController>.Instance.TryIncreaseIncidentCompletion(CurrentFlight?.Aircraft);
            }
            // Set even when the flight is gone, so the job completes once the car exits the world.
            this.ServiceVehicleModel.completeJobTaskThroughWorldExit = true;
        }
        else if(currentJobTask.vehicleJobTaskType == Enums.VehicleJobTaskType.ConductSecurityPatrol)
        {
            // Clamping to 0 makes a negative index start at the first position, while a larger
            // stored index resumes from that position.
            int locationCount = currentJobTask.jobTaskLocationData.jobTaskPositions.Length;
            vehicleModel.parkingSpaceIndex = Utils.ClampMin(vehicleModel.parkingSpaceIndex, 0);
            
            bool emergencyStateEnabled = false;
            SetEmergencyState(emergencyStateEnabled, false);
            
            while(vehicleModel.parkingSpaceIndex < locationCount)
            {
                // Each stop has a 10% chance to toggle the emergency state; the warning lights are
                // always set to the opposite of that state.
                if(Utils.ChanceOccured(0.1f))
                {
                    emergencyStateEnabled = !emergencyStateEnabled;
                    SetEmergencyState(emergencyStateEnabled, true);
                    lightManager.EnableDisableWarningLights(!emergencyStateEnabled);
                }

                if(CantProceedWithActionJobTask("APCR1")) { yield break; }

                Vector3 parkingLocation = currentJobTask.jobTaskLocationData.jobTaskPositions[vehicleModel.parkingSpaceIndex];
                // The position's z, cast to int, is passed as an argument to GoToPosition along
                // with the position itself.
                yield return StartCoroutine(GoToPosition(true, parkingLocation, true, (int)parkingLocation.z, 0.25f, true, false));

                // A failed path cancels the job and puts the index of the unreachable position in
                // the message.
                if(CantProceedWithActionFailedPath()) {  cancellationAction(true, "path issue " + vehicleModel.parkingSpaceIndex); yield break; }

                // A 10% chance adds a pause of 0.5 to 2.5 seconds before moving on.
                if(Utils.ChanceOccured(0.1f))
                {
                    yield return new WaitForSeconds(Utils.RandomRangeF(0.5f, 2.5f));
                }
                vehicleModel.parkingSpaceIndex++;
            }
            
            // After the last position, the emergency state and the warning lights are both
            // switched off.
            SetEmergencyState(false, false);
            lightManager.EnableDisableWarningLights(false);
        }
    }
    #endregion
}
