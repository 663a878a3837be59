/*
 * Sends trace output to telemetry instead of a console. Every TraceData and TraceEvent overload
 * ends in TrackEvent, which builds a TraceData holding the event level and a message, then passes
 * it to the telemetry service under CliTraceName. Before sending, text wrapped in double backticks
 * is replaced by **PII**. Write and WriteLine are rejected, so callers must go through the event
 * or data overloads.
 */
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UiPath.CommandLine.Core.Telemetry;
using UiPath.CommandLine.Core.Telemetry.Data;
using UiPath.CommandLine.Core.Trace;
using UiPath.CommandLine.Core.Utils;

namespace UiPath.CommandLine.Core.TraceListeners;

internal class BusinessTraceCollectorListener : TraceListener
{
    private readonly ITelemetryService _telemetryService;

    public BusinessTraceCollectorListener(ITelemetryService telemetryService, ITraceConfiguration traceConfiguration)
    {
        _telemetryService = telemetryService;
        // The threshold comes from BusinessTraceCollectorLevel as it is when this listener is
        // built, converted to the matching SourceLevels value.
        Filter = new EventTypeFilter(TraceListenerUtils.EventTypeToSourceLevel(traceConfiguration.BusinessTraceCollectorLevel));
    }

    public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
    {
        // Wrapping the single object lets both TraceData overloads share the same joining and
        // masking.
        TraceData(eventCache, source, eventType, id, new object[] { data });
    }

    public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
    {
        var builder = new StringBuilder();
        if (data != null)
        {
            // Items are joined with ", ", and a null item adds nothing, so [1, null, "x"] becomes
            // "1, , x". A null array sends an empty message.
            for (var i = 0; i < data.Length; ++i)
            {
                if (i != 0)
                    builder.Append(", ");
                if (data[i] != null)
                    builder.Append(data[i].ToString());
            }
        }
        TrackEvent(eventType, MaskPii(builder.ToString()));
    }

    public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
    {
        // Sends an empty message rather than nothing, because "{0}" is a non-empty format.
        TraceEvent(eventCache, source, eventType, id, "{0}", string.Empty);
    }

    public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
    {
        // Passing the message as an argument to "{0}" stops any braces in it from being read as
        // format placeholders.
        TraceEvent(eventCache, source, eventType, id, "{0}", message);
    }

    public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
    {
        // An empty or null format is dropped without sending any telemetry.
        if (string.IsNullOrEmpty(format))
        {
            return;
        }

        if (args is not null)
        {
            TrackEvent(eventType, string.Format(CultureInfo.InvariantCulture, format, args));
        }
        else
        {
            // With no args, the format text is sent as is, without formatting.
            TrackEvent(eventType, format);
        }
    }

    public override void Write(string? message)
    {
        // Plain writes have no event level, so this listener accepts only event and data calls.
        throw new NotSupportedException();
    }

    public override void WriteLine(string? message)
    {
        throw new NotSupportedException();
    }

    private void TrackEvent(TraceEventType eventType, string? message)
    {
        var traceData = new TraceData
        {
            TraceLevel = eventType,
            Message = MaskPii(message)
        };

        _telemetryService.TrackEvent(traceData, TelemetryConstants.CliTraceName);
    }

    private static string MaskPii(string? message)
    {
        // The match is lazy, so "``a`` and ``b``" becomes "**PII** and **PII**". The dot does not
        // match a line break, so a pair split across lines stays unmasked.
        const string backtickPattern = @"``(.*?)``"; // Between two backticks (`)
        // Null becomes an empty string. If matching runs past 500 ms, Regex.Replace throws
        // RegexMatchTimeoutException.
        return Regex.Replace(message ?? string.Empty, backtickPattern, ReplacePiiText, RegexOptions.None, TimeSpan.FromMilliseconds(500));
    }

    private static string ReplacePiiText(Match match)
    {
        // The whole match, including both backtick pairs, is replaced by the same fixed text
        // whatever it held.
        return $"{"**PII**"}";
    }
}
