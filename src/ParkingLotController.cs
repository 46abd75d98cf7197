/*
 * Controls a placed parking lot: which vehicle class may park, whether it is long-term or staff
 * parking, its road connection, and which vehicle holds each parking space. Its state is saved
 * through ParkingLotSerializable. A vehicle gets a space from OccupyAvailableParkingSpace, follows
 * paths from GetEntryPath and GetExitPath built from LocationPoints children, and frees the space
 * through UnparkVehicle. Space indices set in Awake are shared by the path, occupancy, boarding
 * and serializer methods. Many interface members, such as ParkVehicle and the loading hooks, do
 * nothing or return fixed values.
 */
using System.Collections.Generic;
using UnityEngine;
using static Enums;

[System.Serializable]
public class ParkingLotSerializable : PlaceableStructureSerializable
{
    public Enums.VehicleClassType vehicleClassTypeAllowedToPark;
    public bool isLongTermParking;
    public bool isStaffParking;

    public List<string> parkingSpaceOccupierReferenceIDs = new List<string>();

    /// <summary>
    /// Copies base structure fields first, then one occupier ID per space in list order.
    /// SetObjectFromSerializer puts them back by the same index.
    /// </summary>
    public void SetObjectForSerializer(ParkingLotController parkingLot)
    {
        this.SetObjectForSerializer((PlaceableStructure)parkingLot);
        this.vehicleClassTypeAllowedToPark = parkingLot.vehicleClassTypeAllowedToPark;
        this.isLongTermParking = parkingLot.isLongTermParking;
        this.isStaffParking = parkingLot.isStaffParking;

        for (int i = 0; i < parkingLot.parkingSpaces.Count; i++)
        {
            this.parkingSpaceOccupierReferenceIDs.Add(parkingLot.parkingSpaces[i].OccupyingVehicleReferenceID);
        }
    }
}

public class ParkingLotController : PlaceableStructure, IPersonTransportationObject, ITransportationObject, IVehicleAccessible, IFloor, IPosition, ITerminalAreaNumber, IRoadConnectableObject, IMultiSelectable, IGameWorldClickHandler, IAreaObject, IConnectionObserver
{
    [Header("--- Parking lot ---")]
    public List<ParkingSpace> parkingSpaces;
    public List<Transform> parkingSpaceEntryPoints;
    public Enums.VehicleClassType vehicleClassTypeAllowedToPark;
    public bool isLongTermParking;
    public bool isStaffParking;

    /// <summary>
    /// Service vehicles and buses use the service lot type, and every other class is treated as a
    /// person-car lot. This choice decides which entry path shape is built, and that only
    /// person-car lots get an exit path.
    /// </summary>
    public Enums.VehicleParkingObjectType ParkingObjectType
    {
        get
        {
            if (vehicleClassTypeAllowedToPark == Enums.VehicleClassType.ServiceVehicles ||
                vehicleClassTypeAllowedToPark == Enums.VehicleClassType.Buses)
            {
                return Enums.VehicleParkingObjectType.ServiceVehicleParkingLot;
            }
            else
            {
                return Enums.VehicleParkingObjectType.PersonCarParkingLot;
            }
        }
    }

    public Enums.VehicleClassType ParkeableVehicleClass => vehicleClassTypeAllowedToPark;

    public bool NonJobTaskParkingAllowed => true;

    public Enums.VehicleType RequestingVehicleType => Enums.VehicleType.PersonCar;
    public Enums.VehicleSubType RequestingVehicleSubType => Enums.VehicleSubType.Unspecified;
    public Transform ExitRestorePoint => transform;
    public List<ParkingSpace> ParkingSpaces => parkingSpaces;
    public int MaxCapacity => parkingSpaces.Count;

    /// <summary>
    /// A space counts as taken when its occupier ID is neither null nor empty.
    /// </summary>
    public int CurrentParkedVehicles
    {
        get
        {
            int result = 0;
            for (int i = 0; i < parkingSpaces.Count; i++)
            {
                if (!string.IsNullOrEmpty(parkingSpaces[i].OccupyingVehicleReferenceID))
                {
                    result++;
                }
            }

            return result;
        }
    }

    private int occupationCounter;
    private bool occupationBool;

