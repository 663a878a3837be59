/*
 * Declares logging a message at a System.Diagnostics trace event level.
 */
using System.Diagnostics;

namespace UiPath.Excel.Contract
{
    public interface ILoggingService
    {
        void Log(string message, TraceEventType eventType);
    }
}
