// Stand-in for the robot's client API: the processes the robot can start and the runs of their jobs.
// The client calls the robot's user host (part 106) on the user's pipe, over the IPC stand-in: its
// robot operations, with the job statuses sent back during a run, and the user operations for
// tokens. Before each connection the user host named by UIPATH_USER_SERVICE_PATH is started when
// none of it runs.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc.NamedPipe;
using UiPath.Robot.Api.Shared;

namespace UiPath.Robot.Api
{
    public interface IRobotClient
    {
        Task<IReadOnlyCollection<ProcessInfo>> GetProcesses(GetProcessesParameters parameters = null);

        /// <summary>Runs the job to its end; a cancelled token stops the job's run.</summary>
        Task<JobOutput> RunJob(Job job, CancellationToken cancellationToken = default);
    }

    public class RobotClient : IRobotClient, IRobotEvents
    {
        private readonly Dictionary<Guid, Job> _jobs = new Dictionary<Guid, Job>();
        private readonly IRobotOperations _operations;
        private readonly IUserOperations _userOperations;

        public RobotClient()
        {
            var pipeName = PipeUtils.GetPipeName("RobotUserServices");
            var connectTimeout = TimeSpan.FromSeconds(40);
            _operations = new NamedPipeClientBuilder<IRobotOperations, IRobotEvents>(pipeName, null)
                .CallbackInstance(this).OnConnecting(StartUserHost).RequestTimeout(connectTimeout).Build();
            _userOperations = new NamedPipeClientBuilder<IUserOperations>(pipeName)
                .OnConnecting(StartUserHost).RequestTimeout(connectTimeout).Build();
        }

        public Task<IReadOnlyCollection<ProcessInfo>> GetProcesses(GetProcessesParameters parameters = null) =>
            _operations.GetProcesses(new GetProcessesDto { ClientPid = EnvironmentUtils.CurrentProcessId });

        public async Task<JobOutput> RunJob(Job job, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            using (cancellationToken.Register(() => _operations.StopJob(new StopJobDto { ClientPid = EnvironmentUtils.CurrentProcessId, JobId = job.Id })))
            {
                lock (_jobs)
                    _jobs[job.Id] = job;
                try
                {
                    return await _operations.RunJob(new RunJobDto
                    {
                        ClientPid = EnvironmentUtils.CurrentProcessId,
                        ProcessKey = job.ProcessKey,
                        JobId = job.Id,
                        Arguments = job.InputArguments,
                    });
                }
                finally
                {
                    lock (_jobs)
                        _jobs.Remove(job.Id);
                }
            }
        }

        /// <summary>The robot's access token for the signed-in user (refreshed when asked).</summary>
        public Task<string> GetAccessToken(bool refresh, CancellationToken cancellationToken = default) =>
            _userOperations.GetAccessToken(new AccessTokenArgs { ClientPid = EnvironmentUtils.CurrentProcessId, Refresh = refresh }, cancellationToken);

        Task IRobotEvents.OnJobStatusChanged(JobStatusChangedDto args)
        {
            Job job;
            lock (_jobs)
                _jobs.TryGetValue(args.JobId, out job);
            job?.OnStatusChanged(args.Status);
            return Task.CompletedTask;
        }

        private static Task StartUserHost(CancellationToken ct)
        {
            var path = Environment.GetEnvironmentVariable("UIPATH_USER_SERVICE_PATH");
            if (File.Exists(path))
            {
                var running = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(path));
                foreach (var process in running)
                    process.Dispose();
                if (running.Length == 0)
                    Process.Start(path)?.Dispose();
            }
            return Task.CompletedTask;
        }

        /// <summary>The user host's user operations, as far as the client calls them.</summary>
        public interface IUserOperations
        {
            Task<string> GetAccessToken(AccessTokenArgs args, CancellationToken ct = default);
        }

        public class AccessTokenArgs : ClientDto
        {
            public string Scope { get; set; }

            public bool Refresh { get; set; }
        }
    }

    public class GetProcessesParameters
    {
    }

    /// <summary>A process that the robot can start, known by its key.</summary>
    public class ProcessInfo
    {
        public ProcessInfo()
        {
        }

        public ProcessInfo(string key, string name)
        {
            Key = key;
            Name = name;
        }

        public string Key { get; set; }

        public string Name { get; set; }
    }

    /// <summary>One run of a process with its input arguments.</summary>
    public class Job
    {
        public Job(ProcessInfo process)
        {
            Id = Guid.NewGuid();
            ProcessKey = process?.Key;
        }

        public Guid Id { get; }

        public string ProcessKey { get; }

        public IDictionary<string, object> InputArguments { get; set; }

        /// <summary>Raised with each status that the running job reports.</summary>
        public event EventHandler<JobStatusChangedArgs> StatusChanged;

        internal void OnStatusChanged(string status) => StatusChanged?.Invoke(this, new JobStatusChangedArgs(status));
    }

    public class JobStatusChangedArgs : EventArgs
    {
        public JobStatusChangedArgs(string status) => Status = status;

        public string Status { get; }
    }

    /// <summary>The output arguments of a finished job.</summary>
    public class JobOutput
    {
        public JobOutput()
        {
        }

        public JobOutput(IDictionary<string, object> arguments) => Arguments = arguments;

        public IDictionary<string, object> Arguments { get; set; }
    }
}
