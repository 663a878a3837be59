/*
 * Request body carrying the new file name under the JSON key "newFileName".
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Attachment.Abstractions.DTOs;

public class UpdateAttachmentRequest
{
    [JsonProperty("newFileName")]
    public string NewFileName { get; set; }
}
