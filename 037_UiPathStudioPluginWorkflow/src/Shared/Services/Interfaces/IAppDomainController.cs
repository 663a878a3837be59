/*
 * Service host that creates and unloads a child app domain, with events for creation and
 * unloading, and exposes that domain's container and service host.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    public interface IAppDomainController : IServiceHost, IDisposable
    {
        event EventHandler ChildAppDomainCreated;

        event EventHandler ChildAppDomainUnloading;

        bool IsChildAppDomainCreated { get; }

        Task CreateAppDomain(AppDomainArgs args);

        void UnloadAppDomain();

        IAppDomainContainer ChildAppDomainContainer { get; }

        IServiceHost ServiceHost { get; }
    }
}
