/*
 * Finds routes along conveyor belt nodes with A*. A tilt tray can lead to any of its four
 * neighbours; every other node leads only to its TrueFrontNode. StartPathFinder uses the heap and
 * closed set held in fields and reports through a callback. VerifyPathExists builds its own heap
 * and set and returns the result directly, with the path as an out value. Both write gCost, hCost
 * and parent onto the nodes, which RetracePath follows back. Costs are 10 per straight step and 14
 * per diagonal step.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;

using System.Collections.Generic;

using Nodes;

public class PathFindingConveyorBelt
{
    Heap<ConveyorBeltNode> openSet;
    readonly HashSet<ConveyorBeltNode> closedSet;
    ConveyorBeltNode[] waypoints;
    readonly List<ConveyorBeltNode> neighbours;

    public PathFindingConveyorBelt()
    {
        closedSet = new HashSet<ConveyorBeltNode>();
        waypoints = new ConveyorBeltNode[0];
        neighbours = new List<ConveyorBeltNode>();
        openSet = new Heap<ConveyorBeltNode>(10000);
    }

    public void StartPathFinder(PathRequestConveyorBelt request,Action<PathResult<ConveyorBeltNode>> callback, CancellationToken ct)
    {
        openSet.Clear();
        closedSet.Clear();
        Array.Clear(waypoints, 0, 0);
        

        bool success = false;

        var startNode = request.pathRequest.startNode;

        var targetNode = request.pathRequest.targetNode;

       

        openSet.Add(request.pathRequest.startNode);

        while (openSet.Count > 0)
        {
            var currentNode = openSet.RemoveFirst();
            closedSet.Add(currentNode);
            // If the node just taken was the last open one and is a cargo destroyer, it replaces
            // the requested target and the search succeeds. A belt that runs out into a destroyer
            // therefore counts as a complete route.
            if (openSet.Count == 0 && currentNode.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.CargoDestroyer)
            {
                targetNode = currentNode;
                success = true;
                break;
                
            }

            if (currentNode == targetNode)
            {
                success = true;
                break;
            }

            if (currentNode == null)
            {
                success = false;
                break;
            }
            else
            {

                neighbours.Clear();
                // Tilt trays consider all four sides in front, right, back, left order; other belt
                // pieces only continue forward.
                if (currentNode.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.TiltTray)
                {
                    neighbours.Add(currentNode.frontNode);
                    neighbours.Add(currentNode.rightNode);
                    neighbours.Add(currentNode.backNode);
                    neighbours.Add(currentNode.leftNode);
                }
                else
                {
                    neighbours.Add(currentNode.TrueFrontNode);
                }

                for (int x = 0; x < neighbours.Count; x++)
                {
                    var nx = neighbours[x];
                    var neighbour = nx;
                    // Missing sides are null and are skipped, as are nodes already closed.
                    if (nx == null || closedSet.Contains(neighbour))
                    {
                        continue;
                    }
                    int newMovementCostToNeighbour = currentNode.gCost + GetDistance(currentNode, neighbour);
                    bool inOpenSet = openSet.Contains(neighbour);
                    // Costs, heuristic and parent live on the nodes themselves, so a neighbour
                    // first seen in this search always overwrites values left from any earlier
                    // search.
                    if (newMovementCostToNeighbour < neighbour.gCost || !inOpenSet)
                    {
                        neighbour.gCost = newMovementCostToNeighbour;
                        neighbour.hCost = GetDistance(neighbour, targetNode);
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
        if (success)
        {
            // targetNode may be the destroyer chosen above rather than the requested target.
            waypoints = RetracePath(request.pathRequest.startNode, targetNode);
        }
        callback(new PathResult<ConveyorBeltNode>(waypoints, success,request.pathRequest.callback));

    }

    public bool VerifyPathExists(ConveyorBeltNode startNode, ConveyorBeltNode targetNode, out ConveyorBeltNode[] path)
    {
        // Local collections keep this check from disturbing the fields used by StartPathFinder,
        // though the node fields are still overwritten.
        var openSet = new Heap<ConveyorBeltNode>(64);
        HashSet<ConveyorBeltNode> closedSet = new HashSet<ConveyorBeltNode>();
        openSet.Add(startNode);
        bool success = false;
        while (openSet.Count > 0)
        {
            var currentNode = openSet.RemoveFirst();
            closedSet.Add(currentNode);

            if (currentNode == null)
            {
                success = false;
                break;
            }
            if (currentNode == targetNode)
            {
                success = true;
                break;
            }
            ConveyorBeltNode[] neighbours;
            if (currentNode.conveyorBeltNodeType == Enums.ConveyorBeltNodeType.TiltTray)
            {
                neighbours = new ConveyorBeltNode[] { currentNode.frontNode, currentNode.rightNode, currentNode.backNode, currentNode.leftNode };

            }
            else
            {
                neighbours = new ConveyorBeltNode[] { currentNode.TrueFrontNode };
            }

            for (int x = 0; x < neighbours.Length; x++)
            {
                var nx = neighbours[x];
                var neighbour = nx;
                if (nx != null && !closedSet.Contains(neighbour))
                {
                    int newMovementCostToNeighbour = currentNode.gCost + GetDistance(currentNode, neighbour);
                    bool inOpenSet = openSet.Contains(neighbour);
                    if (newMovementCostToNeighbour < neighbour.gCost || !inOpenSet)
                    {
                        neighbour.gCost = newMovementCostToNeighbour;
                        neighbour.hCost = GetDistance(neighbour, targetNode);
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
        if (success)
        {
            path = RetracePath(startNode, targetNode);
        }
        else
        {
            // On failure path is an empty array, not null.
            path =new ConveyorBeltNode[0];
        }
        return success;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    ConveyorBeltNode[] RetracePath(ConveyorBeltNode startNode, ConveyorBeltNode endNode)
    {
        List<ConveyorBeltNode> path = new List<ConveyorBeltNode>();
        ConveyorBeltNode currentNode = endNode;
        path.Add(endNode);
        // The end node is added first and skipped inside the loop, and the start node is never
        // added. So A-B-C gives B, C, and a start equal to the end gives just that node.
        while (currentNode != startNode)
        {
            if (currentNode != endNode)
            {
                path.Add(currentNode);
            }
            currentNode = currentNode.parent as ConveyorBeltNode;
        }
        var wayPoints = path.ToArray();
        Array.Reverse(wayPoints);
        return wayPoints;
    }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int GetDistance(ConveyorBeltNode nodeA, ConveyorBeltNode nodeB)
    {
        int dstX = Abs((int)(nodeA.worldPosition.x - nodeB.worldPosition.x));
        int dstY = Abs((int)(nodeA.worldPosition.y - nodeB.worldPosition.y));


        // Diagonal steps cover the shorter axis and straight steps cover the rest: dx 3 and dy 1
        // give 14*1 + 10*2 = 34. Coordinate differences are truncated to int before Abs.
        if (dstX > dstY)
        {
            return 14 * dstY + 10 * (dstX - dstY);
        }
        return 14 * dstX + 10 * (dstY - dstX);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public int Abs(int x)
    {
        // x >> 31 is 0 for non-negative x and -1 for negative x. For -5 that gives (-5 ^ -1) -
        // (-1) = 4 + 1 = 5. int.MinValue comes back unchanged.
        return (x ^ (x >> 31)) - (x >> 31);
    }
}
