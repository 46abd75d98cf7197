/*
 * Serves as the airport's central registry. Persons and assets are each held twice: in a
 * dictionary keyed by reference ID for direct lookups, and in a DynamicSimpleArray for the linear
 * scans most queries run. The object's slot index is stored back on it, so removal needs no
 * search. The queries pick people to bring to or take from the airport, transit structures, desks,
 * rooms and parking objects, and count staff, contractors and bags. InitializeAirportController
 * must run first: it subscribes to hourly ticks, seeds the stat counters from AchievementManager
 * and starts the loop that recomputes the facility flags, which stay false or zero until that
 * loop's first pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps every person and every asset of the airport, the executives and the airport's own data,
/// and regularly scans the placed structures for what the airport has (runways, stands, depots,
/// stations...), which the rest of the game reads through the has... flags and counts.
/// </summary>
public class AirportController : Singleton<AirportController>, IObserverHoursTime
{
    // Opening hours: isBusinessOpenHours and isPreBusinessWorkingHours are set by
    // BusinessController.SetBusinessOpenHoursState, the visiting flags here each hour.
    public static bool isBusinessOpenHours;
    public static bool isPreBusinessWorkingHours;
    /// <summary>
    /// Both are recomputed only by UpdateVisitingHours, on initialisation and at each passing hour.
    /// A change to the business hours made mid-hour is therefore seen here only at the next hour
    /// tick.
    /// </summary>
    public static bool isVisitingHours;
    public static bool visitorsShouldLeave;

    // Upgrades: true while an open room of the kind exists for passengers to use.
    public static bool hasAirlineLoungeUpgrade;
    /// <summary>
    /// Written on every pass of the facility loop by UpdateItemAndRoomFacilities. They are static,
    /// so other code reads them without the singleton instance, and they stay false until the first
    /// pass.
    /// </summary>
    public static bool hasFoodUpgrade;
    public static bool hasShopUpgrade;

    /// <summary>
    /// Holds the airport status and the executives' reference IDs. Replacing the whole object
    /// through the setter also changes what IsAirportOpen and GetExecutiveByType return from then
    /// on.
    /// </summary>
    [SerializeField] private AirportData airportData = new AirportData();
    public AirportData AirportData { get { return airportData; } set { airportData = value; } }

    [Header("Staff")]
    /// <summary>
    /// Skill gained by training as a share of the current skill, see EmployeeController.SkillAfterTrain.
    /// </summary>
    public AnimationCurve staffTrainCurve = new AnimationCurve();

    /// <summary>
    /// Lookup by reference ID. It must stay in step with allPersonsArray; AddPersonToList and
    /// RemoveFromPersonList change both, so persons should be added and removed only through them.
    /// </summary>
    private readonly Dictionary<string, PersonController> allPersons = new Dictionary<string, PersonController>();
    /// <summary>
    /// Holds the same persons for iteration. Loops run to Length rather than array.Length, because
    /// the backing array can hold more slots than there are persons. 64 is only the starting
    /// capacity.
    /// </summary>
    private readonly DynamicSimpleArray<PersonController> allPersonsArray = new DynamicSimpleArray<PersonController>(64);
    /// <summary>
    /// Only the EmployeeController subset of the persons, in the order they were added. The list is
    /// public, so changing it directly bypasses the dictionary and array above.
    /// </summary>
    public readonly List<EmployeeController> allEmployees = new List<EmployeeController>();

    /// <summary>
    /// Kept in step with allAssetsArray by AddAssetToList and RemoveFromAssetList, in the same way
    /// as the person collections.
    /// </summary>
    private readonly Dictionary<string, AssetController> allAssets = new Dictionary<string, AssetController>();
    public readonly DynamicSimpleArray<AssetController> allAssetsArray = new DynamicSimpleArray<AssetController>(64);
    /// <summary>
    /// Construction material that contractors may use. Rebuilt from the assets by
    /// ValidateExistingConstructionMaterial and whenever a piece of it is removed.
    /// </summary>
    public readonly DynamicSimpleArray<GoodsController> allConstructionMaterial = new DynamicSimpleArray<GoodsController>(16);

    /// <summary>
    /// One buffer shared by GetPersonSelectionHighlighterDatas and
    /// GetAssetSelectionHighlighterDatas. Each call clears it and returns it, so a list held from
    /// an earlier call is overwritten by the next one.
    /// </summary>
    private readonly List<SelectionHighlighterData> listOfSelectionData = new List<SelectionHighlighterData>();

    /// <summary>
    /// Share by which a present executive lowers the costs (CFO, procurement director) or raises
    /// the output (the other executives) they are responsible for.
    /// </summary>
    private const float executivePresenceEffect = 0.1f;
    /// <summary>
    /// At most one model per executive type. It is filled and emptied by SetExecutivePresenceStatus
    /// and also emptied by ResetExecutiveByType. GetExecutivePresenceModifier looks only at whether
    /// a key exists.
    /// </summary>
    private readonly Dictionary<Enums.EmployeeType, EmployeeModel> presentExecutives = new Dictionary<Enums.EmployeeType, EmployeeModel>();

    /// <summary>
    /// Non-GA movements between these hours pay the restricted-time charge, see RunwayModel.
    /// </summary>
    public const int restrictedOperationStartHour = 22;
    /// <summary>
    /// The start hour is greater than the end hour, so the window wraps past midnight.
    /// IsTimeWithinRestrictedOperationTime handles that case separately.
    /// </summary>
    public const int restrictedOperationEndHour = 6;
    /// <summary>
    /// Distance a queuer adds to a desk when people choose between desks.
    /// </summary>
    private const float deskQueuerDistanceWeight = 5f;

    // Counters
    private int nbrOfVisitors;
    /// <summary>
    /// These three totals are seeded from the platform stats in InitializeAirportController. After
    /// each change, the whole running total is written back to the platform, not just the
    /// increment.
    /// </summary>
    private int nbrOfPassengersDeparted;
    private int nbrOfBagsRerouted;
    private int nbrOfBagsManuallyScanned;
    /// <summary>
    /// Arrivals and departures are counted separately, and all four counters are zeroed together by
    /// ResetAllTransitAttempts.
    /// </summary>
    private int successfulArrivalTransitAttempts;
    private int failedArrivalTransitAttempts;
    private int successfulDepartureTransitAttempts;
    private int failedDepartureTransitAttempts;

    /// <summary>
    /// Last index chosen per key for the Cyclic preference. A key with no entry reads as 0, so its
    /// first pick is index 1 when more than one structure is available.
    /// </summary>
    private readonly Dictionary<Enums.StructureType, int> cyclicTransitStructureIndex = new Dictionary<Enums.StructureType, int>();
    /// <summary>
    /// Scratch list shared by both GetAvailableTransitStructure overloads and cleared at the start
    /// of each call. Only a structure taken from it is returned, never the list itself.
    /// </summary>
    private readonly List<PlaceableStructure> tmpStructureList = new List<PlaceableStructure>();

    #region Facilities
    /// <summary>
    /// All facility flags and counts are written only by UpdateStructureFacilities and
    /// UpdateItemAndRoomFacilities. Between passes they can lag building or demolition by up to one
    /// second.
    /// </summary>
    [HideInInspector] public bool hasRunway;
    [HideInInspector] public bool hasOpenRunway;
    [HideInInspector] public bool hasMediumClassRunway;
    [HideInInspector] public bool hasLargeClassRunway;
    [HideInInspector] public bool hasATC;
    [HideInInspector] public bool hasSmallStand;
    [HideInInspector] public bool hasMediumStand;
    [HideInInspector] public bool hasLargeStand;
    /// <summary>
    /// Set when any built large stand has acceptMediumOnLarge set.
    /// </summary>
    [HideInInspector] public bool hasLargeStandThatAcceptsMedium;
    /// <summary>
    /// A stand counts as commercial when a boarding desk is connected or it is remote.
    /// hasSmallCommercialStand applies the same test to small stands only.
    /// </summary>
    [HideInInspector] public bool hasCommercialStand;
    [HideInInspector] public bool hasSmallCommercialStand;
    [HideInInspector] public bool hasAnyConcreteOrAsphaltStand;
    [HideInInspector] public bool hasSmallInternationalStand;
    [HideInInspector] public bool hasMediumInternationalStand;
    [HideInInspector] public bool hasLargeInternationalStand;
    /// <summary>
    /// Each count holds the built StandModel stands of its size, international or not.
    /// </summary>
    [HideInInspector] public int smallStandCount;
    [HideInInspector] public int mediumStandCount;
    [HideInInspector] public int largeStandCount;
    /// <summary>
    /// Share of the stands of a size that are not international, used as the chance of a flight of
    /// that size coming from a domestic airport.
    /// </summary>
    [HideInInspector] public float smallDomesticStandRatio;
    /// <summary>
    /// Worked example: 4 built medium stands, 1 of them international, give (4 - 1) / 4 = 0.75.
    /// With no stand of a size, the ratio is 0, not 1.
    /// </summary>
    [HideInInspector] public float mediumDomesticStandRatio;
    [HideInInspector] public float largeDomesticStandRatio;
    /// <summary>
    /// Every built helipad that is not small is counted as medium.
    /// </summary>
    [HideInInspector] public bool hasSmallHelipad;
    [HideInInspector] public bool hasMediumHelipad;
    [HideInInspector] public int smallHelipadCount;
    [HideInInspector] public int mediumHelipadCount;
    /// <summary>
    /// Every built weather station that is not small sets the large flag.
    /// </summary>
    [HideInInspector] public bool hasSmallWeatherStation;
    [HideInInspector] public bool hasLargeWeatherStation;
    [HideInInspector] public bool hasFuelDepot;
    /// <summary>
    /// Only fuel depots that report IsConnected feed these flags. The content flag also needs a
    /// total load above zero.
    /// </summary>
    [HideInInspector] public bool hasConnectedAvgasFuelDepot;
    [HideInInspector] public bool hasConnectedJetA1FuelDepot;
    [HideInInspector] public bool hasAvgasFuelDepotWithContent;
    [HideInInspector] public bool hasDeicingFluidDepot;
    [HideInInspector] public bool hasDeliverySite;
    /// <summary>
    /// The only flag that counts a placed structure rather than a built one.
    /// </summary>
    [HideInInspector] public bool hasPlacedVehicleCheckpoint;
    [HideInInspector] public bool hasBuiltPoliceStation;
    [HideInInspector] public bool hasBuiltEmergencyResponseStation;
    [HideInInspector] public bool hasSecurityCheckpoint;
    [HideInInspector] public bool hasMediumSecurity;
    [HideInInspector] public bool hasLargeLargeSecurity;
    /// <summary>
    /// Set by a built shop room. hasShopUpgrade, in contrast, needs an open one.
    /// </summary>
    [HideInInspector] public bool hasShopRoom;
    [HideInInspector] public bool showUndergroundAssets;

    /// <summary>
    /// Sums the three int counts as a float. For example, 2 small, 3 medium and 1 large give 6.
    /// </summary>
    public float AllStandCount { get { return smallStandCount + mediumStandCount + largeStandCount; } }
    public float AllHelipadCount { get { return smallHelipadCount + mediumHelipadCount; } }
    #endregion

    public bool IsAirportOpen { get { return AirportData.airportStatus; } }

    /// <summary>
    /// Awake hides the base method, so base.Awake is called to keep the Singleton's own Awake
    /// running.
    /// </summary>
    private void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// The order matters. Subscribing first makes NotifyHourHasPassed arrive each hour. Computing
    /// the visiting flags at once avoids waiting for the first tick. The facility loop starts last.
    /// Each call starts another loop.
    /// </summary>
    public void InitializeAirportController()
    {
        Singleton<TimeController>.Instance.Subscribe(this);
        UpdateVisitingHours();

        // The stat counters continue from the values the platform holds.
        if (SingletonNonDestroy<AchievementManager>.Instance.GetStat("PaxDeparted", out int paxDeparted))
            nbrOfPassengersDeparted = paxDeparted;
        if (SingletonNonDestroy<AchievementManager>.Instance.GetStat("BagsRerouted", out int bagsRerouted))
            nbrOfBagsRerouted = bagsRerouted;
        if (SingletonNonDestroy<AchievementManager>.Instance.GetStat("BagsManuallyScanned", out int bagsScanned))
            nbrOfBagsManuallyScanned = bagsScanned;

        // The loop belongs to this MonoBehaviour, so it stops if the object is disabled or
        // destroyed.
        StartCoroutine(UpdateFacilities());
    }

    /// <summary>
    /// Called by TimeController through IObserverHoursTime once the subscription in
    /// InitializeAirportController is made.
    /// </summary>
    public void NotifyHourHasPassed()
    {
        UpdateVisitingHours();
    }

    /// <summary>
    /// Visitors may come while businesses are open and are asked to leave in the last open hour.
    /// </summary>
    private void UpdateVisitingHours()
    {
        int hour = Singleton<TimeController>.Instance.GetCurrentContinuousTime().Hour;
        int closeHour = SingletonNonDestroy<BusinessController>.Instance.CurrentBusinessCloseHour;

        isVisitingHours = SingletonNonDestroy<BusinessController>.Instance.IsBusinessOpenHours;
        // Worked example: with a close hour of 20, the hour 19 gives 19 >= 19, so visitors are
        // told to leave one hour early; hour 18 does not. Outside business hours this is always
        // true.
        visitorsShouldLeave = !isVisitingHours || hour >= closeHour - 1;
    }

    #region Persons
    public void AddPersonToList(PersonController person)
    {
        // Null persons and IDs already present are ignored, so the first registration for an ID is
        // kept.
        if (person == null || allPersons.ContainsKey(person.ReferenceID))
        {
            return;
        }

        allPersons.Add(person.ReferenceID, person);
        // The IndexWrapper returned by Add is stored on the person, so removal can free the slot
        // directly without searching.
        person.airportControllerIndex = allPersonsArray.Add(person);

        if (person is EmployeeController employee)
        {
            allEmployees.Add(employee);
        }
    }

    public void RemoveFromPersonList(PersonController person)
    {
        // Dictionary.Remove returns false for an unregistered ID. The array is then left
        // untouched, so a second removal does nothing.
        if (person == null || !allPersons.Remove(person.ReferenceID))
        {
            return;
        }

        allPersonsArray.Remove(person.airportControllerIndex);
        // An index of -1 marks the person as no longer registered.
        person.airportControllerIndex = new IndexWrapper() { Index = -1 };

        if (person is EmployeeController employee)
        {
            allEmployees.Remove(employee);
        }
    }

    /// <summary>
    /// Returns a copy. GetAllPersonsDynamic below returns the live array instead, which changes as
    /// persons are added and removed; it must be read only up to its Length.
    /// </summary>
    public PersonController[] GetAllPersons()
    {
        return allPersonsArray.ToArray();
    }

    public DynamicSimpleArray<PersonController> GetAllPersonsDynamic()
    {
        return allPersonsArray;
    }

    public EmployeeController[] GetAllEmployees()
    {
        return allEmployees.ToArray();
    }

    public T GetPersonByReferenceID<T>(string referenceID) where T : PersonController
    {
        // Null and empty IDs give null. So does an ID whose person is not of type T, because of
        // the as cast.
        if (string.IsNullOrEmpty(referenceID))
        {
            return null;
        }

        allPersons.TryGetValue(referenceID, out PersonController person);
        return person as T;
    }

    /// <summary>
    /// One entry per reference ID, in the same order; IDs without a person of type T give null.
    /// </summary>
    public T[] GetPersonsByReferenceIDs<T>(List<string> referenceIDs) where T : PersonController
    {
        if (referenceIDs == null)
        {
            return new T[0];
        }

        T[] persons = new T[referenceIDs.Count];
        for (int i = 0; i < referenceIDs.Count; i++)
        {
            persons[i] = GetPersonByReferenceID<T>(referenceIDs[i]);
        }

        return persons;
    }

    /// <summary>
    /// Unlike GetPersonsByReferenceIDs, unknown IDs are skipped, so the result can be shorter than
    /// the ID list.
    /// </summary>
    public List<SelectionHighlighterData> GetPersonSelectionHighlighterDatas<T>(List<string> referenceIDs) where T : PersonController
    {
        listOfSelectionData.Clear();

        if (referenceIDs == null)
        {
            return listOfSelectionData;
        }

        for (int i = 0; i < referenceIDs.Count; i++)
        {
            T person = GetPersonByReferenceID<T>(referenceIDs[i]);
            if (person == null) { continue; }

            listOfSelectionData.Add(new SelectionHighlighterData(person, person.Reference, person.ObjectAreaSize, person.Floor));
        }

        return listOfSelectionData;
    }

    /// <summary>
    /// A linear scan over every person using string equality. A null room ID therefore matches the
    /// persons whose current room ID is null.
    /// </summary>
    public List<string> GetPersonReferenceIDsByCurrentRoom(string roomReferenceID)
    {
        List<string> referenceIDs = new List<string>();
        for (int i = 0; i < allPersonsArray.Length; i++)
        {
            if (allPersonsArray.array[i].PersonModel.currentRoomReferenceID == roomReferenceID)
            {
                referenceIDs.Add(allPersonsArray.array[i].ReferenceID);
            }
        }

        return referenceIDs;
    }

    public List<string> GetPersonReferenceIDsInteractingWithInteractionItem(string interactionItemReferenceID)
    {
        List<string> referenceIDs = new List<string>();
        for (int i = 0; i < allPersonsArray.Length; i++)
        {
            if (allPersonsArray.array[i].PersonModel.currentInteractionItemReferenceID == interactionItemReferenceID)
            {
                referenceIDs.Add(allPersonsArray.array[i].ReferenceID);
            }
        }

        return referenceIDs;
    }

    /// <summary>
    /// The person standing within half a unit of the position on the floor, other than the one
    /// asking.
    /// </summary>
    public PersonController GetPersonFromPosition(Vector3 position, int floor, PersonController personToIgnore)
    {
        // Skips the asking person, other floors, persons away from the airport and paused persons.
        // The first match in array order is returned, which need not be the nearest one.
        for (int i = 0; i < allPersonsArray.Length; i++)
        {
            PersonController person = allPersonsArray.array[i];
            if (person == personToIgnore || person.Floor != floor || !person.PersonModel.isAtAirport || person.PersonModel.isPaused)
            {
                continue;
            }

            if (Utils.GetDistance2D(position, person.FloorPosition) < 0.5f)
            {
                return person;
            }
        }

        return null;
    }

    public string GetRandomPassportNumber()
    {
        // Two characters taken from codes in the 65–90 range, followed by a seven-digit number
        // between 1000000 and 9999999.
        return ((char)Utils.RandomRangeI(65, 90)).ToString() + ((char)Utils.RandomRangeI(65, 90)).ToString() + Utils.RandomRangeI(1000000, 9999999).ToString();
    }
    #endregion

    #region Passengers, visitors and arrivals
    /// <summary>
    /// With the defaults, every passenger at the airport is counted. A location other than
    /// Location.Unspecified is compared with the terminal area number found at the passenger's
    /// floor position.
    /// </summary>
    public int GetNbrOfPassengersAtAirport(Enums.TravelDirection travelDirection = Enums.TravelDirection.Unspecified, int location = Location.Unspecified)
    {
        int count = 0;
        for (int i = 0; i < allPersonsArray.Length; i++)
        {
            if (allPersonsArray.array[i] is PassengerController passenger && passenger.PersonModel.isAtAirport
                && (travelDirection == Enums.TravelDirection.Unspecified || passenger.PassengerModel.travelDirection == travelDirection)
                && IsAtLocation(passenger.FloorPosition, location))
            {
                count++;
            }
        }

        return count;
    }

    public void IncreaseVisitorCount()
    {
        nbrOfVisitors++;
    }

    public void DecreaseVisitorCount()
    {
        // Clamped at 0, so an extra decrease cannot drive the count negative.
        nbrOfVisitors = Utils.ClampMin(nbrOfVisitors - 1, 0);
    }

    /// <summary>
    /// A person still to come to the airport: added but neither at the airport nor walking in the
    /// world. Aircraft bring the arriving passengers of the flight, contractor shuttles contractors
    /// and every other vehicle the departing passengers and hired staff. A terminal number above 0
    /// limits staff to those assigned to that terminal; -1 takes any. When no one waits, a request
    /// that takes passengers asks the planned flights in turn for a new departing passenger.
    /// </summary>
    public PersonController GetPersonToDeboard(Enums.PersonType personType, Enums.PersonWealthClass wealthClass, Enums.VehicleType vehicleType, string flightReferenceID, int terminalNbr = -1, bool ignoreEmployees = false)
    {
        // The first suitable person in array order wins; the per-vehicle rules follow.
        for (int i = 0; i < allPersonsArray.Length; i++)
        {
            PersonController person = allPersonsArray.array[i];
            PersonModel personModel = person.PersonModel;

            // Skips people already at the airport, and people who are launched and active. A
            // launched person who is paused can still be picked.
            if (personModel.isAtAirport || (person.hasBeenLaunched && !personModel.isPaused))
                continue;
            if (personType != Enums.PersonType.Any && personModel.personType != personType)
                continue;
            if (wealthClass != Enums.PersonWealthClass.Any && personModel.wealthClass != wealthClass)
                continue;

            // An aircraft takes only its own flight's arriving passengers who have not yet
            // deboarded. Every other person is skipped, so an aircraft never takes staff or
            // departing passengers.
            if (vehicleType == Enums.VehicleType.Aircraft)
            {
                if (person is PassengerController arrivingPassenger && arrivingPassenger.PassengerModel.travelDirection == Enums.TravelDirection.Arrival
                    && arrivingPassenger.PassengerModel.flightReferenceID == flightReferenceID && !arrivingPassenger.PassengerModel.hasDeboarded)
                {
                    return person;
                }
                continue;
            }

            if (person is ContractorController contractor)
            {
                // Contractors board only a contractor shuttle, or a request for All vehicles, and
                // only while working. Any other vehicle skips them.
                if ((vehicleType == Enums.VehicleType.ContractorShuttle || vehicleType == Enums.VehicleType.All) && contractor.EmployeeModel.isWorking)
                    return person;
                continue;
            }

            // Apart from contractors, nobody boards a contractor shuttle.
            if (vehicleType == Enums.VehicleType.ContractorShuttle)
                continue;

            if (person is PassengerController passenger)
            {
                // Departing passengers qualify unless they are already marked to leave the
                // airport.
                if (passenger.PassengerModel.travelDirection == Enums.TravelDirection.Departure && !passenger.PassengerModel.shouldLeaveAirport)
                    return person;
            }
            else if (person is EmployeeController employee && !ignoreEmployees)
            {
                // Worked example: with terminalNbr 2, an employee assigned to terminal 0 is
                // skipped. With terminalNbr 0 or -1, any hired, unfired, working employee
                // qualifies.
                if (employee.EmployeeModel.isHired && !employee.EmployeeModel.isFired && employee.EmployeeModel.isWorking
                    && (terminalNbr <= 0 || employee.AssignedTerminalNbr == terminalNbr))
                    return person;
            }
        }

        // An aircraft at its stand deboards its flight's arriving passengers, made as they are asked for.
        CommercialFlightModel arrivingFlight = vehicleType == Enums.VehicleType.Aircraft ? Singleton<AirTrafficController>.Instance.GetFlightByReferenceIDAndType<CommercialFlightModel>(flightReferenceID) : null;
        // Reached only when the scan found no one. Its result, possibly null, is returned as it
        // is; aircraft never reach the planned-flight fallback below.
        if (arrivingFlight != null && arrivingFlight.HasOccupiedStand)
            return arrivingFlight.GetPassenger(Enums.TravelDirection.Arrival);

        // The fallback applies only to requests that can take passengers and come from neither an
        // aircraft nor a contractor shuttle. The first flight in GetRelevantFlights order that
        // yields a passenger wins, and the time is read once for all flights.
        if ((personType == Enums.PersonType.Any || personType == Enums.PersonType.Passenger) && vehicleType != Enums.VehicleType.Aircraft && vehicleType != Enums.VehicleType.ContractorShuttle)
        {
            DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
            foreach (CommercialFlightModel flight in Singleton<AirTrafficController>.Instance.GetRelevantFlights())
            {
                PassengerController passenger = flight.GetPassengerToDeboard(wealthClass, currentTime);
                if (passenger != null)
                    return passenger;
            }
        }

        return null;
    }

    public bool NeedToBringPersonsToAirportExist(Enums.PersonType personType, Enums.PersonWealthClass wealthClass, Enums.VehicleType vehicleType)
    {
        // A yes/no wrapper: no flight ID, any terminal, employees included. The person that is
        // found is discarded.
        return GetPersonToDeboard(personType, wealthClass, vehicleType, "", -1, false) != null;
    }

    /// <summary>
    /// True when someone waits to be brought to the airport or queues at a stop to leave it.
    /// </summary>
    public bool NeedToTransferPersonsWithAirportExist()
    {
        // The All vehicle type lets contractors count as well as passengers and staff.
        return NeedToBringPersonsToAirportExist(Enums.PersonType.Any, Enums.PersonWealthClass.Any, Enums.VehicleType.All)
            || Singleton<BuildingController>.Instance.NeedToBringPersonsFromAiport();
    }

    public bool PassengerEligibleForBoardingExistInWorld(int secureAreaNbr, string flightReferenceID)
    {
        for (int i = 0; i < allPersonsArray.Length; i++)
        {
            if (allPersonsArray.array[i] is PassengerController passenger)
            {
                PassengerModel passengerModel = passenger.PassengerModel;
                // Needs the flight's departing passengers to be at the airport, active, through
                // security, not yet boarded and not leaving. A secureAreaNbr of -1 accepts any
                // security area, and the scan stops at the first match.
                if (passengerModel.flightReferenceID == flightReferenceID && passengerModel.travelDirection == Enums.TravelDirection.Departure
                    && passengerModel.isAtAirport && !passengerModel.isPaused && passengerModel.hasPassedSecurity
                    && !passengerModel.hasBoarded && !passengerModel.isLeaving && (secureAreaNbr == -1 || passengerModel.SecurityAreaNumber == secureAreaNbr))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Failed attempts are counted per direction until a new transit structure is built.
    /// </summary>
    public void RegisterPersonArrivalTransitAttempt(bool success)
    {
        if (success)
            successfulArrivalTransitAttempts++;
        else
            failedArrivalTransitAttempts++;
    }

    public void RegisterPersonDepartureTransitAttempt(bool success)
    {
        if (success)
            successfulDepartureTransitAttempts++;
        else
            failedDepartureTransitAttempts++;
    }

    public void ResetAllTransitAttempts()
    {
        successfulArrivalTransitAttempts = 0;
        failedArrivalTransitAttempts = 0;
        successfulDepartureTransitAttempts = 0;
        failedDepartureTransitAttempts = 0;
    }
    #endregion

    #region Transit structures
    /// <summary>
    /// Contractors only contractor transfer sites; both stops airside are left to the special
    /// transit structures, and staff-only parking lots to staff.
    /// </summary>
    public IPersonTransportationObject GetAvailableTransitStructure(PersonModel personModel, Enums.QueueableObjectPreferenceType preferenceType, Enums.StructureType structureTypeToIgnore)
    {
        bool isEmployee = personModel.personType == Enums.PersonType.Employee;
        // Only an EmployeeModel of type Contractor counts as a contractor; other employees follow
        // the staff rules.
        bool isContractor = personModel is EmployeeModel employeeModel && employeeModel.employeeType == Enums.EmployeeType.Contractor;

        tmpStructureList.Clear();
        DynamicSimpleArray<PlaceableStructure> structures = Singleton<BuildingController>.Instance.allStructuresArray;
        for (int i = 0; i < structures.Length; i++)
        {
            PlaceableStructure structure = structures.array[i];
            // Both non-transport structures and the structure type the caller wants to avoid are
            // excluded.
            if (!(structure is IPersonTransportationObject transitStructure) || structure.structureType == structureTypeToIgnore)
                continue;

            Enums.StructureType type = transitStructure.StructureType;
            if (type == Enums.StructureType.AirsideShuttleBusStop || type == Enums.StructureType.ServiceCarStop)
                continue;
            // This acts as an exclusive test: a contractor keeps only contractor transfer sites,
            // and anyone else never gets one.
            if ((type == Enums.StructureType.ContractorTransferSite) != isContractor)
                continue;
            // Non-employees skip staff-only lots. Employees, including contractors, are not
            // stopped by this test.
            if (!isEmployee && structure is ParkingLotController parkingLot && parkingLot.StaffOnlyParking)
                continue;

            tmpStructureList.Add(structure);
        }

        // The Cyclic rotation is kept under the person's own structureTypeToIgnore. People sharing
        // that value share one rotation.
        return SelectTransitStructure(tmpStructureList, personModel.structureTypeToIgnore, preferenceType, personModel.FloorPosition) as IPersonTransportationObject;
    }

    /// <summary>
    /// Restricted to one structure type, leaving out the structure with referenceIDToIgnore. When a
    /// tunnel is given, its floor position replaces the position argument for distance.
    /// </summary>
    public IPersonTransportationObject GetAvailableTransitStructure(Enums.StructureType structureType, Enums.QueueableObjectPreferenceType preferenceType, Vector3 position, string referenceIDToIgnore = null, WorldEntranceTunnel worldEntranceTunnel = null)
    {
        tmpStructureList.Clear();
        DynamicSimpleArray<PlaceableStructure> structures = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(structureType);
        for (int i = 0; i < structures.Length; i++)
        {
            if (structures.array[i] is IPersonTransportationObject && structures.array[i].ReferenceID != referenceIDToIgnore)
            {
                tmpStructureList.Add(structures.array[i]);
            }
        }

        // The structure type itself is the cycle key here, so each type rotates on its own.
        return SelectTransitStructure(tmpStructureList, structureType, preferenceType, worldEntranceTunnel != null ? worldEntranceTunnel.FloorPosition : position) as IPersonTransportationObject;
    }

    /// <summary>
    /// Picks among the available structures: Nearest takes the nearest even when busy, Cyclic goes
    /// round them in turn, Random any, LeastOccupied/MostOccupied by the objects they have to load,
    /// any other preference the nearest available one.
    /// </summary>
    private PlaceableStructure SelectTransitStructure(List<PlaceableStructure> candidates, Enums.StructureType cycleKey, Enums.QueueableObjectPreferenceType preferenceType, Vector3 position)
    {
        if (candidates.Count == 0)
        {
            return null;
        }

        // Nearest ignores availability, so it can return a busy structure. The other preferences
        // filter first.
        if (preferenceType == Enums.QueueableObjectPreferenceType.Nearest)
        {
            return GetNearest(candidates, position, false);
        }

        List<PlaceableStructure> available = new List<PlaceableStructure>();
        for (int i = 0; i < candidates.Count; i++)
        {
            if (candidates[i].IsAvailable())
                available.Add(candidates[i]);
        }

        // When every candidate is busy, the result is null even though structures exist, unlike
        // Nearest.
        if (available.Count == 0)
        {
            return null;
        }

        switch (preferenceType)
        {
            case Enums.QueueableObjectPreferenceType.Cyclic:
                cyclicTransitStructureIndex.TryGetValue(cycleKey, out int index);
                // Worked example: with 3 available and a stored 2, (2 + 1) % 3 = 0 wraps to the
                // first one. If the available count shrinks, the modulo keeps the index in range.
                index = (index + 1) % available.Count;
                cyclicTransitStructureIndex[cycleKey] = index;
                return available[index];
            case Enums.QueueableObjectPreferenceType.Random:
                return Utils.RandomItemInCollection(available);
            case Enums.QueueableObjectPreferenceType.LeastOccupied:
            case Enums.QueueableObjectPreferenceType.MostOccupied:
                PlaceableStructure selected = null;
                int selectedLoad = 0;
                for (int i = 0; i < available.Count; i++)
                {
                    // Each available structure must implement ITransportationObject, or this cast
                    // throws.
                    int load = ((ITransportationObject)available[i]).GetNbrOfObjectsToLoad();
                    // The comparison is strict, so ties keep the earlier structure. Loads of 3, 1
                    // and 1 give the second structure for LeastOccupied and the first for
                    // MostOccupied.
                    if (selected == null || (preferenceType == Enums.QueueableObjectPreferenceType.LeastOccupied ? load < selectedLoad : load > selectedLoad))
                    {
                        selected = available[i];
                        selectedLoad = load;
                    }
                }
                return selected;
            default:
                return GetNearest(available, position, false);
        }
    }

    /// <summary>
    /// With requireAvailable true, busy structures are skipped. The strict comparison keeps the
    /// first of equally distant structures, and an empty list gives null.
    /// </summary>
    private static PlaceableStructure GetNearest(List<PlaceableStructure> structures, Vector3 position, bool requireAvailable)
    {
        PlaceableStructure nearest = null;
        float distance = float.MaxValue;
        for (int i = 0; i < structures.Count; i++)
        {
            if (requireAvailable && !structures[i].IsAvailable())
                continue;

            float newDistance = Utils.GetDistance(position, structures[i].FloorPosition);
            if (newDistance < distance)
            {
                nearest = structures[i];
                distance = newDistance;
            }
        }

        return nearest;
    }

    /// <summary>
    /// The structure type people travel through when nothing better is found: contractors their
    /// transfer site, everybody else the bus stop.
    /// </summary>
    public Enums.StructureType GetDefaultTransitStructureType(Enums.PersonType personType, Enums.EmployeeType employeeType)
    {
        // Only employees of type Contractor get the transfer site. Every other employee, and every
        // non-employee, gets the bus stop.
        if (personType == Enums.PersonType.Employee && employeeType == Enums.EmployeeType.Contractor)
        {
            return Enums.StructureType.ContractorTransferSite;
        }

        return Enums.StructureType.BusStop;
    }

    /// <summary>
    /// Moves a stuck person onto the nearest available structure of the type. False when there is
    /// none.
    /// </summary>
    public bool DumpPersonOnNearestStructure(PersonController person, Enums.StructureType structureType)
    {
        PlaceableStructure structure = Singleton<BuildingController>.Instance.GetNearestStructure(structureType, person.FloorPosition);
        if (structure == null)
        {
            return false;
        }

        // A transit structure gives a random walkable point within its border; any other structure
        // gives its own position. The floor is copied next, so the person lands on the structure's
        // floor.
        person.Position = structure is IPersonTransportationObject transitStructure ? transitStructure.GetRandomWalkablePositionWithinBorder() : structure.Position;
        person.Floor = structure.Floor;
        // Only transit structures are recorded as the person's current transit structure. For
        // other structures the previous value is left as it was.
        if (structure is IPersonTransportationObject)
        {
            person.PersonModel.currentTransitStructureReferenceID = structure.ReferenceID;
        }

        return true;
    }
    #endregion

    #region Desks and rooms
    public DeskController GetPreferredDesk(Enums.DeskType deskType, Vector3 position, Vector3 targetPosition, Enums.PersonType personType, Enums.TravelDirection travelDirection = Enums.TravelDirection.Unspecified, bool includeInternationalZone = false, bool includeGenericArea = false)
    {
        // The desk type is mapped to the item type it is placed as, so only desks of that kind are
        // scanned.
        DynamicSimpleArray<PlaceableItem> items = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificItemType(GetItemTypeByDeskType(deskType));

        DeskController preferredDesk = null;
        float preferredScore = float.MaxValue;
        for (int i = 0; i < items.Length; i++)
        {
            if (items.array[i] is DeskController desk && desk.IsAvailable())
            {
                // A desk on the way to the target is preferred to one off it.
                float score = Utils.GetDistance(position, desk.FloorPosition) + (targetPosition != Vector3.zero ? Utils.GetDistance(desk.FloorPosition, targetPosition) : 0f)
                    + desk.GetCurrentQueuerCount() * deskQueuerDistanceWeight;
                if (score < preferredScore)
                {
                    preferredDesk = desk;
                    preferredScore = score;
                }
            }
        }

        return preferredDesk;
    }

    /// <summary>
    /// Scores by distance plus 5 per queuer, with no target term. A null list, a list of only null
    /// or busy desks, or an empty list gives null.
    /// </summary>
    public DeskController GetPreferredDeskByDistanceAndQueueLoad(List<DeskController> desks, Vector3 position)
    {
        if (desks == null)
        {
            return null;
        }

        DeskController preferredDesk = null;
        float preferredScore = float.MaxValue;
        for (int i = 0; i < desks.Count; i++)
        {
            DeskController desk = desks[i];
            if (desk == null || !desk.IsAvailable())
                continue;

            float score = Utils.GetDistance(position, desk.FloorPosition) + desk.GetCurrentQueuerCount() * deskQueuerDistanceWeight;
            if (score < preferredScore)
            {
                preferredDesk = desk;
                preferredScore = score;
            }
        }

        return preferredDesk;
    }

    /// <summary>
    /// Desk types not listed here fall through to InformationDesk.
    /// </summary>
    private static Enums.ItemType GetItemTypeByDeskType(Enums.DeskType deskType)
    {
        switch (deskType)
        {
            case Enums.DeskType.CheckInDesk:
                return Enums.ItemType.CheckInDesk;
            case Enums.DeskType.SecurityCheckpoint:
                return Enums.ItemType.SecurityCheckpoint;
            case Enums.DeskType.ShopCounter:
                return Enums.ItemType.ShopCounter;
            case Enums.DeskType.CafeCounter:
                return Enums.ItemType.CafeCounter;
            case Enums.DeskType.BoardingDesk:
                return Enums.ItemType.BoardingDesk;
            case Enums.DeskType.PassportDesk:
                return Enums.ItemType.PassportDesk;
            case Enums.DeskType.SelfCheckInDesk:
                return Enums.ItemType.SelfCheckInDesk;
            default:
                return Enums.ItemType.InformationDesk;
        }
    }

    /// <summary>
    /// The nearest available room of the type, within the terminal when one above 0 is required.
    /// Staff only use rooms open to their employee type.
    /// </summary>
    public PlaceableRoom GetRoom(Enums.RoomType roomType, Vector3 position, int requiredTerminalNbr, PersonModel personModel)
    {
        // Nearest by Utils.GetDistance among the available rooms of the type. Persons who are not
        // employees pass the allowed-type test without restriction.
        DynamicSimpleArray<PlaceableRoom> rooms = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificRoomType(roomType);

        PlaceableRoom nearestRoom = null;
        float distance = float.MaxValue;
        for (int i = 0; i < rooms.Length; i++)
        {
            PlaceableRoom room = rooms.array[i];
            if (room == null || !room.IsAvailable())
                continue;
            if (requiredTerminalNbr > 0 && room.TerminalNumber != requiredTerminalNbr)
                continue;
            if (personModel is EmployeeModel employeeModel && !room.allowedEmployeeTypes.Contains(employeeModel.employeeType))
                continue;

            float newDistance = Utils.GetDistance(position, room.FloorPosition);
            if (newDistance < distance)
            {
                nearestRoom = room;
                distance = newDistance;
            }
        }

        return nearestRoom;
    }

    /// <summary>
    /// Gives the flight free, available check-in desks until it has as many as it needs, desks of
    /// the flight's terminal first.
    /// </summary>
    public void AssignAvailableCheckInDesks(CommercialFlightModel flight)
    {
        // Pass 0 takes only desks in the stand's terminal. Pass 1 takes any free desk. If there is
        // no stand, or its terminal is 0 or below, pass 0 already accepts every desk. Both loops
        // stop once enough desks are assigned.
        for (int pass = 0; pass < 2 && flight.checkInDeskReferenceIDs.Count < flight.NbrOfRequiredCheckInDesks; pass++)
        {
            DynamicSimpleArray<PlaceableItem> desks = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificItemType(Enums.ItemType.CheckInDesk);
            for (int i = 0; i < desks.Length && flight.checkInDeskReferenceIDs.Count < flight.NbrOfRequiredCheckInDesks; i++)
            {
                // A desk must be available, serve no other flight and not already belong to this
                // flight. Worked example: a flight needs 3, and its terminal has 1 free desk; pass
                // 0 takes it and pass 1 takes 2 more from anywhere.
                if (desks.array[i] is CheckInDeskController desk && desk.IsAvailable() && desk.GetFlightCount() == 0
                    && !flight.checkInDeskReferenceIDs.Contains(desk.ReferenceID)
                    && (pass == 1 || flight.Stand == null || flight.Stand.TerminalNumber <= 0 || desk.TerminalNumber == flight.Stand.TerminalNumber))
                {
                    desk.AddToCurrentFlights(flight);
                    flight.checkInDeskReferenceIDs.Add(desk.ReferenceID);
                    // A manned desk asks for agents to staff it through the flight's check-in.
                    if (!desk.isAutomated)
                        JobTaskRequestManager.RequestCheckInService(flight, desk);
                }
            }
        }
    }

    /// <summary>
    /// Every desk that still exists is released from the flight. Desks no longer found are skipped,
    /// and the ID list is emptied in either case.
    /// </summary>
    public void ClearCheckinDesksWithFlight(CommercialFlightModel flight)
    {
        for (int i = 0; i < flight.checkInDeskReferenceIDs.Count; i++)
        {
            CheckInDeskController desk = Singleton<BuildingController>.Instance.GetObjectByReferenceID<CheckInDeskController>(flight.checkInDeskReferenceIDs[i]);
            if (desk != null)
            {
                desk.RemoveFromCurrentFlights(flight);
            }
        }

        flight.checkInDeskReferenceIDs.Clear();
    }
    #endregion

    #region Parking objects
    /// <summary>
    /// Names of the built objects vehicles may be assigned to. With standsOnly, objects of the
    /// aircraft stand kind that are not stands (hangars) are left out.
    /// </summary>
    public List<string> GetAvailableParkingObjectNames(Enums.VehicleParkingObjectType parkingObjectType, bool standsOnly = false)
    {
        List<string> names = new List<string>();
        DynamicSimpleArray<PlaceableStructure> structures = Singleton<BuildingController>.Instance.allStructuresArray;
        for (int i = 0; i < structures.Length; i++)
        {
            PlaceableStructure structure = structures.array[i];
            // Only built objects are listed. If several objects share a name, that name appears
            // more than once.
            if (structure is IVehicleAccessible parkingObject && parkingObject.ParkingObjectType == parkingObjectType && structure.isBuilt)
            {
                if (standsOnly && !(structure is StandModel))
                    continue;

                names.Add(structure.ObjectName);
            }
        }

        return names;
    }

    /// <summary>
    /// Returns the first object in array order whose type and name match. Unlike
    /// GetAvailableParkingObjectNames, this does not test isBuilt.
    /// </summary>
    public IVehicleAccessible GetParkingObjectByName(Enums.VehicleParkingObjectType parkingObjectType, string parkingObjectName)
    {
        DynamicSimpleArray<PlaceableStructure> structures = Singleton<BuildingController>.Instance.allStructuresArray;
        for (int i = 0; i < structures.Length; i++)
        {
            if (structures.array[i] is IVehicleAccessible parkingObject && parkingObject.ParkingObjectType == parkingObjectType && structures.array[i].ObjectName == parkingObjectName)
            {
                return parkingObject;
            }
        }

        return null;
    }
    #endregion

    #region Employees
    public int GetNbrOfEmployeesAtAirport()
    {
        int count = 0;
        for (int i = 0; i < allEmployees.Count; i++)
        {
            // Counts employees that are hired and at the airport. isFired is not part of this
            // test.
            if (allEmployees[i].EmployeeModel.isHired && allEmployees[i].PersonModel.isAtAirport)
                count++;
        }

        return count;
    }

    /// <summary>
    /// Hired staff of the type (All for every type), limited to a terminal's staff when a location
    /// above 0 is given.
    /// </summary>
    public int GetHiredEmployeesCount(Enums.EmployeeType employeeType, int location = Location.Unspecified)
    {
        int count = 0;
        for (int i = 0; i < allEmployees.Count; i++)
        {
            EmployeeModel employeeModel = allEmployees[i].EmployeeModel;
            // Worked example: location 2 counts only staff assigned to terminal 2.
            // Location.Unspecified counts all hired, unfired staff of the type.
            if (employeeModel.isHired && !employeeModel.isFired && (employeeType == Enums.EmployeeType.All || employeeModel.employeeType == employeeType)
                && (location == Location.Unspecified || allEmployees[i].AssignedTerminalNbr == location))
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Both wrappers count across all terminals.
    /// </summary>
    public int GetEmployeeCountByType(Enums.EmployeeType employeeType)
    {
        return GetHiredEmployeesCount(employeeType);
    }

    public bool HasHiredEmployeeType(Enums.EmployeeType employeeType)
    {
        return GetHiredEmployeesCount(employeeType) > 0;
    }

    public float GetAverageEmployeeHappiness()
    {
        float sum = 0f;
        int count = 0;
        for (int i = 0; i < allEmployees.Count; i++)
        {
            EmployeeModel employeeModel = allEmployees[i].EmployeeModel;
            // The CEO, unhired staff and fired staff are left out. With no one left, the result is
            // 0 instead of a division by zero. Happiness values of 60 and 80 average to 70.
            if (employeeModel.isHired && !employeeModel.isFired && employeeModel.employeeType != Enums.EmployeeType.CEO)
            {
                sum += employeeModel.Happiness;
                count++;
            }
        }

        return count > 0 ? sum / count : 0f;
    }

    public float GetAverageEmployeeProductivity()
    {
        float sum = 0f;
        int count = 0;
        for (int i = 0; i < allEmployees.Count; i++)
        {
            EmployeeModel employeeModel = allEmployees[i].EmployeeModel;
            // Uses the same rule as the happiness average, over TotalProductivity.
            if (employeeModel.isHired && !employeeModel.isFired && employeeModel.employeeType != Enums.EmployeeType.CEO)
            {
                sum += employeeModel.TotalProductivity;
                count++;
            }
        }

        return count > 0 ? sum / count : 0f;
    }

    /// <summary>
    /// Item1 the number of hired security officers, Item2 their summed skill.
    /// </summary>
    public Tuple<int, float> GetTotalSecurityOfficerSkillRating()
    {
        // To get an average skill, divide Item2 by Item1 after checking that Item1 is not 0.
        int count = 0;
        float skill = 0f;
        for (int i = 0; i < allEmployees.Count; i++)
        {
            EmployeeModel employeeModel = allEmployees[i].EmployeeModel;
            if (employeeModel.isHired && !employeeModel.isFired && employeeModel.employeeType == Enums.EmployeeType.SecurityOfficer)
            {
                count++;
                skill += employeeModel.skill;
            }
        }

        return new Tuple<int, float>(count, skill);
    }

    /// <summary>
    /// Raises every hired employee's salary by the share, e.g. 0.05 adds 5%.
    /// </summary>
    public void SetGlobalRaise(float raise)
    {
        for (int i = 0; i < allEmployees.Count; i++)
        {
            EmployeeModel employeeModel = allEmployees[i].EmployeeModel;
            if (employeeModel.isHired && !employeeModel.isFired)
            {
                // Worked example: a salary of 2000 with a raise of 0.05 becomes 2100. A negative
                // share lowers salaries, and repeated calls compound.
                employeeModel.salary *= 1f + raise;
            }
        }
    }

    /// <summary>
    /// Calls the callback once per hired, unfired admin, in list order.
    /// </summary>
    public void AddDeserializedAdmins(Action<EmployeeController> addAdmin)
    {
        for (int i = 0; i < allEmployees.Count; i++)
        {
            EmployeeModel employeeModel = allEmployees[i].EmployeeModel;
            if (employeeModel.isHired && !employeeModel.isFired && employeeModel.employeeType == Enums.EmployeeType.Admin)
            {
                addAdmin(allEmployees[i]);
            }
        }
    }

    public List<Enums.EmployeeType> GetTerminalAssignableStaff()
    {
        // Returns a fresh copy each call, so callers can change it without touching
        // Utils.nonExecutiveEmployeeTypes. The room version below behaves the same way.
        return new List<Enums.EmployeeType>(Utils.nonExecutiveEmployeeTypes);
    }

    public List<Enums.EmployeeType> GetRoomAssignableStaff()
    {
        return new List<Enums.EmployeeType>(Utils.nonExecutiveEmployeeTypes);
    }

    /// <summary>
    /// Staff standing inside the dragged rectangle get the terminal at its centre. Like
    /// TrafficController.AssignVehiclesToTerminal, startPos is the upper-right corner.
    /// </summary>
    public void AssignEmployeesToTerminal(Vector3 startPos, Vector3 endPos)
    {
        // The terminal number is read at the rectangle's centre, so all selected staff get one
        // terminal even if the rectangle spans several.
        int terminalNbr = AreaManager<TerminalArea>.GetAreaNumber((Vector3)Utils.GetCenterPoint(startPos, endPos));
        for (int i = 0; i < allEmployees.Count; i++)
        {
            EmployeeController employee = allEmployees[i];
            // Only hired staff at the airport are reassigned.
            if (!employee.EmployeeModel.isHired || !employee.PersonModel.isAtAirport)
                continue;

            Vector2 pos = employee.FloorPosition;
            // startPos must hold the larger x and y values. Worked example: start (10, 10) and end
            // (2, 4) contain (5, 6). A rectangle dragged the other way matches no one.
            if (pos.x <= startPos.x && pos.x >= endPos.x && pos.y <= startPos.y && pos.y >= endPos.y)
            {
                employee.AssignedTerminalNbr = terminalNbr;
            }
        }
    }

    public void RemoveEmployeesFromTerminal(int terminalNbr)
    {
        for (int i = 0; i < allEmployees.Count; i++)
        {
            if (allEmployees[i].AssignedTerminalNbr == terminalNbr)
            {
                // Terminal 0 means unassigned; GetPersonToDeboard's terminalNbr <= 0 case accepts
                // any terminal.
                allEmployees[i].AssignedTerminalNbr = 0;
            }
        }
    }
    #endregion

    #region Executives
    public bool IsExecutiveEmployee(Enums.EmployeeType employeeType)
    {
        // The seven executive types. Everything else counts as ordinary staff.
        switch (employeeType)
        {
            case Enums.EmployeeType.CEO:
            case Enums.EmployeeType.CFO:
            case Enums.EmployeeType.CIO:
            case Enums.EmployeeType.COO:
            case Enums.EmployeeType.HRDirector:
            case Enums.EmployeeType.ProcurementDirector:
            case Enums.EmployeeType.StrategyDirector:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Records the executive in the airport data; other types are ignored.
    /// </summary>
    public void SetExecutiveByType(Enums.EmployeeType employeeType, string referenceID)
    {
        switch (employeeType)
        {
            case Enums.EmployeeType.CEO:
                AirportData.CEOreferenceID = referenceID;
                break;
            case Enums.EmployeeType.CFO:
                AirportData.CFOreferenceID = referenceID;
                break;
            case Enums.EmployeeType.COO:
                AirportData.COOreferenceID = referenceID;
                break;
            case Enums.EmployeeType.CIO:
                AirportData.CIOreferenceID = referenceID;
                break;
            case Enums.EmployeeType.HRDirector:
                AirportData.HRDirectorReferenceID = referenceID;
                break;
            case Enums.EmployeeType.ProcurementDirector:
                AirportData.ProcurementDirectorReferenceID = referenceID;
                break;
            case Enums.EmployeeType.StrategyDirector:
                AirportData.StrategyDirectorReferenceID = referenceID;
                break;
        }
    }

    public void ResetExecutiveByType(Enums.EmployeeType employeeType)
    {
        // Empty IDs make GetPersonByReferenceID return null, so after the reset GetExecutiveByType
        // gives null and the presence modifier returns 1.
        SetExecutiveByType(employeeType, "");
        presentExecutives.Remove(employeeType);
    }

    public EmployeeController GetExecutiveByType(Enums.EmployeeType employeeType)
    {
        // Null for non-executive types, and for an executive whose stored ID no longer matches a
        // registered person.
        switch (employeeType)
        {
            case Enums.EmployeeType.CEO:
                return GetPersonByReferenceID<EmployeeController>(AirportData.CEOreferenceID);
            case Enums.EmployeeType.CFO:
                return GetPersonByReferenceID<EmployeeController>(AirportData.CFOreferenceID);
            case Enums.EmployeeType.COO:
                return GetPersonByReferenceID<EmployeeController>(AirportData.COOreferenceID);
            case Enums.EmployeeType.CIO:
                return GetPersonByReferenceID<EmployeeController>(AirportData.CIOreferenceID);
            case Enums.EmployeeType.HRDirector:
                return GetPersonByReferenceID<EmployeeController>(AirportData.HRDirectorReferenceID);
            case Enums.EmployeeType.ProcurementDirector:
                return GetPersonByReferenceID<EmployeeController>(AirportData.ProcurementDirectorReferenceID);
            case Enums.EmployeeType.StrategyDirector:
                return GetPersonByReferenceID<EmployeeController>(AirportData.StrategyDirectorReferenceID);
            default:
                return null;
        }
    }

    public bool HasCOO()
    {
        return GetExecutiveByType(Enums.EmployeeType.COO) != null;
    }

    public bool HasStrategyDirector()
    {
        return GetExecutiveByType(Enums.EmployeeType.StrategyDirector) != null;
    }

    /// <summary>
    /// An executive counts as present from launch until paused away from the airport or removed;
    /// null marks the type absent.
    /// </summary>
    public void SetExecutivePresenceStatus(Enums.EmployeeType employeeType, EmployeeModel employeeModel)
    {
        // Non-executive types are ignored, so they can never change the modifier.
        if (!IsExecutiveEmployee(employeeType))
        {
            return;
        }

        if (employeeModel != null)
            presentExecutives[employeeType] = employeeModel;
        else
            presentExecutives.Remove(employeeType);
    }

    /// <summary>
    /// 1 while the executive is away. A present CFO or procurement director scales the costs they
    /// answer for by 1 - executivePresenceEffect, any other executive their output by
    /// 1 + executivePresenceEffect.
    /// </summary>
    public float GetExecutivePresenceModifier(Enums.EmployeeType employeeType)
    {
        // Worked example: a present CFO gives 1 - 0.1 = 0.9, and a present COO gives 1 + 0.1 =
        // 1.1.
        if (!presentExecutives.ContainsKey(employeeType))
        {
            return 1f;
        }

        if (employeeType == Enums.EmployeeType.CFO || employeeType == Enums.EmployeeType.ProcurementDirector)
        {
            return 1f - executivePresenceEffect;
        }

        return 1f + executivePresenceEffect;
    }
    #endregion

    #region Contractors and construction material
    /// <summary>
    /// Contractors deployed: every contractor in the list that is still working, whether already
    /// at the airport or on the way.
    /// </summary>
    public int GetNumberOfContractorsInWorld()
    {
        int count = 0;
        for (int i = 0; i < allPersonsArray.Length; i++)
        {
            // Counts working contractors wherever they are, while GetNbrOfContractorsAtAirport
            // below counts those at the airport whether working or not.
            if (allPersonsArray.array[i] is ContractorController contractor && contractor.EmployeeModel.isWorking)
                count++;
        }

        return count;
    }

    public int GetNbrOfContractorsAtAirport()
    {
        int count = 0;
        for (int i = 0; i < allPersonsArray.Length; i++)
        {
            if (allPersonsArray.array[i] is ContractorController contractor && contractor.PersonModel.isAtAirport)
                count++;
        }

        return count;
    }

    public bool LeavingConstructionWorkersExistInWorld()
    {
        for (int i = 0; i < allPersonsArray.Length; i++)
        {
            // Contractors at the airport who have stopped working, such as those sent home by
            // DismissContractors, who are still on their way out.
            if (allPersonsArray.array[i] is ContractorController contractor && contractor.PersonModel.isAtAirport && !contractor.EmployeeModel.isWorking)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Sends up to the given number of working contractors home and returns how many were sent.
    /// </summary>
    public int DismissContractors(int nbrToDismiss)
    {
        int dismissed = 0;
        // Takes working contractors in array order. Asking for 5 when only 3 work returns 3, and 0
        // or less changes nothing.
        for (int i = 0; i < allPersonsArray.Length && dismissed < nbrToDismiss; i++)
        {
            if (allPersonsArray.array[i] is ContractorController contractor && contractor.EmployeeModel.isWorking)
            {
                // Only the working flag is cleared; these contractors then count as leaving and
                // can no longer board a shuttle to come in.
                contractor.EmployeeModel.isWorking = false;
                dismissed++;
            }
        }

        return dismissed;
    }

    /// <summary>
    /// Delivered construction material is the goods with construction material content that are
    /// no longer on a vehicle.
    /// </summary>
    public void ValidateExistingConstructionMaterial()
    {
        // Rebuilt from scratch by a scan over every asset, so goods already used or put back on a
        // vehicle drop out.
        allConstructionMaterial.Clear();
        for (int i = 0; i < allAssetsArray.Length; i++)
        {
            if (allAssetsArray.array[i] is GoodsController goods && goods != null && goods.AssetModel.contentType == Enums.DeliveryContentType.ConstructionMaterial && !goods.AssetModel.isOnTrailer)
            {
                allConstructionMaterial.Add(goods);
            }
        }
    }

    public GoodsController GetAvailableConstructionMaterial(Vector3 position)
    {
        GoodsController nearest = null;
        float distance = float.MaxValue;
        for (int i = 0; i < allConstructionMaterial.Length; i++)
        {
            GoodsController goods = allConstructionMaterial.array[i];
            // Goods that are claimed or being handled are skipped. The goods returned here is not
            // marked claimed, so a second call can return the same one.
            if (goods == null || goods.AssetModel.isClaimed || goods.AssetModel.isBeingHandled)
                continue;

            float newDistance = Utils.GetDistance(position, goods.FloorPosition);
            if (newDistance < distance)
            {
                nearest = goods;
                distance = newDistance;
            }
        }

        return nearest;
    }

    /// <summary>
    /// Material pushed around too often is put back on the nearest delivery site.
    /// </summary>
    public void ResetConstructionMaterialPosition(GoodsController goods)
    {
        PlaceableStructure deliverySite = Singleton<BuildingController>.Instance.GetNearestStructure(Enums.StructureType.DeliverySite, goods.FloorPosition);
        // With no delivery site, the goods stay where they are.
        if (deliverySite == null)
        {
            return;
        }

        Vector3 position = deliverySite is IPersonTransportationObject transitStructure ? transitStructure.GetRandomWalkablePositionWithinBorder() : deliverySite.Position;
        // The x and y come from the site, and the z component carries the site's floor number.
        goods.ResetPosition(new Vector3(position.x, position.y, deliverySite.Floor));
    }
    #endregion

    #region Assets
    public void AddAssetToList(AssetController asset)
    {
        // As with persons, null assets and repeated IDs are ignored.
        if (asset == null || allAssets.ContainsKey(asset.ReferenceID))
        {
            return;
        }

        allAssets.Add(asset.ReferenceID, asset);
        asset.airportControllerIndex = allAssetsArray.Add(asset);
    }

    public void RemoveFromAssetList(AssetController asset)
    {
        if (asset == null || !allAssets.Remove(asset.ReferenceID))
        {
            return;
        }

        allAssetsArray.Remove(asset.airportControllerIndex);
        asset.airportControllerIndex = new IndexWrapper() { Index = -1 };

        // The material list is rebuilt only when the removed goods was in it. IndexOf searches
        // only the first Length slots of the backing array.
        if (asset is GoodsController goods && Array.IndexOf(allConstructionMaterial.array, goods, 0, allConstructionMaterial.Length) >= 0)
        {
            ValidateExistingConstructionMaterial();
        }
    }

    public DynamicSimpleArray<AssetController> GetAllAssetsDynamic()
    {
        return allAssetsArray;
    }

    public AssetController GetAssetByReferenceID(string referenceID)
    {
        if (string.IsNullOrEmpty(referenceID))
        {
            return null;
        }

        allAssets.TryGetValue(referenceID, out AssetController asset);
        return asset;
    }

    /// <summary>
    /// The assets of type T among the IDs; missing ones are left out.
    /// </summary>
    public List<T> GetAssetListByReferenceIDs<T>(List<string> referenceIDs) where T : AssetController
    {
        List<T> assets = new List<T>();
        if (referenceIDs == null)
        {
            return assets;
        }

        for (int i = 0; i < referenceIDs.Count; i++)
        {
            if (GetAssetByReferenceID(referenceIDs[i]) is T asset)
            {
                assets.Add(asset);
            }
        }

        return assets;
    }

    public List<SelectionHighlighterData> GetAssetSelectionHighlighterDatas<T>(List<string> referenceIDs) where T : AssetController
    {
        listOfSelectionData.Clear();

        if (referenceIDs == null)
        {
            return listOfSelectionData;
        }

        for (int i = 0; i < referenceIDs.Count; i++)
        {
            if (GetAssetByReferenceID(referenceIDs[i]) is T asset)
            {
                // Each asset needs at least one hit box; the first one outlines the selection.
                listOfSelectionData.Add(new SelectionHighlighterData(asset, asset.Reference, asset.assetHitBoxes[0], asset.Floor));
            }
        }

        return listOfSelectionData;
    }

    /// <summary>
    /// Bags headed for the baggage bay or claim area with the reference ID.
    /// </summary>
    public List<string> GetTransportableAssetReferenceIDListByDestionationTypeAndDestinationReferenceID(Enums.TransportableAssetTargetObjectType destinationType, string destinationReferenceID)
    {
        List<string> referenceIDs = new List<string>();
        for (int i = 0; i < allAssetsArray.Length; i++)
        {
            if (allAssetsArray.array[i] is TransportableAssetController asset)
            {
                TransportableAssetModel model = asset.TransportableAssetModel;
                // BaggageBay compares cargoBayReferenceID, BaggageClaimArea compares
                // cargoClaimAreaReferenceID, and any other type compares
                // destinationObjectReferenceID. A null destinationReferenceID matches assets whose
                // chosen field is null.
                string assetDestination = destinationType == Enums.TransportableAssetTargetObjectType.BaggageBay ? model.cargoBayReferenceID
                    : destinationType == Enums.TransportableAssetTargetObjectType.BaggageClaimArea ? model.cargoClaimAreaReferenceID
                    : model.destinationObjectReferenceID;

                if (assetDestination == destinationReferenceID)
                {
                    referenceIDs.Add(asset.ReferenceID);
                }
            }
        }

        return referenceIDs;
    }

    public int GetCarriedBagsCount(int location)
    {
        // These four counters differ only in the bag state they test; the location rule is the
        // same for all.
        return CountBags(location, model => model.IsCarried);
    }

    public int GetBagsAtConveyorBeltCount(int location)
    {
        return CountBags(location, model => model.isInConveyorBeltSystem);
    }

    public int GetBagsAtBaggageBayCount(int location)
    {
        return CountBags(location, model => model.isInCargoBay);
    }

    public int GetBagsOnTransportCount(int location)
    {
        return CountBags(location, model => model.isOnTrailer);
    }

    private int CountBags(int location, Func<TransportableAssetModel, bool> condition)
    {
        int count = 0;
        for (int i = 0; i < allAssetsArray.Length; i++)
        {
            // Only BagController assets are counted, and each must match both the state and the
            // location.
            if (allAssetsArray.array[i] is BagController bag && condition(bag.TransportableAssetModel) && IsAtLocation(bag.FloorPosition, location))
            {
                count++;
            }
        }

        return count;
    }

    private static bool IsAtLocation(Vector3 floorPosition, int location)
    {
        // Location.Unspecified matches everywhere without an area lookup. Any other value is
        // compared with the terminal area number at the position.
        return location == Location.Unspecified || AreaManager<TerminalArea>.GetAreaNumber(floorPosition) == location;
    }
    #endregion

    #region Investigation
    public IInvestigatable GetInvestigatableObject(Enums.InteractableObjectType objectType, string referenceID)
    {
        switch (objectType)
        {
            // All three person kinds resolve through the person dictionary. The as casts below
            // give null for objects that are not IInvestigatable.
            case Enums.InteractableObjectType.Person:
            case Enums.InteractableObjectType.Passenger:
            case Enums.InteractableObjectType.Employee:
                return GetPersonByReferenceID<PersonController>(referenceID);
            case Enums.InteractableObjectType.Asset:
                return GetAssetByReferenceID(referenceID) as IInvestigatable;
            case Enums.InteractableObjectType.Vehicle:
                return Singleton<TrafficController>.Instance.GetVehicleByReferenceID<VehicleController>(referenceID) as IInvestigatable;
            case Enums.InteractableObjectType.Object:
            case Enums.InteractableObjectType.Item:
            case Enums.InteractableObjectType.Structure:
            case Enums.InteractableObjectType.Room:
                return Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(referenceID) as IInvestigatable;
            default:
                return null;
        }
    }

    /// <summary>
    /// Marks the agent, links it to the place it failed to reach and draws the failed leg.
    /// </summary>
    public void InvestigateFailedPath(Vector3 originPosition, Vector3 targetPosition, Enums.InteractableObjectType objectType, SelectionHighlighterData selectionHighlighterData)
    {
        // The highlight is anchored at the unreached target. The two-point line then runs from the
        // origin to it.
        Singleton<MultipleSelectionHighlightContoller>.Instance.CreateSelectionHighlighterWithStaticAnchorPoint(targetPosition, objectType, selectionHighlighterData, true);
        Singleton<InvestigationPanelUI>.Instance.PlotPositionChain(new Vector3[] { originPosition, targetPosition }, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed);
    }
    #endregion

    #region Operations
    /// <summary>
    /// True between restrictedOperationStartHour and restrictedOperationEndHour, e.g. 22:00-06:00.
    /// </summary>
    public bool IsTimeWithinRestrictedOperationTime(TimeSpan time)
    {
        // Only the hour is compared, so 05:59 is restricted and 06:00 is not. With 22 and 6, the
        // hours 22, 23 and 0 through 5 return true.
        int hour = time.Hours;
        if (restrictedOperationStartHour > restrictedOperationEndHour)
        {
            return hour >= restrictedOperationStartHour || hour < restrictedOperationEndHour;
        }

        return hour >= restrictedOperationStartHour && hour < restrictedOperationEndHour;
    }

    /// <summary>
    /// De-icing trucks take their work from the de-icing job tasks; nothing in the airport's data
    /// says how to send them out on top of that, so this does nothing further.
    /// </summary>
    public void DeployDeicingTrucks()
    {
    }
    #endregion

    #region Statistics
    public void AddLanded(Enums.FlightType flightType, Vector3 position, byte[] flightReference)
    {
        // Only the flight type decides which counter grows. Every non-GA type counts as
        // commercial.
        if (flightType == Enums.FlightType.GeneralAviation)
        {
            AirportData.nbrLandedGAFlights++;
        }
        else
        {
            AirportData.nbrLandedCommercialFlights++;
        }
    }

    public void AddPassengerDeparted(int amount)
    {
        nbrOfPassengersDeparted += amount;
        // The full running total is sent, not the amount, so the platform always holds the latest
        // total.
        SingletonNonDestroy<AchievementManager>.Instance.UpdateStat("PaxDeparted", nbrOfPassengersDeparted);
    }

    public void RerouteBag(int amount)
    {
        nbrOfBagsRerouted += amount;
        SingletonNonDestroy<AchievementManager>.Instance.UpdateStat("BagsRerouted", nbrOfBagsRerouted);
    }

    public void ManuallyScanBag(int amount)
    {
        nbrOfBagsManuallyScanned += amount;
        SingletonNonDestroy<AchievementManager>.Instance.UpdateStat("BagsManuallyScanned", nbrOfBagsManuallyScanned);
    }

    /// <summary>
    /// Only the local totals are zeroed. The platform stats keep their values until the next
    /// increase writes the new, smaller total.
    /// </summary>
    public void ResetStats()
    {
        nbrOfPassengersDeparted = 0;
        nbrOfBagsRerouted = 0;
        nbrOfBagsManuallyScanned = 0;
    }
    #endregion

    #region Facility checks
    public bool HasCompletedBaggageHandlingProject()
    {
        // Both project checks ask ProgressionManager on each call; nothing is cached here.
        return Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.BaggageHandling);
    }

    public bool HasCompletedSecureConveyorBeltSystem()
    {
        return Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.BaggageSecurityOne);
    }

    public bool HasConnectedVehicleCheckpoint()
    {
        // Connected means built and reporting IsConnected through IRoadConnectableObject. Placed
        // but unbuilt structures do not count.
        return HasConnectedStructure(Enums.StructureType.RoadCheckPoint);
    }

    public bool HasConnectedParkingObject()
    {
        // Either a connected vehicle depot or a connected service vehicle parking lot is enough.
        return HasConnectedStructure(Enums.StructureType.VehicleDepot) || HasConnectedStructure(Enums.StructureType.ServiceVehicleParkingLot);
    }

    public bool HasCateringDepot()
    {
        // These checks query BuildingController on each call, unlike the cached has... flags,
        // which can lag by up to one second.
        return Singleton<BuildingController>.Instance.CheckIfActiveStructureTypeExistInWorld(Enums.StructureType.CateringDepot);
    }

    public bool HasWasteDepot()
    {
        return Singleton<BuildingController>.Instance.CheckIfActiveStructureTypeExistInWorld(Enums.StructureType.WasteDepot);
    }

    public bool HasDeicingFluidDepot()
    {
        return Singleton<BuildingController>.Instance.CheckIfActiveStructureTypeExistInWorld(Enums.StructureType.DeicingFluidDepot);
    }

    public bool HasDeicingStand()
    {
        return Singleton<BuildingController>.Instance.CheckIfActiveStructureTypeExistInWorld(Enums.StructureType.AircraftDeicingStand);
    }

    public bool HasPoliceStation()
    {
        return Singleton<BuildingController>.Instance.CheckIfActiveStructureTypeExistInWorld(Enums.StructureType.AirportPoliceStation);
    }

    public bool HasEmergencyResponseStation()
    {
        return Singleton<BuildingController>.Instance.CheckIfActiveStructureTypeExistInWorld(Enums.StructureType.EmergencyResponseStation);
    }

    private bool HasConnectedStructure(Enums.StructureType structureType)
    {
        DynamicSimpleArray<PlaceableStructure> structures = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(structureType);
        for (int i = 0; i < structures.Length; i++)
        {
            if (structures.array[i].isBuilt && structures.array[i] is IRoadConnectableObject roadConnectable && roadConnectable.IsConnected())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Scans the placed objects every second of real time, so the flags follow building and
    /// demolition at any game speed.
    /// </summary>
    private IEnumerator UpdateFacilities()
    {
        // The first scan runs as soon as the loop starts. Each later scan follows one unscaled
        // second after the previous one.
        while (true)
        {
            UpdateStructureFacilities();
            UpdateItemAndRoomFacilities();

            yield return new WaitForSecondsRealtime(1f);
        }
    }

    private void UpdateStructureFacilities()
    {
        // Every value starts from false or 0 on each pass, so a demolished structure clears its
        // flag on the next scan. The fields are written only after the loop.
        bool runway = false, openRunway = false, mediumRunway = false, largeRunway = false, atc = false;
        bool largeAcceptsMedium = false, commercialStand = false, smallCommercialStand = false, pavedStand = false;
        int small = 0, medium = 0, large = 0, smallInternational = 0, mediumInternational = 0, largeInternational = 0;
        int smallHelipads = 0, mediumHelipads = 0;
        bool smallWeather = false, largeWeather = false, fuelDepot = false, avgasConnected = false, jetA1Connected = false, avgasContent = false;
        bool deicingFluidDepot = false, deliverySite = false, vehicleCheckpoint = false, policeStation = false, emergencyResponseStation = false;

        DynamicSimpleArray<PlaceableStructure> structures = Singleton<BuildingController>.Instance.allStructuresArray;
        for (int i = 0; i < structures.Length; i++)
        {
            PlaceableStructure structure = structures.array[i];
            if (structure == null)
                continue;

            // Tested before the isBuilt filter, so a placed checkpoint counts even while unbuilt.
            if (structure.structureType == Enums.StructureType.RoadCheckPoint && structure.isPlaced)
                vehicleCheckpoint = true;

            if (!structure.isBuilt)
                continue;

            switch (structure.structureType)
            {
                case Enums.StructureType.Runway:
                    runway = true;
                    // A runway is open only when it is activated and closeAllRunways is off.
                    openRunway |= structure.isActivated && !AirportData.closeAllRunways;
                    // Relies on the enum ordering Small < Medium < Large, so a large runway also
                    // counts as medium class.
                    mediumRunway |= structure.objectSize >= Enums.ThreeStepScale.Medium;
                    largeRunway |= structure.objectSize == Enums.ThreeStepScale.Large;
                    break;
                case Enums.StructureType.ATCTower:
                    atc |= structure.isActivated;
                    break;
                case Enums.StructureType.AircraftStand:
                    // AircraftStand structures that are not StandModel are not counted here.
                    if (structure is StandModel stand)
                    {
                        // A stand counts as international when it accepts only international
                        // flights or sits in an international area numbered above 0.
                        bool international = stand.onlyAcceptInternational || stand.InternationalAreaNumber > 0;
                        bool commercial = stand.isBoardingDeskConnected || stand.isRemote;
                        commercialStand |= commercial;
                        pavedStand |= stand.Foundation == Enums.FoundationType.Concrete || stand.Foundation == Enums.FoundationType.Asphalt;

                        switch (stand.objectSize)
                        {
                            case Enums.ThreeStepScale.Small:
                                small++;
                                smallInternational += international ? 1 : 0;
                                smallCommercialStand |= commercial;
                                break;
                            case Enums.ThreeStepScale.Medium:
                                medium++;
                                mediumInternational += international ? 1 : 0;
                                break;
                            case Enums.ThreeStepScale.Large:
                                large++;
                                largeInternational += international ? 1 : 0;
                                largeAcceptsMedium |= stand.acceptMediumOnLarge;
                                break;
                        }
                    }
                    break;
                case Enums.StructureType.HelicopterStand:
                    // Any size other than small is counted as medium.
                    if (structure.objectSize == Enums.ThreeStepScale.Small)
                        smallHelipads++;
                    else
                        mediumHelipads++;
                    break;
                case Enums.StructureType.WeatherStation:
                    if (structure.objectSize == Enums.ThreeStepScale.Small)
                        smallWeather = true;
                    else
                        largeWeather = true;
                    break;
                case Enums.StructureType.FuelDepot:
                    fuelDepot = true;
                    if (structure is FuelDepotController depot && depot.IsConnected())
                    {
                        Enums.FuelType fuelType = depot.GetDepotFuelType();
                        avgasConnected |= fuelType == Enums.FuelType.Avgas100LL;
                        jetA1Connected |= fuelType == Enums.FuelType.JetA1;
                        // Needs a connected Avgas100LL depot with a total load above zero.
                        avgasContent |= fuelType == Enums.FuelType.Avgas100LL && depot.GetTotalFuelDepotLoad() > 0f;
                    }
                    break;
                case Enums.StructureType.DeicingFluidDepot:
                    deicingFluidDepot = true;
                    break;
                case Enums.StructureType.DeliverySite:
                    deliverySite = true;
                    break;
                case Enums.StructureType.AirportPoliceStation:
                    policeStation = true;
                    break;
                case Enums.StructureType.EmergencyResponseStation:
                    emergencyResponseStation = true;
                    break;
            }
        }

        hasRunway = runway;
        hasOpenRunway = openRunway;
        hasMediumClassRunway = mediumRunway;
        hasLargeClassRunway = largeRunway;
        hasATC = atc;
        smallStandCount = small;
        mediumStandCount = medium;
        largeStandCount = large;
        hasSmallStand = small > 0;
        hasMediumStand = medium > 0;
        hasLargeStand = large > 0;
        hasLargeStandThatAcceptsMedium = largeAcceptsMedium;
        hasCommercialStand = commercialStand;
        hasSmallCommercialStand = smallCommercialStand;
        hasAnyConcreteOrAsphaltStand = pavedStand;
        hasSmallInternationalStand = smallInternational > 0;
        hasMediumInternationalStand = mediumInternational > 0;
        hasLargeInternationalStand = largeInternational > 0;
        // The division is done in float; without the cast, integer division would give 0 for any
        // ratio below 1.
        smallDomesticStandRatio = small > 0 ? (small - smallInternational) / (float)small : 0f;
        mediumDomesticStandRatio = medium > 0 ? (medium - mediumInternational) / (float)medium : 0f;
        largeDomesticStandRatio = large > 0 ? (large - largeInternational) / (float)large : 0f;
        smallHelipadCount = smallHelipads;
        mediumHelipadCount = mediumHelipads;
        hasSmallHelipad = smallHelipads > 0;
        hasMediumHelipad = mediumHelipads > 0;
        hasSmallWeatherStation = smallWeather;
        hasLargeWeatherStation = largeWeather;
        hasFuelDepot = fuelDepot;
        hasConnectedAvgasFuelDepot = avgasConnected;
        hasConnectedJetA1FuelDepot = jetA1Connected;
        hasAvgasFuelDepotWithContent = avgasContent;
        hasDeicingFluidDepot = deicingFluidDepot;
        hasDeliverySite = deliverySite;
        hasPlacedVehicleCheckpoint = vehicleCheckpoint;
        hasBuiltPoliceStation = policeStation;
        hasBuiltEmergencyResponseStation = emergencyResponseStation;
    }

    private void UpdateItemAndRoomFacilities()
    {
        bool securityCheckpoint = false, mediumSecurity = false, largeSecurity = false;

        // Every built checkpoint sets the base flag. Only medium or large ones also set the size
        // flags.
        DynamicSimpleArray<PlaceableItem> securityCheckpoints = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificItemType(Enums.ItemType.SecurityCheckpoint);
        for (int i = 0; i < securityCheckpoints.Length; i++)
        {
            PlaceableItem item = securityCheckpoints.array[i];
            if (item == null || !item.isBuilt)
                continue;

            securityCheckpoint = true;
            mediumSecurity |= item.objectSize == Enums.ThreeStepScale.Medium;
            largeSecurity |= item.objectSize == Enums.ThreeStepScale.Large;
        }

        hasSecurityCheckpoint = securityCheckpoint;
        hasMediumSecurity = mediumSecurity;
        hasLargeLargeSecurity = largeSecurity;

        bool shopRoom = false;
        DynamicSimpleArray<PlaceableRoom> shopRooms = Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificRoomType(Enums.RoomType.ShopRoom);
        for (int i = 0; i < shopRooms.Length; i++)
        {
            // A built shop room is enough here, while hasShopUpgrade below needs an open one.
            shopRoom |= shopRooms.array[i] != null && shopRooms.array[i].isBuilt;
        }
        hasShopRoom = shopRoom;

        hasShopUpgrade = Singleton<BuildingController>.Instance.CheckIfOpenRoomExistsInWorld(Enums.RoomType.ShopRoom);
        hasFoodUpgrade = Singleton<BuildingController>.Instance.CheckIfOpenRoomExistsInWorld(Enums.RoomType.FoodRoom);
        hasAirlineLoungeUpgrade = Singleton<BuildingController>.Instance.CheckIfOpenRoomExistsInWorld(Enums.RoomType.AirlineLounge);
    }
    #endregion
}
