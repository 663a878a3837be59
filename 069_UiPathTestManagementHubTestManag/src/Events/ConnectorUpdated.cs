/*
 * Event message carrying a connector's Id, Name, Description and ProjectId; each unnamed
 * JsonProperty keeps the C# property name as the JSON key.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ConnectorUpdated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public string Description { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }
}
