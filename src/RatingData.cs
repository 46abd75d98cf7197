using System;
using UnityEngine;

/// <summary>
/// Ring buffer of the last MAX_RATING_ENTRIES reported values, averaged to give a rolling rating.
/// </summary>
public class RatingData
{
    //Boolean to check whether the rating regresses
    public bool ratingRegresses;

    //The values of each flight
    private float[] ratingEntries;

    //The rating index - an index to which value is being evaluated
    private int ratingIndex;

    //Bool to tell whether the method should check every single value in the array, or if it should not pass the index
    private bool calcAllRatingEntries;
    
    //The max number of rating values to store
    private int MAX_RATING_ENTRIES;

    //Bool to tell the importance level of this indicator
    public bool isMinor; 
    
    public Enums.RatingType RatingType { get; }

    /// <summary>
    /// MAX_RATING_ENTRIES must be positive, since it sizes the buffer and acts as the divisor once
    /// the buffer is full.
    /// </summary>
    public RatingData(Enums.RatingType ratingType, int MAX_RATING_ENTRIES, bool isMinor = true, bool ratingRegresses = true)
    {
        this.RatingType = ratingType;
        this.ratingRegresses = ratingRegresses;

        ratingEntries = new float[MAX_RATING_ENTRIES];
        ratingIndex = 0;
        calcAllRatingEntries = false;
        this.MAX_RATING_ENTRIES = MAX_RATING_ENTRIES;
        this.isMinor = isMinor;
    }

    /// <summary>
    /// Writes a value directly at the given slot. The index must be within the buffer.
    /// </summary>
    public void SetInitialRatingValue(int index, float value)
    {
        //Validate that the rating value input is correct before setting it.
        Singleton<AirportRatingManager>.Instance.ValidateRatingValue(ref value);

        this.ratingEntries[index] = value;
        // The post-increment changes only the local copy, so ratingIndex ends equal to index,
        // marking the last written slot.
        this.ratingIndex = index++;
    }

    /// <summary>
    /// The index is advanced before writing, so slot 0 is first written on the wrap. Before the
    /// first wrap, entries start at slot 1, and slot 0 keeps whatever was there before (0 or an
    /// initial value).
    /// </summary>
    public void ReportRatingEntry(float value)
    {
        //Validate that the rating value input is correct before setting it.
        Singleton<AirportRatingManager>.Instance.ValidateRatingValue(ref value);

        // With MAX of 3, reports write slots 1 and 2, then wrap to 0. From then on all three slots
        // are averaged.
        ratingIndex++;

        //First time reaching the limit
        if(!calcAllRatingEntries && ratingIndex == MAX_RATING_ENTRIES)
        {
            calcAllRatingEntries = true;
            ratingIndex = 0;

        } else if(ratingIndex == MAX_RATING_ENTRIES) //Reset to the beginning of the array, now all indexes count towards the average instead of just index 0-ratingIndex
        {
            ratingIndex = 0;
        }

        ratingEntries[ratingIndex] = value;
    }

    /// <summary>
    /// Before the first wrap, this averages slots 0 through ratingIndex inclusive, so slot 0 is
    /// included even if it was never reported. After the wrap, it averages the whole buffer.
    /// </summary>
    public float UpdateCurrentRating()
    {
        float sum = 0;

        for(int i = 0; i < ratingEntries.Length; i++)
        {
            //If we are not calculating all of the entries, and we've passed the ratingIndex value, then break the loop.
            if (!calcAllRatingEntries)
            {
                if (i > ratingIndex)
                {
                    break;
                }
            }

            sum += ratingEntries[i];
        }

        //If we are not calculating all of the entries, then that means there are not enough numbers to divide by.
        if (!calcAllRatingEntries)
        {
            // For example, slots 0.0, 0.6 and 0.9 with ratingIndex 2 give 1.5 / 3 = 0.5.
            return sum / (ratingIndex + 1);
        } else //Else, just divide by the max value.
        {
            return sum / MAX_RATING_ENTRIES;
        }
    }

    /// <summary>
    /// Re-clamps every stored entry in place, for example after the valid range changes or after
    /// loading.
    /// </summary>
    public void ValidateRatingEntries()
    {
        //Clamp all ratingEntries
        for(int i = 0; i < ratingEntries.Length; i++)
        {
            Singleton<AirportRatingManager>.Instance.ValidateRatingValue(ref ratingEntries[i]);
        }
    }

    public void PrintEntries()
    {
        Debug.Log("[RATING DATA]: Printing " + ratingEntries.Length + " entries for " + RatingType.ToString() + "!");
        for (int i = 0; i < ratingEntries.Length; i++)
        {
            Debug.Log(ratingEntries[i]);
        }
    }
}
