namespace UiPath.Hypervisor.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    /// <summary>
    /// Type that represents the maintenance window configuration of a
    /// machine pool
    /// </summary>
    public partial class MaintenanceWindowDefinition
    {
        /// <summary>
        /// Initializes a new instance of the MaintenanceWindowDefinition class.
        /// </summary>
        public MaintenanceWindowDefinition()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the MaintenanceWindowDefinition class.
        /// </summary>
        /// <param name="enabled">MaintenanceWindowDefinition</param>
        /// <param name="jobStopStrategy">MaintenanceWindowDefinition</param>
        /// <param name="cronExpression">MaintenanceWindowDefinition</param>
        /// <param name="timezoneId">MaintenanceWindowDefinition</param>
        /// <param name="duration">MaintenanceWindowDefinition</param>
        public MaintenanceWindowDefinition(bool enabled, JobStopStrategy jobStopStrategy, string cronExpression, string timezoneId, int duration)
        {
            // The same fields as MaintenanceWindow minus NextExecutionTime, which the service
            // works out.
            Enabled = enabled;
            JobStopStrategy = jobStopStrategy;
            CronExpression = cronExpression;
            TimezoneId = timezoneId;
            Duration = duration;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting
        /// defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Non-nullable, so an unset window is sent with Enabled false.
        /// </summary>
        [JsonProperty(PropertyName = "Enabled")]
        public bool Enabled { get; set; }

        [JsonProperty(PropertyName = "JobStopStrategy")]
        public JobStopStrategy JobStopStrategy { get; set; }

        /// <summary>
        /// Not validated here; an invalid expression is only found by the service.
        /// </summary>
        [JsonProperty(PropertyName = "CronExpression")]
        public string CronExpression { get; set; }

        [JsonProperty(PropertyName = "TimezoneId")]
        public string TimezoneId { get; set; }

        /// <summary>
        /// Defaults to zero if never set, and zero is sent as zero.
        /// </summary>
        [JsonProperty(PropertyName = "Duration")]
        public int Duration { get; set; }

    }
}
