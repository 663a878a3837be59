using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace UiPath.Studio.Contracts.Desktop.MVVM
{
    public static class DispatcherServicePriorityExtensions
    {
        /// <summary>Runs the action on the UI thread's dispatcher at the priority and waits for it.</summary>
        public static void Invoke(this IDispatcherService dispatcherService, Action action, DispatcherPriority priority)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                dispatcherService.Invoke(action);
                return;
            }

            dispatcher.Invoke(action, priority);
        }

        /// <summary>Queues the action on the UI thread's dispatcher at the priority, without waiting for it.</summary>
        public static void BeginInvoke(this IDispatcherService dispatcherService, Action action, DispatcherPriority priority)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                dispatcherService.BeginInvoke(action, false);
                return;
            }

            dispatcher.BeginInvoke(action, priority);
        }

        /// <summary>Runs the asynchronous function on the UI thread's dispatcher at the priority; done once the
        /// function's task is.</summary>
        public static Task InvokeAsync(this IDispatcherService dispatcherService, Func<Task> func, DispatcherPriority priority)
        {
            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                return dispatcherService.InvokeAsync(func).Unwrap();
            }

            return dispatcher.InvokeAsync(func, priority).Task.Unwrap();
        }
    }
}
