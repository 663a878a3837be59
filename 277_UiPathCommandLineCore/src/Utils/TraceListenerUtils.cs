/*
 * Maps a TraceEventType to the SourceLevels value that listener filters use. It also unwraps
 * double-backtick markers, keeping the inner text where the collector listener would write
 * **PII**: "Path ``C:\x``" becomes "Path C:\x".
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace UiPath.CommandLine.Core.Utils;

internal static class TraceListenerUtils
{
    /// <summary>
    /// Each SourceLevels value also admits more severe events, so Warning lets Warning, Error and
    /// Critical through. Other types, such as Start or Stop, fall to Verbose.
    /// </summary>
    public static SourceLevels EventTypeToSourceLevel(this TraceEventType traceLevel)
    {
        return traceLevel switch
        {
            TraceEventType.Critical => SourceLevels.Critical,
            TraceEventType.Error => SourceLevels.Error,
            TraceEventType.Warning => SourceLevels.Warning,
            TraceEventType.Information => SourceLevels.Information,
            _ => SourceLevels.Verbose
        };
    }

    public static string UnwrapPiiText(this string message)
    {
        const string backtickPattern = @"``(.*?)``"; // Between two backticks (`)
        // The message must not be null, because Regex.Replace throws ArgumentNullException on null
        // input.
        return Regex.Replace(message, backtickPattern, ReplacePiiText, RegexOptions.None, TimeSpan.FromMilliseconds(500));
    }

    private static string ReplacePiiText(Match match)
    {
        // Group 1 is the lazily matched text between the backtick pairs.
        return match.Groups[1].Value;
    }
}
