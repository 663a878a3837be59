/*
 * Workflow-side analytics context provider. Connect stores a proxy back to the shell side, and
 * context calls are forwarded to it; before Connect they return null or do nothing. CreateProxy
 * builds a telemetry proxy that is enabled only when both the telemetry configuration and the
 * telemetry service allow it.
 */
using UiPath.Activities.Contracts.Telemetry;
using UiPath.Service.Api;
using UiPath.Studio.Analytics;
using UiPath.Studio.Api.Telemetry;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Analytics
{
    public class WorkflowDomainContextProvider : MarshalByRefServiceBase, IInterDomainContextProvider, IProjectTelemetryService, IDuplexService<IInterDomainContextProvider>
    {
        private readonly ITelemetryService _telemetryService;
        private readonly ITelemetryHelper _telemetryHelper;
        /// <summary>
        /// Null until Connect runs; both forwarding methods check it with `?.`.
        /// </summary>
        private IInterDomainContextProvider _proxy;

        public WorkflowDomainContextProvider(ITelemetryService telemetryService, ITelemetryHelper telemetryHelper)
        {
            _telemetryService = telemetryService;
            _telemetryHelper = telemetryHelper;
        }

        public void Connect(IInterDomainContextProvider proxy)
        {
            _proxy = proxy;
        }

        public ITelemetryProxy CreateProxy()
        {
            var configuration = _telemetryHelper.GetConfiguration(TelemetryHelpers.StudioApplicationName);

            // A configured value survives only while the service is enabled, and a disabled
            // service forces false. Examples: true with the service enabled stays true, configured
            // false stays false, and an unset value with the service enabled becomes true.
            if (configuration.IsEnabled.HasValue)
            {
                configuration.IsEnabled = _telemetryService.IsEnabled
                    ? configuration.IsEnabled
                    : false;
            }
            else
            {
                configuration.IsEnabled = _telemetryService.IsEnabled;
            }

            // The analytics context is fetched only when telemetry ends up enabled; otherwise the
            // proxy gets null.
            return new TelemetryProxy(configuration,
                configuration.IsEnabled == true
                ? GetAnalyticsContext()
                : null);
        }

        public AnalyticsContext GetAnalyticsContext()
        {
            return _proxy?.GetAnalyticsContext();
        }

        public void SetCurrentProjectName(string projectName)
        {
            _proxy?.SetCurrentProjectName(projectName);
        }
    }
}
