/*
 * Identifiers of a queued task: numeric id, unique Guid, tenant, flow and correlation.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface ITaskIdInfo
    {
        long Id { get; }
        Guid UniqueId { get; }
        KeyValue TenantKey { get; }
        Guid? TaskFlowId { get; }
        Guid? CorrelationId { get; }
    }
}
