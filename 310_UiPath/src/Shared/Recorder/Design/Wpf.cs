/*
 * Runs code on the current WPF application's dispatcher; with no application nothing runs, and the
 * generic form returns default.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace UiPath.Shared.Recorder.Design
{
    internal static class Wpf
    {
        /// <summary>
        /// Invoke blocks until the action has finished on the UI thread.
        /// </summary>
        internal static void OnUiThread(Action action) => GetDispatcher()?.Invoke(action);

        /// <summary>
        /// Queues the action and returns without waiting.
        /// </summary>
        internal static void OnUiThreadAsync(Action action) => GetDispatcher()?.InvokeAsync(action);

        internal static T OnUiThread<T>(Func<T> action)
        {
            var dispatcher = GetDispatcher();
            if (dispatcher is null)
                return default;

            return dispatcher.Invoke(action);
        }

        private static Dispatcher GetDispatcher() => Application.Current?.Dispatcher;
    }
}
