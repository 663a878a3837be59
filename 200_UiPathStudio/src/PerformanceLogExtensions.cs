/*
 * Ends a performance session. If no duration was set, it adds a closing entry that sets one. It
 * then sends the session to telemetry, either as a whole event or as Duration and Events pairs. It
 * may write the session to the trace log, and finally resets it for reuse.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UiPath.Studio.Analytics.Contracts;
using System.Text;
using UiPath.Studio;

namespace UiPath.Studio
{
    public static class PerformanceLogExtensions
    {
        private static bool EnableOutputToTelemetry = true;

        internal const string STUDIO_ENABLE_PERFORMANCE_LOG = "STUDIO_ENABLE_PERFORMANCE_LOG";
        /// <summary>
        /// Logging is on whenever the variable exists, whatever its value, and the variable is read
        /// once when the class initializes.
        /// </summary>
        internal static readonly bool EnableOutputToLog = Environment.GetEnvironmentVariable(STUDIO_ENABLE_PERFORMANCE_LOG) != null;

        public static void Finish(this IPerformanceLogSession session, ITelemetryProvider telemetryProvider, [CallerMemberName] string name = "")
        {
            if (session == null) return;

            if (!session.Duration.HasValue)
            {
                // The closing entry is named after the member that called Finish, through the
                // CallerMemberName default.
                var entry = session.AddEvent(null, false, name);
                session.UpdateDuration(entry);
            }

            if (EnableOutputToTelemetry && telemetryProvider != null)
            {
                // Providers that accept typed events receive the session itself, whose
                // TelemetryProperty members supply the fields. Other providers receive the same
                // two values as named pairs.
                if (telemetryProvider is ITelemetryProviderExtended telemetryProviderExtended
                    && session is TelemetryClient.Contracts.Model.TelemetryEvent telemetryEvent)
                {
                    telemetryProviderExtended.TrackEvent(telemetryEvent);
                }
                else
                {
                    telemetryProvider.FireEvent(session.Name, ("Duration", session.Duration), ("Events", session.Events));
                }
            }

            if (EnableOutputToLog)
            {
                Trace.TraceWarning(session.GetFormattedLog());
            }

            // Reset comes last because it clears the Duration and Events that the outputs above
            // read.
            session.Reset();
        }

        public static string GetFormattedLog(this IPerformanceLogSession session)
        {
            var builder = new StringBuilder();
            builder.AppendLine();
            builder.AppendLine(session.Name + ": " + session.Duration + " s");
            builder.AppendLine(session.Events);
            return builder.ToString();
        }
    }
}
