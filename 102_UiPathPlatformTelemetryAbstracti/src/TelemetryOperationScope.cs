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
        /// The name the hub's telemetry reads for Nested: the operation inherits the current scope.
        /// </summary>
        Inherit = Nested,

        /// <summary>
        /// The operation asks for no scope of its own: the provider tracks it as it sees fit.
        /// </summary>
        None
    }
}
