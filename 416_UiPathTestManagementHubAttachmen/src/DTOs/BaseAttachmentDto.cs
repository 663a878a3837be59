/*
 * Shared base holding a string Id and FileName, extended by AttachmentDto and
 * AssertionAttachmentDto.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Attachment.Abstractions.DTOs;

public class BaseAttachmentDto
{
    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("fileName")]
    public string FileName { get; set; }
}
