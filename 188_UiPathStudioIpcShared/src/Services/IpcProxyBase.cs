using System;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared.Interfaces;

namespace UiPath.Studio.Ipc.Shared.Services
{
    /// <summary>
    /// The caller's side of service TService of a helper process: the process container hands it the
    /// service once connected, and RemoteExecute runs calls on that service. Given the process's events,
    /// it drops the service once the process has exited.
    /// </summary>
    public abstract class IpcProxyBase<TService> : IIpcProxy<TService>, IDisposable
        where TService : class
    {
        private readonly IProcessObserverEvents _processEvents;
        private TService _service;

        protected IpcProxyBase(IProcessObserverEvents processEvents)
        {
            _processEvents = processEvents;
            if (_processEvents != null)
            {
                _processEvents.OnProcessTerminated += OnProcessTerminated;
            }
        }

        public Task Connect(TService service)
        {
            _service = service;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs the call on the connected service and gives its answer; a failed call is traced under its
        /// name and rethrown. Throws when no service is connected.
        /// </summary>
        protected async Task<TResult> RemoteExecute<TResult>(Func<TService, Task<TResult>> call, string callName = null)
        {
            var service = _service ?? throw new InvalidOperationException($"{typeof(TService).Name} is not connected.");
            try
            {
                return await call(service);
            }
            catch (Exception e)
            {
                Trace.TraceError($"{typeof(TService).Name}.{callName}: {e}");
                throw;
            }
        }

        private void OnProcessTerminated(object sender, EventArgs e) => _service = null;

        public void Dispose()
        {
            if (_processEvents != null)
            {
                _processEvents.OnProcessTerminated -= OnProcessTerminated;
            }
            _service = null;
        }
    }
}
