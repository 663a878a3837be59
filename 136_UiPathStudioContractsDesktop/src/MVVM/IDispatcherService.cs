using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Desktop.MVVM
{
    /// <summary>
    /// The UI thread's dispatcher as the studio hands it to its components.
    /// </summary>
    public interface IDispatcherService
    {
        /// <summary>
        /// Runs the action and waits for it. With <paramref name="traceExceptions"/>, an exception of the
        /// action is traced instead of passed on.
        /// </summary>
        void Invoke(Action action, bool traceExceptions = false);

        /// <summary>
        /// Queues the action on the dispatcher thread; with onlyBeginInvokeWhenNoAccess, a caller
        /// already on that thread runs it at once.
        /// </summary>
        void BeginInvoke(Action action, bool onlyBeginInvokeWhenNoAccess = true);

        Task InvokeAsync(Action action);

        /// <summary>
        /// Runs the function on the dispatcher thread and hands back its result.
        /// </summary>
        Task<T> InvokeAsync<T>(Func<T> func);

        /// <summary>
        /// Runs the asynchronous function on the dispatcher thread and hands back its result once it has finished.
        /// </summary>
        Task<T> InvokeAsync<T>(Func<Task<T>> func);
#if NETFRAMEWORK

        /// <summary>An exception that nothing handled on the dispatcher thread.</summary>
        event System.Windows.Threading.DispatcherUnhandledExceptionEventHandler DispatcherUnhandledException;
#endif
    }
}
