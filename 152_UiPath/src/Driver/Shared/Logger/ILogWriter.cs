/*
 * Sink for log entries; implementations receive each LogEntry through WriteLog.
 */
namespace UiPath.Driver.Shared.Logger;

internal interface ILogWriter
{
    void WriteLog(LogEntry entry);
}
