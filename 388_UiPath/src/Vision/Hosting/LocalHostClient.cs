using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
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
        private static readonly TimeSpan PingTimeout = TimeSpan.FromSeconds(1);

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
                if (Answers(proxy))
                    return proxy;

                // A host that no longer answers is forgotten rather than handed back.
                proxy.Dispose();
                _connectionManager.UnregisterConnection(id);
            }

            lock (_syncObject)
                return StartHost();
        }

        /// <summary>
        /// Pings the host, giving up after a second: a connection to a host that is not
        /// listening yet can wait rather than fail.
        /// </summary>
        private static bool Answers(HostServiceProxy proxy)
        {
            var ping = Task.Run(() => proxy.Ping());
            return ping.Wait(PingTimeout) && ping.Result;
        }

        internal void ReleaseProxy(HostServiceProxy proxy)
        {
            proxy.Dispose();
        }

        private HostServiceProxy StartHost()
        {
            var id = Guid.NewGuid();
            // CodeBase, not Location: a shadow copy of this assembly has no host beside it.
            var baseDirectory = Path.GetDirectoryName(new Uri(typeof(LocalHostClient).Assembly.CodeBase).LocalPath);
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
                if (Answers(proxy))
                    return proxy;
                // The unanswered proxy is let go in the background: its connection may still be
                // waiting for a pipe that was not there yet.
                Task.Run(() => proxy.Dispose());
                if (process.HasExited)
                    break;
                Thread.Sleep(200);
            }
            _connectionManager.UnregisterConnection(id);

            throw new InvalidOperationException("Host process " + _serviceHostProcess + " did not start.");
        }
    }
}
