using System.Threading.Tasks;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Reporting.Insights
{
    /// <summary>
    /// Builds one section of an insights report from the request, sharing the handler's context.
    /// </summary>
    public interface IInsightsReportSectionBuilder
    {
        Task<InsightsReportSectionDto> BuildSectionAsync(InsightsRequestApiDto request, InsightsRequestContext context);
    }

    /// <summary>
    /// The builder registered under its own type, so the factory can ask the container for each one.
    /// </summary>
    public interface IInsightsReportSectionBuilder<T> : IInsightsReportSectionBuilder
        where T : class, IInsightsReportSectionBuilder<T>
    {
    }
}
