/*
 * Models an aircraft stand. It stores string reference IDs for the current flight, each parked
 * service vehicle and each connected building, and resolves them to live objects through singleton
 * controllers on every property read, so most of its state is IDs rather than object references.
 * Placement and loading wire up child transforms, zones, the jetway and the taxiway link.
 * AnalyzeStandOccupancy then polls once per second and, while a turnaround runs, hands control to
 * AnalyzeTurnaround. That coroutine calls InitiateTurnaround once after the aircraft shuts down
 * and keeps driving boarding, cargo, pushback and delay handling until TerminateTurnaround.
 * Job-task activation by arriving vehicles starts per-vehicle coroutines for fuel, meals, cabin
 * cleaning and cargo, and those coroutines stop themselves once turnaroundInProgress clears.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Besides being a placeable structure, the stand acts as a vehicle parking object, floor
/// transition, job-task object and connectable object. Many of those interface members are constant
/// getters below, and the rest read or write the reference-ID fields declared first. An empty
/// string means "no object" for every reference-ID field, which is why they start as "" and why
/// loading turns null back into "".
/// </summary>
public class StandModel : PlaceableStructure, IObserverQuartersTime, IVehicleAccessible, IFloor, IPosition, IJobTaskObject, System.IComparable<IJobTaskObject>, IObjectConnectable, IFoundation, IFloorTransition, IMultiSelectable, IGameWorldClickHandler, IAreaObject, IConnectionObserver
{
    /// <summary>
    /// ID of the shuttle-bus stop linked through ConnectObject, read by IsConnected,
    /// ConnectionExists and GetConnectedObjects, and reset by ClearConnectedObjectConnection. Only
    /// the boarding desks' stops, not this one, decide isRemote in UpdateRemoteStatus.
    /// </summary>
    public string connectedArrivalOnlyAirsideShuttleBusStopReferenceID = "";
    /// <summary>
    /// ID of the cargo bay set by ConnectObject only when that bay accepts this stand's size.
    /// InitiateTurnaround passes it to the flight for baggage unloading and loading, and
    /// IsConnectedToBaggageBay compares it with the flight's departure bay.
    /// </summary>
    public string connectedCargoBayReferenceID = "";
    /// <summary>
    /// ID of the service-car stop. A remote stand cannot be activated or stay active without it
    /// (ToggleActivation, UpdateRemoteStatus, IsSuitable).
    /// </summary>
    public string connectedServiceCarStopReferenceID = "";
    /// <summary>
    /// Reference ID of the flight using the stand. Occupy sets it, Unoccupy clears it only for the
    /// matching ID, and AnalyzeStandOccupancy clears it once the ID no longer resolves or the
    /// flight is completed. Every flight-dependent property resolves it again through the air
    /// traffic controller on each read.
    /// </summary>
    public string currentFlightReferenceID = "";
    /// <summary>
    /// Per-vehicle slots are filled by PreParkVehicle or ParkVehicle and emptied by UnparkVehicle
    /// or UnparkAllVehicles. Each matching *IsParked property only asks whether the traffic
    /// controller still resolves the ID to a live vehicle of the expected controller type, so a
    /// stale ID reads as "not parked" without being cleared.
    /// </summary>
    public string currentFuelTruckReferenceID = "";
    public string currentServiceTruckReferenceID = "";
    public string currentServiceCarReferenceID = "";
    public string currentPushbackTruckReferenceID = "";
    public string currentPrimaryBeltLoaderTruckReferenceID = "";
    public string currentPrimaryStairTruckReferenceID = "";
    /// <summary>
    /// Stair trucks, shuttle buses and catering trucks each have a primary and a secondary slot;
    /// parking-space index 0 selects the primary slot and any other index the secondary one in
    /// PreParkVehicle, ParkVehicle, UnparkVehicle and IsOccupiedByVehicle.
    /// </summary>
    public string currentSecondaryStairTruckReferenceID = "";
    public string currentPrimaryAirsideShuttleBusReferenceID = "";
    public string currentSecondaryAirsideShuttleBusReferenceID = "";
    public string currentPrimaryCateringTruckReferenceID = "";
    public string currentSecondaryCateringTruckReferenceID = "";
    public string currentAircraftCabinCleaningTruckReferenceID = "";
    public string currentAirportPoliceCarReferenceID = "";
    public string currentAmbulanceReferenceID = "";
    public string currentFireTruckReferenceID = "";
    [Header("Stand data")]
    [Space]
    public Enums.TravelDirection currentTransitDirection;
    /// <summary>
    /// Returned by IsSuitable only after all activation and connection checks pass, so switching it
    /// off removes the stand from automatic planning without closing it.
    /// </summary>
    public bool autoPlan = true;
    /// <summary>
    /// Copied into flight.pushbackRequested by InitiateTurnaround for non-helipads.
    /// AnalyzeTurnaround also compares it with CurrentPushbackTruckIsParked before a finished
    /// turnaround may end.
    /// </summary>
    public bool requiresPushbackTruck;
    /// <summary>
    /// Reset to a new list in Awake and de-duplicated on load. Order matters: TerminalNumber,
    /// HasConnectedAirsideShuttleBusStop and SecurityStations look only at the first entry.
    /// </summary>
    public List<string> boardingDeskReferenceIDs;
    /// <summary>
    /// Inspector-assigned spaces. Awake writes each element's list position into its index, so
    /// GetParkingSpaceByIndex and the space's own index agree.
    /// </summary>
    public List<ParkingSpace> parkingSpaces;
    /// <summary>
    /// Airline reference ID; an empty value makes both RebrandStand overloads return at once.
    /// </summary>
    public string acceptOnlyAirline = "";
    [Header("Stand states")]
    [Space]
    public bool acceptGA;
    /// <summary>
    /// When true, Awake creates no TaxiwayConnectionValidator. Every later use of
    /// taxiwayConnectionValidator is guarded by this flag, and the stand counts as
    /// taxiway-connected regardless.
    /// </summary>
    public bool acceptHelicopter;
    /// <summary>
    /// Decides SecureZoneFloor (1 with a jetway, 0 without), the boarding door position and the
    /// passenger transit points. It changes only through EnableDisableJetway and loading.
    /// </summary>
    public bool hasJetway;
    public bool acceptMediumOnLarge;
    /// <summary>
    /// Recomputed by UpdateRemoteStatus from the boarding desks' shuttle-bus stops. It changes
    /// boarding and deboarding flow, gate-door handling, security lookups and the crosswalk.
    /// </summary>
    public bool isRemote;
    public bool acceptNightFlights;
    public bool onlyAcceptInternational;
    public List<Enums.VehicleType> assignedVehicleTypesPresent;
    /// <summary>
    /// Copied from the aircraft in InitiateTurnaround. Deboarding lowers launched passengers to z =
    /// -0.2 when this is set and the stand has no jetway.
    /// </summary>
    public bool currentAircraftHasElevatedAccess;
    public bool currentAircraftRequiresCargoTransferAssistance;
    /// <summary>
    /// Assigned in Awake only for non-small stands that are not helipads. It stays null otherwise,
    /// so each use sits behind hasJetway or the same size check.
    /// </summary>
    public JetwayController jetway;
    [Space]
    public bool gaIsParked;
    /// <summary>
    /// One-shot guard that lets AnalyzeTurnaround call InitiateTurnaround only once per turnaround,
    /// after the aircraft shuts down. TerminateTurnaround resets it.
    /// </summary>
    public bool turnaroundProcessMonitorActive;
    /// <summary>
    /// Stand-side flag, separate from the flight's own turnaroundInProgress. InitiateTurnaround
    /// sets it, TerminateTurnaround clears it, and the refuel, catering, cleaning and cargo
    /// coroutines abandon their loops as soon as it is false.
    /// </summary>
    public bool turnaroundInProgress;
    [Space]
    public bool boardingInProgress;
    [HideInInspector]
    public Transform aircraftParkingPosition;
    [HideInInspector]
    public Transform[] aircraftParkingPath;
    [HideInInspector]
    public Transform[] pushbackPositions;
    [HideInInspector]
    public Transform serviceVehicleEntryPosition;
    public Transform serviceVehicleExitPosition;
    [HideInInspector]
    public Transform fuelTruckWaitingPosition;
    [HideInInspector]
    public Transform serviceTruckWaitingPosition;
    [HideInInspector]
    public Transform serviceCarWaitingPosition;
    [HideInInspector]
    public Transform pushbackTruckWaitingPosition;
    [HideInInspector]
    public Transform beltLoaderTruckkWaitingPosition;
    [HideInInspector]
    public Transform primaryStairTruckWaitingPosition;
    [HideInInspector]
    public Transform secondaryStairTruckWaitingPosition;
    [HideInInspector]
    public Transform primaryAirsideShuttleBusWaitingPosition;
    [HideInInspector]
    public Transform secondaryAirsideShuttleBusWaitingPosition;
    [HideInInspector]
    public Transform primaryCateringTruckWaitingPosition;
    [HideInInspector]
    public Transform secondaryCateringTruckWaitingPosition;
    [HideInInspector]
    public Transform aircraftCabinCleaningTruckWaitingPosition;
    [HideInInspector]
    public Transform airportPoliceCarWaitingPosition;
    [HideInInspector]
    public Transform ambulanceWaitingPosition;
    [HideInInspector]
    public Transform fireTruckWaitingPosition;
    [HideInInspector]
    public Transform beltLoaderTruckPosition;
    [HideInInspector]
    public Transform primaryStairTruckPosition;
    [HideInInspector]
    public Transform secondaryStairTruckPosition;
    [HideInInspector]
    public Transform primaryCateringTruckPosition;
    [HideInInspector]
    public Transform secondaryCateringTruckPosition;
    [HideInInspector]
    public Transform aircraftCabinCleaningTruckPosition;
    [HideInInspector]
    public Transform[] rampAgentIdlePositions;
    /// <summary>
    /// The private references below are resolved once in Awake by child name; a renamed child in
    /// the prefab would leave them null.
    /// </summary>
    GameObject crosswalk;
    Transform boardingPosition;
    Transform standBoardingDoorPosition;
    Transform rampAgentTransition;
    Transform passengerBoardingPoint;
    Transform passengerDeboardingPoint;
    Transform[] passengerTransitPathFront;
    Transform[] passengerTransitPathRear;
    GameObject gateDoorSprites;
    Transform blockPositionA;
    Transform blockPositionB;
    Transform gateDoorWallA;
    Transform gateDoorWallD;
    SpriteRenderer foundationSprite;
    TaxiwayNodeAttacher taxiwayNode;
    Transform boardingDeskConnector;
    TaxiwayConnectionValidator taxiwayConnectionValidator;
    /// <summary>
    /// Starts at 15 so that AnalyzeTurnaround's first boarding retry fires on the first eligible
    /// tick (the counter becomes 16, which is at least 15). After that it resets to 0 and a retry
    /// happens every 15 ticks.
    /// </summary>
    int boardingTimeoutCounter = 15;
    /// <summary>
    /// Starts at 30 for the same reason: the first check for passengers still in security runs at
    /// once, and later checks run every 30 ticks of AnalyzeTurnaround.
    /// </summary>
    int checkExistingPassengersCounter = 30;
    /// <summary>
    /// Draws the wear texture: SetTearSprite picks the texture by size and foundation, and
    /// SetSpriteDamageLevel passes the current Condition.
    /// </summary>
    public TearRenderer tearRenderer;
    /// <summary>
    /// Cached results written by CheckConnections; IsSuitable reads these instead of recomputing
    /// the connections.
    /// </summary>
    public bool isTaxiwayConnected;
    public bool isBoardingDeskConnected;
    public bool isSecurityCheckpointConnected;
    /// <summary>
    /// Condition threshold below which UseObject triggers an automatic RepairStand, provided the
    /// airport HasCOO.
    /// </summary>
    public float RepairAt
    {
        get
        {
            return 0.25f;
        }
    }
    /// <summary>
    /// Finds the point on the taxiway where pushback should end. Starting at the stand's taxiway
    /// node, it steps up to 15 times, 4 units at a time, along the stand's axis and returns the
    /// first point that has a taxiway node 4 units to either side. Example at 0 degrees with the
    /// node at (100,40): if (104,40) and (96,40) are empty, it tries (100,44); a node at (104,44)
    /// returns (100,44). Without a taxiway node it returns the stand Position.
    /// </summary>
    public Vector2 PushbackPosition
    {
        get
        {
            if (TaxiwayNode == null)
            {
                return Position;
            }
            else
            {
                Vector2 originPosition = TaxiwayNode.worldPosition;
                // Rotation is normalised to a non-negative integer angle. Only 0, 90, 180 and 270
                // move the probe; any other angle keeps probing the origin, so the getter ends up
                // returning the node position itself.
                int standDegree = Utils.CorrectNegativeAngleValue((int)Rotation.eulerAngles.z);

                Vector2 currentPosition = originPosition;
                // A heading of 0 walks +y and 180 walks -y, both checking x±4 neighbours; 90 walks
                // -x and 270 walks +x, both checking y±4 neighbours.
                for (int i = 0; i < 15; i++)
                {
                    Vector3 currentCheckPosition = originPosition;
                    if (standDegree == 0)
                    {
                        currentCheckPosition = new Vector3(originPosition.x, originPosition.y + (i * 4), 0);
                        if (Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(currentCheckPosition.x + 4, currentCheckPosition.y, 0)) != null || Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(currentCheckPosition.x - 4, currentCheckPosition.y, 0)) != null)
                        {
                            return currentCheckPosition;
                        }
                    }
                    else if (standDegree == 180)
                    {
                        currentCheckPosition = new Vector3(originPosition.x, originPosition.y - (i * 4), 0);
                        if (Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(currentCheckPosition.x + 4, currentCheckPosition.y, 0)) != null || Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(currentCheckPosition.x - 4, currentCheckPosition.y, 0)) != null)
                        {
                            return currentCheckPosition;
                        }
                    }
                    else if (standDegree == 90)
                    {
                        currentCheckPosition = new Vector3(originPosition.x - (i * 4), originPosition.y, 0);
                        if (Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(currentCheckPosition.x, currentCheckPosition.y + 4, 0)) != null || Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(currentCheckPosition.x, currentCheckPosition.y - 4, 0)) != null)
                        {
                            return currentCheckPosition;
                        }
                    }
                    else if (standDegree == 270)
                    {
                        currentCheckPosition = new Vector3(originPosition.x + (i * 4), originPosition.y, 0);
                        if (Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(currentCheckPosition.x, currentCheckPosition.y + 4, 0)) != null || Singleton<TaxiwayController>.Instance.GetNodeAtPosition(new Vector3(currentCheckPosition.x, currentCheckPosition.y - 4, 0)) != null)
                        {
                            return currentCheckPosition;
                        }
                    }

                    // The straight line has left the taxiway, so the last probe that still had a
                    // node is returned. If the walk never finds a side neighbour within 15 steps,
                    // the final probe (60 units out) is returned.
                    if (Singleton<TaxiwayController>.Instance.GetNodeAtPosition(currentCheckPosition) == null)
                    {
                        return currentPosition;
                    }

                    currentPosition = currentCheckPosition;
                }


                return currentPosition;
            }
        }
    }
    /// <summary>
    /// Copies the world positions of the pushbackPositions transforms into a new array on each
    /// read; callers may change the result without affecting the stand.
    /// </summary>
    public Vector2[] PushbackPositionsAsVectors
    {
        get
        {
            Vector2[] positions = new Vector2[pushbackPositions.Length];
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = pushbackPositions[i].position;
            }
            return positions;
        }
    }
    /// <summary>
    /// Points callers at the overlay's transform rather than the stand's own.
    /// </summary>
    public override Transform Transform
    {
        get
        {
            return overlay.transform;
        }
    }
    /// <summary>
    /// Helicopter stands count as connected without a validator; for the others the validator's
    /// current IsConnected result is used.
    /// </summary>
    public bool HasTaxiwayConnection
    {
        get
        {
            return acceptHelicopter || taxiwayConnectionValidator.IsConnected;
        }
    }
    bool IsHelipad
    {
        get
        {
            return structureType == Enums.StructureType.HelicopterStand;
        }
    }
    /// <summary>
    /// Resolution order: a jetway door fixed on the secure floor, then the assigned aircraft's
    /// primary access door, then the stand centre when no aircraft is assigned.
    /// </summary>
    public Vector3 BoardingDoorPosition
    {
        get
        {
            if (hasJetway)
            {
                return Utils.SetZ(standBoardingDoorPosition.position, SecureZoneFloor);
            }
            if (IsHandlingAircraft)
            {
                return CurrentFlight.Aircraft.GetDoorPoint(Enums.VehicleDoorType.PrimaryAccessDoor).position;
            }
            return Position;
        }
    }
    /// <summary>
    /// Uses the aircraft's third access door, which Deboarding also uses as the secondary
    /// deboarding door; falls back to the stand centre.
    /// </summary>
    public Vector3 SecondaryBoardingDoorPosition
    {
        get
        {
            if (IsHandlingAircraft)
            {
                return CurrentFlight.Aircraft.GetDoorPoint(Enums.VehicleDoorType.ThirdAccessDoor).position;
            }
            return Position;
        }
    }
    /// <summary>
    /// Block and gate-wall positions are snapped by Utils.RoundVectorByValue with a 0.5 step and
    /// placed on SecureZoneFloor, so grid lookups at the gate (walls, zones, doors) hit the same
    /// cell whatever the transform's exact offset.
    /// </summary>
    public Vector3 BlockPositionA
    {
        get
        {
            return Utils.SetZ(Utils.RoundVectorByValue(blockPositionA.position, 0.5f), SecureZoneFloor);
        }
    }
    public Vector3 BlockPositionB
    {
        get
        {
            return Utils.SetZ(Utils.RoundVectorByValue(blockPositionB.position, 0.5f), SecureZoneFloor);
        }
    }
    public Vector3 GateDoorWallA
    {
        get
        {
            return Utils.SetZ(Utils.RoundVectorByValue(gateDoorWallA.position, 0.5f), SecureZoneFloor);
        }
    }
    public Vector3 GateDoorWallD
    {
        get
        {
            return Utils.SetZ(Utils.RoundVectorByValue(gateDoorWallD.position, 0.5f), SecureZoneFloor);
        }
    }
    public FloorTransitionData TransitionData { get; set; }
    /// <summary>
    /// The stand acts as a job-task object only while activated.
    /// </summary>
    public bool JobTaskObjectActive
    {
        get
        {
            return isActivated;
        }
    }
    /// <summary>
    /// Utils.SetValueBasedOnSize receives 1, 3 and 4 and writes the value chosen for objectSize
    /// through the lambda. The local starts at 1, so the result stays 1 if the helper never calls
    /// the setter.
    /// </summary>
    public int RequiredRampAgents
    {
        get
        {
            int requiredRampAgents = 1;
            Utils.SetValueBasedOnSize(objectSize, (int value) => requiredRampAgents = value, 1, 3, 4);
            return requiredRampAgents;
        }
    }
    /// <summary>
    /// Fixed price per stand for adding or removing a jetway; ToggleJetway sums it across a
    /// multi-selection before checking affordability.
    /// </summary>
    public float JetwayAlterationCost
    {
        get
        {
            return 20000;
        }
    }
    /// <summary>
    /// While servicing an assigned aircraft, the ramp agents use the aircraft's own positions;
    /// otherwise they get a single idle spot, the first child of RampAgentIdlePositions.
    /// </summary>
    public List<Transform> RampAgentPositions
    {
        get
        {
            if (TurnaroundInProgress && IsHandlingAircraft)
            {
                return CurrentFlight.Aircraft.rampAgentPositions;
            }
            else
            {
                return new List<Transform>() { rampAgentIdlePositions[0] };
            }
        }
    }
    protected override bool HasMovingParts
    {
        get
        {
            return true;
        }
    }
    public bool GenerateJobTasksContinuously
    {
        get
        {
            return false;
        }
    }
    public int NbrOfStationedEmployees { get; set; }
    public bool HasCreatedJobTasks { get; set; }
    public System.DateTime TimeToRegenerateJobTasks { get; set; }
    /// <summary>
    /// No employees are ever stationed at a stand through this interface.
    /// </summary>
    public int MaxNbrOfStationedEmployeesPossible
    {
        get
        {
            return 0;
        }
    }
    /// <summary>
    /// A jetway puts boarding on the terminal's upper floor (1); without one everything happens on
    /// ground level (0). Many gate positions take their z from this value.
    /// </summary>
    public int SecureZoneFloor
    {
        get
        {
            if (!hasJetway)
            {
                return 0;
            }
            return 1;
        }
    }

    /// <summary>
    /// Scales with the missing condition: (1 - Condition) * (ObjectCost / 20) * repair modifier.
    /// Example: ObjectCost 100000 at Condition 0.25 with modifier 1 gives 0.75 * 5000 = 3750.
    /// </summary>
    public float RepairCost
    {
        get
        {
            return (1 - Condition) * (ObjectCost / 20) * Singleton<ProgressionManager>.Instance.GetStaticModifier(Enums.SpecificProjectType.RepairReduction);
        }
    }
    /// <summary>
    /// Low quality keeps the base rate; Medium multiplies it by 0.2 and High by 0.4. A base of 0.01
    /// thus gives 0.002 and 0.004.
    /// </summary>
    public override float ConditionReductionRate
    {
        get
        {
            if (objectQuality == Enums.QualityType.Low)
            {
                return base.ConditionReductionRate;
            }
            else if (objectQuality == Enums.QualityType.Medium)
            {
                return base.ConditionReductionRate * 0.2f;
            }
            else
            {
                return base.ConditionReductionRate * 0.4f;
            }
        }
    }
    /// <summary>
    /// GA status may change only when no flight is attached, the flight has completed, or no
    /// aircraft is assigned to it yet.
    /// </summary>
    public bool CanUpdateGAStatus
    {
        get
        {
            return (!IsHandlingFlight || CurrentFlight.isCompleted || !CurrentFlight.AircraftIsAssigned);
        }
    }
    /// <summary>
    /// Changing GA acceptance first cancels flights planned on the stand. It then refreshes the
    /// gate decal and door sprites, rebuilds the gate door when GA is turned off, and updates
    /// runway connections because GA stands have different functional requirements in
    /// CheckConnections.
    /// </summary>
    public bool AcceptGA
    {
        get
        {
            return acceptGA;
        }
        set
        {
            Singleton<AirTrafficController>.Instance.CancelFlightsOnStand(ReferenceID);
            acceptGA = value;
            SetGateFloorDecalMaterial();
            ShowHideGateDoorSprites();
            if (!value)
            {
                PlaceGateDoor();
            }
            Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
        }
    }
    /// <summary>
    /// Null when the stand has no TaxiwayNodeEntry child (for example a helipad) or the attacher
    /// has no node.
    /// </summary>
    public Nodes.TaxiwayNode TaxiwayNode
    {
        get
        {
            if (taxiwayNode != null)
            {
                return taxiwayNode.TaxiwayNode;
            }
            return null;
        }
    }
    /// <summary>
    /// True when a floor tile exists on floor 1 at the boarding-desk connector, meaning a terminal
    /// upper floor reaches the stand. Jetways require it.
    /// </summary>
    bool HasUpperFoundation
    {
        get
        {
            return Singleton<TiledObjectsManager>.Instance.ContainsTileable(Utils.RoundVectorToInt(Utils.SetZ(boardingDeskConnector.position, 1)), Enums.TileType.Floor);
        }
    }
    /// <summary>
    /// Prefers the terminal of the first assigned boarding desk; if there is no desk or its ID no
    /// longer resolves, falls back to the terminal under the stand's own position.
    /// </summary>
    public override int TerminalNumber
    {
        get
        {
            if (boardingDeskReferenceIDs.Count > 0)
            {
                BoardingDeskController bdc = Singleton<BuildingController>.Instance.GetObjectByReferenceID<BoardingDeskController>(boardingDeskReferenceIDs[0]);
                if (bdc != null)
                {
                    return bdc.TerminalNumber;
                }
            }
            return StandTerminalNumber;
        }
    }
    public int StandTerminalNumber
    {
        get
        {
            return GridManager.GetPersonNodeFromPosition(Position).TerminalNbr;
        }
    }
    /// <summary>
    /// Only counts as missing once at least one terminal area exists; with no terminals at all a
    /// stand is never flagged.
    /// </summary>
    public bool IsMissingAttachedTerminal
    {
        get
        {
            return (AreaManager<TerminalArea>.AreaCount > 0 && StandTerminalNumber == 0);
        }
    }
    /// <summary>
    /// Looked up afresh on every access, so every derived property reflects the flight's current
    /// state; null when the ID is empty or stale.
    /// </summary>
    public FlightModel CurrentFlight
    {
        get
        {
            return Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(currentFlightReferenceID);
        }
    }
    public CommercialFlightModel CurrentCommercialFlight
    {
        get
        {
            return CurrentFlight as CommercialFlightModel;
        }
    }
    public bool IsHandlingFlight
    {
        get
        {
            return CurrentFlight != null;
        }
    }
    public bool IsHandlingEmergencyFlight
    {
        get
        {
            return IsHandlingFlight && CurrentFlight.isEmergency;
        }
    }
    /// <summary>
    /// A flight can be attached before its aircraft is; most service logic needs both.
    /// </summary>
    public bool IsHandlingAircraft
    {
        get
        {
            return IsHandlingFlight && CurrentFlight.AircraftIsAssigned;
        }
    }
    public bool CurrentFlightIsCommercial
    {
        get
        {
            return IsHandlingFlight && CurrentFlight is CommercialFlightModel;
        }
    }
    public bool CurrentFlightIsGeneral
    {
        get
        {
            return IsHandlingFlight && CurrentFlight is GeneralFlightModel;
        }
    }
    public bool TurnaroundInProgress
    {
        get
        {
            return IsHandlingFlight && CurrentFlight.turnaroundInProgress;
        }
    }
    public List<BoardingDeskController> BoardingDesks
    {
        get
        {
            return Singleton<BuildingController>.Instance.GetObjectListByReferenceIDs<BoardingDeskController>(boardingDeskReferenceIDs);
        }
    }
    public bool HasAssignedBoardingDesk
    {
        get
        {
            return boardingDeskReferenceIDs.Count > 0;
        }
    }
    /// <summary>
    /// Sums queue lengths over all assigned desks, re-resolving the desk list on each read; 0 when
    /// no desk is assigned.
    /// </summary>
    public int CurrentQueuers
    {
        get
        {
            if (HasAssignedBoardingDesk)
            {
                int queuers = 0;
                List<BoardingDeskController> allAssignedBoardingDesks = BoardingDesks;
                for (int i = 0; i < allAssignedBoardingDesks.Count; i++)
                {
                    queuers += allAssignedBoardingDesks[i].GetCurrentQueuerCount();
                }
                return queuers;
            }
            return 0;
        }
    }
    /// <summary>
    /// Counts passengers in the desks' boarding lists that resolve to live passengers and are
    /// marked hasBoarded. Boarding waits for this to reach zero, so IDs that no longer resolve are
    /// ignored rather than blocking it.
    /// </summary>
    public int GetCurrentBoarders()
    {
        int boarders = 0;
        if (HasAssignedBoardingDesk)
        {
            List<BoardingDeskController> allStandBds = BoardingDesks;
            for (int i = 0; i < allStandBds.Count; i++)
            {
                for (int j = 0; j < allStandBds[i].currentlyBoardingPassengersRefIDs.Count; j++)
                {
                    PassengerController boardingPax = Singleton<AirportController>.Instance.GetPersonByReferenceID<PassengerController>(allStandBds[i].currentlyBoardingPassengersRefIDs[j]);
                    if (boardingPax != null && boardingPax.PassengerModel.hasBoarded)
                    {
                        boarders++;
                    }
                }
            }
        }
        return boarders;
    }
    public TransitStructureController ArrivalOnlyAirsideShuttleBusStop
    {
        get
        {
            return Singleton<BuildingController>.Instance.GetObjectByReferenceID<TransitStructureController>(connectedArrivalOnlyAirsideShuttleBusStopReferenceID);
        }
    }
    /// <summary>
    /// Only the first boarding desk is consulted; BoardingDesks[0] may be null when its ID no
    /// longer resolves, and the null-conditional then yields false.
    /// </summary>
    public bool HasConnectedAirsideShuttleBusStop
    {
        get
        {
            if (HasAssignedBoardingDesk)
            {
                return BoardingDesks[0]?.ConnectedAirsideShuttleBusStop != null;
            }
            return false;
        }
    }
    public CargoBayController BaggageBay
    {
        get
        {
            return Singleton<BuildingController>.Instance.GetObjectByReferenceID<CargoBayController>(connectedCargoBayReferenceID);
        }
    }
    public bool HasConnectedBaggageBay
    {
        get
        {
            return BaggageBay != null;
        }
    }
    /// <summary>
    /// Asks the bay for a random connected claim area, so it is true when at least one exists.
    /// </summary>
    public bool ConnectedBaggageBayHasConnectedBaggageClaimArea
    {
        get
        {
            return HasConnectedBaggageBay && BaggageBay.GetRandomConnectedBaggageClaimArea() != null;
        }
    }
    public TransitStructureController ServiceCarStop
    {
        get
        {
            return Singleton<BuildingController>.Instance.GetObjectByReferenceID<TransitStructureController>(connectedServiceCarStopReferenceID);
        }
    }
    public bool HasConnectedServiceCarStop
    {
        get
        {
            return ServiceCarStop != null;
        }
    }

    /// <summary>
    /// For a remote stand, security is searched in the same area as the first desk's floor
    /// position; otherwise at the gate wall D cell. Returns an empty list without desks.
    /// </summary>
    public List<SecurityStationController> SecurityStations
    {
        get
        {
            if (BoardingDesks.Count > 0)
            {
                Vector3 checkPosition = (isRemote) ? BoardingDesks[0].FloorPosition : GateDoorWallD;
                return ZoneAreaManager.GetItemsInSameArea<SecurityStationController>(Enums.ItemType.SecurityCheckpoint, checkPosition, false, false);
            }
            else
            {
                return new List<SecurityStationController>();
            }
        }
    }
    public bool HasConnectedSecurityStation
    {
        get
        {
            return SecurityStations.Count > 0;
        }
    }
    public List<ParkingSpace> ParkingSpaces
    {
        get
        {
            return parkingSpaces;
        }
    }
    public Enums.VehicleParkingObjectType ParkingObjectType
    {
        get
        {
            return Enums.VehicleParkingObjectType.AircraftStand;
        }
    }
    public bool NonJobTaskParkingAllowed
    {
        get
        {
            return true;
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
            return Enums.VehicleType.All;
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
    /// <summary>
    /// Capacity equals the number of parking spaces, whatever vehicle type each space is reserved
    /// for.
    /// </summary>
    public int MaxCapacity
    {
        get
        {
            return parkingSpaces.Count;
        }
    }
    /// <summary>
    /// A space counts as occupied when its occupant ID is not the empty string.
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
    /// Float division: with no parking spaces this yields NaN rather than throwing.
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
            return true;
        }
    }
    public bool VehicleInMotion { get; set; }
    public bool StaffOnlyParking
    {
        get
        {
            return true;
        }
    }
    /// <summary>
    /// Refuses a vehicle when a space reserved for its vehicle type reports itself occupied,
    /// checked with the vehicle's own ID, the self-check override on and a 5-unit tolerance. Spaces
    /// for other types are ignored.
    /// </summary>
    public override bool CanPark(ServiceVehicleController serviceVehicle)
    {
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            if (parkingSpaces[i].specificVehicleType == serviceVehicle.vehicleModel.vehicleType && parkingSpaces[i].IsOccupied(serviceVehicle.ReferenceID, serviceVehicle.vehicleModel.vehicleType, true, 5f))
            {
                return false;
            }
        }
        return true;
    }
    public FuelTruckController CurrentFuelTruck
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<FuelTruckController>(currentFuelTruckReferenceID);
        }
    }
    public bool CurrentFuelTruckIsParked
    {
        get
        {
            return CurrentFuelTruck != null;
        }
    }
    public ServiceTruckController CurrentServiceTruck
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceTruckController>(currentServiceTruckReferenceID);
        }
    }
    public bool CurrentServiceTruckIsParked
    {
        get
        {
            return CurrentServiceTruck != null;
        }
    }
    /// <summary>
    /// The service truck only counts as available while it is in a loading or unloading state.
    /// </summary>
    public bool CurrentServiceTruckIsAvailable
    {
        get
        {
            return CurrentServiceTruckIsParked && (CurrentServiceTruck.vehicleModel.isLoading || CurrentServiceTruck.vehicleModel.isUnloading);
        }
    }
    public ServiceCarController CurrentServiceCar
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceCarController>(currentServiceCarReferenceID);
        }
    }
    public bool CurrentServiceCarIsParked
    {
        get
        {
            return CurrentServiceCar != null;
        }
    }
    public PushbackTruckController CurrentPushbackTruck
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<PushbackTruckController>(currentPushbackTruckReferenceID);
        }
    }
    public bool CurrentPushbackTruckIsParked
    {
        get
        {
            return CurrentPushbackTruck != null;
        }
    }
    public BeltLoaderTruckController CurrentPrimaryBeltLoaderTruck
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<BeltLoaderTruckController>(currentPrimaryBeltLoaderTruckReferenceID);
        }
    }
    public bool CurrentPrimaryBeltLoaderTruckIsParked
    {
        get
        {
            return CurrentPrimaryBeltLoaderTruck != null;
        }
    }
    public StairTruckController CurrentPrimaryStairTruck
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<StairTruckController>(currentPrimaryStairTruckReferenceID);
        }
    }
    public bool CurrentPrimaryStairTruckIsParked
    {
        get
        {
            return CurrentPrimaryStairTruck != null;
        }
    }
    /// <summary>
    /// A stair truck counts as available only once its model reports isLoading; Deboarding waits on
    /// these flags before letting passengers out.
    /// </summary>
    public bool CurrentPrimaryStairTruckIsAvailable
    {
        get
        {
            return CurrentPrimaryStairTruckIsParked && CurrentPrimaryStairTruck.vehicleModel.isLoading;
        }
    }
    /// <summary>
    /// Passengers use the parked stair truck's access point first, then the aircraft's primary
    /// access door, then the stand origin.
    /// </summary>
    public Vector3 CurrentPrimaryStairTruckAccessPosition
    {
        get
        {
            if (CurrentPrimaryStairTruckIsParked)
            {
                return CurrentPrimaryStairTruck.AccessPoint;
            }
            if (IsHandlingAircraft)
            {
                return CurrentFlight.Aircraft.GetDoorPoint(Enums.VehicleDoorType.PrimaryAccessDoor).position;
            }
            return transform.position;
        }
    }
    public StairTruckController CurrentSecondaryStairTruck
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<StairTruckController>(currentSecondaryStairTruckReferenceID);
        }
    }
    public bool CurrentSecondaryStairTruckIsParked
    {
        get
        {
            return CurrentSecondaryStairTruck != null;
        }
    }
    public bool CurrentSecondaryStairTruckIsAvailable
    {
        get
        {
            return CurrentSecondaryStairTruckIsParked && CurrentSecondaryStairTruck.vehicleModel.isLoading;
        }
    }
    public Vector3 CurrentSecondaryStairTruckAccessPosition
    {
        get
        {
            if (CurrentSecondaryStairTruckIsParked)
            {
                return CurrentSecondaryStairTruck.AccessPoint;
            }
            if (IsHandlingAircraft)
            {
                return CurrentFlight.Aircraft.GetDoorPoint(Enums.VehicleDoorType.ThirdAccessDoor).position;
            }
            return transform.position;
        }
    }
    public AirsideShuttleBusController CurrentPrimaryAirsideShuttleBus
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<AirsideShuttleBusController>(currentPrimaryAirsideShuttleBusReferenceID);
        }
    }
    public bool CurrentPrimaryAirsideShuttleBusIsParked
    {
        get
        {
            return CurrentPrimaryAirsideShuttleBus != null;
        }
    }
    public bool CurrentPrimaryAirsideShuttelBusIsAvailable
    {
        get
        {
            return CurrentPrimaryAirsideShuttleBusIsParked && CurrentPrimaryAirsideShuttleBus.vehicleModel.isLoading;
        }
    }
    public AirsideShuttleBusController CurrentSecondaryAirsideShuttleBus
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<AirsideShuttleBusController>(currentSecondaryAirsideShuttleBusReferenceID);
        }
    }
    public bool CurrentSecondaryAirsideShuttleBusIsParked
    {
        get
        {
            return CurrentSecondaryAirsideShuttleBus != null;
        }
    }
    public bool CurrentSecondaryAirsideShuttelBusIsAvailable
    {
        get
        {
            return CurrentSecondaryAirsideShuttleBusIsParked && CurrentSecondaryAirsideShuttleBus.vehicleModel.isLoading;
        }
    }
    public CateringTruckController CurrentPrimaryCateringTruck
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<CateringTruckController>(currentPrimaryCateringTruckReferenceID);
        }
    }
    public bool CurrentPrimaryCateringTruckIsParked
    {
        get
        {
            return CurrentPrimaryCateringTruck != null;
        }
    }
    public CateringTruckController CurrentSecondaryCateringTruck
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<CateringTruckController>(currentSecondaryCateringTruckReferenceID);
        }
    }
    public bool CurrentSecondaryCateringTruckIsParked
    {
        get
        {
            return CurrentSecondaryCateringTruck != null;
        }
    }
    public AircraftCabinCleaningTruckController CurrentAircraftCabinCleaningTruck
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<AircraftCabinCleaningTruckController>(currentAircraftCabinCleaningTruckReferenceID);
        }
    }
    public bool CurrentAircraftCabinCleaningTruckIsParked
    {
        get
        {
            return CurrentAircraftCabinCleaningTruck != null;
        }
    }
    public AirportPoliceCarController CurrentAirportPoliceCar
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<AirportPoliceCarController>(currentAirportPoliceCarReferenceID);
        }
    }
    public bool CurrentAirportPoliceCarIsParked
    {
        get
        {
            return CurrentAirportPoliceCar != null;
        }
    }
    public AmbulanceController CurrentAmbulance
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<AmbulanceController>(currentAmbulanceReferenceID);
        }
    }
    public bool CurrentAmbulanceIsParked
    {
        get
        {
            return CurrentAmbulance != null;
        }
    }
    public FireTruckController CurrentFireTruck
    {
        get
        {
            return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<FireTruckController>(currentFireTruckReferenceID);
        }
    }
    public bool CurrentFireTruckIsParked
    {
        get
        {
            return CurrentFireTruck != null;
        }
    }
    /// <summary>
    /// Covers every vehicle slot except the service car and the pushback truck. GAParkingHold waits
    /// on it, and the departure-delay logic in AnalyzeTurnaround only acts when it is false.
    /// </summary>
    public bool AnyServiceVehicleIsParked
    {
        get
        {
            return CurrentFuelTruckIsParked || CurrentServiceTruckIsParked || CurrentPrimaryBeltLoaderTruckIsParked || CurrentPrimaryStairTruckIsParked || CurrentSecondaryStairTruckIsParked || CurrentPrimaryAirsideShuttleBusIsParked || CurrentSecondaryAirsideShuttleBusIsParked || CurrentPrimaryCateringTruckIsParked || CurrentSecondaryCateringTruckIsParked || CurrentAircraftCabinCleaningTruckIsParked || CurrentAmbulanceIsParked || CurrentAirportPoliceCarIsParked || CurrentFireTruckIsParked;
        }
    }

    public Enums.FoundationType Foundation { get; set; }
    /// <summary>
    /// Resolves child objects by name before anything else touches the stand. SetFoundationType
    /// calls Awake again if it runs first, so every lookup here must be repeatable. base.Awake runs
    /// first so spriteTransform exists for the Find calls.
    /// </summary>
    void Awake()
    {
        base.Awake();
        crosswalk = spriteTransform.Find("Crosswalk").gameObject;
        boardingDeskConnector = transform.Find("BoardingDeskConnector");
        if (!acceptHelicopter)
        {
            // The validator watches the TaxiwayConnector child; helicopter stands skip it, and
            // later code guards every use with acceptHelicopter.
            taxiwayConnectionValidator = new TaxiwayConnectionValidator(Enums.StructureType.Taxiway, GetFloor, transform.Find("TaxiwayConnector").gameObject);
        }
        // The null-conditional tolerates prefabs without a taxiway entry node; TaxiwayNode then
        // returns null.
        taxiwayNode = transform.Find("TaxiwayNodeEntry")?.GetComponent<TaxiwayNodeAttacher>();
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].index = i;
        }
        gateDoorSprites = spriteTransform.Find("GateDoor").gameObject;
        // Gate door sprites start hidden; ShowHideGateDoorSprites later shows them only for
        // non-remote, non-GA stands on the secure floor.
        gateDoorSprites.SetActive(false);

        Transform locationPoints = transform.Find("LocationPoints");

        aircraftParkingPosition = locationPoints.Find("AircraftParkingPosition");
        aircraftParkingPath = Utils.GetTransformsFromParent(locationPoints.Find("AircraftParkingPath"));

        serviceVehicleEntryPosition = locationPoints.Find("ServiceVehicleEntryPosition");
        serviceVehicleExitPosition = locationPoints.Find("ServiceVehicleExitPosition");

        Transform serviceVehicleWaitingPositions = locationPoints.Find("ServiceVehicleWaitingPositions");
        fuelTruckWaitingPosition = serviceVehicleWaitingPositions.Find("FuelTruckWaitingPosition");
        serviceTruckWaitingPosition = serviceVehicleWaitingPositions.Find("ServiceTruckWaitingPosition");
        serviceCarWaitingPosition = serviceVehicleWaitingPositions.Find("ServiceCarWaitingPosition");
        pushbackTruckWaitingPosition = serviceVehicleWaitingPositions.Find("PushbackTruckWaitingPosition");
        beltLoaderTruckkWaitingPosition = serviceVehicleWaitingPositions.Find("BeltLoaderTruckWaitingPosition");
        primaryStairTruckWaitingPosition = serviceVehicleWaitingPositions.Find("PrimaryStairTruckWaitingPosition");
        secondaryStairTruckWaitingPosition = serviceVehicleWaitingPositions.Find("SecondaryStairTruckWaitingPosition");
        primaryAirsideShuttleBusWaitingPosition = serviceVehicleWaitingPositions.Find("PrimaryAirsideShuttleBusWaitingPosition");
        secondaryAirsideShuttleBusWaitingPosition = serviceVehicleWaitingPositions.Find("SecondaryAirsideShuttleBusWaitingPosition");
        primaryCateringTruckWaitingPosition = serviceVehicleWaitingPositions.Find("PrimaryCateringTruckWaitingPosition");
        secondaryCateringTruckWaitingPosition = serviceVehicleWaitingPositions.Find("SecondaryCateringTruckWaitingPosition");
        aircraftCabinCleaningTruckWaitingPosition = serviceVehicleWaitingPositions.Find("AircraftCabinCleaningTruckWaitingPosition");
        airportPoliceCarWaitingPosition = serviceVehicleWaitingPositions.Find("AirportPoliceCarWaitingPosition");
        ambulanceWaitingPosition = serviceVehicleWaitingPositions.Find("AmbulanceWaitingPosition");
        fireTruckWaitingPosition = serviceVehicleWaitingPositions.Find("FireTruckWaitingPosition");

        beltLoaderTruckPosition = locationPoints.Find("BeltLoaderTruckPosition");
        primaryStairTruckPosition = locationPoints.Find("PrimaryStairTruckPosition");
        secondaryStairTruckPosition = locationPoints.Find("SecondaryStairTruckPosition");
        primaryCateringTruckPosition = locationPoints.Find("PrimaryCateringTruckPosition");
        secondaryCateringTruckPosition = locationPoints.Find("SecondaryCateringTruckPosition");
        aircraftCabinCleaningTruckPosition = locationPoints.Find("AircraftCabinCleaningTruckPosition");

        boardingPosition = locationPoints.Find("BoardingPosition");
        standBoardingDoorPosition = boardingPosition.Find("BoardingDoorPosition");
        rampAgentTransition = locationPoints.Find("RampAgentTransition");
        rampAgentIdlePositions = Utils.GetTransformsFromParent(locationPoints.Find("RampAgentIdlePositions"));
        passengerBoardingPoint = boardingPosition.Find("GateDoorWallD");
        passengerDeboardingPoint = boardingPosition.Find("GateDoorWallA");
        passengerTransitPathFront = Utils.GetTransformsFromParent(locationPoints.Find("PassengerTransitPathFront"));
        passengerTransitPathRear = Utils.GetTransformsFromParent(locationPoints.Find("PassengerTransitPathRear"));
        blockPositionA = boardingPosition.Find("BlockPositionA");
        blockPositionB = boardingPosition.Find("BlockPositionB");
        gateDoorWallA = boardingPosition.Find("GateDoorWallA");
        gateDoorWallD = boardingPosition.Find("GateDoorWallD");
        foundationSprite = spriteTransform.Find("FoundationSprite").GetComponent<SpriteRenderer>();

        Utils.AttemptEnableDisableGameObject(crosswalk, false);
        turnaroundProcessMonitorActive = false;
        // Replaces any inspector list so a fresh stand begins with no desks;
        // SetObjectFromSerializer adds saved IDs to this new list.
        boardingDeskReferenceIDs = new List<string>();

        // Only medium and large stand prefabs carry a jetway and its sprite hierarchy; small
        // stands and helipads keep these references null.
        if (objectSize != Enums.ThreeStepScale.Small && !IsHelipad)
        {
            jetway = transform.GetComponent<JetwayController>();

            jetwayFirstStageTransform = transform.Find("Sprite/Jetway/FirstStage").transform;
            jetwayShadow = jetwayFirstStageTransform.GetComponentInChildren<ShadowHandler>();
            jetwayCoverATransform = transform.Find("Sprite/Jetway/CoverA").transform;
        }
    }
    Transform jetwayFirstStageTransform;
    ShadowHandler jetwayShadow;
    Transform jetwayCoverATransform;
    /// <summary>
    /// Reapplies the current Foundation so the sprite, crosswalk and tear texture match whatever
    /// was set before Start, then hides the gate door sprites again.
    /// </summary>
    void Start()
    {
        base.Start();
        SetFoundationType(Foundation);
        gateDoorSprites.gameObject.SetActive(false);
    }
    /// <summary>
    /// A fresh placement gets default settings: GA only for small stands, night flights if that
    /// project is complete, international-only for large stands unless realistic international
    /// stands are enabled, a quality-based foundation and no jetway. A stand rebuilt from save
    /// keeps its loaded values and only restores the jetway when an upper floor is present.
    /// </summary>
    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        if (!spawnFromSerializable)
        {
            acceptGA = objectSize == Enums.ThreeStepScale.Small;
            acceptNightFlights = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.NightFlights);
            onlyAcceptInternational = objectSize == Enums.ThreeStepScale.Large && !GameSettingManager.RealisticInternationalStands;
            SetFoundationType();
            EnableDisableJetway(false, false, true);

        }
        else
        {
            EnableDisableJetway(HasUpperFoundation && hasJetway, true, false);
        }
        if (!acceptHelicopter)
        {
            // The validator's observer subscription is handed to SubscribeToShowHide so it follows
            // the stand's visibility.
            SubscribeToShowHide(taxiwayConnectionValidator.SubscribeToObserver());
        }
        // Every border cell of the stand becomes a secure staff zone on the person grid, keeping
        // passengers out of the apron area.
        Vector3[] pos = GetAllBorderPositions();
        for (int i = 0; i < pos.Length; i++)
        {
            if (GridManager.TryGetPersonNodeFromPosition(pos[i], out Nodes.PersonNode node, true))
            {
                node.GenericZoneType = Enums.GenericZoneType.SecureZone;
                node.SpecificZoneType = Enums.SpecificZoneType.StaffZone;
            }
        }
        // Tile merging and zone-area updates run only for live placement; during loading the game
        // rebuilds these elsewhere.
        if (!spawnFromSerializable)
        {
            TaxiwayController.shouldMergeTaxiwayTiles = true;
            TileMerger.MergeSpecificZones(Enums.SpecificZoneType.StaffZone);
            TileMerger.MergeSecureZone();
            AreaManager<ZoneArea>.UpdateZoneArea(GetAllBorderPositions());
            AreaManager<GenericArea>.UpdateZoneArea(GetAllBorderPositions());
        }
        SetTearSprite();
        SetSpriteDamageLevel();
        // Starts the once-per-second occupancy monitor; it waits until loading has finished before
        // its first pass.
        StartCoroutine(AnalyzeStandOccupancy());
        Singleton<ConnectionManager>.Instance.SubscribeStand(this);
    }
    /// <summary>
    /// Taxiway nodes and runway links are rebuilt before the base marks the stand built, so
    /// CheckConnections sees an up-to-date network.
    /// </summary>
    public override void ChangeToBuilt(bool activateOnBuild)
    {
        Singleton<TaxiwayController>.Instance.UpdateAllTaxiwayNodes();
        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
        base.ChangeToBuilt(shouldBeActivated);
    }
    /// <summary>
    /// A built stand cannot be demolished; only an unbuilt (planned or under construction) one
    /// passes to the base rule.
    /// </summary>
    public override bool CanDemolish()
    {
        if (isBuilt)
        {
            return false;
        }
        return base.CanDemolish();
    }
    /// <summary>
    /// Unsubscribes from the connection manager before the base removal, then refreshes runway
    /// links without this stand. Removing a planned stand also requests a taxiway tile re-merge.
    /// </summary>
    public override void Remove()
    {
        Singleton<ConnectionManager>.Instance.Unsubscribe(this);
        base.Remove();
        Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
        if (IsPlanned)
        {
            TaxiwayController.shouldMergeTaxiwayTiles = true;
        }
    }
    /// <summary>
    /// Builds the variations offered in the build menu. Helipads get five size/quality combinations
    /// with banner sprites; stands get the same five with normal sprites, an optional medium
    /// low-quality variant at index 3, and two large ones. Entries whose structure/variation the
    /// progression manager reports as locked are then removed.
    /// </summary>
    public override Variation[] GetVariations()
    {
        List<Variation> variations = new List<Variation>();
        if (IsHelipad)
        {
            variations = new List<Variation>() {
                new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.grassSpriteDLCBanner, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.6")),
                new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSpriteDLCBanner, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.2")),
                new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSpriteDLCBanner, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.3")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSpriteDLCBanner, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.2")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.High, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSpriteDLCBanner, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.3")),
            };
        }
        else
        {
            variations = new List<Variation>() {
                new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.grassSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.6")),
                new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.2")),
                new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.3")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.2")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.High, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.3")),
            };
            // The extra variation is offered when either of the two checked DLC packs is owned.
            if (DLCManager.OwnsVintageDLC || DLCManager.OwnsBeastsOfTheEastDLC)
            {
                variations.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 3, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSpriteVintage, LocalizationManager.GetLocalizedValue("StandModel.cs.key.8")));
            }
            variations.Add(new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Medium, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.2")));
            variations.Add(new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.High, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite, LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.3")));
        }
        // Iterates from the end so RemoveAt does not shift elements that have not been checked
        // yet.
        for (int i = variations.Count - 1; i >= 0; i--)
        {
            if (!Singleton<ProgressionManager>.Instance.IsStructureUnlocked(structureType, variations[i]))
            {
                variations.RemoveAt(i);
            }
        }
        return variations.ToArray();
    }
    /// <summary>
    /// Applies a chosen variation. Quality maps to foundation (Low to grass, Medium to asphalt,
    /// High to concrete), and SetFoundationType(type) redraws everything. The size argument and the
    /// placement flag are not used here.
    /// </summary>
    public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType quality, int variationIndex, bool invokedAtPlacement)
    {
        objectQuality = quality;
        this.variationIndex = variationIndex;
        switch (quality)
        {
            case Enums.QualityType.Low:
                SetFoundationType(Enums.FoundationType.Grass);
                break;
            case Enums.QualityType.Medium:
                SetFoundationType(Enums.FoundationType.Asphalt);
                break;
            case Enums.QualityType.High:
                SetFoundationType(Enums.FoundationType.Concrete);
                break;
        }
    }
    /// <summary>
    /// Sets Foundation from objectQuality without redrawing; ChangeToPlaced calls it and then
    /// EnableDisableJetway redraws with this value.
    /// </summary>
    public void SetFoundationType()
    {

        if (objectQuality == Enums.QualityType.Low)
        {
            Foundation = Enums.FoundationType.Grass;
        }
        else if (objectQuality == Enums.QualityType.Medium)
        {
            Foundation = Enums.FoundationType.Asphalt;
        }
        else
        {
            Foundation = Enums.FoundationType.Concrete;
        }
    }
    /// <summary>
    /// Stores the foundation and rebuilds the visuals from it: build-menu description sprite,
    /// foundation sprite, crosswalk and tear texture. It also plays the construction effect for
    /// built stands after loading.
    /// </summary>
    public void SetFoundationType(Enums.FoundationType foundationType)
    {
        Foundation = foundationType;
        // A null sprite reference means Awake has not yet run on this instance; running it now
        // fills the child references used below.
        if (foundationSprite == null)
        {
            Awake();
        }
        // The build-menu preview for small stands uses an override sprite for grass and a larger
        // size modifier (1.5 versus 1.2) for other foundations.
        if (!isPlaced)
        {
            if (objectSize == Enums.ThreeStepScale.Small)
            {
                if (foundationType == Enums.FoundationType.Grass)
                {
                    descriptionSpriteOverrider = (IsHelipad) ? SingletonNonDestroy<DataPlaceholderStructures>.Instance.smallHelipadGrassOverride : SingletonNonDestroy<DataPlaceholderStructures>.Instance.smallStandPlaceableGrass;
                    descriptionSizeModifier = 1.2f;
                }
                else
                {
                    descriptionSpriteOverrider = null;
                    descriptionSizeModifier = 1.5f;
                }
            }
        }
        if (IsHelipad)
        {
            foundationSprite.sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetHelipadSprite(objectSize, Foundation);
        }
        else
        {
            // The stand sprite without the jetway cut-out is used for non-GA small stands, remote
            // stands and stands without a jetway. The crosswalk uses the same expression in
            // SetCrossWalk.
            bool jetwaySprite = (objectSize == Enums.ThreeStepScale.Small && !AcceptGA) || isRemote || !hasJetway;
            foundationSprite.sprite = SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetStandSprite(objectSize, Foundation, jetwaySprite, variationIndex);
        }
        SetCrossWalk();
        // The construction effect and panel refresh are only wanted for changes to built stands
        // after loading, not while a save is being applied.
        if (SaveLoadGameDataController.loadComplete && isBuilt)
        {
            Singleton<ConstructionController>.Instance.TriggerConstructionEffect(this, Enums.ConstructionOperation.Construct);
            StructureUpgradeUI.Instance.RefreshPanel();
        }
        SetTearSprite();
    }
    /// <summary>
    /// Upgrades the foundation after an affordability check. With several stands selected it loops
    /// over all of them, swapping each stand's operations cost around SetVariation so the economy's
    /// running total reflects the new quality, and charges the price computed on this stand.
    /// Afterwards it reopens the upgrade panel for this stand only.
    /// </summary>
    public void UpgradeFoundation(Enums.FoundationType foundation, Enums.QualityType quality)
    {
        if (!CanUpgradeFoundation(foundation))
        {
            return;
        }
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out StandModel[] stands))
        {
            for (int i = 0; i < stands.Length; i++)
            {
                Singleton<EconomyController>.Instance.ReduceOperationsCost(stands[i].OperationsCost);
                Singleton<EconomyController>.Instance.PayForConstruction<StandModel>(GetFoundationUpgradeCost(foundation), this);
                stands[i].SetVariation(objectSize, quality, variationIndex, false);
                Singleton<EconomyController>.Instance.AddOperationsCost(stands[i].OperationsCost);
            }
        }
        else
        {
            Singleton<EconomyController>.Instance.ReduceOperationsCost(OperationsCost);
            Singleton<EconomyController>.Instance.PayForConstruction<StandModel>(GetFoundationUpgradeCost(foundation), this);
            SetVariation(objectSize, quality, variationIndex, false);
            Singleton<EconomyController>.Instance.AddOperationsCost(OperationsCost);
        }
        StructureUpgradeUI.Instance.SetUpgradePanel(new StandModel[] { this });
    }
    /// <summary>
    /// Shows the localized "cannot afford" message and returns false when the upgrade price exceeds
    /// available funds.
    /// </summary>
    bool CanUpgradeFoundation(Enums.FoundationType foundationType)
    {
        float cost = GetFoundationUpgradeCost(foundationType);
        if (!Singleton<EconomyController>.Instance.CanAffordObject(cost))
        {
            GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("EnvironmentController.cs.key.41"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, displayBackground: true,
                                   backgroundColor: SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack);
            return false;
        }
        return true;
    }
    /// <summary>
    /// Price is a fraction of objectCost rounded by Utils.RoundToNearestGivenNumber with step 500:
    /// a quarter for grass, a third for asphalt and half for concrete. For objectCost 60000 this
    /// gives 15000, 20000 and 30000. Any other foundation value falls back to ObjectCost / 2
    /// without rounding.
    /// </summary>
    public float GetFoundationUpgradeCost(Enums.FoundationType foundationType)
    {
        switch (foundationType)
        {
            case Enums.FoundationType.Grass:
                return Utils.RoundToNearestGivenNumber(objectCost / 4, 500);
            case Enums.FoundationType.Asphalt:
                return Utils.RoundToNearestGivenNumber(objectCost / 3, 500);
            case Enums.FoundationType.Concrete:
                return Utils.RoundToNearestGivenNumber(objectCost / 2, 500);
        }
        return ObjectCost / 2;
    }
    /// <summary>
    /// The effective rule: the crosswalk is shown when the stand is not remote and either is a
    /// non-GA small stand or has no jetway.
    /// </summary>
    public void SetCrossWalk()
    {
        bool status = (objectSize == Enums.ThreeStepScale.Small && !AcceptGA) || isRemote || !hasJetway;
        Utils.AttemptEnableDisableGameObject(crosswalk, status && !isRemote);
    }
    /// <summary>
    /// Adds or removes the jetway on medium and large stands. When no flight is attached, or when
    /// loading, it toggles the jetway model, optionally redraws the foundation and either creates a
    /// teleport floor transition from the boarding door to the ramp-agent transition point or
    /// removes it. Returns true only when the change happened, which ToggleJetway uses to decide
    /// whether to charge.
    /// </summary>
    public bool EnableDisableJetway(bool status, bool invokedFromSerialization, bool triggerFoundationUpdate)
    {
        if (objectSize != Enums.ThreeStepScale.Small && !IsHelipad)
        {
            // A jetway cannot change while a flight uses the stand; loading bypasses this because
            // the saved state must be restored regardless.
            if (!IsHandlingFlight || invokedFromSerialization)
            {
                jetway.ToggleJetway(status);
                hasJetway = status;
                if (triggerFoundationUpdate)
                {
                    SetFoundationType(Foundation);
                }
                if (status)
                {
                    if (!invokedFromSerialization)
                    {
                        // Loading skips PlaceGateDoor because walls and zones are restored by
                        // RemoveWallsAndSetZones afterwards in SetObjectFromSerializer.
                        PlaceGateDoor();
                    }
                    // Links the boarding-door node on the upper floor to the ramp-agent transition
                    // node on ground level as a teleport, so people can change floors through the
                    // jetway; the stand flags tell the area manager to treat it as a stand
                    // transition and skip zone-transition warnings.
                    TransitionData = new FloorTransitionData(this, new TransitionPair[] { new TransitionPair(Enums.EscalatorDirection.None, GridManager.GetPersonNodeFromPosition(BoardingDoorPosition), GridManager.GetPersonNodeFromPosition(Utils.SetZ(rampAgentTransition.position, 0)), Enums.TransitionType.Teleport, Enums.TransitionItemType.Stand) }) { isStand = true, ignoreNodeZoneTransitionWarning = true };
                    GenericAreaManager.AddTransitionItem(TransitionData);
                    if (!invokedFromSerialization)
                    {
                        // On a live change a new zone area is created at the ground-level end of
                        // the transition so the newly connected ground cell gets its own zone.
                        AreaManager<ZoneArea>.CreateArea(Utils.SetZ(rampAgentTransition.position, 0));
                    }
                }
                else
                {
                    TransitionData?.Remove();
                }
                // Gate door sprites move to the floor-1 foundation layer with a jetway and above
                // structures without one, so they sort correctly on either floor.
                SpriteRenderer[] sprites = gateDoorSprites.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer sprite in sprites)
                {
                    sprite.sortingLayerName = (hasJetway) ? Utils.GetFoundationLayer(1) : "AboveStructures";
                }
                return true;
            }
            else if (!invokedFromSerialization)
            {
                // Refusal because a flight is attached; loading never reaches this message.
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandModel.cs.key.76"), false, TextAlignmentOptions.Center);
                return false;
            }
        }
        return false;
    }
    /// <summary>
    /// Clears the gate opening for a non-GA, non-remote stand. Walls are removed at the A and D
    /// cells on the secure floor, any items there except doors are demolished, and both cells are
    /// forced to secure zone (international too when the stand is international-only). Doors
    /// survive because OpenCloseGateDoors later looks for them here.
    /// </summary>
    public void RemoveWallsAndSetZones()
    {
        if (!AcceptGA && !isRemote)
        {
            Singleton<TiledObjectsManager>.Instance.RemoveTileable(Utils.SetW(GateDoorWallA, 1), Enums.TileType.Wall, true);
            Singleton<TiledObjectsManager>.Instance.RemoveTileable(Utils.SetW(GateDoorWallD, 1), Enums.TileType.Wall, true);
            List<PlaceableItem> itemsAtGateDoorWall = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableItem>(new Vector3[] { GateDoorWallA, GateDoorWallD });
            for (int i = 0; i < itemsAtGateDoorWall.Count; i++)
            {
                if (itemsAtGateDoorWall[i] is PlaceableDoor)
                {
                    continue;
                }
                Singleton<DemolitionController>.Instance.DemolishObject(itemsAtGateDoorWall[i]);
            }
            SingletonNonDestroy<GridController>.Instance.ForceGenericZoneTypeAtPositions(Enums.GenericZoneType.SecureZone, SecureZoneFloor, GateDoorWallA, GateDoorWallD);
            if (onlyAcceptInternational)
            {
                SingletonNonDestroy<GridController>.Instance.SetSpecificZoneTypeAtPositions(Enums.SpecificZoneType.InternationalZone, SecureZoneFloor, GateDoorWallA, GateDoorWallD);
            }
        }
    }
    /// <summary>
    /// Builds the gate opening into the terminal: clears walls, sets the two door-zone cells to
    /// secure (and international where needed), schedules tile merges, creates generic and zone
    /// areas at both wall cells, then updates the floor decal. Nothing happens for remote or GA
    /// stands or stands without a boarding desk.
    /// </summary>
    public void PlaceGateDoor()
    {
        if (isRemote || AcceptGA || !HasAssignedBoardingDesk)
        {
            return;
        }
        // The GateDoorZoneA/B children are looked up each call and snapped to the 0.5 grid on the
        // secure floor, like the wall positions.
        Vector3 gateDoorZoneA = Utils.SetZ(Utils.RoundVectorByValue(boardingPosition.Find("GateDoorZoneA").position, 0.5f), SecureZoneFloor);
        Vector3 gateDoorZoneB = Utils.SetZ(Utils.RoundVectorByValue(boardingPosition.Find("GateDoorZoneB").position, 0.5f), SecureZoneFloor);
        RemoveWallsAndSetZones();

        SingletonNonDestroy<GridController>.Instance.SetGenericZoneTypeAtPositions(Enums.GenericZoneType.SecureZone, SecureZoneFloor, gateDoorZoneA, gateDoorZoneB);
        if (onlyAcceptInternational)
        {
            SingletonNonDestroy<GridController>.Instance.SetSpecificZoneTypeAtPositions(Enums.SpecificZoneType.InternationalZone, SecureZoneFloor, gateDoorZoneA, gateDoorZoneB);
        }
        // Merge and area creation can throw; the exception is logged with its stack trace and the
        // decal is still updated.
        try
        {
            TileMerger.SetSchedueledMergeStatus(Enums.TileType.SecureZone, true);
            if (onlyAcceptInternational)
            {
                TileMerger.MergeSpecificZones(Enums.SpecificZoneType.InternationalZone);
            }
            AreaManager<GenericArea>.CreateArea(GateDoorWallA);
            AreaManager<GenericArea>.CreateArea(GateDoorWallD);
            AreaManager<ZoneArea>.CreateArea(GateDoorWallA);
            AreaManager<ZoneArea>.CreateArea(GateDoorWallD);

        }
        catch (System.Exception e)
        {
            Debug.Log("ERROR: Exception in placing gate door: " + e.StackTrace);
        }
        SetGateFloorDecalMaterial();
    }
    /// <summary>
    /// The gate decal uses the default sprite material when a floor tile lies under wall A, and the
    /// external-sprites material otherwise.
    /// </summary>
    void SetGateFloorDecalMaterial()
    {
        bool underlyingFloor = Singleton<TiledObjectsManager>.Instance.ContainsTileable(GateDoorWallA, Enums.TileType.Floor);
        SpriteRenderer[] sprites = gateDoorSprites.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sprite in sprites)
        {
            sprite.material = (underlyingFloor) ? SingletonNonDestroy<DataPlaceholderMaterials>.Instance.spriteDefault : SingletonNonDestroy<DataPlaceholderMaterials>.Instance.externalSpritesMaterial;
        }
    }
    /// <summary>
    /// Toggles jetways and charges for them. With several stands selected, the cost sums the first
    /// stand plus every stand whose jetway state equals this stand's. Example: this stand and one
    /// other have none and a third has one, so the cost is 2 * 20000 = 40000. Only the matching
    /// stands with an upper floor that are not remote are toggled, and each is paid only if
    /// EnableDisableJetway succeeds.
    /// </summary>
    public void ToggleJetway()
    {
        if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out StandModel[] stands))
        {
            float cost = 0;
            for (int i = 0; i < stands.Length; i++)
            {
                if (i <= 0 || hasJetway == stands[i].hasJetway)
                {
                    cost += stands[i].JetwayAlterationCost;
                }
            }
            if (!Singleton<EconomyController>.Instance.CanAffordObject(cost))
            {
                GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("EnvironmentController.cs.key.41"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, displayBackground: true,
                                   backgroundColor: SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack);
                return;
            }
            bool desiredJetwayState = hasJetway;
            for (int i = 0; i < stands.Length; i++)
            {
                // Stands without an upper floor or marked remote are skipped silently in the
                // multi-selection path, unlike the single-stand path, which shows a message.
                if (!stands[i].HasUpperFoundation || stands[i].isRemote)
                {
                    continue;
                }
                if (i <= 0 || desiredJetwayState == stands[i].hasJetway)
                {
                    if (stands[i].EnableDisableJetway(!stands[i].hasJetway, false, true))
                    {
                        Singleton<EconomyController>.Instance.PayForConstruction<StandModel>(stands[i].JetwayAlterationCost, stands[i]);
                        StructureUpgradeUI.Instance.RefreshPanel();
                    }
                }
            }
        }
        else
        {
            // Single stand: checks funds first, then the upper floor, and charges only when the
            // toggle succeeds. ShowHide reapplies jetway sprites and gate visibility for the floor
            // being viewed.
            float cost = JetwayAlterationCost;
            if (!Singleton<EconomyController>.Instance.CanAffordObject(cost))
            {
                GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("EnvironmentController.cs.key.41"), SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed, displayBackground: true,
                                   backgroundColor: SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack);
                return;
            }
            if (!HasUpperFoundation)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandModel.cs.key.jetway-upper-floor"), false, TextAlignmentOptions.Center);
                return;
            }
            if (EnableDisableJetway(!hasJetway, false, true))
            {
                Singleton<EconomyController>.Instance.PayForConstruction<StandModel>(cost, this);
                StructureUpgradeUI.Instance.RefreshPanel();
                ShowHide(FloorManager.currentFloor);
            }
        }
    }
    /// <summary>
    /// Condition drives breakage: approximately zero sets isBroken, while any positive condition
    /// clears it unless a repair is in progress. The broken notification appears when broken or
    /// below 0.05 condition and is removed otherwise.
    /// </summary>
    public override void UpdateObjectFunctionality()
    {
        if (Mathf.Approximately(Condition, 0))
        {
            isBroken = true;
        }
        else if (Condition > 0 && !isBeingRepaired)
        {
            isBroken = false;
        }
        if (isBroken || Condition < 0.05f)
        {
            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectBroken, FloorPosition, true, ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("RunwayModel.cs.key.5", new string[] { ObjectName }), this);
        }
        else
        {
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectBroken, ReferenceBytes);
        }
    }
    /// <summary>
    /// Picks the tear texture for the current size and foundation; Start, ChangeToPlaced and
    /// SetFoundationType call it so the texture follows foundation changes.
    /// </summary>
    private void SetTearSprite()
    {
        tearRenderer.SetTexture(objectSize, Foundation);
    }
    /// <summary>
    /// Passes the current Condition to the tear renderer; called after every wear, repair and load.
    /// </summary>
    private void SetSpriteDamageLevel()
    {
        tearRenderer.SetTear(Condition);
    }
    /// <summary>
    /// Wear weight per turnaround by size and foundation: small 5/4/3, medium 8/6.4/4.8, large
    /// 15/12/9 for grass/asphalt/concrete. InitiateTurnaround divides it by 200, so a medium
    /// asphalt stand wears with multiplier 0.032 per aircraft. Unknown sizes return 1.
    /// </summary>
    float GetWeightDamageMultiplier()
    {
        switch (objectSize)
        {
            case Enums.ThreeStepScale.Small:
                if (Foundation == Enums.FoundationType.Grass)
                {
                    return 5;
                }
                else if (Foundation == Enums.FoundationType.Asphalt)
                {
                    return 4;
                }
                return 3;
            case Enums.ThreeStepScale.Medium:
                if (Foundation == Enums.FoundationType.Grass)
                {
                    return 8;
                }
                else if (Foundation == Enums.FoundationType.Asphalt)
                {
                    return 6.4f;
                }
                return 4.8f;
            case Enums.ThreeStepScale.Large:
                if (Foundation == Enums.FoundationType.Grass)
                {
                    return 15;
                }
                else if (Foundation == Enums.FoundationType.Asphalt)
                {
                    return 12;
                }
                return 9;
        }
        return 1;
    }
    /// <summary>
    /// Charges the current RepairCost before resetting Condition to 1, because the cost depends on
    /// the condition being replaced; the sprite and broken state then refresh.
    /// </summary>
    public void RepairStand()
    {
        Singleton<EconomyController>.Instance.PayRepairCostForObject<StandModel>(RepairCost, this);
        Condition = 1;
        SetSpriteDamageLevel();
        UpdateObjectFunctionality();
    }
    /// <summary>
    /// After the base applies wear, a stand below RepairAt (0.25) is repaired automatically when
    /// the airport HasCOO; otherwise it just shows the new damage level.
    /// </summary>
    public override void UseObject(float multiplier, bool affectCondition, bool affectCleanliness)
    {
        base.UseObject(multiplier, affectCondition, affectCleanliness);
        if (Condition < RepairAt)
        {
            if (Singleton<AirportController>.Instance.HasCOO())
            {
                RepairStand();
            }
        }
        SetSpriteDamageLevel();
    }
    /// <summary>
    /// Runs for the lifetime of the stand. Each second, if a turnaround is in progress it waits for
    /// AnalyzeTurnaround to finish completely, then clears the flight reference when the flight is
    /// gone or completed. Because the inner coroutine is awaited, only one AnalyzeTurnaround runs
    /// at a time per stand.
    /// </summary>
    IEnumerator AnalyzeStandOccupancy()
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }
        while (true)
        {
            if (IsHandlingFlight && TurnaroundInProgress)
            {
                yield return StartCoroutine(AnalyzeTurnaround());
            }
            // A stale ID (flight no longer resolvable) is also cleared here, not only a completed
            // flight.
            if (!IsHandlingFlight || (IsHandlingFlight && CurrentFlight.isCompleted))
            {
                currentFlightReferenceID = "";
            }
            yield return Utils.oneSecondWait;
        }
    }
    /// <summary>
    /// Runs once per turnaround after shutdown. It wears the stand, validates each requested
    /// service against the airport's enabled services (dropping requests it cannot serve), marks
    /// every unrequested service complete, starts the deboarding or hold coroutine for the flight
    /// type, and reports how many of the requested services the airport offers as a rating.
    /// </summary>
    void InitiateTurnaround()
    {
        // Wear per aircraft is the size/foundation weight divided by 200; condition but not
        // cleanliness is affected.
        UseObject(GetWeightDamageMultiplier() / 200, true, false);
        FlightModel flight = CurrentFlight;
        turnaroundInProgress = true;
        // Refuelling is requested only when the matching fuel service is enabled; otherwise the
        // request is withdrawn, so the flight does not wait for fuel the airport cannot supply.
        if (!flight.refuelingCompleted && !flight.refuelingInProgress && flight.refuelingRequested)
        {
            if ((flight.Aircraft.am.FuelType == Enums.FuelType.Avgas100LL && Singleton<AirportController>.Instance.AirportData.avgas100LLRefuelingServiceEnabled) || (flight.Aircraft.am.FuelType == Enums.FuelType.JetA1 && Singleton<AirportController>.Instance.AirportData.jetA1RefuelingServiceEnabled))
            {
                flight.RequestRefueling();
            }
            else
            {
                flight.refuelingRequested = false;
            }
        }
        if (CurrentFlightIsCommercial)
        {
            CommercialFlightModel commercialFlight = CurrentCommercialFlight;
            if (commercialFlight.boardingRequested)
            {
                // Remote boarding follows the stand's remote status. Remote boarding also opens an
                // hour earlier to allow for the bus leg, for example 13:20 becomes 12:20.
                commercialFlight.remoteBoardingRequested = isRemote;
                if (isRemote)
                {
                    commercialFlight.BoardingOpenTime = commercialFlight.BoardingOpenTime.Subtract(new System.TimeSpan(1, 0, 0));
                }
            }
            // Baggage unloading starts only with the baggage handling system enabled and a
            // connected bay that has a claim area; otherwise the request is dropped.
            if (!commercialFlight.cargoUnloadingInitiated && !commercialFlight.cargoUnloadingCompleted && commercialFlight.cargoUnloadingRequested)
            {
                if (Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled && IsConnectedToBaggageBay(Enums.TravelDirection.Arrival, true))
                {
                    commercialFlight.AttemptInitiateBaggageUnloading(connectedCargoBayReferenceID);
                }
                else
                {
                    commercialFlight.cargoUnloadingRequested = false;
                }
            }
            // Loading fills in the flight's departure bay from this stand's bay if none is set,
            // then requires the bay match and at least one listed departure bag; otherwise the
            // request is dropped.
            if (!commercialFlight.cargoLoadingInitiated && !commercialFlight.cargoLoadingCompleted && commercialFlight.cargoLoadingRequested)
            {
                if (commercialFlight.DepartureCargoBay == null)
                {
                    commercialFlight.DepartureCargoBay = Singleton<BuildingController>.Instance.GetObjectByReferenceID<CargoBayController>(connectedCargoBayReferenceID);
                }
                if (Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled && IsConnectedToBaggageBay(Enums.TravelDirection.Departure, true) && commercialFlight.departureBaggageReferenceList.Count > 0)
                {
                    commercialFlight.InitiateBaggageLoading(connectedCargoBayReferenceID);
                }
                else
                {
                    commercialFlight.cargoLoadingRequested = false;
                }
            }
            // If loading was initiated but no load job exists any more, aircraft loading is
            // treated as done so the turnaround cannot stall on it.
            if (commercialFlight.cargoLoadingInitiated && commercialFlight.cargoLoadingRequested && !commercialFlight.cargoLoadingToAircraftCompleted && !Singleton<JobTaskController>.Instance.CheckIfJobTaskExists(ReferenceID, commercialFlight.referenceID, Enums.VehicleJobTaskType.LoadAircraftCargo))
            {
                commercialFlight.cargoLoadingToAircraftCompleted = true;
            }
            // A flight whose departing passengers have all boarded already finishes passenger
            // transfer right away.
            if (commercialFlight.boardingRequested && !commercialFlight.boardingCompleted && commercialFlight.NbrOfBoardedDepartingPassengers == commercialFlight.currentTotalNbrOfDepartingPassengers)
            {
                commercialFlight.CompleteAllPassengerTransfer();
            }
            if (!flight.cateringServiceCompleted && !flight.cateringServiceInProgress && flight.cateringServiceRequested)
            {
                if (Singleton<AirportController>.Instance.AirportData.cateringServiceEnabled)
                {
                    flight.RequestCatering();
                }
                else
                {
                    flight.cateringServiceRequested = false;
                }
            }
            if (!flight.cabinCleaningServiceCompleted && !flight.cabinCleaningServiceInProgress && flight.cabinCleaningServiceRequested)
            {
                if (Singleton<AirportController>.Instance.AirportData.aircraftCabinCleaningServiceEnabled)
                {
                    flight.RequestCabinCleaning();
                }
                else
                {
                    flight.cabinCleaningServiceRequested = false;
                }
            }
            // Ramp-agent service is requested with this stand's RequiredRampAgents when the
            // service round is enabled; with the round disabled an unfinished request is
            // withdrawn.
            if (commercialFlight.rampAgentServiceRequested && Singleton<AirportController>.Instance.AirportData.rampAgentServiceRoundEnabled && !commercialFlight.rampAgentServiceCompleted)
            {
                commercialFlight.RequestRampAgentService(RequiredRampAgents, isRemote, true);
            }
            else if (!Singleton<AirportController>.Instance.AirportData.rampAgentServiceRoundEnabled && !commercialFlight.rampAgentServiceCompleted)
            {
                commercialFlight.rampAgentServiceRequested = false;
            }
            // Without a jetway, stair access is requested again until both stair access and
            // deboarding are done.
            if (!commercialFlight.Stand.hasJetway && commercialFlight.stairAccessServiceRequested)
            {
                if (!commercialFlight.stairAccessServiceCompleted || !commercialFlight.deboardingCompleted)
                {
                    commercialFlight.RequestStairAccess(true);
                }
            }
            // Remote deboarding is requested only for remote stands where the flight asked for it,
            // until both deboarding flags are done.
            if (commercialFlight.deboardingRequested && commercialFlight.Stand.isRemote && commercialFlight.remoteDeboardingRequested)
            {
                if (!commercialFlight.deboardingCompleted || !commercialFlight.remoteDeboardingCompleted)
                {
                    commercialFlight.RequestRemoteDeboarding(true);
                }
            }
        }
        // Security assistance takes precedence: medical assistance is requested in the same pass
        // only when security is not pending.
        if (flight.securityAssistanceRequested && !flight.securityAssistanceCompleted)
        {
            flight.RequestSecurityAssistance(true);
        }
        else if (flight.medicalAssistanceRequested && !flight.medicalAssistanceCompleted)
        {
            flight.RequestMedicalAssistance(true);
        }

        // Helipads never request pushback; other stands follow their requiresPushbackTruck
        // setting.
        if (!IsHelipad)
        {
            flight.pushbackRequested = requiresPushbackTruck;
        }
        else
        {
            flight.pushbackRequested = false;
        }
        currentAircraftHasElevatedAccess = flight.Aircraft.requiresElevatedAccess;
        currentAircraftRequiresCargoTransferAssistance = flight.Aircraft.requiresCargoTransferAssistance;
        // Every service that was not requested, or was withdrawn above, is marked complete here so
        // TurnaroundServiceComplete can become true without it.
        if (!flight.refuelingRequested)
        {
            flight.refuelingCompleted = true;
        }
        if (!flight.boardingRequested)
        {
            flight.CompleteBoarding();
        }
        if (!flight.remoteBoardingRequested)
        {
            flight.remoteBoardingCompleted = true;
        }
        if (!flight.deboardingRequested)
        {
            flight.deboardingCompleted = true;
        }
        if (!flight.remoteDeboardingRequested)
        {
            flight.remoteDeboardingCompleted = true;
        }
        if (!flight.cargoUnloadingRequested)
        {
            flight.CompleteCargoTransfer(Enums.TravelDirection.Arrival);
        }
        if (!flight.cargoLoadingRequested)
        {
            flight.CompleteCargoTransfer(Enums.TravelDirection.Departure);
        }
        if (!flight.rampAgentServiceRequested)
        {
            flight.rampAgentServiceCompleted = true;
        }
        if (!flight.cargoTransferAssistanceRequested)
        {
            flight.cargoTransferAssistanceCompleted = true;
        }
        if (!flight.stairAccessServiceRequested)
        {
            flight.stairAccessServiceCompleted = true;
        }
        if (!flight.cabinCleaningServiceRequested)
        {
            flight.cabinCleaningServiceCompleted = true;
        }
        if (!flight.cateringServiceRequested)
        {
            flight.cateringServiceCompleted = true;
        }
        if (!flight.pushbackRequested)
        {
            flight.pushbackCompleted = true;
        }
        if (!flight.securityAssistanceRequested)
        {
            flight.securityAssistanceCompleted = true;
        }
        if (!flight.medicalAssistanceRequested)
        {
            flight.medicalAssistanceCompleted = true;
        }
        if (!flight.extinguishingRequested)
        {
            flight.extinguishingCompleted = true;
        }

        // Commercial flights still to deboard start Deboarding; GA flights start GAParkingHold and
        // test flights TestFlightDelay. These coroutines run alongside AnalyzeTurnaround.
        if (CurrentFlightIsCommercial && !flight.deboardingCompleted)
        {
            StartCoroutine(Deboarding());
        }
        else if (CurrentFlightIsGeneral)
        {
            StartCoroutine(GAParkingHold());
        }
        else if (flight is TestFlightModel)
        {
            StartCoroutine(TestFlightDelay());
        }
        // Rating of services offered. Each applicable service adds one to the total, and one more
        // to completed if the airport has it enabled; unrequested services reduce the total.
        // Example for a commercial flight: refuel requested and enabled, ramp agents requested but
        // disabled, cabin cleaning requested and enabled, no cargo, catering or de-icing gives 2 /
        // 3 = 0.67.
        int totalChecks = 0;
        int totalChecksCompleted = 0;
        // Every flight type except Commercial is rated on the two-check (refuel and de-ice) scale
        // and reported under the GA rating.
        bool manufacturingEval = flight.flightType != Enums.FlightType.Commercial;
        if (manufacturingEval)
        {
            totalChecks = 2; //deice and refuel only 
            if (flight.refuelingRequested)
            {
                if (CurrentFlight.Aircraft.am.FuelType == Enums.FuelType.Avgas100LL && Singleton<AirportController>.Instance.AirportData.avgas100LLRefuelingServiceEnabled)
                {
                    totalChecksCompleted++;
                }
                else if (CurrentFlight.Aircraft.am.FuelType == Enums.FuelType.JetA1 && Singleton<AirportController>.Instance.AirportData.jetA1RefuelingServiceEnabled)
                {
                    totalChecksCompleted++;
                }
            }
            else
            {
                totalChecks--;
            }
            if (Singleton<WeatherController>.Instance.AircraftDeicingRequired())
            {
                if (Singleton<AirportController>.Instance.AirportData.deicingServiceEnabled)
                {
                    totalChecksCompleted++;
                }
            }
            else
            {
                totalChecks--;
            }
        }
        else //airline eval
        {
            totalChecks = 6;
            if (flight.refuelingRequested)
            {
                if (CurrentFlight.Aircraft.am.FuelType == Enums.FuelType.Avgas100LL && Singleton<AirportController>.Instance.AirportData.avgas100LLRefuelingServiceEnabled)
                {
                    totalChecksCompleted++;
                }
                else if (CurrentFlight.Aircraft.am.FuelType == Enums.FuelType.JetA1 && Singleton<AirportController>.Instance.AirportData.jetA1RefuelingServiceEnabled)
                {
                    totalChecksCompleted++;
                }
            }
            else
            {
                totalChecks--;
            }
            if (flight.rampAgentServiceRequested)
            {
                if (Singleton<AirportController>.Instance.AirportData.rampAgentServiceRoundEnabled)
                {
                    totalChecksCompleted++;
                }
            }
            else
            {
                totalChecks--;
            }
            if (CurrentCommercialFlight.cargoLoadingRequested || CurrentCommercialFlight.cargoUnloadingRequested)
            {
                if (Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled)
                {
                    totalChecksCompleted++;
                }
            }
            else
            {
                totalChecks--;
            }
            if (CurrentCommercialFlight.cabinCleaningServiceRequested)
            {
                if (Singleton<AirportController>.Instance.AirportData.aircraftCabinCleaningServiceEnabled)
                {
                    totalChecksCompleted++;
                }
            }
            else
            {
                totalChecks--;
            }
            if (CurrentCommercialFlight.cateringServiceRequested)
            {
                if (Singleton<AirportController>.Instance.AirportData.cateringServiceEnabled)
                {
                    totalChecksCompleted++;
                }
            }
            else
            {
                totalChecks--;
            }
            if (Singleton<WeatherController>.Instance.AircraftDeicingRequired())
            {
                if (Singleton<AirportController>.Instance.AirportData.deicingServiceEnabled)
                {
                    totalChecksCompleted++;
                }
            }
            else
            {
                totalChecks--;
            }
        }
        // With nothing applicable (total 0) the rating is 1 instead of dividing by zero.
        float eval = 0;
        if (totalChecks == 0)
        {
            eval = 1;
        }
        else
        {
            eval = (float)totalChecksCompleted / (float)totalChecks;
        }
        Singleton<AirportRatingManager>.Instance.ReportGenericRating(manufacturingEval ? Enums.RatingType.GAServicesOfferedRating : Enums.RatingType.AirlineServicesOfferedRating, eval);
    }
    /// <summary>
    /// Per-second monitor for one turnaround, awaited by AnalyzeStandOccupancy. It starts the
    /// services once the aircraft shuts down, switches the flight to departure after deboarding,
    /// and retries or finishes boarding, cargo, catering, cleaning and ramp-agent work. It handles
    /// pushback, ends the turnaround through TerminateTurnaround when all services are done, and
    /// applies the delay policy when departure is overdue. It breaks out when the flight or its
    /// aircraft disappears.
    /// </summary>
    IEnumerator AnalyzeTurnaround()
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }
        if (IsHandlingFlight)
        {
            // The service-truck slot is cleared when either cargo direction was not requested, so
            // a truck left from an earlier state does not count as parked.
            if (!CurrentFlight.cargoLoadingRequested || !CurrentFlight.cargoUnloadingRequested)
            {
                currentServiceTruckReferenceID = "";
            }
        }
        while (true)
        {
            if (!IsHandlingFlight)
            {
                // No flight means the plan was cancelled; the loop exits and AnalyzeStandOccupancy
                // clears the ID.
                break; //Plan got cancelled or a similar event
            }
            if (!IsHandlingAircraft)
            {
                // A flight whose aircraft is no longer assigned has all turnaround activities
                // completed before the loop exits.
                CurrentFlight.CompleteAllTurnaroundActivities();
                break;
            }
            FlightModel currentFlight = CurrentFlight;
            if (currentFlight.isCanceled)
            {
                currentFlight.CompleteAllTurnaroundActivities();
            }
            // Guarded by turnaroundProcessMonitorActive so the jetway connects and
            // InitiateTurnaround runs once, on the first tick after the aircraft reports shut
            // down.
            if (currentFlight.Aircraft.IsShutDown && !turnaroundProcessMonitorActive)
            {
                turnaroundProcessMonitorActive = true;
                if (hasJetway)
                {
                    jetway.ConnectJetway(currentFlight.Aircraft);
                }
                InitiateTurnaround();
            }
            // Remote deboarding completing counts as the whole deboarding being complete.
            if (!currentFlight.deboardingCompleted && currentFlight.remoteDeboardingRequested && currentFlight.remoteDeboardingCompleted)
            {
                currentFlight.deboardingCompleted = true;
            }
            // The flight turns into a departure only while still shut down and after deboarding,
            // which is what the boarding and pushback checks below key on.
            if (currentFlight.currentTravelDirection == Enums.TravelDirection.Arrival && currentFlight.Aircraft.am.AircraftAction == Enums.AircraftAction.ShutDown && currentFlight.deboardingCompleted)
            {
                currentFlight.SetCurrentTravelDirection(Enums.TravelDirection.Departure);
            }
            if (CurrentFlightIsCommercial)
            {
                CommercialFlightModel commercialFlight = CurrentCommercialFlight;
                // Boarding is driven only when the ramp-agent request flag equals whether the
                // aircraft's ServiceCondition is above zero. For example, ramp agents requested
                // with condition 0.3 proceeds, while requested with condition 0 waits a tick.
                if (commercialFlight.currentTravelDirection == Enums.TravelDirection.Departure && commercialFlight.boardingRequested && commercialFlight.rampAgentServiceRequested == (commercialFlight.Aircraft.ServiceCondition > 0))
                {
                    if (!commercialFlight.boardingInProgress && !commercialFlight.boardingCompleted)
                    {
                        commercialFlight.RequestBoardingService(false);
                    }
                    else if (!commercialFlight.boardingCompleted)
                    {
                        // While boarding is open but unfinished, the boarding request is re-sent
                        // every 15 ticks with the retry flag.
                        boardingTimeoutCounter++;
                        if (boardingTimeoutCounter >= 15)
                        {
                            commercialFlight.RequestBoardingService(true);
                            boardingTimeoutCounter = 0;
                        }
                    }
                    // Remote boarding waits for remote deboarding to finish when that was
                    // requested; otherwise it is requested straight away.
                    if (commercialFlight.remoteBoardingRequested && !commercialFlight.remoteBoardingInProgress && !commercialFlight.remoteBoardingCompleted)
                    {
                        if (commercialFlight.remoteDeboardingRequested)
                        {
                            if (commercialFlight.remoteDeboardingCompleted)
                            {
                                commercialFlight.RequestRemoteBoarding();
                            }
                        }
                        else
                        {
                            commercialFlight.RequestRemoteBoarding();
                        }
                    }

                    // After check-in closes, every 30 ticks it checks for departing passengers
                    // still in security near a boarding desk (and, on remote stands, near the
                    // stand). With none left and departure time reached, boarding is
                    // force-completed so the flight is not held for passengers who will never
                    // arrive.
                    if (commercialFlight.checkinClosed && !commercialFlight.boardingCompleted && commercialFlight.deboardingCompleted)
                    {
                        checkExistingPassengersCounter++;

                        if (checkExistingPassengersCounter >= 30)
                        {
                            if (!commercialFlight.DepartingPassengersInSecurityExistInWorld(commercialFlight.GetRandomBoardingDesk(true).FloorPosition, true, true))
                            {
                                if (!isRemote || !commercialFlight.DepartingPassengersInSecurityExistInWorld(FloorPosition, true, true))
                                {
                                    if (Singleton<TimeController>.Instance.GetCurrentContinuousTime() >= commercialFlight.departureTimeDT)
                                    {
                                        commercialFlight.CompleteBoarding();
                                        commercialFlight.remoteBoardingCompleted = true;
                                    }
                                }
                            }
                            checkExistingPassengersCounter = 0;
                        }
                    }
                }
                // These notifications appear while the flight waits for a police car or ambulance
                // and none of that type exists in the world; otherwise they are removed.
                if (currentFlight.securityAssistanceInProgress && Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.AirportPoliceCar, false, 0) == 0)
                {
                    Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoAirportPoliceCar, FloorPosition, true, currentFlight.ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("FlightModel.cs.key.0", new string[] { LocalizationManager.GetLocalizedValue("FlightModel.cs.key.4"), LocalizationManager.GetLocalizedValue("FlightModel.cs.key.5"), LocalizationManager.GetLocalizedValue("FlightModel.cs.key.6") }), this);
                }
                else
                {
                    Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoAirportPoliceCar, commercialFlight.ReferenceBytes);
                }
                if (currentFlight.medicalAssistanceInProgress && Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(Enums.VehicleType.Ambulance, false, 0) == 0)
                {
                    Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoAmbulance, FloorPosition, true, currentFlight.ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("FlightModel.cs.key.0", new string[] { LocalizationManager.GetLocalizedValue("FlightModel.cs.key.1"), LocalizationManager.GetLocalizedValue("FlightModel.cs.key.2"), LocalizationManager.GetLocalizedValue("FlightModel.cs.key.3") }), this);
                }
                else
                {
                    Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoAmbulance, commercialFlight.ReferenceBytes);
                }
                // Unloading finishes when the aircraft and bay sides are both done, or as soon as
                // no unload job task exists for this flight.
                if (commercialFlight.cargoUnloadingInitiated && !commercialFlight.cargoUnloadingCompleted)
                {
                    if ((commercialFlight.cargoUnloadingFromAircraftCompleted && commercialFlight.cargoUnloadingToCargoBayCompleted) || !CargoUnloadingIsOngoing())
                    {
                        commercialFlight.CompleteCargoTransfer(Enums.TravelDirection.Arrival);
                    }
                }
                // When both loading sides are done, the monitor waits, polling every three
                // seconds, until no employees work at the stand, then two more seconds. This
                // pauses every other check in the loop meanwhile, and the flight is re-checked
                // before completing.
                if (commercialFlight.cargoLoadingInitiated && !commercialFlight.cargoLoadingCompleted)
                {
                    if (commercialFlight.cargoLoadingFromCargoBayCompleted && commercialFlight.cargoLoadingToAircraftCompleted)
                    {
                        while (CargoLoadingIsOngoing())
                        {
                            yield return Utils.threeSecondWait;
                        }
                        yield return Utils.twoSecondWait;
                        if (IsHandlingFlight)
                        {
                            commercialFlight.CompleteCargoTransfer(Enums.TravelDirection.Departure);
                        }
                    }
                }
                // Ramp-agent service ends when ServiceCondition reaches 1; on a remote stand the
                // agents are then asked to transfer back. Until complete and while not in
                // progress, the request is re-sent each tick.
                if (commercialFlight.rampAgentServiceInProgress)
                {
                    if (commercialFlight.Aircraft.ServiceCondition >= 1)
                    {
                        commercialFlight.rampAgentServiceInProgress = false;
                        commercialFlight.rampAgentServiceCompleted = true;
                        if (CurrentFlightIsCommercial && isRemote)
                        {
                            commercialFlight.RequestRampAgentTransferFromRemoteStand();
                        }
                    }
                }
                else if (!commercialFlight.rampAgentServiceCompleted)
                {
                    commercialFlight.RequestRampAgentService(RequiredRampAgents, isRemote, true);
                }
                // Catering finishes once boarding is complete and more meals are stored than
                // passengers boarded: 150 meals for 148 boarded completes, 148 for 148 does not.
                if (commercialFlight.cateringServiceRequested && !commercialFlight.cateringServiceCompleted)
                {
                    if (commercialFlight.cateringServiceInProgress)
                    {
                        if (commercialFlight.boardingCompleted && commercialFlight.Aircraft.am.CurrentCateringMealsStored > commercialFlight.NbrOfBoardedDepartingPassengers)
                        {
                            commercialFlight.cateringServiceCompleted = true;
                        }
                    }
                }
                // Cabin cleaning finishes when stored waste is at or below 5 percent of capacity.
                if (commercialFlight.cabinCleaningServiceRequested && !commercialFlight.cabinCleaningServiceCompleted && commercialFlight.cabinCleaningServiceInProgress)
                {
                    if (commercialFlight.Aircraft.am.CurrentWasteStoredPercentage <= 0.05f)
                    {
                        commercialFlight.cabinCleaningServiceCompleted = true;
                    }
                }
                // Passenger transfer completes when every departing passenger has boarded. On
                // remote boarding that has finished, it completes after a further 10 one-second
                // waits, which also pauses the rest of the loop.
                if (commercialFlight.boardingInProgress)
                {
                    if (commercialFlight.NbrOfBoardedDepartingPassengers == commercialFlight.currentTotalNbrOfDepartingPassengers)
                    {
                        commercialFlight.CompleteAllPassengerTransfer();
                    }
                    else if (commercialFlight.remoteBoardingRequested && commercialFlight.remoteBoardingCompleted)
                    {
                        int remoteBoardingWaitCounter = 0;
                        while (remoteBoardingWaitCounter < 10)
                        {
                            remoteBoardingWaitCounter++;
                            yield return Utils.oneSecondWait;
                        }
                        commercialFlight.CompleteAllPassengerTransfer();
                    }
                }
                else if (commercialFlight.boardingRequested && commercialFlight.boardingCompleted)
                {
                    // Boarding already completed but one of the remote flags still open: passenger
                    // transfer is completed to close them.
                    if (!commercialFlight.remoteDeboardingCompleted || !commercialFlight.remoteBoardingCompleted)
                    {
                        commercialFlight.CompleteAllPassengerTransfer();
                    }
                }
            }
            // Pushback is requested once ShouldRequestPushback allows it; while it is in progress
            // the request is re-sent with the retry flag each tick until completed.
            if (currentFlight.pushbackRequested && !currentFlight.pushbackInProgress && !currentFlight.pushbackCompleted)
            {
                if (ShouldRequestPushback())
                {
                    currentFlight.RequestPushback();
                }
            }
            else if (currentFlight.pushbackInProgress && !currentFlight.pushbackCompleted)
            {
                currentFlight.RequestPushback(true);
            }
            // Warns when pushback is in progress but no pushback truck of the size the aircraft
            // needs (large versus standard, by weight class) exists.
            if (currentFlight.pushbackInProgress && Singleton<TrafficController>.Instance.GetNbrOfVehiclesInWorldByType(currentFlight.Aircraft.am.weightClass == Enums.ThreeStepScale.Large ? Enums.VehicleType.LargePushbackTruck : Enums.VehicleType.PushbackTruck, false, 0) == 0)
            {
                Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoPushback, FloorPosition, true, currentFlight.ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("StandModel.cs.key.87", new string[] { currentFlight.departureFlightNbr }), this);
            }
            else
            {
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoPushback, currentFlight.ReferenceBytes);
            }
            if (currentFlight.TurnaroundServiceComplete)
            {
                // The stand is released once the pushback truck state matches
                // requiresPushbackTruck (a truck attached when one is needed, none when not) or
                // the flight has been dismissed.
                if (requiresPushbackTruck == CurrentPushbackTruckIsParked || currentFlight.isDismissed)
                {
                    int dismissalWaitCounter = 0;
                    if (CurrentFlightIsGeneral || currentFlight is TestFlightModel)
                    {
                        // GA and test flights are released only after their hold coroutine clears
                        // gaIsParked.
                        while (gaIsParked)
                        {
                            yield return Utils.oneSecondWait;
                        }
                    }
                    else if (CurrentFlightIsCommercial)
                    {
                        // Commercial flights get up to about 10 one-second waits to be dismissed
                        // before the stand assumes the aircraft left.
                        while (IsHandlingFlight && !CurrentCommercialFlight.isDismissed)
                        {
                            dismissalWaitCounter++;
                            if (dismissalWaitCounter > 10)
                            {
                                break; //Timeout, plane is assumed to have left
                            }
                            yield return Utils.oneSecondWait;
                        }
                    }
                    if (turnaroundInProgress)
                    {
                        TerminateTurnaround();
                    }
                    break;
                }
            }
            if (CurrentFlightIsCommercial)
            {
                // Overdue check: delayCounter is in minutes on top of the scheduled departure,
                // with 10 minutes grace. Example: departure 14:00 with delayCounter 0 triggers
                // from 14:10; adding 60 moves the next trigger to 15:10.
                if (Singleton<TimeController>.Instance.GetCurrentContinuousTime().AddMinutes(-10) >= currentFlight.departureTimeDT.AddMinutes(currentFlight.delayCounter) && currentFlight.deboardingCompleted)
                {
                    // Acts only when no one is queueing or the queue is larger than the checked-in
                    // count, and no service vehicle is still parked.
                    if (CurrentQueuers == 0 || CurrentQueuers > CurrentCommercialFlight.NbrOfCheckedInPassengers)
                    {
                        if (!AnyServiceVehicleIsParked)
                        {
                            // The airport's delay setting picks the action: a 30-second dialog
                            // answered through DelayFlight, an automatic 60-minute delay, or
                            // dismissing the flight.
                            if (Singleton<AirportController>.Instance.AirportData.delayActionType == Enums.DelayActionType.Prompt)
                            {
                                Singleton<NotificationController>.Instance.SpawnDialogNotification(Enums.NotificationType.AircraftDelayDialog, Position, false, currentFlight.ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("StandModel.cs.key.91", new string[] { currentFlight.departureFlightNbr, ObjectName }), CurrentFlight.Aircraft, "", 30, true, DelayFlight);
                            }
                            else if (Singleton<AirportController>.Instance.AirportData.delayActionType == Enums.DelayActionType.AlwaysDelay)
                            {
                                currentFlight.delayCounter += 60;
                            }
                            else if (Singleton<AirportController>.Instance.AirportData.delayActionType == Enums.DelayActionType.AlwaysSendAway)
                            {
                                currentFlight.DismissFlight();
                            }
                        }
                    }
                }
            }
            yield return Utils.oneSecondWait;
        }
        // Any pending delay dialog for the flight is withdrawn once monitoring stops.
        if (IsHandlingFlight)
        {
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftDelayDialog, CurrentFlight.ReferenceBytes);
        }
    }
    /// <summary>
    /// With boarding requested, pushback may start once boarding has started or completed, or cargo
    /// loading was requested and is done. Otherwise deboarding and cargo unloading must both be
    /// complete.
    /// </summary>
    bool ShouldRequestPushback()
    {
        if (CurrentFlight.boardingRequested)
        {
            return CurrentFlight.boardingStarted || CurrentFlight.boardingCompleted || (CurrentFlight.cargoLoadingRequested && CurrentFlight.cargoLoadingCompleted);
        }
        return CurrentFlight.deboardingCompleted && CurrentFlight.cargoUnloadingCompleted;
    }
    /// <summary>
    /// Callback for the delay dialog. Accepting adds 60 minutes and counts one delayed flight;
    /// declining dismisses the flight and completes its turnaround activities. The panel is hidden
    /// in every case.
    /// </summary>
    void DelayFlight(string message, bool value)
    {
        if (IsHandlingFlight)
        {
            if (value)
            {
                CurrentFlight.delayCounter += 60;
                Singleton<AirTrafficController>.Instance.AddFlightsDelayed(1);
            }
            else
            {
                CurrentFlight.isDismissed = true;
                CurrentFlight.CompleteAllTurnaroundActivities();
            }
        }
        DialogPanel.Instance.HidePanel();
    }
    /// <summary>
    /// Holds a GA aircraft on the stand. Subscribing to the time controller lets
    /// NotifyQuarterHasPassed charge parking meanwhile. The hold lasts until 30 minutes before
    /// departure (12:00 departure holds until 11:30), allows up to about 60 seconds of refuelling,
    /// then waits for service vehicles to leave before completing the turnaround and unsubscribing.
    /// </summary>
    IEnumerator GAParkingHold()
    {
        Singleton<TimeController>.Instance.Subscribe(this);
        gaIsParked = true;
        while (CurrentFlight != null && Singleton<TimeController>.Instance.GetCurrentContinuousTime() < CurrentFlight.departureTimeDT.AddMinutes(-30))
        {
            yield return null;
        }
        int counter = 0;
        if (CurrentFlight != null && CurrentFlight.refuelingRequested)
        {
            while (CurrentFlight != null && !CurrentFlight.refuelingCompleted)
            {
                counter++;

                // After about 60 seconds without finished refuelling, a notification is raised and
                // the hold stops waiting for fuel.
                if (counter > 60)
                {
                    Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNotRefuled, FloorPosition, false, CurrentFlight.ReferenceBytes, LocalizationManager.GetLocalizedValue("StandModel.cs.key.96"), this);
                    break;
                }
                yield return Utils.oneSecondWait;
            }
        }
        counter = 0;
        while (AnyServiceVehicleIsParked)
        {
            counter++;
            // After about 60 seconds with vehicles still parked, all slots are cleared on every
            // further tick until none resolves as parked.
            if (counter > 60)
            {
                UnparkAllVehicles();
            }
            yield return Utils.oneSecondWait;
        }
        if (CurrentFlight != null)
        {
            // An aircraft with an unknown issue tries to cancel its departure before its
            // activities are completed.
            if (CurrentFlight.Aircraft.HasUnknownIssue)
            {
                CurrentFlight.TryCancelDeparture();
            }
            CurrentFlight.CompleteAllTurnaroundActivities();
        }
        gaIsParked = false;
        Singleton<TimeController>.Instance.Unsubscribe(this);
    }
    /// <summary>
    /// Holds a test flight for a random whole number of seconds from Utils.RandomRangeI(60, 120),
    /// then waits for any requested refuelling before completing its activities. It releases
    /// gaIsParked early if the flight has gone.
    /// </summary>
    IEnumerator TestFlightDelay()
    {
        gaIsParked = true;
        yield return new WaitForSeconds(Utils.RandomRangeI(60, 120));
        if (!IsHandlingFlight)
        {
            gaIsParked = false;
            yield break;
        }
        if (CurrentFlight.refuelingRequested)
        {
            while (!CurrentFlight.refuelingCompleted)
            {
                yield return null;
            }
        }
        CurrentFlight.CompleteAllTurnaroundActivities();
        gaIsParked = false;
    }
    /// <summary>
    /// Ends the turnaround. It closes boarding, records the actual delay, checks the all-services
    /// achievement, completes the flight's job tasks and restarts the aircraft, then reports
    /// incident progress and handling cost ratings. Finally it disconnects the jetway, resets the
    /// stand flags, clears every vehicle slot and removes notifications for the stand.
    /// </summary>
    public void TerminateTurnaround()
    {
        if (IsHandlingFlight)
        {
            if (CurrentFlightIsCommercial)
            {
                CurrentCommercialFlight.IsBoarding = false;
                // The delay is stored as the real minutes past scheduled departure, for example
                // 14:25 against 14:00 gives 25.
                CurrentFlight.delayCounter = (float)(Singleton<TimeController>.Instance.GetCurrentContinuousTime() - CurrentFlight.departureTimeDT).TotalMinutes;
                // An achievement unlocks only when the flight was not dismissed and every listed
                // service was both requested and completed.
                if (!CurrentFlight.isDismissed && CurrentCommercialFlight.cabinCleaningServiceRequested && CurrentCommercialFlight.cabinCleaningServiceCompleted && CurrentCommercialFlight.cateringServiceRequested && CurrentCommercialFlight.cateringServiceCompleted && CurrentCommercialFlight.cargoLoadingRequested && CurrentCommercialFlight.cargoLoadingCompleted && CurrentCommercialFlight.cargoUnloadingRequested && CurrentCommercialFlight.cargoUnloadingCompleted && CurrentCommercialFlight.boardingRequested && CurrentCommercialFlight.boardingCompleted && CurrentCommercialFlight.deboardingRequested && CurrentCommercialFlight.deboardingCompleted && CurrentCommercialFlight.rampAgentServiceRequested && CurrentCommercialFlight.rampAgentServiceCompleted && CurrentCommercialFlight.refuelingRequested && CurrentCommercialFlight.refuelingCompleted)
                {
                    SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.DoABarrelRoll);
                }
            }
            // Refuelling is forced complete so a still-running RefuelAircraft loop sees
            // refuelingCompleted and stops.
            CurrentFlight.refuelingCompleted = true;
            Singleton<JobTaskController>.Instance.CompleteAllRelatedBusinessJobTasks(CurrentFlight.referenceID);
            CurrentFlight.turnaroundInProgress = false;
            CurrentFlight.Aircraft.StartUpAircraft(false);
            if (!CurrentFlight.isDismissed)
            {
                Singleton<IncidentController>.Instance.TryIncreaseIncidentCompletion(CurrentFlight.Aircraft);
            }
            if ((CurrentFlight.deboardingRequested && CurrentFlight.deboardingCompleted) || (CurrentFlight.boardingRequested && CurrentFlight.boardingCompleted))
            {
                Singleton<AirportRatingManager>.Instance.ReportCostRating(Enums.RatingType.AirlineGoodsCostRating, Enums.RatingEvaluationType.PassengerHandling, Enums.ThreeStepScale.Small);
            }
            if ((CurrentFlight.cargoUnloadingRequested && CurrentFlight.cargoUnloadingCompleted) || (CurrentFlight.cargoLoadingRequested && CurrentFlight.cargoLoadingCompleted))
            {
                Singleton<AirportRatingManager>.Instance.ReportCostRating(Enums.RatingType.AirlineGoodsCostRating, Enums.RatingEvaluationType.BaggageHandling, Enums.ThreeStepScale.Small);
            }
            Singleton<NotificationController>.Instance.RemoveAllObjectNotifications(CurrentFlight.ReferenceBytes);
        }
        if (hasJetway)
        {
            jetway.DisconnectJetway();
        }
        gaIsParked = false;
        turnaroundProcessMonitorActive = false;
        turnaroundInProgress = false;
        // Vehicle slots are emptied so the next flight starts clean; the service-car slot is not
        // part of UnparkAllVehicles.
        UnparkAllVehicles();
        Singleton<NotificationController>.Instance.RemoveAllObjectNotifications(ReferenceBytes);
        Singleton<NotificationController>.Instance.RemoveAllInvestigatableObjectNotifications(ReferenceBytes);
    }
    public void CreateJobTasks(bool status)
    {

    }
    /// <summary>
    /// Called when a vehicle starts or stops work at the stand; dispatches by vehicle type to the
    /// refuel, catering, cleaning or cargo process. A service truck's direction comes from its
    /// current job task type. Always returns true.
    /// </summary>
    public bool ActivateDeactivateJobTaskObject(IJobTaskAgent agent, bool status)
    {
        if (agent is ServiceVehicleController)
        {
            ServiceVehicleController serviceVehicle = agent as ServiceVehicleController;
            switch (serviceVehicle.vehicleModel.vehicleType)
            {
                case Enums.VehicleType.FuelTruckAvgas100LL:
                case Enums.VehicleType.FuelTruckJetA1:
                    StartAircraftRefuelingProcess(serviceVehicle as FuelTruckController, status);
                    break;
                case Enums.VehicleType.CateringTruck:
                    StarAircraftMealRestockingProcess(serviceVehicle as CateringTruckController, status);
                    break;
                case Enums.VehicleType.AircraftCabinCleaningTruck:
                    StartAircraftCabinCleaningProcess(serviceVehicle as AircraftCabinCleaningTruckController, status);
                    break;
                case Enums.VehicleType.ServiceTruck:
                    // The job task is fetched by the truck's current job ID and used without a
                    // null check, so it must exist when a service truck activates.
                    JobTaskModelVehicle jobTask = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelVehicle>(serviceVehicle.ServiceVehicleModel.currentJobTaskReferenceID);
                    if (jobTask.vehicleJobTaskType == Enums.VehicleJobTaskType.UnloadAircraftCargo)
                    {
                        StartCargoUnloadingProcess(status);
                    }
                    else if (jobTask.vehicleJobTaskType == Enums.VehicleJobTaskType.LoadAircraftCargo)
                    {
                        StartCargoLoadingProcess(status);
                    }
                    break;
            }
        }
        return true;
    }
    /// <summary>
    /// Employees never count as assigned; for vehicles it reports whether any parking space holds a
    /// vehicle of the requested type.
    /// </summary>
    public bool HasJobTaskAgentTypeAssigned(Enums.JobTaskType agentJobTaskType, Enums.EmployeeType employeeType, Enums.VehicleType vehicleType)
    {
        switch (agentJobTaskType)
        {
            case Enums.JobTaskType.Employee:
                return false;
            case Enums.JobTaskType.Vehicle:
                for (int i = 0; i < parkingSpaces.Count; i++)
                {
                    VehicleController vehicle = parkingSpaces[i].OccupyingVehicle;
                    if (vehicle != null && vehicle.vehicleModel.vehicleType == vehicleType)
                    {
                        return true;
                    }
                }
                break;
        }
        return false;
    }
    /// <summary>
    /// Only a start request launches the refuelling coroutine; a stop request does nothing, since
    /// the coroutine ends itself through the truck's and flight's flags.
    /// </summary>
    public void StartAircraftRefuelingProcess(FuelTruckController fuelTruck, bool status)
    {
        if (status)
        {
            StartCoroutine(RefuelAircraft(fuelTruck));
        }
    }
    /// <summary>
    /// Pumps fuel in chunks of the truck's FuelFlowRate each second, collecting a fuel sale payment
    /// per chunk. It stops when the flight's requested level or a full tank is reached, the flight
    /// is marked refuelled, or the truck runs dry. It exits at once without the bookkeeping below
    /// if the turnaround ends.
    /// </summary>
    IEnumerator RefuelAircraft(FuelTruckController fuelTruck)
    {
        // The truck is looked up again by ID for use as the payment source.
        FuelTruckController ftc = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<FuelTruckController>(fuelTruck.ReferenceID);
        fuelTruck.vehicleModel.goodsTransferInProgress = true;
        yield return Utils.threeSecondWait;
        float fuelTransitChunkSize = fuelTruck.FuelTruckModel.FuelFlowRate;
        // If the truck carries less than the shortfall, another refuel is requested up front.
        // Example: requested 10000 L with 4000 L aboard needs 6000 L, so a truck holding 3000 L
        // triggers a second request.
        if (fuelTruck.vehicleModel.currentQuantityLoadedGoods - (CurrentFlight.requestedFuelTankLevel - CurrentFlight.Aircraft.am.CurrentFuelTankLevelLiters) < 0)
        {
            CurrentFlight.RequestRefueling();
        }
        fuelTruck.isUnloadingFuelAtStand = true;
        while (true)
        {
            if (!fuelTruck.isUnloadingFuelAtStand)
            {
                break;
            }
            if (!turnaroundInProgress || !IsHandlingFlight)
            {
                yield break;
            }
            float fuelAmount = fuelTruck.UnloadGoods(fuelTransitChunkSize);
            CurrentFlight.Aircraft.am.CurrentFuelTankLevelLiters += fuelAmount;
            Singleton<EconomyController>.Instance.CollectAviationFuelSalePayment<FuelTruckController>(CurrentFlight.Aircraft.am.FuelType, fuelAmount, ftc);
            if (CurrentFlight.RequestedFuelPercentage >= 1f || CurrentFlight.Aircraft.am.CurrentFuelTankLoadPercentage >= 1f || CurrentFlight.refuelingCompleted)
            {
                CurrentFlight.refuelingInProgress = false;
                CurrentFlight.refuelingCompleted = true;
                Singleton<StatisticsRepository>.Instance.ReportStatistic(Enums.StatisticType.AircraftRefueled);
                break;
            }
            else if (Mathf.Approximately(fuelTruck.vehicleModel.currentQuantityLoadedGoods, 0))
            {
                fuelTruck.isUnloadingFuelAtStand = false;
                break;
            }
            yield return Utils.oneSecondWait;
        }
        // Counts the refuelled flight by type even when the truck ran dry before finishing.
        if (CurrentFlightIsGeneral)
        {
            Singleton<AirportController>.Instance.AirportData.nbrRefueldGAFlights++;
        }
        else if (CurrentFlightIsCommercial)
        {
            Singleton<AirportController>.Instance.AirportData.nbrRefueldCommercialFlights++;
        }

        fuelTruck.vehicleModel.goodsTransferInProgress = false;
        Singleton<AirportRatingManager>.Instance.ReportCostRating((CurrentFlightIsGeneral) ? Enums.RatingType.GAGoodsCostRating : Enums.RatingType.AirlineGoodsCostRating, CurrentFlight.Aircraft.am.FuelType == Enums.FuelType.Avgas100LL ? Enums.RatingEvaluationType.Avgas100LL : Enums.RatingEvaluationType.JetA1, Enums.ThreeStepScale.Small);
    }
    public void StarAircraftMealRestockingProcess(CateringTruckController cateringTruck, bool status)
    {
        if (status)
        {
            StartCoroutine(RestockAircraftMeals(cateringTruck));
        }
    }
    /// <summary>
    /// Moves one meal per short wait from truck to aircraft and charges in batches. The loop ends
    /// when the requested meals are reached, the galley is full or catering is marked complete. If
    /// the truck runs out first, another truck is requested when meals are still short.
    /// </summary>
    IEnumerator RestockAircraftMeals(CateringTruckController cateringTruck)
    {
        cateringTruck.vehicleModel.goodsTransferInProgress = true;
        yield return Utils.threeSecondWait;
        cateringTruck.isUnloadingMealsAtStand = true;
        int pendingChargeCounter = 0;
        while (true)
        {
            if (!cateringTruck.isUnloadingMealsAtStand)
            {
                break;
            }
            if (!turnaroundInProgress || !IsHandlingFlight)
            {
                yield break;
            }
            CurrentFlight.cateringServiceInProgress = true;
            float mealAmount = cateringTruck.UnloadGoods(1);
            CurrentFlight.Aircraft.am.CurrentCateringMealsStored += mealAmount;
            pendingChargeCounter++;
            // Payment is collected in batches of 6 meals (the counter must exceed 5); the
            // remainder is charged after the loop, so 14 meals are billed as 6, 6 and 2.
            if (pendingChargeCounter > 5)
            {
                Singleton<EconomyController>.Instance.CollectCateringMealSalePayment<CateringTruckController>(pendingChargeCounter, cateringTruck);
                pendingChargeCounter = 0;
            }
            if (CurrentFlight.RequestedCateringMealsPercentage >= 1f || CurrentFlight.cateringServiceCompleted || CurrentFlight.Aircraft.am.CurrentCateringMealsStoredPercentage >= 1f)
            {
                CurrentFlight.cateringServiceCompleted = true;
                Singleton<StatisticsRepository>.Instance.ReportStatistic(Enums.StatisticType.AircraftCatered);
                break;
            }
            else if (Mathf.Approximately(mealAmount, 0))
            {
                // An empty truck with the request unmet asks for another catering run and leaves
                // the service open; with the request met it closes the service.
                if (CurrentFlight.RequestedCateringMealsPercentage < 1f)
                {
                    CurrentFlight.RequestCatering();
                    break;
                }
                else
                {
                    CurrentFlight.cateringServiceInProgress = false;
                    CurrentFlight.cateringServiceCompleted = true;
                    Singleton<StatisticsRepository>.Instance.ReportStatistic(Enums.StatisticType.AircraftCatered);
                    break;
                }
            }
            yield return Utils.shortWait;
        }
        if (pendingChargeCounter > 0)
        {
            Singleton<EconomyController>.Instance.CollectCateringMealSalePayment<CateringTruckController>(pendingChargeCounter, cateringTruck);
        }

        Singleton<AirportController>.Instance.AirportData.nbrCateredCommercialFlights++;
        cateringTruck.vehicleModel.goodsTransferInProgress = false;
        Singleton<AirportRatingManager>.Instance.ReportCostRating(Enums.RatingType.AirlineGoodsCostRating, Enums.RatingEvaluationType.CateringMeal, Enums.ThreeStepScale.Small);
    }
    public void StartAircraftCabinCleaningProcess(AircraftCabinCleaningTruckController aircraftCabinCleaningTruck, bool status)
    {
        if (status)
        {
            StartCoroutine(CleanAircraftCabin(aircraftCabinCleaningTruck, CurrentFlight));
        }
    }
    /// <summary>
    /// Removes waste in units of 5 per second into the truck, charging per unit, once deboarding is
    /// complete. It ends when waste is at or below 5 percent (then set to 0) or the truck refuses
    /// more. The flight is captured at start so the loop keeps working on that flight's aircraft.
    /// </summary>
    IEnumerator CleanAircraftCabin(AircraftCabinCleaningTruckController aircraftCabinCleaningTruck, FlightModel flight)
    {
        aircraftCabinCleaningTruck.vehicleModel.goodsTransferInProgress = true;
        int trashbagsPerHandle = 5;
        yield return Utils.threeSecondWait;
        if (!turnaroundInProgress || flight == null || !flight.AircraftIsAssigned)
        {
            yield break;
        }
        // If the truck's current load plus all the aircraft's waste exceeds its capacity, a second
        // cleaning is requested in advance.
        if (aircraftCabinCleaningTruck.vehicleModel.currentQuantityLoadedGoods + flight.Aircraft.am.CurrentWasteStored > aircraftCabinCleaningTruck.vehicleModel.maxQuantityLoadedGoods)
        {
            flight.RequestCabinCleaning();
        }

        aircraftCabinCleaningTruck.isLoadingWasteBagsAtStand = true;
        while (true)
        {
            if (!aircraftCabinCleaningTruck.isLoadingWasteBagsAtStand)
            {
                break;
            }
            if (!turnaroundInProgress || flight == null || !flight.AircraftIsAssigned)
            {
                yield break;
            }
            // Cleaning cannot start while passengers are still leaving the aircraft; it rechecks
            // every two seconds.
            if (!flight.deboardingCompleted)
            {
                yield return Utils.twoSecondWait;
                continue;
            }
            // Waste drops by the full 5 and is floored at 0, so the last unit may remove less real
            // waste than it charges for.
            if (aircraftCabinCleaningTruck.AttemptLoadGoods(trashbagsPerHandle))
            {
                flight.Aircraft.am.CurrentWasteStored -= trashbagsPerHandle;
                if (flight.Aircraft.am.CurrentWasteStored < 0)
                {
                    flight.Aircraft.am.CurrentWasteStored = 0;
                }
                Singleton<EconomyController>.Instance.CollectAircraftCabinCleaningSalePayment<AircraftCabinCleaningTruckController>(trashbagsPerHandle, aircraftCabinCleaningTruck);
            }
            else
            {
                //Force no more garbage loaded on stand
                aircraftCabinCleaningTruck.isLoadingWasteBagsAtStand = false;
                break;
            }
            if (flight.cabinCleaningServiceCompleted || flight.Aircraft.am.CurrentWasteStoredPercentage <= 0.05f)
            {
                flight.Aircraft.am.CurrentWasteStored = 0;
                flight.cabinCleaningServiceInProgress = false;
                flight.cabinCleaningServiceCompleted = true;
                Singleton<StatisticsRepository>.Instance.ReportStatistic(Enums.StatisticType.AircraftCleaned);
                break;
            }
            yield return Utils.oneSecondWait;
        }
        aircraftCabinCleaningTruck.vehicleModel.goodsTransferInProgress = false;
        Singleton<AirportRatingManager>.Instance.ReportCostRating(Enums.RatingType.AirlineGoodsCostRating, Enums.RatingEvaluationType.AircraftCabinCleaning, Enums.ThreeStepScale.Small);
    }
    /// <summary>
    /// Passes ramp-agent service progress to the assigned aircraft; ignored without one.
    /// </summary>
    public void ServiceAircraft(float value)
    {
        if (IsHandlingAircraft)
        {
            CurrentFlight.Aircraft.ServiceAircraft(value);
        }
    }
    /// <summary>
    /// Start polls for the end of unloading; stop or no flight completes the arrival transfer
    /// immediately.
    /// </summary>
    public void StartCargoUnloadingProcess(bool status)
    {
        if (IsHandlingFlight)
        {
            if (status)
            {
                StartCoroutine(UpdateCargoTransitStatus(Enums.TravelDirection.Arrival));
            }
            else
            {
                StopCoroutine("StartCargoUnloadingProcess");
                CompleteCargoTransfer(Enums.TravelDirection.Arrival);
            }
        }
        else
        {
            CompleteCargoTransfer(Enums.TravelDirection.Arrival);
        }
    }
    /// <summary>
    /// Start polls for the end of loading; stop or no flight completes the departure transfer
    /// immediately.
    /// </summary>
    public void StartCargoLoadingProcess(bool status)
    {
        if (IsHandlingFlight)
        {
            if (status)
            {
                StartCoroutine(UpdateCargoTransitStatus(Enums.TravelDirection.Departure));
            }
            else
            {
                StopCoroutine("UpdateCargoTransitStatus");
                CompleteCargoTransfer(Enums.TravelDirection.Departure);
            }
        }
        else
        {
            CompleteCargoTransfer(Enums.TravelDirection.Departure);
        }
    }
    /// <summary>
    /// Polls each second whether any bag for this flight is still within 60 units of the stand and
    /// not yet moved. When none remains it marks the aircraft side of that direction complete and
    /// finishes the transfer. If the turnaround stops first, both directions are completed.
    /// </summary>
    IEnumerator UpdateCargoTransitStatus(Enums.TravelDirection travelDirection)
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }
        while (true)
        {
            bool assetWithinRadius = false;
            if (!TurnaroundInProgress)
            {
                CompleteCargoTransfer(Enums.TravelDirection.Departure);
                CompleteCargoTransfer(Enums.TravelDirection.Arrival);
                break;
            }
            if (travelDirection == Enums.TravelDirection.Arrival)
            {
                // Unloading is checked only for commercial flights after deboarding; until then
                // the loop just waits.
                if (CurrentFlight.deboardingCompleted && CurrentFlightIsCommercial)
                {
                    if (!CurrentCommercialFlight.cargoUnloadingFromAircraftCompleted)
                    {
                        List<TransportableAssetController> assetsToCheck = Singleton<AirportController>.Instance.GetAssetListByReferenceIDs<TransportableAssetController>((CurrentFlight as CommercialFlightModel).arrivalBaggageReferenceList);
                        for (int i = 0; i < assetsToCheck.Count; i++)
                        {
                            if (Utils.GetDistance(assetsToCheck[i].Position, Position) > 60)
                            {
                                continue;
                            }
                            // An arrival bag keeps unloading open while it is on the aircraft, or
                            // checked in but not yet on a trailer.
                            if (assetsToCheck[i].AssetModel.isOnAircraft || (assetsToCheck[i].GetModel<TransportableAssetModel>().hasBeenCheckedIn && !assetsToCheck[i].AssetModel.isOnTrailer))
                            {
                                assetWithinRadius = true;
                                break;
                            }
                        }
                        (CurrentFlight as CommercialFlightModel).cargoUnloadingFromAircraftCompleted = !assetWithinRadius;
                        if (!assetWithinRadius)
                        {
                            CompleteCargoTransfer(Enums.TravelDirection.Arrival);
                            break;
                        }
                    }
                }
            }
            else if (travelDirection == Enums.TravelDirection.Departure)
            {
                if (!(CurrentFlight as CommercialFlightModel).cargoLoadingToAircraftCompleted)
                {
                    List<TransportableAssetController> arrivingBags = Singleton<AirportController>.Instance.GetAssetListByReferenceIDs<TransportableAssetController>((CurrentFlight as CommercialFlightModel).departureBaggageReferenceList);
                    for (int i = 0; i < arrivingBags.Count; i++)
                    {
                        if (Utils.GetDistance(arrivingBags[i].Position, Position) > 60)
                        {
                            continue;
                        }
                        // Only bags already flagged as departure baggage count; a departure bag
                        // keeps loading open while checked in and not yet on the aircraft.
                        if (arrivingBags[i].AssetModel.travelDirection != Enums.TravelDirection.Departure)
                        {
                            continue;
                        }
                        if (arrivingBags[i].GetModel<TransportableAssetModel>().hasBeenCheckedIn && !arrivingBags[i].AssetModel.isOnAircraft)
                        {
                            assetWithinRadius = true;
                            break;
                        }
                    }
                    (CurrentFlight as CommercialFlightModel).cargoLoadingToAircraftCompleted = !assetWithinRadius;
                    if (!assetWithinRadius)
                    {
                        CompleteCargoTransfer(Enums.TravelDirection.Departure);
                        break;
                    }
                }
            }
            yield return Utils.oneSecondWait;
        }
    }
    /// <summary>
    /// Tells a baggage handler whether a cargo transfer step is possible now. Large aircraft that
    /// use ULDs are excluded. Arrival with a belt loader needs unloading unfinished and a service
    /// truck parked; otherwise the parked, occupying truck's job decides: loading needs cargo on
    /// board, unloading needs the aircraft side unfinished.
    /// </summary>
    public bool CanTransferCargo()
    {
        if (IsHandlingAircraft)
        {
            if (CurrentFlight.Aircraft.am.weightClass == Enums.ThreeStepScale.Large && !CurrentFlight.Aircraft.doNotUseULD)
            {
                return false;
            }
        }
        if (currentTransitDirection == Enums.TravelDirection.Arrival && CurrentPrimaryBeltLoaderTruckIsParked)
        {
            return !CurrentFlight.cargoUnloadingFromAircraftCompleted && CurrentServiceTruckIsParked;
        }
        else if (CurrentServiceTruckIsParked && IsOccupiedByVehicle(CurrentServiceTruck, true))
        {
            if (CurrentServiceTruck.vehicleModel.isLoading || CurrentServiceTruck.vehicleModel.isUnloading)
            {
                JobTaskModelVehicle currentJobTask = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelVehicle>(CurrentServiceTruck.ServiceVehicleModel.currentJobTaskReferenceID);
                if (currentJobTask != null)
                {
                    switch (currentJobTask.vehicleJobTaskType)
                    {
                        case Enums.VehicleJobTaskType.LoadAircraftCargo:
                            return CurrentServiceTruck.vehicleModel.isParked && CurrentServiceTruck.IsHaulingCargo();
                        case Enums.VehicleJobTaskType.UnloadAircraftCargo:
                            return CurrentServiceTruck.vehicleModel.isParked && !(CurrentFlight as CommercialFlightModel).cargoUnloadingFromAircraftCompleted;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Chooses where a handler carries a bag next. On arrival, carried bags go to the truck and
    /// empty-handed handlers go to the belt loader or cargo door. On departure, carried bags go to
    /// the belt loader or cargo door and empty-handed handlers go to the truck. Without a parked
    /// truck or flight the stand itself is returned.
    /// </summary>
    public Transform GetTransferPosition(bool isCarryingCargo)
    {
        if (!CurrentServiceTruckIsParked || !IsHandlingFlight)
        {
            return transform;
        }
        switch (currentTransitDirection)
        {
            case Enums.TravelDirection.Arrival:
                if (isCarryingCargo)
                {
                    return CurrentServiceTruck.GetPresumptiveTransferPosition(Enums.TransitDirection.Loading, true);
                }
                if (CurrentPrimaryBeltLoaderTruckIsParked)
                {
                    return CurrentPrimaryBeltLoaderTruck.employeeInteractionPosition;
                }
                else
                {
                    return CurrentFlight.Aircraft.GetDoorPoint(Enums.VehicleDoorType.PrimaryCargoDoor);
                }
            case Enums.TravelDirection.Departure:
                if (isCarryingCargo)
                {
                    if (CurrentPrimaryBeltLoaderTruckIsParked)
                    {
                        return CurrentPrimaryBeltLoaderTruck.employeeInteractionPosition;
                    }
                    else
                    {
                        return CurrentFlight.Aircraft.GetDoorPoint(Enums.VehicleDoorType.PrimaryCargoDoor);
                    }
                }
                return CurrentServiceTruck.GetPresumptiveTransferPosition(Enums.TransitDirection.Unloading, true);
        }
        return transform;
    }
    /// <summary>
    /// Hands out the next bag for a handler and stamps it as checked in with the stand's current
    /// direction. On arrival it comes from the flight, or from the belt loader (nearest bag when
    /// grabAnyBag). On departure it comes off the service truck.
    /// </summary>
    public TransportableAssetController GetCargoToTransfer(List<Enums.AssetCarryType> requestedCarryingTypes, bool grabAnyBag = false)
    {
        if (!CurrentFlightIsCommercial)
        {
            return null;
        }
        TransportableAssetController asset = null;
        switch (currentTransitDirection)
        {
            case Enums.TravelDirection.Arrival:
                if (!CurrentPrimaryBeltLoaderTruckIsParked)
                {
                    asset = CurrentCommercialFlight.GetNextArrivalBag(requestedCarryingTypes);
                }
                else if (grabAnyBag)
                {
                    asset = CurrentPrimaryBeltLoaderTruck.GetNearestArrivalBag();
                }
                else
                {
                    asset = CurrentPrimaryBeltLoaderTruck.GetNextArrivalBag();
                }
                break;
            case Enums.TravelDirection.Departure:
                if (CurrentServiceTruckIsParked)
                {
                    // The cart gives up its last loaded bag; it is taken off only if the agent has a free place for it.
                    TrailerController cart = CurrentServiceTruck.GetAttachedTrailers()?.Find(t => t.UnloadingPossible());
                    // A missing asset for the last loaded ID also allows the unload, because the
                    // null-conditional makes the comparison with false true.
                    if (cart == null || Singleton<AirportController>.Instance.GetAssetByReferenceID(cart.TrailerModel.currentlyLoadedObjectReferenceIDs.Last())?.IsCarryingPossible(requestedCarryingTypes) != false)
                    {
                        asset = CurrentServiceTruck.AttemptUnloadAsset();
                    }
                }
                break;
        }
        if (asset != null)
        {
            asset.TransportableAssetModel.hasBeenCheckedIn = true;
            asset.TransportableAssetModel.travelDirection = currentTransitDirection;
        }
        return asset;
    }
    /// <summary>
    /// Returns 0 or 1 for whether another bag is available, except on arrival with an active belt
    /// loader, where the loader's remaining count is returned.
    /// </summary>
    public int RemainingCargoCount(List<Enums.AssetCarryType> requestedCarryingTypes)
    {
        if (!CurrentFlightIsCommercial)
        {
            return 0;
        }
        TransportableAssetController asset = null;
        switch (currentTransitDirection)
        {
            case Enums.TravelDirection.Arrival:
                if (CurrentPrimaryBeltLoaderTruckIsParked && CurrentPrimaryBeltLoaderTruck.baggageTransferInProgress)
                {
                    return CurrentPrimaryBeltLoaderTruck.AssetsLeftToTransfer();
                }
                asset = CurrentCommercialFlight.GetNextArrivalBag(requestedCarryingTypes);
                break;
            case Enums.TravelDirection.Departure:
                if (CurrentServiceTruckIsParked)
                {
                    asset = CurrentServiceTruck.AttemptUnloadAsset();
                }
                break;
        }
        if (asset != null)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Completes one bag move. Arrival loads it into the service truck if present and counts it as
    /// unloaded. Departure puts it on the aircraft, animating through the belt loader when one is
    /// attached (OnCargoLoaded runs at the end), or counts and removes it at once.
    /// </summary>
    public void TransferCargo(TransportableAssetController asset)
    {
        if (asset == null)
        {
            return;
        }
        switch (currentTransitDirection)
        {
            case Enums.TravelDirection.Arrival:
                CurrentServiceTruck?.AttemptLoadCargo(asset);
                CurrentFlight.Aircraft.am.UnloadedCargo++;
                break;
            case Enums.TravelDirection.Departure:
                if (!IsHandlingFlight)
                {
                    CompleteCargoTransfer(Enums.TravelDirection.Departure);
                }
                asset.AssetModel.isOnAircraft = true;
                asset.AssetModel.isInside = false;
                BeltLoaderTruckController bltc;
                if ((bltc = CurrentPrimaryBeltLoaderTruck) != null)
                {
                    asset.Position = bltc.CargoTransferPosition;
                    asset.targetOffset = Vector3.zero;
                    // The bag gets a random yaw between 0 and 359 degrees for its ride up the
                    // belt.
                    asset.moveData.SetRotationAndTargetRotation(new Vector3(Utils.RandomRangeF(0, 359), -90, 0));
                    asset.SetHoldingParentReferenceID(bltc.ReferenceID);
                    asset.EnterBeltLoader(bltc.CargoAircraftPosition, asset.moveData.rotation, OnCargoLoaded);
                }
                else
                {
                    OnCargoLoaded();
                    asset.RemoveSelf(true);
                }
                // A bag with threat level 2 has a 10 percent chance to raise an unsecured-cargo
                // incident on the aircraft.
                if (asset.AssetModel.threatLevel == 2 && Utils.ChanceOccured(0.1f))
                {
                    Singleton<IncidentController>.Instance.SpawnIncident(Enums.IncidentType.AircraftCargoNotSecure, CurrentFlight.Aircraft, Enums.InteractableObjectType.Aircraft);
                }
                break;
        }
    }
    /// <summary>
    /// Belt-loader callback; the parameter is ignored and only the aircraft's loaded count
    /// increases.
    /// </summary>
    public void OnCargoLoaded(bool performRatingEvaluation = false)
    {
        if (CurrentFlight != null)
        {
            CurrentFlight.Aircraft.am.LoadedCargo++;
        }
    }
    /// <summary>
    /// Completes the given direction on the flight; when cargo assistance was requested, it is
    /// complete only once both aircraft sides are done.
    /// </summary>
    public void CompleteCargoTransfer(Enums.TravelDirection direction)
    {
        if (IsHandlingFlight)
        {
            CurrentFlight.CompleteCargoTransfer(direction);
            if (CurrentFlight.cargoTransferAssistanceRequested)
            {
                CurrentFlight.cargoTransferAssistanceCompleted = CurrentFlight.cargoLoadingToAircraftCompleted && CurrentFlight.cargoUnloadingFromAircraftCompleted;
            }
        }
    }
    public void CompleteCargoTransfer()
    {
        CompleteCargoTransfer(currentTransitDirection);
    }
    /// <summary>
    /// First point of a vehicle's approach: for most types the start of the aircraft's service path
    /// once those paths exist, otherwise the type's waiting position. The this == null check uses
    /// Unity's overloaded comparison, which is true for a destroyed stand, so calls on a destroyed
    /// stand return the zero vector.
    /// </summary>
    public Vector3 GetEntryExitPoint(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex)
    {
        if (this == null)
        {
            return new Vector3();
        }
        switch (vehicleType)
        {
            case Enums.VehicleType.ServiceCar:
            case Enums.VehicleType.FireTruck:
                break;
            default:
                if (IsHandlingAircraft && CurrentFlight.Aircraft.vehiclePathsUpdated)
                {
                    List<BezierPathHandler> servicePath = CurrentFlight.Aircraft.GetServiceVehiclePath(vehicleType, Enums.TravelDirection.Arrival, 0);
                    if (servicePath.Count > 0)
                    {
                        return servicePath[0].Path.GetPoint(0);
                    }
                }
                break;
        }
        return GetWaitAreaPosition(vehicleType, parkingSpaceIndex).position;
    }
    /// <summary>
    /// Builds a vehicle's path to its service spot. With an assigned aircraft (and except service
    /// cars and fire trucks) the aircraft's service path is used, extended by a point behind the
    /// matching door: 1.0 for belt loaders, 1.5 for stairs, 0.75 for catering and 1.75 for
    /// cleaning. Otherwise the path is the waiting spot. The stand's position transforms are moved
    /// in the process and later saved.
    /// </summary>
    public VehicleNonNodePath GetEntryPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 vehicleRequestPosition, bool getPathToWaitArea)
    {
        VehicleNonNodePath path;
        if (!getPathToWaitArea && IsHandlingAircraft && vehicleType != Enums.VehicleType.ServiceCar && vehicleType != Enums.VehicleType.FireTruck)
        {
            path = Utils.GetVehicleNonNodePath(CurrentFlight.Aircraft.GetServiceVehiclePath(vehicleType, Enums.TravelDirection.Arrival, parkingSpaceIndex), Position);
            switch (vehicleType)
            {
                case Enums.VehicleType.BeltLoaderTruck:
                case Enums.VehicleType.LargeBeltLoaderTruck:
                    Transform primaryCargoDoor = CurrentFlight.Aircraft.GetDoorPoint(Enums.VehicleDoorType.PrimaryCargoDoor);
                    beltLoaderTruckPosition.position = primaryCargoDoor.position;
                    beltLoaderTruckPosition.eulerAngles = primaryCargoDoor.eulerAngles;
                    beltLoaderTruckPosition.position = Utils.GetPositionBehind(beltLoaderTruckPosition, true, 1.0f, false);
                    path.vectorPath.Add(beltLoaderTruckPosition.position);
                    break;
                case Enums.VehicleType.StairTruck:
                    // Parking-space index 0 uses the primary access door and primary stair
                    // position; any other index uses the third access door and secondary position.
                    Transform accessDoor = CurrentFlight.Aircraft.GetDoorPoint((parkingSpaceIndex == 0) ? Enums.VehicleDoorType.PrimaryAccessDoor : Enums.VehicleDoorType.ThirdAccessDoor);
                    Transform accessPoint = (parkingSpaceIndex == 0) ? primaryStairTruckPosition : secondaryStairTruckPosition;
                    accessPoint.position = accessDoor.position;
                    accessPoint.eulerAngles = accessDoor.eulerAngles;
                    accessPoint.position = Utils.GetPositionBehind(accessPoint, true, 1.5f, false);
                    path.vectorPath.Add(accessPoint.position);
                    break;
                case Enums.VehicleType.CateringTruck:
                    Transform cateringMealDoor = CurrentFlight.Aircraft.GetDoorPoint((parkingSpaceIndex == 0) ? Enums.VehicleDoorType.PrimaryGalleyDoor : Enums.VehicleDoorType.SecondaryGalleyDoor);
                    Transform cateringPoint = (parkingSpaceIndex == 0) ? primaryCateringTruckPosition : secondaryCateringTruckPosition;
                    cateringPoint.position = cateringMealDoor.position;
                    cateringPoint.eulerAngles = cateringMealDoor.eulerAngles;
                    cateringPoint.position = Utils.GetPositionBehind(cateringPoint, true, 0.75f, false);
                    path.vectorPath.Add(cateringPoint.position);
                    break;
                case Enums.VehicleType.AircraftCabinCleaningTruck:
                    Transform primaryCleaningDoor = CurrentFlight.Aircraft.GetDoorPoint(Enums.VehicleDoorType.PrimaryCabinCleaningDoor);
                    aircraftCabinCleaningTruckPosition.position = primaryCleaningDoor.position;
                    aircraftCabinCleaningTruckPosition.eulerAngles = primaryCleaningDoor.eulerAngles;
                    aircraftCabinCleaningTruckPosition.position = Utils.GetPositionBehind(aircraftCabinCleaningTruckPosition, true, 1.75f, false);
                    path.vectorPath.Add(aircraftCabinCleaningTruckPosition.position);
                    break;
            }
        }
        else
        {
            path = new VehicleNonNodePath(new List<Vector2>() { GetWaitAreaPosition(vehicleType, parkingSpaceIndex).position }, -1);
        }
        // Every path except a pushback truck's is refined from the vehicle's request position.
        switch (vehicleType)
        {
            case Enums.VehicleType.PushbackTruck:
            case Enums.VehicleType.LargePushbackTruck:
                break;
            default:
                path.vectorPath = Utils.RefinePath(path.vectorPath, vehicleRequestPosition);
                break;
        }
        return path;
    }
    /// <summary>
    /// Maps a vehicle type to its waiting spot. Two-slot types pick by parking-space index and fall
    /// back to the other slot if the preferred one is missing, then to the entry position. Stair
    /// trucks treat 0 or 6 as primary and 1 or 7 as secondary; buses treat 0 or 8 and 1 or 10;
    /// catering uses 0 versus anything else.
    /// </summary>
    public Transform GetWaitAreaPosition(Enums.VehicleType vehicleType, int assignedParkingSpaceIndex)
    {
        switch (vehicleType)
        {
            case Enums.VehicleType.FuelTruckAvgas100LL:
            case Enums.VehicleType.FuelTruckJetA1:
                return fuelTruckWaitingPosition;
            case Enums.VehicleType.ServiceTruck:
                return serviceTruckWaitingPosition;
            case Enums.VehicleType.ServiceCar:
                return serviceCarWaitingPosition;
            case Enums.VehicleType.BeltLoaderTruck:
            case Enums.VehicleType.LargeBeltLoaderTruck:
                return beltLoaderTruckkWaitingPosition;
            case Enums.VehicleType.PushbackTruck:
            case Enums.VehicleType.LargePushbackTruck:
                return pushbackTruckWaitingPosition;
            case Enums.VehicleType.StairTruck:
                if (assignedParkingSpaceIndex == 0 || assignedParkingSpaceIndex == 6)
                {
                    if (primaryStairTruckWaitingPosition != null)
                    {
                        return primaryStairTruckWaitingPosition;
                    }
                    else if (secondaryStairTruckWaitingPosition != null)
                    {
                        return secondaryStairTruckWaitingPosition;
                    }
                }
                else if (assignedParkingSpaceIndex == 1 || assignedParkingSpaceIndex == 7)
                {
                    if (secondaryStairTruckWaitingPosition != null)
                    {
                        return secondaryStairTruckWaitingPosition;

                    }
                    else if (primaryStairTruckWaitingPosition != null)
                    {
                        return primaryStairTruckWaitingPosition;
                    }
                }
                return serviceVehicleEntryPosition;
            case Enums.VehicleType.AirsideShuttleBus:
                if (assignedParkingSpaceIndex == 0 || assignedParkingSpaceIndex == 8)
                {
                    if (primaryAirsideShuttleBusWaitingPosition != null)
                    {
                        return primaryAirsideShuttleBusWaitingPosition;
                    }
                    else if (secondaryAirsideShuttleBusWaitingPosition != null)
                    {
                        return secondaryAirsideShuttleBusWaitingPosition;
                    }
                }
                else if (assignedParkingSpaceIndex == 1 || assignedParkingSpaceIndex == 10)
                {
                    if (secondaryAirsideShuttleBusWaitingPosition != null)
                    {
                        return secondaryAirsideShuttleBusWaitingPosition;

                    }
                    else if (primaryAirsideShuttleBusWaitingPosition != null)
                    {
                        return primaryAirsideShuttleBusWaitingPosition;
                    }
                }
                return serviceVehicleEntryPosition;
            case Enums.VehicleType.CateringTruck:
                if (assignedParkingSpaceIndex == 0)
                {
                    if (primaryCateringTruckWaitingPosition != null)
                    {
                        return primaryCateringTruckWaitingPosition;
                    }
                    else if (secondaryCateringTruckWaitingPosition != null)
                    {
                        return secondaryCateringTruckWaitingPosition;
                    }
                }
                else
                {
                    if (secondaryCateringTruckWaitingPosition != null)
                    {
                        return secondaryCateringTruckWaitingPosition;

                    }
                    else if (primaryCateringTruckWaitingPosition != null)
                    {
                        return primaryCateringTruckWaitingPosition;
                    }
                }
                return serviceVehicleEntryPosition;
            case Enums.VehicleType.AircraftCabinCleaningTruck:
                return aircraftCabinCleaningTruckWaitingPosition;
            case Enums.VehicleType.AirportPoliceCar:
                return airportPoliceCarWaitingPosition;
            case Enums.VehicleType.Ambulance:
                return ambulanceWaitingPosition;
            case Enums.VehicleType.FireTruck:
                return fireTruckWaitingPosition;
        }
        return serviceVehicleEntryPosition;
    }
    /// <summary>
    /// Claims the first space in list order that does not report itself occupied (5-unit tolerance)
    /// and returns its index, or -1 when all are taken.
    /// </summary>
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
        int pIndex = OccupyAvailableParkingSpaceIndex(vehicleReferenceID, vehicleType, overrideSelfCheck);
        if (pIndex > -1)
        {
            return GetParkingSpaceByIndex(pIndex);
        }
        return null;
    }
    /// <summary>
    /// Bounds-checked access; -1 and out-of-range values return null, which UnparkVehicle uses to
    /// skip releasing a space.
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
    /// Reports whether another vehicle already holds the slot this vehicle would use. A holder
    /// within 50 units that is parked or parking blocks it. A holder that is farther away or not
    /// parking is told to re-evaluate its task and its slot is released, and a holder that no
    /// longer exists is released too.
    /// </summary>
    public bool IsOccupiedByVehicle(ServiceVehicleController vehicle, bool overrideSelfCheck)
    {
        string vehicleReferenceIDToCheck;
        Enums.VehicleType vehicleType = vehicle.vehicleModel.vehicleType;
        // A vehicle without a space index is treated as index 0, so two-slot types check their
        // primary slot.
        int parkingSpaceIndex = (vehicle.vehicleModel.parkingSpaceIndex < 0) ? 0 : vehicle.vehicleModel.parkingSpaceIndex;
        switch (vehicleType)
        {
            case Enums.VehicleType.FuelTruckAvgas100LL:
            case Enums.VehicleType.FuelTruckJetA1:
                vehicleReferenceIDToCheck = currentFuelTruckReferenceID;
                break;
            case Enums.VehicleType.ServiceTruck:
                vehicleReferenceIDToCheck = currentServiceTruckReferenceID;
                break;
            case Enums.VehicleType.ServiceCar:
                vehicleReferenceIDToCheck = currentServiceCarReferenceID;
                break;
            case Enums.VehicleType.PushbackTruck:
            case Enums.VehicleType.LargePushbackTruck:
                vehicleReferenceIDToCheck = currentPushbackTruckReferenceID;
                break;
            case Enums.VehicleType.BeltLoaderTruck:
            case Enums.VehicleType.LargeBeltLoaderTruck:
                vehicleReferenceIDToCheck = currentPrimaryBeltLoaderTruckReferenceID;
                break;
            case Enums.VehicleType.StairTruck:
                vehicleReferenceIDToCheck = (parkingSpaceIndex == 0) ? currentPrimaryStairTruckReferenceID : currentSecondaryStairTruckReferenceID;
                break;
            case Enums.VehicleType.AirsideShuttleBus:
                vehicleReferenceIDToCheck = (parkingSpaceIndex == 0) ? currentPrimaryAirsideShuttleBusReferenceID : currentSecondaryAirsideShuttleBusReferenceID;
                break;
            case Enums.VehicleType.CateringTruck:
                vehicleReferenceIDToCheck = (parkingSpaceIndex == 0) ? currentPrimaryCateringTruckReferenceID : currentSecondaryCateringTruckReferenceID;
                break;
            case Enums.VehicleType.AircraftCabinCleaningTruck:
                vehicleReferenceIDToCheck = currentAircraftCabinCleaningTruckReferenceID;
                break;
            case Enums.VehicleType.AirportPoliceCar:
                vehicleReferenceIDToCheck = currentAirportPoliceCarReferenceID;
                break;
            case Enums.VehicleType.Ambulance:
                vehicleReferenceIDToCheck = currentAmbulanceReferenceID;
                break;
            case Enums.VehicleType.FireTruck:
                vehicleReferenceIDToCheck = currentFireTruckReferenceID;
                break;
            default:
                return false;
        }
        // An empty slot is free, so nothing blocks the vehicle.
        if (string.IsNullOrEmpty(vehicleReferenceIDToCheck))
        {
            return false;
        }
        // With the self-check off, a vehicle that already holds the slot is not blocked by itself.
        if (vehicle.vehicleModel.referenceID.Equals(vehicleReferenceIDToCheck) || vehicleReferenceIDToCheck.Equals(""))
        {
            if (!overrideSelfCheck)
            {
                return false;
            }
        }
        ServiceVehicleController vehicleById = Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceVehicleController>(vehicleReferenceIDToCheck);
        if (vehicleById != null)
        {
            if (Utils.IsPositionWithinArea(Position, 50, vehicleById.Position))
            {
                if (vehicleById.vehicleModel.isParked || vehicleById.isParking)
                {
                    return true;
                }
            }
            vehicleById.EvaluateActivityExecution(true, "job task discplacement at " + Utils.GetDistance2D(Position, vehicleById.Position));
            // Released with index -1, so only the reference slot is cleared and no parking space
            // is freed here.
            UnparkVehicle(vehicleReferenceIDToCheck, vehicleType, -1, true);
            return false;
        }
        else
        {
            UnparkVehicle(vehicleReferenceIDToCheck, vehicleType, -1, true);
        }
        return false;
    }
    /// <summary>
    /// Gatekeeper for a service vehicle heading to the stand. Apart from service cars, it needs a
    /// running turnaround (pushback trucks are exempt), an assigned aircraft with computed service
    /// paths, finished unloading before a loading job, and stair trucks in place before a shuttle
    /// bus serves an aircraft that needs elevated access. Finally the slot must not be held by
    /// another vehicle.
    /// </summary>
    public bool CanVehicleParkAtStand(ServiceVehicleController serviceVehicle, Enums.VehicleJobTaskType vehicleJobTaskType)
    {
        if (serviceVehicle.vehicleModel.vehicleType != Enums.VehicleType.ServiceCar)
        {
            if (!TurnaroundInProgress && serviceVehicle.vehicleModel.vehicleType != Enums.VehicleType.PushbackTruck && serviceVehicle.vehicleModel.vehicleType != Enums.VehicleType.LargePushbackTruck)
            {
                return false;
            }
            if (CurrentFlight == null)
            {
                return false;
            }
            if (!IsHandlingAircraft)
            {
                return false;
            }
            if (!CurrentFlight.Aircraft.vehiclePathsUpdated)
            {
                return false;
            }
            if (vehicleJobTaskType == Enums.VehicleJobTaskType.LoadAircraftCargo && !CurrentCommercialFlight.cargoUnloadingCompleted)
            {
                return false;
            }
            if (serviceVehicle.vehicleModel.vehicleType == Enums.VehicleType.AirsideShuttleBus && CurrentFlight.Aircraft.requiresElevatedAccess && !CurrentPrimaryStairTruckIsParked && !CurrentSecondaryStairTruckIsParked)
            {
                return false;
            }
        }
        if (IsOccupiedByVehicle(serviceVehicle, false))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Sends a shuttle bus to the side where a stair truck stands without a bus, primary first;
    /// otherwise keeps the given index.
    /// </summary>
    public int GetAvailableAirsideShuttleBusParkingSpaceIndex(int parkingSpaceIndex)
    {
        if (CurrentPrimaryStairTruckIsParked && !CurrentPrimaryAirsideShuttleBusIsParked)
        {
            return 0;
        }
        else if (CurrentSecondaryStairTruckIsParked && !CurrentSecondaryAirsideShuttleBusIsParked)
        {
            return 1;
        }
        return parkingSpaceIndex;
    }
    /// <summary>
    /// Reserves a vehicle's slot before it arrives, with no job-task condition; the same slot
    /// mapping as ParkVehicle.
    /// </summary>
    public void PreParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex)
    {
        switch (vehicleType)
        {
            case Enums.VehicleType.FuelTruckAvgas100LL:
            case Enums.VehicleType.FuelTruckJetA1:
                currentFuelTruckReferenceID = vehicleReferenceID;
                break;
            case Enums.VehicleType.ServiceTruck:
                currentServiceTruckReferenceID = vehicleReferenceID;
                break;
            case Enums.VehicleType.ServiceCar:
                currentServiceCarReferenceID = vehicleReferenceID;
                break;
            case Enums.VehicleType.PushbackTruck:
            case Enums.VehicleType.LargePushbackTruck:
                currentPushbackTruckReferenceID = vehicleReferenceID;
                break;
            case Enums.VehicleType.BeltLoaderTruck:
            case Enums.VehicleType.LargeBeltLoaderTruck:
                currentPrimaryBeltLoaderTruckReferenceID = vehicleReferenceID;
                break;
            case Enums.VehicleType.StairTruck:
                if (parkingSpaceIndex == 0)
                {
                    currentPrimaryStairTruckReferenceID = vehicleReferenceID;
                }
                else
                {
                    currentSecondaryStairTruckReferenceID = vehicleReferenceID;
                }
                break;
            case Enums.VehicleType.AirsideShuttleBus:
                if (parkingSpaceIndex == 0)
                {
                    currentPrimaryAirsideShuttleBusReferenceID = vehicleReferenceID;
                }
                else
                {
                    currentSecondaryAirsideShuttleBusReferenceID = vehicleReferenceID;
                }
                break;
            case Enums.VehicleType.CateringTruck:
                if (parkingSpaceIndex == 0)
                {
                    currentPrimaryCateringTruckReferenceID = vehicleReferenceID;
                }
                else
                {
                    currentSecondaryCateringTruckReferenceID = vehicleReferenceID;
                }
                break;
            case Enums.VehicleType.AircraftCabinCleaningTruck:
                currentAircraftCabinCleaningTruckReferenceID = vehicleReferenceID;
                break;
            case Enums.VehicleType.AirportPoliceCar:
                currentAirportPoliceCarReferenceID = vehicleReferenceID;
                break;
            case Enums.VehicleType.Ambulance:
                currentAmbulanceReferenceID = vehicleReferenceID;
                break;
            case Enums.VehicleType.FireTruck:
                currentFireTruckReferenceID = vehicleReferenceID;
                break;
        }
    }
    /// <summary>
    /// Records a parked vehicle only when it parks for a job task. A service truck additionally
    /// sets the stand's cargo direction from its job and forces check-in of that direction's cargo
    /// on the job's flight.
    /// </summary>
    public void ParkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        if (isPerformingJobTask)
        {
            switch (vehicleType)
            {
                case Enums.VehicleType.FuelTruckAvgas100LL:
                case Enums.VehicleType.FuelTruckJetA1:
                    currentFuelTruckReferenceID = vehicleReferenceID;
                    break;
                case Enums.VehicleType.ServiceTruck:
                    currentServiceTruckReferenceID = vehicleReferenceID;
                    // The truck must resolve by ID here; a missing job task leaves the direction
                    // unchanged.
                    JobTaskModelVehicle jobTask = Singleton<JobTaskController>.Instance.GetJobTaskModelByReferenceID<JobTaskModelVehicle>(Singleton<TrafficController>.Instance.GetVehicleByReferenceID<ServiceVehicleController>(vehicleReferenceID).ServiceVehicleModel.currentJobTaskReferenceID);
                    if (jobTask == null)
                    {
                        break;
                    }
                    currentTransitDirection = jobTask.flightJobTaskDirection;
                    CommercialFlightModel cf = Singleton<AirTrafficController>.Instance.GetFlightByReferenceID<CommercialFlightModel>(jobTask.businessObjectReferenceID);
                    if (cf != null)
                    {
                        cf.ForceCheckInAllCargoByDirection(currentTransitDirection);
                    }
                    break;
                case Enums.VehicleType.ServiceCar:
                    currentServiceCarReferenceID = vehicleReferenceID;
                    break;
                case Enums.VehicleType.PushbackTruck:
                case Enums.VehicleType.LargePushbackTruck:
                    currentPushbackTruckReferenceID = vehicleReferenceID;
                    break;
                case Enums.VehicleType.BeltLoaderTruck:
                case Enums.VehicleType.LargeBeltLoaderTruck:
                    currentPrimaryBeltLoaderTruckReferenceID = vehicleReferenceID;
                    break;
                case Enums.VehicleType.StairTruck:
                    if (parkingSpaceIndex == 0)
                    {
                        currentPrimaryStairTruckReferenceID = vehicleReferenceID;
                    }
                    else
                    {
                        currentSecondaryStairTruckReferenceID = vehicleReferenceID;
                    }
                    break;
                case Enums.VehicleType.AirsideShuttleBus:
                    if (parkingSpaceIndex == 0)
                    {
                        currentPrimaryAirsideShuttleBusReferenceID = vehicleReferenceID;
                    }
                    else
                    {
                        currentSecondaryAirsideShuttleBusReferenceID = vehicleReferenceID;
                    }
                    break;
                case Enums.VehicleType.CateringTruck:
                    if (parkingSpaceIndex == 0)
                    {
                        currentPrimaryCateringTruckReferenceID = vehicleReferenceID;
                    }
                    else
                    {
                        currentSecondaryCateringTruckReferenceID = vehicleReferenceID;
                    }
                    break;
                case Enums.VehicleType.AircraftCabinCleaningTruck:
                    currentAircraftCabinCleaningTruckReferenceID = vehicleReferenceID;
                    break;
                case Enums.VehicleType.AirportPoliceCar:
                    currentAirportPoliceCarReferenceID = vehicleReferenceID;
                    break;
                case Enums.VehicleType.Ambulance:
                    currentAmbulanceReferenceID = vehicleReferenceID;
                    break;
                case Enums.VehicleType.FireTruck:
                    currentFireTruckReferenceID = vehicleReferenceID;
                    break;
            }
        }
    }
    /// <summary>
    /// Clears a vehicle's slot only if it still holds that exact ID, so a late unpark cannot evict
    /// its successor. It then frees the given parking space, which happens even when not performing
    /// a job task.
    /// </summary>
    public void UnparkVehicle(string vehicleReferenceID, Enums.VehicleType vehicleType, int parkingSpaceIndex, bool isPerformingJobTask)
    {
        if (isPerformingJobTask)
        {
            switch (vehicleType)
            {
                case Enums.VehicleType.FuelTruckAvgas100LL:
                case Enums.VehicleType.FuelTruckJetA1:
                    if (vehicleReferenceID.Equals(currentFuelTruckReferenceID))
                    {
                        currentFuelTruckReferenceID = "";
                    }
                    break;
                case Enums.VehicleType.ServiceTruck:
                    if (vehicleReferenceID.Equals(currentServiceTruckReferenceID))
                    {
                        currentServiceTruckReferenceID = "";
                    }
                    break;
                case Enums.VehicleType.ServiceCar:
                    if (vehicleReferenceID.Equals(currentServiceCarReferenceID))
                    {
                        currentServiceCarReferenceID = "";
                    }
                    break;
                case Enums.VehicleType.PushbackTruck:
                case Enums.VehicleType.LargePushbackTruck:
                    if (vehicleReferenceID.Equals(currentPushbackTruckReferenceID))
                    {
                        currentPushbackTruckReferenceID = "";
                    }
                    break;
                case Enums.VehicleType.BeltLoaderTruck:
                case Enums.VehicleType.LargeBeltLoaderTruck:
                    if (vehicleReferenceID.Equals(currentPrimaryBeltLoaderTruckReferenceID))
                    {
                        currentPrimaryBeltLoaderTruckReferenceID = "";
                    }
                    break;
                case Enums.VehicleType.StairTruck:
                    if (parkingSpaceIndex == 0)
                    {
                        if (vehicleReferenceID.Equals(currentPrimaryStairTruckReferenceID))
                        {
                            currentPrimaryStairTruckReferenceID = "";
                        }
                    }
                    else
                    {
                        if (vehicleReferenceID.Equals(currentSecondaryStairTruckReferenceID))
                        {
                            currentSecondaryStairTruckReferenceID = "";
                        }
                    }
                    break;
                case Enums.VehicleType.AirsideShuttleBus:
                    if (parkingSpaceIndex == 0)
                    {
                        if (vehicleReferenceID.Equals(currentPrimaryAirsideShuttleBusReferenceID))
                        {
                            currentPrimaryAirsideShuttleBusReferenceID = "";
                        }
                    }
                    else
                    {
                        if (vehicleReferenceID.Equals(currentSecondaryAirsideShuttleBusReferenceID))
                        {
                            currentSecondaryAirsideShuttleBusReferenceID = "";
                        }
                    }
                    break;
                case Enums.VehicleType.CateringTruck:
                    if (parkingSpaceIndex == 0)
                    {
                        if (vehicleReferenceID.Equals(currentPrimaryCateringTruckReferenceID))
                        {
                            currentPrimaryCateringTruckReferenceID = "";
                        }
                    }
                    else
                    {
                        if (vehicleReferenceID.Equals(currentSecondaryCateringTruckReferenceID))
                        {
                            currentSecondaryCateringTruckReferenceID = "";
                        }
                    }
                    break;
                case Enums.VehicleType.AircraftCabinCleaningTruck:
                    if (vehicleReferenceID.Equals(currentAircraftCabinCleaningTruckReferenceID))
                    {
                        currentAircraftCabinCleaningTruckReferenceID = "";
                    }
                    break;
                case Enums.VehicleType.AirportPoliceCar:
                    if (vehicleReferenceID.Equals(currentAirportPoliceCarReferenceID))
                    {
                        currentAirportPoliceCarReferenceID = "";
                    }
                    break;
                case Enums.VehicleType.Ambulance:
                    if (vehicleReferenceID.Equals(currentAmbulanceReferenceID))
                    {
                        currentAmbulanceReferenceID = "";
                    }
                    break;
                case Enums.VehicleType.FireTruck:
                    if (vehicleReferenceID.Equals(currentFireTruckReferenceID))
                    {
                        currentFireTruckReferenceID = "";
                    }
                    break;
            }
        }
        ParkingSpace parkingSpace = GetParkingSpaceByIndex(parkingSpaceIndex);
        if (parkingSpace != null)
        {
            parkingSpace.Unoccupy();
        }
    }
    /// <summary>
    /// During a turnaround most vehicles leave along the aircraft's departure service path;
    /// otherwise, and always for service cars and fire trucks, the exit is a single point from
    /// GetEntryExitPoint.
    /// </summary>
    public VehicleNonNodePath GetExitPath(Enums.VehicleType vehicleType, Enums.TravelDirection travelDirection, int parkingSpaceIndex, Vector3 vehicleRequestPosition)
    {
        if (TurnaroundInProgress && vehicleType != Enums.VehicleType.ServiceCar && vehicleType != Enums.VehicleType.FireTruck)
        {
            return Utils.GetVehicleNonNodePath(CurrentFlight.Aircraft.GetServiceVehiclePath(vehicleType, Enums.TravelDirection.Departure, parkingSpaceIndex), Position);
        }
        else
        {
            return new VehicleNonNodePath(new List<Vector2>() { GetEntryExitPoint(vehicleType, Enums.TravelDirection.Departure, parkingSpaceIndex) }, -1);
        }
    }
    /// <summary>
    /// Resets every vehicle slot except currentServiceCarReferenceID; parking spaces themselves are
    /// not released here.
    /// </summary>
    public void UnparkAllVehicles()
    {
        currentFuelTruckReferenceID = "";
        currentServiceTruckReferenceID = "";
        currentPrimaryBeltLoaderTruckReferenceID = "";
        currentPrimaryStairTruckReferenceID = "";
        currentSecondaryStairTruckReferenceID = "";
        currentPrimaryAirsideShuttleBusReferenceID = "";
        currentSecondaryAirsideShuttleBusReferenceID = "";
        currentPrimaryCateringTruckReferenceID = "";
        currentSecondaryCateringTruckReferenceID = "";
        currentAircraftCabinCleaningTruckReferenceID = "";
        currentAirportPoliceCarReferenceID = "";
        currentAmbulanceReferenceID = "";
        currentFireTruckReferenceID = "";
    }
    /// <summary>
    /// Occupy overwrites any current flight; Unoccupy only clears when the ID matches, so an old
    /// flight cannot release a stand already given to a new one.
    /// </summary>
    public void Occupy(string referenceID)
    {
        currentFlightReferenceID = referenceID;
    }
    public void Unoccupy(string referenceID)
    {
        if (currentFlightReferenceID.Equals(referenceID))
        {
            currentFlightReferenceID = "";
        }
    }
    /// <summary>
    /// Lets each space recheck its occupant with a 5-unit tolerance.
    /// </summary>
    public void ValidateParkedVehicles()
    {
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            parkingSpaces[i].VerifyOccupation(5f);
        }
    }
    /// <summary>
    /// A medium aircraft on a large stand stops earlier: the last two path points are dropped, so a
    /// 6-point path becomes its first 4.
    /// </summary>
    public Transform[] GetAircraftParkingPath(Enums.ThreeStepScale aircraftSize)
    {
        if (objectSize == Enums.ThreeStepScale.Large && aircraftSize == Enums.ThreeStepScale.Medium)
        {
            Transform[] newPath = new Transform[aircraftParkingPath.Length - 2];
            System.Array.Copy(aircraftParkingPath, newPath, newPath.Length);
            return newPath;
        }
        return aircraftParkingPath;
    }
    /// <summary>
    /// Departure uses the wall-D point and arrival the wall-A point; with a jetway both are moved
    /// to the secure floor.
    /// </summary>
    public Vector3 GetPassengerTransitPoint(Enums.TravelDirection travelDirection)
    {
        if (hasJetway)
        {
            if (travelDirection == Enums.TravelDirection.Departure)
            {
                return Utils.SetZ(passengerBoardingPoint.position, SecureZoneFloor);
            }
            else
            {
                return Utils.SetZ(passengerDeboardingPoint.position, SecureZoneFloor);
            }
        }
        else
        {
            if (travelDirection == Enums.TravelDirection.Departure)
            {
                return passengerBoardingPoint.position;
            }
            else
            {
                return passengerDeboardingPoint.position;
            }
        }
    }
    /// <summary>
    /// Passengers assigned to parking space 0 walk the front path; any other index walks the rear
    /// path.
    /// </summary>
    public Transform[] GetPassengerTransitPath(int assignedVehicleParkingSpaceIndex)
    {
        if (assignedVehicleParkingSpaceIndex == 0)
        {
            return passengerTransitPathFront;
        }
        else
        {
            return passengerTransitPathRear;
        }
    }
    /// <summary>
    /// Lets commercial passengers off. It waits for the jetway to stop, or for stair trucks and
    /// shuttle buses as the stand needs, with a notification about every 30 seconds while waiting.
    /// It then opens gate doors on contact stands and launches passengers one at a time at the
    /// right door. Finally it marks deboarding complete and closes the doors 10 seconds later.
    /// </summary>
    IEnumerator Deboarding()
    {
        int count = 0;

        // Waits at most 1000 frames for jetway motion to end.
        while (hasJetway && jetway.IsInMotion && count < 1000)
        {
            count++;
            yield return null;
        }
        yield return Utils.oneSecondWait;
        CurrentFlight.deboardingInProgress = true;
        if (CurrentFlight.flightType == Enums.FlightType.Commercial)
        {
            bool aircraftRequiresElevatedAccess = CurrentFlight.Aircraft.requiresElevatedAccess;
            int incidentSecondCounter = 0;
            int incidentSecondThreshold = 30;
            // Only jetway-less stands with aircraft that need elevated access wait for a stair
            // truck; the wait ends early, clearing the notification, if the flight goes or is
            // dismissed.
            if (!hasJetway && aircraftRequiresElevatedAccess)
            {
                while (!CurrentPrimaryStairTruckIsAvailable && !CurrentSecondaryStairTruckIsAvailable)
                {
                    if (!IsHandlingFlight || CurrentFlight.isDismissed)
                    {
                        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoStairTruck, CurrentFlight.ReferenceBytes);
                        yield break;
                    }
                    if (incidentSecondCounter >= incidentSecondThreshold)
                    {
                        Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoStairTruck, FloorPosition, true, CurrentFlight.ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("StandModel.cs.key.128", new string[] { CurrentFlight.departureFlightNbr }), this);
                        incidentSecondCounter = 0;
                    }
                    else
                    {
                        incidentSecondCounter++;
                    }
                    yield return Utils.oneSecondWait;
                }
            }
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoStairTruck, CurrentFlight.ReferenceBytes);

            incidentSecondCounter = 0;
            if (isRemote)
            {
                // Remote stands loop, with the same notification cadence, until on at least one
                // side the stair-truck term equals the shuttle-bus availability.
                while ((aircraftRequiresElevatedAccess && CurrentPrimaryStairTruckIsAvailable) != CurrentPrimaryAirsideShuttelBusIsAvailable && (aircraftRequiresElevatedAccess && CurrentSecondaryStairTruckIsAvailable) != CurrentSecondaryAirsideShuttelBusIsAvailable)
                {
                    if (!IsHandlingFlight || CurrentFlight.isDismissed)
                    {
                        Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoAirsideShuttleBus, CurrentFlight.ReferenceBytes);
                        yield break;
                    }
                    if (incidentSecondCounter >= incidentSecondThreshold)
                    {
                        Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.AircraftFlightNoAirsideShuttleBus, FloorPosition, true, CurrentFlight.ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("StandModel.cs.key.133", new string[] { CurrentFlight.departureFlightNbr }), this);
                        incidentSecondCounter = 0;
                    }
                    else
                    {
                        incidentSecondCounter++;
                    }
                    yield return Utils.oneSecondWait;
                }
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.AircraftFlightNoAirsideShuttleBus, CurrentFlight.ReferenceBytes);
            }
            else
            {
                OpenCloseGateDoors(true);
            }
            yield return Utils.fiveSecondWait;
            CommercialFlightModel fm = CurrentFlight as CommercialFlightModel;
            // Large aircraft let a passenger off after a random 0 to 0.75 seconds, others after up
            // to 1.5 seconds, on contact stands.
            float maxWaitPerDeboard = fm.weightClass == Enums.ThreeStepScale.Large ? 0.75f : 1.5f;
            if (!fm.DeboardingComplete)
            {
                PassengerController passenger = null;
                bool requiresElevatedAccess = fm.Aircraft.requiresElevatedAccess;
                bool primaryDeboardingPositionAvailable = requiresElevatedAccess ? CurrentPrimaryStairTruckIsAvailable && isRemote == CurrentPrimaryAirsideShuttelBusIsAvailable : true;
                Transform primaryDoor = null;
                Vector3 primaryDoorPosition = transform.position;
                Quaternion primaryDoorRotation = new Quaternion();
                if (primaryDeboardingPositionAvailable)
                {
                    primaryDoor = fm.Aircraft.GetDoorPoint(Enums.VehicleDoorType.PrimaryAccessDoor);
                    primaryDoorPosition = primaryDoor.position;
                    primaryDoorRotation = Quaternion.Euler(new Vector3(0, 0, primaryDoor.rotation.eulerAngles.z + 180));
                }
                // Only large aircraft use the secondary (third access) door and second set of
                // vehicles.
                bool shouldUsedSecondaryDeboardingVehicles = CurrentFlight.Aircraft.am.weightClass == Enums.ThreeStepScale.Large;
                bool secondaryDeboardingPositionAvailable = shouldUsedSecondaryDeboardingVehicles ? CurrentSecondaryStairTruckIsAvailable && isRemote == CurrentSecondaryAirsideShuttelBusIsAvailable : false;
                Transform secondaryDoor = null;
                Vector3 secondaryDoorPosition = transform.position;
                Quaternion secondaryDoorRotation = new Quaternion();
                if (secondaryDeboardingPositionAvailable)
                {
                    secondaryDoor = fm.Aircraft.GetDoorPoint(Enums.VehicleDoorType.ThirdAccessDoor);
                    secondaryDoorPosition = secondaryDoor.position;
                    secondaryDoorRotation = Quaternion.Euler(new Vector3(0, 0, secondaryDoor.rotation.eulerAngles.z + 180));
                }
                bool primaryDoorUsed = false;
                bool secondaryDoorUsed = false;
                // Iterates up to the arriving passenger count; a passenger already fetched is kept
                // across retries so the same one is placed once a door becomes usable.
                for (int i = 0; i < fm.currentTotalNbrOfArrivingPassengers; i++)
                {
                    if (!IsHandlingFlight || CurrentFlight.isDismissed)
                    {
                        OpenCloseGateDoors(false);
                        yield break;
                    }
                    if (passenger == null)
                    {
                        passenger = Singleton<AirportController>.Instance.GetPersonToDeboard(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.Aircraft, fm.referenceID) as PassengerController;
                    }
                    if (passenger == null)
                    {
                        break;
                    }
                    if (hasJetway)
                    {
                        passenger.PersonModel.Position = GetPassengerTransitPoint(Enums.TravelDirection.Arrival);
                    }
                    else
                    {
                        bool preferPrimaryDoor = Utils.ChanceOccured(0.5f);
                        // Availability is recomputed per passenger: a side is ready when stair
                        // availability matches the need for elevated access and bus availability
                        // matches the stand's remoteness.
                        primaryDeboardingPositionAvailable = requiresElevatedAccess == CurrentPrimaryStairTruckIsAvailable && isRemote == CurrentPrimaryAirsideShuttelBusIsAvailable;
                        // The first time a door becomes ready only its position is cached and the
                        // passenger is not placed on that pass; later passes use the cached
                        // position and rotation facing away from the aircraft.
                        if (primaryDeboardingPositionAvailable && primaryDoor == null)
                        {
                            primaryDoor = fm.Aircraft.GetDoorPoint(Enums.VehicleDoorType.PrimaryAccessDoor);
                            primaryDoorPosition = primaryDoor.position;
                            primaryDoorRotation = Quaternion.Euler(new Vector3(0, 0, primaryDoor.rotation.eulerAngles.z + 180));
                        }
                        else if (primaryDeboardingPositionAvailable)
                        {
                            if (!requiresElevatedAccess || preferPrimaryDoor || !secondaryDeboardingPositionAvailable)
                            {
                                passenger.PersonModel.Position = primaryDoorPosition;
                                passenger.PersonModel.Rotation = primaryDoorRotation;
                                passenger.PersonModel.assignedVehicleParkingSpaceIndex = 0;
                                primaryDoorUsed = true;
                            }
                        }
                        if (shouldUsedSecondaryDeboardingVehicles)
                        {
                            secondaryDeboardingPositionAvailable = CurrentSecondaryStairTruckIsAvailable && isRemote == CurrentSecondaryAirsideShuttelBusIsAvailable;
                            if (secondaryDeboardingPositionAvailable && secondaryDoor == null)
                            {
                                secondaryDoor = fm.Aircraft.GetDoorPoint(Enums.VehicleDoorType.ThirdAccessDoor);
                                secondaryDoorPosition = secondaryDoor.position;
                                secondaryDoorRotation = Quaternion.Euler(new Vector3(0, 0, secondaryDoor.rotation.eulerAngles.z + 180));
                            }
                            else if (secondaryDeboardingPositionAvailable)
                            {
                                if ((!preferPrimaryDoor || !primaryDeboardingPositionAvailable) && requiresElevatedAccess)
                                {
                                    passenger.PersonModel.Position = secondaryDoorPosition;
                                    passenger.PersonModel.Rotation = secondaryDoorRotation;
                                    passenger.PersonModel.assignedVehicleParkingSpaceIndex = 1;
                                    secondaryDoorUsed = true;
                                }
                            }
                        }
                        // The counter is stepped back and the passenger retried after two seconds
                        // when a remote stand has no ready side, or an elevated-access aircraft
                        // has not yet used any door. The used-door flags stay set once true.
                        if ((isRemote && !primaryDeboardingPositionAvailable && !secondaryDeboardingPositionAvailable) || (requiresElevatedAccess && !primaryDoorUsed && !secondaryDoorUsed))
                        {
                            i--;
                            yield return Utils.twoSecondWait;
                            continue;
                        }
                        if (!hasJetway && currentAircraftHasElevatedAccess)
                        {
                            passenger.PersonModel.Position = Utils.SetZ(passenger.PersonModel.Position, -0.2f);
                        }
                    }
                    passenger.Floor = SecureZoneFloor;
                    passenger.Launch();
                    passenger.AssetHandler.SetAssetFloor(passenger.Floor);
                    if (!CurrentFlight.Aircraft.IsTotaled)
                    {
                        // The handling fee flag passed is true for every fifth passenger (i = 0,
                        // 5, 10, ...); nothing is collected for a totaled aircraft.
                        Singleton<EconomyController>.Instance.CollectPassengerHandlingFee<PassengerController>(passenger, i % 5 == 0);
                    }
                    passenger = null;
                    if (!IsHandlingFlight)
                    {
                        break;
                    }
                    if (!isRemote)
                    {
                        yield return new WaitForSeconds(Utils.RandomRangeF(0, maxWaitPerDeboard));
                    }
                    else
                    {
                        yield return Utils.RandomShortWaitForSeconds;
                    }
                }
            }
            yield return Utils.fiveSecondWait;
        }
        // Deboarding is marked complete only if the flight is still attached; the doors close 10
        // seconds after that either way.
        if (IsHandlingFlight)
        {
            CurrentFlight.deboardingInProgress = false;
            CurrentFlight.deboardingCompleted = true;
        }
        yield return new WaitForSeconds(10);
        OpenCloseGateDoors(false);
    }
    /// <summary>
    /// Ignores the call while a Boarding coroutine already runs.
    /// </summary>
    public void StartBoardingProcess()
    {
        if (!boardingInProgress)
        {
            StartCoroutine(Boarding());
        }
    }
    /// <summary>
    /// Opens the gate doors and waits, checking each second, while the commercial flight is
    /// boarding, remote boarding, or has passengers still walking to the aircraft. It then
    /// completes boarding and any stair access, and closes the doors 10 seconds later.
    /// </summary>
    IEnumerator Boarding()
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }
        if (!IsHandlingFlight)
        {
            yield break;
        }
        boardingInProgress = true;
        OpenCloseGateDoors(true);
        if (CurrentFlight.AircraftIsAssigned)
        {
            while (CurrentCommercialFlight != null && (CurrentCommercialFlight.IsBoarding || CurrentCommercialFlight.remoteBoardingInProgress || GetCurrentBoarders() > 0))
            {
                yield return Utils.oneSecondWait;
            }
        }
        if (IsHandlingFlight)
        {
            CurrentFlight.boardingInProgress = false;
            CurrentFlight.CompleteBoarding();
            // Stair access ends with boarding, and its vehicle job tasks are force-completed so
            // the stair trucks leave.
            if (CurrentFlight.stairAccessServiceRequested)
            {
                CurrentFlight.stairAccessServiceInProgress = false;
                CurrentFlight.stairAccessServiceCompleted = true;
                Singleton<JobTaskController>.Instance.ForceCompleteVehicleJobTasksByRelatedBusinessObject(CurrentFlight.referenceID, Enums.VehicleJobTaskType.AircraftStairAccess);
            }
        }
        boardingInProgress = false;
        yield return new WaitForSeconds(10);
        OpenCloseGateDoors(false);
    }
    /// <summary>
    /// Forces open or closed every door placed in the rectangle between gate walls A and D on the
    /// stand's floor; null list entries are skipped.
    /// </summary>
    void OpenCloseGateDoors(bool status)
    {
        Vector3 gateDoorWallA = GateDoorWallA;
        Vector3 gateDoorWallD = GateDoorWallD;
        List<PlaceableDoor> doors = ItemsManager.GetListOfItemsInsidePosition<PlaceableDoor>(Enums.ItemType.Door, false, gateDoorWallA, gateDoorWallD, Floor);
        if (doors == null)
        {
            return;
        }
        for (int i = 0; i < doors.Count; i++)
        {
            if (doors[i] != null)
            {
                doors[i].ForceOpenClose(status);
            }
        }
    }
    /// <summary>
    /// Decides whether the stand may open or close. Closing with an assigned, unfinished aircraft
    /// is refused. Closing with a flight or planned flights asks for confirmation first. Opening a
    /// non-GA remote stand without both a service-car stop and a desk shuttle-bus stop is refused.
    /// Otherwise the change is applied. Dialogs appear only when allowDialog is set.
    /// </summary>
    public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        if (!status && IsHandlingFlight && !CurrentFlight.isCompleted && CurrentFlight.AircraftIsAssigned)
        {
            if (allowDialog)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandModel.cs.key.142"), false, TextAlignmentOptions.Center);
            }
        }
        else if (!status && (IsHandlingFlight || Singleton<AirTrafficController>.Instance.StandHasAllocatedFlights(ReferenceID)))
        {
            if (allowDialog)
            {
                DialogPanel.Instance.ShowQuestionPanel(CloseStandFromPanel, LocalizationManager.GetLocalizedValue("StandModel.cs.key.143"), true);
            }
        }
        else if (status && isRemote && !AcceptGA && (!HasConnectedServiceCarStop || !HasConnectedAirsideShuttleBusStop))
        {
            if (allowDialog)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandModel.cs.key.7"), false, TextAlignmentOptions.Center);
            }
        }
        else
        {
            OpenCloseStand(status, invokedFromBuild);
        }
        if (isActivated)
        {
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectDeactivated, ReferenceBytes);
        }
    }
    /// <summary>
    /// Confirmation callback: a yes closes the stand (status is inverted into false) and cancels
    /// its planned flights.
    /// </summary>
    void CloseStandFromPanel(bool status)
    {
        if (status)
        {
            OpenCloseStand(!status, false);
            Singleton<AirTrafficController>.Instance.CancelFlightsOnStand(ReferenceID);
        }
    }
    /// <summary>
    /// Applies activation and notifies observers. Desks follow the stand, except that closing
    /// leaves operated desks open. The deactivated notification appears only for built stands and
    /// is removed on reopening, and the power sound plays except during build.
    /// </summary>
    void OpenCloseStand(bool status, bool invokedFromBuild)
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
        if (HasAssignedBoardingDesk)
        {
            for (int i = 0; i < BoardingDesks.Count; i++)
            {
                if (status || !BoardingDesks[i].isOperated)
                {
                    BoardingDesks[i].ToggleActivation(status, false, false);
                }
            }
        }
        if (isBuilt && !status)
        {
            Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectDeactivated, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("PlaceableObject.cs.key.1"), this);
        }
        if (status)
        {
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectDeactivated, ReferenceBytes);
        }
        if (!invokedFromBuild)
        {
            InvokePlayPowerOnOffAudio(status);
        }
    }
    /// <summary>
    /// Applies activation to a multi-selection. Opening always succeeds; closing applies
    /// immediately to idle stands, while busy ones only raise a popup. The "aircraft on stand"
    /// message wins over the confirmation question, and idle stands earlier in the loop stay closed
    /// either way.
    /// </summary>
    public void ToggleMultipleActivation(bool status, StandModel[] stands)
    {
        bool handlingFlightPopup = false;
        bool handlingStandPopup = false;
        for (int i = 0; i < stands.Length; i++)
        {
            StandModel sm = stands[i];
            if (status)
            {
                sm.OpenCloseStand(status, false);
            }
            else if (sm.IsHandlingFlight && !sm.CurrentFlight.isCompleted && sm.CurrentFlight.AircraftIsAssigned)
            {
                handlingFlightPopup = true;
            }
            else if (sm.IsHandlingAircraft || Singleton<AirTrafficController>.Instance.StandHasAllocatedFlights(sm.ReferenceID))
            {
                handlingStandPopup = true;
            }
            else
            {
                sm.OpenCloseStand(status, false);
            }
        }
        if (handlingFlightPopup)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandModel.cs.key.5"), false, TextAlignmentOptions.Center);
            return;
        }
        if (handlingStandPopup)
        {
            DialogPanel.Instance.ShowQuestionPanel(CloseMultipleStandsFromPanel, LocalizationManager.GetLocalizedValue("StandModel.cs.key.6"), true);
        }
    }
    /// <summary>
    /// Confirmation callback for the multi-selection; it re-reads the current selection and closes
    /// and cancels each stand.
    /// </summary>
    void CloseMultipleStandsFromPanel(bool status)
    {
        if (status && Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType(out StandModel[] stands))
        {
            for (int i = 0; i < stands.Length; i++)
            {
                stands[i].CloseStandFromPanel(status);
            }
        }
    }
    /// <summary>
    /// Requests switching international-only mode. No change is needed when the status already
    /// matches. An assigned, unfinished aircraft blocks it, and planned flights ask for
    /// confirmation unless dialogs are suppressed; otherwise the switch applies at once.
    /// </summary>
    public void ToggleAirTrafficType(bool status, bool suppressDialogs = false)
    {
        if (status == onlyAcceptInternational)
        {
            return;
        }
        if (IsHandlingFlight && !CurrentFlight.isCompleted && CurrentFlight.AircraftIsAssigned)
        {
            if (!suppressDialogs)
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("StandModel.cs.key.2"), false, TextAlignmentOptions.Center);
            }
            return;
        }
        else if (!suppressDialogs && Singleton<AirTrafficController>.Instance.StandHasAllocatedFlights(ReferenceID))
        {
            DialogPanel.Instance.ShowQuestionPanel(ChangeAirTrafficType, LocalizationManager.GetLocalizedValue("StandModel.cs.key.3"), true);
            return;
        }
        ChangeAirTrafficType(true);
    }
    /// <summary>
    /// Applies the switch: cancels planned flights, flips the mode, and detaches and deactivates
    /// desks whose zone no longer matches it.
    /// </summary>
    public void ChangeAirTrafficType(bool status)
    {
        if (status)
        {
            Singleton<AirTrafficController>.Instance.CancelFlightsOnStand(ReferenceID);
            onlyAcceptInternational = !onlyAcceptInternational;
            // Iterates over a copy so that a desk clearing its connection back to the stand during
            // the loop does not disturb the iteration.
            List<string> connectedBoardingDeskReferenceIDs = new List<string>(boardingDeskReferenceIDs);
            for (int i = 0; i < connectedBoardingDeskReferenceIDs.Count; i++)
            {
                BoardingDeskController bdc = Singleton<BuildingController>.Instance.GetObjectByReferenceID<BoardingDeskController>(connectedBoardingDeskReferenceIDs[i]);
                if (bdc != null && onlyAcceptInternational != (bdc.currentSpecificZoneType == Enums.SpecificZoneType.InternationalZone))
                {
                    bdc.ToggleActivation(false, false, false);
                    bdc.ClearConnectedObjectConnection(ReferenceID);
                }
            }
            NotifyObserversOnActivate();
        }
    }
    /// <summary>
    /// Random ramp-agent spot from the current aircraft positions or the idle spot; null only when
    /// the aircraft list is empty.
    /// </summary>
    public Transform GetRandomAvailableEmployeeServicePoint()
    {
        if (RampAgentPositions.Count > 0)
        {
            return Utils.RandomItemInCollection<Transform>(RampAgentPositions);
        }
        return null;
    }
    /// <summary>
    /// Refreshes the connection flags and the not-functional notification. GA stands need only a
    /// taxiway and, unless helicopter stands, a runway. Other stands also need a desk, security, a
    /// terminal when terminals exist, and, with baggage handling on, a baggage bay for medium and
    /// large stands. Runway links are rebuilt only when the taxiway state changed.
    /// </summary>
    public void CheckConnections()
    {
        isBoardingDeskConnected = HasAssignedBoardingDesk;
        isSecurityCheckpointConnected = HasConnectedSecurityStation;
        if (!acceptHelicopter)
        {
            taxiwayConnectionValidator.CheckIfConnected(shouldBeVisible);
        }
        // The desk-connector hint shows for non-GA stands without a desk; ShowHide further limits
        // it to the secure floor.
        Utils.AttemptEnableDisableGameObject(boardingDeskConnector.gameObject, !AcceptGA && !isBoardingDeskConnected);

        if (acceptHelicopter)
        {
            isTaxiwayConnected = true;
        }
        else if (HasTaxiwayConnection != isTaxiwayConnected)
        {
            Singleton<TaxiwayController>.Instance.UpdateAllRunwayConnections();
            isTaxiwayConnected = HasTaxiwayConnection;
        }
        if (isBuilt)
        {
            if (AcceptGA)
            {
                if (!isTaxiwayConnected || (!acceptHelicopter && !Singleton<AirTrafficController>.Instance.IsStandConnectedToARunway(this)))
                {
                    SendStandNotFunctionalNotification();
                }
                else
                {
                    Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotFunctional, ReferenceBytes);
                }
            }
            else
            {
                if (!isTaxiwayConnected || !isBoardingDeskConnected || !isSecurityCheckpointConnected || (Singleton<AirportController>.Instance.AirportData.baggageHandlingSystemEnabled && !HasConnectedBaggageBay && objectSize != Enums.ThreeStepScale.Small) || (!acceptHelicopter && !Singleton<AirTrafficController>.Instance.IsStandConnectedToARunway(this) || IsMissingAttachedTerminal))
                {
                    SendStandNotFunctionalNotification();
                }
                else
                {
                    Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectNotFunctional, ReferenceBytes);
                }
            }
        }
    }
    void SendStandNotFunctionalNotification()
    {
        Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectNotFunctional, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValue("StandModel.cs.key.4"), this);
    }
    /// <summary>
    /// True when some flight is attached and its ID differs from the one given, so a flight asking
    /// about itself gets false.
    /// </summary>
    public bool IsOccupiedByThisFlight(string referenceID)
    {
        return IsHandlingFlight && !currentFlightReferenceID.Equals(referenceID);
    }
    /// <summary>
    /// Reports whether the stored ID for that kind of connection still resolves to an existing
    /// building; other kinds are never connected.
    /// </summary>
    public bool IsConnected(Enums.ConnectableObjectType connectableObjectType)
    {
        switch (connectableObjectType)
        {
            case Enums.ConnectableObjectType.BaggageBay:
                return Singleton<BuildingController>.Instance.CheckIfObjectExists(connectedCargoBayReferenceID);
            case Enums.ConnectableObjectType.ServiceCarStop:
                return Singleton<BuildingController>.Instance.CheckIfObjectExists(connectedServiceCarStopReferenceID);
            case Enums.ConnectableObjectType.AirsideShuttleBusStop:
                return Singleton<BuildingController>.Instance.CheckIfObjectExists(connectedArrivalOnlyAirsideShuttleBusStopReferenceID);
            default:
                return false;
        }
    }
    public bool ConnectionExists(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
    {
        switch (connectableObjectType)
        {
            case Enums.ConnectableObjectType.BaggageBay:
                return connectedCargoBayReferenceID.Equals(connectedObjectReferenceID);
            case Enums.ConnectableObjectType.ServiceCarStop:
                return connectedServiceCarStopReferenceID.Equals(connectedObjectReferenceID);
            case Enums.ConnectableObjectType.AirsideShuttleBusStop:
                return connectedArrivalOnlyAirsideShuttleBusStopReferenceID.Equals(connectedObjectReferenceID);
            default:
                return false;
        }
    }
    /// <summary>
    /// Each connection kind holds a single ID, so a new connection replaces the old one.
    /// </summary>
    public bool MultipleConnectionsPossible(Enums.ConnectableObjectType connectableObjectType)
    {
        return false;
    }
    /// <summary>
    /// Links a connected building by kind. A baggage bay is accepted only if it can serve this
    /// stand's size. A shuttle-bus stop has its specific zone aligned to the stand's international
    /// setting.
    /// </summary>
    public void ConnectObject(string connectedObjectReferenceID, Enums.ConnectableObjectType connectableObjectType)
    {
        switch (connectableObjectType)
        {
            case Enums.ConnectableObjectType.BaggageBay:
                CargoBayController cbc;
                if ((cbc = Singleton<BuildingController>.Instance.GetObjectByReferenceID<CargoBayController>(connectedObjectReferenceID)).CanConnectStand(objectSize))
                {
                    connectedCargoBayReferenceID = connectedObjectReferenceID;
                }
                break;
            case Enums.ConnectableObjectType.ServiceCarStop:
                connectedServiceCarStopReferenceID = connectedObjectReferenceID;
                break;
            case Enums.ConnectableObjectType.AirsideShuttleBusStop:
                connectedArrivalOnlyAirsideShuttleBusStopReferenceID = connectedObjectReferenceID;
                TransitStructureController tsc = Singleton<BuildingController>.Instance.GetObjectByReferenceID<TransitStructureController>(connectedObjectReferenceID);
                if (onlyAcceptInternational != (tsc.specificZoneType == Enums.SpecificZoneType.InternationalZone))
                {
                    tsc.SetSpecificZoneType(onlyAcceptInternational ? Enums.SpecificZoneType.InternationalZone : Enums.SpecificZoneType.None);
                }
                break;
        }
    }
    public List<ConnectedObjectDataPackage> GetConnectedObjects()
    {
        return new List<ConnectedObjectDataPackage>()
        {
            new ConnectedObjectDataPackage(Enums.ConnectableObjectType.BaggageBay, connectedCargoBayReferenceID),
            new ConnectedObjectDataPackage(Enums.ConnectableObjectType.ServiceCarStop, connectedServiceCarStopReferenceID),
            new ConnectedObjectDataPackage(Enums.ConnectableObjectType.AirsideShuttleBusStop, connectedArrivalOnlyAirsideShuttleBusStopReferenceID)
        };
    }
    /// <summary>
    /// Clears the first connection whose ID matches, checked in bay, car stop, bus stop order.
    /// </summary>
    public void ClearConnectedObjectConnection(string connectedObjectReferenceIDToRemove)
    {
        if (connectedCargoBayReferenceID.Equals(connectedObjectReferenceIDToRemove))
        {
            connectedCargoBayReferenceID = "";
        }
        else if (connectedServiceCarStopReferenceID.Equals(connectedObjectReferenceIDToRemove))
        {
            connectedServiceCarStopReferenceID = "";
        }
        else if (connectedArrivalOnlyAirsideShuttleBusStopReferenceID.Equals(connectedObjectReferenceIDToRemove))
        {
            connectedArrivalOnlyAirsideShuttleBusStopReferenceID = "";
        }
    }
    /// <summary>
    /// Checks the bay link for a direction. Arrival needs a commercial flight whose bay has a claim
    /// area. Departure needs the flight's departure bay to be this stand's bay. Without such a
    /// flight, the result is the inverse of mustHaveCargoBayAssigned, and it is false when the bay
    /// no longer exists.
    /// </summary>
    public bool IsConnectedToBaggageBay(Enums.TravelDirection cargoTransitDirection, bool mustHaveCargoBayAssigned)
    {
        if (Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(connectedCargoBayReferenceID, true, false))
        {
            switch (cargoTransitDirection)
            {
                case Enums.TravelDirection.Arrival:
                    if (CurrentFlight != null && CurrentFlight is CommercialFlightModel)
                    {
                        return Singleton<BuildingController>.Instance.GetObjectByReferenceID<CargoBayController>(connectedCargoBayReferenceID).GetRandomConnectedBaggageClaimArea() != null;
                    }
                    else if (mustHaveCargoBayAssigned)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                case Enums.TravelDirection.Departure:
                    if (CurrentFlight != null && CurrentFlight is CommercialFlightModel && (CurrentFlight as CommercialFlightModel).DepartureCargoBay != null)
                    {
                        return (CurrentFlight as CommercialFlightModel).DepartureCargoBay.ReferenceID.Equals(connectedCargoBayReferenceID);
                    }
                    else if (mustHaveCargoBayAssigned)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
            }
        }
        return false;
    }
    /// <summary>
    /// A bus stop can connect when it accepts the zone implied by the stand's international
    /// setting.
    /// </summary>
    public bool CanConnectArrivalOnlyAirsideShuttleBusStop(TransitStructureController airsideShuttleBusStop)
    {
        return airsideShuttleBusStop.CanConnectBoardingDesk(onlyAcceptInternational ? Enums.SpecificZoneType.InternationalZone : Enums.SpecificZoneType.None);
    }
    /// <summary>
    /// Unloading counts as ongoing while an unload job task exists; loading counts as ongoing while
    /// any employee works at the stand, which also includes other services.
    /// </summary>
    public bool CargoUnloadingIsOngoing()
    {
        return Singleton<JobTaskController>.Instance.CheckIfJobTaskExists(ReferenceID, CurrentFlight.referenceID, Enums.VehicleJobTaskType.UnloadAircraftCargo);
    }
    public bool CargoLoadingIsOngoing()
    {
        return Singleton<JobTaskController>.Instance.GetEmployeesWorkingAtJobTaskObject(ReferenceID, true, true).Count > 0;
    }
    /// <summary>
    /// Highlights the employees and vehicles working at the stand plus the aircraft, only while one
    /// is assigned.
    /// </summary>
    public override void HighlightInteractors()
    {
        if (IsHandlingAircraft)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters(Singleton<AirportController>.Instance.GetPersonSelectionHighlighterDatas<EmployeeController>(Singleton<JobTaskController>.Instance.GetEmployeesWorkingAtJobTaskObjectReferenceID(ReferenceID, false)), Enums.InteractableObjectType.Employee, this);
            Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighters(Singleton<TrafficController>.Instance.GetVehicleSelectionHighlighterDatas<ServiceVehicleController>(Singleton<JobTaskController>.Instance.GetVehiclesWorkingWithJobTaskObjectReferenceID(ReferenceID, false)), Enums.InteractableObjectType.Vehicle, this);
            AircraftController aircraft = CurrentFlight.Aircraft;
            Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighter(new SelectionHighlighterData(aircraft, aircraft.Reference, aircraft.GetGameWorldClickData().hitboxes[0]), Enums.InteractableObjectType.Aircraft, this);
        }
    }
    /// <summary>
    /// Staff and vehicle highlights are always removed; the aircraft one only while an aircraft is
    /// still assigned.
    /// </summary>
    public override void UnhighlightInteractors()
    {
        Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(Singleton<JobTaskController>.Instance.GetEmployeesWorkingAtJobTaskObjectReferenceID(ReferenceID, false));
        Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighters(Singleton<JobTaskController>.Instance.GetVehiclesWorkingWithJobTaskObjectReferenceID(ReferenceID, false));
        if (IsHandlingAircraft)
        {
            Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighter(CurrentFlight.Aircraft.am.reference);
        }
    }
    /// <summary>
    /// Derives remote status from the desks. The first desk with a shuttle-bus stop makes the stand
    /// remote, and that stop is shared with desks lacking one. The ignored desk is deactivated, and
    /// the others follow the stand's activation. A remote stand loses its jetway, and a remote
    /// active stand without a car stop is closed.
    /// </summary>
    public void UpdateRemoteStatus(string boardingDeskReferenceIDToIgnore = "")
    {
        List<BoardingDeskController> boardingDesks = BoardingDesks;
        string connectedStopReferenceID = "";
        bool shouldBeRemote = false;
        for (int i = 0; i < boardingDesks.Count; i++)
        {
            if (boardingDesks[i].ConnectedAirsideShuttleBusStop != null)
            {
                connectedStopReferenceID = boardingDesks[i].assignedAirsideShuttleBusStopReferenceID;
                shouldBeRemote = true;
                break;
            }
        }
        if (shouldBeRemote)
        {
            for (int i = 0; i < boardingDesks.Count; i++)
            {
                if (!boardingDesks[i].ReferenceID.Equals(boardingDeskReferenceIDToIgnore) && boardingDesks[i].ConnectedAirsideShuttleBusStop == null)
                {
                    boardingDesks[i].ConnectObject(connectedStopReferenceID, Enums.ConnectableObjectType.AirsideShuttleBusStop);
                    if (boardingDesks[i].isActivated != isActivated)
                    {
                        boardingDesks[i].ToggleActivation(isActivated, false, false);
                    }
                }
                else if (boardingDesks[i].ReferenceID.Equals(boardingDeskReferenceIDToIgnore))
                {
                    boardingDesks[i].ToggleActivation(false, false, false);
                }
                else if (boardingDesks[i].isActivated != isActivated)
                {
                    boardingDesks[i].ToggleActivation(isActivated, false, false);
                }
            }
        }
        else
        {
            for (int i = 0; i < boardingDesks.Count; i++)
            {
                boardingDesks[i].ToggleActivation(isActivated, false, false);
            }
        }
        isRemote = shouldBeRemote;
        ShowHideGateDoorSprites();
        if (isRemote && hasJetway)
        {
            EnableDisableJetway(false, false, true);
        }
        else
        {
            SetFoundationType(Foundation);
        }
        if (isRemote && isActivated && !HasConnectedServiceCarStop)
        {
            ToggleActivation(false);
        }
    }
    public void InvokeJobtaskAudio()
    {

    }
    /// <summary>
    /// Relabels every small logo inside the stand's rotated footprint with the restricted airline's
    /// name; nothing happens without a restriction or an unresolved airline.
    /// </summary>
    public void RebrandStand()
    {
        if (string.IsNullOrEmpty(acceptOnlyAirline))
        {
            return;
        }
        Vector2 rotatedStart, rotatedEnd;
        Utils.GetRotatedBorderPositions(boundary.border.startPos.position, boundary.border.endPos.position, objectGridSize, Rotation.eulerAngles.z, out rotatedStart, out rotatedEnd);
        List<PlaceableLogotype> inRangeLogos = ItemsManager.GetListOfItemsInsidePosition<PlaceableLogotype>(Enums.ItemType.SmallLogotype, false, rotatedStart, rotatedEnd, Floor);
        if (SingletonNonDestroy<BusinessController>.Instance.TryGetBusinessModelByReferenceID<AirlineModel>(acceptOnlyAirline, out AirlineModel airline))
        {
            if (inRangeLogos != null)
            {
                for (int i = 0; i < inRangeLogos.Count; i++)
                {
                    inRangeLogos[i].objectName = airline.businessName;
                    inRangeLogos[i].staticObjectNameKey = airline.businessName;
                    inRangeLogos[i].SetLogoFromObjectName();
                }
            }
        }
    }
    /// <summary>
    /// Same relabelling for a given list of logos; the list must be non-null when an airline
    /// resolves.
    /// </summary>
    public void RebrandStand(List<PlaceableLogotype> logos)
    {
        if (string.IsNullOrEmpty(acceptOnlyAirline))
        {
            return;
        }
        if (SingletonNonDestroy<BusinessController>.Instance.TryGetBusinessModelByReferenceID<AirlineModel>(acceptOnlyAirline, out AirlineModel airline))
        {
            for (int i = 0; i < logos.Count; i++)
            {
                logos[i].objectName = airline.businessName;
                logos[i].staticObjectNameKey = airline.businessName;
                logos[i].SetLogoFromObjectName();
            }
        }
    }
    /// <summary>
    /// Nearest aircraft ramp-agent position to the reference point, returning early at the first
    /// one under 5 units; outside a turnaround the first idle spot is returned.
    /// </summary>
    public Transform GetNearestRampAgentPosition(Vector2 referencePosition)
    {
        if (TurnaroundInProgress && IsHandlingAircraft)
        {
            Transform nearestRampAgentPosition = null;
            float nearestRampAgentPositionDistance = float.MaxValue;
            for (int i = 0; i < CurrentFlight.Aircraft.rampAgentPositions.Count; i++)
            {
                float agentPositionDistance = Utils.GetDistance2D(CurrentFlight.Aircraft.rampAgentPositions[i].position, referencePosition);
                if (agentPositionDistance < nearestRampAgentPositionDistance)
                {
                    nearestRampAgentPosition = CurrentFlight.Aircraft.rampAgentPositions[i];
                    nearestRampAgentPositionDistance = agentPositionDistance;
                    if (nearestRampAgentPositionDistance < 5)
                    {
                        return nearestRampAgentPosition;
                    }
                }
            }
            return nearestRampAgentPosition;
        }
        else
        {
            return rampAgentIdlePositions[0];
        }
    }
    /// <summary>
    /// Quarter-hour callback during a turnaround. A parked GA aircraft that is not totaled pays a
    /// parking fee by stand size, and parking cost and infrastructure quality ratings are reported
    /// for GA or airline accordingly.
    /// </summary>
    public void NotifyQuarterHasPassed()
    {
        if (TurnaroundInProgress)
        {
            if (gaIsParked && !CurrentFlight.Aircraft.IsTotaled)
            {
                Singleton<EconomyController>.Instance.CollectStandParkingFee<StandModel>(objectSize, this);
            }
            Singleton<AirportRatingManager>.Instance.ReportCostRating(gaIsParked ? Enums.RatingType.GAGoodsCostRating : Enums.RatingType.AirlineGoodsCostRating, Enums.RatingEvaluationType.StandParking, objectSize);
            Singleton<AirportRatingManager>.Instance.ReportQualityRating(gaIsParked ? Enums.RatingType.GAInfraQualityRating : Enums.RatingType.AirlineInfraQualityRating, objectQuality, isBroken);
        }
    }
    /// <summary>
    /// Equality-style comparison: 0 for the same reference ID, 1 otherwise, never negative.
    /// </summary>
    public int CompareTo(IJobTaskObject other)
    {
        if (!other.ReferenceID.Equals(ReferenceID))
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// Adjusts the jetway for the viewed floor: sprites show above ground, and from floor 2 up its
    /// stages and shadow get extra depth and tilt. It then updates gate sprites and the desk hint
    /// for the secure floor before the base handles the rest.
    /// </summary>
    public override void ShowHide(int floor)
    {

        if (hasJetway)
        {
            jetway.ToggleJetwaySprites(floor != 0);
            jetwayFirstStageTransform.transform.localPosition = new Vector3(jetwayFirstStageTransform.transform.localPosition.x, jetwayFirstStageTransform.transform.localPosition.y, floor >= 2 ? 0.1f : 0.01f);
            jetwayCoverATransform.transform.localPosition = new Vector3(jetwayCoverATransform.transform.localPosition.x, jetwayCoverATransform.transform.localPosition.y, floor >= 2 ? 0.19f : 0.01f);
            jetwayFirstStageTransform.transform.localEulerAngles = new Vector3(floor >= 2 ? -1.25f : 0, jetwayFirstStageTransform.transform.localEulerAngles.y, jetwayFirstStageTransform.transform.localEulerAngles.z);
            jetwayCoverATransform.transform.localEulerAngles = new Vector3(floor >= 2 ? -0.7f : 0, jetwayCoverATransform.transform.localEulerAngles.y, jetwayCoverATransform.transform.localEulerAngles.z);
            jetwayShadow.SetShadowHeight(floor >= 2 ? 0.05f : 0.1f);
            jetwayShadow.transform.localEulerAngles = new Vector3(floor >= 2 ? 1.25f : 0, jetwayShadow.transform.localEulerAngles.y, jetwayShadow.transform.localEulerAngles.z);
        }
        ShowHideGateDoorSprites();
        Utils.AttemptEnableDisableGameObject(boardingDeskConnector.gameObject, !AcceptGA && !isBoardingDeskConnected && floor == SecureZoneFloor);
        base.ShowHide(floor);
    }
    /// <summary>
    /// Gate door sprites show only for contact, non-GA stands while the secure floor is viewed,
    /// shifted by the terminal floor offset when that floor is above ground.
    /// </summary>
    void ShowHideGateDoorSprites()
    {
        if (!isRemote && !AcceptGA)
        {
            Utils.AttemptEnableDisableGameObject(gateDoorSprites, FloorManager.currentFloor == SecureZoneFloor);
            gateDoorSprites.transform.position = Utils.SetZ(gateDoorSprites.transform.position, SecureZoneFloor > 0 ? FloorManager.TERMINAL_FLOOR_SHIFT : 0);
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(gateDoorSprites, false);
        }
    }
    /// <summary>
    /// Ready for automatic planning only when active, not GA, taxiway-connected (or a helicopter
    /// stand), with security and a boarding desk. Remote stands also need a service-car stop and a
    /// shuttle-bus stop, and even then autoPlan decides.
    /// </summary>
    public bool IsSuitable()
    {
        if (isRemote)
        {
            if (isActivated && !AcceptGA)
            {
                if ((acceptHelicopter || isTaxiwayConnected) && isRemote && HasConnectedServiceCarStop && HasConnectedAirsideShuttleBusStop && isSecurityCheckpointConnected && isBoardingDeskConnected)
                {
                    return autoPlan;
                }
            }
        }
        else
        {
            if (isActivated && !AcceptGA)
            {
                if ((acceptHelicopter || isTaxiwayConnected) && isSecurityCheckpointConnected && isBoardingDeskConnected)
                {
                    return autoPlan;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Multi-selection groups only stands of the same size.
    /// </summary>
    public bool IsMultiCompatible(IMultiSelectable other)
    {
        if (other is StandModel sm && sm.objectSize == objectSize)
        {
            return true;
        }
        return false;
    }
    public void HighlightSelected(bool status)
    {
        overlay.TogglePlacementOverlay(status);
    }
    /// <summary>
    /// Registers with or leaves the terminal area at the stand's floor position, if one exists
    /// there.
    /// </summary>
    public void AddObjectToArea()
    {
        if (AreaManager<TerminalArea>.GetArea(FloorPosition) is TerminalArea ta)
        {
            ta.AddAreaObject(this);
        }
    }
    public void RemoveObjectFromArea()
    {
        if (AreaManager<TerminalArea>.GetArea(FloorPosition) is TerminalArea ta)
        {
            ta.RemoveAreaObject(this);
        }
    }
    /// <summary>
    /// Restores a stand from save data. Job-task data is set first, then the base, foundation,
    /// damage, flight, desks and connections with null turned into "". Vehicle slots and settings
    /// follow, then jetway, gate walls and decal, saved vehicle positions, and finally
    /// parking-space occupants by index. The saved occupant list must not be longer than
    /// parkingSpaces.
    /// </summary>
    public void SetObjectFromSerializer(StandModelSerializable sms)
    {
        SetJobTaskDataFromSerializer(sms);
        base.SetObjectFromSerializer(sms);
        Foundation = sms.foundationType;
        SetSpriteDamageLevel();
        gaIsParked = sms.gaIsParked;
        currentFlightReferenceID = sms.currentFlightReferenceID;
        boardingDeskReferenceIDs.AddRange(sms.boardingDeskReferenceIDs);
        // Saved desk IDs are appended to whatever the list holds, and duplicates are removed.
        boardingDeskReferenceIDs = boardingDeskReferenceIDs.Distinct().ToList();
        connectedArrivalOnlyAirsideShuttleBusStopReferenceID = sms.connectedArrivalOnlyAirsideShuttleBusStopReferenceID;
        connectedCargoBayReferenceID = sms.connectedCargoBayReferenceID;
        connectedServiceCarStopReferenceID = sms.connectedServiceCarStopReferenceID;
        if (connectedArrivalOnlyAirsideShuttleBusStopReferenceID == null)
        {
            connectedArrivalOnlyAirsideShuttleBusStopReferenceID = "";
        }
        if (connectedCargoBayReferenceID == null)
        {
            connectedCargoBayReferenceID = "";
        }
        if (connectedServiceCarStopReferenceID == null)
        {
            connectedServiceCarStopReferenceID = "";
        }
        currentFuelTruckReferenceID = sms.currentFuelTruckReferenceID;
        currentServiceTruckReferenceID = sms.currentServiceTruckReferenceID;
        currentServiceCarReferenceID = sms.currentServiceCarReferenceID;
        currentPushbackTruckReferenceID = sms.currentPushbackTruckReferenceID;
        currentPrimaryBeltLoaderTruckReferenceID = sms.currentPrimaryBeltLoaderTruckReferenceID;
        currentPrimaryStairTruckReferenceID = sms.currentPrimaryStairTruckReferenceID;
        currentSecondaryStairTruckReferenceID = sms.currentSecondaryStairTruckReferenceID;
        currentPrimaryAirsideShuttleBusReferenceID = sms.currentAirsideShuttleBusReferenceID;
        currentSecondaryAirsideShuttleBusReferenceID = sms.currentSecondaryAirsideShuttleBusReferenceID;
        currentPrimaryCateringTruckReferenceID = sms.currentCateringTruckReferenceID;
        currentSecondaryCateringTruckReferenceID = sms.currentSecondaryCateringTruckReferenceID;
        currentAircraftCabinCleaningTruckReferenceID = sms.currentAircraftCabinCleaningTruckReferenceID;
        currentAirportPoliceCarReferenceID = sms.currentAirportPoliceCarReferenceID;
        currentAmbulanceReferenceID = sms.currentAmbulanceReferenceID;
        currentFireTruckReferenceID = sms.currentFireTruckReferenceID;
        acceptGA = sms.acceptGA;
        acceptHelicopter = sms.acceptHelicopter;
        isRemote = sms.isRemote;
        acceptMediumOnLarge = sms.acceptMediumOnLarge;
        autoPlan = sms.autoPlan;
        acceptNightFlights = sms.acceptNightFlights;
        onlyAcceptInternational = sms.onlyAcceptInternational;
        acceptOnlyAirline = sms.aOA;
        // Jetway state is only restored on medium and large stands, and only kept if an upper
        // floor is present.
        if (objectSize != Enums.ThreeStepScale.Small)
        {
            hasJetway = sms.hasJetway;
            if (hasJetway)
            {
                jetway.SetJetwayFromSerialization(sms.jetwayData);
            }
            EnableDisableJetway(HasUpperFoundation && hasJetway, true, false);
        }
        // Gate walls and zones are rebuilt here because EnableDisableJetway skips PlaceGateDoor
        // while loading.
        RemoveWallsAndSetZones();
        SetGateFloorDecalMaterial();
        if (beltLoaderTruckPosition != null)
        {
            beltLoaderTruckPosition.position = sms.beltLoaderTruckPosition;
            beltLoaderTruckPosition.eulerAngles = sms.beltLoaderTruckEulerAngles;
        }
        if (primaryStairTruckPosition != null)
        {
            primaryStairTruckPosition.position = sms.stairTruckPosition;
            primaryStairTruckPosition.eulerAngles = sms.stairTruckEulerAngles;
        }
        if (secondaryStairTruckPosition != null)
        {
            secondaryStairTruckPosition.position = sms.secondaryStairTruckPosition;
            secondaryStairTruckPosition.eulerAngles = sms.secondaryStairTruckEulerAngles;
        }
        if (primaryCateringTruckPosition != null)
        {
            primaryCateringTruckPosition.position = sms.cateringTruckPosition;
            primaryCateringTruckPosition.eulerAngles = sms.cateringTruckEulerAngles;
        }
        if (secondaryCateringTruckPosition)
        {
            secondaryCateringTruckPosition.position = sms.secondaryCateringTruckPosition;
            secondaryCateringTruckPosition.eulerAngles = sms.secondaryCateringTruckEulerAngles;
        }
        if (aircraftCabinCleaningTruckPosition != null)
        {
            aircraftCabinCleaningTruckPosition.position = sms.aircraftCabinCleaningTruckPosition;
            aircraftCabinCleaningTruckPosition.eulerAngles = sms.aircraftCabinCleaningTruckEulerAngles;
        }
        for (int i = 0; i < sms.parkingSpaceOccupierReferenceIDs.Count; i++)
        {
            parkingSpaces[i].Occupy(sms.parkingSpaceOccupierReferenceIDs[i]);
        }
    }
    /// <summary>
    /// Restores job-task timing. A missing regeneration time is taken from the job controller for
    /// an active stand, and failing that from the current time. At least one stationed employee is
    /// kept.
    /// </summary>
    public void SetJobTaskDataFromSerializer(IJobTaskItemSerializer sms)
    {
        HasCreatedJobTasks = sms.HasCreatedJobTasks;
        TimeToRegenerateJobTasks = Utils.GetDateTimeFromString(sms.TimeToRegenerateJobTasksString);
        if (TimeToRegenerateJobTasks == default(System.DateTime) && ((IJobTaskObject)this).JobTaskObjectActive)
        {
            TimeToRegenerateJobTasks = Singleton<JobTaskController>.Instance.AttemptGetJobTaskCompletionTimeByObjectReferenceID(ReferenceID);
        }
        if (TimeToRegenerateJobTasks == default(System.DateTime))
        {
            TimeToRegenerateJobTasks = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
        }
        NbrOfStationedEmployees = sms.NbrOfStationedEmployees;
        if (NbrOfStationedEmployees <= 0)
        {
            NbrOfStationedEmployees = 1;
        }
    }
}
