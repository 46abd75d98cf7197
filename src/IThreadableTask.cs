/*
 * Task taking struct requests and producing struct results, with initialize, update and
 * task-updater steps.
 */
using UnityEngine;

public interface IThreadableTask<T, R>  where T : struct
                                        where R : struct
{
    void Initialize();
    void Update();
    void TaskUpdater();

    void Request(T request);

    void FinishedProcessingTask(R result);
}
