using System;
using System.Runtime.CompilerServices;

namespace UiPath.Studio
{
    /// <summary>
    /// The studio's performance logs, one session per log name.
    /// </summary>
    public interface IPerformanceLog
    {
        IPerformanceLogSession GetLog(string logName);

        IPerformanceLogSession Startup { get; }

        IPerformanceLogSession ProjectOpen { get; }
    }

    /// <summary>
    /// One measurement: timed events from its start, and the duration that is reported.
    /// </summary>
    public interface IPerformanceLogSession
    {
        string Name { get; }

        /// <summary>Seconds from the start to the event that set it; null while none did.</summary>
        double? Duration { get; }

        /// <summary>The events as a table, oldest first.</summary>
        string Events { get; }

        PerformanceEntry AddEvent(string details = null, bool setDuration = false, [CallerMemberName] string name = "");

        void UpdateDuration(PerformanceEntry entry);

        void Start();

        void Reset();

        IDisposable TrackInterval(string details = null, [CallerMemberName] string name = "");

        void AddText(string text);
    }

    public static class PerformanceLogSessionExtensions
    {
        /// <summary>Times the operation named until the result is disposed.</summary>
        public static IDisposable TrackInterval(this IPerformanceLogSession session, string operation)
        {
            return session.TrackInterval(name: operation);
        }
    }
}