    /// <summary>
    /// The getter acts as a timeout. Each read increments a counter, and after a set the first 251
    /// reads return the set value. The 252nd read finds the counter at 251, clears the flag and
    /// returns false. Setting the flag restarts the count.
    /// </summary>
    public bool ExitPointOccupied { 
        get
        {
            if(occupationCounter > 250)
            {
                occupationCounter = 0;
                occupationBool = false;
                return false;
            }
            else
            {
                occupationCounter++;
                return occupationBool;
            }
        }
        
        set
        {
            occupationBool = value;
            occupationCounter = 0;
        }
    }

    /// <summary>
    /// Float ratio of occupied spaces to all spaces. With no spaces this is 0/0, which gives NaN.
    /// </summary>
    public float CapacityRatio => (float)CurrentParkedVehicles / MaxCapacity;
    public int RemainingCapacity => MaxCapacity - CurrentParkedVehicles;

    public bool YieldForVehicleInMotion => false;
    public bool VehicleInMotion { get; set; }
    public bool UseAlternativeEntry => false;

    private Transform vehicleEntryPoint;
    private Transform vehicleEntryTurnPoint;
    private Transform vehicleExitTurnPoint;
    private Transform vehicleExitPoint;
    private RoadConnectionValidator roadConnectionValidator;

    public bool IsActivated => isActivated;
    public string OccupyingObjectReferenceID => "";

    public StructureType StructureType => structureType;
    public bool StaffOnlyParking => isStaffParking;

