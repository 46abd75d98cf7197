/*
 * Turns delivered food into meals and hands the meals out to catering trucks. Delivery trucks come
 * in from the public road and unload food through AttemptUnloadObject, which adds to the store and
 * bills the food in batches. The ProduceMeals coroutine turns one unit of food into ten meals each
 * MealPreparationTime seconds while the structure is available. Catering trucks use the service
 * road and take a parking bay, whose index picks their entry path, exit path and loading door.
 * ChangeToPlaced reads the paths and doors from child transforms, so it must run before vehicles
 * ask for routes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CateringDepotController : PlaceableStructure, IVehicleAccessible, IFloor, IPosition, IRoadConnectableObject, ITransportationObject, ITerminalAreaNumber, IShipmentObject, IMultiSelectable, IGameWorldClickHandler, IConnectionObserver
{
	[Space]
	[Header("--- Catering Depot ---")]
	public int storedFood;
	/// <summary>
	/// Backing field for StoredMeals. Writing it directly skips the 0..MaxStoredMeals clamp.
	/// </summary>
	public int storedMeals;
	/// <summary>
	/// Base number of seconds for one meal cycle, before it is divided by ProductionTempo.
	/// </summary>
	const float productionTempo = 20f;
	public float productionTempoModifier = 5f;
	/// <summary>
	/// Set on each ProduceMeals tick. Read by OperationsCost and GetMealProductionStatusMessage.
	/// </summary>
	bool isProducingMeals;

	#region structure properties
	public int MaxStoredFood
	{
		get
		{
			return 10000;
		}
	}

	public int MaxStoredMeals
	{
		get
		{
			return 5000;
		}
	}

	/// <summary>
	/// Fraction of MaxStoredFood; it is saved and restored but not read anywhere in this class.
	/// </summary>
	public float RefillAtPercentage { get; set; } = 0.1f;

	/// <summary>
	/// Fraction of MaxStoredFood that caps deliveries. With 0.5, food is refused once the store
	/// would go above 5000.
	/// </summary>
	public float RefillMaxPercentage { get; set; } = 1f;
	#endregion

	#region IVehicleAccessible properties
	/// <summary>
	/// Empty means free. IsOccupied can clear it when the recorded vehicle is gone or too far away.
	/// </summary>
	public string occupyingObjectReferenceID = "";
	/// <summary>
	/// List position is each bay's index; Awake writes it into every space and the catering path
	/// lists are indexed the same way.
	/// </summary>
	public List<ParkingSpace> parkingSpaces;

	// Path-relevant
	public Transform publicRoadEntryPoint;
	public Transform serviceRoadEntryPoint;
	RoadConnectionValidator publicRoadConnectionValidator;
	RoadConnectionValidator serviceRoadConnectionValidator;

	public List<Transform> deliveryTruckEntryPathList = new List<Transform>();
	public List<Transform> deliveryTruckExitPathList = new List<Transform>();
	/// <summary>
	/// One list of waypoints per catering bay, in the order of the children under
	/// CateringTruckEntryPaths.
	/// </summary>
	public List<List<Transform>> cateringTruckEntryPaths = new List<List<Transform>>();
	public List<List<Transform>> cateringTruckExitPaths = new List<List<Transform>>();

	// Export functionality
	Transform deliveryOffloadPosition;
	Transform deliveryDoor;
	Transform[] cateringLoadingDoors;

	// Statistics
	int currentQuantity;
	#endregion

	#region structure properties	
	public List<ParkingSpace> ParkingSpaces
	{
		get
		{
			return parkingSpaces;
		}
	}

	public int MaxCapacity
	{
		get
		{
			return parkingSpaces.Count;
		}
	}

	/// <summary>
	/// Counts the spaces whose occupier ID is non-empty.
	/// </summary>
	public int CurrentParkedVehicles
	{
		get
		{
			int vehiclesParked = 0;
			for (int i = 0; i < parkingSpaces.Count; i++)
			{
				if (!parkingSpaces[i].OccupyingVehicleReferenceID.Equals(""))
				{
					vehiclesParked++;
				}
			}

			return vehiclesParked;
		}
	}

	/// <summary>
	/// While meals are being produced, cost scales with tempo. With operationsCost 100 and tempo 5,
	/// it charges 500; when idle, it charges 100.
	/// </summary>
	public override float OperationsCost
	{
		get
		{
			if (!isProducingMeals)
			{
				return operationsCost;
			}
			else
			{
				return operationsCost * ProductionTempo;
			}
		}
	}

	/// <summary>
	/// With 2 spaces and 1 taken this is 0.5; with no spaces the float division is 0/0 and gives
	/// NaN.
	/// </summary>
	public float CapacityRatio
	{
		get
		{
			return (float)CurrentParkedVehicles / MaxCapacity;
		}
	}

	public int RemainingCapacity
	{
		get
		{
			return MaxCapacity - CurrentParkedVehicles;
		}
	}

	public bool YieldForVehicleInMotion
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Last effect state sent to the child handlers. It starts true, so the first idle tick
	/// switches the effects off.
	/// </summary>
	bool forceStatus = true;

	public bool VehicleInMotion { get; set; }

	public bool ExitPointOccupied { get; set; }

	public Transform ExitRestorePoint
	{
		get
		{
			return null;
		}
	}

	public float ProductionTempo
	{
		get
		{
			return productionTempoModifier;
		}
		set
		{
			// The lower bound of 1 keeps MealPreparationTime from dividing by zero or going above
			// 20 seconds.
			productionTempoModifier = Utils.RoundToNearest(Utils.ClampMin(value, 1f), 1f);
		}
	}

	public float MealPreparationTime
	{
		get
		{
			// Seconds per production cycle. At tempo 5 this is 20 / 5 = 4 seconds; at tempo 1 it
			// is 20 seconds.
			return productionTempo / ProductionTempo;
		}
	}

	public bool UseAlternativeEntry
	{
		get
		{
			return false;
		}
	}

	public bool StaffOnlyParking
	{
		get
		{
			return true;
		}
	}
	#endregion

	#region serializable variables
	public int StoredMeals
	{
		get
		{
			return storedMeals;
		}
		set
		{
			storedMeals = Utils.Clamp(value, 0, MaxStoredMeals);
		}
	}

	public int StoredFood
	{
		get
		{
			return storedFood;
		}
		set
		{
			storedFood = Utils.Clamp(value, 0, MaxStoredFood);
		}
	}
	#endregion
	#region custom getters
	public string CustomMaxStoredFood
	{
		get
		{
			// The delivery cap as a display string. At 0.75 it rounds 7500 and formats it with
			// group separators.
			return Utils.RoundToIntLikeANormalPerson(RefillMaxPercentage * MaxStoredFood).ToString("N0");
		}
	}
	#endregion

	#region IVehicleAccessible Properties
	public Enums.VehicleParkingObjectType ParkingObjectType
	{
		get
		{
			return Enums.VehicleParkingObjectType.GeneircJobTaskObject;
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
			return Enums.VehicleType.DeliveryTruck;
		}
	}

	public Enums.VehicleSubType RequestingVehicleSubType
	{
		get
		{
			return Enums.VehicleSubType.Unspecified;
		}
	}
	#endregion

	void Awake()
	{
		base.Awake();

		for (int i = 0; i < parkingSpaces.Count; i++)
		{
			(parkingSpaces[i]).index = i;

			if(parkingSpaces[i].transform == null)
			{
				// A space with no transform uses the service road entry point as its location.
				parkingSpaces[i].transform = serviceRoadEntryPoint;
			}
		}

		// Each validator checks the connectors under its named child against roads of one type on
		// this floor.
		publicRoadConnectionValidator = new RoadConnectionValidator(Enums.RoadType.PublicRoad, GetFloor, transform.Find("PublicRoadConnectors"));
		serviceRoadConnectionValidator = new RoadConnectionValidator(Enums.RoadType.ServiceRoad, GetFloor, transform.Find("ServiceRoadConnectors"));

		occupyingObjectReferenceID = "";
	}

	// Use this for initialization
	void Start()
	{
		base.Start();
	}

	public override void ChangeToPlaced(bool setFolder)
	{
		base.ChangeToPlaced(setFolder);

		// Validator observers are tied to this structure's show/hide, so connector visuals follow
		// its visibility.
		SubscribeToShowHide(publicRoadConnectionValidator.SubscribeToObserver());
		SubscribeToShowHide(serviceRoadConnectionValidator.SubscribeToObserver());

		Transform pathPositions = transform.Find("LocationPoints");

		publicRoadEntryPoint = pathPositions.Find("PublicRoadEntryPoint");
		serviceRoadEntryPoint = pathPositions.Find("ServiceRoadEntryPoint");

		Transform deliveryTruckEntryPath = pathPositions.Find("DeliveryTruckEntryPath");
		// Children are added in hierarchy order, so the last child is the exit and
		// parking-rotation reference point.
		for (int i = 0; i < deliveryTruckEntryPath.childCount; i++)
		{
			deliveryTruckEntryPathList.Add(deliveryTruckEntryPath.GetChild(i));
		}

		Transform deliveryTruckExitPath = pathPositions.Find("DeliveryTruckExitPath");
		for (int i = 0; i < deliveryTruckExitPath.childCount; i++)
		{
			deliveryTruckExitPathList.Add(deliveryTruckExitPath.GetChild(i));
		}

		Transform cateringTruckEntryPathParent = pathPositions.Find("CateringTruckEntryPaths");
		// Outer index i is the bay index, so child order under CateringTruckEntryPaths must match
		// parkingSpaces order.
		for (int i = 0; i < cateringTruckEntryPathParent.childCount; i++)
		{
			cateringTruckEntryPaths.Add(new List<Transform>());

			for (int j = 0; j < cateringTruckEntryPathParent.GetChild(i).childCount; j++)
			{
				cateringTruckEntryPaths[i].Add(cateringTruckEntryPathParent.GetChild(i).GetChild(j));
			}
		}

		Transform cateringTruckExitPathParent = pathPositions.Find("CateringTruckExitPaths");
		for (int i = 0; i < cateringTruckExitPathParent.childCount; i++)
		{
			cateringTruckExitPaths.Add(new List<Transform>());

			for (int j = 0; j < cateringTruckExitPathParent.GetChild(i).childCount; j++)
			{
				cateringTruckExitPaths[i].Add(cateringTruckExitPathParent.GetChild(i).GetChild(j));
			}
		}

		deliveryOffloadPosition = pathPositions.Find("DeliveryOffloadPosition");

		Transform doorParent = spriteTransform.Find("Doors");
		deliveryDoor = doorParent.Find("DeliveryDoor");
		// Every child of Doors is collected. StartMealLoadingProcess indexes this array at bay
		// index + 1.
		cateringLoadingDoors = Utils.GetTransformsFromParent(doorParent);

		// A structure loaded already built never passes through ChangeToBuilt, so production
		// starts here instead.
		if (isBuilt && spawnFromSerializable)
		{
			StartCoroutine(ProduceMeals());
		}

		ConnectionManager.Instance.SubscribeGenericConnectableObject(this);
	}

	public override void ChangeToBuilt(bool activateOnBuild)
	{
		base.ChangeToBuilt(activateOnBuild);

		// Starts the production loop once construction finishes, then lets BusinessController
		// decide on a food shipment.
		StartCoroutine(ProduceMeals());
		BusinessController.Instance.CheckIfCateringFoodShipmentShouldBeGenerated();
	}

	public void CheckConnections()
	{
		publicRoadConnectionValidator.CheckIfConnected(shouldBeVisible);
		serviceRoadConnectionValidator.CheckIfConnected(shouldBeVisible);
	}

	public bool IsConnected()
	{
		// Both roads are needed for a full connection; IsAccessible needs only the public road,
		// IsAvailable either one.
		return publicRoadConnectionValidator.IsConnected && serviceRoadConnectionValidator.IsConnected;
	}

	public override bool IsAccessible()
	{
		return publicRoadConnectionValidator.IsConnected;
	}

	public override void Remove()
	{
		ConnectionManager.Instance.Unsubscribe(this);

		base.Remove();
	}

	public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex)
	{
		// Unity's overloaded equality makes this true for a destroyed component, so destroyed
		// depots return zero instead of touching transforms.
		if (this == null)
		{
			return Vector3.zero;
		}

		switch (travelDirection)
		{
			case Enums.TravelDirection.Arrival:
				// Delivery trucks (and All) arrive at the public road entry; catering trucks
				// arrive at the service road entry.
				switch (vehicleType)
				{
					case Enums.VehicleType.DeliveryTruck:
					case Enums.VehicleType.All: return publicRoadEntryPoint.position;
					case Enums.VehicleType.CateringTruck: return serviceRoadEntryPoint.position;
					default: return transform.position;
				}
			case Enums.TravelDirection.Departure:
				switch (vehicleType)
				{
					// The last waypoint of the delivery exit path.
					case Enums.VehicleType.DeliveryTruck: return deliveryTruckExitPathList[deliveryTruckExitPathList.Count - 1].position;
					// Catering trucks leave via the last point of their own bay's exit path.
					case Enums.VehicleType.CateringTruck: return cateringTruckExitPaths[parkingSpaceIndex][cateringTruckExitPaths[parkingSpaceIndex].Count - 1].position;
					default: return transform.position;
				}
			default: return transform.position;
		}
	}

	public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition, bool getPathToWaitArea)
	{
		switch (vehicleType)
		{
			// The same shared waypoint list is handed to every delivery truck.
			case Enums.VehicleType.DeliveryTruck: return new VehicleNonNodePath(deliveryTruckEntryPathList, 3);
			case Enums.VehicleType.CateringTruck:
				{
					// A new list is built so the bay's parking transform can be appended as the
					// final stop without changing the stored path.
					List<Transform> path = new List<Transform>();
					path.AddRange(cateringTruckEntryPaths[parkingSpaceIndex]);
					path.Add(GetParkingSpaceByIndex(parkingSpaceIndex).transform);

					return new VehicleNonNodePath(path, 3);
				}
			default: return null;
		}
	}

	public Transform GetWaitAreaPosition(Enums.VehicleType vehicleType, int assignedParkingSpaceIndex = 0)
	{
		return transform;
	}

	public int OccupyAvailableParkingSpaceIndex(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
	{
		for (int i = 0; i < parkingSpaces.Count; i++)
		{
			// The first space that reports free is taken. The loop returns -1 when all are
			// occupied.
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
		int availableParkingSpaceIndex = OccupyAvailableParkingSpaceIndex(vehicleReferenceID, vehicleType, overrideSelfCheck);
		// Index -1 means no free space, which becomes null here.
		if (availableParkingSpaceIndex > -1)
		{
			return GetParkingSpaceByIndex(availableParkingSpaceIndex);
		}

		return null;
	}

	public ParkingSpace GetParkingSpaceByIndex(int parkingSpaceIndex)
	{
		// Out-of-range indices, including -1, give null instead of throwing.
		if (parkingSpaceIndex > -1 && parkingSpaceIndex < parkingSpaces.Count)
		{
			return parkingSpaces[parkingSpaceIndex];
		}
		else
		{
			return null;
		}
	}

	public Vector3 GetVehicleParkingRotation()
	{
		// Parked vehicles face the same way as the last delivery entry waypoint, whichever bay
		// they use.
		return deliveryTruckEntryPathList[deliveryTruckEntryPathList.Count - 1].eulerAngles;
	}

	public void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex)
	{
		
	}

	public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
	{
		
	}

	public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
	{
		// An invalid index does nothing.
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

	public VehicleNonNodePath GetExitPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition)
	{
		switch (vehicleType)
		{
			// Exit paths carry no extra step and use -1 in the place where entry paths use 3.
			case Enums.VehicleType.DeliveryTruck: return new VehicleNonNodePath(deliveryTruckExitPathList, -1);
			case Enums.VehicleType.CateringTruck: return new VehicleNonNodePath(cateringTruckExitPaths[parkingSpaceIndex], -1);
			default: return null;
		}
	}

	public void ValidateParkedVehicles()
	{
		for (int i = 0; i < parkingSpaces.Count; i++)
		{
			parkingSpaces[i].VerifyOccupation(5f);
		}
	}

	public bool IsOccupied(string occupyingObjectReferenceID, bool overrideSelfCheck = false)
	{
		// Free when no ID is held, or when the caller already holds it (unless overrideSelfCheck
		// is set).
		if(string.IsNullOrEmpty(this.occupyingObjectReferenceID) || (!overrideSelfCheck && this.occupyingObjectReferenceID.Equals(occupyingObjectReferenceID)))
		{
			return false;
		}

		VehicleController occupierController = TrafficController.Instance.GetVehicleByReferenceID<VehicleController>(this.occupyingObjectReferenceID);

		// Imperative fallback we check this
		if (this == null)
		{
			return false;
		}

		// The holder counts only if it still exists and is within 25 units. Otherwise the stale
		// claim is cleared here, as a side effect of the query.
		if (occupierController != null && Utils.GetDistance(Position, occupierController.Position) <= 25f)
		{
			return true;
		}
		else
		{
			this.occupyingObjectReferenceID = "";
			return false;
		}
	}

	public void Occupy(string occupyingObjectReferenceID)
	{
		// The first claimant wins; later calls leave an existing holder in place.
		if(this.occupyingObjectReferenceID.Equals(""))
		{
			this.occupyingObjectReferenceID = occupyingObjectReferenceID;
		}
	}

	public void Unoccupy(string occupyingObjectReferenceID)
	{
		// Only the current holder can release the claim.
		if(this.occupyingObjectReferenceID.Equals(occupyingObjectReferenceID))
		{
			this.occupyingObjectReferenceID = "";
		}
	}

	public override bool IsAvailable()
	{
		return (publicRoadConnectionValidator.IsConnected || serviceRoadConnectionValidator.IsConnected) && base.IsAvailable();
	}

	public bool AttemptUnloadObject(Enums.DeliveryContainerType containerType, Enums.DeliveryContentType contentType, int quantity)
	{	
		// Accepts only food in roll containers that fits under the cap. With cap 10000, 9990
		// stored and 20 offered, 10010 is over the cap, so it is refused.
		if (containerType == Enums.DeliveryContainerType.RollContainer && contentType == Enums.DeliveryContentType.Food && StoredFood + quantity <= (RefillMaxPercentage * MaxStoredFood))
		{
			StoredFood += quantity;
			currentQuantity += quantity;

			// Bills in 500-unit batches. Two 250 loads reach 500 and are paid; uneven amounts wait
			// until a refusal flushes them.
			if (currentQuantity % 500 == 0)
			{
				if (currentQuantity > 0)
				{
					BusinessController.Instance.PayForCateringFood(currentQuantity, this);
				}

				currentQuantity = 0;
			}

			return true;
		}
		else
		{
			// A refusal ends the delivery, so any food not yet billed is paid for now.
			if (currentQuantity > 0)
			{
				BusinessController.Instance.PayForCateringFood(currentQuantity, this);
			}

			currentQuantity = 0;

			return false;
		}
	}

	IEnumerator ProduceMeals()
	{
		while (true)
		{
			// Uses the base availability, so road connection does not gate production. Producing
			// needs food and spare meal room.
			isProducingMeals = base.IsAvailable() && StoredFood > 0 && StoredMeals < MaxStoredMeals;

			if (isProducingMeals)
			{
				// One food becomes ten meals; the setter clamps, so 4995 stored becomes 5000, not
				// 5005.
				StoredMeals += 10;
				StoredFood--;
			}

			EnableDisableMealProductionEffects(isProducingMeals);

			// Re-reads the wait each cycle, so tempo changes apply from the next tick.
			yield return new WaitForSeconds(MealPreparationTime);
		}
	}

	void EnableDisableMealProductionEffects(bool status)
	{
		// Sends to the child handlers only when the state changes and the structure is built.
		if (status != forceStatus && isBuilt)
		{
			GetComponentInChildren<ObjectEffectHandler>()?.ForceEffects(status);
			GetComponentInChildren<ObjectAudioHandler>()?.ForceEffects(status);
			GetComponentInChildren<ObjectAnimationHandler>()?.ForceEffects(status);

			forceStatus = status;
		}
	}

	public void EnableDisableDeliveryTransferEffect(int parkingSpaceIndex, bool status)
	{
		if (parkingSpaceIndex == -1)
		{
			// Index -1 means the delivery door; otherwise the bay's loading door. Doors are hidden
			// while a transfer runs.
			Utils.AttemptEnableDisableGameObject(deliveryDoor.gameObject, !status);
		}
		else
		{
			Utils.AttemptEnableDisableGameObject(cateringLoadingDoors[parkingSpaceIndex].gameObject, !status);
		}
	}

	public void StartMealLoadingProcess(CateringTruckController cateringTruck, int parkingSpaceIndex, float quantityToLoad)
	{
		// Shifts the bay index by one; the shifted value picks the door here and is passed to the
		// coroutine, which uses it again to restore the door.
		parkingSpaceIndex++;
		// Stays true until SimulateMealLoadingProcess finishes.
		cateringTruck.vehicleModel.goodsTransferInProgress = true;

		EnableDisableDeliveryTransferEffect(parkingSpaceIndex, true);

		StartCoroutine(SimulateMealLoadingProcess(cateringTruck, Utils.GetPositionBehind(cateringLoadingDoors[parkingSpaceIndex], true, 1f, false, Floor), parkingSpaceIndex, quantityToLoad));
	}

	IEnumerator SimulateMealLoadingProcess(CateringTruckController cateringTruck, Vector3 goodsSpawnPosition, int parkingSpaceIndex, float quantityToLoad)
	{
		bool isAllowedToSwitchCateringDepot = false;

		while (true)
		{
			// When empty, the depot releases the truck if another depot is available; otherwise it
			// waits 5 seconds and checks again.
			if (StoredMeals <= 0)
			{
				CateringDepotController availableCateringDepot = BuildingController.Instance.GetAvailableCateringDepot(transform.position, cateringTruck.AssignedTerminalNbr);

				if (availableCateringDepot != null)
				{
					isAllowedToSwitchCateringDepot = true;
					break;
				}
				else
				{
					yield return Utils.fiveSecondWait;
				}
			}

			// Stops when the truck is gone or no longer airport-owned, is full, has its requested
			// quantity, or may switch depots.
			if (cateringTruck == null || !cateringTruck.vehicleModel.isOwnedByAirport || cateringTruck.GetGoodsLoadPercentage() >= 1f || cateringTruck.vehicleModel.currentQuantityLoadedGoods >= quantityToLoad || isAllowedToSwitchCateringDepot)
			{
				break;
			}

			if (StoredMeals > 0)
			{
				GoodsController goodsController = AirportDeliveryController.Instance.GetShipmentGoods(Enums.DeliveryContainerType.MealCart, Enums.DeliveryContentType.Food);
				// Each meal cart spawns up to 0.5 units off the point behind the door, with a
				// random rotation, then flies to a random cargo door.
				goodsController.Position = new Vector3(Utils.RandomRangeF(goodsSpawnPosition.x - 0.5f, goodsSpawnPosition.x + 0.5f), Utils.RandomRangeF(goodsSpawnPosition.y - 0.5f, goodsSpawnPosition.y + 0.5f));
				goodsController.moveData.rotation.eulerAngles = new Vector3(0, 0, Utils.RandomRangeI(0, 359));
				goodsController.Launch();

				StartCoroutine(goodsController.DeliverToTransitObject(cateringTruck.doorManager.GetRandomCargoDoorPos().position, false, true));

				StoredMeals--;
				cateringTruck.vehicleModel.currentQuantityLoadedGoods++;

				// About 0.1–0.15 seconds per meal, so 100 meals take roughly 10–15 seconds.
				yield return new WaitForSeconds(Utils.RandomRangeF(0.1f, 0.15f));
			}
		}

		// The truck may have been destroyed while loading, so the flag is cleared only if it still
		// exists.
		if (cateringTruck != null)
		{
			cateringTruck.vehicleModel.goodsTransferInProgress = false;
		}

		// Shows the door again, using the same shifted index.
		EnableDisableDeliveryTransferEffect(parkingSpaceIndex, false);
	}

	#region IMultiSelectable
	public bool IsMultiCompatible(IMultiSelectable other)
	{
		return other is CateringDepotController;
	}

	public void HighlightSelected(bool status)
	{
		overlay.TogglePlacementOverlay(status, false);
	}
	#endregion

	#region Statistics
	public float GetTotalFoodStorageLoadInPercent()
	{
		// Returns a fraction, not a percent: 2500 food gives 0.25.
		if (StoredFood != 0)
		{
			return (float)StoredFood / (float)MaxStoredFood;
		}

		return 0;
	}

	public float GetTotalMealStorageLoadInPercent()
	{
		if (StoredMeals != 0)
		{
			return (float)StoredMeals / (float)MaxStoredMeals;
		}

		return 0;
	}

	public int GetExpectedCateringTrucks()
	{
		// Scans every vehicle and counts the catering trucks whose current depot is this one.
		VehicleController[] vehicles = TrafficController.Instance.GetAllVehicles();
		int nbrOfCateringTrucks = 0;

		for (int i = 0; i < vehicles.Length; i++)
		{
			if (vehicles[i].vehicleModel.vehicleType == Enums.VehicleType.CateringTruck)
			{
				if (vehicles[i] is CateringTruckController cateringTruckController && cateringTruckController.currentCateringDepot == this)
				{
					nbrOfCateringTrucks++;
				}
			}
		}

		return nbrOfCateringTrucks;
	}

	public Enums.RoadType GetConnectedRoadType()
	{
		return publicRoadConnectionValidator.GetConnectedRoadType();
	}

	public int GetNbrOfObjectsToLoad()
	{
		return 0;
	}

	public int GetNbrOfObjectsBeingLoaded()
	{
		return 0;
	}

	public void VerifyLoadingObjects()
	{
		
	}

	public void StartGoodsLoadingProcess(VehicleController vehicleController, int parkingSpaceIndex, Shipment shipment)
	{
		
	}

	public Vector3 GetDeliveryTransferPosition()
	{
		return deliveryOffloadPosition.position;
	}

	public string GetMealProductionStatusMessage()
	{
		// Checks run in priority order: producing first, then unavailable, meals full, no food,
		// then the general fallback.
		if (isProducingMeals)
		{
			return LocalizationManager.GetLocalizedValue("CateringDepotController.cs.key.0");
		}

		if (!base.IsAvailable())
		{
			return LocalizationManager.GetLocalizedValue("FuelDepotUI.cs.key.6");
		}
		
		if (StoredMeals == MaxStoredMeals)
		{
			return LocalizationManager.GetLocalizedValue("CateringDepotController.cs.key.1");
		}

		if (StoredFood == 0)
		{
			return LocalizationManager.GetLocalizedValue("CateringDepotController.cs.key.2");
		}

		return LocalizationManager.GetLocalizedValue("CateringDepotController.cs.key.3");
	}

	/// <summary>
	/// With a cap of 0.8 and 8000 of 10000 stored, 0.8 &lt; 0.8 is false, so shipments are no
	/// longer wanted.
	/// </summary>
	public bool IsIncomingShipmentStillDesired()
	{
		// Shipments are refused once the store reaches the RefillMaxPercentage cap.
		return GetTotalFoodStorageLoadInPercent() < RefillMaxPercentage;
	}
	#endregion

	#region Serializer
	public void SetObjectFromSerializer(CateringDepotSerializable cateringDepotSerializable)
	{
		base.SetObjectFromSerializer(cateringDepotSerializable);

		// The values go through the clamping setters, so stored amounts and tempo are brought back
		// into range on load.
		StoredFood = cateringDepotSerializable.storedFood;
		StoredMeals = cateringDepotSerializable.storedMeals;
		ProductionTempo = cateringDepotSerializable.productionTempoModifier;
		occupyingObjectReferenceID = cateringDepotSerializable.occupyingObjectReferenceID;
		RefillAtPercentage = cateringDepotSerializable.refillAtPercentage;
		RefillMaxPercentage = cateringDepotSerializable.refillMaxPercentage;

		// Occupiers are applied by list position, in the order SetObjectForSerializer wrote them.
		for (int i = 0; i < cateringDepotSerializable.parkingSpaceOccupierReferenceIDs.Count; i++)
		{
			parkingSpaces[i].Occupy(cateringDepotSerializable.parkingSpaceOccupierReferenceIDs[i]);
		}
	}
	#endregion
}
