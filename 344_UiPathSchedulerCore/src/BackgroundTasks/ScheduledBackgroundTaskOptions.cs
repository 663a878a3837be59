using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// Options for a task created by a schedule; ScheduleId links the task back to it.
    /// </summary>
    public class ScheduledBackgroundTaskOptions : BackgroundTaskOptions
    {
        /// <summary>
        /// The schedule id.
        /// </summary>
        public Guid? ScheduleId { get; set; }

        /// <summary>
        /// The task arguments.
        /// </summary>
        public object? Arguments { get; set; }
    }
}
