/*
 * Copies the three identifying values of a task id info into a separate object with read-only
 * properties.
 */
using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public class TaskId : IBackgroundTaskIdInfo
    {
        public TaskId(IBackgroundTaskIdInfo taskInfo)
        {
            Id = taskInfo.Id;
            UniqueId = taskInfo.UniqueId;
            TenantKey = taskInfo.TenantKey;
        }

        public long Id { get; }
        public Guid UniqueId { get; }
        public KeyValue TenantKey { get; }
    }
}
