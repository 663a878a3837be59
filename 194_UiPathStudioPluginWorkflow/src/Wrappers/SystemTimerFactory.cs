using System;

namespace UiPath.Studio.Plugin.Workflow.Wrappers
{
    /// <summary>
    /// Timer factory over System.Timers.Timer.
    /// </summary>
    public class SystemTimerFactory : ITimerFactory
    {
        public ITimer Create(TimerSettings timerSettings) => new SystemTimerWrapper(timerSettings);

        /// <summary>
        /// Elapsed is raised on a thread-pool thread.
        /// </summary>
        private sealed class SystemTimerWrapper : ITimer
        {
            private readonly System.Timers.Timer _timer;

            public SystemTimerWrapper(TimerSettings settings)
            {
                if (settings == null)
                {
                    throw new ArgumentNullException(nameof(settings));
                }

                _timer = new System.Timers.Timer { Interval = settings.Interval };
                _timer.Elapsed += (sender, e) => Elapsed?.Invoke(this, EventArgs.Empty);
            }

            public event EventHandler Elapsed;

            public bool Enabled
            {
                get => _timer.Enabled;
                set => _timer.Enabled = value;
            }

            public void Dispose() => _timer.Dispose();
        }
    }
}
