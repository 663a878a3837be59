/*
 * Event for a new test set, with its project, key, name, optional external test set ID, coverage
 * flag and source.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestSetCreated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }

    [JsonProperty]
    public string ObjKey { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public Guid? ExternalTestSetId { get; set; }

    [JsonProperty]
    public bool EnableCoverage { get; set; }

    /// <summary>
    /// Populate sets Source to TestManager when the JSON lacks it, the same value the initializer
    /// gives instances built in code.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(Source.TestManager)]
    public Source Source { get; set; } = Source.TestManager;
}
