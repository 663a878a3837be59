/*
 * Identifies one insights report by its Id and report type, along with a relative URL string.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;

namespace UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;

public class InsightsReportRequestModel
{
    public Guid Id { get; set; }

    public InsightsReportType ReportType { get; set; }

    public string RelativeUrl { get; set; }
}
