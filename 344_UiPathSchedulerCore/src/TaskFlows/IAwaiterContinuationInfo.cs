/*
 * Describes a continuation task released by an awaiter: what to run, with which options, in which
 * task flow, and the awaited outcome; the generic variant adds a settable, typed tenant id.
 */
using System;

namespace UiPath.Scheduler.Core.TaskFlows
{
    public interface IAwaiterContinuationInfo : ITaskArgumentDelegateInfo
    {
        Guid Id { get; }

        KeyValue TenantKey { get; }

        BackgroundTasks.TaskType TaskType { get; }

        string HandlerType { get; }

        string Arguments { get; }

        string Options { get; }

        Guid AwaiterId { get; }

        AwaiterType AwaiterType { get; }

        Guid TaskFlowId { get; }

        BackgroundTasks.TaskResultStatus? AwaitedResultStatus { get; }

        string AwaitedResult { get; }
    }

    public interface IAwaiterContinuationInfo<TTenantKey> : IAwaiterContinuationInfo
    {
        TTenantKey TenantId { get; set; }
    }
}
