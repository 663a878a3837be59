using System;

namespace UiPath.Orchestrator.Telemetry.Abstractions
{
    /// <summary>
    /// What the instrumentation interceptor records for a call; flags, so kinds combine.
    /// </summary>
    [Flags]
    public enum InstrumentationKinds
    {
        None = 0,
        /// <summary>A dependency operation around the call.</summary>
        Telemetry = 1,
        /// <summary>An event named after the call.</summary>
        Event = 2,
        /// <summary>The call's duration as a metric.</summary>
        Metrics = 4,
    }
}
