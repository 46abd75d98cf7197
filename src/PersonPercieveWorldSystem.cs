/*
 * Runs a per-frame coroutine that turns each subscribed passenger's flight state into permission
 * flags and activity interrupts. It sets what the passenger may do, whether they should leave the
 * airport, and whether to break or cancel the current activity. Changes reach the passenger only
 * through the subscriber's delegates: onBreakActivity, onCancelActivity, and
 * activityNotRecentlyFailed, which keeps a recently failed activity from being forced again
 * straight away. Registration follows the same scheme as the time system: a dictionary keyed by
 * reference bytes that blocks duplicates, and an indexed array that the coroutine walks over
 * several frames after loading completes. It reads shouldGoToGate, which PersonPercieveTimeSystem
 * sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Enums;

public class PersonPercieveWorldSystem : MonoBehaviour
{
    /// <summary>
    /// Public copy of the array length, refreshed every pass.
    /// </summary>
    public int count;
    private static readonly Dictionary<byte[], PersonPercieveWorldData> percieveWorldDataDict = new Dictionary<byte[], PersonPercieveWorldData>(new ByteEqualityComparer());
    /// <summary>
    /// Shared by every instance of this component through static storage. Entries enter only via
    /// SubscribeToSystem.
    /// </summary>
    private static readonly DynamicSimpleArray<PersonPercieveWorldData> percieveWorldDataArray = new DynamicSimpleArray<PersonPercieveWorldData>(64);
 
    private void Start()
    {
        StartCoroutine(PercieveWorld());
    }

    private IEnumerator PercieveWorld()
    {
        // Passengers are not judged until saved game data has finished loading.
        while (!SaveLoadGameDataController.loadComplete) { yield return null;  }

        while (true)
        {
            // Unlike the time system, this count comes from the array length rather than the
            // dictionary.
            int count = percieveWorldDataArray.Length;

            this.count = count;

            if (count == 0) { yield return null; continue; }

            int counter = 0;
            // Batch size for Utils.CheckCounter. For example, 180 passengers give 180 / 60 = 3,
            // while fewer than 60 give 0.
            int maxCount = count / 60;

            for (int i = 0; i < percieveWorldDataArray.Length; i++)
            {
                // These flags are reset for each passenger and acted on only after all the checks.
                // That way one passenger triggers at most one break and one cancel per pass.
                bool breakingActivity = false;
                bool cancelingActivity = false;

                PersonPercieveWorldData percieveWorldData = percieveWorldDataArray.array[i];
                PassengerModel passengerModel = percieveWorldData.passengerModel;

                // Skipped passengers continue before the counter check at the bottom, so they do
                // not count toward the batch.
                if (passengerModel.ignoreActivityExecution) 
                {
                    continue; 
                }

                CommercialFlightModel flightModel = passengerModel.CurrentFlight;
                if (passengerModel.isAtAirport)
                {
                    if (passengerModel.CurrentFlight != null)
                    {
                        // The three leave conditions are checked in order, and the first match
                        // sets shouldLeaveAirport. A passenger who is checking in is spared when
                        // check-in closes. This code never resets the flag to false.
                        if (passengerModel.travelDirection == TravelDirection.Departure)
                        {
                            // HAS OFFICIALLY FULLY DEPARTED
                            if (flightModel.isCompleted)
                            {
                                passengerModel.shouldLeaveAirport = true;
                            }
                            // CHECKIN HAS CLOSED
                            // Person hasn't checked in and isn't in the process of checking in
                            else if (flightModel.checkinClosed && !passengerModel.isCheckedIn && !passengerModel.isCheckingIn)
                            {
                                passengerModel.shouldLeaveAirport = true;
                            } 
                            // BOARDING WINDOW HAS CLOSED AND PERSON HASN'T BOARDED
                            else if (flightModel.boardingClosed && !passengerModel.hasBoarded)
                            {
                                passengerModel.shouldLeaveAirport = true;
                            }

                            if (passengerModel.shouldLeaveAirport)
                            {
                                // A leaving passenger loses every departure permission, so no
                                // later pass can send them back to check-in, security, the gate or
                                // boarding.
                                passengerModel.isAllowedToCheckIn = false;
                                passengerModel.isAllowedToPassSecurity = false;
                                passengerModel.canGoToGate = false;
                                passengerModel.shouldGoToGate = false;
                                passengerModel.isAllowedToBoard = false;

                                // The passenger's activity is interrupted so they can head out,
                                // unless leaving the secure zone failed recently.
                                if (percieveWorldData.activityNotRecentlyFailed(PassengerActivity.LeavingSecureZone))
                                {
                                    breakingActivity = true;
                                }

                                // A passenger mid-check-in or mid-boarding has that activity
                                // cancelled with a short reason string.
                                if (passengerModel.currentActivity == PassengerActivity.CheckingIn)
                                {
                                    percieveWorldData.onCancelActivity("closed (C1)");
                                }
                                else if (passengerModel.currentActivity == PassengerActivity.BoardingAircraft)
                                {
                                    percieveWorldData.onCancelActivity("closed (B1)");
                                }
                                
                            }
                            else
                            {
                                // Check-in permission follows the flight's check-in state on every
                                // pass, so it can turn both on and off.
                                passengerModel.isAllowedToCheckIn = flightModel.isCheckingIn;

                                if (passengerModel.isCheckedIn)
                                {
                                    // Once checked in, the passenger may pass security. Gate and
                                    // boarding permission then follow the flight's stand
                                    // assignment and boarding state on every pass.
                                    passengerModel.isAllowedToPassSecurity = true;
                                    passengerModel.canGoToGate = flightModel.StandIsAssigned;
                                    passengerModel.isAllowedToBoard = flightModel.IsBoarding;
                                }
                                
                                if (passengerModel.isAllowedToCheckIn)
                                {
                                    if (!passengerModel.isCheckedIn)
                                    {
                                        // A passenger allowed to check in but not yet checked in
                                        // is interrupted toward check-in. This is skipped if
                                        // check-in failed recently.
                                        if (percieveWorldData.activityNotRecentlyFailed(PassengerActivity.CheckingIn))
                                        {
                                            breakingActivity = true;
                                        }
                                    }
                                }

                                if (passengerModel.shouldGoToGate)
                                {
                                    // When shouldGoToGate is set, a queueing passenger who is
                                    // eating or shopping has that activity cancelled rather than
                                    // broken. This also blocks the gate and boarding break below
                                    // for this pass.
                                    if (passengerModel.isQueueing)
                                    {
                                        if (passengerModel.currentActivity == PassengerActivity.Eating || passengerModel.currentActivity == PassengerActivity.Shopping)
                                        {
                                            cancelingActivity = true;
                                        }
                                    }

                                    if (!cancelingActivity)
                                    {
                                        // Not yet at the gate means interrupt toward the gate. A
                                        // passenger already at the gate is interrupted only when
                                        // boarding is allowed and boarding has not failed
                                        // recently.
                                        if (!passengerModel.isAtGate)
                                        {
                                            breakingActivity = true;
                                        }
                                        else
                                        {
                                            if (passengerModel.isAllowedToBoard)
                                            {
                                                if (percieveWorldData.activityNotRecentlyFailed(PassengerActivity.BoardingAircraft))
                                                {
                                                    breakingActivity = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (passengerModel.travelDirection == TravelDirection.Arrival)
                        {
                            // Arrivals never get departure permissions.
                            passengerModel.isAllowedToCheckIn = false;
                            passengerModel.isAllowedToPassSecurity = false;
                            passengerModel.canGoToGate = false;
                            passengerModel.shouldGoToGate = false;
                            passengerModel.isAllowedToBoard = false;

                            if (passengerModel.hasBaggageToClaim)
                            {
                                // With no baggage claim area assigned, the claim flag is dropped,
                                // so the passenger stops waiting for baggage.
                                if (flightModel.BaggageClaimArea == null)
                                {
                                    passengerModel.hasBaggageToClaim = false;
                                }
                                else if (flightModel.cargoHasArrivedToCargoClaimArea)
                                {
                                    // Baggage is claimed only after the cargo has arrived. A
                                    // passenger already claiming is not interrupted again.
                                    if (percieveWorldData.activityNotRecentlyFailed(PassengerActivity.ClaimingBaggage))
                                    {
                                        if (passengerModel.currentActivity != PassengerActivity.ClaimingBaggage)
                                        {
                                            breakingActivity = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A passenger at the airport with no current flight loses all permissions
                        // and any baggage claim. They are told to leave unless they are a visitor.
                        passengerModel.isAllowedToCheckIn = false;
                        passengerModel.isAllowedToPassSecurity = false;
                        passengerModel.canGoToGate = false;
                        passengerModel.shouldGoToGate = false;
                        passengerModel.isAllowedToBoard = false;
                        passengerModel.hasBaggageToClaim = false;

                        passengerModel.shouldLeaveAirport = !passengerModel.isVisitor;
                    }
                }

                if (breakingActivity)
                {
                    // The break is invoked before the cancel. Both can run in one pass when the
                    // check-in break and the eating or shopping cancel apply together.
                    percieveWorldData.onBreakActivity.Invoke();
                }

                if (cancelingActivity)
                {
                    percieveWorldData.onCancelActivity("urgent go to gate");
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
    /// Subscription entry linking a passenger to its registry key and to the delegates this system
    /// uses to query and interrupt the passenger's activity.
    /// </summary>
    public class PersonPercieveWorldData : IIndexable
    {
        public byte[] referenceBytes;
        public PassengerModel passengerModel;
        public Func<PassengerActivity, bool> activityNotRecentlyFailed;
        public Action onBreakActivity;
        public Action<string> onCancelActivity;

        public IndexWrapper indexWrapper;

        /// <summary>
        /// Updates the stored index only for the array whose ID the wrapper already holds.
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

    public static void SubscribeToSystem(PersonPercieveWorldData percieveWorldData)
    {
        // Subscribing again with equal reference bytes is ignored.
        if (!percieveWorldDataDict.ContainsKey(percieveWorldData.referenceBytes))
        {
            percieveWorldDataDict.Add(percieveWorldData.referenceBytes, percieveWorldData);
            percieveWorldData.indexWrapper = percieveWorldDataArray.Add(percieveWorldData);
        }
    }

    /// <summary>
    /// Removes the entry from both collections by its own key and wrapper, without first checking
    /// that it was subscribed.
    /// </summary>
    public static void UnSubscribeFromSystem(PersonPercieveWorldData percieveWorldData)
    {
        percieveWorldDataDict.Remove(percieveWorldData.referenceBytes);
        percieveWorldDataArray.Remove(percieveWorldData.indexWrapper);
    }

    public static void UnSubscribeFromSystem(Reference reference)
    {
        PersonPercieveWorldData percieveWorldData;

        // Looks up the entry by reference first, so an unsubscribed reference does nothing.
        if (percieveWorldDataDict.TryGetValue(reference.referenceBytes, out percieveWorldData))
        {
            UnSubscribeFromSystem(percieveWorldData);
        }
    }

    /// <summary>
    /// Clears both collections together so the dictionary and the array stay in step.
    /// </summary>
    public static void ClearSystem()
    {
        percieveWorldDataDict.Clear();
        percieveWorldDataArray.Clear();
    }

    #endregion
}
