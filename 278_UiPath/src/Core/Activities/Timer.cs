using System;
using System.Diagnostics;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// The timer that Start Timer gives out and Stop, Resume and Reset Timer take: the time measured
    /// while it runs.
    /// </summary>
    public class Timer
    {
        private readonly Stopwatch _stopwatch = new Stopwatch();

        public TimeSpan Elapsed => _stopwatch.Elapsed;

        public bool IsRunning => _stopwatch.IsRunning;

        public void Start() => _stopwatch.Start();

        public void Stop() => _stopwatch.Stop();

        public void Reset() => _stopwatch.Reset();
    }
}
