using System.Diagnostics;
using NuGet.Common;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using UiPath.CoreIpc;
using UiPath.Models;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Service.Settings;
using UiPath.Shared.Threading;

namespace UiPath.Service.Core
{
    /// <summary>
    /// The attended service that the robot service serves to the users' hosts on its pipe: the
    /// user's session and processes through the server connection, the user's jobs through the
    /// execution manager (run on the service's scheduler), their statuses sent to the hosts'
    /// callbacks.
    /// </summary>
    public sealed class AttendedService : IAttendedService
    {
        private readonly IOrchestratorState _state;
        private readonly IExecutionManager _executionManager;
        private readonly IPackageService _packageService;
        private readonly IRobotSettings _settings;
        private readonly TaskScheduler _scheduler;
        private readonly Callbacks<IAttendedEvents> _callbacks = new Callbacks<IAttendedEvents>();
        private bool _hasSession;

        public AttendedService(IOrchestratorState state, IExecutionManager executionManager, IPackageService packageService,
            IRobotSettings settings, TaskScheduler scheduler)
        {
            _state = state;
            _executionManager = executionManager;
            _packageService = packageService;
            _settings = settings;
            _scheduler = scheduler;
        }

        /// <summary>Keeps the host's callbacks and tells it the connection, over the call's own connection.</summary>
        public async Task Connect(Message message = null)
        {
            if (message == null)
                return;
            _callbacks.TryRegister(message, out _);
            await message.GetCallback<IAttendedEvents>().OrchestratorInfoChanged(new OrchestratorInfo
            {
                State = _state.State,
                LastConnectionSucceeded = _state.LastError == null,
                IsOrchestratorCommunityEdition = _state.Settings?.IsOrchestratorCommunityEdition ?? false,
            });
        }

        public Task RegisterUserService(int processId)
        {
            Trace.TraceInformation($"User host registered: process {processId}");
            return Task.CompletedTask;
        }

        public Task<SessionInfo> BeginOrUpdateSession(CancellationToken ct = default)
        {
            RequireConnection();
            var session = new SessionInfo { IsNewSession = !_hasSession };
            _hasSession = true;
            return Task.FromResult(session);
        }

        public Task EndSession()
        {
            _hasSession = false;
            return Task.CompletedTask;
        }

        public Task<IReadOnlyCollection<PublishedProcess>> GetProcesses(RefreshMode refreshMode = RefreshMode.None, CancellationToken ct = default) =>
            RequireConnection().GetProcessesAsync(ct);

        public async Task<PublishedProcess> GetProcessByKey(string processKey, CancellationToken ct = default) =>
            (await GetProcesses(ct: ct)).First(p => p.ProcessKey == processKey);

        public Task InstallProcess(Message<PublishedProcess> process, CancellationToken ct = default) =>
            _packageService.InstallProcess(new JobModel { Process = process.Payload }, ct);

        /// <summary>The job runs as the service's user; its status, then its end, go to the hosts.</summary>
        public Task StartJob(JobModel jobModel, string password = null) => _scheduler.Run(() =>
        {
            IJob started = null;
            _executionManager.StartJob(new StartJobArgs(jobModel, new PasswordCredential(UserIdentity.Current, password == null ? null : new System.Net.NetworkCredential("", password).SecurePassword), setHandlers: job =>
            {
                started = job;
                job.Completed += (_, status) => _callbacks.Invoke(c => c.JobCompleted(status));
            }));
            if (started != null)
                _callbacks.Invoke(c => c.JobStatusUpdated(started.GetStatus()));
        });

        public Task StopJob(Guid jobId) => _scheduler.Run(() => _executionManager.StopJob(jobId, StopStrategy.CancelThenKill));

        public Task PauseJob(Guid jobId) => _scheduler.Run(() => _executionManager.PauseJob(jobId));

        public Task ResumeJob(Guid jobId) => _scheduler.Run(() => _executionManager.ResumeJob(jobId));

        public Task RemovePersistenceFile(Guid persistenceId) => _scheduler.Run(() => _executionManager.RemovePersistenceFile(persistenceId));

        /// <summary>The processes' and activities' feeds of the robot's settings, those set.</summary>
        public Task<IReadOnlyCollection<NuGetFeed>> GetFeeds()
        {
            var connection = _settings.ConnectionSettings;
            IReadOnlyCollection<NuGetFeed> feeds = new[]
            {
                new NuGetFeed { Name = "Processes", Url = connection?.OfflineProcessesFeed },
                new NuGetFeed { Name = "Activities", Url = connection?.OfflineActivitiesFeed },
            }.Where(f => !string.IsNullOrEmpty(f.Url)).ToArray();
            return Task.FromResult(feeds);
        }

        public async Task PublishPackage(string feedUrl, string packFilePath, int timeoutSeconds)
        {
            var update = await Repository.Factory.GetCoreV3(feedUrl).GetResourceAsync<PackageUpdateResource>();
            await update.Push(new[] { packFilePath }, null, timeoutSeconds, false, _ => _settings.ConnectionSettings?.OfflineProcessesFeedApiKey,
                _ => null, false, true, null, NullLogger.Instance);
        }

        public Task<string> GetAccessToken(string scope, bool force = false, CancellationToken ct = default) =>
            RequireConnection().GetAccessTokenAsync(scope, ct);

        /// <summary>The scope's address under the server's base service address (else the server's own).</summary>
        public Task<string> GetResourceUrl(string scope)
        {
            RequireConnection();
            var connection = _settings.ConnectionSettings;
            var baseUrl = (connection.BaseServiceUrl ?? connection.OrchestratorUrl).TrimEnd('/') + "/";
            return Task.FromResult(new Uri(new Uri(baseUrl), scope).AbsoluteUri);
        }

        private IOrchestratorClient RequireConnection() => _state.IsConnected()
            ? _state.Client
            : throw new NoUserSessionException("The robot is not connected to a server.");
    }
}
