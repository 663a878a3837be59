using System;
using System.Diagnostics;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// The workflow domain's output panel: each line is traced and handed to the listeners (the
    /// shell's panel, across the domains); clearing is handed on too.
    /// </summary>
    internal class OuputLoggerService : MarshalByRefServiceBase, IOutputLoggerService
    {
        public event EventHandler<LogEventArgs> LogRaised;

        public event EventHandler<EventArgs> ClearRaised;

        public void Log(LogEventArgs logEventArgs)
        {
            Trace.TraceInformation(logEventArgs?.Message);
            LogRaised?.Invoke(this, logEventArgs);
        }

        public void Clear() => ClearRaised?.Invoke(this, EventArgs.Empty);
    }
}
