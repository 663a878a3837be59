using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Desktop.MVVM
{
    public static class DispatcherServiceExtensions
    {
        /// <summary>Queues the action on the UI thread; the task ends once it has run.</summary>
        public static Task BeginInvokeAsync(this IDispatcherService dispatcherService, Action action)
            => dispatcherService.InvokeAsync(action);

        /// <summary>Runs the action on the UI thread before the call returns (directly when the caller is on it).</summary>
        public static void InvokeIfRequired(this IDispatcherService dispatcherService, Action action)
            => dispatcherService.Invoke(action);

        /// <summary>Queues the asynchronous action on the UI thread; the task ends once it has started (it isn't awaited).</summary>
        public static Task BeginInvokeAsync(this IDispatcherService dispatcherService, Func<Task> action)
            => dispatcherService.InvokeAsync(() => { _ = action(); });
    }
}
