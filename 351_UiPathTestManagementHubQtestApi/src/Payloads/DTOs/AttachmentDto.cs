using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// A file attached to an object.
/// </summary>
public class AttachmentDto
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("content_type")] public string ContentType { get; set; }

    [JsonProperty("web_url")] public string WebUrl { get; set; }
}
