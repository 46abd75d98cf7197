/*
 * Searches for a stand and arrival time for a series of commercial flights, and reports the
 * outcome through a callback. StartAutoPlanner fails at once if the size class is marked blocked
 * and the airline has no designated stand. Otherwise it loops: it shifts the requested arrival
 * time until ATC capacity and night rules allow it, builds the series dates, and tries the
 * airline's designated stands before all others. Each stand goes through CanPlanOnStand for static
 * fit and night rules, then TryToPlanFlightsInSerie, which uses CanAllocateFlightSerie to test
 * overlap with flights already on that stand. Failure paths all report through CallbackFailed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

/// <summary>
/// Pairs a status message with its severity; the constructor only sets both fields.
/// </summary>
public struct FlightStatus
{
    public string statusMessage;
    public Enums.MessageSeverity statusSeverity;

    public FlightStatus(string message, Enums.MessageSeverity severity)
    {
        this.statusMessage = message;
        this.statusSeverity = severity;
    }
}

/// <summary>
/// Has no fields; every input comes in as a parameter or from the controller singletons, game
/// settings and the static blocked flags of AutoPlannerSystem.
/// </summary>
public class AutoPlannerCalculator
{

    /// <summary>
    /// request.requestedArrivalTime is moved forward in place while searching, and CanPlanOnStand
    /// and TryToPlanFlightsInSerie read the moved value, so the time they test is the time finally
    /// reported.
    /// </summary>
    public void StartAutoPlanner(PlannerRequest request, Action<PlannerResult> callback, CancellationToken ts, CommercialFlightModel[] allFlights, PlaceableStructure[] allStand)
    {
        // True when any stand is reserved for this request's airline; such a stand lets the
        // request go ahead even when its size class is blocked.
        bool CheckIfAssignedStandExists()
        {
            for (int i = 0; i < allStand.Length; i++)
            {
                StandModel stand = allStand[i] as StandModel;
                if (stand != null && !string.IsNullOrEmpty(stand.acceptOnlyAirline) && stand.acceptOnlyAirline.Equals(request.flightModel.airlineReferenceID))
                {
                    return true;
                }
            }
            return false;
        }

        try
        {
            // A size class is blocked after an earlier result of that size failed for every flight
            // (set in AutoPlannerSystem.FinishedProcessingTask); without a designated stand the
            // request fails here instead of searching.
            switch (request.aircraftSize)
            {
                case Enums.ThreeStepScale.Small:
                    if (AutoPlannerSystem.smallBlocked && !CheckIfAssignedStandExists()) { CallbackFailed(request.flightsInSerie, callback, request.aircraftSize); return; }
                    break;
                case Enums.ThreeStepScale.Medium:
                    if (AutoPlannerSystem.mediumBlocked && !CheckIfAssignedStandExists()) { CallbackFailed(request.flightsInSerie, callback, request.aircraftSize); return; }
                    break;
                case Enums.ThreeStepScale.Large:
                    if (AutoPlannerSystem.largeBlocked && !CheckIfAssignedStandExists()) { CallbackFailed(request.flightsInSerie, callback, request.aircraftSize); return; }
                    break;
            }

            // Loop until scheduled or cancelled
            while (!ts.IsCancellationRequested && Singleton<AirportController>.Instance.AirportData.enableAutoPlanner && (int)Singleton<TimeController>.Instance.GetCurrentTimeState() != 0)
            {
                // Moves the arrival time forward by a random number of minutes from the 5..60
                // range until ATC can take another flight on that weekday and the night rule
                // passes; once the time passes maxDateForAutoPlan the request fails.
                while (true)
                {
                    if (request.requestedArrivalTime > request.maxDateForAutoPlan)
                    {
                        CallbackFailed(request.flightsInSerie, callback, request.aircraftSize);
                        return;
                    }

                    //If we can't plan this far no need to continue, this allows us to check for airport open times and not plan to try flights for the night if we can't accommodate them
                    if (Singleton<AirTrafficController>.Instance.CanATCTHandleMoreFlights(request.requestedArrivalTime.DayOfWeek))
                    {
                        //We need to check if the departure time falls within the flight window, it's better to leave earlier than later
                        //but if we don't have night flights we want to avoid planning restricted night flights
                        if (request.hasNightFlightUpgrade)
                            break;

                        int dHour = (request.requestedArrivalTime.Add(request.turnaroundTime)).Hour;
                        // Example: with restrictedTimeStart 23 and restrictedTimeEnd 6, an arrival
                        // at 14:00 and departure hour 16 pass (14 >= 6, 16 < 23, 16 > 6), so the
                        // time is accepted.
                        if (request.requestedArrivalTime.Hour >= request.restrictedTimeEnd && dHour < request.restrictedTimeStart && dHour > request.restrictedTimeEnd)
                            break;
                    }
                    //if we can't support the flight in the scheduled time, we should plan an hour later.
                    request.requestedArrivalTime = request.requestedArrivalTime.AddMinutes(Utils.RandomRangeThreadSafe(5, 60));
                }
                // For a recurring model there is one slot per day from the requested time,
                // numberOfFlightsInSerie in all; otherwise only the requested time is checked.
                System.DateTime[] allSlotsArr = GetAllOccuringFlightDates(request.requestedArrivalTime, true, request.flightModel.numberOfFlightsInSerie, request.flightModel.isReoccuring);

                // CanPlanOnStand marks stands that fit the aircraft apart from timing; this tells
                // apart "no stand can ever take this", where the request gives up, from "stands
                // fit but are busy or night-restricted now", where it retries later.
                bool[] suitableStandExists = new bool[allStand.Length];
                // Indices of stands reserved for this airline, tried first so the airline's own
                // stands are preferred to general ones.
                DynamicArray<int> designatedStands = new DynamicArray<int>(32, true);
                for (int i = 0; i < allStand.Length; i++)
                {
                    StandModel stand = allStand[i] as StandModel;
                    if (stand != null && !string.IsNullOrEmpty(stand.acceptOnlyAirline) && stand.acceptOnlyAirline.Equals(request.flightModel.airlineReferenceID))
                    {
                        designatedStands.Add(i);
                    }
                }

                for (int i = 0; i < designatedStands.Length; i++)
                {
                    int id = designatedStands.array[i];
                    StandModel stand = allStand[id] as StandModel;
                    // CanPlanOnStand runs first, so suitability is recorded even when the slot
                    // check then fails.
                    if (CanPlanOnStand(stand, ref suitableStandExists, id, request) && TryToPlanFlightsInSerie(out PlannerResult result, request, stand, allSlotsArr, allFlights))
                    {
                        callback.Invoke(result);
                        return;
                    }
                }

                // Second pass over every other stand; Contains skips the designated indices
                // already tried.
                for (int i = 0; i < allStand.Length; i++)
                {
                    if (!designatedStands.Contains(i))
                    {
                        StandModel stand = allStand[i] as StandModel;
                        if (CanPlanOnStand(stand, ref suitableStandExists, i, request) && TryToPlanFlightsInSerie(out PlannerResult result, request, stand, allSlotsArr, allFlights))
                        {
                            callback.Invoke(result);
                            return;
                        }
                    }
                }


                bool atLeastOneSuitable = false;
                for (int i = 0; i < suitableStandExists.Length; i++)
                {
                    if (suitableStandExists[i])
                    {
                        atLeastOneSuitable = true;
                        break;
                    }
                }
                
                
                // No stand fits even without regard to timing, so shifting the time cannot help
                // and the request fails.
                if (!atLeastOneSuitable)
                {
                    CallbackFailed(request.flightsInSerie, callback, request.aircraftSize);
                    return;
                }

                //try to allocate the flight at a different time
                request.requestedArrivalTime = request.requestedArrivalTime.AddMinutes(Utils.RoundToNearestGivenNumber(Utils.RandomRangeThreadSafe(5, 60), 5));
            }
            // Reached when the outer loop stops because of cancellation, the auto planner being
            // switched off, or time state 0.
            CallbackFailed(request.flightsInSerie, callback, request.aircraftSize);
        }
        catch (Exception ex)
        {
            // Exceptions are logged and the request is reported as failed through the callback.
            UnityEngine.Debug.LogError("Error in auto planner: " + ex + ex.StackTrace);
            // Reporting the failure runs the callback, which can itself throw, so it is guarded to
            // keep a second exception from leaving StartAutoPlanner.
            try
            {
                CallbackFailed(request.flightsInSerie, callback, request.aircraftSize);
            }
            catch (Exception callbackEx)
            {
                UnityEngine.Debug.LogError("Error in auto planner: " + callbackEx + callbackEx.StackTrace);
            }
        }
    }

    /// <summary>
    /// Checks in order: the stand exists, the request has a flight model, helicopter flags match
    /// both ways, the stand reports itself suitable, the international rule, ATC's large-stand
    /// connection check, the size rule and the airline reservation. Passing all of these marks
    /// suitableStandExists[i]. Only then is the time-based night rule applied, so a stand rejected
    /// for night hours still counts as suitable for a later retry.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private bool CanPlanOnStand(StandModel currentStand, ref bool[] suitableStandExists, int i, PlannerRequest request)
    {
        if (currentStand == null)
        {
            return false;
        }

        if (request.flightModel == null)
        {
            return false;
        }

        if (currentStand.acceptHelicopter && !request.flightModel.isHelicopter)
        {
            return false;
        }

        if (!currentStand.acceptHelicopter && request.flightModel.isHelicopter)
        {
            return false;
        }

        if (!currentStand.IsSuitable())
        {
            return false;
        }

        // With realistic international stands on, onlyAcceptInternational must equal the flight's
        // international status, so domestic flights are also kept off international stands.
        if (GameSettingManager.RealisticInternationalStands && currentStand.onlyAcceptInternational != AirTrafficController.IsInternational(request.flightModel))
        {
            return false;
        }

        if (!Singleton<AirTrafficController>.Instance.CheckLargeStandConnections(currentStand, request.flightModel))
        {
            return false;
        }

        // Example: a Large stand with acceptMediumOnLarge takes a Medium aircraft; a Large
        // aircraft on a Medium stand is rejected in every case.
        if (currentStand.objectSize != request.flightModel.weightClass)
        {
            if (!(currentStand.objectSize == Enums.ThreeStepScale.Large && request.flightModel.weightClass == Enums.ThreeStepScale.Medium && currentStand.acceptMediumOnLarge))
            {
                return false;
            }
        }

        // Reserved stands reject other airlines; stands with a null or empty reservation accept
        // any airline.
        if (!string.IsNullOrEmpty(currentStand.acceptOnlyAirline) && !request.flightModel.airlineReferenceID.Equals(currentStand.acceptOnlyAirline))
        {
            return false;
        }


        suitableStandExists[i] = true;

        if (!currentStand.acceptNightFlights)
        {
            int dHour = (request.requestedArrivalTime.Add(request.turnaroundTime)).Hour;
            // Without night acceptance, both the arrival and departure hours must lie in
            // [restrictedTimeEnd, restrictedTimeStart). Example: with start 23 and end 6, arrival
            // 21:00 and departure hour 23 is rejected because 23 >= 23.
            if (request.requestedArrivalTime.Hour >= request.restrictedTimeStart || request.requestedArrivalTime.Hour < request.restrictedTimeEnd || dHour >= request.restrictedTimeStart || dHour < request.restrictedTimeEnd)
            {
                return false;
            }
        }

        suitableStandExists[i] = true;
        return true;

    }

    /// <summary>
    /// Turnaround comes from the aircraft weight class and whether the stand is remote. On success
    /// there is one successful package per flight in flightsInSerie, the i-th arriving i days after
    /// the requested time and leaving one turnaround later. Example: 10:00 with a 45 minute
    /// turnaround gives 10:00–10:45 on day 0 and again on day 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private bool TryToPlanFlightsInSerie(out PlannerResult result, PlannerRequest request, StandModel currentStand, DateTime[] times, CommercialFlightModel[] allFlights)
    {
        TimeSpan turnaroundTime = AirTrafficController.GetTurnaroundTime(request.flightModel.weightClass, false, currentStand.isRemote);

        if (CanAllocateFlightSerie(times, turnaroundTime, currentStand.Reference, request.flightSeparator, allFlights))
        {
            List<PlannerResultPackage> results = new List<PlannerResultPackage>();

            for (int i = 0; i < request.flightsInSerie.Length; i++)
            {
                var flight = request.flightsInSerie[i];
                var requestedArrivalTime = request.requestedArrivalTime.AddDays(i);
                var requestedDepartureTime = requestedArrivalTime.Add(turnaroundTime);

                results.Add(new PlannerResultPackage { flightModel = flight, standModel = currentStand, arrivalDate = requestedArrivalTime, departureDate = requestedDepartureTime, success = true });

            }

            result = new PlannerResult(results, request.aircraftSize);
            return true;
        }
        // On failure result is default; the caller reads it only after a true return.
        result = default;
        return false;
    }


    /// <summary>
    /// Builds a failed package, with no stand or dates, for each flight and invokes the callback on
    /// the current thread; an empty flightsInSerie yields a result with an empty list.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void CallbackFailed(CommercialFlightModel[] flightsInSerie, Action<PlannerResult> callback, Enums.ThreeStepScale aircraftSize)
    {
        List<PlannerResultPackage> results = new List<PlannerResultPackage>();

        for (int i = 0; i < flightsInSerie.Length; i++)
        {
            results.Add(new PlannerResultPackage
            {
                flightModel = flightsInSerie[i],
                success = false
            });
        }

        PlannerResult result = new PlannerResult(results, aircraftSize);
        callback.Invoke(result);
    }

    /// <summary>
    /// A series fits when every date falls on a day ATC can still take flights and no slot overlaps
    /// an active flight (allocated, not completed, not cancelled) on the same stand. Each existing
    /// flight is widened by flightSeparation minutes on both sides. Example: a 10:00–11:00 flight
    /// with separation 15 blocks 09:45–11:15. A 10:50 slot with 30 minutes turnaround overlaps
    /// (10:50 &lt; 11:15 and 11:20 &gt; 09:45); an 11:15 slot does not.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private bool CanAllocateFlightSerie(DateTime[] times, TimeSpan turnaroundTime, Reference standReference, int flightSeparation, CommercialFlightModel[] flights)
    {
        for (int j = 0; j < times.Length; j++)
        {
            if (!Singleton<AirTrafficController>.Instance.CanATCTHandleMoreFlights(times[j].DayOfWeek))
            {
                return false;
            }
        }

        // Check every flight and calculate open slots
        for (int i = 0; i < flights.Length; i++)
        {
            // Entries that are not a FlightModel are skipped, as are inactive flights.
            var flightModel = flights[i] as FlightModel;
            if (flightModel != null && flightModel.isAllocated && !flightModel.isCompleted && !flightModel.isCanceled)
            {
                if (flightModel.assignedStandReferenceID != standReference.referenceID)
                    continue;

                DateTime aircraftDepartureAndSepaTime = flightModel.departureTimeDT.AddMinutes(flightSeparation);
                DateTime aircraftArrivalAndSepaTime = flightModel.arrivalTimeDT.AddMinutes(-flightSeparation);
                for (int j = 0; j < times.Length; j++)
                {
                    // If any date in the series falls on a day ATC cannot handle, the whole series
                    // fails.
                    if(!Singleton<AirTrafficController>.Instance.CanATCTHandleMoreFlights(times[j].DayOfWeek))
                    {
                        return false;
                    }

                    if ((((times[j] < aircraftDepartureAndSepaTime) && (times[j].Add(turnaroundTime) > aircraftArrivalAndSepaTime))))
                    {
                        return false;
                    }


                }
            }

        }
        return true;
    }

    /// <summary>
    /// A single-element array is returned when getAllFlightsInSerie is false or the model is not
    /// recurring.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private DateTime[] GetAllOccuringFlightDates(DateTime firstTime, bool getAllFlightsInSerie, int numberOfFlightsInSerie, bool isReoccuring)
    {
        if (isReoccuring && getAllFlightsInSerie)
        {
            DateTime[] dateTimes = new DateTime[numberOfFlightsInSerie];
            for (int i = 0; i < numberOfFlightsInSerie; i++)
            {
                dateTimes[i] = firstTime.AddDays(i);
            }

            return dateTimes;
        }

        return new DateTime[] { firstTime };
    }
}
