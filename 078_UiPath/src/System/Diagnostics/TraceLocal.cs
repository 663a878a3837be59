using UiPath.Robot.Core.Telemetry;
namespace System.Diagnostics;

public static class TraceLocal
{
    // Used in place of Trace.TraceError, to avoid sending error telemetry
    // (for usages in which the issue is insignificant and doesn't impact the user)
    public static void TraceError(string traceMessage)
    {
        try
        {
            // Telemetry stays disabled only while this scope is alive, so the trace call must run
            // inside it.
            using var _ = LocalOnly();
            Trace.TraceError(traceMessage);
        }
        catch (Exception e)
        {
            // A failure while tracing is swallowed and traced instead, so callers never see an
            // exception from here.
            e.Trace();
        }
    }

    public static IDisposable LocalOnly()
    {
        return ErrorTelemetryTraceListener.WithTelemetryDisabled();
    }
}
