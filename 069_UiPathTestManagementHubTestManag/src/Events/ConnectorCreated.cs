/*
 * Event message for a created connector, carrying its Id, a Type string, the owning ProjectId and
 * the Capabilities object from the connector contract, all marked for JSON.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ConnectorCreated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string Type { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }

    [JsonProperty]
    public Capabilities Capabilities { get; set; }
}
