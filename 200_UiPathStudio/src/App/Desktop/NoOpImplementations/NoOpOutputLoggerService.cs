/*
 * Output logger that does nothing. Log and Clear have empty bodies, and the empty event accessors
 * never store handlers, so subscribers are never called.
 */
using System;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;

namespace UiPath.Studio.App.Desktop.NoOpImplementations
{
    public class NoOpOutputLoggerService : IOutputLoggerService
    {
        public event EventHandler<LogEventArgs> LogRaised
        {
            add { }
            remove { }
        }

        public event EventHandler<EventArgs> ClearRaised
        {
            add { }
            remove { }
        }

        public void Clear()
        {
            // no-op
        }

        public void Log(LogEventArgs logEventArgs)
        {
            // no-op
        }
    }
}
