using System;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// An awaiter of a flow being built.
    /// </summary>
    public interface ITaskAwaiterDefinition
    {
        Guid Id { get; }
        AwaiterType AwaiterType { get; }
        string TaskArgumentDelegateType { get; }
        string TaskArgumentDelegateParams { get; }
        Guid TaskFlowId { get; }
    }
}
