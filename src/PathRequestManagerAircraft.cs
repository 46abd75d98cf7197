using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using UnityEngine;


using Nodes;

public class PathRequestManagerAircraft : Singleton<PathRequestManagerAircraft>, IThreadableTask<PathRequestAircraft, PathResult<TaxiwayNode>>
{
    readonly PathFindingAircraft pathFinderAstar = new PathFindingAircraft();
    readonly Queue<PathRequestAircraft> todoAstarJobs = new Queue<PathRequestAircraft>();
    readonly Queue<PathResult<TaxiwayNode>> completedAstarJobs = new Queue<PathResult<TaxiwayNode>>();
    public bool SystemGo { get; private set; }
    /// <summary>
    /// Initialize forces this off when the game setting disables threading.
    /// </summary>
    public bool useThreading = false;
    /// <summary>
    /// Queue lengths copied on each Update.
    /// </summary>
    [Space]
    public int currentAstarPathQueue;
    public int completedAstarPathQueue;
    public PathFindingStatistics pathFindingStatistics;

    readonly BlockingCollection<PathRequestAircraft> todo = new BlockingCollection<PathRequestAircraft>();

    public void Initialize()
    {
        if(GameSettingManager.EnableThreading == false)
        {
            useThreading = false;
        }
        if (useThreading)
        {
            TaskManager.RunTask(TaskUpdater, "PathRequestManagerAircraft");
        }
        else
        {
            SystemGo = true;
        }
    }

    new public void Update()
    {
        if (useThreading)
        {
            // Results are written from the worker thread, so the queue is drained under the same
            // lock that FinishedProcessingTask takes.
            lock (completedAstarJobs)
            {
                while (completedAstarJobs.Count > 0)
                {
                    var resultJob = completedAstarJobs.Dequeue();
                    resultJob.Callback();
                }
            }

            currentAstarPathQueue = todo.Count;
        }
        else
        {
            // Without threading, one search runs per frame. Its result is enqueued synchronously
            // and delivered a few lines below in the same Update, so with three queued requests
            // the last answer arrives on the third frame.
            if (todoAstarJobs.Count > 0)
            {
                var action = todoAstarJobs.Dequeue();
                pathFinderAstar.StartPathFinder(action, FinishedProcessingTask, TaskManager.Token);
            }

            if (completedAstarJobs.Count > 0)
            {
                var resultJob = completedAstarJobs.Dequeue();
                resultJob.Callback();
            }
            currentAstarPathQueue = todoAstarJobs.Count;
        }

        completedAstarPathQueue = completedAstarJobs.Count;
    }

    public void TaskUpdater()
    {
        // SystemGo is set before the wait, so it reads true while the task is still sleeping. The
        // task checks once per second until the grid exists and loading has finished.
        SystemGo = true;
        while (GridManager.GridIsCreated == false || SaveLoadGameDataController.loadComplete == false)
        {
            System.Threading.Thread.Sleep(1000);
        }
        try
        {
            while (!TaskManager.IsCancellationRequested)
            {
                // Take blocks until a request arrives. Cancelling the token makes it throw, and
                // the empty catch then ends the task quietly.
                pathFinderAstar.StartPathFinder(todo.Take(TaskManager.Token), FinishedProcessingTask, TaskManager.Token);
            }
        }
        catch (Exception) { }
    }

    public void RequestPath(Vector2 pathStart, Vector2 pathEnd, Action<TaxiwayNode[], bool> callback, bool enablePenalty,Enums.ThreeStepScale size, Enums.TravelDirection travelDirection)
    {
        var newRequest = new PathRequestAircraft
        {
            startPosition = (Vector3)pathStart,
            targetPosition = (Vector3)pathEnd,
            enablePenalty = enablePenalty,
            size = size,
            travelDirection = travelDirection,
            pathRequest = new PathRequest<TaxiwayNode>
            {
                callback = callback,
            }
        };

        Request(newRequest);
    }

    public void Request(PathRequestAircraft request)
    {
        if (useThreading)
        {
            todo.Add(request);
        }
        else
        {
            todoAstarJobs.Enqueue(request);
        }
    }

