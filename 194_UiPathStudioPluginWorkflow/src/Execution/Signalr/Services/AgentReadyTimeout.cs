using System;
using System.Diagnostics;
using System.Globalization;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services
{
    /// <summary>
    /// Resolves how long the Studio extension waits for the debugger client to ack a stop and
    /// report "ready to debug".
    /// </summary>
    internal static class AgentReadyTimeout
    {
        public const string EnvironmentVariableName = "UIPATH_STUDIO_AGENT_READY_TIMEOUT_SECONDS";

        /// <summary>
        /// 40 seconds, used when the variable is unset or invalid.
        /// </summary>
        public const int DefaultMilliseconds = 40_000;

        public const int MinimumSeconds = 10;

        public const int MaximumSeconds = 1800;

        /// <summary>
        /// Read once; set before Studio starts to override.
        /// </summary>
        public static int Milliseconds => LazyMilliseconds.Value;

        /// <summary>
        /// Maps an environment-variable value to a wait timeout in milliseconds: unset or
        /// empty/whitespace -> default; unparseable or non-positive -> default with a warning;
        /// out-of-range -> clamped to MinimumSeconds..MaximumSeconds with a warning.
        /// </summary>
        internal static int Resolve(string rawSeconds)
        {
            var trimmed = rawSeconds?.Trim();
            if (string.IsNullOrEmpty(trimmed))
            {
                return DefaultMilliseconds;
            }

            // Zero and negative values count as invalid and fall back to the default, not to the
            // minimum.
            if (!int.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out var seconds) || seconds <= 0)
            {
                Trace.TraceWarning($"Ignoring invalid {EnvironmentVariableName} '{rawSeconds}'; expected a whole number of seconds.");
                return DefaultMilliseconds;
            }

            // Example: "5" clamps to 10, giving 10000 ms; "3600" clamps to 1800, giving 1800000
            // ms; at most 1800000 fits easily in an int.
            var clamped = Math.Min(Math.Max(seconds, MinimumSeconds), MaximumSeconds);
            if (clamped != seconds)
            {
                Trace.TraceWarning($"Clamping {EnvironmentVariableName} from {seconds}s to {clamped}s.");
            }

            return clamped * 1000;
        }

        /// <summary>
        /// Evaluated on first access only; changing the variable afterwards has no effect in this
        /// process.
        /// </summary>
        private static readonly Lazy<int> LazyMilliseconds =
            new Lazy<int>(() => Resolve(Environment.GetEnvironmentVariable(EnvironmentVariableName)));
    }
}
