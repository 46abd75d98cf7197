/*
 * Holds an airport's ratings in four groups (general aviation, airline, passenger and security).
 * Each group has component ratings plus a current and an average aggregate, and every rating has a
 * matching "prev" field. SetRating passes a value through
 * AirportRatingManager.ValidateRatingValue, moves the old value into its prev field and stores the
 * new one, so GetRating, GetPreviousRating and GetRatings see the last two writes made through it.
 * The Calculate methods average components into the group current ratings, and then average those
 * into the airport current rating. IsQualified derives qualification from two throughput flags and
 * a start time checked against the game clock.
 */
using System;
using UnityEngine;

/// <summary>
/// Every field is public and the class is marked serializable, so the whole rating state can be
/// stored and restored as one object.
/// </summary>
[System.Serializable]
public class AirportRatingData
{
    //This is used to determine whether a player is still qualified. Once the player has been qualified, this value has been set and will never reset in any way.
    public DateTime timeStartedMaintainingQualifyingRating;
    /// <summary>
    /// Both throughput flags must be true before the elapsed-time check in IsQualified is even
    /// reached.
    /// </summary>
    public bool hasAchievedPassengerThroughput = false;
    public bool hasAchievedAircraftThroughput = false;
    /// <summary>
    /// Computed on every read and never cached, so the result can change from false to true as game
    /// time passes without any field being written.
    /// </summary>
    public bool IsQualified
    {
        get
        {
            // Qualification needs three things together: both throughput flags, a start time that
            // has been set, and enough elapsed time.
            if (hasAchievedPassengerThroughput && hasAchievedAircraftThroughput)
            {
                if (timeStartedMaintainingQualifyingRating != DateTime.MinValue)
                {
                    // The (int) cast truncates the elapsed days before comparing, so partial days
                    // never count. For example, 34.9 days becomes 34 and fails, while 35.2 becomes
                    // 35 and passes. If the start time is later than the current continuous time,
                    // the difference is negative and the check fails.
                    return (int)Singleton<TimeController>.Instance.GetCurrentContinuousTime().Subtract(timeStartedMaintainingQualifyingRating).TotalDays >= 35;
                }
                else return false;
            }
            else return false;
        }
    }
    
    //The overall rating of the airport. min is 0.1, max is 1.0f
    public float currentAirportRating = 0.5f;
    /// <summary>
    /// In the shown code this is written only through SetRating; no method here computes it.
    /// </summary>
    public float averageAirportRating = 0.5f;

    //General aviation ratings - start at 0.5
    public float averageGARating = 0.5f;
    /// <summary>
    /// Written by CalculateCurrentGARating as the mean of the six GA component fields below.
    /// </summary>
    public float currentGARating = 0.5f;
    
    //Every rating that contributes to the General Aviation rating
    public float GAInfraQualityRating = 0.5f;
    /// <summary>
    /// Each GA component starts at 0.5, so the first GA calculation before any updates gives
    /// exactly 0.5.
    /// </summary>
    public float GAInfraCostRating = 0.5f;
    public float GAServicesOfferedRating = 0.5f;
    public float GAGoodsCostRating = 0.5f;
    public float GAArrivalTimeRating = 0.5f;
    public float GADepartureTimeRating = 0.5f;

    //Airline ratings - start at 0.5
    public float currentAirlineRating = 0.5f;
    /// <summary>
    /// Written by CalculateCurrentAirlineRating as the mean of the eight airline component fields
    /// below.
    /// </summary>
    public float averageAirlineRating = 0.5f;

    //Every rating that contributes to the Airline rating
    public float airlineInfraQualityRating = 0.5f;
    public float airlineInfraCostRating = 0.5f;
    public float airlineServicesOfferedRating = 0.5f;
    public float airlineGoodsCostRating = 0.5f;
    public float airlineArrivalTimeRating = 0.5f;
    public float airlineDepartureTimeRating = 0.5f;
    public float airlineBaggageLoadedRating = 0.5f;
    public float airlineBaggageUnloadedRating = 0.5f;

