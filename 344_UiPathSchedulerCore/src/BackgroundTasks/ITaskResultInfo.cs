/*
 * Read-only view of a background task's stored record and outcome, including the awaiter through
 * which it triggered a continuation and the task flow it belongs to.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface ITaskResultInfo
    {
        Guid Id { get; }

        KeyValue TenantKey { get; }

        TaskType TaskType { get; }

        string HandlerType { get; }

        string Arguments { get; }

        string ExternalReference { get; }

        Guid? TaskFlowId { get; }
        TaskResultStatus? ResultStatus { get; }
        string Result { get; }

        /// <summary>
        /// The awaiter through which this task triggered the continuation.
        /// </summary>
        Guid AwaiterId { get; }
        TaskFlows.AwaiterType AwaiterType { get; }
    }

    /// <summary>
    /// Task takes the default value 0, while TaskFlow and External are pinned to 10 and 20.
    /// </summary>
    public enum TaskType
    {
        Task,

        TaskFlow = 10,

        External = 20
    }
}
