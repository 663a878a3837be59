/*
 * Event message recording a Label string attached to an object, which is identified by ObjectId
 * and its ObjectType enum, plus the label entry's own Id.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ObjectLabelCreated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid ObjectId { get; set; }

    [JsonProperty]
    public ObjectType ObjectType { get; set; }

    [JsonProperty]
    public string Label { get; set; }
}