    //Passenger ratings - start at 0.5
    public float currentPassengerRating = 0.5f;
    /// <summary>
    /// Written by CalculateCurrentPassengerRating, which multiplies the component mean by a
    /// progression modifier.
    /// </summary>
    public float averagePassengerRating = 0.5f;
    
    //Every rating that contributes to the Passenger rating - start at 0.5
    public float passengerQualityRating = 0.5f;
    public float passengerCleanlinessRating = 0.5f;
    public float passengerCostRating = 0.5f;
    public float passengerAmenitiesAvailableRating = 0.5f;
    public float passengerStaffTreatmentRating = 0.5f;
    public float passengerTimeSpentRating = 0.5f;
    public float passengerDelaysRating = 0.5f;
    public float passengerDistanceWalkedRating = 0.5f;

    //Security ratings - start at 0.5
    public float currentSecurityRating = 0.5f;
    /// <summary>
    /// Written by CalculateCurrentSecurityRating as the mean of the six security component fields
    /// below.
    /// </summary>
    public float averageSecurityRating = 0.5f;
    
    //Every rating that contributes to the Security rating
    public float operationalSafetyRating = 1.0f;
    public float securityStaffSkillRating = 0.5f;
    public float cargoScannedSecurityTierIRating = 0.5f;
    public float cargoScannedSecurityTierIIRating = 0.5f;
    public float cargoScannedSecurityTierIIIRating = 0.5f;
    public float cargoCorrectlyDestroyedRating = 0.5f;

    //These are used to get the previous ratings.
    public float prevCurrentAirportRating = 0.5f;
    public float prevAverageAirportRating = 0.5f;
    public float prevAverageGARating = 0.5f;
    public float prevCurrentGARating = 0.5f;
    public float prevGAInfraQualityRating = 0.5f;
    public float prevGAInfraCostRating = 0.5f;
    public float prevGAServicesOfferedRating = 0.5f;
    public float prevGAGoodsCostRating = 0.5f;
    public float prevGAArrivalTimeRating = 0.5f;
    public float prevGADepartureTimeRating = 0.5f;
    public float prevCurrentAirlineRating = 0.5f;
    public float prevAverageAirlineRating = 0.5f;
    public float prevAirlineInfraQualityRating = 0.5f;
    public float prevAirlineInfraCostRating = 0.5f;
    public float prevAirlineServicesOfferedRating = 0.5f;
    public float prevAirlineGoodsCostRating = 0.5f;
    public float prevAirlineArrivalTimeRating = 0.5f;
    public float prevAirlineDepartureTimeRating = 0.5f;
    public float prevAirlineBaggageLoadedRating = 0.5f;
    public float prevAirlineBaggageUnloadedRating = 0.5f;
    public float prevCurrentPassengerRating = 0.5f;
    public float prevAveragePassengerRating = 0.5f;
    public float prevPassengerQualityRating = 0.5f;
    public float prevPassengerCleanlinessRating = 0.5f;
    public float prevPassengerCostRating = 0.5f;
    public float prevPassengerAmenitiesAvailableRating = 0.5f;
    public float prevPassengerStaffTreatmentRating = 0.5f;
    public float prevPassengerTimeSpentRating = 0.5f;
    public float prevPassengerDelaysRating = 0.5f;
    public float prevPassengerDistanceWalkedRating = 0.5f;
    public float prevCurrentSecurityRating = 0.5f;
    public float prevAverageSecurityRating = 0.5f;
    /// <summary>
    /// Starts at 1.0 to match operationalSafetyRating, so the previous and current values agree
    /// before any write.
    /// </summary>
    public float prevOperationalSafetyRating = 1.0f;
    public float prevSecurityStaffSkillRating = 0.5f;
    public float prevCargoScannedSecurityTierIRating = 0.5f;
    public float prevCargoScannedSecurityTierIIRating = 0.5f;
    public float prevCargoScannedSecurityTierIIIRating = 0.5f;
    public float prevCargoCorrectlyDestroyedRating = 0.5f;
    public string qualifyDateString = "";

