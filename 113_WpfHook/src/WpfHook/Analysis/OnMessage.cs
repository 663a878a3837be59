using System;
using System.Windows.Threading;

namespace WpfHook.Analysis
{
    static class OnMessage
    {
        /// <summary>Queues the work on the calling thread's dispatcher, to run after the current message.</summary>
        public static void PostDispatchWork_OnTheSameThread(Action work)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, work);
        }
    }
}
