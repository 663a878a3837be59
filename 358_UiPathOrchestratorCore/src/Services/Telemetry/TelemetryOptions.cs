using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Core.Services.Telemetry
{
    /// <summary>
    /// How the server instruments itself, read from its settings.
    /// </summary>
    public class TelemetryOptions
    {
        /// <summary>
        /// Whether the components marked for telemetry are wrapped by the instrumentation
        /// interceptor ("Telemetry.Instrumentation.Enabled"; off by default).
        /// </summary>
        public bool InstrumentationEnabled { get; set; }

        public static TelemetryOptions FromConfig(ISettingsProvider settingsProvider) => new TelemetryOptions
        {
            InstrumentationEnabled = settingsProvider.GetBool("Telemetry.Instrumentation.Enabled", false),
        };
    }
}
