/*
 * Runs a cargo bay that service vehicles visit, one loading vehicle and one unloading vehicle at a
 * time, while ramp agents move cargo between the bay and those vehicles. Placement sets up the
 * conveyor nodes, subscribes to connection changes and starts a once-a-second coroutine that marks
 * a flight's bay loading or unloading complete. Vehicles first claim a slot through Occupy, then
 * ParkVehicle records the vehicle, the flight and an in-progress flag for its travel direction,
 * and UnparkVehicle, UnparkAllVehicles or ValidateParkedVehicles clear them again. The transfer
 * methods read that shared state lazily and resolve the vehicle controllers by reference ID when
 * they are null. Activation depends on stands and desks or baggage claim areas naming this bay,
 * and a points system limits how many stands may connect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The job task, parking, road, area and connection interfaces let job, traffic and building
/// systems treat the bay through one object; most parking members return fixed values because only
/// service trucks on staff job tasks use it.
/// </summary>
public class CargoBayController : PlaceableItem, IJobTaskObject, IVehicleAccessible, IFloor, IPosition, IRoadConnectableObject, System.IComparable<IJobTaskObject>, IAreaObject, IConnectionObserver { 

    //parking spaces 
    public List<ParkingSpace> parkingSpaces;
    /// <summary>
    /// The list is filled from the inspector, and Awake writes each entry's index so a space knows
    /// its own position in this list.
    /// </summary>
    public List<ParkingSpace> ParkingSpaces { get { return parkingSpaces; } }
    /// <summary>
    /// Capacity is just the number of configured spaces, so with an empty list it is 0 and
    /// CapacityRatio becomes 0f/0f, which is NaN.
    /// </summary>
    public int MaxCapacity { get { return this.parkingSpaces.Count; } }
    public int CurrentParkedVehicles
    {
        get
        {
            // A space counts as parked when its occupying vehicle reference ID is anything other
            // than the empty string; the count is recomputed on every read, not cached.
            int tempTotalOccupiedSpace = 0;
            for (int i = 0; i < parkingSpaces.Count; i++)
            {
                if (!parkingSpaces[i].OccupyingVehicleReferenceID.Equals("")) tempTotalOccupiedSpace++;
            }           
            return tempTotalOccupiedSpace;
        }
    }
    /// <summary>
    /// Example: 1 of 2 spaces occupied gives 1f / 2f = 0.5; both casts keep this from being integer
    /// division.
    /// </summary>
    public float CapacityRatio { get { return (float)this.CurrentParkedVehicles / (float)this.MaxCapacity; } }
    public int RemainingCapacity { get { return this.MaxCapacity - this.CurrentParkedVehicles; } }

    public Enums.VehicleParkingObjectType ParkingObjectType { get { return Enums.VehicleParkingObjectType.GeneircJobTaskObject; } }
    public bool NonJobTaskParkingAllowed { get { return false; } }
    public Enums.VehicleClassType ParkeableVehicleClass { get{ return Enums.VehicleClassType.ServiceVehicles;} }
    public Enums.VehicleType RequestingVehicleType { get { return Enums.VehicleType.ServiceTruck; } }
    public Enums.VehicleSubType RequestingVehicleSubType { get { return Enums.VehicleSubType.Unspecified; } }
    public bool StaffOnlyParking { get { return true; } }

    public bool ExitPointOccupied { get; set; }
    public Transform ExitRestorePoint { get; set; }
    public bool YieldForVehicleInMotion { get { return false; } }
    public bool VehicleInMotion { get; set; }

    /// <summary>
    /// Set to now plus the loading shift length each time CreateCargoBayJobTasks runs, and rebuilt
    /// from save data in SetJobTaskDataFromSerializer.
    /// </summary>
    public System.DateTime TimeToRegenerateJobTasks { get; set; }

    /// <summary>
    /// The flight whose departure cargo goes into the current loading vehicle; ParkVehicle sets it
    /// from the job task and the clearing methods reset it to the empty string.
    /// </summary>
    public string currentLoadingFlightReferenceID;
    /// <summary>
    /// While true, UpdateCargoTransitStatus checks each second whether the loading flight's cargo
    /// has all left the bay.
    /// </summary>
    public bool loadingInProgress;

    public string currentUnloadingFlightReferenceID;
    /// <summary>
    /// While true, UpdateCargoTransitStatus checks each second whether the unloading flight's cargo
    /// has all come off trailers near the bay.
    /// </summary>
    public bool unloadingInProgress;

    /// <summary>
    /// Departure cargo parked in the bay; GetCargoToTransfer picks from it and removes both the
    /// chosen asset and IDs that no longer resolve to an asset.
    /// </summary>
    public List<string> containedDepartureCargoReferenceIDs;

    /// <summary>
    /// These IDs are the lasting record of which vehicle holds each side; the matching controller
    /// fields are caches rebuilt from them by SetTransitVehicle.
    /// </summary>
    public string currentLoadingVehicleReferenceID;
    public string currentUnloadingVehicleReferenceID;

    public bool JobTaskObjectActive { get { return this.isActivated; } }

    private Transform locationPointsTransform;

    private ConveyorBeltNodeAttacher inputNode;
    private ConveyorBeltNodeAttacher outputNode;

    private RoadConnectionValidator serviceRoadConnectionValidator;
    
    /// <summary>
    /// The capacity comes from the number of loading employee points, even though unloading uses
    /// its own point array.
    /// </summary>
    public int MaxNbrOfStationedEmployeesPossible { get { return employeePointsLoading.Length; } }
    /// <summary>
    /// Eight positions walked in rotation by CreateCargoBayJobTasks; the index read can reach 7, so
    /// both employee point arrays are read at positions up to that.
    /// </summary>
    private readonly int[] jobTaskPositionIndexes = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };
    public int NbrOfStationedEmployees { get; set; }

    public bool HasCreatedJobTasks { get; set; }

    /// <summary>
    /// The getter ignores any configuration and always returns true.
    /// </summary>
    public bool GenerateJobTasksContinuously { get { return true; } } //Forced true 

    //Loading specific variables/references
    private ServiceVehicleController currentLoadingVehicle;
    /// <summary>
    /// Each loading pair holds two points read from one LoadingPoints child: entry 0 is the
    /// approach point and entry 1 is where agents stand to pick cargo up.
    /// </summary>
    private Transform[] employeePointsLoading;
    private Transform[][] loadingCargoParkingPoints;
    public Transform vehicleEntryPointLoading;
    private Transform[] vehicleEntryPathLoading;
    private Transform[] vehicleExitPathLoading;

    //Unloading specific variables/references
    private Transform[] employeePointsUnloading;
    /// <summary>
    /// Same two-point layout as the loading pairs; GetAvailableCargoParkingPath compares distance
    /// to entry 0 and GetTransferPosition uses entry 1.
    /// </summary>
    public Transform[][] unloadingCargoParkingPoints;
    public Transform vehicleEntryPointUnloading;
    private Transform[] vehicleEntryPathUnloading;
    private Transform[] vehicleExitPathUnloading;
    private ServiceVehicleController currentUnloadingVehicle;

    /// <summary>
    /// Round-robin cursor over loadingCargoParkingPoints so successive departure requests spread
    /// over the loading pairs.
    /// </summary>
    private int cycleCounter;
    protected AudioSource audioSource;
    /// <summary>
    /// Guards InvokeJobtaskAudio so only one active-then-idle audio sequence runs at a time.
    /// </summary>
    private bool isPlayingUnloadingAudio;

    #region Initialize & Setup    
    /// <summary>
    /// Reads every location point by fixed child names under LocationPoints, RoadConnectors and
    /// AttachedConveyorBelts, so a prefab missing any of them makes Find return null and the
    /// following access throw.
    /// </summary>
    private void Awake()
    {
        base.Awake();

        // Default staffing of two agents per side; loading a save overwrites it and enforces a
        // minimum of 1.
        NbrOfStationedEmployees = 2;

        this.containedDepartureCargoReferenceIDs = new List<string>();
        locationPointsTransform = transform.Find("LocationPoints");
        // The outer array length equals the number of LoadingPoints children, and each child is
        // expected to have at least two children of its own.
        loadingCargoParkingPoints = new Transform[locationPointsTransform.Find("LoadingPoints").childCount][];

        for (int i = 0; i < loadingCargoParkingPoints.GetLength(0); i++)
        {
            loadingCargoParkingPoints[i] = new Transform[] {
                locationPointsTransform.Find("LoadingPoints").GetChild(i).GetChild(0),
                locationPointsTransform.Find("LoadingPoints").GetChild(i).GetChild(1), };
        }
        unloadingCargoParkingPoints = new Transform[locationPointsTransform.Find("UnloadingPoints").childCount][];
        for (int i = 0; i < unloadingCargoParkingPoints.GetLength(0); i++)
        {
            unloadingCargoParkingPoints[i] = new Transform[] {
                locationPointsTransform.Find("UnloadingPoints").GetChild(i).GetChild(0),
                locationPointsTransform.Find("UnloadingPoints").GetChild(i).GetChild(1) };
        }

        // The floor is passed as a lambda so the validator reads the current floor each time it
        // checks, not the floor at Awake.
        this.serviceRoadConnectionValidator = new RoadConnectionValidator(Enums.RoadType.ServiceRoad, () => this.GetFloor(),
                                              Utils.GetGameObjectsFromParent(transform.Find("RoadConnectors")));

        employeePointsLoading = Utils.GetTransformsFromParent(locationPointsTransform.Find("EmployeePointsLoading"));
        employeePointsUnloading = Utils.GetTransformsFromParent(locationPointsTransform.Find("EmployeePointsUnloading"));

        vehicleEntryPointLoading = locationPointsTransform.Find("VehicleEntryPointLoading");
        vehicleEntryPointUnloading = locationPointsTransform.Find("VehicleEntryPointUnloading");

        vehicleEntryPathLoading = Utils.GetTransformsFromParent(locationPointsTransform.Find("VehicleEntryPathLoading"));
        vehicleExitPathLoading = Utils.GetTransformsFromParent(locationPointsTransform.Find("VehicleExitPathLoading"));
        vehicleEntryPathUnloading = Utils.GetTransformsFromParent(locationPointsTransform.Find("VehicleEntryPathUnloading"));
        vehicleExitPathUnloading = Utils.GetTransformsFromParent(locationPointsTransform.Find("VehicleExitPathUnloading"));

        // Stores each space's list position on the space so parking code can report the index back
        // to vehicles.
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].index = i;
        }
        Transform tempConveyorBeltTransform = this.spriteTransform.Find("AttachedConveyorBelts");
        this.inputNode = tempConveyorBeltTransform.Find("Input/InputConveyorBelt1").GetComponent<ConveyorBeltNodeAttacher>();
        this.outputNode = tempConveyorBeltTransform.Find("Output/OutputConveyorBelt1").GetComponent<ConveyorBeltNodeAttacher>();

        audioSource = transform.Find("Audio/AudioSource").GetComponent<AudioSource>();
    }

    private void Start()
    {
        base.Start();
        // Runs a first connection check so road status and stand paths are evaluated as soon as
        // the object starts.
        this.CheckConnections();
    }

    /// <summary>
    /// Placement wires the bay into the conveyor and road networks; objects restored from a save
    /// skip the global rebuild calls, which is presumably done once by the loader.
    /// </summary>
    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        // Ties the road validator's visual to the bay's show/hide state so connectors appear and
        // disappear with the object.
        this.SubscribeToShowHide(this.serviceRoadConnectionValidator.SubscribeToObserver());

        if (!this.spawnFromSerializable)
        {
            Singleton<BuildingController>.Instance.UpdateBuilderByType<ConveyorBeltBuilder, PlaceableItem>(
            Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificItemType(Enums.ItemType.ConveyorBelt));

            Singleton<ConveyorBeltSystemController>.Instance.UpdateAllConveyorBeltNodes();
            Singleton<ConveyorBeltSystemController>.Instance.UpdateAllBeltConnections();
        }

        // Normalises the bay's z rotation to a non-negative angle before offsetting it, so e.g.
        // -90 is handled as 270.
        int tempStructureRotation = Utils.CorrectNegativeAngleValue((int)this.transform.eulerAngles.z);
        // The input belt faces 90 degrees from the bay's front and the output faces 270, so the
        // two belts point in opposite directions.
        int tempInputRotation = Utils.AlterAngleValueByInputValue(tempStructureRotation, 90, Enums.DirectionNonCompass.Front);
        inputNode.node.rotation = tempInputRotation;
        int tempOutputRotation = Utils.AlterAngleValueByInputValue(tempStructureRotation, 270, Enums.DirectionNonCompass.Front);
        outputNode.node.rotation = tempOutputRotation;

        Transform tempArrivalNodeTransform = this.spriteTransform.Find("AttachedConveyorBelts").Find("Input");
        // Every belt under Input and Output gets the same rotation as the first one, not just the
        // belt cached in inputNode and outputNode.
        for (int i = 0; i < tempArrivalNodeTransform.childCount; i++)
        {
            tempArrivalNodeTransform.GetChild(i).GetComponent<ConveyorBeltNodeAttacher>().node.rotation = tempInputRotation;
        }
        Transform tempDepartureNodeTransform = this.spriteTransform.Find("AttachedConveyorBelts").Find("Output");
        for (int i = 0; i < tempDepartureNodeTransform.childCount; i++)
        {
            tempDepartureNodeTransform.GetChild(i).GetComponent<ConveyorBeltNodeAttacher>().node.rotation = tempOutputRotation;
        }

        if (!this.spawnFromSerializable)
        {
            Singleton<TrafficController>.Instance.UpdateAllRoadNodes();
            Singleton<BuildingController>.Instance.UpdateBuilderByType<RoadBuilder, PlaceableStructure>(
                Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.Road));
        }

        // Registers for connection changes; Remove unsubscribes, so each placement must be matched
        // by a removal.
        Singleton<ConnectionManager>.Instance.SubscribeGenericConnectableObject(this);
        // The coroutine runs for the lifetime of the component and first waits for save loading to
        // finish.
        StartCoroutine(UpdateCargoTransitStatus());
    }
    #endregion

    #region Miscellaneous
    public override void ChangeToBuilt(bool activateOnBuild)
    {
        // The caller's activateOnBuild is ignored so building never activates the bay; activation
        // goes through ToggleActivation with its connection checks.
        base.ChangeToBuilt(false);
    }

    public override void CheckIfPlacedInside()
    {
        // Always flags the bay as inside, whatever position it was placed at.
        this.isInside = true;
    }

    public override bool CanBuildOnFloor(int floor)
    {
        // Allows building only on floor 0 or lower.
        return floor <= 0;
    }

    public override bool CanDemolish()
    {
        List<string> tempCargoRemovalList = new List<string>();
        for (int i = 0; i < containedDepartureCargoReferenceIDs.Count; i++)
        {
            TransportableAssetController tempTransportablesAssetController =
                Singleton<AirportController>.Instance.GetAssetByReferenceID(containedDepartureCargoReferenceIDs[i]) as TransportableAssetController;
            if (tempTransportablesAssetController != null)
            {
                tempCargoRemovalList.Add(containedDepartureCargoReferenceIDs[i]);
            }
        }

        for (int i = 0; i < tempCargoRemovalList.Count; i++)
        {
            containedDepartureCargoReferenceIDs.Remove(tempCargoRemovalList[i]);
        }

        return base.CanDemolish();
    }

    /// <summary>
    /// Unsubscribes from the connection manager before the base removal so no connection callback
    /// reaches a removed object.
    /// </summary>
    public override void Remove()
    {
        Singleton<ConnectionManager>.Instance.Unsubscribe(this);
        base.Remove();
    }

    /// <summary>
    /// Turning on is refused, with an optional dialog, unless a stand names this bay and at least
    /// one check-in desk or baggage claim area does too. Example: stand plus claim area activates;
    /// desk plus claim area without a stand stays off.
    /// </summary>
    public override void ToggleActivation(bool status,bool invokedFromBuild = false,bool allowDialog = false)
    {
        if (status)
        {
            bool tempStandConnected = false;

            PlaceableStructure[] tempStandArray = Singleton<BuildingController>.Instance.buildingArrayManager.GetStructuresCombinaionArrayByType(Enums.StructureType.AllStandTypes);
            foreach (PlaceableStructure temp in tempStandArray)
            {
                StandModel tempStand = temp as StandModel;
                if (tempStand != null && tempStand.connectedCargoBayReferenceID.Equals(ReferenceID))
                {
                    tempStandConnected = true;
                    break;
                }
            }

            bool tempDeskConnected = false;

            PlaceableItem[] tempDeskArray = Singleton<BuildingController>.Instance.GetArrayOfSpecificItemType(Enums.ItemType.CheckInDesk);
            foreach (PlaceableItem temp in tempDeskArray)
            {
                CheckInDeskController tempDesk = temp as CheckInDeskController;
                if (tempDesk != null && tempDesk.connectedCargoBayReferenceID.Equals(ReferenceID))
                {
                    tempDeskConnected = true;
                    break;
                }
            }

            bool tempBaggageClaimAreaConnected = false;

            PlaceableRoom[] tempBaggageClaimArray = Singleton<BuildingController>.Instance.GetArrayOfSpecificRoomType(Enums.RoomType.BaggageClaimArea);
            foreach (PlaceableRoom temp in tempBaggageClaimArray)
            {
                BaggageClaimRoom tempRoom = temp as BaggageClaimRoom;
                if (tempRoom != null && tempRoom.connectedCargoBayReferenceID.Equals(ReferenceID))
                {
                    tempBaggageClaimAreaConnected = true;
                    break;
                }
            }

            if (!tempStandConnected || (!tempDeskConnected && !tempBaggageClaimAreaConnected))
            {
                if(allowDialog) DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("CargoBayController.cs.key.0"));
                status = false;
            }
        }

        // The base call receives the possibly overridden status, so a refused activation is
        // applied as a deactivation.
        base.ToggleActivation(status, invokedFromBuild,allowDialog);

        // Activation creates job tasks at most once per activation, and deactivation completes
        // every task tied to this bay and clears the flag so the next activation recreates them.
        if (status) this.CreateJobTasks(false);
        else
        {
            Singleton<JobTaskController>.Instance.CompleteJobTaskByJobTaskObject(ReferenceID);
            this.HasCreatedJobTasks = false;
        }

        // An active but unstaffed bay shows a not-staffed notice; ActivateDeactivateJobTaskObject
        // removes it when an agent starts operating.
        if (this.isActivated && (!this.isOperated))
        {
            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotStaffed, this.FloorPosition,
                false, this.ReferenceBytes, LocalizationManager.GetLocalizedValue("DeskController.cs.key.0"), this);
        }

        // The deactivated notice is removed or spawned each call so it always follows the final
        // activation state.
        if (this.isActivated) Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectDeactivated,this.ReferenceBytes);
        else
        {
            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectDeactivated,this.FloorPosition,
                false,this.ReferenceBytes, LocalizationManager.GetLocalizedValue("PlaceableObject.cs.key.1"), this);
        }
    }

    /// <summary>
    /// Toggles operation only when the requested status differs from the current one, so repeated
    /// calls do nothing, and it returns true in every case.
    /// </summary>
    public bool ActivateDeactivateJobTaskObject(IJobTaskAgent agent, bool status)
    {
        if (status && (!this.isOperated))
        {
            this.isOperated = true;
            this.ToggleOperation(this.isOperated);

            if (status) Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotStaffed,this.ReferenceBytes);

        }
        else if ((!status) && this.isOperated)
        {
            this.isOperated = false;
            this.ToggleOperation(this.isOperated);
        }
        return true;
    }
    #endregion 

    #region Connections
    /// <summary>
    /// Clears all of this bay's notifications before requesting paths, so old failure notices
    /// disappear and PathCallback re-adds one for each path that still fails.
    /// </summary>
    public void CheckConnections()
    {
        this.serviceRoadConnectionValidator.CheckIfConnected(this.shouldBeVisible);

        if (this.isActivated)
        {
            System.Collections.Generic.List<StandModel> tempStandModelts = this.GetConnectedStands();

            Singleton<NotificationController>.Instance.RemoveAllObjectNotifications(this.ReferenceBytes);
            for (int i = 0; i < tempStandModelts.Count; i++)
            {
                // For each connected stand two road routes are tested: stand to the unloading
                // entry, for arriving cargo, and loading entry to stand, for departing cargo, both
                // at this bay's floor height.
                Singleton<PathRequestManagerVehicle>.Instance.RequestPath(tempStandModelts[i].serviceVehicleEntryPosition.position, 
                    Utils.SetZ(this.vehicleEntryPointUnloading.position,this.Floor), Enums.RoadType.ServiceRoad, Enums.VehicleType.All,Enums.VehicleSubType.Unspecified,this.PathCallback,false);

                Singleton<PathRequestManagerVehicle>.Instance.RequestPath(Utils.SetZ(this.vehicleEntryPointLoading.position,this.Floor),
                    tempStandModelts[i].serviceVehicleEntryPosition.position, Enums.RoadType.ServiceRoad, Enums.VehicleType.All, Enums.VehicleSubType.Unspecified, this.PathCallback,false);
            }
        }
    }

    /// <summary>
    /// Only failure is acted on; a successful path is discarded and leaves no notification.
    /// </summary>
    public void PathCallback(Nodes.RoadNode[] path, bool success)
    {
        if (!success)
        {
            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.VehicleFailedPath, this.Position,
                                                                              true, this.ReferenceBytes, LocalizationManager.GetLocalizedValue("JobTaskController.cs.key.15"), this);
        }
    }

    public bool IsConnected()
    {
        return this.serviceRoadConnectionValidator.IsConnected;
    }

    /// <summary>
    /// Every vehicle passes; the one-vehicle-per-side rule is enforced through Occupy and
    /// IsOccupiedByVehicle instead.
    /// </summary>
    public bool CanPark(ServiceVehicleController vehicleController)
    {
        return true;
    }

    public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so a
        // destroyed bay returns the zero vector instead of touching destroyed transforms.
        if (this == null)
        {
            return new Vector3();
        }

        // Arriving vehicles go to the unloading entry and departing ones to the loading entry; any
        // other direction gets the bay's own position.
        if (travelDirection == Enums.TravelDirection.Arrival)
        {
            return vehicleEntryPointUnloading.position;
        }
        else if (travelDirection == Enums.TravelDirection.Departure)
        {
            return vehicleEntryPointLoading.position;
        }
       
        return this.transform.position;
    }

    /// <summary>
    /// The paths are fixed point lists set at Awake, so the request position, space index and
    /// wait-area flag play no part in the result.
    /// </summary>
    public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection,
                                           int parkingSpaceIndex, Vector3 vehicleRequestPosition, bool getPathToWaitArea)
    {
        if (travelDirection == Enums.TravelDirection.Arrival)
        {
            return new VehicleNonNodePath(vehicleEntryPathUnloading, -1);
        }
        else if (travelDirection == Enums.TravelDirection.Departure)
        {
            return new VehicleNonNodePath(vehicleEntryPathLoading, -1);
        }
        return null;
    }

    /// <summary>
    /// The bay has no wait area, so callers always get null.
    /// </summary>
    public Transform GetWaitAreaPosition(Enums.VehicleType vehicleType, int assignedParkingSpaceIndex = 0)
    {
        return null;
    }
    #endregion 

    #region Parking
    /// <summary>
    /// Reads the travel direction from the vehicle job task; an unknown or non-vehicle task yields
    /// Unspecified, which the parking methods treat as no match.
    /// </summary>
    private Enums.TravelDirection GetJobTaskTravelDirection(string jobTaskReferenceID)
    {
        JobTaskModelVehicle tempJobTaskModel = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelVehicle>(jobTaskReferenceID);
        if (tempJobTaskModel != null)
        {
            return tempJobTaskModel.flightJobTaskDirection;
        }
        else return Enums.TravelDirection.Unspecified;
    }

    /// <summary>
    /// Takes the first free space in list order and marks it; -1 means every space refused this
    /// vehicle.
    /// </summary>
    public int OccupyAvailableParkingSpaceIndex(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            if (!parkingSpaces[i].IsOccupied(vehicleReferenceID,vehicleType,overrideSelfCheck))
            {
                parkingSpaces[i].Occupy(vehicleReferenceID); 
                return i;
            }
        }
        return -1;
    }

    public ParkingSpace OccupyAvailableParkingSpace(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        int tempIndex = this.OccupyAvailableParkingSpaceIndex(vehicleReferenceID, vehicleType, overrideSelfCheck);
        if (tempIndex > -1) return this.GetParkingSpaceByIndex(tempIndex);
        return null;
    }

    public ParkingSpace GetParkingSpaceByIndex(int parkingSpaceIndex)
    {
        // Indexes outside 0 to Count - 1, including the -1 failure value, return null instead of
        // throwing.
        if (parkingSpaceIndex > -1 && parkingSpaceIndex < parkingSpaces.Count) return parkingSpaces[parkingSpaceIndex];
        return null;
    }

    /// <summary>
    /// Answers whether this side is blocked for the vehicle, based on the vehicle's current job
    /// direction. With overrideSelfCheck false, the recorded vehicle itself or an empty slot is
    /// never blocked. Otherwise the recorded vehicle blocks only while it exists, is within 15
    /// units of the bay and is not also the unloading vehicle; failing that, the stale ID is
    /// cleared as a side effect and false is returned.
    /// </summary>
    public bool IsOccupiedByVehicle(ServiceVehicleController vehicle, bool overrideSelfCheck)
    {
        Enums.TravelDirection tempTravelDirection = this.GetJobTaskTravelDirection(vehicle.ServiceVehicleModel.currentJobTaskReferenceID);

        // Departure jobs are checked against the loading side and arrival jobs against the
        // unloading side; Unspecified falls through to false.
        if (tempTravelDirection == Enums.TravelDirection.Departure)
        {
            if (vehicle.ReferenceID.Equals(this.currentLoadingVehicleReferenceID) || this.currentLoadingVehicleReferenceID.Equals(""))
            {
                if (!overrideSelfCheck) return false;
            }

            ServiceVehicleController tempLoadingVehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceVehicleController>(this.currentLoadingVehicleReferenceID);
            if (tempLoadingVehicle != null)
            {
                if (Utils.IsPositionWithinArea(this.Position, 15, tempLoadingVehicle.Position)
                    && !tempLoadingVehicle.ReferenceID.Equals(currentUnloadingVehicleReferenceID))
                {
                    return true;
                }
                else
                {
                    // Clearing here frees the loading side for the next vehicle once the recorded
                    // one has left the 15 unit area.
                    this.currentLoadingVehicleReferenceID = "";
                    return false;
                }
            }
            else
            {
                this.currentLoadingVehicleReferenceID = "";
                return false;
            }
        }
        else if (tempTravelDirection == Enums.TravelDirection.Arrival)
        {
            // Mirrors the departure branch for the unloading side, and also requires the recorded
            // vehicle not to be the current loading vehicle.
            if (vehicle.ReferenceID.Equals(this.currentUnloadingVehicleReferenceID) || this.currentUnloadingVehicleReferenceID.Equals(""))
            { 
                if (!overrideSelfCheck) return false;
            }

            VehicleController tempUnloadingVehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(this.currentUnloadingVehicleReferenceID);
            if (tempUnloadingVehicle != null)
            {
                if (Utils.IsPositionWithinArea(this.Position, 15, tempUnloadingVehicle.Position)
                    && !tempUnloadingVehicle.ReferenceID.Equals(currentLoadingVehicleReferenceID))
                {
                    return true;
                }
                else
                {
                    this.currentUnloadingVehicleReferenceID = "";
                    return false;
                }
            }
            else
            {
                this.currentUnloadingVehicleReferenceID = "";
                return false;
            }
        }
 
        return false;
    }

    /// <summary>
    /// Claims a side only if it is empty, so the first vehicle to call keeps it and later callers
    /// leave the ID unchanged.
    /// </summary>
    public void Occupy(ServiceVehicleController vehicle)
    {
        Enums.TravelDirection tempTravelDirection = this.GetJobTaskTravelDirection(vehicle.ServiceVehicleModel.currentJobTaskReferenceID);

        if (tempTravelDirection == Enums.TravelDirection.Departure)
        {
            if (currentLoadingVehicleReferenceID.Equals(""))
            {
                currentLoadingVehicleReferenceID = vehicle.ReferenceID;
            }
        }
        else if (tempTravelDirection == Enums.TravelDirection.Arrival)
        {
            if (currentUnloadingVehicleReferenceID.Equals(""))
            {
                currentUnloadingVehicleReferenceID = vehicle.ReferenceID;
            }
        }
    }

    public void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex) { }

    /// <summary>
    /// Parking for a job task makes this vehicle the active loader or unloader, sets the
    /// in-progress flag and records the job task's business object as the flight. Parking without a
    /// job task changes nothing.
    /// </summary>
    public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        if (isPerformingJobTask)
        {
            ServiceVehicleController tempVehicleController = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceVehicleController>(vehicleReferenceID);
            // The vehicle lookup result is dereferenced at once, so the vehicle ID must resolve to
            // a live service vehicle.
            JobTaskModelVehicle tempJobTaskModel = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelVehicle>(tempVehicleController.GetModel<ServiceVehicleModel>().currentJobTaskReferenceID);

            if (tempJobTaskModel != null)
            {
                Enums.TravelDirection jobTaskTravelDirection = GetJobTaskTravelDirection(tempJobTaskModel.referenceID);
                if (jobTaskTravelDirection == Enums.TravelDirection.Departure)
                {
                    currentLoadingVehicle = tempVehicleController;
                    currentLoadingVehicleReferenceID = tempVehicleController.ReferenceID;
                    loadingInProgress = true;
                    currentLoadingFlightReferenceID = tempJobTaskModel.businessObjectReferenceID;
                    CommercialFlightModel tempFlightModel = Singleton<AirTrafficController>.
                                                             Instance.GetFlightByReferenceID<CommercialFlightModel>(currentLoadingFlightReferenceID);
                    if (tempFlightModel != null)
                    {
                        // Departure parking force-checks-in the flight's departure cargo before
                        // loading begins.
                        tempFlightModel.ForceCheckInAllCargoByDirection(Enums.TravelDirection.Departure);
                    }
                }
                else if (jobTaskTravelDirection == Enums.TravelDirection.Arrival)
                {
                    currentUnloadingVehicle = tempVehicleController;
                    currentUnloadingVehicleReferenceID = tempVehicleController.ReferenceID;
                    unloadingInProgress = true;
                    currentUnloadingFlightReferenceID = tempJobTaskModel.businessObjectReferenceID;
                }
            }
        }
    }

    /// <summary>
    /// State is cleared only when the leaving vehicle's job direction matches and it is the
    /// recorded vehicle for that side, so another vehicle leaving cannot reset an active transfer.
    /// </summary>
    public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        if (isPerformingJobTask)
        {
            ServiceVehicleController tempVehicleController = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceVehicleController>(vehicleReferenceID);
            Enums.TravelDirection jobTaskTravelDirection = GetJobTaskTravelDirection(tempVehicleController.ServiceVehicleModel.currentJobTaskReferenceID);
            if (jobTaskTravelDirection == Enums.TravelDirection.Departure && tempVehicleController.vehicleModel.referenceID.Equals(currentLoadingVehicleReferenceID))
            {   
                currentLoadingVehicle = null;
                currentLoadingVehicleReferenceID = "";
                loadingInProgress = false;
                currentLoadingFlightReferenceID = "";
            }
            else if (jobTaskTravelDirection == Enums.TravelDirection.Arrival && tempVehicleController.vehicleModel.referenceID.Equals(currentUnloadingVehicleReferenceID))
            {
                currentUnloadingVehicle = null;
                currentUnloadingVehicleReferenceID = "";
                unloadingInProgress = false;
                currentUnloadingFlightReferenceID = "";
            }
        }
    }

    /// <summary>
    /// Clears both sides and frees every parking space regardless of which vehicle held them.
    /// </summary>
    public void UnparkAllVehicles()
    {
        currentLoadingVehicle = null;
        currentLoadingVehicleReferenceID = "";
        loadingInProgress = false;
        currentLoadingFlightReferenceID = "";
        currentUnloadingVehicle = null;
        currentUnloadingVehicleReferenceID = "";
        unloadingInProgress = false;
        currentUnloadingFlightReferenceID = "";
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].Unoccupy();
        }
    }

    /// <summary>
    /// Exit paths mirror GetEntryPath: unloading exit for arrivals, loading exit for departures,
    /// null for any other direction.
    /// </summary>
    public VehicleNonNodePath GetExitPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 vehicleRequestPosition)
    {    
        if (travelDirection == Enums.TravelDirection.Arrival)
        {
            return new VehicleNonNodePath(vehicleExitPathUnloading, -1);
        }
        else if (travelDirection == Enums.TravelDirection.Departure)
        {
            return new VehicleNonNodePath(vehicleExitPathLoading, -1);
        }
        return null;
    }
    #endregion 

    #region  JobTaskObject
    /// <summary>
    /// The non-short-circuit | still picks the right case: tasks are made when the bay is active
    /// without existing tasks, or whenever forceCreation is true, even if tasks already exist.
    /// </summary>
    public void CreateJobTasks(bool forceCreation)
    {
        if ((this.isActivated && (!this.HasCreatedJobTasks))
             | forceCreation)
        {
            this.CreateCargoBayJobTasks();
            this.HasCreatedJobTasks = true;
        }
    }

    /// <summary>
    /// Always reports no assigned agent type, whatever arguments are given.
    /// </summary>
    public bool HasJobTaskAgentTypeAssigned(Enums.JobTaskType agentJobTaskType, Enums.EmployeeType employeeType, Enums.VehicleType vehicleType)
    {
        return false;
    }

    /// <summary>
    /// Creates continuous ramp agent tasks, one set for loading and one for unloading, each at up
    /// to NbrOfStationedEmployees consecutive employee points from a random start. The regeneration
    /// time is then set from the loading shift length.
    /// </summary>
    public void CreateCargoBayJobTasks()
    {
        #region Loading
        int tempCount = 0;
        int tempLength = this.jobTaskPositionIndexes.Length;
        int currentDeskIndex = Utils.RandomIndexInCollection(this.jobTaskPositionIndexes);
     
        while (tempCount < tempLength)
        {
            tempCount++;

            // The cursor advances and wraps before the count check, so the random start itself is
            // skipped. Example with 2 employees and start 5: tasks at 6 and 7, then count 3 > 2
            // breaks. At most eight tasks per side, since tempCount cannot pass tempLength.
            currentDeskIndex++;
            if (currentDeskIndex >= tempLength) currentDeskIndex = 0;

            if (tempCount > this.NbrOfStationedEmployees) break;

            Transform currentTargetWorkPosition = this.employeePointsLoading[this.jobTaskPositionIndexes[currentDeskIndex]];

            Vector3 tiempTargetWorkPosition = currentTargetWorkPosition.position;
            // The work position takes the bay's floor as its z value, replacing the point's own z.
            tiempTargetWorkPosition.z = this.Floor;

            Singleton<JobTaskController>.Instance.CreateGenericJobTask(
                Singleton<TimeController>.Instance.GetCurrentContinuousTimeAsTimeSpan(), Enums.JobTaskOccuranceType.Continuous, "",
                Enums.EmployeeType.RampAgent, Enums.EmployeeJobTaskType.BaggageBayLoading, new string[] { this.ReferenceID },false,tiempTargetWorkPosition, 
                currentTargetWorkPosition.eulerAngles, this.currentGenericZoneType);
        }
        #endregion

        #region Unloading

        tempCount = 0;
        tempLength = this.jobTaskPositionIndexes.Length;
        // The unloading side draws its own random start, so its positions need not line up with
        // the loading ones.
        currentDeskIndex = Utils.RandomIndexInCollection(this.jobTaskPositionIndexes);

        while (tempCount < tempLength)
        {
            tempCount++;

            currentDeskIndex++;
            if (currentDeskIndex >= tempLength) currentDeskIndex = 0;

            if (tempCount > this.NbrOfStationedEmployees) break;

            Transform currentTargetWorkPosition = this.employeePointsUnloading[this.jobTaskPositionIndexes[currentDeskIndex]];

            Vector3 tiempTargetWorkPosition = currentTargetWorkPosition.position;
            tiempTargetWorkPosition.z = this.Floor;

            Singleton<JobTaskController>.Instance.CreateGenericJobTask(
                Singleton<TimeController>.Instance.GetCurrentContinuousTimeAsTimeSpan(), Enums.JobTaskOccuranceType.Continuous, "",
                Enums.EmployeeType.RampAgent, Enums.EmployeeJobTaskType.BaggageBayUnloading, new string[] { this.ReferenceID },false,tiempTargetWorkPosition, 
                currentTargetWorkPosition.eulerAngles, this.currentGenericZoneType);
        }
        #endregion

        // Both sides share a single regeneration time, taken from the loading task's shift length.
        this.TimeToRegenerateJobTasks = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Add(Singleton<JobTaskController>.Instance.
                                                                           GetEmployeeJobTaskShiftLength(Enums.EmployeeJobTaskType.BaggageBayLoading));
    }
    #endregion

    /// <summary>
    /// Highlights the employees working at this bay and the transportable assets whose destination
    /// is this bay, using the baggage bay destination type.
    /// </summary>
    public override void HighlightInteractors()
    {
        Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters(
            Singleton<AirportController>.Instance.GetPersonSelectionHighlighterDatas<EmployeeController>(
                Singleton<JobTaskController>.Instance.GetEmployeesWorkingAtJobTaskObjectReferenceID(ReferenceID)),Enums.InteractableObjectType.Employee,this);

        Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters(
            Singleton<AirportController>.Instance.GetAssetSelectionHighlighterDatas<TransportableAssetController>(
                Singleton<AirportController>.Instance.GetTransportableAssetReferenceIDListByDestionationTypeAndDestinationReferenceID(
                 Enums.TransportableAssetTargetObjectType.BaggageBay,ReferenceID)),Enums.InteractableObjectType.Asset,this);
    }

    /// <summary>
    /// Deletes highlighters for the same two ID lists HighlightInteractors used; the lists are
    /// fetched again, so assets added in between are looked up too.
    /// </summary>
    public override void UnhighlightInteractors()
    {
        Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(
            Singleton<JobTaskController>.Instance.GetEmployeesWorkingAtJobTaskObjectReferenceID(ReferenceID));

        Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(
            Singleton<AirportController>.Instance.GetTransportableAssetReferenceIDListByDestionationTypeAndDestinationReferenceID(
                Enums.TransportableAssetTargetObjectType.BaggageBay, ReferenceID));
    }

    #region Validation
    /// <summary>
    /// Clears a side when its recorded vehicle no longer resolves or is more than 20 units away in
    /// 2D; this range is wider than the 15 units used by IsOccupiedByVehicle.
    /// </summary>
    public void ValidateParkedVehicles()
    {
        ServiceVehicleController tempVehicleController = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceVehicleController>(this.currentLoadingVehicleReferenceID);
        
        if (tempVehicleController == null || Utils.GetDistance2D(tempVehicleController.Position, this.transform.position) > 20)
        {
            currentLoadingVehicle = null;
            currentLoadingVehicleReferenceID = "";
            loadingInProgress = false;
            currentLoadingFlightReferenceID = "";
        }

        tempVehicleController = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceVehicleController>(this.currentUnloadingVehicleReferenceID);

        if (tempVehicleController == null || Utils.GetDistance2D(tempVehicleController.Position, this.transform.position) > 20)
        {
            currentUnloadingVehicle = null;
            currentUnloadingVehicleReferenceID = "";
            unloadingInProgress = false;
            currentUnloadingFlightReferenceID = "";
        }
    }
    #endregion 

    #region Visualization

    /// <summary>
    /// Plays the active clip once, then the coroutine switches to the looping idle clip; calls made
    /// while that runs are ignored.
    /// </summary>
    public void InvokeJobtaskAudio()
    {
        if (!isPlayingUnloadingAudio)
        {
            audioSource.loop = false;
            try
            {
                // A failure to play the one-shot is caught and logged so the idle loop below still
                // starts.
                audioSource.PlayOneShot(SingletonNonDestroy<DataPlaceholderAudio>.Instance.GetAudioClip(Enums.AudioClip.BaggageBayActive));
            }
            catch
            {
                print("[ERROR]: Could not play audio with one shot! Audio clip: BaggageBayActive");
            }
            // StartCoroutine runs the coroutine up to its first yield right away, so
            // isPlayingUnloadingAudio is already true when this method returns.
            StartCoroutine(PlayActiveAudio());
        }
    }


    IEnumerator PlayActiveAudio()
    {                
        isPlayingUnloadingAudio = true;
        // Polls each frame until the one-shot finishes, then switches the source to the idle clip
        // on loop.
        while (audioSource.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        audioSource.clip = SingletonNonDestroy<DataPlaceholderAudio>.Instance.GetAudioClip(Enums.AudioClip.BaggageBayIdle);
        audioSource.loop = true;
        audioSource.Play();
        isPlayingUnloadingAudio = false;
    }
    #endregion

    #region ICargoTransitObject
    /// <summary>
    /// Arrivals get the unloading pair whose entry 0 point is nearest the reference position;
    /// departures take the loading pairs in turn. If there are no unloading pairs, the empty array
    /// is converted.
    /// </summary>
    public Vector2[] GetAvailableCargoParkingPath(Enums.TravelDirection travelDirection, Vector3 referencePosition)
    {
        Transform[] tempCargoParkingPointTransform = new Transform[] { };

        if (travelDirection == Enums.TravelDirection.Arrival)
        {
            Transform[][] tempUnloadingArray = unloadingCargoParkingPoints;
            float tempMinimumDistance = float.MaxValue;
            for (int i = 0; i < tempUnloadingArray.GetLength(0); i++)
            {
                float tempDistance = Utils.GetDistance2D(referencePosition, tempUnloadingArray[i][0].position);
                if (tempDistance < tempMinimumDistance)
                {
                    tempMinimumDistance = tempDistance;
                    tempCargoParkingPointTransform = tempUnloadingArray[i];
                }
            }
        }
        else if (travelDirection == Enums.TravelDirection.Departure)
        {
            // The wrap check runs before use, so with 3 loading pairs successive calls return
            // pairs 0, 1, 2, 0, and the counter can sit at 3 between calls.
            if (this.cycleCounter >= loadingCargoParkingPoints.GetLength(0))
            {
                this.cycleCounter = 0;
            }
            tempCargoParkingPointTransform = loadingCargoParkingPoints[this.cycleCounter];
            this.cycleCounter++;
        }

        return Utils.ConvertTransformToVector(tempCargoParkingPointTransform);
    }

    public void AddAssetToContainedList(string assetReferenceID)
    {
        // Duplicates are not checked, so an ID added twice stays listed twice until it is removed
        // twice.
        this.containedDepartureCargoReferenceIDs.Add(assetReferenceID);
    }

    /// <summary>
    /// Departure cargo enters through the input belt and arriving cargo leaves through the output
    /// belt; other node types get null.
    /// </summary>
    public Nodes.ConveyorBeltNode GetAttachedConveyorBeltNode(Enums.ConveyorBeltNodeType conveyorBeltNodeType)
    {
        switch (conveyorBeltNodeType)
        {
            case Enums.ConveyorBeltNodeType.BaggageBayDeparture: return this.inputNode.node;
            case Enums.ConveyorBeltNodeType.BaggageBayArrival: return this.outputNode.node;
        }
        return null;
    }

    /// <summary>
    /// Unloading is allowed while the flight has not finished unloading into the bay, the unloader
    /// is still present within range, is parked and is hauling cargo. Loading is allowed while bay
    /// loading is unfinished and the present loader is parked.
    /// </summary>
    public bool CanTransferCargo(Enums.TravelDirection travelDirection)
    {
        if (travelDirection == Enums.TravelDirection.Arrival)
        {
            FlightModel tempFlightModel = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(this.currentUnloadingFlightReferenceID);
            if (tempFlightModel != null && tempFlightModel.cargoUnloadingToCargoBayCompleted)
            {
                return false;
            }
            // The cached controller may be null after loading a save or a reset, so it is resolved
            // from the recorded ID before use.
            if (this.currentUnloadingVehicle == null) this.SetTransitVehicle(Enums.TravelDirection.Arrival);

            if (this.currentUnloadingVehicle != null)
            {       
                // overrideSelfCheck is true, so this call confirms the recorded unloader still
                // exists within 15 units, and clears it if not.
                return this.IsOccupiedByVehicle(currentUnloadingVehicle, true) && this.currentUnloadingVehicle.vehicleModel.isParked && this.currentUnloadingVehicle.IsHaulingCargo();
            }
        }
        else if (travelDirection == Enums.TravelDirection.Departure)
        {
            FlightModel tempFlightModel = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(this.currentLoadingFlightReferenceID);
            if (tempFlightModel != null && tempFlightModel.cargoLoadingFromCargoBayCompleted) return false;

            if (this.currentLoadingVehicle == null) this.SetTransitVehicle(Enums.TravelDirection.Departure);

            if (this.currentLoadingVehicle != null && this.IsOccupiedByVehicle(currentLoadingVehicle,true))
            {               
                return this.currentLoadingVehicle.vehicleModel.isParked;          
            }
        }
        return false;
    }

    /// <summary>
    /// Agents carrying cargo are sent to where it goes and empty-handed agents to where it comes
    /// from. For unloading that is a random unloading pair's point 1 or the vehicle; for loading,
    /// the vehicle or a random loading pair's point 1. Without a vehicle the bay's transform is
    /// returned.
    /// </summary>
    public Transform GetTransferPosition(Enums.TravelDirection travelDirection, bool isCarryingCargo)
    {
        if (travelDirection == Enums.TravelDirection.Departure && this.currentLoadingVehicle == null) this.SetTransitVehicle(Enums.TravelDirection.Departure);
        if (travelDirection == Enums.TravelDirection.Arrival && this.currentUnloadingVehicle == null) this.SetTransitVehicle(Enums.TravelDirection.Arrival);

        switch (travelDirection)
        {
            case Enums.TravelDirection.Arrival:
                {
                    if (this.currentUnloadingVehicle != null)
                    {
                        if (isCarryingCargo)
                        {
                            return Utils.RandomItemInCollection(this.unloadingCargoParkingPoints)[1];
                        }
                        else
                        {
                            return this.currentUnloadingVehicle.GetPresumptiveTransferPosition(Enums.TransitDirection.Unloading,false);                            
                        }
                    }
                }
                break;
            case Enums.TravelDirection.Departure:
                {
                    // Unity's bool conversion of a component is false for both null and destroyed
                    // objects.
                    if (this.currentLoadingVehicle)
                    {          
                        if (isCarryingCargo)
                        {
                            return this.currentLoadingVehicle.GetPresumptiveTransferPosition(Enums.TransitDirection.Loading, false);                     
                        }
                        else
                        {
                            return Utils.RandomItemInCollection(this.loadingCargoParkingPoints)[1];                          
                        }                  
                    }
                }
                break;
        }
        return this.transform;
    }

    /// <summary>
    /// Every second, for each side in progress, it sets the flight's bay completion flag from the
    /// state of that flight's cargo. Only assets within 40 units in 2D of the bay count, and an
    /// empty or all-distant list counts as complete.
    /// </summary>
    private IEnumerator UpdateCargoTransitStatus()
    {
        while (!SaveLoadGameDataController.loadComplete) yield return null;

        List<TransportableAssetController> tempTransportableAssetList = new List<TransportableAssetController>();

        while (true)
        {
            tempTransportableAssetList.Clear();
            CommercialFlightModel tempFlightModel;

            if (this.loadingInProgress)
            {
                tempFlightModel = Singleton<AirTrafficController>.Instance.GetFlightByReferenceIDAndType<CommercialFlightModel>(this.currentLoadingFlightReferenceID);
                // Loading is judged only after check-in closes, so cargo still arriving cannot be
                // missed, and is no longer rechecked once marked complete.
                if (tempFlightModel != null && (tempFlightModel.checkinClosed) && (!tempFlightModel.cargoLoadingFromCargoBayCompleted))
                {
                    bool tempIsLoadingComplete = true;
                    tempTransportableAssetList = Singleton<AirportController>.Instance.GetAssetListByReferenceIDs<TransportableAssetController>(tempFlightModel.departureBaggageReferenceList);
                    TransportableAssetModel tempTransportableAssetModel;
                    int tempX = tempTransportableAssetList.Count;
                    for (int i = 0; i < tempX; i++)
                    {
                        tempTransportableAssetModel = tempTransportableAssetList[i].TransportableAssetModel;
                        if (Utils.GetDistance2D(tempTransportableAssetList[i].moveData.position, this.Position) > 40)
                        {
                            continue;
                        }
                        else if (tempTransportableAssetModel.hasBeenCheckedIn && !tempTransportableAssetModel.hasBeenRevokedFromFlight 
                            && !tempTransportableAssetModel.isOnTrailer)
                        {
                            tempIsLoadingComplete = false;
                            break;
                        }
                    }
                    tempFlightModel.cargoLoadingFromCargoBayCompleted = tempIsLoadingComplete;
                }
            }

            if (this.unloadingInProgress)
            {
                tempFlightModel = Singleton<AirTrafficController>.Instance.GetFlightByReferenceIDAndType<CommercialFlightModel>(this.currentUnloadingFlightReferenceID);
                // Unloading into the bay is judged only after the aircraft itself has been
                // unloaded.
                if (tempFlightModel != null && tempFlightModel.cargoUnloadingFromAircraftCompleted && !tempFlightModel.cargoUnloadingToCargoBayCompleted)
                {
                    bool tempIsUnloadingComplete = true;
                    tempTransportableAssetList = Singleton<AirportController>.Instance.GetAssetListByReferenceIDs<TransportableAssetController>(tempFlightModel.arrivalBaggageReferenceList);
                    TransportableAssetModel tempTransportableAssetModel;
                    int tempX = tempTransportableAssetList.Count;
                    for (int i = 0; i < tempX; i++)
                    {
                        tempTransportableAssetModel = tempTransportableAssetList[i].TransportableAssetModel;
                        if (Utils.GetDistance2D(tempTransportableAssetList[i].moveData.position, this.Position) > 40)
                        {
                            continue;
                        }
                        else if (tempTransportableAssetModel.hasBeenCheckedIn && tempTransportableAssetModel.isOnTrailer)
                        {
                            tempIsUnloadingComplete = false;
                            break;
                        }
                    }

                    tempFlightModel.cargoUnloadingToCargoBayCompleted = tempIsUnloadingComplete;
                }
            }

            yield return Utils.oneSecondWait;
        }
    }

    /// <summary>
    /// Unloading asks the unloader for its next asset. Loading picks, from the bay's own cargo, the
    /// nearest asset for the loader's flight that is not already handled or on a trailer and that
    /// the requested carry types can move. The chosen asset is removed from the bay list and marked
    /// checked in with the given direction.
    /// </summary>
    public TransportableAssetController GetCargoToTransfer(Enums.TravelDirection travelDirection, Vector2 referencePosition, List<Enums.AssetCarryType> requestedCarryingTypes)
    {
        TransportableAssetController tempTransportableAssetController = null;

        if (travelDirection == Enums.TravelDirection.Departure && this.currentLoadingVehicle == null) this.SetTransitVehicle(Enums.TravelDirection.Departure);
        if (travelDirection == Enums.TravelDirection.Arrival && this.currentUnloadingVehicle == null) this.SetTransitVehicle(Enums.TravelDirection.Arrival);

        switch (travelDirection)
        {
            case Enums.TravelDirection.Arrival:
                {
                    if (this.currentUnloadingVehicle != null)
                    {
                        tempTransportableAssetController = this.currentUnloadingVehicle.AttemptUnloadAsset();
                    }
                }
                break;
            case Enums.TravelDirection.Departure:
                {
                    float tempClosest = float.MaxValue;
                    tempTransportableAssetController = null;
                    List<string> tempAttemptedAssetRemovals = new List<string>();

                    if (this.currentLoadingVehicle != null)
                    {
                        TransportableAssetController tempTransportableAssetControllerSlot;
                        TransportableAssetModel tempTransportableAssetModel;
                        int tempX = this.containedDepartureCargoReferenceIDs.Count;
                        for (int i = 0; i < tempX; i++)
                        {
                            // IDs that no longer resolve to a transportable asset are removed
                            // after the loop so the list is not changed while it is being read.
                            tempTransportableAssetControllerSlot = Singleton<AirportController>.Instance.GetAssetByReferenceID(this.containedDepartureCargoReferenceIDs[i]) as TransportableAssetController;
                            if (tempTransportableAssetControllerSlot == null)
                            {
                                tempAttemptedAssetRemovals.Add(this.containedDepartureCargoReferenceIDs[i]);
                                continue;
                            }

                            tempTransportableAssetModel = tempTransportableAssetControllerSlot.TransportableAssetModel;
                  
                            if (this.currentLoadingVehicle.GetCurrentJobTaskFlightReferenceID().Equals(tempTransportableAssetControllerSlot.GetModel<TransportableAssetModel>().destinationObjectReferenceID))
                            {
                                if (tempTransportableAssetModel.isBeingHandled || tempTransportableAssetModel.isOnTrailer) continue;

                                if (tempTransportableAssetControllerSlot.IsCarryingPossible(requestedCarryingTypes))
                                {
                                    float tempCurrentDistance = Utils.GetDistance2D(tempTransportableAssetControllerSlot.Position, referencePosition);
                                    // The <= comparison means that when two assets are equally
                                    // close, the later one in the list wins.
                                    if (tempCurrentDistance <= tempClosest)
                                    {
                                        tempClosest = tempCurrentDistance;
                                        tempTransportableAssetController = tempTransportableAssetControllerSlot;
                                    }
                                }
                            }
                        }
                    }
                    if(tempTransportableAssetController != null) this.containedDepartureCargoReferenceIDs.Remove(tempTransportableAssetController.ReferenceID);

                    for (int i =0; i < tempAttemptedAssetRemovals.Count; i++)
                    {
                        this.containedDepartureCargoReferenceIDs.Remove(tempAttemptedAssetRemovals[i]);                     
                    }
                }
                break;
        }

        if (tempTransportableAssetController == null)
        {
            // Finding nothing while the caller passed exactly five carry types marks the current
            // transfer for this direction as complete.
            if (requestedCarryingTypes.Count == 5)
            {
                CompleteCurrentCargoTransfer(travelDirection);
            }
        }
        else
        {
            tempTransportableAssetController.TransportableAssetModel.hasBeenCheckedIn = true;
            tempTransportableAssetController.TransportableAssetModel.travelDirection = travelDirection;
        }
        return tempTransportableAssetController;
    }

    /// <summary>
    /// Plays the bay audio only when a loader is present, then returns whatever the vehicle reports
    /// about accepting the asset.
    /// </summary>
    public bool LoadCargo(TransportableAssetController asset)
    {
        if (this.currentLoadingVehicle != null)
        {
            this.InvokeJobtaskAudio();
            return this.currentLoadingVehicle.AttemptLoadCargo(asset);
        }
        return false;
    }

    public void UnloadCargo(TransportableAssetController asset, Vector3 newPosition)
    {
        asset.Position = newPosition;
        // The asset is moved to the drop position before it is released from the bay.
        asset.UnParkAssetFromBaggageBay();
        this.InvokeJobtaskAudio();
    }

    /// <summary>
    /// Sets the matching completion flag on the flight at once, without the cargo scan
    /// UpdateCargoTransitStatus does; an unknown flight ID is ignored.
    /// </summary>
    public void CompleteCurrentCargoTransfer(Enums.TravelDirection direction)
    {
        switch (direction)
        {
            case Enums.TravelDirection.Arrival:
                {
                    CommercialFlightModel tempFlightModel = Singleton<AirTrafficController>.Instance.GetFlightByReferenceIDAndType<CommercialFlightModel>(this.currentUnloadingFlightReferenceID);
                    if (tempFlightModel != null) tempFlightModel.cargoUnloadingToCargoBayCompleted = true;
                }
                break;
            case Enums.TravelDirection.Departure:
                {
                    CommercialFlightModel tempFlightModel = Singleton<AirTrafficController>.Instance.GetFlightByReferenceIDAndType<CommercialFlightModel>(this.currentLoadingFlightReferenceID);
                    if (tempFlightModel != null) tempFlightModel.cargoLoadingFromCargoBayCompleted = true;
                }
                break;
        }
    }

    /// <summary>
    /// Rebuilds the cached controller from the recorded ID as a ServiceTruckController; an ID that
    /// does not resolve leaves the field null.
    /// </summary>
    private void SetTransitVehicle(Enums.TravelDirection travelDirection)
    {
        switch (travelDirection)
        {
            case Enums.TravelDirection.Arrival:
                this.currentUnloadingVehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceTruckController>(this.currentUnloadingVehicleReferenceID);
                break;
            case Enums.TravelDirection.Departure:
                this.currentLoadingVehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceTruckController>(this.currentLoadingVehicleReferenceID);
                break;
        }
    }

    /// <summary>
    /// Probes each baggage claim area once, starting just after a random index and wrapping, and
    /// returns the first whose first connection names this bay. Example with 3 rooms and start 2:
    /// it checks 0, 1, 2. With no rooms the loop does not run and the result is null.
    /// </summary>
    public PlaceableRoom GetRandomConnectedBaggageClaimArea()
    {
        List<PlaceableRoom> tempBaggageClaimList = new List<PlaceableRoom>(Singleton<BuildingController>.Instance.GetArrayOfSpecificRoomType(Enums.RoomType.BaggageClaimArea));
        int tempTotalAttemptCount = 0;
        int tempListSize = tempBaggageClaimList.Count;
        int currentCheckInDeskIndex = Utils.RandomIndexInCollection(tempBaggageClaimList);

        while (tempTotalAttemptCount < tempListSize)
        {
            tempTotalAttemptCount++;

            currentCheckInDeskIndex++;

            if (currentCheckInDeskIndex >= tempListSize) currentCheckInDeskIndex = 0;

            // Only the first connected object is read, so each room is expected to have at least
            // one connection entry.
            string tempCheckIdReferenceID = (tempBaggageClaimList[currentCheckInDeskIndex] as IObjectConnectable).GetConnectedObjects()[0].connectedObjectReferenceID;
            if (!string.IsNullOrEmpty(tempCheckIdReferenceID) && tempCheckIdReferenceID.Equals(this.ReferenceID))
            {
                return tempBaggageClaimList[currentCheckInDeskIndex];
            }
        }
        return null;
    }

    /// <summary>
    /// True only if every baggage claim area connected to this bay has the given zone type; with
    /// none connected it is true.
    /// </summary>
    public bool ConnectedBaggageClaimGenericZoneTypesMatch(Enums.GenericZoneType baggageClaimAreaZoneType)
    {
        List<PlaceableRoom> tempBaggageClaimList = new List<PlaceableRoom>();

        PlaceableRoom[] temp = Singleton<BuildingController>.Instance.GetArrayOfSpecificRoomType(Enums.RoomType.BaggageClaimArea);
        for (int i = 0; i < temp.Length; i++)
        {
            string tempStandReferenceID = (temp[i] as IObjectConnectable).GetConnectedObjects()[0].connectedObjectReferenceID;
            if (!string.IsNullOrEmpty(tempStandReferenceID) && tempStandReferenceID.Equals(this.ReferenceID))
            {
                tempBaggageClaimList.Add(Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableRoom>(temp[i].ReferenceID));
            }
        }

        foreach (PlaceableRoom temp2 in tempBaggageClaimList)
        {
            PlaceableRoom placeableRoom = temp2 as PlaceableRoom;
            if (placeableRoom != null && placeableRoom.genericZoneType != baggageClaimAreaZoneType)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when any employee working at this bay is on a job task in the given direction and is
    /// carrying a checked-in asset.
    /// </summary>
    public bool CargoLoadingIsOngoingByDirection(Enums.TravelDirection travelDirection)
    {
        List<EmployeeController> tempEmployeeList = Singleton<JobTaskController>.Instance.GetEmployeesWorkingAtJobTaskObject(ReferenceID, true, false);
        for (int i =0; i < tempEmployeeList.Count; i++)
        {
            if(tempEmployeeList[i] != null && 
               (tempEmployeeList[i].EmployeeModel.isPerformingJobTask && 
                (tempEmployeeList[i].currentJobTask.flightJobTaskDirection == travelDirection) &&
                 tempEmployeeList[i].AssetHandler.IsCarryingCheckedInAsset()
                )
              )
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #region Stand Connection 
    /// <summary>
    /// Connection capacity in points: small stands use 1, medium 1.5 and large 2 out of 12, e.g.
    /// six large stands or twelve small ones.
    /// </summary>
    private const int MAX_STAND_SCORE = 12;
    public int MaxStandScore { get { return CargoBayController.MAX_STAND_SCORE; } }

    private const float SMALL_STAND_SCORE = 1;
    private const float MEDIUM_STAND_SCORE = 1.5f;
    private const float LARGE_STAND_SCORE = 2;
    /// <summary>
    /// Sums the points of stands naming this bay and truncates to int. Example: three medium stands
    /// give 4.5, returned as 4.
    /// </summary>
    public int GetConnectedStandScore()
    {
        PlaceableStructure[] temp = Singleton<BuildingController>.Instance.buildingArrayManager.GetStructuresCombinaionArrayByType(Enums.StructureType.AllStandTypes);
        float tempConnectedCountScore = 0;

        for (int i = 0; i < temp.Length; i++)
        {
            StandModel tempStand = temp[i] as StandModel;
            if (tempStand != null && tempStand.connectedCargoBayReferenceID.Equals(this.ReferenceID))
            {
                tempConnectedCountScore += tempStand.objectSize == Enums.ThreeStepScale.Small ? SMALL_STAND_SCORE :
                                           tempStand.objectSize == Enums.ThreeStepScale.Medium ? MEDIUM_STAND_SCORE : LARGE_STAND_SCORE;
            }
        }
        return (int)tempConnectedCountScore;
    }

    public int GetConnectedStandCountBySize(Enums.ThreeStepScale size)
    {
        PlaceableStructure[] temp = Singleton<BuildingController>.Instance.buildingArrayManager.GetStructuresCombinaionArrayByType(Enums.StructureType.AllStandTypes);
        int currentConnectedStands = 0;

        for (int i = 0; i < temp.Length; i++)
        {
            StandModel tempStand = temp[i] as StandModel;
            if (tempStand != null && tempStand.connectedCargoBayReferenceID.Equals(this.ReferenceID) && tempStand.objectSize == size)
            {
                currentConnectedStands++;
            }
        }
        return currentConnectedStands;
    }

    private List<StandModel> GetConnectedStands()
    {
        PlaceableStructure[] tempAllStands = Singleton<BuildingController>.Instance.buildingArrayManager.GetStructuresCombinaionArrayByType(Enums.StructureType.AllStandTypes);
        List<StandModel> tempList = new List<StandModel>();

        for (int i = 0; i < tempAllStands.Length; i++)
        {
            StandModel tempStand = tempAllStands[i] as StandModel;
            if (tempStand != null && tempStand.connectedCargoBayReferenceID.Equals(this.ReferenceID))
            {
                tempList.Add(tempStand);
            }
        }
        return tempList;
    }

    /// <summary>
    /// Divides the remaining points by the size's cost and floors it. Example: score 4 leaves 8, so
    /// 8 small, 5 medium (8/1.5 = 5.33) or 4 large. Unknown sizes return 0.
    /// </summary>
    public int GetRemainingStandCountBySize(Enums.ThreeStepScale size)
    {
        int currentRemainScoreSpace = MAX_STAND_SCORE - this.GetConnectedStandScore();

        switch (size)
        {
            case Enums.ThreeStepScale.Small: return Mathf.FloorToInt(currentRemainScoreSpace / SMALL_STAND_SCORE);
            case Enums.ThreeStepScale.Medium: return Mathf.FloorToInt(currentRemainScoreSpace / MEDIUM_STAND_SCORE);
            case Enums.ThreeStepScale.Large: return Mathf.FloorToInt(currentRemainScoreSpace / LARGE_STAND_SCORE);
        }
        return 0;
    }

    /// <summary>
    /// Adds the new stand's cost to the truncated current score. Example: seven medium stands sum
    /// to 10.5, read as 10, and 10 + 1.5 = 11.5 still fits; an eighth gives 12 + 1.5 and is
    /// refused. Any size other than small or medium is costed as large.
    /// </summary>
    public bool CanConnectStand(Enums.ThreeStepScale standSize)
    {
        float tempCurrentUsedScore = this.GetConnectedStandScore();

        float tempStandScoreValue;

        switch(standSize)
        {
            case Enums.ThreeStepScale.Small:
                tempStandScoreValue = SMALL_STAND_SCORE; 
                break;
            case Enums.ThreeStepScale.Medium:
                tempStandScoreValue = MEDIUM_STAND_SCORE; 
                break;
            default:
                tempStandScoreValue = LARGE_STAND_SCORE; 
                break;
        }

        return ((tempCurrentUsedScore + tempStandScoreValue) <= MAX_STAND_SCORE);
    }
    #endregion

    #region IJobTaskObject
    /// <summary>
    /// Only equality matters: 0 for the same reference ID and 1 otherwise, so the sort order
    /// between different objects carries no meaning.
    /// </summary>
    public int CompareTo(IJobTaskObject other)
    {
        if (!other.ReferenceID.Equals(this.ReferenceID))
        {
            return 1;
        }
        return 0;
    }
    #endregion 

    #region IAreaObject
    /// <summary>
    /// Registers with the terminal area at the bay's floor position; if no area exists there the
    /// bay is simply not added.
    /// </summary>
    public void AddObjectToArea()
    {
        TerminalArea tempTerminalArea = AreaManager<TerminalArea>.GetArea(this.FloorPosition);
        if (tempTerminalArea != null)
        {
            tempTerminalArea.AddAreaObject(this);
        }
    }

    public void RemoveObjectFromArea()
    {
        TerminalArea tempTerminalArea = AreaManager<TerminalArea>.GetArea(this.FloorPosition);
        if (tempTerminalArea != null)
        {
            tempTerminalArea.RemoveAreaObject(this);
        }
    }
    #endregion

    #region Saving & Loading
    /// <summary>
    /// Job task data is restored before the base object so the base setup already sees the saved
    /// task state. Parking spaces are then reoccupied in saved order, which assumes the saved list
    /// is no longer than parkingSpaces.
    /// </summary>
    public void SetObjectFromSerializer(CargoBaySerializeable cargoBaySerializeable)
    {
        this.SetJobTaskDataFromSerializer(cargoBaySerializeable);

        base.SetObjectFromSerializer(cargoBaySerializeable);

        loadingInProgress = cargoBaySerializeable.loadingInProgress;
        currentLoadingFlightReferenceID = cargoBaySerializeable.currentLoadingFlightReferenceID;
        unloadingInProgress = cargoBaySerializeable.unloadingInProgress;
        currentUnloadingFlightReferenceID = cargoBaySerializeable.currentUnloadingFlightReferenceID;
        // The saved list instance is used directly, replacing the empty list Awake created.
        containedDepartureCargoReferenceIDs = cargoBaySerializeable.containedDepartureCargoReferenceIDs;
        currentLoadingVehicleReferenceID = cargoBaySerializeable.currentLoadingVehicleReferenceID;
        currentUnloadingVehicleReferenceID = cargoBaySerializeable.currentUnloadingVehicleReferenceID;

        for (int i = 0; i < cargoBaySerializeable.parkingSpaceOccupierReferenceIDs.Count; i++)
        {
            this.parkingSpaces[i].Occupy(cargoBaySerializeable.parkingSpaceOccupierReferenceIDs[i]);
        }
    }

    public void SetJobTaskDataFromSerializer(IJobTaskItemSerializer dis)
    {
        this.HasCreatedJobTasks = dis.HasCreatedJobTasks;
        this.TimeToRegenerateJobTasks = Utils.GetDateTimeFromString(dis.TimeToRegenerateJobTasksString);
        this.NbrOfStationedEmployees = dis.NbrOfStationedEmployees;

        // A missing regeneration time is filled first from an existing job task's completion time
        // when the bay is active, then from the current time, so it always ends up set.
        if (this.TimeToRegenerateJobTasks == default(System.DateTime) && this.JobTaskObjectActive)
        {
            this.TimeToRegenerateJobTasks = Singleton<JobTaskController>.Instance.AttemptGetJobTaskCompletionTimeByObjectReferenceID(this.ReferenceID);
        }
        if (this.TimeToRegenerateJobTasks == default(System.DateTime))
        {
            this.TimeToRegenerateJobTasks = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        }
        // A saved count of zero or less is raised to 1 so task creation always has at least one
        // position per side.
        if (this.NbrOfStationedEmployees <= 0) this.NbrOfStationedEmployees = 1;
    }
    #endregion
}
