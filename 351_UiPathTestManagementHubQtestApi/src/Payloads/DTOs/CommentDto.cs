using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

public class CommentDto
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("content")] public string Content { get; set; }
}
