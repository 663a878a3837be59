// Stand-in for the robot's client API: the processes the robot can start and the runs of their jobs.
// The robot service that the client talks to is not on this machine, so every call fails with
// that reason; callers that need a robot are given their own IRobotClient.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Robot.Api
{
    public interface IRobotClient
    {
        Task<IReadOnlyCollection<ProcessInfo>> GetProcesses(GetProcessesParameters parameters = null);

        /// <summary>Runs the job to its end; a cancelled token stops the job's run.</summary>
        Task<JobOutput> RunJob(Job job, CancellationToken cancellationToken = default);
    }

    public class RobotClient : IRobotClient
    {
        private static Task<T> Unavailable<T>() =>
            Task.FromException<T>(new InvalidOperationException("The robot service is not available on this machine."));

        public Task<IReadOnlyCollection<ProcessInfo>> GetProcesses(GetProcessesParameters parameters = null) =>
            Unavailable<IReadOnlyCollection<ProcessInfo>>();

        public Task<JobOutput> RunJob(Job job, CancellationToken cancellationToken = default) => Unavailable<JobOutput>();

        /// <summary>The robot's access token for the signed-in user (refreshed when asked).</summary>
        public Task<string> GetAccessToken(bool refresh, CancellationToken cancellationToken = default) => Unavailable<string>();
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
