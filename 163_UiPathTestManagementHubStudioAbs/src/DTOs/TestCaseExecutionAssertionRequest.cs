/*
 * JSON body of one assertion result.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class TestCaseExecutionAssertionRequest
{
    /// <summary>
    /// The wire names are shifted: JSON activityName fills Message, and JSON message fills Payload.
    /// </summary>
    [JsonProperty("activityName")]
    public string? Message { get; set; }

    [JsonProperty("message")]
    public string? Payload { get; set; }

    [JsonProperty("succeeded")]
    public bool Succeeded { get; set; }

    [JsonProperty("timestamp")]
    public DateTime? Timestamp { get; set; }
}
