/*
 * Runs an aircraft hangar: it holds one aircraft at a time by reference ID. On a fifteen-minute
 * cadence driven by the time controller, it repairs or dismantles that aircraft and then starts it
 * up again, optionally once a pushback truck has parked at the waiting point. Awake looks up child
 * transforms, connection validators and audio, and subscribes to minute ticks; ChangeToPlaced
 * records the door rest positions and registers with the connection manager, and Remove undoes
 * both subscriptions. The aircraft and the truck are kept only as ID strings, resolved through
 * singleton controllers on each access, so every derived property re-queries and turns null when
 * the vehicle is gone; an empty string means no occupant. Serialization restores those IDs and
 * parking occupancy, and PostDeserializationValidation clears an aircraft ID that no longer
 * resolves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HangarController : PlaceableStructure, IObserverMinutesTimeInstant, IVehicleAccessible, IMultiSelectable, IAreaObject, IConnectionObserver
{
    /// <summary>
    /// When set, Awake builds a service-road validator and finds the truck waiting point, and a
    /// repaired aircraft waits for a parked truck before start-up. When clear, those stay null and
    /// the aircraft starts up on the first tick after repair ends.
    /// </summary>
    public bool requiresPushbackTruck = false;

    /// <summary>
    /// Awake sets each space's index to its list position, so GetParkingSpaceByIndex and the
    /// serialized occupier list depend on this order staying fixed.
    /// </summary>
    public List<ParkingSpace> parkingSpaces;

    // Hangar  
    private Transform roof;
    private Transform leftDoor;
    private Transform rightDoor;
    private SpriteRenderer[] airlineLogos;
    /// <summary>
    /// Points found under LocationPoints/AircraftParkingPath, in child order;
    /// GetAircraftParkingPath may hand out a shortened copy of this array.
    /// </summary>
    [HideInInspector] public Transform[] aircraftParkingPath;
    //Parked Aircraft  
    [HideInInspector] public Transform[] pushbackPositions;
    //Service Vehicle  
    private Transform middlePosition;
    [HideInInspector] public Transform serviceVehicleEntryPosition;
    public Transform serviceVehicleExitPosition;
    /// <summary>
    /// Assigned only in Awake when requiresPushbackTruck is set. GetWaitAreaPosition returns it for
    /// every vehicle type, so it stays null for hangars without a truck.
    /// </summary>
    [HideInInspector] public Transform pushbackTruckWaitingPosition;
    // Connection Checker  
    private TaxiwayConnectionValidator taxiwayConnectionValidator;
    public bool isTaxiwayConnected = false;
    private RoadConnectionValidator roadConnectionValidator;
    /// <summary>
    /// Door rest positions captured in ChangeToPlaced; the door coroutine treats them as closed and
    /// 1.5 local units lower as open.
    /// </summary>
    private Vector3 originalLeftDoorLocalPosition;
    private Vector3 originalRightDoorLocalPosition;
    /// <summary>
    /// Optional child; when it is absent, CanMoveDoors lets the doors close at any time.
    /// </summary>
    private Transform doorFramePoint;
    private AudioSource hangarAudio;
    /// <summary>
    /// Makes Play run once when a repair begins and Stop once when it ends, instead of restarting
    /// the clip on every tick.
    /// </summary>
    private bool isPlayingRepairAudio = false;

    #region Private Variables  

    /// <summary>
    /// Serves both as the tick interval in minutes and as the step limit of the PushbackPosition
    /// scan.
    /// </summary>
    private const int HANGAR_UPDATE = 15;
    /// <summary>
    /// Minutes counted since the last hangar update; it goes back to 0 on reaching HANGAR_UPDATE.
    /// </summary>
    private int counter = 0;
    /// <summary>
    /// Flight type cached on the first repair tick that has a flight model and reset to Unspeficied
    /// in Unoccupy, so rating reports keep the type across ticks.
    /// </summary>
    private Enums.FlightType flightType;
    /// <summary>
    /// Counts pushback requests; above 5, RepairAircraft starts the aircraft up without waiting for
    /// a truck.
    /// </summary>
    private int pushbackOverrideCounter = 0;
    /// <summary>
    /// Starts at 10 so the first tick after repair ends already passes the &gt;= 2 check and sends
    /// a request at once.
    /// </summary>
    private int pushbackTimeoutCounter = 10;
    /// <summary>
    /// Set while the fade coroutine runs, so DismantleAircraft does not start a second one on the
    /// next tick.
    /// </summary>
    private bool isDemolishingAircraft;

    #endregion
    #region Public Variables  

    /// <summary>
    /// ID of the aircraft occupying the hangar; "" means empty. CurrentAircraft resolves it through
    /// AirTrafficController.
    /// </summary>
    public string currentAircraftReferenceID = "";
    /// <summary>
    /// ID of the pushback truck parked at the waiting point; "" means none.
    /// </summary>
    public string currentPushbackTruckReferenceID = "";
    public bool acceptCommercial = true;
    public bool acceptGA = false;
    /// <summary>
    /// Airline reference ID looked up by UpdateAirlineLogos for the roof logo.
    /// </summary>
    public string acceptOnlyAirline = "";
    public bool acceptMediumOnLarge;

    #endregion
    #region Public Property  

    public override float ConditionReductionRate { get { return 0.0007f; } }
    /// <summary>
    /// Repair speed in condition per minute, slower for larger hangars; dismantling and the time
    /// estimate use the same rate. Example: a small hangar adds 0.002 × 15 = 0.03 per tick, so
    /// raising 0.4 to 1.0 takes 20 ticks (300 minutes). Any other size value returns 1, which
    /// completes in one minute.
    /// </summary>
    private float AircraftRepairPerMinute
    {
        get
        {
            switch (objectSize)
            {
                case Enums.ThreeStepScale.Small:
                    return 0.002f;
                case Enums.ThreeStepScale.Medium:
                    return 0.001f;
                case Enums.ThreeStepScale.Large:
                    return 0.00075f;
            }

            return 1;
        }
    }
    /// <summary>
    /// Walks from the connector's taxiway node, away from the hangar, in steps of 4 units, and
    /// returns the first point that has a taxiway node 4 units to either side. If the walk leaves
    /// the taxiway first, it returns the last point still on a node. With no connector node it
    /// falls back to the hangar Position; rotations other than 0, 90, 180 and 270 test only the
    /// start point.
    /// </summary>
    public Vector2 PushbackPosition
    {
        get
        {
            if (TaxiwayNode == null)
            {
                return Position;
            }

            Vector2 taxiwayPosition = TaxiwayNode.worldPosition;
            int correctedEulerAngles = Utils.CorrectNegativeAngleValue((int)Rotation.eulerAngles.z);
            int i = 0;
            Vector3 smallestValidPosition = taxiwayPosition;
            Vector3 testPosition = smallestValidPosition;
            // With i at 0 the first test point is the connector node itself; at most 15 points are
            // tried, so the search reaches at most 56 units out.
            for (; i < HANGAR_UPDATE; i++)
            {
                if (correctedEulerAngles == 0)
                {
                    testPosition = new Vector3(taxiwayPosition.x, taxiwayPosition.y + i * 4, 0);

                    if (Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(testPosition.x + 4f, testPosition.y, 0)) != null ||
                        Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(testPosition.x - 4f, testPosition.y, 0)) != null)
                    {
                        return testPosition;
                    }
                }
                else if (correctedEulerAngles == 180)
                {
                    testPosition = new Vector3(taxiwayPosition.x, taxiwayPosition.y - i * 4, 0);

                    if (Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(testPosition.x + 4f, testPosition.y, 0)) != null ||
                        Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(testPosition.x - 4f, testPosition.y, 0)) != null)
                    {
                        return testPosition;
                    }
                }
                else if (correctedEulerAngles == 90)
                {
                    testPosition = new Vector3(taxiwayPosition.x - i * 4, taxiwayPosition.y, 0);

                    if (Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(testPosition.x, testPosition.y + 4f, 0)) != null ||
                        Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(testPosition.x, testPosition.y - 4f, 0)) != null)
                    {
                        return testPosition;
                    }
                }
                else if (correctedEulerAngles == 270)
                {
                    testPosition = new Vector3(taxiwayPosition.x + i * 4, taxiwayPosition.y, 0);

                    if (Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(testPosition.x, testPosition.y + 4f, 0)) != null ||
                        Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(testPosition.x, testPosition.y - 4f, 0)) != null)
                    {
                        return testPosition;
                    }
                }

                // A test point with no node under it ends the walk, so the returned point always
                // lies on the taxiway.
                if (Singleton<TaxiwayController>.Instance.GetNodeAtPosition(testPosition) == null)
                {
                    return smallestValidPosition;
                }

                smallestValidPosition = testPosition;
            }

            return smallestValidPosition;
        }
    }
    /// <summary>
    /// Converts the pushback transforms to world positions in their array order.
    /// </summary>
    public Vector2[] PushbackPositionsAsVectors
    {
        get
        {
            Vector2[] output = new Vector2[pushbackPositions.Length];
            for (int i = 0; i < output.Length; i++)
            {
                output[i] = pushbackPositions[i].position;
            }

            return output;
        }
    }
    /// <summary>
    /// The validator exists only for hangars that require a pushback truck, so the others report
    /// false here rather than throwing.
    /// </summary>
    public bool HasServiceRoadConnection { get { return roadConnectionValidator != null && roadConnectionValidator.IsConnected; } }
    /// <summary>
    /// Looked up on every access; it yields null once the truck no longer exists or the ID is "".
    /// </summary>
    public PushbackTruckController CurrentPushbackTruck { get { return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<PushbackTruckController>(currentPushbackTruckReferenceID); } }
    public bool CurrentPushbackTruckIsParked { get { return CurrentPushbackTruck != null; } }

    #endregion

    #region Interface Implementation - IObserverMinutesTimeInstant

    /// <summary>
    /// Called every game minute. Real work happens on every fifteenth call, and it is done as one
    /// fifteen-minute batch by passing HANGAR_UPDATE as the step count. Repair or dismantling runs
    /// only while IsAircraftParked holds: aircraft within 25 units and shut down.
    /// </summary>
    public void NotifyMinuteHasPassedInstant()
    {
        counter++;

        if (counter == HANGAR_UPDATE)
        {
            if (IsAircraftParked)
            {
                if (!CurrentAircraft.IsTotaled)
                {
                    RepairAircraft(HANGAR_UPDATE);
                }
                else
                {
                    DismantleAircraft(HANGAR_UPDATE);
                }

                // Applies hangar wear for the batch; through the override below, it can also
                // trigger an automatic hangar repair.
                UseObject(0, true, false);
            }

            counter = 0;
        }
    }

    #endregion
    #region Overrides - MonoBehaviour

    /// <summary>
    /// Child lookups go by name, so the prefab needs TaxiwayConnector, LocationPoints with
    /// AircraftParkingPath and the service vehicle points, Roof/AirlineLogos under the sprite and
    /// Audio/AudioSource; a missing required child throws here. Doors and DoorFramePoint may be
    /// absent, which HasDoors and CanMoveDoors handle. Minute ticks begin here, even before
    /// placement, and Remove unsubscribes.
    /// </summary>
    private void Awake()
    {
        base.Awake();

        // Properties Setting  
        middlePosition = transform.Find("MiddlePosition");

        taxiwayConnectionValidator = new(Enums.StructureType.Taxiway, GetFloor, transform.Find("TaxiwayConnector").gameObject);

        if (requiresPushbackTruck)
        {
            roadConnectionValidator = new(Enums.RoadType.ServiceRoad, GetFloor, transform.Find("RoadConnectors"));
        }

        Transform locationPoints = transform.Find("LocationPoints");

        aircraftParkingPath = Utils.GetTransformsFromParent(locationPoints.Find("AircraftParkingPath"));

        // Establish Parking Index  
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].index = i;
        }

        serviceVehicleEntryPosition = locationPoints.Find("ServiceVehicleEntryPosition");
        serviceVehicleExitPosition = locationPoints.Find("ServiceVehicleExitPosition");

        if (requiresPushbackTruck)
        {
            Transform serviceVehicleWaitingPositions = locationPoints.Find("ServiceVehicleWaitingPositions");

            pushbackTruckWaitingPosition = serviceVehicleWaitingPositions.Find("PushbackTruckWaitingPosition");
        }

        // Sprite Hirearchy & Fetch from Prefab  
        roof = spriteTransform.Find("Roof");
        leftDoor = spriteTransform.Find("LeftDoor");
        rightDoor = spriteTransform.Find("RightDoor");
        airlineLogos = roof.Find("AirlineLogos").GetComponentsInChildren<SpriteRenderer>(true);

        if (transform.Find("LocationPoints/DoorFramePoint") != null)
        {
            doorFramePoint = transform.Find("LocationPoints/DoorFramePoint").transform;
        }

        hangarAudio = transform.Find("Audio/AudioSource").GetComponent<AudioSource>();

        Singleton<TimeController>.Instance.Subscribe(this);
    }
    private void Start()
    {
        base.Start();

        // CheckConnections returns at once while the hangar is unplaced, so a preview object does
        // not validate connections.
        CheckConnections();
    }

    #endregion
    #region Interface Implementation - ITaxiwayConnectable

    /// <summary>
    /// Queried on each access from the connector's position; null when no taxiway node lies there.
    /// </summary>
    public Nodes.TaxiwayNode TaxiwayNode { get { return Singleton<TaxiwayController>.Instance.GetNodeAtPosition(transform.Find("TaxiwayConnector").position); } }
    public bool HasTaxiwayConnection { get { return taxiwayConnectionValidator.IsConnected; } }

    #endregion
    #region Interface Implementation - IPlaceable

    /// <summary>
    /// Fresh placements (not loaded from a save) get defaults: commercial on, GA only for the size
    /// whose enum value is 0, and a taxiway tile merge flagged. Loaded hangars keep their
    /// serialized flags. Door rest positions are taken here, so the door coroutine relies on
    /// placement having happened.
    /// </summary>
    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);

        if (!spawnFromSerializable)
        {
            boundary.SetZoneTypeFromBoundary(Floor);
            acceptCommercial = true;
            acceptGA = (int)objectSize == 0 ? true : false;
            TaxiwayController.shouldMergeTaxiwayTiles = true;
        }

        SubscribeToShowHide(taxiwayConnectionValidator.SubscribeToObserver());

        if (leftDoor != null)
        {
            originalLeftDoorLocalPosition = leftDoor.localPosition;
        }

        if (rightDoor != null)
        {
            originalRightDoorLocalPosition = rightDoor.localPosition;
        }

        // Register to Connection Manager  
        Singleton<ConnectionManager>.Instance.SubscribeGenericConnectableObject(this);
    }
    public override void ChangeToBuilt(bool activateOnBuild)
    {
        // Runway connections are refreshed before the base build step.
        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();

        base.ChangeToBuilt(shouldBeActivated);
    }
    public override bool CanDemolish()
    {
        // A built hangar returns false here; only unbuilt ones reach the base check.
        if (isBuilt) return false;

        return base.CanDemolish();
    }
    /// <summary>
    /// Drops both subscriptions made in Awake and ChangeToPlaced, then flags a taxiway merge and
    /// refreshes runway connections before the base removal.
    /// </summary>
    public override void Remove()
    {
        Singleton<ConnectionManager>.Instance.Unsubscribe(this);

        Singleton<TimeController>.Instance.Unsubscribe(this as IObserverMinutesTimeInstant);

        TaxiwayController.shouldMergeTaxiwayTiles = true;
        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();

        base.Remove();
    }

    #endregion
    #region Override - UpdatableObject

    public override Variation[] GetVariations()
    {
        List<Variation> variations = new()
        {
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0 ,SingletonNonDestroy<DataPlaceholderUI>.Instance.UIHangar, LocalizationManager.GetLocalizedValue("generic.key.small")),
            new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIHangar, LocalizationManager.GetLocalizedValue("generic.key.medium")),
            new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderUI>.Instance.UIHangar, LocalizationManager.GetLocalizedValue("generic.key.large")),
        };

        // Iterates backwards so RemoveAt does not shift entries not yet checked; if every size is
        // locked, the array is empty.
        for (int i = variations.Count - 1; i >= 0; i--)
        {
            if (Singleton<ProgressionManager>.Instance.IsStructureUnlocked(structureType, variations[i]) == false)
            {
                variations.RemoveAt(i);
            }
        }

        return variations.ToArray();
    }

    #endregion
    #region Override - PlaceableObject

    /// <summary>
    /// isBroken is set when condition is about 0 and cleared only when condition is positive and no
    /// repair is underway. The broken notification also shows below 0.05 while not yet broken, for
    /// example at 0.03; otherwise it is removed.
    /// </summary>
    public override void UpdateObjectFunctionality()
    {
        if (Mathf.Approximately(Condition, 0f))
        {
            isBroken = true;
        }
        else if (Condition > 0 && !isBeingRepaired)
        {
            isBroken = false;
        }

        if (isBroken || Condition < 0.05f)
        {
            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectBroken, FloorPosition, true, ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("RunwayModel.cs.key.5", new string[1] { ObjectName }), this);
        }
        else
        {
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectBroken, ReferenceBytes);
        }
    }

    #endregion
    #region Override - RepairablePlaceableObject

    /// <summary>
    /// Example: condition 0.6, ObjectCost 10000 and a modifier of 1 give (1 − 0.6) × 500 × 1 = 200.
    /// </summary>
    public float RepairCost { get { return (1 - Condition) * (ObjectCost / 20f) * Singleton<ProgressionManager>.Instance.GetStaticModifier(Enums.SpecificProjectType.RepairReduction); } }
    public float RepairAt { get { return 0.25f; } }
    /// <summary>
    /// After base wear, a hangar that has dropped below 0.25 repairs itself, but only when the
    /// airport has a COO.
    /// </summary>
    public override void UseObject(float multiplier, bool affectCondition, bool affectCleanliness)
    {
        base.UseObject(multiplier, affectCondition, affectCleanliness);

        if (Condition < RepairAt && Singleton<AirportController>.Instance.HasCOO())
        {
            RepairHangar();
        }
    }
    /// <summary>
    /// Pays the cost computed from the current condition before resetting condition to 1; the order
    /// matters, because RepairCost would be 0 afterwards.
    /// </summary>
    public void RepairHangar()
    {
        Singleton<EconomyController>.Instance.PayRepairCostForObject(RepairCost, this);

        Condition = 1;

        UpdateObjectFunctionality();
    }

    #endregion
    #region Interface Implementation - IVehicleAccessible

    public override Transform Transform { get { return middlePosition; } }
    /// <summary>
    /// Unity's overloaded == makes a destroyed hangar compare equal to null, which returns the
    /// origin. For vehicles other than the service car, with an aircraft assigned and its paths
    /// updated, the result is the start of the aircraft's arrival service path; otherwise it is the
    /// wait area point.
    /// </summary>
    public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex)
    {
        if (this == null)
        {
            return new Vector3(0, 0, 0);
        }

        if (vehicleType != Enums.VehicleType.ServiceCar && IsHandlingAircraft)
        {
            if (CurrentAircraft.vehiclePathsUpdated)
            {
                List<BezierPathHandler> path = CurrentAircraft.GetServiceVehiclePath(vehicleType, Enums.TravelDirection.Arrival, 0);
                if (path.Count > 0)
                {
                    return path[0].Path.GetPoint(0);
                }
            }
        }

        return GetWaitAreaPosition(vehicleType, parkingSpaceIndex).position;
    }
    /// <summary>
    /// Vehicles other than the service car, with an aircraft assigned and no wait-area request, get
    /// the aircraft's arrival service path for the given space. Everything else gets a one-point
    /// path to the wait area, with -1 as the second argument.
    /// </summary>
    public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 vehicleRequestPosition, bool getPathToWaitArea)
    {
        VehicleNonNodePath output;
        if (!getPathToWaitArea && IsHandlingAircraft && vehicleType != Enums.VehicleType.ServiceCar)
        {
            output = Utils.GetVehicleNonNodePath(CurrentAircraft.GetServiceVehiclePath(vehicleType, Enums.TravelDirection.Arrival, parkingSpaceIndex), Position);
        }
        else
        {
            return new VehicleNonNodePath(new List<Vector2>() { GetWaitAreaPosition(vehicleType, parkingSpaceIndex).position }, -1);
        }

        return output;
    }
    /// <summary>
    /// Ignores both arguments and always answers the pushback truck waiting point.
    /// </summary>
    public Transform GetWaitAreaPosition(Enums.VehicleType vehicleType, int assignedParkingSpaceIndex)
    {
        return pushbackTruckWaitingPosition;
    }

    #endregion
    #region Interface Implementation - IParkingAreaManager

    public List<ParkingSpace> ParkingSpaces { get { return parkingSpaces; } }
    public Enums.VehicleParkingObjectType ParkingObjectType { get { return Enums.VehicleParkingObjectType.AircraftStand; } }
    public bool NonJobTaskParkingAllowed { get { return true; } }
    public Enums.VehicleClassType ParkeableVehicleClass { get { return Enums.VehicleClassType.ServiceVehicles; } }
    public Enums.VehicleType RequestingVehicleType { get { return Enums.VehicleType.PushbackTruck; } }
    public Enums.VehicleSubType RequestingVehicleSubType { get { return Enums.VehicleSubType.Unspecified; } }
    public bool ExitPointOccupied { get; set; }
    public Transform ExitRestorePoint { get; set; }
    /// <summary>
    /// First fit: takes the lowest-index space that IsOccupied reports free for this vehicle,
    /// occupies it and returns its index, or -1 when all are taken.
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
        int emptyIndex = OccupyAvailableParkingSpaceIndex(vehicleReferenceID, vehicleType, overrideSelfCheck);
        if (emptyIndex > -1)
        {
            return GetParkingSpaceByIndex(emptyIndex);
        }

        return null;
    }
    /// <summary>
    /// Bounds-checked, so -1 and out-of-range indexes give null rather than throwing.
    /// </summary>
    public ParkingSpace GetParkingSpaceByIndex(int parkingSpaceIndex)
    {
        if (parkingSpaceIndex > -1 && parkingSpaceIndex < parkingSpaces.Count)
        {
            return parkingSpaces[parkingSpaceIndex];
        }
        return null;
    }
    /// <summary>
    /// Only pushback trucks are tracked; any other type reports free. The same vehicle or an empty
    /// reference counts as free unless overrideSelfCheck is set. A different occupant within 50
    /// units that is parked or parking keeps the slot (true). Farther away, it is told to
    /// re-evaluate its activity and is released. An ID that resolves to no vehicle is cleared; both
    /// cases return false.
    /// </summary>
    public bool IsOccupiedByVehicle(ServiceVehicleController vehicle, bool overrideSelfCheck)
    {
        string occupyingVehicleID;
        switch (vehicle.vehicleModel.vehicleType)
        {
            case Enums.VehicleType.PushbackTruck:
            case Enums.VehicleType.LargePushbackTruck:
                occupyingVehicleID = currentPushbackTruckReferenceID;
                break;
            default:
                return false;
        }

        if (occupyingVehicleID == null)
        {
            return false;
        }

        if (vehicle.vehicleModel.referenceID.Equals(occupyingVehicleID) || occupyingVehicleID.Equals(""))
        {
            if (!overrideSelfCheck)
            { //returns false if the vehicle is the one currently occupying the booth  
                return false;
            }
        }

        ServiceVehicleController currentOccupyingVehicle = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceVehicleController>(occupyingVehicleID);
        if (currentOccupyingVehicle != null)
        {
            // By this point, the occupying vehicle is not null, meaning it's not the same vehicle, check if it's parked  
            if (Utils.IsPositionWithinArea(Position, 50, currentOccupyingVehicle.Position))
            {
                if (currentOccupyingVehicle.vehicleModel.isParked)
                { //if another vehicle already occupies the area remove the first one  
                    return true;
                }
                else if (currentOccupyingVehicle.isParking)
                {
                    return true;
                }
            }

            // If it's already in the slot, we check if the other vehicle is an interruptable job task  
            // If it is, we unoccupy it, and let the current vehicle occupy the stand  
            currentOccupyingVehicle.EvaluateActivityExecution(true, $"job task discplacement at {Utils.GetDistance2D(Position, currentOccupyingVehicle.Position)}");
            UnparkVehicle(occupyingVehicleID, vehicle.vehicleModel.vehicleType, -1, true);
            return false;
        }

        // If none of the above is checked, but an actual occupying vehicle is not found, then clear out the existing reference  
        UnparkVehicle(occupyingVehicleID, vehicle.vehicleModel.vehicleType, -1, true);
        return false;
    }
    /// <summary>
    /// Pre-parking and parking both just record the truck ID; the space index and job flag are not
    /// used.
    /// </summary>
    public void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex)
    {
        currentPushbackTruckReferenceID = vehicleReferenceID;
    }
    public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        currentPushbackTruckReferenceID = vehicleReferenceID;
    }
    /// <summary>
    /// Clears the truck ID only when it matches. It then frees the space at the given index; -1, as
    /// passed from IsOccupiedByVehicle, skips that step.
    /// </summary>
    public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        if (vehicleReferenceID.Equals(currentPushbackTruckReferenceID))
        {
            currentPushbackTruckReferenceID = "";
        }

        ParkingSpace parkingSpace = GetParkingSpaceByIndex(parkingSpaceIndex);
        if (parkingSpace != null)
        {
            parkingSpace.Unoccupy();
        }
    }
    /// <summary>
    /// Clears only the truck ID; parking space occupancy is left as it is.
    /// </summary>
    public void UnparkAllVehicles()
    {
        currentPushbackTruckReferenceID = "";
    }
    /// <summary>
    /// A single-point exit path built from the departure entry/exit point, with -1 as the second
    /// argument.
    /// </summary>
    public VehicleNonNodePath GetExitPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 vehicleRequestPosition)
    {
        return new(new List<Vector2>() { GetEntryExitPoint(vehicleType, Enums.TravelDirection.Departure, parkingSpaceIndex) }, -1);
    }

    #endregion
    #region Interface Implementation - IVehicleOccupiable

    public int MaxCapacity { get { return parkingSpaces.Count; } }
    /// <summary>
    /// Counts spaces whose occupier ID is not "".
    /// </summary>
    public int CurrentParkedVehicles
    {
        get
        {
            int filled = 0;
            for (int i = 0; i < parkingSpaces.Count; i++)
            {
                if (!parkingSpaces[i].OccupyingVehicleReferenceID.Equals(""))
                {
                    filled++;
                }
            }
            return filled;
        }
    }
    /// <summary>
    /// Float division, so a hangar with no parking spaces yields 0/0, NaN.
    /// </summary>
    public float CapacityRatio { get { return (float)CurrentParkedVehicles / MaxCapacity; } }
    public int RemainingCapacity { get { return MaxCapacity - CurrentParkedVehicles; } }
    public bool YieldForVehicleInMotion { get { return true; } }
    public bool VehicleInMotion { get; set; }
    public bool StaffOnlyParking { get { return true; } }
    /// <summary>
    /// Checks the aircraft slot: "" or the same ID counts as free, so an aircraft may re-occupy a
    /// hangar it already holds.
    /// </summary>
    public bool IsOccupied(string referenceID)  //One vehicle per booth only  
    {
        if (currentAircraftReferenceID.Equals("") || currentAircraftReferenceID.Equals(referenceID))
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Overwrites the aircraft ID without any check; IsOccupied is the guard.
    /// </summary>
    public void Occupy(string referenceID)
    {
        currentAircraftReferenceID = referenceID;
    }
    /// <summary>
    /// Only the matching ID releases the hangar. The doors close 10 seconds later, but only if
    /// CanMoveDoors allows closing at the time of this call.
    /// </summary>
    public void Unoccupy(string referenceID)
    {
        if (currentAircraftReferenceID.Equals(referenceID))
        {
            currentAircraftReferenceID = "";
            flightType = Enums.FlightType.Unspeficied;

            OpenCloseDoors(false, 10f);
        }
    }
    /// <summary>
    /// Asks every parking space to verify its occupier, passing 5.
    /// </summary>
    public void ValidateParkedVehicles()
    {
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].VerifyOccupation(5f);
        }
    }

    #endregion
    #region Aircraft Methods

    /// <summary>
    /// The getter also requires the size whose enum value is 0, so a larger hangar stored with
    /// acceptGA true still reports false. Both setters refresh runway connections after changing
    /// the flag.
    /// </summary>
    public bool AcceptGA
    {
        get { return ((int)objectSize == 0 && acceptGA); }
        set
        {
            acceptGA = value;
            Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
        }
    }
    public bool AcceptCommercial
    {
        get { return acceptCommercial; }
        set
        {
            acceptCommercial = value;
            Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
        }
    }
    /// <summary>
    /// Either door counts, but the door coroutine moves both, so it assumes both exist.
    /// </summary>
    public bool HasDoors { get { return leftDoor != null || rightDoor != null; } }
    public AircraftController CurrentAircraft { get { return Singleton<AirTrafficController>.Instance.GetAircraftByReferenceID(currentAircraftReferenceID); } }
    public FlightModel CurrentFlight { get { return CurrentAircraft?.FlightModel; } }
    public bool IsHandlingAircraft { get { return CurrentAircraft != null; } }
    /// <summary>
    /// Needs an assigned aircraft within 25 units of the hangar floor position whose action is
    /// ShutDown; an aircraft still taxiing in does not count.
    /// </summary>
    public bool IsAircraftParked { get { return IsHandlingAircraft && Utils.GetDistance2D(CurrentAircraft.FloorPosition, FloorPosition) < 25f && CurrentAircraft.am.AircraftAction == Enums.AircraftAction.ShutDown; } }
    /// <summary>
    /// Dismantling takes precedence: a totaled aircraft is never reported as being repaired.
    /// </summary>
    public bool IsRepairingAircraft { get { return !IsDismantlingAircraft && IsAircraftParked && CurrentAircraft.IsBroken; } }
    public bool IsDismantlingAircraft { get { return IsAircraftParked && CurrentAircraft.IsTotaled; } }
    public bool IsHandlingFlight { get { return IsAircraftParked && CurrentFlight != null; } }

    /// <summary>
    /// A large hangar serving a medium aircraft drops the last two points. For example, a six-point
    /// path yields its first four. Every other pairing gets the stored array itself, not a copy.
    /// </summary>
    public UnityEngine.Transform[] GetAircraftParkingPath(Enums.ThreeStepScale aircraftSize)
    {
        if (objectSize == Enums.ThreeStepScale.Large && aircraftSize == Enums.ThreeStepScale.Medium)
        {
            Transform[] output = new Transform[aircraftParkingPath.Length - 2];
            Array.Copy(aircraftParkingPath, output, output.Length);

            return output;
        }
        else
        {
            return aircraftParkingPath;
        }
    }

    #endregion
    #region Driveway Methods

    /// <summary>
    /// Deactivation is refused with a dialog while an aircraft is assigned; activation always goes
    /// through.
    /// </summary>
    public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        if (!status && IsHandlingAircraft)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandModel.cs.key.142"), false, TMPro.TextAlignmentOptions.Center);
        }
        else
        {
            OpenCloseHangar(status, invokedFromBuild, allowDialog);
        }
    }
    /// <summary>
    /// Observers are notified in every case. The deactivated notification changes only once the
    /// hangar is built, and the power audio is skipped when called from the build step.
    /// </summary>
    private void OpenCloseHangar(bool status, bool invokedFromBuild, bool allowDialog)
    {
        isActivated = status;

        if (status)
        {
            NotifyObserversOnActivate();
        }
        else
        {
            NotifyObserversOnDeactivate();
        }

        if (isBuilt)
        {
            if (status)
            {
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectDeactivated, ReferenceBytes);
            }
            else
            {
                Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectDeactivated, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("HangarController.cs.key.0"), this);
            }
        }

        if (!invokedFromBuild)
        {
            InvokePlayPowerOnOffAudio(status);
        }
    }

    #endregion
    #region Repair, Dismantle, Pushback

    /// <summary>
    /// Broken aircraft: condition rises by the batch amount, repair is billed, audio starts and the
    /// cost rating is reported if the flight type is known. Repaired aircraft in a truck hangar: a
    /// pushback request goes out every second tick. Start-up begins once a truck is parked, or
    /// after six requests. Trace: requests on ticks 1, 3, 5, 7, 9 and 11 bring the override count
    /// to 6, forcing start-up on tick 11. Hangars without a truck start the aircraft up at once.
    /// </summary>
    private void RepairAircraft(int stepCount)
    {
        if (flightType == Enums.FlightType.Unspeficied && CurrentAircraft.FlightModel != null)
        {
            flightType = CurrentAircraft.FlightModel.flightType;
        }

        if (CurrentAircraft.IsBroken)
        {
            CurrentAircraft.OperationCondition += AircraftRepairPerMinute * stepCount;
            Singleton<EconomyController>.Instance.CollectAircraftRepairPayment(CurrentAircraft, stepCount);

            if (!isPlayingRepairAudio)
            {
                isPlayingRepairAudio = true;
                hangarAudio.Play();
            }

            if (flightType != Enums.FlightType.Unspeficied)
            {
                Singleton<AirportRatingManager>.Instance.ReportCostRating(flightType == Enums.FlightType.GeneralAviation ? Enums.RatingType.GAGoodsCostRating : Enums.RatingType.AirlineGoodsCostRating, Enums.RatingEvaluationType.HangarAircraftRepair, objectSize);
            }
        }
        else if (requiresPushbackTruck)
        {
            if (isPlayingRepairAudio)
            {
                isPlayingRepairAudio = false;
                hangarAudio.Stop();
            }

            // Handle Radio Transmission  
            pushbackTimeoutCounter++;
            if (pushbackTimeoutCounter >= 2)
            {
                RequestHangarPushback(true);

                pushbackOverrideCounter++;
                pushbackTimeoutCounter = 0;
            }

            if (CanInitiateAircraftPushback() || pushbackOverrideCounter > 5)
            {
                InitiateAircraftPushback();

                pushbackOverrideCounter = 0;
            }
        }
        else
        {
            InitiateAircraftPushback();

            pushbackOverrideCounter = 0;
        }
    }
    /// <summary>
    /// Lowers condition by the same per-minute rate; once it reaches 0 or below, the fade-out
    /// starts once, guarded by isDemolishingAircraft.
    /// </summary>
    private void DismantleAircraft(int stepCount)
    {
        CurrentAircraft.OperationCondition -= AircraftRepairPerMinute * stepCount;

        if (CurrentAircraft.OperationCondition <= 0 && !isDemolishingAircraft)
        {
            StartCoroutine(DemolishAircraft());
        }
    }
    /// <summary>
    /// The ID is captured first because CurrentAircraft is re-resolved from it. Sprite and optional
    /// Flaps renderers fade toward transparent, one hundredth per frame. The aircraft is then
    /// removed and the captured ID is used to empty the hangar.
    /// </summary>
    private IEnumerator DemolishAircraft()
    {
        isDemolishingAircraft = true;
        string aircraftID = CurrentAircraft.ReferenceID;
        List<SpriteRenderer> renderers = CurrentAircraft.transform.Find("Sprite").GetComponentsInChildren<SpriteRenderer>(true).ToList();
        renderers.AddRange(CurrentAircraft.transform.Find("Flaps")?.GetComponentsInChildren<SpriteRenderer>(true) ?? new SpriteRenderer[0]);
        Color normalColor = Color.white;
        Color goal = SingletonNonDestroy<DataPlaceholderColors>.Instance.transparent;
        float count = 0;
        float steps = 100;

        // Progress reaches 1 after 100 frames; Color.Lerp clamps its factor, so later frames keep
        // the goal color. Only the first renderer is tested.
        while (!renderers[0].color.Equals(goal))
        {
            count += 1f;
            float progress = count / steps;

            for (int i = 0; i < renderers.Count; i++)
            {
                renderers[i].color = Color.Lerp(normalColor, goal, progress);
            }

            yield return null;
        }

        CurrentAircraft.OnRemoveAircraft();
        Unoccupy(aircraftID);
        isDemolishingAircraft = false;
    }
    /// <summary>
    /// The flag passed on is true when this is a safety check or when the flight's hangar pushback
    /// is already in progress or done. An aircraft without a flight skips the radio request and
    /// starts up directly.
    /// </summary>
    private void RequestHangarPushback(bool isPerformingSafteyCheck)
    {
        if (CurrentFlight != null)
        {
            CurrentFlight.RequestHangarPushback(isPerformingSafteyCheck || CurrentFlight.hangarPushbackInProgress || CurrentFlight.hangarPushbackCompleted);
        }
        else
        {
            InitiateAircraftPushback();
        }
    }
    private bool CanInitiateAircraftPushback()
    {
        // The aircraft must still be shut down, so a start-up already underway is not triggered a
        // second time by this check.
        return CurrentPushbackTruckIsParked && CurrentAircraft?.am.AircraftAction == Enums.AircraftAction.ShutDown;
    }
    /// <summary>
    /// Counts toward incident completion, unlocks the achievement only when condition is about
    /// exactly 1, and then starts the aircraft up.
    /// </summary>
    private void InitiateAircraftPushback()
    {
        if (CurrentAircraft != null)
        {
            Singleton<IncidentController>.Instance.TryIncreaseIncidentCompletion(CurrentAircraft);
            if (Utils.Approximately(1, CurrentAircraft.OperationCondition))
            {
                SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.AvianVeterinarian);
            }

            CurrentAircraft.StartUpAircraft(true);
        }
    }

    #endregion
    #region Animation Methods

    public void ToggleRoof(bool status)
    {
        if (roof != null)
        {
            Utils.AttemptEnableDisableGameObject(roof.gameObject, status);
        }
    }
    public void OpenCloseDoors(bool status, float delaySeconds = 0)
    {
        if (HasDoors && CanMoveDoors(status))
        {
            StartCoroutine(SimulateOpenCloseDoors(status, delaySeconds));
        }
    }
    /// <summary>
    /// Opening is always allowed. Closing is allowed with no frame point, no aircraft, or an
    /// aircraft without a rear point. Otherwise the rear point must lie past the frame along the
    /// hangar axis, for example below it at rotation 0. Any rotation other than the four right
    /// angles refuses closing.
    /// </summary>
    public bool CanMoveDoors(bool status)
    {
        if (status || doorFramePoint == null)
        {
            return true;
        }

        if (CurrentAircraft != null)
        {
            Transform aircraftRearPoint = CurrentAircraft.rearPoint;
            if (aircraftRearPoint != null)
            {
                float rotation = transform.eulerAngles.z;

                if (Mathf.Approximately(rotation, 0))
                {
                    return aircraftRearPoint.position.y < doorFramePoint.position.y;
                }
                else if (Mathf.Approximately(rotation, 90))
                {
                    return aircraftRearPoint.position.x < doorFramePoint.position.x;
                }
                else if (Mathf.Approximately(rotation, 180))
                {
                    return aircraftRearPoint.position.y > doorFramePoint.position.y;
                }

                return Mathf.Approximately(rotation, 270) && aircraftRearPoint.position.x > doorFramePoint.position.x;
            }

            return true;
        }

        return true;
    }
    /// <summary>
    /// Opening targets 1.5 local units below the rest position, closing targets the rest position.
    /// Targets go to world space through Transform, which this class overrides to the middle
    /// position. The loop runs until both doors' local y match their targets.
    /// </summary>
    private IEnumerator SimulateOpenCloseDoors(bool status, float delaySeconds = 0)
    {
        float leftDoorTargetPosY = status ? originalLeftDoorLocalPosition.y - 1.5f : originalLeftDoorLocalPosition.y;
        float rightDoorTargetPosY = status ? originalRightDoorLocalPosition.y - 1.5f : originalRightDoorLocalPosition.y;
        Vector3 leftDoorTargetPos = Transform.TransformPoint(new Vector3(leftDoor.localPosition.x, leftDoorTargetPosY, leftDoor.localPosition.z));
        Vector3 rightDoorTargetPos = Transform.TransformPoint(new Vector3(rightDoor.localPosition.x, rightDoorTargetPosY, rightDoor.localPosition.z));

        if (delaySeconds > 0)
        {
            yield return new WaitForSeconds(delaySeconds);
        }

        while (!(Mathf.Approximately(leftDoor.transform.localPosition.y, leftDoorTargetPosY) && Mathf.Approximately(rightDoor.transform.localPosition.y, rightDoorTargetPosY)))
        {
            MovementManager.Move(leftDoor, leftDoorTargetPos, 1f);
            MovementManager.Move(rightDoor, rightDoorTargetPos, 1f);

            yield return null;
        }
    }
    /// <summary>
    /// GA hangars clear every logo. Otherwise the chosen airline's logo is applied, and a logo
    /// wider or taller than 256 pixels scales the current logo scale down by 256 over that side.
    /// Example: a 512-pixel-wide logo multiplies the scale by 0.5. An unknown airline gives a null
    /// sprite.
    /// </summary>
    public void UpdateAirlineLogos()
    {
        if (AcceptGA)
        {
            for (int i = 0; i < airlineLogos.Length; i++)
            {
                airlineLogos[i].sprite = null;
            }
        }
        else
        {
            SingletonNonDestroy<BusinessController>.Instance.TryGetBusinessModelByReferenceID(acceptOnlyAirline, out AirlineModel businessModel);
            Sprite logo = businessModel?.BusinessLogo;

            if (logo != null)
            {
                if (logo.rect.size.x > 256) // 16px/m hangar scale  
                {
                    float maxScaler = 256 / logo.rect.size.x;
                    for (int i = 0; i < airlineLogos.Length; i++)
                    {
                        Vector3 currentScale = airlineLogos[i].transform.localScale;
                        airlineLogos[i].transform.localScale = new Vector3(currentScale.x * maxScaler, currentScale.y * maxScaler, 1f);
                    }
                }
                else if (logo.rect.size.y > 256) // 16px/m hangar scale  
                {
                    float maxScaler = 256 / logo.rect.size.y;
                    for (int i = 0; i < airlineLogos.Length; i++)
                    {
                        Vector3 currentScale = airlineLogos[i].transform.localScale;
                        airlineLogos[i].transform.localScale = new Vector3(currentScale.x * maxScaler, currentScale.y * maxScaler, 1f);
                    }
                }
            }

            for (int i = 0; i < airlineLogos.Length; i++)
            {
                airlineLogos[i].sprite = logo;
            }
        }
    }
    /// <summary>
    /// Remaining minutes are the missing condition over the per-minute rate, truncated to whole
    /// minutes; reverse uses the condition left, for dismantling. Example: a small hangar at 0.4
    /// gives (1 − 0.4) / 0.002 = 300 minutes. Outside repair or dismantling it returns "N/A".
    /// </summary>
    public string GetTimeUntilOperationCompletionString(bool reverse = false)
    {
        if (IsDismantlingAircraft || IsRepairingAircraft)
        {
            TimeSpan timespan = new(0, (int)((reverse ? CurrentAircraft.OperationCondition : 1 - CurrentAircraft.OperationCondition) / AircraftRepairPerMinute), 0);

            return Singleton<TimeController>.Instance.GetTimeSpanAsWorldTimeSpanLongString(timespan);
        }

        return "N/A";
    }

    #endregion
    #region Base Operations

    public override void ShowHide(int floor)
    {
        base.ShowHide(floor);
    }

    #endregion
    #region Interface Implementation - IMultiSelectable

    /// <summary>
    /// Only hangars of the same size can be selected together.
    /// </summary>
    public bool IsMultiCompatible(IMultiSelectable other)
    {
        if (other is HangarController otherHangar)
        {
            if (otherHangar.objectSize == objectSize)
                return true;
        }

        return false;
    }
    public void HighlightSelected(bool status)
    {
        // The roof is hidden while the hangar is selected, so the interior stays visible.
        ToggleRoof(!status);
    }

    #endregion

    /// <summary>
    /// Road connectivity is checked only for truck hangars, and taxiway connectivity only when
    /// IsAvailable holds; both are skipped before placement.
    /// </summary>
    public void CheckConnections()
    {
        if (!isPlaced)
        {
            return;
        }

        if (requiresPushbackTruck)
        {
            roadConnectionValidator.CheckIfConnected(shouldBeVisible);
        }

        if (IsAvailable())
        {
            taxiwayConnectionValidator.CheckIfConnected(shouldBeVisible);
        }
    }
    /// <summary>
    /// Highlights the vehicles working on this hangar's job tasks and the assigned aircraft, using
    /// the aircraft's first hitbox.
    /// </summary>
    public override void HighlightInteractors()
    {
        if (IsHandlingAircraft)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters(Singleton<TrafficController>.Instance.GetVehicleSelectionHighlighterDatas<ServiceVehicleController>(Singleton<JobTaskController>.Instance.GetVehiclesWorkingWithJobTaskObjectReferenceID(ReferenceID, false)), Enums.InteractableObjectType.Vehicle, this);
            AircraftController aircraft = CurrentAircraft;
            Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighter(new(aircraft, aircraft.Reference, aircraft.GetGameWorldClickData().hitboxes[0]), Enums.InteractableObjectType.Aircraft, this);
        }
    }
    /// <summary>
    /// Vehicle and employee highlights are removed in every case; the aircraft highlight is removed
    /// only while an aircraft is still assigned.
    /// </summary>
    public override void UnhighlightInteractors()
    {
        Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(Singleton<JobTaskController>.Instance.GetEmployeesWorkingAtJobTaskObjectReferenceID(ReferenceID, false));
        Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(Singleton<JobTaskController>.Instance.GetVehiclesWorkingWithJobTaskObjectReferenceID(ReferenceID, false));
        if (IsHandlingAircraft)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighter(CurrentAircraft.am.reference);
        }
    }
    /// <summary>
    /// Joins or leaves the terminal area found at the floor position; with no terminal area there,
    /// nothing happens.
    /// </summary>
    public void AddObjectToArea()
    {
        if (AreaManager<TerminalArea>.GetArea(FloorPosition) is TerminalArea terminalArea)
        {
            terminalArea.AddAreaObject(this);
        }
    }
    public void RemoveObjectFromArea()
    {
        if (AreaManager<TerminalArea>.GetArea(FloorPosition) is TerminalArea terminalArea)
        {
            terminalArea.RemoveAreaObject(this);
        }
    }

    /// <summary>
    /// Restores IDs and flags directly, bypassing the property setters and their runway refresh.
    /// Serialized occupiers are matched to spaces by index, so their count must not exceed
    /// parkingSpaces. Logos are refreshed last, after acceptOnlyAirline is set.
    /// </summary>
    public void SetObjectFromSerializer(HangarControllerSerializable hcs)
    {
        base.SetObjectFromSerializer(hcs);

        currentAircraftReferenceID = hcs.currentAircraftReferenceID;
        currentPushbackTruckReferenceID = hcs.currentPushbackTruckReferenceID;
        acceptGA = hcs.acceptGA;
        acceptCommercial = hcs.acceptCommercial;
        acceptMediumOnLarge = hcs.acceptMediumOnLarge;
        acceptOnlyAirline = hcs.acceptOnlyAirline;

        for (int i = 0; i < hcs.parkingSpaceOccupierReferenceIDs.Count; i++)
        {
            parkingSpaces[i].Occupy(hcs.parkingSpaceOccupierReferenceIDs[i]);
        }

        UpdateAirlineLogos();
    }
    /// <summary>
    /// Clears an aircraft ID saved in the file when no aircraft with that ID exists after loading,
    /// so the hangar is not blocked by a missing aircraft.
    /// </summary>
    public void PostDeserializationValidation()
    {
        if (currentAircraftReferenceID != "" && !Singleton<AirTrafficController>.Instance.TryGetAircraftByReferenceID(currentAircraftReferenceID, out _))
        {
            currentAircraftReferenceID = "";
        }
    }
}
