/*
 * Telemetry options, all settable: an application name, an on/off switch, type filtering, adaptive
 * sampling and its exclusions, sender and buffer capacities, a key, and static properties.
 */
using System.Collections.Generic;

namespace UiPath.Platform.Telemetry.Abstractions
{
    public interface ITelemetrySettings
    {
        string ApplicationName { get; set; }

        bool Enabled { get; set; }

        string FilteredTypes { get; set; }

        bool EnableAdaptiveSampling { get; set; }

        string AdaptiveSamplingExcludedTypes { get; set; }

        int MaxTransmissionSenderCapacity { get; set; }

        int MaxTransmissionBufferCapacity { get; set; } 

        string Key { get; set; }

        Dictionary<string, string> StaticProperties { get; set; }
    }
}
