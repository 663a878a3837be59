/*
 * JSON query for the transport details of a project, between DateTime bounds named fromDate and
 * toDate.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.RequestModels;

public class SapTransportDetailsQueryRequestDto
{
    [JsonProperty("projectId")] public Guid ProjectId { get; set; }

    [JsonProperty("fromDate")] public DateTime FromDate { get; set; }

    [JsonProperty("toDate")] public DateTime ToDate { get; set; }



}
