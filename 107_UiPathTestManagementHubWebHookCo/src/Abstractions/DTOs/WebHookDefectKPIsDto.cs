using Newtonsoft.Json;

namespace UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;

/// <summary>
/// Sent with type defect.kpi; the receiver answers with the same shape, counts filled in.
/// </summary>
public class WebHookDefectKPIsDto : EventDto
{
    [JsonProperty("totalDefects")]
    public int TotalDefects { get; set; }

    [JsonProperty("criticalDefects")]
    public int CriticalDefects { get; set; }

    [JsonProperty("openDefects")]
    public int OpenDefects { get; set; }

    [JsonProperty("criticalDefectsLink")]
    public string CriticalDefectsLink { get; set; }
}
