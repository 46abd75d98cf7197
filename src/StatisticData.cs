/*
 * Collects the airport's running counters and ratings as floats and turns them into an hourly
 * history. GetDefaultHistoricalStatisticData snapshots the current hour into a
 * HistoricalStatisticData. AddHistoricalData appends that snapshot and trims the list to the
 * newest 24 entries. ResetHourlyValues then clears the hourly counters for the next hour; the
 * snapshot must come before the reset, or the archived hour holds only zeros. GetCalculatedData
 * reads back a span of recent hours by summing their counts. No method here changes the total
 * counters.
 */
using System;
using System.Collections.Generic;
using SerializableData;

/// <summary>
/// The airport's statistics as saved. Counters named nbrOfTotal... run for the whole game; the
/// other nbrOf... counters count the current hour: each hour they are archived as one
/// HistoricalStatisticData entry and then reset. Ratings are kept on a 0 to 100 scale.
/// </summary>
[Serializable]
public class StatisticData
{
    /// <summary>
    /// At one entry per hour, a cap of 24 keeps a single day of history; AddHistoricalData and
    /// GetCalculatedData both enforce it through ValidateHistoricalDataLength.
    /// </summary>
    public const int maxNbrOfHistoricalEntries = 24;

    // Totals
    public float nbrOfTotalGAFlightsHandled;
    public float nbrOfTotalCommercialFlightsHandled;
    public float nbrOfTotalPassengersHandled;
    public float nbrOfTotalBaggageHandled;
    public float nbrOfTotalEmployeesHired;
    public float nbrOfTotalVehiclesBought;
    /// <summary>
    /// ResetHourlyValues clears neither these money totals nor the counters above them.
    /// </summary>
    public float totalIncomeEarned;
    public float totalExpensesLost;

    // Hourly counters
    public float nbrOfStructuresBuilt;
    public float nbrOfItemsBuilt;
    public float nbrOfObjectsDemolished;

    public float nbrOfGAFlightsHandled;
    public float nbrOfCommercialFlightsHandled;
    public float nbrOfSmallAircraftHandled;
    public float nbrOfMediumAircraftHandled;
    public float nbrOfLargeAircraftHandled;

    public float nbrOfAircrafRefueled;
    public float nbrOfAircraftCatered;
    public float nbrOfAircraftCleaned;
    public float nbrOfAircraftDeiced;

    public float nbrOfPassengersHandled;
    public float nbrOfPassengerTransactionsMade;

    /// <summary>
    /// Scan and destroy outcomes are counted apart from nbrOfBaggageHandled; each one is archived
    /// and summed on its own.
    /// </summary>
    public float nbrOfBaggageHandled;
    public float nbrOfBaggageCorrectlyScanned;
    public float nbrOfBaggageIncorrectlyScanned;
    public float nbrOfBaggageCorrectlyDestroyed;
    public float nbrOfBaggageIncorrectlyDestroyed;

    public float nbrOfEmployeeJobTasksExecuted;
    public float nbrOfVehicleJobTasksExecuted;

    /// <summary>
    /// Both incident counters are cleared each hour, so a running incident count exists only as the
    /// sum of history entries.
    /// </summary>
    public float nbrOfATCIncidentsOccurred;
    public float nbrOfOtherIncidentOccurred;

    // Employees
    public float averageEmployeeProductivity;
    public float averageEmployeeSkill;

    // Ratings
    public float currentGARating;
    public float averageGARating;
    public float highestAverageGARating;
    public float currentAirlineRating;
    public float averageAirlineRating;
    public float highestAverageAirlineRating;
    public float currentPassengerRating;
    public float averagePassengerRating;
    public float highestAveragePassengerRating;
    public float currentSecurityRating;
    public float averageSecurityRating;
    public float highestAverageSecurityRating;
    public float currentAirportRating;
    public float averageAirportRating;
    public float highestAverageAirportRating;

