/*
 * Serves the public robot API by passing process listing, job runs and job stops to the attended
 * service proxy. Listing and running first register the calling process and start or refresh its
 * session. Job status changes go back to the caller through the callback built from its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Models;
using UiPath.Robot.Api;
using UiPath.Service.Core;
using UiPath.Shared;

namespace UiPath.Service.UserHost
{
    public class PublicRobotOperations : IRobotOperations
    {
        private readonly AttendedServiceProxy _proxy;

        public PublicRobotOperations(AttendedServiceProxy attended)
        {
            _proxy = attended;
        }

        /// <summary>
        /// Runs before listing processes and running jobs; StopJob skips it.
        /// </summary>
        async Task Prepare(int clientPid, CancellationToken ct)
        {
            _proxy.RegisterClientProcess(clientPid);
            await _proxy.BeginOrUpdateSession(ct);
        }

        async Task<IReadOnlyCollection<ProcessInfo>> IRobotOperations.GetProcesses(GetProcessesDto parameters, Message message, CancellationToken ct)
        {
            await Prepare(parameters.ClientPid, ct);
            // Uses the cached process list rather than forcing a refresh.
            var processes = await _proxy.GetProcesses(RefreshMode.UseCache, ct);
            return processes.Select(p => ApiProcess(p)).ToArray();
        }

        async Task<JobOutput> IRobotOperations.RunJob(RunJobDto parameters, Message message, CancellationToken ct)
        {
            await Prepare(parameters.ClientPid, ct);
            var process = await _proxy.GetProcessByKey(parameters.ProcessKey, ct);
            var source = JobSource.API;
            var job = AgentOperations.BuildJobModelForProcess(process, source, parameters.JobId, parameters.Arguments?.ToDictionary());
            var callback = new Callback<IRobotEvents>(message);
            // Each status update is forwarded to the caller as an OnJobStatusChanged event.
            var result = await AttendedServiceProxyUtils.RunJob(_proxy, job, onJobStatusUpdated: status => callback.Invoke(c => c.OnJobStatusChanged(new JobStatusChangedDto(status.JobId, status.StatusText))), ct: ct);
            // Pending status callbacks are flushed before the result is returned.
            await callback.FlushAsync();
            // A cancelled job surfaces as OperationCanceledException, and a faulted one as
            // JobExecutionException carrying the job's exception; only other statuses produce
            // output.
            if (result.Status == Api.CompletedStatus.Canceled) throw new OperationCanceledException();
            if (result.Status == Api.CompletedStatus.Faulted) throw new JobExecutionException(result.Exception);
            return new JobOutput((Dictionary<string, object>)result.GetSimpleOutput());
        }

        Task IRobotOperations.StopJob(StopJobDto parameters, Message message, CancellationToken ct)
        {
            return _proxy.StopJob(parameters.JobId);
        }

        private static ProcessInfo ApiProcess(PublishedProcess process) => new ProcessInfo(process.ProcessKey, process.ProcessName);
    }
}
