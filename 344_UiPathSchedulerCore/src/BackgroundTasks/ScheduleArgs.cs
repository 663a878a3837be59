using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// The arguments for <see cref="IScheduledBackgroundTaskEnqueueStrategy.TryGetNextScheduleTime(ScheduleArgs, out DateTime)" />
    /// </summary>
    public class ScheduleArgs
    {
        /// <summary>
        /// Initializes a instance of <see cref="ScheduleArgs" />
        /// </summary>
        /// <param name="executionContext">The task execution context.</param>
        public ScheduleArgs(BackgroundTaskExecutionContext executionContext) : this(executionContext.QueueConfig)
        {
            // Carrying over the previous run's times lets a strategy compute the next time
            // relative to the last schedule or start.
            LastScheduledTime = executionContext.TaskInfo.ScheduledTime;
            LastStartTime = executionContext.TaskInfo.StartTime;
        }

        /// <summary>
        /// Initializes a instance of <see cref="ScheduleArgs" />
        /// </summary>
        /// <param name="queueConfig">The queue configuration.</param>
        public ScheduleArgs(IBackgroundTaskQueueConfig queueConfig)
        {
            // Built from a queue config alone, both last times stay null, which marks an initial
            // schedule with no previous run.
            QueueConfig = queueConfig;
        }

        /// <summary>
        /// The queue configuration.
        /// </summary>
        public IBackgroundTaskQueueConfig QueueConfig { get; }

        /// <summary>
        /// The last schedule time for this schedule.
        /// Not set for initial schedule.
        /// </summary>
        public DateTime? LastScheduledTime { get; }

        /// <summary>
        /// The last start time for the last schedule, if there was one.
        /// </summary>
        public DateTime? LastStartTime { get; }
    }
}
