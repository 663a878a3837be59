using System.Runtime.CompilerServices;

namespace UiPath.Orchestrator.Telemetry.Abstractions.Extensions
{
    public static class TelemetryProviderExtensions
    {
        /// <summary>
        /// Records an event named after the calling member, with no properties or metrics.
        /// </summary>
        public static void TrackEvent(this ITelemetryProvider telemetryProvider, [CallerMemberName] string caller = null)
        {
            telemetryProvider.TrackEvent(caller, null, null);
        }
    }
}
