using System.Threading.Tasks;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Reporting.Insights
{
    /// <summary>
    /// Produces the report for one insights request; errors thrown here mark the background task
    /// failed.
    /// </summary>
    public interface IInsightsRequestHandler
    {
        Task HandleRequestAsync(InsightsRequestApiDto request, InsightsRequestContext context);
    }

    /// <summary>
    /// The handler registered under its own type, so the factory can ask the container for it.
    /// </summary>
    public interface IInsightsRequestHandler<T> : IInsightsRequestHandler
        where T : class, IInsightsRequestHandler<T>
    {
    }
}
