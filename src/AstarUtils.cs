/*
 * Plain data types for path finding. PathFindingStatistics folds per-search
 * PathCalculationStatisticsPerson values into running totals and averages. PathResult<T> and
 * PathResultPerson carry a finished path and its success flag back to the requester's callback,
 * and PathResultPerson can append another result's path to its own.
 */
using System;
using UnityEngine;

[Serializable]
public struct PathFindingStatistics
{
    public int totalCalculatedPaths;
    public int totalDetailedPaths;

    public int totalCachedPaths;
    /// <summary>
    /// Sum of detailed and cached paths, used as the denominator of cachedPercentage.
    /// </summary>
    private int TotalPaths => totalDetailedPaths + totalCachedPaths;
    [Space]
    public float averageCalcTime;
    public float averageDetailTime;

    [HideInInspector]
    public float totalCalcTime;
    public float cachedPercentage;

    public PathFindingStatistics(int start)
    {
        // Every field starts at zero.
        totalCalculatedPaths = 0;
        totalDetailedPaths = 0;
        totalCachedPaths = 0;
        averageCalcTime = 0f;
        averageDetailTime = 0f;
        totalCalcTime = 0f;
        cachedPercentage = 0f;
    }


    public void UpdateStatistics(PathCalculationStatisticsPerson statisticsToAdd)
    {
        // Failed searches are ignored entirely. Example: two successful searches of 10 ms and 20
        // ms give totalCalcTime 30, totalCalculatedPaths 2 and averageCalcTime 15.
        if (!statisticsToAdd.successful)
        {
            return;
        }

        totalCalcTime += (float)statisticsToAdd.totalTime;
        totalDetailedPaths += statisticsToAdd.detailedPathsUsed;
        totalCachedPaths += statisticsToAdd.cachedPathsUsed;
        totalCalculatedPaths += 1;

        // Average calcTime
        if (totalCalculatedPaths > 0)
        {
            averageCalcTime = totalCalcTime / (float)totalCalculatedPaths;
        }


        // Average detail time
        if (totalDetailedPaths > 0)
        {
            // Divides the whole calculation time by the number of detailed paths.
            averageDetailTime = totalCalcTime / (float)totalDetailedPaths;
        }

        // Cached percentage
        if (TotalPaths > 0)
        {
            // A fraction from 0 to 1, not a percent: 3 cached paths and 1 detailed path give 0.75.
            cachedPercentage = (float)totalCachedPaths / TotalPaths;
        }
    }

    public void ResetStatistics()
    {
        // Clears the call count, the time total and the cached count. The detailed count, both
        // averages and cachedPercentage keep their values.
        totalCalculatedPaths = 0;
        averageCalcTime = 0f;
        totalCalcTime = 0f;
        totalCachedPaths = 0;
    }
}

/// <summary>
/// Can not use ref types in lists, dictonaries etc so there are no reference to person node or transition data here.
/// </summary>
public struct PathResult<T> where T : Nodes.Node
{
    public T[] path;
    public bool success;
    public Action<T[], bool> callback;
    public PathCalculationStatisticsPerson pathCalculationStatistics;
    public PathResult(T[] path, bool success, Action<T[], bool> callback, PathCalculationStatisticsPerson pathCalculationStatistics)
    {
        this.path = path;
        this.success = success;
        this.callback = callback;
        this.pathCalculationStatistics = pathCalculationStatistics;
    }

    public PathResult(T[] path, bool success, Action<T[], bool> callback)
    {
        this.path = path;
        this.success = success;
        this.callback = callback;
        // Only the success flag is filled in here; times and path counts stay zero.
        pathCalculationStatistics = new PathCalculationStatisticsPerson
        {
            successful = success
        };
    }

    public void Callback()
    {
        // The delegate is invoked directly, so a result built without a callback throws here.
        callback(path, success);
    }
}

public struct PathResultPerson
{
    public Nodes.PersonNode startNode;
    public Nodes.PersonNode targetNode;
    public Nodes.PersonNode[] path;
    public bool success;
    public bool saveToCache;
    public bool shouldAttemptNewSearch;
    public Action<Nodes.PersonNode[], bool> callback;
    public Action<string> log;
    public PathCalculationStatisticsPerson pathCalculationStatistics;
    public Enums.PathFindingType pathFindingType;
    public PersonPermissions permissions;
    public GenericArea startArea;
    public GenericArea targetArea;
    public System.Collections.Generic.List<FloorTransitionData> reachableTransitionsFromStart;

    /// <summary>
    /// Merging result from A to result of B
    /// </summary>
    public void MergeResult(PathResultPerson otherResult)
    {
        // Appends otherResult's path after this one without dropping a shared junction node, so
        // [a,b] merged with [b,c] gives [a,b,b,c]. Both paths must be non-null. Because this is a
        // struct method, it changes only the copy it is called on.
        Nodes.PersonNode[] nodes = new Nodes.PersonNode[path.Length + otherResult.path.Length];
        path.CopyTo(nodes, 0);
        otherResult.path.CopyTo(nodes, path.Length);

        path = nodes;
    }
}

public struct PathCalculationStatisticsPerson
{
    public bool successful;
    public double totalTime;
    public double detailedTime;
    public int cachedPathsUsed;
    public int detailedPathsUsed;
    public void AddStatistics(PathCalculationStatisticsPerson otherStatistics, int cachedPaths, int detailCount)
    {
        // detailedTime accumulates, but the two counts are overwritten with the given totals
        // rather than added. totalTime and successful are left unchanged.
        detailedTime += otherStatistics.detailedTime;
        cachedPathsUsed = cachedPaths;
        detailedPathsUsed = detailCount;
    }
    public void Clear()
    {
        // successful is not cleared.
        totalTime = 0;
        detailedTime = 0;
        detailedPathsUsed = 0;
        cachedPathsUsed = 0;
    }
}
