/*
 * Wraps a robot client to list processes and run them as jobs, keeping each started job in a
 * concurrent dictionary keyed by job Id so it can be looked up or stopped later. The constructor
 * subscribes the class's own handler to OnStatusChange, and every new job's StatusChanged is
 * routed to that event, so status reports update the tracked RobotJob. StartJob runs the job and
 * records completion, cancellation or error on it. StopProcess finds executing jobs by process key
 * and stops each one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces;
using UiPath.BrowserInvocation.RobotAPI.Listener.Model;
using UiPath.BrowserInvocation.RobotAPI.Listener.Properties;
using UiPath.BrowserInvocation.Shared.Utilities;
using UiPath.Robot.Api;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.Impl
{
    public class RobotProcess : IRobotProcess, IRobotProcessEvents
    {
        readonly IRobotClient _robotClient;
        private readonly ConcurrentDictionary<Guid, RobotJob> _jobs;

        public event EventHandler<JobStatusChangedArgs> OnStatusChange;
        public RobotProcess(IRobotClient robotClient)
        {
            _robotClient = robotClient;
            _jobs = new ConcurrentDictionary<Guid, RobotJob>();
            OnStatusChange += StatusChange;
        }

        /// <summary>
        /// Blocks on the asynchronous client call by reading Result.
        /// </summary>
        public IReadOnlyCollection<ProcessInfo> GetProcesses(GetProcessesParameters parameters = null) => _robotClient.GetProcesses(parameters).Result;

        public RobotJob StartProcess(ProcessInfo process, IDictionary<string, object> arguments = null)
        {
            // StartJob's task is not awaited here, so the tracked job is returned without waiting
            // for the run to finish.
            var job = GetJobModel(process, arguments);
            StartJob(job);
            return job;
        }

        /// <summary>
        /// Returns null for an Id that was never tracked.
        /// </summary>
        public RobotJob GetJob(Guid jobId)
        {
            _jobs.TryGetValue(jobId, out RobotJob job);
            return job;
        }

        public void StopProcess(string processId)
        {
            var jobsToStop = GetExecutingJob(processId);
            if (jobsToStop.IsEmpty())
                throw new ArgumentException("404 - " + Resource.NoRunningProcess, $"processId-{processId}");
            jobsToStop.ForEach(j => StopJob(j));
        }

        private void StatusChange(object sender, JobStatusChangedArgs jobStatusChanged)
        {
            // The sender is treated as a Job. Its status is applied to the tracked job with the
            // same Id and ignored if that job is not tracked.
            var job = sender as Job;
            GetJob(job.Id)?.SetStatus(jobStatusChanged.Status);
        }

        private async Task StartJob(Job job)
        {
            try
            {
                var output = await _robotClient.RunJob(job).ConfigureAwait(false); GetJob(job.Id)?.Completed(output);
            }
            catch (Exception e)
            {
                // A remote exception whose type name is the full name of
                // OperationCanceledException counts as cancellation; every other exception is
                // recorded as an error.
                if ((e  as UiPath.CoreIpc.RemoteException)?.Type == typeof(OperationCanceledException).FullName)
                    GetJob(job.Id)?.Canceled();
                else
                    GetJob(job.Id)?.Errored(e);
            }
        }

        private RobotJob GetJobModel(ProcessInfo process, IDictionary<string, object> arguments = null)
        {
            var job = new RobotJob(process, arguments);
            // The event is wired before the job is added to the dictionary.
            job.StatusChanged += OnStatusChange;
            return _jobs.TryAdd(job.Id, job) ? job : null;
        }

        private List<RobotJob> GetExecutingJob(string processId)
        {
            // Matches jobs in the Executing state whose ProcessKey equals the id by ordinal
            // comparison.
            var jobs = _jobs.Values.Where(j => j.State == System.Activities.ActivityInstanceState.Executing && string.Equals(j.ProcessKey, processId));
            return jobs?.ToList();
        }
        /// <summary>
        /// Calls RunJob with a token that is already cancelled.
        /// </summary>
        private void StopJob(Job job) => _robotClient.RunJob(job, new CancellationToken(true));
    }
}
