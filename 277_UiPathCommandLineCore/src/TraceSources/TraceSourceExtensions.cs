/*
 * Shorthand extensions for error, warning and information events. The plain ones use id 0. The
 * inline ones use InlineTrace, which BusinessTraceListener writes without a line break.
 */
using System.Diagnostics;

namespace UiPath.CommandLine.Core.TraceSources;

internal static class TraceSourceExtensions
{
    /// <summary>
    /// Must stay equal to the id that BusinessTraceListener checks for inline output.
    /// </summary>
    public const int InlineTrace = 1;

    public static void TraceError(this TraceSource traceSource, string message)
    {
        traceSource.TraceEvent(TraceEventType.Error, 0, message);
    }

    public static void TraceWarning(this TraceSource traceSource, string message)
    {
        traceSource.TraceEvent(TraceEventType.Warning, 0, message);
    }

    public static void TraceInlineInformation(this TraceSource traceSource, string message)
    {
        traceSource.TraceEvent(TraceEventType.Information, InlineTrace, message);
    }

    public static void TraceInlineWarning(this TraceSource traceSource, string message)
    {
        traceSource.TraceEvent(TraceEventType.Warning, InlineTrace, message);
    }
}
