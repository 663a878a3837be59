using System.Threading;
using System.Threading.Tasks;
using CommandLine;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Studio.Ipc.Shared.Interfaces;

namespace UiPath.Studio.Ipc.Shared.Services
{
    /// <summary>
    /// Starts the helper program like IpcFactoryBase and connects to the further services that it
    /// hosts on their own pipes.
    /// </summary>
    public abstract class MultiServiceIpcFactoryBase<TService, TCallback> : IpcFactoryBase<TService, TCallback>, IMultiServiceIpcFactory<TService, TCallback>
        where TService : class, IIpcHandshake
        where TCallback : class
    {
        protected MultiServiceIpcFactoryBase(string friendlyName, TCallback callback, IProcessObserver processObserver, IpcFactoryBaseServices services)
            : base(friendlyName, callback, processObserver, services)
        {
        }

        /// <summary>
        /// The helper program takes the endpoint and this process's UI culture as options.
        /// </summary>
        protected override string FormatArguments(string endpoint) =>
            Parser.Default.FormatCommandLine(new BaseCliOptions { Culture = Thread.CurrentThread.CurrentUICulture.Name, Endpoint = endpoint });

        public Task<T> ConnectService<T>(string endpoint) where T : class
        {
            return Task.FromResult(new NamedPipeClientBuilder<T>(endpoint).Build());
        }
    }
}
