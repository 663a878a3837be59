/*
 * Event describing one attachment after it is created or updated, with camel-case JSON keys. It
 * carries the owner, the storage location, the size and the source. It also holds flags for
 * post-upload treatment and for updates, and an optional earlier correlation id.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Attachment.Abstractions.Events;

public class AttachmentCreatedOrUpdated : EventBase
{
    [JsonProperty("id")]
    public Guid Id { get; set; }
    [JsonProperty("objectId")]
    public Guid ObjectId { get; set; }
    [JsonProperty("objectType")]
    public ObjectType ObjectType { get; set; }
    [JsonProperty("createdBy")]
    public Guid? CreatedBy { get; set; }
    [JsonProperty("location")]
    public string Location { get; set; }
    [JsonProperty("fileName")]
    public string FileName { get; set; }
    /// <summary>
    /// Carries no StringEnumConverter, unlike AttachmentDto's Source, so with default settings
    /// Newtonsoft.Json writes the number, for example 100 for TestManagementHub.
    /// </summary>
    [JsonProperty("attachmentSource")]
    public AttachmentSource AttachmentSource { get; set; }
    [JsonProperty("needsPostUploadTreatment")]
    public bool NeedsPostUploadTreatment { get; set; }
    [JsonProperty("fileSize")]
    public long FileSize { get; set; }
    [JsonProperty("oldCorrelationId")]
    public Guid? OldCorrelationId { get; set; }
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }
    /// <summary>
    /// Defaults to false, so only senders that set it mark the event as an update.
    /// </summary>
    [JsonProperty("update")]
    public bool Update { get; set; } = false;
}