    /// <summary>
    /// One entry per hour, oldest first, at most maxNbrOfHistoricalEntries.
    /// </summary>
    public List<HistoricalStatisticData> historicalData = new List<HistoricalStatisticData>();

    /// <summary>
    /// Sums the two hourly flight counters rather than the nbrOfTotal... fields, so it drops back
    /// to zero after each ResetHourlyValues.
    /// </summary>
    public float NbrOfFlightsHandled { get => nbrOfGAFlightsHandled + nbrOfCommercialFlightsHandled; }
    /// <summary>
    /// Also an hourly figure: the structures plus the items built during the current hour.
    /// </summary>
    public float NbrOfObjectsBuilt { get => nbrOfStructuresBuilt + nbrOfItemsBuilt; }

    /// <summary>
    /// Snapshot of the current hour's counters and the current ratings. ATC incidents count as
    /// aircraft incidents, other incidents as passenger incidents. With includeWeather the current
    /// weather is recorded as well.
    /// </summary>
    public HistoricalStatisticData GetDefaultHistoricalStatisticData(bool includeWeather)
    {
        // Each float counter is cast to int, which truncates toward zero, e.g. 3.9 becomes 3.
        // WeatherController.Instance is only touched when includeWeather is true, so a false
        // argument needs no weather controller.
        return new HistoricalStatisticData
        {
            nbrOfStructuresBuilt = (int)nbrOfStructuresBuilt,
            nbrOfItemsBuilt = (int)nbrOfItemsBuilt,
            nbrOfObjectsDemolished = (int)nbrOfObjectsDemolished,
            nbrOfGAFlightsHandled = (int)nbrOfGAFlightsHandled,
            nbrOfCommercialFlightsHandled = (int)nbrOfCommercialFlightsHandled,
            nbrOfSmallAircraftHandled = (int)nbrOfSmallAircraftHandled,
            nbrOfMediumAircraftHandled = (int)nbrOfMediumAircraftHandled,
            nbrOfLargeAircraftHandled = (int)nbrOfLargeAircraftHandled,
            nbrOfAircrafRefueled = (int)nbrOfAircrafRefueled,
            nbrOfAircraftCatered = (int)nbrOfAircraftCatered,
            nbrOfAircraftCleaned = (int)nbrOfAircraftCleaned,
            nbrOfAircraftDeiced = (int)nbrOfAircraftDeiced,
            nbrOfPassengersHandled = (int)nbrOfPassengersHandled,
            nbrOfPassengerTransactionsMade = (int)nbrOfPassengerTransactionsMade,
            nbrOfBaggageHandled = (int)nbrOfBaggageHandled,
            nbrOfBaggageCorrectlyScanned = (int)nbrOfBaggageCorrectlyScanned,
            nbrOfBaggageIncorrectlyScanned = (int)nbrOfBaggageIncorrectlyScanned,
            nbrOfBaggageCorrectlyDestroyed = (int)nbrOfBaggageCorrectlyDestroyed,
            nbrOfBaggageIncorrectlyDestroyed = (int)nbrOfBaggageIncorrectlyDestroyed,
            nbrOfEmployeeJobTasksExecuted = (int)nbrOfEmployeeJobTasksExecuted,
            nbrOfVehicleJobTasksExecuted = (int)nbrOfVehicleJobTasksExecuted,
            averageEmployeeSkill = averageEmployeeSkill,
            nbrOfPassengerIncidentsOccurred = (int)nbrOfOtherIncidentOccurred,
            nbrOfAircrafIncidentOccurred = (int)nbrOfATCIncidentsOccurred,
            currentGARating = currentGARating,
            averageGARating = averageGARating,
            currentAirlineRating = currentAirlineRating,
            averageAirlineRating = averageAirlineRating,
            currentPassengerRating = currentPassengerRating,
            averagePassengerRating = averagePassengerRating,
            currentSecurityRating = currentSecurityRating,
            averageSecurityRating = averageSecurityRating,
            currentAirportRating = currentAirportRating,
            averageAirportRating = averageAirportRating,
            weather = includeWeather ? WeatherController.Instance.GetCurrentWeatherData() : null
        };
    }

