using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

/// <summary>
/// A webhook registration: the address called for the listed events.
/// </summary>
public class WebhookDto
{
    [JsonProperty("id")] public int Id { get; set; }

    [JsonProperty("name")] public string Name { get; set; }

    [JsonProperty("url")] public string Url { get; set; }

    [JsonProperty("events")] public List<string> Events { get; set; }

    [JsonProperty("secretKey")] public string SecretKey { get; set; }

    [JsonProperty("responseType")] public string ResponseType { get; set; }
}
