/*
 * Launches a server executable, connects to it over a named pipe and proves the connection with a
 * handshake, returning the client proxy or null. CreateProxy may first start the process, then
 * builds a client that carries the callback object and calls Handshake; any exception during the
 * handshake means there is no proxy. The started process is kept in _process. Its Exited event
 * clears it and tells the observer, while ShutDownProxy and Dispose unhook that event and kill the
 * process. Subclasses supply the file name and the arguments.
 */
using System;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.Studio.DataBaseServer.Shared.Ipc
{
    public abstract class IpcFactoryBase<TInterface, TCallbackInterface> : IIpcFactory<TInterface, TCallbackInterface>
        where TInterface : class, IIpcHandshake
        where TCallbackInterface : class
    {
        private readonly TCallbackInterface _callback;

        private readonly IFileSystem _fileSystem;

        private readonly string _friendlyName;

        private readonly IProcessObserver _processObserver;

        /// <summary>
        /// The server process this factory started; it is null when none was started, after the
        /// process exits or after shutdown.
        /// </summary>
        private Process _process;

        /// <summary>
        /// File name or search pattern, looked up next to the executing assembly when CreateProxy
        /// gets no exe path.
        /// </summary>
        protected abstract string AppName { get; }

        /// <summary>How long the client waits for the server's pipe (the server's own request timeout).</summary>
        public static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(30);

        protected IpcFactoryBase(string friendlyName, TCallbackInterface callback, IProcessObserver processObserver, IFileSystem fileSystem)
        {
            _friendlyName = friendlyName;
            _callback = callback;
            _processObserver = processObserver;
            _fileSystem = fileSystem;
        }

        public async Task<TInterface> CreateProxy(string endpoint, string exeLocation = null, bool ownsRemoteProcess = true)
        {
            // With ownsRemoteProcess false, no process is started and the handshake alone decides
            // whether a server is listening.
            if (ownsRemoteProcess && !StartServerApplication(endpoint, exeLocation))
            {
                return null;
            }

            var testProvider = IpcHelpers.BasicIpcServiceProvider();
            var testProxy = new NamedPipeClientBuilder<TInterface, TCallbackInterface>(endpoint, testProvider).CallbackInstance(_callback)
                .RequestTimeout(ConnectTimeout).Build();
            try
            {
                // Only a thrown exception counts as failure here, because the returned bool is not
                // read. ParentProcessId is this process's id only when this factory started the
                // server, and null otherwise.
                await testProxy.Handshake(new Message<HandshakeArgs>(new HandshakeArgs
                {
                    ClientFriendlyName = _friendlyName,
                    ParentProcessId = ownsRemoteProcess ? Process.GetCurrentProcess().Id : null
                }));
            }
            catch (Exception e)
            {
                // No server answered on the pipe: there is no proxy.
                Trace.TraceError(e.ToString());
                return null;
            }

            return testProxy;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void ShutDownProxy()
        {
            if (_process == null) { return; }

            // Unhooking first keeps the kill from raising Process_Exited, so the observer learns
            // only of exits this factory did not cause.
            _process.Exited -= Process_Exited;
            KillProcess();
            _process = null;
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                ShutDownProxy();
            }
        }

        private string DetermineExeLocation()
        {
            var binariesLocation = Assembly.GetExecutingAssembly().Location;
            var directory = _fileSystem.Path.GetDirectoryName(binariesLocation);
            // GetFiles treats AppName as a search pattern and the first match wins; with no match
            // the result is null and StartServerApplication returns false.
            var exeFile = _fileSystem.DirectoryInfo.New(directory).GetFiles(AppName).FirstOrDefault();
            return exeFile?.FullName;
        }

        private void KillProcess()
        {
            try
            {
                _process.Kill();
            }
            catch
            {
                // Ignored
            }
        }

        private void Process_Exited(object sender, EventArgs e)
        {
            _process.Exited -= Process_Exited;
            _process = null;
            _processObserver.HandleProcessTerminated();
        }

        protected abstract string FormatArguments(string endpoint);

        private bool StartServerApplication(string endpoint, string exeLocation)
        {
            var exe = exeLocation ?? DetermineExeLocation();
            if (string.IsNullOrEmpty(exe))
            {
                return false;
            }

            var psi = new ProcessStartInfo(exe)
            {
                Arguments = FormatArguments(endpoint),
                WorkingDirectory = _fileSystem.Path.GetDirectoryName(exe),
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
            };
            _process = Process.Start(psi);
            // Without this, the Exited handler never runs.
            _process.EnableRaisingEvents = true;
            _process.Exited += Process_Exited;

            // A process that has already quit counts as a failed start, and CreateProxy then
            // returns null.
            return !_process.HasExited;
        }
    }
}
