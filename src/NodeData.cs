/*
 * Holds the per-node bookkeeping of an A*-style search: cost so far, heuristic estimate, closed
 * flag and parent link, with Clear resetting all of it so an instance can be reused.
 */
using System;
using UnityEngine;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using static Enums;
using Nodes;
using Vector3 = UnityEngine.Vector3;
using Task = System.Threading.Tasks.Task;

[Serializable]
public class NodeData<T> where T : class
{
    public int index;
    public int openedBy;
    public int gCost;
    public int hCost;
    public bool closed;
    public T parent;

    /// <summary>
    /// Total estimated cost, for example gCost 10 and hCost 14 give 24.
    /// </summary>
    public int fCost => hCost + gCost;

    public void Clear()
    {
        index = 0;
        openedBy = 0;
        gCost = 0;
        hCost = 0;
        closed = false;
        parent = default;
    }
}
