/*
 * Mutable settings implementing IAwaiterOptions that tie an awaiter to a tenant, an awaited item
 * by id or reference, an optional group and continuation options; AwaiterType starts as Task
 * unless set.
 */
using System;

namespace UiPath.Scheduler.Core.TaskFlows
{
    public class AwaiterOptions : IAwaiterOptions
    {
        public KeyValue TenantId { get; set; }
        public Guid? AwaitedId { get; set; }
        public string AwaitedReference { get; set; }
        public AwaiterType AwaiterType { get; set; } = AwaiterType.Task;
        public Guid? GroupId { get; set; }
        public ContinuationOptions ContinuationOptions { get; set; }
        public string TaskArgumentDelegateType { get; set; }
        public string TaskArgumentDelegateParams { get; set; }
        public Guid TaskFlowId { get; set; }
    }
}
