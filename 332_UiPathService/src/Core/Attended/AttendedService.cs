using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Models;
using UiPath.Oidc;
using UiPath.Service.Orchestrator.Interfaces;

namespace UiPath.Service.Core
{
    /// <summary>
    /// The robot service's operations for the user's host (part 106), over the robot services
    /// pipe: the user's session with the server, its processes, and its jobs.
    /// </summary>
    public interface IAttendedService
    {
        /// <summary>Completes once the service accepts this user host; the host's callbacks are kept.</summary>
        Task Connect(Message message = null);

        /// <summary>Tells the service which process hosts the user's robot services.</summary>
        Task RegisterUserService(int processId);

        /// <summary>Starts the user's session with the server, or refreshes it.</summary>
        Task<SessionInfo> BeginOrUpdateSession(CancellationToken ct = default);

        Task EndSession();

        Task<IReadOnlyCollection<PublishedProcess>> GetProcesses(RefreshMode refreshMode = RefreshMode.None, CancellationToken ct = default);

        Task<PublishedProcess> GetProcessByKey(string processKey, CancellationToken ct = default);

        Task InstallProcess(Message<PublishedProcess> process, CancellationToken ct = default);

        Task StartJob(JobModel jobModel, string password = null);

        Task StopJob(Guid jobId);

        Task PauseJob(Guid jobId);

        Task ResumeJob(Guid jobId);

        Task RemovePersistenceFile(Guid persistenceId);

        Task<IReadOnlyCollection<NuGetFeed>> GetFeeds();

        Task PublishPackage(string feedUrl, string packFilePath, int timeoutSeconds);

        Task<string> GetAccessToken(string scope, bool force = false, CancellationToken ct = default);

        /// <summary>The address of the server's service for the scope.</summary>
        Task<string> GetResourceUrl(string scope);
    }

    /// <summary>The service's calls back to the user's host.</summary>
    public interface IAttendedEvents
    {
        Task<bool> OrchestratorInfoChanged(OrchestratorInfo info);

        Task JobStatusUpdated(RunningJobStatus status);

        Task JobCompleted(EndedJobStatus status);
    }

    /// <summary>What the service asks of the user's host: processes started in the user's sessions and the user's sign-in.</summary>
    public interface IUserModeProxy
    {
        /// <summary>The started process's id.</summary>
        Task<int> StartProcessInSession(StartProcessParameters processParameters, CancellationToken ct = default);

        Task<string> GetAccessToken(bool refresh, CancellationToken ct = default);

        Task<SessionState> GetSessionState(CancellationToken ct = default);
    }

    /// <summary>The robot's connection to the server as the user's host sees it.</summary>
    public record OrchestratorInfo
    {
        public ConnectionState State { get; init; }

        /// <summary>Whether the last call to the server went through.</summary>
        public bool LastConnectionSucceeded { get; init; }

        /// <summary>The server's identity authority, for the user's interactive sign-in; null when it offers none.</summary>
        public string AuthorityUrl { get; init; }

        public string InteractiveClientId { get; init; }

        public bool IsOrchestratorCommunityEdition { get; init; }
    }

    /// <summary>The user's session with the server.</summary>
    public class SessionInfo
    {
        /// <summary>The session began with this call rather than being refreshed.</summary>
        public bool IsNewSession { get; set; }

        /// <summary>The server asks for the user's processes to be installed when a session begins.</summary>
        public bool AutoInstall { get; set; }

        /// <summary>The server asks for the robot's own licence on this machine.</summary>
        public bool IsExternalLicensed { get; set; }

        public UiPath.Service.Api.RobotType? RobotType { get; set; }

        /// <summary>Whether the server is told of the designer's runs; null leaves it to the job.</summary>
        public bool? StudioNotifyServer { get; set; }
    }

    /// <summary>How the process list is read: as cached, refreshed from the server, or forced.</summary>
    public enum RefreshMode
    {
        None,
        UseCache,
        Normal,
        Force,
        ForceUpdate,
    }

    /// <summary>Where a running job is.</summary>
    public enum ExecutionStatus
    {
        Pending,
        Running,
        Paused,
        Stopping,
    }

    /// <summary>A package feed of the robot.</summary>
    public class NuGetFeed
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }

    /// <summary>Who started a job.</summary>
    public static class JobSource
    {
        public const string Agent = "Agent";
        public const string API = "API";
    }

    public static class PublishedProcessExtensions
    {
        /// <summary>The process of the package in the folder; null when there is none.</summary>
        public static PublishedProcess ById(this IEnumerable<PublishedProcess> processes, string packageId, string folderPath) =>
            processes.FirstOrDefault(p => string.Equals(p.PackageId, packageId, StringComparison.OrdinalIgnoreCase)
                && (folderPath == null || string.Equals(p.FolderPath, folderPath, StringComparison.OrdinalIgnoreCase)));
    }
}
