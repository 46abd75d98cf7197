/*
 * Queues conveyor belt path requests and returns results on the main thread through each request's
 * callback. With threading on, requests go into a blocking collection that a background task
 * drains through the path finder, and results are queued under a lock for Update to dispatch each
 * frame. With threading off, Update starts at most one request and dispatches at most one result
 * per frame. Requests whose nodes are missing or share a position are answered at once without
 * queueing, and VerifyPathExists gives a synchronous check.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class PathRequestManagerConveyorBelt : Singleton<PathRequestManagerConveyorBelt>, IThreadableTask<PathRequestConveyorBelt, PathResult<Nodes.ConveyorBeltNode>> {
    private PathFindingConveyorBelt pathFinding = new();
    public PathFinderCache<Nodes.ConveyorBeltNode> pathFinderCache = new();
    private readonly Queue<PathRequestConveyorBelt> todoAstarJobs = new();
    private readonly Queue<PathResult<Nodes.ConveyorBeltNode>> completedAstarJobs = new();
    private readonly BlockingCollection<PathRequestConveyorBelt> todo = new();

    public bool useThreading;

    [Space]
    public int currentAstarPathQueue;
    public int completedAstarPathQueue;
    public int completedPaths;

    public bool SystemGo { get; private set; }

    public void Initialize() {
        // The global setting can only turn threading off; in threaded mode the background task
        // sets SystemGo when it starts.
        if (!GameSettingManager.EnableThreading) {
            useThreading = false;
        }

        if (useThreading) {
            TaskManager.RunTask(TaskUpdater, "PathRequestManagerConveyorBelt");
        }
        else {
            SystemGo = true;
        }
    }

    public void Update() {
        if (useThreading) {
            lock (completedAstarJobs) {
                while (completedAstarJobs.Count > 0) {
                    // All waiting results run here on the main thread while the lock is held.
                    var dequeue = completedAstarJobs.Dequeue();
                    dequeue.Callback();
                }
            }

            currentAstarPathQueue = todo.Count;
        }
        else {
            if (todoAstarJobs.Count > 0) {
                pathFinding.StartPathFinder(todoAstarJobs.Dequeue(), FinishedProcessingTask, TaskManager.Token);
            }

            if (completedAstarJobs.Count > 0) {
                var dequeue = completedAstarJobs.Dequeue();
                dequeue.Callback();
            }

            currentAstarPathQueue = todoAstarJobs.Count;
        }

        completedAstarPathQueue = todoAstarJobs.Count;
    }

    public void TaskUpdater() {
        SystemGo = true;
        // Polls once a second until the grid exists and loading has finished, and only then takes
        // requests.
        while (!GridManager.GridIsCreated || !SaveLoadGameDataController.loadComplete) {
            Thread.Sleep(1000);
        }

        try {
            while (!TaskManager.IsCancellationRequested) {
                // Blocks until a request arrives; cancelling the token throws
                // OperationCanceledException, which ends the loop quietly below.
                var data = todo.Take(TaskManager.Token);
                pathFinding.StartPathFinder(data, FinishedProcessingTask, TaskManager.Token);
            }
        }
        catch (OperationCanceledException ignored) {
        }
    }

    /// <summary>
    /// In threaded mode this runs on the worker, which is why the result queue is locked;
    /// completedPaths counts only successful results.
    /// </summary>
    public void FinishedProcessingTask(PathResult<Nodes.ConveyorBeltNode> result) {
        if (result.success) {
            completedPaths++;
        }

        if (useThreading) {
            lock (completedAstarJobs) {
                completedAstarJobs.Enqueue(result);
            }
        }
        else {
            completedAstarJobs.Enqueue(result);
        }
    }

    public void RequestPath(Vector3 pathStart, Vector3 pathEnd, Action<Nodes.ConveyorBeltNode[], bool> callback) {
        var fromNode = Singleton<ConveyorBeltSystemController>.Instance.GetConveyorBeltNodeAtPosition(pathStart);
        var toNode = Singleton<ConveyorBeltSystemController>.Instance.GetConveyorBeltNodeAtPosition(pathEnd);

        RequestPath(fromNode, toNode, callback);
    }

    public void RequestPath(Vector3 pathStart, Nodes.ConveyorBeltNode targetNode, Action<Nodes.ConveyorBeltNode[], bool> callback) {
        var fromNode = Singleton<ConveyorBeltSystemController>.Instance.GetConveyorBeltNodeAtPosition(pathStart);

        RequestPath(fromNode, targetNode, callback);
    }

    public void RequestPath(Nodes.ConveyorBeltNode startNode, Nodes.ConveyorBeltNode targetNode, Action<Nodes.ConveyorBeltNode[], bool> callback) {
        // Missing nodes and a zero-length path are answered synchronously on the caller's thread,
        // before any queueing; the same-position case yields an empty array.
        if (startNode == null || targetNode == null) {
            callback(null, false);
            return;
        }

        if (startNode.worldPosition == targetNode.worldPosition) {
            callback(new Nodes.ConveyorBeltNode[0], true);

            return;
        }

        Request(new PathRequestConveyorBelt(startNode, targetNode, callback));
    }

    public void Request(PathRequestConveyorBelt request) {
        // The queue is chosen by the value of useThreading at call time.
        if (useThreading) {
            todo.Add(request);
        }
        else {
            todoAstarJobs.Enqueue(request);
        }
    }

    /// <summary>
    /// Runs the path finder synchronously on the calling thread; unlike RequestPath, a start at the
    /// target's position gives a one-node path.
    /// </summary>
    public bool VerifyPathExists(Nodes.ConveyorBeltNode startNode, Nodes.ConveyorBeltNode targetNode, out Nodes.ConveyorBeltNode[] path) {
        if (startNode == null || targetNode == null) {
            path = new Nodes.ConveyorBeltNode[0];
            return false;
        }

        if (startNode.worldPosition == targetNode.worldPosition) {
            path = new[] { startNode };
            return true;
        }

        if (startNode != null && targetNode != null) {
            return pathFinding.VerifyPathExists(startNode, targetNode, out path);
        }

        path = new Nodes.ConveyorBeltNode[0];
        return false;
    }
}
