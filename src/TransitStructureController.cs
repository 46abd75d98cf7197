/*
 * Runs a placeable transit stop where people queue, board and leave, vehicles park, and people
 * arrive by subway. Awake collects child location points, and in the vehicle-accessible case also
 * builds a road-connection validator and the vehicle paths. ChangeToPlaced subscribes the stop to
 * the time and connection managers, and Remove undoes both subscriptions. The entrySide field
 * picks the normal or the alternative vehicle paths and mirrors the markers to match. Person
 * movement is tracked as reference-ID lists: AddPersonToBoardingList moves an ID from the queue to
 * the boarding list, and RequestBoarding takes it off. personCounter and hoursCounted feed an
 * hourly average that resets every twelve hours.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using System;

public class TransitStructureController : PlaceableStructure, IObjectConnectable, IRoadConnectableObject, IVehicleAccessible, IFloor, IPosition, IPersonTransportationObject, ITransportationObject, ITerminalAreaNumber, IMultiSelectable, IGameWorldClickHandler, IAreaObject, IObserverHoursTime, IConnectionObserver
{
	/// <summary>
	/// entrySide is 0 for the normal side and 1 for the alternative side; any other value selects
	/// the alternative paths but moves no markers in ToggleEntryPoints.
	/// </summary>
	[Header("--- Person Transit Structure ---")]
	// Using IObjectConnectable
	public Enums.SpecificZoneType specificZoneType = Enums.SpecificZoneType.None;
	// Using IVehicleAccessible
	public bool isVehicleAccessible;
	public Enums.RoadType connectingRoadType;
	public bool hasAudioEffect;
	public byte entrySide;
	private Transform sign;
	private SpriteRenderer arrow;
	public Transform[] personBoardingPoints;
	private Transform personAssemblyPoint;
	public Transform[] personDeboardingPoints;
	private Transform vehicleEntryPoint;
	private Transform vehicleAlternativeEntryPoint;
	private Transform[] vehicleEntryPath;
	private Transform[] vehicleAlternativeEntryPath;
	private Transform[] vehicleExitPath;
	private Transform[] vehicleAlternativeExitPath;
	protected RoadConnectionValidator roadConnectionValidator;
	public Enums.VehicleClassType vehicleClassTypeAllowedToPark;
	public List<ParkingSpace> parkingSpaces;
	public List<Transform> parkingSpaceEntryPoints;
	private AudioSource audioSource;
	/// <summary>
	/// An empty string means no vehicle holds the stop; Occupy, Unoccupy, ForceUnoccupy and
	/// IsOccupied are the only methods here that change it.
	/// </summary>
	public string occupyingObjectReferenceID = "";
	public List<string> currentlyQueueingPersonReferenceIDs = new List<string>();
	public List<string> currentlyBoardingPersonReferenceIDs = new List<string>();
	public List<string> connectedBoardingDeskReferenceIDs = new List<string>();
	/// <summary>
	/// Recomputed in NotifyHourHasPassed from personCounter, which RequestBoarding and each subway
	/// arrival increment.
	/// </summary>
	public int averagePersonsPerHour;
	private int personCounter;
	private int hoursCounted;
	/// <summary>
	/// Counts consecutive CheckConnections calls made while the queue is full; it returns to zero
	/// once there is room again.
	/// </summary>
	private int timerToSpawnNotification;
	private Transform tempDeboardPosition;
	/// <summary>
	/// A reused scratch list for ValidateBoardingList, so entries are not removed from the list
	/// being walked; it is cleared after each use.
	/// </summary>
	private readonly List<string> referenceIDsToRemove = new List<string>();

	public bool UseAlternativeEntry
	{
		get
		{
			return entrySide == 1;
		}
	}
	// Using IPersonTransportationObject
	public Enums.VehicleType RequestingVehicleType
	{
		get
		{
			// Car and taxi stops request a person car, bus stops a bus, contractor sites a
			// shuttle, and every other structure type falls through to a delivery truck.
			if (structureType == Enums.StructureType.CarStop || structureType == Enums.StructureType.TaxiStop)
			{
				return Enums.VehicleType.PersonCar;
			}
			else if (structureType == Enums.StructureType.BusStop)
			{
				return Enums.VehicleType.Bus;
			}
			else if (structureType == Enums.StructureType.ContractorTransferSite)
			{
				return Enums.VehicleType.ContractorShuttle;
			}
			else
			{
				return Enums.VehicleType.DeliveryTruck;
			}
		}
	}
	public Enums.VehicleSubType RequestingVehicleSubType
	{
		get
		{
			if (structureType == Enums.StructureType.TaxiStop)
			{
				return Enums.VehicleSubType.Taxi;
			}
			else
			{
				return Enums.VehicleSubType.Unspecified;
			}
		}
	}
	public virtual int MaxObjectsToLoad
	{
		get
		{
			// The airside shuttle bus stop lets 250 people queue before CanLoadObjects turns
			// false; every other type allows 15.
			if (structureType == Enums.StructureType.AirsideShuttleBusStop)
			{
				return 250;
			}
			return 15;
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
			return vehicleClassTypeAllowedToPark;
		}
	}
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
	public int CurrentParkedVehicles
	{
		get
		{
			// A parking space counts as taken when its occupying vehicle ID is not the empty
			// string.
			int currentCapacity = 0;
			for (int parkingSpace = 0; parkingSpace < parkingSpaces.Count; parkingSpace++)
			{
				if (!parkingSpaces[parkingSpace].OccupyingVehicleReferenceID.Equals(""))
				{
					currentCapacity += 1;
				}
			}
			return currentCapacity;
		}
	}
	public float CapacityRatio
	{
		get
		{
			// With an empty parkingSpaces list this is 0f/0f, which gives NaN in float arithmetic.
			return (float)CurrentParkedVehicles / (float)MaxCapacity;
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
	public bool VehicleInMotion
	{
		get;
		set;
	}
	public bool ExitPointOccupied
	{
		get;
		set;
	}
	public Transform ExitRestorePoint
	{
		get
		{
			return transform;
		}
	}
	public bool IsActivated
	{
		get
		{
			return isActivated;
		}
	}
	public string OccupyingObjectReferenceID
	{
		get
		{
			return occupyingObjectReferenceID;
		}
	}
	public Enums.StructureType StructureType
	{
		get
		{
			return structureType;
		}
	}
	public bool StaffOnlyParking
	{
		get
		{
			return false;
		}
	}
    public override bool IsPlanned
    {
        get
        {
            // Contractor transfer sites and delivery sites always report as not planned; the
            // setter still stores the value in the base class.
            if (structureType == Enums.StructureType.ContractorTransferSite || structureType == Enums.StructureType.DeliverySite)
            {
                return false;
            }
            return base.IsPlanned;
        }
        set
        {
            base.IsPlanned = value;
        }
    }

    protected void Awake()
	{
		base.Awake();
		currentlyQueueingPersonReferenceIDs = new List<string>();
		currentlyBoardingPersonReferenceIDs = new List<string>();
		occupyingObjectReferenceID = "";
		// LocationPoints must exist as a child, since locationPoints is used below without a null
		// check.
		Transform locationPoints = transform.Find("LocationPoints");
		// A single boarding or deboarding child replaces the inspector-assigned array with a
		// one-element array; when the child is absent, the serialized array is kept.
		if (locationPoints.Find("PersonBoardingPoint") != null)
		{
			personBoardingPoints = new Transform[] { locationPoints.Find("PersonBoardingPoint") };
		}
		personAssemblyPoint = locationPoints.Find("PersonAssemblyPoint");
		if (locationPoints.Find("PersonDeboardingPoint") != null)
		{
			personDeboardingPoints = new Transform[] { locationPoints.Find("PersonDeboardingPoint") };
		}
		if (isVehicleAccessible)
		{
			sign = spriteTransform.Find("Sign");
			arrow = spriteTransform.Find("RoadMarkings").Find("Arrow").GetComponent<SpriteRenderer>();
			// GetFloor is passed as a delegate, so the validator can read the current floor each
			// time it needs it rather than a value fixed at Awake.
			roadConnectionValidator = new RoadConnectionValidator(connectingRoadType, new Func<int>(GetFloor),
			new GameObject[] {transform.Find("RoadConnector1").gameObject, transform.Find("RoadConnector2").gameObject});
			vehicleEntryPoint = locationPoints.Find("VehicleEntryPoint");
			vehicleAlternativeEntryPoint = locationPoints.Find("VehicleAlternativeEntryPoint");
			vehicleEntryPath = Utils.GetTransformsFromParent(locationPoints.Find("VehicleEntryPath"));
			vehicleAlternativeEntryPath = Utils.GetTransformsFromParent(locationPoints.Find("VehicleAlternativeEntryPath"));
			vehicleExitPath = Utils.GetTransformsFromParent(locationPoints.Find("VehicleExitPath"));
			vehicleAlternativeExitPath = Utils.GetTransformsFromParent(locationPoints.Find("VehicleAlternativeExitPath"));
		}
		if (hasAudioEffect)
		{
			audioSource = GetComponentInChildren<AudioSource>();
		}
	}

	private void Start()
	{
		base.Start();
		if (isVehicleAccessible)
		{
			// Runs the first road check once at start; without it, IsAvailable would rely on the
			// validator's initial state until something else calls CheckConnections.
			CheckConnections();
		}
	}

	public override void ChangeToPlaced(bool setFolder)
	{
		base.ChangeToPlaced(setFolder);
		// Zone typing and area creation happen only on a fresh placement; structures restored from
		// a save skip them.
		if (!spawnFromSerializable)
		{
			boundary.SetZoneTypeFromBoundary(Floor);
			AreaManager<ZoneArea>.CreateArea(FloorPosition);
            AreaManager<GenericArea>.CreateArea(FloorPosition);
		}
		// A subway entrance loaded from a save as already built restarts its arrival coroutine
		// here, because ChangeToBuilt does not run for it on load.
		if (structureType == Enums.StructureType.SubwayEntrance && isBuilt && spawnFromSerializable)
		{
			StartCoroutine(DeboardArrivingPersons());
		}
		if (roadConnectionValidator != null)
		{
			SubscribeToShowHide(roadConnectionValidator.SubscribeToObserver());
		}
		// Loaded structures re-apply their saved side so the sign, arrow and person points match
		// entrySide.
		if (spawnFromSerializable)
		{
			ToggleEntryPoints(entrySide);
		}
		// These subscriptions drive NotifyHourHasPassed and the connection callbacks; Remove must
		// unsubscribe both before the base removal.
		Singleton<TimeController>.Instance.Subscribe(this);
		Singleton<ConnectionManager>.Instance.SubscribeGenericConnectableObject(this);
	}

	public override void ChangeToBuilt(bool activateOnBuild)
	{
		// During a railway signal failure, a subway entrance is built but left inactive, the same
		// rule ToggleActivation enforces for manual activation.
		if (Singleton<IncidentController>.Instance.IsIncidentActive(Enums.IncidentType.RailwaySignalFailure))
		{
			if (structureType == Enums.StructureType.SubwayEntrance)
			{
				activateOnBuild = false;
			}
		}
		base.ChangeToBuilt(activateOnBuild);
		if (structureType == Enums.StructureType.SubwayEntrance)
		{
			StartCoroutine(DeboardArrivingPersons());
		}
		// A new transit structure can make earlier failed transit attempts possible again, so all
		// of them are reset after the build completes.
		Singleton<AirportController>.Instance.ResetAllTransitAttempts();
	}

	public override void Remove()
	{
		Singleton<TimeController>.Instance.Unsubscribe(this);
		Singleton<ConnectionManager>.Instance.Unsubscribe(this);
		base.Remove();
	}

	public override bool CanDemolish()
	{
		// An airside shuttle stop with at least one live boarding-desk connection cannot be
		// demolished; the player sees a message and the base check is skipped.
		if (structureType == Enums.StructureType.AirsideShuttleBusStop)
		{
			if (IsConnectedToBoardingDesk())
			{
				DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("TransitStructureController.cs.key.12"), false, TextAlignmentOptions.Center);
				return false;
			}
		}
		return base.CanDemolish();
	}

	/// <summary>
	/// Prunes stale boarding-desk IDs as a side effect: an ID is dropped when the desk no longer
	/// exists or now points to a different shuttle stop. It returns true only if live links remain.
	/// For example, with two IDs where one desk was deleted, one ID remains and the method returns
	/// true.
	/// </summary>
	private bool IsConnectedToBoardingDesk()
	{
		if (connectedBoardingDeskReferenceIDs.Count > 0)
		{
			List<string> objectsToRemove = new List<string>();
			for (int boardingDesk = 0; boardingDesk < connectedBoardingDeskReferenceIDs.Count; boardingDesk++)
			{
				BoardingDeskController bdc = Singleton<BuildingController>.Instance.GetObjectByReferenceID<BoardingDeskController>(connectedBoardingDeskReferenceIDs[boardingDesk]);
				if (bdc == null || bdc.ConnectedAirsideShuttleBusStop != this)
				{
					objectsToRemove.Add(connectedBoardingDeskReferenceIDs[boardingDesk]);
				}
			}
			for (int r = 0; r < objectsToRemove.Count; r++)
			{
				connectedBoardingDeskReferenceIDs.Remove(objectsToRemove[r]);
			}
			if (connectedBoardingDeskReferenceIDs.Count > 0)
			{
				return true;
			}
			return false;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Mirrors the markers across the local x axis for the chosen side. The sign and the boarding
	/// point sit at negative x for side 0 and positive x for side 1, while the arrow and the
	/// deboarding point sit the other way. For example, a boarding point at x = 0.4 becomes -0.4
	/// when the side is 0. Subway entrances keep a fixed layout and return before entrySide is
	/// stored.
	/// </summary>
	public void ToggleEntryPoints(byte entryPoint)
	{
		if (structureType == Enums.StructureType.SubwayEntrance)
		{
			return;
		}

		entrySide = entryPoint;

		// Sign
		if (sign != null)
		{
			float x = sign.localPosition.x;
			if ((entrySide == 0 && x > 0f) || (entrySide == 1 && x < 0f))
			{
				x *= -1;
				sign.localPosition = Utils.SetX(sign.localPosition, x);
			}
		}
		// Arrow
		if (arrow != null)
		{
            float x = arrow.transform.localPosition.x;
			if ((entrySide == 1 && x > 0f) || (entrySide == 0 && x < 0f))
			{
				x *= -1;
				arrow.transform.localPosition = Utils.SetX(arrow.transform.localPosition, x);
			}
			arrow.flipY = entryPoint == 1;
        }
		// Person boarding point
		float xPos = personBoardingPoints[0].localPosition.x;
		if ((entrySide == 0 && xPos > 0f) || (entrySide == 1 && xPos < 0f))
		{
			xPos *= -1;
			personBoardingPoints[0].localPosition = Utils.SetX(personBoardingPoints[0].localPosition, xPos);
		}
		// Person deboarding point
		float xPos2 = personDeboardingPoints[0].localPosition.x;
		if ((entrySide == 1 && xPos2 > 0f) || (entrySide == 0 && xPos2 < 0f))
		{
			xPos2 *= -1;
			personDeboardingPoints[0].localPosition = Utils.SetX(personDeboardingPoints[0].localPosition, xPos2);
		}

		// Connection consumers are told to refresh because switching sides changes the entry and
		// exit points.
		Singleton<ConnectionManager>.Instance.TriggerUpdate(Enums.ConnectionTriggerType.Generic, false);
	}

	public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
	{
		if (status)
		{
			if (structureType == Enums.StructureType.SubwayEntrance)
			{
				if (Singleton<IncidentController>.Instance.IsIncidentActive(Enums.IncidentType.RailwaySignalFailure))
				{
					DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("TransitStructureController.cs.key.1"), false, TextAlignmentOptions.Center);
					return;
				}
			}
		}
		base.ToggleActivation(status, invokedFromBuild, allowDialog);
	}

	public Vector3 GetVehicleParkingRotation()
	{
		// Vehicles take the rotation of the last node of the active entry path, the node where
		// they end up parked.
		if (entrySide == 0)
		{
			return vehicleEntryPath[vehicleEntryPath.Length - 1].eulerAngles;
		}
		return vehicleAlternativeEntryPath[vehicleAlternativeEntryPath.Length - 1].eulerAngles;
	}

	public Transform GetRandomVehicleCargoPoint(int vehicleParkingSpaceIndex)
	{
		// The cargo point comes from the vehicle currently occupying the stop; the parking-space
		// index is not used. It returns null when there is no occupant or no door manager.
		VehicleController ownVC = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(occupyingObjectReferenceID);
		if (ownVC != null)
		{
			if (ownVC.doorManager != null)
			{
				return ownVC.doorManager.GetRandomCargoDoorPos();
			}
		}
		return null;
	}

	public Transform GetPersonDeboardingPoint(int vehicleParkingSpaceIndex)
	{
		// When the boarding-point array is empty, the structure's own transform is returned.
		// Otherwise the index is clamped into the deboarding array, so a stop with one point sends
		// every parking space to point 0.
		if (personBoardingPoints.Length == 0)
		{
			return transform;
		}
		return personDeboardingPoints[Utils.Clamp(vehicleParkingSpaceIndex, 0, (personDeboardingPoints.Length - 1))];
	}

	public string GetOccupyingObjectReferenceIDByParkingSpaceIndex(int vehicleParkingSpaceIndex)
	{
		return "";
	}

	public Transform GetPersonBoardingPoint(int vehicleParkingSpaceIndex)
	{
		if (personBoardingPoints.Length == 0)
		{
			return transform;
		}
		return personBoardingPoints[Utils.Clamp(vehicleParkingSpaceIndex, 0, (personBoardingPoints.Length - 1))];
	}

	public Transform GetPersonAssemblyPoint()
	{
		return personAssemblyPoint;
	}

	public bool IsConnected()
	{
		// Only valid for vehicle-accessible structures; elsewhere roadConnectionValidator is never
		// created.
		return roadConnectionValidator.IsConnected;
	}

	public Enums.RoadType GetConnectedRoadType()
	{
		// The comparison with null uses Unity's overloaded equality, which also catches a
		// destroyed component.
		if (this == null || roadConnectionValidator == null)
		{
			return Enums.RoadType.Unspecified;
		}
		return roadConnectionValidator.GetConnectedRoadType();
	}

	public int GetNbrOfObjectsToLoad()
	{
		return currentlyQueueingPersonReferenceIDs.Count;
	}

	public int GetNbrOfObjectsBeingLoaded()
	{
		return currentlyBoardingPersonReferenceIDs.Count;
	}

	public bool CanLoadObjects()
	{
		// For example, a bus stop with 15 queuers returns false, and CheckConnections then starts
		// counting toward the max-load notification.
		return (GetNbrOfObjectsToLoad() < MaxObjectsToLoad);
	}

	/// <summary>
	/// Drops boarding IDs whose person no longer exists or is no longer flagged as boarding
	/// transport. Removal happens in a second pass, so the list is not changed while it is being
	/// indexed.
	/// </summary>
	public void VerifyLoadingObjects()
	{
		PersonController pc;
		List<string> objectsToRemove = new List<string>();
		for (int personID = 0; personID < currentlyBoardingPersonReferenceIDs.Count; personID++)
		{
			pc = Singleton<AirportController>.Instance.GetPersonByReferenceID<PersonController>(currentlyBoardingPersonReferenceIDs[personID]);
			if (pc == null || !pc.PersonModel.isBoardingTransport)
			{
				objectsToRemove.Add(currentlyBoardingPersonReferenceIDs[personID]);
			}
		}

		for (int r = 0; r < objectsToRemove.Count; r++)
		{
			currentlyBoardingPersonReferenceIDs.Remove(objectsToRemove[r]);
		}
	}

	public Vector3 GetDeliveryTransferPosition()
	{
		return GetRandomWalkablePositionWithinBorder();
	}

	public bool CanConnectBoardingDesk(Enums.SpecificZoneType zoneType)
	{
		// True when no live boarding desk remains after pruning, or when the requested zone type
		// matches this stop's own type.
		return (!IsConnectedToBoardingDesk() || connectedBoardingDeskReferenceIDs.Count == 0 || zoneType == specificZoneType);
	}

	/// <summary>
	/// Assumes at least one connected desk ID; an empty list makes the index 0 access throw.
	/// </summary>
	public BoardingDeskController GetConnectedBoardingDesk()
	{
		// For now we assume this will return the first in the list
		return Singleton<BuildingController>.Instance.GetObjectByReferenceID<BoardingDeskController>(connectedBoardingDeskReferenceIDs[0]);
	}

	public void SetSpecificZoneType(Enums.SpecificZoneType specificZoneType)
	{
		// You cannot set this type to none if it is connected, you must unconnect first
		if (specificZoneType == Enums.SpecificZoneType.None && connectedBoardingDeskReferenceIDs.Count > 0)
		{
			return;
		}

		// Nothing changes when the type is unchanged. Otherwise the new type is written to every
		// border tile on this floor, international tiles are re-merged, and the international area
		// is updated or reset for those positions.
		if (this.specificZoneType != specificZoneType)
		{
			this.specificZoneType = specificZoneType;
			Vector3[] borderPositions = GetAllBorderPositions();
			SingletonNonDestroy<GridController>.Instance.SetSpecificZoneTypeAtPositions(this.specificZoneType, Floor, borderPositions);
			TileMerger.MergeSpecificZones(Enums.SpecificZoneType.InternationalZone);
			if (specificZoneType == Enums.SpecificZoneType.InternationalZone)
			{
				AreaManager<InternationalArea>.UpdateZoneArea(borderPositions);
			}
			else
			{
				AreaManager<InternationalArea>.ResetArea(borderPositions);
			}
		}
	}

	public bool IsMultiCompatible(IMultiSelectable other)
	{
		// The delivery and contractor site types are checked first because they appear to derive
		// from this class and would otherwise pass the final type test.
		if (other is DeliverySiteController || other is ContractorTransferSite)
		{
			return false;
		}
		return (other is TransitStructureController);
	}

	public void HighlightSelected(bool status)
	{
		overlay.TogglePlacementOverlay(status);
	}

	public void AddObjectToArea()
	{
		// These four structure types never join a terminal area; every other type joins the area
		// at its floor position, if one exists there.
		if (structureType == Enums.StructureType.AirsideShuttleBusStop || structureType == Enums.StructureType.ServiceCarStop || structureType == Enums.StructureType.ContractorTransferSite || structureType == Enums.StructureType.DeliverySite)
		{
			return;
		}
		TerminalArea area = AreaManager<TerminalArea>.GetArea(FloorPosition);
		if (area != null)
		{
			area.AddAreaObject(this);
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

	public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex)
	{
		if (this == null)
		{
			return new Vector3();
		}
		// Arrival uses the entry point of the active side, and departure uses the last node of the
		// active exit path. Any other direction falls back to the structure's own position.
		switch (travelDirection)
		{
			case Enums.TravelDirection.Arrival:
				if (entrySide == 0)
				{
					return vehicleEntryPoint.position;
				}
				return vehicleAlternativeEntryPoint.position;
			case Enums.TravelDirection.Departure:
				if (entrySide == 0)
				{
					return vehicleExitPath[vehicleExitPath.Length - 1].position;
				}
				return vehicleAlternativeExitPath[vehicleAlternativeExitPath.Length - 1].position;
			default:
				return transform.position;
		}
	}

	/// <summary>
	/// Only entrySide decides the path; the vehicle type, direction, parking index and position are
	/// not used.
	/// </summary>
	public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition, bool getPathToWaitArea)
	{
		if (entrySide == 0)
		{
			return new VehicleNonNodePath(vehicleEntryPath);
		}
		return new VehicleNonNodePath(vehicleAlternativeEntryPath);
	}

	public Transform GetWaitAreaPosition(Enums.VehicleType vehicleType, int assignedParkingSpaceIndex = 0)
	{
		return null;
	}

	/// <summary>
	/// Claims the first parking space that IsOccupied reports free, using a 5-unit tolerance, and
	/// returns its index, or -1 when all spaces are taken.
	/// </summary>
	public int OccupyAvailableParkingSpaceIndex(string vehicleReferenceID, Enums.VehicleType vehicleType, bool overrideSelfCheck)
	{
		for (int parkingSpace = 0; parkingSpace < parkingSpaces.Count; parkingSpace++)
		{
			if (!parkingSpaces[parkingSpace].IsOccupied(vehicleReferenceID, vehicleType, overrideSelfCheck, 5f))
			{
				parkingSpaces[parkingSpace].Occupy(vehicleReferenceID);
				return parkingSpace;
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
		return;
	}

	public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
	{
		return;
	}

	public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
	{
		// An index outside the list, such as -1 from a failed claim, is ignored.
		ParkingSpace parkingSpace = GetParkingSpaceByIndex(parkingSpaceIndex);
		if (parkingSpace != null)
		{
			parkingSpace.Unoccupy();
		}
	}

	public void UnparkAllVehicles()
	{
		for (int parkingSpace = 0; parkingSpace < parkingSpaces.Count; parkingSpace++)
		{
			parkingSpaces[parkingSpace].Unoccupy();
		}
	}

	public VehicleNonNodePath GetExitPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 requestingVehiclePosition)
	{
		if (entrySide == 0)
		{
			return new VehicleNonNodePath(vehicleExitPath);
		}
		return new VehicleNonNodePath(vehicleAlternativeExitPath);
	}

	public void ValidateParkedVehicles()
	{
		// Each space checks its own occupant with the same 5-unit tolerance used when claiming.
		for (int parkingSpace = 0; parkingSpace < parkingSpaces.Count; parkingSpace++)
		{
			parkingSpaces[parkingSpace].VerifyOccupation(5f);
		}
	}

	public void Occupy(string occupyingObjectReferenceID)
	{
		// A first-come claim: a second vehicle cannot overwrite an existing occupant, but must
		// wait for Unoccupy or ForceUnoccupy.
		if (this.occupyingObjectReferenceID.Equals(""))
		{
			this.occupyingObjectReferenceID = occupyingObjectReferenceID;
		}
	}

	/// <summary>
	/// Returns false for an empty claim, or for the caller's own claim unless overrideSelfCheck is
	/// set. Otherwise it returns true only when the occupying vehicle exists, is parking or parked,
	/// and is within 10 units in 2D. In every other case, the stale claim is cleared as a side
	/// effect, so a later Occupy can succeed.
	/// </summary>
	public bool IsOccupied(string occupyingObjectReferenceID, bool overrideSelfCheck = false)
	{
		if (string.IsNullOrEmpty(this.occupyingObjectReferenceID) || (!overrideSelfCheck && this.occupyingObjectReferenceID.Equals(occupyingObjectReferenceID)))
		{
			return false;
		}

		VehicleController ownVC = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(this.occupyingObjectReferenceID);
		if (this == null)
		{
			return false;
		}
		if (ownVC != null)
		{
			if (ownVC.isParking || ownVC.vehicleModel.isParked)
			{
				if (Utils.GetDistance2D(Position, ownVC.Position) <= 10f)
				{
					return true;
				}
			}
		}
		this.occupyingObjectReferenceID = "";
		return false;
	}

	public void Unoccupy(string occupyingObjectReferenceID)
	{
		// Only the current holder can release the claim; a mismatched ID leaves it in place.
		if (this.occupyingObjectReferenceID.Equals(occupyingObjectReferenceID))
		{
			this.occupyingObjectReferenceID = "";
		}
	}

	public void ForceUnoccupy()
	{
		occupyingObjectReferenceID = "";
	}

	/// <summary>
	/// Needs an occupying vehicle of the requested type, with Unspecified matching any type.
	/// Without a related ID, the vehicle's loading flag is the answer. With one, the vehicle must
	/// be a service vehicle whose current job-task flight ID matches and that is loading.
	/// </summary>
	public bool IsVehicleAvailable(Enums.VehicleType vehicleType, string relatedBusinessObjectReferenceID = "")
	{
		if (occupyingObjectReferenceID.Equals(""))
		{
			return false;
		}
		VehicleController vc = GetOccupyingVehicle();
		if (vc != null)
		{
			if (vc.vehicleModel.vehicleType == vehicleType || vehicleType == Enums.VehicleType.Unspecified)
			{
				if (!relatedBusinessObjectReferenceID.Equals(""))
				{
					ServiceVehicleController svc = vc as ServiceVehicleController;
					if (svc != null && svc.GetCurrentJobTaskFlightReferenceID().Equals(relatedBusinessObjectReferenceID) && vc.vehicleModel.isLoading)
					{
						return true;
					}
				}
				else
				{
					return vc.vehicleModel.isLoading;
				}
			}
		}
		return false;
	}

	public VehicleController GetOccupyingVehicle()
	{
		return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(occupyingObjectReferenceID);
	}

	/// <summary>
	/// Refreshes the road link and tracks queue overload. After more than 120 consecutive calls
	/// with a full queue, the notification spawn is requested again on every further call until
	/// there is room. A call with room removes the notification and resets the counter.
	/// </summary>
	public void CheckConnections()
	{
		if (roadConnectionValidator == null)
		{
			return;
		}
		roadConnectionValidator.CheckIfConnected(shouldBeVisible);
		if (!CanLoadObjects())
		{
			timerToSpawnNotification++;
			if (timerToSpawnNotification > 120)
			{
				Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectMaxLoad, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("TransitStructureController.cs.key.0"), this);
			}
		}
		else
		{
			Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectMaxLoad, ReferenceBytes);
			timerToSpawnNotification = 0;
		}
		ValidateRoadConnections();
	}

	/// <summary>
	/// An override point that subclasses can use for extra road checks after each CheckConnections;
	/// it does nothing here.
	/// </summary>
	public virtual void ValidateRoadConnections()
	{
		return;
	}

	public override bool IsAvailable()
	{
		// A vehicle-accessible stop with no road link is unavailable even if the base class would
		// allow it.
		if (isVehicleAccessible)
		{
			return (roadConnectionValidator.IsConnected && base.IsAvailable());
		}
		return base.IsAvailable();
	}

	public bool AttemptUnloadObject(Enums.DeliveryContainerType containerType, Enums.DeliveryContentType contentType, int quantity)
	{
		return true;
	}

	public void EnableDisableDeliveryTransferEffect(int parkingSpaceIndex, bool status)
	{
		return;
	}

	public void StartGoodsLoadingProcess(VehicleController vehicleController, int parkingSpaceIndex, Shipment shipment)
	{
		return;
	}

	public void AddPersonToQueueingList(string personReferenceID)
	{
		// Duplicate IDs are ignored, so one person counts once toward CanLoadObjects.
		if (!currentlyQueueingPersonReferenceIDs.Contains(personReferenceID))
		{
			currentlyQueueingPersonReferenceIDs.Add(personReferenceID);
		}
	}

	public void RemovePersonFromQueueingList(string personReferenceID)
	{
		currentlyQueueingPersonReferenceIDs.Remove(personReferenceID);
	}

	public int GetCurrentNbrOfQueuers()
	{
		return currentlyQueueingPersonReferenceIDs.Count;
	}

	/// <summary>
	/// Adding to the boarding list also takes the person out of the queue, so the two lists do not
	/// both hold the same ID through this path.
	/// </summary>
	public void AddPersonToBoardingList(string personReferenceID)
	{
		if (!currentlyBoardingPersonReferenceIDs.Contains(personReferenceID))
		{
			currentlyBoardingPersonReferenceIDs.Add(personReferenceID);
		}
		currentlyQueueingPersonReferenceIDs.Remove(personReferenceID);
	}

	public void RemovePersonFromBoardingList(string personReferenceID)
	{
		currentlyBoardingPersonReferenceIDs.Remove(personReferenceID);
	}

	public int GetCurrentNbrOfBoarders(bool validateBoardingList, bool checkLeaving = false)
	{
		if (validateBoardingList)
		{
			ValidateBoardingList(checkLeaving);
		}
		return currentlyBoardingPersonReferenceIDs.Count;
	}

	/// <summary>
	/// Removes a boarder who no longer exists, is paused, is not leaving when checkLeaving is set,
	/// or is now assigned to a different transit structure.
	/// </summary>
	private void ValidateBoardingList(bool checkLeaving)
	{
		{
			PersonController pc;
			for (int boarder = 0; boarder < currentlyBoardingPersonReferenceIDs.Count; boarder++)
			{
				pc = Singleton<AirportController>.Instance.GetPersonByReferenceID<PersonController>(currentlyBoardingPersonReferenceIDs[boarder]);
				if (pc != null)
				{
					if (pc.PersonModel.isPaused || ((checkLeaving && !pc.PersonModel.isLeaving) || !pc.PersonModel.currentTransitStructureReferenceID.Equals(ReferenceID)))
					{
						referenceIDsToRemove.Add(currentlyBoardingPersonReferenceIDs[boarder]);
					}
					continue;
				}
				referenceIDsToRemove.Add(currentlyBoardingPersonReferenceIDs[boarder]);
			}
		}

		for (int r = 0; r < referenceIDsToRemove.Count; r++)
		{
			currentlyBoardingPersonReferenceIDs.Remove(referenceIDsToRemove[r]);
		}
		referenceIDsToRemove.Clear();
	}

	/// <summary>
	/// Adds up the queuers of every connected desk that still exists; missing desks add nothing.
	/// </summary>
	public int GetNbrOfBoardingDeskQueuers(bool validateBoardingList)
	{
		int nbrOfQueuers = 0;
		for (int boardingDesk = 0; boardingDesk < connectedBoardingDeskReferenceIDs.Count; boardingDesk++)
		{
			BoardingDeskController bdc = Singleton<BuildingController>.Instance.GetObjectByReferenceID<BoardingDeskController>(connectedBoardingDeskReferenceIDs[boardingDesk]);
			if (bdc != null)
			{
				nbrOfQueuers += bdc.GetCurrentNbrOfBoardingQueuers(validateBoardingList);
			}
		}
		return nbrOfQueuers;
	}

	public void RequestBoarding(PersonController person, int vehicleParkingSpaceIndex)
	{
		// Boarding completes here: the person leaves the boarding list and is counted toward the
		// hourly average.
		currentlyBoardingPersonReferenceIDs.Remove(person.ReferenceID);
		personCounter++;
		// Passengers, contractors and unhired employees leave the world for good; hired employees
		// are only paused, so they can come back later.
		if (person.PersonModel.personType == Enums.PersonType.Passenger || person is ContractorController || !(person as EmployeeController).EmployeeModel.isHired)
		{
			person.RemovePersonFromWorld(true);
		}
		else
		{
			person.Pause(true, true);
		}
		// The override flag skips the self-check, so the stored occupant is checked for presence;
		// a stale claim is cleared instead of being credited.
		if (IsOccupied(occupyingObjectReferenceID, true))
		{
			GetOccupyingVehicle().CurrentQuantityLoadedGoods += 1;
		}
	}

	/// <summary>
	/// Loops for the life of the component. Every 10 to 45 seconds, if the stop is available, it
	/// plays the audio if any, waits 15 seconds, then releases a random batch of 50 to 125 people.
	/// People are taken from this terminal first and then from any terminal (-1); the batch ends
	/// early when none are left.
	/// </summary>
	private IEnumerator DeboardArrivingPersons()
	{
		while (true)
		{
			yield return new WaitForSeconds(Utils.RandomRangeI(10f, 45f));
			if (IsAvailable())
			{
				if (hasAudioEffect)
                {
					audioSource.Play();
				}
				yield return new WaitForSeconds(15f);
                for (int arrivingPerson = Utils.RandomRangeI(50f, 125f), i = 0; i < arrivingPerson; i++)
				{
					PersonController pc = Singleton<AirportController>.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Low, Enums.VehicleType.Subway, "", TerminalNumber, false);
					if (pc == null)
					{
						pc = Singleton<AirportController>.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Low, Enums.VehicleType.Subway, "", -1, false);
					}
					if (pc == null)
					{
						break;
					}
					personCounter++;
					// The deboarding person is placed on a randomly chosen boarding point, and
					// that index is stored as their parking space.
					pc.PersonModel.assignedVehicleParkingSpaceIndex = Utils.RandomIndexInCollection<Transform>(personBoardingPoints);
					tempDeboardPosition = personBoardingPoints[pc.PersonModel.assignedVehicleParkingSpaceIndex];
					pc.Position = tempDeboardPosition.position;
					pc.Rotation = tempDeboardPosition.rotation;
					pc.Floor = Floor;
					pc.PersonModel.currentTransitStructureReferenceID = ReferenceID;

					// A person who was paused, such as an employee paused at boarding, is resumed
					// instead of launched again.
					if (!pc.PersonModel.isPaused)
					{
						pc.Launch();
					}
					else
					{
						pc.Resume();
					}
					yield return Utils.RandomShortWaitForSeconds;
				}
			}
		}
	}

	public bool IsConnected(Enums.ConnectableObjectType connectableObjectType)
	{
		if (connectableObjectType == Enums.ConnectableObjectType.BoardingDesk)
		{
			// We need to do a check on whether this is connected and whether the object exists
			return connectedBoardingDeskReferenceIDs.Count > 0 && Singleton<BuildingController>.Instance.CheckIfObjectExists(connectedBoardingDeskReferenceIDs[0]);
		}
		return false;
	}

	public bool ConnectionExists(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
	{
		if (connectableObjectType == Enums.ConnectableObjectType.BoardingDesk)
		{
			return connectedBoardingDeskReferenceIDs.Contains(connectedObjectReferenceID);
		}
		return false;
	}

	public bool MultipleConnectionsPossible(Enums.ConnectableObjectType connectableObjectType)
	{
		if (connectableObjectType == Enums.ConnectableObjectType.BoardingDesk)
		{
			return true;
		}
		return false;
	}

	public void ConnectObject(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
	{
		if (connectableObjectType == Enums.ConnectableObjectType.BoardingDesk)
		{
			// IDs are appended without a duplicate check; ConnectionExists lets a caller test for
			// an existing ID first.
			connectedBoardingDeskReferenceIDs.Add(connectedObjectReferenceID);
		}
	}

	public List<ConnectedObjectDataPackage> GetConnectedObjects()
	{
		List<ConnectedObjectDataPackage> cods = new List<ConnectedObjectDataPackage>();
		for (int boardingDesk = 0; boardingDesk < connectedBoardingDeskReferenceIDs.Count; boardingDesk++)
		{
			cods.Add(new ConnectedObjectDataPackage (Enums.ConnectableObjectType.BoardingDesk, connectedBoardingDeskReferenceIDs[boardingDesk]));
		}
		return cods;
	}

	// Clear the connections before doing a full loop throughout the related objects
	public void ClearConnectedObjectConnection(string connectedObjectReferenceIDToRemove)
	{
		if (connectedBoardingDeskReferenceIDs.Contains(connectedObjectReferenceIDToRemove))
		{
			connectedBoardingDeskReferenceIDs.Remove(connectedObjectReferenceIDToRemove);
		}
	}

	public void SetObjectFromSerializer(TransitStructureControllerSerializable tsc)
	{
		// Null collections in the save leave the current values in place; non-null lists replace
		// the fields as a whole.
		base.SetObjectFromSerializer(tsc);
		specificZoneType = tsc.specificZoneType;
		if (tsc.occupyingObjectReferenceID != null)
		{
		    occupyingObjectReferenceID = tsc.occupyingObjectReferenceID;
		}
		if (tsc.currentlyQueueingPersonReferenceIDs != null)
		{
		    currentlyQueueingPersonReferenceIDs = tsc.currentlyQueueingPersonReferenceIDs;
		}
		if (tsc.currentlyBoardingPersonRefIDs != null)
		{
		    currentlyBoardingPersonReferenceIDs = tsc.currentlyBoardingPersonRefIDs;
		}
		if (tsc.connectedBoardingDeskReferenceIDs != null)
		{
		    connectedBoardingDeskReferenceIDs = tsc.connectedBoardingDeskReferenceIDs;
		}
		// Re-applies the saved side so the markers are mirrored to match the restored state.
		ToggleEntryPoints(tsc.entrySide);
	}

	public void NotifyHourHasPassed()
	{
		hoursCounted += 1;
		// Integer division: for example, 30 people over 4 hours gives 7. On the twelfth hour, the
		// average is computed before both counters reset, so the value holds until the next hour.
		averagePersonsPerHour = personCounter / hoursCounted;
		if (hoursCounted >= 12)
		{
			hoursCounted = 0;
			personCounter = 0;
		}
	}
}
