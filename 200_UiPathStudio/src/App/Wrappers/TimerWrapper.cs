using System;
using System.Timers;
using UiPath.Studio.Contracts.Wrappers;

namespace UiPath.Studio.App.Wrappers
{
    public sealed class TimerWrapper : ITimer
    {
        private readonly Timer _timer = new Timer { AutoReset = true };

        public TimerWrapper()
        {
            _timer.Elapsed += (sender, e) => Elapsed?.Invoke(this, EventArgs.Empty);
        }

        public TimeSpan Interval
        {
            get => TimeSpan.FromMilliseconds(_timer.Interval);
            set => _timer.Interval = value.TotalMilliseconds;
        }

        public event EventHandler Elapsed;

        public void Start() => _timer.Start();

        public void Stop() => _timer.Stop();

        public void Dispose() => _timer.Dispose();
    }
}
