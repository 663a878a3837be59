/*
 * Starts a background thread running a WPF message loop and exposes that thread's Dispatcher for
 * queuing work onto it.
 */
using System.Threading;
using System.Windows.Threading;

namespace UiPath.AddIn.Wpf;

public sealed class DispatcherWorkerThread
{
    public Dispatcher Dispatcher { get; private set; }
    public DispatcherWorkerThread() =>
        new Thread(() =>
            {
                // Set on the new thread, so Dispatcher stays null until that thread runs.
                Dispatcher = Dispatcher.CurrentDispatcher;
                // Blocks, processing queued work until the dispatcher shuts down.
                Dispatcher.Run();
            })
        { IsBackground = true, Name = "Dispatcher worker" }.Start();
}
