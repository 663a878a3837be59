using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared.Interfaces;

namespace UiPath.Studio.Ipc.Shared.Services
{
    /// <summary>
    /// The caller's side of service TService of a helper process that calls back through TCallback:
    /// it registers with the process container and is handed the service once connected.
    /// </summary>
    public abstract class IpcTwoWayProxyBase<TCallback, TService> : IIpcProxy<TService>
        where TCallback : class
        where TService : class
    {
        protected TService _service;

        protected IpcTwoWayProxyBase(IProcessContainerBase processContainer)
        {
            processContainer.RegisterServiceProxy(this);
        }

        public Task Connect(TService service)
        {
            _service = service;
            return Task.CompletedTask;
        }
    }
}