    /// <summary>
    /// This is the single write path that keeps prev fields meaningful; assigning a public field
    /// directly updates only the live value and leaves its prev field stale. Writing the same value
    /// twice makes the previous and current values equal.
    /// </summary>
    public void SetRating(Enums.RatingType ratingType, float value)
    {
        //Validate the value before setting it.
        Singleton<AirportRatingManager>.Instance.ValidateRatingValue(ref value);

        switch (ratingType)
        {
            case Enums.RatingType.AverageAirportRating:
                // The old value must be copied into prev before the overwrite. If the two lines
                // were swapped, prev would end up holding the new value and the history would be
                // lost.
                prevAverageAirportRating = averageAirportRating;
                averageAirportRating = value;
                break;
            case Enums.RatingType.CurrentAirportRating:
                prevCurrentAirportRating = currentAirportRating;
                currentAirportRating = value;
                break;
            case Enums.RatingType.AverageGARating:
                prevAverageGARating = averageGARating;
                averageGARating = value;
                break;
            case Enums.RatingType.CurrentGARating:
                prevCurrentGARating = currentGARating;
                currentGARating = value;
                break;
            case Enums.RatingType.GAInfraQualityRating:
                prevGAInfraQualityRating = GAInfraQualityRating;
                GAInfraQualityRating = value;
                break;
            case Enums.RatingType.GAInfraCostRating:
                prevGAInfraCostRating = GAInfraCostRating;
                GAInfraCostRating = value;
                break;
            case Enums.RatingType.GAServicesOfferedRating:
                prevGAServicesOfferedRating = GAServicesOfferedRating;
                GAServicesOfferedRating = value;
                break;
            case Enums.RatingType.GAGoodsCostRating:
                prevGAGoodsCostRating = GAGoodsCostRating;
                GAGoodsCostRating = value;
                break;
            case Enums.RatingType.GAArrivalTimeRating:
                prevGAArrivalTimeRating = GAArrivalTimeRating;
                GAArrivalTimeRating = value;
                break;
            case Enums.RatingType.GADepartureTimeRating:
                prevGADepartureTimeRating = GADepartureTimeRating;
                GADepartureTimeRating = value;
                break;
            case Enums.RatingType.AverageAirlineRating:
                prevAverageAirlineRating = averageAirlineRating;
                averageAirlineRating = value;
                break;
            case Enums.RatingType.CurrentAirlineRating:
                prevCurrentAirlineRating = currentAirlineRating;
                currentAirlineRating = value;
                break;
            case Enums.RatingType.AirlineInfraQualityRating:
                prevAirlineInfraQualityRating = airlineInfraQualityRating;
                airlineInfraQualityRating = value;
                break;
            case Enums.RatingType.AirlineInfraCostRating:
                prevAirlineInfraCostRating = airlineInfraCostRating;
                airlineInfraCostRating = value;
                break;
            case Enums.RatingType.AirlineServicesOfferedRating:
                prevAirlineServicesOfferedRating = airlineServicesOfferedRating;
                airlineServicesOfferedRating = value;
                break;
            case Enums.RatingType.AirlineGoodsCostRating:
                prevAirlineGoodsCostRating = airlineGoodsCostRating;
                airlineGoodsCostRating = value;
                break;
            case Enums.RatingType.AirlineArrivalTimeRating:
                prevAirlineArrivalTimeRating = airlineArrivalTimeRating;
                airlineArrivalTimeRating = value;
                break;
            case Enums.RatingType.AirlineDepartureTimeRating:
                prevAirlineDepartureTimeRating = airlineDepartureTimeRating;
                airlineDepartureTimeRating = value;
                break;
            case Enums.RatingType.AirlineBaggageLoadedRating:
                prevAirlineBaggageLoadedRating = airlineBaggageLoadedRating;
                airlineBaggageLoadedRating = value;
                break;
            case Enums.RatingType.AirlineBaggageUnloadedRating:
                prevAirlineBaggageUnloadedRating = airlineBaggageUnloadedRating;
                airlineBaggageUnloadedRating = value;
                break;
            case Enums.RatingType.AveragePassengerRating:
                prevAveragePassengerRating = averagePassengerRating;
                averagePassengerRating = value;
                break;
            case Enums.RatingType.CurrentPassengerRating:
                prevCurrentPassengerRating = currentPassengerRating;
                currentPassengerRating = value;
                break;
            case Enums.RatingType.PassengerQualityRating:
                prevPassengerQualityRating = passengerQualityRating;
                passengerQualityRating = value;
                break;
            case Enums.RatingType.PassengerCleanlinessRating:
                prevPassengerCleanlinessRating = passengerCleanlinessRating;
                passengerCleanlinessRating = value;
                break;
            case Enums.RatingType.PassengerCostRating:
                prevPassengerCostRating = passengerCostRating;
                passengerCostRating = value;
                break;
            case Enums.RatingType.PassengerAmenitiesAvailableRating:
                prevPassengerAmenitiesAvailableRating = passengerAmenitiesAvailableRating;
                passengerAmenitiesAvailableRating = value;
                break;
            case Enums.RatingType.PassengerStaffTreatmentRating:
                prevPassengerStaffTreatmentRating = passengerStaffTreatmentRating;
                passengerStaffTreatmentRating = value;
                break;
            case Enums.RatingType.PassengerTimeSpentRating:
                prevPassengerTimeSpentRating = passengerTimeSpentRating;
                passengerTimeSpentRating = value;
                break;
            case Enums.RatingType.PassengerDelaysRating:
                prevPassengerDelaysRating = passengerDelaysRating;
                passengerDelaysRating = value;
                break;
            case Enums.RatingType.PassengerDistanceWalkedRating:
                prevPassengerDistanceWalkedRating = passengerDistanceWalkedRating;
                passengerDistanceWalkedRating = value;
                break;
            case Enums.RatingType.AverageSecurityRating:
                prevAverageSecurityRating = averageSecurityRating;
                averageSecurityRating = value;
                break;
            case Enums.RatingType.CurrentSecurityRating:
                prevCurrentSecurityRating = currentSecurityRating;
                currentSecurityRating = value;
                break;
            case Enums.RatingType.OperationalSafetyRating:
                prevOperationalSafetyRating = operationalSafetyRating;
                operationalSafetyRating = value;
                break;
            case Enums.RatingType.SecurityStaffSkillRating:
                prevSecurityStaffSkillRating = securityStaffSkillRating;
                securityStaffSkillRating = value;
                break;
            case Enums.RatingType.CargoScannedSecurityTierIRating:
                prevCargoScannedSecurityTierIRating = cargoScannedSecurityTierIRating;
                cargoScannedSecurityTierIRating = value;
                break;
            case Enums.RatingType.CargoScannedSecurityTierIIRating:
                prevCargoScannedSecurityTierIIRating = cargoScannedSecurityTierIIRating;
                cargoScannedSecurityTierIIRating = value;
                break;
            case Enums.RatingType.CargoScannedSecurityTierIIIRating:
                prevCargoScannedSecurityTierIIIRating = cargoScannedSecurityTierIIIRating;
                cargoScannedSecurityTierIIIRating = value;
                break;
            case Enums.RatingType.CargoCorrectlyDestroyedRating:
                prevCargoCorrectlyDestroyedRating = cargoCorrectlyDestroyedRating;
                cargoCorrectlyDestroyedRating = value;
                break;
            // An unmatched type is logged with Debug.LogException rather than thrown. The caller
            // keeps running and no field is changed.
            default:
                Debug.LogException(new System.Exception("ERROR: A previous rating was not correctly set. This is not allowed."));
                break;
        }
    }

