namespace UiPath.Orchestrator.Telemetry.Abstractions
{
    /// <summary>
    /// The orchestrator's telemetry provider: the platform's provider (events, metrics,
    /// operations, exceptions) under the orchestrator's namespace.
    /// </summary>
    public interface ITelemetryProvider : UiPath.Platform.Telemetry.Abstractions.ITelemetryProvider
    {
        /// <summary>
        /// Tracks an operation given with the orchestrator's options, as the platform's operation
        /// of the same name and scope (a standalone operation is a new one).
        /// </summary>
        System.Threading.Tasks.Task TrackOperationAsync(OperationOptions operationOptions, System.Func<System.Threading.Tasks.Task> operation)
            => TrackOperationAsync(new UiPath.Platform.Telemetry.Abstractions.OperationOptions
            {
                OperationName = operationOptions.OperationName,
                TelemetryScope = operationOptions.TelemetryScope == TelemetryOperationScope.StandaloneOperation
                    ? UiPath.Platform.Telemetry.Abstractions.TelemetryOperationScope.New
                    : UiPath.Platform.Telemetry.Abstractions.TelemetryOperationScope.Nested
            }, operation);
    }
}
