/*
 * Client request to generate an insights report of one type with filter options. By default it
 * replaces an existing report and does not discard requests already in progress.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;

namespace UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;

public class InsightsRequestModel
{
    [JsonProperty]
    public InsightsReportType ReportType { get; set; }

    [JsonProperty]
    public InsightsRequestOptions RequestOptions { get; set; }

    [JsonProperty]
    public bool OverrideExistingReport { get; set; } = true;

    [JsonProperty]
    public bool DiscardInProgressRequests { get; set; } = false;
}
