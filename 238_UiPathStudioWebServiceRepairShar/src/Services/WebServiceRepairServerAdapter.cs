/*
 * Client adapter that connects to a repair server through the IPC factory and forwards the
 * server's progress to the caller. ConnectToServer must run once before any other call. It creates
 * the factory, passing this adapter as both the progress callback and the process observer, and
 * then creates the proxy. StartServicesRepair stores the caller's progress handler, which
 * ReportProgress then calls for each string the server sends. Process termination and Close both
 * clear IsAvailable.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.WebServiceRepair.Shared.Interfaces;
using UiPath.Studio.WebServiceRepair.Shared.Models.JobArgs;
using UiPath.Studio.WebServiceRepair.Shared.Services.Interfaces;

namespace UiPath.Studio.WebServiceRepair.Shared.Services
{
    public sealed class WebServiceRepairServerAdapter : IWebServiceRepairAdapter, IProcessObserver, IProcessObserverEvents
    {
        public delegate IWebServiceRepairAdapter Factory(bool useBinarySerializer);

        private readonly WebServiceRepairIpcFactory.Factory _proxyFactory;
        private readonly TaskCompletionSource<bool> _initTask = new TaskCompletionSource<bool>();

        private IWebServiceRepairIpcFactory _factory;
        private IWebServiceRepairIpcService _server;
        private Action<Models.Base.WebServiceRepairProgress> _onProgressChanged;

        public WebServiceRepairServerAdapter(bool useBinarySerializer, WebServiceRepairIpcFactory.Factory proxyFactory)
        {
            _proxyFactory = proxyFactory;
        }

        public event EventHandler OnProcessTerminated;

        public bool IsAvailable { get; private set; }

        internal string Endpoint { get; private set; }

        public async Task ConnectToServer(string endPoint, string friendlyName, bool ownsServerInstance = true)
        {
            // A second call throws here, which also keeps _initTask from being completed twice.
            if (_factory != null)
            {
                throw new InvalidOperationException("Adapter already initialized");
            }

            _factory = _proxyFactory(friendlyName, this, this);
            _server = await _factory.CreateProxy(endPoint, null, ownsServerInstance);
            _initTask.SetResult(true);
            IsAvailable = true;
        }

        public async Task<IEnumerable<string>> StartServicesRepair(WebServiceRepairServerInitArgs initArgs, IWebServiceRepairServiceCallArgs callArgs)
        {
            // The handler is set before the remote call so that progress callbacks arriving during
            // it reach this caller, and a later call replaces it.
            _onProgressChanged = callArgs.OnProgressChanged;
            return await _server.StartServicesRepair(initArgs);
        }

        public async void HandleProcessTerminated()
        {
            IsAvailable = false;
            OnProcessTerminated?.Invoke(this, EventArgs.Empty);
        }

        public async Task Close()
        {
            IsAvailable = false;
            // This needs an earlier ConnectToServer, since _factory is set only there.
            _factory.ShutDownProxy();
        }

        public Task<bool> ReportProgress(string progress)
        {
            // The raw string becomes the service name, and a handler must already have been set by
            // StartServicesRepair.
            _onProgressChanged(new Models.Base.WebServiceRepairProgress { WebServiceName = progress });
            return Task.FromResult(true);
        }
    }
}
