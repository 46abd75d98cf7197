using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class AirportRatingManager : Singleton<AirportRatingManager>, IObserverMinutesTime, IObserverDaysTime, IObserverYearsTime, IObserverCompletedProject
{
    /// <summary>
    /// We contain our main definitive data in the airport rating system in an instance of this object, which is saved every time the game gets saved.
    /// </summary>
    AirportRatingData airportRatingData;

    /// <summary>
    /// Reports if the GA ratings are active or not.
    /// No GA ratings are updated, collected or reported if the status of this flag is inactive.
    /// </summary>
    public bool updateGARatings;

    /// <summary>
    /// Reports if the non-GA ratings are active or not.
    /// No non-GA ratings are updated, collected or reported if the status of this flag is inactive.
    /// </summary>
    public bool updateNonGARatings;

    /// <summary>
    /// Reports wether each major rating was considered "Low" in the last evaluated moment. Used to notify the player once we cross from regular to low.
    /// </summary>
    bool GARatingLow = false,
        airlineRatingLow = false,
        passengerRatingLow = false,
        securityRatingLow = false,
        airportRatingLow = false;

    /// <summary>
    /// We store all minor rating data here.
    /// </summary>
    readonly List<RatingData> allRatingsData = new List<RatingData>();

    #region Minor Evaluation Curves
    //Evaluation curves for minor systems.
    AnimationCurve smallRunwayUsageCostEvaluationCurve = new AnimationCurve();
    AnimationCurve mediumRunwayUsageCostEvaluationCurve = new AnimationCurve();
    AnimationCurve largeRunwayUsageCostEvaluationCurve = new AnimationCurve();
    AnimationCurve smallStandParkingCostEvaluationCurve = new AnimationCurve();
    AnimationCurve mediumStandParkingCostEvaluationCurve = new AnimationCurve();
    AnimationCurve largeStandParkingCostEvaluationCurve = new AnimationCurve();
    AnimationCurve hangarAircraftRepairFeeCurve = new AnimationCurve();
    AnimationCurve passengerHandlingCostEvaluationCurve = new AnimationCurve();
    AnimationCurve baggageHandlingCostEvaluationCurve = new AnimationCurve();
    AnimationCurve avgas100LLLitreCostEvaluationCurve = new AnimationCurve();
    AnimationCurve jetA1LitreCostEvaluationCurve = new AnimationCurve();
    AnimationCurve cateringMealCostEvaluationCurve = new AnimationCurve();
    AnimationCurve aircraftCabinCleaningCostEvaluationCurve = new AnimationCurve();
    AnimationCurve deicingFluidLitreCostEvaluationCurve = new AnimationCurve();
    AnimationCurve bathroomEntranceCostEvaluationCurve = new AnimationCurve();
    AnimationCurve vendingMachineCostEvaluationCurve = new AnimationCurve();
    AnimationCurve shortTermParkingCostEvaluationCurve = new AnimationCurve();
    AnimationCurve longTermParkingCostEvaluationCurve = new AnimationCurve();
    AnimationCurve GATimeDelayEvaluationCurve = new AnimationCurve();
    AnimationCurve airlineTimeDelayEvaluationCurve = new AnimationCurve();
    AnimationCurve passengerAircraftTimeDelayEvaluationCurve = new AnimationCurve();
    AnimationCurve passengerBaggageTimeDelayEvaluationCurve = new AnimationCurve();
    AnimationCurve passengerTimeSpentEvaluationCurve = new AnimationCurve();
    AnimationCurve passengerDistanceWalkedEvaluationCurve = new AnimationCurve();
    #endregion

    #region Major Averages
    /// <summary>
    /// We store all Average ratings in this data.
    /// </summary>
    RatingData savedAirportRatings;

    /// <summary>
    /// The latest average GA rating value.
    /// </summary>
    public float AverageGARating => GetRating(Enums.RatingType.AverageGARating);

    /// <summary>
    /// The latest average Airline Rating value.
    /// </summary>
    public float AverageAirlineRating => GetRating(Enums.RatingType.AverageAirlineRating);

    /// <summary>
    /// The latest average Passenger Rating value.
    /// </summary>
    public float AveragePassengerRating => GetRating(Enums.RatingType.AveragePassengerRating);

    /// <summary>
    /// The latest average Security Rating value.
    /// </summary>
    public float AverageSecurityRating => GetRating(Enums.RatingType.AverageSecurityRating);

    /// <summary>
    /// The latest average Airport Rating value.
    /// </summary>
    public float AverageAirportRating {
        get
        {
            return GetRating(Enums.RatingType.AverageAirportRating);
        }
    }

    /// <summary>
    /// The average between the Airline Rating and the Passenger Rating.
    /// </summary>
    public float AverageCombinedPassengerAirlineRating => (GetRating(Enums.RatingType.AveragePassengerRating) + GetRating(Enums.RatingType.AverageAirlineRating)) / 2;
    #endregion

    #region GA Rating
    readonly int MAX_MAJOR_RATING_ENTRIES = 432,
        MAX_GA_RATING_ENTRIES = 64;

    /// <summary>
    /// We store all GA ratings history in this data.
    /// </summary>
    RatingData savedGARatings,
        GAInfraQualityRating,
        GAInfraCostRating,
        GAServicesOfferedRating,
        GAGoodsCostRating,
        GAArrivalTimeRating,
        GADepartureTimeRating;
    #endregion

    #region Airline Rating
    readonly int MAX_AIRLINE_RATING_ENTRIES = 16;

    /// <summary>
    /// We store all airline ratings history in this data.
    /// </summary>
    RatingData savedAirlineRatings,
        airlineInfraQualityRating,
        airlineInfraCostRating,
        airlineServicesOfferedRating,
        airlineGoodsCostRating,
        airlineArrivalTimeRating,
        airlineDepartureTimeRating,
        airlineBaggageLoadedRating,
        airlineBaggageUnloadedRating;
    #endregion

    #region Passenger Rating
    readonly int MAX_PASSENGER_RATING_ENTRIES = 512;

    /// <summary>
    /// We store all passenger ratings history in this data.
    /// </summary>
    RatingData savedPassengerRatings,
        passengerQualityRating,
        passengerCleanlinessRating,
        passengerCostRating,
        passengerAmenitiesAvailableRating,
        passengerStaffTreatmentRating,
        passengerTimeSpentRating,
        passengerDelaysRating,
        passengerDistanceWalkedRating;
    #endregion

    #region Security Rating
    readonly int MAX_SECURITY_RATING_ENTRIES = 32;

    /// <summary>
    /// We store all security ratings history in this data.
    /// </summary>
    RatingData savedSecurityRatings,
        operationalSafetyRating,
        securityStaffSkillRating,
        cargoScannedSecurityTierIRating,
        cargoScannedSecurityTierIIRating,
        cargoScannedSecurityTierIIIRating,
        cargoCorrectlyDestroyedRating;
    #endregion

    /// <summary>
    /// This is the initialization function for the airport rating system.
    /// </summary>
    public void InitializeAirportRating() {
        // Must run before InitializeFirstArrayValues, which walks allRatingsData, and that list is
        // only filled here.
        InitializeRatingData();
        InitializeEvaluationCurves();

        // Only a new game seeds the history. A loaded game arrives through SetAirportRatingData,
        // which reseeds with its own counts.
        if (airportRatingData == null) {
            airportRatingData = new AirportRatingData();
            // Seeds 1 entry in every minor rating and 144 in every major history, all with the
            // stored current values. This lets the first averages start from those values instead
            // of an empty buffer.
            InitializeFirstArrayValues(1, 144);
        }

        Singleton<TimeController>.Instance.Subscribe((IObserverMinutesTime)this);
        Singleton<TimeController>.Instance.Subscribe((IObserverDaysTime)this);
        Singleton<TimeController>.Instance.Subscribe((IObserverYearsTime)this);
        Singleton<ProgressionManager>.Instance.Subscribe(this);

        //Whether or not the airpot ratings are active is an airport setting, since unless the player has
        //a license, we avoid these ratings unless the game considers it GA Airport.
        updateGARatings = Singleton<AirportController>.Instance.AirportData.alwaysAcceptGA;
        // Non-GA ratings stay off until the commercial license project is complete.
        // NotifyProjectCompleted switches them on later.
        updateNonGARatings = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense);
    }

    void InitializeRatingData() {
        //Major
        savedAirportRatings = new RatingData(Enums.RatingType.AverageAirportRating, MAX_MAJOR_RATING_ENTRIES);
        savedGARatings = new RatingData(Enums.RatingType.CurrentGARating, MAX_MAJOR_RATING_ENTRIES);
        savedAirlineRatings = new RatingData(Enums.RatingType.CurrentAirlineRating, MAX_MAJOR_RATING_ENTRIES);
        savedPassengerRatings = new RatingData(Enums.RatingType.CurrentPassengerRating, MAX_MAJOR_RATING_ENTRIES);
        savedSecurityRatings = new RatingData(Enums.RatingType.CurrentSecurityRating, MAX_MAJOR_RATING_ENTRIES);

        //General Aviation
        GAInfraQualityRating = new RatingData(Enums.RatingType.GAInfraQualityRating, MAX_GA_RATING_ENTRIES, true);
        GAInfraCostRating = new RatingData(Enums.RatingType.GAInfraCostRating, MAX_GA_RATING_ENTRIES, true, true);
        GAServicesOfferedRating = new RatingData(Enums.RatingType.GAServicesOfferedRating, MAX_GA_RATING_ENTRIES, true);
        GAGoodsCostRating = new RatingData(Enums.RatingType.GAGoodsCostRating, MAX_GA_RATING_ENTRIES, true, true);
        GAArrivalTimeRating = new RatingData(Enums.RatingType.GAArrivalTimeRating, MAX_GA_RATING_ENTRIES, true, true);
        GADepartureTimeRating = new RatingData(Enums.RatingType.GADepartureTimeRating, MAX_GA_RATING_ENTRIES, true, true);

        //Airline
        airlineInfraQualityRating = new RatingData(Enums.RatingType.AirlineInfraQualityRating, MAX_AIRLINE_RATING_ENTRIES, true);
        airlineInfraCostRating = new RatingData(Enums.RatingType.AirlineInfraCostRating, MAX_AIRLINE_RATING_ENTRIES, true, true);
        airlineServicesOfferedRating = new RatingData(Enums.RatingType.AirlineServicesOfferedRating, MAX_AIRLINE_RATING_ENTRIES, true);
        airlineGoodsCostRating = new RatingData(Enums.RatingType.AirlineGoodsCostRating, MAX_AIRLINE_RATING_ENTRIES, true, true);
        airlineArrivalTimeRating = new RatingData(Enums.RatingType.AirlineArrivalTimeRating, MAX_AIRLINE_RATING_ENTRIES, true, true);
        airlineDepartureTimeRating = new RatingData(Enums.RatingType.AirlineDepartureTimeRating, MAX_AIRLINE_RATING_ENTRIES, true, true);
        airlineBaggageLoadedRating = new RatingData(Enums.RatingType.AirlineBaggageLoadedRating, MAX_AIRLINE_RATING_ENTRIES, true);
        airlineBaggageUnloadedRating = new RatingData(Enums.RatingType.AirlineBaggageUnloadedRating, MAX_AIRLINE_RATING_ENTRIES, true);

        //Passenger
        passengerQualityRating = new RatingData(Enums.RatingType.PassengerQualityRating, MAX_PASSENGER_RATING_ENTRIES, true);
        passengerCleanlinessRating = new RatingData(Enums.RatingType.PassengerCleanlinessRating, MAX_PASSENGER_RATING_ENTRIES, true);
        passengerCostRating = new RatingData(Enums.RatingType.PassengerCostRating, MAX_PASSENGER_RATING_ENTRIES, true, true);
        passengerAmenitiesAvailableRating = new RatingData(Enums.RatingType.PassengerAmenitiesAvailableRating, MAX_PASSENGER_RATING_ENTRIES, true);
        passengerStaffTreatmentRating = new RatingData(Enums.RatingType.PassengerStaffTreatmentRating, MAX_PASSENGER_RATING_ENTRIES, true);
        passengerTimeSpentRating = new RatingData(Enums.RatingType.PassengerTimeSpentRating, MAX_PASSENGER_RATING_ENTRIES, true, true);
        passengerDelaysRating = new RatingData(Enums.RatingType.PassengerDelaysRating, MAX_PASSENGER_RATING_ENTRIES, true, true);
        passengerDistanceWalkedRating = new RatingData(Enums.RatingType.PassengerDistanceWalkedRating, MAX_PASSENGER_RATING_ENTRIES, true, true);

        //Security
        operationalSafetyRating = new RatingData(Enums.RatingType.OperationalSafetyRating, MAX_SECURITY_RATING_ENTRIES, true, false);
        securityStaffSkillRating = new RatingData(Enums.RatingType.SecurityStaffSkillRating, MAX_SECURITY_RATING_ENTRIES, true);
        cargoScannedSecurityTierIRating = new RatingData(Enums.RatingType.CargoScannedSecurityTierIRating, MAX_SECURITY_RATING_ENTRIES, true);
        cargoScannedSecurityTierIIRating = new RatingData(Enums.RatingType.CargoScannedSecurityTierIIRating, MAX_SECURITY_RATING_ENTRIES, true);
        cargoScannedSecurityTierIIIRating = new RatingData(Enums.RatingType.CargoScannedSecurityTierIIIRating, MAX_SECURITY_RATING_ENTRIES, true);
        cargoCorrectlyDestroyedRating = new RatingData(Enums.RatingType.CargoCorrectlyDestroyedRating, MAX_SECURITY_RATING_ENTRIES, true);

        AddAllRatingsToSystem();
    }

    void AddAllRatingsToSystem() {
        allRatingsData.Clear();

        //GA
        allRatingsData.Add(GAInfraQualityRating);
        allRatingsData.Add(GAInfraCostRating);
        allRatingsData.Add(GAServicesOfferedRating);
        allRatingsData.Add(GAGoodsCostRating);
        allRatingsData.Add(GAArrivalTimeRating);
        allRatingsData.Add(GADepartureTimeRating);

        //Airline
        allRatingsData.Add(airlineInfraQualityRating);
        allRatingsData.Add(airlineInfraCostRating);
        allRatingsData.Add(airlineServicesOfferedRating);
        allRatingsData.Add(airlineGoodsCostRating);
        allRatingsData.Add(airlineArrivalTimeRating);
        allRatingsData.Add(airlineDepartureTimeRating);
        allRatingsData.Add(airlineBaggageLoadedRating);
        allRatingsData.Add(airlineBaggageUnloadedRating);

        //Passenger
        allRatingsData.Add(passengerQualityRating);
        allRatingsData.Add(passengerCleanlinessRating);
        allRatingsData.Add(passengerCostRating);
        allRatingsData.Add(passengerAmenitiesAvailableRating);
        allRatingsData.Add(passengerStaffTreatmentRating);
        allRatingsData.Add(passengerTimeSpentRating);
        allRatingsData.Add(passengerDelaysRating);
        allRatingsData.Add(passengerDistanceWalkedRating);

        //Security
        allRatingsData.Add(operationalSafetyRating);
        allRatingsData.Add(securityStaffSkillRating);
        allRatingsData.Add(cargoScannedSecurityTierIRating);
        allRatingsData.Add(cargoScannedSecurityTierIIRating);
        allRatingsData.Add(cargoScannedSecurityTierIIIRating);
        allRatingsData.Add(cargoCorrectlyDestroyedRating);
    }

    private void InitializeEvaluationCurves() {
        // Cost curves use the economy's per-fee maximum as their scale, so EconomyController data
        // must be ready before this runs.
        InitializeEvaluationCurve(ref smallRunwayUsageCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.SmallAircraftRunwayFeeMax);
        InitializeEvaluationCurve(ref mediumRunwayUsageCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.MediumAircraftRunwayFeeMax);
        InitializeEvaluationCurve(ref largeRunwayUsageCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.LargeAircraftRunwayFeeMax);
        InitializeEvaluationCurve(ref smallStandParkingCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.SmallStandParkingFeeMax);
        InitializeEvaluationCurve(ref mediumStandParkingCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.MediumStandParkingFeeMax);
        InitializeEvaluationCurve(ref largeStandParkingCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.LargeStandParkingFeeMax);
        InitializeEvaluationCurve(ref hangarAircraftRepairFeeCurve, Singleton<EconomyController>.Instance.economyData.HangarAircraftRepairFeeMax);
        InitializeEvaluationCurve(ref passengerHandlingCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.PassengerHandlingFeeMax);
        InitializeEvaluationCurve(ref baggageHandlingCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.BaggageHandlingFeeMax);
        InitializeEvaluationCurve(ref avgas100LLLitreCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.Avgas100LLFuelCostMax);
        InitializeEvaluationCurve(ref jetA1LitreCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.JetA1FuelCostMax);
        InitializeEvaluationCurve(ref cateringMealCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.CateringMealCostMax);
        InitializeEvaluationCurve(ref aircraftCabinCleaningCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.AircraftCabinCleaningCostMax);
        InitializeEvaluationCurve(ref deicingFluidLitreCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.DeicingFluidCostMax);
        InitializeEvaluationCurve(ref bathroomEntranceCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.BathroomEntranceFeeMax);
        InitializeEvaluationCurve(ref vendingMachineCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.VendingMachineItemMarkupMax);
        InitializeEvaluationCurve(ref shortTermParkingCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.ShortTermParkingFeeMax);
        InitializeEvaluationCurve(ref longTermParkingCostEvaluationCurve, Singleton<EconomyController>.Instance.economyData.LongTermParkingFeeMax);
        InitializeEvaluationCurve(ref GATimeDelayEvaluationCurve, 360f, true, 1f);
        InitializeEvaluationCurve(ref airlineTimeDelayEvaluationCurve, 180f, true, 1f);
        InitializeEvaluationCurve(ref passengerAircraftTimeDelayEvaluationCurve, 360f, true, 1f);
        InitializeEvaluationCurve(ref passengerBaggageTimeDelayEvaluationCurve, 480f, true, 1f);
        // Inverted with high 0.5, so the keys sit at 90 minutes (rating 1) and 180 minutes (rating
        // 0). Queue times between them ease from 1 down to 0.
        InitializeEvaluationCurve(ref passengerTimeSpentEvaluationCurve, 180f, true, 0.5f);
        // Not inverted, with high 0.5 and low 1, so the keys sit at 5000 (rating 0) and 2500
        // (rating 1).
        InitializeEvaluationCurve(ref passengerDistanceWalkedEvaluationCurve, 5000f, false, 0.5f);
    }

    /// <summary>
    /// Builds a two-key ease curve that turns a raw cost, time or distance into a 0..1 rating.
    /// Without invert, the key at max * lowRatingthreshold scores 0 and the key at max *
    /// highRatingthreshold scores 1. With invert, the two scores swap places. With the default
    /// thresholds, a cost curve with max 1000 has keys at 1000 (0) and 400 (1).
    /// </summary>
    void InitializeEvaluationCurve(ref AnimationCurve evaluationCurve, float maxEvaluationCurveValue, bool invert = false, float highRatingthreshold = 0.4f, float lowRatingthreshold = 1f) {
        if (!invert) {
            evaluationCurve = AnimationCurve.EaseInOut(maxEvaluationCurveValue * lowRatingthreshold, 0f, maxEvaluationCurveValue * highRatingthreshold, 1f);
        }
        else {
            evaluationCurve = AnimationCurve.EaseInOut(maxEvaluationCurveValue * highRatingthreshold, 1f, maxEvaluationCurveValue * lowRatingthreshold, 0f);
        }
    }

    /// <summary>
    /// Fills the first N slots of each buffer with the rating already held in airportRatingData, so
    /// averages begin from that value.
    /// </summary>
    void InitializeFirstArrayValues(int nbrOfIndexToSetWithFirstValueMinor, int nbrOfIndexToSetWithFirstValueMajor) {
        //Setting up to the required amount of entries for all the minor ratings.
        for (int i = 0; i < allRatingsData.Count; i++) {
            for (int j = 0; j < nbrOfIndexToSetWithFirstValueMinor; j++) {
                allRatingsData[i].SetInitialRatingValue(j, airportRatingData.GetRating(allRatingsData[i].RatingType));
            }
        }

        //Setting up to the required amount of entries for all the major ratings.
        for (int i = 0; i < nbrOfIndexToSetWithFirstValueMajor; i++) {
            savedGARatings.SetInitialRatingValue(i, airportRatingData.currentGARating);
            savedAirlineRatings.SetInitialRatingValue(i, airportRatingData.currentAirlineRating);
            savedPassengerRatings.SetInitialRatingValue(i, airportRatingData.currentPassengerRating);
            savedSecurityRatings.SetInitialRatingValue(i, airportRatingData.currentSecurityRating);
            savedAirportRatings.SetInitialRatingValue(i, airportRatingData.currentAirportRating);
        }
    }

    #region Update Methods
    /// <summary>
    /// Timer counters.
    /// Because we don't need any other pings in update, this helps maintain very low performance intensity.
    /// </summary>
    int calculateRatingsCount = 0,
        invokeRegressionRatingsCount = 0,
        collectMinorRatingsCount = 0,
        updateLowRatingNotificationsCount = 0;

    /// <summary>
    /// Notifies an alteratino of time from TimeController.
    /// The rating system uses this to perform minor regresses, set ratings and ping starting airportRatings.
    /// </summary>
    public void NotifyMinuteHasPassed() {
        // Ticks that arrive before a load finishes are ignored. This keeps counters and ratings
        // from running against data that is not loaded yet.
        if (!SaveLoadGameDataController.loadComplete) {
            return;
        }

        minuteCounter++;
        calculateRatingsCount++;
        invokeRegressionRatingsCount++;
        collectMinorRatingsCount++;
        updateLowRatingNotificationsCount++;

        // Must run before the low-rating check so that check sees this minute's values.
        UpdateAllRatings(false);
        TryNotifyLowMajorRatings();

        UpdateAirportOfTheYearAwardProgression();
        UpdateRatingAchievements();
    }

    public void NotifyDayHasPassed() {
        TryInvokeNegativeRatingEffect();
    }

    /// <summary>
    /// Throughput flags are recomputed every year and cleared again once the award has been
    /// generated. Each award therefore depends only on the year just ended.
    /// </summary>
    public void NotifyYearHasPassed() {
        //Maintan up to date records as to how much stuff happened at the airport.
        var passLastYear = ReportPassengersLastYear();
        var flightsLastYear = ReportAircraftHandledLastYear();

        //Update and evaluate if the airport recently qualifies for awards.
        //The and the statement is a bit iffy since every time that the year passes, we have to evaluate if these are available.
        airportRatingData.hasAchievedPassengerThroughput = passLastYear >= 10000;
        airportRatingData.hasAchievedAircraftThroughput = flightsLastYear >= 150;
        GenerateAirportOfTheYearAwardResults();
    }
    #endregion

    #region Airport Year Log
    int ReportPassengersLastYear() {
        // The yearly count is the lifetime total minus the total stored at the end of last year,
        // and the stored value is then raised to the current total for next year.
        var nbrPassengersLastYear = (int)Singleton<StatisticsRepository>.Instance.statisticData.nbrOfTotalPassengersHandled - Singleton<AirportController>.Instance.AirportData.nbrPassengersHandledLastYear;
        Singleton<AirportController>.Instance.AirportData.nbrPassengersHandledLastYear += nbrPassengersLastYear;

        return nbrPassengersLastYear;
    }

    int ReportAircraftHandledLastYear() {
        // Commercial and GA flights are added together before subtracting the stored value.
        var nbrAircraftHandledLastYear = (int)(Singleton<StatisticsRepository>.Instance.statisticData.nbrOfTotalCommercialFlightsHandled + Singleton<StatisticsRepository>.Instance.statisticData.nbrOfTotalGAFlightsHandled) - Singleton<AirportController>.Instance.AirportData.nbrAircraftHandledLastYear;
        Singleton<AirportController>.Instance.AirportData.nbrAircraftHandledLastYear += nbrAircraftHandledLastYear;

        return nbrAircraftHandledLastYear;
    }
    #endregion

    #region Major Rating Management
    private void UpdateAllRatings(bool forceUpdate = false) {
        //We only need to recalculate the current ratings every 10 minutes.
        if (calculateRatingsCount == 10 | forceUpdate) {
            calculateRatingsCount = 0;
            // Minor ratings are recalculated before major ones because the major calculations read
            // the minor values.
            CalculateAllMinorCurrentRatings();
            CalculateAllMajorCurrentRatings();
        }

        //We only need to invoke all regressions once per hour.
        if (invokeRegressionRatingsCount == 60) {
            invokeRegressionRatingsCount = 0;
            TryReportRegressionRatings();
        }

        //We only collect all the minor data between 15 and 30 mins for design purposes.
        if (collectMinorRatingsCount >= Utils.RandomRangeI(15f, 30f) | forceUpdate) {
            collectMinorRatingsCount = 0;
            CollectAllMinorRatings();
        }
    }
    #endregion

    #region Parameter Management
    public void SetUpdateGARatingsStatus(bool status) {
        updateGARatings = status;

        // Forces a recalculation so the UI below shows values under the new setting right away.
        UpdateAllRatings(true);
        Singleton<InteractionPanelUI>.Instance.UpdateRatingsDisplay();
        Singleton<InteractionPanelUI>.Instance.EnableDisableGARatingContainers(status);
    }

    public void SetUpdateNonGARatingStatus(bool status) {
        updateNonGARatings = status;

        UpdateAllRatings(true);
        Singleton<InteractionPanelUI>.Instance.UpdateRatingsDisplay();
        Singleton<InteractionPanelUI>.Instance.EnableDisableNonGARatingContainers(status);
    }


    public void NotifyProjectCompleted(Enums.SpecificProjectType project, bool status, bool hideNotifications) {
        if (project == Enums.SpecificProjectType.CommercialLicense) {
            SetUpdateNonGARatingStatus(true);
        }
    }
    #endregion

    #region Achievement Management
    int minuteCounter = 0;
    readonly int ACHIEVEMENT_INTERVAL = 17;
    void UpdateRatingAchievements() {
        // Achievement checks run about every 17 minutes instead of every minute.
        if (minuteCounter >= ACHIEVEMENT_INTERVAL) {
            //Flight level 10
            if (AverageAirportRating > 0.95f && updateNonGARatings) {
                SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.CruisingAltitude);
            }

            float totalAirportBuildingWorth = Singleton<BuildingController>.Instance.GetTotalAirportWorth();
            // Net worth is the building worth scaled by (1 + rating). For example, 6,000,000 worth
            // at a 0.8 rating gives 10,800,000, which unlocks NouveauRiche.
            float currentNetWorth = totalAirportBuildingWorth + totalAirportBuildingWorth * AverageAirportRating;

            //Nouveau Riche
            if (currentNetWorth >= 10000000) {
                SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.NouveauRiche);
            }
            //Actually president of the company
            if (currentNetWorth >= 100000000) {
                SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.ActuallyPresidentOfTheCompany);
            }

            minuteCounter = 0; //Reset the achievement culling counter timer.
        }
    }
    #endregion

    #region Feedback Reporting
    /// <summary>
    /// Used to report the player's cost feedback.
    /// </summary>
    /// <param name="rating">Which airport rating are we applying this to?</param>
    /// <param name="evaluationType">Which cost type feedback are we using?</param>
    /// <param name="size">This parameter is optional, only use this for feedback that has multiple possible costs.</param>
    public void ReportCostRating(Enums.RatingType rating, Enums.RatingEvaluationType evaluationType, Enums.ThreeStepScale size = Enums.ThreeStepScale.Small) {
        // GetRatingData returns null for a type it does not map, so an unmapped type fails on the
        // next line.
        RatingData ratingData = GetRatingData(rating);
        ratingData.ReportRatingEntry(
            GetRatingValueByEvaluation(
                GetRatingEvaluationTypeCost(evaluationType, size),
                evaluationType,
                size
                )
            );
    }

    /// <summary>
    /// Used to report a entity's quality, now can be a padboarding/jetBridge (passengers).
    /// </summary>
    /// <param name="rating">Which airport rating are we applying this to?</param>
    /// <param name="quality">What is the quality of the item we are reporting.</param>
    /// <param name="isBroken">Is the item broken?</param>
    public void ReportQualityRating(Enums.RatingType rating, Enums.QualityType quality, bool isBroken) {
        RatingData ratingData = GetRatingData(rating);

        // A broken item always scores 0, whatever its quality. Otherwise Medium gives 0.75, Low
        // gives 0.5, and anything else gives 1.
        var ratingValue = !isBroken ? quality switch
        {
            Enums.QualityType.Medium => 0.75f,
            Enums.QualityType.Low => 0.5f,
            _ => 1f,
        } : 0f;

        ratingData.ReportRatingEntry(ratingValue);
    }

    /// <summary>
    /// Used to report time (time spent to serve something, queueing, delays for passengers, planes, etc.)
    /// </summary>
    /// <param name="rating">Which airport rating are we applying this to?</param>
    /// <param name="evaluationType">Which time feedback evaluation type are we using?</param>
    /// <param name="preferredMoment">Usually the moment of the given order/request.</param>
    public void ReportTimeRating(Enums.RatingType rating, Enums.RatingEvaluationType evaluationType, DateTime preferredMoment) {
        RatingData ratingData = GetRatingData(rating);
        ratingData.ReportRatingEntry(
            GetRatingValueByEvaluation(
                Utils.ClampMin((float)Singleton<TimeController>.Instance.GetCurrentContinuousTime().Subtract(preferredMoment).TotalMinutes, 0),
                evaluationType
                )
            );
    }

    /// <summary>
    /// Method to use for reporting raw-value ratings (not real evaluations from costs or time values, just a raw rating).
    /// </summary>
    /// <param name="rating">Which airport rating are we applying this to?</param>
    /// <param name="value">Actual value (0 to 1).</param>
    public void ReportGenericRating(Enums.RatingType rating, float value) {
        RatingData ratingData = GetRatingData(rating);
        ratingData.ReportRatingEntry(value);
    }

    /// <summary>
    /// Method to use for reporting a rating evaluation with the possibility to use an extra custom evaluation, a case where the evaluation isn't determined with enums nor by cost.
    /// </summary>
    /// <param name="rating">Which airport rating are we applying this to?</param>
    /// <param name="evaluationType">Which enum feedback/cost are we using?</param>
    /// <param name="value">Value that will be evaluated based on the evaluation given.</param>
    public void ReportGenericRating(Enums.RatingType rating, Enums.RatingEvaluationType evaluationType, float value) {
        RatingData ratingData = GetRatingData(rating);
        ratingData.ReportRatingEntry(GetRatingValueByEvaluation(value, evaluationType));
    }

    /// <summary>
    /// Returns the current cost ascociated with the enums parameters sent.
    /// </summary>
    /// <param name="ratingEvaluationType">Which cost type feedback are we using?</param>
    /// <param name="ratingObjectSize">What is the size of the entity this rating is for?</param>
    /// <returns>A float for the value cost that we are evaluating.</returns>
    float GetRatingEvaluationTypeCost(Enums.RatingEvaluationType ratingEvaluationType, Enums.ThreeStepScale ratingObjectSize) {
        switch (ratingEvaluationType) {
            case Enums.RatingEvaluationType.RunwayUsage:
                // Unmapped sizes give a cost of 0.
                return ratingObjectSize switch
                {
                    Enums.ThreeStepScale.Small => Singleton<EconomyController>.Instance.economyData.smallAircraftRunwayFee,
                    Enums.ThreeStepScale.Medium => Singleton<EconomyController>.Instance.economyData.mediumAircraftRunwayFee,
                    Enums.ThreeStepScale.Large => Singleton<EconomyController>.Instance.economyData.largeAircraftRunwayFee,
                    _ => 0f,
                };
            case Enums.RatingEvaluationType.StandParking:
                return ratingObjectSize switch
                {
                    Enums.ThreeStepScale.Small => Singleton<EconomyController>.Instance.economyData.smallStandParkingFee,
                    Enums.ThreeStepScale.Medium => Singleton<EconomyController>.Instance.economyData.mediumStandParkingFee,
                    Enums.ThreeStepScale.Large => Singleton<EconomyController>.Instance.economyData.largeStandParkingFee,
                    _ => 0f,
                };
            case Enums.RatingEvaluationType.HangarAircraftRepair:
                return Singleton<EconomyController>.Instance.economyData.hangarAircraftRepairFee;
            case Enums.RatingEvaluationType.PassengerHandling:
                return Singleton<EconomyController>.Instance.economyData.passengerHandlingFee;
            case Enums.RatingEvaluationType.BaggageHandling:
                return Singleton<EconomyController>.Instance.economyData.baggageHandlingFee;
            case Enums.RatingEvaluationType.Avgas100LL:
                return Singleton<EconomyController>.Instance.economyData.avgas100LLFuelCost;
            case Enums.RatingEvaluationType.JetA1:
                return Singleton<EconomyController>.Instance.economyData.jetA1FuelCost;
            case Enums.RatingEvaluationType.CateringMeal:
                return Singleton<EconomyController>.Instance.economyData.cateringMealCost;
            case Enums.RatingEvaluationType.AircraftCabinCleaning:
                return Singleton<EconomyController>.Instance.economyData.aircraftCabinCleaningCost;
            case Enums.RatingEvaluationType.DeicingFluid:
                return Singleton<EconomyController>.Instance.economyData.deicingFluidCost;
            case Enums.RatingEvaluationType.BathroomEntrance:
                return Singleton<EconomyController>.Instance.economyData.bathroomEntranceFee;
            case Enums.RatingEvaluationType.ShortTermParking:
                return Singleton<EconomyController>.Instance.economyData.shortTermParkingFee;
            case Enums.RatingEvaluationType.LongTermParking:
                return Singleton<EconomyController>.Instance.economyData.longTermParkingFee;
            // Types with no fee here give 0. This includes SnackPrice, which has a curve in
            // GetRatingValueByEvaluation.
            default:
                return 0f;
        }
    }

    /// <summary>
    /// Evaluates the given value and returns a final ratingValue based on the current evaluation given.
    /// </summary>
    /// <param name="valueToEvaluate">The valuie to evaluate.</param>
    /// <param name="ratingEvaluationType">The evaluation of value's measurement.</param>
    /// <param name="ratingObjectSize">(Only for scalar specific evaluations) the size of the object this rating is for</param>
    /// <returns>A float value that represents the evaluated result.</returns>
    float GetRatingValueByEvaluation(float valueToEvaluate, Enums.RatingEvaluationType ratingEvaluationType, Enums.ThreeStepScale ratingObjectSize = Enums.ThreeStepScale.Small) {
        switch (ratingEvaluationType) {
            case Enums.RatingEvaluationType.RunwayUsage:
                return ratingObjectSize switch
                {
                    Enums.ThreeStepScale.Medium => mediumRunwayUsageCostEvaluationCurve.Evaluate(valueToEvaluate),
                    Enums.ThreeStepScale.Small => smallRunwayUsageCostEvaluationCurve.Evaluate(valueToEvaluate),
                    _ => largeRunwayUsageCostEvaluationCurve.Evaluate(valueToEvaluate),
                };
            case Enums.RatingEvaluationType.StandParking:
                return ratingObjectSize switch
                {
                    Enums.ThreeStepScale.Medium => mediumStandParkingCostEvaluationCurve.Evaluate(valueToEvaluate),
                    Enums.ThreeStepScale.Small => smallStandParkingCostEvaluationCurve.Evaluate(valueToEvaluate),
                    _ => largeStandParkingCostEvaluationCurve.Evaluate(valueToEvaluate),
                };
            case Enums.RatingEvaluationType.HangarAircraftRepair:
                return hangarAircraftRepairFeeCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.PassengerHandling:
                return passengerHandlingCostEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.BaggageHandling:
                return baggageHandlingCostEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.Avgas100LL:
                return avgas100LLLitreCostEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.JetA1:
                return jetA1LitreCostEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.CateringMeal:
                return cateringMealCostEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.AircraftCabinCleaning:
                return aircraftCabinCleaningCostEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.DeicingFluid:
                return deicingFluidLitreCostEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.BathroomEntrance:
                return bathroomEntranceCostEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.SnackPrice:
                return vendingMachineCostEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.ShortTermParking:
                return shortTermParkingCostEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.LongTermParking:
                return longTermParkingCostEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.GATimeDelayed:
                return GATimeDelayEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.AirlineTimeDelayed:
                return airlineTimeDelayEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.PassengerAircraftDelayed:
                return passengerAircraftTimeDelayEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.PassengerBaggageDelayed:
                return passengerBaggageTimeDelayEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.TimeQueued:
                return passengerTimeSpentEvaluationCurve.Evaluate(valueToEvaluate);
            case Enums.RatingEvaluationType.DistanceWalked:
                return passengerDistanceWalkedEvaluationCurve.Evaluate(valueToEvaluate);
            default:
                // Types without a curve pass the raw value through unchanged.
                return valueToEvaluate;
        }
    }
    #endregion

    /// <summary>
    /// This will enter a rating key entry if it's eligible.
    /// This makes it so minor ratings update at a flat pace without any play interaction like zeroing values.
    /// </summary>
    void TryReportRegressionRatings() {
        // Drift is added as ordinary entries, so it blends into each rating's history rather than
        // overwriting the value.
        for (int i = 0; i < allRatingsData.Count; i++) {
            if (allRatingsData[i].isMinor) {
                var rating = GetRating(allRatingsData[i].RatingType);
                var regresses = allRatingsData[i].ratingRegresses;

                // Once an hour, each minor rating drifts one step. A regressing rating above 0.5
                // is reported at 95% (0.8 becomes 0.76). A non-regressing rating below 1 is
                // reported at 105% (0.8 becomes 0.84).
                if (regresses && rating > 0.5f || !regresses && rating < 1f) {
                    ReportGenericRating(allRatingsData[i].RatingType, rating * (regresses ? 0.95f : 1.05f));
                }
            }
        }
    }

    /// <summary>
    /// Collects all security minor ratings that have not been collected for a while.
    /// This is because these ratings do not recollect stats constantly by design.
    /// (IE: Operational Safety Rating, Security Staff Skill Rating)
    /// </summary>
    void CollectAllMinorRatings() {
        CollectTotalSecurityOfficerSkillRating();
        CollectOperationalSafetyRating();
    }

    private void CollectTotalSecurityOfficerSkillRating() {
        var skill = Singleton<AirportController>.Instance.GetTotalSecurityOfficerSkillRating();
        // Item1 is used as the divisor, so nothing is reported when it is zero. Item2 / Item1 is
        // then reported as the rating.
        if (skill.Item1 > 0) {
            ReportGenericRating(Enums.RatingType.SecurityStaffSkillRating, skill.Item2 / skill.Item1);
        }
    }

    void CollectOperationalSafetyRating() {
        // This rating is only sampled while outside lights should be on. It scores 1 when
        // structure lights should also be on, and 0.5 otherwise.
        if (Singleton<LightController>.Instance.OutsideLightsShouldBeTurnedOn) {
            ReportGenericRating(Enums.RatingType.OperationalSafetyRating, Singleton<LightController>.Instance.AirportStructureLightsShouldBeTurnedOn() ? 1f : 0.5f);
        }
    }

    #region Rating Calculation
    void CalculateAllMajorCurrentRatings() {
        // GA and non-GA averages update independently. A disabled group keeps its last stored
        // value.
        if (updateGARatings) {
            CalculateMajorCurrentRating(airportRatingData.CalculateCurrentGARating, ref airportRatingData.currentGARating, savedGARatings, Enums.RatingType.AverageGARating);
        }

        if (updateNonGARatings) {
            CalculateMajorCurrentRating(airportRatingData.CalculateCurrentAirlineRating, ref airportRatingData.currentAirlineRating, savedAirlineRatings, Enums.RatingType.AverageAirlineRating);
            CalculateMajorCurrentRating(airportRatingData.CalculateCurrentPassengerRating, ref airportRatingData.currentPassengerRating, savedPassengerRatings, Enums.RatingType.AveragePassengerRating);
            CalculateMajorCurrentRating(airportRatingData.CalculateCurrentSecurityRating, ref airportRatingData.currentSecurityRating, savedSecurityRatings, Enums.RatingType.AverageSecurityRating);
            // The overall airport rating is calculated last, after the airline, passenger and
            // security ratings it sits alongside have been updated.
            CalculateMajorCurrentRating(airportRatingData.CalculateCurrentAirportRating, ref airportRatingData.currentAirportRating, savedAirportRatings, Enums.RatingType.AverageAirportRating);
        }
    }

    void CalculateMajorCurrentRating(Action updateRatingAction, ref float currentRatingVavlue, RatingData savedRatingData, Enums.RatingType averageRatingType) {
        // Order matters here. First compute the new current value into the ref field, then push it
        // into the history, then store the history's updated average as the Average rating.
        updateRatingAction();
        savedRatingData.ReportRatingEntry(currentRatingVavlue);
        airportRatingData.SetRating(averageRatingType, savedRatingData.UpdateCurrentRating());
    }

    void CalculateAllMinorCurrentRatings() {
        // Minor ratings are frozen while both groups are disabled.
        if (updateGARatings || updateNonGARatings) {
            for (int i = 0; i < allRatingsData.Count; i++) {
                airportRatingData.SetRating(allRatingsData[i].RatingType, allRatingsData[i].UpdateCurrentRating());
            }
        }
    }
    #endregion

    #region Publics
    /// <summary>
    /// Reads the stored value from airportRatingData, not from the RatingData buffers.
    /// </summary>
    public float GetRating(Enums.RatingType ratingType) => airportRatingData.GetRating(ratingType);

    /// <summary>
    /// Returns all value entries for a given rating. Excluding currents. Used for graphs and other places we might need the historic data.
    /// </summary>
    /// <param name="ratingType">The rating type to extract.</param>
    /// <returns>A float[] of all values ascociated with the given rating.</returns>
    public float[] GetRatings(Enums.RatingType ratingType) => airportRatingData.GetRatings(ratingType);

    /// <summary>
    /// Returns the ascociated rating data class per given type.
    /// </summary>
    /// <param name="ratingType">The rating type to extract.</param>
    /// <returns>The RatingData object of the given rating we are fetching.</returns>
    public RatingData GetRatingData(Enums.RatingType ratingType) {
        // Only Current* types map for major ratings. Average* types have no RatingData and fall
        // through to the logged error and null.
        switch (ratingType) {
            //Major Rating Data
            case Enums.RatingType.CurrentAirportRating: return savedAirportRatings;
            //GA Rating Data
            case Enums.RatingType.CurrentGARating: return savedGARatings;
            case Enums.RatingType.GAInfraQualityRating: return GAInfraQualityRating;
            case Enums.RatingType.GAInfraCostRating: return GAInfraCostRating;
            case Enums.RatingType.GAServicesOfferedRating: return GAServicesOfferedRating;
            case Enums.RatingType.GAGoodsCostRating: return GAGoodsCostRating;
            case Enums.RatingType.GAArrivalTimeRating: return GAArrivalTimeRating;
            case Enums.RatingType.GADepartureTimeRating: return GADepartureTimeRating;

            //Airline Rating Data
            case Enums.RatingType.CurrentAirlineRating: return savedAirlineRatings;
            case Enums.RatingType.AirlineInfraQualityRating: return airlineInfraQualityRating;
            case Enums.RatingType.AirlineInfraCostRating: return airlineInfraCostRating;
            case Enums.RatingType.AirlineServicesOfferedRating: return airlineServicesOfferedRating;
            case Enums.RatingType.AirlineGoodsCostRating: return airlineGoodsCostRating;
            case Enums.RatingType.AirlineArrivalTimeRating: return airlineArrivalTimeRating;
            case Enums.RatingType.AirlineDepartureTimeRating: return airlineDepartureTimeRating;
            case Enums.RatingType.AirlineBaggageLoadedRating: return airlineBaggageLoadedRating;
            case Enums.RatingType.AirlineBaggageUnloadedRating: return airlineBaggageUnloadedRating;

            //Passenger Rating Data
            case Enums.RatingType.CurrentPassengerRating: return savedPassengerRatings;
            case Enums.RatingType.PassengerQualityRating: return passengerQualityRating;
            case Enums.RatingType.PassengerCleanlinessRating: return passengerCleanlinessRating;
            case Enums.RatingType.PassengerCostRating: return passengerCostRating;
            case Enums.RatingType.PassengerAmenitiesAvailableRating: return passengerAmenitiesAvailableRating;
            case Enums.RatingType.PassengerStaffTreatmentRating: return passengerStaffTreatmentRating;
            case Enums.RatingType.PassengerTimeSpentRating: return passengerTimeSpentRating;
            case Enums.RatingType.PassengerDelaysRating: return passengerDelaysRating;
            case Enums.RatingType.PassengerDistanceWalkedRating: return passengerDistanceWalkedRating;

            //Security Rating Data
            case Enums.RatingType.CurrentSecurityRating: return savedSecurityRatings;
            case Enums.RatingType.OperationalSafetyRating: return operationalSafetyRating;
            case Enums.RatingType.SecurityStaffSkillRating: return securityStaffSkillRating;
            case Enums.RatingType.CargoScannedSecurityTierIRating: return cargoScannedSecurityTierIRating;
            case Enums.RatingType.CargoScannedSecurityTierIIRating: return cargoScannedSecurityTierIIRating;
            case Enums.RatingType.CargoScannedSecurityTierIIIRating: return cargoScannedSecurityTierIIIRating;
            case Enums.RatingType.CargoCorrectlyDestroyedRating: return cargoCorrectlyDestroyedRating;
            default:
                Debug.LogException(new Exception("ERROR: A rating data was not correctly fetched. This is now allowed."));
                return null;
                
        }
    }

    private void TryNotifyLowMajorRatings() {
        TryNotifyLowMajorRating(Enums.RatingType.CurrentGARating, ref GARatingLow);
        TryNotifyLowMajorRating(Enums.RatingType.CurrentAirlineRating, ref airlineRatingLow);
        TryNotifyLowMajorRating(Enums.RatingType.CurrentPassengerRating, ref passengerRatingLow);
        TryNotifyLowMajorRating(Enums.RatingType.CurrentSecurityRating, ref securityRatingLow);
        TryNotifyLowMajorRating(Enums.RatingType.CurrentAirportRating, ref airportRatingLow);

        // The counter is reset only after all five checks have run, so each of them sees the value
        // 360 during the same minute.
        if (updateLowRatingNotificationsCount >= 360) {
            updateLowRatingNotificationsCount = 0;
        }
    }

    /// <summary>
    /// Depending on the operational rating performance, we may or may not present something bad happening to the airport, or to the player.
    /// </summary>
    void TryInvokeNegativeRatingEffect() {
        // Runs once per game day and uses the averaged security rating, not the current one.
        var rating = GetRating(Enums.RatingType.AverageSecurityRating);

        //On security ratings below 50%, we start warning the player to increase their security rating.
        if (rating < 0.5f) {
            //If under 30%, high chance of getting an email
            if (rating <= 0.3f && Utils.ChanceOccured(0.5f)) {
                Singleton<EmailController>.Instance.GenerateSecurityWarning();
            }
            //otherwise, just notifying the player that a security fine got implemented on their airport.
            else if (rating >= 0.25f && Utils.ChanceOccured(0.25f) || rating < 0.25f && Utils.ChanceOccured(0.1f)) { //Depending on how low the rating is, lower the overall fine.
                // Lower ratings pay more. For example, a rating of 0.2 gives 500000 * 0.8 =
                // 400000.
                var fine = 500000 * (1f - rating);
                // Below 0.15, a 25% roll also resets both commercial license projects.
                var takesLicense = rating < 0.15f && Utils.ChanceOccured(0.25f);

                Singleton<EconomyController>.Instance.PayFine(fine, false);

                if (takesLicense) {
                    Singleton<ProgressionManager>.Instance.ResetProject(Enums.SpecificProjectType.CommercialLicense);
                    Singleton<ProgressionManager>.Instance.ResetProject(Enums.SpecificProjectType.ExtendedCommercialLicense);
                }

                Singleton<EmailController>.Instance.GenerateSecurityFineReport(fine, takesLicense);
            }
        }
    }

    /// <summary>
    /// Used for boosting ratings by a certain amount of entries, ideally, when the airport is not SUPER crowded.
    /// </summary>
    /// <param name="rating">The rating we are modifying.</param>
    /// <param name="entries">The amount of entries we are going to add.</param>
    /// <param name="value">The average ratingValue that these entries will have.</param>
    public void ReportRatingBooster(Enums.RatingType rating, int entries, float value) {
        // Each entry goes through ReportGenericRating, so a large count pushes older entries out
        // of that rating's buffer.
        for (int i = 0; i < entries; i++) {
            ReportGenericRating(rating, value);
        }
    }

    /// <summary>
    /// Updates the AOTR progression given the ratings over the 95% mark.
    /// </summary>
    void UpdateAirportOfTheYearAwardProgression() {
        // Records the moment the average first reaches 0.95 and keeps it while the rating stays
        // there. Dropping below clears it back to DateTime.MinValue, which stands for "not
        // maintaining".
        if (GetRating(Enums.RatingType.AverageAirportRating) >= 0.95f) {
            if (airportRatingData.timeStartedMaintainingQualifyingRating == DateTime.MinValue) {
                airportRatingData.timeStartedMaintainingQualifyingRating = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
            }
        }
        else {
            if (airportRatingData.timeStartedMaintainingQualifyingRating != DateTime.MinValue) {
                airportRatingData.timeStartedMaintainingQualifyingRating = DateTime.MinValue;
            }
        }
    }

    /// <summary>
    /// Proceeds to generate the Airport of the Year Award Report.
    /// </summary>
    void GenerateAirportOfTheYearAwardResults() {
        var compensationValue = 2000000f;
        var playerHasQualified = airportRatingData.IsQualified;

        var sessionProfile = GameDataController.GetUpdatedPlayerSessionProfileData();

        var airports = TravelController.GetListOfRandomLargeAirports(10);

        List<Tuple<Airport, float>> listOfAirportsAOTY = new List<Tuple<Airport, float>>();

        //Adding the player's airport to the scores.
        if (playerHasQualified) {
            // The player's airport takes one of the 10 slots with its average rating, and only if
            // it qualified.
            listOfAirportsAOTY.Add(Tuple.Create(sessionProfile.playerAirport, Singleton<AirportRatingManager>.Instance.GetRating(Enums.RatingType.AverageAirportRating)));
        }

        //Generate 9 or 10 potential airports just to add to the list for fake airports.
        for (int i = playerHasQualified ? 1 : 0; i < airports.Count; i++) {
            // Competitor scores fall between a lower bound in 0.7..0.8 and an upper bound in
            // 0.94..0.95. A qualified player at 0.95 or above therefore cannot be beaten.
            listOfAirportsAOTY.Add(Tuple.Create(airports[i], Utils.RandomRangeF(Utils.RandomRangeF(0.7f, 0.8f), Utils.RandomRangeF(0.94f, 0.95f))));
        }

        //Get a final sorted list
        listOfAirportsAOTY.Sort((x, y) => y.Item2.CompareTo(x.Item2));

        //Managing AOTY Results
        bool winner = listOfAirportsAOTY[0].Item1 == sessionProfile.playerAirport;
        // Reads index 1, so the list needs at least two airports.
        bool runnerUp = listOfAirportsAOTY[1].Item1 == sessionProfile.playerAirport;

        EmailModel emailModel = new EmailModel(720);
        emailModel.from = Singleton<EmailController>.Instance.GenerateCustomEmailAddress(LocalizationManager.GetLocalizedValue("AirportRatingManager.cs.key.0"), LocalizationManager.GetLocalizedValue("AirportRatingManager.cs.key.3"), "ATYA", "com", false);
        emailModel.image = SingletonNonDestroy<DataPlaceholderUI>.Instance.airportAwardImage;
        emailModel.signature = LocalizationManager.GetLocalizedValue(LocalizationManager.GetLocalizedValue("AirportRatingManager.cs.key.4"));

        StringBuilder message = new StringBuilder();

        //If the player airport is the winner.
        if (winner) {
            Singleton<AirportController>.Instance.AirportData.winnerAOTY = true;
            Singleton<ProgressionManager>.Instance.CompleteNotProject(Enums.SpecificProjectType.AOTYWinner);
            SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.TheAirportCEO);

            emailModel.subject = LocalizationManager.GetLocalizedValueVariables("AirportRatingManager.cs.key.5", new string[] { Singleton<TimeController>.Instance.GetCurrentWorldTime().Year.ToString() }) + LocalizationManager.GetLocalizedValue("AirportRatingManager.cs.key.6");
            message.Append(LocalizationManager.GetLocalizedValueVariables("AirportRatingManager.cs.key.7", new string[] { sessionProfile.PlayerFullName, sessionProfile.playerAirport.airportName, sessionProfile.playerAirport.airportIATACode, compensationValue.ToString() }));
        }
        else if (runnerUp) {
            Singleton<AirportController>.Instance.AirportData.runnerUpAOTY = true;
            // Runner-up completes the same progression project as the winner but gets no
            // achievement and no prize.
            Singleton<ProgressionManager>.Instance.CompleteNotProject(Enums.SpecificProjectType.AOTYWinner);

            emailModel.subject = LocalizationManager.GetLocalizedValueVariables("AirportRatingManager.cs.key.5", new string[] { Singleton<TimeController>.Instance.GetCurrentWorldTime().Year.ToString() }) + LocalizationManager.GetLocalizedValue("AirportRatingManager.cs.key.8");
            message.Append(LocalizationManager.GetLocalizedValueVariables("AirportRatingManager.cs.key.9", new string[] { listOfAirportsAOTY[0].Item1.airportName, listOfAirportsAOTY[0].Item1.airportIATACode, compensationValue.ToString() }));
        }
        else {
            emailModel.subject = LocalizationManager.GetLocalizedValueVariables("AirportRatingManager.cs.key.5", new string[] { Singleton<TimeController>.Instance.GetCurrentWorldTime().Year.ToString() }) + LocalizationManager.GetLocalizedValue("AirportRatingManager.cs.key.8");
            message.Append(LocalizationManager.GetLocalizedValueVariables("AirportRatingManager.cs.key.9", new string[] { listOfAirportsAOTY[0].Item1.airportName, listOfAirportsAOTY[0].Item1.airportIATACode, compensationValue.ToString() }));
        }

        message.AppendLine();
        message.AppendLine();
        message.Append(LocalizationManager.GetLocalizedValue("AirportRatingManager.cs.key.10"));

        message.AppendLine();
        message.AppendLine();

        for (int i = 0; i < listOfAirportsAOTY.Count; i++) {
            var highlightedAirport = listOfAirportsAOTY[i].Item1 == sessionProfile.playerAirport;
            // The player's line is bolded, and each score is shown as a whole percentage, for
            // example 0.953 shows as 95.
            message.Append((highlightedAirport ? "<b>" : "") + (i + 1) + ". " + listOfAirportsAOTY[i].Item1.airportName + " (" + listOfAirportsAOTY[i].Item1.airportIATACode + LocalizationManager.GetLocalizedValue("AirportRatingManager.cs.key.11") + (listOfAirportsAOTY[i].Item2 * 100).ToString("F0") + (highlightedAirport ? "%</b>" : "%"));
            message.AppendLine();
        }

        message.AppendLine();
        message.Append(LocalizationManager.GetLocalizedValue("AirportRatingManager.cs.key.12"));

        emailModel.message1 = message.ToString();

        Singleton<EmailController>.Instance.AddEmailToSendQueue(emailModel, false);

        airportRatingData.hasAchievedPassengerThroughput = false;
        airportRatingData.hasAchievedAircraftThroughput = false;

        // The prize is collected only after the results email has been queued.
        if (winner) {
            Singleton<EconomyController>.Instance.CollectBonus(compensationValue);
        }
    }
    #endregion

    #region Data Transfer
    public AirportRatingData GetAirportRatingData()
    {
        // The qualifying time is turned into a string before handing the data out, because the
        // saved data holds the string form.
        airportRatingData.qualifyDateString = Utils.GetStringFromDateTime(airportRatingData.timeStartedMaintainingQualifyingRating);
        return airportRatingData; 
    }

    public void SetAirportRatingData(AirportRatingData airportRatingData)
    {
        // A null argument keeps the current data, and that data is reused below.
        if (airportRatingData != null) {
            this.airportRatingData = airportRatingData;
        }

        // An empty string restores DateTime.MinValue, meaning no qualifying run is in progress.
        if (string.IsNullOrEmpty(this.airportRatingData.qualifyDateString)) {
            this.airportRatingData.timeStartedMaintainingQualifyingRating = DateTime.MinValue;
        }
        else {
            this.airportRatingData.timeStartedMaintainingQualifyingRating = Utils.GetDateTimeFromString(this.airportRatingData.qualifyDateString);
        }

        InitializeRatingData();
        // A loaded game seeds 10 entries per minor rating, where a new game seeds 1.
        InitializeFirstArrayValues(10, 144);

        // Forces a recalculation so the loaded values reach the UI at once instead of after the
        // next 10-minute tick.
        UpdateAllRatings(true);
        Singleton<InteractionPanelUI>.Instance.InvokeUpdateAllRatingsUI(updateGARatings, updateNonGARatings);
    }
    #endregion

    #region Low Rating Notifications
    /// <summary>
    /// Hysteresis: the rating turns low at or below 0.2 and only clears at or above 0.25. This
    /// keeps a value near the line from toggling the notification back and forth.
    /// </summary>
    private void TryNotifyLowMajorRating(Enums.RatingType ratingType, ref bool ratingIsLow) {
        var value = GetRating(ratingType);
        var reportNotification = false; //Avoid notification reports unless necessary.

        //If it isn't low yet.
        if (!ratingIsLow) {
            if (value <= 0.2f) {
                ratingIsLow = true;
                reportNotification = true;
            }
        }
        else {
            if (value >= 0.25f) { //Only update a rating until its no longer low and visible.
                ratingIsLow = false;
                Singleton<NotificationController>.Instance.RemoveNotification(GetRatingNotificationType(ratingType));
            }
            else {
                // While a rating stays low, the notification repeats every 360 minutes.
                reportNotification = updateLowRatingNotificationsCount == 360;
            }
        }

        if (reportNotification) {
            // The airport-wide rating passes true here, unlike the other four.
            Singleton<NotificationController>.Instance.SpawnNotification(GetRatingNotificationType(ratingType), default, ratingType == Enums.RatingType.CurrentAirportRating, null, LocalizationManager.GetLocalizedValue(LocalizationManager.GetLocalizedValue("AirportRatingManager.cs.key.1")) + LocalizationManager.GetGenericKeyFromEnum(ratingType) + LocalizationManager.GetLocalizedValue(LocalizationManager.GetLocalizedValue("AirportRatingManager.cs.key.2")));
        }
    }

    private Enums.NotificationType GetRatingNotificationType(Enums.RatingType ratingType) {
        return ratingType switch
        {
            Enums.RatingType.CurrentGARating => Enums.NotificationType.LowGARating,
            Enums.RatingType.CurrentAirlineRating => Enums.NotificationType.LowAirlineRating,
            Enums.RatingType.CurrentPassengerRating => Enums.NotificationType.LowPassengerRating,
            Enums.RatingType.CurrentSecurityRating => Enums.NotificationType.LowSecurityRating,
            Enums.RatingType.CurrentAirportRating => Enums.NotificationType.LowAirportRating,
            _ => Enums.NotificationType.Unspecified,
        };
    }
    #endregion

    #region Utils
    public void ValidateRatingValue(ref float value) {
        //Replaces invalid values to avoid future problems.
        if (float.IsNaN(value)) {
            // NaN becomes 0. Every other value is clamped to 0..1.
            value = 0f;
        }
        else {
            //Make sure the ratingValue does not go beyond what is accepted by the system. Protects from boosters.
            value = Utils.Clamp(value, 0f, 1f);
        }
    }
    #endregion

    #region Debugging
    /// <summary>
    /// A quick test to print a known ratingValue from cost that should be evaluated properly.
    /// IE: Small GA aircraft pay 550 per land. Small AC pays upto 1000 per land based on their runway quality (That is set to 2 on test map).
    /// The evaluation of this value should return, ~0.5f.
    /// </summary>
    public void InvokeTestReportRating() {
        print("[AIRPORT RATING SYSTEM]: Printing test value for GA small aircraft runway usage...");
        print("Rating value: " + GetRatingValueByEvaluation(GetRatingEvaluationTypeCost(Enums.RatingEvaluationType.RunwayUsage, Enums.ThreeStepScale.Small), Enums.RatingEvaluationType.RunwayUsage, Enums.ThreeStepScale.Small));
    }
    #endregion
}
