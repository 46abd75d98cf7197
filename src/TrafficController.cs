/*
 * Runs the scene's road traffic. It holds the vehicle and trailer prefabs, instantiates vehicles,
 * and drives two coroutines that InitializeTrafficController starts. The first coroutine
 * periodically recomputes supply and demand ratios for transit structures and randomly queues
 * person-carrying vehicles. The second drains vehicleQueue, placing each vehicle at a fitting
 * world entrance tunnel and launching it, or destroying it when no tunnel fits. Live vehicles and
 * trailers are tracked in a dictionary keyed by reference ID plus a parallel array for loops, and
 * road nodes sit in a grid keyed by rounded position. The Verify methods reconcile this state
 * after a save has loaded.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using Nodes;
using System;

public class TrafficController : Singleton<TrafficController>
{
    public bool debug;

    [Header("Vehicle prefabs")]
    public GameObject personCarPrefab;
    /// <summary>
    /// The prefab fields are read by GetVehiclePrefab and SpawnVehicleGameObject. Some types share
    /// a prefab: in GetVehiclePrefab, both Bus and ContractorShuttle return busPrefab, and the four
    /// fuel or fluid types return fuelTruckPrefab or trailerTruckPrefab depending on subtype.
    /// </summary>
    public GameObject busPrefab;
    public GameObject deliveryTruckPrefab;
    public GameObject fuelTruckPrefab;
    /// <summary>
    /// Chosen for FuelTruck, FuelTruckAvgas100LL, FuelTruckJetA1 and FluidSupplyTruck only when the
    /// requested subtype is Trailer.
    /// </summary>
    public GameObject trailerTruckPrefab;
    public GameObject serviceTruckPrefab;
    public GameObject serviceCarPrefab;
    public GameObject airportPoliceCarPrefab;
    public GameObject ambulancePrefab;
    public GameObject fireTruckPrefab;
    public GameObject pushbackTruckPrefab;
    public GameObject largePushbackTruckPrefab;
    public GameObject beltLoaderTruckPrefab;
    public GameObject largeBeltLoaderTruckPrefab;
    public GameObject stairTruckPrefab;
    public GameObject airsideShuttleBusPrefab;
    public GameObject miniBusPrefab;
    public GameObject cateringTruckPrefab;
    public GameObject deicingTruckPrefab;
    public GameObject aircraftCabinCleaningTruck;

    [Space]
    [Header("Trailer prefabs")]
    public GameObject baggageCartPrefab;
    /// <summary>
    /// Trailer prefabs are picked by GetTrailerPrefab and SpawnTrailerGameObject. BaggageCart and
    /// ULDCart both resolve to baggageCartPrefab.
    /// </summary>
    public GameObject fuelTankTrailerPrefab;

    public AnimationCurve lightsFlash;

    [Space]
    [Header("Traffic spawning")]
    public readonly List<WorldEntranceTunnel> worldEntranceTunnels = new List<WorldEntranceTunnel>();

    /// <summary>
    /// allVehicles and allVehiclesArray hold the same vehicles: the dictionary serves reference-ID
    /// lookups and the array serves loops. AddVehicleToList and RemoveVehicleFromList are the only
    /// places here that change them, and they always change both. A vehicle enters as soon as it is
    /// queued, so the world counts below also see vehicles still waiting in vehicleQueue unless
    /// requireOperation filters them out.
    /// </summary>
    private readonly Dictionary<string, VehicleController> allVehicles = new Dictionary<string, VehicleController>();
    /// <summary>
    /// Loops over this array read array[v] only for v below Length, so slots past Length are never
    /// touched.
    /// </summary>
    private readonly DynamicArray<VehicleController> allVehiclesArray = new DynamicArray<VehicleController>(16, true);
    /// <summary>
    /// Trailers use the same dictionary-plus-array pairing as vehicles, maintained by
    /// AddTrailerToList and RemoveTrailerFromList.
    /// </summary>
    private readonly Dictionary<string, TrailerController> allTrailers = new Dictionary<string, TrailerController>();
    private readonly DynamicArray<TrailerController> allTrailersArray = new DynamicArray<TrailerController>(16, true);
    /// <summary>
    /// These queues are filled by AddParkedPersonAccessibleVehicleToQueue and drained by
    /// GetAvailableParkedPersonAccessibleVehicle. Employees draw only from the employee queue.
    /// Other person types take short-term parked cars before long-term ones.
    /// </summary>
    private readonly Queue<TransportationVehicleController> employeeAccessibleVehicleQueue = new Queue<TransportationVehicleController>();
    private readonly Queue<TransportationVehicleController> shortTermParkedPersonAccessibleVehiclesQueue = new Queue<TransportationVehicleController>();
    private readonly Queue<TransportationVehicleController> longTermParkedPersonAccessibleVehiclesQueue = new Queue<TransportationVehicleController>();

    /// <summary>
    /// Keys are node positions rounded to 0.5 by CreateNewNode. Every lookup must round the same
    /// way, as GetNodeAtPosition does, because TryGetValue needs an exact Vector3 match, floor (z)
    /// included. roadNodeList holds the same nodes for full scans; CreateNewNode and RemoveNode
    /// update both together.
    /// </summary>
    private readonly Dictionary<Vector3, RoadNode> roadNodeDictionary = new Dictionary<Vector3, RoadNode>();
    private readonly List<RoadNode> roadNodeList = new List<RoadNode>();

    /// <summary>
    /// Each entry is (vehicle, delivery content type, pickUpOnly). SpawnQueuedVehicles always takes
    /// index 0 next. Prioritized entries go in at index 1 so they never displace the current head.
    /// </summary>
    public readonly List<Tuple<VehicleController, Enums.DeliveryContentType, bool>> vehicleQueue = new List<Tuple<VehicleController, Enums.DeliveryContentType, bool>>();
    /// <summary>
    /// Scratch list reused by UpdateRoadNodesBetween. It is cleared at the start of each call, so
    /// its contents are only meaningful during that call.
    /// </summary>
    private readonly List<Vector3> tmpPosList = new List<Vector3>();
    /// <summary>
    /// Returned directly by GetVehicleSelectionHighlighterDatas. Every caller gets this same list
    /// instance, and its contents are replaced on the next call.
    /// </summary>
    private readonly List<SelectionHighlighterData> listOfSelectionData = new List<SelectionHighlighterData>();
    /// <summary>
    /// Scratch buffer that GetAvailableParkingObject clears and refills with candidate structures
    /// on every call.
    /// </summary>
    private readonly DynamicArray<PlaceableStructure> allParkingObjects = new DynamicArray<PlaceableStructure>(2, true);

    /// <summary>
    /// Grid step used by UpdateRoadNodesBetween, both to widen the requested span and to space the
    /// sampled positions. GetNearestNode steps by the same 4 units with literals.
    /// </summary>
    public static int GlobalRoadNodeOffset { get { return 4; } }

    private void Awake()
    {
        base.Awake();
    }

    public void InitializeTrafficController()
    {
        // Both coroutines poll SaveLoadGameDataController.loadComplete themselves, so this can be
        // called before loading ends. Calling it again starts a second copy of each loop running
        // alongside the first.
        StartCoroutine(SpawnGenericTraffic());
        StartCoroutine(SpawnQueuedVehicles());
    }

    public GameObject GetVehiclePrefab(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType = Enums.VehicleSubType.Unspecified, int variationIndex = 0)
    {
        // Returns the prefab without instantiating it. For the fuel and fluid family the subtype
        // decides: Unspecified gives fuelTruckPrefab, Trailer gives trailerTruckPrefab, and any
        // other subtype logs a warning and returns null. For example, (FuelTruckJetA1, Trailer)
        // yields trailerTruckPrefab and (FuelTruckJetA1, Taxi) yields null. Types without a case
        // also log and return null.
        switch (vehicleType)
        {
            case Enums.VehicleType.PersonCar:
                return personCarPrefab;
            case Enums.VehicleType.Bus:
            case Enums.VehicleType.ContractorShuttle:
                return busPrefab;
            case Enums.VehicleType.DeliveryTruck:
                return deliveryTruckPrefab;
            case Enums.VehicleType.FuelTruck:
            case Enums.VehicleType.FuelTruckAvgas100LL:
            case Enums.VehicleType.FuelTruckJetA1:
            case Enums.VehicleType.FluidSupplyTruck:
                switch (vehicleSubType)
                {
                    case Enums.VehicleSubType.Unspecified:
                        return fuelTruckPrefab;
                    case Enums.VehicleSubType.Trailer:
                        return trailerTruckPrefab;
                    default:
                        print("WARNING: An incorrect vehicle combination was requested!");
                        return null;
                }
            case Enums.VehicleType.ServiceTruck:
                return serviceTruckPrefab;
            case Enums.VehicleType.ServiceCar:
                return serviceCarPrefab;
            case Enums.VehicleType.AirportPoliceCar:
                return airportPoliceCarPrefab;
            case Enums.VehicleType.Ambulance:
                return ambulancePrefab;
            case Enums.VehicleType.FireTruck:
                return fireTruckPrefab;
            case Enums.VehicleType.PushbackTruck:
                return pushbackTruckPrefab;
            case Enums.VehicleType.LargePushbackTruck:
                return largePushbackTruckPrefab;
            case Enums.VehicleType.BeltLoaderTruck:
                return beltLoaderTruckPrefab;
            case Enums.VehicleType.LargeBeltLoaderTruck:
                return largeBeltLoaderTruckPrefab;
            case Enums.VehicleType.StairTruck:
                return stairTruckPrefab;
            case Enums.VehicleType.AirsideShuttleBus:
                return airsideShuttleBusPrefab;
            case Enums.VehicleType.MiniBus:
                return miniBusPrefab;
            case Enums.VehicleType.CateringTruck:
                return cateringTruckPrefab;
            case Enums.VehicleType.DeicingTruck:
                return deicingTruckPrefab;
            case Enums.VehicleType.AircraftCabinCleaningTruck:
                return aircraftCabinCleaningTruck;
            default:
                print("WARNING: An incorrect vehicle type was requested! " + vehicleType.ToString());
                return null;
        }
    }

    private GameObject tempVehicleObject;
    private GameObject tempObjectToSpawn;

    public GameObject SpawnVehicleGameObject(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType = Enums.VehicleSubType.Unspecified, int variationIndex = 0)
    {
        // Cleared first because this field is shared with SpawnTrailerGameObject. Without the
        // reset, a type with no matching case, such as ContractorShuttle or a fuel type with a
        // Taxi subtype, would return whatever object the previous call created.
        tempObjectToSpawn = null;
        // Every vehicle is parented under the scene root transform supplied by FolderController.
        Transform folderTransform = FolderController.Instance.GetSceneRootTransform();

        switch (vehicleType)
        {
            case Enums.VehicleType.PersonCar:
                tempObjectToSpawn = Instantiate(personCarPrefab, folderTransform);
                break;
            case Enums.VehicleType.Bus:
                tempObjectToSpawn = Instantiate(busPrefab, folderTransform);
                break;
            case Enums.VehicleType.DeliveryTruck:
                tempObjectToSpawn = Instantiate(deliveryTruckPrefab, folderTransform);
                break;
            case Enums.VehicleType.FuelTruck:
            case Enums.VehicleType.FuelTruckAvgas100LL:
            case Enums.VehicleType.FuelTruckJetA1:
            case Enums.VehicleType.FluidSupplyTruck:
                // Only Unspecified and Trailer are handled for the fuel family. Any other subtype
                // leaves tempObjectToSpawn null and the method returns null.
                switch (vehicleSubType)
                {
                    case Enums.VehicleSubType.Unspecified:
                        tempObjectToSpawn = Instantiate(fuelTruckPrefab, folderTransform);
                        break;
                    case Enums.VehicleSubType.Trailer:
                        tempObjectToSpawn = Instantiate(trailerTruckPrefab, folderTransform);
                        break;
                }
                break;
            case Enums.VehicleType.ServiceTruck:
                tempObjectToSpawn = Instantiate(serviceTruckPrefab, folderTransform);
                break;
            case Enums.VehicleType.ServiceCar:
                tempObjectToSpawn = Instantiate(serviceCarPrefab, folderTransform);
                break;
            case Enums.VehicleType.AirportPoliceCar:
                tempObjectToSpawn = Instantiate(airportPoliceCarPrefab, folderTransform);
                break;
            case Enums.VehicleType.Ambulance:
                tempObjectToSpawn = Instantiate(ambulancePrefab, folderTransform);
                break;
            case Enums.VehicleType.FireTruck:
                tempObjectToSpawn = Instantiate(fireTruckPrefab, folderTransform);
                break;
            case Enums.VehicleType.PushbackTruck:
                tempObjectToSpawn = Instantiate(pushbackTruckPrefab, folderTransform);
                break;
            case Enums.VehicleType.LargePushbackTruck:
                tempObjectToSpawn = Instantiate(largePushbackTruckPrefab, folderTransform);
                break;
            case Enums.VehicleType.BeltLoaderTruck:
                tempObjectToSpawn = Instantiate(beltLoaderTruckPrefab, folderTransform);
                break;
            case Enums.VehicleType.LargeBeltLoaderTruck:
                tempObjectToSpawn = Instantiate(largeBeltLoaderTruckPrefab, folderTransform);
                break;
            case Enums.VehicleType.StairTruck:
                tempObjectToSpawn = Instantiate(stairTruckPrefab, folderTransform);
                break;
            case Enums.VehicleType.AirsideShuttleBus:
                tempObjectToSpawn = Instantiate(airsideShuttleBusPrefab, folderTransform);
                break;
            case Enums.VehicleType.MiniBus:
                tempObjectToSpawn = Instantiate(miniBusPrefab, folderTransform);
                break;
            case Enums.VehicleType.CateringTruck:
                tempObjectToSpawn = Instantiate(cateringTruckPrefab, folderTransform);
                break;
            case Enums.VehicleType.DeicingTruck:
                tempObjectToSpawn = Instantiate(deicingTruckPrefab, folderTransform);
                break;
            case Enums.VehicleType.AircraftCabinCleaningTruck:
                tempObjectToSpawn = Instantiate(aircraftCabinCleaningTruck, folderTransform);
                break;
        }

        // New instances are deactivated and moved to the world origin. Callers place them later:
        // SpawnQueuedVehicles does this through AssignVehicleToWorldTunnelEntrance followed by
        // Launch.
        if (tempObjectToSpawn != null)
        {
            tempObjectToSpawn.gameObject.SetActive(false);
            tempObjectToSpawn.transform.position = Vector3.zero;
        }
        return tempObjectToSpawn;
    }

    #region Spawning

    [Space]
    [Header("Simulation settings")]
    public bool drawGizmo;
    /// <summary>
    /// Gates SpawnQueuedVehicles. While it is false, queued vehicles stay in vehicleQueue and
    /// nothing is dequeued, although SpawnGenericTraffic keeps adding to the queue.
    /// </summary>
    public bool spawnVehicles;

    [Header("Gizmos")]
    public bool drawRoadConnections;

    //Current amount of existing transit structures
    [Header("Transit structures")]
    private int nbrSubwayEntrances;

    /// <summary>
    /// These int4 values come straight from BuildingController. Different components are read in
    /// different places: .y feeds the supply totals, .x feeds the spawn totals and caps, and .z and
    /// .w feed the employee-side and passenger-side parking terms respectively.
    /// </summary>
    private int4 nbrBusStops = 0;
    private int4 nbrTaxiStops = 0;
    private int4 nbrCarStops = 0;
    private int4 nbrParkingLots = 0;

    /// <summary>
    /// Counts of persons queuing at each stop type. SpawnGenericTraffic turns them into the demand
    /// ratios.
    /// </summary>
    private int nbrBusStopQueuers;
    private int nbrTaxiStopQueuers;
    private int nbrCarStopQueuers;

    [Header("Total stats")]
    public int totalNbrTransitStructureQueuers;

    /// <summary>
    /// Sum of the bus, taxi and car stop .x counts plus the parking term. It is recomputed on every
    /// spawn loop pass and also selects spawnDelay.
    /// </summary>
    public int totalNbrTransitStructures;

    [Header("Supply stats")]
    public float passengerSubwaySupplyRatio;

    /// <summary>
    /// Each supply ratio is one transit type's share of the weighted total: passenger ratios divide
    /// by passengerTotalAlt and employee ratios by employeeTotal. The parking lot ratios are
    /// computed differently, from parked cars. IsTransitStructureLikely rolls against these values,
    /// and UpdateAvailableTransitStructures lists every type whose ratio is above zero.
    /// </summary>
    public float employeeSubwaySupplyRatio;
    public float passengerBusSupplyRatio;
    public float employeeBusSupplyRatio;
    public float passengerTaxiSupplyRatio;
    public float employeeTaxiSupplyRatio;
    public float passengerCarStopSupplyRatio;
    public float employeeCarStopSupplyRatio;
    public float passengerParkingLotSupplyRatio;
    public float employeeParkingLotSupplyRatio;

    [Header("Demand stats")]
    public float busDemandRatio;

    /// <summary>
    /// Each demand ratio is a stop type's share of all queuers. The three add up to 1 when anyone
    /// is queuing and are all 0 otherwise.
    /// </summary>
    public float taxiDemandRatio;
    public float personCarDemandRatio;

    [Header("Spawn stats")]
    public float busSpawnSupplyRatio;

    /// <summary>
    /// Spawn supply ratios weight stop counts (.x) and parking. The supply-based branch of
    /// SpawnGenericTraffic uses them as spawn chances.
    /// </summary>
    public float taxiSpawnSupplyRatio;
    public float personCarSpawnSupplyRatio;

    [Space]
    [Header("Parked car stats")]
    public float personCarParkingLotNeed;
    /// <summary>
    /// Refreshed together with the other stats. nbrParkedPassengerCars only enters the need
    /// calculation while airportOpenForPax is true.
    /// </summary>
    private int nbrParkedPassengerCars;
    private int nbrParkedEmployeeCars;

    /// <summary>
    /// Starting at 5 makes the first call increment to 6, which passes the &gt; 5 test, so stats
    /// are computed at once. After that the counter resets to 0 and every sixth call recomputes.
    /// With spawn delays of 0.5 to 5 seconds, that is a refresh roughly every 3 to 30 seconds.
    /// </summary>
    private int transitStructureUpdateCount = 5;
    private bool airportOpenForPax;

    private const float PARKING_LOT_SPACES = 28f;

    /// <summary>
    /// Updates any provided available transit resource counters
    /// </summary>
    private void UpdateTransitStructureStats()
    {
        // Everything below reads BuildingController only on refresh calls. Between refreshes,
        // callers see the values from the last refresh.
        transitStructureUpdateCount++;
        if (transitStructureUpdateCount > 5)
        {
            // Only the .x component of the subway entrance count is kept.
            nbrSubwayEntrances = Singleton<BuildingController>.Instance.GetNbrOfSpecificAvailableStructureTypesInWorld(Enums.StructureType.SubwayEntrance, false, false, false).x;
            nbrBusStops = Singleton<BuildingController>.Instance.GetNbrOfSpecificAvailableStructureTypesInWorld(Enums.StructureType.BusStop, true, false, false);
            nbrTaxiStops = Singleton<BuildingController>.Instance.GetNbrOfSpecificAvailableStructureTypesInWorld(Enums.StructureType.TaxiStop, true, false, false);
            nbrCarStops = Singleton<BuildingController>.Instance.GetNbrOfSpecificAvailableStructureTypesInWorld(Enums.StructureType.CarStop, true, false, false);
            nbrParkingLots = Singleton<BuildingController>.Instance.GetNbrOfSpecificAvailableStructureTypesInWorld(Enums.StructureType.PersonCarParkingLot, true, true, true);

            nbrBusStopQueuers = Singleton<BuildingController>.Instance.GetNbrOfSpeficiTransitStructureTypeQueuersInWorld(Enums.StructureType.BusStop);
            nbrTaxiStopQueuers = Singleton<BuildingController>.Instance.GetNbrOfSpeficiTransitStructureTypeQueuersInWorld(Enums.StructureType.TaxiStop);
            nbrCarStopQueuers = Singleton<BuildingController>.Instance.GetNbrOfSpeficiTransitStructureTypeQueuersInWorld(Enums.StructureType.CarStop);

            nbrParkedPassengerCars = Singleton<BuildingController>.Instance.GetNbrOfParkedVehiclesInWorld(false);
            nbrParkedEmployeeCars = Singleton<BuildingController>.Instance.GetNbrOfParkedVehiclesInWorld(true);

            // Subway entrances are weighted ×100 and bus stop .y ×5 before they enter the totals.
            // These scaled values stay in the fields until the next refresh. The spawn loop reads
            // only nbrBusStops.x, so it sees unscaled bus stop counts.
            nbrSubwayEntrances *= 100;
            nbrBusStops.y *= 5;

            int passengerTotal = nbrSubwayEntrances + nbrBusStops.y + nbrTaxiStops.y + nbrCarStops.y; //do not include service vehicle parking lot cap to not miscalculate total need, add that extra later
            // Example: 1 subway entrance (100), bus .y 2 (10), taxi .y 3 and car stop .y 1 give
            // passengerTotal 114. With parking .w 6, passengerTotalAlt is 120, so
            // passengerSubwaySupplyRatio is 100/120 ≈ 0.83 and passengerBusSupplyRatio is 10/120 ≈
            // 0.08.
            int passengerTotalAlt = passengerTotal + nbrParkingLots.w;
            int employeeTotal = passengerTotal + nbrParkingLots.z;
            // Each ratio falls back to 0 when its denominator is 0, so an airport with no transit
            // structures gets all-zero ratios instead of a division by zero.
            passengerSubwaySupplyRatio = passengerTotalAlt > 0 ? (float)nbrSubwayEntrances / passengerTotalAlt : 0;
            employeeSubwaySupplyRatio = employeeTotal > 0 ? (float)nbrSubwayEntrances / employeeTotal : 0;
            passengerBusSupplyRatio = passengerTotalAlt > 0 ? (float)nbrBusStops.y / passengerTotalAlt : 0;
            employeeBusSupplyRatio = employeeTotal > 0 ? (float)nbrBusStops.y / employeeTotal : 0;
            passengerTaxiSupplyRatio = passengerTotalAlt > 0 ? (float)nbrTaxiStops.y / passengerTotalAlt : 0;
            employeeTaxiSupplyRatio = employeeTotal > 0 ? (float)nbrTaxiStops.y / employeeTotal : 0;
            passengerCarStopSupplyRatio = passengerTotalAlt > 0 ? (float)nbrCarStops.y / passengerTotalAlt : 0;
            employeeCarStopSupplyRatio = employeeTotal > 0 ? (float)nbrCarStops.y / employeeTotal : 0;
            // The parking ratio is parked cars over lots × 140, clamped to 0..1: for example, 70
            // parked passenger cars with .w 1 gives 0.5. It is 0 when no passenger cars are parked
            // or passengerTotalAlt is 0.
            passengerParkingLotSupplyRatio = passengerTotalAlt > 0 ? nbrParkedPassengerCars > 0 ? Utils.Clamp(nbrParkedPassengerCars / (nbrParkingLots.w * 140.0f), 0,1) : 0 : 0;
            // The employee side uses 70 per lot instead of 140: for example, 35 parked employee
            // cars with .z 1 gives 0.5.
            employeeParkingLotSupplyRatio = employeeTotal > 0 ? nbrParkedEmployeeCars > 0 ? Utils.Clamp(nbrParkedEmployeeCars / (nbrParkingLots.z * 70.0f), 0, 1) : 0 : 0;

            // Requires both the airport status flag and at least one planned flight. This flag
            // decides whether the parking terms below read .x/.y or .z, and whether passenger cars
            // count as parked persons.
            airportOpenForPax = Singleton<AirportController>.Instance.AirportData.airportStatus && Singleton<AirTrafficController>.Instance.HasPlannedFlight();

            int nbrAllCarTypeParkedPersons = nbrParkedEmployeeCars + (airportOpenForPax ? nbrParkedPassengerCars : 0);
            // Without car stops, the need is all or nothing. While open for passengers it is 1 if
            // parking .y is positive, otherwise 1 if parking .z is positive, and 0 in every other
            // case.
            if (nbrCarStops.x == 0)
            {
                personCarParkingLotNeed = airportOpenForPax ? nbrParkingLots.y > 0 ? 1 : 0 : nbrParkingLots.z > 0 ? 1 : 0;
            }
            else
            {
                if ((airportOpenForPax ? nbrParkingLots.y : nbrParkingLots.z) == 0)
                {
                    personCarParkingLotNeed = 0;
                }
                else
                {
                    // Example: open for passengers, parking .x 2, 20 parked persons and 3 car
                    // stops gives available 56 − 20 = 36 and total 36 + 12 = 48, so the need is
                    // 0.75. Because total is a float, the division is floating-point rather than
                    // integer.
                    int availableSpaceSum = 28 * (airportOpenForPax ? nbrParkingLots.x : nbrParkingLots.z) - nbrAllCarTypeParkedPersons;
                    float total = availableSpaceSum + 4 * nbrCarStops.x;
                    personCarParkingLotNeed = availableSpaceSum / total; //weigh the need based on number of persons already parked and avialable space in total for parking lots
                }
            }
            transitStructureUpdateCount = 0;
        }
    }

    //used to determine possible delivery destinations
    List<Enums.StructureType> passengerTransitStructures = new List<Enums.StructureType>();

    /// <summary>
    /// Both lists are rebuilt on each spawn loop pass and always keep the order subway, bus, taxi,
    /// car stop, parking lot. That order matters in GetMostLikelyTransitStructure, where a later
    /// successful roll replaces an earlier one.
    /// </summary>
    List<Enums.StructureType> employeeTransitStructures = new List<Enums.StructureType>();

    /// <summary>
    /// Updates available transit resources
    /// </summary>
    private void UpdateAvailableTransitStructures()
    {
        // Clearing first removes types whose ratio has dropped to zero since the last pass.
        passengerTransitStructures.Clear();
        if (passengerSubwaySupplyRatio > 0) { passengerTransitStructures.Add(Enums.StructureType.SubwayEntrance); }
        if (passengerBusSupplyRatio > 0) { passengerTransitStructures.Add(Enums.StructureType.BusStop); }
        if (passengerTaxiSupplyRatio > 0) { passengerTransitStructures.Add(Enums.StructureType.TaxiStop); }
        if (passengerCarStopSupplyRatio > 0) { passengerTransitStructures.Add(Enums.StructureType.CarStop); }
        if (passengerParkingLotSupplyRatio > 0) { passengerTransitStructures.Add(Enums.StructureType.PersonCarParkingLot); }

        employeeTransitStructures.Clear();
        if (employeeSubwaySupplyRatio > 0) { employeeTransitStructures.Add(Enums.StructureType.SubwayEntrance); }
        if (employeeBusSupplyRatio > 0) { employeeTransitStructures.Add(Enums.StructureType.BusStop); }
        if (employeeTaxiSupplyRatio > 0) { employeeTransitStructures.Add(Enums.StructureType.TaxiStop); }
        if (employeeCarStopSupplyRatio > 0) { employeeTransitStructures.Add(Enums.StructureType.CarStop); }
        if (employeeParkingLotSupplyRatio > 0) { employeeTransitStructures.Add(Enums.StructureType.PersonCarParkingLot); }
    }

    public bool ParkingLotWithCarsExist(Enums.PersonType personType)
    {
        // Passengers are checked against parking .w and every other person type against .z. Both
        // values are from the last stats refresh, so they can lag by up to five spawn loop passes.
        return personType == Enums.PersonType.Passenger ? nbrParkingLots.w > 0 : nbrParkingLots.z > 0;
    }

    /// <summary>
    /// Returns a structure the person will be most likely accessing for their personal transportation, falls back on nearest node entrance tunnel exit point
    /// </summary>
    /// <returns></returns>
    private Enums.StructureType GetMostLikelyTransitStructure(Enums.PersonType personType, Enums.EmployeeType employeeType, Enums.StructureType structureTypeToIgnore, ref List<Enums.StructureType> structureTypes)
    {
        // Starts from the airport's default for this person and employee type, then rolls each
        // listed type except structureTypeToIgnore. The last successful roll wins. For example,
        // with [SubwayEntrance, BusStop, TaxiStop], if the subway and taxi rolls succeed the
        // result is TaxiStop; if no roll succeeds the default is returned. The list passed by ref
        // is only read.
        Enums.StructureType mostLikelyStructure = Singleton<AirportController>.Instance.GetDefaultTransitStructureType(personType, employeeType);

        //try to upgrade to a more preferred one
        for (int s = 0; s < structureTypes.Count; s++)
        {
            if (structureTypes[s] != structureTypeToIgnore && IsTransitStructureLikely(personType, structureTypes[s]))
            {
                mostLikelyStructure = structureTypes[s];
            }
        }
        return mostLikelyStructure;
    }

    /// <summary>
    /// Chance based on a weighted ratio how likely it is to find a structure of the given type at this airport
    /// </summary>
    /// <param name="transitStructure"></param>
    /// <returns></returns>
    private bool IsTransitStructureLikely(Enums.PersonType personType, Enums.StructureType transitStructure)
    {
        // Passenger uses the passenger ratio, and every other person type uses the employee ratio.
        // Structure types outside the five transit types always return false.
        switch (transitStructure)
        {
            case Enums.StructureType.SubwayEntrance:
                return Utils.ChanceOccured(personType == Enums.PersonType.Passenger ? passengerSubwaySupplyRatio : employeeSubwaySupplyRatio);
            case Enums.StructureType.BusStop:
                return Utils.ChanceOccured(personType == Enums.PersonType.Passenger ? passengerBusSupplyRatio : employeeBusSupplyRatio);
            case Enums.StructureType.TaxiStop:
                return Utils.ChanceOccured(personType == Enums.PersonType.Passenger ? passengerTaxiSupplyRatio : employeeTaxiSupplyRatio);
            case Enums.StructureType.CarStop:
                return Utils.ChanceOccured(personType == Enums.PersonType.Passenger ? passengerCarStopSupplyRatio : employeeCarStopSupplyRatio);
            case Enums.StructureType.PersonCarParkingLot:
                return Utils.ChanceOccured(personType == Enums.PersonType.Passenger ? passengerParkingLotSupplyRatio : employeeParkingLotSupplyRatio);
            default:
                return false;
        }
    }

    private IEnumerator SpawnGenericTraffic()
    {
        // Polled once per frame until loading finishes, so the stats below are never computed
        // against a partly loaded world.
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }

        // Flips between demand-based selection (false) and supply-based selection (true). It only
        // flips on passes where a person-transfer need exists, so passes without a need leave the
        // alternation where it was.
        bool alternateSpawn = false;
        while (true)
        {
            UpdateTransitStructureStats();
            UpdateAvailableTransitStructures();

            // Demand ratio example: 5 bus queuers, 3 taxi and 2 car give 0.5, 0.3 and 0.2.
            totalNbrTransitStructureQueuers = nbrBusStopQueuers + nbrTaxiStopQueuers + nbrCarStopQueuers;
            busDemandRatio = totalNbrTransitStructureQueuers > 0 ? (float)nbrBusStopQueuers / totalNbrTransitStructureQueuers : 0;
            taxiDemandRatio = totalNbrTransitStructureQueuers > 0 ? (float)nbrTaxiStopQueuers / totalNbrTransitStructureQueuers : 0;
            personCarDemandRatio = totalNbrTransitStructureQueuers > 0 ? (float)nbrCarStopQueuers / totalNbrTransitStructureQueuers : 0;

            int busTotal = nbrBusStops.x;
            int taxiTotal = nbrTaxiStops.x;
            int carstopTotal = nbrCarStops.x;
            // While open for passengers, each parking lot .x counts 5 times. Otherwise raw parking
            // .z is used.
            int parkinglotTotal = airportOpenForPax ? nbrParkingLots.x * 5 : nbrParkingLots.z;
            totalNbrTransitStructures = busTotal + taxiTotal + carstopTotal + parkinglotTotal;
            busSpawnSupplyRatio = totalNbrTransitStructures > 0 ? (float)busTotal / totalNbrTransitStructures : 0;
            taxiSpawnSupplyRatio = totalNbrTransitStructures > 0 ? (float)taxiTotal / totalNbrTransitStructures : 0;
            // Car stops add to the person car ratio only while open for passengers, but they are
            // always part of the total. Example: bus 2, taxi 1, car stop 1 and parking .x 2 while
            // open gives parking 10 and total 14, so bus 2/14 ≈ 0.14, taxi 1/14 ≈ 0.07 and person
            // car 11/14 ≈ 0.79.
            personCarSpawnSupplyRatio = totalNbrTransitStructures > 0 ? (float)(airportOpenForPax ? parkinglotTotal + carstopTotal : parkinglotTotal) / totalNbrTransitStructures : 0;

            // Fewer than 5 structures waits 5 s, fewer than 10 waits 2.5 s, fewer than 25 waits 1
            // s, and 25 or more waits 0.5 s. For example, a total of 14 gives 1 s.
            float spawnDelay = totalNbrTransitStructures < 5 ? 5 : totalNbrTransitStructures < 10 ? 2.5f : totalNbrTransitStructures < 25 ? 1 : 0.5f;

            // Counts operated person cars, minibuses and buses. Once this reaches 100, no new
            // person vehicle is queued.
            int amountOfValidVehicles = 0;
            for (int v = 0; v < allVehiclesArray.Length; v++)
            {
                VehicleModel vehicleModel = allVehiclesArray.array[v].vehicleModel;
                if ((vehicleModel.vehicleType == Enums.VehicleType.PersonCar || vehicleModel.vehicleType == Enums.VehicleType.MiniBus || vehicleModel.vehicleType == Enums.VehicleType.Bus) && vehicleModel.isOperated)
                {
                    amountOfValidVehicles++;
                }
            }

            // Reset on every pass. If the type is still Unspecified after selection, nothing is
            // spawned this pass.
            Enums.VehicleType vehicleType = Enums.VehicleType.Unspecified;
            Enums.VehicleSubType vehicleSubType = Enums.VehicleSubType.Unspecified;

            bool personDeliveryNeedExist = Singleton<AirportController>.Instance.NeedToTransferPersonsWithAirportExist();
            if(personDeliveryNeedExist)
            {
                tempVehicleObject = null;
                bool airportIsOpen = Singleton<AirportController>.Instance.AirportData.airportStatus;
                bool spawnParkedCar = false;

                if (!alternateSpawn)
                {
                    if (vehicleType == Enums.VehicleType.Unspecified)
                    {
                        if (busDemandRatio > 0 || taxiDemandRatio > 0 || personCarDemandRatio > 0)
                        {
                            // The three rolls are independent and applied in order, so a later hit
                            // overwrites an earlier one: a car hit beats a taxi hit, which beats a
                            // bus hit. The car branch does not reset vehicleSubType, so a taxi hit
                            // followed by a car hit produces a PersonCar with subtype Taxi.
                            if (Utils.ChanceOccured(busDemandRatio))
                            {
                                vehicleType = Enums.VehicleType.Bus;
                            }

                            if (Utils.ChanceOccured(taxiDemandRatio))
                            {
                                // A taxi is a PersonCar 75% of the time and a MiniBus 25% of the
                                // time.
                                vehicleType = Utils.ChanceOccured(0.75f) ? Enums.VehicleType.PersonCar : Enums.VehicleType.MiniBus;
                                vehicleSubType = Enums.VehicleSubType.Taxi;
                            }

                            if (Utils.ChanceOccured(personCarDemandRatio))
                            {
                                vehicleType = Utils.ChanceOccured(0.9f) ? Enums.VehicleType.PersonCar : Enums.VehicleType.MiniBus;
                            }
                        }
                    }

                    alternateSpawn = true;
                }
                else
                {
                    if (vehicleType == Enums.VehicleType.Unspecified && personDeliveryNeedExist)
                    {
                        //Limit chance for unintended spawns if no destination is provides a specific AI destination
                        if (Utils.ChanceOccured(0.66f))
                        {
                            // This whole supply-based block is reached in only 66% of the passes
                            // that take this branch. Inside it, the same overwrite order applies
                            // as in the demand branch.
                            if (Utils.ChanceOccured(busSpawnSupplyRatio))
                            {
                                vehicleType = Enums.VehicleType.Bus;
                            }

                            if (Utils.ChanceOccured(taxiSpawnSupplyRatio))
                            {
                                vehicleType = Utils.ChanceOccured(0.75f) ? Enums.VehicleType.PersonCar : Enums.VehicleType.MiniBus;
                                vehicleSubType = Enums.VehicleSubType.Taxi;
                            }

                            if (Utils.ChanceOccured(personCarSpawnSupplyRatio))
                            {
                                vehicleType = Utils.ChanceOccured(0.9f) ? Enums.VehicleType.PersonCar : Enums.VehicleType.MiniBus;
                                // Decides whether this person car counts against the parking cap
                                // rather than the stop cap when the limit is checked below.
                                spawnParkedCar = Utils.ChanceOccured(personCarParkingLotNeed);
                            }

                            //need to manually check for this to open it up for spawn
                            if (airportIsOpen && Utils.ChanceOccured(personCarParkingLotNeed) && Utils.ChanceOccured(0.25f))
                            {
                                // Reached only when the airport status flag is set, on a
                                // parking-need roll times a 25% roll: with a need of 0.75 that is
                                // 0.1875. It replaces any earlier pick with a parked car. This
                                // checks airportIsOpen, not airportOpenForPax.
                                vehicleType = Utils.ChanceOccured(0.9f) ? Enums.VehicleType.PersonCar : Enums.VehicleType.MiniBus;
                                spawnParkedCar = true;
                            }
                        }
                    }

                    alternateSpawn = false;
                }

                if (vehicleType != Enums.VehicleType.Unspecified)
                {
                    // The cap compares operated vehicles in the world plus queued vehicles, both
                    // matched on exact type and subtype, against the structure count for that
                    // type.
                    int amountOfSpecificVehicleTypesAndSubTypesInWorld = GetNbrOfVehiclesInWorldByTypes(vehicleType, vehicleSubType, true);
                    int amountOfSpecificVehicleTypesAndSubTypesInQueue = GetNbrOfVehiclesInQueueByTypes(vehicleType, vehicleSubType);

                    // Example: with bus stop .x 2, one operated bus and one queued bus, 1 + 1 is
                    // not below 2, so nothing spawns. Parked cars are capped at 5 per parking lot
                    // (.x while open, .z otherwise), and taxis at the taxi stop count.
                    int geospatialMax = 0;
                    if (vehicleType == Enums.VehicleType.Bus)
                    {
                        geospatialMax = nbrBusStops.x;
                    }
                    else if (vehicleType == Enums.VehicleType.PersonCar || vehicleType == Enums.VehicleType.MiniBus)
                    {
                        if (!spawnParkedCar)
                        {
                            geospatialMax = vehicleSubType == Enums.VehicleSubType.Taxi ? nbrTaxiStops.x : nbrCarStops.x;
                        }
                        else
                        {
                            geospatialMax = (airportOpenForPax ? nbrParkingLots.x : nbrParkingLots.z) * 5;
                        }
                    }

                    if (amountOfValidVehicles < 100 && amountOfSpecificVehicleTypesAndSubTypesInWorld + amountOfSpecificVehicleTypesAndSubTypesInQueue < geospatialMax)
                    {
                        // Person-carrying spawns always go to the back of the queue without
                        // priority, with pickUpOnly false.
                        SpawnVehicle(vehicleType, vehicleSubType, Enums.DeliveryContentType.Person, false);
                    }
                }
            }

            // The delay was chosen earlier in the pass, so the loop waits the same time whether or
            // not anything was spawned.
            yield return new WaitForSeconds(spawnDelay);
        }
    }

    private void SpawnVehicle(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType, Enums.DeliveryContentType deliveryContentType, bool pickUpOnly)
    {
        // SpawnVehicleGameObject returns null for types it has no case for. Only types
        // SpawnGenericTraffic can pick (Bus, PersonCar, MiniBus) are passed here.
        VehicleController vehicle = SpawnVehicleGameObject(vehicleType, vehicleSubType).GetComponent<VehicleController>();
        vehicle.Initialize();
        // Type and subtype are written onto the model after Initialize. The vehicle is then
        // registered and queued in a single call.
        vehicle.vehicleModel.vehicleType = vehicleType;
        vehicle.vehicleModel.vehicleSubType = vehicleSubType;
        AddVehicleToSpawnQueue(vehicle, false, deliveryContentType, pickUpOnly);
    }

    public void SpawnVehicleInstantly(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType = Enums.VehicleSubType.Unspecified, Enums.DeliveryContentType deliveryContentType = Enums.DeliveryContentType.Unspecified)
    {
        // Cleared so that a FluidSupplyTruck request failing its checkpoint test, or any type
        // outside the three cases, hits the early return below.
        tempVehicleObject = null;
        Transform folderTransform = FolderController.Instance.GetSceneRootTransform();
        switch (vehicleType)
        {
            case Enums.VehicleType.Bus:
            case Enums.VehicleType.ContractorShuttle:
                tempVehicleObject = SpawnVehicleGameObject(Enums.VehicleType.Bus, vehicleSubType);
                break;
            case Enums.VehicleType.DeliveryTruck:
                tempVehicleObject = SpawnVehicleGameObject(Enums.VehicleType.DeliveryTruck, vehicleSubType);
                break;
            case Enums.VehicleType.FluidSupplyTruck:
                // A fluid supply truck needs a connected vehicle checkpoint and either a fuel
                // depot or a deicing fluid depot. On success, the checkpoint notification is
                // removed. Otherwise the notification is shown and nothing spawns.
                if (Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint() && (Singleton<AirportController>.Instance.hasFuelDepot || Singleton<AirportController>.Instance.hasDeicingFluidDepot))
                {
                    // Unlike the other two cases, this instantiates the prefab directly and only
                    // deactivates it. The position is not reset to the origin.
                    tempVehicleObject = Instantiate(GetVehiclePrefab(Enums.VehicleType.FluidSupplyTruck, vehicleSubType), folderTransform);
                    tempVehicleObject.SetActive(false);

                    Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.VehicleCheckpointNotBuilt);
                }
                else
                {
                    Singleton<NotificationController>.Instance.SpawnNotification(Enums.NotificationType.VehicleCheckpointNotBuilt, default(Vector3), false, null, LocalizationManager.GetLocalizedValue("TrafficController.cs.key.11"), Enums.NotificationOnClickAction.None);
                }
                break;
        }

        if (tempVehicleObject == null) { return; }

        VehicleController vehicle = tempVehicleObject.GetComponent<VehicleController>();
        vehicle.Initialize();
        vehicle.vehicleModel.vehicleType = vehicleType;
        vehicle.vehicleModel.vehicleSubType = vehicleSubType;
        if (vehicleType == Enums.VehicleType.FluidSupplyTruck) { vehicle.vehicleModel.variationIndex = 1; }
        // Queued with priority, so the vehicle spawns right after the current queue head.
        AddVehicleToSpawnQueue(tempVehicleObject.GetComponent<VehicleController>(), true, deliveryContentType);
    }

    public void AddVehicleToSpawnQueue(VehicleController vehicle, bool prioritize, Enums.DeliveryContentType deliveryContentType = Enums.DeliveryContentType.Unspecified, bool pickUpOnly = false)
    {
        // The vehicle is registered before it is queued, so lookups and world counts include it
        // while it waits.
        AddVehicleToList(vehicle);
        if (!prioritize)
        {
            vehicleQueue.Add(Tuple.Create(vehicle, deliveryContentType, pickUpOnly));
        }
        else
        {
            // With an empty queue the entry goes to index 0. Otherwise it goes to index 1: for
            // example, [A, B] plus prioritized P becomes [A, P, B].
            vehicleQueue.Insert(vehicleQueue.Count > 0 ? 1 : 0, Tuple.Create(vehicle, deliveryContentType, pickUpOnly));
        }
    }

    private IEnumerator SpawnQueuedVehicles()
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }
        // After loading, the loop waits a further 5 seconds before handling any queue entry.
        yield return new WaitForSeconds(5);

        while (true)
        {
            // Handles at most one entry every 0.25 to 0.5 seconds, which is roughly two to four
            // vehicles per second.
            if (vehicleQueue.Count > 0 && spawnVehicles)
            {
                var spawnItem = vehicleQueue[0];

                var vehicle = spawnItem.Item1;
                var contentType = spawnItem.Item2;
                var pickUpOnly = spawnItem.Item3;

                // The entry is removed before the tunnel search. A vehicle that finds no tunnel is
                // not retried; it is destroyed in the else branch.
                vehicleQueue.RemoveAt(0);

                // Unity's overloaded equality makes a destroyed vehicle compare equal to null.
                // Entries whose vehicle was destroyed while queued, for example through
                // ReturnVehicle, are therefore dropped here.
                if (vehicle != null)
                {
                    // isOwnedByAirport is passed as the availability override, so airport-owned
                    // vehicles skip the 2.5-minute spacing test in IsTargetPointAvailable.
                    WorldEntranceTunnel worldEntranceTunnel = GetWorldEntranceTunnel(Enums.TravelDirection.Arrival, null, vehicle.vehicleModel.vehicleType, vehicle.vehicleModel.vehicleSubType, vehicle.vehicleModel.isOwnedByAirport, contentType, pickUpOnly);
                    if (worldEntranceTunnel != null)
                    {
                        // The vehicle enters the road already at its model's top speed.
                        vehicle.currentSpeed = vehicle.vehicleModel.topSpeed;
                        if (vehicle.vehicleModel.isOwnedByAirport && Singleton<AirportController>.Instance.AirportData.autoAssignVehicles)
                        {
                            Singleton<JobTaskController>.Instance.TryAssignJobTaskAgentToPreferredTerminal(vehicle as ServiceVehicleController);
                        }

                        // Positioning comes before Launch, so the vehicle starts at the tunnel's
                        // arrival point and not at the origin where it was instantiated.
                        AssignVehicleToWorldTunnelEntrance(worldEntranceTunnel, vehicle);
                        vehicle.Launch();
                    }
                    else
                    {
                        // Releases nodes and notifications, removes the vehicle from the registry
                        // and destroys it.
                        ReturnVehicle(vehicle);
                    }
                }
            }
            yield return new WaitForSeconds(Utils.RandomRangeF(0.25f, 0.5f));
        }
    }

    #endregion

    #region WorldEntranceTunnel related functions

    /// <summary>
    /// Assigns a vehicle to a given worldEntranceTunnel
    /// </summary>
    /// <param name="worldEntranceTunnel"></param>
    /// <param name="vehicle"></param>
    public void AssignVehicleToWorldTunnelEntrance(WorldEntranceTunnel worldEntranceTunnel, VehicleController vehicle)
    {
        // The tunnel reference ID is stored on the vehicle only for tunnels whose TravelDirection
        // is Unspecified. The floor, a random arrival point's position and rotation, the public
        // road type and isAtAirport false are set every time.
        if (worldEntranceTunnel.TravelDirection == Enums.TravelDirection.Unspecified)
        {
            vehicle.vehicleModel.entranceTunnelReferenceID = worldEntranceTunnel.ReferenceID;
        }
        vehicle.Floor = worldEntranceTunnel.Floor;
        Transform entryExitPoint = worldEntranceTunnel.GetRandomEntryExitPoint(Enums.TravelDirection.Arrival);
        vehicle.transform.position = entryExitPoint.transform.position;
        vehicle.transform.eulerAngles = entryExitPoint.transform.eulerAngles;
        vehicle.vehicleModel.roadType = Enums.RoadType.PublicRoad;
        vehicle.vehicleModel.isAtAirport = false;
    }

    public void AddWorldEntranceTunnel(WorldEntranceTunnel worldEntranceTunnel)
    {
        // There is no duplicate check. If a tunnel is added twice, it appears twice in the search
        // order of GetWorldEntranceTunnel.
        worldEntranceTunnels.Add(worldEntranceTunnel);
    }

    public void RemoveWorldEntranceTunnel(WorldEntranceTunnel worldEntranceTunnel)
    {
        // List.Remove drops only the first matching entry.
        worldEntranceTunnels.Remove(worldEntranceTunnel);
    }

    /// <summary>
    /// Returns a random available/preferred entrance tunnel or null if not found
    /// </summary>
    /// <param name="direction"></param>
    /// <param name="unreachableWorldEntranceTunnels">for pathing when some are deemed function blocked</param>
    /// <returns></returns>
    public WorldEntranceTunnel GetWorldEntranceTunnel(Enums.TravelDirection direction, List<WorldEntranceTunnel> unreachableWorldEntranceTunnels = null, Enums.VehicleType vehicleType = Enums.VehicleType.All, Enums.VehicleSubType vehicleSubType = Enums.VehicleSubType.Unspecified, bool overrideAvailabilityCheck = false, Enums.DeliveryContentType deliveryContentType = Enums.DeliveryContentType.Unspecified, bool pickUpOnly = false)
    {
        // Scans every tunnel once, in a rotation that starts after a random index. For example,
        // with 3 tunnels and a random start of 1, the order is 2, 0, 1. The first tunnel passing
        // every filter is returned. An empty list skips the loop and returns null.
        int loopCount = 0;
        int max = worldEntranceTunnels.Count;
        int index = Utils.RandomIndexInCollection(worldEntranceTunnels);

        bool hasSpecificVehicle = vehicleType != Enums.VehicleType.All;
        // The shipment-site filter applies only when a specific vehicle type was given and
        // IsVehicleTypeExpectedToDeliverShipment accepts it.
        bool needieShipmentSite = hasSpecificVehicle && IsVehicleTypeExpectedToDeliverShipment(vehicleType, vehicleSubType);

        if (!overrideAvailabilityCheck)
        {
            // Contractor shuttles, and any delivery whose content is neither Unspecified nor
            // Person, also skip the spacing test, whatever the caller passed.
            overrideAvailabilityCheck = vehicleType == Enums.VehicleType.ContractorShuttle || (deliveryContentType != Enums.DeliveryContentType.Unspecified && deliveryContentType != Enums.DeliveryContentType.Person);
        }

        while (loopCount < max)
        {
            loopCount++;
            index++;

            if (index >= max)
            {
                index = 0;
            }

            WorldEntranceTunnel worldEntranceTunnel = worldEntranceTunnels[index];

            // Tunnels that are null, unusable in this direction or not yet built are skipped
            // before the more costly structure checks.
            if (worldEntranceTunnel == null || !worldEntranceTunnel.CanUse(direction) || !worldEntranceTunnel.isBuilt) { continue; }

            if (hasSpecificVehicle && !worldEntranceTunnel.IsConnectedToVehicleCompatibleStructure(vehicleType, vehicleSubType, deliveryContentType, pickUpOnly)) { continue; }

            if (needieShipmentSite && !worldEntranceTunnel.IsConnectedToStructureAwaitingShipment(deliveryContentType)) { continue; }

            EntryExitPointPair entryExitPointPair = worldEntranceTunnel.EntryExitPointPair;

            if (overrideAvailabilityCheck)
            {
                if (IsWorldEntranceTunnelAccessible(worldEntranceTunnel, unreachableWorldEntranceTunnels))
                {
                    return worldEntranceTunnel;
                }
            }
            else
            {
                // IsTargetPointAvailable runs first and records the spawn time whenever it passes.
                // With && short-circuiting, swapping the two tests would make the time be recorded
                // only for tunnels that are also reachable.
                if (IsTargetPointAvailable(direction, entryExitPointPair) && IsWorldEntranceTunnelAccessible(worldEntranceTunnel, unreachableWorldEntranceTunnels))
                {
                    return worldEntranceTunnel;
                }
            }
        }

        return null;
    }

    private bool IsWorldEntranceTunnelAccessible(WorldEntranceTunnel worldEntranceTunnel, List<WorldEntranceTunnel> unreachableWorldEntranceTunnels = null)
    {
        // A null or empty exclusion list accepts every tunnel.
        return unreachableWorldEntranceTunnels == null || unreachableWorldEntranceTunnels.Count == 0 || !unreachableWorldEntranceTunnels.Contains(worldEntranceTunnel);
    }

    /// <summary>
    /// Returns a worldEntranceTunnel that leads to the given structureReferenceID, if one exists
    /// </summary>
    /// <param name="structureReferenceID"></param>
    /// <param name="travelDirection"></param>
    /// <returns></returns>
    public WorldEntranceTunnel GetStructureConnectedWorldEntranceTunnel(string structureReferenceID, Enums.TravelDirection travelDirection)
    {
        // Tunnels are checked in list order, so when several tunnels reach the structure, the
        // earliest usable one is returned. CanUse is tested per structure inside the inner loop.
        WorldEntranceTunnel worldEntranceTunnel = null;
        for (int t = 0; t < worldEntranceTunnels.Count; t++)
        {
            worldEntranceTunnel = worldEntranceTunnels[t];
            if (worldEntranceTunnel == null) { continue; }
            for (int s = 0; s < worldEntranceTunnel.reachableStructures.Count; s++)
            {
                PlaceableStructure structure = worldEntranceTunnel.reachableStructures[s];

                if (structure == null) { continue; }

                if (worldEntranceTunnel.CanUse(travelDirection) && structure.ReferenceID.Equals(structureReferenceID))
                {
                    return worldEntranceTunnel;
                }
            }
        }
        // After an unsuccessful search this returns null.
        // Callers can use a non-null result to tell that a match was found.
        return null;
    }

    public bool IsNearAnyWorldEntranceTunnelExitPoint(Vector2 vehiclePosition)
    {
        // Any exit point within 5 units in 2D counts. The first match returns true.
        for (int w = 0; w < worldEntranceTunnels.Count; w++)
        {
            if (Utils.GetDistance2D(worldEntranceTunnels[w].EntryExitPointPair.exitPoint.position, vehiclePosition) < 5) { return true; }
        }
        return false;
    }

    #endregion

    #region Vehicle related functions

    public int GetNbrOfVehiclesInQueueByType(Enums.VehicleType vehicleType)
    {
        // Matches on vehicle type only, whatever the subtype.
        int vehiclesOfQueueCount = 0;
        for (int v = 0; v < vehicleQueue.Count; v++)
        {
            if (vehicleQueue[v].Item1.vehicleModel.vehicleType == vehicleType)
            {
                vehiclesOfQueueCount++;
            }
        }
        return vehiclesOfQueueCount;
    }

    public int GetNbrOfVehiclesInQueueByTypes(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType = Enums.VehicleSubType.Unspecified)
    {
        // Exact match on both type and subtype. With the default subtype Unspecified, taxis and
        // other subtyped vehicles are not counted.
        int vehiclesOfQueueCount = 0;
        for (int v = 0; v < vehicleQueue.Count; v++)
        {
            if (vehicleQueue[v].Item1.vehicleModel.vehicleType == vehicleType &&
                vehicleQueue[v].Item1.vehicleModel.vehicleSubType == vehicleSubType)
            {
                vehiclesOfQueueCount++;
            }
        }
        return vehiclesOfQueueCount;
    }

    public int GetNbrOfVehiclesInQueueByTypesAlt(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType)
    {
        // The Alt variants count a vehicle when its subtype equals the requested one or is
        // Unspecified. For example, querying (DeliveryTruck, HazardousHauler) counts queued trucks
        // with either subtype, while the exact variant counts only HazardousHauler.
        int vehiclesOfQueueCount = 0;
        for (int v = 0; v < vehicleQueue.Count; v++)
        {
            if (vehicleQueue[v].Item1.vehicleModel.vehicleType == vehicleType)
            {
                if (vehicleQueue[v].Item1.vehicleModel.vehicleSubType == Enums.VehicleSubType.Unspecified ||
                    vehicleQueue[v].Item1.vehicleModel.vehicleSubType == vehicleSubType)
                {
                    vehiclesOfQueueCount++;
                }
            }
        }
        return vehiclesOfQueueCount;
    }

    public int GetNbrOfDeliveryVehiclesInQueueByTypesAlt(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType)
    {
        // Same matching as the Alt variant, but only vehicles implementing IDeliveryVehicle that
        // are not leaving the airport are counted.
        int vehiclesOfQueueCount = 0;
        for (int v = 0; v < vehicleQueue.Count; v++)
        {
            if (vehicleQueue[v].Item1.vehicleModel.vehicleType == vehicleType)
            {
                if (vehicleQueue[v].Item1.vehicleModel.vehicleSubType == Enums.VehicleSubType.Unspecified ||
                    vehicleQueue[v].Item1.vehicleModel.vehicleSubType == vehicleSubType)
                {
                    if (vehicleQueue[v].Item1 is IDeliveryVehicle deliveryVehicle && !deliveryVehicle.IsLeavingAirport)
                    {
                        vehiclesOfQueueCount++;
                    }
                }
            }
        }
        return vehiclesOfQueueCount;
    }

    //returns the amount of vehicles of the specific type that are in the world
    public int GetNbrOfVehiclesInWorldByType(Enums.VehicleType vehicleType, bool requireOperation = false, int terminalNbr = 0)
    {
        // terminalNbr 0 counts every vehicle of the type. Any other value counts only vehicles
        // whose model is a ServiceVehicleModel assigned to that terminal; other models never count
        // in that case.
        int vehicleOfTypeCount = 0;
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            VehicleModel vehicleModel = allVehiclesArray.array[v].vehicleModel;
            if (!requireOperation || vehicleModel.isOperated)
            {
                if (vehicleModel.vehicleType == vehicleType)
                {
                    if (terminalNbr == 0)
                    {
                        vehicleOfTypeCount++;
                    }
                    else
                    {
                        if (vehicleModel is ServiceVehicleModel serviceVehicle && serviceVehicle.assignedTerminalNbr == terminalNbr)
                        {
                            vehicleOfTypeCount++;
                        }
                    }
                }
            }
        }
        return vehicleOfTypeCount;
    }

    public int GetNbrOfVehiclesInWorldByTypes(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType = Enums.VehicleSubType.Unspecified, bool requireOperation = false)
    {
        // With requireOperation false, vehicles still waiting in vehicleQueue are counted too,
        // since they are registered as soon as they are queued.
        int vehiclesOfTypeCount = 0;
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            if (!requireOperation || allVehiclesArray.array[v].vehicleModel.isOperated)
            {
                if (allVehiclesArray.array[v].vehicleModel.vehicleType == vehicleType &&
                    allVehiclesArray.array[v].vehicleModel.vehicleSubType == vehicleSubType)
                {
                    vehiclesOfTypeCount++;
                }
            }
        }
        return vehiclesOfTypeCount;
    }

    public int GetNbrOfVehiclesInWorldByTypesAlt(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType, bool requireOperation=false)
    {
        // Same subtype matching as GetNbrOfVehiclesInQueueByTypesAlt, applied to registered
        // vehicles.
        int vehiclesOfTypeCount = 0;
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            if (!requireOperation || allVehiclesArray.array[v].vehicleModel.isOperated)
            { 
                if (allVehiclesArray.array[v].vehicleModel.vehicleType == vehicleType)
                {
                    if (allVehiclesArray.array[v].vehicleModel.vehicleSubType == Enums.VehicleSubType.Unspecified ||
                        allVehiclesArray.array[v].vehicleModel.vehicleSubType == vehicleSubType)
                    {
                        vehiclesOfTypeCount++;
                    }
                }
            }
        }
        return vehiclesOfTypeCount;
    }

    public int GetNbrOfDeliveryVehiclesInWorldByTypesAlt(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType)
    {
        // Has no operation filter. Delivery vehicles that are leaving are excluded.
        int vehiclesOfTypeCount = 0;
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            if (allVehiclesArray.array[v].vehicleModel.vehicleType == vehicleType)
            {
                if (allVehiclesArray.array[v].vehicleModel.vehicleSubType == Enums.VehicleSubType.Unspecified ||
                    allVehiclesArray.array[v].vehicleModel.vehicleSubType == vehicleSubType)
                {
                    if (allVehiclesArray.array[v] is IDeliveryVehicle deliveryVehicle && !deliveryVehicle.IsLeavingAirport)
                    {
                        vehiclesOfTypeCount++;
                    }
                }
            }
        }
        return vehiclesOfTypeCount;
    }

    public int GetNbrOfOwnedVehiclesInWorld()
    {
        // Counts every registered ServiceVehicleController. isOwnedByAirport is not checked.
        int vehiclesCount = 0;
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            if (allVehiclesArray.array[v] is ServiceVehicleController) { vehiclesCount++; }
        }

        return vehiclesCount;
    }

    public bool CheckIfVehicleExistsInWorld(Enums.VehicleType vehicleType)
    {
        // Counts any registered vehicle of the type, operated or not, on any terminal.
        return GetNbrOfVehiclesInWorldByType(vehicleType) > 0;
    }

    /// <summary>
    /// Destroys the vehicleGameObject and unoccupies all rng nodes
    /// </summary>
    /// <param name="vehicle"></param>
    public void ReturnVehicle(VehicleController vehicle)
    {
        // Nodes and notifications are released while the vehicle is still valid. It leaves the
        // registry before Destroy, so counts stop including it right away. Any vehicleQueue entry
        // is not removed here; SpawnQueuedVehicles drops it later through its null check.
        vehicle.ReleaseAllNodes();
        Singleton<NotificationController>.Instance.RemoveAllInvestigatableObjectNotifications(vehicle.ReferenceBytes);
        RemoveVehicleFromList(vehicle);
        Destroy(vehicle.gameObject);
    }

    public bool HasFuelTruckWithContent(Enums.VehicleType vehicleType)
    {
        // Works for any vehicle type passed in, not only fuel trucks. It returns on the first
        // vehicle whose GetGoodsLoadPercentage is above 0.1.
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            if (allVehiclesArray.array[v].vehicleModel.vehicleType == vehicleType &&
                allVehiclesArray.array[v].GetGoodsLoadPercentage() > 0.1f)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region Helpfunctions

    /// <summary>
    /// Checks for the tiem passed since the target position has been last set
    /// </summary>
    /// <param name="entryExitPointPair"></param>
    /// <returns></returns>
    private bool IsTargetPointAvailable(Enums.TravelDirection direction, EntryExitPointPair entryExitPointPair)
    {
        // Departures are never throttled. Arrivals at the same entry and exit pair need at least
        // 2.5 minutes of continuous game time between spawns.
        if (direction != Enums.TravelDirection.Arrival) { return true; }

        //time in minutes since last spawned
        TimeSpan gapTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime() - entryExitPointPair.timeLastSpawned;
        // Example: last spawn at minute 10 and now minute 12 is a 2-minute gap, so false. At
        // minute 13 the gap is 3 minutes, so true, and minute 13 becomes the new last spawn time.
        if (gapTime.TotalMinutes >= 2.5)
        {
            entryExitPointPair.timeLastSpawned = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
            return true;
        }
        return false;
    }

    public Enums.VehicleType[] GetArrayOfServiceVehicleTypes(bool includeAll)
    {
        // Lists 16 service types. A new array is built on every call.
        Enums.VehicleType[] vehicleTypes = new Enums.VehicleType[] { Enums.VehicleType.FuelTruckAvgas100LL,
                                                                    Enums.VehicleType.FuelTruckJetA1,
                                                                    Enums.VehicleType.ServiceTruck,
                                                                    Enums.VehicleType.ServiceCar,
                                                                    Enums.VehicleType.AirportPoliceCar,
                                                                    Enums.VehicleType.Ambulance,
                                                                    Enums.VehicleType.FireTruck,
                                                                    Enums.VehicleType.PushbackTruck,
                                                                    Enums.VehicleType.LargePushbackTruck,
                                                                    Enums.VehicleType.AirsideShuttleBus,
                                                                    Enums.VehicleType.BeltLoaderTruck,
                                                                    Enums.VehicleType.LargeBeltLoaderTruck,
                                                                    Enums.VehicleType.StairTruck,
                                                                    Enums.VehicleType.CateringTruck,
                                                                    Enums.VehicleType.DeicingTruck,
                                                                    Enums.VehicleType.AircraftCabinCleaningTruck,
                                                                };
        // includeAll prepends VehicleType.All at index 0 and shifts the 16 types to indices 1
        // through 16, giving 17 entries.
        if (includeAll)
        {
            var newVehicleTypes = new Enums.VehicleType[vehicleTypes.Length + 1];
            newVehicleTypes[0] = Enums.VehicleType.All;
            for (int i = 0; i < vehicleTypes.Length; i++)
            {
                newVehicleTypes[i+1] = vehicleTypes[i];
            }
            return newVehicleTypes;
        }
        return vehicleTypes;
    }

    /// <summary>
    /// Returns a free drivable node beside the given position, perpendicular to the vehicle's direction
    /// </summary>
    public RoadNode GetNearestUnoccupiedRoadNode(Vector3 referencePosition, Enums.RoadType roadType, string vehicleReferenceNbr, Enums.Direction vehicleDirection)
    {
        // Tries two spots 4 units to either side of the vehicle: across x for N/S headings and
        // across y for E/W headings, the + side first. Each spot goes through GetNearestNode,
        // which can fall back to a more distant node. A candidate is accepted only if it is
        // drivable, accessible and not occupied for this vehicle. Other directions return null.
        RoadNode node;
        switch (vehicleDirection)
        {
            case Enums.Direction.N:
            case Enums.Direction.S:
                node = GetNearestNode(new Vector3(referencePosition.x + 4, referencePosition.y, referencePosition.z), roadType);
                if (node != null && !node.nodeNonDrivable && !node.nodeNonAccessible && !node.IsOccupied(vehicleReferenceNbr, false, 1))
                {
                    return node;
                }

                node = GetNearestNode(new Vector3(referencePosition.x - 4, referencePosition.y, referencePosition.z), roadType);
                if (node != null && !node.nodeNonDrivable && !node.nodeNonAccessible && !node.IsOccupied(vehicleReferenceNbr, false, 1))
                {
                    return node;
                }
                break;
            case Enums.Direction.E:
            case Enums.Direction.W:
                node = GetNearestNode(new Vector3(referencePosition.x, referencePosition.y + 4, referencePosition.z), roadType);
                if (node != null && !node.nodeNonDrivable && !node.nodeNonAccessible && !node.IsOccupied(vehicleReferenceNbr, false, 1))
                {
                    return node;
                }

                node = GetNearestNode(new Vector3(referencePosition.x, referencePosition.y - 4, referencePosition.z), roadType);
                if (node != null && !node.nodeNonDrivable && !node.nodeNonAccessible && !node.IsOccupied(vehicleReferenceNbr, false, 1))
                {
                    return node;
                }
                break;
            default:
                return null;
        }
        return null;
    }

    /// <summary>
    /// Returns an available vehicle checkpoint near the requested position, optionally limited to those reachable from the given tunnel
    /// </summary>
    public CheckPointGateController GetPreferredVehicleCheckPoint(Vector3 requestPosition, List<string> vehicleCheckPointsToIgnore, WorldEntranceTunnel worldEntranceTunnel = null)
    {
        // Rotates through the road checkpoints from a random start. It skips null, ignored and
        // unavailable ones, and, when a tunnel is given, ones that tunnel cannot reach. It keeps
        // the closest so far. The result is null when nothing passes or when the best structure is
        // not a CheckPointGateController.
        DynamicSimpleArray<PlaceableStructure> checkPoints = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.RoadCheckPoint);
        PlaceableStructure preferredCheckPoint = null;
        float closestDistance = float.MaxValue;
        int loopIndex = 0;
        int max = checkPoints.Length;
        int index = checkPoints.GetRandomIndex();

        while (loopIndex < max)
        {
            index++;
            loopIndex++;
            if (index >= max)
            {
                index = 0;
            }

            PlaceableStructure checkPoint = checkPoints.array[index];

            if (checkPoint == null || vehicleCheckPointsToIgnore.Contains(checkPoint.ReferenceID) || !checkPoint.IsAvailable()) { continue; }

            if (worldEntranceTunnel != null && !worldEntranceTunnel.reachableStructures.Contains(checkPoint)) { continue; }

            float distance = Utils.GetDistance2D(requestPosition, checkPoint.transform.position);
            if (distance < closestDistance)
            {
                preferredCheckPoint = checkPoint;
                closestDistance = distance;
            }

            // On each candidate there is a 50% chance of returning the best point found so far.
            // The result is biased toward early random picks.
            if (Utils.ChanceOccured(0.5f))
            {
                // Example: with 4 passing candidates, all 4 are examined only if the coin flips
                // after the first three all fail, which happens 1 time in 8.
                return preferredCheckPoint as CheckPointGateController;
            }
        }

        return preferredCheckPoint as CheckPointGateController;
    }

    public VehicleController[] GetAllVehicles()
    {
        // Returns the registered vehicles as an array, including those still waiting in
        // vehicleQueue.
        return allVehiclesArray.ToArray();
    }

    public Enums.VehicleFilter GetVehicleFilterByType(Enums.VehicleType vehicleType)
    {
        // Unlisted types, including PersonCar, Bus and DeliveryTruck, fall into the Aircraft
        // filter through the default case.
        switch (vehicleType)
        {
            case Enums.VehicleType.Ambulance:
            case Enums.VehicleType.AirportPoliceCar:
            case Enums.VehicleType.FireTruck:
                return Enums.VehicleFilter.Emergency;
            case Enums.VehicleType.ServiceTruck:
            case Enums.VehicleType.BeltLoaderTruck:
            case Enums.VehicleType.LargeBeltLoaderTruck:
                return Enums.VehicleFilter.Baggage;
            case Enums.VehicleType.FuelTruck:
            case Enums.VehicleType.FuelTruckAvgas100LL:
            case Enums.VehicleType.FuelTruckJetA1:
                return Enums.VehicleFilter.Fuel;
            case Enums.VehicleType.PushbackTruck:
            case Enums.VehicleType.CateringTruck:
            case Enums.VehicleType.DeicingTruck:
            case Enums.VehicleType.AircraftCabinCleaningTruck:
            case Enums.VehicleType.LargePushbackTruck:
                return Enums.VehicleFilter.Aircraft;
            case Enums.VehicleType.StairTruck:
            case Enums.VehicleType.AirsideShuttleBus:
            case Enums.VehicleType.ServiceCar:
            case Enums.VehicleType.MiniBus:
                return Enums.VehicleFilter.Transit;
            default:
                return Enums.VehicleFilter.Aircraft;
        }
    }

    /// <summary>
    /// Used for navigation based on structure, but also preferred navigation pie when looking at world entrance tunnels
    /// </summary>
    /// <param name="structureType"></param>
    /// <param name="vehicle"></param>
    /// <returns></returns>
    public bool IsStructureCompatibleWithVehicle(Enums.StructureType structureType, Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType, Enums.DeliveryContentType deliveryContentType)
    {
        // The Taxi subtype is checked before the type, so a taxi MiniBus or a taxi PersonCar is
        // compatible only with a TaxiStop. A DeliveryTruck with Person or Unspecified content
        // matches no structure. Every type without its own case, including a non-taxi MiniBus,
        // matches only RoadCheckPoint.
        if (vehicleSubType == Enums.VehicleSubType.Taxi)
        {
            return structureType == Enums.StructureType.TaxiStop;
        }

        switch (vehicleType)
        {
            case Enums.VehicleType.Bus:
                return structureType == Enums.StructureType.BusStop;
            case Enums.VehicleType.PersonCar:
                return structureType == Enums.StructureType.CarStop || structureType == Enums.StructureType.PersonCarParkingLot;
            case Enums.VehicleType.DeliveryTruck:
                switch(deliveryContentType)
                {
                    case Enums.DeliveryContentType.Waste:
                        return structureType == Enums.StructureType.RoadCheckPoint;
                    case Enums.DeliveryContentType.Food:
                        return structureType == Enums.StructureType.CateringDepot;
                    case Enums.DeliveryContentType.ConstructionMaterial:
                        return structureType == Enums.StructureType.DeliverySite || structureType == Enums.StructureType.RoadCheckPoint;
                }

                return false;
            case Enums.VehicleType.ContractorShuttle:
                return structureType == Enums.StructureType.ContractorTransferSite;
            default:
                return structureType == Enums.StructureType.RoadCheckPoint;
        }
    }

    public bool IsVehicleTypeExpectedToDeliverShipment(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType)
    {
        // True for any HazardousHauler subtype and for every DeliveryTruck or FluidSupplyTruck.
        // GetWorldEntranceTunnel uses this to require a tunnel connected to a structure awaiting a
        // shipment.
        return vehicleSubType == Enums.VehicleSubType.HazardousHauler || vehicleType == Enums.VehicleType.DeliveryTruck || vehicleType == Enums.VehicleType.FluidSupplyTruck;
    }

    public bool IsStructureCompatibleWithDeliveryContent(Enums.StructureType structureType, Enums.DeliveryContentType deliveryContentType)
    {
        // Waste, Person, Unspecified and any other content fall to RoadCheckPoint here. This
        // differs from IsStructureCompatibleWithVehicle, where a DeliveryTruck with Person content
        // matches nothing.
        switch (deliveryContentType)
        {
            case Enums.DeliveryContentType.ConstructionMaterial:
                return structureType == Enums.StructureType.DeliverySite || structureType == Enums.StructureType.RoadCheckPoint;
            case Enums.DeliveryContentType.Food:
                return structureType == Enums.StructureType.CateringDepot;
            default:
                return structureType == Enums.StructureType.RoadCheckPoint;
        }
    }

    /// <summary>
    /// Returns a trailer prefab or null based on given trailer type
    /// </summary>
    public GameObject GetTrailerPrefab(Enums.TrailerType trailerType)
    {
        // ULDCart shares the baggage cart prefab. Unlisted trailer types return null.
        switch (trailerType)
        {
            case Enums.TrailerType.BaggageCart:
            case Enums.TrailerType.ULDCart:
                return baggageCartPrefab;
            case Enums.TrailerType.FuelTank:
                return fuelTankTrailerPrefab;
            default:
                return null;
        }
    }

    /// <summary>
    /// Returns a trailergameobject of the given type
    /// </summary>
    private GameObject SpawnTrailerGameObject(Enums.TrailerType trailerType)
    {
        // Shares tempObjectToSpawn with SpawnVehicleGameObject. Unlike vehicles, trailers stay
        // active and are only moved to the origin.
        tempObjectToSpawn = null;
        Transform folderTransform = FolderController.Instance.GetSceneRootTransform();

        switch (trailerType)
        {
            case Enums.TrailerType.BaggageCart:
            case Enums.TrailerType.ULDCart:
                tempObjectToSpawn = Instantiate(baggageCartPrefab, folderTransform);
                break;
            case Enums.TrailerType.FuelTank:
                tempObjectToSpawn = Instantiate(fuelTankTrailerPrefab, folderTransform);
                break;
        }

        if (tempObjectToSpawn != null)
        {
            tempObjectToSpawn.transform.position = Vector3.zero;
        }

        return tempObjectToSpawn;
    }

    public TrailerController SpawnTrailer(Enums.TrailerType trailerType)
    {
        // The trailer is initialized, given its type and launched before it enters the registry.
        // Its position is left at the origin set by SpawnTrailerGameObject.
        TrailerController trailer = SpawnTrailerGameObject(trailerType).GetComponent<TrailerController>();
        trailer.Initialize();
        trailer.TrailerModel.trailerType = trailerType;

        trailer.Launch();
        AddTrailerToList(trailer);
        return trailer;
    }

    #endregion

    #region World functions
    /// <summary>
    /// Locate a specific vehicle in the world - Camera will move to the vehicle's position
    /// </summary>
    /// <param name="vehiclePosition"></param>
    public void LocateVehicle(Vector3 vehiclePosition, int zoomLevel)
    {
        // Hands the position and zoom level straight to the camera controller.
        Singleton<CameraController>.Instance.CenterCameraOnObject(vehiclePosition, zoomLevel);
    }

    /// <summary>
    /// Object will be returned if there is a free parking lot or a parking object that is still empty
    /// </summary>
    public ParkingData GetAvailableParkingObject(Enums.VehicleParkingObjectType parkingObjectType, string vehicleReferenceID, Enums.VehicleType vehicleType, Enums.QueueableObjectPreferenceType fetchType, bool prioritizeStaffParking = false, int requiredTerminalNbr = -1)
    {
        // AnyNonJobTask gathers vehicle depots followed by service vehicle parking lots. Every
        // other handled type reads one structure type, and an unhandled type returns null before
        // any search.
        allParkingObjects.Clear();
        switch (parkingObjectType)
        {
            case Enums.VehicleParkingObjectType.AnyNonJobTask:
                allParkingObjects.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.VehicleDepot));
                allParkingObjects.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.ServiceVehicleParkingLot));
                break;
            case Enums.VehicleParkingObjectType.SecurityObject:
                allParkingObjects.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AirportPoliceStation));
                break;
            case Enums.VehicleParkingObjectType.EmergencyResponseObject:
                allParkingObjects.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.EmergencyResponseStation));
                break;
            case Enums.VehicleParkingObjectType.ServiceVehicleParkingLot:
                allParkingObjects.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.ServiceVehicleParkingLot));
                break;
            case Enums.VehicleParkingObjectType.PersonCarParkingLot:
                allParkingObjects.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.PersonCarParkingLot));
                break;
            case Enums.VehicleParkingObjectType.VehicleDepot:
                allParkingObjects.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.VehicleDepot));
                break;
            case Enums.VehicleParkingObjectType.AircraftStand:
                allParkingObjects.AddRange(Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AircraftStand));
                break;
            default:
                return null;
        }

        bool airportIsOpen = Singleton<AirportController>.Instance.AirportData.airportStatus;
        int loopIndex = 0;
        int max = allParkingObjects.Length;
        // With Random, the scan starts just after a random index. Otherwise it starts at -1, so
        // the first increment makes it 0 and structures are visited in array order. For example, 5
        // objects and a random 3 visit 4, 0, 1, 2, 3.
        int index = fetchType == Enums.QueueableObjectPreferenceType.Random ? Utils.RandomRangeI(0, allParkingObjects.Length) : -1;

        while (loopIndex < max)
        {
            index++;
            loopIndex++;
            if (index >= max)
            {
                index = 0;
            }

            IVehicleAccessible vehicleAccessible = allParkingObjects.array[index] as IVehicleAccessible;

            if (vehicleAccessible == null) { continue; }

            if (!vehicleAccessible.IsAvailable()) { continue; }

            // A non-zero requiredTerminalNbr admits only objects whose TerminalNumber equals it. A
            // value of 0 disables the terminal filter.
            if (requiredTerminalNbr != 0 && vehicleAccessible.TerminalNumber != requiredTerminalNbr) { continue; }

            // With prioritizeStaffParking, only staff-only objects are considered at all.
            if (prioritizeStaffParking && !vehicleAccessible.StaffOnlyParking) { continue; }

            //Handle assignment to parkinglots
            if (parkingObjectType == Enums.VehicleParkingObjectType.PersonCarParkingLot && !airportIsOpen && !vehicleAccessible.StaffOnlyParking) { continue; }

            int parkingSpaceIndex = vehicleAccessible.OccupyAvailableParkingSpaceIndex(vehicleReferenceID, vehicleType);

            // The first object that returns a non-negative space index ends the search. A -1 moves
            // on to the next candidate, and null is returned when none yield a space.
            if (parkingSpaceIndex > -1)
            {
                return new ParkingData(vehicleAccessible, parkingSpaceIndex);
            }
        }

        return null;
    }

    /// <summary>
    /// Verifies parking where personal cars need to be towned away - not in use
    /// </summary>
    public void ValidateParkingSpaceParkedVehicles(List<ParkingSpace> parkingSpaces)
    {
        //Run while level is loaded to verify for duelling parkingspaces due to save and load issus
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            // Each space first runs VerifyOccupation(5). The method then looks for reference IDs
            // recorded in more than one space.
            parkingSpaces[i].VerifyOccupation(5);
        }

        // An ID seen for the first time goes into the first list. Each later sighting adds another
        // entry to the extras list, so an ID held by three spaces appears there twice.
        List<string> occupyingVehicleRefIDs = new List<string>();
        List<string> occupyingVehicleRefIDsExtra = new List<string>();
        for (int i = 0; i < parkingSpaces.Count; i++)
        {
            string refID = parkingSpaces[i].occupyingVehicleReferenceID;
            if (string.IsNullOrEmpty(refID)) { continue; }

            if (!occupyingVehicleRefIDs.Contains(refID))
            {
                occupyingVehicleRefIDs.Add(refID);
            }
            else
            {
                occupyingVehicleRefIDsExtra.Add(refID);
            }
        }

        for (int i = 0; i < occupyingVehicleRefIDsExtra.Count; i++)
        {
            for (int x = 0; x < parkingSpaces.Count; x++)
            {
                if (parkingSpaces[x].occupyingVehicleReferenceID.Equals(occupyingVehicleRefIDsExtra[i]))
                {
                    VehicleController vehicle = GetVehicleByReferenceID<VehicleController>(occupyingVehicleRefIDsExtra[i]);
                    // For a duplicated ID, a space is cleared unless the vehicle exists and its
                    // parkingSpaceIndex equals that space's index. Example: vehicle V recorded in
                    // spaces 3 and 7 with parkingSpaceIndex 7 has space 3 cleared and space 7
                    // kept.
                    if (vehicle == null || vehicle.vehicleModel.parkingSpaceIndex != parkingSpaces[x].index)
                    {
                        parkingSpaces[x].Unoccupy();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the current value a vehicle is worth
    /// </summary>
    public float GetCurrentServiceVehicleValue(ServiceVehicleController serviceVehicle)
    {
        // The value is the purchasing cost for the vehicle's type and variation. Fuel and deicing
        // trucks add the value of their load, with CurrentQuantityLoadedGoods used as the
        // multiplier. Every other type returns the purchasing cost alone.
        float purchasingCost = Singleton<ProcurementController>.Instance.GetPurchasingCostByVehicleType(serviceVehicle.vehicleModel.vehicleType, serviceVehicle.vehicleModel.variationIndex);
        float fuelLoadPercentage = serviceVehicle.CurrentQuantityLoadedGoods;
        if (fuelLoadPercentage > 0)
        {
            switch (serviceVehicle.vehicleModel.vehicleType)
            {
                case Enums.VehicleType.FuelTruckAvgas100LL:
                case Enums.VehicleType.FuelTruckJetA1:
                    AviationFuelSupplierModel aviationFuelSupplier = SingletonNonDestroy<BusinessController>.Instance.CurrentAviationFuelSupplier;
                    if (aviationFuelSupplier != null)
                    {
                        purchasingCost += ((serviceVehicle.vehicleModel.vehicleType == Enums.VehicleType.FuelTruckAvgas100LL ? aviationFuelSupplier.CostPerLiterAvgas100LL : aviationFuelSupplier.CostPerLiterJetA1) *fuelLoadPercentage);
                    }
                    else
                    {
                        // With no current supplier, the load is priced at a quarter of the maximum
                        // cost. Example: JetA1FuelCostMax 2.0 and a load of 1000 add 2.0 / 4 ×
                        // 1000 = 500.
                        purchasingCost += ((serviceVehicle.vehicleModel.vehicleType == Enums.VehicleType.FuelTruckAvgas100LL ? Singleton<EconomyController>.Instance.economyData.Avgas100LLFuelCostMax : Singleton<EconomyController>.Instance.economyData.JetA1FuelCostMax) / 4f * fuelLoadPercentage);
                    }
                    break;
                case Enums.VehicleType.DeicingTruck:
                    DeicingFluidSupplierModel deicingFluidSupplierModel = SingletonNonDestroy<BusinessController>.Instance.CurrentDeicingFluidSupplier;
                    if (deicingFluidSupplierModel != null)
                    {
                        purchasingCost += deicingFluidSupplierModel.CostPerLiter * fuelLoadPercentage;
                    }
                    else
                    {
                        purchasingCost += Singleton<EconomyController>.Instance.economyData.DeicingFluidCostMax / 4f * fuelLoadPercentage;
                    }
                    break;
            }
        }

        return purchasingCost;
    }

    /// <summary>
    /// Sells the vehicle back for its current value
    /// </summary>
    public void SellVehicle(ServiceVehicleController serviceVehicle)
    {
        //Collect refund first so custom colors are possible and reimbursed right
        Singleton<EconomyController>.Instance.CollectRefund(GetCurrentServiceVehicleValue(serviceVehicle), serviceVehicle);
        // The vehicle is taken out of the job task pool, then flagged as not owned and dismissed,
        // then the vehicles panel is rebuilt. It is not destroyed or removed from the registry
        // here.
        serviceVehicle.RemoveSelfAsAvailableForJobTask();
        serviceVehicle.vehicleModel.isOwnedByAirport = false;
        serviceVehicle.vehicleModel.isDismissed = true;
        VehiclesPanelUI.Instance.GenerateVehicleContainers();
    }

    public void AssignVehicleToParkingObject(Enums.VehicleParkingObjectType parkingObjectType, string parkingObjectName, VehicleController vehicle)
    {
        // Any name containing "Assign " resets the assignment. So does a name that resolves to no
        // parking object.
        if (parkingObjectName.Contains("Assign "))
        {
            vehicle.ResetAssignedParkingObject();
            return;
        }

        IVehicleAccessible parkingObject = Singleton<AirportController>.Instance.GetParkingObjectByName(parkingObjectType, parkingObjectName);
        if (parkingObject != null)
        {
            vehicle.AssignParkingObject(parkingObject.ReferenceID);
        }
        else
        {
            vehicle.ResetAssignedParkingObject();
        }
    }

    public void SetVehicleComapnyLogo(Enums.VehicleType vehicleType, Sprite sprite)
    {
        // Setting the FuelTruck logo also covers the Avgas100LL and JetA1 trucks. Any other type
        // updates only vehicles of exactly that type.
        bool includeTrailers = vehicleType == Enums.VehicleType.FuelTruck;
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            Enums.VehicleType currentVehicleType = allVehiclesArray.array[v].vehicleModel.vehicleType;
            bool isSameType = currentVehicleType == vehicleType;
            bool isContainedTruck = includeTrailers && (currentVehicleType == Enums.VehicleType.FuelTruckAvgas100LL || currentVehicleType == Enums.VehicleType.FuelTruckJetA1);

            if (isSameType || isContainedTruck)
            {
                allVehiclesArray.array[v].SetCompanyLogo(sprite);
            }
        }
    }

    public void ShowHideDrivers(bool showDriver)
    {
        // Applies to every registered vehicle, including those still waiting in the spawn queue.
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            allVehiclesArray.array[v].ToggleDriver(showDriver);
        }
    }

    public void ColorAllOwnedVehicles(Color color)
    {
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            // Only vehicles flagged isOwnedByAirport are recolored.
            if (allVehiclesArray.array[v].vehicleModel.isOwnedByAirport)
            {
                allVehiclesArray.array[v].ColorObject(color);
            }
        }
    }

    /// <summary>
    /// Assigns all ServiceVehicles within the given area to the given terminal
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    public void AssignVehiclesToTerminal(Vector3 startPos, Vector3 endPos)
    {
        // The terminal number comes from the area at the center of the box. The box test only
        // matches vehicles when startPos has the larger x and y and endPos the smaller; with the
        // corners swapped, no vehicle passes. Only ServiceVehicleControllers are considered.
        int terminalNbr = AreaManager<TerminalArea>.GetAreaNumber((Vector3)Utils.GetCenterPoint(startPos, endPos));
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            ServiceVehicleController serviceVehicle = allVehiclesArray.array[v] as ServiceVehicleController;
            if (serviceVehicle == null) { continue; }
            Vector2 pos = serviceVehicle.Position;
            if (pos.x <= startPos.x && pos.x >= endPos.x && pos.y <= startPos.y && pos.y >= endPos.y)
            {
                serviceVehicle.AssignedTerminalNbr = terminalNbr;
            }
        }
    }

    /// <summary>
    /// Removes the terminal assignment from any ServiceVehicle that is assigned to the given terminal
    /// </summary>
    public void RemoveVehiclesFromTerminal(int nbr)
    {
        // Every service vehicle on the given terminal is set back to terminal 0.
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            if (allVehiclesArray.array[v] is ServiceVehicleController serviceVehicle && serviceVehicle.AssignedTerminalNbr == nbr)
            {
                serviceVehicle.AssignedTerminalNbr = 0;
            }
        }
    }

    public void UpdateAllRoadNodes()
    {
        // Calls updateNode on every node, so the cost grows with the size of the whole road
        // network.
        for (int r = 0; r < roadNodeList.Count; r++)
        {
            roadNodeList[r].updateNode();
        }
    }

    public void UpdateRoadNodesBetween(Vector2 firstPos, Vector2 secondPos, int floor)
    {
        tmpPosList.Clear();

        // The span is widened by one 4-unit step on each side: first is moved by −4 and second by
        // +4, and both are rounded to 0.5 steps.
        firstPos = new Vector2(Utils.RoundToNearestGivenNumber(firstPos.x - (GlobalRoadNodeOffset), 0.5f), Utils.RoundToNearestGivenNumber(firstPos.y - (GlobalRoadNodeOffset), 0.5f));
        secondPos = new Vector2(Utils.RoundToNearestGivenNumber(secondPos.x + GlobalRoadNodeOffset, 0.5f), Utils.RoundToNearestGivenNumber(secondPos.y + GlobalRoadNodeOffset, 0.5f));

        //System.Math.Round to work with off values
        float xBigger = (float)System.Math.Round((firstPos.x - secondPos.x) / GlobalRoadNodeOffset);
        // System.Math.Round defaults to rounding midpoints to the even integer, so a step count of
        // 2.5 becomes 2 and 3.5 becomes 4.
        float yBigger = (float)System.Math.Round((firstPos.y - secondPos.y) / GlobalRoadNodeOffset);

        Vector2 loops = new Vector2((float)System.Math.Abs(xBigger) + 1, (float)System.Math.Abs(yBigger) + 1);
        // Both loops start at −1 and run to one past loops. Example: first (0,0) and second (0,0)
        // widen to (−4,−4) and (4,4), giving step counts of −2, so loops is (3,3) and 5 × 5 = 25
        // positions are sampled at x and y = −4 − 4i for i from −1 to 3.
        for (int i = -1; i < loops.x + 1; i++)
        {
            for (int j = -1; j < loops.y + 1; j++)
            {
                tmpPosList.Add(new Vector3(firstPos.x - i * GlobalRoadNodeOffset, firstPos.y - j * GlobalRoadNodeOffset, floor));
            }
        }

        for (int i = 0; i < tmpPosList.Count; i++)
        {
            // Sampled positions with no node return null and are skipped by the null-conditional
            // call.
            GetNodeAtPosition(tmpPosList[i])?.updateNode();
        }
    }

    public void UpdateSurroundingNodes(Vector3 pos, float snapSize)
    {
        // Does nothing until loading completes, so node updates triggered while the world is being
        // built are skipped.
        if (!SaveLoadGameDataController.loadComplete) { return; }


        // Checks 9 positions: the center and its 8 neighbours, spaced snapSize apart on the same
        // floor.
        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                RoadNode rn = GetNodeAtPosition(new Vector3(pos.x + snapSize * x, pos.y + snapSize * y, pos.z));
                if (rn != null)
                {
                    rn.updateNode();
                }
            }
        }
    }

    public RoadNode CreateNewNode(Vector3 position, Enums.RoadType roadType, bool nodeNonDriveable, bool nodeNonAccessible, Action UpdateNodeAction, int penalty)
    {
        // Rounding to 0.5 here matches GetNodeAtPosition, so nodes created and looked up from
        // slightly different floats land on the same key.
        position = Utils.RoundVectorByValue(position, .5f);
        if (!roadNodeDictionary.ContainsKey(position))
        {
            RoadNode ID = new RoadNode(position, roadType, nodeNonDriveable, nodeNonAccessible, UpdateNodeAction)
            {
                penalty=penalty
            };
            roadNodeDictionary.Add(ID.worldPosition, ID);
            roadNodeList.Add(ID);
            return ID;
        }
        else
        {
            // When a node already sits at this position, it is returned unchanged and the road
            // type, flags, action and penalty passed in are ignored for it.
            return GetNodeAtPosition(position);
        }
    }

    public void RemoveNode(RoadNode rn)
    {
        // Removes the node from both structures; the list removal is a linear search.
        roadNodeDictionary.Remove(rn.worldPosition);
        roadNodeList.Remove(rn);
    }

    public int GetSizeOfListByRoadType()
    {
        // Returns the count of all road nodes; no road type is involved.
        return roadNodeList.Count;
    }

    public void UnoccupyAllRoadNodes()
    {
        for (int r = 0; r < roadNodeList.Count; r++)
        {
            // Marks every road node as unoccupied, whichever vehicle held it.
            roadNodeList[r].SetAsUnoccupied();
        }
    }

    public RoadNode GetNearestNode(Vector3 position, Enums.RoadType roadType)
    {
        //Get a center point    
        Vector3 GetCenterPosition(Vector3 pos)
        {
            // Snaps to the grid of 4k + 0.5. Example: x 7 gives (7 + 2) / 4 = 2.25, ceiling 3,
            // result (3 − 1) × 4 + 0.5 = 8.5. x 5.9 gives 1.975, ceiling 2, result 4.5. z is left
            // as given.
            int s = 2;
            int x = Mathf.CeilToInt((pos.x + s) / 4f);
            int y = Mathf.CeilToInt((pos.y + s) / 4f);
            return new Vector3((x - 1) * 4 + 0.5f, (y - 1) * 4 + 0.5f, pos.z);
        }

        position = GetCenterPosition(position);

        // Stage one is an exact dictionary hit at the snapped cell. It is accepted when the road
        // type matches (or Both was asked for) and the node is drivable and activated.
        if (roadNodeDictionary.TryGetValue(position, out RoadNode tmpNode))
        {
            if ((roadType == Enums.RoadType.Both || tmpNode.roadType == roadType) && !tmpNode.nodeNonDrivable && tmpNode.activated)
            {
                return tmpNode;
            }
        }

        //Local nodes are not found find closest:
        int nbrLoops = 10;
        // Stage two checks rings of growing size d = 1 to 10 around the snapped cell, in 4-unit
        // steps. The inner condition keeps only cells on a ring's edge, 8 × d cells per ring and
        // 440 in total, out to 40 units. Within a ring the first hit in x-then-y scan order is
        // returned, not necessarily the nearest.
        int incLoops = 0;
        int divderScaler = 1;
        //To avoid spawn not on roads:
        while (incLoops < nbrLoops)
        {
            for (int x = -divderScaler; x <= divderScaler; x++)
            {
                for (int y = -divderScaler; y <= divderScaler; y++)
                {
                    if (x < -divderScaler + 1 || x > divderScaler - 1 || y < -divderScaler + 1 || y > divderScaler - 1)
                    {
                        Vector3 posToCheck = new Vector3(position.x + 4 * x, position.y + 4 * y, position.z);
                        if (roadNodeDictionary.TryGetValue(posToCheck, out RoadNode incrementorNode))
                        {
                            if ((roadType == Enums.RoadType.Both || incrementorNode.roadType == roadType) && !incrementorNode.nodeNonDrivable && incrementorNode.activated)
                            {
                                return incrementorNode;
                            }
                        }
                    }
                }
            }
            divderScaler++;
            incLoops++;
        }

        //Extremely slow but searches for all other nodes: saved for cornercases:
        RoadNode closestNode = null;
        // Stage three scans every node on the same floor. It returns early on any node closer than
        // 9 units, otherwise the closest overall, and null when no node qualifies.
        float closestDistance = float.MaxValue;

        for (int i = 0; i < roadNodeList.Count; i++)
        {
            RoadNode node = roadNodeList[i];
            if ((roadType == Enums.RoadType.Both || node.roadType == roadType) && !node.nodeNonDrivable && node.activated && node.Floor == (int)position.z)
            {
                float currentDistance = Utils.GetDistance2D(node.worldPosition, position);
                if (currentDistance < closestDistance)
                {
                    closestNode = node;
                    closestDistance = currentDistance;
                    if (currentDistance < 9)
                    {
                        return closestNode;
                    }
                }
            }
        }

        return closestNode;
    }

    public RoadNode GetRandomNodeByRoadType(Enums.RoadType roadType, Vector3 referencePostition, int maxDistance)
    {
        // The reference node is found first and excluded from the picks. It is also the fallback
        // result, which can be null.
        RoadNode referenceNode = GetNearestNode(referencePostition, roadType);
        int loopIndex = 0;
        int max = roadNodeList.Count;

        int index = Utils.RandomIndexInCollection(roadNodeList);
        // Rotates through all nodes from a random start and returns the first one that is
        // drivable, on the same floor and of exactly this road type. Unlike GetNearestNode, Both
        // is not treated as matching every type here.
        while (loopIndex < max)
        {
            loopIndex++;
            index++;
            if (index >= max)
            {
                index = 0;
            }

            RoadNode otherNode = roadNodeList[index];

            if (otherNode == referenceNode || otherNode.nodeNonDrivable || otherNode.roadType != roadType || otherNode.Floor != (int)referencePostition.z) { continue; }

            if (maxDistance > 0)
            {
                float distance = Utils.GetDistance2D(otherNode.worldPosition, referencePostition);
                return otherNode;
            }
            else
            {
                return otherNode;
            }
        }

        return referenceNode;
    }

    /// <summary>
    /// A shared field that GetNodeAtPosition overwrites on every call.
    /// </summary>
    RoadNode roadNode;
    public RoadNode GetNodeAtPosition(Vector3 pos)
    {
        // TryGetValue leaves the out value null on a miss, so a position with no node returns
        // null.
        roadNode = null;
        roadNodeDictionary.TryGetValue(Utils.RoundVectorByValue(pos, 0.5f), out roadNode);
        return roadNode;
    }

    #region Vehicle and trailer management
    /// <summary>
    /// Returns true if this vehicletype has differnt sizes/designs/etc.
    /// </summary>
    public bool VehicleTypeHasMultipleAppearances(Enums.VehicleType vehicleType)
    {
        // Only these six types report more than one appearance; every other type returns false.
        switch (vehicleType)
        {
            case Enums.VehicleType.PersonCar:
            case Enums.VehicleType.Bus:
            case Enums.VehicleType.ServiceTruck:
            case Enums.VehicleType.FuelTruckAvgas100LL:
            case Enums.VehicleType.FuelTruckJetA1:
            case Enums.VehicleType.FluidSupplyTruck:
                return true;
        }
        return false;
    }

    public void AddVehicleToList(VehicleController vc)
    {
        // A vehicle whose reference ID is already registered is ignored, which keeps the
        // dictionary and array the same size. Dictionary throws on a null key, so referenceID must
        // be set before this call; SpawnVehicle runs Initialize first.
        if (!allVehicles.ContainsKey(vc.vehicleModel.referenceID))
        {
            allVehicles.Add(vc.vehicleModel.referenceID, vc);
            allVehiclesArray.Add(vc);
        }
    }

    public void RemoveVehicleFromList(VehicleController vc)
    {
        // Removes the vehicle from both structures so lookups and loops stay in step.
        allVehicles.Remove(vc.vehicleModel.referenceID);
        allVehiclesArray.Remove(vc);
    }

    public VehicleController[] GetVehicleArray()
    {
        return allVehiclesArray.ToArray();
    }

    public T GetVehicleByReferenceID<T>(string referenceID) where T : VehicleController
    {
        // Null or empty IDs return null without a lookup. A vehicle of another type than T also
        // yields null through the as cast.
        if (string.IsNullOrEmpty(referenceID)) { return null; }

        allVehicles.TryGetValue(referenceID, out VehicleController unityObject);
        return unityObject as T;
    }

    public List<SelectionHighlighterData> GetVehicleSelectionHighlighterDatas<T>(List<string> referenceIDs) where T : VehicleController
    {
        // The shared list is cleared here. IDs that resolve to no vehicle are skipped, and each
        // found vehicle adds one highlighter entry sized by its boundary.
        listOfSelectionData.Clear();

        for (int x = 0; x < referenceIDs.Count; x++)
        {
            VehicleController vehicle = GetVehicleByReferenceID<T>(referenceIDs[x]);

            if (vehicle == null) { continue; }

            if (vehicle is T)
            {
                listOfSelectionData.Add(new SelectionHighlighterData(vehicle, vehicle.Reference, vehicle.VehicleBoundarySize, 0));
            }
        }

        return listOfSelectionData;
    }
    #endregion

    #region Parked Vehicle Selection
    public void AddParkedPersonAccessibleVehicleToQueue(TransportationVehicleController vehicle, bool isStaffParked, bool isLongTermParked)
    {
        // The owning operator is cleared before queueing. Staff parking takes precedence over
        // long-term parking. The queues do not check whether the vehicle is already in one.
        vehicle.vehicleModel.owningOperatorReferenceID = "";

        if (isStaffParked)
        {
            employeeAccessibleVehicleQueue.Enqueue(vehicle);
        }
        else if (isLongTermParked)
        {
            longTermParkedPersonAccessibleVehiclesQueue.Enqueue(vehicle);
        }
        else
        {
            shortTermParkedPersonAccessibleVehiclesQueue.Enqueue(vehicle);
        }
    }

    /// <summary>
    /// Run through all vehicles to find the parked vehicle at the given parking lot and put it in the queue - does not uncpcupy the space
    /// </summary>
    public void AddParkedPersonAccessibleVehicleToQueue(int parkingSpaceIndex, ParkingLotController parkingLot)
    {
        // Every transportation vehicle matching both the space index and this lot's reference ID
        // is queued. The parking space keeps its occupation.
        for (int i = 0; i < allVehiclesArray.Length; i++)
        {
            if (allVehiclesArray.array[i] is TransportationVehicleController transportationVehicle && transportationVehicle.vehicleModel.parkingSpaceIndex == parkingSpaceIndex && transportationVehicle.vehicleModel.currentParkingObjectReferenceID.Equals(parkingLot.ReferenceID))
            {
                AddParkedPersonAccessibleVehicleToQueue(transportationVehicle, parkingLot.isStaffParking, parkingLot.isLongTermParking);
            }
        }
    }

    public TransportationVehicleController GetAvailableParkedPersonAccessibleVehicle(Enums.PersonType personType)
    {
        // Employees draw only from the employee queue. Every other person type takes short-term
        // parked cars first, then long-term ones. Dequeue removes the vehicle, so each one is
        // handed out once; null is returned when the relevant queues are empty.
        if (personType == Enums.PersonType.Employee)
        {
            if (employeeAccessibleVehicleQueue.Count > 0)
            {
                return employeeAccessibleVehicleQueue.Dequeue();
            }
        }
        else
        {
            if (shortTermParkedPersonAccessibleVehiclesQueue.Count > 0)
            {
                return shortTermParkedPersonAccessibleVehiclesQueue.Dequeue();
            }
            else if (longTermParkedPersonAccessibleVehiclesQueue.Count > 0)
            {
                return longTermParkedPersonAccessibleVehiclesQueue.Dequeue();
            }
        }
        return null;
    }

    #endregion

    public void AddTrailerToList(TrailerController trailer)
    {
        // Duplicate reference IDs are ignored, so trailers are never registered twice.
        if (!allTrailers.ContainsKey(trailer.ReferenceID))
        {
            allTrailers.Add(trailer.ReferenceID, trailer);
            allTrailersArray.Add(trailer);
        }
    }

    public void RemoveTrailerFromList(TrailerController trailer)
    {
        // Removes the trailer from both the dictionary and the array.
        allTrailers.Remove(trailer.ReferenceID);
        allTrailersArray.Remove(trailer);
    }

    public TrailerController[] GetTrailersArray()
    {
        // Returns the registered trailers as an array.
        return allTrailersArray.ToArray();
    }

    public T GetTrailerByReferenceID<T>(string referenceID) where T : TrailerController
    {
        // Null or empty IDs return null, and the as cast yields null when the trailer isn't a T.
        if (string.IsNullOrEmpty(referenceID)) { return null; }

        allTrailers.TryGetValue(referenceID, out TrailerController unityObject);
        return unityObject as T;
    }
    #endregion

    #region Gizmos

    /// <summary>
    /// Scene view gizmos
    /// </summary>
    private void OnDrawGizmos()
    {
        // Draws only nodes on the current floor: a green sphere for activated nodes and red for
        // the rest. For each neighbour link that exists, a small yellow bar is drawn 1 unit toward
        // that side.
        if (!drawGizmo) return;
        if (roadNodeList != null && drawRoadConnections)
        {
            for (int i = 0; i < roadNodeList.Count; i++)
            {
                RoadNode n = roadNodeList[i];
                if (n != null)
                {
                    if ((int)n.worldPosition.z == FloorManager.currentFloor)
                    {
                        if (n.activated)
                        {
                            Gizmos.color = Color.green;
                        }
                        else
                        {
                            Gizmos.color = Color.red;
                        }

                        Gizmos.DrawSphere(n.worldPosition, 0.2f);
                        Gizmos.color = Color.yellow;
                        if (n.frontNode != null)
                        {
                            Gizmos.DrawCube(new Vector2(n.worldPosition.x, n.worldPosition.y + 1), new Vector2(0.5f, 1));
                        }

                        if (n.rightNode != null)
                        {
                            Gizmos.DrawCube(new Vector2(n.worldPosition.x + 1, n.worldPosition.y), new Vector2(1, 0.5f));
                        }

                        if (n.backNode != null)
                        {
                            Gizmos.DrawCube(new Vector2(n.worldPosition.x, n.worldPosition.y - 1), new Vector2(0.5f, 1));
                        }

                        if (n.leftNode != null)
                        {
                            Gizmos.DrawCube(new Vector2(n.worldPosition.x - 1, n.worldPosition.y), new Vector2(1, 0.5f));
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region Load
    public void VerifyTraffic()
    {
        // Runs three passes over the registered vehicles: onboard persons, then parked
        // person-accessible vehicles, then attached trailers.
        VerifyAllVehiclesOnboardPersons();
        VerifyAllParkedPersonAccessibleVehicles();
        VerifyVehiclesAttachedTrailers();
    }

    public void VerifyAllVehiclesOnboardPersons()
    {
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            // Each registered vehicle checks its own onboard persons.
            allVehiclesArray.array[v].VerifyAllOnboardPersons();
        }
    }

    public void VerifyAllParkedPersonAccessibleVehicles()
    {
        for (int v = 0; v < allVehiclesArray.Length; v++)
        {
            // Only transportation vehicles that are not operated and whose owning operator
            // resolves to no person are re-queued as parked cars here.
            if (allVehiclesArray.array[v] is TransportationVehicleController transportationVehicleController && !transportationVehicleController.vehicleModel.isOperated && Singleton<AirportController>.Instance.GetPersonByReferenceID<PersonController>(transportationVehicleController.vehicleModel.owningOperatorReferenceID) == null)
            {
                ParkingLotController parkingLotController = Singleton<BuildingController>.Instance.GetObjectByReferenceID<ParkingLotController>(transportationVehicleController.vehicleModel.currentParkingObjectReferenceID);

                //Check for things like an edited save, killed destroyed/sold parking lot that leaves this vehicle be
                if(parkingLotController != null)
                {
                    // A lot that still exists puts the car back in the matching parked queue and
                    // records the lot as its current transit structure.
                    AddParkedPersonAccessibleVehicleToQueue(transportationVehicleController, parkingLotController.isStaffParking, parkingLotController.isLongTermParking);
                    transportationVehicleController.TransportationVehicleModel.currentTransitStructureReferenceID = parkingLotController.ReferenceID;
                }
                else
                {
                    //reset the currentparking object and start it again
                    transportationVehicleController.ResetCurrentParkingObject();
                    // Without a matching lot, the parking object is reset and the vehicle restarts
                    // through Startup(true).
                    transportationVehicleController.Startup(true);
                }
            }
        }
    }

    public void VerifyVehiclesAttachedTrailers()
    {
        for (int i = 0; i < allVehiclesArray.Length; i++)
        {
            VehicleController vehicleController = allVehiclesArray.array[i];
            // Applies to vehicles whose model says a trailer is attached but whose trailer ID is
            // not in the trailer registry.
            if(vehicleController.vehicleModel.HasAttachedTrailer && GetTrailerByReferenceID<TrailerController>(vehicleController.vehicleModel.attachedTrailerReferenceID) == null)
            {
                //reset trailer ref
                vehicleController.RemoveAttachedTrailer();

                //don't need to return it because there ain't one in the scene
                //reatatch if needed
                if(vehicleController.shouldAttachTrailer)
                {
                    // When the vehicle should carry a trailer, a new one of its compatible type is
                    // attached in place of the missing one.
                    vehicleController.AttachTrailer(vehicleController.compatibleTrailerType, 1);
                }
            }
        }
    }
    #endregion
}
