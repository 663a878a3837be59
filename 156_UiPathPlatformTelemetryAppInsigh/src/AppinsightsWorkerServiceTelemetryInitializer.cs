/*
 * Telemetry initializer for worker services, where there is no HTTP request. It copies the
 * configured static properties onto every telemetry item that supports properties and leaves other
 * items unchanged. Unlike the web initializer, it sets no role name and reads no per-request
 * context.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using UiPath.Platform.Telemetry.Abstractions;
using System.Collections.Generic;
using Microsoft.ApplicationInsights.DataContracts;

namespace UiPath.Platform.Telemetry.AppInsights
{
    public sealed class AppinsightsWorkerServiceTelemetryInitializer : ITelemetryInitializer
    {
        private readonly TelemetrySettings telemetrySettings;

        public AppinsightsWorkerServiceTelemetryInitializer(TelemetrySettings telemetrySettings)
        {
            this.telemetrySettings = telemetrySettings;
        }

        public void Initialize(ITelemetry telemetry)
        {
            if (!(telemetry is ISupportProperties telemetryWithProperties))
            {
                return;
            }

            if (telemetrySettings.StaticProperties != null)
            {
                foreach (KeyValuePair<string, string> kvp in telemetrySettings.StaticProperties)
                {
                    // A key already on the item is overwritten with the configured value.
                    telemetryWithProperties.Properties[kvp.Key] = kvp.Value;
                }
            }
        }
    }
}
