using System;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.Shared;

namespace UiPath.Robot.Core
{
    /// <summary>
    /// The start of a robot process: its traces go to the error stream and unhandled exceptions
    /// are traced before the process's own start runs.
    /// </summary>
    public abstract class AppBootstrapper
    {
        protected AppBootstrapper(string appName) => AppName = appName;

        public string AppName { get; }

        /// <summary>
        /// Runs OnStartup on the calling thread; the task is complete when it returns.
        /// </summary>
        public virtual Task Execute()
        {
            Trace.Listeners.Add(new ConsoleTraceListener(useErrorStream: true));
            AppDomain.CurrentDomain.UnhandledException += (_, e) => (e.ExceptionObject as Exception)?.Trace(AppName);
            Trace.TraceInformation($"{AppName} starting");
            OnStartup();
            return Task.CompletedTask;
        }

        protected virtual void OnStartup()
        {
        }
    }
}
