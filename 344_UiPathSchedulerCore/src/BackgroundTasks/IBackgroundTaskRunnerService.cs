/*
 * Contract for one task run: InitializeExecutionContext builds the context and ExecuteAsync runs
 * it. SetResultAsync or SetDefferedAsync records the outcome for the task, and TrySetCompleteAsync
 * reports completion as an AsyncResult. SetResultAsync takes the context optionally. The generic
 * form binds a runner to one queue's task type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Threading;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface IBackgroundTaskRunnerService
    {
        BackgroundTaskExecutionContext InitializeExecutionContext(IBackgroundTaskInfo backgroundTask, CancellationToken ct = default);
        Task<BackgroundTaskResult> ExecuteAsync(BackgroundTaskExecutionContext context);
        Task<BackgroundTaskResult> SetResultAsync(IBackgroundTaskInfo backgroundTask, BackgroundTaskResult result, BackgroundTaskExecutionContext context = null);
        Task<BackgroundTaskResult> SetDefferedAsync(IBackgroundTaskInfo backgroundTask, DateTime? scheduledTime, CancellationToken ct = default);
        Task<AsyncResult<bool>> TrySetCompleteAsync(BackgroundTaskExecutionContext context);
    }

    /// <summary>
    /// The runner of the queue whose tasks are stored as T.
    /// </summary>
    public interface IBackgroundTaskRunnerService<T> : IBackgroundTaskRunnerService
    {
    }
}
