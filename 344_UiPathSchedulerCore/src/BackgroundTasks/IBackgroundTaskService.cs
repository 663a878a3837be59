using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// Public entry point to queue, manage and run background tasks.
    /// </summary>
    public interface IBackgroundTaskService
    {
        /// <summary>
        /// Gets the background tasks queue configuration.
        /// </summary>
        IBackgroundTaskQueueConfig QueueConfig { get; }

        /// <summary>
        /// Gets a value indicating whether the background task service is running.
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Starts the background task service.
        /// </summary>
        /// <param name="ct">A cancellation token.</param>
        Task StartAsync(CancellationToken ct = default);

        /// <summary>
        /// Stops the background task service.
        /// </summary>
        /// <param name="ct">A cancellation token.</param>
        Task StopAsync(CancellationToken ct = default);

        /// <summary>
        /// Enqueues a background task for execution.
        /// </summary>
        /// <typeparam name="THandler">The type of the background task handler.</typeparam>
        /// <param name="args">The arguments to be passed to the background task handler.</param>
        /// <param name="options">The options to be applied when the background task is enqueued.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<IBackgroundTaskInfo> EnqueueAsync<THandler>(object args, BackgroundTaskOptions options = null, CancellationToken ct = default) where THandler : class, IBackgroundTaskHandler;

        /// <summary>
        /// Enqueues a background task for execution.
        /// </summary>
        /// <param name="handlerType">The string representation of the background task handler type.</param>
        /// <param name="args">The arguments to be passed to the background task handler.</param>
        /// <param name="options">The options to be applied when the background task is enqueued.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<IBackgroundTaskInfo> EnqueueAsync(string handlerType, object args, BackgroundTaskOptions options = null, CancellationToken ct = default);

        /// <summary>
        /// Enqueues a background task for execution.
        /// </summary>
        /// <param name="handlerType">The string representation of the background task handler type.</param>
        /// <param name="arguments">The arguments to be passed to the background task handler.</param>
        /// <param name="options">The options to be applied when the background task is enqueued.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<IBackgroundTaskInfo> EnqueueAsync(string handlerType, string arguments, BackgroundTaskOptions options = null, CancellationToken ct = default);

        /// <summary>
        /// Deletes the specified background task from the store.
        /// </summary>
        /// <param name="taskId">The background task identifier.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> DeleteAsync(long taskId, CancellationToken ct = default);

        /// <summary>
        /// Updates the scheduled for execution time of the specified background task.
        /// </summary>
        /// <param name="taskId">The background task identifier.</param>
        /// <param name="scheduledTimeUtc">The new scheduled time in UTC.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> UpdateScheduledTimeAsync(long taskId, DateTime scheduledTimeUtc, CancellationToken ct = default);

        /// <summary>
        /// Unlocks an acquired background task for execution.
        /// </summary>
        /// <param name="taskId">The background task identifier.</param>
        /// <param name="serviceInstanceId">The service instance identifier which has locked the task.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<bool> UnlockAsync(long taskId, Guid serviceInstanceId, CancellationToken ct = default);

        /// <summary>
        /// Forcibly request for triggering the background task execution cycle which would process pending acquired background tasks and attempt to acquire new ones.
        /// </summary>
        Task TriggerExecuteAsync();

        /// <summary>
        /// Gets all of the background tasks acquired for a service instance.
        /// </summary>
        /// <param name="serviceInstanceId">The unique service instance identifier.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<IList<IBackgroundTaskInfo>> GetAcquiredTasksAsync(Guid serviceInstanceId, CancellationToken ct = default);

        /// <summary>
        /// Attempts to execute the specified background task in-process.
        /// </summary>
        /// <param name="task">The background task to execute.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<BackgroundTaskResult> ExecuteAsync(IBackgroundTaskInfo task, CancellationToken ct = default);

        /// <summary>
        /// Counts tasks that share a correlation id.
        /// </summary>
        Task<BackgroundTaskCount> GetTaskCountByCorrelationIdAsync(Guid correlationId, CancellationToken ct = default);

        /// <summary>
        /// Gets the scheduled tasks for a given schedule.
        /// </summary>
        /// <param name="scheduleId">The unique schedule identifier.</param>
        /// <param name="ct">A cancellation token.</param>
        Task<IList<IBackgroundTaskInfo>> GetScheduledTasksAsync(Guid scheduleId, CancellationToken ct = default);

        /// <summary>
        /// The run of a task that this flow is executing; null for any other task.
        /// </summary>
        Task<BackgroundTaskRunInfo> GetTaskInfoAsync(long taskId, CancellationToken ct = default) =>
            Task.FromResult(BackgroundTaskExecutionContext.Current?.TaskInfo?.Id == taskId ? BackgroundTaskExecutionContext.Current.Task : null);
    }

    /// <summary>
    /// The task service of the queue whose tasks are stored as T.
    /// </summary>
    public interface IBackgroundTaskService<T> : IBackgroundTaskService
    {
    }
}
