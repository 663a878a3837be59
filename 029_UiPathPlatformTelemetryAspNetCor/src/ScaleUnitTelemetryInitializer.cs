/*
 * Adds deployment-level configuration values (scale unit index, region, scale unit id, deployment
 * type and canary) as custom properties on trace, exception, request and dependency telemetry,
 * leaving every other telemetry type untouched. Values are read from configuration on every call,
 * so a reloadable configuration source affects later items. A missing or empty value is skipped
 * instead of being written blank, and a present value overwrites any property of the same name.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.Configuration;

namespace UiPath.Platform.Telemetry.AspNetCore;

/// <summary>
/// Sets the scale unit telemetry context info coming from configuration such as ScaleUnitId (set as customDimensions).
/// </summary>
public sealed class ScaleUnitTelemetryInitializer : ITelemetryInitializer
{
    private IConfiguration _configuration { get; }

    public ScaleUnitTelemetryInitializer(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public void Initialize(ITelemetry telemetry)
    {
        // Only these four types are enriched; other types that support properties, such as events,
        // fall through to default unchanged.
        switch (telemetry)
        {
            case TraceTelemetry supportProperties:
                AddCustomDimensions(supportProperties);
                return;
            case ExceptionTelemetry supportProperties:
                AddCustomDimensions(supportProperties);
                return;
            case RequestTelemetry supportProperties:
                AddCustomDimensions(supportProperties);
                return;
            case DependencyTelemetry supportProperties:
                AddCustomDimensions(supportProperties);
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Each of the five keys is read from the configuration root and handled independently, so one
    /// missing value does not stop the others.
    /// </summary>
    private void AddCustomDimensions(ISupportProperties telemetry)
    {
        var scaleUnitIndex = _configuration["ScaleUnitIndex"];
        if (!string.IsNullOrEmpty(scaleUnitIndex))
        {
            telemetry.Properties["ScaleUnitIndex"] = scaleUnitIndex;
        }

        var region = _configuration["Region"];
        if (!string.IsNullOrEmpty(region))
        {
            telemetry.Properties["Region"] = region;
        }

        var scaleUnitId = _configuration["ScaleUnitId"];
        if (!string.IsNullOrEmpty(scaleUnitId))
        {
            telemetry.Properties["ScaleUnitId"] = scaleUnitId;
        }

        var deploymentType = _configuration["DeploymentType"];
        if (!string.IsNullOrEmpty(deploymentType))
        {
            telemetry.Properties["DeploymentType"] = deploymentType;
        }

        var canary = _configuration["Canary"];
        if (!string.IsNullOrEmpty(canary))
        {
            telemetry.Properties["Canary"] = canary;
        }
    }
}
