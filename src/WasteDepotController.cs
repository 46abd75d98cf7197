/*
 * A placed waste depot stores up to 2500 units of waste and serves two kinds of truck. Cabin
 * cleaning trucks claim an indexed parking space, follow that space's path, and offload their
 * waste into the depot one bag at a time in a coroutine. Delivery trucks instead take waste away
 * in batches of ten, paying through the economy controller. ChangeToPlaced reads the entry points,
 * waypoint paths and doors from child transforms, so the path, point and door methods depend on it
 * having run first. WasteDepotSerializable copies the stored waste, the occupant IDs and the
 * pickup setting, and SetObjectFromSerializer puts them back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WasteDepotController : PlaceableStructure, IVehicleAccessible, IFloor, IPosition, IRoadConnectableObject, ITransportationObject, ITerminalAreaNumber, IShipmentObject, IMultiSelectable, IGameWorldClickHandler, IConnectionObserver
{
    [Space]
    [Header("--- Waste Depot ---")]
    public int storedWaste;
    public List<Transform> smallSideBays;
    public List<Transform> largeSideBays;
    public List<ParkingSpace> parkingSpaces;
    public Transform deliveryTruckEntryPoint;
    public Transform aircraftCabinCleaningTruckEntryPoint;
    public List<Transform> deliveryTruckEntryPathList = new List<Transform>();
    public List<Transform> deliveryTruckExitPathList = new List<Transform>();
    /// <summary>
    /// The outer list is indexed by parking space index. Each inner list holds that space's
    /// waypoints in child order.
    /// </summary>
    public List<List<Transform>> aircraftCabinCleaningTruckEntryPaths = new List<List<Transform>>();
    public List<List<Transform>> aircraftCabinCleaningTruckExitPaths = new List<List<Transform>>();
    /// <summary>
    /// Depot-level occupant, separate from the parking spaces. An empty string means no occupant.
    /// </summary>
    public string occupyingObjectReferenceID = "";

    public float PickupAtPercentage { get; set; } = 1f;
    public int MaxStoredWaste => 2500;

    // Vehicle Access Implementation
    public List<ParkingSpace> ParkingSpaces => parkingSpaces;
    public int MaxCapacity => parkingSpaces.Count;
    /// <summary>
    /// A space counts as used when its occupant ID is not the empty string.
    /// </summary>
    public int CurrentParkedVehicles
    {
        get
        {
            int count = 0;
            for (int i = 0; i < parkingSpaces.Count; i++)
            {
                if (!parkingSpaces[i].OccupyingVehicleReferenceID.Equals(""))
                {
                    count++;
                }
            }
            return count;
        }
    }
    /// <summary>
    /// Example: 1 used space out of 4 gives 0.25. With no spaces the float division is 0/0, which
    /// gives NaN.
    /// </summary>
    public float CapacityRatio => (float)CurrentParkedVehicles / MaxCapacity;
    public int RemainingCapacity => MaxCapacity - CurrentParkedVehicles;

    public bool YieldForVehicleInMotion => false;
    public bool VehicleInMotion { get; set; }
    public bool ExitPointOccupied { get; set; }
    public Transform ExitRestorePoint => null;
    public bool UseAlternativeEntry => false;

    public bool StaffOnlyParking => true;
    /// <summary>
    /// Example: 500 stored gives 500 / 2500 = 0.2. When storedWaste is 0, 0f is returned directly.
    /// </summary>
    public float WasteStoragePercent => storedWaste != 0 ? (float)storedWaste / (float)MaxStoredWaste : 0f;

    public Enums.VehicleParkingObjectType ParkingObjectType => Enums.VehicleParkingObjectType.AnyNonJobTask;
    public bool NonJobTaskParkingAllowed => false;
    public Enums.VehicleClassType ParkeableVehicleClass => Enums.VehicleClassType.ServiceVehicles;
    public Enums.VehicleType RequestingVehicleType => Enums.VehicleType.AircraftCabinCleaningTruck;
    public Enums.VehicleSubType RequestingVehicleSubType => Enums.VehicleSubType.HazardousHauler;

    // Road Access
    private RoadConnectionValidator serviceRoadConnectionValidator;

    // Loading Logistics
    private Transform wasteLoadPosition;
    private Transform wasteDoor;
    private readonly List<Transform> wasteOffloadingDoors = new List<Transform>();

    private void Awake()
    {
        base.Awake();

        // Each space's index is set to its list position. That index is the one used for the
        // per-space paths and the offloading doors.
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].index = i;
            // A space without its own transform uses the cabin cleaning truck entry point, and
            // GetEntryPath ends the truck's path there.
            if (parkingSpaces[i].transform == null) parkingSpaces[i].transform = aircraftCabinCleaningTruckEntryPoint;
        }

        // The validator is created in Awake because ChangeToPlaced, CheckConnections, IsAvailable
        // and IsAccessible all use it.
        serviceRoadConnectionValidator = new RoadConnectionValidator(Enums.RoadType.ServiceRoad, GetFloor, transform.Find("ServiceRoadConnectors"));
    }

    private void Start() => base.Start();

    /// <summary>
    /// Finds the named child transforms and appends their waypoints to the path lists. The paths,
    /// entry points, load position and doors stay unset until this method runs.
    /// </summary>
    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        SubscribeToShowHide(serviceRoadConnectionValidator.SubscribeToObserver());

        Transform locationPoints = transform.Find("LocationPoints").transform;
        deliveryTruckEntryPoint = locationPoints.Find("DeliveryTruckEntryPoint").transform;
        aircraftCabinCleaningTruckEntryPoint = locationPoints.Find("AircraftCabinCleaningTruckEntryPoint").transform;

        //Paths
        Transform deliveryTruckEntryPath = locationPoints.Find("DeliveryTruckEntryPath").transform;
        for (int i = 0; i < deliveryTruckEntryPath.childCount; i++) deliveryTruckEntryPathList.Add(deliveryTruckEntryPath.GetChild(i).transform);

        Transform deliveryTruckExitPath = locationPoints.Find("DeliveryTruckExitPath").transform;
        for (int i = 0; i < deliveryTruckExitPath.childCount; i++) deliveryTruckExitPathList.Add(deliveryTruckExitPath.GetChild(i).transform);

        Transform aircraftCabinCleaningTruckEntryPath = locationPoints.Find("AircraftCabinCleaningTruckEntryPaths").transform;
        // Each child of the paths container is one parking space's route, and that child's own
        // children are the route's waypoints.
        for (int i = 0; i < aircraftCabinCleaningTruckEntryPath.childCount; i++)
        {
            aircraftCabinCleaningTruckEntryPaths.Add(new List<Transform>());
            for (int j = 0; j < aircraftCabinCleaningTruckEntryPath.GetChild(i).childCount; j++) aircraftCabinCleaningTruckEntryPaths[i].Add(aircraftCabinCleaningTruckEntryPath.GetChild(i).GetChild(j));
        }

        Transform aircraftCabinCleaningTruckExitPath = locationPoints.Find("AircraftCabinCleaningTruckExitPaths").transform;
        for (int i = 0; i < aircraftCabinCleaningTruckExitPath.childCount; i++)
        {
            aircraftCabinCleaningTruckExitPaths.Add(new List<Transform>());
            for (int j = 0; j < aircraftCabinCleaningTruckExitPath.GetChild(i).childCount; j++) aircraftCabinCleaningTruckExitPaths[i].Add(aircraftCabinCleaningTruckExitPath.GetChild(i).GetChild(j));
        }

        wasteLoadPosition = locationPoints.Find("WasteLoadPosition");

        Transform doors = spriteTransform.Find("Doors");
        wasteDoor = doors.Find("WasteLoadingDoor");
        // The first child of Doors is skipped, so the offloading door for parking space i is the
        // child at position i + 1.
        for (int i = 1; i < doors.childCount; i++) wasteOffloadingDoors.Add(doors.GetChild(i));

        // Load Side Bay sprites.
        for (int i = 0; i < smallSideBays.Count; i++) smallSideBays[i].GetComponent<SpriteRenderer>().sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetRandomWasteDepotSideBaySprite(Enums.ThreeStepScale.Small);
        for (int i = 0; i < largeSideBays.Count; i++) largeSideBays[i].GetComponent<SpriteRenderer>().sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetRandomWasteDepotSideBaySprite(Enums.ThreeStepScale.Large);

        // Registers with the ConnectionManager. Remove unsubscribes it again before base.Remove.
        Singleton<ConnectionManager>.Instance.SubscribeGenericConnectableObject(this);
    }

    public override void ChangeToBuilt(bool activateOnBuild) => base.ChangeToBuilt(activateOnBuild);

    public void CheckConnections() => serviceRoadConnectionValidator.CheckIfConnected(shouldBeVisible);

    public bool IsConnected() => serviceRoadConnectionValidator.IsConnected;

    public override void Remove()
    {
        Singleton<ConnectionManager>.Instance.Unsubscribe(this);

        base.Remove();
    }

    /// <summary>
    /// Arrivals get the entry point for the vehicle type. Departures get the last waypoint of the
    /// matching exit path. Vehicle types not handled get Vector3.zero, and other travel directions
    /// get the depot's own position.
    /// </summary>
    public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex)
    {
        // Unity's overloaded equality makes this true once the object has been destroyed, so the
        // method returns before touching destroyed transforms.
        if (this == null) return Vector3.zero;
        switch(travelDirection)
        {
            case Enums.TravelDirection.Arrival:
                switch(vehicleType)
                {
                    case Enums.VehicleType.DeliveryTruck: return deliveryTruckEntryPoint.position;
                    case Enums.VehicleType.AircraftCabinCleaningTruck: return aircraftCabinCleaningTruckEntryPoint.position;
                    default: return Vector3.zero;
                }
            case Enums.TravelDirection.Departure:
                switch (vehicleType)
                {
                    // Delivery trucks leave from the last exit waypoint; cabin cleaning trucks
                    // leave from the last waypoint of their own space's exit path.
                    case Enums.VehicleType.DeliveryTruck: return deliveryTruckExitPathList[deliveryTruckExitPathList.Count - 1].position;
                    case Enums.VehicleType.AircraftCabinCleaningTruck: return aircraftCabinCleaningTruckExitPaths[parkingSpaceIndex][aircraftCabinCleaningTruckExitPaths[parkingSpaceIndex].Count - 1].position;
                    default: return Vector3.zero;
                }
            default: return transform.position;
        }
    }

    /// <summary>
    /// A delivery truck uses the shared entry path. A cabin cleaning truck gets a new list holding
    /// its space's waypoints followed by the parking space transform, so it ends on the space
    /// itself.
    /// </summary>
    public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition, bool getPathToWaitArea)
    {
        switch (vehicleType)
        {
            case Enums.VehicleType.DeliveryTruck: return new VehicleNonNodePath(deliveryTruckEntryPathList, 3);
            case Enums.VehicleType.AircraftCabinCleaningTruck:
                List<Transform> targetPath = new List<Transform>();
                targetPath.AddRange(aircraftCabinCleaningTruckEntryPaths[parkingSpaceIndex]);
                targetPath.Add(GetParkingSpaceByIndex(parkingSpaceIndex).transform);
                return new VehicleNonNodePath(targetPath, 1);
            default: return null;
        }
    }

    /// <summary>
    /// Every vehicle type and space index gets the depot's own transform.
    /// </summary>
    public Transform GetWaitAreaPosition(Enums.VehicleType vehicleType, int assignedParkingSpaceIndex = 0) => transform;

    // Parking Spaces and Occupation
    public int OccupyAvailableParkingSpaceIndex(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        for (int i = 0; i < parkingSpaces.Count; i++)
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
        int parkingSpaceIndex = OccupyAvailableParkingSpaceIndex(vehicleReferenceID, vehicleType, overrideSelfCheck);
        if (parkingSpaceIndex > -1) return GetParkingSpaceByIndex(parkingSpaceIndex);

        return null;
    }

    /// <summary>
    /// Both -1 and out-of-range indexes return null, which is how a -1 from
    /// OccupyAvailableParkingSpaceIndex becomes null in OccupyAvailableParkingSpace.
    /// </summary>
    public ParkingSpace GetParkingSpaceByIndex(int parkingSpaceIndex)
    {
        if (parkingSpaceIndex > -1 && parkingSpaceIndex < parkingSpaces.Count) return parkingSpaces[parkingSpaceIndex];
        return null;
    }

    /// <summary>
    /// The rotation always comes from the last delivery truck entry waypoint, whatever vehicle is
    /// asking.
    /// </summary>
    public Vector3 GetVehicleParkingRotation() => deliveryTruckEntryPathList[deliveryTruckEntryPathList.Count - 1].eulerAngles;

    public void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex) { }

    public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask) { }

    /// <summary>
    /// An invalid index gives null from GetParkingSpaceByIndex and is ignored.
    /// </summary>
    public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        ParkingSpace parkingSpace = GetParkingSpaceByIndex(parkingSpaceIndex);
        if (parkingSpace != null) parkingSpace.Unoccupy();
    }

    public void UnparkAllVehicles()
    {
        for (int i = 0; i < parkingSpaces.Count; i++) parkingSpaces[i].Unoccupy();
    }

    /// <summary>
    /// Both routes come from lists built in ChangeToPlaced. A cabin cleaning truck's index selects
    /// its own space's exit path.
    /// </summary>
    public VehicleNonNodePath GetExitPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition)
    {
        switch (vehicleType)
        {
            case Enums.VehicleType.DeliveryTruck: return new VehicleNonNodePath(deliveryTruckExitPathList, -1);
            case Enums.VehicleType.AircraftCabinCleaningTruck: return new VehicleNonNodePath(aircraftCabinCleaningTruckExitPaths[parkingSpaceIndex], -1);
            default: return null;
        }
    }

    public void ValidateParkedVehicles()
    {
        for (int i = 0; i < parkingSpaces.Count; i++) parkingSpaces[i].VerifyOccupation();
    }

    /// <summary>
    /// No occupant, or the caller being the occupant when overrideSelfCheck is false, counts as
    /// free. Otherwise the depot is occupied only while the occupying vehicle still exists within
    /// 25 units. An occupant that is missing or farther away is cleared, and the depot reports
    /// free.
    /// </summary>
    public bool IsOccupied(string occupyingObjectReferenceID, bool overrideSelfCheck = false)
    {
        if (string.IsNullOrEmpty(this.occupyingObjectReferenceID) || (!overrideSelfCheck && this.occupyingObjectReferenceID.Equals(occupyingObjectReferenceID))) return false;

        VehicleController vehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(this.occupyingObjectReferenceID);
        // Checked after the vehicle lookup, so a depot destroyed in the meantime reports free
        // without being changed.
        if (this == null) return false;

        if (vehicle != null && Utils.GetDistance(Position, vehicle.Position) <= 25f) return true;

        this.occupyingObjectReferenceID = "";
        return false;
    }

    public void Occupy(string occupyingObjectReferenceID)
    {
        // Only an empty slot is taken, so a second caller cannot replace the current occupant.
        if (this.occupyingObjectReferenceID.Equals("")) this.occupyingObjectReferenceID = occupyingObjectReferenceID;
    }

    public void Unoccupy(string occupyingObjectReferenceID)
    {
        // Only the current occupant can release the depot.
        if (this.occupyingObjectReferenceID.Equals(occupyingObjectReferenceID)) this.occupyingObjectReferenceID = "";
    }

    public override bool IsAvailable()
    {
        return serviceRoadConnectionValidator.IsConnected && base.IsAvailable();
    }

    public override bool IsAccessible() => serviceRoadConnectionValidator.IsConnected;

    /// <summary>
    /// Only trash bags of waste are accepted, and the whole quantity or none of it is taken.
    /// Example: with 2450 stored, 60 would make 2510 &gt; 2500, so false is returned and nothing is
    /// added.
    /// </summary>
    public bool AttemptUnloadObject(Enums.DeliveryContainerType containerType, Enums.DeliveryContentType contentType, int quantity)
    {
        if (containerType == Enums.DeliveryContainerType.TrashBag && contentType == Enums.DeliveryContentType.Waste)
        {
            if(storedWaste + quantity <= MaxStoredWaste)
            {
                storedWaste += quantity;
                return true;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Index -1 selects the loading door that delivery trucks use. Any other index selects that
    /// space's offloading door. The door object is disabled while the transfer effect is on.
    /// </summary>
    public void EnableDisableDeliveryTransferEffect(int parkingSpaceIndex, bool status)
    {
        if(parkingSpaceIndex == -1)
        {
            Utils.AttemptEnableDisableGameObject(wasteDoor.gameObject, !status);
            return;
        }

        Utils.AttemptEnableDisableGameObject(wasteOffloadingDoors[parkingSpaceIndex].gameObject, !status);
    }

    /// <summary>
    /// Marks the truck as transferring and hides the space's door before the coroutine starts. The
    /// coroutine clears both when it ends.
    /// </summary>
    public void StartWasteOffloadingProcess(AircraftCabinCleaningTruckController aircraftCabinCleaningTruck, int parkingSpaceIndex, float quantityToLoad)
    {
        aircraftCabinCleaningTruck.vehicleModel.goodsTransferInProgress = true;
        EnableDisableDeliveryTransferEffect(parkingSpaceIndex, true);
        StartCoroutine(SimulateWasteOffloadingProcess(aircraftCabinCleaningTruck, parkingSpaceIndex));
    }

    /// <summary>
    /// On each pass one bag is launched from a random cargo door of the truck toward a point 1 unit
    /// behind the space's door. The pass then adds 1 to storedWaste, takes 1 from the truck's load,
    /// and waits 0.1 to 0.15 seconds.
    /// </summary>
    private IEnumerator SimulateWasteOffloadingProcess(AircraftCabinCleaningTruckController aircraftCabinCleaningTruck, int parkingSpaceIndex)
    {
        bool isAllowedToSwitchWasteDepot = false;
        Vector3 goodsPosition = Utils.GetPositionBehind(wasteOffloadingDoors[parkingSpaceIndex], true, 1f);

        while (true)
        {
            // When the depot is full, another depot found by BuildingController for the truck's
            // terminal ends the loop. If none is found, the coroutine waits five seconds and
            // checks again.
            if(storedWaste >= MaxStoredWaste)
            {
                // Check if any other WasteDepot is available in range of this, and for the same Terminal.
                WasteDepotController availableWasteDepot = Singleton<BuildingController>.Instance.GetAvailableWasteDepot(transform.position, aircraftCabinCleaningTruck.AssignedTerminalNbr);
                
                if (availableWasteDepot != null)
                {
                    isAllowedToSwitchWasteDepot = true;
                }    
                else
                {
                    yield return Utils.fiveSecondWait;
                }    
            }

            // The loop stops when the truck is gone, no longer owned by the airport, about empty,
            // or allowed to move to another depot.
            if (aircraftCabinCleaningTruck == null || !aircraftCabinCleaningTruck.vehicleModel.isOwnedByAirport || Mathf.Approximately(aircraftCabinCleaningTruck.GetGoodsLoadPercentage(), 0f) || isAllowedToSwitchWasteDepot) break;

            // Checked again because a full depot reaches this point without anything to store.
            if (storedWaste < MaxStoredWaste)
            {
                GoodsController goodsController = Singleton<AirportDeliveryController>.Instance.GetShipmentGoods(Enums.DeliveryContainerType.TrashBag, Enums.DeliveryContentType.Waste);
                goodsController.Position = aircraftCabinCleaningTruck.doorManager.GetRandomCargoDoorPos().position;
                goodsController.moveData.rotation.eulerAngles = new Vector3(0f, 0f, Utils.RandomRangeI(0f, 359f));
                goodsController.Launch();
                StartCoroutine(goodsController.DeliverToTransitObject(goodsPosition, false));
                storedWaste++;
                aircraftCabinCleaningTruck.vehicleModel.currentQuantityLoadedGoods--;
                yield return new WaitForSeconds(Utils.RandomRangeF(0.1f, 0.15f));
            }

            yield return null;
        }

        // Reached after every break, so the truck's transfer flag and the door are always
        // restored.
        if (aircraftCabinCleaningTruck != null) aircraftCabinCleaningTruck.vehicleModel.goodsTransferInProgress = false;
        EnableDisableDeliveryTransferEffect(parkingSpaceIndex, false);
    }

    public void StartGoodsLoadingProcess(VehicleController vehicleController, int parkingSpaceIndex, Shipment shipment)
    {
        // A null shipment returns before any flag or door is changed.
        if (shipment == null) return;

        vehicleController.vehicleModel.goodsTransferInProgress = true;
        EnableDisableDeliveryTransferEffect(-1, true);
        StartCoroutine(SimulateWasteLoadingProcess(vehicleController, shipment));
    }

    /// <summary>
    /// Each cycle takes 10 units from storage, hands 10 to the vehicle and counts one bag. Example:
    /// with 35 stored, storage falls to 25, 15, 5 and then 0 after the clamp. The next pass finds
    /// 0, pays for the 4 bags counted and stops.
    /// </summary>
    private IEnumerator SimulateWasteLoadingProcess(VehicleController vehicle, Shipment shipment)
    {
        Vector3 goodsSpawnPosition = wasteLoadPosition.position;
        Vector3 goodsTargetPosition = vehicle.doorManager.GetRandomCargoDoorPos().position;
        int onloadedWaste = 0;
        int currentlyLoadedWaste = 0;

        int quantityPerCycle = 10;
        while (true)
        {
            // Stops when the vehicle or shipment is gone, or when the vehicle's loaded quantity
            // equals the shipment quantity exactly.
            if (vehicle == null || shipment == null || shipment.quantity == vehicle.CurrentQuantityLoadedGoods) break;

            // onloadedWaste grows by 10 per bag and is compared with the vehicle's maximum load.
            if (storedWaste > 0 && onloadedWaste < vehicle.vehicleModel.maxQuantityLoadedGoods)
            {
                GoodsController goodsController = Singleton<AirportDeliveryController>.Instance.GetShipmentGoods(Enums.DeliveryContainerType.TrashBag, Enums.DeliveryContentType.Waste);
                goodsController.Position = goodsSpawnPosition;
                goodsController.moveData.rotation.eulerAngles = new Vector3(0f, 0f, Utils.RandomRangeI(0f, 359f));
                goodsController.Launch();
                StartCoroutine(goodsController.DeliverToTransitObject(goodsTargetPosition, false));
                storedWaste -= quantityPerCycle;
                if (storedWaste < 0) storedWaste = 0;
                vehicle.AttemptLoadGoods(quantityPerCycle);
                onloadedWaste += quantityPerCycle;
                currentlyLoadedWaste++;
                // Payment is batched: the sixth bag triggers a payment for 6, and the count starts
                // again at 0.
                if (currentlyLoadedWaste > 5)
                {
                    EconomyController.Instance.PayForWastePickup(vehicle, currentlyLoadedWaste);
                    currentlyLoadedWaste = 0;
                }    

                yield return new WaitForSeconds(Utils.RandomRangeF(0.1f, 0.5f));
            }
            else
            {
                // When storage or the vehicle's capacity runs out, the bags counted since the last
                // payment are paid for before stopping.
                if (currentlyLoadedWaste > 0)
                {
                    EconomyController.Instance.PayForWastePickup(vehicle, currentlyLoadedWaste);
                }    

                break;
            }
                

            yield return null;
        }

        // The shipment is marked delivered whichever way the loop ended.
        if (shipment != null)
        {
            shipment.isBeingUnloaded = false;
            shipment.hasBeenDelivered = true;
        }

        if (vehicle != null) vehicle.vehicleModel.goodsTransferInProgress = false;
        EnableDisableDeliveryTransferEffect(-1, false);
    }

    /// <summary>
    /// Multi-selection only groups waste depots together.
    /// </summary>
    public bool IsMultiCompatible(IMultiSelectable other)
    {
        return other is WasteDepotController;
    }

    public void HighlightSelected(bool status) => overlay.TogglePlacementOverlay(status);

    public Enums.RoadType GetConnectedRoadType()
    {
        return serviceRoadConnectionValidator.GetConnectedRoadType();
    }

    /// <summary>
    /// The depot reports no objects queued or being loaded, and VerifyLoadingObjects does nothing.
    /// </summary>
    public int GetNbrOfObjectsToLoad() => 0;

    public int GetNbrOfObjectsBeingLoaded() => 0;

    public void VerifyLoadingObjects() { }

    public Vector3 GetDeliveryTransferPosition() => wasteLoadPosition.position;

    /// <summary>
    /// An incoming pickup is still wanted while any waste is stored.
    /// </summary>
    public bool IsIncomingShipmentStillDesired()
    {
        return storedWaste > 0;
    }

    public void SetObjectFromSerializer(WasteDepotSerializable wasteDepotSerializable)
    {
        //Base
        base.SetObjectFromSerializer(wasteDepotSerializable);

        storedWaste = wasteDepotSerializable.storedWaste;
        occupyingObjectReferenceID = wasteDepotSerializable.occupyingObjectReferenceID;
        PickupAtPercentage = wasteDepotSerializable.pickupAtPercentage;

        // Saved occupant IDs are matched to parking spaces by list position, in the order
        // SetObjectForSerializer wrote them.
        for (int i = 0; i < wasteDepotSerializable.parkingSpaceOccupierReferenceIDs.Count; i++)
        {
            parkingSpaces[i].Occupy(wasteDepotSerializable.parkingSpaceOccupierReferenceIDs[i]);
        }
    }
}

/// <summary>
/// Save-data snapshot of a waste depot. It is filled by SetObjectForSerializer and read back by
/// WasteDepotController.SetObjectFromSerializer.
/// </summary>
[System.Serializable]
public class WasteDepotSerializable : PlaceableStructureSerializable
{
    // References
    public int storedWaste;
    public string occupyingObjectReferenceID;
    public List<string> parkingSpaceOccupierReferenceIDs = new List<string>();
    public float pickupAtPercentage = 1f;

    public void SetObjectForSerializer(WasteDepotController wasteDepot)
    {
        base.SetObjectForSerializer(wasteDepot);

        //References
        storedWaste = wasteDepot.storedWaste;
        occupyingObjectReferenceID = wasteDepot.occupyingObjectReferenceID;
        pickupAtPercentage = wasteDepot.PickupAtPercentage;
        
        // One entry per parking space is added in list order, free spaces included, so indexes
        // line up when the depot is restored.
        for (int i = 0; i < wasteDepot.parkingSpaces.Count; i++)
        {
            parkingSpaceOccupierReferenceIDs.Add(wasteDepot.parkingSpaces[i].OccupyingVehicleReferenceID);
        }
    }
}
