/*
 * Enriches each outgoing Application Insights item with shared properties built from the telemetry
 * configuration and the installation id. For the dependency item that represents the current
 * Activity itself, it also copies the outcome stored on that Activity in an IAppInsightsContext:
 * type, success flag, properties and metrics.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.Interfaces;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.WebAPI.Telemetry.AppInsights.Initializers;

public class BackgroundTelemetryInitializer : ITelemetryInitializer
{
    private readonly IInstallationDataSettingsProvider _installationDataSettingsProvider;
    private readonly TmhTelemetryConfiguration _tmhConfig;

    public BackgroundTelemetryInitializer(IInstallationDataSettingsProvider installationDataSettingsProvider, IOptions<TmhTelemetryConfiguration> configOptions)
    {
        _installationDataSettingsProvider = installationDataSettingsProvider ?? throw new ArgumentNullException(nameof(installationDataSettingsProvider));
        _tmhConfig = configOptions.Value ?? throw new ArgumentNullException(nameof(configOptions));
    }

    public void Initialize(ITelemetry telemetry)
    {
        if (telemetry is ISupportProperties supportProperties)
        {
            // Runs for every item that supports properties, not just dependencies. The
            // installation settings are read on each call.
            TelemetryHelper.PopulateTelemetryProerties(
                supportProperties.Properties,
                _tmhConfig,
                null,
                null,
                _installationDataSettingsProvider.Get().Id);
        }

        if (telemetry is DependencyTelemetry dependency && Activity.Current is { } activity)
        {
            // Matching the span id to the dependency id limits the copy to the item emitted for
            // this Activity, so dependencies from nested calls keep their own values.
            if (activity.SpanId.ToString() != dependency.Id)
                return;

            // The context is found among the Activity's tag objects under the key
            // "IAppInsightsContext". If it is absent or of another type, the dependency is left as
            // it was.
            var appInsightsContext = activity.TagObjects
                .FirstOrDefault(kv => kv.Key == nameof(IAppInsightsContext))
                .Value as IAppInsightsContext;

            if (appInsightsContext is not null)
            {
                dependency.Type = appInsightsContext.Type;
                dependency.Success = appInsightsContext.Success;

                if (appInsightsContext.Properties is not null)
                {
                    // Context values overwrite properties with the same key set earlier, including
                    // the common ones populated above.
                    foreach (var (key, value) in appInsightsContext.Properties)
                    {
                        dependency.Properties[key] = value;
                    }
                }

                if (appInsightsContext.Metrics is not null)
                {
                    foreach (var (key, value) in appInsightsContext.Metrics)
                    {
                        dependency.Metrics[key] = value;
                    }
                }
            }
        }
    }
}
