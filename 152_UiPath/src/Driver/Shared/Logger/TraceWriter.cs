/*
 * Sends formatted entries to System.Diagnostics.Trace without the timestamp and process id. Debug
 * and Verbose are mapped to information.
 */
namespace UiPath.Driver.Shared.Logger;

using System;
using System.Diagnostics;

internal class TraceWriter : ILogWriter
{
    public void WriteLog(LogEntry entry)
    {
        var message = entry.GetFormattedString(false);
        switch (entry.Level)
        {
            case LogLevel.Info:
                Trace.TraceInformation(message);
                break;
            case LogLevel.Warning:
                Trace.TraceWarning(message);
                break;
            case LogLevel.Error:
                Trace.TraceError(message);
                break;
            case LogLevel.Debug:
                Trace.TraceInformation(message);
                break;
            case LogLevel.Verbose:
                Trace.TraceInformation(message);
                break;
            default:
                // Off, or any value outside the enum, throws here, which stops Log.Write before
                // the later writers.
                throw new ArgumentOutOfRangeException();
        }
    }
}
