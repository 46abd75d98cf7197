/*
 * Collects airport simulation figures, keeps time-sampled logs of them, and turns those logs into
 * graph series. A coroutine refreshes cached counters from other controllers, one group per wait.
 * Each minute notification from TimeController pushes the current value of every due Statistic
 * into its log and then tells subscribed GraphContainerUI objects. Event counts arrive through
 * ReportStatistic into a StatisticData object, which the hourly notification stores as historical
 * data before resetting its hourly values. Graph requests resample a Statistic's log to the wanted
 * time unit and interval, keep the newest points and attach a colour, symbol and data type.
 * InitializeStatisticsSystem must run before the minute, graph and lookup methods, since it builds
 * the list they search.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Enums;
using UnityEngine;

/// <summary>
/// It calls StartCoroutine, so it lives on a Unity object. It registers itself with TimeController
/// under three observer interfaces and gets minute, half-hour and hour calls through the matching
/// notify methods below.
/// </summary>
public class StatisticsRepository : Singleton<StatisticsRepository>, IObserverMinutesTimeInstant, IObserverHalfHourTime, IObserverHoursTime
{
/* class StatisticsRepository */
    /*********/

    /* fields */

    public StatisticData statisticData;

    /// <summary>
    /// Built by InitializeStatisticData and searched by GetStatistic, the minute handler and the
    /// graph methods. It stays null until InitializeStatisticsSystem runs, so all of those need
    /// that call first.
    /// </summary>
    private List<Statistic> allStatistics;
    /// <summary>
    /// Counts notified minutes since the last wrap. It starts at 0 and is incremented before any
    /// test, so the first 10-minute entry is logged on the tenth notification.
    /// </summary>
    private int minuteCount;
    /// <summary>
    /// Largest updateInterval found in allStatistics, which is 30 for the list built here.
    /// minuteCount wraps back to 0 once it reaches this value.
    /// </summary>
    private int maxMinuteCount;

    /// <summary>
    /// These public counters are snapshots written by the Update...Statistics methods in the
    /// coroutine, not live values. GetCurrentStatisticValue reads them when a Statistic entry is
    /// logged. Fields without an initializer still start at 0, as ints do.
    /// </summary>
    public int nbrOfStructuresToBuild = 0;
    public int nbrOfItemsToBuild = 0;
    public int nbrOfObjectsToDemolish = 0;
    public int nbrOfGAFlightsHandling = 0;
    public int nbrOfCommercialFlightsHandling = 0;
    public int nbrOfSmallArrivingAircraft;
    public int nbrOfSmallAircraftAtAirport;
    public int nbrOfSmallDepartingAircraft;
    public int nbrOfMediumArrivingAircraft;
    public int nbrOfMediumAircraftAtAirport;
    public int nbrOfMediumDepartingAircraft;
    public int nbrOfLargeArrivingAircraft;
    public int nbrOfLargeAircraftAtAirport;
    public int nbrOfLargeDepartingAircraft;
    public int nbrOfPassengersInAirport = 0;
    public int nbrOfBaggageInConveyorBeltSystem = 0;
    public int nbrOfEmployeesAtAirport = 0;
    public int nbrOfVehiclesAtAirport = 0;
    public int nbrOfAvailableEmployeeJobTasks = 0;
    public int nbrOfAvailableVehicleJobTasks = 0;
    public int nbrOfOngoingATCIncidents = 0;
    public int nbrOfOngoingOtherIncidents = 0;

    /*********/

    /* properties */

    public int NbrOfObjectsToBuild { get => nbrOfStructuresToBuild + nbrOfItemsToBuild; }
    /// <summary>
    /// These sums, like NbrOfObjectsToBuild above, add up the cached counters. They carry the same
    /// delay as the coroutine that refreshes those counters.
    /// </summary>
    public int NbrOfFlightsHandling { get => nbrOfGAFlightsHandling + nbrOfCommercialFlightsHandling; }
    public int NbrOfArrivingAircraft { get => nbrOfSmallArrivingAircraft + nbrOfMediumArrivingAircraft + nbrOfLargeArrivingAircraft; }
    public int NbrOfAircraftAtAirport { get => nbrOfSmallAircraftAtAirport + nbrOfMediumAircraftAtAirport + nbrOfLargeAircraftAtAirport; }
    public int NbrOfDepartingAircraft { get => nbrOfSmallDepartingAircraft + nbrOfMediumDepartingAircraft + nbrOfLargeDepartingAircraft; }
    /// <summary>
    /// Unlike the cached counters, these query the controllers on every read and return the value
    /// at that moment. NotifyHalfHourHasPassed uses NbrPassengersAtAirport this way for its
    /// passenger count.
    /// </summary>
    public int NbrBagsInSystem { get => AirportController.Instance.GetBagsAtConveyorBeltCount(Location.Unspecified); }
    public int NbrPassengersAtAirport { get => AirportController.Instance.GetNbrOfPassengersAtAirport(TravelDirection.Unspecified, Location.Unspecified); }
    public int NbrContractorsAtAirport { get => AirportController.Instance.GetNbrOfContractorsAtAirport(); }
    public int NbrHiredEmployees { get => AirportController.Instance.GetHiredEmployeesCount(EmployeeType.All, Location.Unspecified); }
    public int NbrOfVehiclesAtAirport { get => TrafficController.Instance.GetNbrOfOwnedVehiclesInWorld(); }

    /*********/

    /* methods */

    public void InitializeStatisticsSystem()
    {
        // A fresh StatisticData replaces any existing one. Data passed to SetStatisticData before
        // this call is therefore discarded, so SetStatisticData must follow it for that data to
        // survive.
        statisticData = new StatisticData();
        // Fills allStatistics, which the interval scan below reads.
        InitializeStatisticData();

        // Starting at -1 lets any positive interval win, and the scan ends at 30 because the list
        // holds only 10 and 30. If the list were empty the value would stay -1, and minuteCount,
        // always at least 1 when tested, would wrap every minute.
        maxMinuteCount = -1;
        for (int i = 0; i < allStatistics.Count; i++)
        {
            if (allStatistics[i].updateInterval > maxMinuteCount)
            {
                maxMinuteCount = allStatistics[i].updateInterval;
            }
        }

        // The casts choose the interface each subscription is made under. The same object is
        // registered three times, once per notification kind.
        TimeController.Instance.Subscribe((IObserverMinutesTimeInstant)this);
        TimeController.Instance.Subscribe((IObserverHalfHourTime)this);
        TimeController.Instance.Subscribe((IObserverHoursTime)this);
        // Starts the refresh loop. It idles until loading finishes, so the cached counters stay 0
        // until then.
        StartCoroutine(UpdateStatisticValues());
    }

    /// <summary>
    /// Every entry samples in minutes: the four construction entries every 30 minutes, all others
    /// every 10. The fourth argument is 72 for the 30-minute group and 144 for the rest. Only
    /// Balance and CurrentBalance use ValueCharge.Both. Only types in this list can be found by
    /// GetStatistic, so only they can be graphed or checked with IsLogUpdated.
    /// </summary>
    private void InitializeStatisticData()
    {
        allStatistics = new List<Statistic>
        {
            new Statistic(StatisticType.ObjectsToBuild, TimeUnit.Minute, 30, 72, ValueCharge.Positive),
            new Statistic(StatisticType.StructuresToBuild, TimeUnit.Minute, 30, 72, ValueCharge.Positive),
            new Statistic(StatisticType.ItemsToBuild, TimeUnit.Minute, 30, 72, ValueCharge.Positive),
            new Statistic(StatisticType.ObjectsToDemolish, TimeUnit.Minute, 30, 72, ValueCharge.Positive),
            new Statistic(StatisticType.FlightsHandling, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.GAFlightsHandling, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.CommercialFlightsHandling, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.SmallAircraftArriving, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.MediumAircraftArriving, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.LargeAircraftArriving, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.SmallAircraftAtAirport, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.MediumAircraftAtAirport, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.LargeAircraftAtAirport, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.SmallAircraftDeparting, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.MediumAircraftDeparting, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.LargeAircraftDeparting, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.PassengersAtAirport, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.BaggageInConveyorBeltSystem, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.EmployeesAtAirport, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.VehiclesAtAirport, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.AvailableEmployeeJobTasks, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.AvailableVehicleJobTasks, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.AverageEmployeeProductivity, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.OngoingATCIncidents, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.OngoingOtherIncidents, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.CurrentGARating, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.AverageGARating, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.CurrentAirlineRating, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.AverageAirlineRating, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.CurrentPassengerRating, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.AveragePassengerRating, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.CurrentSecurityRating, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.AverageSecurityRating, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.CurrentAirportRating, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.AverageAirportRating, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.Income, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.Expenses, TimeUnit.Minute, 10, 144, ValueCharge.Positive),
            new Statistic(StatisticType.Balance, TimeUnit.Minute, 10, 144, ValueCharge.Both),
            new Statistic(StatisticType.CurrentBalance, TimeUnit.Minute, 10, 144, ValueCharge.Both)
        };
    }

    /* observer pattern */

    public void NotifyMinuteHasPassedInstant()
    {
        // Incrementing first means the first multiple reached is 10, never 0, so nothing is logged
        // on the very first minute.
        minuteCount++;

        // Tracks whether any log changed this minute, so graphs are notified at most once per
        // minute.
        bool statisticsUpdated = false;

        for (int i = 0; i < allStatistics.Count; i++)
        {
            // With maxMinuteCount 30: at counts 10 and 20 only the 10-minute statistics log an
            // entry, while at 30 both the 10- and 30-minute ones do, and then the counter wraps.
            // The spacing stays even because every interval, 10 and 30, divides the largest one.
            if ((minuteCount % allStatistics[i].updateInterval) == 0)
            {
                // The value logged is whatever GetCurrentStatisticValue returns now. Counters
                // refreshed by the coroutine may therefore be several seconds old, while economy
                // values are read live.
                allStatistics[i].ReportStatisticEntry(GetCurrentStatisticValue(allStatistics[i].statisticType));
                statisticsUpdated = true;
            }
        }

        // Graphs are told only after all due entries are in their logs, so a graph that rereads
        // during the notification sees the whole minute's data.
        if (statisticsUpdated)
        {
            NotifyGraphs();
        }

        // Wrapping after the largest interval keeps the modulo tests repeating on the same
        // schedule and stops the counter from growing without bound.
        if (minuteCount >= maxMinuteCount)
        {
            minuteCount = 0;
        }
    }

    /// <summary>
    /// Calls NotifyStatisticsUpdated on each subscribed container in list order. Null entries are
    /// skipped but not removed, so the list keeps them until Unsubscribe is called.
    /// </summary>
    private void NotifyGraphs()
    {
        for (int i = 0; i < dataContainers.Count; i++)
        {
            if (dataContainers[i] != null)
            {
                dataContainers[i].NotifyStatisticsUpdated();
            }
        }
    }

    /// <summary>
    /// Three independent checks, so a qualifying state unlocks every lower tier as well: 5000
    /// passengers at a rating of 85 calls UnlockAchievement three times. The rating must be
    /// strictly above 80, so exactly 80 unlocks nothing. The passenger count is a live query, while
    /// the rating is the cached value written by UpdateRatingStatistics.
    /// </summary>
    public void NotifyHalfHourHasPassed()
    {
        // Both values are read once per half hour. The rating is on a 0 to 100 scale, as
        // UpdateRatingStatistics multiplies it by 100.
        int nbrPassengers = NbrPassengersAtAirport;
        float piPassenger = GetCurrentStatisticValue(StatisticType.CurrentPassengerRating);

        if (nbrPassengers >= 500 && piPassenger > 80f)
        {
            SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(AchievementType.NoviceCEO);
        }

        if (nbrPassengers >= 2500 && piPassenger > 80f)
        {
            SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(AchievementType.InterimCEO);
        }

        if (nbrPassengers >= 5000 && piPassenger > 80f)
        {
            SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(AchievementType.OrACEO);
        }
    }

    /// <summary>
    /// Runs once per game hour. It returns early while statisticData is null, which is the case
    /// before InitializeStatisticsSystem or SetStatisticData has supplied it.
    /// </summary>
    public void NotifyHourHasPassed()
    {
        if (statisticData == null)
        {
            return;
        }

        WorldTime time = TimeController.Instance.GetCurrentWorldTime();

        // The snapshot must be stored before ResetHourlyValues. In the other order the hour's
        // counts would be cleared first and lost.
        statisticData.AddHistoricalData(statisticData.GetDefaultHistoricalStatisticData(true));
        statisticData.ResetHourlyValues();

        // The operations report needs both world hour 9 and a hired COO. Without a COO at that
        // hour, that day's report is not generated.
        if (time.Hour == 9 && AirportController.Instance.HasHiredEmployeeType(EmployeeType.COO))
        {
            EmailController.Instance.GeneratePerformanceReport(PerformanceReportType.Operations);
        }

        // The end-of-day check reads the continuous time, not the world time used above, and tests
        // the flights figure GetCalculatedData returns for 24. The thresholds are separate ifs, so
        // 200 flights unlocks all three achievements and 80 unlocks RegionalAirport and
        // SmallAirfield.
        if (TimeController.Instance.GetCurrentContinuousTime().Hour == 23)
        {
            int daysFlightsHandled = statisticData.GetCalculatedData(24).NbrOfFlightsHandled;
            if (daysFlightsHandled >= 200)
            {
                SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(AchievementType.InternationalHub);
            }
            if (daysFlightsHandled >= 75)
            {
                SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(AchievementType.RegionalAirport);
            }
            if (daysFlightsHandled >= 25)
            {
                SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(AchievementType.SmallAirfield);
            }
        }
    }

    /// <summary>
    /// Refreshes the cached counters forever, one group per wait. Splitting the eight updates
    /// across eight waits means only one group's controller queries run at a time, and each group
    /// is refreshed once per full pass.
    /// </summary>
    private IEnumerator UpdateStatisticValues()
    {
        // Polls the load flag once per frame. No counter is read until it becomes true.
        while (SaveLoadGameDataController.loadComplete == false)
        {
            yield return null;
        }

        // The loop has no exit of its own. It ends only when the coroutine or its object is
        // stopped.
        while (true)
        {
            UpdateConstructionStatistics();
            // Every pause reuses the shared Utils.oneSecondWait object, so a full pass takes eight
            // of its waits before construction is refreshed again.
            yield return Utils.oneSecondWait;

            UpdateFlightsStatistics();
            yield return Utils.oneSecondWait;

            UpdatePassengerStatistics();
            yield return Utils.oneSecondWait;

            UpdateConveyorBeltStatistics();
            yield return Utils.oneSecondWait;

            UpdateEmployeeStatistics();
            yield return Utils.oneSecondWait;

            UpdateVehicleStatistics();
            yield return Utils.oneSecondWait;

            UpdateIncidentStatistics();
            yield return Utils.oneSecondWait;

            UpdateRatingStatistics();
            yield return Utils.oneSecondWait;
        }
    }

    /// <summary>
    /// Counts one occurrence of an event type into statisticData by adding 1 to a float field. Four
    /// handled types, GA flights, commercial flights, passengers and baggage, also call this method
    /// again for their matching Total type, so one report raises two counters. Sampled types such
    /// as PassengersAtAirport have no case here; they log an error and change nothing.
    /// statisticData must already exist.
    /// </summary>
    public void ReportStatistic(Enums.StatisticType statisticType)
    {
        switch (statisticType)
        {
            case Enums.StatisticType.TotalGAFlightsHandled:
                statisticData.nbrOfTotalGAFlightsHandled += 1f;
                break;
            case Enums.StatisticType.TotalCommercialFlightsHandled:
                statisticData.nbrOfTotalCommercialFlightsHandled += 1f;
                break;
            case Enums.StatisticType.TotalPassengersHandled:
                statisticData.nbrOfTotalPassengersHandled += 1f;
                break;
            case Enums.StatisticType.TotalBaggageHandled:
                statisticData.nbrOfTotalBaggageHandled += 1f;
                break;
            case Enums.StatisticType.TotalEmployeesHired:
                statisticData.nbrOfTotalEmployeesHired += 1f;
                break;
            case Enums.StatisticType.TotalVehiclesBought:
                statisticData.nbrOfTotalVehiclesBought += 1f;
                break;
            case Enums.StatisticType.StructuresBuilt:
                statisticData.nbrOfStructuresBuilt += 1f;
                break;
            case Enums.StatisticType.ItemsBuilt:
                statisticData.nbrOfItemsBuilt += 1f;
                break;
            case Enums.StatisticType.ObjectsDemolished:
                statisticData.nbrOfObjectsDemolished += 1f;
                break;
            case Enums.StatisticType.GAFlightsHandled:
                statisticData.nbrOfGAFlightsHandled += 1f;    
                // The recursion goes one level only, because the Total cases do not call back.
                ReportStatistic(Enums.StatisticType.TotalGAFlightsHandled);
                break;
            case Enums.StatisticType.CommercialFlightsHandled:
                statisticData.nbrOfCommercialFlightsHandled += 1f;      
                ReportStatistic(Enums.StatisticType.TotalCommercialFlightsHandled);
                break;
            case Enums.StatisticType.SmallAircraftHandled:
                statisticData.nbrOfSmallAircraftHandled += 1f;
                break;
            case Enums.StatisticType.MediumAircrafHandled:
                statisticData.nbrOfMediumAircraftHandled += 1f;
                break;
            case Enums.StatisticType.LargeAircraftHandled:
                statisticData.nbrOfLargeAircraftHandled += 1f;
                break;
            case Enums.StatisticType.AircraftRefueled:
                statisticData.nbrOfAircrafRefueled += 1f;
                break;
            case Enums.StatisticType.AircraftCatered:
                statisticData.nbrOfAircraftCatered += 1f;
                break;
            case Enums.StatisticType.AircraftCleaned:
                statisticData.nbrOfAircraftCleaned += 1f;
                break;
            case Enums.StatisticType.AircraftDeiced:
                statisticData.nbrOfAircraftDeiced += 1f;
                break;
            case Enums.StatisticType.PassengersHandled:
                statisticData.nbrOfPassengersHandled += 1f; 
                ReportStatistic(Enums.StatisticType.TotalPassengersHandled);
                break;
            case Enums.StatisticType.PassengerTransactionsMade:
                statisticData.nbrOfPassengerTransactionsMade += 1f;
                break;
            case Enums.StatisticType.BaggageHandled:
                statisticData.nbrOfBaggageHandled += 1f;
                ReportStatistic(Enums.StatisticType.TotalBaggageHandled);
                break;
            case Enums.StatisticType.BaggageCorrectlyScanned:
                statisticData.nbrOfBaggageCorrectlyScanned += 1f;
                break;
            case Enums.StatisticType.BaggageIncorrectlyScanned:
                statisticData.nbrOfBaggageIncorrectlyScanned += 1f;
                break;
            case Enums.StatisticType.BaggageCorrectlyDestroyed:
                statisticData.nbrOfBaggageCorrectlyDestroyed += 1f;
                break;
            case Enums.StatisticType.BaggageIncorrectlyDestroyed:
                statisticData.nbrOfBaggageIncorrectlyDestroyed += 1f;
                break;
            case Enums.StatisticType.ExecutedEmployeeJobTasks:
                statisticData.nbrOfEmployeeJobTasksExecuted += 1f;
                break;
            case Enums.StatisticType.ExecutedVehicleJobTasks:
                statisticData.nbrOfVehicleJobTasksExecuted += 1f;
                break;
            case Enums.StatisticType.OccurredATCIncidents:
                statisticData.nbrOfATCIncidentsOccurred += 1f;
                break;           
            case Enums.StatisticType.OccurredOtherIncidents:
                statisticData.nbrOfOtherIncidentOccurred += 1f;
                break;
            default:
                // Reached by any type not listed above, including every Total type that has no
                // separate case, such as TotalFlightsHandled.
                Debug.LogError("ERROR: Statistic " + statisticType.ToString() + " is not allowed simple reporting!");
                break;
        }     
    }

    /// <summary>
    /// Item1, Item2 and Item3 are taken as structures, items and demolitions, in that order. If
    /// BuildingController returned them in another order, the three graphs would show each other's
    /// values.
    /// </summary>
    private void UpdateConstructionStatistics()
    {
        Tuple<int, int, int> newValues = BuildingController.Instance.GetNbrOfObjectsToConstruct();
        nbrOfStructuresToBuild = newValues.Item1;
        nbrOfItemsToBuild = newValues.Item2;
        nbrOfObjectsToDemolish = newValues.Item3;
    }

    private void UpdateFlightsStatistics()
    {
        // Item1 holds GA flights (x) and commercial flights (y). Items 2 to 4 hold arriving,
        // at-airport and departing aircraft, each split into small (x), medium (y) and large (z).
        Tuple<Unity.Mathematics.int2, Unity.Mathematics.int3, Unity.Mathematics.int3, Unity.Mathematics.int3> acInfos = AirTrafficController.Instance.GetAircraftInActionsCount();
        nbrOfGAFlightsHandling = acInfos.Item1.x;
        nbrOfCommercialFlightsHandling = acInfos.Item1.y;

        nbrOfSmallArrivingAircraft = acInfos.Item2.x;
        nbrOfMediumArrivingAircraft = acInfos.Item2.y;
        nbrOfLargeArrivingAircraft = acInfos.Item2.z;

        nbrOfSmallAircraftAtAirport = acInfos.Item3.x;
        nbrOfMediumAircraftAtAirport = acInfos.Item3.y;
        nbrOfLargeAircraftAtAirport = acInfos.Item3.z;

        nbrOfSmallDepartingAircraft = acInfos.Item4.x;
        nbrOfMediumDepartingAircraft = acInfos.Item4.y;
        nbrOfLargeDepartingAircraft = acInfos.Item4.z;
    }

    private void UpdatePassengerStatistics()
    {
        // Same query as the NbrPassengersAtAirport property, stored so the minute logging reads
        // the cached copy.
        nbrOfPassengersInAirport = AirportController.Instance.GetNbrOfPassengersAtAirport(TravelDirection.Unspecified, Location.Unspecified);
    }

    private void UpdateConveyorBeltStatistics()
    {
        nbrOfBaggageInConveyorBeltSystem = AirportController.Instance.GetBagsAtConveyorBeltCount(Location.Unspecified);
    }

    private void UpdateEmployeeStatistics()
    {
        nbrOfEmployeesAtAirport = AirportController.Instance.GetNbrOfEmployeesAtAirport();
        // Counts JobTaskController tasks of the Employee type. The result is logged as
        // AvailableEmployeeJobTasks.
        nbrOfAvailableEmployeeJobTasks = JobTaskController.Instance.GetNbrOfJobTaskByJobTaskType(JobTaskType.Employee);
        // Divides by 3 and multiplies by 100, so 1.5 becomes 50 and 3 becomes 100. Unlike the
        // counters above, this value is stored in statisticData, where GetCurrentStatisticValue
        // reads it.
        statisticData.averageEmployeeProductivity = AirportController.Instance.GetAverageEmployeeProductivity() / 3f * 100f;
    }

    private void UpdateVehicleStatistics()
    {
        // Same source as the NbrOfVehiclesAtAirport property. This cached copy is what the
        // VehiclesAtAirport log records.
        nbrOfVehiclesAtAirport = TrafficController.Instance.GetNbrOfOwnedVehiclesInWorld();
        nbrOfAvailableVehicleJobTasks = JobTaskController.Instance.GetNbrOfJobTaskByJobTaskType(JobTaskType.Vehicle);
    }

    private void UpdateIncidentStatistics()
    {
        // Both queries pass InteractableObjectType.Aircraft. Only the boolean separates the ATC
        // count (true) from the other-incident count (false).
        nbrOfOngoingATCIncidents = IncidentController.Instance.GetNbrOfIncidents(InteractableObjectType.Aircraft, true);
        nbrOfOngoingOtherIncidents = IncidentController.Instance.GetNbrOfIncidents(InteractableObjectType.Aircraft, false);
    }

    /// <summary>
    /// Each rating is multiplied by 100, so 0.85 becomes 85, the scale the half-hour achievement
    /// test compares against. The highest-average fields only ever rise: each takes the new average
    /// when it is larger and otherwise keeps its value. They therefore hold the peak since
    /// statisticData was created or last set.
    /// </summary>
    private void UpdateRatingStatistics()
    {
        statisticData.currentGARating = AirportRatingManager.Instance.GetRating(RatingType.CurrentGARating) * 100f;
        statisticData.averageGARating = AirportRatingManager.Instance.GetRating(RatingType.AverageGARating) * 100f;
        if (statisticData.averageGARating > statisticData.highestAverageGARating)
        {
            statisticData.highestAverageGARating = statisticData.averageGARating;
        }

        statisticData.currentAirlineRating = AirportRatingManager.Instance.GetRating(RatingType.CurrentAirlineRating) * 100f;
        statisticData.averageAirlineRating = AirportRatingManager.Instance.GetRating(RatingType.AverageAirlineRating) * 100f;
        if (statisticData.averageAirlineRating > statisticData.highestAverageAirlineRating)
        {
            statisticData.highestAverageAirlineRating = statisticData.averageAirlineRating;
        }

        statisticData.currentPassengerRating = AirportRatingManager.Instance.GetRating(RatingType.CurrentPassengerRating) * 100f;
        statisticData.averagePassengerRating = AirportRatingManager.Instance.GetRating(RatingType.AveragePassengerRating) * 100f;
        if (statisticData.averagePassengerRating > statisticData.highestAveragePassengerRating)
        {
            statisticData.highestAveragePassengerRating = statisticData.averagePassengerRating;
        }

        statisticData.currentSecurityRating = AirportRatingManager.Instance.GetRating(RatingType.CurrentSecurityRating) * 100f;
        statisticData.averageSecurityRating = AirportRatingManager.Instance.GetRating(RatingType.AverageSecurityRating) * 100f;
        if (statisticData.averageSecurityRating > statisticData.highestAverageSecurityRating)
        {
            statisticData.highestAverageSecurityRating = statisticData.averageSecurityRating;
        }

        statisticData.currentAirportRating = AirportRatingManager.Instance.GetRating(RatingType.CurrentAirportRating) * 100f;
        statisticData.averageAirportRating = AirportRatingManager.Instance.GetRating(RatingType.AverageAirportRating) * 100f;
        if (statisticData.averageAirportRating > statisticData.highestAverageAirportRating)
        {
            statisticData.highestAverageAirportRating = statisticData.averageAirportRating;
        }
    }

    /// <summary>
    /// Linear search that returns the first entry with a matching type, or null for a type not in
    /// allStatistics, such as TotalFlightsHandled. IsLogUpdated and GetAxisGraphData use the result
    /// directly, so they need a type from the list.
    /// </summary>
    public Statistic GetStatistic(StatisticType statisticsType)
    {
        for (int i = 0; i < allStatistics.Count; i++)
        {
            if (allStatistics[i].statisticType == statisticsType)
            {
                return allStatistics[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Maps a type to a float drawn from cached int counters, StatisticData fields, sums or live
    /// economy values; ints convert to float implicitly. Every type in allStatistics has a case
    /// here. Any other type without one logs an error and returns 0, which a caller cannot tell
    /// apart from a real zero.
    /// </summary>
    public float GetCurrentStatisticValue(Enums.StatisticType statisticType)
    {
        switch (statisticType)
        {
            case Enums.StatisticType.TotalIncomeEarned:
                return statisticData.totalIncomeEarned;
            case Enums.StatisticType.TotalExpensesLost:
                return statisticData.totalExpensesLost;
            case Enums.StatisticType.TotalFlightsHandled:
                // Lifetime flights are not stored; they are the sum of the GA and commercial
                // totals.
                return statisticData.nbrOfTotalGAFlightsHandled + statisticData.nbrOfTotalCommercialFlightsHandled;
            case Enums.StatisticType.TotalGAFlightsHandled:
                return statisticData.nbrOfTotalGAFlightsHandled;
            case Enums.StatisticType.TotalCommercialFlightsHandled:
                return statisticData.nbrOfTotalCommercialFlightsHandled;
            case Enums.StatisticType.TotalPassengersHandled:
                return statisticData.nbrOfTotalPassengersHandled;
            case Enums.StatisticType.TotalBaggageHandled:
                return statisticData.nbrOfTotalBaggageHandled;
            case Enums.StatisticType.ObjectsToBuild:
                return NbrOfObjectsToBuild;
            case Enums.StatisticType.ObjectsBuilt:
                // NbrOfObjectsBuilt and NbrOfFlightsHandled are StatisticData properties, while
                // the cases around them read plain fields.
                return statisticData.NbrOfObjectsBuilt;
            case Enums.StatisticType.StructuresToBuild:
                return nbrOfStructuresToBuild;
            case Enums.StatisticType.StructuresBuilt:
                return statisticData.nbrOfStructuresBuilt;
            case Enums.StatisticType.ItemsToBuild:
                return nbrOfItemsToBuild;
            case Enums.StatisticType.ItemsBuilt:
                return statisticData.nbrOfItemsBuilt;
            case Enums.StatisticType.ObjectsToDemolish:
                return nbrOfObjectsToDemolish;
            case Enums.StatisticType.ObjectsDemolished:
                return statisticData.nbrOfObjectsDemolished;
            case Enums.StatisticType.FlightsHandling:
                return NbrOfFlightsHandling;
            case Enums.StatisticType.FlightsHandled:
                return statisticData.NbrOfFlightsHandled;
            case Enums.StatisticType.GAFlightsHandling:
                return nbrOfGAFlightsHandling;
            case Enums.StatisticType.GAFlightsHandled:
                return statisticData.nbrOfGAFlightsHandled;
            case Enums.StatisticType.CommercialFlightsHandling:
                return nbrOfCommercialFlightsHandling;
            case Enums.StatisticType.CommercialFlightsHandled:
                return statisticData.nbrOfCommercialFlightsHandled;
            case Enums.StatisticType.SmallAircraftArriving:
                return nbrOfSmallArrivingAircraft;
            case Enums.StatisticType.MediumAircraftArriving:
                return nbrOfMediumArrivingAircraft;
            case Enums.StatisticType.LargeAircraftArriving:
                return nbrOfLargeArrivingAircraft;
            case Enums.StatisticType.SmallAircraftAtAirport:
                return nbrOfSmallAircraftAtAirport;
            case Enums.StatisticType.MediumAircraftAtAirport:
                return nbrOfMediumAircraftAtAirport;
            case Enums.StatisticType.LargeAircraftAtAirport:
                return nbrOfLargeAircraftAtAirport;
            case Enums.StatisticType.SmallAircraftDeparting:
                return nbrOfSmallDepartingAircraft;
            case Enums.StatisticType.MediumAircraftDeparting:
                return nbrOfMediumDepartingAircraft;
            case Enums.StatisticType.LargeAircraftDeparting:
                return nbrOfLargeDepartingAircraft;
            case Enums.StatisticType.SmallAircraftHandled:
                return statisticData.nbrOfSmallAircraftHandled;
            case Enums.StatisticType.MediumAircrafHandled:
                return statisticData.nbrOfMediumAircraftHandled;
            case Enums.StatisticType.LargeAircraftHandled:
                return statisticData.nbrOfLargeAircraftHandled;
            case Enums.StatisticType.AircraftRefueled:
                return statisticData.nbrOfAircrafRefueled;
            case Enums.StatisticType.AircraftCatered:
                return statisticData.nbrOfAircraftCatered;
            case Enums.StatisticType.AircraftCleaned:
                return statisticData.nbrOfAircraftCleaned;
            case Enums.StatisticType.AircraftDeiced:
                return statisticData.nbrOfAircraftDeiced;
            case Enums.StatisticType.PassengersAtAirport:
                return nbrOfPassengersInAirport;
            case Enums.StatisticType.PassengersHandled:
                return statisticData.nbrOfPassengersHandled;
            case Enums.StatisticType.PassengerTransactionsMade:
                return statisticData.nbrOfPassengerTransactionsMade;
            case Enums.StatisticType.BaggageInConveyorBeltSystem:
                return nbrOfBaggageInConveyorBeltSystem;
            case Enums.StatisticType.BaggageHandled:
                return statisticData.nbrOfBaggageHandled;
            case Enums.StatisticType.BaggageCorrectlyScanned:
                return statisticData.nbrOfBaggageCorrectlyScanned;
            case Enums.StatisticType.BaggageIncorrectlyScanned:
                return statisticData.nbrOfBaggageIncorrectlyScanned;
            case Enums.StatisticType.BaggageCorrectlyDestroyed:
                return statisticData.nbrOfBaggageCorrectlyDestroyed;
            case Enums.StatisticType.BaggageIncorrectlyDestroyed:
                return statisticData.nbrOfBaggageIncorrectlyDestroyed;
            case Enums.StatisticType.EmployeesAtAirport:
                return nbrOfEmployeesAtAirport;
            case Enums.StatisticType.VehiclesAtAirport:
                return nbrOfVehiclesAtAirport;
            case Enums.StatisticType.AvailableEmployeeJobTasks:
                return nbrOfAvailableEmployeeJobTasks;
            case Enums.StatisticType.AvailableVehicleJobTasks:
                return nbrOfAvailableVehicleJobTasks;
            case Enums.StatisticType.ExecutedEmployeeJobTasks:
                return statisticData.nbrOfEmployeeJobTasksExecuted;
            case Enums.StatisticType.ExecutedVehicleJobTasks:
                return statisticData.nbrOfVehicleJobTasksExecuted;
            case Enums.StatisticType.AverageEmployeeProductivity:
                return statisticData.averageEmployeeProductivity;
            case Enums.StatisticType.AverageEmployeeSkill:
                return statisticData.averageEmployeeSkill;
            case Enums.StatisticType.OngoingATCIncidents:
                return nbrOfOngoingATCIncidents;
            case Enums.StatisticType.OngoingOtherIncidents:
                return nbrOfOngoingOtherIncidents;
            case Enums.StatisticType.OccurredATCIncidents:
                return statisticData.nbrOfATCIncidentsOccurred;
            case Enums.StatisticType.OccurredOtherIncidents:
                return statisticData.nbrOfOtherIncidentOccurred;
            case Enums.StatisticType.CurrentGARating:
                return statisticData.currentGARating;
            case Enums.StatisticType.AverageGARating:
                return statisticData.averageGARating;
            case Enums.StatisticType.CurrentAirlineRating:
                return statisticData.currentAirlineRating;
            case Enums.StatisticType.AverageAirlineRating:
                return statisticData.averageAirlineRating;
            case Enums.StatisticType.CurrentPassengerRating:
                return statisticData.currentPassengerRating;
            case Enums.StatisticType.AveragePassengerRating:
                return statisticData.averagePassengerRating;
            case Enums.StatisticType.CurrentSecurityRating:
                return statisticData.currentSecurityRating;
            case Enums.StatisticType.AverageSecurityRating:
                return statisticData.averageSecurityRating;
            case Enums.StatisticType.CurrentAirportRating:
                return statisticData.currentAirportRating;
            case Enums.StatisticType.AverageAirportRating:
                return statisticData.averageAirportRating;
            case Enums.StatisticType.HighestAverageGARating:
                return statisticData.highestAverageGARating;
            case Enums.StatisticType.HighestAverageAirlineRating:
                return statisticData.highestAverageAirlineRating;
            case Enums.StatisticType.HighestAveragePassengerRating:
                return statisticData.highestAveragePassengerRating;
            case Enums.StatisticType.HighestAverageSecurityRating:
                return statisticData.highestAverageSecurityRating;
            case Enums.StatisticType.HighestAverageAirportRating:
                return statisticData.highestAverageAirportRating;
            case Enums.StatisticType.Income:
                // Economy values are read from EconomyController at the moment of the call.
                // CurrentBalance is the current funds; the other three are HourlyEconomy figures.
                return EconomyController.Instance.HourlyEconomy.HourlyIncome;
            case Enums.StatisticType.Expenses:
                return EconomyController.Instance.HourlyEconomy.HourlyExpenses;
            case Enums.StatisticType.Balance:
                return EconomyController.Instance.HourlyEconomy.HourlyBalance;              
            case Enums.StatisticType.CurrentBalance:
                return EconomyController.Instance.economyData.funds;
            default:
                Debug.LogError("ERROR: Getting statistic " + statisticType.ToString() + " value not possible!");
                return 0;
        }
    }

    /// <summary>
    /// GetStatistic returns null for a type not in allStatistics, so such a type throws
    /// NullReferenceException here.
    /// </summary>
    public bool IsLogUpdated(Enums.StatisticType statisticType)
    {
        return GetStatistic(statisticType).hasBeenUpdated;
    }

    /// <summary>
    /// Builds one graph series. The Statistic's log is resampled to the requested unit and
    /// interval, then cut or offset to fit nbrOfXAxisTicks. The series is packed with its localized
    /// name key, data type, the offWhite colour, a line colour and a symbol index. The type must be
    /// in allStatistics, because the resampling step dereferences the Statistic.
    /// </summary>
    public AxisGraphData GetAxisGraphData(Enums.StatisticType statisticType, int nbrOfXAxisTicks, Enums.TimeUnit requestedLogTimeUnit, int requestedLogTimeUnitInterval)
    {
        List<Vector2> vectorSerie = ConvertLogToVectorSerie(AdjustStatisticLogToTimeVariables(GetStatistic(statisticType), requestedLogTimeUnit, requestedLogTimeUnitInterval), nbrOfXAxisTicks);
        Color lineColor = GetLineColor(statisticType);
        byte symbolIndex = GetSymbolIndex(statisticType);

        return new AxisGraphData(LocalizationManager.GetGenericKeyFromEnum<Enums.StatisticType>(statisticType, true), GetStatisticDataType(statisticType), statisticType, vectorSerie, 
            SingletonNonDestroy<DataPlaceholderColors>.Instance.offWhite, lineColor, symbolIndex);
    }

    /// <summary>
    /// Groups graphable types into categories. Every type in allStatistics has a case; any other
    /// type logs an error and is reported as Aircraft.
    /// </summary>
    private Enums.StatisticDataType GetStatisticDataType(Enums.StatisticType statisticType)
    {
        switch (statisticType)
        {
            case Enums.StatisticType.Income:
            case Enums.StatisticType.Expenses:
            case Enums.StatisticType.Balance:
            case Enums.StatisticType.CurrentBalance:
                return Enums.StatisticDataType.Economy;
            case Enums.StatisticType.FlightsHandling:
            case Enums.StatisticType.GAFlightsHandling:
            case Enums.StatisticType.CommercialFlightsHandling:
            case Enums.StatisticType.SmallAircraftArriving:
            case Enums.StatisticType.MediumAircraftArriving:
            case Enums.StatisticType.LargeAircraftArriving:
            case Enums.StatisticType.SmallAircraftAtAirport:
            case Enums.StatisticType.MediumAircraftAtAirport:
            case Enums.StatisticType.LargeAircraftAtAirport:
            case Enums.StatisticType.SmallAircraftDeparting:
            case Enums.StatisticType.MediumAircraftDeparting:
            case Enums.StatisticType.LargeAircraftDeparting:
                return Enums.StatisticDataType.Aircraft;
            case Enums.StatisticType.PassengersAtAirport:
            case Enums.StatisticType.PassengerTransactionsMade:
                return Enums.StatisticDataType.Passenger;
            case Enums.StatisticType.BaggageInConveyorBeltSystem:
                return Enums.StatisticDataType.ConveyorBeltSystem;
            case Enums.StatisticType.EmployeesAtAirport:
            case Enums.StatisticType.AvailableEmployeeJobTasks:
            case Enums.StatisticType.AverageEmployeeProductivity:
                return Enums.StatisticDataType.Employee;
            case Enums.StatisticType.VehiclesAtAirport:
            case Enums.StatisticType.AvailableVehicleJobTasks:
                return Enums.StatisticDataType.Vehicle;
            case Enums.StatisticType.ObjectsToBuild:
            case Enums.StatisticType.StructuresToBuild:
            case Enums.StatisticType.ItemsToBuild:
            case Enums.StatisticType.ObjectsToDemolish:
                return Enums.StatisticDataType.Construction;
            case Enums.StatisticType.OngoingATCIncidents:
            case Enums.StatisticType.OngoingOtherIncidents:
                return Enums.StatisticDataType.Incident;
            case Enums.StatisticType.CurrentGARating:
            case Enums.StatisticType.AverageGARating:
            case Enums.StatisticType.CurrentAirlineRating:
            case Enums.StatisticType.AverageAirlineRating:
            case Enums.StatisticType.CurrentPassengerRating:
            case Enums.StatisticType.AveragePassengerRating:
            case Enums.StatisticType.CurrentSecurityRating:
            case Enums.StatisticType.AverageSecurityRating:
            case Enums.StatisticType.CurrentAirportRating:
            case Enums.StatisticType.AverageAirportRating:
                return Enums.StatisticDataType.Rating;
            default:
                Debug.LogError("ERROR: No statistic data type for statistic " + statisticType.ToString() + " returned!");
                return Enums.StatisticDataType.Aircraft;
        }
    }

    /// <summary>
    /// Picks a line colour per type; every type in allStatistics has a case, and any other type
    /// logs an error and gets white. CurrentBalance is the only colour that depends on state: green
    /// for funds of 0 or more, red when negative, read when the graph data is built. Small, medium
    /// and large aircraft are blue, green and yellow in all three phases, and GetSymbolIndex tells
    /// the phases apart.
    /// </summary>
    private Color GetLineColor(Enums.StatisticType statisticType)
    {
        switch (statisticType)
        {
            case Enums.StatisticType.TotalIncomeEarned:
            case Enums.StatisticType.Income:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            case Enums.StatisticType.TotalExpensesLost:
            case Enums.StatisticType.Expenses:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            case Enums.StatisticType.Balance:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray;
            case Enums.StatisticType.CurrentBalance:
                return EconomyController.Instance.economyData.funds >= 0 ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            case Enums.StatisticType.FlightsHandling:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
            case Enums.StatisticType.GAFlightsHandling:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            case Enums.StatisticType.CommercialFlightsHandling:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            case Enums.StatisticType.SmallAircraftArriving:
            case Enums.StatisticType.SmallAircraftAtAirport:
            case Enums.StatisticType.SmallAircraftDeparting:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue;
            case Enums.StatisticType.MediumAircraftArriving:
            case Enums.StatisticType.MediumAircraftAtAirport:
            case Enums.StatisticType.MediumAircraftDeparting:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            case Enums.StatisticType.LargeAircraftArriving:
            case Enums.StatisticType.LargeAircraftAtAirport:
            case Enums.StatisticType.LargeAircraftDeparting:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
            case Enums.StatisticType.PassengersAtAirport:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.PassengerColor;
            case Enums.StatisticType.BaggageInConveyorBeltSystem:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.ConveyorBeltSystemColor;
            case Enums.StatisticType.EmployeesAtAirport:
            case Enums.StatisticType.AvailableEmployeeJobTasks:
            case Enums.StatisticType.AverageEmployeeProductivity:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.StaffColor;
            case Enums.StatisticType.VehiclesAtAirport:
            case Enums.StatisticType.AvailableVehicleJobTasks:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.VehiclesColor;
            case Enums.StatisticType.ObjectsToBuild:
            case Enums.StatisticType.StructuresToBuild:
            case Enums.StatisticType.ItemsToBuild:
            case Enums.StatisticType.ObjectsToDemolish:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
            case Enums.StatisticType.OngoingATCIncidents:
            case Enums.StatisticType.OngoingOtherIncidents:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.IncidentsColor;
            case Enums.StatisticType.CurrentGARating:
            case Enums.StatisticType.CurrentAirlineRating:
            case Enums.StatisticType.CurrentPassengerRating:
            case Enums.StatisticType.CurrentSecurityRating:
            case Enums.StatisticType.CurrentAirportRating:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            case Enums.StatisticType.AverageGARating:
            case Enums.StatisticType.AverageAirlineRating:
            case Enums.StatisticType.AveragePassengerRating:
            case Enums.StatisticType.AverageSecurityRating:
            case Enums.StatisticType.AverageAirportRating:
                return SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen;
            default:
                Debug.LogError("ERROR: No line color for " + statisticType.ToString() + " returned!");
                return Color.white;
        }
    }

    /// <summary>
    /// Symbols separate series that share a colour. Arriving aircraft and most other types use 0,
    /// at-airport aircraft and Balance use 1, and departing aircraft and Expenses use 2.
    /// </summary>
    private byte GetSymbolIndex(Enums.StatisticType statisticType)
    {
        switch (statisticType)
        {
            case Enums.StatisticType.SmallAircraftAtAirport:
            case Enums.StatisticType.MediumAircraftAtAirport:
            case Enums.StatisticType.LargeAircraftAtAirport:
            case Enums.StatisticType.Balance:
                return 1;
            case Enums.StatisticType.SmallAircraftDeparting:
            case Enums.StatisticType.MediumAircraftDeparting:
            case Enums.StatisticType.LargeAircraftDeparting:
            case Enums.StatisticType.Expenses:
                return 2;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Despite its parameter name, it takes statistic types. It returns one AxisGraphData per
    /// entry, in array order, all resampled with the same tick count, unit and interval. An empty
    /// array gives an empty list.
    /// </summary>
    public List<GraphData> GetGraphDataListByDataType(Enums.StatisticType[] statisticDataTypes, int nbrOfXAxisTicks, Enums.TimeUnit requestedLogTimeUnit, int requestedLogTimeUnitInterval)
    {
        List<GraphData> rtnList = new List<GraphData>();

        for (int i = 0; i < statisticDataTypes.Length; i++)
        {
            rtnList.Add(GetAxisGraphData(statisticDataTypes[i], nbrOfXAxisTicks, requestedLogTimeUnit, requestedLogTimeUnitInterval));
        }

        return rtnList;
    }

    /// <summary>
    /// Resamples a Statistic's log in up to two stages. The first converts between time units by
    /// averaging consecutive entries into buckets. The second matches the requested interval,
    /// either by averaging groups of values or by repeating each one. Either way the result is a
    /// float array.
    /// </summary>
    public float[] AdjustStatisticLogToTimeVariables(Statistic statistic, TimeUnit requestedLogTimeUnit, int requestedLogTimeUnitInterval)
    {
        // When both the unit and the interval already match, the array from GetStatisticEntries is
        // returned directly, with no copy made here.
        if (statistic.updateTimeUnit == requestedLogTimeUnit && statistic.updateInterval == requestedLogTimeUnitInterval)
        {
            return statistic.GetStatisticEntries();
        }

        List<float> statisticLog = new List<float>(statistic.GetStatisticEntries());
        List<float> tempLog = new List<float>();

        // Stays at the statistic's own interval when the units match, so the cycle computed later
        // uses it unchanged.
        int adjustedTimeInterval = statistic.updateInterval;

        // The inner switches store how many of the smaller unit fit in the larger one, whichever
        // way the conversion goes: minutes to hours and hours to minutes both give 60. A year
        // counts as 365 days.
        if (statistic.updateTimeUnit != requestedLogTimeUnit)
        {
            switch (statistic.updateTimeUnit)
            {
                case TimeUnit.Minute:
                    switch (requestedLogTimeUnit)
                    {
                        case TimeUnit.Hour:
                            adjustedTimeInterval = 60;
                            break;
                        case TimeUnit.Day:
                            adjustedTimeInterval = 60 * 24;
                            break;
                        case TimeUnit.Year:
                            adjustedTimeInterval = 60 * 24 * 365;
                            break;
                    }
                    break;
                case TimeUnit.Hour:
                    switch (requestedLogTimeUnit)
                    {
                        case TimeUnit.Minute:
                            adjustedTimeInterval = 60;
                            break;
                        case TimeUnit.Day:
                            adjustedTimeInterval = 24;
                            break;
                        case TimeUnit.Year:
                            adjustedTimeInterval = 24 * 365;
                            break;
                    }
                    break;
                case TimeUnit.Day:
                    switch (requestedLogTimeUnit)
                    {
                        case TimeUnit.Minute:
                            adjustedTimeInterval = 24 * 60;
                            break;
                        case TimeUnit.Hour:
                            adjustedTimeInterval = 24;
                            break;
                        case TimeUnit.Year:
                            adjustedTimeInterval = 365;
                            break;
                    }
                    break;
                case TimeUnit.Year:
                    switch (requestedLogTimeUnit)
                    {
                        case TimeUnit.Minute:
                            adjustedTimeInterval = 365 * 24 * 60;
                            break;
                        case TimeUnit.Hour:
                            adjustedTimeInterval = 365 * 24;
                            break;
                        case TimeUnit.Day:
                            adjustedTimeInterval = 365;
                            break;
                    }
                    break;
            }

            // Example: a 10-minute log requested in hours gives nbrOfLoops = ceil(60 / 10) = 6. A
            // log of 144 entries then gives ceil(144 / 6) = 24 buckets, each the mean of six
            // entries.
            int nbrOfLoops = Mathf.CeilToInt((float)adjustedTimeInterval / statistic.updateInterval);
            int nbrOfEntriesInLog = Mathf.CeilToInt((float)statisticLog.Count / nbrOfLoops);
            int currentEntryIndex = -1;
            bool hasStatisticData = false;
            bool nbrOfentriesExceeded = false;

            // Entries are consumed in order. If the log runs out partway through a bucket, the
            // partial sum is still divided by the full nbrOfLoops, and the loop ends. With 15
            // entries and nbrOfLoops 6, the third bucket sums three entries and divides by 6. An
            // empty log gives zero buckets.
            for (int i = 0; i < nbrOfEntriesInLog; i++)
            {
                float cumulatedValue = 0;
                hasStatisticData = false;

                for (int j = 0; j < nbrOfLoops; j++)
                {
                    currentEntryIndex++;

                    if (currentEntryIndex > statisticLog.Count - 1)
                    {
                        nbrOfentriesExceeded = true;
                        break;
                    }
                    cumulatedValue += statisticLog[currentEntryIndex];
                    hasStatisticData = true;
                }

                // A bucket is added only if it took at least one entry, so a bucket that starts
                // past the end adds no value.
                if (hasStatisticData)
                {
                    tempLog.Add(cumulatedValue / nbrOfLoops);
                }

                if (nbrOfentriesExceeded)
                {
                    break;
                }
            }
        }
        else
        {
            // Same unit but a different interval: the log is copied unchanged, and only the
            // interval stage below applies.
            tempLog = new List<float>(statisticLog);
        }
        
        // cycle is compared with requestedLogTimeUnitInterval. After a unit change it is
        // adjustedTimeInterval / updateInterval, which is 6 for 10-minute entries turned into
        // hours. Otherwise it is the statistic's own interval, such as 10.
        float cycle = 0;        

        if (statistic.updateTimeUnit != requestedLogTimeUnit)
        {
            cycle = (float)adjustedTimeInterval / statistic.updateInterval;
        }
        else
        {
            cycle = statistic.updateInterval;              
        }

        //Add the value until the end of the next unit
        if (Mathf.Approximately(cycle, requestedLogTimeUnitInterval) == false)
        {
            List<float> adjustedValues = new List<float>();

            // Example in the same unit: interval 10 requested as 30 gives valuesPerCycle = ceil(30
            // / 10) = 3, so each output is the mean of three entries and 144 entries become 48.
            // Trailing entries that do not fill a group are dropped, so 145 entries still give 48.
            if (cycle < requestedLogTimeUnitInterval)
            {
                int valuesPerCycle = Mathf.CeilToInt(requestedLogTimeUnitInterval / cycle);

                float cumulatedValue = 0;
                int valuesInCycle = 0;

                for (int i = 0; i < tempLog.Count; i++)
                {
                    valuesInCycle++;
                    cumulatedValue += tempLog[i];

                    if (valuesInCycle == valuesPerCycle)
                    {
                        adjustedValues.Add(cumulatedValue / valuesPerCycle);
                        cumulatedValue = 0;
                        valuesInCycle = 0;
                    }
                }
            }
            else
            {
                // Otherwise each value is repeated. Interval 10 requested as 5 gives ceil(10 / 5)
                // = 2 copies per entry, so 144 entries become 288.
                int cyclesPerRequestedCycle = Mathf.CeilToInt(cycle / requestedLogTimeUnitInterval);

                for (int i = 0; i < tempLog.Count; i++)
                {
                    for (int j = 0; j < cyclesPerRequestedCycle; j++)
                    {
                        adjustedValues.Add(tempLog[i]);
                    }
                } 
            }

            tempLog = adjustedValues;
        }

        return tempLog.ToArray();
    }

    /// <summary>
    /// Keeps at most the last nbrOfXAxisTicks values and right-aligns them, so the newest value
    /// sits at x = nbrOfXAxisTicks - 1. With 4 values and 10 ticks the points sit at x 6 to 9. With
    /// 15 values and 10 ticks the first 5 are skipped and x runs from 0 to 9. missingEntries
    /// doubles as the running x coordinate.
    /// </summary>
    public List<Vector2> ConvertLogToVectorSerie(float[] log, int nbrOfXAxisTicks)
    {
        List<Vector2> vectorSerie = new List<Vector2>();

        int nbrOfDataEntries = log.Length;
        int missingEntries = 0;

        int valueStartIndex = 0;
        
        if (nbrOfDataEntries < nbrOfXAxisTicks)
        {
            missingEntries = nbrOfXAxisTicks - nbrOfDataEntries;
        }
        else
        {
            valueStartIndex = nbrOfDataEntries - nbrOfXAxisTicks;
        }

        for (int i = valueStartIndex; i < nbrOfDataEntries; i++)
        {
            // Keeps every x below nbrOfXAxisTicks.
            if (missingEntries >= nbrOfXAxisTicks)
            {
                break;
            }

            vectorSerie.Add(new Vector2(missingEntries++, log[i]));
        }

        return vectorSerie;
    }

    /* wrapper */

    public StatisticData GetStatisticData()
    {
        return statisticData;
    }

    /// <summary>
    /// Replaces the whole data object, then calls ValidateHistoricalDataLength on the new one; a
    /// null argument throws there. InitializeStatisticsSystem overwrites this field, so the value
    /// set here lasts only if this call comes after it.
    /// </summary>
    public void SetStatisticData(StatisticData statisticData)
    {
        this.statisticData = statisticData;
        this.statisticData.ValidateHistoricalDataLength();
    }

    /*********/

    /* additional methods */

    private List<GraphContainerUI> dataContainers = new List<GraphContainerUI>();

    /// <summary>
    /// The container list is created with the object, so graphs can subscribe even before
    /// InitializeStatisticsSystem. Each subscriber gets NotifyStatisticsUpdated after every minute
    /// in which at least one entry was logged.
    /// </summary>
    public void Subscribe(GraphContainerUI dataContainer)
    {
        Utils.AddIfNotContains(dataContainers, dataContainer);
    }

    /// <summary>
    /// List.Remove drops the first matching entry and does nothing if the container is not in the
    /// list.
    /// </summary>
    public void Unsubscribe(GraphContainerUI dataContainer)
    {
        dataContainers.Remove(dataContainer);
    }

    /*********/
}
