/*
 * Overrides every RobotLogDto property only to rebind its JSON name from PascalCase to camelCase.
 * The same log fields can then be read in either naming style while sharing the base type.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class RobotLogApiDto : RobotLogDto
    {
        [JsonProperty("jobKey")]
        public override Guid JobKey { get; set; }
        [JsonProperty("level")]
        public override LogLevel Level { get; set; }
        [JsonProperty("timeStamp")]
        public override DateTime TimeStamp { get; set; }
        [JsonProperty("processName")]
        public override string ProcessName { get; set; }
        [JsonProperty("robotName")]
        public override string RobotName { get; set; }
        [JsonProperty("windowsIdentity")]
        public override string WindowsIdentity { get; set; }
        [JsonProperty("message")]
        public override string Message { get; set; }
    }
}
