/*
 * Contract for creating a pipe proxy that can handshake, optionally launching the server process,
 * and for shutting it down.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    public interface IIpcFactory<Tx, Rx> : IDisposable
        where Tx : class, IIpcHandshake
        where Rx : class
    {
        Task<Tx> CreateProxy(string endpoint, string exeLocation = null, bool ownsRemoteProcess = true);

        void ShutDownProxy();
    }
}
