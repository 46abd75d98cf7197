/*
 * Keeps a static registry of persons' Needs, looked up by reference bytes and iterated through a
 * compact array. One coroutine waits for loading to complete, then, while updating is toggled on,
 * lowers or raises every registered need and reports through each entry's callback. Large
 * registries are spread across frames, and small ones wait a random medium interval between
 * passes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the update of a people's needs!
/// </summary>
public class PersonNeedUpdateSystem : MonoBehaviour
{
    #region Public Variables



    #endregion

    #region Private Variables

    /// <summary>
    /// Subscribe and unsubscribe change both collections together: the dictionary gives lookup and
    /// duplicate detection, the array gives iteration and index wrappers.
    /// </summary>
    private static readonly Dictionary<byte[], PersonNeedData> needDataDict = new Dictionary<byte[], PersonNeedData>(new ByteEqualityComparer());
    private static readonly DynamicSimpleArray<PersonNeedData> needDataArray = new DynamicSimpleArray<PersonNeedData>(64);
    private static bool shouldUpdateNeeds = false;

    #endregion

    public class PersonNeedData : IIndexable
    {
        public byte[] referenceBytes;
        public Needs needs;
        public Action<bool, bool> updateNeedsCallback;
        public IndexWrapper indexWrapper;

        /// <summary>
        /// Updates the stored index only when the Guid matches the wrapper's ArrayID, so a call
        /// made for another array leaves this entry unchanged.
        /// </summary>
        public void SwapIndex(Guid arrayHashCode, int newIndex)
        {
            if (indexWrapper.ArrayID == arrayHashCode)
            {
                indexWrapper.Index = newIndex;
            }
        }
    }
    public int count;

    private void Start()
    {
        StartCoroutine(UpdateNeeds());
    }

    public static void ToggleUpdateNeeds(bool status)
    {
        shouldUpdateNeeds = status;
    }

    IEnumerator UpdateNeeds()
    {
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }

        while (true)
        {
            if (shouldUpdateNeeds)
            {
                var length = needDataArray.Length;
                count = length;
                if (length == 0)
                {
                    yield return null;
                    continue;
                }

                // One set of reducers is drawn per pass and shared by every entry in it, so all
                // persons in a pass change by the same amounts.
                var energyReducer = Utils.RandomRangeF(0.0012f, 0.0016f);
                var hungerReducer = Utils.RandomRangeF(0.0012f, 0.0024f);
                var bladderReducer = Utils.RandomRangeF(0.0024f, 0.0027f);
                var funReducer = Utils.RandomRangeF(0.0016f, 0.0028f);

                var counter = 0;
                // Passed to Utils.CheckCounter to spread the pass over frames; 600 entries give
                // 10, fewer than 60 give 0.
                var maxCount = length / 60;

                // The bound is re-read each step rather than taken from length, since entries may
                // be added or removed while the pass is suspended.
                for (int i = 0; i < needDataArray.Length; i++)
                {
                    try
                    {
                        var data = needDataArray.array[i];
                        if (data.needs.isRestingAtHome == false)
                        {
                            data.needs.Energy -= energyReducer;
                            data.needs.Hunger -= hungerReducer;
                            data.needs.Bladder -= bladderReducer;
                            // With funReducer 0.002 a passenger loses 0.01 fun and an employee
                            // 0.002; resting entries below regain fun without the multiplier.
                            data.needs.Fun -= funReducer * data.needs.funReductionMultiplier;
                        }
                        else
                        {
                            data.needs.Energy += energyReducer;
                            data.needs.Bladder += bladderReducer;
                            data.needs.Hunger += hungerReducer;
                            data.needs.Fun += funReducer;
                        }
                        
                        // With other needs high, hunger 0.2 gives (true, false) and hunger 0.08
                        // gives (true, true), since any critical value also lies under the urgent
                        // threshold.
                        if (data.needs.IsInNeedOfBathroom || 
                            data.needs.IsHungry || 
                            data.needs.IsTired ||
                            data.needs.IsBored)
                        {
                            data.updateNeedsCallback(true, data.needs.NeedIsCritical);
                        }
                        else
                        {
                            data.updateNeedsCallback(false, false);
                        }
                    }
                    catch (Exception e) 
                    {
                        // A failure for one entry is logged and the loop moves on to the next.
                        Debug.LogError("[Person update needs system] ERROR: Exception in person update needs system (1)! Stack: " + e.StackTrace);
                    }

                    if (Utils.CheckCounter(ref counter, maxCount))
                    {
                        yield return null;
                    }
                }

                if (length <= 60)
                {
                    yield return Utils.RandomMediumWaitForSeconds;
                }
            }

            yield return null;
        }
    }

    public static void SubscribeToSystem(PersonNeedData needData)
    {
        // A second subscription with the same reference bytes is ignored, and its indexWrapper is
        // left unset.
        if (needDataDict.ContainsKey(needData.referenceBytes) == false)
        {
            needDataDict.Add(needData.referenceBytes, needData);
            needData.indexWrapper = needDataArray.Add(needData);
        }
    }

    private static void UnSubscribeFromSystem(PersonNeedData needData)
    {
        needDataDict.Remove(needData.referenceBytes);
        needDataArray.Remove(needData.indexWrapper);
    }

    public static void UnSubscribeFromSystem(Reference reference)
    {
        PersonNeedData personNeedData;
        if(needDataDict.TryGetValue(reference.referenceBytes, out personNeedData))
        {
            UnSubscribeFromSystem(personNeedData);
        }
    }

    public static void ClearSystem()
    {
        needDataDict.Clear();
        needDataArray.Clear();
    }
}
