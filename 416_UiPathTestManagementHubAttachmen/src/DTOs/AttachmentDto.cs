/*
 * Attachment view returned by IAttachmentService, extending BaseAttachmentDto with owner, size,
 * extension, type, source and creation fields. Two storage fields stay off the JSON.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Attachment.Abstractions.DTOs;

public class AttachmentDto : BaseAttachmentDto
{
    /// <summary>
    /// This Guid Id hides the inherited string Id under the same "id" key; code typed as
    /// BaseAttachmentDto still sees the base string property.
    /// </summary>
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("objectId")]
    public Guid ObjectId { get; set; }

    [JsonProperty("fileSize")]
    public long FileSize { get; set; }

    [JsonProperty("fileExtension")]
    public string FileExtension { get; set; }

    /// <summary>
    /// StringEnumConverter writes ObjectType and Source by enum name rather than number, so
    /// renaming an enum member changes the JSON.
    /// </summary>
    [JsonProperty("objectType")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ObjectType ObjectType { get; set; }

    [JsonProperty("source")]
    [JsonConverter(typeof(StringEnumConverter))]
    public AttachmentSource Source { get; set; }

    [JsonProperty("createdBy")]
    public Guid? CreatedBy { get; set; }

    [JsonProperty("created")]
    public DateTime Created { get; set; }

    /// <summary>
    /// JsonIgnore leaves Location and StorageClientProviderType out of serialized output and input.
    /// </summary>
    [JsonIgnore]
    public string Location { get; set; }

    [JsonIgnore]
    public StorageClientProviderType StorageClientProviderType { get; set; }
}
