/*
 * Event message for a removed label, carrying the entry Id, the Label text and the ObjectId;
 * unlike the creation event it has no ObjectType.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ObjectLabelDeleted : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string Label { get; set; }

    [JsonProperty]
    public Guid ObjectId { get; set; }
}
