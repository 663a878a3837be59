/*
 * A titled group of insights in a report. Insights has no initializer, so it stays null until set.
 */
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public class InsightsReportSectionDto : BaseDto
{
    public string Title { get; set; }
    public string Description { get; set; }
    public IList<InsightDto> Insights { get; set; }
}
