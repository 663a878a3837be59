using System;
using UiPath.Studio.Ipc.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// Controls the process that a project's workflows are designed in; GetService gives that
    /// process's endpoint of the requested type.
    /// </summary>
    public interface IProjectProcessController : IServiceHost
    {
        /// <summary>
        /// The project process hosts serviceImplType (by default TService's own name) for the proxy, which is
        /// connected to it once the process's services are connected.
        /// </summary>
        void RegisterServiceProxy<TService>(IIpcProxy<TService> proxy, Type serviceImplType = null) where TService : class;
    }
}
