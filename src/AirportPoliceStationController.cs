/*
 * Runs a parking station for service vehicles, with ambulances as the requesting vehicle type.
 * Awake reads child transforms for the entry, exit and road connector points, and it numbers the
 * parking spaces by their list position. That index links each space to its entry point, its exit
 * point and its saved occupier ID. Vehicles claim spaces first-fit, and ParkVehicle or
 * UnparkVehicle set or clear a space by index. Placing the station registers it with
 * ConnectionManager and the road validator's observer, Remove unregisters it, and Start runs the
 * first connection check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class AirportPoliceStationController : PlaceableStructure, IVehicleAccessible, IFloor, IPosition, IRoadConnectableObject, IMultiSelectable, IGameWorldClickHandler, IConnectionObserver
{
    [Space, Header("--- Emergency response station ---")]
    RoadConnectionValidator roadConnectionValidator;

    public List<ParkingSpace> parkingSpaces;

    private Transform genericVehicleEntryPoint;

    private List<Transform> vehicleEntryPoints;
    private List<Transform> vehicleExitPoints;

    public List<ParkingSpace> ParkingSpaces => parkingSpaces;

    public Enums.VehicleParkingObjectType ParkingObjectType => Enums.VehicleParkingObjectType.SecurityObject;

    public bool NonJobTaskParkingAllowed => true;

    public Enums.VehicleClassType ParkeableVehicleClass => Enums.VehicleClassType.ServiceVehicles;

    public Enums.VehicleType RequestingVehicleType => Enums.VehicleType.Ambulance;
    public Enums.VehicleSubType RequestingVehicleSubType => Enums.VehicleSubType.Unspecified;

    public bool ExitPointOccupied { get; set; }
    public Transform ExitRestorePoint { get; set; }
    public bool StaffOnlyParking => true;

    public int MaxCapacity => parkingSpaces.Count;
    public int CurrentParkedVehicles
    {
        get
        {
            int currentParked = 0;

            // Counts the spaces whose occupier reference ID is not empty. For example, IDs of a
            // vehicle's ID, empty, and a second vehicle's ID give 2.
            for (int i = 0; i < parkingSpaces.Count; i++)
            {
                if (!parkingSpaces[i].OccupyingVehicleReferenceID.Equals("")) currentParked++;
            }
            return currentParked;
        }
    }
    /// <summary>
    /// Float cast keeps the fraction: 2 of 4 spaces occupied gives 0.5 instead of integer 0.
    /// </summary>
    public float CapacityRatio => (float)CurrentParkedVehicles / MaxCapacity;
    public int RemainingCapacity => MaxCapacity - CurrentParkedVehicles;

    public bool YieldForVehicleInMotion => false;

    public bool VehicleInMotion { get; set; }

    /// <summary>
    /// The prefab must contain children named GenericVehicleEntryPoint, RoadConnectors,
    /// VehicleEntryPoints and VehicleExitPoints, because Transform.Find returns null and the
    /// following .transform would throw. Child order inside each container sets the index used to
    /// pair entry and exit points with parking spaces.
    /// </summary>
    void Awake()
    {
        base.Awake();

        genericVehicleEntryPoint = transform.Find("GenericVehicleEntryPoint").transform;

        Transform roadConnectionsContainer = transform.Find("RoadConnectors").transform;
        GameObject[] roadConnections = new GameObject[roadConnectionsContainer.childCount];

        for (int i = 0; i < roadConnectionsContainer.childCount; i++)
        {
            roadConnections[i] = roadConnectionsContainer.GetChild(i).gameObject;
        }
        // The validator checks the RoadConnectors children against service roads and reads the
        // floor through the GetFloor delegate.
        roadConnectionValidator = new RoadConnectionValidator(Enums.RoadType.ServiceRoad, GetFloor, roadConnections);

        // Stamps each space with its list position so later index-based calls and the saved ID
        // list line up with it.
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].index = i;
        }

        vehicleEntryPoints = new List<Transform>();
        Transform vehicleEntryPointsContainer = transform.Find("VehicleEntryPoints").transform;
        for (int i = 0; i < vehicleEntryPointsContainer.childCount; i++)
        {
            vehicleEntryPoints.Add(vehicleEntryPointsContainer.GetChild(i).transform);
        }

        vehicleExitPoints = new List<Transform>();
        Transform vehicleExitPointContainer = transform.Find("VehicleExitPoints").transform;
        for (int i = 0; i < vehicleExitPointContainer.childCount; i++)
        {
            vehicleExitPoints.Add(vehicleExitPointContainer.GetChild(i).transform);
        }
    }

    /// <summary>
    /// Start runs after Awake, so the validator already exists when the first connection check
    /// runs.
    /// </summary>
    void Start()
    {
        base.Start();
        CheckConnections();
    }

    /// <summary>
    /// Once placed, the validator's observer is tied to show/hide and the station joins
    /// ConnectionManager; Remove undoes the manager subscription before base removal.
    /// </summary>
    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        SubscribeToShowHide(roadConnectionValidator.SubscribeToObserver());
        Singleton<ConnectionManager>.Instance.SubscribeGenericConnectableObject(this);
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        base.ChangeToBuilt(activateOnBuild);
        // Building this station prompts the business controller to re-evaluate whether a deicing
        // fluid shipment is generated.
        SingletonNonDestroy<BusinessController>.Instance.CheckIfDeicingFluidShipmentShouldBeGenerated();
    }

    public void CheckConnections()
    {
        roadConnectionValidator.CheckIfConnected(shouldBeVisible);
    }

    public bool IsConnected()
    {
        return roadConnectionValidator.IsConnected;
    }

    public override void Remove()
    {
        Singleton<ConnectionManager>.Instance.Unsubscribe(this);
        base.Remove();
    }

    /// <summary>
    /// Multi-selection groups only other police stations.
    /// </summary>
    public bool IsMultiCompatible(IMultiSelectable other)
    {
        return other is AirportPoliceStationController;
    }

    public void HighlightSelected(bool status)
    {
        overlay.TogglePlacementOverlay(status);
    }

    public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection,
        int parkingSpaceIndex)
    {
        // Unity's overloaded equality treats a destroyed object as null, so a destroyed station
        // yields the zero vector instead of reading a dead transform.
        if (this == null) return new Vector3();
        return genericVehicleEntryPoint.position;
    }

    public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType,
        Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition, bool getPathToWaitArea)
    {
        // The path runs from the entry point that shares the space's index to the space itself.
        // Both lists must reach parkingSpaceIndex, because the List indexer throws for -1 or a
        // too-large index.
        return new VehicleNonNodePath(new List<Transform> { vehicleEntryPoints[parkingSpaceIndex], GetParkingSpaceByIndex(parkingSpaceIndex).transform }, 1);
    }

    public Transform GetWaitAreaPosition(Enums.VehicleType vehicleType, int assignedParkingSpaceIndex = 0)
    {
        // Every vehicle type and space index gets the station's own transform as its wait area.
        return transform;
    }

    /// <summary>
    /// First-fit: scans in index order and occupies the first space IsOccupied rejects. With spaces
    /// 0 and 1 taken out of 3, it returns 2; if all are taken it returns -1 and changes nothing.
    /// </summary>
    public int OccupyAvailableParkingSpaceIndex(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            if (!parkingSpaces[i].IsOccupied(vehicleReferenceID, vehicleType, overrideSelfCheck))
            {
                parkingSpaces[i].Occupy(vehicleReferenceID);
                return i;
            }
        }
        return -1;
    }

    public ParkingSpace OccupyAvailableParkingSpace(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        int parkingSpaceIndex = OccupyAvailableParkingSpaceIndex(vehicleReferenceID, vehicleType, overrideSelfCheck);

        if (parkingSpaceIndex > -1)
        {
            return GetParkingSpaceByIndex(parkingSpaceIndex);
        }
        return null;
    }

    /// <summary>
    /// Any index outside 0..Count-1, including the -1 from a failed claim, returns null.
    /// </summary>
    public ParkingSpace GetParkingSpaceByIndex(int parkingSpaceIndex)
    {
        if (parkingSpaceIndex > -1 && parkingSpaceIndex < parkingSpaces.Count)
        {
            return parkingSpaces[parkingSpaceIndex];
        }
        return null;
    }

    public void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex)
    {

    }

    /// <summary>
    /// An out-of-range index is ignored silently because GetParkingSpaceByIndex returns null.
    /// </summary>
    public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        ParkingSpace pSpace = GetParkingSpaceByIndex(parkingSpaceIndex);

        if (pSpace != null)
        {
            pSpace.Occupy(vehicleReferenceID);
        }
    }

    public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        ParkingSpace pSpace = GetParkingSpaceByIndex(parkingSpaceIndex);

        if (pSpace != null)
        {
            pSpace.Unoccupy();
        }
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
        // The index goes through Utils.Clamp with bounds 0 and the last exit index before the exit
        // points list is read.
        return new VehicleNonNodePath(new List<Transform> { vehicleExitPoints[Utils.Clamp(parkingSpaceIndex, 0, vehicleExitPoints.Count - 1)] }, -1);
    }

    public void ValidateParkedVehicles()
    {
        Singleton<TrafficController>.Instance.ValidateParkingSpaceParkedVehicles(parkingSpaces);
    }

    /// <summary>
    /// Restores occupancy by position: saved ID i goes to space i, so the saved list must not be
    /// longer than parkingSpaces.
    /// </summary>
    public void SetObjectFromSerializer(AirportPoliceStationSerializable airportPoliceStationSerializable)
    {
        base.SetObjectFromSerializer(airportPoliceStationSerializable);

        for (int i = 0; i < airportPoliceStationSerializable.parkingSpaceOccupierReferenceIDs.Count; i++)
        {
            parkingSpaces[i].Occupy(airportPoliceStationSerializable.parkingSpaceOccupierReferenceIDs[i]);
        }
    }
}
