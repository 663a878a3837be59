/*
 * Serializable event data that carries one exception along with the event.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    [Serializable]
    public class AppdomainDispatcherUnhandledExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; set; }
    }
}
