namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Type that represents the maintenance window configuration of a
    /// machine pool
    /// </summary>
    public partial class MaintenanceWindow
    {
        /// <summary>
        /// Initializes a new instance of the MaintenanceWindow class.
        /// </summary>
        public MaintenanceWindow()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MaintenanceWindow class.
        /// </summary>
        /// <param name="enabled">MaintenanceWindow</param>
        /// <param name="jobStopStrategy">MaintenanceWindow</param>
        /// <param name="cronExpression">MaintenanceWindow</param>
        /// <param name="timezoneId">MaintenanceWindow</param>
        /// <param name="duration">MaintenanceWindow</param>
        /// <param name="nextExecutionTime">MaintenanceWindow</param>
        public MaintenanceWindow(bool enabled, JobStopStrategy jobStopStrategy, string cronExpression, string timezoneId, int duration, System.DateTime? nextExecutionTime = default(System.DateTime?))
        {
            // All fields but NextExecutionTime are required; NextExecutionTime is the only
            // nullable one.
            Enabled = enabled;
            JobStopStrategy = jobStopStrategy;
            CronExpression = cronExpression;
            TimezoneId = timezoneId;
            Duration = duration;
            NextExecutionTime = nextExecutionTime;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Non-nullable, so a missing value reads as false, which means disabled.
        /// </summary>
        [JsonProperty(PropertyName = "Enabled")]
        public bool Enabled { get; set; }

        [JsonProperty(PropertyName = "JobStopStrategy")]
        public JobStopStrategy JobStopStrategy { get; set; }

        /// <summary>
        /// Cron text stored as given, with no parsing or validation here.
        /// </summary>
        [JsonProperty(PropertyName = "CronExpression")]
        public string CronExpression { get; set; }

        /// <summary>
        /// Time zone identifier stored as text and not checked here.
        /// </summary>
        [JsonProperty(PropertyName = "TimezoneId")]
        public string TimezoneId { get; set; }

        /// <summary>
        /// Plain int with no unit stated; an absent value reads as zero.
        /// </summary>
        [JsonProperty(PropertyName = "Duration")]
        public int Duration { get; set; }

        /// <summary>
        /// Null when the service gives no next run, for example if none is scheduled.
        /// </summary>
        [JsonProperty(PropertyName = "NextExecutionTime")]
        public System.DateTime? NextExecutionTime { get; set; }

    }
}
