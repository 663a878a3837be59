/*
 * Serves as the shared base for insights report section builders. Each derived builder supplies a
 * title, a description and a name for its log lines, and implements BuildSectionAsync. The logger
 * comes from the InsightsRequestUtilities<T> given to the constructor. The constraint on T makes
 * it the derived type, so log entries are categorised under the concrete builder. Derived builders
 * call the started and finished helpers around their work.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Reporting.Insights.Impl.InsightsReportSectionBuilders
{
    public abstract class InsightsReportSectionBuilderBase<T> : IInsightsReportSectionBuilder<T>
        where T : class, IInsightsReportSectionBuilder<T>
    {
        private readonly InsightsRequestUtilities<T> _insightsReportUtilities;

        public abstract string Title { get; }
        public abstract string Description { get; }
        protected abstract string SectionBuilderName { get; }

        public abstract Task<InsightsReportSectionDto> BuildSectionAsync(InsightsRequestApiDto request, InsightsRequestContext context);

        protected InsightsReportSectionBuilderBase(InsightsRequestUtilities<T> insightsReportUtilities)
        {
            _insightsReportUtilities = insightsReportUtilities;
        }

        /// <summary>
        /// Read from the utilities on every access rather than cached here.
        /// </summary>
        protected ILogger<T> Logger => _insightsReportUtilities.Logger;
        protected void InsightsSectionBuilderExecutionStarted(InsightsRequestApiDto request)
        {
            Logger.LogInformation("{SectionBuilder} started execution. Insights Request Id: {Id}.", SectionBuilderName, request.Id);
        }

        protected void InsightsSectionBuilderExecutionFinished(InsightsRequestApiDto request)
        {
            Logger.LogInformation("{SectionBuilder} finished execution. Insights Request Id: {Id}.", SectionBuilderName, request.Id);
        }
    }
}
