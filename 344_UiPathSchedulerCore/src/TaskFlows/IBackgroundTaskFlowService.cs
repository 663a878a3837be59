using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// Builds and starts task flows on the queue whose tasks are stored as TTask.
    /// </summary>
    public interface IBackgroundTaskFlowService<TTask>
    {
        ITaskFlowPlan StartFlow(Action<ITaskFlow> taskFlowBuilder, object arguments, TaskFlowOptions flowOptions = null);

        ITaskFlowPlan StartFlow(Action<ITaskFlow> taskFlowBuilder, TaskFlowOptions flowOptions = null);

        /// <summary>
        /// Records the result of an external task by its reference; returns the task's id, or null
        /// when no pending external task has that reference.
        /// </summary>
        Task<Guid?> TrySetExternalTaskCompleteAsync(string externalReference, KeyValue tenantId, TaskResultStatus resultStatus, object result, CancellationToken ct = default);

        Task<bool> RequestCancellationAsync(Guid taskId, CancellationToken ct = default);
    }
}
