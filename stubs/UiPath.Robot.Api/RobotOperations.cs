// Stand-in for the robot's client API: the operations that the robot's user host serves to the
// API's clients (processes, job runs and stops) and the job status events it sends back, with
// their messages. Written from the user host's calls (part 106), which implements them.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Robot.Api
{
    public interface IRobotOperations
    {
        Task<IReadOnlyCollection<ProcessInfo>> GetProcesses(GetProcessesDto parameters, Message message = null, CancellationToken ct = default);

        /// <summary>Runs the job to its end; a canceled job throws OperationCanceledException, a faulted one JobExecutionException.</summary>
        Task<JobOutput> RunJob(RunJobDto parameters, Message message = null, CancellationToken ct = default);

        Task StopJob(StopJobDto parameters, Message message = null, CancellationToken ct = default);
    }

    public interface IRobotEvents
    {
        Task OnJobStatusChanged(JobStatusChangedDto args);
    }

    /// <summary>A call made for the client process that sends it.</summary>
    public class ClientDto
    {
        public int ClientPid { get; set; }
    }

    public class GetProcessesDto : ClientDto
    {
    }

    public class RunJobDto : ClientDto
    {
        public string ProcessKey { get; set; }

        /// <summary>The job's id; null gives a new one.</summary>
        public Guid? JobId { get; set; }

        public IDictionary<string, object> Arguments { get; set; }
    }

    public class StopJobDto : ClientDto
    {
        public Guid JobId { get; set; }
    }

    public class JobStatusChangedDto
    {
        public JobStatusChangedDto(Guid jobId, string status)
        {
            JobId = jobId;
            Status = status;
        }

        public Guid JobId { get; }

        public string Status { get; }
    }

    /// <summary>The job faulted; the message is the job's error.</summary>
    public class JobExecutionException : Exception
    {
        public JobExecutionException(string message) : base(message)
        {
        }
    }
}
