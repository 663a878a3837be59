using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Logs how long traced methods take.
    /// </summary>
    public interface IPerformanceLog
    {
        /// <summary>
        /// Starts timing; disposing the result ends the interval and logs it.
        /// </summary>
        IDisposable TrackInterval(string context = null, string methodName = null);

        /// <summary>
        /// The log of that name (see KnownPerformanceLogs).
        /// </summary>
        IPerformanceLog GetLog(string logName);
    }
}
