/*
 * Builds the "Top errors" report section. It logs start and finish through the base helpers, which
 * tag each line with this builder's name and the request id, and returns a finished task carrying
 * null.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Reporting.Insights.Impl.InsightsReportSectionBuilders
{
    public class TestResultsFailedTestsSummarySectionBuilder : InsightsReportSectionBuilderBase<TestResultsFailedTestsSummarySectionBuilder>
    {
        public TestResultsFailedTestsSummarySectionBuilder(InsightsRequestUtilities<TestResultsFailedTestsSummarySectionBuilder> insightsReportUtilities) : base(insightsReportUtilities) { }

        public override string Title => "Top errors";
        public override string Description => "Identify top errors";
        protected override string SectionBuilderName => nameof(TestResultsFailedTestsSummarySectionBuilder);

        public override Task<InsightsReportSectionDto> BuildSectionAsync(InsightsRequestApiDto request, InsightsRequestContext context)
        {
            // The start and finish entries are written back to back with no work between them.
            InsightsSectionBuilderExecutionStarted(request);
            InsightsSectionBuilderExecutionFinished(request);
            return Task.FromResult<InsightsReportSectionDto>(null);
        }
    }
}
