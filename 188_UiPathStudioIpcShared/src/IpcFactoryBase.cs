using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Ipc.Shared
{
    /// <summary>
    /// Starts the helper program (AppName, found beside this assembly unless a location is given)
    /// with the arguments that FormatArguments gives for the endpoint, connects a proxy to it with
    /// the callback and shakes hands; the observer is told when the program exits.
    /// </summary>
    public abstract class IpcFactoryBase<TInterface, TCallbackInterface> : IIpcFactory<TInterface, TCallbackInterface>
        where TInterface : class, IIpcHandshake
        where TCallbackInterface : class
    {
        private readonly TCallbackInterface _callback;
        private readonly string _friendlyName;
        private readonly IProcessObserver _processObserver;
        private readonly IpcFactoryBaseServices _services;

        private IProcess _process;

        protected abstract string AppName { get; }

        /// <summary>The id of the program that this factory started; null while none runs.</summary>
        public int? ProcessId => _process?.Id;

        protected IpcFactoryBase(string friendlyName, TCallbackInterface callback, IProcessObserver processObserver, IpcFactoryBaseServices services)
        {
            _friendlyName = friendlyName;
            _callback = callback;
            _processObserver = processObserver;
            _services = services;
        }

        /// <summary>
        /// Null when the program can't be found or has already exited.
        /// </summary>
        public async Task<TInterface> CreateProxy(string endpoint, string exeLocation = null, bool ownsRemoteProcess = true)
        {
            if (ownsRemoteProcess && !StartServerApplication(endpoint, exeLocation))
            {
                return null;
            }

            var proxy = new NamedPipeClientBuilder<TInterface, TCallbackInterface>(endpoint, IpcHelpers.BasicIpcServiceProvider())
                .CallbackInstance(_callback)
                .Build();
            try
            {
                await proxy.Handshake(new Message<HandshakeArgs>(new HandshakeArgs
                {
                    ClientFriendlyName = _friendlyName,
                    ParentProcessId = ownsRemoteProcess ? Process.GetCurrentProcess().Id : null
                }));
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }

            return proxy;
        }

        public void ShutDownProxy()
        {
            if (_process == null)
            {
                return;
            }

            _process.Exited -= Process_Exited;
            try
            {
                _process.Kill();
            }
            catch
            {
                // The program may have exited in the meantime.
            }

            _process = null;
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
                ShutDownProxy();
            }
        }

        protected abstract string FormatArguments(string endpoint);

        private string DetermineExeLocation()
        {
            var fileSystem = _services.FileSystem;
            var directory = fileSystem.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return fileSystem.DirectoryInfo.New(directory).GetFiles(AppName).FirstOrDefault()?.FullName;
        }

        private void Process_Exited(object sender, EventArgs e)
        {
            var process = _process;
            if (process != null)
            {
                process.Exited -= Process_Exited;
            }

            _process = null;
            _processObserver?.HandleProcessTerminated();
        }

        private bool StartServerApplication(string endpoint, string exeLocation)
        {
            var exe = exeLocation ?? DetermineExeLocation();
            if (string.IsNullOrEmpty(exe) || !_services.FileSystem.File.Exists(exe))
            {
                return false;
            }

            var started = Process.Start(new ProcessStartInfo(exe)
            {
                Arguments = FormatArguments(endpoint),
                WorkingDirectory = _services.FileSystem.Path.GetDirectoryName(exe),
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
            });
            _process = started == null ? null : _services.ProcessService.GetProcessById(started.Id);
            if (_process == null)
            {
                return false;
            }

            _process.EnableRaisingEvents = true;
            _process.Exited += Process_Exited;
            return !started.HasExited;
        }
    }
}
