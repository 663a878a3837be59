/*
 * Contract for recording numeric service metrics and named events, each with an optional telemetry
 * context.
 */
using UiPath.Platform.Telemetry.Abstractions;

namespace UiPath.IdentityServer.Infrastructure.Telemetry;

public interface ITelemetryRecorder
{
    void RecordServiceMetric(string name, double value, ITelemetryContext telemetryCtx = null);
    void RecordEvent(string name, ITelemetryContext telemetryCtx = null); 
}
