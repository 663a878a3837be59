/*
 * Test run body sent to CreateTestRunAsync and UpdateTestRunAsync, plus the two string-converted
 * enums that runs and results share. StringEnumConverter writes member names, so
 * TestRunState.Completed goes out as "Completed".
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class TestRunDto
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("comment")]
    public string Comment { get; set; }

    [JsonProperty("iteration")]
    public string Iteration { get; set; }

    [JsonProperty("startedDate")]
    public DateTime? StartedDate { get; set; }

    [JsonProperty("completedDate")]
    public DateTime? CompletedDate { get; set; }

    /// <summary>
    /// Nullable, so a run built without a state keeps State null rather than Unspecified.
    /// </summary>
    [JsonProperty("state")]
    public TestRunState? State { get; set; }

    [JsonProperty("plan")]
    public ShallowReferenceDto Plan { get; set; }

    [JsonProperty("postProcessState")]
    public string PostProcessState { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }
}

[JsonConverter(typeof(StringEnumConverter))]
public enum TestResultOutcome
{
    /// <summary>
    /// Member order sets the underlying numbers, so Unspecified is 0 and is the default of a
    /// non-nullable field.
    /// </summary>
    Unspecified,
    None,
    Passed,
    Failed,
    Inconclusive,
    Timeout,
    Aborted,
    Blocked,
    NotExecuted,
    Warning,
    Error,
    NotApplicable,
    Paused,
    InProgress,
    NotImpacted
}

[JsonConverter(typeof(StringEnumConverter))]
public enum TestRunState
{
    Unspecified,
    NotStarted,
    InProgress,
    Completed,
    Waiting,
    Aborted,
    NeedsInvestigation
}
