namespace UiPath.Platform.Telemetry.Abstractions
{
    public class OperationOptions
    {
        /// <summary>
        /// Nested is the default, so an operation joins the current scope unless New is asked for.
        /// </summary>
        public TelemetryOperationScope TelemetryScope { get; set; } = TelemetryOperationScope.Nested;
        public string OperationName { get; set; }

        /// <summary>
        /// An activity whose operation name names the operation, in place of OperationName.
        /// </summary>
        public System.Diagnostics.Activity OperationActivity { get; set; }
    }
}
