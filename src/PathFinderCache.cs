/*
 * Stores computed paths keyed by their first and last node, so later requests between the same
 * pair can reuse them. Every public method works under cacheLock. AddToCachedPaths first prunes
 * rarely used entries once the cache grows past MAX_PATHS_BEFORE_CLEAN. Each hit from
 * TryGetCachedPath raises the entry's usage count, which the pruning reads. The dictionary serves
 * lookups and the list gives an indexable sequence for pruning, so both are always changed
 * together.
 */
using Nodes;
using System.Collections.Generic;
using UnityEngine;
using System;

public class PathFinderCache<T> where T : Node
{
    private readonly object cacheLock = new object();
    /// <summary>
    /// Keys are Tuple&lt;T&gt;, which compares the two nodes by reference and in order.
    /// </summary>
    private readonly Dictionary<Tuple<T>, CachedPath<T>> cachedPaths = new Dictionary<Tuple<T>, CachedPath<T>>();
    private readonly List<CachedPath<T>> cachedPathsEnumerable = new List<CachedPath<T>>();
    private const int MAX_PATHS_BEFORE_CLEAN = 10000;
    /// <summary>
    /// Entries used fewer times than this are pruned. It grows by one whenever a pruning pass finds
    /// nothing to remove.
    /// </summary>
    private int minimumUseToClean = 1;

    /// <summary>
    /// Tries to find path between start and targetnode
    /// </summary>
    public CachedPath<T> TryGetCachedPath(T startNode, T targetNode)
    {
        lock (cacheLock)
        {
            cachedPaths.TryGetValue(new Tuple<T>(startNode, targetNode), out CachedPath<T> path);
            // Only hits are counted; a miss returns null.
            path?.IncreaseUsage();
            return path;
        }

    }


    /// <summary>
    /// Tries to add a path to the cached paths
    /// </summary>
    public void AddToCachedPaths(T[] path)
    {
        lock (cacheLock)
        {
            // Pruning runs before the length check, so even a path that is rejected can trigger
            // it.
            CleanPath();
            if (path.Length < 2)
            {
                return;
            }

            Tuple<T> startTargetNodes = new Tuple<T>(path[0], path[path.Length - 1]);

            // For an existing start/target pair, the stored path is kept and the new one is
            // discarded.
            if (!cachedPaths.ContainsKey(startTargetNodes))
            {
                CachedPath<T> pathToAdd = new CachedPath<T>(startTargetNodes.startNode, startTargetNodes.targetNode, path);
                cachedPathsEnumerable.Add(pathToAdd);
                cachedPaths.Add(startTargetNodes, pathToAdd);
            }
        }
    }

    /// <summary>
    /// Removes the specified path from the cached paths
    /// </summary>
    public void RemoveCachedPath(CachedPath<T> cachedPath)
    {
        lock (cacheLock)
        {
            Tuple<T> startTargetNodes = new Tuple<T>(cachedPath.startNode, cachedPath.targetNode);

            cachedPaths.Remove(startTargetNodes);
            // CachedPath does not override Equals, so List.Remove finds the entry by reference
            // with a linear scan.
            cachedPathsEnumerable.Remove(cachedPath);
        }
    }



    /// <summary>
    /// Cleans the paths
    /// </summary>
    private void CleanPath()
    {
        // Called with cacheLock already held. RemoveCachedPath locks again, which the reentrant C#
        // lock allows.
        try {
            // No need to clean the cache, we dont have many paths
            if (cachedPaths.Count <= MAX_PATHS_BEFORE_CLEAN)
            {
                return;
            }

            List<CachedPath<T>> useless = new List<CachedPath<T>>();
            for (int i = 0; i < cachedPathsEnumerable.Count; i++)
            {
                if (cachedPathsEnumerable[i].nbrOfTimesPathUsed >= minimumUseToClean)
                {
                    continue;
                }

                useless.Add(cachedPathsEnumerable[i]);
            }

            // Example: 10,001 entries that were all used at least once, with threshold 1, remove
            // nothing. The threshold becomes 2, and the next add removes those used only once.
            if (useless.Count == 0)
            {
                minimumUseToClean += 1;
            }

            for (int i = 0; i < useless.Count; i++)
            {
                RemoveCachedPath(useless[i]);
            }
        }
        catch(Exception e) {
            Debug.LogError("Error in path cleaning: " + e.StackTrace);
        }
    }
}

public class CachedPath<T> where T : Node
{
    public T startNode;
    public T targetNode;
    public T[] path;
    public int nbrOfTimesPathUsed;
    public CachedPath(T startNode, T targetNode, T[] path)
    {
        this.startNode = startNode;
        this.targetNode = targetNode;
        this.path = path;
        nbrOfTimesPathUsed = 0;
    }

    public void IncreaseUsage()
    {
        nbrOfTimesPathUsed++;
    }
}

public class Tuple<T> where T: Node
{
    public T startNode;
    public T targetNode;

    public Tuple(T startNode, T targetNode)
    {
        this.startNode = startNode;
        this.targetNode = targetNode;
    }

    public override bool Equals(object obj)
    {
        Tuple<T> tuple = obj as Tuple<T>;
        // Casting to object forces a reference comparison, so two distinct node objects at the
        // same spot are different keys.
        if ((object)tuple.startNode == (object)startNode && (object)tuple.targetNode == (object)targetNode)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public override int GetHashCode()
    {
        // The sum ignores order, so (A,B) and (B,A) hash alike, but Equals still tells them apart.
        return startNode.GetHashCode() + targetNode.GetHashCode();
    }
}
