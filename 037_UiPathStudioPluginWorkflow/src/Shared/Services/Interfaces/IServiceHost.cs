/*
 * Disposable host that resolves a service by its type through GetService.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    public interface IServiceHost : IDisposable
    {
        TService GetService<TService>();
    }
}
