/*
 * Event for a removed attachment, naming its Id and owning object; IsObjectDeleted flags whether
 * the owning object is gone too.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Events;

public class AttachmentDeleted : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid ObjectId { get; set; }

    [JsonProperty]
    public ObjectType ObjectType { get; set; }

    [JsonProperty]
    public bool IsObjectDeleted { get; set; }
}
