/*
 * Connects the attended service proxy to the registered agent clients. StartAsync subscribes to
 * proxy events, and each handler forwards job events or runs a full update, but only while at
 * least one client is bound. A full update (UpdateAll) runs in a fixed order: SkipUpdate compares
 * orchestrator snapshots, UpdateSession turns the session result or exception into a robot status,
 * and UpdateProcesses publishes the process list and may auto-install or auto-start processes. Two
 * pieces of state are shared across calls: the last orchestrator snapshot, and the set of process
 * keys that are installing, which the process list reports as Installing.
 */
using System.Threading.Tasks;
using UiPath.Service.Core;
using UiPath.Service.Api;
using UiPath.CoreIpc;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Threading;
using UiPath.Service.Orchestrator.Interfaces;

namespace UiPath.Service.UserHost;
using UiPath.Service.Core.Utils;
using UiPath.Shared;
using UiPath.Shared.Threading;
using Microsoft.Extensions.Hosting;
using UiPath.Robot.Core;
using UiPath.Models;
using static UiPath.Service.Api.Communication.Settings;

public class AgentOperations : IAgentOperations, ISingleThreadedHostedService
{
    private readonly AttendedServiceProxy _proxy;
    private readonly Callbacks<IAgentEvents> _agent = new();
    private readonly ProjectCache _projectCache;
    /// <summary>
    /// Snapshot that SkipUpdate records on each call and compares with the next one. RefreshStatus
    /// sets it to null when TryRegister succeeds, so the next update sees a state change.
    /// </summary>
    private OrchestratorInfo _previousOrchestratorInfo;
    /// <summary>
    /// Process keys added only while InstallProcess runs. GetInstallationState reports these
    /// processes as Installing unless the project cache already lists them as installed.
    /// </summary>
    private readonly HashSet<string> _installingProcesses = new();

    public AgentOperations(AttendedServiceProxy attended, ProjectCache projectCache)
    {
        _proxy = attended;
        _projectCache = projectCache;
    }

    async Task ISingleThreadedHostedService.StartAsync(CancellationToken cancellationToken)
    {
        // Each handler goes through WhenBound, so nothing is emitted and no update runs before a
        // client registers. The updates from the last two handlers are not awaited, and their
        // errors are only traced.
        _proxy.JobCompleted += status => WhenBound(() => EmitJobCompleted(status));
        _proxy.JobStatusUpdated += status => WhenBound(() => EmitJobStatusChanged(status));
        _proxy.OrchestratorInfoChanged += _ => WhenBound(() => UpdateAll().TraceError());
        _proxy.EndedCurrentSession += () => WhenBound(() => UpdateAll().TraceError());
    }

    Task ISingleThreadedHostedService.StopAsync(CancellationToken cancellationToken)
    {
        return Task.CompletedTask;
    }

    public async Task RefreshStatus(RefreshStatusParameters parameters)
    {
        _proxy.RegisterClientProcess(parameters.ClientPid);
        
        // When TryRegister returns true, the snapshot is cleared and every current job is
        // replayed, so clients receive the present job states before the update.
        if (_agent.TryRegister(parameters, out var context))
        {
            _previousOrchestratorInfo = null;
            foreach (var status in _proxy.Jobs)
            {
                EmitJobStatusChanged(status);
            }
        }
        
        // Runs whether or not registration succeeded. ForceProcessListUpdate both forces the
        // refresh and enables auto-install.
        await UpdateAll(parameters.ForceProcessListUpdate);
    }

    private async Task UpdateAll(bool forceProcessRefresh = false)
    {
        if (SkipUpdate())
        {
            return;
        }
            
        await UpdateSession();
        // This is false when there is no session. For example, a new session without force calls
        // UpdateProcesses(false, true, true): a normal refresh with auto-install and auto-start. A
        // forced refresh of an old session calls (true, true, false).
        var autoInstall = _proxy.Session?.IsNewSession == true;
        await UpdateProcesses(forceProcessRefresh, forceProcessRefresh || autoInstall, autoInstall);
    }

