/*
 * Carries the settings used to define a schedule: an optional id, a name, an enabled flag that
 * starts as true, a tenant, an optional time window and a typed configuration.
 * ScheduleTypeAttribute tags a class with one schedule type name.
 */
using System;

namespace UiPath.Scheduler.Core.Schedules
{
    public class ScheduleOptions<TScheduleConfig> : IScheduleOptions
    {
        public ScheduleOptions(string scheduleType)
        {
            this.ScheduleType = scheduleType;
        }

        public Guid? Id { get; set; }

        public string Name { get; set; }

        public bool Enabled { get; set; } = true;

        public KeyValue TenantId { get; set; }

        public TScheduleConfig Configuration { get; set; }

        /// <summary>
        /// Exposes the typed configuration as an object, so callers can read it without knowing
        /// TScheduleConfig.
        /// </summary>
        object IScheduleOptions.Configuration => this.Configuration;

        public string ScheduleType { get; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }
    }

    /// <summary>
    /// Indicate the schedule type associated with this class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ScheduleTypeAttribute : Attribute
    {
        public ScheduleTypeAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }
}
