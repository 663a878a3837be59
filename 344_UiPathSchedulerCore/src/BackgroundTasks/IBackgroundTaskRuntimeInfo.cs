/*
 * Read-only runtime state of a queued task: scheduling and creation times, priority, status,
 * timeout, retry limits and counts, acquisition and lease times, deduplication scope and schedule
 * link. The two Update methods refresh this state, one from another task's runtime info and one
 * from context properties. The generic form adds typed tenant and user ids.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public interface IBackgroundTaskRuntimeInfo : ITaskIdInfo
    {
        KeyValue UserKey { get;  }
        BackgroundTaskPriority Priority { get; }
        BackgroundTaskStatus Status { get; }
        bool RequiresTransaction { get; }
        int? TimeoutSeconds { get; }
        int? MaxRetries { get; }
        int RetryCount { get; }
        DateTime CreationTime { get; }
        DateTime ScheduledTime { get; }
        Guid? AcquiredBy { get; }
        DateTime? AcquiredTime { get; }
        DateTime? LeaseTime { get; }
        DateTime? StartTime { get; }
        DateTime? EndTime { get; }
        string DeduplicationScope { get; }
        int ActivationRequests { get; }
        Guid? ScheduleId { get; }
        void Update(IBackgroundTaskRuntimeInfo backgroundTask);
        void Update(ContextProperties contextProperties);
    }

    public interface IBackgroundTaskRuntimeInfo<TTenantKey, TUserKey> : IBackgroundTaskRuntimeInfo, ITaskIdInfo
    {
        TTenantKey TenantId { get; }
        TUserKey UserId { get; }
    }
}
