/*
 * Links a serverless client process to the robot service. In multi-job serverless mode, an IPC
 * server on the robot pipe exposes this object as IServerlessClient. Through it the client
 * registers a callback, starts jobs by connecting to Orchestrator with the command's credentials,
 * and kills jobs through the execution manager. When a job ends in single-job mode, the execution
 * manager shuts down. In multi-job mode, a disconnect is requested and the end is reported to the
 * registered callback. Ends reported before any callback exists are queued and replayed by
 * Register.
 */
using System.Threading.Tasks;
using UiPath.Service.Api.Configuration;
using UiPath.Robot.Api.Serverless;
using UiPath.Ipc;
using UiPath.Robot.Core;
using UiPath.Service.Core.Telemetry;
using UiPath.Shared.Threading;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Threading;
using UiPath.Service.Orchestrator;
using UiPath.Service.Core.ExecutionManagement;
using UiPath.Service.Api;
using Trace = System.Diagnostics.Trace;

namespace UiPath.Service.Core.Orchestrator;

public sealed class ServerlessController : ISingleThreadedHostedService, IServerlessController, IServerlessClient
{
    /// <summary>
    /// Job ids that ended while _callback was still null; Register replays and clears them, so a
    /// late-registering client still hears of every end.
    /// </summary>
    private readonly List<Guid> _unnotifiedEndedJobs = new List<Guid>();
    private readonly IServiceProvider _serviceProvider;
    private readonly IOrchestratorController _orchestratorController;
    private readonly IExecutionManager _executionManager;
    private readonly RobotServiceTelemetry _serviceTelemetry;
    private readonly IEnvironment _environment;
    private readonly TaskScheduler _scheduler;
    private IpcServer _ipcServer;
    private IServerlessClientCallback _callback;

    public ServerlessController(
        System.IServiceProvider serviceProvider,
        IOrchestratorController orchestratorController,
        IExecutionManager executionManager,
        RobotServiceTelemetry serviceTelemetry,
        IEnvironment environment,
        TaskScheduler scheduler)
    {
        _serviceProvider = serviceProvider;
        _orchestratorController = orchestratorController;
        _executionManager = executionManager;
        _serviceTelemetry = serviceTelemetry;
        _environment = environment;
        _scheduler = scheduler;
    }

    async Task ISingleThreadedHostedService.StartAsync(CancellationToken ct)
    {
        // Outside multi-job mode no server is created, so _ipcServer stays null.
        if (_environment.UiPathServerlessMultiJob())
        {
            Trace.TraceInformation($"{nameof(ServerlessController)} starting.");
            _ipcServer = Communication.CreateIpcServer(Communication.RobotPipeListener(ServerlessClient.EndpointName), ipcServer =>
            {
                ipcServer.Endpoints = new ContractCollection
                {
                    { typeof(IServerlessClient), this }
                };
                ipcServer.ServiceProvider = _serviceProvider;
                // Incoming IPC calls are scheduled on the injected scheduler and resolve services
                // from the injected provider.
                ipcServer.Scheduler = _scheduler;
            });
            _ipcServer.Start();
            Trace.TraceInformation($"{nameof(ServerlessController)}: Started.");
        }
    }

    async Task ISingleThreadedHostedService.StopAsync(CancellationToken ct)
    {
        Trace.TraceInformation("ServerlessController Shutdown requested!");

        // When the server was never started, the null-conditional falls back to a completed
        // default ValueTask.
        await (_ipcServer?.DisposeAsync() ?? default);

        Trace.TraceInformation("ServerlessController Shutdown complete!");
    }

    public async Task NotifyJobEnded(Guid jobId)
    {
        // In single-job mode the ended job stops the whole execution manager, with no disconnect
        // and no client notification.
        if (!_environment.UiPathServerlessMultiJob())
        {
            Trace.TraceInformation($"{nameof(ServerlessController)}: Serverless job={jobId} ended -> Shutdown.");
            _executionManager.Shutdown();
            return;
        }

        Trace.TraceInformation($"{nameof(ServerlessController)}: Serverless job={jobId} ended -> Disconnect.");
        // The disconnect is requested with DisconnectOnlyIfIdle rather than unconditionally.
        await _orchestratorController.DisconnectFromServer(RunningJobHandling.DisconnectOnlyIfIdle);

        if (_callback is not null)
        {
            await _callback.JobEnded(jobId);
            Trace.TraceInformation($"{nameof(ServerlessController)}: Serverless client notified job={jobId} ended.");
        }
        else
        {
            // Queued here because no client has registered yet.
            _unnotifiedEndedJobs.Add(jobId);
            Trace.TraceError($"{nameof(ServerlessController)}: Cannot notify serverless client about job={jobId} ended because Initialize was not called.");
        }
    }

    public Task<bool> Register(Message message)
    {
        Trace.TraceInformation($"{nameof(ServerlessController)}: Serverless client callback registered.");
        // A later Register replaces the callback, so only the newest client gets notifications.
        _callback = message.Client.GetCallback<IServerlessClientCallback>();
        // ToArray snapshots the queue before Clear runs; with jobs A and B queued, both JobEnded
        // calls start here and the list ends empty. The combined task is not awaited, and its
        // failures are only traced.
        Task.WhenAll(_unnotifiedEndedJobs.ToArray().Select(j => _callback.JobEnded(j))).TraceError();
        _unnotifiedEndedJobs.Clear();
        return Task.FromResult(true);
    }

    public async Task<bool> StartJob(ServerlessStartJobCommand startJobCommand, CancellationToken ct = default)
    {
        Trace.TraceInformation($"{nameof(ServerlessController)}: Starting connection with job={startJobCommand.JobId}.");
        // The telemetry parent operation for the job is created before the connection attempt.
        _serviceTelemetry.CreateNewServerlessJobParentOperation(startJobCommand);

        var connectionInfo = new UiPath.Models.Service.ConnectionInfo(startJobCommand.MachineKey, startJobCommand.OrchestratorUrl, startJobCommand.ClientSecret)
        {
            PreIssuedMachineAccessToken = startJobCommand.PreIssuedMachineAccessToken,
            ApiVersionsOverride = startJobCommand.ApiVersionsOverride,
            ServerlessJobId = startJobCommand.JobId,
            UnattendedUserToken = startJobCommand.UnattendedUserToken,
            DisableSignalR = startJobCommand.DisableSignalR,
            RewriteUrls = startJobCommand.RewriteUrls
        };
        // Any exception from ConnectToServer reaches the IPC caller; true is returned only after
        // the connection completes.
        await _orchestratorController.ConnectToServer(connectionInfo, ct);
        return true;
    }

    public async Task<bool> KillJob(Guid jobId, CancellationToken ct = default)
    {
        Trace.TraceInformation($"{nameof(ServerlessController)}: Kill job={jobId}.");
        // True is returned as soon as the stop is requested, without waiting for the job to end.
        _executionManager.StopJob(jobId, StopStrategy.CancelThenKill);
        return true;
    }
}
