/*
 * Event message shaped like RequirementDeleted, with an Id and a nullable ConnectorRequirementId
 * exposed through IConnectorRequirementEvent.
 */
using System;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class RequirementUnlinked : EventBase, IConnectorRequirementEvent
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid? ConnectorRequirementId { get; set; }
}
