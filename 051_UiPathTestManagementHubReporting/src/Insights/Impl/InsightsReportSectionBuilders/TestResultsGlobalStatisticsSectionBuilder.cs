/*
 * Builds the "Global statistics" report section. It follows the same pattern as the other section
 * builders: it logs start and finish for the request id and returns a finished task with a null
 * section.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Reporting.Insights.Impl.InsightsReportSectionBuilders
{
    public class TestResultsGlobalStatisticsSectionBuilder : InsightsReportSectionBuilderBase<TestResultsGlobalStatisticsSectionBuilder>
    {
        public TestResultsGlobalStatisticsSectionBuilder(InsightsRequestUtilities<TestResultsGlobalStatisticsSectionBuilder> insightsReportUtilities) : base(insightsReportUtilities) { }

        public override string Title => "Global statistics";
        public override string Description => "Overall summary of test case executions";
        /// <summary>
        /// Appears as the {SectionBuilder} value in both log lines written by the base class.
        /// </summary>
        protected override string SectionBuilderName => nameof(TestResultsGlobalStatisticsSectionBuilder);

        public override Task<InsightsReportSectionDto> BuildSectionAsync(InsightsRequestApiDto request, InsightsRequestContext context)
        {
            InsightsSectionBuilderExecutionStarted(request);
            InsightsSectionBuilderExecutionFinished(request);
            return Task.FromResult<InsightsReportSectionDto>(null);
        }
    }
}
