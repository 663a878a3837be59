/*
 * Event message naming a deleted connector by its Id and Type, each serialized under its property
 * name.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ConnectorDeleted : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string Type { get; set; }
}
