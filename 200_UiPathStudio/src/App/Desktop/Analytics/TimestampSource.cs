/*
 * Provides one lazily created, process-wide stopwatch that starts on construction and reports
 * whole elapsed milliseconds as a double, giving every performance session a shared clock.
 */
using System;
using System.Diagnostics;

namespace UiPath.Studio.App.Desktop.Analytics
{
    public sealed class TimestampSource
    {
        private readonly Stopwatch _sw = new Stopwatch();

        public TimestampSource()
        {
            _sw.Start();
        }

        public static TimestampSource Instance => _instance.Value;

        public double GetTimestamp() => _sw.ElapsedMilliseconds;

        private static Lazy<TimestampSource> _instance = new Lazy<TimestampSource>(() => new TimestampSource());
    }
}
