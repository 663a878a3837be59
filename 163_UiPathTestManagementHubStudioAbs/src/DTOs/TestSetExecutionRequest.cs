/*
 * JSON body for reporting a test set run; ExecutionResult is optional, so a run can be sent
 * without passed and failed counts.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class TestSetExecutionRequest
{
    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("description")]
    public string? Description { get; set; }

    [JsonProperty("executionStart")]
    public DateTime ExecutionStart { get; set; }

    [JsonProperty("executionFinished")]
    public DateTime ExecutionFinished { get; set; }

    [JsonProperty("executionResult")]
    public TestSetExecutionResult? ExecutionResult { get; set; }
}
