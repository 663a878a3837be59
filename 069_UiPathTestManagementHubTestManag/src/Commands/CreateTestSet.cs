/*
 * Command creating a test set in a project container, with camelCase JSON names and an optional
 * external test set id.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Represents a command to create a test set.
/// </summary>
public class CreateTestSet : BaseEntityCommand, IProjectAware
{
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("containerId")]
    public Guid ContainerId { get; set; }

    [JsonProperty("sourceDetails")]
    public string SourceDetails { get; set; }

    [JsonProperty("externalTestSetId")]
    public Guid? ExternalTestSetId { get; set; }

    [JsonProperty("enableCoverage")]
    public bool EnableCoverage { get; set; }

    /// <summary>
    /// Populate makes Newtonsoft.Json assign the DefaultValue, TestManager, when the source key is
    /// absent from the payload, matching the initializer.
    /// </summary>
    [JsonProperty("source", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(Source.TestManager)]
    public Source Source { get; set; } = Source.TestManager;
}
