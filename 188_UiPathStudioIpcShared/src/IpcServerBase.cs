using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.Ipc.Shared
{
    /// <summary>
    /// Serves one contract, with its callback contract, on a named pipe; RunServer completes when the
    /// host stops or the server is disposed.
    /// </summary>
    public class IpcServerBase<TContract, TCallbackContract> : IIpcServer
        where TContract : class
        where TCallbackContract : class
    {
        private readonly TaskCompletionSource<bool> _disposeEvent = new TaskCompletionSource<bool>();
        private readonly ServiceHostBuilderWrapper _hostBuilder;

        protected IpcServerBase(TContract contract, ServiceHostBuilderWrapper.Factory hostFactory)
        {
            _hostBuilder = hostFactory(new ServiceCollection()
                .AddIpc()
                .AddSingleton(contract)
                .BuildServiceProvider());
        }

        public async Task RunServer(string endpointName)
        {
            using (var host = _hostBuilder
                .UseNamedPipes(new NamedPipeSettings(endpointName) { RequestTimeout = TimeSpan.FromSeconds(30) })
                .AddEndpoint<TContract, TCallbackContract>()
                .Build())
            {
                await Task.WhenAny(host.RunAsync(), _disposeEvent.Task);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _disposeEvent.TrySetResult(true);
            }
        }
    }
}
