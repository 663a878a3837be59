using System;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    /// <summary>
    /// The background task schedule options.
    /// </summary>
    /// <typeparam name="TScheduleConfig">The schedule configuration type.</typeparam>
    public class ScheduleOptions<TScheduleConfig> : IScheduleOptions
    {
        /// <summary>
        /// Whether the schedule is enabled or not.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Initializes a instance of <see cref="ScheduleOptions{TScheduleConfig}" />
        /// </summary>
        /// <param name="scheduleType">The type of the background schedule.</param>
        public ScheduleOptions(string scheduleType)
        {
            // ScheduleType has no setter, so the type is fixed once constructed and must match a
            // registered schedule provider.
            ScheduleType = scheduleType;
        }

        /// <summary>
        /// The schedule identifier.
        /// </summary>
        public Guid? Id { get; set; }

        /// <summary>
        /// The schedule's name.
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// The owning tenant identifier.
        /// </summary>
        public KeyValue TenantId { get; set; }

        /// <summary>
        /// The schedule's custom configuration.
        /// </summary>
        public TScheduleConfig? Configuration { get; set; }

        /// <summary>
        /// Exposes the typed configuration as an object through the non-generic interface, so code
        /// handling schedules of any config type can read it.
        /// </summary>
        object? IScheduleOptions.Configuration => Configuration;

        /// <summary>
        /// The type of the schedule.
        /// This is a string identifier that must match a registered <see cref="IBackgroundTaskScheduleProvider" />
        /// since that provider knows how to schedule tasks for a particular schedule type.
        /// </summary>
        public string ScheduleType { get; }

        /// <summary>
        /// The time from which the schedule should be active.
        /// If null, the schedule is active immediately.
        /// </summary>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// The time until which the schedule should be active.
        /// If null, the schedule is active until disabled.
        /// </summary>
        public DateTime? EndTime { get; set; }
    }
}
