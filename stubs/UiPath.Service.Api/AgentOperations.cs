// Stand-in for the robot service's client API: the operations that the tray agent calls on the
// robot service (status refresh, process installs, jobs), the events the service sends back to it,
// and their messages, written from the agent's calls (part 442). The robot service implements the
// operations; nothing here answers them.
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models;

namespace UiPath.Service.Api
{
    public interface IAgentOperations
    {
        /// <summary>Asks for the robot's status and process list, which come back as events.</summary>
        Task RefreshStatus(RefreshStatusParameters parameters);

        Task<bool> InstallProcess(InstallProcessParameters parameters, CancellationToken ct = default);

        Task<JobData> StartAgentJob(StartJobParameters parameters);

        Task<bool> StopJob(StopJobParameters parameters);

        Task PauseJob(PauseJobParameters parameters);

        Task ResumeJob(ResumeJobParameters parameters);

        Task<ProjectDetails> GetProjectDetails(GetProjectDetailsParameters parameters, CancellationToken ct = default);
    }

    /// <summary>The service's calls back to the agent.</summary>
    public interface IAgentEvents
    {
        Task OnJobCompleted(JobCompletedEventArgs args);

        Task OnJobStatusChanged(JobStatusChangedEventArgs args);

        Task OnProcessListUpdated(ProcessListUpdatedArgs args);

        Task OnRobotStatusChanged(RobotStatusChangedEventArgs args);
    }

    /// <summary>
    /// Also registers the caller's callback, which then receives the service's events.
    /// </summary>
    public class RefreshStatusParameters : ClientProcessMessage
    {
        /// <summary>Asks the service to read the process list from the server again.</summary>
        public bool ForceProcessListUpdate { get; set; }
    }

    public class ProcessKeyParameters
    {
        public ProcessKeyParameters(string processKey) => ProcessKey = processKey;

        public string ProcessKey { get; }
    }

    public class InstallProcessParameters : ProcessKeyParameters
    {
        public InstallProcessParameters(string processKey) : base(processKey) { }
    }

    public class GetProjectDetailsParameters : ProcessKeyParameters
    {
        public GetProjectDetailsParameters(string processKey) : base(processKey) { }
    }

    public class StartJobParameters : ProcessKeyParameters
    {
        public StartJobParameters(string processKey) : base(processKey) { }

        /// <summary>The session to run in instead of the process's own setting; null keeps it.</summary>
        public TargetSession? TargetSessionOverride { get; set; }

        /// <summary>The job's input arguments; null gives none.</summary>
        public System.Collections.Generic.IDictionary<string, object> Arguments { get; set; }
    }

    public class JobParameters
    {
        public JobParameters(Guid jobIdentifier) => JobIdentifier = jobIdentifier;

        public Guid JobIdentifier { get; }
    }

    public class StopJobParameters : JobParameters
    {
        public StopJobParameters(Guid jobIdentifier) : base(jobIdentifier) { }
    }

    public class PauseJobParameters : JobParameters
    {
        public PauseJobParameters(Guid jobIdentifier) : base(jobIdentifier) { }
    }

    public class ResumeJobParameters : JobParameters
    {
        public ResumeJobParameters(Guid jobIdentifier) : base(jobIdentifier) { }
    }

    /// <summary>A process published to the robot.</summary>
    public class ProcessData
    {
        /// <summary>One constructor, which the pipe's serializer also uses.</summary>
        public ProcessData(string name, string version, string key, string folderName = null, string folderPath = null,
            string description = null, string inputArguments = null, bool alwaysRunning = false)
        {
            Name = name;
            Version = version;
            Key = key;
            FolderName = folderName;
            FolderPath = folderPath;
            Description = description;
            InputArguments = inputArguments;
            AlwaysRunning = alwaysRunning;
        }

        public string Name { get; }
        public string Version { get; }
        public string Key { get; }
        public string FolderName { get; }
        public string FolderPath { get; }
        public string Description { get; }
        /// <summary>The process's input arguments, as the server describes them.</summary>
        public string InputArguments { get; }
        /// <summary>Started again whenever it ends.</summary>
        public bool AlwaysRunning { get; }
    }

    public enum ProcessInstallationState
    {
        NotInstalled,
        Downloading,
        NeedsUpdate,
        Ready,
        UpToDate,
        /// <summary>The user host's names (part 106): installing is downloading, installed is up to date.</summary>
        Installing = Downloading,
        Installed = UpToDate,
    }

