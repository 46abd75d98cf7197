/*
 * Stats source that updates a stat, fetches stats as an enumerator, and tracks receipt.
 */
using System.Collections;
using System.Collections.Generic;

public interface ISubjectAchievement
{
    bool StatsRecieved { get; set; }
    void UpdateStat(string id, int value, bool verified);
    IEnumerator GetStats();
}
