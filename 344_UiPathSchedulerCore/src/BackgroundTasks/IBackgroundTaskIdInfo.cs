/*
 * Identifies a background task by a numeric id, a Guid and its tenant key.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks;

public interface IBackgroundTaskIdInfo
{
    long Id { get; }
    Guid UniqueId { get; }
    KeyValue TenantKey { get; }
}
