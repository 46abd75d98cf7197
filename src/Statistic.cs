using System.Collections.Generic;

/// <summary>
/// A sampled log of one statistic. A new entry is reported every updateInterval time units; once
/// the log holds maxNbrOfEntries, each new entry drops the oldest one.
/// </summary>
public class Statistic
{
    public Enums.StatisticType statisticType;
    public Enums.TimeUnit updateTimeUnit;
    public int updateInterval;
    public int maxNbrOfEntries;
    public Enums.ValueCharge valueCharge;

    /// <summary>
    /// Set by the first reported entry.
    /// </summary>
    public bool hasBeenUpdated;

    private List<float> statisticEntries;

    public Statistic(Enums.StatisticType statisticType, Enums.TimeUnit updateTimeUnit, int updateInterval, int maxNbrOfEntries, Enums.ValueCharge valueCharge)
    {
        this.statisticType = statisticType;
        this.updateTimeUnit = updateTimeUnit;
        this.updateInterval = updateInterval;
        this.maxNbrOfEntries = maxNbrOfEntries;
        this.valueCharge = valueCharge;
        statisticEntries = new List<float>(maxNbrOfEntries);
    }

    public void ReportStatisticEntry(float value)
    {
        statisticEntries.Add(value);
        if (statisticEntries.Count > maxNbrOfEntries)
        {
            statisticEntries.RemoveAt(0);
        }
        hasBeenUpdated = true;
    }

    /// <summary>
    /// Oldest entry first.
    /// </summary>
    public float[] GetStatisticEntries()
    {
        return statisticEntries.ToArray();
    }
}
