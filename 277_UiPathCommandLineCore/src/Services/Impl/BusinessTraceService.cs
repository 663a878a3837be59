/*
 * Attaches listeners to the shared business trace source: one method adds the collector listener
 * and the other adds the printing listener. Dispose flushes the source but leaves both listeners
 * attached.
 */
using UiPath.CommandLine.Core.TraceListeners;
using UiPath.CommandLine.Core.TraceSources;

namespace UiPath.CommandLine.Core.Services.Impl;

internal sealed class BusinessTraceService : IBusinessTraceService
{
    private readonly BusinessTraceSource _businessTraceSource;
    private readonly BusinessTraceListener _businessTraceListener;
    private readonly BusinessTraceCollectorListener _businessTraceCollectorListener;

    public BusinessTraceService(BusinessTraceSource businessTraceSource, BusinessTraceListener businessTraceListener, BusinessTraceCollectorListener traceCollectorListener)
    {
        _businessTraceSource = businessTraceSource;
        _businessTraceListener = businessTraceListener;
        _businessTraceCollectorListener = traceCollectorListener;
    }

    public void AddBussinessTraceTracking()
    {
        _businessTraceSource.Listeners.Add(_businessTraceCollectorListener);
    }

    public void AddBussinessTracePrinter()
    {
        _businessTraceSource.Listeners.Add(_businessTraceListener);
    }

    public void Dispose()
    {
        // Flush pushes buffered output to every attached listener.
        _businessTraceSource.Flush();
    }
}
