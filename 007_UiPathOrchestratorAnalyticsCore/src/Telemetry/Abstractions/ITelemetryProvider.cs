namespace UiPath.Orchestrator.Telemetry.Abstractions
{
    /// <summary>
    /// The orchestrator's telemetry provider: the platform's provider (events, metrics,
    /// operations, exceptions) under the orchestrator's namespace.
    /// </summary>
    public interface ITelemetryProvider : UiPath.Platform.Telemetry.Abstractions.ITelemetryProvider
    {
    }
}
