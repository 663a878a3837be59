/*
 * Holds the inputs for schedule calculations: the queue configuration and, when built from an
 * execution context, the task's last scheduled and start times. When built from a queue
 * configuration alone, both times stay null.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.Schedules
{
    public class ScheduleArgs
    {
        public ScheduleArgs(BackgroundTaskExecutionContext executionContext)
            : this(executionContext.QueueConfig)
        {
            this.LastScheduledTime = executionContext.TaskInfo.ScheduledTime;
            this.LastStartTime = executionContext.TaskInfo.StartTime;
        }

        public ScheduleArgs(IBackgroundTaskQueueConfig queueConfig)
        {
            this.QueueConfig = queueConfig;
        }

        public IBackgroundTaskQueueConfig QueueConfig { get; }

        public DateTime? LastScheduledTime { get; }

        public DateTime? LastStartTime { get; }
    }
}
