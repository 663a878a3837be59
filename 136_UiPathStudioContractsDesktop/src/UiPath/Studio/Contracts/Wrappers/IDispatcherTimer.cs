using System;

namespace UiPath.Studio.Contracts.Wrappers
{
    /// <summary>
    /// A timer that raises <see cref="Tick"/> on the UI thread every <see cref="Interval"/> while enabled.
    /// </summary>
    public interface IDispatcherTimer
    {
        TimeSpan Interval { get; set; }

        bool IsEnabled { get; set; }

        event EventHandler Tick;
    }
}
