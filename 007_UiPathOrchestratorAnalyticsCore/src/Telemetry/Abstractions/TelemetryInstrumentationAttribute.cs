using System;

namespace UiPath.Orchestrator.Telemetry.Abstractions
{
    /// <summary>
    /// Marks a component or one of its methods for the instrumentation interceptor; a method's
    /// attribute overrides the class's.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class TelemetryInstrumentationAttribute : Attribute
    {
        public InstrumentationKinds Kind { get; set; } = InstrumentationKinds.Metrics;
    }
}
