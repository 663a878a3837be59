namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Telemetry operations.
    /// </summary>
    public partial interface ITelemetry
    {
    }
}
