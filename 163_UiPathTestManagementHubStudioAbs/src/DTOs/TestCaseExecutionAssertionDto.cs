/*
 * JSON shape of a stored assertion, with its own Id and the TestCaseLogId it belongs to.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class TestCaseExecutionAssertionDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("testCaseLogId")]
    public Guid TestCaseLogId { get; set; }

    [JsonProperty("message")]
    public string? Message { get; set; }

    [JsonProperty("payload")]
    public string? Payload { get; set; }

    [JsonProperty("succeeded")]
    public bool Succeeded { get; set; }

    /// <summary>
    /// Not nullable here, while the request and the command both allow a missing Timestamp.
    /// </summary>
    [JsonProperty("timestamp")]
    public DateTime Timestamp { get; set; }
}
