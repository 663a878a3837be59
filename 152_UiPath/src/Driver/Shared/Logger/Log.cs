namespace UiPath.Driver.Shared.Logger;

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// A value type, so Write can fill in the timestamp and placeholders on its own copy without
/// touching the caller's entry.
/// </summary>
internal struct LogEntry
{
    public DateTime Timestamp { get; set; }

    public LogLevel Level { get; set; }

    public string Message { get; set; }

    public string FileName { get; set; }

    public int LineNumber { get; set; }

    public string MemberName { get; set; }
}

internal static class Log
{
    private static readonly List<ILogWriter> s_logWriters = new List<ILogWriter>();

    /// <summary>
    /// Default cap on message length in characters; 10240 keeps the first 10240 characters of a
    /// longer message.
    /// </summary>
    public static readonly int s_MaxMessageSize = 10240;

    /// <summary>
    /// Read once from the environment when the class is first used; changing the variable later has
    /// no effect unless this property is set.
    /// </summary>
    public static LogLevel EnabledLevel { get; set; } = GetDefaultLogLevel();

    /// <summary>
    /// Null turns truncation off entirely.
    /// </summary>
    public static int? MaxMessageSize { get; set; } = s_MaxMessageSize;

    static Log()
    {
        // No trace or file writers are registered on WebAssembly, so by default nothing is written
        // there.
#if NET
        if (RuntimeInformation.OSArchitecture != Architecture.Wasm &&
            RuntimeInformation.ProcessArchitecture != Architecture.Wasm)
#endif
        {
            RegisterWriter(new TraceWriter());
            var logWriterDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Daily files go under the local application data folder in UiPath\Logs, for example
            // ...\AppData\Local\UiPath\Logs on Windows.
            var fileLogWriter = new FileLogWriter(new FileLogConfiguration { LogPath = Path.Combine(logWriterDirectory, "UiPath", "Logs") });
            RegisterWriter(fileLogWriter);
        }
    }

    private static LogLevel GetDefaultLogLevel() => GetLogLevelFromEnvVar();

    public static bool IsLoggingEnabled() => EnabledLevel != LogLevel.Off;

    /// <summary>
    /// Writers are appended and never removed, and every entry goes to each of them in registration
    /// order. The list has no locking.
    /// </summary>
    public static void RegisterWriter(ILogWriter writer)
    {
        s_logWriters.Add(writer);
    }

    internal static void Info(
        string message,
        [CallerFilePath]
        string filePath = "",
        [CallerLineNumber]
        int lineNumber = 0,
        [CallerMemberName]
        string memberName = "")
    {
        // The levels are ordered from Off = 0 to Verbose = 5, so an entry passes when the enabled
        // level is at least its own. With Off, every call returns here.
        if (EnabledLevel < LogLevel.Info)
        {
            return;
        }

        Write(new LogEntry
        {
            Level = LogLevel.Info,
            Message = message,
            FileName = GetFileName(filePath),
            LineNumber = lineNumber,
            MemberName = memberName
        });
    }

    internal static void Warning(
        string message,
        [CallerFilePath]
        string filePath = "",
        [CallerLineNumber]
        int lineNumber = 0,
        [CallerMemberName]
        string memberName = "")
    {
        if (EnabledLevel < LogLevel.Warning)
        {
            return;
        }

        Write(new LogEntry
        {
            Level = LogLevel.Warning,
            Message = message,
            FileName = GetFileName(filePath),
            LineNumber = lineNumber,
            MemberName = memberName
        });
    }

    internal static void Error(
        string message,
        [CallerFilePath]
        string filePath = "",
        [CallerLineNumber]
        int lineNumber = 0,
        [CallerMemberName]
        string memberName = "")
    {
        if (EnabledLevel < LogLevel.Error)
        {
            return;
        }

        Write(new LogEntry
        {
            Level = LogLevel.Error,
            Message = message,
            FileName = GetFileName(filePath),
            LineNumber = lineNumber,
            MemberName = memberName
        });
    }

    internal static void Debug(
        string message,
        [CallerFilePath]
        string filePath = "",
        [CallerLineNumber]
        int lineNumber = 0,
        [CallerMemberName]
        string memberName = "")
    {
        if (EnabledLevel < LogLevel.Debug)
        {
            return;
        }

        Write(new LogEntry
        {
            Level = LogLevel.Debug,
            Message = message,
            FileName = GetFileName(filePath),
            LineNumber = lineNumber,
            MemberName = memberName
        });
    }

    internal static void Verbose(
        string message,
        [CallerFilePath]
        string filePath = "",
        [CallerLineNumber]
        int lineNumber = 0,
        [CallerMemberName]
        string memberName = "")
    {
        if (EnabledLevel < LogLevel.Verbose)
        {
            return;
        }

        Write(new LogEntry
        {
            Level = LogLevel.Verbose,
            Message = message,
            FileName = GetFileName(filePath),
            LineNumber = lineNumber,
            MemberName = memberName
        });
    }

    private static void Write(LogEntry entry)
    {
        // The local time is stamped here, at write time, so all writers see the same timestamp for
        // one entry.
        entry.Timestamp = DateTime.Now;

        if (entry.FileName == null)
        {
            entry.FileName = "??";
        }

        if (entry.MemberName == null)
        {
            entry.MemberName = "??";
        }

        // Only the message is truncated; the prefix added by the formatter is not counted toward
        // the limit.
        if (entry.Message != null && MaxMessageSize.HasValue)
        {
            if (entry.Message.Length > MaxMessageSize.Value)
            {
                entry.Message = entry.Message.Substring(0, MaxMessageSize.Value);
            }
        }

        // An exception thrown by a writer stops the loop, and the writers after it miss the entry.
        // The trace writer throws on levels it does not map.
        for (int i = 0; i < s_logWriters.Count; i++)
        {
            s_logWriters[i].WriteLog(entry);
        }
    }

    private static string GetFileName(string filePath)
    {
        if (filePath == null) return "??";
        // Backslashes are turned into the local separator so that Windows caller paths still yield
        // a bare name on other systems, for example "C:\src\Log.cs" gives "Log".
        return Path.GetFileNameWithoutExtension(filePath.Replace('\\', Path.DirectorySeparatorChar));
    }

    private static LogLevel GetLogLevelFromEnvVar()
    {
        try
        {
            // Any non-empty value turns on full Verbose logging; the value itself is not parsed as
            // a level.
            var debugRasLog = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UIPATH_LOG_LEVEL"));

            return debugRasLog ? LogLevel.Verbose : LogLevel.Off;
        }
        catch (Exception)
        {
            // the environment variable is not accessible
            return LogLevel.Off;
        }
    }
}
