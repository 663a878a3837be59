/*
 * Forwards error-level trace events to telemetry as custom events on a dedicated ActivitySource,
 * and ignores plain Write and WriteLine output. The constructor installs an Error event-type
 * filter. TraceEvent emits only when that filter passes and a per-async-flow switch is on.
 * WithTelemetryDisabled turns the switch off for the current async context and restores the
 * previous value when the returned handle is disposed.
 */
using Nito.Disposables;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UiPath.OpenTelemetry;

namespace UiPath.Robot.Core.Telemetry;

public class ErrorTelemetryTraceListener : TraceListener
{
    private static readonly string TraceErrorSourceName = "UiPath.Robot.TraceError";

    internal static ActivitySource TraceErrorActivitySource { get; } = new (TraceErrorSourceName);
    /// <summary>
    /// The stored flag is inverted so that its default of false means tracing is enabled until
    /// something disables it.
    /// </summary>
    private static readonly AsyncLocal<bool> TelemetryDisabled = new();
    private static bool AsyncTraceEnabled { get => !TelemetryDisabled.Value; set => TelemetryDisabled.Value = !value; }

    internal static IDisposable WithTelemetryDisabled()
    {
        var old = AsyncTraceEnabled;
        AsyncTraceEnabled = false;
        return new Disposable(() => AsyncTraceEnabled = old);
    }

    public ErrorTelemetryTraceListener()
    {
        Filter = new EventTypeFilter(SourceLevels.Error);
    }

    public override void Write(string message) { }

    public override void WriteLine(string message) { }

    public override bool IsThreadSafe => true;

    public override void TraceEvent(
        TraceEventCache? eventCache,
        string source,
        TraceEventType eventType,
        int id,
        string message)
    {
        if (AsyncTraceEnabled && Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
        {
            TraceErrorActivitySource.TrackCustomEvent(
                TraceErrorSourceName ?? "",
                fields: new Dictionary<string, object> { { "ErrorDetails", message } });
        }
    }
}
