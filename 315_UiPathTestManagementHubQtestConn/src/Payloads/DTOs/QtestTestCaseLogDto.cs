/*
 * JSON shape of a test case log entry, matching the properties of the CreateTestCaseLog command.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

public class QtestTestCaseLogDto
{
    [JsonProperty("connectionId")]
    public Guid ConnectionId { get; set; }

    [JsonProperty("tmTestCaseId")]
    public Guid TmTestCaseId { get; set; }

    [JsonProperty("tmTestExecutionId")]
    public Guid TmTestExecutionId { get; set; }

    /// <summary>
    /// This key and QtestTestCaseVersionId are PascalCase while the other keys are camelCase, so
    /// senders must match the case exactly.
    /// </summary>
    [JsonProperty("QtestTestRunId")]
    public int QtestTestRunId { get; set; }

    [JsonProperty("QtestTestCaseVersionId")]
    public int QtestTestCaseVersionId { get; set; }

    [JsonProperty("variationId")]
    public string VariationId { get; set; }
}
