/*
 * JSON request naming the transports to analyse, tagged with a correlation id; Transports starts
 * as an empty list.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;

public class SapAnalyseTransportRequestDto
{
    [JsonProperty("correlationId")]
    public Guid CorrelationId { get; set; }

    [JsonProperty("transports")]
    public IList<string> Transports { get; set; } = new List<string>();
}
