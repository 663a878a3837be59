/*
 * Contract for hosting a named-pipe server on the given endpoint until it is disposed.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    public interface IIpcServer : IDisposable
    {
        Task RunServer(string endpointName);
    }
}
