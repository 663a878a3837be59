/*
 * Color console listener filtered by the configuration's dependencies trace level.
 */
using UiPath.CommandLine.Core.Trace;

namespace UiPath.CommandLine.Core.TraceListeners;

internal class DependenciesTraceListener(ITraceConfiguration traceConfiguration)
    : ColorConsoleTraceListenerBase(traceConfiguration.DependenciesTraceLevel);
