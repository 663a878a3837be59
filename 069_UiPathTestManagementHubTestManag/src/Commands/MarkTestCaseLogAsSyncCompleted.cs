using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Command for finalizing a test case log and update the result state
/// </summary>
public class MarkTestCaseLogAsSyncCompleted : CommandBase
{
    /// <summary>
    /// Unique identifier of the test case entity.
    /// </summary>
    [JsonProperty]
    public Guid TestCaseId { get; set; }

    /// <summary>
    /// Unique identifier of the test execution entity.
    /// </summary>
    [JsonProperty]
    public Guid TestExecutionId { get; set; }

    /// <summary>
    /// Unique identifier of the version
    /// </summary>
    [JsonProperty]
    public string VariationId { get; set; }
}
