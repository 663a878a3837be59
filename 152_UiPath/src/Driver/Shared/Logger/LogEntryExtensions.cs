/*
 * Turns a log entry into one text line for the writers, using a process id and assembly version
 * cached once per process.
 */
namespace UiPath.Driver.Shared.Logger;

using System;
using System.Diagnostics;
using System.Reflection;

internal static class LogEntryExtensions
{
    private static string CurrentProcessId = $"[{Process.GetCurrentProcess().Id}]";

    private static string LogVersion = Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;

    public static string GetFormattedString(this LogEntry entry, bool addTimestampAndPid)
    {
        var currentProcessId = CurrentProcessId;
        // The thread id is read while formatting. Log.Write calls the writers synchronously, so it
        // is the id of the thread that logged.
        var thread = $"{{{Environment.CurrentManagedThreadId}}}";
        var logLevel = $"[{GetLogLevelPrefix(entry.Level)}]";
        var timestamp = $"[{entry.GetTimestamp()}]";
        var prefix = addTimestampAndPid ? timestamp + currentProcessId : string.Empty;
        // Example with the prefix: [12:00:01.250][4200]{7}[E][(version) Log.cs:42][Write] text.
        // The ".cs" is added back because GetFileName stripped the extension.
        return $"{prefix}{thread}{logLevel}[({LogVersion}) {entry.FileName}.cs:{entry.LineNumber}][{entry.MemberName}] {entry.Message}";
    }

    public static string GetTimestamp(this LogEntry entry)
    {
        return $"{entry.Timestamp:HH:mm:ss.fff}";
    }

    public static string GetLogLevelPrefix(LogLevel logLevel)
    {
        return logLevel switch
        {
            LogLevel.Off => "",
            LogLevel.Error => "E",
            LogLevel.Warning => "W",
            LogLevel.Info => "I",
            LogLevel.Debug => "D",
            LogLevel.Verbose => "V",
            _ => logLevel.ToString(),
        };
    }
}
