using TelemetryClient.Contracts;
using TelemetryClient.Implementations.Configuration;

namespace UiPath.Studio.Analytics
{
    /// <summary>
    /// The studio's telemetry client, for code that has no provider handed in.
    /// </summary>
    public static class TelemetryProviderClient
    {
        /// <summary>The client built from the default configuration unless the host sets another.</summary>
        public static ITelemetryClient Instance { get; set; } = new TelemetryClientBuilder().Build();
    }
}
