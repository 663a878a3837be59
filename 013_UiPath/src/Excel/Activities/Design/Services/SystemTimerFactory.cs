/*
 * Creates timers through the ITimer abstraction; each call wraps a new System.Timers.Timer set up
 * from the given settings.
 */
using System.Timers;

namespace UiPath.Excel.Activities.Design.Services
{
    /// <summary>
    /// Wrapper factory over System.Timers.Timer
    /// </summary>
    public class SystemTimerFactory : ITimerFactory
    {
        #region Public methods

        public ITimer Create(TimerSettings timerSettings)
        {
            return new SystemTimerWrapper(timerSettings);
        }

        #endregion
    }
}
