/*
 * Attachment view for an assertion, returned by IAssertionAttachmentService uploads and paged
 * queries. It adds assertion, size and creation fields to the inherited string Id and FileName.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Attachment.Abstractions.DTOs;

public class AssertionAttachmentDto : BaseAttachmentDto
{
    [JsonProperty("assertionId")]
    public Guid AssertionId { get; set; }
    [JsonProperty("fileSize")]
    public long FileSize { get; set; }

    [JsonProperty("created")]
    public DateTime Created { get; set; }

    [JsonProperty("createdBy")]
    public Guid? CreatedBy { get; set; }
}
