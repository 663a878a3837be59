/*
 * Extends the telemetry context with a nullable success flag and a type label.
 */
using UiPath.Platform.Telemetry.Abstractions;

namespace UiPath.TestManagementHub.WebApiCommon.Abstractions.Interfaces;

public interface IAppInsightsContext : ITelemetryContext
{
    bool? Success { get; set; }
    string Type { get; set; }
}
