/*
 * Defines the five heatmap weights (user, execution, time, object, intensity) once in a base
 * class. The request and response types inherit it unchanged, so both share the same lowercase
 * JSON keys.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;

public class SapHeatmapSettingsBase
{
    [JsonProperty("user")]
    public int User { get; set; }

    [JsonProperty("execution")]
    public int Execution { get; set; }

    [JsonProperty("time")]
    public int Time { get; set; }

    [JsonProperty("object")]
    public int Object { get; set; }

    [JsonProperty("intensity")]
    public int Intensity { get; set; }
}

public class SapHeatmapSettingsRequest : SapHeatmapSettingsBase
{ }

public class SapHeatmapSettingsResponse : SapHeatmapSettingsBase
{ }