    /// <summary>
    /// Returns the live value for a type. An unmatched type logs an exception and returns 0.0f, so
    /// callers cannot tell that result apart from a real rating of zero.
    /// </summary>
    public float GetRating(Enums.RatingType ratingType)
    {
        switch (ratingType)
        {
            case Enums.RatingType.AverageAirportRating:
                return averageAirportRating;
            case Enums.RatingType.CurrentAirportRating:
                return currentAirportRating;
            case Enums.RatingType.AverageGARating:
                return averageGARating;
            case Enums.RatingType.CurrentGARating:
                return currentGARating;
            case Enums.RatingType.GAInfraQualityRating:
                return GAInfraQualityRating;
            case Enums.RatingType.GAInfraCostRating:
                return GAInfraCostRating;
            case Enums.RatingType.GAServicesOfferedRating:
                return GAServicesOfferedRating;
            case Enums.RatingType.GAGoodsCostRating:
                return GAGoodsCostRating;
            case Enums.RatingType.GAArrivalTimeRating:
                return GAArrivalTimeRating;
            case Enums.RatingType.GADepartureTimeRating:
                return GADepartureTimeRating;
            case Enums.RatingType.AverageAirlineRating:
                return averageAirlineRating;
            case Enums.RatingType.CurrentAirlineRating:
                return currentAirlineRating;
            case Enums.RatingType.AirlineInfraQualityRating:
                return airlineInfraQualityRating;
            case Enums.RatingType.AirlineInfraCostRating:
                return airlineInfraCostRating;
            case Enums.RatingType.AirlineServicesOfferedRating:
                return airlineServicesOfferedRating;
            case Enums.RatingType.AirlineGoodsCostRating:
                return airlineGoodsCostRating;
            case Enums.RatingType.AirlineArrivalTimeRating:
                return airlineArrivalTimeRating;
            case Enums.RatingType.AirlineDepartureTimeRating:
                return airlineDepartureTimeRating;
            case Enums.RatingType.AirlineBaggageLoadedRating:
                return airlineBaggageLoadedRating;
            case Enums.RatingType.AirlineBaggageUnloadedRating:
                return airlineBaggageUnloadedRating;
            case Enums.RatingType.AveragePassengerRating:
                return averagePassengerRating;
            case Enums.RatingType.CurrentPassengerRating:
                return currentPassengerRating;
            case Enums.RatingType.PassengerQualityRating:
                return passengerQualityRating;
            case Enums.RatingType.PassengerCleanlinessRating:
                return passengerCleanlinessRating;
            case Enums.RatingType.PassengerCostRating:
                return passengerCostRating;
            case Enums.RatingType.PassengerAmenitiesAvailableRating:
                return passengerAmenitiesAvailableRating;
            case Enums.RatingType.PassengerStaffTreatmentRating:
                return passengerStaffTreatmentRating;
            case Enums.RatingType.PassengerTimeSpentRating:
                return passengerTimeSpentRating;
            case Enums.RatingType.PassengerDelaysRating:
                return passengerDelaysRating;
            case Enums.RatingType.PassengerDistanceWalkedRating:
                return passengerDistanceWalkedRating;
            case Enums.RatingType.AverageSecurityRating:
                return averageSecurityRating;
            case Enums.RatingType.CurrentSecurityRating:
                return currentSecurityRating;
            case Enums.RatingType.SecurityStaffSkillRating:
                return securityStaffSkillRating;
            case Enums.RatingType.OperationalSafetyRating:
                return operationalSafetyRating;
            case Enums.RatingType.CargoScannedSecurityTierIRating:
                return cargoScannedSecurityTierIRating;
            case Enums.RatingType.CargoScannedSecurityTierIIRating:
                return cargoScannedSecurityTierIIRating;
            case Enums.RatingType.CargoScannedSecurityTierIIIRating:
                return cargoScannedSecurityTierIIIRating;
            case Enums.RatingType.CargoCorrectlyDestroyedRating:
                return cargoCorrectlyDestroyedRating;
            default:
                Debug.LogException(new System.Exception("ERROR: A rating was not correctly fetched. This is not allowed."));
                return 0.0f;
        }
    }

