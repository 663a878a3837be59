/*
 * Sends business events to Application Insights through a private TelemetryClient that is separate
 * from the technical telemetry. The constructor builds its own TelemetryConfiguration and
 * registers the instance as a telemetry initializer of that configuration. Each item the client
 * sends therefore passes through Initialize, which stamps the role name and the shared global
 * properties. Failures while tracking are logged rather than thrown.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Diagnostics;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.WebAPI.Telemetry;

public class TmhBusinessTelemetry : ITmhBusinessTelemetry, ITelemetryInitializer
{
    private readonly TmhTelemetryConfiguration _tmhConfig;
    private readonly TelemetryClient _telemetryClient;
    private readonly ILogger<TmhBusinessTelemetry> _logger;
    private readonly Guid _installationId;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly PlatformConfiguration _platformConfiguration;

    public TmhBusinessTelemetry(
        IInstallationDataSettingsProvider installationDataSettingsProvider,
        ILogger<TmhBusinessTelemetry> logger,
        IOptions<TmhTelemetryConfiguration> configOptions,
        IOptions<PlatformConfiguration> platformConfiguration,
        IOperationContextAccessor operationContextAccessor)
    {
        _logger = logger;
        _tmhConfig = configOptions.Value ?? throw new ArgumentNullException(nameof(configOptions));

        var config = TelemetryConfiguration.CreateDefault();
        // A dedicated business key is used when one is set; otherwise the general telemetry key is
        // shared.
        config.InstrumentationKey = _tmhConfig.BusinessTelemetryKey ?? _tmhConfig.Key;
        // Developer mode is on only while a debugger is attached.
        config.TelemetryChannel.DeveloperMode = Debugger.IsAttached;
        // Adding this instance before the client is created means Initialize runs for every item
        // this client sends.
        config.TelemetryInitializers.Add(this);
        _telemetryClient = new TelemetryClient(config);
        // The installation id is read once here and reused for every event.
        _installationId = installationDataSettingsProvider.Get().Id;
        _operationContextAccessor = operationContextAccessor;
        _platformConfiguration = platformConfiguration.Value;
    }

    public void Initialize(ITelemetry telemetry)
    {
        var context = telemetry?.Context;
        if (context is not null)
        {
            // A role name that is already set is kept; only a null, empty or whitespace name gets
            // the configured application name.
            if (string.IsNullOrWhiteSpace(context?.Cloud?.RoleName))
            {
                context.Cloud.RoleName = _tmhConfig.ApplicationName;
            }

            // The operation context is read when each item is sent, so its properties reflect the
            // operation current at that moment rather than the one at construction.
            TelemetryHelper.PopulateTelemetryProerties(context.GlobalProperties, _tmhConfig, _platformConfiguration, _operationContextAccessor.OperationContext, _installationId);
        }
    }

    public void TrackBusinessEvent(BusinessEvent businessEvent)
    {
        try
        {
            _telemetryClient.TrackEvent(businessEvent.EventName, businessEvent.Properties, businessEvent.Metrics);
        }
        catch(Exception ex)
        {
            // Errors are logged and swallowed, so a telemetry failure does not propagate to the
            // code that raised the business event.
            _logger.LogError(ex, "TrackBusinessEvent failed.");
        }
    }
}
