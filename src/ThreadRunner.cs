/*
 * Runs person path searches on one background task per instance: the constructor builds a private
 * multi-floor finder and starts the task, which waits until the grid exists and loading is done,
 * then takes queued requests one at a time and hands each result to the supplied callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class ThreadRunner
{
    public int QueueCount => todo.Count;
    
    private readonly BlockingCollection<PathRequestPerson> todo = new();
    private readonly PathFindingPersonMultipleFloor pathFinderMultipleFloor;
    private readonly Action<PathResultPerson> finishedProcessTask;
    public ThreadRunner(Action<PathResultPerson> finishedProcessTask, Func<Vector3, Vector3, int> heuristic, int startSize, PathFinderCache<Nodes.PersonNode> cache, bool enableCachedPath) {
        pathFinderMultipleFloor = new PathFindingPersonMultipleFloor(heuristic, startSize, cache, enableCachedPath);
        this.finishedProcessTask = finishedProcessTask;

        TaskManager.RunTask(TaskUpdater, $"ThreadRunner");
    }

    void TaskUpdater()
    {
        while (!GridManager.GridIsCreated || !SaveLoadGameDataController.loadComplete)
        {
            Thread.Sleep(1000);
        }
        
        while (!TaskManager.IsCancellationRequested)
        {
            // Take blocks until a request arrives and throws once the token is cancelled, which
            // ends the task.
            pathFinderMultipleFloor.StartPathFinder(todo.Take(TaskManager.Token), finishedProcessTask, TaskManager.Token);
        }
    }

    public bool Request(PathRequestPerson pathRequest) {
        // Only enqueues; the search runs later on this runner's task.
        return todo.TryAdd(pathRequest);
    }
}
