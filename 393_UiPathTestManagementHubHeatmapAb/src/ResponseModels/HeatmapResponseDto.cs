/*
 * Generic JSON envelope around a heatmap payload of type T, which may be null. Source and range
 * type travel here as strings, not enums, alongside the last update time and the period bounds.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;

public class HeatmapResponseDto<T>
{
    [JsonProperty("dataSource")]
    public string DataSource { get; set; } = string.Empty;

    [JsonProperty("payload")]
    public T? Payload { get; set; }

    [JsonProperty("lastUpdated")]
    public DateTime LastUpdated { get; set; }

    [JsonProperty("rangeType")]
    public string RangeType { get; set; } = string.Empty;

    [JsonProperty("startPeriod")]
    public string StartPeriod { get; set; }

    [JsonProperty("endPeriod")]
    public string EndPeriod { get; set; }
}
