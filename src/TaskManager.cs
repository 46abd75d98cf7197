/*
 * Starts background actions on the thread pool under one shared cancellation source and records
 * each with a name. CancelAllTasks cancels that source, drops the recorded tasks and installs a
 * fresh source for later runs.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Debug = UnityEngine.Debug;

public class TaskData
{
    public Task task;
    public string name;
}

public static class TaskManager
{
    private static readonly List<TaskData> activeTasks = new();

    public static CancellationTokenSource CancellationToken { get; private set; }
    public static bool IsCancellationRequested => CancellationToken.IsCancellationRequested;
    public static CancellationToken Token => CancellationToken.Token;

    // use to debug async events
    private static readonly bool debugPrints = false;

    static TaskManager()
    {
        debugPrints = true;
        ResetCancellationToken();
    }

    public static void RunTask(System.Action task, string name)
    {
        // The token only stops a task that has not started yet; a running action stops only if it
        // checks TaskManager.Token itself.
        var taskData = new TaskData
        {
            task = Task.Run(task, Token),
            name = name,
        };

        activeTasks.Add(taskData);
    }

    public static void ClearTaskList() => activeTasks.Clear();

    public static void CancelAllTasks()
    {
        Debug.Log("[TASKS]: Aborting tasks.");
        CancellationToken.Cancel();

        // clear tasks & reset token
        ClearTaskList();
        // Without a new source, every later RunTask would get an already cancelled token.
        ResetCancellationToken();

        Debug.Log("[TASKS]: All tasks succesfully aborted.");
    }

    private static void ResetCancellationToken() => CancellationToken = new CancellationTokenSource();
}
