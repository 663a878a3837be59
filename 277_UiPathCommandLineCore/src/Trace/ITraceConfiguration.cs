/*
 * Each Configure method takes a TracingLevel for one area, dependencies, the business trace
 * collector or the business trace, and the matching property exposes a TraceEventType level.
 */
using System.Diagnostics;

namespace UiPath.CommandLine.Core.Trace;

public interface ITraceConfiguration
{
    TraceEventType DependenciesTraceLevel { get; }
    TraceEventType BusinessTraceCollectorLevel { get; }
    TraceEventType BusinessTraceLevel { get; }

    void ConfigureDependenciesTrace(TracingLevel tracingLevel);
    void ConfigureBusinessTraceCollector(TracingLevel tracingLevel);
    void ConfigureBusinessTrace(TracingLevel tracingLevel);
}
