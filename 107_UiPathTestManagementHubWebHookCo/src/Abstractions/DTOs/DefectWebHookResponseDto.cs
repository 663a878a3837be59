using Newtonsoft.Json;

namespace UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

/// <summary>
/// The receiver's answer to defect.create: its own key and link of the defect.
/// </summary>
public class DefectWebHookResponseDto
{
    [JsonProperty("key")]
    public string Key { get; set; }

    [JsonProperty("url")]
    public string Url { get; set; }
}
