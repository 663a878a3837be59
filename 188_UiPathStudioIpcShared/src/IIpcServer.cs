using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Ipc.Shared
{
    /// <summary>
    /// A helper process's server: serves its contract on the named pipe until it is disposed.
    /// </summary>
    public interface IIpcServer : IDisposable
    {
        Task RunServer(string endpointName);
    }
}
