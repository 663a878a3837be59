using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

/// <summary>
/// Represents the event of unlinking a test log from a defect.
/// </summary>
public class TestCaseLogFromDefectUnlinked : EventBase
{
    /// <summary>
    /// The log is given by test case, run and variation ids; DefectId is the defect it was unlinked
    /// from.
    /// </summary>
    [JsonProperty]
    public Guid TestCaseId { get; set; }

    [JsonProperty]
    public Guid TestExecutionId { get; set; }

    [JsonProperty]
    public string VariationId { get; set; }

    [JsonProperty]
    public Guid DefectId { get; set; }
}
