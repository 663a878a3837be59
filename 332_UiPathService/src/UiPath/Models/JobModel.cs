using System;

namespace UiPath.Models
{
    /// <summary>
    /// A job as the service hands it to an executor.
    /// </summary>
    public class JobModel
    {
        public Guid Id { get; set; }

        public string ProjectName { get; set; }

        public WorkflowFileInfo WorkflowFile { get; set; }

        /// <summary>The process the job runs; null for a job that names no process.</summary>
        public ProcessModel Process { get; set; }

        /// <summary>Who asked for the job (the server, the assistant, a trigger...).</summary>
        public string InitiatedBy { get; set; }

        /// <summary>A studio job that runs child jobs under it.</summary>
        public bool IsStudioMasterJob { get; set; }

        public UiPath.Shared.TargetFramework TargetFramework { get; set; }

        public string NameAndId => $"{ProjectName} ({Id})";
    }

    /// <summary>
    /// A process as a job names it: its key, its package (id and version) and the feed that serves it.
    /// </summary>
    public class ProcessModel
    {
        public string ProcessKey { get; set; }

        public string PackageId { get; set; }

        public string PackageVersion { get; set; }

        public string FeedUrl { get; set; }
    }

    /// <summary>
    /// An installed process package: its id and version and the folder it was installed to.
    /// </summary>
    public class WorkflowFileInfo
    {
        public WorkflowFileInfo(string packageId, string version, string directory)
        {
            PackageId = packageId;
            Version = version;
            Directory = directory;
        }

        public string PackageId { get; }
        public string Version { get; }
        public string Directory { get; }
    }

    /// <summary>
    /// How a job's executor ended: the job's id, whether it completed, its output arguments and
    /// its error.
    /// </summary>
    public class JobResult
    {
        public Guid JobId { get; set; }
        public bool Completed { get; set; }
        public System.Collections.Generic.IDictionary<string, object> OutputArguments { get; set; }
        public Exception Error { get; set; }

        public static JobResult CompletedResult(Guid jobId, System.Collections.Generic.IDictionary<string, object> outputArguments) =>
            new JobResult { JobId = jobId, Completed = true, OutputArguments = outputArguments };
    }

    /// <summary>
    /// The service's side of the executor connection.
    /// </summary>
    public interface IExecutorContract
    {
    }

    /// <summary>
    /// What the service asks of a running executor.
    /// </summary>
    public interface IExecutorContractCallback
    {
        System.Threading.Tasks.Task Cancel();
        System.Threading.Tasks.Task<bool> Pause();
        System.Threading.Tasks.Task<bool> Resume();
        System.Threading.Tasks.Task SignalStop();
    }
}