    public class LocalProcessInformation
    {
        public LocalProcessInformation(ProcessData process, ProcessInstallationState installationState)
        {
            Process = process;
            InstallationState = installationState;
        }

        public ProcessData Process { get; }
        public ProcessInstallationState InstallationState { get; }
    }

    public class ProcessListUpdatedArgs
    {
        public ProcessListUpdatedArgs(LocalProcessInformation[] processes) => Processes = processes;

        public LocalProcessInformation[] Processes { get; }
    }

    /// <summary>A job of the robot; two values with the same identifier are the same job.</summary>
    public class JobData : IEquatable<JobData>
    {
        public JobData(ProcessData process, string displayName, Guid identifier)
        {
            Process = process;
            DisplayName = displayName;
            Identifier = identifier;
        }

        public ProcessData Process { get; }
        public string DisplayName { get; }
        public Guid Identifier { get; }

        public bool Equals(JobData other) => other is object && Identifier == other.Identifier;

        public override bool Equals(object obj) => Equals(obj as JobData);

        public override int GetHashCode() => Identifier.GetHashCode();

        public static bool operator ==(JobData left, JobData right) => left is null ? right is null : left.Equals(right);

        public static bool operator !=(JobData left, JobData right) => !(left == right);
    }

    public enum JobStatus
    {
        Running,
        Paused,
        Stopping,
        /// <summary>The user host's name (part 106) of a job that runs, not paused.</summary>
        Normal = Running,
    }

    /// <summary>Whether a job runs with the user's desktop in front of it.</summary>
    public enum ForegroundStatus
    {
        None,
        Running,
    }

    public class ProjectSettings
    {
        public ProjectSettings(bool pausable) => Pausable = pausable;

        public bool Pausable { get; }
    }

    public class ProjectDetails
    {
        public ProjectDetails()
        {
        }

        public ProjectDetails(InputArgumentSchema[] inputArguments, bool readyForPiP, TargetSession startSession)
        {
            InputArguments = inputArguments;
            ReadyForPiP = readyForPiP;
            StartSession = startSession;
        }

        public InputArgumentSchema[] InputArguments { get; set; }
        /// <summary>The project was checked to run in the picture-in-picture session.</summary>
        public bool ReadyForPiP { get; set; }
        /// <summary>The session its jobs start in.</summary>
        public TargetSession StartSession { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
    }

    public class JobStatusChangedEventArgs
    {
        public JobData Job { get; set; }
        public JobStatus Status { get; set; }
        public string StatusText { get; set; }
        public ForegroundStatus ForegroundStatus { get; set; }
        /// <summary>Null when the job's project is not known.</summary>
        public ProjectSettings ProjectSettings { get; set; }
    }

    public class JobCompletedEventArgs
    {
        public JobData Job { get; set; }
        /// <summary>One of <see cref="CompletedStatus"/>.</summary>
        public string Status { get; set; }
        /// <summary>Why the job failed; null when it did not.</summary>
        public Error Exception { get; set; }
    }

    public enum RobotStatus
    {
        NotAvailable,
        Disconnected,
        Connecting,
        Licensed,
        ConnectionFailed,
        Unlicensed,
        /// <summary>The user host's names (part 106) of the same states.</summary>
        Offline = Disconnected,
        Running = Licensed,
        Paused = ConnectionFailed,
        Stopped = NotAvailable,
        NoProcesses = Unlicensed,
    }

    public class RobotStatusChangedEventArgs
    {
        public RobotStatusChangedEventArgs(RobotStatus status) => Status = status;

        public RobotStatus Status { get; }
        /// <summary>Why the robot could not sign in, for an unlicensed robot.</summary>
        public string LogInError { get; set; }
    }

    public class ConnectToServerParameters
    {
        public ConnectToServerParameters(string orchestratorUrl, string machineKey)
        {
            OrchestratorUrl = orchestratorUrl;
            MachineKey = machineKey;
        }

        public string OrchestratorUrl { get; }
        public string MachineKey { get; }
    }

    public class SetValueParameters<T>
    {
        public SetValueParameters(T value) => Value = value;

        public T Value { get; }
    }
}

namespace UiPath.Models
{
    /// <summary>
    /// The session a process or job runs in: the names that part 106's callers use for processes
    /// (console, background, the user's child session), and those of a job's override (the
    /// current session, a new one, the child session).
    /// </summary>
    public enum TargetSession
    {
        Console,
        Background,
        UserChildSession,
        Current,
        New,
        Child,
    }
}
