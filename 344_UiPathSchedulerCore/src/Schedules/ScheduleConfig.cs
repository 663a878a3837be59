/*
 * Base settings shared by schedule configurations: a transaction flag, an optional timeout and
 * retry limit, and a priority. For RequiresTransaction and Priority, Json.NET leaves default
 * values out on write and fills in those defaults when the property is absent on read.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.Schedules
{
    public abstract class ScheduleConfig
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(false)]
        public bool RequiresTransaction { get; set; }

        public TimeSpan? Timeout { get; set; }

        public int? MaxRetries { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        [DefaultValue(BackgroundTaskPriority.Normal)]
        public BackgroundTaskPriority Priority { get; set; } = BackgroundTaskPriority.Normal;
    }
}
