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
        public PublishedProcess Process { get; set; }

        /// <summary>Who asked for the job (the server, the assistant, a trigger...).</summary>
        public string InitiatedBy { get; set; }

        /// <summary>A studio job that runs child jobs under it.</summary>
        public bool IsStudioMasterJob { get; set; }

        public UiPath.Shared.TargetFramework TargetFramework { get; set; }

        /// <summary>The server folder of the process.</summary>
        public long? FolderId { get; set; }

        public string FolderPath { get; set; }

        public System.Collections.Generic.IDictionary<string, object> InputArguments { get; set; }

        /// <summary>The session to run in instead of the process's own setting; null keeps it.</summary>
        public TargetSession? TargetSessionOverride { get; set; }

        /// <summary>Whether the server is told of the job's run.</summary>
        public bool NotifyServer { get; set; } = true;

        public string NameAndId => $"{ProjectName} ({Id})";
    }

    /// <summary>
    /// A process published to the robot, as a job names it: its key, its package (id and version),
    /// the feed that serves it, its name and server folder, and its settings.
    /// </summary>
    public class PublishedProcess
    {
        public string ProcessKey { get; set; }

        public string PackageId { get; set; }

        public string PackageVersion { get; set; }

        public string FeedUrl { get; set; }

        public string ProcessName { get; set; }

        public string ProcessDescription { get; set; }

        /// <summary>The process's input arguments, as the server describes them.</summary>
        public string InputArguments { get; set; }

        public long? FolderId { get; set; }

        public string FolderName { get; set; }

        public string FolderPath { get; set; }

        public ProcessSettings ProcessSettings { get; set; } = new ProcessSettings();

        public UiPath.NuGet.Package ToPackage() => new UiPath.NuGet.Package(PackageId, PackageVersion);
    }

    public class ProcessSettings
    {
        /// <summary>Started by the agent when a new session begins.</summary>
        public bool AutoStartProcess { get; set; }

        /// <summary>Started again whenever it ends.</summary>
        public bool AlwaysRunning { get; set; }
    }

    /// <summary>
    /// An installed process package: its id and version and the folder it was installed to.
    /// </summary>
    public class WorkflowFileInfo
    {
        /// <summary>One constructor, so the IPC's serializer builds the model from its properties' names.</summary>
        public WorkflowFileInfo(string packageId, string version, string directory = null)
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

        private string _status;

        /// <summary>One of <see cref="UiPath.Service.Api.CompletedStatus"/>: faulted when there is an error.</summary>
        public string Status
        {
            get => _status ?? (Error != null ? UiPath.Service.Api.CompletedStatus.Faulted : UiPath.Service.Api.CompletedStatus.Successful);
            set => _status = value;
        }

        /// <summary>The error as the robot's clients get it.</summary>
        public UiPath.Service.Api.Error Exception => Error == null ? null : new UiPath.Service.Api.Error(Error);

        public UiPath.Service.Api.FaultedDetails FaultedDetails { get; set; }

        /// <summary>Where the job was suspended; null for a job that ran to its end.</summary>
        public SuspendedInfo SuspendedInfo { get; set; }

        public System.Collections.Generic.IDictionary<string, object> GetSimpleOutput() =>
            OutputArguments as System.Collections.Generic.Dictionary<string, object> ?? new System.Collections.Generic.Dictionary<string, object>(OutputArguments ?? new System.Collections.Generic.Dictionary<string, object>());

        public string GetSimpleSerializedOutput() => Newtonsoft.Json.JsonConvert.SerializeObject(GetSimpleOutput());

        public static JobResult CanceledResult(Guid jobId, Exception exception) =>
            new JobResult { JobId = jobId, Error = exception, Status = UiPath.Service.Api.CompletedStatus.Canceled };

        public static JobResult CompletedResult(Guid jobId, System.Collections.Generic.IDictionary<string, object> outputArguments) =>
            new JobResult { JobId = jobId, Completed = true, OutputArguments = outputArguments };
    }

    public class SuspendedInfo
    {
        public Guid InstanceId { get; set; }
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
