/*
 * Contract for persisting task data records keyed by Guid: creating them, marking them started,
 * recording results, arguments, references and task-flow links, requesting cancellation and
 * deleting them. Ids come from GetNewTaskIdAsync or CreateAsync. The generic form ties a store to
 * one queue's task type.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface IBackgroundTaskDataStore
    {
        Task<ITaskDataInfo> GetAsync(System.Guid id, CancellationToken ct = default);
        Task<System.Guid> CreateAsync(ITaskDataInfo taskData, CancellationToken ct = default);
        Task<ITaskDataInfo> TrySetStartedAsync(System.Guid id, CancellationToken ct = default);
        Task<bool> UpdateResultAsync(System.Guid id, TaskResultStatus resultStatus, string resultValue, CancellationToken ct = default);
        Task<bool> UpdateArgumentsAsync(System.Guid id, string arguments, CancellationToken ct = default);
        Task<bool> UpdateReferenceAsync(System.Guid id, string reference, CancellationToken ct = default);
        Task<bool> UpdateTaskFlowIdAsync(System.Guid id, System.Guid? taskFlowId, CancellationToken ct = default);
        Task<bool> SetCancellationRequestedAsync(System.Guid id, CancellationToken ct = default);
        /// <summary>
        /// Finds the record by its external reference within a tenant; the nullable return leaves
        /// room for no match.
        /// </summary>
        Task<System.Guid?> TrySetExternalTaskCompleteAsync(string externalReference, KeyValue tenantId, TaskResultStatus resultStatus, string resultValue, CancellationToken ct = default);
        Task<bool> DeleteAsync(System.Guid taskId, CancellationToken ct = default);
        Task<System.Guid> GetNewTaskIdAsync(CancellationToken ct = default);
        /// <summary>
        /// Decides, per handler type name, whether that handler's data is persisted.
        /// </summary>
        bool ShouldPersist(string handlerType);
    }

    /// <summary>
    /// The task data store of the queue whose tasks are stored as TTask.
    /// </summary>
    public interface IBackgroundTaskDataStore<TTask> : IBackgroundTaskDataStore
    {
    }
}
