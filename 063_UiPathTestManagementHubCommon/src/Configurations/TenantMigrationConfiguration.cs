/*
 * Holds tuning values for tenant migration task handling, deserialized from JSON with Newtonsoft.
 * Each default is kept in a private constant shared by the [DefaultValue] attribute, the property
 * initializer and IsEmptyOrDefault. A missing JSON key and a fresh instance therefore yield the
 * same values, and IsEmptyOrDefault can tell whether any setting was overridden.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations
{
    [Serializable]
    public class TenantMigrationConfiguration
    {
        private const int MaxRetryCountDefaultValue = 1;
        private const int TaskHandlerStartDurationInSecondsDefaultValue = 10;
        private const int TaskHandlerTimeoutInSecondsDefaultValue = 600;
        private const int TaskHandlerTimeoutLeewayInSecondsDefaultValue = 30;
        private const int WaitForRunningBgTasksMandatoryWaitTimeInSecondsDefaultValue = 60;

        /// <summary>
        /// Returns true only when all five settings equal their constants; changing any one, for
        /// example MaxRetryCount from 1 to 2, makes it false. A new property must be added here
        /// too, or overriding only that property will still report default.
        /// </summary>
        public bool IsEmptyOrDefault() => MaxRetryCount == MaxRetryCountDefaultValue
            && TaskHandlerStartDurationInSeconds == TaskHandlerStartDurationInSecondsDefaultValue
            && TaskHandlerTimeoutInSeconds == TaskHandlerTimeoutInSecondsDefaultValue
            && TaskHandlerTimeoutLeewayInSeconds == TaskHandlerTimeoutLeewayInSecondsDefaultValue
            && WaitForRunningBgTasksMandatoryWaitTimeInSeconds == WaitForRunningBgTasksMandatoryWaitTimeInSecondsDefaultValue;

        /// <summary>
        /// Populate means a JSON object lacking this key deserializes to 1, the same as the
        /// initializer.
        /// </summary>
        [JsonProperty("MaxRetryCount", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(MaxRetryCountDefaultValue)]
        public int MaxRetryCount { get; set; } = MaxRetryCountDefaultValue;

        [JsonProperty("TaskHandlerStartDurationInSeconds", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(TaskHandlerStartDurationInSecondsDefaultValue)]
        public int TaskHandlerStartDurationInSeconds { get; set; } = TaskHandlerStartDurationInSecondsDefaultValue;

        [JsonProperty("TaskHandlerTimeoutInSeconds", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(TaskHandlerTimeoutInSecondsDefaultValue)]
        public int TaskHandlerTimeoutInSeconds { get; set; } = TaskHandlerTimeoutInSecondsDefaultValue;

        [JsonProperty("TaskHandlerTimeoutLeewayInSeconds", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(TaskHandlerTimeoutLeewayInSecondsDefaultValue)]
        public int TaskHandlerTimeoutLeewayInSeconds { get; set; } = TaskHandlerTimeoutLeewayInSecondsDefaultValue;

        [JsonProperty("WaitForRunningBgTasksMandatoryWaitTimeInSeconds", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(WaitForRunningBgTasksMandatoryWaitTimeInSecondsDefaultValue)]
        public int WaitForRunningBgTasksMandatoryWaitTimeInSeconds { get; set; } = WaitForRunningBgTasksMandatoryWaitTimeInSecondsDefaultValue;
    }
}
