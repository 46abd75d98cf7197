/*
 * Keeps one record of play statistics: counts of what was built, handled and executed, the average
 * stress and skill of employees, current and average ratings, and the weather. Counts, averages
 * and ratings start at 0. The total of flights handled is not stored but read from its two parts.
 */
using System;

namespace SerializableData
{
    /// <summary>
    /// Counts for a stretch of time (one hour when stored, several hours when summed by
    /// StatisticData.GetCalculatedData), with the ratings and weather at its end. weather is null
    /// when no weather was recorded.
    /// </summary>
    [Serializable]
    public class HistoricalStatisticData
    {
        public int nbrOfStructuresBuilt;
        public int nbrOfItemsBuilt;
        public int nbrOfObjectsDemolished;

        /// <summary>
        /// Flights are counted by kind here and, in the next three fields, again by aircraft size.
        /// </summary>
        public int nbrOfGAFlightsHandled;
        public int nbrOfCommercialFlightsHandled;
        public int nbrOfSmallAircraftHandled;
        public int nbrOfMediumAircraftHandled;
        public int nbrOfLargeAircraftHandled;

        public int nbrOfAircrafRefueled;
        public int nbrOfAircraftCatered;
        public int nbrOfAircraftCleaned;
        public int nbrOfAircraftDeiced;

        public int nbrOfPassengersHandled;
        public int nbrOfPassengerTransactionsMade;

        public int nbrOfBaggageHandled;
        public int nbrOfBaggageCorrectlyScanned;
        public int nbrOfBaggageIncorrectlyScanned;
        public int nbrOfBaggageCorrectlyDestroyed;
        public int nbrOfBaggageIncorrectlyDestroyed;

        public int nbrOfEmployeeJobTasksExecuted;
        public int nbrOfVehicleJobTasksExecuted;
        public float averageEmployeeStress;
        public float averageEmployeeSkill;

        public int nbrOfPassengerIncidentsOccurred;
        public int nbrOfAircrafIncidentOccurred;

        /// <summary>
        /// Each area has a current rating paired with an average rating: GA, airline, passenger,
        /// security and the airport as a whole.
        /// </summary>
        public float currentGARating;
        public float averageGARating;
        public float currentAirlineRating;
        public float averageAirlineRating;
        public float currentPassengerRating;
        public float averagePassengerRating;
        public float currentSecurityRating;
        public float averageSecurityRating;
        public float currentAirportRating;
        public float averageAirportRating;

        public WeatherData weather;

        /// <summary>
        /// Summed on every read, e.g. 3 GA and 5 commercial flights give 8.
        /// </summary>
        public int NbrOfFlightsHandled { get => nbrOfGAFlightsHandled + nbrOfCommercialFlightsHandled; }
    }
}
