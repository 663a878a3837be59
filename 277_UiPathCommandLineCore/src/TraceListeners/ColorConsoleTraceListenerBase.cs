/*
 * Console trace listener that colors each message by severity and filters by a configured level.
 * Every TraceData and TraceEvent overload funnels into the params forms, which run the base output
 * inside TraceWithColor. Write and WriteLine pass the text through UnwrapPiiText before it reaches
 * the console.
 */
using System;
using System.Diagnostics;
using UiPath.CommandLine.Core.Utils;

namespace UiPath.CommandLine.Core.TraceListeners;

public abstract class ColorConsoleTraceListenerBase : ConsoleTraceListener
{
    /// <summary>
    /// base(false) writes to standard output rather than standard error.
    /// </summary>
    protected ColorConsoleTraceListenerBase(TraceEventType traceLevel) : base(false) =>
        Filter = new EventTypeFilter(traceLevel.EventTypeToSourceLevel());

    public override void TraceData(TraceEventCache? eventCache, string? source, TraceEventType eventType, int id, object? data)
    {
        TraceData(eventCache, source, eventType, id, [data]);
    }

    public override void TraceData(TraceEventCache? eventCache, string? source, TraceEventType eventType, int id, params object?[]? data)
    {
        TraceWithColor(eventType, () => base.TraceData(eventCache, source, eventType, id, data));
    }

    public override void TraceEvent(TraceEventCache? eventCache, string? source, TraceEventType eventType, int id)
    {
        TraceEvent(eventCache, source, eventType, id, "{0}", [string.Empty]);
    }

    /// <summary>
    /// Passes the message as the argument to "{0}", so braces inside the message are not read as
    /// format placeholders.
    /// </summary>
    public override void TraceEvent(TraceEventCache? eventCache, string? source, TraceEventType eventType, int id, string? message)
    {
        TraceEvent(eventCache, source, eventType, id, "{0}", [message]);
    }

    public override void TraceEvent(TraceEventCache? eventCache, string? source, TraceEventType eventType, int id, string? format, params object?[]? args)
    {
        // Replaces the caller's source with this fixed name.
        const string cliSource = "uipcli";

        TraceWithColor(eventType, () => base.TraceEvent(eventCache, cliSource, eventType, id, format, args));
    }

    public override void WriteLine(string? message)
        => base.WriteLine(message.UnwrapPiiText());

    public override void Write(string? message)
        => base.Write(message.UnwrapPiiText());

    protected static void TraceWithColor(TraceEventType eventType, Action action)
    {
        var oldColor = Console.ForegroundColor;

        Console.ForegroundColor = GetConsoleColor(eventType);
        action();
        Console.ForegroundColor = oldColor;
    }

    /// <summary>
    /// TraceEventType values rise as severity falls: Critical and Error map to red, Warning to
    /// yellow, and Information, Verbose and the activity types to white.
    /// </summary>
    private static ConsoleColor GetConsoleColor(TraceEventType traceEventType)
        => traceEventType switch
        {
            <= TraceEventType.Error => ConsoleColor.Red,
            <= TraceEventType.Warning => ConsoleColor.Yellow,
            _ => ConsoleColor.White
        };
}
