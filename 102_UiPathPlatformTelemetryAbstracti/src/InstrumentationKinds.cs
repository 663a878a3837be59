/*
 * Bit flags that can be combined with OR; Default is the same value as Metric.
 */
using System;

namespace UiPath.Platform.Telemetry.Abstractions
{
    [Flags]
    public enum InstrumentationKinds
    {
        None = 0,
        Dependency = 1,
        Event = 2,
        Metric = 4,
        Default = Metric
    }
}