    private bool SkipUpdate()
    {
        var previous = _previousOrchestratorInfo;
        var current = _proxy.OrchestratorInfo;
        // The snapshot is stored before the checks, so the next call compares against this one
        // even when the update is skipped.
        _previousOrchestratorInfo = current;
        // Skips the update when the previous snapshot was Connected with a failed last connection
        // and the current one succeeded.
        if (previous?.State == ConnectionState.Connected &&
            !previous.LastConnectionSucceeded &&
            current.LastConnectionSucceeded)
        {
            return true;
        }

        // A null previous snapshot counts as a changed state, so the first update after
        // registration emits Connecting if the current info is connected.
        if (previous?.State != current.State && AttendedServiceProxyUtils.Connected(current))
        {
            EmitStatus(RobotStatus.Connecting);
        }
        
        return false;
    }
        
    private async Task UpdateSession()
    {
        try
        {
            // Any exception becomes a robot status rather than propagating, so UpdateAll still
            // goes on to publish the process list.
            await _proxy.BeginOrUpdateSession();
            HandleConnectionResult();
        }
        catch(Exception ex)
        {
            HandleBeginSessionException(ex);
        }
    }

    private async Task UpdateProcesses(bool force = false, bool autoInstall = false, bool autoStart = false)
    {
        var mode = force ? RefreshMode.Force : RefreshMode.Normal;
        var processes = await _proxy.GetProcesses(mode);
        // The installed set is computed once from the project cache. GetInstallationState and
        // AutoInstall (through Except) both use this snapshot, matching processes by
        // PublishedProcess equality.
        var installed = processes.Where(p => _projectCache.IsInstalled(p.ToPackage())).ToHashSet();
        // The list is sorted by process name and paired with each process's installation state
        // before it is sent to all clients.
        var mapped = processes.OrderBy(p => p.ProcessName)
            .Select(p => new LocalProcessInformation(p.ToApiProcess(), GetInstallationState(p))).ToArray();
        _agent.Invoke(c => c.OnProcessListUpdated(new ProcessListUpdatedArgs(mapped)));
        // Neither task is awaited, so UpdateProcesses returns once the list is sent, and install
        // or start failures are only traced.
        AutoInstall().TraceError();
        AutoStart().TraceError();

        async Task AutoInstall()
        {
            // Needs both the caller's flag and the session's AutoInstall setting.
            if (!autoInstall || !_proxy.Session.AutoInstall)
            {
                return;
            }

            
            // Installs one process at a time and stops as soon as the orchestrator is no longer
            // Connected. Each install gets its own InstallPackageTimeout token, and a failure is
            // traced before the loop moves to the next process.
            foreach (var process in processes.Except(installed))
            {
                if (_proxy.OrchestratorInfo.State != ConnectionState.Connected)
                {
                    break;
                }

                using var cts = new CancellationTokenSource(InstallPackageTimeout);
                try
                {
                    _ = await InstallProcess(new InstallProcessParameters(process.ProcessKey), cts.Token);
                }
                catch(Exception ex)
                {
                    UiPath.Shared.ExceptionMethods.Trace(ex);
                }
            }
        }

        async Task AutoStart()
        {
            if (!autoStart)
            {
                return;
            }
            
            // Only processes flagged AutoStartProcess that have no job in the proxy's Jobs with
            // the same process key.
            var toStart = processes
                .Where(p => p.ProcessSettings.AutoStartProcess && !HasRunningJob(p));
            foreach (var process in toStart)
            {
                try
                {
                    await StartAgentJob(new StartJobParameters(process.ProcessKey));
                }
                catch (Exception ex)
                {
                    UiPath.Shared.ExceptionMethods.Trace(ex);
                }
            }
        }

        bool HasRunningJob(PublishedProcess process) =>
            _proxy.Jobs.Any(j => j.Process?.ProcessKey == process.ProcessKey);

        // Installed takes precedence over Installing, and anything else is NotInstalled.
        ProcessInstallationState GetInstallationState(PublishedProcess process) =>
            installed.Contains(process) ? ProcessInstallationState.Installed
            : _installingProcesses.Contains(process.ProcessKey) ? ProcessInstallationState.Installing
            : ProcessInstallationState.NotInstalled;
    }

    public async Task<bool> InstallProcess(InstallProcessParameters parameters, CancellationToken ct)
    {
        var processKey = parameters.ProcessKey;
        // The lookup happens before the try block, so a failed lookup never touches the installing
        // set.
        var process = await _proxy.GetProcessByKey(processKey);
        try
        {
            // The key is added before the first UpdateProcesses so clients see Installing. These
            // calls use the default arguments, so they neither auto-install nor recurse.
            _installingProcesses.Add(processKey);
            await UpdateProcesses();
            await _proxy.InstallProcess(process, ct);
        }
        finally
        {
            // The finally block removes the key and republishes the list even when the install
            // throws or is cancelled. The exception then propagates, so true is returned only on
            // success.
            _installingProcesses.Remove(processKey);
            await UpdateProcesses();
        }
        return true;
    }

