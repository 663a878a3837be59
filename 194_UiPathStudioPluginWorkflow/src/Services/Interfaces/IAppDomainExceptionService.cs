/*
 * Raises an event for unhandled dispatcher exceptions in an app domain.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IAppDomainExceptionService
    {
        event EventHandler<AppdomainDispatcherUnhandledExceptionEventArgs> DispatcherUnhandledException;
    }
}
