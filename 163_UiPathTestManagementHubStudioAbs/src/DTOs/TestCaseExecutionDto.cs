/*
 * JSON shape of a created test case execution.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class TestCaseExecutionDto
{
    /// <summary>
    /// Unnamed, so it is serialized as Id; TestExecutionId below travels as testSetExecutionId.
    /// </summary>
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty("testCaseId")]
    public Guid TestCaseId { get; set; }

    [JsonProperty("automationId")]
    public Guid? AutomationId { get; set; }

    [JsonProperty("testSetExecutionId")]
    public Guid TestExecutionId { get; set; }

    [JsonProperty("variationId")]
    public string? VariationId { get; set; }
}
