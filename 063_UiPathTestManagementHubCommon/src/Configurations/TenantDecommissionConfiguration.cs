/*
 * Holds the tuning values for tenant decommission work (retry limit, task handler start delay and
 * timeout in seconds, and delete batch size), bound from JSON by Newtonsoft. Each value gets its
 * default by two routes: the property initializer covers objects built in code, and Populate
 * handling with [DefaultValue] fills in the same number when the JSON key is absent.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations
{
    public class TenantDecommissionConfiguration
    {
        /// <summary>
        /// Both the attribute and the initializer reference each constant, so the two default
        /// routes cannot drift apart.
        /// </summary>
        private const int MaxRetryCountDefaultValue = 5;
        private const int TaskHandlerStartDurationInSecondsDefaultValue = 30;
        private const int TaskHandlerTimeoutInSecondsDefaultValue = 600;
        private const int DeleteBatchSizeDefaultValue = 1000;

        [JsonProperty("MaxRetryCount", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(MaxRetryCountDefaultValue)]
        public int MaxRetryCount { get; set; } = MaxRetryCountDefaultValue;

        [JsonProperty("TaskHandlerStartDurationInSeconds", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(TaskHandlerStartDurationInSecondsDefaultValue)]
        public int TaskHandlerStartDurationInSeconds { get; set; } = TaskHandlerStartDurationInSecondsDefaultValue;

        [JsonProperty("TaskHandlerTimeoutInSeconds", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(TaskHandlerTimeoutInSecondsDefaultValue)]
        public int TaskHandlerTimeoutInSeconds { get; set; } = TaskHandlerTimeoutInSecondsDefaultValue;

        [JsonProperty("DeleteBatchSize", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(DeleteBatchSizeDefaultValue)]
        public int DeleteBatchSize { get; set; } = DeleteBatchSizeDefaultValue;
    }
}
