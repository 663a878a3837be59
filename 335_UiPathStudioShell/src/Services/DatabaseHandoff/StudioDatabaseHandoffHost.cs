/*
 * Hosts a named-pipe IPC server that exposes the lifecycle service and a feature query, and
 * publishes a status record to a memory-mapped file whose path comes from the current process id.
 * Start builds a DI provider and host, runs the host in the background, and once the server
 * reports started creates the status file and writes the current project directory. Project open
 * and close events update that record and republish it. _statusFileSync orders status-file
 * creation against Dispose, which process exit also triggers.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.CoreIpc.NamedPipe;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.DataBaseServer.Shared;
using UiPath.Studio.Interop.Contracts;
using UiPath.Studio.Interop.Services;
using UiPath.Studio.Interop.Shared;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.Shell.Services.DatabaseHandoff;

internal sealed class StudioDatabaseHandoffHost : IpcServerCore, IStudioInteropService
{
    /// <summary>
    /// Set one minute longer than the exclusive access timeout; for example, a ten-minute access
    /// timeout gives an eleven-minute pipe request timeout.
    /// </summary>
    internal static readonly TimeSpan RequestTimeout =
        DataBaseServerUtils.ExclusiveAccessTimeout + TimeSpan.FromMinutes(1);

    private readonly IProjectService _projectService;
    private readonly IProcessService _processService;
    private readonly IAppDomain _appDomain;
    private readonly StudioLifecycleService _lifecycle;
    private readonly StudioStatus _status;
    /// <summary>
    /// Guards _statusFile creation, its disposal and the _disposed flag between Start and Dispose.
    /// </summary>
    private readonly object _statusFileSync = new();
    private MemoryMappedStatusFile _statusFile;
    private bool _disposed;

    /// <summary>
    /// Generated once per instance and used for both the pipe settings and the published status
    /// record.
    /// </summary>
    public string EndpointName { get; } = StudioEndpoints.GeneratePipeName();

    public StudioDatabaseHandoffHost(
        IProjectService projectService,
        IProcessService processService,
        IAppDomain appDomain,
        StudioLifecycleService lifecycle,
        ServiceHostBuilderWrapper.Factory hostBuilderFactory) : base(hostBuilderFactory)
    {
        _projectService = projectService;
        _processService = processService;
        _appDomain = appDomain;
        _lifecycle = lifecycle;
        // The string values match the ExecutionStatus and BackendType enum names; ProjectDirectory
        // starts null and is filled by Start or by project events.
        _status = new StudioStatus
        {
            ActiveToolName = null,
            ProjectDirectory = null,
            BackendType = "Studio",
            BinDirectory = AppContext.BaseDirectory,
            ExecutionStatus = "Available",
            IpcEndpointName = EndpointName,
            Version = typeof(StudioDatabaseHandoffHost).Assembly.GetName().Version?.ToString()
        };

        // Subscribed before Start, so an early project change updates _status, but PublishStatus
        // writes nothing while _statusFile is still null.
        _projectService.ProjectOpened += OnProjectOpened;
        _projectService.ProjectClosed += OnProjectClosed;
        _appDomain.ProcessExit += OnProcessExit;
    }

    public async Task Start()
    {
        try
        {
            var provider = new ServiceCollection()
                .AddIpc()
                .AddLogging()
                .AddSingleton<IStudioLifecycleService>(_lifecycle)
                .AddSingleton<IStudioInteropService>(this)
                .BuildServiceProvider();

            var builder = _hostBuilderFactory(provider)
                .UseNamedPipes(new NamedPipeSettings(EndpointName) { RequestTimeout = RequestTimeout })
                .AddEndpoint(typeof(IStudioLifecycleService), _lifecycle)
                .AddEndpoint(typeof(IStudioInteropService), this);

            // Runs the host without awaiting it; RunHost traces any failure and disposes the
            // provider when the host stops.
            _ = RunHost(builder, provider);

            // When the server start result is false, Start returns without creating a status file.
            if (!await _serverStarted.Task)
                return;

            using var process = _processService.GetCurrentProcess();
            lock (_statusFileSync)
            {
                // Dispose may have run during the await, for example on process exit; a file
                // created after that would never be disposed.
                if (_disposed)
                    return;

                _statusFile = new MemoryMappedStatusFile(StudioEndpoints.GetLifecycleStatusFilePath(process.Id));
                // Read here because a project opened before this point was published while
                // _statusFile was still null.
                _status.ProjectDirectory = _projectService.CurrentProject?.Directory;
                PublishStatus();
            }
        }
        catch (Exception ex)
        {
            Trace.TraceWarning($"Studio database handoff hosting failed: {ex}");
        }
    }

    public Task<string[]> GetFeatures() => Task.FromResult(new[]
    {
        "DatabaseAccessHandoff"
    });

    private async Task RunHost(IServiceHostBuilder builder, ServiceProvider provider)
    {
        try
        {
            await BuildAndRun(builder).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            Trace.TraceWarning($"Studio database handoff endpoint stopped: {ex}");
        }
        finally
        {
            // Disposed only after the host stops or fails, since the host was built on this
            // provider.
            provider.Dispose();
        }
    }

    private void OnProjectOpened(object sender, ProjectEventArgs args)
    {
        _status.ProjectDirectory = args.Project.Directory;
        PublishStatus();
    }

    private void OnProjectClosed(object sender, ProjectEventArgs args)
    {
        _status.ProjectDirectory = null;
        PublishStatus();
    }

    /// <summary>
    /// Process exit disposes the host, which unsubscribes the events and closes the status file.
    /// </summary>
    private void OnProcessExit(object sender, EventArgs args) => Dispose();

    /// <summary>
    /// Does nothing while _statusFile is null, and a write failure is only traced, so neither Start
    /// nor a project event is interrupted.
    /// </summary>
    private void PublishStatus()
    {
        try
        {
            _statusFile?.WriteStatus(_status);
        }
        catch (Exception ex)
        {
            Trace.TraceWarning($"Studio database handoff status failed: {ex}");
        }
    }

    /// <summary>
    /// Under the lock, only the first call unsubscribes and disposes the status file; later calls
    /// return early and so never reach base.Dispose again.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        lock (_statusFileSync)
        {
            if (_disposed)
                return;

            _disposed = true;
            if (disposing)
            {
                _projectService.ProjectOpened -= OnProjectOpened;
                _projectService.ProjectClosed -= OnProjectClosed;
                _appDomain.ProcessExit -= OnProcessExit;
                _statusFile?.Dispose();
            }
        }
        base.Dispose(disposing);
    }
}
