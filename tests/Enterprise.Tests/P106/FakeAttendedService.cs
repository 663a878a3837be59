using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Service.Core;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Service.UserHost;

namespace Enterprise.Tests.P106
{
    /// <summary>
    /// The robot service as the user host's operations see it, without its pipe: a session, the
    /// processes, and jobs that end as the test says.
    /// </summary>
    internal class FakeAttendedService : AttendedServiceProxy
    {
        public OrchestratorInfo Info = new OrchestratorInfo { State = ConnectionState.Connected, LastConnectionSucceeded = true };
        public SessionInfo SessionValue = new SessionInfo();
        public Exception SessionError;
        public List<PublishedProcess> Processes = new List<PublishedProcess>();
        public List<JobModel> Started = new List<JobModel>();
        public List<Guid> Stopped = new List<Guid>();
        public List<PublishedProcess> Installed = new List<PublishedProcess>();
        public List<RunningJobStatus> Running = new List<RunningJobStatus>();
        public Func<JobModel, JobResult> Ending = job => JobResult.CompletedResult(job.Id, new Dictionary<string, object> { ["out"] = 1 });

        public override OrchestratorInfo OrchestratorInfo => Info;
        public override SessionInfo Session => SessionError == null ? SessionValue : null;
        public override IReadOnlyCollection<RunningJobStatus> Jobs => Running;
        public override event Action<OrchestratorInfo> OrchestratorInfoChanged;
        public override event Action<RunningJobStatus> JobStatusUpdated;
        public override event Action<EndedJobStatus> JobCompleted;
        public override event Action EndedCurrentSession;

        public override void RegisterClientProcess(int clientPid)
        {
        }

        public override Task BeginOrUpdateSession(CancellationToken ct = default) =>
            SessionError == null ? Task.CompletedTask : Task.FromException(SessionError);

        public override Task EndSession()
        {
            EndedCurrentSession?.Invoke();
            return Task.CompletedTask;
        }

        public override Task<IReadOnlyCollection<PublishedProcess>> GetProcesses(RefreshMode refreshMode = RefreshMode.None, CancellationToken ct = default) =>
            Task.FromResult<IReadOnlyCollection<PublishedProcess>>(Processes);

        public override Task<PublishedProcess> GetProcessByKey(string processKey, CancellationToken ct = default) =>
            Task.FromResult(Processes.Single(p => p.ProcessKey == processKey));

        public override Task InstallProcess(PublishedProcess process, CancellationToken ct = default)
        {
            Installed.Add(process);
            return Task.CompletedTask;
        }

        /// <summary>The job reports its first status, then ends with the test's result.</summary>
        public override Task StartJob(JobModel jobModel, string password = null)
        {
            Started.Add(jobModel);
            Task.Run(() =>
            {
                JobStatusUpdated?.Invoke(new RunningJobStatus { JobId = jobModel.Id, StatusText = "started", Process = jobModel.Process });
                var result = Ending(jobModel);
                if (result != null)
                    JobCompleted?.Invoke(new EndedJobStatus { JobId = jobModel.Id, Status = result.Status, Result = result, Process = jobModel.Process });
            });
            return Task.CompletedTask;
        }

        /// <summary>The service stops the job, which then ends canceled.</summary>
        public override Task StopJob(Guid jobId)
        {
            Stopped.Add(jobId);
            var canceled = JobResult.CanceledResult(jobId, null);
            Task.Run(() => JobCompleted?.Invoke(new EndedJobStatus { JobId = jobId, Status = canceled.Status, Result = canceled }));
            return Task.CompletedTask;
        }

        public void RaiseInfo(OrchestratorInfo info)
        {
            Info = info;
            OrchestratorInfoChanged?.Invoke(info);
        }

        public static PublishedProcess Process(string key) => new PublishedProcess
        {
            ProcessKey = key, ProcessName = key + " name", PackageId = key + ".pkg", PackageVersion = "1.0.0", FolderPath = "Shared",
        };
    }
}
