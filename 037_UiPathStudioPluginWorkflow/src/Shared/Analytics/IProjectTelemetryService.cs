using TelemetryClient.Implementations.Configuration.Model;
using UiPath.Activities.Contracts.Telemetry;
using UiPath.Studio.Analytics.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Analytics
{
    /// <summary>
    /// Adds a way to create telemetry proxies to the analytics context provider.
    /// </summary>
    public interface IProjectTelemetryService : IAnalyticsContextProvider
    {
        /// <summary>
        /// Creates a proxy to log to the telemetry.
        /// </summary>
        ITelemetryProxy CreateProxy();
    }
}
