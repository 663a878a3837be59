using Newtonsoft.Json;

namespace UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

/// <summary>
/// Body of the webhook's call back to the hub with its key and link for a hub defect.
/// </summary>
public class UpdateDefectRequest
{
    [JsonProperty("correlationId")]
    public Guid CorrelationId { get; set; }

    [JsonProperty("tmDefectId")]
    public Guid TmDefectId { get; set; }

    [JsonProperty("key")]
    public string Key { get; set; }

    [JsonProperty("url")]
    public string Url { get; set; }
}
