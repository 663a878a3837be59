/*
 * Robot log entry bound to PascalCase JSON names; each property is virtual so RobotLogApiDto can
 * override it with a camelCase name.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Orchestrator.Abstractions;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class RobotLogDto
    {
        [JsonProperty("JobKey")]
        public virtual Guid JobKey { get; set; }
        /// <summary>
        /// There is no StringEnumConverter attribute here, so Newtonsoft.Json writes this enum as
        /// its number by default.
        /// </summary>
        [JsonProperty("Level")]
        public virtual LogLevel Level { get; set; }
        [JsonProperty("TimeStamp")]
        public virtual DateTime TimeStamp { get; set; }
        [JsonProperty("ProcessName")]
        public virtual string ProcessName { get; set; }
        [JsonProperty("RobotName")]
        public virtual string RobotName { get; set; }
        [JsonProperty("WindowsIdentity")]
        public virtual string WindowsIdentity { get; set; }
        [JsonProperty("Message")]
        public virtual string Message { get; set; }
    }
}
