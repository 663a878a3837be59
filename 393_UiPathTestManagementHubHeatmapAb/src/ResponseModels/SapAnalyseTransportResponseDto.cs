/*
 * JSON form of one transport analysis row: a transport number with a transaction code and its
 * description, matching the three columns of SapAnalyseTransportRfcOutputDirectory.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;

public class SapAnalyseTransportResponseDto
{
    [JsonProperty("transportNumber")]
    public string TransportNumber { get; set; } = string.Empty;

    [JsonProperty("tCode")]
    public string TCode { get; set; } = string.Empty;

    [JsonProperty("tCodeDesc")]
    public string TCodeDesc { get; set; } = string.Empty;

}
