/*
 * Stamps every Application Insights telemetry item that supports properties with the installation
 * id from configuration.
 */
using System;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Configuration;

namespace UiPath.WebhookService.Telemetry
{
    public sealed class WebhookServiceTelemetryInitializer : ITelemetryInitializer
    {
        public const string InstallationIdKey = "InstallationId";
        private readonly string _installationId;

        public WebhookServiceTelemetryInitializer(IConfiguration config)
        {
            // Without an InstallationId setting, the text of Guid.Empty is used.
            var id = config[InstallationIdKey] ?? Guid.Empty.ToString();
            _installationId = id;
        }
        
        public void Initialize(ITelemetry telemetry)
        {
            var ds = telemetry as ISupportProperties;
            // Items without a property bag are left unchanged; otherwise any existing
            // InstallationId value is overwritten.
            if (ds == null) return;
            ds.Properties[InstallationIdKey] = _installationId;
        }
    }
}
