using System.Diagnostics;

namespace UiPath.Presentations.Extensions
{
    /// <summary>
    /// Where the library writes its messages; the activities hand in one that logs to the workflow run.
    /// </summary>
    public interface ILoggingService
    {
        void Log(string message, TraceEventType eventType);
    }
}
