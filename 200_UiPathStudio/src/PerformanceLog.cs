/*
 * Keeps one PerformanceLogSession per log name in a concurrent dictionary, so repeated requests
 * for a name return the same session. A static facade exposes a process-wide PerformanceLog and
 * can register it with a service locator.
 */
using System;
using System.Collections.Concurrent;
using UiPath.Studio.App.Desktop.Analytics;

namespace UiPath.Studio
{
    public sealed class PerformanceLog : IPerformanceLog
    {
        private readonly ConcurrentDictionary<string, PerformanceLogSession> _sessions = new ConcurrentDictionary<string, PerformanceLogSession>();

        /// <summary>
        /// Under contention GetOrAdd may run the factory more than once, but only one session is
        /// stored and returned for a name.
        /// </summary>
        public IPerformanceLogSession GetLog(string logName) => _sessions.GetOrAdd(logName, key => new PerformanceLogSession(key));

        public IPerformanceLogSession Startup => GetLog(KnownPerformanceLogs.Startup);
        public IPerformanceLogSession ProjectOpen => GetLog(KnownPerformanceLogs.ProjectOpen);
    }

    public static class PerformanceLogSingleton
    {
        public static IPerformanceLogSession Startup => Instance.Startup;

        public static IPerformanceLogSession ProjectOpen => Instance.ProjectOpen;

        public static IPerformanceLogSession GetLog(string logName) => Instance.GetLog(logName);

        private static Lazy<PerformanceLog> _instance = new Lazy<PerformanceLog>(() => new PerformanceLog());
        /// <summary>
        /// The setter lets the shared log be replaced. The static members read Instance on each
        /// call, so they follow any replacement.
        /// </summary>
        public static PerformanceLog Instance { get; set; } = _instance.Value;

        public static void Register(Studio.Contracts.IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterInstance((IPerformanceLog)Instance);
        }
    }    
}
