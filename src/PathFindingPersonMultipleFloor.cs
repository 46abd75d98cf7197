using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class PathFindingPersonMultipleFloor
{
    readonly HashSet<Vector3> closedSetForSearch = new HashSet<Vector3>();
    readonly Queue<Nodes.PersonNode> openSetForSearch = new Queue<Nodes.PersonNode>();
    readonly List<Nodes.PersonNode> path = new List<Nodes.PersonNode>();
    readonly List<FloorTransitionData> floorTransitionPoints = new List<FloorTransitionData>();
    
    Nodes.PersonNode[] waypoints;                
    Nodes.PersonNode[] pathA;                   
    Nodes.PersonNode[] pathB;                    
    Nodes.PersonNode[] finalPath;
    
    readonly bool enableCachedPaths;

    readonly CustomHeap<FloorTransitionData> openSet;

    readonly CustomHeap<Nodes.PersonNode> startOpenSetDetail;
    readonly CustomHeap<Nodes.PersonNode> endOpenSetDetail;
    
    List<FloorTransitionData> transitionDatas = new List<FloorTransitionData>();
    readonly List<FloorTransitionData> reachableTransitionDatas = new List<FloorTransitionData>();
    readonly List<FloorTransitionData> adjacentTransitionDatas = new List<FloorTransitionData>();
    readonly List<FloorTransitionData> nonReachableTransitionDatas = new List<FloorTransitionData>();
    
    readonly HashSet<Transitions> bannedTransitions = new HashSet<Transitions>();
    readonly HashSet<byte[]> bannedTransitionItemsFromTarget = new HashSet<byte[]>();
    readonly HashSet<byte[]> bannedTransitionItemsFromStart = new HashSet<byte[]>();
    readonly HashSet<byte[]> closedSet = new HashSet<byte[]>();

    const int ARRAY_START_SIZE = 1024;

    readonly DynamicNoRemoveArray<NodeData<FloorTransitionData>> nodeDatasFloorArray = new DynamicNoRemoveArray<NodeData<FloorTransitionData>>(ARRAY_START_SIZE);
    readonly DynamicNoRemoveArray<NodeData<Nodes.PersonNode>> nodeDatasArray = new DynamicNoRemoveArray<NodeData<Nodes.PersonNode>>(ARRAY_START_SIZE);

    readonly Dictionary<Nodes.PersonNode, NodeData<Nodes.PersonNode>> nodeDatas = new Dictionary<Nodes.PersonNode, NodeData<Nodes.PersonNode>>();
    readonly Dictionary<FloorTransitionData, NodeData<FloorTransitionData>> nodeDatasFloors = new Dictionary<FloorTransitionData, NodeData<FloorTransitionData>>();

    readonly System.Func<Vector3, Vector3, int> heuristic;

    readonly float RANDOM_RANGE_MIN = 0.8f;
    readonly float RANDOM_RANGE_MAX = 1.2f;
    
    readonly int BY_START = 1;
    readonly int BY_END = 2;
    private int detailPathsCount;
    private int cachedPathsCount;
    private readonly PathFinderCache<Nodes.PersonNode> pathFinderCache;
    private PathCalculationStatisticsPerson mainStatistics;

    public PathFindingPersonMultipleFloor(Func<Vector3, Vector3, int> heuristic, int startSize, PathFinderCache<Nodes.PersonNode> pathFinderCache, bool enableCachedPaths)
    {
        this.heuristic = heuristic;
        this.waypoints = new Nodes.PersonNode[0];
        this.pathFinderCache = pathFinderCache;
        this.enableCachedPaths = enableCachedPaths;
        
        startOpenSetDetail = new CustomHeap<Nodes.PersonNode>(startSize, nodeDatas);
        endOpenSetDetail = new CustomHeap<Nodes.PersonNode>(startSize, nodeDatas);
        openSet = new CustomHeap<FloorTransitionData>(ARRAY_START_SIZE, nodeDatasFloors);
    }

    private PathCalculationStatisticsPerson SetStatistics(double totalTime, bool success)
    {
        mainStatistics.totalTime = totalTime;
        mainStatistics.successful = success;

        return mainStatistics;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private NodeData<Nodes.PersonNode> GetNodeData(Nodes.PersonNode node)
    {
        if (nodeDatas.TryGetValue(node, out var nodeData))
        {
            return nodeData;
        }

        nodeData = new NodeData<Nodes.PersonNode>();
        nodeDatas.Add(node, nodeData);
        return nodeData;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private NodeData<FloorTransitionData> GetNodeData(FloorTransitionData node)
    {
        if (nodeDatasFloors.TryGetValue(node, out var nodeData))
        {
            return nodeData;
        }

        nodeData = new NodeData<FloorTransitionData>();
        nodeDatasFloors.Add(node, nodeData);
        return nodeData;
    }
    
    /// <summary>
    /// Runs a bidirectional search: one frontier grows from the start and one from the target,
    /// taking one node from each per round. It stops as soon as one frontier touches a node opened
    /// by the other. useStandardPenalty = false is used when searching from target to start, and it
    /// swaps which one-way direction each frontier may cross.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public PathResultPerson FindDetailedPath(PathRequestDetailPerson request, CancellationToken ct, Action<string> log, bool useStandardPenalty = true)
    {
        try
        {
            Stopwatch detailedPathDuration = Stopwatch.StartNew();

            if (request.startNode == null || request.targetNode == null)
            {
                return new PathResultPerson()
                {
                    path = null,
                    success = false,
                    callback = request.callback
                };
            }

            // Same start and target returns a one-node path without touching the cache or the
            // statistics.
            if (request.startNode == request.targetNode)
            {
                return new PathResultPerson()
                {
                    path = new[] { request.startNode },
                    success = true,
                    callback = request.callback
                };
            }

            if (enableCachedPaths)
            {
                CachedPath<Nodes.PersonNode> cachedPath = pathFinderCache.TryGetCachedPath(request.startNode, request.targetNode);
                if (cachedPath != null)
                {
                    // A cached path is reused only if every node is still walkable and allowed for
                    // these permissions. Otherwise the full search runs.
                    if (ValidateCachedPath(cachedPath, request.permissions))
                    {
                        cachedPathsCount++;
                        mainStatistics.AddStatistics(new PathCalculationStatisticsPerson()
                        {
                            successful = true,
                            detailedTime = detailedPathDuration.Elapsed.TotalMilliseconds
                        }, cachedPathsCount, detailPathsCount);

                        return new PathResultPerson()
                        {
                            path = cachedPath.path,
                            success = true,
                            callback = request.callback
                        };
                    }
                }
            }

            detailPathsCount++;
            
            // Fixed at 1, so the hCost scaling has no effect as written.
            float randomScore = 1;
            // nodeDatasArray records every NodeData touched in this call so they can be reset
            // afterwards. The NodeData objects themselves stay in the nodeDatas dictionary across
            // calls.
            for (int i = 0; i < nodeDatasArray.Length; i++)
            {
                nodeDatasArray.array[i].Clear();
            }
            nodeDatasArray.Clear();

            startOpenSetDetail.ResetHeap();
            endOpenSetDetail.ResetHeap();
            bool foundPath = false;

            NodeData<Nodes.PersonNode> startNodeData = GetNodeData(request.startNode);
            nodeDatasArray.Add(startNodeData);
            
            // openedBy marks which frontier owns a node. Zero means unseen, and the values
            // BY_START and BY_END let each side detect when it meets the other.
            startNodeData.openedBy = BY_START;
            startOpenSetDetail.Add(request.startNode);

            NodeData<Nodes.PersonNode> targetNodeData = GetNodeData(request.targetNode);
            nodeDatasArray.Add(targetNodeData);

            targetNodeData.openedBy = BY_END;
            endOpenSetDetail.Add(request.targetNode);

            var nodeModifier = request.permissions.nodeUsageModifier;

            // The search ends when either frontier runs empty. At that point one side has no
            // reachable nodes left, so no connection exists.
            while (startOpenSetDetail.Count > 0 && endOpenSetDetail.Count > 0)
            {
                if (ct.IsCancellationRequested)
                {
                    return new PathResultPerson()
                    {
                        path = null,
                        success = false,
                        callback = request.callback
                    };
                }

                Nodes.PersonNode node = startOpenSetDetail.RemoveFirst();
                NodeData<Nodes.PersonNode> nodeData = nodeDatas[node];
                nodeData.closed = true;
                
                int neighbourCount = node.NeighbourCount;
                for (int i = 0; i < neighbourCount; i++)
                {
                    Nodes.PersonNode neighbour = node.neighbours[i];

                    if (neighbour != null && neighbour.isWalkable)
                    {
                        // A direct hop between the two nodes of one transition is skipped unless
                        // both ends are activated and the one-way direction allows travel this
                        // way. The forward side blocks Reversed in standard mode and Normal
                        // otherwise. The backward frontier further down uses the opposite pairing,
                        // because it walks the link against the direction of travel.
                        if (node.IsTransitionNode && neighbour.IsTransitionNode
                                                  && (node.transitionData.transitionNode == neighbour || neighbour.transitionData.transitionNode == node)
                                                  && !(node.transitionData.isActivated
                                                  && neighbour.transitionData.isActivated
                                                  && (!useStandardPenalty || neighbour.transitionData.allowedDirection != Enums.AllowedDirection.Reversed)
                                                  && (useStandardPenalty || neighbour.transitionData.allowedDirection != Enums.AllowedDirection.Normal)))
                        {
                            continue;
                        }

                        if (!request.permissions.HasAccess(neighbour.GenericZoneType, neighbour.SpecificZoneType))
                        {
                            continue;
                        }

                        NodeData<Nodes.PersonNode> neighbourNodeData = GetNodeData(neighbour);
                        // Closed nodes are skipped so that neither frontier re-expands a node. A
                        // closed node owned by the other frontier is also skipped here, so the
                        // meeting is detected only against open nodes.
                        if (neighbourNodeData.closed) continue;
                        nodeDatasArray.Add(neighbourNodeData);

                        // The neighbour already belongs to the target frontier, so the two
                        // searches have met between node and neighbour.
                        if (neighbourNodeData.openedBy == BY_END)
                        {
                            if (ct.IsCancellationRequested)
                            {
                                UnityEngine.Debug.Log("Path finding cancelled by thread");

                                return new PathResultPerson()
                                {
                                    path = null,
                                    success = false,
                                    callback = request.callback
                                };
                            }

                            waypoints = BiRetracePath(request.startNode, node, request.targetNode, neighbour);
                            foundPath = true;
                            break;
                        }

                        // The step cost is the heuristic distance plus the node's penalty. The
                        // penalty depends on the usage modifier, on whether access is restricted,
                        // and on the inverted standard-penalty flag, which is the opposite of what
                        // the backward side passes.
                        int newMovementCost = nodeData.gCost + heuristic(node.worldPosition, neighbour.worldPosition)
                                                             + neighbour.GetMovementPenalty(nodeModifier, !request.permissions.unrestrictedAccess, !useStandardPenalty);

                        bool inSearch = neighbourNodeData.openedBy != 0;

                        // An unseen node is always accepted. A seen node is re-parented only when
                        // the new cost is lower, and then its heap position is updated.
                        if (newMovementCost < neighbourNodeData.gCost || !inSearch)
                        {
                            neighbourNodeData.gCost = newMovementCost;
                            // Each frontier aims its hCost at the far end of the whole search, not
                            // at the other frontier.
                            neighbourNodeData.hCost = (int)(heuristic(neighbour.worldPosition, request.targetNode.worldPosition) * randomScore);
                            neighbourNodeData.parent = node;

                            if (!inSearch)
                            {
                                startOpenSetDetail.Add(neighbour);
                                neighbourNodeData.openedBy = BY_START;
                            }
                            else
                            {
                                startOpenSetDetail.UpdateItem(neighbour);
                            }
                        }
                    }
                }

                if (foundPath)
                {
                    break;
                }

                node = endOpenSetDetail.RemoveFirst();
                nodeData = nodeDatas[node];
                nodeData.closed = true;

                neighbourCount = node.NeighbourCount;
                for (int i = 0; i < neighbourCount; i++)
                {
                    Nodes.PersonNode neighbour = node.neighbours[i];

                    if (neighbour != null && neighbour.isWalkable)
                    {
                        if (node.IsTransitionNode && neighbour.IsTransitionNode
                                                  && (node.transitionData.transitionNode == neighbour || neighbour.transitionData.transitionNode == node)
                                                  && !(node.transitionData.isActivated
                                                  && neighbour.transitionData.isActivated
                                                  && (!useStandardPenalty || neighbour.transitionData.allowedDirection != Enums.AllowedDirection.Normal)
                                                  && (useStandardPenalty || neighbour.transitionData.allowedDirection != Enums.AllowedDirection.Reversed)))
                        {
                            continue;
                        }

                        if (!request.permissions.HasAccess(neighbour.GenericZoneType, neighbour.SpecificZoneType))
                        {
                            continue;
                        }

                        NodeData<Nodes.PersonNode> neighbourNodeData = GetNodeData(neighbour);
                        if (neighbourNodeData.closed) continue;
                        nodeDatasArray.Add(neighbourNodeData);

                        if (neighbourNodeData.openedBy == BY_START)
                        {
                            if (ct.IsCancellationRequested)
                            {
                                UnityEngine.Debug.Log("Path finding cancelled by thread");

                                return new PathResultPerson()
                                {
                                    path = null,
                                    success = false,
                                    callback = request.callback
                                };
                            }

                            // Argument order is swapped compared with the forward meeting, so the
                            // start half is still the one that runs through the start-owned node.
                            waypoints = BiRetracePath(request.startNode, neighbour, request.targetNode, node);
                            foundPath = true;
                            break;
                        }

                        int newMovementCost = nodeData.gCost + heuristic(node.worldPosition, neighbour.worldPosition)
                                              + neighbour.GetMovementPenalty(nodeModifier, !request.permissions.unrestrictedAccess, useStandardPenalty);

                        bool inSearch = neighbourNodeData.openedBy != 0;

                        if (newMovementCost < neighbourNodeData.gCost || !inSearch)
                        {
                            neighbourNodeData.gCost = newMovementCost;
                            neighbourNodeData.hCost = (int)(heuristic(neighbour.worldPosition, request.startNode.worldPosition) * randomScore);
                            neighbourNodeData.parent = node;

                            if (!inSearch)
                            {
                                endOpenSetDetail.Add(neighbour);
                                neighbourNodeData.openedBy = BY_END;
                            }
                            else
                            {
                                endOpenSetDetail.UpdateItem(neighbour);
                            }
                        }
                    }
                }

                if (foundPath)
                {
                    break;
                }
            }

            // Resets every NodeData used in this call so the next call starts from clean gCost,
            // parent and openedBy values. Entries are never removed from the dictionary, so later
            // calls reuse them.
            for (int i = 0; i < nodeDatasArray.Length; i++)
            {
                nodeDatasArray.array[i].Clear();
            }
            
            // Only successful paths are cached. A failure leaves waypoints as whatever a previous
            // call produced, but success false tells the caller to ignore it.
            if (foundPath && enableCachedPaths)
            {
                pathFinderCache.AddToCachedPaths(waypoints);
            }

            mainStatistics.AddStatistics(new PathCalculationStatisticsPerson()
            {
                successful = foundPath,
                detailedTime = detailedPathDuration.Elapsed.TotalMilliseconds
            }, cachedPathsCount, detailPathsCount);

            return new PathResultPerson()
            {
                path = waypoints,
                success = foundPath,
                callback = request.callback
            };
        }
        catch (Exception e)
        {
            Debug.LogError("Path finding exception: " + e.StackTrace);
            
            return new PathResultPerson()
            {
                path = null,
                success = false,
                callback = request.callback
            };
        }
    }

    // Used with default pathfinders, for scanning candidate nodes. This function tries to find a path from start node 
    // to target node in the same area.
    private void FindPathWithinSameArea(PathRequestPerson request, Action<PathResultPerson> callback, CancellationToken ct)
    {
        try
        {
            // Start a stopwatch for finding a path.
            Stopwatch pathFindingStopwatch = Stopwatch.StartNew();

            // Clear the statistics from previous pathfinding operations.
            mainStatistics.Clear();
            // The path counters are reset only here, so statistics accumulate across the later
            // adjacent-area and full-search stages of one request.
            detailPathsCount = 0;
            cachedPathsCount = 0;

            // Find nearest node to the start position, which has permissions for person permissions.
            Nodes.PersonNode startNode = GetNearestNode(request.startPos, request.permissions);

            if (startNode == null)
            {
                callback(new PathResultPerson
                {
                    success = false,
                    callback = request.callback
                });

                return;
            }

            // Find nearest node to the target position, which has permissions for person permissions.
            Nodes.PersonNode targetNode = GetNearestNode(request.targetPos, request.permissions);

            if (targetNode == null)
            {
                callback(new PathResultPerson
                {
                    success = false,
                    callback = request.callback
                });

                return;
            }

            if (startNode == targetNode)
            {
                callback(new PathResultPerson
                {
                    path = new[] { startNode },
                    success = true,
                    callback = request.callback
                });

                return;
            }

            // Check if the start node and target node are in the same area, to scan candidate nodes.
            if (startNode.CompareArea(targetNode))
            {
                // Regular pathfinding which may produce failing outputs. 
                PathResultPerson foundPath = FindDetailedPath(new PathRequestDetailPerson()
                {
                    startNode = startNode,
                    targetNode = targetNode,
                    permissions = request.permissions,
                    callback = request.callback
                }, ct, request.log);

                // If found the path sucessfully, then call back the callback function to return the new path.
                if (foundPath.success)
                {
                    foundPath.pathCalculationStatistics = SetStatistics(pathFindingStopwatch.Elapsed.TotalMilliseconds, foundPath.success);
                    callback(foundPath);
                }
                else
                {
                    // If can't find a path, then create a new request to adjust the failing pathfinding operation.
                    foundPath.startNode = startNode;
                    foundPath.targetNode = targetNode;
                    foundPath.permissions = request.permissions;
                    foundPath.pathFindingType = Enums.PathFindingType.SameArea;
                    foundPath.shouldAttemptNewSearch = true;
                    foundPath.log = request.log;
                    callback(foundPath);
                }
            }
            else
            {
                // If are not in the same area, then, create a new request to start new pathfinding operation.
                callback(new PathResultPerson
                {
                    startNode = startNode,
                    targetNode = targetNode,
                    permissions = request.permissions,
                    callback = request.callback,
                    pathFindingType = Enums.PathFindingType.SameArea,
                    shouldAttemptNewSearch = true,
                    log = request.log
                });
            }
        }
        catch (Exception e)
        {
            Debug.LogError("E12: " + e.GetType().Name + " in pathfinding: " + e.StackTrace + " " + e.Message);
            
            PathNotFound(null, null, callback, request.callback);
        }
    }

    // Used with default pathfinders, for scanning candidate nodes and connection points. This function tries to find a path from 
    // start node to target node in the adjacent areas.
    private void FindPathAdjacentArea(PathRequestPerson request, Action<PathResultPerson> callback, CancellationToken ct)
    {
        try
        {
            // Start a stopwatch for finding a path.
            Stopwatch pathFindingStopwatch = Stopwatch.StartNew();

            // Clear the statistics from previous pathfinding operations.
            mainStatistics.Clear();

            // Get start node and target node from the request.
            Nodes.PersonNode startNode = request.startNode;
            Nodes.PersonNode targetNode = request.targetNode;

            // Get the start area according to the start node's area number.
            GenericArea startArea = AreaManager<GenericArea>.GetArea(startNode.areaNbr);

            if (startArea == null)
            {
                PathNotFound(startNode, targetNode, callback, request.callback);
                return;
            }
            
            // Get the target area according to the target node's area number.
            GenericArea targetArea = AreaManager<GenericArea>.GetArea(targetNode.areaNbr);

            if (targetArea == null)
            {
                PathNotFound(startNode, targetNode, callback, request.callback);
                return;
            }

            // adjacentTransitionDatas is a variable used to store all transitions
            // that can be reached from start node and allow passage to an area adjacent
            // to start node's area
            adjacentTransitionDatas.Clear();

            // reachableTransitionDatas is a variable used to store all transitions
            // that can be reached from start node
            reachableTransitionDatas.Clear();

            nonReachableTransitionDatas.Clear();

            // Create a copy of all transition items.
            transitionDatas = new List<FloorTransitionData>(GenericAreaManager.allTransitionItems);

            // Scan all transition items
            int transitionDatasCount = transitionDatas.Count;
            for (int i = 0; i < transitionDatasCount; i++)
            {
                FloorTransitionData floorData = transitionDatas[i];

                if (floorData == null) continue; // Exclude transition items marked as null.

                if (!request.permissions.unrestrictedAccess && floorData.isSecurityCheckpoint) continue; // Exclude security checkpoints if requested without unrestricted access.

                if (floorData.isStand && !request.permissions.HasAccess(Enums.SpecificZoneType.StaffZone)) continue; // Exclude stand transition zones if request does not allow it.

                // Scan transition item if it is able to pass from start area, and can be reached
                // from start node.
                if (floorData.CanTransition(startNode.Floor, false)
                    && floorData.ExistInArea(startArea)
                    && floorData.GetTransitionNode(startNode, false, false) != null)
                {
                    // Add it to reachableTransitionDatas because it can be reached from start node.
                    reachableTransitionDatas.Add(floorData);

                    // Get opposite area which is who's in front of the transition item
                    var oppositeArea = floorData.GetOppositeArea(startArea);

                    // Check if the areaID is equal to target area ID.
                    if (oppositeArea?.Equals(targetArea) == true)
                    {
                        // Add it to adjacent transitions because it can help us to find a path
                        // through all adjacent routes
                        adjacentTransitionDatas.Add(floorData);
                    }
                }
            }

            // If there are no reachable transitions, there is no need to try to find path.
            if (reachableTransitionDatas.Count == 0)
            {
                PathNotFound(startNode, targetNode, callback, request.callback);
                return;
            }

            // If start node's area and target node's area are different areas, then,
            // try to find paths through adjacent routes. If we know that they are in
            // the same area, then no need to scan adjacent routes.
            if (startArea.nbr != targetArea.nbr)
            {
                // If there are multiple adjacent transitions available, then, sort it
                // based on its randomized distance to start node.
                if (adjacentTransitionDatas.Count > 1)
                {
                    // The same two random factors from the request are used for the whole sort, so
                    // the ordering between candidates stays consistent while still varying from
                    // one request to the next.
                    var randomA = request.randomA;
                    var randomB = request.randomB;

                    Vector3 startPos = startNode.worldPosition;

                    // The comparer can report inconsistent orderings, so a failed sort is ignored
                    // and the list order is left as it is.
                    try
                    {
                        adjacentTransitionDatas.Sort((a, b) => (Utils.GetDistance2D(startPos, a.position) * randomA)
                            .CompareTo(Utils.GetDistance2D(startPos, b.position) * randomB));
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                }

                // Scan all adjacent routes to find if at least one can be reached from both 
                // start and target nodes.
                int adjacentDatasCount = adjacentTransitionDatas.Count;
                for (int i = 0; i < adjacentDatasCount; i++)
                {
                    FloorTransitionData floorData = adjacentTransitionDatas[i];

                    Nodes.PersonNode remoteNode = floorData.GetTransitionNode(startNode, false, false);

                    if (floorData.GetTransitionNode(startNode, false, false) == null) continue;

                    // Try to scan detail path from start node to the transition item.
                    PathResultPerson foundNodesPath = FindDetailedPath(new PathRequestDetailPerson()
                    {
                        startNode = startNode,
                        targetNode = remoteNode,
                        permissions = request.permissions,
                        callback = request.callback
                    }, ct, request.log);

                    if (foundNodesPath.success)
                    {
                        foundNodesPath.pathCalculationStatistics = SetStatistics(pathFindingStopwatch.Elapsed.TotalMilliseconds, foundNodesPath.success);

                        Nodes.PersonNode newTransitionPoint = floorData.GetOppositeTransitionNode(remoteNode, request.permissions, false);

                        // Try to scan detail path from the opposite side of the transition item to the target node.
                        PathResultPerson foundNodesPath2 = FindDetailedPath(new PathRequestDetailPerson()
                        {
                            startNode = newTransitionPoint,
                            targetNode = targetNode,
                            permissions = request.permissions,
                            callback = request.callback
                        }, ct, request.log);

                        // If the second part fails, try the next adjacent transition item.
                        if (!foundNodesPath2.success) continue;

                        foundNodesPath.MergeResult(foundNodesPath2);
                        foundNodesPath.pathCalculationStatistics = SetStatistics(pathFindingStopwatch.Elapsed.TotalMilliseconds, foundNodesPath2.success);
                        foundNodesPath.pathFindingType = Enums.PathFindingType.AdjacentArea;
                        callback(foundNodesPath);
                        return;
                    }

                    // The transition item can't be reached from start node.
                    nonReachableTransitionDatas.Add(floorData);
                }

                // Clean non-reachable transition items from reachable transition items list.
                int nonReachableCount = nonReachableTransitionDatas.Count;
                for (int i = 0; i < nonReachableCount; i++)
                {
                    reachableTransitionDatas.Remove(nonReachableTransitionDatas[i]);
                }

                // If no reachable transition available, then, no need to try to perform search
                // pathfinding, path is not found.
                if (reachableTransitionDatas.Count == 0)
                {
                    PathNotFound(startNode, targetNode, callback, request.callback);
                    return;
                }
            }

            callback(new PathResultPerson()
            {
                startNode = startNode,
                targetNode = targetNode,
                success = false,
                callback = request.callback,
                permissions = request.permissions,
                shouldAttemptNewSearch = true,
                pathFindingType = Enums.PathFindingType.AdjacentArea,
                startArea = startArea,
                targetArea = targetArea,
                reachableTransitionsFromStart = reachableTransitionDatas,
                log = request.log
            });
        }
        catch (Exception e)
        {
            Debug.LogError("E13: " + e.GetType().Name + " in pathfinding: " + e.StackTrace + " " + e.Message);
        }
    }

    // Used with default pathfinders. This function tries to find a path from 
    // start node to target node in the connected areas through available
    // reachable transition points.
    // Useful for scanning valid path if previous pathfinding scannings failed with plain way in the adjacent areas search.
    private void FullSearch(PathRequestPerson request, Action<PathResultPerson> callback, CancellationToken ct)
    {
        try
        {
            // Start a stopwatch for finding a path.
            Stopwatch pathFindingDuration = Stopwatch.StartNew();
            int searchLoop = 0;

            bannedTransitions.Clear();
            bannedTransitionItemsFromTarget.Clear();
            bannedTransitionItemsFromStart.Clear();

            // Create a copy of all transition items.
            transitionDatas = new List<FloorTransitionData>(GenericAreaManager.allTransitionItems);

            // Clean data of all transition item data arrays
            for (int i = 0; i < nodeDatasFloorArray.Length; i++)
            {
                nodeDatasFloorArray.array[i].Clear();
            }

            PathResultPerson trialPath;
            PathResultPerson lastTransitionPath;

            // To easily control outbreak, this loop is required. The outbreak
            // occurs when the algorithm fails to scan a path, and could not locate
            // a valid path. Each unscanned valid path possibility will be added
            // to banned lists (transitions, transitionItemsFromStart and transitionItemFromTarget).
            // so as each while loop executed, banned lists will contains more banned items.
            while (true)
            {
                if (ct.IsCancellationRequested)
                {
                    PathNotFound(request.startNode, request.targetNode, callback, request.callback);
                    return;
                }

                searchLoop++;

                // If the algorithm fails to scan a path 100 time, then the loop
                // is unrecoverable and must be terminated.
                if (searchLoop > 100)
                {
                    PathNotFound(request.startNode, request.targetNode, callback, request.callback);
                    return;
                }

                // Cleaning data of openset's transition items and its array.
                openSet.ResetHeap();
                for (int i = 0; i < nodeDatasFloorArray.Length; i++)
                {
                    nodeDatasFloorArray.array[i].Clear();
                }

                nodeDatasFloorArray.Clear();


                // Scan all reachable transitions from start;
                // pre-defined reachable transitions list existing within pathfinding request
                // but this list is created by just considering that which transition item nodes
                // are walkable beside from finding access to reach them, so if there is no path found
                // before trying to scan a floor transition point, the algorithm must find a path 
                // from start node to the reachable transition point first.
                if (request.reachableTransitionsFromStart.Length > 1)
                {
                    for (int i = 0; i < request.reachableTransitionsFromStart.Length; i++)
                    {
                        FloorTransitionData floorData = request.reachableTransitionsFromStart[i];

                        if (floorData == null) continue; // Exclude transition items marked as null.
                        if (bannedTransitionItemsFromStart.Contains(floorData.ReferenceBytes)) continue; // Exclude banned transition points (eg: If does not find a valid path to reach the data.)

                        NodeData<FloorTransitionData> nodeData = GetNodeData(floorData);
                        float distanceToStart = Utils.GetDistance2D(request.startNode.worldPosition, floorData.position);

                        // Just calculate the distance value from start to both and push the private calculated distance
                        // through g cost and h cost, this does not mean actually calculate of movement cost or such an
                        // destination properties.
                        nodeData.gCost = (int)(distanceToStart * (float)Utils.RandomRangeThreadSafe(RANDOM_RANGE_MIN, RANDOM_RANGE_MAX));

                        float distanceToEnd = Utils.GetDistance2D(request.targetNode.worldPosition, floorData.position);

                        nodeData.hCost = (int)(distanceToEnd * (float)Utils.RandomRangeThreadSafe(RANDOM_RANGE_MIN, RANDOM_RANGE_MAX));

                        openSet.Add(floorData);
                        nodeDatasFloorArray.Add(nodeData);
                        nodeData.openedBy = BY_START;
                    }

                    // Exception: Start or target node is directly transition node in this case we
                    // can't find a path among multiple connection points because start/target node is directly
                    // linked connection point
                } else if (request.reachableTransitionsFromStart.Length == 1)
                {
                    NodeData<FloorTransitionData> nodeData = GetNodeData(request.reachableTransitionsFromStart[0]);

                    openSet.Add(request.reachableTransitionsFromStart[0]);
                    nodeDatasFloorArray.Add(nodeData);
                    nodeData.openedBy = BY_START;
                }


                // If there is no path exist to reach reachable transitions from start node, then,
                // no need to try to find a path, because there is no valid path.
                if (openSet.Count == 0)
                {
                    PathNotFound(request.startNode, request.targetNode, callback, request.callback);
                    return;
                }

                closedSet.Clear();
                floorTransitionPoints.Clear();
                
                FloorTransitionData node = null;
                bool foundPath = false;

                // Simple forward search algorithm to find a path
                while (openSet.Count > 0)
                {
                    if (ct.IsCancellationRequested)
                    {
                        PathNotFound(request.startNode, request.targetNode, callback, request.callback);
                        return;
                    }

                    node = openSet.RemoveFirst();
                    NodeData<FloorTransitionData> nodeData = GetNodeData(node);
                    
                    nodeData.closed = true;

                    closedSet.Add(node.ReferenceBytes);

                    // Both sides of the transition are tried as the area it was entered from,
                    // because the search does not record which side it arrived on.
                    GenericArea[] areas = { AreaManager<GenericArea>.GetArea(node.LowerNode.areaNbr), AreaManager<GenericArea>.GetArea(node.UpperNode.areaNbr) };

                    for (int i = 0; i < areas.Length; i++)
                    {
                        if (areas[i] == null) continue;

                        GenericArea oppositeArea = node.GetOppositeArea(areas[i]);

                        if (oppositeArea == null) continue;
                        
                        // The popped transition itself faces the target area, so the area chain is
                        // already complete.
                        if (oppositeArea.Equals(request.targetArea))
                        {
                            // If the algorithm is able to locate path to the transition point
                            // which facing the target area; then add that transition point to
                            // connection points list, and finish pathfinding search.
                            if (!bannedTransitionItemsFromTarget.Contains(node.ReferenceBytes))
                            {
                                floorTransitionPoints.Add(node);
                                foundPath = true;
                                break;
                            }
                        }

                        int transitionDatasCount = transitionDatas.Count;
                        for (int x = 0; x < transitionDatasCount; x++)
                        {
                            FloorTransitionData floorData = transitionDatas[x];

                            if (floorData == null) continue; // Exclude transition items marked as null.
                            if (!request.permissions.unrestrictedAccess && floorData.isSecurityCheckpoint) continue; // Exclude security checkpoints if requested without unrestricted access.
                            if (floorData.isStand && !request.permissions.HasAccess(Enums.SpecificZoneType.StaffZone)) continue; // Exclude stand transition zones if request does not allow it.
                            
                            NodeData<FloorTransitionData> neighbourNodeData = GetNodeData(floorData);
                            if (neighbourNodeData.closed) continue; // Exclude visited floor transition points.
                            
                            if (!floorData.ExistInArea(oppositeArea)) continue; // Exclude transition points which are not exist within opposite areas.
                            
                            if (closedSet.Contains(floorData.ReferenceBytes)) continue; // Exclude transition points which has already been checked.

                            if (!floorData.CanTransition(oppositeArea.Floor, false)) continue; // Exclude transition points which allows pathfinding only in target floors.
                            
                            // Bans are unordered pairs: banning A to B also bans B to A.
                            if (bannedTransitions.Contains(new Transitions()
                                {
                                    transitionItemA = node.ReferenceBytes,
                                    transitionItemB = floorData.ReferenceBytes
                                }))
                            {
                                continue; // Exclude banned transition points
                            }
                            
                            // Costs between transitions are scaled by a random factor in 0.8–1.2,
                            // so repeat searches may choose different chains. For example, 100
                            // units becomes 80 to 120.
                            float newCostToNeighbour = nodeData.gCost + heuristic(node.position, floorData.position) * (float)Utils.RandomRangeThreadSafe(RANDOM_RANGE_MIN, RANDOM_RANGE_MAX);

                            bool isInOpenset = neighbourNodeData.openedBy != 0;

                            if (newCostToNeighbour < neighbourNodeData.gCost || !isInOpenset)
                            {
                                nodeDatasFloorArray.Add(neighbourNodeData);

                                neighbourNodeData.gCost = (int)newCostToNeighbour;
                                // The hCost adds a per-floor penalty toward the target's floor,
                                // which pushes the search to prefer transitions that reach the
                                // right floor.
                                neighbourNodeData.hCost = heuristic(floorData.position, request.targetNode.worldPosition) + (int)Utils.GetFloorPenalty(oppositeArea.Floor, request.targetNode.Floor, 10f);
                                
                                neighbourNodeData.parent = node;

                                if (!isInOpenset)
                                {
                                    openSet.Add(floorData);
                                    neighbourNodeData.openedBy = BY_START;
                                }
                                else
                                {
                                    openSet.UpdateItem(floorData);
                                }
                            }

                            GenericArea transitionItemOppositeArea = floorData.GetOppositeArea(oppositeArea);

                            if (transitionItemOppositeArea != null
                                && transitionItemOppositeArea.Equals(request.targetArea)
                                && !bannedTransitionItemsFromTarget.Contains(floorData.ReferenceBytes))
                            {
                                // With unrestricted access, a checkpoint that faces the target
                                // area is used only within 10 units (2D) of the target. Farther
                                // ones are skipped so another way in is found.
                                if (request.permissions.unrestrictedAccess
                                    && floorData.isSecurityCheckpoint
                                    // If the security checkpoint is far (10m) from destination then,
                                    // do not pass it, find another valid path to reach destination.
                                    && Utils.GetDistance2D(request.targetNode.worldPosition, floorData.position) > 10f)
                                {
                                    continue;
                                }


                                // Without unrestricted access, a checkpoint is not recorded as a
                                // connection point, but the search still ends on it.
                                if (request.permissions.unrestrictedAccess || !floorData.isSecurityCheckpoint) floorTransitionPoints.Add(floorData);

                                node = floorData;
                                foundPath = true;
                                break;
                            }
                        }

                        if (foundPath)
                        {
                            break;
                        }
                    }

                    if (foundPath)
                    {
                        break;
                    }
                }

                if (!foundPath)
                {
                    PathNotFound(request.startNode, request.targetNode, callback, request.callback);
                    return;
                }
                else
                {
                    // A checkpoint with no parent transition ends the search as not found.
                    if (node == null || node.isSecurityCheckpoint && nodeDatasFloors[node].parent == null)
                    {
                        PathNotFound(request.startNode, request.targetNode, callback, request.callback);
                        return;
                    }

                    // End of path (This path will end us in target area)
                    Nodes.PersonNode outsideTransitionNode = node.GetTransitionNode(request.targetNode, true, request.permissions.unrestrictedAccess);

                    // If unable to find a valid transition node to continue target node (Or its like an error) throw path not found.
                    if (outsideTransitionNode == null)
                    {
                        PathNotFound(request.startNode, request.targetNode, callback, request.callback);
                        return;
                    }

                    
                    // Try to find a valid path, between end in target area and target node
                    trialPath = FindDetailedPath(new PathRequestDetailPerson()
                    {
                        startNode = request.targetNode,
                        targetNode = outsideTransitionNode,
                        permissions = request.permissions,
                        callback = request.callback
                    }, ct, request.log, false);

                    trialPath.pathFindingType = Enums.PathFindingType.FullSearch;

                    // If unable to find, then, ban the transition item and try again.
                    if (!trialPath.success)
                    {
                        bannedTransitionItemsFromTarget.Add(node.ReferenceBytes);
                        continue;
                    }

                    int floorIndexCount = 0;
                    while (true)
                    {
                        FloorTransitionData parentNode = GetNodeData(node).parent;

                        if (parentNode == null) break;

                        floorIndexCount++;

                        // In some cases, algorithm traps in infinity loop, if the index count is higher
                        // than the transition items count, then we have trapped in infinity loop.
                        if (floorIndexCount > transitionDatas.Count)
                        {
                            PathNotFound(request.startNode, request.targetNode, callback, request.callback);
                            return;
                        }

                        node = parentNode;

                        if (!request.permissions.unrestrictedAccess)
                        {
                            // Checkpoints stay in the parent chain for walking, but they are not
                            // recorded as connection points without unrestricted access.
                            if (node.isSecurityCheckpoint) continue;
                        }

                        // find connection points from the first to the final
                        floorTransitionPoints.Add(node);
                    }

                    // After determining all connection points, we must find out
                    // if all important methods of transitions can be reached.
                    // eg. We can't find a valid path to transfer to continue in next connection node.
                    bool pathsAreGood = true;

                    if (floorTransitionPoints.Count > 1)
                    {
                        for (int i = 0; i < floorTransitionPoints.Count - 1; i++)
                        {
                            node = floorTransitionPoints[i];
                            FloorTransitionData nextNode = floorTransitionPoints[i + 1];

                            // Each leg starts from the far side of the current transition,
                            // measured from where the previous leg ended, and ends at the entry of
                            // the next one.
                            outsideTransitionNode = node.GetOppositeTransitionNode(outsideTransitionNode, request.permissions, true);

                            if (outsideTransitionNode == null)
                            {
                                bannedTransitions.Add(new Transitions()
                                {
                                    transitionItemA = node.ReferenceBytes,
                                    transitionItemB = nextNode.ReferenceBytes
                                });

                                pathsAreGood = false;
                                break;
                            }

                            Nodes.PersonNode insideTransitionNode = nextNode.GetTransitionNode(outsideTransitionNode, true, false);

                            if (insideTransitionNode == null)
                            {
                                bannedTransitions.Add(new Transitions()
                                {
                                    transitionItemA = node.ReferenceBytes,
                                    transitionItemB = nextNode.ReferenceBytes
                                });

                                pathsAreGood = false;
                                break;
                            }

                            PathResultPerson expectedPath = FindDetailedPath(new PathRequestDetailPerson()
                            {
                                startNode = outsideTransitionNode,
                                targetNode = insideTransitionNode,
                                permissions = request.permissions,
                                callback = request.callback
                            }, ct, request.log, false);

                            if (!expectedPath.success)
                            {
                                bannedTransitions.Add(new Transitions()
                                {
                                    transitionItemA = node.ReferenceBytes,
                                    transitionItemB = nextNode.ReferenceBytes
                                });

                                pathsAreGood = false;
                                break;
                            }

                            // Legs are appended in target-to-start order. The whole array is
                            // reversed once at the end.
                            trialPath.MergeResult(expectedPath);
                            node = nextNode;
                            outsideTransitionNode = insideTransitionNode;
                        }
                    }

                    if (pathsAreGood)
                    {
                        // Find a path from last transition point's outside to start node.
                        outsideTransitionNode = node.GetOppositeTransitionNode(trialPath.path[trialPath.path.Length - 1], request.permissions, true);

                        if (outsideTransitionNode == null)
                        {
                            PathNotFound(request.startNode, request.targetNode, callback, request.callback);
                            return;
                        }

                        // Try to find a valid path, between last transition point's outside to start node.
                        lastTransitionPath = FindDetailedPath(new PathRequestDetailPerson()
                        {
                            startNode = outsideTransitionNode,
                            targetNode = request.startNode,
                            permissions = request.permissions,
                            callback = request.callback
                        }, ct, request.log, false);

                        // If able to find, then, it is successful.
                        if (lastTransitionPath.success)
                        {
                            break;
                        }

                        // Otherwise ban item from start and try again.
                        bannedTransitionItemsFromStart.Add(node.ReferenceBytes);
                    }
                }
            }

            // Merge results of the target point to first transition point's final (nearest to target node side) path, and start point have found.
            trialPath.MergeResult(lastTransitionPath);

            // Reverse the final path, because the final path flows from the nearest point to target node to start node,
            Array.Reverse(trialPath.path);

            // Increase node usage values of path.
            for (int i = 0; i < trialPath.path.Length; i++)
            {
                // Usage counts rise only for regular nodes on the chosen route. Transition nodes
                // are skipped.
                if (!trialPath.path[i].IsTransitionNode) trialPath.path[i].NodeUsage++;
            }

            // Calculate pathfinding process duration.
            trialPath.pathCalculationStatistics = SetStatistics(pathFindingDuration.Elapsed.TotalMilliseconds, trialPath.success);

            // Finish the pathfinding and push the value to the callback function from
            // process request.
            callback(trialPath);
        }
        catch (Exception e)
        {
            Debug.LogError("E11: " + e.GetType().Name + " in pathfinding: " + e.StackTrace + " " + e.Message);
            PathNotFound(null, null, callback, request.callback);
        }
    }

    public void StartPathFinder(PathRequestPerson request, Action<PathResultPerson> callback, CancellationToken ct)
    {
        switch (request.pathFindingType)
        {
            // Used with default pathfinders, for scanning candidate nodes. This function tries to find a path from 
            // start node to target node in the same area.
            case Enums.PathFindingType.SameArea:
                FindPathWithinSameArea(request, callback, ct);
                break;

            // Used with default pathfinders, for scanning candidate nodes and connection points. This function tries to find a path from 
            // start node to target node in the adjacent areas.
            case Enums.PathFindingType.AdjacentArea:
                FindPathAdjacentArea(request, callback, ct);
                break;

            // Used with default pathfinders. This function tries to find a path from 
            // start node to target node in the connected areas through available
            // reachable transition points.
            // Useful for scanning valid path if previous pathfinding scannings failed with plain way in the adjacent areas search.
            case Enums.PathFindingType.FullSearch:
                FullSearch(request, callback, ct);
                break;
        }
    }

    /// <summary>
    /// A failure still carries start and target, either of which may be null, so the caller can
    /// retry or log with them.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void PathNotFound(Nodes.PersonNode startNode, Nodes.PersonNode targetNode, Action<PathResultPerson> callback, Action<Nodes.PersonNode[], bool> requestCallback)
    {
        callback(new PathResultPerson()
        {
            path = new[] { startNode, targetNode },
            success = false,
            callback = requestCallback
        });
    }

    /// <summary>
    /// Joins the two half-searches into one start-to-target array: start node, the forward chain,
    /// the reversed backward chain, then the target. The two meeting nodes sit side by side in the
    /// middle, and the length is pathA + pathB + 2; with chains of 3 and 4 nodes the result holds
    /// 9.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private Nodes.PersonNode[] BiRetracePath(Nodes.PersonNode nodeAStart, Nodes.PersonNode nodeATarget,
        Nodes.PersonNode nodeBStart, Nodes.PersonNode nodeBTarget)
    {
        pathA = RetracePath(nodeAStart, nodeATarget);
        pathB = RetracePath(nodeBStart, nodeBTarget);

        // The backward chain runs from the target outwards toward the meeting node, so it is
        // flipped to read from the meeting node toward the target.
        Array.Reverse(pathB);

        // The end nodes are placed by hand, so two slots are reserved for them beyond the two
        // chain lengths.
        var finalPathLength = pathA.Length + pathB.Length + 2;

        finalPath = new Nodes.PersonNode[finalPathLength];

        finalPath[0] = nodeAStart;

        pathA.CopyTo(finalPath, 1);
        pathB.CopyTo(finalPath, pathA.Length + 1);

        finalPath[finalPathLength - 1] = nodeBStart;

        return finalPath;
    }

    /// <summary>
    /// Walks parent links from targetNode back to startNode and returns them in forward order. It
    /// writes the shared path list and the waypoints field, so a second call overwrites the first
    /// call's buffers but not the array it already returned.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private Nodes.PersonNode[] RetracePath(Nodes.PersonNode startNode, Nodes.PersonNode targetNode)
    {
        Nodes.PersonNode currentNode = targetNode;
        path.Clear();
        // The target node ends up in the list twice, once here and once on the first loop pass,
        // because the loop adds currentNode before it steps to the parent.
        path.Add(targetNode);
        int time = 0;
        try
        {
            while (currentNode != startNode)
            {
                // Bounds the walk so a parent cycle ends the loop with an empty path instead of
                // hanging the worker thread.
                if (time > 100000000)
                {
                    UnityEngine.Debug.LogError(
                        $"Retrace Path loop timed out! From: {startNode.worldPosition} to {targetNode.worldPosition}");
                    return new Nodes.PersonNode[0];
                }

                path.Add(currentNode);

                currentNode = nodeDatas[currentNode].parent;

                time++;
            }
        }
        catch (NullReferenceException)
        {
            return new Nodes.PersonNode[0];
        }

        waypoints = path.ToArray();

        // path is backwards - reverse
        Array.Reverse(waypoints);
        
        return waypoints;
    }

    /// <summary>
    /// A cached path is dropped from the cache only when one of its nodes is no longer walkable.
    /// When access is denied, it is only rejected for this request, because other permission sets
    /// may still use it.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    bool ValidateCachedPath(CachedPath<Nodes.PersonNode> pathToValidate, PersonPermissions permissions)
    {
        bool walkableCheck = true;
        bool permissionCheck = true;

        for (int i = 0; i < pathToValidate.path.Length; i++)
        {
            if (!pathToValidate.path[i].isWalkable)
            {
                walkableCheck = false;
                break;
            }

            if (!permissions.HasAccess(pathToValidate.path[i].GenericZoneType, pathToValidate.path[i].SpecificZoneType))
            {
                permissionCheck = false;
                break;
            }
        }

        if (!walkableCheck)
        {
            pathFinderCache.RemoveCachedPath(pathToValidate);
            return false;
        }

        if (!permissionCheck) return false;
        
        return true;
    }

    /// <summary>
    /// Returns the node at the position when it is walkable and allowed. Otherwise it runs a
    /// breadth-first flood outward and returns the first neighbour that is walkable, in the same
    /// area as the node it was reached from, and allowed. It returns null when nothing qualifies
    /// within the count limit.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private Nodes.PersonNode GetNearestNode(Vector3 startPosition, PersonPermissions permissions)
    {
        if (!GridManager.TryGetPersonNodeFromPosition(startPosition, out Nodes.PersonNode targetNode, true))
        {
            // Didn't find any nodes;
            return null;
        }

        if (targetNode.isWalkable && permissions.HasAccess(targetNode.GenericZoneType, targetNode.SpecificZoneType))
        {
            return targetNode;
        }

        // Caps how many nodes are enqueued before the search gives up, so an area with no allowed
        // node cannot flood the whole grid.
        int max = 17500;
        closedSetForSearch.Clear();
        openSetForSearch.Clear();
        openSetForSearch.Enqueue(targetNode);

        int count = 0;
        while (openSetForSearch.Count > 0)
        {
            Nodes.PersonNode node = openSetForSearch.Dequeue();
            closedSetForSearch.Add(node.worldPosition);

            int time = 0;
            int neighbourCount = node.NeighbourCount;
            // Starting each neighbour scan at a random offset spreads ties, so people standing on
            // the same blocked spot are not all sent to one neighbour.
            int randomZeroToNeighbourCount = Utils.RandomIndexInCollectionThreadSafe(node.neighbours);
            
            while (time < neighbourCount)
            {
                time++;
                // The offset is incremented before its first use and wraps at neighbourCount, so
                // every neighbour is visited exactly once per node.
                randomZeroToNeighbourCount++;
                if (randomZeroToNeighbourCount >= neighbourCount)
                {
                    randomZeroToNeighbourCount = 0;
                }

                Nodes.PersonNode neighbour = node.neighbours[randomZeroToNeighbourCount];

                if (neighbour == null || closedSetForSearch.Contains(neighbour.worldPosition) || openSetForSearch.Contains(neighbour))
                {
                    continue;
                }


                count++;
                // Non-walkable neighbours are still enqueued so the flood can spread through walls
                // and obstacles to reach open cells beyond them. They are just never returned.
                openSetForSearch.Enqueue(neighbour);

                if (!neighbour.isWalkable) continue;
                // Only a same-area neighbour is accepted, so the substitute node does not land on
                // another floor or in another room.
                if (!node.CompareArea(neighbour)) continue;

                if (permissions.HasAccess(neighbour.GenericZoneType, neighbour.SpecificZoneType))
                {
                    return neighbour;
                }

                // The limit is checked only after a candidate fails, so a match found on the step
                // that crosses the limit is still returned.
                if (count > max)
                {
                    return null;
                }
            }
        }

        return null;
    }
}
