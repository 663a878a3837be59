/*
 * Event message for a deleted requirement that implements IConnectorRequirementEvent. Its
 * ConnectorRequirementId is nullable and stays null when the JSON does not supply it.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Plugin;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class RequirementDeleted : EventBase, IConnectorRequirementEvent
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid? ConnectorRequirementId { get; set; }
}
