namespace UiPath.Platform.Telemetry.Abstractions
{
    public class OperationOptions
    {
        /// <summary>
        /// Nested is the default, so an operation joins the current scope unless New is asked for.
        /// </summary>
        public TelemetryOperationScope TelemetryScope { get; set; } = TelemetryOperationScope.Nested;
        public string OperationName { get; set; }
    }
}
