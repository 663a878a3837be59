namespace UiPath.Orchestrator.Telemetry.Abstractions
{
    public enum TelemetryOperationScope
    {
        /// <summary>Timed inside the current operation, or a new one when none is open.</summary>
        Nested = 0,

        /// <summary>Always an operation of its own.</summary>
        StandaloneOperation = 1,
    }
}
