/*
 * Keeps the game's registries of flights and aircraft, matches flights to runways, stands, hangars
 * and deicing pads, spawns aircraft, and tracks departure, delay and landed-type statistics for
 * the achievement system. Flights and aircraft are each held twice: a dictionary keyed by
 * reference ID for lookups and duplicate checks, and an array for index loops. The Add and Remove
 * methods keep the two in step. Awake builds the prefab lookup and the landed flags.
 * InitializeAirTraffic then loads the stats and starts two coroutines: one activates due
 * commercial flights and spawns their aircraft, the other randomly tries general aviation spawns.
 * Structure queries read the BuildingController arrays on every call, so newly built or closed
 * objects are seen at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

/// <summary>
/// Keeps every flight and every aircraft in the world, hands out runways and stands, spawns the
/// aircraft of flights that are due and records the aircraft statistics.
/// </summary>
public class AirTrafficController : Singleton<AirTrafficController>
{
    public static bool debugPreferredEntry;
    public static bool enableAircraftTimeout;
    /// <summary>
    /// Weight of the aircraft side of the distance when a runway entry or exit is chosen, see
    /// RunwayModel.GetNearestRunwayEntrance. 1 weighs both legs the same.
    /// </summary>
    public static float runwayEntryMultiplier = 1f;

    /// <summary>
    /// Source of the type-to-prefab lookup. Slots that are null, or that lack an AircraftController
    /// with a model and a non-empty aircraftType, are left out of it.
    /// </summary>
    [Header("Aircraft prefabs")]
    public GameObject[] aircraftPrefabs;

    [Header("Add-on aircraft types")]
    // Aircraft types that belong to an add-on; helicopters and supersonic aircraft are read from
    // the prefab data instead.
    public string[] vintageAircraftTypes = new string[0];
    /// <summary>
    /// Matched by exact string through Array.IndexOf in OwnsDLCAircraft, so a type must be spelled
    /// exactly as the prefab's aircraftType.
    /// </summary>
    public string[] beastsOfTheEastAircraftTypes = new string[0];

    [Header("Movement curves")]
    public AnimationCurve landingCurve;
    public AnimationCurve takeoffCurve;
    public AnimationCurve aircraftAccelerationCurve;
    public AnimationCurve aircraftEngineAccelerationCurve;

    [Header("Traffic")]
    [Range(0f, 1f)]
    public float flightGenerationProbability = 1f;
    /// <summary>
    /// Checked once after each one-minute wait in GeneralAviationLoop. At 0.1, about one check in
    /// ten leads to a TrySpawnGA call, and that call can still fail for lack of a free stand or a
    /// fitting type.
    /// </summary>
    [Range(0f, 1f)]
    public float gaSpawnProbability = 0.1f;
    /// <summary>
    /// How long before the scheduled arrival at the stand the aircraft is spawned.
    /// </summary>
    public int aircraftSpawnLeadMinutes = 30;
    /// <summary>
    /// Flights a tower can handle per day, by tower size (small, medium, large).
    /// </summary>
    public int[] maxDailyFlightsPerTowerSize = new int[] { 20, 60, 200 };

    /// <summary>
    /// Each types array is paired by index with the bool array of the same size class. Flag i is
    /// bit i of the stored stat, so only the first 32 entries can be stored.
    /// </summary>
    [Header("Landed aircraft types (achievement stats, at most 32 each)")]
    public string[] smallAircraftLandedTypes = new string[0];
    public string[] mediumAircraftLandedTypes = new string[0];
    public string[] largeAircraftLandedTypes = new string[0];
    /// <summary>
    /// Sized from the matching types array in ResetLandedArrays and filled from the stored stats in
    /// LoadStats. After the types arrays change, call ResetLandedArrays again so the lengths match.
    /// </summary>
    [HideInInspector] public bool[] smallAircraftLanded;
    [HideInInspector] public bool[] mediumAircraftLanded;
    [HideInInspector] public bool[] largeAircraftLanded;

    /// <summary>
    /// Slots of the array are checked for null before every use in this class. Change the list only
    /// through AddToFlightList and RemoveFromFlightList, so the lookup below keeps the same
    /// flights.
    /// </summary>
    public readonly DynamicArray<FlightModel> flights = new DynamicArray<FlightModel>(32, true);
    /// <summary>
    /// Guards against registering two flights with the same referenceID and gives constant-time
    /// lookup by ID.
    /// </summary>
    private readonly Dictionary<string, FlightModel> flightsByReference = new Dictionary<string, FlightModel>();
    /// <summary>
    /// Same pairing as flights, keyed by each aircraft's ReferenceID. Change it only through
    /// AddToAircraftList and RemoveFromAircraftList.
    /// </summary>
    private readonly DynamicArray<AircraftController> allAircraftArray = new DynamicArray<AircraftController>(16, true);
    private readonly Dictionary<string, AircraftController> allAircraft = new Dictionary<string, AircraftController>();
    /// <summary>
    /// Built lazily as well: InitializeAirTraffic and GetPrefabController rebuild it when it is
    /// empty. This lets prefabs assigned after Awake still be found.
    /// </summary>
    private readonly Dictionary<string, AircraftController> aircraftPrefabsByType = new Dictionary<string, AircraftController>();

    /// <summary>
    /// Running totals mirrored to the achievement stats. They start at zero and are overwritten by
    /// LoadStats when the stats can be read.
    /// </summary>
    private int gaAircraftDeparted;
    private int comAircraftDeparted;
    private int flightsDelayed;
    /// <summary>
    /// Set only when all three counters were read successfully. Otherwise a later LoadStats call
    /// tries again.
    /// </summary>
    private bool statsLoaded;

    /// <summary>
    /// base.Awake runs first. The prefab lookup and landed flags are then ready before
    /// InitializeAirTraffic or any static type helper needs them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        BuildPrefabDictionary();
        ResetLandedArrays();
    }

    private void BuildPrefabDictionary()
    {
        // Clearing first means a rebuild also drops prefabs that were taken out of the array.
        aircraftPrefabsByType.Clear();
        // With no array the lookup stays empty, so every type query returns null and no aircraft
        // can be spawned.
        if (aircraftPrefabs == null)
            return;

        for (int i = 0; i < aircraftPrefabs.Length; i++)
        {
            if (aircraftPrefabs[i] == null)
                continue;

            AircraftController ac = aircraftPrefabs[i].GetComponent<AircraftController>();
            // The first prefab of a type wins, like the aircraft type list in CustomEnums.
            if (ac != null && ac.am != null && !string.IsNullOrEmpty(ac.am.aircraftType) && !aircraftPrefabsByType.ContainsKey(ac.am.aircraftType))
                aircraftPrefabsByType.Add(ac.am.aircraftType, ac);
        }
    }

    /// <summary>
    /// Allocates fresh all-false arrays sized to the type lists, which discards any landings
    /// recorded so far. It is used by Awake and ResetStats.
    /// </summary>
    private void ResetLandedArrays()
    {
        smallAircraftLanded = new bool[smallAircraftLandedTypes.Length];
        mediumAircraftLanded = new bool[mediumAircraftLandedTypes.Length];
        largeAircraftLanded = new bool[largeAircraftLandedTypes.Length];
    }

    /// <summary>
    /// Each call starts another pair of loops, so call it once per scene. A second call would
    /// activate and spawn from two loops at once.
    /// </summary>
    public void InitializeAirTraffic()
    {
        // Covers prefabs that were assigned after Awake left the lookup empty.
        if (aircraftPrefabsByType.Count == 0)
            BuildPrefabDictionary();

        LoadStats();
        StartCoroutine(FlightActivationLoop());
        StartCoroutine(GeneralAviationLoop());
    }

    #region Static aircraft type helpers
    /// <summary>
    /// True at the first fleet entry whose prefab is flagged as a helicopter. A null fleet, and
    /// types without a prefab, give false.
    /// </summary>
    public static bool AirlineFleetHasHelicopter(string[] fleet)
    {
        if (fleet == null)
            return false;

        for (int i = 0; i < fleet.Length; i++)
        {
            if (IsHelicopter(fleet[i]))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Planned time at the stand: 1, 2 or 3 hours for small, medium and large aircraft. Remote
    /// stands add 30 minutes for the bus transfers and emergencies add one hour.
    /// </summary>
    public static TimeSpan GetTurnaroundTime(Enums.ThreeStepScale weightClass, bool isEmergency, bool isRemote)
    {
        // Example: a medium aircraft on a remote stand in an emergency gets 2 h + 30 min + 1 h = 3
        // h 30 min.
        TimeSpan turnaround;
        switch (weightClass)
        {
            case Enums.ThreeStepScale.Large:
                turnaround = new TimeSpan(3, 0, 0);
                break;
            case Enums.ThreeStepScale.Medium:
                turnaround = new TimeSpan(2, 0, 0);
                break;
            // Small, and any weight class value other than Large or Medium, gets one hour.
            default:
                turnaround = new TimeSpan(1, 0, 0);
                break;
        }

        if (isRemote)
            turnaround = turnaround.Add(new TimeSpan(0, 30, 0));
        if (isEmergency)
            turnaround = turnaround.Add(new TimeSpan(1, 0, 0));

        return turnaround;
    }

    public static bool IsHelicopter(string aircraftType)
    {
        // False for unknown types and whenever no instance exists, because the prefab lookup then
        // returns null.
        AircraftController prefab = GetPrefabController(aircraftType);
        return prefab != null && prefab.am.isHelicopter;
    }

    /// <summary>
    /// The supersonic aircraft are the prefabs flagged isConcorde (the TU144 uses the same flag).
    /// </summary>
    public static bool IsSupersonic(string aircraftType)
    {
        AircraftController prefab = GetPrefabController(aircraftType);
        return prefab != null && prefab.isConcorde;
    }

    /// <summary>
    /// A flight is international when its remote airport is not domestic to the player airport.
    /// </summary>
    public static bool IsInternational(CommercialFlightModel flight)
    {
        // A flight without a departure route, or a missing player airport below, counts as not
        // international.
        if (flight == null || flight.departureRoute == null)
            return false;

        // Only the destination of the departure route is compared with the player's airport.
        Airport playerAirport = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport;
        if (playerAirport == null)
            return false;

        return !TravelController.IsDomesticAirport(flight.departureRoute.ToAirport, playerAirport);
    }

    /// <summary>
    /// Aircraft of an add-on are only usable when the add-on is owned; all other types are.
    /// </summary>
    public static bool OwnsDLCAircraft(string aircraftType)
    {
        // An empty type is never usable, even when no add-on applies.
        if (string.IsNullOrEmpty(aircraftType))
            return false;

        if (IsHelicopter(aircraftType) && !DLCManager.OwnsHelicopterDLC)
            return false;
        if (IsSupersonic(aircraftType) && !DLCManager.OwnsSupersonicDLC)
            return false;

        // Without an instance the add-on lists can't be read. The helicopter and supersonic checks
        // above also give false then, so every non-empty type passes.
        if (Instance != null)
        {
            if (Array.IndexOf(Instance.vintageAircraftTypes, aircraftType) >= 0 && !DLCManager.OwnsVintageDLC)
                return false;
            if (Array.IndexOf(Instance.beastsOfTheEastAircraftTypes, aircraftType) >= 0 && !DLCManager.OwnsBeastsOfTheEastDLC)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Returns null for an empty type, a missing instance or an unknown type. The key match is
    /// exact and case-sensitive.
    /// </summary>
    private static AircraftController GetPrefabController(string aircraftType)
    {
        if (string.IsNullOrEmpty(aircraftType) || Instance == null)
            return null;

        // Lazy rebuild, for static callers that run before InitializeAirTraffic.
        if (Instance.aircraftPrefabsByType.Count == 0)
            Instance.BuildPrefabDictionary();

        Instance.aircraftPrefabsByType.TryGetValue(aircraftType, out AircraftController prefab);
        return prefab;
    }
    #endregion

    #region Aircraft models and game objects
    /// <summary>
    /// Null when the type has no prefab, so callers must check the result before using it.
    /// </summary>
    public AircraftModel GetAircraftModel(string aircraftType)
    {
        AircraftController prefab = GetPrefabController(aircraftType);
        return prefab != null ? prefab.am : null;
    }

    public GameObject GetAircraftGameObject(string aircraftType)
    {
        AircraftController prefab = GetPrefabController(aircraftType);
        return prefab != null ? prefab.gameObject : null;
    }
    #endregion

    #region Flight list
    /// <summary>
    /// A null flight, or one whose referenceID is already registered, is ignored, so the first
    /// instance registered under an ID is kept. referenceID must not be null, because the
    /// dictionary rejects null keys.
    /// </summary>
    public void AddToFlightList(FlightModel flight)
    {
        if (flight == null || flightsByReference.ContainsKey(flight.referenceID))
            return;

        flightsByReference.Add(flight.referenceID, flight);
        flights.Add(flight);
    }

    /// <summary>
    /// Removal is keyed on referenceID. The array entry is removed only when that ID was
    /// registered, which makes a second call for the same flight harmless.
    /// </summary>
    public void RemoveFromFlightList(FlightModel flight)
    {
        if (flight == null)
            return;

        if (flightsByReference.Remove(flight.referenceID))
            flights.Remove(flight);
    }

    /// <summary>
    /// Drops completed and cancelled flights, for example the ones restored from a save.
    /// </summary>
    public void ClearCompletedFlights()
    {
        // Uses a snapshot from GetAllFlights because RemoveFromFlightList changes the live array
        // during the loop.
        FlightModel[] all = GetAllFlights();
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i].isCompleted || all[i].isCanceled)
                RemoveFromFlightList(all[i]);
        }
    }

    /// <summary>
    /// Copies the non-null slots into a new array, so callers can add or remove flights while they
    /// go through the result.
    /// </summary>
    public FlightModel[] GetAllFlights()
    {
        List<FlightModel> list = new List<FlightModel>(flights.Length);
        for (int i = 0; i < flights.Length; i++)
        {
            if (flights.array[i] != null)
                list.Add(flights.array[i]);
        }
        return list.ToArray();
    }

    /// <summary>
    /// The type pattern also skips null slots and general aviation flights.
    /// </summary>
    public CommercialFlightModel[] GetCommercialFlights()
    {
        List<CommercialFlightModel> list = new List<CommercialFlightModel>();
        for (int i = 0; i < flights.Length; i++)
        {
            if (flights.array[i] is CommercialFlightModel cfm)
                list.Add(cfm);
        }
        return list.ToArray();
    }

    /// <summary>
    /// Commercial flights that are planned and not yet done.
    /// </summary>
    public CommercialFlightModel[] GetRelevantFlights()
    {
        List<CommercialFlightModel> list = new List<CommercialFlightModel>();
        for (int i = 0; i < flights.Length; i++)
        {
            if (flights.array[i] is CommercialFlightModel cfm && cfm.isAllocated && !cfm.isCompleted && !cfm.isCanceled)
                list.Add(cfm);
        }
        return list.ToArray();
    }

    /// <summary>
    /// Planned flights still to arrive, or still to depart, sorted by their time in that direction.
    /// </summary>
    public List<FlightModel> GetSortedFlightsByDirection(Enums.TravelDirection direction)
    {
        // Only planned flights that are neither completed nor cancelled are collected.
        List<FlightModel> list = new List<FlightModel>();
        for (int i = 0; i < flights.Length; i++)
        {
            FlightModel flight = flights.array[i];
            if (flight == null || !flight.isAllocated || flight.isCompleted || flight.isCanceled)
                continue;

            // Only the arrival case filters by direction. For any other value every planned flight
            // is kept, including ones still arriving, and the list is ordered by departure time.
            if (direction == Enums.TravelDirection.Arrival && flight.currentTravelDirection != Enums.TravelDirection.Arrival)
                continue;

            list.Add(flight);
        }

        // List.Sort is not stable, so flights with equal times can come out in any order.
        if (direction == Enums.TravelDirection.Arrival)
            list.Sort((a, b) => a.arrivalTimeDT.CompareTo(b.arrivalTimeDT));
        else
            list.Sort((a, b) => a.departureTimeDT.CompareTo(b.departureTimeDT));

        return list;
    }

    public FlightModel GetFlightByReferenceID(string referenceID)
    {
        if (string.IsNullOrEmpty(referenceID))
            return null;

        flightsByReference.TryGetValue(referenceID, out FlightModel flight);
        return flight;
    }

    /// <summary>
    /// Returns null both when the ID is unknown and when the flight found is not a T.
    /// </summary>
    public T GetFlightByReferenceID<T>(string referenceID) where T : FlightModel
    {
        return GetFlightByReferenceID(referenceID) as T;
    }

    /// <summary>
    /// Same lookup and cast as the generic GetFlightByReferenceID, with the same null results.
    /// </summary>
    public T GetFlightByReferenceIDAndType<T>(string referenceID) where T : FlightModel
    {
        return GetFlightByReferenceID(referenceID) as T;
    }

    /// <summary>
    /// The next commercial flight on the stand that still has to board.
    /// </summary>
    public CommercialFlightModel GetNextBoardingFlightByStand(string standReferenceID)
    {
        if (string.IsNullOrEmpty(standReferenceID))
            return null;

        // Keeps the matching flight with the earliest departureTimeDT. Because the comparison is
        // strict, on equal times the first match in array order stays.
        CommercialFlightModel next = null;
        for (int i = 0; i < flights.Length; i++)
        {
            if (flights.array[i] is CommercialFlightModel cfm && cfm.isAllocated && !cfm.isCompleted && !cfm.isCanceled
                && !cfm.boardingCompleted && standReferenceID.Equals(cfm.assignedStandReferenceID))
            {
                if (next == null || cfm.departureTimeDT < next.departureTimeDT)
                    next = cfm;
            }
        }
        return next;
    }

    /// <summary>
    /// standReferenceID must not be null, because Equals is called on it. Only planned, open
    /// flights count, and a completed flight no longer holds the stand.
    /// </summary>
    public bool StandHasAllocatedFlights(string standReferenceID)
    {
        for (int i = 0; i < flights.Length; i++)
        {
            FlightModel flight = flights.array[i];
            if (flight != null && flight.isAllocated && !flight.isCompleted && !flight.isCanceled && standReferenceID.Equals(flight.assignedStandReferenceID))
                return true;
        }
        return false;
    }

    public void CancelFlightsOnStand(string standReferenceID)
    {
        // Goes through a snapshot, so the loop is unaffected if cancelling a flight changes the
        // flight list.
        FlightModel[] all = GetAllFlights();
        for (int i = 0; i < all.Length; i++)
        {
            FlightModel flight = all[i];
            if (flight.isAllocated && !flight.isCompleted && !flight.isCanceled && standReferenceID.Equals(flight.assignedStandReferenceID))
                flight.CancelFlight();
        }
    }

    public bool HasPlannedFlight()
    {
        for (int i = 0; i < flights.Length; i++)
        {
            FlightModel flight = flights.array[i];
            if (flight != null && flight.isAllocated && !flight.isCompleted && !flight.isCanceled)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True as soon as one planned, open flight has a remote stand.
    /// </summary>
    public bool HasPlannedFlightOnRemoteStand()
    {
        for (int i = 0; i < flights.Length; i++)
        {
            FlightModel flight = flights.array[i];
            if (flight != null && flight.isAllocated && !flight.isCompleted && !flight.isCanceled && flight.StandIsRemote)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Status of a flight: the current action of its aircraft when there is one, otherwise where
    /// the flight stands in its plan.
    /// </summary>
    public FlightStatus GetFlightStatus(FlightModel flight)
    {
        // A null flight gets an empty text with Unspecified severity, so callers can show it
        // without a null check.
        if (flight == null)
            return new FlightStatus("", Enums.MessageSeverity.Unspecified);

        // The order of checks matters: cancelled wins over completed, and completed wins over
        // unallocated. A cancelled flight therefore never shows its aircraft's action.
        if (flight.isCanceled)
            return new FlightStatus(LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.status-canceled"), Enums.MessageSeverity.Critical);
        if (flight.isCompleted)
            return new FlightStatus(LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.status-completed"), Enums.MessageSeverity.Low);
        if (!flight.isAllocated)
            return new FlightStatus(LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.status-unallocated"), Enums.MessageSeverity.Medium);

        AircraftController aircraft = flight.Aircraft;
        if (aircraft != null)
        {
            // An emergency outranks a delay: a delayed emergency is Critical, a delayed normal
            // flight is High, and anything else is Low.
            Enums.MessageSeverity severity = flight.isEmergency ? Enums.MessageSeverity.Critical : (flight.isDelayed ? Enums.MessageSeverity.High : Enums.MessageSeverity.Low);
            // While an aircraft exists, the status text comes from its current action enum rather
            // than from the flight plan.
            return new FlightStatus(LocalizationManager.GetGenericKeyFromEnum(aircraft.am.AircraftAction), severity);
        }

        if (flight.isDelayed)
            return new FlightStatus(LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.status-delayed"), Enums.MessageSeverity.High);

        return new FlightStatus(LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.status-scheduled"), Enums.MessageSeverity.Low);
    }

    /// <summary>
    /// A day is full once the allocated flights arriving on that weekday reach the capacity of the
    /// largest built tower. Without a tower no flight can be handled.
    /// </summary>
    public bool CanATCTHandleMoreFlights(DayOfWeek dayOfWeek)
    {
        PlaceableStructure[] towers = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.ATCTower);
        // -1 marks that no built tower was found, which keeps it apart from a tower size whose
        // table entry is 0.
        int capacity = -1;
        for (int i = 0; i < towers.Length; i++)
        {
            if (towers[i] == null || !towers[i].isBuilt)
                continue;

            // The cast size is clamped into the table, so a size past its end uses the last entry.
            // Example: built towers whose sizes cast to 0 and 1 give max(20, 60) = 60.
            int index = Mathf.Clamp((int)towers[i].objectSize, 0, maxDailyFlightsPerTowerSize.Length - 1);
            capacity = Mathf.Max(capacity, maxDailyFlightsPerTowerSize[index]);
        }

        if (capacity < 0)
            return false;

        int count = 0;
        // Counts by the weekday of arrivalTimeDT over all dates, so flights on the same weekday in
        // different weeks add up against one capacity.
        for (int i = 0; i < flights.Length; i++)
        {
            FlightModel flight = flights.array[i];
            if (flight != null && flight.isAllocated && !flight.isCompleted && !flight.isCanceled && flight.arrivalTimeDT.DayOfWeek == dayOfWeek)
                count++;
        }

        // The comparison is strict: with capacity 60, the 60th flight on that weekday already
        // makes the day full.
        return count < capacity;
    }
    #endregion

    #region Aircraft list
    /// <summary>
    /// Same rules as AddToFlightList: a null aircraft or an already registered ReferenceID is
    /// ignored.
    /// </summary>
    public void AddToAircraftList(AircraftController aircraft)
    {
        if (aircraft == null || allAircraft.ContainsKey(aircraft.ReferenceID))
            return;

        allAircraft.Add(aircraft.ReferenceID, aircraft);
        allAircraftArray.Add(aircraft);
    }

    public void RemoveFromAircraftList(AircraftController aircraft)
    {
        if (aircraft == null)
            return;

        if (allAircraft.Remove(aircraft.ReferenceID))
            allAircraftArray.Remove(aircraft);
    }

    /// <summary>
    /// Snapshot of the non-null entries, safe to go through while aircraft are added or removed.
    /// </summary>
    public AircraftController[] GetAircraftList()
    {
        List<AircraftController> list = new List<AircraftController>(allAircraftArray.Length);
        for (int i = 0; i < allAircraftArray.Length; i++)
        {
            if (allAircraftArray.array[i] != null)
                list.Add(allAircraftArray.array[i]);
        }
        return list.ToArray();
    }

    public AircraftController GetAircraftByReferenceID(string referenceID)
    {
        if (string.IsNullOrEmpty(referenceID))
            return null;

        allAircraft.TryGetValue(referenceID, out AircraftController aircraft);
        return aircraft;
    }

    public bool TryGetAircraftByReferenceID(string referenceID, out AircraftController aircraft)
    {
        aircraft = GetAircraftByReferenceID(referenceID);
        return aircraft != null;
    }

    /// <summary>
    /// Returns float.MaxValue when there is no other aircraft. A null excludedReferenceID excludes
    /// nothing, because Equals is called on each aircraft's ID.
    /// </summary>
    public float GetDistanceToNearestAircraft(Vector2 position, string excludedReferenceID)
    {
        float nearest = float.MaxValue;
        for (int i = 0; i < allAircraftArray.Length; i++)
        {
            AircraftController aircraft = allAircraftArray.array[i];
            if (aircraft == null || aircraft.ReferenceID.Equals(excludedReferenceID))
                continue;

            nearest = Mathf.Min(nearest, Utils.GetDistance2D(aircraft.Position, position));
        }
        return nearest;
    }

    /// <summary>
    /// Page 0 counts every aircraft; any other page counts the aircraft whose stand belongs to
    /// that terminal.
    /// </summary>
    private bool IsOnPage(AircraftController aircraft, int page)
    {
        if (page == 0)
            return true;

        FlightModel flight = aircraft.FlightModel;
        // A page above 0 matches only aircraft whose flight has an assigned stand in the terminal
        // with that number.
        return flight != null && flight.StandIsAssigned && flight.Stand.TerminalNumber == page;
    }

    public int GetAircraftEnroute(int page)
    {
        int count = 0;
        for (int i = 0; i < allAircraftArray.Length; i++)
        {
            AircraftController aircraft = allAircraftArray.array[i];
            // En route means arriving and not yet landed. Departing aircraft are never counted
            // here.
            if (aircraft != null && aircraft.am.TravelDirection == Enums.TravelDirection.Arrival && !aircraft.am.hasLanded && IsOnPage(aircraft, page))
                count++;
        }
        return count;
    }

    public int CountAircraftInAction(Enums.AircraftAction[] actions, int page)
    {
        int count = 0;
        for (int i = 0; i < allAircraftArray.Length; i++)
        {
            AircraftController aircraft = allAircraftArray.array[i];
            // An aircraft is counted once if its current action appears anywhere in actions.
            if (aircraft != null && Array.IndexOf(actions, aircraft.am.AircraftAction) >= 0 && IsOnPage(aircraft, page))
                count++;
        }
        return count;
    }

    /// <summary>
    /// Item1: GA and commercial aircraft handled. Item2, Item3 and Item4: small, medium and large
    /// aircraft arriving, on the ground after landing, and departing.
    /// </summary>
    public Tuple<int2, int3, int3, int3> GetAircraftInActionsCount()
    {
        int gaHandled = 0, commercialHandled = 0;
        int[] arriving = new int[3];
        int[] atAirport = new int[3];
        int[] departing = new int[3];

        for (int i = 0; i < allAircraftArray.Length; i++)
        {
            AircraftController aircraft = allAircraftArray.array[i];
            if (aircraft == null)
                continue;

            // An aircraft without a flight counts toward neither handled total, but it still
            // counts in the size buckets.
            FlightModel flight = aircraft.FlightModel;
            if (flight != null)
            {
                if (flight.flightType == Enums.FlightType.GeneralAviation)
                    gaHandled++;
                else if (flight.flightType == Enums.FlightType.Commercial)
                    commercialHandled++;
            }

            // The weight class is clamped to 0..2 so it can index the three buckets. A value above
            // 2 lands in the last bucket.
            int size = Mathf.Clamp((int)aircraft.am.weightClass, 0, 2);
            // A departing aircraft counts only until it has departed. A non-departing aircraft
            // counts as on the ground once landed, and as arriving before that.
            if (aircraft.am.TravelDirection == Enums.TravelDirection.Departure)
            {
                if (!aircraft.am.hasDeparted)
                    departing[size]++;
            }
            else if (aircraft.am.hasLanded)
            {
                atAirport[size]++;
            }
            else
            {
                arriving[size]++;
            }
        }

        return new Tuple<int2, int3, int3, int3>(new int2(gaHandled, commercialHandled),
            new int3(arriving[0], arriving[1], arriving[2]),
            new int3(atAirport[0], atAirport[1], atAirport[2]),
            new int3(departing[0], departing[1], departing[2]));
    }

    /// <summary>
    /// Departing aircraft assigned to the runway that are not yet in its entry queue.
    /// </summary>
    public int GetRunwayDepartureQueue(RunwayModel runway)
    {
        int count = 0;
        for (int i = 0; i < allAircraftArray.Length; i++)
        {
            AircraftController aircraft = allAircraftArray.array[i];
            // The runway ID must equal the aircraft's assigned runway and the action must be
            // TaxiingToRunway. Aircraft still at the stand, and ones already past taxiing, are
            // left out.
            if (aircraft != null && aircraft.am.TravelDirection == Enums.TravelDirection.Departure && !aircraft.am.hasDeparted
                && runway.ReferenceID.Equals(aircraft.am.AssignedRunwayRefID) && aircraft.am.AircraftAction == Enums.AircraftAction.TaxiingToRunway)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Aircraft whose flight is gone can never be processed, so they are removed.
    /// </summary>
    public void RunAircraftStatusSanityCheck()
    {
        // Goes through a copy of the list, so it is unaffected if removing an aircraft changes the
        // list.
        AircraftController[] aircraft = GetAircraftList();
        for (int i = 0; i < aircraft.Length; i++)
        {
            if (aircraft[i].FlightModel == null)
                aircraft[i].OnRemoveAircraft();
        }
    }
    #endregion

    #region Runways
    private IEnumerable<RunwayModel> AllRunways()
    {
        // Re-reads the building array on every enumeration. Entries that are null or not a
        // RunwayModel are skipped by the type pattern.
        PlaceableStructure[] runways = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.Runway);
        for (int i = 0; i < runways.Length; i++)
        {
            if (runways[i] is RunwayModel runway)
                yield return runway;
        }
    }

    /// <summary>
    /// Null counts as closed, which lets callers pass the result of an as-cast without checking it
    /// first.
    /// </summary>
    private static bool IsOpen(PlaceableObject plo) => plo != null && plo.isBuilt && plo.isActivated;

    public bool OpenRunwayExists()
    {
        foreach (RunwayModel runway in AllRunways())
        {
            if (IsOpen(runway))
                return true;
        }
        return false;
    }

    /// <summary>
    /// The runway must be open, take the flight type and the aircraft size and serve the current
    /// travel direction. ignoreOperationType lets an aircraft that found no runway for its
    /// direction use any other open runway that fits it.
    /// </summary>
    public bool IsRunwayCompatible(FlightModel flight, RunwayModel runway, out string failedReason, bool ignoreOperationType)
    {
        // The reason stays empty only when every check passes. Otherwise it names the first failed
        // check.
        failedReason = "";
        if (flight == null || runway == null)
        {
            failedReason = LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.no-runway");
            return false;
        }

        if (!IsOpen(runway))
        {
            failedReason = LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.runway-closed");
            return false;
        }

        // Flight types other than Commercial and General Aviation pass this check.
        if ((flight.flightType == Enums.FlightType.Commercial && !runway.acceptCommercial) || (flight.flightType == Enums.FlightType.GeneralAviation && !runway.acceptGA))
        {
            failedReason = LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.runway-flight-type");
            return false;
        }

        if (!runway.AcceptAircraftType(flight.weightClass))
        {
            failedReason = LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.runway-size");
            return false;
        }

        // Example: an arriving flight fails on a Departure-only runway. With ignoreOperationType
        // set, the same runway passes.
        if (!ignoreOperationType && runway.runwayOperationTypes != Enums.RunwayOperationTypes.Both)
        {
            Enums.RunwayOperationTypes needed = flight.currentTravelDirection == Enums.TravelDirection.Departure ? Enums.RunwayOperationTypes.Departure : Enums.RunwayOperationTypes.Arrival;
            if (runway.runwayOperationTypes != needed)
            {
                failedReason = LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.runway-operation-type");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Picks the compatible runway with the shortest queue. A departing aircraft that still has to
    /// be deiced prefers a runway with a connected deicing pad.
    /// </summary>
    public RunwayModel RequestRunway(FlightModel flight, out string failedReason, bool ignoreOperationType, Enums.TravelDirection travelDirection, bool hasBeenDeiced)
    {
        // Ends as the reason of the last incompatible runway seen, stays "no runway" when no
        // runway exists, and is cleared once a runway is chosen.
        failedReason = LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.no-runway");
        RunwayModel best = null;
        bool bestHasDeicing = false;
        // Deicing preference applies only to departures that have not been deiced yet.
        bool wantsDeicing = travelDirection == Enums.TravelDirection.Departure && !hasBeenDeiced;

        foreach (RunwayModel runway in AllRunways())
        {
            if (!IsRunwayCompatible(flight, runway, out string reason, ignoreOperationType))
            {
                failedReason = reason;
                continue;
            }

            bool hasDeicing = runway.connectedDeicingPads.Count > 0;
            // A runway with a pad replaces a best runway without one when deicing is wanted.
            // Otherwise only a strictly shorter queue replaces, among runways alike in pads when
            // deicing is wanted. Example: wanting deicing, A (no pad, queue 1) gives way to B
            // (pad, queue 5), and C (no pad, queue 0) does not replace B.
            if (best == null
                || (wantsDeicing && hasDeicing && !bestHasDeicing)
                || ((!wantsDeicing || hasDeicing == bestHasDeicing) && runway.AircraftQueueLength < best.AircraftQueueLength))
            {
                best = runway;
                bestHasDeicing = hasDeicing;
            }
        }

        if (best != null)
            failedReason = "";

        return best;
    }

    /// <summary>
    /// Returns null when there is no runway or no entrance. The entrance point found is mapped back
    /// to the taxiway node at that position.
    /// </summary>
    public Nodes.TaxiwayNode GetNearestRunwayEntryExit(Enums.RunwayOperationTypes operationType, Vector2 startPosition, Vector2 targetPosition, Enums.Direction direction, RunwayModel runway)
    {
        if (runway == null)
            return null;

        if (runway.GetNearestRunwayEntrance(startPosition, targetPosition, direction, operationType, out Vector2 result))
            return Singleton<TaxiwayController>.Instance.GetNodeAtPosition(result);

        return null;
    }

    public bool IsHangarConnectedToARunway(HangarController hangar)
    {
        foreach (RunwayModel runway in AllRunways())
        {
            if (runway.HangarIsConnected(hangar))
                return true;
        }
        return false;
    }

    public bool IsDeicingPadConnectedToARunway(DeicingPadController deicingPad)
    {
        foreach (RunwayModel runway in AllRunways())
        {
            if (runway.DeicingPadIsConnected(deicingPad))
                return true;
        }
        return false;
    }

    private bool IsStandConnectedToRunway(StandModel stand, RunwayModel runway, Enums.ThreeStepScale size)
    {
        // The runway must be built and take the given size, and the stand needs a taxiway node to
        // path to.
        if (!runway.isBuilt || !runway.AcceptAircraftType(size) || stand.TaxiwayNode == null)
            return false;

        // The path search starts from the taxiway node nearest the runway's Position.
        if (!Singleton<TaxiwayController>.Instance.TryGetNearestNode(runway.Position, out Nodes.TaxiwayNode runwayNode))
            return false;

        // The answer is the return value of ValidateThatPathExists. The callback passed to it does
        // nothing.
        return Singleton<PathRequestManagerAircraft>.Instance.ValidateThatPathExists(runwayNode, stand.TaxiwayNode, false, OnPathFound);
    }

    /// <summary>
    /// Empty callback passed to ValidateThatPathExists. The result comes from the call's return
    /// value instead.
    /// </summary>
    private void OnPathFound(Nodes.Node[] path, bool success)
    {
    }

    public bool IsStandConnectedToARunway(StandModel stand)
    {
        foreach (RunwayModel runway in AllRunways())
        {
            // A large stand that also accepts medium aircraft counts as connected when some runway
            // reaches it for medium aircraft.
            if (IsStandConnectedToRunway(stand, runway, stand.objectSize)
                || (stand.objectSize == Enums.ThreeStepScale.Large && stand.acceptMediumOnLarge && IsStandConnectedToRunway(stand, runway, Enums.ThreeStepScale.Medium)))
                return true;
        }
        return false;
    }

    /// <summary>
    /// A large aircraft can only be planned on a stand that a runway taking large aircraft reaches.
    /// </summary>
    public bool CheckLargeStandConnections(StandModel stand, CommercialFlightModel flight)
    {
        // A null flight, a non-large flight or a helicopter needs no check and passes.
        if (flight == null || flight.weightClass != Enums.ThreeStepScale.Large || flight.isHelicopter)
            return true;

        foreach (RunwayModel runway in AllRunways())
        {
            if (IsStandConnectedToRunway(stand, runway, Enums.ThreeStepScale.Large))
                return true;
        }
        return false;
    }

    public void UpdateAllStandsInternationalOnlyStatus(bool realisticInternationalStands)
    {
        PlaceableStructure[] stands = Singleton<BuildingController>.Instance.buildingArrayManager.GetStructuresCombinaionArrayByType(Enums.StructureType.AllStandTypes);
        for (int i = 0; i < stands.Length; i++)
        {
            // Passes true for large stands only when realisticInternationalStands is false, and
            // false for every other stand. The second argument is always true here.
            if (stands[i] is StandModel stand)
                stand.ToggleAirTrafficType(stand.objectSize == Enums.ThreeStepScale.Large && !realisticInternationalStands, true);
        }
    }
    #endregion

    #region Stands, hangars and deicing pads
    private static bool SizeFits(Enums.ThreeStepScale objectSize, bool acceptMediumOnLarge, Enums.ThreeStepScale aircraftSize)
    {
        // Example: a small aircraft on a medium stand does not fit. A medium aircraft fits a large
        // object only when acceptMediumOnLarge is set.
        return objectSize == aircraftSize || (objectSize == Enums.ThreeStepScale.Large && acceptMediumOnLarge && aircraftSize == Enums.ThreeStepScale.Medium);
    }

    /// <summary>
    /// Every built stand, ordered by size and then by name, for the flight planner rows.
    /// </summary>
    public List<PlaceableStructure> GetAllAvailableStandsInOrder()
    {
        List<PlaceableStructure> list = new List<PlaceableStructure>();
        PlaceableStructure[] stands = Singleton<BuildingController>.Instance.buildingArrayManager.GetStructuresCombinaionArrayByType(Enums.StructureType.AllStandTypes);
        for (int i = 0; i < stands.Length; i++)
        {
            if (stands[i] is StandModel stand && stand.isBuilt)
                list.Add(stand);
        }

        // Orders by the size enum first and then by ordinal name comparison, so the order does not
        // depend on culture.
        list.Sort((a, b) =>
        {
            int size = a.objectSize.CompareTo(b.objectSize);
            return size != 0 ? size : string.Compare(a.ObjectName, b.ObjectName, StringComparison.Ordinal);
        });
        return list;
    }

    private bool IsStandFreeFor(StandModel stand, FlightModel flight)
    {
        // acceptHelicopter must equal isHelicopter, so helipads take only helicopters and regular
        // stands take none. The GA check applies only to GA flights. StandHasAllocatedFlights
        // scans every flight, so each call costs one pass over the flight list.
        return IsOpen(stand) && !stand.IsHandlingFlight && !StandHasAllocatedFlights(stand.ReferenceID)
            && stand.acceptHelicopter == flight.isHelicopter
            && (flight.flightType != Enums.FlightType.GeneralAviation || stand.AcceptGA)
            && SizeFits(stand.objectSize, stand.acceptMediumOnLarge, flight.weightClass);
    }

    /// <summary>
    /// Returns the first fitting stand in array order, with no preference for distance or size.
    /// </summary>
    private StandModel FindFreeStand(FlightModel flight)
    {
        PlaceableStructure[] stands = Singleton<BuildingController>.Instance.buildingArrayManager.GetStructuresCombinaionArrayByType(Enums.StructureType.AllStandTypes);
        for (int i = 0; i < stands.Length; i++)
        {
            if (stands[i] is StandModel stand && IsStandFreeFor(stand, flight))
                return stand;
        }
        return null;
    }

    /// <summary>
    /// For an aircraft that landed without a stand, mostly general aviation.
    /// </summary>
    public void GetAndAssignAvailableStand(AircraftController aircraft)
    {
        FlightModel flight = aircraft.FlightModel;
        // A flight that already has a stand keeps it. When no stand is free, the flight is left
        // without one.
        if (flight == null || flight.StandIsAssigned)
            return;

        StandModel stand = FindFreeStand(flight);
        if (stand != null)
            flight.Stand = stand;
    }

    /// <summary>
    /// Occupies the stand under the flight's referenceID. An aircraft without a flight changes
    /// nothing.
    /// </summary>
    public void ReportStandOccupation(AircraftController aircraft, StandModel stand)
    {
        FlightModel flight = aircraft.FlightModel;
        if (flight != null && stand != null)
            stand.Occupy(flight.referenceID);
    }

    /// <summary>
    /// Hangars that fit the aircraft, are not busy and reach a runway, nearest first.
    /// </summary>
    public List<HangarController> GetAvailableHangars(Enums.ThreeStepScale aircraftSize, Enums.FlightType flightType, Vector3 position, string airlineReferenceID, string aircraftReferenceID)
    {
        List<HangarController> list = new List<HangarController>();
        PlaceableStructure[] hangars = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AircraftHangar);
        for (int i = 0; i < hangars.Length; i++)
        {
            HangarController hangar = hangars[i] as HangarController;
            // The as-cast may give null. IsOpen treats null as closed, and short-circuiting means
            // the later member reads are not reached.
            if (!IsOpen(hangar) || !SizeFits(hangar.objectSize, hangar.acceptMediumOnLarge, aircraftSize))
                continue;
            if ((flightType == Enums.FlightType.Commercial && !hangar.AcceptCommercial) || (flightType == Enums.FlightType.GeneralAviation && !hangar.AcceptGA))
                continue;
            // An empty acceptOnlyAirline takes every airline. Otherwise the airline ID must match
            // exactly.
            if (!string.IsNullOrEmpty(hangar.acceptOnlyAirline) && !hangar.acceptOnlyAirline.Equals(airlineReferenceID))
                continue;
            // A busy hangar stays in the list for the aircraft it is already handling.
            if (hangar.IsHandlingAircraft && !hangar.currentAircraftReferenceID.Equals(aircraftReferenceID))
                continue;
            // The runway connection is checked last, because it goes through every runway.
            if (!IsHangarConnectedToARunway(hangar))
                continue;

            list.Add(hangar);
        }

        list.Sort((a, b) => Utils.GetDistance2D(a.Position, position).CompareTo(Utils.GetDistance2D(b.Position, position)));
        return list;
    }

    /// <summary>
    /// Deicing pads that fit the aircraft and reach a runway, shortest queue first and then
    /// nearest.
    /// </summary>
    public List<DeicingPadController> GetAvailableDeicingStands(Enums.ThreeStepScale aircraftSize, Enums.FlightType flightType, Vector2 position)
    {
        List<DeicingPadController> list = new List<DeicingPadController>();
        PlaceableStructure[] pads = Singleton<BuildingController>.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.AircraftDeicingStand);
        for (int i = 0; i < pads.Length; i++)
        {
            DeicingPadController pad = pads[i] as DeicingPadController;
            // Same null handling as for hangars: a failed cast is treated as closed.
            if (!IsOpen(pad) || !SizeFits(pad.objectSize, pad.acceptMediumOnLarge, aircraftSize))
                continue;
            if ((flightType == Enums.FlightType.Commercial && !pad.AcceptCommercial) || (flightType == Enums.FlightType.GeneralAviation && !pad.AcceptGA))
                continue;
            if (!IsDeicingPadConnectedToARunway(pad))
                continue;

            list.Add(pad);
        }

        list.Sort((a, b) =>
        {
            // Sorted by queue load first. Only pads with equal load are ordered by distance.
            int load = a.AircraftDeicingQueueLoad.CompareTo(b.AircraftDeicingQueueLoad);
            return load != 0 ? load : Utils.GetDistance2D(a.Position, position).CompareTo(Utils.GetDistance2D(b.Position, position));
        });
        return list;
    }
    #endregion

    #region Spawning
    /// <summary>
    /// Activates planned flights once they are due and spawns their aircraft shortly before the
    /// scheduled arrival.
    /// </summary>
    private IEnumerator FlightActivationLoop()
    {
        while (true)
        {
            // Takes a fresh snapshot on each pass, so flights added during a pass are seen one
            // second later.
            DateTime now = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
            FlightModel[] all = GetAllFlights();
            for (int i = 0; i < all.Length; i++)
            {
                FlightModel flight = all[i];
                // Only commercial flights are handled here. GA flights are activated by TrySpawnGA
                // and RespawnGA instead.
                if (!(flight is CommercialFlightModel) || !flight.isAllocated || flight.isCompleted || flight.isCanceled)
                    continue;

                // isActivated is set before ActivateFlight so the flight is not activated again on
                // a later pass.
                if (!flight.isActivated && flight.ShouldActivateFlight(now))
                {
                    flight.isActivated = true;
                    flight.ActivateFlight();
                }

                // An active flight asks for the check-in desks it still lacks until its check-in closes.
                if (!flight.isCanceled)
                    ((CommercialFlightModel)flight).AssignCheckinDesk();

                // Spawns once the clock reaches the arrival time minus the lead. Example: arrival
                // at 14:00 with a 30-minute lead spawns at 13:30, or on the first pass after it.
                // If the spawn returns null, it is tried again each second.
                if (flight.isActivated && !flight.isCanceled && !flight.AircraftIsAssigned && string.IsNullOrEmpty(flight.assignedAircraftReferenceID)
                    && now >= flight.arrivalTimeDT.AddMinutes(-aircraftSpawnLeadMinutes))
                {
                    SpawnAircraftForFlight(flight);
                }
            }

            // One-second cadence, which bounds how late an activation or spawn can be.
            yield return Utils.oneSecondWait;
        }
    }

    private IEnumerator GeneralAviationLoop()
    {
        while (true)
        {
            // Waits first, so the first try comes one minute after the loop starts. WaitForSeconds
            // follows Unity's scaled time.
            yield return new WaitForSeconds(60f);
            // Only while the airport is open. Half of the tries ask for a helicopter.
            if (Singleton<AirportController>.Instance.IsAirportOpen && Utils.ChanceOccured(gaSpawnProbability))
                TrySpawnGA(Utils.ChanceOccured(0.5f));
        }
    }

    private AircraftController SpawnAircraftForFlight(FlightModel flight)
    {
        // Returns null with no side effects when the type isn't owned or has no prefab.
        if (!OwnsDLCAircraft(flight.aircraftTypeString))
            return null;

        GameObject prefab = GetAircraftGameObject(flight.aircraftTypeString);
        if (prefab == null)
            return null;

        Transform spawnPoint = Singleton<ObjectPoolController>.Instance.genericSpawnPoint;
        // Instantiates at the shared spawn point and parents the aircraft under the scene root.
        GameObject aircraftGO = Instantiate(prefab, spawnPoint.position, spawnPoint.rotation, FolderController.Instance.GetSceneRootTransform());
        AircraftController aircraft = aircraftGO.GetComponent<AircraftController>();
        // The flight link is set before FinalizeFlightDetails and LaunchAircraft, which run in
        // that order.
        aircraft.am.FlightRefID = flight.referenceID;
        flight.FinalizeFlightDetails(aircraft);
        aircraft.LaunchAircraft();
        return aircraft;
    }

    /// <summary>
    /// Creates a general aviation flight to a free GA stand (a helipad when helicopter is set) with
    /// an owned aircraft type of the stand's size, and spawns its aircraft.
    /// </summary>
    public bool TrySpawnGA(bool helicopter)
    {
        // Helicopters can spawn without an open runway. Fixed-wing GA aircraft cannot.
        if (!OpenRunwayExists() && !helicopter)
            return false;

        List<AircraftController> candidates = new List<AircraftController>();
        // Candidates are owned GA prefabs whose helicopter flag matches the request.
        foreach (AircraftController prefab in aircraftPrefabsByType.Values)
        {
            if (prefab.am.operatingType == Enums.FlightType.GeneralAviation && prefab.am.isHelicopter == helicopter && OwnsDLCAircraft(prefab.am.aircraftType))
                candidates.Add(prefab);
        }

        while (candidates.Count > 0)
        {
            // Each round removes the random pick, so each type is tried at most once and the loop
            // always ends.
            AircraftController prefab = Utils.RandomItemInCollection(candidates);
            candidates.Remove(prefab);

            GeneralFlightModel flight = new GeneralFlightModel();
            flight.flightType = Enums.FlightType.GeneralAviation;
            flight.isHelicopter = helicopter;
            flight.weightClass = prefab.am.weightClass;

            // The stand is searched before a route is generated, so a type with no free stand
            // costs no route.
            StandModel stand = FindFreeStand(flight);
            if (stand == null)
                continue;

            if (InitializeGAFlight(flight, prefab.am))
            {
                flight.Stand = stand;
                flight.isAllocated = true;
                AddToFlightList(flight);
                flight.isActivated = true;
                flight.ActivateFlight();
                if (SpawnAircraftForFlight(flight) != null)
                    return true;

                // Undoes the registration when the spawn fails, then moves on to the next type.
                RemoveFromFlightList(flight);
            }
        }

        return false;
    }

    private bool InitializeGAFlight(GeneralFlightModel flight, AircraftModel model)
    {
        // Types unknown to CustomEnums fall back to Small size for route generation.
        Enums.GenericSize size = CustomEnums.TryGetAircraftType(model.aircraftType, out AircraftType type) ? type.size : Enums.GenericSize.Small;
        Route route = TravelController.GenerateRoute(model.rangeKM, size, model.weightClass);
        if (route == null)
            return false;

        // The return route is a reversed Route built from the outbound one.
        Route reverseRoute = new Route(route);
        reverseRoute.ReverseRoute();
        // The stay length comes from RandomRangeI(60, 240), in minutes.
        TimeSpan parkingTime = new TimeSpan(0, Utils.RandomRangeI(60, 240), 0);
        flight.InitializeFlightDetails(model.aircraftType, parkingTime, model.modelNbr + route.routeNbr, route, reverseRoute);
        return true;
    }

    /// <summary>
    /// Spawns an aircraft for an existing general aviation flight, for example one created for an
    /// emergency. Fails when no free stand fits it.
    /// </summary>
    public bool RespawnGA(string flightReferenceID)
    {
        FlightModel flight = GetFlightByReferenceID(flightReferenceID);
        // Only GA flights that have no aircraft yet can be respawned.
        if (flight == null || flight.flightType != Enums.FlightType.GeneralAviation || flight.AircraftIsAssigned)
            return false;

        // A stand assigned earlier is kept. Otherwise the first free fitting stand is taken, and
        // the call fails when there is none.
        if (!flight.StandIsAssigned)
        {
            StandModel stand = FindFreeStand(flight);
            if (stand == null)
                return false;
            flight.Stand = stand;
        }

        // The flight is marked planned and activated at most once, even across repeated calls.
        flight.isAllocated = true;
        if (!flight.isActivated)
        {
            flight.isActivated = true;
            flight.ActivateFlight();
        }
        return SpawnAircraftForFlight(flight) != null;
    }

    /// <summary>
    /// Development command: marks the named aircraft type as landed for the statistics.
    /// </summary>
    public void DebugLandAircraft(string aircraftType)
    {
        // Trim lets typed input with stray spaces still match the exact type names.
        RecordLandedType(aircraftType.Trim());
    }
    #endregion

    #region Statistics
    private void LoadStats()
    {
        if (statsLoaded)
            return;

        AchievementManager achievementManager = SingletonNonDestroy<AchievementManager>.Instance;
        if (achievementManager == null)
            return;

        // The non-short-circuit & makes all three GetStat calls run even when one fails.
        // statsLoaded is true only if all three succeed.
        statsLoaded = achievementManager.GetStat(Utils.RemoteStats.GA_DEPARTED, out gaAircraftDeparted)
            & achievementManager.GetStat(Utils.RemoteStats.COM_DEPARTED, out comAircraftDeparted)
            & achievementManager.GetStat(Utils.RemoteStats.FLIGHTS_DELAYED, out flightsDelayed);

        // Each landed stat is read on its own. A failed read leaves those flags all false.
        if (achievementManager.GetStat(Utils.RemoteStats.SMALL_TYPES_LANDED, out int small))
            SetFromInt(smallAircraftLanded, small);
        if (achievementManager.GetStat(Utils.RemoteStats.MEDIUM_TYPES_LANDED, out int medium))
            SetFromInt(mediumAircraftLanded, medium);
        if (achievementManager.GetStat(Utils.RemoteStats.LARGE_TYPES_LANDED, out int large))
            SetFromInt(largeAircraftLanded, large);
    }

    private static void SetFromInt(bool[] array, int value)
    {
        // Bit i sets flag i, for at most 32 flags. Example: value 5 (binary 101) over four flags
        // gives true, false, true, false.
        for (int i = 0; i < array.Length && i < 32; i++)
            array[i] = (value & (1 << i)) != 0;
    }

    private static void UpdateStat(string statID, int value, int max)
    {
        AchievementManager achievementManager = SingletonNonDestroy<AchievementManager>.Instance;
        // Values above max are not sent, though the local counter keeps growing.
        if (achievementManager != null && value <= max)
            achievementManager.UpdateStat(statID, value);
    }

    public void AircraftLanded(FlightModel flight)
    {
        if (flight != null)
            RecordLandedType(flight.aircraftTypeString);
    }

    private void RecordLandedType(string aircraftType)
    {
        // A type listed in more than one size array is recorded in each of them.
        RecordLandedType(aircraftType, smallAircraftLandedTypes, smallAircraftLanded, Utils.RemoteStats.SMALL_TYPES_LANDED);
        RecordLandedType(aircraftType, mediumAircraftLandedTypes, mediumAircraftLanded, Utils.RemoteStats.MEDIUM_TYPES_LANDED);
        RecordLandedType(aircraftType, largeAircraftLandedTypes, largeAircraftLanded, Utils.RemoteStats.LARGE_TYPES_LANDED);
    }

    private static void RecordLandedType(string aircraftType, string[] types, bool[] landed, string statID)
    {
        int index = Array.IndexOf(types, aircraftType);
        // Unknown types, indices past the flags and types already landed are ignored. Each type
        // therefore pushes the stat at most once until the next reset.
        if (index < 0 || index >= landed.Length || landed[index])
            return;

        landed[index] = true;
        // The flags are packed back into an int. The int.MaxValue limit lets every value through.
        UpdateStat(statID, Utils.GetIntFromBoolArray(landed), int.MaxValue);
    }

    public void AircraftDeparted(FlightModel flight)
    {
        if (flight == null)
            return;

        // Every non-commercial flight type counts as a GA departure.
        DebugDepartAircraftType(flight.flightType == Enums.FlightType.Commercial, 1);
    }

    public void DebugDepartAircraftType(bool commercial, int amount)
    {
        if (commercial)
        {
            // The amount is added to the total, which is sent only while it stays within
            // COM_DEPARTED_MAX.
            comAircraftDeparted += amount;
            UpdateStat(Utils.RemoteStats.COM_DEPARTED, comAircraftDeparted, Utils.RemoteStats.COM_DEPARTED_MAX);
        }
        else
        {
            gaAircraftDeparted += amount;
            UpdateStat(Utils.RemoteStats.GA_DEPARTED, gaAircraftDeparted, Utils.RemoteStats.GA_DEPARTED_MAX);
        }
    }

    public void AddFlightsDelayed(int amount)
    {
        // The amount is added to the running total, which is sent only while it stays within
        // FLIGHTS_DELAYED_MAX.
        flightsDelayed += amount;
        UpdateStat(Utils.RemoteStats.FLIGHTS_DELAYED, flightsDelayed, Utils.RemoteStats.FLIGHTS_DELAYED_MAX);
    }

    /// <summary>
    /// Resets only the local values. The achievement stats are left as they are, and statsLoaded
    /// stays set, so LoadStats will not read them again.
    /// </summary>
    public void ResetStats()
    {
        gaAircraftDeparted = 0;
        comAircraftDeparted = 0;
        flightsDelayed = 0;
        ResetLandedArrays();
    }
    #endregion
}
