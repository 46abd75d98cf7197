/*
 * Queues vehicle path requests and runs them through a single PathFindingVehicle, either on a
 * background task or one request per Update when threading is off. RequestPath builds a request
 * and Request queues it; FindPath hands each result to FinishedProcessingTask, and Update then
 * invokes the callbacks of queued results. In threaded mode, work goes through a blocking
 * collection and the completed queue is locked because the worker thread writes to it. Initialize
 * must run before any processing, since it creates the path finder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Nodes;
using UnityEngine;

public class PathRequestManagerVehicle : Singleton<PathRequestManagerVehicle>, IThreadableTask<PathRequestVehicle,
    PathResult<RoadNode>>
{
    #region Properties

    /// <summary>
    /// Becomes true once processing can begin: it is set directly when threading is off, or at the
    /// start of the worker task.
    /// </summary>
    public bool SystemGo { get; private set; }

    #endregion

    #region Variables

    /// <summary>
    /// Initialize forces this off when global threading is disabled; otherwise the configured value
    /// is kept.
    /// </summary>
    public bool useThreading;

    private PathFindingVehicle pathFindingAstar;

    /// <summary>
    /// Counters of pending and completed requests that are visible in the inspector and refreshed
    /// on each Update.
    /// </summary>
    [Space] public int currentAstarPathQueue;

    public int completedAstarPathQueue;

    private readonly Queue<PathRequestVehicle> todoAstarJobs = new Queue<PathRequestVehicle>();
    private readonly Queue<PathResult<RoadNode>> completedAstarJobs = new Queue<PathResult<RoadNode>>();
    private readonly BlockingCollection<PathRequestVehicle> todo = new BlockingCollection<PathRequestVehicle>();

    #endregion

    #region Initialization

    /// <summary>
    /// Initialize the path request system
    /// </summary>
    public void Initialize()
    {
        if (!GameSettingManager.EnableThreading)
        {
            useThreading = false;
        }

        pathFindingAstar = new PathFindingVehicle(
            PathFindingHeuristics.GetHeuristic(Enums.AStarHeuristics.StrictManhattan));
        if (useThreading)
            TaskManager.RunTask(TaskUpdater, "PathRequestManagerVehicle");
        else
            SystemGo = true;
    }

    #endregion

    #region MonoBehaviours

    public void Update()
    {
        if (useThreading)
        {
            // Drains every completed result under the lock, so the callbacks run here rather than
            // on the worker thread.
            lock (completedAstarJobs)
            {
                while (completedAstarJobs.Count > 0)
                {
                    completedAstarJobs.Dequeue().Callback();
                }
            }

            currentAstarPathQueue = todo.Count;
        }
        else
        {
            // Without threading, each Update runs at most one search and one callback, which
            // spreads the work across frames.
            if (todoAstarJobs.Count > 0)
                pathFindingAstar.FindPath(todoAstarJobs.Dequeue(), FinishedProcessingTask, TaskManager.Token);

            if (completedAstarJobs.Count > 0)
                completedAstarJobs.Dequeue().Callback();

            currentAstarPathQueue = todoAstarJobs.Count;
        }

        completedAstarPathQueue = completedAstarJobs.Count;
    }

    #endregion

    #region Methods

    public void TaskUpdater()
    {
        SystemGo = true;

        // Waits in one-second steps until the grid exists and saved data has loaded before taking
        // any work.
        while (!GridManager.GridIsCreated || !SaveLoadGameDataController.loadComplete)
            Thread.Sleep(1000);

        try
        {
            while (!TaskManager.IsCancellationRequested)
            {
                // Take blocks until a request arrives; cancelling the token makes it throw, and
                // the catch below ends the loop.
                pathFindingAstar.FindPath(todo.Take(TaskManager.Token), FinishedProcessingTask,
                    TaskManager.Token);
            }
        }
        catch (Exception)
        {
            //In case app has closed and its stuck at the blocking collection take method
        }
    }

    /// <summary>
    /// Called by FindPath on whichever thread ran the search; results wait in the queue until
    /// Update.
    /// </summary>
    public void FinishedProcessingTask(PathResult<RoadNode> result)
    {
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

    public void RequestPath(Vector3 pathStart, Vector3 pathEnd, Enums.RoadType roadType,
        Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType,
        Action<RoadNode[], bool> callback, bool enablePenalty = true)
    {
        var newRequestAstar = new PathRequestVehicle
        {
            startPosition = pathStart,
            targetPosition = pathEnd,
            roadType = roadType,
            vehicleType = vehicleType,
            vehicleSubType = vehicleSubType,
            enablePenalty = enablePenalty,
            pathRequest = new PathRequest<RoadNode>
            {
                callback = callback
            }
        };

        Request(newRequestAstar);
    }

    /// <summary>
    /// Sends the request to the queue for the current mode: the blocking collection read by the
    /// worker, or the queue read by Update.
    /// </summary>
    public void Request(PathRequestVehicle request)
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

    #endregion
}
