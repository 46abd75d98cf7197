/*
 * Stores de-icing fluid: supply trucks fill the depot and de-icing trucks draw from it while
 * parked on its spaces. StartDeicingFluidTransitProcess picks a loading or an unloading coroutine
 * by vehicle type. Both coroutines move fluid in steps, turn on a fluid line's particle emission
 * while they run and clear the truck's transfer flag when they end. Parking calls claim spaces by
 * index, and the same index picks the entry point and the fluid line. Level, capacity, refill
 * limits and occupants round-trip through DeicingFluidDepotSerializable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeicingFluidDepotController : PlaceableStructure, IVehicleAccessible, IFloor, IPosition, IRoadConnectableObject, IShipmentObject, IMultiSelectable, IGameWorldClickHandler, IConnectionObserver
{
    public List<ParkingSpace> ParkingSpaces
    {
        get
        {
            return this.parkingSpaces;
        }
    }

    public Enums.VehicleParkingObjectType ParkingObjectType
    {
        get
        {
            return Enums.VehicleParkingObjectType.AnyNonJobTask;
        }
    }

    public bool NonJobTaskParkingAllowed
    {
        get
        {
            return false;
        }
    }

    public Enums.VehicleClassType ParkeableVehicleClass
    {
        get
        {
            return Enums.VehicleClassType.ServiceVehicles;
        }
    }

    public Enums.VehicleType RequestingVehicleType
    {
        get
        {
            return Enums.VehicleType.DeicingTruck;
        }
    }

    public Enums.VehicleSubType RequestingVehicleSubType
    {
        get
        {
            return Enums.VehicleSubType.Unspecified;
        }
    }

    public bool ExitPointOccupied { get; set; }

    public Transform ExitRestorePoint { get; set; }

    public bool StaffOnlyParking
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// This is the number of parking spaces, not the fluid volume.
    /// </summary>
    public int MaxCapacity
    {
        get
        {
            return this.parkingSpaces.Count;
        }
    }

    public int CurrentParkedVehicles
    {
        get
        {
            // Counts the spaces whose occupier ID is not empty.
            int count = 0;
            for (int i = 0; i < this.parkingSpaces.Count; i++)
            {
                if (!this.parkingSpaces[i].OccupyingVehicleReferenceID.Equals(""))
                {
                    count++;
                }
            }
            return count;
        }
    }

    public float CapacityRatio
    {
        get
        {
            // With no parking spaces both values are 0, and float division then gives NaN.
            return (float)this.CurrentParkedVehicles / (float)this.MaxCapacity;
        }
    }

    public int RemainingCapacity
    {
        get
        {
            return this.MaxCapacity - this.CurrentParkedVehicles;
        }
    }

    public bool YieldForVehicleInMotion
    {
        get
        {
            return false;
        }
    }

    public bool VehicleInMotion { get; set; }

    public float RefillAtPercentage { get; set; } = 0.1f;

    public float RefillMaxPercentage { get; set; } = 1f;

    public string TotalDepotCapacityString
    {
        get
        {
            // Only the unit label follows the unit system; the number shown is always the litre
            // value.
            if (GameSettingManager.UnitSystem == Enums.UnitSystem.Metric)
            {
                return this.depotCapacityLiters.ToString("N0") + " (L)";
            }
            return this.depotCapacityLiters.ToString("N0") + LocalizationManager.GetLocalizedValue("FuelDepotController.cs.key.31");
        }
    }

    public string CurrentDepotLevelLitersString
    {
        get
        {
            if (GameSettingManager.UnitSystem == Enums.UnitSystem.Metric)
            {
                return this.currentDeicingFluidLevelLiters.ToString("N0") + " (L)";
            }
            return this.currentDeicingFluidLevelLiters.ToString("N0") + LocalizationManager.GetLocalizedValue("FuelDepotController.cs.key.31");
        }
    }

    private void Awake()
    {
        base.Awake();
        // Both connectors are on the service road, and no foundation callback is set.
        this.roadConnectionValidator = new RoadConnectionValidator(Enums.RoadType.ServiceRoad, new Func<int>(this.GetFloor), new GameObject[]
        {
            transform.Find("InputRoadConnector").gameObject,
            transform.Find("OutputRoadConnector").gameObject
        });
        this.genericVehicleEntryPoint = transform.Find("GenericVehicleEntryPoint").transform;
        this.vehicleEntryPoints = new List<Transform>();
        // Entry points keep their child order, so child i serves parking space i.
        Transform entryPointsRoot = base.transform.Find("VehicleEntryPoints").transform;
        for (int i = 0; i < entryPointsRoot.childCount; i++)
        {
            this.vehicleEntryPoints.Add(entryPointsRoot.GetChild(i).transform);
        }
        // Each space stores its own list position, so the index-based calls and the space agree.
        for (int j = 0; j < this.parkingSpaces.Count; j++)
        {
            this.parkingSpaces[j].index = j;
        }
        // A new depot holds 50000 litres and starts empty; SetObjectFromSerializer overwrites both
        // values on load.
        this.depotCapacityLiters = 50000f;
        this.currentDeicingFluidLevelLiters = 0f;
        this.DisableAllFluidLines();
    }

    private void Start()
    {
        base.Start();
        // Connections are first checked at Start rather than on placement.
        this.CheckConnections();
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        this.SubscribeToShowHide(this.roadConnectionValidator.SubscribeToObserver());
        Singleton<ConnectionManager>.Instance.SubscribeGenericConnectableObject(this);
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        base.ChangeToBuilt(activateOnBuild);
        // A finished depot can make a shipment worthwhile, so the business controller checks
        // again.
        SingletonNonDestroy<BusinessController>.Instance.CheckIfDeicingFluidShipmentShouldBeGenerated();
    }

    public void CheckConnections()
    {
        this.roadConnectionValidator.CheckIfConnected(this.shouldBeVisible);
    }

    public bool IsConnected()
    {
        return this.roadConnectionValidator.IsConnected;
    }

    public override void Remove()
    {
        Singleton<ConnectionManager>.Instance.Unsubscribe(this);
        float d;
        // The refund is the stored litres times the supplier's cost per litre, or 5 with no
        // supplier, times 0.75; for example, 10000 L at 5 gives 10000 × 3.75 = 37500.
        if (SingletonNonDestroy<BusinessController>.Instance.CurrentDeicingFluidSupplier != null)
        {
            d = SingletonNonDestroy<BusinessController>.Instance.CurrentDeicingFluidSupplier.costPerLiterDeicingFluid;
        }
        else
        {
            d = 5f;
        }
        d *= 0.75f;
        Singleton<EconomyController>.Instance.CollectRefund<DeicingFluidDepotController>(this.currentDeicingFluidLevelLiters * d, this);
        base.Remove();
    }

    public void StartDeicingFluidTransitProcess(ServiceVehicleController serviceVehicle, int parkingSpaceNbr)
    {
        // Set here and cleared by the coroutine that finishes the transfer.
        serviceVehicle.vehicleModel.goodsTransferInProgress = true;
        if (serviceVehicle.vehicleModel.vehicleType == Enums.VehicleType.FluidSupplyTruck)
        {
            base.StartCoroutine(this.LoadDeicingFluid(serviceVehicle as FuelTruckController));
            return;
        }
        if (serviceVehicle.vehicleModel.vehicleType == Enums.VehicleType.DeicingTruck)
        {
            base.StartCoroutine(this.UnloadDeicingFluid(serviceVehicle as DeicingTruckController, parkingSpaceNbr));
        }
    }

    public IEnumerator LoadDeicingFluid(FuelTruckController fuelTruck)
    {
        float offloadAmount = 0f;
        // A supply truck offers ten times its flow rate in each one-second step.
        float deicingFluidTransitChunkSize = fuelTruck.FuelTruckModel.FuelFlowRate * 10;
        this.isLoadingDeicingFluid = true;
        this.EnableDisableFluidLine(0, true);
        for (;;)
        {
            if (fuelTruck == null || fuelTruck.GetGoodsLoadPercentage() <= 0f)
            {
                break;
            }
            // When the room left below the max level is smaller than the step, the step is cut to
            // that room plus 5 litres; for example, with capacity 50000, max 1 and level 49800, a
            // 300 L step becomes 205.
            if (deicingFluidTransitChunkSize > (float)((int)(this.depotCapacityLiters * this.RefillMaxPercentage - this.currentDeicingFluidLevelLiters)))
            {
                deicingFluidTransitChunkSize = (float)((int)(this.depotCapacityLiters * this.RefillMaxPercentage - this.currentDeicingFluidLevelLiters)) + 5f;
            }
            // The truck returns the amount it actually gave, and only that amount is added and
            // paid for.
            offloadAmount = fuelTruck.UnloadGoods(deicingFluidTransitChunkSize);
            this.currentDeicingFluidLevelLiters += offloadAmount;
            SingletonNonDestroy<BusinessController>.Instance.PayForDeicingFluid<DeicingFluidDepotController>(offloadAmount, this);
            // Both sides are truncated to whole litres. Once the level reaches the
            // RefillMaxPercentage share, it is set to exactly that level and loading stops.
            if ((float)((int)(this.GetDepotLoadInPercent() * this.depotCapacityLiters)) >= (float)((int)(this.depotCapacityLiters * this.RefillMaxPercentage)))
            {
                this.currentDeicingFluidLevelLiters = (float)((int)(this.depotCapacityLiters * this.RefillMaxPercentage));
                break;
            }
            yield return Utils.oneSecondWait;
        }
        // The truck may no longer exist, so its flag is cleared only if it is still there; the
        // fluid line and loading flag are reset either way.
        if (fuelTruck != null)
        {
            fuelTruck.vehicleModel.goodsTransferInProgress = false;
        }
        this.EnableDisableFluidLine(0, false);
        this.isLoadingDeicingFluid = false;
        yield break;
    }

    public IEnumerator UnloadDeicingFluid(DeicingTruckController deicingTruck, int parkingSpaceNbr)
    {
        float loadAmount = 0f;
        // Drains in 250-litre steps, one every tenth of a second.
        float deicingFluidTransitChunkSize = 250f;
        this.isOffloadingDeicingFluid = true;
        this.EnableDisableFluidLine(parkingSpaceNbr, true);
        for (;;)
        {
            // Stops when the truck is gone, is no longer owned by the airport, or is full.
            if (deicingTruck == null || !deicingTruck.vehicleModel.isOwnedByAirport || deicingTruck.GetGoodsLoadPercentage() >= 1f)
            {
                break;
            }
            // When a full step would empty the depot, the truck takes what is left and the level
            // is set to 0. If the truck is still not full, the next pass moves 0 litres and ends
            // the loop; at 100 L, the truck gets 100 and stops one step later.
            if (this.currentDeicingFluidLevelLiters - deicingFluidTransitChunkSize > 0f)
            {
                this.currentDeicingFluidLevelLiters -= deicingFluidTransitChunkSize;
            }
            else
            {
                deicingFluidTransitChunkSize = this.currentDeicingFluidLevelLiters;
                this.currentDeicingFluidLevelLiters = 0f;
            }
            loadAmount = deicingFluidTransitChunkSize;
            deicingTruck.CurrentQuantityLoadedGoods += loadAmount;
            if (Mathf.Approximately(loadAmount, 0f))
            {
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
        if (deicingTruck != null)
        {
            deicingTruck.vehicleModel.goodsTransferInProgress = false;
        }
        this.isOffloadingDeicingFluid = false;
        this.EnableDisableFluidLine(parkingSpaceNbr, false);
        yield break;
    }

    public float GetDepotLoadInPercent()
    {
        return Utils.CalculatePercentage(this.currentDeicingFluidLevelLiters, this.depotCapacityLiters);
    }

    public bool IsIncomingShipmentStillDesired()
    {
        // A shipment is wanted while the load is below the max refill share.
        return this.GetDepotLoadInPercent() < this.RefillMaxPercentage;
    }

    public override bool IsAccessible()
    {
        return this.roadConnectionValidator.IsConnected;
    }

    public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex)
    {
        // Unity's overloaded null check is true for a destroyed depot, which then returns the zero
        // vector.
        if (this == null)
        {
            return default(Vector3);
        }
        // Every vehicle type, direction and space share this one entry point.
        return this.genericVehicleEntryPoint.position;
    }

    public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition, bool getPathToWaitArea)
    {
        // The path runs through the space's entry point to the space itself; parkingSpaceIndex
        // must be valid for both lists.
        return new VehicleNonNodePath(new List<Transform>
        {
            this.vehicleEntryPoints[parkingSpaceIndex],
            this.GetParkingSpaceByIndex(parkingSpaceIndex).transform
        }, 1);
    }

    public Transform GetWaitAreaPosition(Enums.VehicleType vehicleType, int assignedParkingSpaceIndex = 0)
    {
        // Waiting vehicles are sent to the depot's own transform.
        return base.transform;
    }

    public int OccupyAvailableParkingSpaceIndex(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
    {
        // Claims the first space that IsOccupied reports as free, passing the same 5f as
        // ValidateParkedVehicles, and returns -1 when every space is taken.
        for (int i = 0; i < this.parkingSpaces.Count; i++)
        {
            if (!this.parkingSpaces[i].IsOccupied(vehicleReferenceID, vehicleType, overrideSelfCheck, 5f))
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
        if (parkingSpaceIndex > -1)
        {
            return this.GetParkingSpaceByIndex(parkingSpaceIndex);
        }
        return null;
    }
    
    public ParkingSpace GetParkingSpaceByIndex(int parkingSpaceIndex)
    {
        // Out-of-range indexes, including -1 from a failed claim, give null instead of throwing.
        if (parkingSpaceIndex > -1 && parkingSpaceIndex < this.parkingSpaces.Count)
        {
            return this.parkingSpaces[parkingSpaceIndex];
        }
        return null;
    }
    
    public void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex)
    {
    }

    public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        ParkingSpace parkingSpaceByIndex = this.GetParkingSpaceByIndex(parkingSpaceIndex);
        // A missing space is ignored; otherwise the space is occupied again, even if the claim
        // already did so.
        if (parkingSpaceByIndex != null)
        {
            parkingSpaceByIndex.Occupy(vehicleReferenceID);
        }
    }
    
    public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        ParkingSpace parkingSpaceByIndex = this.GetParkingSpaceByIndex(parkingSpaceIndex);
        if (parkingSpaceByIndex != null)
        {
            parkingSpaceByIndex.Unoccupy();
        }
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
        // No exit path is given; every request gets null.
        return null;
    }

    public void ValidateParkedVehicles()
    {
        for (int i = 0; i < this.parkingSpaces.Count; i++)
        {
            this.parkingSpaces[i].VerifyOccupation(5f);
        }
    }

    private void EnableDisableFluidLine(int parkingSpaceIndex, bool status)
    {
        parkingSpaceIndex = Utils.Clamp(parkingSpaceIndex, 0, this.fluidLines.Length - 1);
        this.fluidLines[parkingSpaceIndex].gameObject.SetActive(this.ShouldShowOnFloor(FloorManager.currentFloor));
        this.fluidLines[parkingSpaceIndex].ToggleEmission(status);
    }

    private void DisableAllFluidLines()
    {
        // Called from Awake so that every line starts with its emission off.
        for (int i = 0; i < this.fluidLines.Length; i++)
        {
            this.EnableDisableFluidLine(i, false);
        }
    }

    public void SetObjectFromSerializer(DeicingFluidDepotSerializable deicingFluidDepotSerializable)
    {
        base.SetObjectFromSerializer(deicingFluidDepotSerializable);
        this.isOffloadingDeicingFluid = deicingFluidDepotSerializable.isOffloadingDeicingFluid;
        this.isLoadingDeicingFluid = deicingFluidDepotSerializable.isLoadingDeicingFluid;
        this.RefillAtPercentage = deicingFluidDepotSerializable.refillAtPercentage;
        this.RefillMaxPercentage = deicingFluidDepotSerializable.refillMaxPercentage;
        this.depotCapacityLiters = deicingFluidDepotSerializable.depotCapacityLiters;
        this.currentDeicingFluidLevelLiters = deicingFluidDepotSerializable.currentDeicingFluidLevelLiters;
        // Saved occupants are restored by position, so the saved list must not be longer than
        // parkingSpaces.
        for (int i = 0; i < deicingFluidDepotSerializable.parkingSpaceOccupierReferenceIDs.Count; i++)
        {
            this.parkingSpaces[i].Occupy(deicingFluidDepotSerializable.parkingSpaceOccupierReferenceIDs[i]);
        }
    }

    public bool IsMultiCompatible(IMultiSelectable other)
    {
        // Multi-selection groups only other de-icing depots.
        return other is DeicingFluidDepotController;
    }

    public void HighlightSelected(bool status)
    {
        // The selection highlight reuses the placement overlay.
        this.overlay.TogglePlacementOverlay(status, false);
    }

    [Space]
    [Header("--- De-icing Fluid Depot ---")]
    public bool isOffloadingDeicingFluid;
    public bool isLoadingDeicingFluid;
    private RoadConnectionValidator roadConnectionValidator;
    public List<ParkingSpace> parkingSpaces;
    /// <summary>
    /// In litres; Awake sets it to 50000 unless a save overwrites it.
    /// </summary>
    public float depotCapacityLiters;
    public float currentDeicingFluidLevelLiters;
    private Transform genericVehicleEntryPoint;
    private List<Transform> vehicleEntryPoints;
    public ParticleSystem[] fluidLines;
}
