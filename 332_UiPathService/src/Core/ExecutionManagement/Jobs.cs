using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Service.Api.Configuration;
using UiPath.Shared;

namespace UiPath.Service.Core
{
    /// <summary>
    /// The jobs that run on this robot.
    /// </summary>
    public interface IRunningJobs
    {
        IReadOnlyCollection<IJob> GetAllJobs();

        List<RunningJobStatus> GetRunningJobs(UserIdentity userIdentity);

        JobStatus GetJobStatus(Guid jobId);
    }

    /// <summary>
    /// Starts, stops, pauses and resumes the robot's jobs, and stops them all when the service ends.
    /// </summary>
    public interface IExecutionManager : IRunningJobs
    {
        bool AcceptNewJobs { get; set; }

        event EventHandler<StartJobArgs> JobStarting;

        event AsyncEventHandler<ShutdownEventArgs> OnShutdownEnd;

        IJob GetJob(Guid jobId);

        void StartJob(StartJobArgs args);

        void StopJob(Guid jobId, StopStrategy strategy);

        Task PauseJob(Guid jobId);

        Task ResumeJob(Guid jobId);

        Task HandleRunningJobs(RunningJobHandling jobHandling, CancellationToken ct = default);

        PersistenceFile OpenPersistenceFile(Guid jobId, Guid instanceId, bool create);

        void RemovePersistenceFile(Guid instanceId);

        void Shutdown();
    }

    public enum StopStrategy
    {
        /// <summary>The workflow is asked to stop at its next stop point.</summary>
        SoftStop,
        /// <summary>The workflow is cancelled; the executor is killed when it does not end.</summary>
        CancelThenKill,
        Kill,
    }

    public enum JobState
    {
        Pending,
        Running,
        Paused,
        Successful,
        Faulted,
        Stopped,
    }

    /// <summary>
    /// A job's state as the service reports it.
    /// </summary>
    public class JobStatus
    {
        public Guid JobId { get; set; }

        public JobState State { get; set; }

        public string Info { get; set; }
    }

    public class RunningJobStatus : JobStatus
    {
        public string ProcessName { get; set; }

        public UserIdentity User { get; set; }

        public ExecutionStatus ExecutionStatus { get; set; }

        public string StatusText { get; set; }

        public UiPath.Service.Api.ForegroundStatus ForegroundStatus { get; set; }

        /// <summary>The job's project's runtime options; null when its project is not known.</summary>
        public UiPath.Project.ProjectData.RuntimeOptions ProjectRuntimeOptions { get; set; }

        public PublishedProcess Process { get; set; }

        public string ProjectName { get; set; }
    }

    /// <summary>
    /// How a job ended: its state, its output arguments and, for a faulted job, its error.
    /// </summary>
    public class EndedJobStatus : JobStatus
    {
        public IDictionary<string, object> OutputArguments { get; set; }

        /// <summary>One of <see cref="UiPath.Service.Api.CompletedStatus"/>.</summary>
        public string Status { get; set; }

        public JobResult Result { get; set; }

        public PublishedProcess Process { get; set; }

        public string ProjectName { get; set; }
    }

    public class ShutdownEventArgs : EventArgs
    {
        public ShutdownEventArgs(CancellationToken cancellationToken) => CancellationToken = cancellationToken;

        public CancellationToken CancellationToken { get; }
    }

    /// <summary>
    /// A persistence file handed to a job: the handle opened for it (service mode) or its path.
    /// </summary>
    public class PersistenceFile
    {
        public PersistenceFile(IntPtr handle) => Handle = handle;

        public PersistenceFile(string fileName) => FileName = fileName;

        public IntPtr Handle { get; }

        public string FileName { get; }
    }

    /// <summary>
    /// What a job start needs: the job, the credential it runs under, the session and its master job;
    /// SetHandlers lets the starter follow the job it got.
    /// </summary>
    public class StartJobArgs
    {
        private readonly Action<IJob> _setHandlers;

