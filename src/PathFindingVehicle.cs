/*
 * Finds a vehicle route over road nodes with A*. FindPath snaps the request's start and target
 * positions to their nearest nodes, expands neighbours through a heap-based open set and a closed
 * set, and then RetracePath walks parent links back from the target. The open set, closed set and
 * path list are instance fields reused on every call, so one instance must not run two searches at
 * once. Each node carries its own gCost, hCost and parent, and every search overwrites them. Each
 * result, empty or not, is passed to the supplied callback along with the requester's own
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using Nodes;
using UnityEngine;

public class PathFindingVehicle
{
    /// <summary>
    /// Reused buffer for RetracePath that is cleared on each retrace; the array returned to callers
    /// is a copy made by ToArray, so later searches do not change it.
    /// </summary>
    private readonly List<RoadNode> path = new List<RoadNode>();

    private readonly Heap<RoadNode> openSet;
    private readonly HashSet<RoadNode> closedSet = new HashSet<RoadNode>();
    /// <summary>
    /// The same distance function serves as the step cost between adjacent nodes and as the
    /// estimate to the target.
    /// </summary>
    private readonly Func<Vector3, Vector3, int> heuristic;

    public PathFindingVehicle(Func<Vector3, Vector3, int> heuristic)
    {
        this.heuristic = heuristic;
        openSet = new Heap<RoadNode>(64);
    }

    /// <summary>
    /// Reports through callback on every outcome except cancellation, which logs and returns
    /// without calling it. Null endpoints or mismatched road types give an empty, failed result;
    /// start and target nodes at the same position give an empty, successful one.
    /// </summary>
    public void FindPath(PathRequestVehicle request, Action<PathResult<RoadNode>> callback,
        CancellationToken ct)
    {
        try
        {
            var startNode = Singleton<TrafficController>.Instance.GetNearestNode(request.startPosition, request.roadType);
            var targetNode = Singleton<TrafficController>.Instance.GetNearestNode(request.targetPosition, request.roadType);


            if (startNode == null || targetNode == null)
            {
                Debug.Log("Start or target node is null!");
                Callback(false);
                return;
            }

            if (startNode.worldPosition == targetNode.worldPosition)
            {
                Callback(true);
                return;
            }

            if (startNode.roadType != targetNode.roadType)
            {
                Debug.Log("Start and target road is not same type!");
                Callback(false);
                return;
            }

            //We need to clear and reset all the heaps and sets at the start of the function
            openSet.Clear();
            closedSet.Clear();
            var pathIsFound = false;

            openSet.Add(startNode);

            while (openSet.Count > 0)
            {
                // Checked once per expanded node, so a cancellation stops the search between
                // expansions.
                if (ct.IsCancellationRequested)
                {
                    Debug.Log("Path finding was cancelled");
                    return;
                }

                var currentNode = openSet.RemoveFirst();
                closedSet.Add(currentNode);

                if (currentNode == targetNode)
                {
                    pathIsFound = true;
                    break;
                }

                // Only the four orthogonal links count as neighbours; missing or deactivated
                // nodes, and nodes of another road type, are skipped.
                foreach (var neighbour in new[]
                         {
                             currentNode.frontNode, currentNode.rightNode, currentNode.backNode,
                             currentNode.leftNode
                         })
                {
                    if ((neighbour == null) || !neighbour.activated ||
                        request.roadType != neighbour.roadType) continue;

                    // A node with custom rules must allow the vehicle type, and for person cars
                    // and minibuses it must also allow the sub type.
                    if (neighbour.HasCustomRules &&
                        (!neighbour.VehicleAllowed(request.vehicleType) ||
                         ((request.vehicleType == Enums.VehicleType.PersonCar ||
                           request.vehicleType == Enums.VehicleType.MiniBus) &&
                          !neighbour.VehicleSubAllowed(request.vehicleSubType)))) continue;

                    if (closedSet.Contains(neighbour)) continue;

                    var penalty = request.enablePenalty ? neighbour.Penalty : 0;

                    // Example: a current gCost of 10, a heuristic step of 5 and a penalty of 2
                    // give 17.
                    var movementCost = currentNode.gCost +
                                       heuristic(currentNode.worldPosition, neighbour.worldPosition) +
                                       penalty;

                    var neighbourIsInOpenSet = openSet.Contains(neighbour);

                    // A stored gCost is only compared for nodes already in this search's open set;
                    // on any other node it may be left over from an earlier search, so it is
                    // simply overwritten.
                    if (movementCost >= neighbour.gCost && neighbourIsInOpenSet) continue;

                    neighbour.gCost = movementCost;
                    neighbour.hCost = heuristic(neighbour.worldPosition, targetNode.worldPosition);
                    neighbour.parent = currentNode;

                    // A node that is already queued goes through UpdateItem after its costs change
                    // instead of being added a second time.
                    if (!neighbourIsInOpenSet)
                        openSet.Add(neighbour);
                    else
                        openSet.UpdateItem(neighbour);
                }
            }

            RoadNode[] finalPath;

            if (pathIsFound)
            {
                finalPath = RetracePath(startNode, targetNode);
                foreach (var aiNode in finalPath)
                {
                    // Raises the NodeUsage counter by one on every node of a found path.
                    aiNode.NodeUsage++;
                }
            }
            else
            {
                finalPath = new RoadNode[] { };
            }

            callback(new PathResult<RoadNode>(finalPath, pathIsFound, request.pathRequest.callback));
        }
        catch (Exception e)
        {
            // Any exception is logged and then reported as an empty, failed result.
            Debug.Log($"Vehicle Path Finding: {e} {e.StackTrace}");
            Callback(false);
        }

        #region Callback(bool success)

        void Callback(bool success)
        {
            callback(new PathResult<RoadNode>(Array.Empty<RoadNode>(), success, request.pathRequest.callback));
        }

        #endregion
    }

    /// <summary>
    /// Collects nodes from target to start and then reverses them, so the array ends at the target
    /// and does not include the start node itself. The walk stops early at a null parent or after
    /// GetSizeOfListByRoadType steps, which bounds it if parent links form a cycle. Example:
    /// parents T→B→A→S give [A, B, T].
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private RoadNode[] RetracePath(RoadNode startNode, RoadNode endNode)
    {
        path.Clear();
        var currentNode = endNode.parent as RoadNode;
        path.Add(endNode);
        var maxIterations = Singleton<TrafficController>.Instance.GetSizeOfListByRoadType();
        var numberOfIterations = 0;

        while (currentNode != startNode)
        {
            if (numberOfIterations >= maxIterations)
            {
                Debug.Log("RetracePath Timed out!");
                break;
            }

            if (currentNode == null) break;

            numberOfIterations++;
            path.Add(currentNode);

            currentNode = currentNode.parent as RoadNode;
        }

        var waypointsArray = path.ToArray();
        Array.Reverse(waypointsArray);

        return waypointsArray;
    }
}
