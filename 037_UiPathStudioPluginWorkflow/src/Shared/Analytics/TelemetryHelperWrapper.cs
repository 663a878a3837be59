using System.Diagnostics.CodeAnalysis;
using TelemetryClient.Implementations.Configuration.Model;
using UiPath.Service.Api;

namespace UiPath.Studio.Plugin.Workflow.Shared.Analytics
{
    /// <summary>
    /// Wrapper over TelemetryHelpers since it has internal access modifier
    /// and not possible to mock it for unit tests in WorkflowDomainContextProvider
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class TelemetryHelperWrapper : ITelemetryHelper
    {
        /// <summary>
        /// Passes the call straight through, so tests can replace the configuration source through
        /// ITelemetryHelper.
        /// </summary>
        public TelemetryConfiguration GetConfiguration(string applicationName)
        {
            return TelemetryHelpers.GetConfiguration(applicationName);
        }
    }
}
