/*
 * Runs an emergency response station that parks service vehicles in fixed garage bays and reports
 * road access through a service-road validator. Each bay index ties together one parking space, a
 * pair of entry waypoints, one exit waypoint and one garage door, so those child lists must match
 * in count and order. Vehicles claim a space, then request entry and exit paths, and each path
 * request briefly hides that bay's door. Occupancy is held as occupier IDs in the parking spaces;
 * the serializer saves them and reload restores them by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class EmergencyResponseStationController : PlaceableStructure, IVehicleAccessible, IFloor, IPosition, IRoadConnectableObject, IMultiSelectable, IGameWorldClickHandler, IConnectionObserver
{
    [Space]
    [Header("--- Emergency response station ---")]
    private RoadConnectionValidator roadConnectionValidator;
    public List<ParkingSpace> parkingSpaces;
    private Transform genericVehicleEntryPoint;
    private List<List<Transform>> vehicleEntryPoints;
    private List<Transform> vehicleExitPoints;
    private Transform[] garageDoors;

    public List<ParkingSpace> ParkingSpaces { get { return parkingSpaces; } }

    public Enums.VehicleParkingObjectType ParkingObjectType { get { return Enums.VehicleParkingObjectType.EmergencyResponseObject; } }

    public bool NonJobTaskParkingAllowed { get { return true; } }

    public Enums.VehicleClassType ParkeableVehicleClass { get { return Enums.VehicleClassType.ServiceVehicles; } }
    public Enums.VehicleType RequestingVehicleType { get { return Enums.VehicleType.FireTruck; } }
    public Enums.VehicleSubType RequestingVehicleSubType { get { return Enums.VehicleSubType.Unspecified; } }

    public bool ExitPointOccupied { get; set; }

    public Transform ExitRestorePoint { get; set; }
    public bool StaffOnlyParking { get { return true; } }
    public int MaxCapacity { get { return parkingSpaces.Count; } }

    public int CurrentParkedVehicles
    {
        get
        {
            int count = 0;

            for (int parkingSpaceIndex = 0; parkingSpaceIndex < parkingSpaces.Count; parkingSpaceIndex++)
            {
                // Counts spaces whose occupier ID is not empty.
                if (!parkingSpaces[parkingSpaceIndex].OccupyingVehicleReferenceID.Equals(""))
                {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// With no parking spaces this is 0f / 0, which gives NaN instead of throwing. Example: 1 of 4
    /// bays in use gives 0.25.
    /// </summary>
    public float CapacityRatio { get { return (float)CurrentParkedVehicles / MaxCapacity; } }
    public int RemainingCapacity { get { return MaxCapacity - CurrentParkedVehicles; } }
    public bool YieldForVehicleInMotion { get { return false; } }
    public bool VehicleInMotion { get; set; }

    private void Awake()
    {

        base.Awake();

        // Children are found by name; a missing child makes the chained .transform throw here.
        genericVehicleEntryPoint = transform.Find("GenericVehicleEntryPoint").transform;

        garageDoors = spriteTransform.Find("Doors").GetTransformsFromParent();

        Transform roadConnectionsParent = transform.Find("RoadConnectors").transform;
        GameObject[] roadConnections = new GameObject[roadConnectionsParent.childCount];
        for (int child = 0; child < roadConnectionsParent.childCount; child++)
        {
            roadConnections[child] = roadConnectionsParent.GetChild(child).gameObject;
        }

        // The validator checks the connector objects against service roads on this structure's
        // floor.
        roadConnectionValidator = new RoadConnectionValidator(Enums.RoadType.ServiceRoad, GetFloor, roadConnections);

        // Each space stores its own index so it can be matched to the per-bay lists built below.
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].index = i;
        }

        vehicleEntryPoints = new List<List<Transform>>();

        Transform entryPointsParent = transform.Find("VehicleEntryPoints").transform;
        // Entry points are taken two per space in child order, so space 0 gets children 0 and 1
        // and space 1 gets 2 and 3; the parent needs at least twice as many children as there are
        // spaces, or GetChild fails.
        int child1 = 0;
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            List<Transform> entryPoints = new List<Transform>();
            for (int j = 0; j < 2; j++)
            {
                entryPoints.Add(entryPointsParent.GetChild(child1).transform);
                child1++;
            }
            vehicleEntryPoints.Add(entryPoints);
        }


        vehicleExitPoints = new List<Transform>();

        Transform exitPointsParent = transform.Find("VehicleExitPoints").transform;
        // Exit points are one per child, and GetExitPath looks them up by bay, so there must be at
        // least one per space.
        for (int child2 = 0; child2 < exitPointsParent.childCount; child2++)
        {
            vehicleExitPoints.Add(exitPointsParent.GetChild(child2).transform);
        }

        garageDoors = spriteTransform.Find("Doors").GetTransformsFromParent();
    }

    private void Start()
    {
        base.Start();
        // Checks road access once at start, using the current visibility flag.
        CheckConnections();
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);

        // Placement connects the validator to show/hide and registers the station with the
        // connection manager; Remove undoes that registration.
        SubscribeToShowHide(roadConnectionValidator.SubscribeToObserver());

        Singleton<ConnectionManager>.Instance.SubscribeGenericConnectableObject(this);
    }
    public override void ChangeToBuilt(bool activateOnBuild)
    {
        base.ChangeToBuilt(activateOnBuild);

        // Finishing construction asks the business controller to re-evaluate de-icing fluid
        // shipments.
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

    // -----------------------

    public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex)
    {
        if (this == null) return default(Vector3);
        // Every vehicle type, direction and bay shares the single generic entry point; a destroyed
        // station returns the zero vector.
        return genericVehicleEntryPoint.position;
    }

    // -----------------------

    public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition, bool getPathToWaitArea)
    {
        // Requesting the path opens that bay's door right away.
        OpenGarageDoor(parkingSpaceIndex);

        // Copies the bay's cached pair so that adding the space transform does not grow the stored
        // list; the resulting path is entry, entry, space.
        List<Transform> path = new List<Transform>(vehicleEntryPoints[parkingSpaceIndex]);
        path.Add(GetParkingSpaceByIndex(parkingSpaceIndex).transform);
        return new VehicleNonNodePath(path, 1);
    }

    // -----------------------

    public Transform GetWaitAreaPosition(Enums.VehicleType vehicleType,  int assignedParkingSpaceIndex = 0)
    {
        // The station itself serves as the waiting spot for every vehicle and bay.
        return transform;
    }

    // -----------------------

    public int OccupyAvailableParkingSpaceIndex(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {

        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            // First fit: the lowest-indexed space that IsOccupied rejects is claimed and its index
            // returned, and -1 is returned when every bay is taken.
            if (!parkingSpaces[i].IsOccupied(vehicleReferenceID, vehicleType, overrideSelfCheck, 5f))
            {
                parkingSpaces[i].Occupy(vehicleReferenceID);
                return i;
            }
        }
        return -1;
    }
    // -----------------------
    public ParkingSpace OccupyAvailableParkingSpace(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        int parkingSpaceIndex = OccupyAvailableParkingSpaceIndex(vehicleReferenceID, vehicleType, overrideSelfCheck);

        // A -1 from the search becomes null.
        if (parkingSpaceIndex > -1)
        {
            return GetParkingSpaceByIndex(parkingSpaceIndex);
        }
        else
        {
            return null;
        }

    }
    // -----------------------

    public ParkingSpace GetParkingSpaceByIndex(int parkingSpaceIndex)
    {
        // Indexes out of range, including -1, give null, which ParkVehicle and UnparkVehicle treat
        // as nothing to do.
        if (parkingSpaceIndex > -1 && parkingSpaceIndex < parkingSpaces.Count)
        {
            return parkingSpaces[parkingSpaceIndex];
        }
        return null;
    }

    // -----------------------

    public void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex)
    {

    }

    // -----------------------

    public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {

        ParkingSpace parkingSpace = GetParkingSpaceByIndex(parkingSpaceIndex);
        if (parkingSpace != null)
        {
            parkingSpace.Occupy(vehicleReferenceID);
        }
    }

    // -----------------------

    public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {

        ParkingSpace parkingSpace = GetParkingSpaceByIndex(parkingSpaceIndex);
        if (parkingSpace != null)
        {
            parkingSpace.Unoccupy();
        }
    }

    public void UnparkAllVehicles()
    {
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].Unoccupy();
        }
    }

    // -----------------------
    public VehicleNonNodePath GetExitPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition)
    {
        OpenGarageDoor(parkingSpaceIndex);

        // Unlike GetParkingSpaceByIndex, this lookup has no range check, so an index outside the
        // exit list throws.
        return new VehicleNonNodePath(new List<Transform>() { vehicleExitPoints[parkingSpaceIndex] });
    }

    // -----------------------
    public void ValidateParkedVehicles()
    {
        Singleton<TrafficController>.Instance.ValidateParkingSpaceParkedVehicles(parkingSpaces);
    }

    // -----------------------
    private void OpenGarageDoor(int parkingSpaceIndex)
    {
        // Each call starts its own coroutine, so with overlapping requests for one bay an earlier
        // coroutine can show the door again before the later one's 20 seconds are up.
        StartCoroutine(SimulateOpenGarageDoor(parkingSpaceIndex));
    }

    private IEnumerator SimulateOpenGarageDoor(int parkingSpaceIndex)
    {
        garageDoors[parkingSpaceIndex].transform.gameObject.SetActive(false);

        // The door object stays hidden for 20 seconds of scaled time.
        yield return new WaitForSeconds(20f);

        garageDoors[parkingSpaceIndex].transform.gameObject.SetActive(true);
    }



    public void SetObjectFromSerializer(EmergencyResponseStationSerializable emergencyResponseStationSerializable)
    {
        base.SetObjectFromSerializer(emergencyResponseStationSerializable);

        /// Restore parking space occupiers
        for (int i = 0; i < emergencyResponseStationSerializable.parkingSpaceOccupierReferenceIDs.Count; i++)
        {
            // Saved IDs are matched to spaces by position, and a save with more entries than this
            // station has spaces throws.
            parkingSpaces[i].Occupy(emergencyResponseStationSerializable.parkingSpaceOccupierReferenceIDs[i]);
        }
    }

    /// <summary>
    /// Only other emergency response stations can be multi-selected with this station.
    /// </summary>
    public bool IsMultiCompatible(IMultiSelectable other) => other is EmergencyResponseStationController;

    public void HighlightSelected(bool status)
    {
        // The selection highlight reuses the placement overlay.
        overlay.TogglePlacementOverlay(status);
    }
}
