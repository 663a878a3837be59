namespace UiPath.Orchestrator.Telemetry.Abstractions
{
    public class OperationOptions
    {
        public string OperationName { get; set; }

        public TelemetryOperationScope TelemetryScope { get; set; }
    }
}
