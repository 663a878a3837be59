using System;

namespace UiPath.Studio.Plugin.Workflow.Wrappers
{
    /// <summary>
    /// Disposable timer. Elapsed fires every interval while Enabled is true.
    /// </summary>
    public interface ITimer : IDisposable
    {
        event EventHandler Elapsed;

        bool Enabled { get; set; }
    }

    /// <summary>
    /// Creates timers; each call returns a new, disabled timer that the caller owns and disposes.
    /// </summary>
    public interface ITimerFactory
    {
        ITimer Create(TimerSettings timerSettings);
    }

    public class TimerSettings
    {
        /// <summary>
        /// Milliseconds between two Elapsed events.
        /// </summary>
        public double Interval { get; set; }
    }
}
