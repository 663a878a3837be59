/*
 * Fills in each web telemetry item before it is sent. It sets the cloud role name from
 * ApplicationName, then copies the configured static properties, then the properties and metrics
 * of the telemetry context stored on the current HttpContext. Items that do not support properties
 * get only the role name, and items that do not support metrics skip the context metrics.
 */
using System.Collections.Generic;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using UiPath.Platform.Telemetry.Abstractions;
using Microsoft.AspNetCore.Http;
using Microsoft.ApplicationInsights.DataContracts;

namespace UiPath.Platform.Telemetry.AppInsights
{
    public sealed class AppinsightsTelemetryInitializer : ITelemetryInitializer
    {
        private readonly TelemetrySettings telemetrySettings;
        private readonly IHttpContextAccessor httpContextAccessor;

        public AppinsightsTelemetryInitializer(TelemetrySettings telemetrySettings, IHttpContextAccessor httpContextAccessor)
        {
            this.telemetrySettings = telemetrySettings;
            this.httpContextAccessor = httpContextAccessor;
        }

        public void Initialize(ITelemetry telemetry)
        {
            telemetry.Context.Cloud.RoleName = telemetrySettings.ApplicationName;

            if (!(telemetry is ISupportProperties telemetryWithProperties))
            {
                return;
            }

            if (telemetrySettings.StaticProperties != null)
            {
                foreach (KeyValuePair<string, string> kvp in telemetrySettings.StaticProperties)
                {
                    // Indexer assignment overwrites. A static property replaces any value with the
                    // same key already on the item, and the context properties copied next replace
                    // static ones.
                    telemetryWithProperties.Properties[kvp.Key] = kvp.Value;
                }
            }

            // Outside a request HttpContext is null, so context is null and only the static
            // properties apply.
            ITelemetryContext context = httpContextAccessor.HttpContext?.GetContext();

            if (context?.Properties != null)
            {
                foreach (KeyValuePair<string, string> kvp in context.Properties)
                {
                    telemetryWithProperties.Properties[kvp.Key] = kvp.Value;
                }
            }

            if (!(telemetry is ISupportMetrics telemetryWithMetrics))
            {
                return;
            }

            if (context?.Metrics != null)
            {
                foreach (KeyValuePair<string, double> kvp in context.Metrics)
                {
                    telemetryWithMetrics.Metrics.Add(kvp.Key, kvp.Value);
                }
            }
        }
    }
}
