/*
 * Queues planner requests, runs each through AutoPlannerCalculator and applies the packages it
 * returns. The searches run either on a background task loop or one per Update frame. Results wait
 * in plannerResults and are applied on Update: all at once when threading, one per frame
 * otherwise. No new search starts while results are pending. When directPlanning is set, requests
 * skip the queue and results are applied as soon as the callback fires. FinishedProcessingTask
 * sets a static blocked flag for a size class whose whole result failed, and the calculator checks
 * that flag before searching.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

public class AutoPlannerSystem : Singleton<AutoPlannerSystem>, IThreadableTask<PlannerRequest, PlannerResult>
{
    public bool useThreading = false;
    public bool directPlanning = false;
    /// <summary>
    /// True only when nothing waits to be planned and nothing waits to be applied.
    /// </summary>
    public bool CanPlan { get => plannerRequests.Count == 0 && plannerResults.Count == 0; }
    private readonly BlockingCollection<PlannerRequest> plannerRequests = new BlockingCollection<PlannerRequest>();
    private readonly Queue<PlannerResultPackage> plannerResults = new Queue<PlannerResultPackage>();
    private readonly AutoPlannerCalculator planner = new AutoPlannerCalculator();
    /// <summary>
    /// Set by FinishedProcessingTask when every package of a result of that size failed; read by
    /// AutoPlannerCalculator before it searches.
    /// </summary>
    public static bool smallBlocked, mediumBlocked, largeBlocked;

    /// <summary>
    /// Threading is forced off when the global setting disables it; the background loop starts only
    /// if useThreading is still true after that.
    /// </summary>
    public void Initialize()
    {
        if (!GameSettingManager.EnableThreading)
        {
            useThreading = false;
        }

        if (useThreading)
        {
            TaskManager.RunTask(TaskUpdater, "AutoPlannerSystem");
        }
    }

    public void Update()
    {
        if (useThreading)
        {
            // The background task enqueues through FinishedProcessingTask under this same lock, so
            // the whole queue is drained while holding it.
            lock (plannerResults)
            {
                while (plannerResults.Count > 0)
                {
                    PlannerResultPackage result = plannerResults.Dequeue();
                    result.Plan();
                }
            }
        }
        else
        {
            // Unthreaded mode runs one full search on this frame, and only when no earlier results
            // are still waiting; its packages are then applied one per frame.
            if (plannerRequests.Count > 0 && plannerResults.Count == 0)
            {
                planner.StartAutoPlanner(plannerRequests.Take(), FinishedProcessingTask, TaskManager.Token, Singleton<AirTrafficController>.Instance.GetCommercialFlights(), Singleton<BuildingController>.Instance.buildingArrayManager.GetStructuresCombinaionArrayByType(Enums.StructureType.AllStandTypes));
            }

            if (plannerResults.Count > 0)
            {
                PlannerResultPackage result = plannerResults.Dequeue();
                result.Plan();
            }
        }
    }

    public void FinishedProcessingTask(PlannerResult result)
    {
        if (directPlanning)
        {
            for (int i = 0; i < result.results.Count; i++)
            {
                result.results[i].Plan();
            }
        }
        else
        {
            // Results are queued only while the auto planner is enabled.
            if (Singleton<AirportController>.Instance.AirportData.enableAutoPlanner)
            {
                lock (plannerResults)
                {
                    int failures = 0;
                    for (int i = 0; i < result.results.Count; i++)
                    {
                        bool success = result.results[i].success;
                        plannerResults.Enqueue(result.results[i]);
                        if (!success) { failures++; }
                    }

                    // Example: three flights with three failures block the size; two failures out
                    // of three do not. An empty result also matches, since 0 equals 0.
                    if (failures == result.results.Count)
                    {
                        switch (result.aircraftSize)
                        {
                            case Enums.ThreeStepScale.Small:
                                smallBlocked = true;
                                break;
                            case Enums.ThreeStepScale.Medium:
                                mediumBlocked = true;
                                break;
                            case Enums.ThreeStepScale.Large:
                                largeBlocked = true;
                                break;
                        }
                    }
                }
            }
        }
    }


    public void TaskUpdater()
    {
        // Waits until loading is complete before using any controller.
        while (!SaveLoadGameDataController.loadComplete)
        {
            Thread.Sleep(1000);
        }

        try
        {
            while (!TaskManager.IsCancellationRequested)
            {
                Thread.Sleep(500);
                // Sleeps longer while time state is 0 or severe weather is in effect.
                if ((int)Singleton<TimeController>.Instance.GetCurrentTimeState() == 0 || WeatherController.Instance.SevereWeatherInEffect)
                {
                    Thread.Sleep(1000);
                    continue;
                }

                lock (plannerResults)
                {
                    // No new request is taken while results still wait for Update to apply them.
                    if (plannerResults.Count > 0)
                    {
                        continue;
                    }
                }

                // Take blocks until a request arrives or the token is cancelled; cancellation
                // throws OperationCanceledException, which ends the loop through the catch below.
                var request = plannerRequests.Take(TaskManager.Token);
                planner.StartAutoPlanner(request, FinishedProcessingTask, TaskManager.Token, Singleton<AirTrafficController>.Instance.GetCommercialFlights(), Singleton<BuildingController>.Instance.buildingArrayManager.GetStructuresCombinaionArrayByType(Enums.StructureType.AllStandTypes));

                lock (plannerResults)
                {
                    // If the planner was switched off during the search, pending results are
                    // discarded and their flights are released from BeingAutoPlanned.
                    if (!Singleton<AirportController>.Instance.AirportData.enableAutoPlanner && plannerResults.Count > 0)
                    {
                        foreach (PlannerResultPackage pending in plannerResults)
                        {
                            pending.flightModel.BeingAutoPlanned = false;
                        }
                        plannerResults.Clear();
                    }
                }
            }
        }
        catch (OperationCanceledException) { }
    }

    public void Request(PlannerRequest request)
    {
        if (directPlanning)
        {
            // Direct mode runs the search on the caller's thread.
            planner.StartAutoPlanner(request, FinishedProcessingTask, TaskManager.Token, Singleton<AirTrafficController>.Instance.GetCommercialFlights(), Singleton<BuildingController>.Instance.buildingArrayManager.GetStructuresCombinaionArrayByType(Enums.StructureType.AllStandTypes));
            return;
        }
        plannerRequests.Add(request);
    }

    public void CancelPlanning()
    {
        lock (plannerRequests)
        {
            // Each queued request is reported through a failed package so that Plan clears its
            // flight's BeingAutoPlanned; queued results are then discarded.
            while (plannerRequests.TryTake(out PlannerRequest request))
            {
                var result = new PlannerResultPackage { flightModel = request.flightModel, success = false };
                result.Plan();
            }
        }
        lock (plannerResults)
        {
            plannerResults.Clear();
        }
    }

    public void RemovePlannedForSize(Enums.ThreeStepScale aircraftSize)
    {
        lock (plannerRequests)
        {
            // The count is read first, so requests added back are not visited again. Requests of
            // other sizes go back to the end of the queue, and matching ones are released as
            // failed.
            int max = plannerRequests.Count;
            for (int i = 0; i < max; i++)
            {
                if (!plannerRequests.TryTake(out PlannerRequest request)) { break; }
                if (request.aircraftSize != aircraftSize)
                {
                    plannerRequests.Add(request);
                    continue;
                }
                var result = new PlannerResultPackage { flightModel = request.flightModel, success = false };
                result.Plan();
            }
        }
    }
}

/// <summary>
/// aircraftSize tells FinishedProcessingTask which size flag to set.
/// </summary>
public struct PlannerResult
{
    public Enums.ThreeStepScale aircraftSize;
    public List<PlannerResultPackage> results;

    public PlannerResult(List<PlannerResultPackage> results, Enums.ThreeStepScale aircraftSize)
    {
        this.results = results;
        this.aircraftSize = aircraftSize;
    }
}


public struct PlannerResultPackage
{
    public CommercialFlightModel flightModel;
    public DateTime arrivalDate;
    public DateTime departureDate;
    public StandModel standModel;
    public bool success;

    /// <summary>
    /// A successful package is allocated only if the flight is still unallocated and arrives more
    /// than three hours after the current continuous time. For example, at 12:00 an arrival at
    /// 14:30 is not allocated. BeingAutoPlanned is cleared in every case.
    /// </summary>
    public void Plan()
    {
        if (success)
        {
            if (!flightModel.isAllocated)
            {
                if (arrivalDate > TimeController.Instance.GetCurrentContinuousTime().AddHours(3))
                {
                    flightModel.AllocateFlight(arrivalDate, departureDate, standModel);
                }
            }
        }
        flightModel.BeingAutoPlanned = false;
    }
}
