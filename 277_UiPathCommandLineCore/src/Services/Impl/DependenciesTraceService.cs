using System.Diagnostics;
using UiPath.CommandLine.Core.TraceListeners;

namespace UiPath.CommandLine.Core.Services.Impl;

internal sealed class DependenciesTraceService : IDependenciesTraceService
{
    private readonly DependenciesTraceListener _traceListener;

    public DependenciesTraceService(DependenciesTraceListener traceListener)
    {
        _traceListener = traceListener;
        System.Diagnostics.Trace.Listeners.Add(_traceListener);
    }

    public void Dispose()
    {
        // Flushes before removing the listener so pending output still reaches it, and disposes
        // the listener only once it is detached.
        System.Diagnostics.Trace.Flush();
        System.Diagnostics.Trace.Listeners.Remove(_traceListener);
        _traceListener.Dispose();
    }
}
