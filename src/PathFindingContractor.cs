/*
 * Finds a walking path between two world positions with a bidirectional A* search over PersonNode
 * graphs. StartPathFinder first snaps each position to a usable node with GetNearestNode, a
 * breadth-first search. It then expands one node from the start heap and one from the end heap in
 * turn through CheckNeighbours. The search state is written onto the nodes themselves (gCost,
 * hCost, parent, openedBy, closed), and every touched node is logged in expandedNodes so that
 * state can be cleared afterwards. When one side reaches a node opened by the other, BiRetracePath
 * joins the two parent chains into waypoints. The outcome always goes out through the callback
 * rather than a return value.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using System.Collections.Concurrent;
using Nodes;
using System;

public class PathFindingContractor
{
    /// <summary>
    /// Restarted at each search. Its elapsed time goes into the result statistics and the
    /// cancellation logs.
    /// </summary>
    private readonly Stopwatch sw;

    /// <summary>
    /// Two sets for a Bidirectional search for running from one area to another 
    /// </summary>
    private readonly Heap<PersonNode> startOpenSet;
    /// <summary>
    /// End-side heap, seeded with targetNode. The start-side heap above is seeded with startNode.
    /// </summary>
    private readonly Heap<PersonNode> endOpenSet;
    /// <summary>
    /// Holds the joined path written by CheckNeighbours when the two sides meet. It is reused
    /// across calls.
    /// </summary>
    private PersonNode[] waypoints;
    private readonly Enums.AStarHeuristics heuristic;
    /// <summary>
    /// Every node touched in the current run, duplicates included, so that its per-node search
    /// state can be cleared afterwards.
    /// </summary>
    public readonly List<PersonNode> expandedNodes = new List<PersonNode>();

    /// <summary>
    /// Sets used when searching for the nearest walkable node
    /// </summary>
    private readonly HashSet<Vector3> closedSet = new HashSet<Vector3>();
    /// <summary>
    /// Breadth-first queue for GetNearestNode. closedSet marks nodes visited there by world
    /// position.
    /// </summary>
    private readonly Queue<PersonNode> openSet = new Queue<PersonNode>();

    /// <summary>
    /// Varibles to mark what start and goal does that node belong to in a searchrun
    /// </summary>
    private readonly byte BY_START = 1;
    /// <summary>
    /// A node's openedBy holds BY_START, BY_END, or 0 for not yet opened in this run.
    /// </summary>
    private readonly byte BY_END = 2;

    /// <summary>
    /// Octile distance modifiers
    /// </summary>
    private readonly double f = Math.Sqrt(2) - 1;
    /// <summary>
    /// D and D2 are replaced by the constructor arguments.
    /// </summary>
    private readonly int D = 1;
    private readonly int D2 = 2;

    /// <summary>
    /// Initializs a new instance of the PathFindingContractor class
    /// </summary>
    public PathFindingContractor(int D, int D2, Enums.AStarHeuristics heuristic, int startSize)
    {
        // startSize is passed to both heaps.
        this.D = D;
        this.D2 = D2;
        this.heuristic = heuristic;
        waypoints = new PersonNode[0];
        sw = new Stopwatch();
        startOpenSet = new Heap<PersonNode>(startSize);
        endOpenSet = new Heap<PersonNode>(startSize);
    }

    /// <summary>
    /// Creates a new path between two positions
    /// </summary>
    public void StartPathFinder(PathRequestPerson request, Action<PathResultPerson> callback, CancellationToken ct)
    {
        sw.Restart();
        bool found = false;
        PersonNode startNode = null;

        try
        {
            // Both positions are snapped to nodes first. A failed lookup leaves the node null, and
            // the request is reported as failed below.
            startNode = GetNearestNode(request.startPos);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Exception occurred in get nearest start node. " + e.StackTrace);
        }


        PersonNode targetNode = null;
        try
        {
            targetNode = GetNearestNode(request.targetPos);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Exception occurred in get nearest target node. " + e.StackTrace);
        }


        if (startNode == null || targetNode == null)
        {
            // Failures still go through the callback, with an empty path and success false.
            callback(new PathResultPerson() { callback = request.callback, path = new PersonNode[0], success = false });
            return;
        }

        // Reset start and target node
        try
        {
            // Both endpoints start at zero cost and are marked with their own side, so each side
            // can recognize the other's nodes.
            startOpenSet.Clear();
            endOpenSet.Clear();
            expandedNodes.Clear();
            startNode.gCost = 0;
            startNode.hCost = 0;
            startNode.openedBy = BY_START;
            expandedNodes.Add(startNode);
            startOpenSet.Add(startNode);

            targetNode.gCost = 0;
            targetNode.hCost = 0;
            targetNode.openedBy = BY_END;
            expandedNodes.Add(targetNode);
            endOpenSet.Add(targetNode);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Exception occurred in get reseting path finding variables. " + e.StackTrace);
            callback(new PathResultPerson() { callback = request.callback, path = new PersonNode[0], success = false });
        }

        try
        {
            bool restrictedGlobalAccess = request.permissions.restrictedGlobalAccess;

            // Alternates one expansion from each side. An empty heap on either side means nothing
            // more can connect, which ends the loop with found false.
            while (startOpenSet.Count > 0 && endOpenSet.Count > 0)
            {
                if (ct.IsCancellationRequested)
                {
                    UnityEngine.Debug.Log("Path finding was cancelled. Time: " + sw.Elapsed.TotalMilliseconds + "ms");
                    // Per-node state lives on the shared nodes, so it is cleared before returning.
                    // Otherwise a later search would treat these nodes as already opened, closed
                    // or parented.
                    for (int i = 0; i < expandedNodes.Count; i++)
                    {
                        PersonNode currentNode = expandedNodes[i];
                        if (currentNode != null)
                        {
                            currentNode.openedBy = 0;
                            currentNode.closed = false;
                            currentNode.parent = null;
                        }
                    }
                    callback(new PathResultPerson() { callback = request.callback, path = new PersonNode[0], success = false });
                    return;
                }

                PersonNode currentStartNode = startOpenSet.RemoveFirst();
                if (currentStartNode != null)
                {
                    // Marked closed so neither side re-expands it.
                    currentStartNode.closed = true;

                    // From the start side, meeting a node marked BY_END ends the search, and nodes
                    // it opens get BY_START. The end-side call below swaps the two marks.
                    found = CheckNeighbours(currentStartNode, startNode, targetNode, request, BY_END, BY_START, startOpenSet, true, restrictedGlobalAccess, ct);
                    if (found) { break; }

                    PersonNode currentEndNode = endOpenSet.RemoveFirst();
                    if (currentEndNode != null)
                    {
                        currentEndNode.closed = true;

                        found = CheckNeighbours(currentEndNode, startNode, targetNode, request, BY_START, BY_END, endOpenSet, false, restrictedGlobalAccess, ct);
                        if (found) { break; }
                    }
                }
            }

            try
            {
                // gCost and hCost are left as they are, because a node with openedBy 0 has both
                // overwritten on its first visit.
                for (int i = 0; i < expandedNodes.Count; i++)
                {
                    PersonNode currentNode = expandedNodes[i];
                    if (currentNode != null)
                    {
                        currentNode.openedBy = 0;
                        currentNode.closed = false;
                        currentNode.parent = null;
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Exception occurred when reseting expanded nodes. " + e + e.StackTrace);
            }

            try
            {
                // The path is waypoints as CheckNeighbours wrote it when the sides met.
                PathResultPerson pathResult = new PathResultPerson
                {
                    path = waypoints,
                    success = found,
                    callback = request.callback,
                    pathCalculationStatistics =
                        new PathCalculationStatisticsPerson
                        {
                            totalTime = sw.Elapsed.TotalMilliseconds,
                            successful = found,
                            cachedPathsUsed = 1
                        },
                    saveToCache = false
                };

                callback(pathResult);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Exception occurred when creating path result. " + e + e.StackTrace);
                callback(new PathResultPerson() { callback = request.callback, path = new PersonNode[0], success = false });
            }

        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Contractor Path Finding: " + e + " " + e.StackTrace);
            callback(new PathResultPerson() { callback = request.callback, path = new PersonNode[0], success = false });
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool CheckNeighbours(PersonNode currentNode, PersonNode startNode, PersonNode targetNode, PathRequestPerson request, byte checker, byte otherChecker, Heap<PersonNode> openSet, bool standardDirection, bool restrictedGlobalAccess, CancellationToken ct)
    {
        // checker is the other side's mark, and finding it on a neighbour means the searches met.
        // otherChecker is this side's mark for the nodes it opens. The openSet parameter hides the
        // queue field of the same name, so here it is this side's heap.
        bool found = false;

        if (currentNode == null)
        {
            return found;
        }

        if (ct.IsCancellationRequested)
        {
            UnityEngine.Debug.Log("Path finding was cancelled. Time: " + sw.Elapsed.TotalMilliseconds + "ms");
            return false;
        }

        PersonNode[] neighbours;
        try
        {
            neighbours = currentNode.Neighbours;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Exception occurred when getting neighbours. " + e + e.StackTrace);
            return false;
        }

        /// A * Path Finging Algo
        try
        {
            // Array.Resize copies into a new array, so appending the linked transition node does
            // not change the node's own neighbour array.
            if (currentNode.IsTransitionNode && currentNode.transitionData.transitionNode != null)
            {
                // Get the transition nodes from current position
                Array.Resize(ref neighbours, neighbours.Length + 1);
                neighbours[neighbours.Length - 1] = currentNode.transitionData.transitionNode;
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Exception occurred when getting transition node. " + e + e.StackTrace);
            return false;
        }
      

        float nodeUsageModifier = 0.25f;
        try
        {
            // Falls back to 0.25 when the request has no permissions.
            nodeUsageModifier = request.permissions != null ? request.permissions.nodeUsageModifier : nodeUsageModifier;

        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Exception occurred when getting node usage modifier. " + e + e.StackTrace);
            return false;
        }

        for (int i = 0; i < neighbours.Length; i++)
        {
            PersonNode currentNeighbour = neighbours[i];
            if (currentNeighbour == null)
            {
                continue;
            }

            try
            {
                // Skips unwalkable and already expanded nodes. With restricted global access, only
                // GlobalZone neighbours pass.
                if (!currentNeighbour.isWalkable || currentNeighbour.closed || (restrictedGlobalAccess && (currentNeighbour.GenericZoneType != Enums.GenericZoneType.GlobalZone || currentNeighbour.GenericZoneType == Enums.GenericZoneType.RestrictedZone)))
                {
                    continue;
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Exception occurred at segment 01-01 " + e + e.StackTrace);
                return false;
            }


            /// Test if node is another floor than startNode while on lobby then dont walk.
            try
            {
                // GlobalZone nodes are walked only on floor 0. Together with the test above, this
                // keeps a restricted search on floor 0.
                if (currentNeighbour.Floor != 0 && currentNeighbour.GenericZoneType == Enums.GenericZoneType.GlobalZone)
                {
                    continue;
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Exception occurred at segment 01-02 " + e + e.StackTrace);
                return false;
            }

            // If node is transition node and the searcher is on the right direction, otherwise continue as normal
            try
            {
                // The end side walks edges backwards. So between two transition nodes, the start
                // side rejects Reversed-only transitions and the end side rejects Normal-only
                // ones.
                if (currentNode.IsTransitionNode && currentNeighbour.IsTransitionNode)
                {
                    if (standardDirection && currentNeighbour.transitionData.allowedDirection == Enums.AllowedDirection.Reversed)
                    {
                        continue;
                    }
                    if (!standardDirection && currentNeighbour.transitionData.allowedDirection == Enums.AllowedDirection.Normal)
                    {
                        continue;
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Exception occurred at segment 01-03 " + e + e.StackTrace);
                return false;
            }


            try
            {
                expandedNodes.Add(currentNeighbour);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Exception occurred at segment 02 " + e + e.StackTrace);
                return false;
            }



            // Paths are bidirectional and when we find our self in the branch that tries to search the node we are on now means that we found the path
            if (currentNeighbour.openedBy == checker)
            {
                if (ct.IsCancellationRequested)
                {
                    UnityEngine.Debug.Log("Path finding was cancelled. Time: " + sw.Elapsed.TotalMilliseconds + "ms");
                    return false;
                }

                // The arguments are ordered so the first pair is always the start side and the
                // second pair is always the target side, whichever side is expanding.
                if (checker == BY_END)
                {
                    waypoints = BiRetracePath(startNode, currentNode, targetNode, currentNeighbour);
                }
                else
                {
                    waypoints = BiRetracePath(startNode, currentNeighbour, targetNode, currentNode);
                }
                found = true;
                break;
            }
            else
            {
                /// Calculates all costs to move to next node 
                int newCostToNeighbour;
                try
                {
                    // Cost so far, plus the step distance, plus the neighbour's penalty. The last
                    // argument is true for the end side.
                    newCostToNeighbour = currentNode.gCost + GetAStarDistance(currentNode, currentNeighbour) + currentNeighbour.GetMovementPenalty(nodeUsageModifier, false, !standardDirection);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log("Exception occurred at segment 04 " + e + e.StackTrace);
                    return false;
                }


                bool beenSearched;
                try
                {
                    // A nonzero mark here means this side opened the node, since the other side's
                    // mark was caught above and closed nodes were skipped. So the node sits in
                    // this side's heap.
                    beenSearched = currentNeighbour.openedBy != 0;
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log("Exception occurred at segment 05 " + e + e.StackTrace);
                    return false;
                }



                if (newCostToNeighbour < currentNeighbour.gCost || !beenSearched)
                {

                    // This parent link is what RetracePath later follows.
                    currentNeighbour.gCost = newCostToNeighbour;
                    currentNeighbour.hCost = GetAStarDistance(currentNeighbour, targetNode);
                    currentNeighbour.parent = currentNode;

                    if (!beenSearched)
                    {
                        try
                        {
                            openSet.Add(currentNeighbour);
                            // The mark tells the opposite side that this node belongs to this
                            // side.
                            currentNeighbour.openedBy = otherChecker;
                        }
                        catch (Exception e)
                        {
                            UnityEngine.Debug.Log("Exception occurred at segment 06 " + e + e.StackTrace);
                            return false;
                        }

                    }
                    else
                    {
                        try
                        {
                            // The cost dropped for a node already in the heap, so the heap must
                            // reposition it.
                            openSet.UpdateItem(currentNeighbour);
                        }
                        catch (Exception e)
                        {
                            UnityEngine.Debug.Log("Exception occurred at segment 07 " + e + e.StackTrace);
                            return false;
                        }

                    }
                }
            }
        }
        return found;
    }





    /// <summary>
    /// Gets the nearest node to the startPosition
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public PersonNode GetNearestNode(Vector3 startPosition)
    {
        /// get's the nearest floor node
        if (!GridManager.TryGetPersonNodeFromPosition(startPosition, out PersonNode startNodeFound, true))
        {
            return null;
        }

        // startIsOnGround is true for floors above 0. A walkable node is returned directly unless
        // it is a GlobalZone node on such a floor, which matches the CheckNeighbours rule that
        // GlobalZone nodes are never walked off floor 0.
        bool startIsOnGround = startNodeFound.Floor > 0;
        if (startNodeFound.isWalkable)
        {
            // Test if node is another floor than startNode while on lobby then dont walk.
            if (startNodeFound.GenericZoneType != Enums.GenericZoneType.GlobalZone)
            {
                return startNodeFound;
            }

            if (!startIsOnGround && startNodeFound.GenericZoneType == Enums.GenericZoneType.GlobalZone)
            {
                return startNodeFound;
            }
        }


        // Otherwise, searches breadth-first outward for the closest acceptable walkable node.
        // Unwalkable nodes are still queued so the search can pass through them.
        closedSet.Clear();
        openSet.Clear();
        openSet.Enqueue(startNodeFound);
        while (openSet.Count > 0)
        {
            PersonNode currentSearchNode = openSet.Dequeue();

            if (currentSearchNode != null)
            {
                closedSet.Add(currentSearchNode.worldPosition);

                int i = 0;
                int length = currentSearchNode.NeighbourCount;
                // Starting at a random index spreads the choice among equally near neighbours. The
                // index is advanced before use and wraps, so with length 4 and a start of 2 the
                // order is 3, 0, 1, 2, each index once.
                int randomStart = Utils.RandomIndexInCollectionThreadSafe(currentSearchNode.neighbours);

                while (i < length)
                {
                    i += 1;
                    randomStart += 1;

                    if (randomStart >= length)
                    {
                        randomStart = 0;
                    }

                    PersonNode neighbour = currentSearchNode.neighbours[randomStart];

                    if (neighbour == null)
                    {
                        continue;
                    }

                    if (closedSet.Contains(neighbour.worldPosition))
                    {
                        continue;
                    }

                    // Queue.Contains scans the whole queue.
                    if (openSet.Contains(neighbour))
                    {
                        continue;
                    }


                    openSet.Enqueue(neighbour);

                    if (!neighbour.isWalkable)
                    {
                        continue;
                    }
                    else
                    {
                        // At floor 0 or below, any walkable node is taken. Higher floors take only
                        // non-GlobalZone nodes.
                        if (!startIsOnGround)
                        {
                            return neighbour;
                        }
                        else if (neighbour.GenericZoneType != Enums.GenericZoneType.GlobalZone)
                        {
                            return neighbour;
                        }
                    }
                }
            }
        }

        // Null when no acceptable node is reachable.
        return null;
    }

    /// <summary>
    /// Gets the finished path by backtrace the path from target goal to start goal, using the Node parents
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private PersonNode[] BiRetracePath(PersonNode nodeAStart, PersonNode nodeATarget, PersonNode nodeBStart, PersonNode nodeBTarget)
    {
        // A_Path runs from near the start to the start-side meeting node. B_Path runs from near
        // the target to the end-side meeting node.
        PersonNode[] A_Path = RetracePath(nodeAStart, nodeATarget);
        PersonNode[] B_Path = RetracePath(nodeBStart, nodeBTarget);
        
        PersonNode[] fullPath;

        /// Test if any path cant be made, and return a empty array if it happens.
        try
        {
            // Reversing B_Path makes it run from the meeting point toward the target. The whole
            // array then reads start, A_Path, reversed B_Path, target, and its length is both
            // parts plus 2.
            Array.Reverse(B_Path);
            fullPath = new PersonNode[A_Path.Length + B_Path.Length + 2];

            fullPath[0] = nodeAStart;
            A_Path.CopyTo(fullPath, 1);

            B_Path.CopyTo(fullPath, A_Path.Length + 1);
            fullPath[fullPath.Length - 1] = nodeBStart;


        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Exception occurred at bi trace " + e + e.StackTrace);
            return new PersonNode[0];
        }

        return fullPath;
    }

    /// <summary>
    /// Gets the finished path by backtrace the path from target goal to start goal, using the Node parents
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private PersonNode[] RetracePath(PersonNode startNode, PersonNode targetNode)
    {
        PersonNode[] path;
        try
        {
            // Walks parent links back from targetNode until it reaches startNode, which is not
            // added, or a node without a parent. The list is then reversed so it runs from the
            // start side. When targetNode equals startNode, the result holds just that node.
            PersonNode currentNode = targetNode;
            List<PersonNode> directionPath = new List<PersonNode>();

            directionPath.Add(targetNode);
            while (currentNode != startNode)
            {
                directionPath.Add(currentNode);
                currentNode = currentNode.parent as PersonNode;
                if (currentNode == null)
                {
                    break;
                }
            }

            path = directionPath.ToArray();

            Array.Reverse(path);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Exception occurred at retrace path" + e + e.StackTrace);
            return new PersonNode[0];
        }

        return path;
    }

    /// <summary>
    /// Gets the aStar distance betweeen two nodes with different is different AStarHeuristics(check enums.cs) 
    /// AStarHeuristics: Octile, Diagonal, Euclidean, Greedy
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private int GetAStarDistance(PersonNode nodeA, PersonNode nodeB)
    {
        // Only the x and y of worldPosition are compared. Each difference is truncated to int
        // before its absolute value is taken.
        var dstX = Abs((int)(nodeA.worldPosition.x - nodeB.worldPosition.x));
        var dstY = Abs((int)(nodeA.worldPosition.y - nodeB.worldPosition.y));

        if (heuristic == Enums.AStarHeuristics.DiagonalDistance)
        {
            // Example: dx 5, dy 2 gives D*3 + D2*2, which is 7 with D 1 and D2 2.
            if (dstX > dstY)
            {
                return D * (dstX - dstY) + D2 * dstY;
            }

            return D * (dstY - dstX) + D2 * dstX;
        }

        if (heuristic == Enums.AStarHeuristics.Greedy)
        {
            // Greedy scales the octile distance by D.
            return Octile(dstX, dstY) * D;
        }

        if (heuristic == Enums.AStarHeuristics.Manhattan)
        {
            if (dstX > dstY)
            {
                // Straight steps cost 10 and diagonal ones 14, so dx 5, dy 2 gives 28 + 30 = 58.
                return 14 * dstY + 10 * (dstX - dstY);
            }
            return 14 * dstX + 10 * (dstY - dstX);
        }
        if (heuristic == Enums.AStarHeuristics.EuclideanDistance)
        {
            return (int)(D * Math.Sqrt(dstX * dstX + dstY * dstY));
        }

        // Any other heuristic value gives a constant 10.
        return 10;
    }


    /// <summary>
    /// Returns the value of the Octile distance between two nodes
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private int Octile(int dx, int dy)
    {
        if (dx >= dy)
        {
            // f is sqrt(2) - 1, about 0.414. So dx 5, dy 2 gives 5.83, which is truncated to 5.
            return (int)(f * dy + dx);
        } 

        return (int)(f * dx + dy);
    }

    /// <summary>
    /// Gets abs value from a int
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private int Abs(int x)
    {
        // x >> 31 is 0 for non-negative x and -1 for negative x. For -5, ~(-5) = 4 and 4 + 1 = 5.
        // int.MinValue maps to itself.
        return (x ^ (x >> 31)) - (x >> 31);
    }
}
