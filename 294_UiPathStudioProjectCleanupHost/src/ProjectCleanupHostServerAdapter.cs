/*
 * Studio-side handle on a single cleanup host process. ConnectToServer builds the IPC factory
 * through the injected delegate, passing itself as callback and process observer. It then creates
 * and stores the server proxy and returns the host's process id. StartProjectCleanup forwards to
 * that proxy and Close shuts it down, so both must come after a successful connect, because the
 * factory and proxy fields are null before then. One adapter connects once; a second connect
 * throws.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.ProjectCleanup.Host
{
    public sealed class ProjectCleanupHostServerAdapter : IProjectCleanupHostAdapter
    {
        private readonly ProjectCleanupHostIpcFactory.Factory _proxyFactory;
        private IProjectCleanupHostIpcFactory _factory;
        private IProjectCleanupHostIpcService _server;

        public event EventHandler OnProcessTerminated;

        private readonly TaskCompletionSource<bool> _initTask = new TaskCompletionSource<bool>();

        public ProjectCleanupHostServerAdapter(bool useBinarySerializer, ProjectCleanupHostIpcFactory.Factory proxyFactory)
        {
            _proxyFactory = proxyFactory;
        }

        internal string Endpoint { get; private set; }

        public async Task StartProjectCleanup(ProjectCleanupHostServerInitArgs initArgs)
        {
            await _server.StartProjectCleanup(initArgs);
        }

        public async Task Close()
        {
            _factory.ShutDownProxy();
        }

        public async Task<int> ConnectToServer(string endPoint, string friendlyName, string exeLocation, bool ownsServerInstance = true)
        {
            // A non-null factory means this adapter has already connected.
            if (_factory != null)
            {
                throw new InvalidOperationException("Adapter already initialized");
            }
            // The adapter passes itself twice: as the IPC callback and as the process observer.
            _factory = _proxyFactory(friendlyName, this, this);
            _server = await _factory.CreateProxy(endPoint, exeLocation, ownsServerInstance);
            _initTask.SetResult(true);
            // The proxy is created first; if no process id was recorded, connecting counts as
            // failed even though the proxy exists.
            if (!_factory.ProcessId.HasValue)
            {
                throw new InvalidOperationException("Failed to initialize the process");
            }
            return _factory.ProcessId.Value;
        }

        public void HandleProcessTerminated()
        {
            // The event is raised with no sender data beyond this adapter; no handler means
            // nothing happens.
            OnProcessTerminated?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose before connecting is allowed, since the factory is only disposed when it
                // exists.
                _factory?.Dispose();
            }
        }

        public delegate IProjectCleanupHostAdapter Factory(bool useBinarySerializer);
    }
}
