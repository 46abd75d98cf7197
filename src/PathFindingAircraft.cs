/*
 * Runs an A* search over taxiway nodes for one aircraft request and reports through the supplied
 * callback on every exit except cancellation. The endpoints are the nearest nodes to the start and
 * target positions. Neighbours are filtered by activation, size, travel direction and the closed
 * set. Costs are truncated 2D distances plus optional node penalties. The open heap, closed set
 * and path list are fields reused by every call, so an instance runs one search at a time, and g,
 * h and parent are written onto the shared node objects.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;

using System.Collections.Generic;

using Nodes;

public class PathFindingAircraft
{
    readonly Heap<TaxiwayNode> openSet;
    readonly HashSet<TaxiwayNode> closedSet = new HashSet<TaxiwayNode>();
    readonly List<TaxiwayNode> path = new List<TaxiwayNode>();

    public PathFindingAircraft() => openSet = new Heap<TaxiwayNode>(64);

    public void StartPathFinder(PathRequestAircraft request, Action<PathResult<TaxiwayNode>> callback, CancellationToken ct)
    {
        void CallBackFalse(bool success)
        {
            callback(new PathResult<TaxiwayNode>(new TaxiwayNode[0], success, request.pathRequest.callback));
        }
        try
        {
            // A zero target vector is treated as no target and fails at once.
            if (request.targetPosition == UnityEngine.Vector3.zero)
            {
                UnityEngine.Debug.Log("Target zero!");
                CallBackFalse(false);
                return;
            }
            var startNode = Singleton<TaxiwayController>.Instance.GetNearestNode(request.startPosition);
            if (startNode == null)
            {
                CallBackFalse(false);
                return;
            }
            var targetNode = Singleton<TaxiwayController>.Instance.GetNearestNode(request.targetPosition);
            if (targetNode == null)
            {
                CallBackFalse(false);
                return;
            }


            // When start and target resolve to the same node or the same position, the result is a
            // one-node path with success.
            if (startNode.worldPosition == targetNode.worldPosition || startNode == targetNode)
            {
                callback(new PathResult<TaxiwayNode>(new TaxiwayNode[] { startNode }, true, request.pathRequest.callback));
                return;
            }
            

            request.pathRequest.startNode = startNode;
            request.pathRequest.targetNode = targetNode;


            // Clearing drops the state left over from the previous request.
            openSet.Clear();
            closedSet.Clear();


            openSet.Add(request.pathRequest.startNode);
            TaxiwayNode[] waypoints = new TaxiwayNode[0];
            bool success = false;
            while (openSet.Count > 0)
            {
                // Cancellation returns without invoking the callback, so the requester gets no
                // result.
                if (ct.IsCancellationRequested)
                {
                    UnityEngine.Debug.Log("Path finding was cancelled");
                    return;
                }

                var currentNode = openSet.RemoveFirst();
                closedSet.Add(currentNode);

                if (currentNode == request.pathRequest.targetNode)
                {
                    success = true;
                    break;
                }

                List<TaxiwayNode> neighbourNodes = currentNode.adjacentTaxiwayNodes;
                int neighboursLength = neighbourNodes.Count;
                for (int x = 0; x < neighboursLength; x++)
                {
                    var neighbour = neighbourNodes[x];
                    if (neighbour != null && neighbour.activated && neighbour.CanSupportSize(request.size) && neighbour.CanSupportTravelDirection(request.travelDirection) && !closedSet.Contains(neighbour))
                    {
                        int newMovementCostToNeighbour = currentNode.gCost + GetDistance(currentNode, neighbour) + (request.enablePenalty ? neighbour.Penalty : 0);
                        bool inOpenSet = openSet.Contains(neighbour);
                        // A node not yet in the open heap always takes the new cost, which
                        // overwrites stale g values left on it by earlier searches.
                        if (newMovementCostToNeighbour < neighbour.gCost || !inOpenSet)
                        {
                            neighbour.gCost = newMovementCostToNeighbour;
                            neighbour.hCost = GetDistance(neighbour, request.pathRequest.targetNode);
                            neighbour.parent = currentNode;

                            if (!inOpenSet)
                            {
                                openSet.Add(neighbour);
                            }
                            else
                            {
                                openSet.UpdateItem(neighbour);
                            }
                        }
                    }
                }
            }
            // If the heap empties without reaching the target, waypoints stays empty and success
            // stays false.
            if (success)
            {
                waypoints = RetracePath(request.pathRequest.startNode, request.pathRequest.targetNode);
            }
            callback(new PathResult<TaxiwayNode>(waypoints, success, request.pathRequest.callback));
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Vehicle Path Finding: " + e + " " + e.StackTrace);
            CallBackFalse(false);
        }

    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    TaxiwayNode[] RetracePath(TaxiwayNode startNode, TaxiwayNode endNode)
    {
        path.Clear();
        TaxiwayNode currentNode = endNode;
        var totalVehiclePathingCount = Singleton<TaxiwayController>.Instance.GetTaxiwayNodeCount();
        int iterations = 0;
        // Walks parent links back from the end. The start node is never added, so a path A-B-C
        // returns B, C. The walk stops at a null parent or after as many steps as there are
        // taxiway nodes.
        while (currentNode != startNode)
        {
            if (iterations >= totalVehiclePathingCount)
            {
                UnityEngine.Debug.Log("RetracePath Timed out!");
                break;
            }
            if (currentNode == null)
            {
                break;
            }
            else
            {
                iterations++;
                path.Add(currentNode);
                currentNode = currentNode.parent as TaxiwayNode;
            }
        }
        var wayPoints = path.ToArray();
        Array.Reverse(wayPoints);
        return wayPoints;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    int GetDistance(TaxiwayNode nodeA, TaxiwayNode nodeB)
    {
        // The distance is truncated, so 2.9 counts as 2.
        return (int)Utils.GetDistance2D(nodeA.worldPosition, nodeB.worldPosition);
    }
}
