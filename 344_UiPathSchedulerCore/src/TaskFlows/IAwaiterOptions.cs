using System;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// What a new awaiter is made from.
    /// </summary>
    public interface IAwaiterOptions
    {
        KeyValue TenantId { get; }
        Guid? AwaitedId { get; }
        string AwaitedReference { get; }
        AwaiterType AwaiterType { get; }
        Guid? GroupId { get; }
        ContinuationOptions ContinuationOptions { get; }
        string TaskArgumentDelegateType { get; }
        string TaskArgumentDelegateParams { get; }
        Guid TaskFlowId { get; }
    }
}