    public void AddHistoricalData(HistoricalStatisticData data)
    {
        // Appending at the end keeps the list oldest first, and the trim right after caps it at
        // 24; e.g. adding a 25th entry drops entry 0.
        historicalData.Add(data);
        ValidateHistoricalDataLength();
    }

    /// <summary>
    /// Keeps the history a list of at most maxNbrOfHistoricalEntries entries, dropping the oldest.
    /// </summary>
    public void ValidateHistoricalDataLength()
    {
        // A null list is replaced with an empty one, so the Count reads below and in
        // GetCalculatedData do not throw.
        if (historicalData == null)
        {
            historicalData = new List<HistoricalStatisticData>();
        }

        if (historicalData.Count > maxNbrOfHistoricalEntries)
        {
            // Removes only the surplus from the front; e.g. 27 entries lose indices 0 to 2 and
            // keep the newest 24.
            historicalData.RemoveRange(0, historicalData.Count - maxNbrOfHistoricalEntries);
        }
    }

    /// <summary>
    /// Sums the counts of the newest nbrOfHours entries (fewer if the history is shorter). Ratings
    /// and the employee averages are those of the newest entry; weather is the warmest recorded.
    /// </summary>
    public HistoricalStatisticData GetCalculatedData(int nbrOfHours)
    {
        // If no entry is read, this fresh object is returned with nothing added to it.
        HistoricalStatisticData calculatedData = new HistoricalStatisticData();

        // Trimming first means a request for more than 24 hours reads at most 24 entries.
        ValidateHistoricalDataLength();
        // Start index of the newest nbrOfHours entries. With 24 entries and nbrOfHours 6 it is 18,
        // so indices 18 to 23 are read; with 4 entries it clamps to 0. A zero or negative
        // nbrOfHours puts the start at or past the end, so nothing is summed.
        int firstIndex = Math.Max(0, historicalData.Count - nbrOfHours);
        for (int i = firstIndex; i < historicalData.Count; i++)
        {
            HistoricalStatisticData entry = historicalData[i];
            // A null entry is skipped: it adds no counts and does not overwrite the ratings.
            if (entry == null)
            {
                continue;
            }

            calculatedData.nbrOfStructuresBuilt += entry.nbrOfStructuresBuilt;
            calculatedData.nbrOfItemsBuilt += entry.nbrOfItemsBuilt;
            calculatedData.nbrOfObjectsDemolished += entry.nbrOfObjectsDemolished;
            calculatedData.nbrOfGAFlightsHandled += entry.nbrOfGAFlightsHandled;
            calculatedData.nbrOfCommercialFlightsHandled += entry.nbrOfCommercialFlightsHandled;
            calculatedData.nbrOfSmallAircraftHandled += entry.nbrOfSmallAircraftHandled;
            calculatedData.nbrOfMediumAircraftHandled += entry.nbrOfMediumAircraftHandled;
            calculatedData.nbrOfLargeAircraftHandled += entry.nbrOfLargeAircraftHandled;
            calculatedData.nbrOfAircrafRefueled += entry.nbrOfAircrafRefueled;
            calculatedData.nbrOfAircraftCatered += entry.nbrOfAircraftCatered;
            calculatedData.nbrOfAircraftCleaned += entry.nbrOfAircraftCleaned;
            calculatedData.nbrOfAircraftDeiced += entry.nbrOfAircraftDeiced;
            calculatedData.nbrOfPassengersHandled += entry.nbrOfPassengersHandled;
            calculatedData.nbrOfPassengerTransactionsMade += entry.nbrOfPassengerTransactionsMade;
            calculatedData.nbrOfBaggageHandled += entry.nbrOfBaggageHandled;
            calculatedData.nbrOfBaggageCorrectlyScanned += entry.nbrOfBaggageCorrectlyScanned;
            calculatedData.nbrOfBaggageIncorrectlyScanned += entry.nbrOfBaggageIncorrectlyScanned;
            calculatedData.nbrOfBaggageCorrectlyDestroyed += entry.nbrOfBaggageCorrectlyDestroyed;
            calculatedData.nbrOfBaggageIncorrectlyDestroyed += entry.nbrOfBaggageIncorrectlyDestroyed;
            calculatedData.nbrOfEmployeeJobTasksExecuted += entry.nbrOfEmployeeJobTasksExecuted;
            calculatedData.nbrOfVehicleJobTasksExecuted += entry.nbrOfVehicleJobTasksExecuted;
            calculatedData.nbrOfPassengerIncidentsOccurred += entry.nbrOfPassengerIncidentsOccurred;
            calculatedData.nbrOfAircrafIncidentOccurred += entry.nbrOfAircrafIncidentOccurred;

            // These fields are overwritten on each pass instead of summed, so the last non-null
            // entry in the range decides them.
            calculatedData.averageEmployeeStress = entry.averageEmployeeStress;
            calculatedData.averageEmployeeSkill = entry.averageEmployeeSkill;
            calculatedData.currentGARating = entry.currentGARating;
            calculatedData.averageGARating = entry.averageGARating;
            calculatedData.currentAirlineRating = entry.currentAirlineRating;
            calculatedData.averageAirlineRating = entry.averageAirlineRating;
            calculatedData.currentPassengerRating = entry.currentPassengerRating;
            calculatedData.averagePassengerRating = entry.averagePassengerRating;
            calculatedData.currentSecurityRating = entry.currentSecurityRating;
            calculatedData.averageSecurityRating = entry.averageSecurityRating;
            calculatedData.currentAirportRating = entry.currentAirportRating;
            calculatedData.averageAirportRating = entry.averageAirportRating;

            // Keeps the highest temperature. On a tie the earlier entry stays, because the test is
            // strictly greater, and an entry without weather never replaces one that has it.
            if (entry.weather != null && (calculatedData.weather == null || entry.weather.temperature > calculatedData.weather.temperature))
            {
                calculatedData.weather = entry.weather;
            }
        }

        return calculatedData;
    }

