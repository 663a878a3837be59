using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using IGetChangesService = UiPath.Studio.Plugin.Git.Interfaces.Core.IGetChangesService;
using Status = UiPath.Studio.SourceControl.Contracts.Interfaces.Status;

namespace UiPath.Studio.Plugin.Git
{
    /// <summary>
    /// The Git provider: one session over the repository that holds the open project's folder,
    /// with the provider's operations handed on to the Git services.
    /// </summary>
    public class GitSourceControl : IGitSourceControl
    {
        private readonly Func<string, IGitSession> _sessionFactory;
        private readonly IRepositoryInit _repositoryInit;
        private readonly IServiceResolver _serviceResolver;
        private IGitSession _session;

        public GitSourceControl(Func<string, IGitSession> sessionFactory, IRepositoryInit repositoryInit, IServiceResolver serviceResolver)
        {
            _sessionFactory = sessionFactory;
            _repositoryInit = repositoryInit;
            _serviceResolver = serviceResolver;
        }

        public event EventHandler<ProjectOperationEventArgs> ProjectUpdated;

        public event EventHandler WorkingFolderSet;

        public event AsyncEventHandler<EventArgs> WorkingFolderClosed;

        public string DisplayName => "Git";

        public string IconKey => "GitIcon";

        public string WorkingFolder { get; private set; }

        public bool IsBusy => _session?.IsBusy ?? false;

        /// <summary>True when the open folder is the repository's working directory itself.</summary>
        public bool IsRepositoryRoot =>
            _session != null && WorkingFolder != null &&
            string.Equals(NormalizeFolder(WorkingFolder), NormalizeFolder(_session.WorkingDirectory), StringComparison.OrdinalIgnoreCase);

        public IGitSession GetCurrentSession() => _session;

        public void NotifyContentUpdated(ProjectOperationEventArgs args) => ProjectUpdated?.Invoke(this, args);

        /// <summary>The address of the first remote, or the working directory when there is none.</summary>
        public async Task<string> GetConnectionDetails()
        {
            var session = _session;
            if (session == null)
            {
                return null;
            }

            return await session.ExecuteAsync(r => r.Network.Remotes.FirstOrDefault()?.Url ?? session.WorkingDirectory);
        }

        public async Task<IEnumerable<IChange>> GetChangesAsync()
        {
            return await GetService<IGetChangesService>().GetChangesAsync(RequireSession());
        }

        public async Task CheckInAsync(IEnumerable<IChange> changedItems, string commitMessage)
        {
            var changes = changedItems.ToArray();
            var result = await GetService<ICommitService>().CommitAsync(RequireSession(), changes,
                new CommitArgs { CommitMessage = commitMessage, SelectedChanges = changes });
            NotifyContentUpdated(new ProjectItemsEventArgs(result.AffectedItems, OperationType.Commit));
        }

        public async Task UndoChangesAsync(IEnumerable<IChange> changedItems)
        {
            var result = await GetService<IUndoService>().UndoAsync(RequireSession(), changedItems.ToArray());
            NotifyContentUpdated(new ProjectItemsEventArgs(result.AffectedItems, OperationType.Undo));
        }

        /// <summary>Removes the repository of the open folder; the project's files stay.</summary>
        public async Task Disconnect()
        {
            var root = RequireSession().WorkingDirectory;
            await GetService<IDisconnectService>().Disconnect(root);
        }

        public async Task GetLatestAsync(string path)
        {
            var pullService = GetService<IPullService>();
            await RequireSession().ExecuteAsync(r => pullService.Pull(r));
            NotifyContentUpdated(new ProjectItemsEventArgs(OperationType.Get));
        }

        public T GetService<T>() where T : class => _serviceResolver.ResolveType<T>();

        /// <summary>
        /// Opens a session over the repository that holds the folder; a folder outside any
        /// repository leaves the provider without a working folder.
        /// </summary>
        public Task SetWorkingFolder(string projectPath)
        {
            var workingDirectory = _repositoryInit.GetWorkingDirectory(projectPath);
            if (workingDirectory == null)
            {
                return Task.CompletedTask;
            }

            _session?.Cancel();
            _session = _sessionFactory(workingDirectory);
            _session.ItemStatusService.WorkingFolder = projectPath;
            WorkingFolder = projectPath;
            WorkingFolderSet?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public async Task CloseWorkingFolder()
        {
            _session?.Cancel();
            _session = null;
            WorkingFolder = null;
            await WorkingFolderClosed.InvokeAsync(this, EventArgs.Empty);
        }

        public bool IsConfigured(string path) => !string.IsNullOrEmpty(path) && _repositoryInit.GetWorkingDirectory(path) != null;

        public bool IsInitialized() => _session != null;

        public bool ContainsItem(string path) => _session != null && GetService<IContainsItemService>().ContainsItem(_session, path);

        public async Task<bool> ContainsItemAsync(string path) =>
            _session != null && await GetService<IContainsItemService>().ContainsItemAsync(_session, path);

        public Status? GetItemStatus(string path, bool refreshCache = false) =>
            _session?.ItemStatusService.GetItemStatus(_session, path, new GetStatusOptions { RefreshCache = refreshCache });

        public async Task<Status?> GetItemStatusAsync(string path, bool refreshCache = false) =>
            _session == null ? null : await _session.ItemStatusService.GetItemStatusAsync(_session, path, new GetStatusOptions { RefreshCache = refreshCache });

        private IGitSession RequireSession() =>
            _session ?? throw new InvalidOperationException("No Git working folder is set.");

        private static string NormalizeFolder(string folder) =>
            Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
    }
}
