using System;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.Ipc.Shared
{
    /// <summary>An IPC host's builder: its transport and the endpoints it serves.</summary>
    public interface IServiceHostBuilder
    {
        IServiceHostBuilder UseNamedPipes(NamedPipeSettings settings);

        IServiceHostBuilder AddEndpoint(Type contractType, object service);

        ServiceHost Build();
    }

    /// <summary>
    /// Base of a server that builds its own host (from <see cref="_hostBuilderFactory"/>) and runs it:
    /// <see cref="_serverStarted"/> gives true once the host listens, false when it could not be
    /// built; the host runs until it stops or the server is disposed.
    /// </summary>
    public abstract class IpcServerCore : IDisposable
    {
        private readonly TaskCompletionSource<bool> _disposeEvent = new TaskCompletionSource<bool>();
        protected readonly ServiceHostBuilderWrapper.Factory _hostBuilderFactory;
        protected readonly TaskCompletionSource<bool> _serverStarted = new TaskCompletionSource<bool>();

        protected IpcServerCore(ServiceHostBuilderWrapper.Factory hostBuilderFactory)
        {
            _hostBuilderFactory = hostBuilderFactory;
        }

        protected async Task BuildAndRun(IServiceHostBuilder builder)
        {
            ServiceHost host;
            try
            {
                host = builder.Build();
            }
            catch
            {
                _serverStarted.TrySetResult(false);
                throw;
            }

            using (host)
            {
                var run = host.RunAsync();
                _serverStarted.TrySetResult(true);
                await Task.WhenAny(run, _disposeEvent.Task).ConfigureAwait(false);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposeEvent.TrySetResult(true);
                _serverStarted.TrySetResult(false);
            }
        }
    }
}
