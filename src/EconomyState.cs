using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class EconomyState
{
    // number of items historical economy
    public int recordsToKeep;

    // the current economy representing the current status of the airport
    public Economy currentEconomy;

    // historical economy is data to store records of economies
    // so that we can generate a report, etc...
    [System.NonSerialized] public LinkedList<HistoricalEconomyData> historicalEconomy = new LinkedList<HistoricalEconomyData>();
    public List<HistoricalEconomyData> historicalData = new List<HistoricalEconomyData>();

    public EconomyState(int recordsToKeep)
    {
        this.recordsToKeep = recordsToKeep;
        currentEconomy = new Economy();
    }

    public void RestoreFromSerialization()
    {
        // Saved entries are walked oldest to newest and each goes to the front, so the linked list
        // ends newest first. Entries with a null economy are dropped. The list is not in the file
        // and, with no parameterless constructor, a read-back state starts without it.
        this.historicalEconomy = new LinkedList<HistoricalEconomyData>();
        for (int i = 0; i < this.historicalData.Count; i++)
        {
            if (this.historicalData[i].economy != null)
                this.historicalEconomy.AddFirst(this.historicalData[i]);
        }
        // Rebuilds the list in reverse linked-list order, so historicalData stays oldest first after a
        // load, matching live archiving which appends newest last.
        this.historicalData = this.historicalEconomy.Reverse().ToList();
    }

    // time should represent the currentTime
    public void ArchiveHistoricalData(WorldTime time)
    {
        if (!CanStoreMoreRecords())
        {
            // When full, the oldest record (the tail) is evicted from both collections before the
            // new one is added, so neither grows past recordsToKeep.
            HistoricalEconomyData removeThis = this.historicalEconomy.Last.Value;
            this.historicalEconomy.RemoveLast();
            this.historicalData.Remove(removeThis);
        }

        HistoricalEconomyData data = new HistoricalEconomyData()
        {
            date = new Date()
            {
                hour = time.Hour,
                day = time.Day,
                year = time.Year
            },
            economy = this.currentEconomy
        };

        // Newest goes to the front of the linked list and the end of the list, so the two
        // collections hold opposite orders.
        this.historicalEconomy.AddFirst(data);
        this.historicalData.Add(data);
    }

    public bool CanStoreMoreRecords() { return this.historicalEconomy.Count < this.recordsToKeep; }

    public Economy PreviousEconomy
    {
        get
        {
            // Returns the most recently archived economy, or an empty one when nothing has been
            // archived yet.
            if (this.historicalEconomy.Count > 0) { return this.historicalEconomy.First.Value.economy; }
            return new Economy();
        }
    }

    public Economy AverageEconomy
    {
        get
        {
            Economy returnable = new Economy();
            if (this.historicalData.Count > 0) {
                for (int i = 0; i < this.historicalData.Count; i++)
                {
                    returnable += this.historicalData[i].economy;
                }

                // Sums every stored record, then divides once by the count; with no records the
                // empty Economy comes back and nothing is divided by zero.
                returnable.AverageBy(this.historicalData.Count);

                return returnable;
            }
            return returnable;
        }
    }

    public Economy AgregatedEconomyHistory
    {
        get
        {
            Economy returnable = new Economy();
            for (int i = 0; i < this.historicalData.Count; i++)
            {
                returnable += this.historicalData[i].economy;
            }
            return returnable;
        }
    }
}

[System.Serializable]
public class Date
{
    public int hour;
    public int day;
    public int year;
}

[System.Serializable]
public class HistoricalEconomyData
{
    public Date date;
    public Economy economy;
}
