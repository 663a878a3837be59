/*
 * Runs delegates on the WPF application's UI dispatcher and lets callers await them. The overload
 * taking Func<Task<T>> also waits for the returned task.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using UiPath.MobileAutomation.Activities.Design.Services.Contracts;

namespace UiPath.MobileAutomation.Activities.Design.Services
{
    internal class DispatcherService : IDispatcherService
    {
        public async Task<T> InvokeAsync<T>(Func<T> func)
        {
            return await Application.Current.Dispatcher.InvokeAsync(func);
        }

        public async Task InvokeAsync(Action action)
        {
            await Application.Current.Dispatcher.InvokeAsync(action);
        }

        public async Task<T> InvokeAsync<T>(Func<Task<T>> func)
        {
            // The first await yields the inner Task<T> produced on the UI thread, and the second
            // waits for it, so the caller receives T only after the async work finishes.
            return await await Application.Current.Dispatcher.InvokeAsync(func);
        }
    }
}
