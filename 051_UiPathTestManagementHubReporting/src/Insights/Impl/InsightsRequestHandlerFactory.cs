/*
 * Maps an insights report type to the request handler and the ordered list of section builders
 * that produce that report, resolving each from the dependency injection container on every call.
 * Only TestResultsFailedTestsReport is wired up, so any other value makes both methods throw
 * NotImplementedException. Each concrete class is looked up through a closed generic interface
 * such as IInsightsRequestHandler<TestResultsFailedTestsInsightsRequestHandler>. It must be
 * registered under exactly that interface, or GetRequiredService throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;

using Microsoft.Extensions.DependencyInjection;

using UiPath.TestManagementHub.Reporting.Abstractions.Enums;
using UiPath.TestManagementHub.Reporting.Insights.Impl.InsightsReportSectionBuilders;
using UiPath.TestManagementHub.Reporting.Insights.Impl.InsightsRequestHandlers.TestResults;

namespace UiPath.TestManagementHub.Reporting.Insights.Impl;

public class InsightsRequestHandlerFactory : IInsightsRequestHandlerFactory
{
    private readonly IServiceProvider _serviceProvider;

    public InsightsRequestHandlerFactory(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public IInsightsRequestHandler GetInsightsRequestHandler(InsightsReportType reportType)
    {
        return reportType switch
        {
            InsightsReportType.TestResultsFailedTestsReport => _serviceProvider.GetRequiredService<IInsightsRequestHandler<TestResultsFailedTestsInsightsRequestHandler>>(),
            _ => throw new NotImplementedException(),
        };
    }

    public IList<IInsightsReportSectionBuilder> GetInsightsReportSectionBuilders(InsightsReportType reportType)
    {
        // A new list is built on each call, so a caller that changes the returned list does not
        // affect later callers.
        IList<IInsightsReportSectionBuilder> sectionBuilders = new List<IInsightsReportSectionBuilder>();
        switch (reportType)
        {
            case InsightsReportType.TestResultsFailedTestsReport:
                // Builders are added in the order the report sections should appear: global
                // statistics, failed tests summary, error patterns, then recommendations. Callers
                // receive them in this order, so reordering these lines reorders the sections.
                sectionBuilders.Add(_serviceProvider.GetRequiredService<IInsightsReportSectionBuilder<TestResultsGlobalStatisticsSectionBuilder>>()); 
                sectionBuilders.Add(_serviceProvider.GetRequiredService<IInsightsReportSectionBuilder<TestResultsFailedTestsSummarySectionBuilder>>()); 
                sectionBuilders.Add(_serviceProvider.GetRequiredService<IInsightsReportSectionBuilder<TestResultsErrorPatternsSectionBuilder>>()); 
                sectionBuilders.Add(_serviceProvider.GetRequiredService<IInsightsReportSectionBuilder<TestResultsRecommendationsSectionBuilder>>()); 
                break;
            // Falls through to a throw rather than returning an empty list, so an unsupported
            // report type fails loudly instead of producing a report with no sections.
            default:
                throw new NotImplementedException();
        }
        
        return sectionBuilders;
    }
}
