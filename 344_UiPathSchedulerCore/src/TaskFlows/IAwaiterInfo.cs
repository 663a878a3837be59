using System;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// A stored awaiter: what it waits for, its status and the task it continues with.
    /// </summary>
    public interface IAwaiterInfo : ITaskArgumentDelegateInfo
    {
        Guid Id { get; }
        KeyValue TenantKey { get; }
        AwaiterType AwaiterType { get; }
        Guid? AwaitedId { get; }
        string AwaitedReference { get; }
        Guid? GroupId { get; }
        AwaiterStatus Status { get; }
        ContinuationOptions ContinuationOptions { get; }
        Guid? ContinuationTaskId { get; }
        Guid TaskFlowId { get; }
        DateTime CreationTime { get; }
        DateTime? CompletionTime { get; }

        /// <summary>
        /// Fills a new awaiter before it is stored.
        /// </summary>
        void Initialize(IAwaiterOptions options, DateTime creationTime);
        void SetId(Guid id);
        void SetContinuationTaskId(Guid continuationTaskId);
    }

    /// <summary>
    /// Typed tenant key next to the untyped TenantKey.
    /// </summary>
    public interface IAwaiterInfo<TTenantKey> : IAwaiterInfo
    {
        TTenantKey TenantId { get; set; }
    }
}
