/*
 * Command creating a test execution from imported data, with explicit Id, name, source, status,
 * project, optional test set and timing; each property declared here carries JsonProperty.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestExecutionFromImport : CommandBase, IProjectAware
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public Source Source { get; set; }

    /// <summary>
    /// Starts as Uac when the payload leaves it out, while Source and Status fall back to their
    /// zero enum value.
    /// </summary>
    [JsonProperty]
    public ExecutionType ExecutionType { get; set; } = ExecutionType.Uac;

    [JsonProperty]
    public Guid ProjectId { get; set; }

    [JsonProperty]
    public Guid? TestSetId { get; set; }

    [JsonProperty]
    public DateTime? ExecutionStart { get; set; }

    [JsonProperty]
    public DateTime? ExecutionFinished { get; set; }

    [JsonProperty]
    public TestExecutionStatus Status { get; set; }
}