    /// <summary>
    /// Returns the value held just before the most recent SetRating for that type. It only reflects
    /// changes made through SetRating. An unmatched type logs an exception and returns 0.0f.
    /// </summary>
    public float GetPreviousRating(Enums.RatingType ratingType)
    {
        switch (ratingType)
        {
            case Enums.RatingType.AverageAirportRating:
                return prevAverageAirportRating;
            case Enums.RatingType.CurrentAirportRating:
                return prevCurrentAirportRating;
            case Enums.RatingType.AverageGARating:
                return prevAverageGARating;
            case Enums.RatingType.CurrentGARating:
                return prevCurrentGARating;
            case Enums.RatingType.GAInfraQualityRating:
                return prevGAInfraQualityRating;
            case Enums.RatingType.GAInfraCostRating:
                return prevGAInfraCostRating;
            case Enums.RatingType.GAServicesOfferedRating:
                return prevGAServicesOfferedRating;
            case Enums.RatingType.GAGoodsCostRating:
                return prevGAGoodsCostRating;
            case Enums.RatingType.GAArrivalTimeRating:
                return prevGAArrivalTimeRating;
            case Enums.RatingType.GADepartureTimeRating:
                return prevGADepartureTimeRating;
            case Enums.RatingType.AverageAirlineRating:
                return prevAverageAirlineRating;
            case Enums.RatingType.CurrentAirlineRating:
                return prevCurrentAirlineRating;
            case Enums.RatingType.AirlineInfraQualityRating:
                return prevAirlineInfraQualityRating;
            case Enums.RatingType.AirlineInfraCostRating:
                return prevAirlineInfraCostRating;
            case Enums.RatingType.AirlineServicesOfferedRating:
                return prevAirlineServicesOfferedRating;
            case Enums.RatingType.AirlineGoodsCostRating:
                return prevAirlineGoodsCostRating;
            case Enums.RatingType.AirlineArrivalTimeRating:
                return prevAirlineArrivalTimeRating;
            case Enums.RatingType.AirlineDepartureTimeRating:
                return prevAirlineDepartureTimeRating;
            case Enums.RatingType.AirlineBaggageLoadedRating:
                return prevAirlineBaggageLoadedRating;
            case Enums.RatingType.AirlineBaggageUnloadedRating:
                return prevAirlineBaggageUnloadedRating;
            case Enums.RatingType.AveragePassengerRating:
                return prevAveragePassengerRating;
            case Enums.RatingType.CurrentPassengerRating:
                return prevCurrentPassengerRating;
            case Enums.RatingType.PassengerQualityRating:
                return prevPassengerQualityRating;
            case Enums.RatingType.PassengerCleanlinessRating:
                return prevPassengerCleanlinessRating;
            case Enums.RatingType.PassengerCostRating:
                return prevPassengerCostRating;
            case Enums.RatingType.PassengerAmenitiesAvailableRating:
                return prevPassengerAmenitiesAvailableRating;
            case Enums.RatingType.PassengerStaffTreatmentRating:
                return prevPassengerStaffTreatmentRating;
            case Enums.RatingType.PassengerTimeSpentRating:
                return prevPassengerTimeSpentRating;
            case Enums.RatingType.PassengerDelaysRating:
                return prevPassengerDelaysRating;
            case Enums.RatingType.PassengerDistanceWalkedRating:
                return prevPassengerDistanceWalkedRating;
            case Enums.RatingType.AverageSecurityRating:
                return prevAverageSecurityRating;
            case Enums.RatingType.CurrentSecurityRating:
                return prevCurrentSecurityRating;
            case Enums.RatingType.OperationalSafetyRating:
                return prevOperationalSafetyRating;
            case Enums.RatingType.SecurityStaffSkillRating:
                return prevSecurityStaffSkillRating;
            case Enums.RatingType.CargoScannedSecurityTierIRating:
                return prevCargoScannedSecurityTierIRating;
            case Enums.RatingType.CargoScannedSecurityTierIIRating:
                return prevCargoScannedSecurityTierIIRating;
            case Enums.RatingType.CargoScannedSecurityTierIIIRating:
                return prevCargoScannedSecurityTierIIIRating;
            case Enums.RatingType.CargoCorrectlyDestroyedRating:
                return prevCargoCorrectlyDestroyedRating;
            default:
                Debug.LogException(new System.Exception("ERROR: A rating was not correctly fetched. This is not allowed."));
                return 0.0f;
        }
    }

