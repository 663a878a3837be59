using System;

namespace UiPath.Studio.Ipc.Shared
{
    /// <summary>
    /// Told by the IPC factory when the process it started has exited.
    /// </summary>
    public interface IProcessObserver
    {
        void HandleProcessTerminated();
    }

    /// <summary>
    /// Raised to the observer's own listeners once the helper process has exited.
    /// </summary>
    public interface IProcessObserverEvents
    {
        event EventHandler OnProcessTerminated;
    }
}
