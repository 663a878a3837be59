/*
 * Carries a log's updated version, times, result and run number, keyed by test case, execution and
 * variation. It has the same fields as the created event except the external execution ID.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

/// <summary>
/// Represents the event of updating a test case log.
/// </summary>
public class TestCaseLogUpdated : EventBase
{
    [JsonProperty]
    public Guid TestCaseId { get; set; }

    [JsonProperty]
    public Guid TestExecutionId { get; set; }

    [JsonProperty]
    public string TestCaseVersion { get; set; }

    [JsonProperty]
    public string VariationId { get; set; }

    /// <summary>
    /// Nullable, so an update can leave the start or end time empty.
    /// </summary>
    [JsonProperty]
    public DateTime? ExecutionStart { get; set; }

    [JsonProperty]
    public DateTime? ExecutionEnd { get; set; }

    [JsonProperty]
    public Result Result { get; set; }

    /// <summary>
    /// Reads as 0 when the JSON omits it.
    /// </summary>
    [JsonProperty]
    public int RunId { get; set; }
}
