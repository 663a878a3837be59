using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Ipc.Shared
{
    /// <summary>
    /// Starts a helper process (unless it runs already) and connects a proxy to its endpoint.
    /// </summary>
    public interface IIpcFactory<Tx, Rx> : IDisposable
        where Tx : class, IIpcHandshake
        where Rx : class
    {
        Task<Tx> CreateProxy(string endpoint, string exeLocation = null, bool ownsRemoteProcess = true);

        void ShutDownProxy();
    }
}
