/*
 * Logical key that selects OrchestratorSynchronizationTaskEntity rows by their long TaskId.
 */
using System;
using System.Linq.Expressions;
using UiPath.TestManagementHub.WebApiCommon.Service.Abstract;

namespace UiPath.TestManagementHub.Orchestrator.Domain;

public class OrchestratorSynchronizationTaskKey : ILogicCompositeKey<OrchestratorSynchronizationTaskEntity>
{
    public OrchestratorSynchronizationTaskKey(long taskId)
    {
        this.TaskId = taskId;
    }

    public long TaskId { get; }

    /// <summary>
    /// The lambda captures this key instance and reads TaskId, which is set once in the constructor
    /// and cannot change afterwards.
    /// </summary>
    public Expression<Func<OrchestratorSynchronizationTaskEntity, bool>> GetLogicPredicate() => e => e.TaskId == this.TaskId;
}
