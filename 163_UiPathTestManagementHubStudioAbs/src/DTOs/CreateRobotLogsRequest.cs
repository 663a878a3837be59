/*
 * JSON body for one robot log entry, with camelCase names set through JsonProperty; unlike the
 * CreateRobotLog command, it has no field for TestCaseLogId.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Studio.Abstractions.Enums;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class CreateRobotLogsRequest
{
    [JsonProperty("level")]
    public RobotLogLevel Level { get; set; }

    [JsonProperty("timeStamp")]
    public DateTime TimeStamp { get; set; }

    [JsonProperty("processName")]
    public string? ProcessName { get; set; }

    [JsonProperty("robotName")]
    public string? RobotName { get; set; }

    [JsonProperty("windowsIdentity")]
    public string? WindowsIdentity { get; set; }

    [JsonProperty("message")]
    public string? Message { get; set; }
}
