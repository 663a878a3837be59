using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared.Interfaces;
using UiPath.Studio.Ipc.Shared.Models;

namespace UiPath.Studio.Ipc.Shared.Services
{
    /// <summary>
    /// Starts a helper process through the factory that CreateIpcFactory gives, initializes it with
    /// the arguments of CreateArgs and the services registered for it, and connects the registered
    /// proxies to those services when asked. The factory tells it when the process ends.
    /// </summary>
    public abstract class ProcessContainerBase<TService, TCallback, TArgs> : IProcessContainer, IProcessObserver, IProcessObserverEvents
        where TService : class, IMultiServiceProcess<TArgs>
        where TCallback : class
        where TArgs : InitializeMultiServiceProcessArgs
    {
        private readonly List<ServiceRegistration> _registrations = new List<ServiceRegistration>();
        private IMultiServiceIpcFactory<TService, TCallback> _ipcFactory;
        private string _endpoint;

        protected TService _processIpcService;

        public int? ProcessId { get; private set; }

        public event EventHandler OnProcessTerminated;

        protected abstract TArgs CreateArgs();

        protected abstract IMultiServiceIpcFactory<TService, TCallback> CreateIpcFactory();

        public void RegisterServiceProxy<TProxyService>(IIpcProxy<TProxyService> proxy, Type serviceImplType = null) where TProxyService : class
        {
            var implType = serviceImplType ?? typeof(TProxyService);
            _registrations.Add(new ServiceRegistration(implType, async endpoint =>
                await proxy.Connect(await _ipcFactory.ConnectService<TProxyService>(endpoint))));
        }

        /// <summary>
        /// False when the process could not be started.
        /// </summary>
        protected async Task<bool> Initialize()
        {
            _ipcFactory = CreateIpcFactory();
            _endpoint = Guid.NewGuid().ToString("N");
            _processIpcService = await _ipcFactory.CreateProxy(_endpoint);
            if (_processIpcService == null)
            {
                return false;
            }

            var args = CreateArgs();
            if (args != null)
            {
                foreach (var registration in _registrations)
                {
                    args.Services[ServiceEndpoint(registration)] = registration.ImplType.AssemblyQualifiedName;
                }
            }

            ProcessId = await _processIpcService.Initialize(args);
            return true;
        }

        /// <summary>
        /// Hands each registered proxy its service in the process.
        /// </summary>
        protected async Task ConnectServices()
        {
            foreach (var registration in _registrations)
            {
                await registration.Connect(ServiceEndpoint(registration));
            }
        }

        public async Task Close()
        {
            var service = _processIpcService;
            _processIpcService = null;
            ProcessId = null;
            try
            {
                if (service != null)
                {
                    await service.Close();
                }
            }
            catch (Exception e)
            {
                // The process may have ended already.
                Trace.TraceWarning(e.ToString());
            }

            _ipcFactory?.Dispose();
            _ipcFactory = null;
        }

        public void HandleProcessTerminated()
        {
            _processIpcService = null;
            ProcessId = null;
            OnProcessTerminated?.Invoke(this, EventArgs.Empty);
        }

        private string ServiceEndpoint(ServiceRegistration registration) => $"{_endpoint}_{registration.ImplType.Name}";

        private sealed class ServiceRegistration
        {
            public ServiceRegistration(Type implType, Func<string, Task> connect)
            {
                ImplType = implType;
                Connect = connect;
            }

            public Type ImplType { get; }

            public Func<string, Task> Connect { get; }
        }
    }
}