        public StartJobArgs(JobModel jobModel, IUserCredential jobCredential, object session = null, Guid? masterJobId = null, Action<IJob> setHandlers = null)
        {
            JobModel = jobModel;
            JobCredential = jobCredential;
            Session = session;
            MasterJobId = masterJobId;
            _setHandlers = setHandlers;
        }

        public JobModel JobModel { get; }

        public IUserCredential JobCredential { get; }

        public object Session { get; }

        public Guid? MasterJobId { get; }

        public void SetHandlers(IJob job) => _setHandlers?.Invoke(job);
    }

    public interface IJob
    {
        Guid Id { get; }

        JobModel JobDefinition { get; }

        Guid? MasterJobId { get; }

        UserIdentity User { get; }

        event EventHandler<EndedJobStatus> Completed;

        void Start(IUserCredential credential);

        void Stop(StopStrategy strategy, bool shutdown = false);

        Task Pause();

        Task Resume();

        RunningJobStatus GetStatus();

        IntPtr OpenFile(FileStream stream);
    }

    /// <summary>
    /// Installs the process package of a job and gives its installed project.
    /// </summary>
    public interface IPackageService
    {
        Task<ProjectItems> InstallProcess(JobModel job, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Installs a job's process from the feed the job names (its dependencies from the same feed and the
    /// configured sources) into the packages folder.
    /// </summary>
    public class PackageService : IPackageService
    {
        private readonly IProjectInstaller _projectInstaller;
        private readonly string _rootFolder;

        public PackageService(IProjectInstaller projectInstaller, string rootFolder = null)
        {
            _projectInstaller = projectInstaller;
            _rootFolder = rootFolder ?? NuGet.InstallPackageCommand.DefaultPackagesFolder;
        }

        public Task<ProjectItems> InstallProcess(JobModel job, CancellationToken cancellationToken)
        {
            var process = job.Process ?? throw new InvalidOperationException($"Job {job.NameAndId} names no process.");
            var command = new InstallProjectCommand(new NuGet.Package(process.PackageId, process.PackageVersion),
                // The installer maps the process source by name to the process alone: the same feed
                // serves the dependencies under another name.
                new ProjectPackageSources(new[] { new global::NuGet.Configuration.PackageSource(process.FeedUrl, process.PackageId) }, new[] { new global::NuGet.Configuration.PackageSource(process.FeedUrl) }), _rootFolder)
            {
                TargetFramework = job.TargetFramework,
                CancellationToken = cancellationToken,
            };
            // The installer marks this folder, which the package manager makes only when it finds the package.
            Directory.CreateDirectory(command.DestinationFolder);
            return _projectInstaller.Install(command);
        }
    }

    public class CreateExecutorArgs
    {
        public CreateExecutorArgs(JobModel jobModel, IUserCredential credential, object session)
        {
            JobModel = jobModel;
            Credential = credential;
            Session = session;
        }

        public JobModel JobModel { get; }

        public IUserCredential Credential { get; }

        public object Session { get; }
    }

    public interface IExecutorFactory
    {
        IExecutor Create(CreateExecutorArgs args);
    }

    /// <summary>
    /// The process that runs a job's workflow. Exited gives how it ended.
    /// </summary>
    public interface IExecutor
    {
        Guid Id { get; }

        event EventHandler<JobResult> Exited;

        Task Start();

        void Stop(StopStrategy strategy);

        Task<bool> Pause();

        Task<bool> Resume();
    }
}

namespace UiPath.Service.Api.Configuration
{
    /// <summary>
    /// What to do with running jobs when the robot must leave them: refuse while any runs, stop them, or
    /// wait until they end.
    /// </summary>
    public enum RunningJobHandling
    {
        Cancel,
        Abort,
        Wait,
        Stop = Abort,
        WaitForCompletion = Wait,
    }
}
