namespace UiPath.Platform.Telemetry.Abstractions
{
    public enum TelemetryOperationScope
    {
        /// <summary>
        /// Nested joins the current operation; New starts a separate one.
        /// </summary>
        Nested,
        New,

        /// <summary>
        /// The name the New Relic provider reads for New.
        /// </summary>
        NewOperation = New,

        /// <summary>
        /// The operation asks for no scope of its own: the provider tracks it as it sees fit.
        /// </summary>
        None
    }
}
