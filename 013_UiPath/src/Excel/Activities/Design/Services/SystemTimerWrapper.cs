/*
 * Adapts System.Timers.Timer to ITimer. The interval from the settings is applied once when the
 * wrapper is built, Enabled starts and stops the timer, and each tick is raised again as a plain
 * Elapsed event with the wrapper as sender.
 */
using System;
using System.Timers;

namespace UiPath.Excel.Activities.Design.Services
{
    public class TimerSettings
    {
        public double Interval { get; set; }
    }

    /// <summary>
    /// Encapsulates a <see cref="System.Timers.Timer"/>
    /// </summary>
    public sealed class SystemTimerWrapper : ITimer
    {
        #region Fields

        private readonly Timer _systemTimer;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="settings"></param>
        public SystemTimerWrapper(TimerSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            _systemTimer = new Timer();
            // Interval is in milliseconds, as System.Timers.Timer defines it, and its setter
            // throws for a value of zero or less.
            _systemTimer.Interval = settings.Interval;
            _systemTimer.Elapsed += SystemTimer_Elapsed;
        }

        #endregion

        #region Public methods

        public event EventHandler Elapsed;

        public bool Enabled
        {
            get { return _systemTimer.Enabled; }
            set { _systemTimer.Enabled = value; }
        }

        public void Dispose()
        {
            _systemTimer.Dispose();
        }

        #endregion

        #region Private methods

        private void SystemTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers raises Elapsed on a thread-pool thread, so handlers run away from the
            // UI thread unless they marshal back to it.
            Elapsed?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
