/*
 * Stamps every Application Insights telemetry item with the configured application name as its
 * cloud role name, then copies the configured static properties and the current request's
 * telemetry-context properties and metrics onto it. Request properties are written after static
 * ones, so a key present in both ends up with the request's value. Items that cannot carry
 * properties get only the role name, and items with properties but no metrics skip the metric
 * copy.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace UiPath.Platform.Telemetry.AspNetCore;

/// <summary>
/// Sets telemetry context info coming from the telemetry settings (role name, static properties) and from the current request's telemetry context.
/// </summary>
public sealed class AppInsightsTelemetryInitializer : ITelemetryInitializer
{
    private readonly TelemetrySettings telemetrySettings;
    private readonly IHttpContextAccessor httpContextAccessor;

    public AppInsightsTelemetryInitializer(IOptions<TelemetrySettings> telemetrySettings, IHttpContextAccessor httpContextAccessor)
    {
        this.telemetrySettings = telemetrySettings.Value;
        this.httpContextAccessor = httpContextAccessor;
    }

    public void Initialize(ITelemetry telemetry)
    {
        // A null or empty name leaves whatever role name the item already had.
        if (!string.IsNullOrEmpty(telemetrySettings.ApplicationName))
        {
            telemetry.Context.Cloud.RoleName = telemetrySettings.ApplicationName;
        }

        if (telemetry is not ISupportProperties supportProperties)
        {
            return;
        }

        if (telemetrySettings.StaticProperties is not null)
        {
            foreach (var property in telemetrySettings.StaticProperties)
            {
                // The indexer overwrites an existing key instead of throwing, so duplicates simply
                // take the later value.
                supportProperties.Properties[property.Key] = property.Value;
            }
        }

        // Outside a request, such as in background work, HttpContext is null, so only the static
        // properties are applied.
        var requestContext = httpContextAccessor.HttpContext?.GetContext();

        if (requestContext?.Properties is not null)
        {
            foreach (var property in requestContext.Properties)
            {
                supportProperties.Properties[property.Key] = property.Value;
            }
        }

        if (telemetry is not ISupportMetrics supportMetrics)
        {
            return;
        }

        if (requestContext?.Metrics is not null)
        {
            foreach (var metric in requestContext.Metrics)
            {
                supportMetrics.Metrics[metric.Key] = metric.Value;
            }
        }
    }
}
