/*
 * Runs a per-frame background coroutine that works out time-based passenger intentions. For
 * departures it sets the gate and running flags as boarding approaches, and for arrivals it drops
 * baggage that stays unclaimed too long. Passengers join through the static Subscribe/UnSubscribe
 * methods. These keep a dictionary keyed by reference bytes, which blocks duplicates, and an
 * indexed array that the coroutine walks. The walk is spread over several frames. The coroutine
 * does nothing until SaveLoadGameDataController.loadComplete is set. The shouldGoToGate flag set
 * here is read by PersonPercieveWorldSystem.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class PersonPercieveTimeSystem : MonoBehaviour
{
    /// <summary>
    /// Public copy of the subscriber count, refreshed at the start of every pass. Nothing in this
    /// class reads it back.
    /// </summary>
    public int count;
    /// <summary>
    /// Static, so every instance of this component shares one registry, and it outlives the
    /// component. The custom comparer decides when two byte arrays count as the same key.
    /// </summary>
    private static readonly Dictionary<byte[], PersonPercieveTimeData> percieveTimeDataDict = new Dictionary<byte[], PersonPercieveTimeData>(new ByteEqualityComparer());
    /// <summary>
    /// The coroutine iterates this array, while the dictionary above only guards against duplicates
    /// and lets a passenger be found by its Reference.
    /// </summary>
    private static readonly DynamicSimpleArray<PersonPercieveTimeData> percieveTimeDataArray = new DynamicSimpleArray<PersonPercieveTimeData>(64);
    private void Start()
    {
        StartCoroutine(PercieveTime());
    }

    private IEnumerator PercieveTime()
    {
        // Waiting for the load ensures no passenger is judged against state that is still being
        // restored.
        while (!SaveLoadGameDataController.loadComplete) { yield return null; }

        while (true)
        {
            int percieveTimeCount = percieveTimeDataDict.Count;

            count = percieveTimeCount;

            // With no subscribers the loop just waits one frame and checks again.
            if (percieveTimeCount == 0) { yield return null; continue; }

            int counter = 0;
            // Sets the batch size that Utils.CheckCounter compares the running counter against
            // before the coroutine yields a frame. For example, 250 subscribers give 250 / 100 =
            // 2, while fewer than 100 give 0.
            int maxCount = percieveTimeCount / 100;

            // The time is read once per pass, so every passenger in a pass is compared to the same
            // moment, even if the pass spans several frames.
            DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();

            for (int i = 0; i < percieveTimeDataArray.Length; i++)
            {
                PersonPercieveTimeData percieveTimeData = percieveTimeDataArray.array[i];

                // The array can hold null slots. These still advance the counter, so empty slots
                // also spread the work across frames.
                if (percieveTimeData == null) 
                {
                    if (Utils.CheckCounter(ref counter, maxCount))
                    {
                        yield return null;
                    }

                    continue; 
                }

                PassengerModel passengerModel = percieveTimeData.passengerModel;

                if (passengerModel == null || passengerModel.ignoreActivityExecution) 
                {
                    if (Utils.CheckCounter(ref counter, maxCount))
                    {
                        yield return null;
                    }

                    continue; 
                }

                if (passengerModel.isAtAirport)
                {
                    CommercialFlightModel flightModel = passengerModel.CurrentFlight;
                    
                    if (flightModel != null)
                    {
                        if (passengerModel.travelDirection == Enums.TravelDirection.Departure)
                        {
                            // Departing passengers who are not checked in, or whose boarding has
                            // closed, are left unchanged.
                            if (flightModel.boardingClosed || !passengerModel.isCheckedIn)
                            {
                                if (Utils.CheckCounter(ref counter, maxCount))
                                {
                                    yield return null;
                                }

                                continue;
                            }

                            if (flightModel.boardingInProgress)
                            {
                                DateTime boardingOpenTime = flightModel.BoardingOpenTime;
                                // A positive value means boarding opens later than now. For
                                // example, if it opens 20 minutes ahead, t is 20, so
                                // shouldGoToGate is set but shouldRun is not; at 5 minutes both
                                // are set. This code only ever sets these flags to true.
                                TimeSpan t = boardingOpenTime - currentTime;

                                if (t.TotalMinutes <= 30f)
                                {
                                    passengerModel.shouldGoToGate = true;
                                }

                                if (t.TotalMinutes <= 10f)
                                {
                                    passengerModel.shouldRun = true;
                                }
                            }
                            
                        }
                        else if (passengerModel.travelDirection == Enums.TravelDirection.Arrival)
                        {
                            // Only arrivals that have an arrival time recorded are aged. A
                            // passenger who is already claiming baggage is left alone.
                            if (passengerModel.timeArrivedAtAirport != null)
                            {
                                TimeSpan timeSinceArrival = currentTime - passengerModel.timeArrivedAtAirport.Time;

                                if (passengerModel.hasBaggageToClaim && passengerModel.currentActivity != Enums.PassengerActivity.ClaimingBaggage)
                                {
                                    // hasn't boarded a cargo vehicle (GROUND SERVICE).
                                    if (!flightModel.cargoHasArrivedToCargoClaimArea)
                                    {
                                        // If the cargo never reached the claim area, baggage is
                                        // given up after 8 hours. Once the cargo has arrived, the
                                        // passenger is allowed 12 hours.
                                        if (timeSinceArrival.TotalHours >= 8d)
                                        {
                                            // Clearing the flag before calling the callback means
                                            // the removal runs once, because later passes fail the
                                            // hasBaggageToClaim test.
                                            passengerModel.hasBaggageToClaim = false;
                                            percieveTimeData.removeUnclaimedPassengerBaggage.Invoke();
                                        }
                                    }
                                    else if (timeSinceArrival.TotalHours >= 12d)
                                    {
                                        passengerModel.hasBaggageToClaim = false;
                                        percieveTimeData.removeUnclaimedPassengerBaggage.Invoke();
                                    }
                                }
                            }
                        }
                    }
                }  

                if (Utils.CheckCounter(ref counter, maxCount))
                {
                    yield return null;
                }
            }

            yield return null;
        }    
    }

    /// <summary>
    /// Subscription entry that ties a passenger to its registry key and to the callback that
    /// removes its unclaimed baggage.
    /// </summary>
    public class PersonPercieveTimeData : IIndexable
    {
        public byte[] referenceBytes;
        public PassengerModel passengerModel;
        public Action removeUnclaimedPassengerBaggage;

        public IndexWrapper indexWrapper;

        /// <summary>
        /// Accepts a new slot only when the given array ID matches the wrapper's ArrayID, so a call
        /// from a different array leaves the stored index alone.
        /// </summary>
        public void SwapIndex(Guid arrayHashCode, int newIndex)
        {
            if (indexWrapper.ArrayID == arrayHashCode)
            {
                indexWrapper.Index = newIndex;
            }
        }
    }

    #region Management

    public static void SubscribeToSystem(PersonPercieveTimeData percieveTimeData)
    {
        // A second subscription with equal reference bytes is ignored, so the first entry and its
        // indexWrapper stay in place.
        if (!percieveTimeDataDict.ContainsKey(percieveTimeData.referenceBytes))
        {
            percieveTimeDataDict.Add(percieveTimeData.referenceBytes, percieveTimeData);
            // The wrapper returned by Add is kept, because removing the entry from the array later
            // requires it.
            percieveTimeData.indexWrapper = percieveTimeDataArray.Add(percieveTimeData);
        }
    }

    public static void UnSubscribeFromSystem(PersonPercieveTimeData percieveTimeData)
    {
        // Removes the entry from both collections by its own key and wrapper, without first
        // checking that it was subscribed.
        percieveTimeDataDict.Remove(percieveTimeData.referenceBytes);
        percieveTimeDataArray.Remove(percieveTimeData.indexWrapper);
    }

    public static void UnSubscribeFromSystem(Reference reference)
    {
        PersonPercieveTimeData percieveTimeData;

        // The entry is looked up by its bytes first, so an unknown reference is a no-op.
        if (percieveTimeDataDict.TryGetValue(reference.referenceBytes, out percieveTimeData))
        {
            UnSubscribeFromSystem(percieveTimeData);
        }
    }

    public static void ClearSystem()
    {
        // Both collections are emptied together so they stay consistent with each other.
        percieveTimeDataDict.Clear();
        percieveTimeDataArray.Clear();
    }

    #endregion
}
