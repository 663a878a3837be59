/*
 * Carries one robot log entry linked to a test case log through TestCaseLogId. Each attribute sets
 * the camelCase JSON key.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class RobotLogsDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("testCaseLogId")]
        public Guid TestCaseLogId { get; set; }

        /// <summary>
        /// Level is an enum with no converter attribute, so by default Json.NET writes it as a
        /// number, not a name.
        /// </summary>
        [JsonProperty("level")]
        public RobotLogLevel Level { get; set; }

        [JsonProperty("timeStamp")]
        public DateTime TimeStamp { get; set; }

        [JsonProperty("processName")]
        public string ProcessName { get; set; }

        [JsonProperty("robotName")]
        public string RobotName { get; set; }

        [JsonProperty("windowsIdentity")]
        public string WindowsIdentity { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
