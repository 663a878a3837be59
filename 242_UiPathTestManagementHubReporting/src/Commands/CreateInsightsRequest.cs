/*
 * Command to start an insights report of one type, filtered by RequestOptions. Its flags choose
 * whether an existing report is replaced and whether requests still in progress are discarded.
 */
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;
using UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.Reporting.Abstractions.Commands;

public class CreateInsightsRequest : CommandBase
{
    public InsightsReportType ReportType { get; set; }

    public InsightsRequestOptions RequestOptions { get; set; }

    public string RelativeUrl { get; set; }

    public bool OverrideExistingReport { get; set; }

    public bool DiscardInProgressRequests { get; set; }
}
