/*
 * Pairs a host IPC client with its Guid. Disposing it does not close the client; it returns the
 * Guid to the connection manager so the host can be reused.
 */
using System;

namespace UiPath.CVLocalServer
{
    class ServiceProxy : IDisposable
    {
        private readonly LocalHostConnectionManager _connectionManager;

        public IHostService HostService { get; set; }
        public Guid Id { get; set; }

        public ServiceProxy(IHostService hostService, Guid id, LocalHostConnectionManager connectionManager)
        {
            HostService = hostService;
            Id = id;
            _connectionManager = connectionManager;
        }

        public void Dispose()
        {
            _connectionManager.RegisterAvailableConnection(Id);
        }
    }
}
