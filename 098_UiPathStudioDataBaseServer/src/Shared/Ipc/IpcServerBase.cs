/*
 * Hosts one contract object as a named-pipe endpoint until the host stops or the server is
 * disposed. The constructor puts the contract instance into a service provider along with the IPC
 * and logging services. RunServer builds the host on that provider and waits on both the host task
 * and _disposeEvent. Dispose completes that event, which makes RunServer dispose the host and
 * return.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    public class IpcServerBase<TContract, TCallbackContract> : IIpcServer
        where TContract : class
        where TCallbackContract : class
    {
        private readonly TaskCompletionSource<bool> _disposeEvent;

        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private readonly IServiceProvider _provider;

        protected IpcServerBase(TContract contract)
        {
            // The contract is registered as a singleton instance, so that same object serves every
            // client call.
            _provider = new ServiceCollection()
                .AddIpc()
                .AddLogging()
                .AddSingleton(contract)
                .BuildServiceProvider();
            _disposeEvent = new TaskCompletionSource<bool>();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public async Task RunServer(string endpointName)
        {
            var builder =
                new ServiceHostBuilder(_provider)
                    .UseNamedPipes(new NamedPipeSettings(endpointName)
                    {
                        RequestTimeout = TimeSpan.FromSeconds(30)
                    })
                    .AddEndpoint<TContract, TCallbackContract>();
            var host = builder
                .Build();

            var declaredTask = host.RunAsync();

            // ReSharper disable once UnusedVariable
            var completed = await Task.WhenAny(new[] { declaredTask, _disposeEvent.Task });
            // The finished task from WhenAny is never awaited, so a host that fails ends RunServer
            // the same way a dispose does, without rethrowing.
            host.Dispose();
            _cancellationTokenSource.Cancel();
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                _disposeEvent.SetResult(true);
                _cancellationTokenSource.Cancel();
                _cancellationTokenSource.Dispose();
            }
        }
    }
}
