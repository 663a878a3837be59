/*
 * Public face of a background task queue: start and stop it, enqueue work, delete or unlock single
 * tasks, list acquired tasks, run a task directly and count tasks by correlation id.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Model;

namespace UiPath.Scheduler.Core.BackgroundTasks {
    public interface IBackgroundTasksQueueService {

        IBackgroundTasksQueueConfig QueueConfig { get; }

        bool IsRunning { get; }

        Task StartAsync(CancellationToken ct = default);

        Task StopAsync(CancellationToken ct = default);

        /// <summary>
        /// The handler is chosen by the THandler type argument rather than by a value, so any class
        /// implementing IBackgroundTaskHandler qualifies; options and the token may be left out.
        /// </summary>
        Task<IBackgroundTaskInfo> EnqueueAsync<THandler>(object args, BackgroundTaskOptions options = null, CancellationToken ct = default)
            where THandler : class, IBackgroundTaskHandler;

        Task<bool> DeleteAsync(long taskId, CancellationToken ct = default);

        Task<bool> UnlockAsync(long taskId, Guid serviceInstanceId, CancellationToken ct = default);

        /// <summary>
        /// Synchronous and returns nothing, so the caller gets no result from it.
        /// </summary>
        void TriggerExecute();

        Task<IEnumerable<IBackgroundTaskInfo>> GetAcquiredTasksAsync(Guid serviceInstanceId, CancellationToken ct = default);

        Task<BackgroundTaskResult> ExecuteAsync(IBackgroundTaskInfo task, CancellationToken ct = default);

        Task<BackgroundTaskCount> GetTaskCountByCorrelationIdAsync(Guid correlationId, CancellationToken ct = default);
    }
}
