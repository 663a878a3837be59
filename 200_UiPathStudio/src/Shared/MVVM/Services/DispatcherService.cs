using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.Shared.MVVM.Services
{
    /// <summary>
    /// Runs work on the application's UI thread (the thread of the dispatcher it is made on when no
    /// application runs).
    /// </summary>
    public sealed class DispatcherService : IDispatcherService
    {
        private readonly Dispatcher _dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;

        public event DispatcherUnhandledExceptionEventHandler DispatcherUnhandledException
        {
            add => _dispatcher.UnhandledException += value;
            remove => _dispatcher.UnhandledException -= value;
        }

        public void Invoke(Action action, bool traceExceptions = false)
        {
            try
            {
                if (_dispatcher.CheckAccess())
                {
                    action();
                }
                else
                {
                    _dispatcher.Invoke(action);
                }
            }
            catch (Exception ex) when (traceExceptions)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
        }

        public void BeginInvoke(Action action, bool onlyBeginInvokeWhenNoAccess = true)
        {
            if (onlyBeginInvokeWhenNoAccess && _dispatcher.CheckAccess())
            {
                action();
                return;
            }

            _dispatcher.BeginInvoke(action);
        }

        public Task InvokeAsync(Action action) => _dispatcher.InvokeAsync(action).Task;

        public Task<T> InvokeAsync<T>(Func<T> func) => _dispatcher.InvokeAsync(func).Task;

        public Task<T> InvokeAsync<T>(Func<Task<T>> func) => _dispatcher.InvokeAsync(func).Task.Unwrap();
    }
}
