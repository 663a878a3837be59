/*
 * Common shape of a stored task record: Guid id, type, tenant, name, serialized arguments and
 * options, cancellation flag and flow id.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface ITaskDefinition
    {
        Guid Id { get; }
        TaskItemType TaskType { get; }
        KeyValue TenantKey { get; }
        string Name { get; }
        string Arguments { get; }
        string Options { get; }
        bool IsCancellationRequested { get; }
        Guid? TaskFlowId { get; }
    }
}
