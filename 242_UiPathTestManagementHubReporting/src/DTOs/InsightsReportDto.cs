/*
 * Report returned by GetInsightsReportAsync: a title, description and type over an ordered list of
 * sections. Sections is get-only and starts empty, so callers add to it rather than replace it.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public class InsightsReportDto : BaseDto
{
    public string Title { get; set; }
    public string Description { get; set; }
    public InsightsReportType ReportType { get; set; }
    public IList<InsightsReportSectionDto> Sections { get; } = new List<InsightsReportSectionDto>();
}
