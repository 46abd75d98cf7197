/*
 * Runs a vehicle depot that service vehicles drive into and out of, tracking occupancy through its
 * ordered list of parking spaces. Awake looks up the location points, numbers each space by its
 * list position and builds a service-road connection validator, which Start then checks. Vehicles
 * claim the first free space through OccupyAvailableParkingSpaceIndex, follow fixed entry and exit
 * paths built from the located points, and free their space by index on unparking. Saving stores
 * one occupier ID per space in list order, and loading reapplies them to the spaces at the same
 * indexes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VehicleDepotController : PlaceableStructure, IVehicleAccessible, IRoadConnectableObject, IMultiSelectable, IAreaObject, IConnectionObserver
{
    #region Fields
    [Space, Header("--- Vehicle Depot ---")]
    public List<ParkingSpace> parkingSpaces;
    
    public Transform vehicleEntryPointRoad;
    public Transform vehicleRestorePoint;
    public Transform vehicleSpawnPoint;
    public Transform vehicleExitPointRoad;

    /// <summary>
    /// Created in Awake, so CheckConnections and IsConnected must not run before Awake has
    /// finished.
    /// </summary>
    private RoadConnectionValidator roadConnectionValidator;
    #endregion

    #region Properties
    public List<ParkingSpace> ParkingSpaces { get { return this.parkingSpaces; } }

    /// <summary>
    /// The maximum amount of vehicles that can be parked.
    /// </summary>
    public int MaxCapacity
    {
        // Capacity is the number of spaces in the list, with no separate limit stored.
        get { return this.parkingSpaces.Count; }
    }

    public int CurrentParkedVehicles
    {
        get
        {
            int count = 0;

            for (int i = 0; i < this.parkingSpaces.Count; i++)
            {
                // A space counts as parked when its occupier ID is anything other than the empty
                // string; for example, four spaces with two holding IDs give 2.
                if (!this.parkingSpaces[i].OccupyingVehicleReferenceID.Equals(""))
                    count++;
            }

            return count;
        }
    }

    public float CapacityRatio
    {
        // Float division, so 3 parked of 4 spaces gives 0.75; with no spaces it is 0 divided by 0,
        // which yields NaN.
        get { return (float)this.CurrentParkedVehicles / this.MaxCapacity; }
    }

    public int RemainingCapacity
    {
        // For example, 4 spaces with 3 parked leaves 1.
        get { return this.MaxCapacity - this.CurrentParkedVehicles; }
    }

    public bool YieldForVehicleInMotion
    {
        get { return false; }
    }

    public bool VehicleInMotion
    {
        get;
        set;
    }

    public bool ExitPointOccupied
    {
        get
        {
            // The flag expires by read count rather than time: after a set, reads 1 to 251 return
            // the stored value while the counter climbs to 251, and read 252 clears it and returns
            // false.
            if (this.occupationCounter > 250)
            {
                this.occupationCounter = 0;
                this.occupationBool = false;
            }
            else
                this.occupationCounter++;

            return this.occupationBool;
        }
        // Setting restarts the read window, so each fresh report of an occupied exit lasts another
        // 251 reads.
        set { this.occupationBool = value; this.occupationCounter = 0; }
    }

    public Transform ExitRestorePoint
    {
        get { return this.vehicleRestorePoint; }
    }

    public Enums.VehicleParkingObjectType ParkingObjectType
    {
        get { return Enums.VehicleParkingObjectType.VehicleDepot; }
    }

    public bool NonJobTaskParkingAllowed
    {
        get { return true; }
    }

    public Enums.VehicleClassType ParkeableVehicleClass
    {
        get { return Enums.VehicleClassType.ServiceVehicles; }
    }

    public Enums.VehicleType RequestingVehicleType
    {
        get { return Enums.VehicleType.All; }
    }

    public Enums.VehicleSubType RequestingVehicleSubType
    {
        get { return Enums.VehicleSubType.Unspecified; }
    }

    public bool StaffOnlyParking
    {
        get { return true; }
    }

    private int occupationCounter;
    private bool occupationBool;
    #endregion

    private void Awake()
    {
        base.Awake();

        // Must be found before the loop below, which uses it as the fallback transform for any
        // space without one.
        vehicleRestorePoint = transform.Find("LocationPoints").Find("VehicleRestorePoint");

        for (int i = 0; i < this.parkingSpaces.Count; i++)
        {
            // The index matches the list position, which GetParkingSpaceByIndex and the saved
            // occupier list rely on.
            this.parkingSpaces[i].index = i;

            if (this.parkingSpaces[i].transform == null)
                this.parkingSpaces[i].transform = this.vehicleRestorePoint;
        }

        #region Points and Connection Setup
        vehicleEntryPointRoad = transform.Find("LocationPoints").Find("VehicleEntryPointRoad");
        vehicleExitPointRoad = transform.Find("LocationPoints").Find("VehicleExitPointRoad");

        vehicleSpawnPoint = transform.Find("LocationPoints").Find("VehicleSpawnPoint");

        this.roadConnectionValidator = new RoadConnectionValidator(Enums.RoadType.ServiceRoad, this.GetFloor, this.transform.Find("VisualConnectors"));
        #endregion
    }

    private void Start()
    {
        base.Start();

        // Runs after every Awake, so the validator built there already exists.
        this.CheckConnections();
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);

        // Only once placed does the validator follow show and hide changes and the depot join the
        // connection manager; Remove undoes the manager subscription before the base removal.
        base.SubscribeToShowHide(this.roadConnectionValidator.SubscribeToObserver());

        Singleton<ConnectionManager>.Instance.SubscribeGenericConnectableObject(this);
    }

    public void CheckConnections()
    {
        // The current visibility is passed through so the validator can reflect the depot's shown
        // or hidden state.
        this.roadConnectionValidator.CheckIfConnected(this.shouldBeVisible);
    }

    public bool IsConnected()
    {
        return this.roadConnectionValidator.IsConnected;
    }

    public override void Remove()
    {
        Singleton<ConnectionManager>.Instance.Unsubscribe(this);

        base.Remove();
    }
    
    public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex)
    {
        // Unity's overloaded equality makes a destroyed depot compare equal to null, in which case
        // a zero vector is returned instead of reading destroyed transforms.
        if (this == null)
            return new Vector3();

        switch (travelDirection)
        {
            case Enums.TravelDirection.Arrival:
                return this.vehicleEntryPointRoad.position;
            case Enums.TravelDirection.Departure:
                return this.vehicleExitPointRoad.position;
            // Any other direction falls back to the depot's own position.
            default:
                return this.transform.position;
        }
    }

    public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition, bool getPathToWaitArea)
    {
        // Every arrival uses the same two points, road entry then the restore point, whatever the
        // vehicle type or assigned space.
        return new VehicleNonNodePath(new List<Transform>() { this.vehicleEntryPointRoad, this.vehicleRestorePoint }, -1);
    }

    public Transform GetWaitAreaPosition(Enums.VehicleType vehicleType, int assignedParkingSpaceIndex = 0)
    {
        // Vehicles wait at the depot's own transform regardless of type or space.
        return this.transform;
    }

    public int OccupyAvailableParkingSpaceIndex(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        // First fit: the lowest-indexed space that reports itself free for this vehicle is
        // occupied and its index returned; when none is free nothing is occupied and -1 is
        // returned.
        for (int i = 0; i < this.parkingSpaces.Count; i++)
        {
            if (!this.parkingSpaces[i].IsOccupied(vehicleReferenceID, vehicleType, overrideSelfCheck))
            {
                this.parkingSpaces[i].Occupy(vehicleReferenceID);
                return i;
            }
        }

        return -1;
    }

    public ParkingSpace OccupyAvailableParkingSpace(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        int parkingSpaceIndex = this.OccupyAvailableParkingSpaceIndex(vehicleReferenceID, vehicleType, overrideSelfCheck);

        // A -1 from the search becomes null here, so callers need a null check.
        if (parkingSpaceIndex > -1)
            return this.GetParkingSpaceByIndex(parkingSpaceIndex);

        return null;
    }

    public ParkingSpace GetParkingSpaceByIndex(int parkingSpaceIndex)
    {
        // Negative or too-large indexes yield null rather than throwing.
        if (parkingSpaceIndex > -1 && parkingSpaceIndex < this.parkingSpaces.Count)
            return this.parkingSpaces[parkingSpaceIndex];

        return null;
    }

    public void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex)
    {
    }

    public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {

    }

    public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        // Frees the space by index alone, without checking that it holds this vehicle; an invalid
        // index does nothing.
        ParkingSpace parkingSpace = this.GetParkingSpaceByIndex(parkingSpaceIndex);

        if (parkingSpace != null)
            parkingSpace.Unoccupy();
    }
    public void UnparkAllVehicles()
    {
        for (int i = 0; i < this.parkingSpaces.Count; i++)
        {
            this.parkingSpaces[i].Unoccupy();
        }
    }

    public VehicleNonNodePath GetExitPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition)
    {
        // Every departure runs from the spawn point out to the road exit point.
        return new VehicleNonNodePath(new List<Transform>() { this.vehicleSpawnPoint, this.vehicleExitPointRoad }, -1);
    }

    public void ValidateParkedVehicles()
    {
        Singleton<TrafficController>.Instance.ValidateParkingSpaceParkedVehicles(this.parkingSpaces);
    }

    public void AddObjectToArea()
    {
        // The area is found from the floor position; with no area there, the depot is simply not
        // added.
        TerminalArea terminalArea = AreaManager<TerminalArea>.GetArea(this.FloorPosition);
        if (terminalArea != null)
            terminalArea.AddAreaObject(this);
    }
    public void RemoveObjectFromArea()
    {
        TerminalArea terminalArea = AreaManager<TerminalArea>.GetArea(this.FloorPosition);
        if (terminalArea != null)
            terminalArea.RemoveAreaObject(this);
    }

    public void SetObjectFromSerializer(VehicleDepotSerializable vehicleDepotSerializable)
    {
        base.SetObjectFromSerializer(vehicleDepotSerializable);

        // Each saved ID goes to the space at the same index, so the saved order must match the
        // list order; a saved list longer than the spaces list makes the indexer throw
        // ArgumentOutOfRangeException.
        for (int i = 0; i < vehicleDepotSerializable.parkingSpaceOccupierReferenceIDs.Count; i++)
        {
            this.parkingSpaces[i].Occupy(vehicleDepotSerializable.parkingSpaceOccupierReferenceIDs[i]);
        }
    }

    public bool IsMultiCompatible(IMultiSelectable other)
    {
        // Multi-selection groups depots only with other depots.
        return other is VehicleDepotController;
    }

    public void HighlightSelected(bool status)
    {
        this.overlay.TogglePlacementOverlay(status, false);
    }
}