    public void FinishedProcessingTask(PathResult<TaxiwayNode> result)
    {
        // Statistics only count successful searches; in threaded mode this runs on the worker
        // thread.
        if(result.success)
        {
            pathFindingStatistics.UpdateStatistics(result.pathCalculationStatistics);
        }
        if (useThreading)
        {
            lock (completedAstarJobs)
            {
                completedAstarJobs.Enqueue(result);
            }
        }
        else
        {
            completedAstarJobs.Enqueue(result);
        }
    }

    /// <summary>
    /// Resolves both positions to their nearest taxiway nodes; if either node is missing, the
    /// callback gets null and false.
    /// </summary>
    public bool ValidateThatPathExists(Vector3 startPos, Vector3 targetPos, bool retrace, Action<Node[], bool> callback)
    {
        var startNode = Singleton<TaxiwayController>.Instance.GetNearestNode(startPos);
        if (startNode == null)
        {
            UnityEngine.Debug.Log("Start node is null!");
            callback(null, false);
            return false;
        }

        var targetNode = Singleton<TaxiwayController>.Instance.GetNearestNode(targetPos);
        if (targetNode == null)
        {
            UnityEngine.Debug.Log("Target node is null!");
            callback(null, false);
            return false;
        }

        return ValidateThatPathExists(startNode, targetNode, retrace, callback);
    }

    public bool ValidateThatPathExists(TaxiwayNode startNode, TaxiwayNode targetNode, bool retrace, Action<Node[], bool> callback)
    {
        if (startNode == null || targetNode == null)
        {
            callback(null, false);
            return false;
        }

        // The same node or the same position counts as found, with a one-node path.
        if (startNode.worldPosition == targetNode.worldPosition || startNode == targetNode)
        {
            callback(new Node[] { startNode }, true);
            return true;
        }

        // Breadth-first search in queue order: the gCost and hCost written below do not choose the
        // next node, and only parent matters for the retrace. Visited nodes are keyed by world
        // position, so two nodes at one position are expanded once. Unlike the A* search, only
        // activation is checked, not size or travel direction.
        HashSet<Vector3> closedSet = new HashSet<Vector3>();
        Queue<TaxiwayNode> openSet = new Queue<TaxiwayNode>();

        bool success = false;

        openSet.Enqueue(startNode);
       
        while (openSet.Count > 0)
        {
            var currentNode = openSet.Dequeue();
            closedSet.Add(currentNode.worldPosition);
            if (currentNode.worldPosition == targetNode.worldPosition)
            {
                success = true;
                break;
            }
            else
            {
                List<TaxiwayNode> neighbourNodes = currentNode.adjacentTaxiwayNodes;
                int neighboursLength = neighbourNodes.Count;
                for (int x = 0; x < neighboursLength; x++)
                {
                    var neighbour = neighbourNodes[x];
                    if(neighbour != null && neighbour.activated && !closedSet.Contains(neighbour.worldPosition))
                    {
                        bool inOpenSet = openSet.Contains(neighbour);
                        int newMovementCostToNeighbour = currentNode.gCost + Utils.GetAStarDistance(currentNode.worldPosition,neighbour.worldPosition);
                        if (newMovementCostToNeighbour < neighbour.gCost || !inOpenSet)
                        {
                            neighbour.gCost = newMovementCostToNeighbour;
                            neighbour.hCost = Utils.GetAStarDistance(neighbour.worldPosition, targetNode.worldPosition);
                            neighbour.parent = currentNode;

                            if (!inOpenSet)
                            {
                                openSet.Enqueue(neighbour);
                            }
                        }
                    }
                }
            }
        }
        if (retrace && success)
        {
            List<TaxiwayNode> path = new List<TaxiwayNode>();

            TaxiwayNode currentNode = targetNode;
            var roadNodeCount = Singleton<TaxiwayController>.Instance.GetTaxiwayNodeCount();
            int iterations = 0;
            // As in RetracePath, the start node is left out, and the walk stops at a null parent
            // or after as many steps as there are taxiway nodes.
            while (currentNode != startNode && iterations < roadNodeCount)
            {
                iterations++;
                if (currentNode == null)
                {
                    break;
                }
                path.Add(currentNode);
                currentNode = currentNode.parent as TaxiwayNode;
            }
            var pathArray = path.ToArray();
            Array.Reverse(pathArray);
            callback(pathArray, success);
        }
        else
        {
            // Without a retrace the callback gets an empty array, and success is reported either
            // way.
            callback(new Node[0], success);
        }
        return success;
    }
}
