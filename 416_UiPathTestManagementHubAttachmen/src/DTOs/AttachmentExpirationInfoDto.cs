/*
 * Expiration record returned by IAttachmentExpirationInfoService create and list calls.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Attachment.Abstractions.DTOs;

public class AttachmentExpirationInfoDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("attachmentId")]
    public Guid AttachmentId { get; set; }

    /// <summary>
    /// The JSON key is "expiryTimestamp", while the property and AddAttachmentExpirationInfo say
    /// ExpirationTimestamp.
    /// </summary>
    [JsonProperty("expiryTimestamp")]
    public DateTime ExpirationTimestamp { get; set; }

    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("tenantId")]
    public Guid TenantId { get; set; }
}
