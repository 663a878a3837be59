using System.Threading.Tasks;

namespace UiPath.Studio.Ipc.Shared.Interfaces
{
    /// <summary>
    /// An IPC factory whose helper process serves, besides its main service, further services on
    /// their own endpoints.
    /// </summary>
    public interface IMultiServiceIpcFactory<TService, TCallback> : IIpcFactory<TService, TCallback>
        where TService : class, IIpcHandshake
        where TCallback : class
    {
        /// <summary>
        /// Connects a proxy to a further service of the process started by CreateProxy.
        /// </summary>
        Task<T> ConnectService<T>(string endpoint) where T : class;
    }
}
