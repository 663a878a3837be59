using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NLog;
using UiPath.Vision.Hosting.Service;

namespace UiPath.Vision.Hosting
{
    /// <summary>
    /// Starts host processes (the named executable beside this assembly) and hands out proxies to
    /// them, reusing an idle host that still answers a ping before starting a new one.
    /// </summary>
    public class LocalHostClient
    {
        private readonly string _serviceHostProcess;
        private readonly LocalHostConnectionManager _connectionManager = new LocalHostConnectionManager();
        private readonly object _syncObject = new object();

        public LocalHostClient(string serviceHostProcess)
        {
            if (string.IsNullOrWhiteSpace(serviceHostProcess))
                throw new ArgumentNullException(nameof(serviceHostProcess));
            _serviceHostProcess = serviceHostProcess;
        }

        internal HostServiceProxy CreateServiceProxy()
        {
            while (_connectionManager.TryTakeAvailableConnection(out var id))
            {
                var proxy = new LocalHostServiceProxy(id, _connectionManager);
                if (proxy.Ping())
                    return proxy;

                // A host that no longer answers is forgotten rather than handed back.
                proxy.Dispose();
                _connectionManager.UnregisterConnection(id);
            }

            lock (_syncObject)
                return StartHost();
        }

        internal void ReleaseProxy(HostServiceProxy proxy)
        {
            proxy.Dispose();
        }

        private HostServiceProxy StartHost()
        {
            var id = Guid.NewGuid();
            var baseDirectory = Path.GetDirectoryName(typeof(LocalHostClient).Assembly.Location);
            var startInfo = new ProcessStartInfo(Path.Combine(baseDirectory, _serviceHostProcess), $"\"{baseDirectory}\" {id}")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WorkingDirectory = baseDirectory,
            };
            LogManager.GetCurrentClassLogger().Info("Starting host " + startInfo.FileName + " " + startInfo.Arguments);
            var process = Process.Start(startInfo);

            var stopwatch = Stopwatch.StartNew();
            while (stopwatch.Elapsed < ServiceConfig.StartTimeout)
            {
                var proxy = new LocalHostServiceProxy(id, _connectionManager);
                if (proxy.Ping())
                    return proxy;
                proxy.Dispose();
                _connectionManager.UnregisterConnection(id);
                if (process.HasExited)
                    break;
                Thread.Sleep(200);
            }

            throw new InvalidOperationException("Host process " + _serviceHostProcess + " did not start.");
        }
    }
}
