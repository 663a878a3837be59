/*
 * Persistence contract behind the queue service: tasks are enqueued and given a long id, acquired
 * in batches, marked running, successful or faulted, released, and recovered after timeouts. Most
 * state changes return a bool, and the batch releases an int count, for the caller to check.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Model;

namespace UiPath.Scheduler.Core.BackgroundTasks {
    public interface IBackgroundTasksQueueStore {

        IBackgroundTasksQueueConfig QueueConfig { get; }

        Task<long> EnqueueAsync(IBackgroundTaskInfo task, CancellationToken ct = default);

        Task<IEnumerable<IBackgroundTaskInfo>> GetAcquiredTasksAsync(Guid serviceInstanceId, CancellationToken ct = default);

        Task<bool> DeleteAsync(long taskId, CancellationToken ct = default);

        /// <summary>
        /// batchSize is passed per call rather than read from QueueConfig; excludeTenantKeys
        /// defaults to null.
        /// </summary>
        Task<IEnumerable<IBackgroundTaskInfo>> AcquireForExecutionAsync(int batchSize, KeyValue[] excludeTenantKeys = null, CancellationToken ct = default);

        /// <summary>
        /// Two overloads: this one takes the instance id the tasks belong to, the next omits it.
        /// </summary>
        Task<int> ReleaseAcquiredForExecutionAsync(IEnumerable<long> taskIds, Guid serviceInstanceId, CancellationToken ct = default);

        Task<int> ReleaseAcquiredForExecutionAsync(IEnumerable<long> taskIds, CancellationToken ct = default);

        Task<bool> SetRunningAsync(IBackgroundTaskInfo task, CancellationToken ct = default);

        Task<bool> SetSuccessfulAsync(IBackgroundTaskInfo task, CancellationToken ct = default);

        /// <summary>
        /// isTimeout and shouldRetry are separate flags, so a timeout can be recorded with or
        /// without a retry.
        /// </summary>
        Task<bool> SetFaultedAsync(IBackgroundTaskInfo task, bool isTimeout, bool shouldRetry, CancellationToken ct = default);

        Task<bool> ReleaseRunningAsync(IBackgroundTaskInfo task, DateTime? scheduledTime = null, CancellationToken ct = default);

        /// <summary>
        /// Takes the narrower IBackgroundTaskRuntimeInfo rather than IBackgroundTaskInfo, plus the
        /// length of the extension.
        /// </summary>
        Task<bool> ExtendLeaseTimeAsync(IBackgroundTaskRuntimeInfo task, TimeSpan extensionTime, CancellationToken ct = default);

        /// <summary>
        /// Returns one flat list, unlike the running-timeout check below, which splits its result
        /// in two.
        /// </summary>
        Task<IEnumerable<IBackgroundTaskInfo>> CheckRecoverFromAcquiredTimeoutAsync(int batchSize, CancellationToken ct = default);

        /// <summary>
        /// Running timeouts split into tasks marked failed and tasks released for another attempt.
        /// </summary>
        Task<(IEnumerable<IBackgroundTaskInfo> failed, IEnumerable<IBackgroundTaskInfo> retried)> CheckRecoverFromRunningTimeoutAsync(int batchSize, CancellationToken ct = default);

        Task<BackgroundTaskCount> GetTaskCountByCorrelationIdAsync(Guid correlationId, CancellationToken ct = default);
    }
}
