/*
 * Contract for being told that a watched process has terminated, either by call or by event.
 */
using System;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    public interface IProcessObserver
    {
        event EventHandler OnProcessTerminated;

        void HandleProcessTerminated();
    }
}
