using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.TaskFlows.Model;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// Runs the awaiters of the task flows of the queue whose tasks are stored as TTask: when an
    /// item finishes, its awaiters become ready and their continuations are queued.
    /// </summary>
    public interface IBackgroundTaskAwaiterService<TTask>
    {
        Task<Guid> CreateAwaiterAsync(IAwaiterInfo awaiter, CancellationToken ct = default);

        Task<bool> TrySetAwaitersReadyOrFinalAsync(Guid awaitedId, TaskResultStatus resultStatus, TaskFlowInfo taskFlow, CancellationToken ct = default);

        Task<bool> TryCompleteTaskAwaiterAsync(Guid awaiterId, AwaiterType awaiterType, AwaiterStatus awaiterStatus, Guid? groupId, Guid? continuationTaskId, TaskFlowInfo taskFlow, CancellationToken ct = default);

        /// <summary>
        /// With scheduled set, the check is queued as a task instead of run now.
        /// </summary>
        Task CheckAwaitedCompletionAsync(string awaitedIdentifier, TaskItemType awaitedType, TaskFlowInfo taskFlow, Guid? sourceTaskId, bool scheduled = false, CancellationToken cancellationToken = default);

        Task<bool> RequestCancellationAsync(Guid taskId, CancellationToken ct = default);

        /// <summary>
        /// Starts a stored flow once; without initializers the pending ones are read from the store.
        /// </summary>
        Task InitializeFlowAsync(ITaskDataInfo taskFlow, TaskFlowOptions flowOptions, IList<ITaskContinuationInfo> initializers = null, CancellationToken ct = default);
    }
}