    /// <summary>
    /// Clears the hourly counters; totals, ratings and the history are kept.
    /// </summary>
    public void ResetHourlyValues()
    {
        // The employee averages are also left alone, so they carry over into the next hour
        // unchanged.
        nbrOfStructuresBuilt = 0f;
        nbrOfItemsBuilt = 0f;
        nbrOfObjectsDemolished = 0f;
        nbrOfGAFlightsHandled = 0f;
        nbrOfCommercialFlightsHandled = 0f;
        nbrOfSmallAircraftHandled = 0f;
        nbrOfMediumAircraftHandled = 0f;
        nbrOfLargeAircraftHandled = 0f;
        nbrOfAircrafRefueled = 0f;
        nbrOfAircraftCatered = 0f;
        nbrOfAircraftCleaned = 0f;
        nbrOfAircraftDeiced = 0f;
        nbrOfPassengersHandled = 0f;
        nbrOfPassengerTransactionsMade = 0f;
        nbrOfBaggageHandled = 0f;
        nbrOfBaggageCorrectlyScanned = 0f;
        nbrOfBaggageIncorrectlyScanned = 0f;
        nbrOfBaggageCorrectlyDestroyed = 0f;
        nbrOfBaggageIncorrectlyDestroyed = 0f;
        nbrOfEmployeeJobTasksExecuted = 0f;
        nbrOfVehicleJobTasksExecuted = 0f;
        nbrOfATCIncidentsOccurred = 0f;
        nbrOfOtherIncidentOccurred = 0f;
    }
}
