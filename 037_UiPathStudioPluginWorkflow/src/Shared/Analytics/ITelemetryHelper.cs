using TelemetryClient.Implementations.Configuration.Model;

namespace UiPath.Studio.Plugin.Workflow.Shared.Analytics
{
    /// <summary>
    /// A helper class to fetch configuration for telemetry
    /// </summary>
    public interface ITelemetryHelper
    {
        /// <summary>
        /// Get telemetry configuration
        /// </summary>
        TelemetryConfiguration GetConfiguration(string applicationName);
    }
}
