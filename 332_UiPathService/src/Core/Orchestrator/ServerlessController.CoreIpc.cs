/*
 * Hosts a named-pipe endpoint through which a serverless client starts jobs, kills jobs and
 * registers a callback to learn when a job has ended. The endpoint exists only when the multi-job
 * feature flag is on. With the flag off, a job ending shuts the execution manager down. With the
 * flag on, a job ending disconnects from Orchestrator and then notifies the registered callback.
 * Ids of jobs that end before any callback exists are queued in a list, and Register delivers them
 * to the callback and empties the list.
 */
using System.Diagnostics;
using UiPath.CoreIpc;
using UiPath.Robot.Api.Models.Serverless;
using UiPath.Robot.Api.Serverless;
using UiPath.Robot.Core;
using UiPath.Service.Api.Configuration;
using UiPath.Service.Api;
using UiPath.Service.Orchestrator;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Service.Core.Telemetry;
using UiPath.Shared.Threading;

namespace UiPath.Service.Core.Orchestrator;

public sealed class ServerlessController : ISingleThreadedHostedService, IServerlessController, IServerlessClient
{
    private readonly IServiceProvider _serviceProvider;
    private readonly IOrchestratorController _orchestratorController;
    private readonly IExecutionManager _executionManager;
    private readonly RobotServiceTelemetry _serviceTelemetry;
    private readonly FeatureFlags _featureFlags;
    /// <summary>
    /// The IPC host's run loop is scheduled on this scheduler.
    /// </summary>
    private readonly TaskScheduler _scheduler;
    /// <summary>
    /// Holds ids of jobs that ended while no callback was registered. Register drains it, so each
    /// queued id is delivered to the first callback that registers.
    /// </summary>
    private readonly List<Guid> _unnotifiedEndedJobs = new List<Guid>();
    private ServiceHost? _serviceHost;
    /// <summary>
    /// Stays null until a client calls Register. A later Register replaces it.
    /// </summary>
    private IServerlessClientCallback? _callback;

    public ServerlessController(
        IServiceProvider serviceProvider,
        IOrchestratorController orchestratorController,
        IExecutionManager executionManager,
        RobotServiceTelemetry serviceTelemetry,
        FeatureFlags featureFlags,
        TaskScheduler scheduler)
    {
        _serviceProvider = serviceProvider;
        _orchestratorController = orchestratorController;
        _executionManager = executionManager;
        _serviceTelemetry = serviceTelemetry;
        _featureFlags = featureFlags;
        _scheduler = scheduler;
    }

    async Task ISingleThreadedHostedService.StartAsync(CancellationToken ct)
    {
        // With the flag off, no host is built and _serviceHost stays null. StopAsync copes with
        // that through its null-conditional dispose.
        if (!_featureFlags.UiPathServerlessMultiJob)
        {
            return;
        }

        var pipe = Api.Communication.RobotPipeSettings(ServerlessClient.EndpointName);

        _serviceHost = new ServiceHostBuilder(_serviceProvider)
            .UseNamedPipes(pipe)
            .AddEndpoint<IServerlessClient, IServerlessClientCallback>(this)
            .Build();

        // The run loop is started but not awaited, so StartAsync returns while the host keeps
        // serving. Faults from the loop are only traced.
        _serviceHost.RunAsync(_scheduler).TraceError();

        Trace.TraceInformation($"{nameof(ServerlessController)}: Started.");
    }

    Task ISingleThreadedHostedService.StopAsync(CancellationToken ct)
    {
        _serviceHost?.Dispose();

        return Task.CompletedTask;
    }

    public async Task NotifyJobEnded(Guid jobId)
    {
        // The flag that decides whether the endpoint was started also decides the job-end
        // behaviour.
        if (!_featureFlags.UiPathServerlessMultiJob)
        {
            Trace.TraceInformation($"{nameof(ServerlessController)}: " + $"Serverless job={jobId} ended -> Shutdown.");

            _executionManager.Shutdown();
        }
        else
        {
            Trace.TraceInformation($"{nameof(ServerlessController)}: " + $"Serverless job={jobId} ended -> Disconnect.");

            // Ends the Orchestrator session, aborting any jobs still running, before the client
            // hears that the job ended.
            await _orchestratorController
                .DisconnectFromServer(RunningJobHandling.Abort);

            if (_callback is not null)
            {
                await _callback.JobEnded(jobId);

                Trace.TraceInformation($"{nameof(ServerlessController)}: " + $"Serverless client notified job={jobId} ended.");
            }
            else
            {
                // Parks the id so that a later Register can still report it.
                _unnotifiedEndedJobs.Add(jobId);

                Trace.TraceError($"{nameof(ServerlessController)}: " + $"Cannot notify serverless client about job={jobId} ended " + "because Initialize was not called.");
            }
        }
    }

    public Task<bool> Register(Message message)
    {
        Trace.TraceInformation($"{nameof(ServerlessController)}: " + $"Serverless client callback registered.");
        _callback = message.GetCallback<IServerlessClientCallback>();

        // ToArray copies the pending ids before the list is cleared on the next line. The combined
        // notification task is not awaited, so Register answers true without waiting for the
        // client to acknowledge.
        Task.WhenAll(_unnotifiedEndedJobs.ToArray().Select(j => _callback.JobEnded(j))).TraceError();
        _unnotifiedEndedJobs.Clear();

        return Task.FromResult(true);
    }

    public async Task<bool> StartJob(ServerlessStartJobCommand startJobCommand, CancellationToken ct = default)
    {
        Trace.TraceInformation($"{nameof(ServerlessController)}: " + $"Starting connection with job={startJobCommand.JobId}.");

        // Make sure we have a parent for the telemetry trace
        _serviceTelemetry.CreateNewParentOperation(startJobCommand.JobId, startJobCommand.TelemetryTraceId, startJobCommand.TelemetrySpanId);

        // Copies the command's credentials, endpoint options and job id into the connection
        // settings. ServerlessJobId ties the connection to this job.
        var connectionInfo = new UiPath.Models.Service.ConnectionInfo(
            startJobCommand.MachineKey,
            startJobCommand.OrchestratorUrl,
            startJobCommand.ClientSecret)
        {
            PreIssuedMachineAccessToken = startJobCommand.PreIssuedMachineAccessToken,
            ApiVersionsOverride = startJobCommand.ApiVersionsOverride,
            ServerlessJobId = startJobCommand.JobId,
            UnattendedUserToken = startJobCommand.UnattendedUserToken,
            DisableSignalR = startJobCommand.DisableSignalR,
            RewriteUrls = startJobCommand.RewriteUrls,
        };

        // Returns true only after the connection completes. A failure propagates to the caller
        // instead of returning false.
        await _orchestratorController.ConnectToServer(connectionInfo, ct);

        return true;
    }

    public async Task<bool> KillJob(Guid jobId, CancellationToken ct = default)
    {
        Trace.TraceInformation($"{nameof(ServerlessController)}: " + $"Kill job={jobId}.");

        // Requests cancellation first and a kill after that, then returns true without waiting for
        // the job to stop.
        _executionManager.StopJob(jobId, StopStrategy.CancelThenKill);

        return true;
    }
}
