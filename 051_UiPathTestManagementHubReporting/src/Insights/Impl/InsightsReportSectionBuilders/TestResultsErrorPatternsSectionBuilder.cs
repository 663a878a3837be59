/*
 * Builds the "Error patterns" section of an insights report. The builder logs the start and the
 * finish for the request, then hands back a completed task whose section is null.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Reporting.Insights.Impl.InsightsReportSectionBuilders
{
    public class TestResultsErrorPatternsSectionBuilder : InsightsReportSectionBuilderBase<TestResultsErrorPatternsSectionBuilder>
    {
        public TestResultsErrorPatternsSectionBuilder(InsightsRequestUtilities<TestResultsErrorPatternsSectionBuilder> insightsReportUtilities) : base(insightsReportUtilities) { }

        public override string Title => "Error patterns";
        public override string Description => "Identify error patterns";
        /// <summary>
        /// nameof turns the class name into a compile-time string, so the log name follows any
        /// rename.
        /// </summary>
        protected override string SectionBuilderName => nameof(TestResultsErrorPatternsSectionBuilder);

        public override Task<InsightsReportSectionDto> BuildSectionAsync(InsightsRequestApiDto request, InsightsRequestContext context)
        {
            InsightsSectionBuilderExecutionStarted(request);
            InsightsSectionBuilderExecutionFinished(request);
            // Task.FromResult returns an already finished task, so the method needs no async
            // keyword.
            return Task.FromResult<InsightsReportSectionDto>(null);
        }
    }
}
