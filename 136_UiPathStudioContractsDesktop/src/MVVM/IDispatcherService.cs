using System;

namespace UiPath.Studio.Contracts.Desktop.MVVM
{
    /// <summary>
    /// The UI thread's dispatcher as the studio hands it to its components.
    /// </summary>
    public interface IDispatcherService
    {
        /// <summary>
        /// Queues the action on the dispatcher thread; with onlyBeginInvokeWhenNoAccess, a caller
        /// already on that thread runs it at once.
        /// </summary>
        void BeginInvoke(Action action, bool onlyBeginInvokeWhenNoAccess = true);
    }
}
