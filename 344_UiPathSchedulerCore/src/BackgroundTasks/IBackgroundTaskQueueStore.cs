using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// Persistent queue operations; most state changes return false when the task is no longer in
    /// the expected state.
    /// </summary>
    public interface IBackgroundTaskQueueStore
    {
        /// <summary>
        /// Gets the associated Background Tasks Queue Configuration.
        /// </summary>
        IBackgroundTaskQueueConfig QueueConfig { get; }

        /// <summary>
        /// Enqueues a background task for execution.
        /// </summary>
        /// <param name="task">The background task to enqueue</param>
        Task<long> EnqueueAsync(IBackgroundTaskInfo task, CancellationToken ct = default);

        /// <summary>
        /// Gets all acquired task for a service instance.
        /// </summary>
        /// <param name="serviceInstanceId">The current service instance identifier.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns></returns>
        Task<IList<IBackgroundTaskInfo>> GetAcquiredTasksAsync(Guid serviceInstanceId, CancellationToken ct = default);
        
        /// <summary>
        /// Deletes the specified background task from the source store.
        /// </summary>
        /// <param name="taskId">The background task identifier.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> DeleteAsync(long taskId, CancellationToken ct = default);

        /// <summary>
        /// Deletes the specified background task from the source store.
        /// </summary>
        /// <param name="task">The background task.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> DeleteAsync(IBackgroundTaskInfo task, CancellationToken ct = default);

        /// <summary>
        /// Updates the scheduled time of the background task.
        /// </summary>
        /// <param name="taskId">The background task identifier.</param>
        /// <param name="scheduledTimeUtc">The scheduled date and time in UTC.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> UpdateScheduledTimeAsync(long taskId, DateTime scheduledTimeUtc, CancellationToken ct = default);

        /// <summary>
        /// Acquires the specified number of tasks from the source store
        /// </summary>
        /// <param name="batchSize">The background task batch size.</param>
        /// <param name="excludeTenantKeys">The excluded tenant keys.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<IList<IBackgroundTaskInfo>> AcquireForExecutionAsync(int batchSize, KeyValue[] excludeTenantKeys = null, CancellationToken ct = default);

        /// <summary>
        /// Attempts to acquire specified background tasks for execution.
        /// </summary>
        /// <param name="taskIds">The background tasks identifiers.</param>
        /// <param name="serviceInstanceId">The service instance identifier.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<IList<IBackgroundTaskInfo>> AcquireForExecutionAsync(IEnumerable<long> taskIds, Guid? serviceInstanceId = default, CancellationToken ct = default);

        /// <summary>
        /// Releases the specified acquired background task for execution.
        /// </summary>
        /// <param name="task">The background acquired task.</param>
        /// <param name="scheduledTime">The scheduled time.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> ReleaseAcquiredForExecutionAsync(IBackgroundTaskInfo task, DateTime? scheduledTime = default, CancellationToken ct = default);

        /// <summary>
        /// Releases the specified set of acquired background tasks for execution to be determined acquired by the specified service instance.
        /// </summary>
        /// <param name="taskIds">The background acquired tasks identifiers.</param>
        /// <param name="serviceInstanceId">The service instance identifier.</param>
        /// <param name="scheduledTime">The scheduled time.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<int> ReleaseAcquiredForExecutionAsync(IEnumerable<long> taskIds, Guid serviceInstanceId, DateTime? scheduledTime = default, CancellationToken ct = default);

        /// <summary>
        /// Releases the specified set of acquired background tasks for execution.
        /// </summary>
        /// <remarks>
        /// This method is NOT concurrency check safe. It does NOT check whether the tasks are acquired by a particular service instance.
        /// </remarks>
        /// <param name="taskIds">The background acquired tasks identifiers.</param>
        /// <param name="scheduledTime">The scheduled time.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<int> ReleaseAcquiredForExecutionAsync(IEnumerable<long> taskIds, DateTime? scheduledTime = default, CancellationToken ct = default);

        /// <summary>
        /// Attempts to set the acquired background task as running executing.
        /// </summary>
        /// <param name="task">The background task.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> SetRunningAsync(IBackgroundTaskInfo task, CancellationToken ct = default);

        /// <summary>
        /// Attempts to set the acquired background task as successfully completed..
        /// </summary>
        /// <param name="task">The background task.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> SetSuccessfulAsync(IBackgroundTaskInfo task, CancellationToken ct = default);

        /// <summary>
        /// Attempts to set the acquired background task as faulted and schedules the retry time if configured.
        /// </summary>
        /// <param name="task">The background task.</param>
        /// <param name="isTimeout">Indicator whether the task has timed-out.</param>
        /// <param name="shouldRetry">Indicates whether the task should be scheduled for retrying.</param>
        /// <param name="retryAfter">The time delta specifying the delay for the retry time.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> SetFaultedAsync(IBackgroundTaskInfo task, bool isTimeout, bool shouldRetry, TimeSpan retryAfter, CancellationToken ct = default);

        /// <summary>
        /// Attempts to set the canceled background task.
        /// </summary>
        /// <param name="task">The background task.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> SetCanceledAsync(IBackgroundTaskInfo task, CancellationToken ct = default);

        /// <summary>
        /// Attempts to set the acquired background task as deferred and schedules next execution time.
        /// </summary>
        /// <param name="task">The background task.</param>
        /// <param name="scheduledTime">The new scheduled time.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> ReleaseRunningAsync(IBackgroundTaskInfo task, DateTime? scheduledTime = default, CancellationToken ct = default);

        /// <summary>
        /// Attempts to extend the lease time for the task.
        /// </summary>
        /// <param name="task">The acquired running task that must be extended.</param>
        /// <param name="extensionTime">The extended time.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> ExtendLeaseTimeAsync(IBackgroundTaskInfo task, TimeSpan extensionTime, CancellationToken ct = default);

        /// <summary>
        /// Checks whether the cancellation has been requested for a particular task. This can be used from long running task handlers.
        /// </summary>
        /// <param name="task">The task to check for cancellation.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns></returns>
        Task<bool> IsCancellationRequestedAsync(IBackgroundTaskInfo task, CancellationToken ct = default);

        /// <summary>
        /// Recovers acquired tasks that have timed-out.
        /// </summary>
        /// <param name="batchSize">Gets the batch size to recover in a single batch.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<IList<IBackgroundTaskInfo>> RecoverFromAcquiredTimeoutAsync(int batchSize, CancellationToken ct = default);

        /// <summary>
        /// Checks whether tasks that have timed-out for recovery.
        /// </summary>
        /// <param name="batchSize">Gets the batch size to check in a single batch.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<IList<IBackgroundTaskInfo>> CheckRecoverableFromRunningTimeoutAsync(int batchSize, CancellationToken ct = default);

        /// <summary>
        /// Counts tasks that share a correlation id, for example to wait on a group.
        /// </summary>
        Task<BackgroundTaskCount> GetTaskCountByCorrelationIdAsync(Guid correlationId, CancellationToken ct = default);

        /// <summary>
        /// Retrieves the scheduled tasks for given schedule.
        /// </summary>
        /// <param name="scheduleId">Gets the schedule identifier.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<IList<IBackgroundTaskInfo>> GetScheduledTasksAsync(Guid scheduleId, CancellationToken ct = default);
    }

    /// <summary>
    /// The queue store of the queue whose tasks are stored as T.
    /// </summary>
    public interface IBackgroundTaskQueueStore<T> : IBackgroundTaskQueueStore
    {
    }
}
