namespace UiPath.Platform.Telemetry.Abstractions
{
    public enum TelemetryOperationScope
    {
        /// <summary>
        /// Nested joins the current operation; New starts a separate one.
        /// </summary>
        Nested,
        New
    }
}
