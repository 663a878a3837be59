/*
 * Insights request as the API exposes it: every field of InsightsRequestDto plus its
 * RequestOptions filter.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public class InsightsRequestApiDto : InsightsRequestDto
{
    [JsonProperty]
    public InsightsRequestOptions RequestOptions { get; set; }
}
