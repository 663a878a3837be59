using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Ipc.Shared.Interfaces
{
    /// <summary>
    /// A helper process and the services that it hosts for this process's proxies.
    /// </summary>
    public interface IProcessContainer
    {
        /// <summary>Null until the process has been initialized, and again once it has ended.</summary>
        int? ProcessId { get; }

        /// <summary>
        /// The process hosts serviceImplType (by default TService's own name) for the proxy, which
        /// is connected to it once the services are connected.
        /// </summary>
        void RegisterServiceProxy<TService>(IIpcProxy<TService> proxy, Type serviceImplType = null) where TService : class;

        Task Close();
    }
}