    private void Awake()
    {
        base.Awake();

        // All four route points must be children of LocationPoints, because the entry and exit
        // paths use them.
        vehicleEntryPoint = this.transform.Find("LocationPoints").Find("VehicleEntryPoint");
        vehicleEntryTurnPoint = this.transform.Find("LocationPoints").Find("VehicleEntryTurnPoint");
        vehicleExitTurnPoint = this.transform.Find("LocationPoints").Find("VehicleExitTurnPoint");
        vehicleExitPoint = this.transform.Find("LocationPoints").Find("VehicleExitPoint");



        // Each space learns its position in the list, which is the index used by the paths,
        // occupancy methods and serializer.
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].index = i;
        }

        // Service-vehicle lots need a service road and all others a public road for the
        // connection check.
        this.roadConnectionValidator = new RoadConnectionValidator(
            vehicleClassTypeAllowedToPark == Enums.VehicleClassType.ServiceVehicles ? Enums.RoadType.ServiceRoad : Enums.RoadType.PublicRoad,
            GetFloor,
            this.transform.Find("RoadConnectors")
        );
    }

    private void Start()
    {
        base.Start();
        // Runs the first connection check after base.Start, so availability reflects the road
        // state from the start.
        CheckConnections();
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        // The validator's observer result is handed to SubscribeToShowHide, and the lot registers
        // with ConnectionManager. Remove undoes that registration.
        SubscribeToShowHide(this.roadConnectionValidator.SubscribeToObserver());

        Singleton<ConnectionManager>.Instance.SubscribeGenericConnectableObject(this);
    }

    public override void Remove()
    {
        Singleton<ConnectionManager>.Instance.Unsubscribe(this);

        // Before the structure is removed, each parked vehicle that still exists is marked
        // unoccupied. Transportation vehicles are also switched to leaving the airport and
        // restarted.
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            if (parkingSpaces[i].OccupyingVehicle != null && !string.IsNullOrEmpty(parkingSpaces[i].OccupyingVehicleReferenceID))
            {
                parkingSpaces[i].OccupyingVehicle.vehicleModel.isOccupied = false;

                if (parkingSpaces[i].OccupyingVehicle is TransportationVehicleController tvc)
                {
                    tvc.TransportationVehicleModel.currentActivity = TransportationVehicleActivity.LeaveAirport;
                    tvc.Startup(true);
                }
            }
        }

        base.Remove();
    }

    public void CheckConnections()
    {
        this.roadConnectionValidator.CheckIfConnected(shouldBeVisible);
    }

    public bool IsConnected()
    {
        return roadConnectionValidator.IsConnected;
    }

    public override bool IsAvailable()
    {
        // A lot without a road connection is never available, whatever the base class reports.
        return base.IsAvailable() && IsConnected();
    }

    public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex)
    {
        // Unity's overloaded equality is true for a destroyed object, so a call after destruction
        // returns Vector3.zero instead of reading a destroyed transform. None of the arguments
        // affect the result.
        if (this == null)
        {
            return default;
        }

        return vehicleEntryPoint.position;
    }

    public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition, bool getPathToWaitArea)
    {
        // Service lots build the path from transforms: entry, entry turn, the space's entry point,
        // then the space. This means parkingSpaceEntryPoints must line up with parkingSpaces by
        // index.
        if (ParkingObjectType == Enums.VehicleParkingObjectType.ServiceVehicleParkingLot)
        {
            return new VehicleNonNodePath(new List<Transform>()
            {
                vehicleEntryPoint,
                vehicleEntryTurnPoint,
                parkingSpaceEntryPoints[parkingSpaceIndex],
                parkingSpaces[parkingSpaceIndex].transform
            }, -1);
        }
        else if (ParkingObjectType == Enums.VehicleParkingObjectType.PersonCarParkingLot)
        {
            List<Vector2> pathPoints = new List<Vector2>()
            {
                vehicleEntryPoint.position
            };

            // 28 / 2 is the integer 14. Index 10 gives entry, behind-space point, space. Index 14
            // adds the entry turn point. Index 20 adds both the entry turn and exit turn points
            // before the space.
            if (parkingSpaceIndex > (28 / 2) - 1)
            {
                pathPoints.Add(vehicleEntryTurnPoint.position);

                if (parkingSpaceIndex > (28 / 2))
                {
                    pathPoints.Add(vehicleExitTurnPoint.position);
                }
            }

            // The last two points are the point GetPositionBehind returns for the space, then the
            // space's own position.
            pathPoints.Add(parkingSpaces[parkingSpaceIndex].transform.GetPositionBehind(true, 8, false, Floor));
            pathPoints.Add(parkingSpaces[parkingSpaceIndex].transform.position);

            return new VehicleNonNodePath(pathPoints, -1);
        }

        return null;
    }

    public Transform GetWaitAreaPosition(Enums.VehicleType vehicleType, int assignedParkingSpaceIndex = 0)
    {
        return null;
    }

    public int OccupyAvailableParkingSpaceIndex(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        int nbrOfChecks = 0;
        // Checks each space once, starting at a random index and wrapping to 0. For example, with
        // 5 spaces and a start of 3, the order is 3, 4, 0, 1, 2. The first free space is occupied
        // at once and its index returned. A result of -1 means every space was taken, and an empty
        // list also gives -1.
        int spaceToLookAt = Utils.RandomRangeI(0, parkingSpaces.Count);

        while (nbrOfChecks < parkingSpaces.Count)
        {
            if (spaceToLookAt >= parkingSpaces.Count)
            {
                spaceToLookAt = 0;
            }

            if (!parkingSpaces[spaceToLookAt].IsOccupied(vehicleReferenceID, vehicleType, overrideSelfCheck))
            {
                parkingSpaces[spaceToLookAt].Occupy(vehicleReferenceID);
                return spaceToLookAt;
            }

            spaceToLookAt++;
            nbrOfChecks++;
        }

        return -1;
    }

    /// <summary>
    /// Returns null when no space was free.
    /// </summary>
    public ParkingSpace OccupyAvailableParkingSpace(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        int index = OccupyAvailableParkingSpaceIndex(vehicleReferenceID, vehicleType, overrideSelfCheck);
        return index > -1 ? GetParkingSpaceByIndex(index) : null;
    }

    public ParkingSpace GetParkingSpaceByIndex(int parkingSpaceIndex)
    {
        // Any out-of-range index, including -1, gives null.
        if (parkingSpaceIndex > -1 && parkingSpaceIndex < parkingSpaces.Count)
        {
            return parkingSpaces[parkingSpaceIndex];
        }

        return null;
    }

    /// <summary>
    /// Occupation is recorded when a space is handed out, so these two methods have nothing to do.
    /// UnparkVehicle is what frees the space.
    /// </summary>
    public void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex) { }

    public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask) { }

    public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        ParkingSpace parkingSpace = GetParkingSpaceByIndex(parkingSpaceIndex);
        // An out-of-range index does nothing.
        parkingSpace?.Unoccupy();
    }

    public void UnparkAllVehicles()
    {
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].Unoccupy();
        }
    }

    public VehicleNonNodePath GetExitPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition)
    {
        // Only person-car lots get an exit path; service lots get null.
        if (ParkingObjectType == Enums.VehicleParkingObjectType.PersonCarParkingLot)
        {
            List<Vector2> pathPoints = new List<Vector2>();

            Vector2 positionBehindSpace = parkingSpaces[parkingSpaceIndex].transform.GetPositionBehind(true, 8, false, Floor);
            pathPoints.Add(positionBehindSpace);

            // Low-index spaces route back past the entry turn and exit turn points. For example,
            // index 5 gives behind-space, entry turn, exit turn, exit, while index 20 goes
            // straight from behind the space to the exit point. The inner test holds whenever the
            // outer one does.
            if (parkingSpaceIndex < (28 / 2))
            {
                pathPoints.Add(vehicleEntryTurnPoint.position);

                if (parkingSpaceIndex < (28 / 2) + 1)
                {
                    pathPoints.Add(vehicleExitTurnPoint.position);
                }
            }

            pathPoints.Add(vehicleExitPoint.position);

            return new VehicleNonNodePath(pathPoints, 1);
        }

        return null;
    }

    public void ValidateParkedVehicles()
    {
        // Validation is handed to TrafficController with this lot's spaces.
        Singleton<TrafficController>.Instance.ValidateParkingSpaceParkedVehicles(parkingSpaces);
    }

    public Enums.RoadType GetConnectedRoadType()
    {
        return roadConnectionValidator.GetConnectedRoadType();
    }

    public void ToggleLongTermParkingLotStatus()
    {
        // Flips only the long-term status and leaves staff status as it is.
        this.isLongTermParking = !this.isLongTermParking;
    }

    public void ToggleStaffParkingLotStatus()
    {
        SetStaffParkingStatus(!this.isStaffParking);
    }

    /// <summary>
    /// Always clears long-term status, so turning staff parking on or off leaves the lot
    /// non-long-term.
    /// </summary>
    public void SetStaffParkingStatus(bool status)
    {
        this.isLongTermParking = false;
        this.isStaffParking = status;
    }

    public void AddObjectToArea()
    {
        // Only service vehicle parking lots join a terminal area, while removal is attempted for
        // every lot.
        if (structureType == Enums.StructureType.ServiceVehicleParkingLot)
        {
            TerminalArea area = AreaManager<TerminalArea>.GetArea(FloorPosition);
            if (area != null)
            {
                area.AddAreaObject(this);
            }
        }
    }

    public void RemoveObjectFromArea()
    {
        TerminalArea area = AreaManager<TerminalArea>.GetArea(FloorPosition);
        if (area != null)
        {
            area.RemoveAreaObject(this);
        }
    }

    public void RemovePersonFromQueueingList(string personReferenceID)
    {

    }

    public void AddPersonToBoardingList(string personReferenceID)
    {

    }

    public Transform GetRandomVehicleCargoPoint(int vehicleParkingSpaceIndex)
    {
        // The index is clamped into range first, so -3 becomes 0, and 99 on a 10-space lot becomes
        // 9. Index 0 always returns the lot's own transform. Other indices return a random cargo
        // door of the vehicle in that space, or null when no vehicle matches.
        vehicleParkingSpaceIndex = Utils.Clamp(vehicleParkingSpaceIndex, 0, ParkingSpaces.Count - 1);

        return vehicleParkingSpaceIndex == 0 ? transform :
            Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(ParkingSpaces[vehicleParkingSpaceIndex].OccupyingVehicleReferenceID)?.doorManager.GetRandomCargoDoorPos();
    }

    public Transform GetPersonAssemblyPoint() => transform;

    public string GetOccupyingObjectReferenceIDByParkingSpaceIndex(int vehicleParkingSpaceIndex)
    {
        vehicleParkingSpaceIndex = Utils.Clamp(vehicleParkingSpaceIndex, 0, ParkingSpaces.Count - 1);
        return ParkingSpaces[vehicleParkingSpaceIndex]?.OccupyingVehicleReferenceID;
    }

    public Transform GetPersonBoardingPoint(int vehicleParkingSpaceIndex)
    {
        // Boarding and deboarding both return a random door point of the vehicle in the clamped
        // space, or null if no vehicle matches its ID.
        vehicleParkingSpaceIndex = Utils.Clamp(vehicleParkingSpaceIndex, 0, ParkingSpaces.Count - 1);

        string vehicleReferenceID = ParkingSpaces[vehicleParkingSpaceIndex]?.OccupyingVehicleReferenceID;
        return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(vehicleReferenceID)?.doorManager.GetRandomVehicleDoorPoint();
    }

    public Transform GetPersonDeboardingPoint(int vehicleParkingSpaceIndex)
    {
        vehicleParkingSpaceIndex = Utils.Clamp(vehicleParkingSpaceIndex, 0, ParkingSpaces.Count - 1);

        string vehicleReferenceID = ParkingSpaces[vehicleParkingSpaceIndex]?.OccupyingVehicleReferenceID;
        return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(vehicleReferenceID)?.doorManager.GetRandomVehicleDoorPoint();
    }

    /// <summary>
    /// True when any space holds a vehicle; the type and business ID arguments are not used.
    /// </summary>
    public bool IsVehicleAvailable(Enums.VehicleType vehicleType, string businessObjectReferenceID = "")
    {
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            if (!string.IsNullOrEmpty(parkingSpaces[i].occupyingVehicleReferenceID))
            {
                return true;
            }
        }
        return false;
    }

    public void AddPersonToQueueingList(string referenceID)
    {
    }

    public void RequestBoarding(PersonController person, int vehicleParkingSpaceIndex)
    {
        
        // Passengers and unhired employees are removed from the world, while hired employees are
        // only paused.
        if (person is PassengerController || !(person as EmployeeController).EmployeeModel.isHired)
        {
            person.RemovePersonFromWorld(true);
        }
        else
        {
            person.Pause(true);
        }

        // If the space holds a transportation vehicle, its loaded goods count goes up by one and
        // it is restarted.
        if (vehicleParkingSpaceIndex >= 0 && vehicleParkingSpaceIndex < parkingSpaces.Count)
        {
            ParkingSpace parkingSpace = parkingSpaces[vehicleParkingSpaceIndex];

            if (parkingSpace != null &&
                Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(parkingSpace.OccupyingVehicleReferenceID) is TransportationVehicleController transportationVehicleController)
            {
                transportationVehicleController.CurrentQuantityLoadedGoods++;
                transportationVehicleController.Startup(true);
            }
        }
    }

    public int GetNbrOfObjectsToLoad() => 0;

    /// <summary>
    /// True when at least one space is free, the opposite test from IsVehicleAvailable.
    /// </summary>
    public bool CanLoadObjects()
    {
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            if (string.IsNullOrEmpty(parkingSpaces[i].occupyingVehicleReferenceID))
            {
                return true;
            }
        }
        return false;
    }

    public int GetNbrOfObjectsBeingLoaded() => 0;

    public void VerifyLoadingObjects() { }

    public bool IsOccupied(string occupyingObjectReferenceID, bool overrideSelfCheck = false) => false;

    public void Occupy(string occupyingObjectReferenceID) { }

    public Vector3 GetVehicleParkingRotation() => Vector3.zero;

    public void Unoccupy(string occupyingObjectReferenceID)
    { }

    public Vector3 GetDeliveryTransferPosition() => Vector3.zero;

    public bool AttemptUnloadObject(Enums.DeliveryContainerType containerType, Enums.DeliveryContentType contentType, int quantity) => false;

    public void EnableDisableDeliveryTransferEffect(int parkingSpaceIndex, bool status) { }

    public void StartGoodsLoadingProcess(VehicleController vehicle, int parkingSpaceIndex, Shipment shipment) { }

    /// <summary>
    /// Base fields are restored first. Then each saved occupier ID, empty ones included, is passed
    /// to Occupy at the same index, so the saved list must not be longer than parkingSpaces.
    /// </summary>
    public void SetObjectFromSerializer(ParkingLotSerializable parkingLotSerializable)
    {
        this.SetObjectFromSerializer((PlaceableStructureSerializable)parkingLotSerializable);
        this.vehicleClassTypeAllowedToPark = parkingLotSerializable.vehicleClassTypeAllowedToPark;
        this.isLongTermParking = parkingLotSerializable.isLongTermParking;
        this.isStaffParking = parkingLotSerializable.isStaffParking;

        for (int i = 0; i < parkingLotSerializable.parkingSpaceOccupierReferenceIDs.Count; i++)
        {
            parkingSpaces[i].Occupy(parkingLotSerializable.parkingSpaceOccupierReferenceIDs[i]);
        }
    }

    public bool IsMultiCompatible(IMultiSelectable other)
    {
        // Multi-selection groups only parking lots that share this lot's structure type.
        return other is ParkingLotController plc && plc.StructureType == StructureType;
    }

    public void HighlightSelected(bool status)
    {
        this.overlay.TogglePlacementOverlay(status);
    }
}
