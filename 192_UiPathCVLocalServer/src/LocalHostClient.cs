/*
 * Hands out named-pipe proxies to CV host processes. It either reuses a released host that still
 * answers a ping, or launches the host executable and waits for it to signal readiness through a
 * named mutex. Each host is known by a Guid that names both its pipe endpoint and its mutex.
 * Released hosts go back into the shared connection manager's available set, through ReleaseProxy
 * or by disposing the returned ServiceProxy. Reuse is tried first, outside the lock; only when it
 * yields nothing is a new process started, under the lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;

namespace UiPath.CVLocalServer;

using EndPointAddress = String;

class LocalHostClient : HostClient
{
    private readonly string _serviceHostProcess;

    public LocalHostClient() : this("UiPath.CVLocalServer.Host.exe")
    {
    }

    private readonly object _syncObject = new();
    private readonly LocalHostConnectionManager _connectionManager = new();
    /// <summary>
    /// ReleaseProxy reads this map to find which host Guid to mark available again.
    /// </summary>
    private readonly Dictionary<IHostService, Guid> _proxyGuids = new();//key is the service proxy , value is the service id currently released

    public LocalHostClient(string serviceHostProcess)
    {
        if (string.IsNullOrWhiteSpace(serviceHostProcess))
        {
            throw new ArgumentNullException(nameof(serviceHostProcess));
        }

        _serviceHostProcess = serviceHostProcess;
    }

    /// <summary>
    /// With force set, reuse is skipped and a new host is always started; timeout only bounds the
    /// wait for a newly started host.
    /// </summary>
    internal override async Task<ServiceProxy> CreateServiceProxy(bool force, int timeout, EndPointAddress endPointName = null)
    {
        var value = await TryCreateProxyReusingExistingConnection(force);
        // A reuse hit returns as is; otherwise starting a new host is serialized under the same
        // lock that guards the connection manager.
        lock (_syncObject)
        {
            return value ?? CreateNewProxy(timeout);
        }
    }

    internal override void ReleaseProxy(IHostService proxy)
    {
        lock (_syncObject)
        {
            _connectionManager.RegisterAvailableConnection(_proxyGuids[proxy]);
        }
    }

    private async Task<ServiceProxy> TryCreateProxyReusingExistingConnection(bool force)
    {
        // The loop enumerates an immutable snapshot, so concurrent register or unregister calls
        // replace the set instead of breaking the enumeration.
        if(!force && _connectionManager.AvailableConnections.Any())
        {
            IHostService hostService = null;

            foreach (var proxyId in _connectionManager.AvailableConnections)
            {
                try
                {
                    // _connectionManager mutations may be possible while traversing the available connections
                    lock (_syncObject)
                    {
                        // Another caller may have claimed this id since the snapshot was taken, so
                        // it is checked again under the lock.
                        if (!_connectionManager.AvailableConnections.Contains(proxyId))
                        {
                            continue;
                        }
                        // The id is removed before the ping so no other caller can claim the same
                        // host; if the ping fails it is not added back, which drops that host from
                        // the pool.
                        _connectionManager.UnregisterConnection(proxyId);
                        // The probe client gets a 2-second request timeout so a dead host fails
                        // fast; the proxy actually returned is built without that timeout.
                        hostService = new NamedPipeClientBuilder<IHostService>(ServiceConfig.GetServiceHostEndPointAddress(typeof(IHostService), proxyId))
                                                                .RequestTimeout(TimeSpan.FromSeconds(2))
                                                                .Build();
                    }

                    if (await hostService.Ping())
                    {
                        return new(new NamedPipeClientBuilder<IHostService>(ServiceConfig.GetServiceHostEndPointAddress(typeof(IHostService), proxyId)).Build(), proxyId, _connectionManager);
                    }
                    else
                    {
                        // if an ipc line is constituted but no response is received, shut it down
                        await hostService.Shutdown();
                        hostService = null;
                    }

                }
                catch (Exception ex)
                {
                    // Errors from building or pinging are logged and the loop moves on to the next
                    // available id.
                    Trace.TraceWarning($"Service {proxyId} not available. {ex}");
                    hostService?.Shutdown();
                }
            }
        }

        // Null tells CreateServiceProxy to start a new host.
        return null;
    }

    private ServiceProxy CreateNewProxy(int timeout)
    {
        var hostProcessId = StartHostService(timeout);
        Trace.TraceInformation($"Started new CV service {hostProcessId}");

        return new(new NamedPipeClientBuilder<IHostService>(ServiceConfig.GetServiceHostEndPointAddress(typeof(IHostService), hostProcessId))
            .Build(), hostProcessId, _connectionManager);
    }

    private Guid StartHostService(int timeout)
    {
        // The host executable is looked up in the content folder; a missing file raises
        // DirectoryNotFoundException before any process is started.
        var hostFileName = Path.Combine(ContentFolderResolver.ContentFolder, _serviceHostProcess);
        if (!File.Exists(hostFileName))
        {
            throw new DirectoryNotFoundException("Broker process path not found: " + hostFileName);
        }

        var hostProcessId = Guid.NewGuid();
        // The folders of all loaded non-dynamic assemblies are passed to the host on its command
        // line, so it can find the same dependencies.
        var allAssemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();

        var processDirectories = new List<string>();
        foreach (var assembly in allAssemblies)
        {
            // true if assembly has physical file location
            if (Uri.TryCreate(assembly.Location, UriKind.Absolute, out var assemblyUri))
            {
                // e.g. "file://c:/windows/microsoft.net/framework/v4.0.30319/system.windows.forms.dll"
                processDirectories.Add($"\"{Path.GetDirectoryName(assemblyUri.LocalPath)}\"");
            }
        }

        // Entries are quoted folder strings, so two assemblies from one folder collapse into a
        // single argument.
        processDirectories = processDirectories.Distinct().ToList();

        // The arguments are the quoted base directory (with a space before the closing quote), the
        // host Guid, then each quoted folder, e.g. "C:\app\ " <guid> "C:\app" "C:\lib".
        var args = $"\"{AppDomain.CurrentDomain.BaseDirectory} \" {hostProcessId}";
        args += " " + string.Join(" ", processDirectories);
        var processInfo = new ProcessStartInfo(){
            FileName = hostFileName,
            WorkingDirectory = ContentFolderResolver.BuildFolder,
            Arguments = args,
            WindowStyle = ProcessWindowStyle.Hidden
        };

        // The process is not awaited; readiness is detected only through the mutex below.
        Process.Start(processInfo);
        
        

        if (!WaitForHostService(timeout, hostProcessId))
        {
            throw new TimeoutException($"Error waiting for host service. Timeout: {timeout}");
        }

        return hostProcessId;
    }

    /// <summary>
    /// A timeout of zero or less falls back to 30000 ms. The loop polls every 10 ms for the mutex
    /// named after the Guid, and takes its existence as readiness. The handle is closed at once
    /// because it is opened only to test for the mutex. Any exception is logged and reported as
    /// false.
    /// </summary>
    public static bool WaitForHostService(int timeout, Guid hostProcessId)
    {
        if (timeout <= 0)
        {
            timeout = ServiceConfig.DefaultStartTimeoutMs;
        }

        var syncMutexName = ServiceConfig.GetSyncMutexName(hostProcessId);

        try
        {
            var stopWatch = Stopwatch.StartNew();

            do
            {
                if (Mutex.TryOpenExisting(syncMutexName, out var mutex))
                {
                    mutex.Close();
                    return true;
                }

                Thread.Sleep(10);

            } while (stopWatch.ElapsedMilliseconds < timeout);

            return false;
        }
        catch (Exception ex)
        {
            Trace.TraceError($"Error waiting for host service {hostProcessId}. {ex}");
            return false;
        }
    }
}