    /// <summary>
    /// Builds a new two-element array on each call: index 0 holds the live rating and index 1 the
    /// previous one. For example, after SetRating(CurrentGARating, 0.7) from the default, it
    /// returns {0.7, 0.5}.
    /// </summary>
    public float[] GetRatings(Enums.RatingType ratingType)
    {
        return new float[2] { GetRating(ratingType), GetPreviousRating(ratingType) };
    }

    /// <summary>
    /// An unweighted mean of the four stored group current ratings. It reads those fields as they
    /// stand, so the four group Calculate methods must run first for this to see fresh values. With
    /// the defaults it gives (0.5 + 0.5 + 0.5 + 0.583) / 4 ≈ 0.521, once the security rating has
    /// been computed.
    /// </summary>
    public void CalculateCurrentAirportRating()
    {
        // Going through SetRating means prevCurrentAirportRating keeps the value from before this
        // recalculation.
        SetRating(Enums.RatingType.CurrentAirportRating, (currentGARating + currentAirlineRating + currentPassengerRating + currentSecurityRating) / 4);
    }

    /// <summary>
    /// A plain mean of the six GA components, with each one weighted equally.
    /// </summary>
    public void CalculateCurrentGARating()
    {
        // For example, five components at 0.5 and one at 0.8 give 3.3 / 6 = 0.55.
        SetRating(Enums.RatingType.CurrentGARating, (GAInfraQualityRating + GAInfraCostRating + GAServicesOfferedRating + GAGoodsCostRating + GAArrivalTimeRating + GADepartureTimeRating) / 6);
    }

