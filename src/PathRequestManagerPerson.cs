/*
 * Routes person path requests through a tiered search and hands results back through callbacks
 * drained in Update. Ordinary requests start as a same-area search; when a result fails but asks
 * for another attempt, FinishedProcessingTask reissues it as an adjacent-area search and then as a
 * full search, each tier with its own pool of ThreadRunner workers fed round-robin. Contractor
 * requests go through a single contractor finder. With threading on, workers push results into a
 * locked queue that Update empties; with it off, Update starts at most one normal and one
 * contractor search per call. Initialize builds the finders and runners the rest relies on.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections.Concurrent;
using Nodes;
using static Enums;

public class PathRequestManagerPerson : Singleton<PathRequestManagerPerson>
{
    public bool SystemGo { get; private set; }
    /// <summary>
    /// Decides the threading mode, builds the finders and the multiplier table, and in threaded
    /// mode creates every runner and starts the contractor task. The settings switch can only turn
    /// threading off. SystemGo is set here only without threading; with threading it is set once
    /// the contractor task starts running.
    /// </summary>
    public void Initialize()
    {
        if (!useThreading)
        {
            Debug.Log("[AStar]: Threading disabled!"); 
        }

        if (!GameSettingManager.EnableThreading)
        {
            useThreading = false;
        }
        
        // These finders serve the non-threaded mode and all contractor requests; the runners build
        // their own multi-floor finders, and they and this one share pathFinderCache.
        pathFinderContractor= new PathFindingContractor(D, D2, heuristic, defaultStartSize);
        this.pathFinderMultipleFloor = new PathFindingPersonMultipleFloor(PathFindingHeuristics.GetHeuristic(heuristic), defaultStartSize, this.pathFinderCache, this.enableCachedPaths);

        // Fixed table of 200 multipliers filled from Utils.RandomRangeF with bounds 0.85 and 1.15,
        // handed out in turn to adjacent-area searches.
        this.randomValues = new float[200];

        for (int i = 0; i < this.randomValues.Length; i++) {
            this.randomValues[i] = Utils.RandomRangeF(0.85f, 1.15f);
        }

        if (this.useThreading) {
            // Each tier gets at least one runner, so a setting of 0 still creates one and the
            // later Clamp to Length-1 gives a valid index.
            int threadCountSameArea = Utils.ClampMin(GameSettingManager.GameSettings.numberOfThreadsPathFinding1, 1);
            int threadCountAdjacentArea = Utils.ClampMin(GameSettingManager.GameSettings.numberOfThreadsPathFinding2, 1);
            int threadCountFullSearch = Utils.ClampMin(GameSettingManager.GameSettings.numberOfThreadsPathFinding3, 1);
            
            this.sameAreaRunners = new ThreadRunner[threadCountSameArea];
            this.adjacentAreaRunners = new ThreadRunner[threadCountAdjacentArea];
            this.fullSearchRunners = new ThreadRunner[threadCountFullSearch];

            // Load arrays match the runner arrays one to one; Update fills them with each runner's
            // queue length.
            this.threadLoadSameArea = new int[threadCountSameArea];
            this.threadLoadAdjacentArea = new int[threadCountAdjacentArea];
            this.threadLoadFullSearch = new int[threadCountFullSearch];

            for (int i = 0; i < threadCountSameArea; i++) {
                this.sameAreaRunners[i] = new ThreadRunner(FinishedProcessingTask, PathFindingHeuristics.GetHeuristic(heuristic), defaultStartSize, this.pathFinderCache, this.enableCachedPaths);
            }
            
            for (int i = 0; i < threadCountAdjacentArea; i++) {
                this.adjacentAreaRunners[i] = new ThreadRunner(FinishedProcessingTask, PathFindingHeuristics.GetHeuristic(heuristic), defaultStartSize, this.pathFinderCache, this.enableCachedPaths);
            }
            
            for (int i = 0; i < threadCountFullSearch; i++) {
                this.fullSearchRunners[i] = new ThreadRunner(FinishedProcessingTask, PathFindingHeuristics.GetHeuristic(heuristic), defaultStartSize, this.pathFinderCache, this.enableCachedPaths);
            }
            
            // The contractor task sets SystemGo when it starts, then waits for the grid and
            // loading before serving requests.
            TaskManager.RunTask(TaskUpdaterContractor, $"PathRequestManagerPerson Contractors");
        }
        else {
            SystemGo = true;
        }
    }
    
    /// <summary>
    /// Keeps a running mean of contractor search times: after times 2.0 and 4.0 the total is 6.0
    /// over 2 searches, so the average is 3.0.
    /// </summary>
    public void RefreshContractorTimes(double newTime)
    {
        totalContractorCalcTime += newTime;
        totalContractorCalculated += 1;
        averageContractorCalcTime = (float)totalContractorCalcTime / totalContractorCalculated;
    }

    /// <summary>
    /// Non-threaded only: normal requests waiting for Update, which starts one per call.
    /// </summary>
    private readonly Queue<PathRequestPerson> todoAstarJobs = new();
    /// <summary>
    /// Non-threaded only: contractor requests, also started one per Update call.
    /// </summary>
    private readonly Queue<PathRequestPerson> todoAstarJobsContractors = new();
    /// <summary>
    /// Finished results waiting for their callbacks; in threaded mode workers add and Update
    /// removes, so both sides lock on this queue.
    /// </summary>
    private readonly Queue<PathResultPerson> completedAstarJobs = new();
    private bool useThreading = true;
    /// <summary>
    /// Threaded contractor requests; the contractor task blocks on Take until one arrives.
    /// </summary>
    private readonly BlockingCollection<PathRequestPerson> todoContractor = new();
    public int D = 1;
    public int D2 = 2;

    [Space]
    public int currentPathQueue;
    public int currentContractorPathQueue;
    public int completedPathQueue;

    [Header("Contractor")][Space]
    public Enums.AStarHeuristics contractorHeuristic;
    public int contractorDValue;
    public int contractorD2Value;
    [Space]
    public double totalContractorCalcTime;
    public float averageContractorCalcTime;
    
    public int totalContractorCalculated;
    
    public Enums.AStarHeuristics heuristic;
    
    [Space]
    public bool enableCachedPaths;
    public bool debugSearchedNodes;

    /// <summary>
    /// Updated from FinishedProcessingTask by the tier of each reported result; any type other than
    /// same-area or adjacent-area goes into statisticsFull.
    /// </summary>
    public PathFindingStatistics statisticsSame;
    public PathFindingStatistics statisticsAdjacent;
    public PathFindingStatistics statisticsFull;

    public static bool pathFindingInProgress = false;
    
    /// <summary>
    /// Per-runner queue lengths refreshed each Update; allocated only in threaded mode.
    /// </summary>
    public int[] threadLoadSameArea;
    public int[] threadLoadAdjacentArea;
    public int[] threadLoadFullSearch;
    
    private PathFindingPersonMultipleFloor pathFinderMultipleFloor;
    private PathFindingContractor pathFinderContractor;
    /// <summary>
    /// One cache handed to every multi-floor finder, including those inside the runners, so it is
    /// reached from several runner tasks.
    /// </summary>
    private readonly PathFinderCache<Nodes.PersonNode> pathFinderCache = new PathFinderCache<Nodes.PersonNode>();

    private ThreadRunner[] sameAreaRunners = new ThreadRunner[0];
 
    private ThreadRunner[] adjacentAreaRunners = new ThreadRunner[0];
    
    private ThreadRunner[] fullSearchRunners = new ThreadRunner[0];

    private readonly int defaultStartSize = 64;
    /// <summary>
    /// Round-robin cursors into the runner arrays; each advances only after an accepted Request and
    /// wraps to 0 at the array length.
    /// </summary>
    private int currentSameThreadCount = 0;
    private int currentAdjacentThreadCount = 0;
    private int currentFullThreadCount = 0;
    
    /// <summary>
    /// Running totals of accepted requests per tier, never reset.
    /// </summary>
    public int currentSameThreadRequest = 0;
    public int currentAdjacentThreadRequest = 0;
    public int currentFullThreadRequest = 0;
    [Space]
    public double methodA, methodB;

    private float[] randomValues;
    
    /// <summary>
    /// Delivers finished results to their callbacks on the thread calling Update, then refreshes
    /// the queue figures shown in the inspector.
    /// </summary>
    public void Update()
    {
        if (this.useThreading) {
            // Callbacks run while the lock is held, so a worker finishing a search waits in
            // FinishedProcessingTask until this drain ends.
            lock (this.completedAstarJobs) {
                while (this.completedAstarJobs.Count > 0) {
                    PathResultPerson item = this.completedAstarJobs.Dequeue();
                    item.callback(item.path, item.success);
                }
            }
        } else {
            // Without threading, searches start here, one normal and one contractor request per
            // call, and their results reach completedAstarJobs through FinishedProcessingTask.
            if (todoAstarJobs.Count > 0) {
                pathFinderMultipleFloor.StartPathFinder(this.todoAstarJobs.Dequeue(), FinishedProcessingTask, TaskManager.Token);
            }

            if (this.todoAstarJobsContractors.Count > 0) {
                pathFinderContractor.StartPathFinder(this.todoAstarJobsContractors.Dequeue(), FinishedProcessingTask, TaskManager.Token);
            }

            while (this.completedAstarJobs.Count > 0) {
                PathResultPerson result = this.completedAstarJobs.Dequeue();

                result.callback(result.path, result.success);
            }
        }
        
        completedPathQueue = completedAstarJobs.Count;
        currentContractorPathQueue = this.todoAstarJobsContractors.Count;

        if (useThreading)
        {
            // In threaded mode the pending count is the sum of every runner's backlog across the
            // three tiers, for example 2 + 0 + 1 = 3.
            var total = 0;
            for (var i = 0; i < sameAreaRunners.Length; i++)
            {
                threadLoadSameArea[i] = sameAreaRunners[i].QueueCount;
                total += threadLoadSameArea[i];
            }

            for (var i = 0; i < adjacentAreaRunners.Length; i++)
            {
                threadLoadAdjacentArea[i] = adjacentAreaRunners[i].QueueCount;
                total += threadLoadAdjacentArea[i];
            }

            for (var i = 0; i < fullSearchRunners.Length; i++)
            {
                threadLoadFullSearch[i] = fullSearchRunners[i].QueueCount;
                total += threadLoadFullSearch[i];
            }

            currentPathQueue = total;
        }
        else
        {
            currentPathQueue = todoAstarJobs.Count;
        }
    }

    public void TaskUpdaterContractor()
    {
        SystemGo = true;
        // Polls once a second until the grid exists and loading is done; requests added meanwhile
        // stay queued.
        while (!GridManager.GridIsCreated || !SaveLoadGameDataController.loadComplete)
        {
            Thread.Sleep(1000);
        }
        
        // Take throws once the token is cancelled; the empty catch turns that, or any exception
        // from a search, into the end of this task.
        try
        {
            while (!TaskManager.IsCancellationRequested)
            {
                pathFinderContractor.StartPathFinder(todoContractor.Take(TaskManager.Token), FinishedProcessingTask, TaskManager.Token);
            }
        }
        catch { }
    }
    
    /// <summary>
    /// Validates and queues a contractor path; some inputs are answered at once on the caller's
    /// thread with no search, and pathFindingType is left at its default.
    /// </summary>
    public void RequestContractorPath(Vector3 startPos, Vector3 targetPos, Action<PersonNode[], bool> callback, PersonPermissions permissions, Action<string> log) {
#region Sanity Checks
        
        // A zero vector at either end counts as no position and fails immediately.
        if (startPos == Vector3.zero || targetPos == Vector3.zero)
        {
            callback(null, false);
            return;
        }

        // Negative coordinates are only logged with a stack trace; the request still goes ahead.
        if (startPos.x < 0 || startPos.y < 0) {
            print("Start pos was negative: " + startPos + Environment.StackTrace);
        }
        if (targetPos.x < 0 || targetPos.y < 0) {
            print("Target pos was negative: " + targetPos + Environment.StackTrace);
        }

        // Identical ends need no search: the path is the single node nearest the target, or a
        // failure if none is found.
        if (startPos == targetPos) {
            var node = GridController.Instance.GetNearestNode(targetPos, null, false);
            if (node != null) {
                callback(new[] {node}, true);
            }
            else {
                callback(null, false);
            }
            return;
        }
#endregion

        var newRequest = new PathRequestPerson { 
            startPos = startPos, 
            targetPos = targetPos, 
            callback = callback, 
            permissions = permissions,
            log = log       
        };

        // Threaded requests go to the contractor task; otherwise Update starts them one per call.
        if (this.useThreading) {
            todoContractor.Add(newRequest);
        } else {
            this.todoAstarJobsContractors.Enqueue(newRequest);
        }
    }

    /// <summary>
    /// Queues a normal person path as a same-area search, the first tier; FinishedProcessingTask
    /// may later escalate it. Unlike RequestContractorPath it makes no zero or equal-position
    /// check.
    /// </summary>
    public void RequestPath(Vector3 startPos, Vector3 targetPos, Action<PersonNode[], bool> callback, PersonPermissions permissions, Action<string> log) {

        if (startPos.x < 0 || startPos.y < 0) {
            print("Start pos was negative: " + startPos + Environment.StackTrace);
        }
        if (targetPos.x < 0 || targetPos.y < 0) {
            print("Target pos was negative: " + targetPos + Environment.StackTrace);
        }

        var newRequest = new PathRequestPerson { 
            startPos = startPos, 
            targetPos = targetPos, 
            callback = callback, 
            permissions = permissions,
                                       
            pathFindingType = Enums.PathFindingType.SameArea,
            log = log
        };

        if (this.useThreading) {
            // Round-robin over the same-area runners: with three runners, successive accepted
            // requests go to 0, 1, 2, 0.
            bool success = this.sameAreaRunners[Utils.Clamp(this.currentSameThreadCount, 0, this.sameAreaRunners.Length-1)].Request(newRequest);
            if (success) {
                this.currentSameThreadCount++;
                currentSameThreadRequest++;

                if (this.currentSameThreadCount >= this.sameAreaRunners.Length)
                {
                    this.currentSameThreadCount = 0;
                }
            } else {
                // A refused request is only logged and the cursor stays where it is.
                Debug.Log("Failed to request path!");
            }
        } else {
            this.todoAstarJobs.Enqueue(newRequest);
        }
    }

    /// <summary>
    /// Receives every finished search and either escalates it to the next tier or records
    /// statistics and queues it for its callback. Every runner is given this method, so it can run
    /// on several worker tasks at once.
    /// </summary>
    public void FinishedProcessingTask(PathResultPerson result) {
        // A failure that asks for a new search is reissued instead of reported: same-area becomes
        // adjacent-area, adjacent-area becomes full search.
        if (!result.success && result.shouldAttemptNewSearch) {
            if (result.pathFindingType == PathFindingType.SameArea) {
                RequestAdjacentAreaSearch(result);
            } else if (result.pathFindingType == PathFindingType.AdjacentArea) {
                RequestFullSearch(result); 
            } 
        } else {
            if (result.pathFindingType == PathFindingType.SameArea) {
                statisticsSame.UpdateStatistics(result.pathCalculationStatistics);
            } else if (result.pathFindingType == PathFindingType.AdjacentArea) {
                statisticsAdjacent.UpdateStatistics(result.pathCalculationStatistics);
            } else {
                statisticsFull.UpdateStatistics(result.pathCalculationStatistics);
            }
        
            // Matches the lock in Update, since workers add here while the main loop drains.
            if (useThreading) {
                lock (completedAstarJobs)
                {
                    completedAstarJobs.Enqueue(result);
                }
            } else {
                completedAstarJobs.Enqueue(result);   
            }
        }
    }

    private int countRandom;
    /// <summary>
    /// Advances the cursor before returning it, so with 200 values it yields 1, 2, ... 199, then 0,
    /// then 1 again.
    /// </summary>
    private int GetNextRandom()
    {
        countRandom += 1;
        if (countRandom >= randomValues.Length)
        {
            countRandom = 0;
        }

        return countRandom;
    }
    /// <summary>
    /// Second tier: reruns a failed same-area search from the start and target nodes the first
    /// search resolved, with two consecutive table multipliers as randomA and randomB.
    /// </summary>
    private void RequestAdjacentAreaSearch(PathResultPerson oldResult) {
        var randomAIndex = 0;
        try
        {
            randomAIndex = Utils.Clamp(this.GetNextRandom(), 0, this.randomValues.Length - 1);
        }
        catch
        {
            Debug.Log("Failed to get random A!");
        }
        var randomBIndex = 0;
        try
        {
            randomBIndex = Utils.Clamp(this.GetNextRandom(), 0, this.randomValues.Length - 1);
        }
        catch
        {
            Debug.Log("Failed to get random B!");
        }
        var newRequest = new PathRequestPerson {
            startNode = oldResult.startNode, 
            targetNode = oldResult.targetNode, 
            permissions = oldResult.permissions, 
            callback = oldResult.callback,

            pathFindingType = Enums.PathFindingType.AdjacentArea,
            log = oldResult.log,
            randomA = this.randomValues[randomAIndex],
            randomB = this.randomValues[randomBIndex]
        };
        
        if (this.useThreading) {
            // Several runner tasks can reach this at once through FinishedProcessingTask; locking
            // the array keeps the shared cursor and its wrap consistent.
            lock (this.adjacentAreaRunners) {
                var success = this.adjacentAreaRunners[Utils.Clamp(this.currentAdjacentThreadCount, 0, this.adjacentAreaRunners.Length-1)].Request(newRequest);
                if (success) {
                    this.currentAdjacentThreadCount++;
                    this.currentAdjacentThreadRequest++;

                    if (this.currentAdjacentThreadCount >= this.adjacentAreaRunners.Length) {
                        this.currentAdjacentThreadCount = 0;
                    }
                } else {
                    Debug.Log("Failed to request path!");
                }
            }
        } else {
            // Without threading the next search starts right away from inside the result handler
            // instead of waiting for Update.
            this.pathFinderMultipleFloor.StartPathFinder(newRequest, this.FinishedProcessingTask, TaskManager.Token);
        }
    }
    
    /// <summary>
    /// Last tier: reruns a failed adjacent-area search, carrying the start and target areas and the
    /// transitions found reachable from the start.
    /// </summary>
    private void RequestFullSearch(PathResultPerson oldResult) {
        // ToArray copies the reachable transitions, so the new request holds its own array rather
        // than the old result's collection.
        var newRequest = new PathRequestPerson {
            startNode = oldResult.startNode,
            targetNode = oldResult.targetNode,
            permissions = oldResult.permissions,
            callback = oldResult.callback,

            startArea = oldResult.startArea,
            targetArea = oldResult.targetArea,
            reachableTransitionsFromStart = oldResult.reachableTransitionsFromStart.ToArray(), // send for checks
            
            pathFindingType = Enums.PathFindingType.FullSearch,
            log = oldResult.log
        };
        
        if (this.useThreading) {
            // Same locked round-robin as the adjacent tier, over the full-search runners.
            lock (this.fullSearchRunners) {
                var success = this.fullSearchRunners[Utils.Clamp(this.currentFullThreadCount, 0, this.fullSearchRunners.Length-1)].Request(newRequest);
                if (success) {
                    this.currentFullThreadCount++;
                    this.currentFullThreadRequest++;

                    if (this.currentFullThreadCount >= this.fullSearchRunners.Length)
                    {
                        this.currentFullThreadCount = 0;
                    }
                } else {
                    Debug.Log("Failed to request path!");
                }
            }
        } else {
            this.pathFinderMultipleFloor.StartPathFinder(newRequest, this.FinishedProcessingTask, TaskManager.Token);
        }
    }
}
