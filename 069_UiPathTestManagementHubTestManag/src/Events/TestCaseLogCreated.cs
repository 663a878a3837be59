/*
 * Carries the new log's test case, execution, variation, start and end times, result, test case
 * version, external execution ID and run number.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

/// <summary>
/// Represents the event of creating a new test case log.
/// </summary>
public class TestCaseLogCreated : EventBase
{
    [JsonProperty]
    public Guid TestCaseId { get; set; }

    [JsonProperty]
    public Guid TestExecutionId { get; set; }

    /// <summary>
    /// A string, unlike the Guid identifiers beside it, so the variation key is free-form text.
    /// </summary>
    [JsonProperty]
    public string VariationId { get; set; }

    /// <summary>
    /// Both times are nullable, so a log can be created before its execution has a start or end
    /// time.
    /// </summary>
    [JsonProperty]
    public DateTime? ExecutionStart { get; set; }

    [JsonProperty]
    public DateTime? ExecutionEnd { get; set; }

    [JsonProperty]
    public Result Result { get; set; }

    [JsonProperty]
    public string TestCaseVersion { get; set; }

    [JsonProperty]
    public string ExternalTestExecutionId { get; set; }

    /// <summary>
    /// Non-nullable int, so it reads as 0 when the JSON omits it.
    /// </summary>
    [JsonProperty]
    public int RunId { get; set; }
}
