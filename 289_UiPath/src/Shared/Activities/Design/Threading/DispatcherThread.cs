using System;
using System.Threading;
using System.Windows.Threading;

namespace UiPath.Shared.Activities.Design.Threading
{
    /// <summary>
    /// A thread of its own that runs a WPF dispatcher: work handed to Execute runs on it (and waits for it); Stop ends
    /// the dispatcher and the thread.
    /// </summary>
    internal sealed class DispatcherThread
    {
        private readonly ManualResetEventSlim _started = new ManualResetEventSlim();
        private readonly Thread _thread;
        private Dispatcher _dispatcher;

        public DispatcherThread(ApartmentState apartmentState, bool isBackground)
        {
            _thread = new Thread(Run) { IsBackground = isBackground, Name = nameof(DispatcherThread) };
            _thread.SetApartmentState(apartmentState);
        }

        public bool IsRunning => _dispatcher != null && !_dispatcher.HasShutdownStarted;

        /// <summary>Starts the thread, and returns once its dispatcher takes work.</summary>
        public void Start()
        {
            _thread.Start();
            _started.Wait();
        }

        public void Execute(Action action) => GetDispatcher().Invoke(action);

        public T Execute<T>(Func<T> func) => GetDispatcher().Invoke(func);

        /// <summary>Ends the dispatcher and waits for the thread (not when called on the thread itself).</summary>
        public void Stop()
        {
            var dispatcher = _dispatcher;
            if (dispatcher is null || dispatcher.HasShutdownStarted)
            {
                return;
            }

            dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
            if (Thread.CurrentThread != _thread)
            {
                _thread.Join();
            }
        }

        private Dispatcher GetDispatcher() => _dispatcher ?? throw new InvalidOperationException("The dispatcher thread has not been started.");

        private void Run()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            _started.Set();
            Dispatcher.Run();
        }
    }
}
