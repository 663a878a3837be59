/*
 * Concrete ITelemetrySettings with defaults: telemetry is enabled, FilteredTypes is empty and
 * adaptive sampling is off. It also has a FileDiagnosticsSettings object that the interface does
 * not expose.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Platform.Telemetry.Abstractions
{
    public class TelemetrySettings : ITelemetrySettings
    {
        public string ApplicationName { get; set; }

        public bool Enabled { get; set; } = true;

        public string FilteredTypes { get; set; } = string.Empty;

        public bool EnableAdaptiveSampling { get; set; }
        /// <summary>
        /// A semicolon-separated list; by default it names four item types.
        /// </summary>
        public string AdaptiveSamplingExcludedTypes { get; set; } = "Trace;Exception;Dependency;Request";

        public int MaxTransmissionSenderCapacity { get; set; } = 50;
        public int MaxTransmissionBufferCapacity { get; set; }  = 26214400;

        /// <summary>
        /// Created eagerly, so a new settings object starts with a non-null
        /// FileDiagnosticsSettings, though both of its strings start null.
        /// </summary>
        public FileDiagnosticsSettings FileDiagnosticsSettings { get; set; } = new FileDiagnosticsSettings();

        public string Key { get; set; }

        /// <summary>
        /// Gets or sets properties that should be appended to all telemetry items
        /// </summary>
        public Dictionary<string, string> StaticProperties { get; set; }
    }
}
