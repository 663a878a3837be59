using Newtonsoft.Json;

namespace UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

public class WebHookAttachmentDto
{
    [JsonProperty("fileName")]
    public string FileName { get; set; }

    [JsonProperty("attachmentType")]
    public string AttachmentType { get; set; }

    [JsonProperty("base64")]
    public string Base64 { get; set; }
}
