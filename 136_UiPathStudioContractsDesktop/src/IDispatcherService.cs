using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// Runs work on the user interface thread.
    /// </summary>
    public interface IDispatcherService
    {
        /// <summary>
        /// Runs the action and waits for it. With <paramref name="traceExceptions"/>, an exception of the
        /// action is traced instead of passed on.
        /// </summary>
        void Invoke(Action action, bool traceExceptions = false);

        /// <summary>Queues the action and returns at once.</summary>
        void BeginInvoke(Action action, bool traceExceptions = false);

        Task InvokeAsync(Action action);
    }
}
