using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// Stores the awaiters of task flows and moves them through their statuses.
    /// </summary>
    public interface IBackgroundTaskAwaiterStore
    {
        Task<IAwaiterInfo> GetAsync(Guid id, CancellationToken ct = default);

        Task<Guid> CreateAsync(IAwaiterInfo awaiter, CancellationToken ct = default);

        /// <summary>
        /// Returns the awaiter as it is after the change, or null when it was not pending or ready.
        /// </summary>
        Task<IAwaiterInfo> TrySetAwaiterStatusAsync(Guid awaiterId, AwaiterStatus awaiterStatus, CancellationToken ct = default);

        /// <summary>
        /// Moves the pending awaiters of a finished item to ready or to a final status, by the
        /// item's result; returns the awaiters that changed.
        /// </summary>
        Task<IList<IAwaiterInfo>> TrySetReadyOrFinalAsync(Guid awaitedId, KeyValue tenantId, TaskResultStatus resultStatus, CancellationToken ct = default);

        Task<IAwaiterInfo> TrySetGroupReadyOrFinalAsync(Guid groupId, AwaiterType awaiterType, CancellationToken ct = default);

        Task<ITaskContinuationInfo> SetReadyAwaiterAsCompletedAsync(Guid awaiterId, CancellationToken ct = default);

        Task<IList<ITaskResultInfo>> GetTriggeringTasksAsync(Guid taskId, KeyValue tenantId, CancellationToken ct = default);

        Task<ITaskDataInfo> CheckAwaitedCompletionAsync(string awaitedIdentifier, TaskItemType awaitedType, KeyValue tenantId, CancellationToken ct = default);

        Task<IList<ITaskContinuationInfo>> GetPendingFlowInitializersAsync(Guid taskFlowId, CancellationToken ct = default);
    }

    /// <summary>
    /// The awaiter store whose awaiters are stored as TAwaiter.
    /// </summary>
    public interface IBackgroundTaskAwaiterStore<TAwaiter> : IBackgroundTaskAwaiterStore
    {
    }
}
