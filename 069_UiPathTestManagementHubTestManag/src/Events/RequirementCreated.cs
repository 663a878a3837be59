/*
 * Event message for a new requirement in ProjectId, carrying the ObjKey, Name, TestSearch and
 * ForeignReference strings and a connector requirement id.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class RequirementCreated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }

    [JsonProperty]
    public string TestSearch { get; set; }

    [JsonProperty]
    public string ObjKey { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public string ForeignReference { get; set; }

    /// <summary>
    /// This Guid is not nullable, so a value missing from the JSON leaves Guid.Empty.
    /// </summary>
    [JsonProperty]
    public Guid ConnectorRequirementId { get; set; }
}
