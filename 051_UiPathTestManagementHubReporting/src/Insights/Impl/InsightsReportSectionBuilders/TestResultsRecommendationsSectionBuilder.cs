/*
 * Builds the "Top recommendations" report section. It logs start and finish for the request
 * through the base helpers, then returns a completed task whose result is null.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Reporting.Insights.Impl.InsightsReportSectionBuilders
{
    public class TestResultsRecommendationsSectionBuilder : InsightsReportSectionBuilderBase<TestResultsRecommendationsSectionBuilder>
    {
        public TestResultsRecommendationsSectionBuilder(InsightsRequestUtilities<TestResultsRecommendationsSectionBuilder> insightsReportUtilities) : base(insightsReportUtilities) { }

        public override string Title => "Top recommendations";
        public override string Description => "How errors can be fixed.";
        protected override string SectionBuilderName => nameof(TestResultsRecommendationsSectionBuilder);

        /// <summary>
        /// The request is used only for its Id in the log lines, and context is not read at all.
        /// </summary>
        public override Task<InsightsReportSectionDto> BuildSectionAsync(InsightsRequestApiDto request, InsightsRequestContext context)
        {
            InsightsSectionBuilderExecutionStarted(request);
            InsightsSectionBuilderExecutionFinished(request);
            return Task.FromResult<InsightsReportSectionDto>(null);
        }
    }
}
