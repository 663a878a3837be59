using System;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// A stored task together with the awaiter that continues with it, and the awaited result.
    /// </summary>
    public interface ITaskContinuationInfo : ITaskDefinition, ITaskArgumentDelegateInfo
    {
        Guid AwaiterId { get; }
        AwaiterType AwaiterType { get; }
        TaskResultStatus? AwaitedResultStatus { get; }
        string AwaitedResult { get; }

        /// <summary>
        /// Fills this from a task and its awaiter of a flow being built.
        /// </summary>
        void BuildFrom(ITaskDefinition continuationTask, ITaskAwaiterDefinition awaiter);
    }

    /// <summary>
    /// Typed tenant key next to the untyped TenantKey.
    /// </summary>
    public interface ITaskContinuationInfo<TTenantKey> : ITaskContinuationInfo
    {
        TTenantKey TenantId { get; set; }
    }
}
