/*
 * Event describing a newly created test execution: its project, optional test set, name,
 * description, status, source with details, start and finish times and execution type.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestExecutionCreated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }

    /// <summary>
    /// Nullable, so an execution can be created without a test set.
    /// </summary>
    [JsonProperty]
    public Guid? TestSetId { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public string Description { get; set; }

    [JsonProperty]
    public TestExecutionStatus Status { get; set; }

    [JsonProperty]
    public Source Source { get; set; }

    [JsonProperty]
    public string SourceDetails { get; set; }

    /// <summary>
    /// Start and finish are nullable, so the event can be sent before the execution has either
    /// time.
    /// </summary>
    [JsonProperty]
    public DateTime? ExecutionStart { get; set; }

    [JsonProperty]
    public DateTime? ExecutionFinished { get; set; }

    [JsonProperty]
    public ExecutionType ExecutionType { get; set; }
}
