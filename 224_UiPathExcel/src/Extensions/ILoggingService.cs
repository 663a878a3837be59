/*
 * Contract for writing a log message at a given trace event severity.
 */
using System.Diagnostics;

namespace UiPath.Excel.Extensions
{
    public interface ILoggingService
    {
        void Log(string message, TraceEventType eventType);
    }
}
