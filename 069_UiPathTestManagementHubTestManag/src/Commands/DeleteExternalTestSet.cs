using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
/// <summary>
/// Represents a command for deleting an external test set
/// </summary>
public class DeleteExternalTestSet : CommandBase
{
    /// <summary>
    /// Unique identifier of the test set
    /// </summary>
    [JsonProperty("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Unique identifier of the project
    /// </summary>
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    /// <summary>
    /// Source
    /// </summary>
    [JsonProperty("source")]
    public Source Source { get; set; }

    /// <summary>
    /// Unique identifier of the external test set
    /// </summary>
    [JsonProperty("externalTestSetId")]
    public Guid ExternalTestSetId { get; set; }
}
