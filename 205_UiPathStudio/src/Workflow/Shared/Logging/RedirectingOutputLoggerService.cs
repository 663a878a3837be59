using System;
using System.Diagnostics;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;

namespace UiPath.Studio.Workflow.Shared.Logging
{
    /// <summary>
    /// The output panel of a process that has none: each line goes to the trace log as well as to
    /// the panel's listeners.
    /// </summary>
    public sealed class RedirectingOutputLoggerService : IOutputLoggerService
    {
        public event EventHandler<LogEventArgs> LogRaised;

        public event EventHandler<EventArgs> ClearRaised;

        public void Log(LogEventArgs logEventArgs)
        {
            Trace.TraceInformation(logEventArgs?.ToString());
            LogRaised?.Invoke(this, logEventArgs);
        }

        public void Clear() => ClearRaised?.Invoke(this, EventArgs.Empty);
    }
}
