/*
 * Runs a de-icing stand that holds one aircraft by reference ID, keeps a queue of aircraft IDs
 * waiting for it, and offers parking spaces to deicing trucks. When the weather system reports
 * that deicing is needed, CheckConnections creates one deicing job task per parking space, and it
 * completes them once deicing is no longer needed; closing the stand also completes them. Trucks
 * claim spaces through the vehicle-access methods. Repeated DeiceAircraft calls then raise the
 * held aircraft's glycol coverage until it is marked deiced, which stops the trucks and both fog
 * effects. An hourly callback drops queue entries for aircraft that are gone or no longer heading
 * to or at the stand, and building or removing the stand rebuilds runway connections through
 * TaxiwayController.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using TMPro;

public class DeicingPadController : PlaceableStructure, IVehicleAccessible, IFloor, IPosition, IJobTaskObject, IComparable<IJobTaskObject>, IVariation, IObserverHoursTime, IMultiSelectable, IGameWorldClickHandler, IConnectionObserver, ISpecialPlanned
{
    [Space, Header("De-icing Stand Data")]
    public string currentAircraftReferenceID = "";
    public bool acceptGA;
    public bool acceptCommercial = true;
    public bool acceptMediumOnLarge;
    /// <summary>
    /// IDs of aircraft waiting for this stand. AddAircraftToDeicingQueue skips IDs already present,
    /// and entries are removed by Unoccupy and by the hourly check.
    /// </summary>
    public List<string> aircraftDeicingQueue = new List<string>();
    /// <summary>
    /// Truck parking spaces. Awake writes each space's list position into its index, and job tasks,
    /// entry paths and truck notifications all address spaces by that index.
    /// </summary>
    public List<ParkingSpace> parkingSpaces;

    /// <summary>
    /// Cached lookups of the aircraft named by currentAircraftReferenceID. Unoccupy clears
    /// currentAircraft, while the AircraftToDeice getter drops aircraftToDeice once that aircraft
    /// is deiced.
    /// </summary>
    private AircraftController currentAircraft;
    private AircraftController aircraftToDeice;

    [HideInInspector] public Transform[] aircraftParkingPath;
    [HideInInspector] public Transform serviceVehicleEntryPosition;          // global position where vehicles should drive to
    public Transform serviceVehicleExitPosition;            // global position where vehicles should exit to
    private Transform serviceVehicleTurnPosition;

    private TaxiwayNodeAttacher taxiwayNode;
    private TaxiwayConnectionValidator taxiwayConnectionValidator;
    private RoadConnectionValidator roadConnectionValidator;

    private ParticleSystem maingWingsDeicingFog;
    private ParticleSystem tailWingDeicingFog;

    protected override bool HasMovingParts => false;

    public bool JobTaskObjectActive => isActivated;
    public bool GenerateJobTasksContinuously => false;
    public int NbrOfStationedEmployees { get; set; }
    public bool HasCreatedJobTasks { get; set; }
    public DateTime TimeToRegenerateJobTasks { get; set; }

    public int MaxNbrOfStationedEmployeesPossible => 0;

    /// <summary>
    /// Scales with missing condition, for example Condition 0.2 and ObjectCost 1000 give 0.8 × 50 =
    /// 40 before the RepairReduction modifier is applied.
    /// </summary>
    public float RepairCost => (1f - Condition) * (ObjectCost / 20f) * ProgressionManager.Instance.GetStaticModifier(Enums.SpecificProjectType.RepairReduction);
    public float RepairAt => 0.25f;

    public TearRenderer tearRenderer;
    /// <summary>
    /// Set in Awake and read by IsLegalPosition rather than asking again on each placement check.
    /// </summary>
    private bool weatherStationFound;
    /// <summary>
    /// Counts CheckConnections calls made while tasks are flagged as created, so the flag can be
    /// re-synced every fifth call.
    /// </summary>
    private int nbrOfTries;

    public AircraftController CurrentAircraft
    {
        get
        {
            // The lookup runs only while the cache is null, so once Unoccupy clears it the next
            // read fetches again from the current ID.
            if (currentAircraft == null)
                currentAircraft = AirTrafficController.Instance.GetAircraftByReferenceID(currentAircraftReferenceID);
            return currentAircraft;
        }
    }

    public AircraftController AircraftToDeice
    {
        get
        {
            if (aircraftToDeice == null)
                aircraftToDeice = AirTrafficController.Instance.GetAircraftByReferenceID(currentAircraftReferenceID);

            // Once the aircraft is marked deiced this returns null even though
            // currentAircraftReferenceID still names it, and the lookup repeats on every later
            // read.
            if (aircraftToDeice != null && aircraftToDeice.am.hasBeenDeiced)
                aircraftToDeice = null;
            return aircraftToDeice;
        }
    }

    public bool IsHandlingAircraft => CurrentAircraft != null;
    public int AircraftDeicingQueueLoad => aircraftDeicingQueue.Count;

    public bool AcceptGA
    {
        get => acceptGA;
        set
        {
            // Setting either acceptance flag through its property rebuilds every runway
            // connection. Writing the public field directly does not.
            acceptGA = value;
            TaxiwayController.Instance.UpdateAllRunwayConnections();
        }
    }

    public bool AcceptCommercial
    {
        get => acceptCommercial;
        set
        {
            acceptCommercial = value;
            TaxiwayController.Instance.UpdateAllRunwayConnections();
        }
    }

    public List<ParkingSpace> ParkingSpaces => parkingSpaces;
    public Enums.VehicleParkingObjectType ParkingObjectType => Enums.VehicleParkingObjectType.GeneircJobTaskObject;
    public bool NonJobTaskParkingAllowed => false;
    public Enums.VehicleClassType ParkeableVehicleClass => Enums.VehicleClassType.ServiceVehicles;
    public Enums.VehicleType RequestingVehicleType => Enums.VehicleType.DeicingTruck;
    public Enums.VehicleSubType RequestingVehicleSubType => Enums.VehicleSubType.Unspecified;

    public bool ExitPointOccupied { get; set; }
    public Transform ExitRestorePoint { get; set; }

    public int MaxCapacity => parkingSpaces.Count;

    public int CurrentParkedVehicles
    {
        get
        {
            var tempCount = 0;
            // Counts the spaces whose occupant ID is non-empty. NbrAvailableDeicingTrucks reuses
            // this count instead of looking up vehicles.
            for (var i = 0; i < parkingSpaces.Count; i++)
                if (!parkingSpaces[i].OccupyingVehicleReferenceID.Equals(""))
                    tempCount++;

            return tempCount;
        }
    }

    public int NbrAvailableDeicingTrucks => CurrentParkedVehicles;

    /// <summary>
    /// With 2 of 4 spaces occupied this gives 0.5. With no spaces it is 0f/0, which is NaN.
    /// </summary>
    public float CapacityRatio => (float)CurrentParkedVehicles / MaxCapacity;
    public int RemainingCapacity => MaxCapacity - CurrentParkedVehicles;

    public bool YieldForVehicleInMotion => true;
    public bool VehicleInMotion { get; set; }
    public bool StaffOnlyParking => true;
    public Nodes.TaxiwayNode TaxiwayNode => taxiwayNode.TaxiwayNode;
    public bool HasTaxiwayConnection => taxiwayConnectionValidator.IsConnected;
    public bool HasServiceRoadConnection => roadConnectionValidator.IsConnected;

    #region INITIALISE

    private void Awake()
    {
        base.Awake();

        // The child names looked up here must exist on the object, since every Find result is used
        // straight away in a chained call.
        taxiwayNode = transform.Find("TaxiwayNodeEntry").GetComponent<TaxiwayNodeAttacher>();
        taxiwayConnectionValidator = new TaxiwayConnectionValidator(Enums.StructureType.Taxiway, GetFloor, transform.Find("TaxiwayConnectors"));
        roadConnectionValidator = new RoadConnectionValidator(Enums.RoadType.ServiceRoad, GetFloor, transform.Find("RoadConnectors"));

        // Stores each space's list position so the space can report its own index.
        for (var i = 0; i < parkingSpaces.Count; i++)
            parkingSpaces[i].index = i;

        Transform locationPoints = transform.Find("LocationPoints");
        aircraftParkingPath = locationPoints.Find("AircraftParkingPath").GetTransformsFromParent();
        serviceVehicleEntryPosition = locationPoints.Find("ServiceVehicleEntryPosition");
        serviceVehicleExitPosition = locationPoints.Find("ServiceVehicleExitPosition");
        serviceVehicleTurnPosition = locationPoints.Find("ServiceVehicleTurnPosition");

        maingWingsDeicingFog = transform.Find("MainWingsDeicingFog").GetComponent<ParticleSystem>();
        tailWingDeicingFog = transform.Find("TailWingDeicingFog").GetComponent<ParticleSystem>();

        weatherStationFound = CompletionConditions.HasBuiltWeatherStation();
        // Registers for the hourly callback that prunes the deicing queue.
        TimeController.Instance.Subscribe((IObserverHoursTime)this);
    }

    private void Start()
    {
        base.Start();

        // Refreshes the connection validators built in Awake once the object starts.
        CheckConnections();
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        if (!spawnFromSerializable) //Fallback for old save files
        {
            acceptCommercial = true;
            // By default, GA traffic is accepted only on a Small pad.
            acceptGA = objectSize == Enums.ThreeStepScale.Small;
        }

        base.ChangeToPlaced(setFolder);

        // Ties both connection validators to the show/hide cycle.
        SubscribeToShowHide(taxiwayConnectionValidator.SubscribeToObserver());
        SubscribeToShowHide(roadConnectionValidator.SubscribeToObserver());

        // Loaded stands skip the check here because Start still runs it.
        if (!spawnFromSerializable)
            CheckConnections();

        SetTearSprite();
        SetSpriteDamageLevel();

        // Limits the aircraft sizes the entry taxiway node admits: a Small pad blocks Medium and
        // Large, a Medium pad blocks Large, and a Large pad changes nothing.
        switch (objectSize)
        {
            case Enums.ThreeStepScale.Small:
                TaxiwayNode.SetAllowedSize(Enums.ThreeStepScale.Medium, false);
                TaxiwayNode.SetAllowedSize(Enums.ThreeStepScale.Large, false);
                break;
            case Enums.ThreeStepScale.Medium:
                TaxiwayNode.SetAllowedSize(Enums.ThreeStepScale.Large, false);
                break;
            case Enums.ThreeStepScale.Large:
                break;
        }

        // Only loaded stands that are already built switch their taxiway nodes on here. Newly
        // placed stands do it in ChangeToBuilt.
        if (isBuilt && spawnFromSerializable)
            ToggleAllTaxiways(true);

        ConnectionManager.Instance.SubscribeStand(this);
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        // Runway connections are rebuilt and the taxiway nodes enabled before the base class
        // finishes the build.
        TaxiwayController.Instance.UpdateAllRunwayConnections();
        ToggleAllTaxiways(true);

        base.ChangeToBuilt(activateOnBuild);
    }

    public override void ChangeFromPlanned()
    {
        // Without a small or large weather station the stand stays planned, the same condition
        // IsPlannedLegal uses.
        if (!AirportController.Instance.hasSmallWeatherStation && !AirportController.Instance.hasLargeWeatherStation)
            return;

        base.ChangeFromPlanned();
    }

    public override bool CanDemolish()
    {
        // A stand holding an aircraft cannot be demolished, and only a console message is printed.
        if (IsHandlingAircraft)
        {
            print("WARNING: Dialog panel missing, can't demolish de-icing stand when handling aircraft.");
            return false;
        }

        return base.CanDemolish();
    }

    public override void Remove()
    {
        // Zone areas are updated and the connection subscription is dropped before the base
        // removal. Runway connections are recomputed after it, so the removed stand no longer
        // counts.
        boundary.UpdateZoneAreas(Floor);
        ConnectionManager.Instance.Unsubscribe(this);
        base.Remove();
        TaxiwayController.Instance.UpdateAllRunwayConnections();
    }

    public override Variation[] GetVariations()
    {
        var Possiblevariations = new List<Variation>{
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, DataPlaceholderMaterials.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("generic.key.small")),
            new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0, DataPlaceholderMaterials.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("generic.key.medium")),
            new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Medium, 0, DataPlaceholderMaterials.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("generic.key.large"))
        };

        // Walks backwards so that RemoveAt does not shift entries not yet checked.
        for (var i = Possiblevariations.Count - 1; i >= 0; i--)
            if (!ProgressionManager.Instance.IsStructureUnlocked(structureType, Possiblevariations[i]))
                Possiblevariations.RemoveAt(i);

        return Possiblevariations.ToArray();
    }

    #endregion

    #region JOB TASK

    public void CreateJobTasks(bool forceCreation)
    {
        // Without forceCreation, a repeated call does nothing while HasCreatedJobTasks is set.
        if (!HasCreatedJobTasks || forceCreation)
        {
            HasCreatedJobTasks = true;
            // Creates one generic DeiceAircraft task per parking space, starting now with a
            // twelve-hour span. Each task is placed at its space's position and rotation and
            // carries the space index i.
            for (var i = 0; i < parkingSpaces.Count; i++)
                JobTaskController.Instance.CreateGenericJobTask(
                    TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(),
                    new System.TimeSpan(12, 0, 0),
                    Enums.VehicleType.DeicingTruck,
                    Enums.VehicleJobTaskType.DeiceAircraft,
                    new string[] { ReferenceID },
                    parkingSpaces[i].transform.position,
                    parkingSpaces[i].transform.eulerAngles,
                    true,
                    false,
                    Enums.TrailerType.Unspecified,
                    0,
                    i,
                    null);
        }
    }

    public bool ActivateDeactivateJobTaskObject(IJobTaskAgent agent, bool status)
    {
        // Deactivation completes tasks only if the stand was operated, while activation just sets
        // isOperated. The method returns true in every case.
        if (!status)
        {
            if (isOperated)
            {
                HasCreatedJobTasks = false;
                JobTaskController.Instance.CompleteJobTaskByJobTaskObject(ReferenceID);
            }
        }

        isOperated = status;
        return true;
    }

    public bool HasJobTaskAgentTypeAssigned(Enums.JobTaskType agentJobTaskType, Enums.EmployeeType employeeType, Enums.VehicleType vehicleType) => false;

    #endregion

    #region OBJECT FUNCTIONALITY

    public override void UpdateObjectFunctionality()
    {
        // A condition of approximately 0 breaks the pad. Any positive condition clears the broken
        // state unless a repair is in progress, in which case isBroken keeps its value.
        if (Mathf.Approximately(Condition, 0f))
        {
            isBroken = true;
        }
        else if (Condition > 0f && !isBeingRepaired)
        {
            isBroken = false;
        }

        // The broken notice also shows for a working pad below 0.05, for example Condition 0.03
        // with isBroken false. Otherwise the notice is removed.
        if (isBroken || Condition < 0.05f)
        {
            NotificationController.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectBroken, FloorPosition, true, ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("RunwayModel.cs.key.5", ObjectName), this);
            return;
        }

        NotificationController.Instance.RemoveNotification(Enums.NotificationType.ObjectBroken, ReferenceBytes);
    }

    public void RepairDeicingPad()
    {
        // Payment comes first, then condition resets to 1 and the visuals and broken state are
        // refreshed.
        EconomyController.Instance.PayRepairCostForObject<DeicingPadController>(RepairCost, this);
        Condition = 1f;
        SetSpriteDamageLevel();
        UpdateObjectFunctionality();
    }

    public override void UseObject(float multiplier, bool affectCondition, bool affectCleanliness)
    {
        base.UseObject(multiplier, affectCondition, affectCleanliness);

        // Repairs automatically once condition drops below RepairAt (0.25), and only when
        // AirportController.HasCOO is true.
        if (Condition < RepairAt && AirportController.Instance.HasCOO())
            RepairDeicingPad();

        SetSpriteDamageLevel();
    }

    #endregion

    #region VISUALS 

    private void SetTearSprite()
    {
        tearRenderer.SetTexture(objectSize, Enums.FoundationType.Concrete);
    }

    private void SetSpriteDamageLevel()
    {
        tearRenderer.SetTear(Condition);
    }

    #endregion

    #region VEHICLE

    public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a
        // destroyed pad returns the zero vector without touching its transforms.
        if (this == null)
            return new Vector3();

        switch (travelDirection)
        {
            case Enums.TravelDirection.Arrival:     //Entry
                return serviceVehicleEntryPosition.position;
            case Enums.TravelDirection.Departure:   //Exit
                return serviceVehicleExitPosition.position;
        }

        // Any other travel direction falls back to the entry point.
        return serviceVehicleEntryPosition.position;
    }

    public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 vehicleRequestPosition, bool getPathToWaitArea)
    {
        // Space index 2 is reached via the turn position. Every other index drives straight from
        // the entry to its space.
        if (parkingSpaceIndex == 2)
            return new VehicleNonNodePath(new List<Transform>() { serviceVehicleEntryPosition, serviceVehicleTurnPosition, GetParkingSpaceByIndex(parkingSpaceIndex).transform }, -1);
        else
            return new VehicleNonNodePath(new List<Transform>() { serviceVehicleEntryPosition, GetParkingSpaceByIndex(parkingSpaceIndex).transform }, -1);

    }

    public UnityEngine.Transform GetWaitAreaPosition(Enums.VehicleType vehicleType, int assignedParkingSpaceIndex = 0)
    {
        // Trucks always wait at the entry position, whatever their type or assigned space.
        return serviceVehicleEntryPosition;
    }

    public int OccupyAvailableParkingSpaceIndex(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {

        // Takes the first space that IsOccupied (with 5f) reports free and marks it with the
        // vehicle's ID. Returns that index, or -1 when every space is taken.
        for (var i = 0; i < parkingSpaces.Count; i++)
        {
            if (!parkingSpaces[i].IsOccupied(vehicleReferenceID, vehicleType, overrideSelfCheck, 5f))
            {
                parkingSpaces[i].Occupy(vehicleReferenceID);
                return i;
            }
        }

        return -1;
    }

    public ParkingSpace OccupyAvailableParkingSpace(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        var tempIndex = OccupyAvailableParkingSpaceIndex(vehicleReferenceID, vehicleType, overrideSelfCheck);

        // Returns null when no space was free.
        if (tempIndex > -1)
            return GetParkingSpaceByIndex(tempIndex);

        return null;
    }

    public ParkingSpace GetParkingSpaceByIndex(int parkingSpaceIndex)
    {
        // Out-of-range indices, including -1, give null, so ParkVehicle and UnparkVehicle ignore
        // them.
        if (parkingSpaceIndex > -1 && parkingSpaceIndex < parkingSpaces.Count)
            return parkingSpaces[parkingSpaceIndex];

        return null;
    }

    public bool IsOccupiedByVehicle(ServiceVehicleController vehicle, bool overrideSelfCheck) => false;

    public void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex)
    {

    }

    public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        ParkingSpace tempParkingSpace = GetParkingSpaceByIndex(parkingSpaceIndex);

        if (tempParkingSpace != null)
            tempParkingSpace.Occupy(vehicleReferenceID);
    }

    public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        ParkingSpace tempParkingSpace = GetParkingSpaceByIndex(parkingSpaceIndex);

        if (tempParkingSpace != null)
            tempParkingSpace.Unoccupy();
    }

    public VehicleNonNodePath GetExitPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 vehicleRequestPosition)
    {
        // Builds a single-point path to the exit position. Converting the Vector3 to a Vector2
        // drops its z.
        return new VehicleNonNodePath(new List<Vector2>() { GetEntryExitPoint(vehicleType, Enums.TravelDirection.Departure, parkingSpaceIndex) }, -1);
    }

    /// <summary>
    /// Re-checks each space with VerifyOccupation(5f) rather than freeing it outright.
    /// ValidateParkedVehicles does the same.
    /// </summary>
    public void UnparkAllVehicles()
    {
        for (var i = 0; i < parkingSpaces.Count; i++)
            parkingSpaces[i].VerifyOccupation(5f);
    }

    #endregion

    #region IVENDING OCCUPATION

    public void Occupy(string referenceID)
    {
        // Overwrites any aircraft already held without checking it.
        currentAircraftReferenceID = referenceID;
    }

    public bool IsOccupied(string referenceID)
    {
        // The stand is free when nothing is held, and it never reports itself occupied to the
        // aircraft that holds it.
        if (currentAircraftReferenceID.Equals("") || currentAircraftReferenceID.Equals(referenceID))
            return false;

        var tempAircraft = AirTrafficController.Instance.GetAircraftByReferenceID(currentAircraftReferenceID);
        if (tempAircraft != null)
        {
            // A held aircraft more than 20 units away in 2D releases the stand. One at 25 units
            // frees it and returns false, while one at 15 keeps it occupied.
            if (Utils.GetDistance2D(tempAircraft.Position, Position) > 20f)
            {
                Unoccupy(currentAircraftReferenceID, true);
                return false;
            }

            return true;
        }

        // An ID that no longer resolves to an aircraft also releases the stand.
        Unoccupy(currentAircraftReferenceID, true);
        return false;
    }

    public void Unoccupy(string referenceID, bool forceIUnoccupy = false)
    {
        // Only the held aircraft's ID clears the stand and stops both fog effects. The given ID is
        // removed from the queue in either case.
        if (currentAircraftReferenceID.Equals(referenceID))
        {
            currentAircraftReferenceID = "";
            currentAircraft = null;

            ActivateDeactivateDeicingFog(false, true);
            ActivateDeactivateDeicingFog(false, false);
        }

        RemoveAircarftFromDeicingQueue(referenceID);
    }

    public void ValidateParkedVehicles()
    {
        for (var i = 0; i < parkingSpaces.Count; i++)
            parkingSpaces[i].VerifyOccupation(5f);
    }

    #endregion

    #region OPEN CLOSE

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        // Outside planning mode, placement is refused with a hint unless a weather station had
        // been built when this pad's Awake ran.
        if (!weatherStationFound && !BuildingController.Instance.PlanningMode)
        {
            helperText = LocalizationManager.GetLocalizedValue("ProgressionManager.cs.key.40");
            return false;
        }

        return base.IsLegalPosition(positionArray, ref helperText);
    }

    public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        OpenClosePad(status, invokedFromBuild, allowDialog);
    }

    private void OpenClosePad(bool status, bool invokedFromBuild, bool allowDialog)
    {
        // Observers are notified on every call, even when the status does not change.
        isActivated = status;
        if (status)
        {
            NotifyObserversOnActivate();
        }
        else
        {
            NotifyObserversOnDeactivate();
        }

        // The deactivated notice is shown or removed only for built stands.
        if (isBuilt)
        {
            if (status)
                NotificationController.Instance.RemoveNotification(Enums.NotificationType.ObjectDeactivated, ReferenceBytes);
            else
                NotificationController.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectDeactivated, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("PlaceableObject.cs.key.1"), this);
        }

        // Audio is skipped when the toggle comes from the build step.
        if (!invokedFromBuild)
            InvokePlayPowerOnOffAudio(status);

        // Closing completes the pad's job tasks, while opening leaves task creation to
        // CheckConnections.
        if (!status)
            EnableDisableDeicingPad(false);
    }


    public void EnableDisableDeicingPad(bool status)
    {
        if (status)
        {
            // Forces new tasks even if HasCreatedJobTasks is already set.
            CreateJobTasks(true);
        }
        else
        {
            HasCreatedJobTasks = false;
            JobTaskController.Instance.CompleteJobTaskByJobTaskObject(ReferenceID);
        }
    }

    private void ToggleAllTaxiways(bool value)
    {
        // Sets activated on the entry node and on the node of every child under TaxiwayNodes.
        Transform taxiwayNodes = transform.Find("TaxiwayNodes");
        for (var i = 0; i < taxiwayNodes.childCount; i++)
            taxiwayNodes.GetChild(i).GetComponent<TaxiwayNodeAttacher>().TaxiwayNode.activated = value;

        TaxiwayNode.activated = value;
    }

    public void CheckConnections()
    {
        // The validators refresh on every call, before the early return below.
        taxiwayConnectionValidator.CheckIfConnected(shouldBeVisible);
        roadConnectionValidator.CheckIfConnected(shouldBeVisible);

        // Job task handling needs a placed, available stand and an active weather system.
        if (!isPlaced || !IsAvailable() || !WeatherController.Instance.IsSystemActive)
            return;

        if (WeatherController.Instance.AircraftDeicingRequired())
        {
            if (!HasCreatedJobTasks)
            {
                // Creates tasks only when the job task controller has no DeiceAircraft task for
                // this stand, so existing ones are not duplicated.
                if (!JobTaskController.Instance.DoesJobTasksByJobTaskObjectAndJobTaskTypeExist(ReferenceID, Enums.VehicleJobTaskType.DeiceAircraft))
                    EnableDisableDeicingPad(true);
            }
            else
            {
                // While tasks are flagged as created, every fifth call re-syncs the flag with the
                // controller. Calls 1 to 4 only count; the fifth resets the counter and reads
                // whether tasks still exist, so a lost task set is recreated on a later call.
                nbrOfTries++;
                if (nbrOfTries >= 5)
                {
                    nbrOfTries = 0;
                    HasCreatedJobTasks = JobTaskController.Instance.DoesJobTasksByJobTaskObjectAndJobTaskTypeExist(ReferenceID, Enums.VehicleJobTaskType.DeiceAircraft);
                }
            }
        }
        else
        {
            // Once deicing is no longer needed, any created tasks are completed.
            if (HasCreatedJobTasks)
                EnableDisableDeicingPad(false);
        }
    }

    #endregion

    #region INTERNAL LOGIC

    public void AddAircraftToDeicingQueue(string referenceID)
    {
        Utils.AddIfNotContains(aircraftDeicingQueue, referenceID);
    }

    public void RemoveAircarftFromDeicingQueue(string referenceID)
    {
        aircraftDeicingQueue.Remove(referenceID);
    }

    private void VerifyAircraftDeicingQueue()
    {
        // IDs are collected first and removed afterwards so the queue is not changed while it is
        // being looped over.
        List<string> tempStrings = new List<string>();
        for (var i = 0; i < aircraftDeicingQueue.Count; i++)
        {
            var tempAircraft = AirTrafficController.Instance.GetAircraftByReferenceID(aircraftDeicingQueue[i]);
            if (tempAircraft != null)
            {
                // Aircraft that are pushing back, taxiing to, approaching or at the stand stay
                // queued. Any other action, or an ID with no aircraft, is dropped.
                switch (tempAircraft.am.AircraftAction)
                {
                    case Enums.AircraftAction.PushBack:
                    case Enums.AircraftAction.TaxiingToDeicingStand:
                    case Enums.AircraftAction.ApproachingDeicingStand:
                    case Enums.AircraftAction.Deicing:
                        break;
                    default:
                        tempStrings.Add(aircraftDeicingQueue[i]);
                        break;
                }
            }
            else
                tempStrings.Add(aircraftDeicingQueue[i]);
        }

        for (var i = 0; i < tempStrings.Count; i++)
            RemoveAircarftFromDeicingQueue(tempStrings[i]);

        tempStrings.Clear();
    }

    public void NotifyDeicingTrucksOfAircraftDeicingDeploymentStatus(bool status, Enums.ThreeStepScale aircraftSize)
    {
        // Sets the trucks per aircraft size: Small 1, Medium 2, anything else 4.
        int truckAmount;
        switch (aircraftSize)
        {
            case Enums.ThreeStepScale.Small:
                truckAmount = 1;
                break;
            case Enums.ThreeStepScale.Medium:
                truckAmount = 2;
                break;
            default:
                truckAmount = 4;
                break;
        }

        // The loop bound comes from Utils.ClampMax with the parking space count, and spaces are
        // addressed from index 0 upward.
        var loopAmount = Utils.ClampMax(truckAmount, parkingSpaces.Count);
        for (var i = 0; i < loopAmount; i++)
        {
            // A space whose occupant does not resolve to a DeicingTruckController is freed
            // instead.
            var tempDeicingTruck = TrafficController.Instance.GetVehicleByReferenceID<DeicingTruckController>(parkingSpaces[i].occupyingVehicleReferenceID);
            if (tempDeicingTruck != null)
            {
                tempDeicingTruck.attemptDeiceAircaft = status;
            }
            else
                parkingSpaces[i].Unoccupy();
        }

        // Stopping deployment also stops both fog effects.
        if (!status)
        {
            ActivateDeactivateDeicingFog(false, true);
            ActivateDeactivateDeicingFog(false, false);
        }
    }

    public Transform GetAircraftDeicingPosition(int parkingSpaceIndex)
    {
        if (!IsHandlingAircraft)
            return null;

        // The parking space index selects the aircraft's special point with the same index.
        return CurrentAircraft.GetSpecialPoint(parkingSpaceIndex);
    }

    public void DeiceAircraft()
    {
        if (!IsHandlingAircraft)
            return;

        var tempSize = CurrentAircraft.am.weightClass;
        // Coverage added per call by weight class is Small 0.5, Medium 0.25 and anything else
        // 0.125. From zero, a Small aircraft needs 2 calls, a Medium 4 and a Large 8.
        float addedDeiceValue = tempSize switch
        {
            Enums.ThreeStepScale.Small => 0.5f,
            Enums.ThreeStepScale.Medium => 0.25f,
            _ => 0.125f,
        };

        CurrentAircraft.am.GlycolCoveragePercentage += addedDeiceValue;
        // Ice build-up drops by the same amount and is not clamped here.
        CurrentAircraft.am.IceBuildupPercentage -= addedDeiceValue;

        // At 1 or above, coverage is capped at 1, the aircraft is marked deiced, the trucks and
        // fog are stopped, and one AircraftDeiced statistic is counted.
        if (CurrentAircraft.am.GlycolCoveragePercentage.IsApproximate(1f) || CurrentAircraft.am.GlycolCoveragePercentage > 1f)
        {
            CurrentAircraft.am.GlycolCoveragePercentage = 1f;
            CurrentAircraft.am.hasBeenDeiced = true;
            NotifyDeicingTrucksOfAircraftDeicingDeploymentStatus(false, tempSize);

            //Report statistics
            StatisticsRepository.Instance.ReportStatistic(Enums.StatisticType.AircraftDeiced);
        }
    }

    public void ActivateDeactivateDeicingFog(bool status, bool isMainWings)
    {
        // Fog can start only while an aircraft is held, but stopping always works.
        if (status && !IsHandlingAircraft)
            return;

        if (isMainWings)
        {
            if (status)
            {
                // Main wing fog moves to the aircraft's middle boundary point and keeps its own z,
                // so the depth set by ShowHide stays.
                Vector3 tempPosition = CurrentAircraft.GetAircraftBoundaryPoint(Enums.DirectionNonCompass.Middle).position;
                maingWingsDeicingFog.transform.position = new Vector3(tempPosition.x, tempPosition.y, maingWingsDeicingFog.transform.position.z);
                maingWingsDeicingFog.Play();
            }
            else
                maingWingsDeicingFog.Stop();
        }
        else
        {
            if (status)
            {
                // Tail fog moves to the point GetPositionBehind(false, 3f) gives from the
                // aircraft's back boundary point.
                Vector3 tempPosition = CurrentAircraft.GetAircraftBoundaryPoint(Enums.DirectionNonCompass.Back).GetPositionBehind(false, 3f);
                tailWingDeicingFog.transform.position = new Vector3(tempPosition.x, tempPosition.y, tailWingDeicingFog.transform.position.z);
                tailWingDeicingFog.Play();
            }
            else
                tailWingDeicingFog.Stop();
        }
    }

    #endregion

    #region AUDIO

    public void InvokeJobtaskAudio()
    {

    }

    #endregion

    #region INTERFACE CALLBACKS

    public void NotifyHourHasPassed()
    {
        // Prunes the deicing queue once per in-game hour.
        VerifyAircraftDeicingQueue();
    }

    #endregion

    #region ISORTABLE

    public int CompareTo(IJobTaskObject other)
    {
        // Returns 0 only for an object with the same ReferenceID and 1 for any other.
        return !other.ReferenceID.Equals(ReferenceID) ? 1 : 0;
    }

    #endregion

    public override void ShowHide(int floor)
    {
        Vector3 tempMainWingsDeicingFog = maingWingsDeicingFog.transform.position;
        Vector3 tempTailWingDeicingFog = tailWingDeicingFog.transform.position;

        // Negative floors move both fogs to z 10 and call ToggleSimulationSpace(false). Other
        // floors move them to z -1 and call it with true.
        if (floor < 0)
        {
            // Only the main wing fog's z is checked, so both fogs are moved together, and only
            // when that z differs from the target.
            if (!tempMainWingsDeicingFog.z.IsApproximate(10f))
            {
                maingWingsDeicingFog.transform.position = new Vector3(tempMainWingsDeicingFog.x, tempMainWingsDeicingFog.y, 10);
                tailWingDeicingFog.transform.position = new Vector3(tempTailWingDeicingFog.x, tempTailWingDeicingFog.y, 10);
                maingWingsDeicingFog.ToggleSimulationSpace(false);
                tailWingDeicingFog.ToggleSimulationSpace(false);
            }
        }
        else
        {
            if (!tempMainWingsDeicingFog.z.IsApproximate(-1f))
            {
                maingWingsDeicingFog.transform.position = new Vector3(tempMainWingsDeicingFog.x, tempMainWingsDeicingFog.y, -1);
                tailWingDeicingFog.transform.position = new Vector3(tempTailWingDeicingFog.x, tempTailWingDeicingFog.y, -1);
                maingWingsDeicingFog.ToggleSimulationSpace(true);
                tailWingDeicingFog.ToggleSimulationSpace(true);
            }
        }

        base.ShowHide(floor);
    }

    public bool IsMultiCompatible(IMultiSelectable other)
    {
        // Only other pads of the same size can be multi-selected with this one.
        if (other is DeicingPadController depc && depc.objectSize == objectSize)
            return true;

        return false;
    }

    public void HighlightSelected(bool status)
    {
        overlay.TogglePlacementOverlay(status);
    }

    public bool IsPlannedLegal(ref string helperText)
    {
        return AirportController.Instance.hasSmallWeatherStation || AirportController.Instance.hasLargeWeatherStation;
    }

    #region SERIALIZATION

    public void SetObjectFromSerializer(DeicingStandModelSerializable dsms)
    {
        // Job task data is applied before the base loader runs.
        SetJobTaskDataFromSerializer(dsms);

        base.SetObjectFromSerializer(dsms);

        currentAircraftReferenceID = dsms.currentAircraftReferenceID;
        aircraftDeicingQueue = dsms.aircraftDeicingQueue;
        acceptGA = dsms.acceptGA;
        // Only a Small pad keeps its saved commercial flag. Larger pads always accept commercial
        // traffic.
        acceptCommercial = dsms.objectSize == Enums.ThreeStepScale.Small ? dsms.acceptCommercial : true;
        acceptMediumOnLarge = dsms.acceptMediumOnLarge;
        // Occupier IDs are applied to spaces by position, so the saved list must not be longer
        // than parkingSpaces.
        for (var i = 0; i < dsms.parkingSpaceOccupierReferenceIDs.Count; i++)
            parkingSpaces[i].Occupy(dsms.parkingSpaceOccupierReferenceIDs[i]);
        SetSpriteDamageLevel();
    }

    public void SetJobTaskDataFromSerializer(IJobTaskItemSerializer dsms)
    {
        HasCreatedJobTasks = dsms.HasCreatedJobTasks;
        TimeToRegenerateJobTasks = Utils.GetDateTimeFromString(dsms.TimeToRegenerateJobTasksString);
        NbrOfStationedEmployees = dsms.NbrOfStationedEmployees;

        // Fallback chain: a missing regeneration time is taken from the controller's completion
        // time while the object is active, then from the current time.
        if (TimeToRegenerateJobTasks == default && ((IJobTaskObject)this).JobTaskObjectActive)
            TimeToRegenerateJobTasks = JobTaskController.Instance.AttemptGetJobTaskCompletionTimeByObjectReferenceID(ReferenceID);

        if (TimeToRegenerateJobTasks == default)
            TimeToRegenerateJobTasks = TimeController.Instance.GetCurrentContinuousTime();

        // At least one stationed employee is kept.
        if (NbrOfStationedEmployees <= 0)
            NbrOfStationedEmployees = 1;
    }

    #endregion
}
