/*
 * Chooses, by report type, the request handler and the list of section builders for that type.
 */
using System.Collections.Generic;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;

namespace UiPath.TestManagementHub.Reporting.Insights
{
    public interface IInsightsRequestHandlerFactory
    {
        IInsightsRequestHandler GetInsightsRequestHandler(InsightsReportType reportType);
        IList<IInsightsReportSectionBuilder> GetInsightsReportSectionBuilders(InsightsReportType reportType);
    }
}
