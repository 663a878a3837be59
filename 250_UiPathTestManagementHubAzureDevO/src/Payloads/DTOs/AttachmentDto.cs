/*
 * JSON body for attaching a file to a test result; the file content travels base64-encoded under
 * the stream key.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class AttachmentDto
{
    [JsonProperty("stream")]
    public string Base64 { get; set; }
    [JsonProperty("fileName")]
    public string FileName { get; set; }
    [JsonProperty("comment")]
    public string Comment { get; set; }
    [JsonProperty("attachmentType")]
    public string AttachmentType { get; set; }
}
