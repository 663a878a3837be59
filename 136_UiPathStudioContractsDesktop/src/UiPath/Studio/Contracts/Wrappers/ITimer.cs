using System;

namespace UiPath.Studio.Contracts.Wrappers
{
    /// <summary>
    /// A timer that raises Elapsed every Interval while it runs.
    /// </summary>
    public interface ITimer : IDisposable
    {
        TimeSpan Interval { get; set; }

        event EventHandler Elapsed;

        void Start();

        void Stop();
    }
}
