/*
 * Marks a class or method for instrumentation; Kind starts as Metric, the same value as
 * InstrumentationKinds.Default.
 */
using System;

namespace UiPath.Platform.Telemetry.Abstractions
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class TelemetryInstrumentationAttribute : Attribute
    {
        public InstrumentationKinds Kind { get; set; } = InstrumentationKinds.Metric;
    }
}