    public async Task<ProjectDetails> GetProjectDetails(GetProjectDetailsParameters parameters, CancellationToken ct)
    {
        var process = await _proxy.GetProcessByKey(parameters.ProcessKey, ct);
        // Details come from the local project cache for the resolved process's package.
        return _projectCache.GetProjectDetails(process.ToPackage());
    }

    public async Task<JobData> StartAgentJob(StartJobParameters parameters)
    {
        var process = await _proxy.GetProcessByKey(parameters.ProcessKey);
        // The job is marked as initiated by JobSource.Agent. The returned JobData carries the job
        // model's Id, which is freshly generated here.
        var job = BuildJobModelForProcess(process, JobSource.Agent, input: parameters.Arguments, targetSessionOverride: parameters.TargetSessionOverride);
        await _proxy.StartJob(job);
        return new JobData(job.Process.ToApiProcess(), job.Process.ProcessName, job.Id);
    }

    /// <summary>
    /// A new Guid is used unless jobId is given. WorkflowFile is built from the package id and
    /// version.
    /// </summary>
    public static JobModel BuildJobModelForProcess(PublishedProcess process, string initiatedBy, Guid? jobId = default, IDictionary<string, object> input = null, TargetSession? targetSessionOverride = default)
        => new ()
        {
            Id = jobId ?? Guid.NewGuid(),
            Process = process,
            ProjectName = process.ProcessName,
            FolderId = process.FolderId,
            FolderPath = process.FolderPath,
            InputArguments = input,
            WorkflowFile = new (process.PackageId, process.PackageVersion),
            InitiatedBy = initiatedBy,
            TargetSessionOverride = targetSessionOverride,
        };

    public async Task<bool> StopJob(StopJobParameters parameters)
    {
        // Returns true once the proxy call completes, and proxy exceptions propagate to the
        // caller.
        await _proxy.StopJob(parameters.JobIdentifier);
        return true;
    }

    public Task PauseJob(PauseJobParameters parameters)
    {
        return _proxy.PauseJob(parameters.JobIdentifier);
    }

    public Task ResumeJob(ResumeJobParameters parameters)
    {
        return _proxy.ResumeJob(parameters.JobIdentifier);
    }

    private void EmitStatus(RobotStatus status, string details = null)
    {
        // The optional details text goes into LogInError.
        _agent.Invoke(c => c.OnRobotStatusChanged(new RobotStatusChangedEventArgs(status){LogInError = details}));
    }

    private void EmitJobCompleted(EndedJobStatus status) =>
        _agent.Invoke(c => c.OnJobCompleted(status.ToApiJobCompleted()));


    private void EmitJobStatusChanged(RunningJobStatus status) =>
        _agent.Invoke(c => c.OnJobStatusChanged(status.ToApiJobStatusChanged()));

    private void WhenBound(System.Action action)
    {
        // Runs the action only if the callback list has at least one registered client.
        if (_agent.Any())
        {
            action();
        }
    }

    private void HandleConnectionResult()
    {
        var orchestratorInfo = _proxy.OrchestratorInfo;

        // Status order: offline info gives Offline; otherwise a successful last connection gives
        // Running; anything else gives Paused.
        if (AttendedServiceProxyUtils.Offline(orchestratorInfo))
        {
            EmitStatus(RobotStatus.Offline);
        }
        else if (orchestratorInfo.LastConnectionSucceeded)
        {
            EmitStatus(RobotStatus.Running);
        }
        else
        {
            EmitStatus(RobotStatus.Paused);
        }
    }

    private void HandleBeginSessionException(Exception ex)
    {
        // An IOException gives Stopped. A RemoteException recognized as a no-user-session error
        // gives NoProcesses with its message. Any other exception gives Paused.
        if(ex is System.IO.IOException)
        {
            EmitStatus(RobotStatus.Stopped);
        }
        else if(ex is RemoteException remote && AttendedServiceProxyUtils.IsNoUserSessionException(remote))
        {
            EmitStatus(RobotStatus.NoProcesses, ex.Message);
        }
        else
        {
            EmitStatus(RobotStatus.Paused);
        }
    }
}