    /// <summary>
    /// A plain mean of all eight airline components, including both baggage ratings.
    /// </summary>
    public void CalculateCurrentAirlineRating()
    {
        // For example, seven components at 0.5 and baggage-loaded at 0.9 give 4.4 / 8 = 0.55.
        SetRating(Enums.RatingType.CurrentAirlineRating, (airlineInfraQualityRating + airlineInfraCostRating + airlineServicesOfferedRating + airlineGoodsCostRating + airlineArrivalTimeRating + airlineDepartureTimeRating + airlineBaggageLoadedRating + airlineBaggageUnloadedRating) / 8);
    }

    /// <summary>
    /// The mean of the eight passenger components is multiplied by ProgressionManager's static
    /// modifier for PaxSatisfactionBoost.
    /// </summary>
    public void CalculateCurrentPassengerRating()
    {
        // The product can go beyond the range of its inputs; only the validation inside SetRating
        // acts on it. For example, a mean of 0.6 and a modifier of 1.2 give 0.72 before
        // validation.
        SetRating(Enums.RatingType.CurrentPassengerRating, ((passengerQualityRating + passengerCleanlinessRating + passengerCostRating + passengerAmenitiesAvailableRating + passengerStaffTreatmentRating + passengerTimeSpentRating + passengerDelaysRating + passengerDistanceWalkedRating) / 8) * Singleton<ProgressionManager>.Instance.GetStaticModifier(Enums.SpecificProjectType.PaxSatisfactionBoost));
    }

    /// <summary>
    /// A plain mean of the six security components, with operational safety weighted the same as
    /// each cargo tier.
    /// </summary>
    public void CalculateCurrentSecurityRating()
    {
        // Using the starting values, this gives (0.5 × 5 + 1.0) / 6 ≈ 0.583.
        SetRating(Enums.RatingType.CurrentSecurityRating, (securityStaffSkillRating + operationalSafetyRating + cargoScannedSecurityTierIRating + cargoScannedSecurityTierIIRating + cargoScannedSecurityTierIIIRating + cargoCorrectlyDestroyedRating) / 6);
    }
}
