using System;
using UiPath.Studio.Contracts.Logs;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The studio's output panel: lines written to it, and its clearing.
    /// </summary>
    public interface IOutputLoggerService
    {
        event EventHandler<LogEventArgs> LogRaised;

        event EventHandler<EventArgs> ClearRaised;

        void Log(LogEventArgs logEventArgs);

        void Clear();
    }
}
