/*
 * Shared base for a source-control provider's integration with the project and file explorers. It
 * contributes per-item context actions (show changes, show history, undo), status badges computed
 * from the provider's item status, dashboard buttons, status-bar items and add buttons.
 * BaseSourceControlUiDependencies bundles the collaborating services so derived classes pass one
 * object to the base constructor, which copies them into fields. Register publishes this object
 * and the provider to the project service and the service repository, and Unregister, also run by
 * Dispose, removes the same set. Badges are fetched per path from the provider, and
 * RefreshBadgesAsync reloads the provider's status cache before raising OnBadgeRefreshComplete.
 */
using System.IO.Abstractions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.MVVM.Commands;


namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    /// <summary>
    /// Parameter object for the base UI's collaborators; its constructor stores each argument in a
    /// read-only property, which the BaseSourceControlUi constructor then copies into fields.
    /// </summary>
    public class BaseSourceControlUiDependencies
    {
        public BaseSourceControlUiDependencies(
            IProjectService projectService,
            ISourceControlServiceRepository serviceRepository,
            IResourceIconsService resourceIconsService,
            IExtendedFileSystem extendedFileSystem,
            ICommandFactory commandFactory,
            IUndoUiService undoUiService,
            IAddProjectUiService addProjectUiService,
            ICheckOutUiService checkOutUiService,
            IDisconnectProjectUiService disconnectProjectUiService,
            IUnversionedFilesService unversionedFilesService,
            IRelatedChangesService relatedChangesService,
            IControlDescriptionFactory controlDescriptionFactory,
            IShowChangesUiService showChangesUiService,
            ISourceControlStatusBarService sourceControlStatusBarService,
            IShowHistoryUiService showHistoryUiService,
            ICheckInOnPublishService checkInOnPublishService,
            IStatusIconService statusIconService)
        {
            ProjectService = projectService;
            ServiceRepository = serviceRepository;
            ResourceIconsService = resourceIconsService;
            ExtendedFileSystem = extendedFileSystem;
            CommandFactory = commandFactory;
            UndoUiService = undoUiService;
            CheckOutUiService = checkOutUiService;
            DisconnectProjectUiService = disconnectProjectUiService;
            AddProjectUiService = addProjectUiService;
            UnversionedFilesService = unversionedFilesService;
            RelatedChangesService = relatedChangesService;
            ControlDescriptionFactory = controlDescriptionFactory;
            ShowChangesUiService = showChangesUiService;
            SourceControlStatusBarService = sourceControlStatusBarService;
            ShowHistoryUiService = showHistoryUiService;
            CheckInOnPublishService = checkInOnPublishService;
            StatusIconService = statusIconService;
        }

        public IAddProjectUiService AddProjectUiService { get; }
        public ICheckOutUiService CheckOutUiService { get; }
        public ICommandFactory CommandFactory { get; }
        public IControlDescriptionFactory ControlDescriptionFactory { get; }
        public IShowChangesUiService ShowChangesUiService { get; }
        public ISourceControlStatusBarService SourceControlStatusBarService { get; }
        public IShowHistoryUiService ShowHistoryUiService { get; }
        public ICheckInOnPublishService CheckInOnPublishService { get; }
        public IStatusIconService StatusIconService { get; }
        public IDisconnectProjectUiService DisconnectProjectUiService { get; }
        public IExtendedFileSystem ExtendedFileSystem { get; }
        public IGetLatestUiService GetLatestUiService { get; }
        public IProjectService ProjectService { get; }
        public ISourceControlServiceRepository ServiceRepository { get; }
        public IRelatedChangesService RelatedChangesService { get; }
        public IResourceIconsService ResourceIconsService { get; }
        public IUndoUiService UndoUiService { get; }
        public IUnversionedFilesService UnversionedFilesService { get; }
    }

    public abstract class BaseSourceControlUi<TSourceControl> :
        ISourceControlUiService,
        IActionUiService<IProjectItem>,
        IActionUiService<FileSystemInfoBase>,
        IBadgeService<IProjectItem>,
        IBadgeService<FileSystemInfoBase>,
        IServiceRepositoryRegistration,
        IDisposable,
        IAddCommandProvider
        where TSourceControl : ISourceControlProvider
    {
        protected readonly ICommandFactory _commandFactory;
        protected readonly IExtendedFileSystem _extendedFileSystem;
        protected readonly IProjectService _projectService;
        protected readonly IResourceIconsService _resourceIconsService;
        protected readonly TSourceControl _sourceControl;
        protected readonly IAddProjectUiService AddProjectUiService;
        protected readonly ICheckOutUiService CheckOutUiService;
        protected readonly IShowChangesUiService ShowChangesUiService;
        protected readonly IUndoUiService UndoUiService;
        protected IRelatedChangesService _relatedChangesService;
        protected ISourceControlStatusBarService _sourceControlStatusBarService;
        protected IUnversionedFilesService _unversionedFilesService;
        protected IControlDescriptionFactory ControlDescriptionFactory;

        protected IDisconnectProjectUiService DisconnectProjectUiService;

        protected ICheckInOnPublishService _checkInOnPublishService;
        protected IStatusIconService _statusIconService;
        protected ISourceControlServiceRepository _serviceRepository;
        private bool _isRefreshSuspended;

        /// <summary>
        /// Copies each dependency into a field. ShowHistoryUiService goes through its public
        /// setter, so it can be replaced after construction as well.
        /// </summary>
        protected BaseSourceControlUi(TSourceControl sourceControl, BaseSourceControlUiDependencies dependencies)
        {
            _sourceControl = sourceControl;
            _extendedFileSystem = dependencies.ExtendedFileSystem;
            _projectService = dependencies.ProjectService;
            _resourceIconsService = dependencies.ResourceIconsService;
            _commandFactory = dependencies.CommandFactory;
            AddProjectUiService = dependencies.AddProjectUiService;
            CheckOutUiService = dependencies.CheckOutUiService;
            DisconnectProjectUiService = dependencies.DisconnectProjectUiService;
            UndoUiService = dependencies.UndoUiService;
            ShowChangesUiService = dependencies.ShowChangesUiService;
            ShowHistoryUiService = dependencies.ShowHistoryUiService;

            _relatedChangesService = dependencies.RelatedChangesService;
            _unversionedFilesService = dependencies.UnversionedFilesService;
            _sourceControlStatusBarService = dependencies.SourceControlStatusBarService;
            ControlDescriptionFactory = dependencies.ControlDescriptionFactory;
            _checkInOnPublishService = dependencies.CheckInOnPublishService;
            _statusIconService = dependencies.StatusIconService;
            _serviceRepository = dependencies.ServiceRepository;
        }

        /// <summary>
        /// Exposes the typed provider through the non-generic interface so callers that don't know
        /// TSourceControl can still reach it.
        /// </summary>
        public ISourceControlProvider Provider => _sourceControl;

        /// <summary>
        /// EnumerateActions reads this property every time it builds an item's actions, so
        /// replacing it takes effect for later menus.
        /// </summary>
        public IShowHistoryUiService ShowHistoryUiService { get; set; }
        /// <summary>
        /// Each provider supplies its own display priority.
        /// </summary>
        public abstract int DisplayPriority { get; }

        /// <summary>
        /// Turns a project item into a file-system item and delegates to the FileSystemInfoBase
        /// overload. A location that is an existing directory becomes a DirectoryInfo. Otherwise
        /// only items typed as File become a FileInfo, with no existence check. Empty locations,
        /// and non-file items that aren't existing directories, yield no actions. Being an
        /// iterator, none of this runs until the result is enumerated.
        /// </summary>
        public virtual IEnumerable<ActionControlDescription> EnumerateActions(IProjectItem projectItem)
        {
            string path = projectItem.Location;
            if (string.IsNullOrEmpty(path))
            {
                yield break;
            }

            FileSystemInfoBase item;
            if (_extendedFileSystem.Directory.Exists(path))
            {
                item = _extendedFileSystem.DirectoryInfo.FromDirectoryName(path);
            }
            else if (projectItem.ProjectItemType == ProjectItemType.File)
            {
                item = _extendedFileSystem.FileInfo.FromFileName(path);
            }
            else
            {
                yield break;
            }

            foreach (var actionControlDescription in EnumerateActions(item))
            {
                yield return actionControlDescription;
            }
        }

        /// <summary>
        /// Actions come in a fixed order: show changes (files only, and only when its service
        /// returns a control), then show history (when not null), then undo, which is always added.
        /// A directory therefore gets at most history and undo.
        /// </summary>
        public virtual IEnumerable<ActionControlDescription> EnumerateActions(FileSystemInfoBase item)
        {
            if (item is FileInfoBase)
            {
                // The cast is guarded by the type test above, so only file paths reach the
                // show-changes service.
                var controlDescription = ShowChangesUiService.CreateShowChangesControl(((FileInfoBase)item).FullName);
                if (controlDescription != null)
                {
                    yield return controlDescription;
                }
            }

            var showHistory = ShowHistoryUiService.CreateShowHistoryControl(item.FullName);
            if (showHistory != null)
            {
                yield return showHistory;
            }
            yield return UndoUiService.CreateUndoControl(item.FullName);
        }

        /// <summary>
        /// Both item overloads reduce the item to a path (Location or FullName) and defer to the
        /// path-based GetBadgeAsync.
        /// </summary>
        public async Task<ImageSource> GetBadgeAsync(IProjectItem item)
        {
            return await GetBadgeAsync(item.Location);
        }

        public async Task<ImageSource> GetBadgeAsync(FileSystemInfoBase item)
        {
            return await GetBadgeAsync(item.FullName);
        }

        /// <summary>
        /// Asks the provider for the path's status and maps it to an explorer icon. The result is
        /// null, meaning no badge, when the status equals Status.Undefined or when IsEmptyDirectory
        /// reports an untracked directory with no files beneath it. Otherwise the status goes to
        /// the status icon service.
        /// </summary>
        public async Task<ImageSource> GetBadgeAsync(string path)
        {
            var status = await _sourceControl.GetItemStatusAsync(path);

            var icon = status == Status.Undefined || IsEmptyDirectory(path, status.Value)
                ? null
                : _statusIconService.GetProjectExplorerIcon(status.Value);

            return icon;
        }

        /// <summary>
        /// Asks the provider for a status with refreshCache set, so its cached statuses are
        /// reloaded. OnBadgeRefreshComplete is raised only after that call has completed, so
        /// handlers see the refreshed cache.
        /// </summary>
        public async Task RefreshBadgesAsync()
        {
            var status = await _sourceControl.GetItemStatusAsync(@"", refreshCache: true);
            await OnBadgeRefreshComplete.InvokeAsync(this, EventArgs.Empty);
        }

        #region Register

        /// <summary>
        /// Disposing only unregisters; it releases nothing else.
        /// </summary>
        public void Dispose()
        {
            Unregister();
        }

        /// <summary>
        /// Registers this object with the project service as action and badge provider for project
        /// items, all at the given priority. It also registers itself with the repository as badge
        /// provider for file-system items, and registers the check-in-on-publish service as a
        /// pre-publish validation step. The provider's IItemStatus and the file-system action
        /// provider are registered without a priority.
        /// </summary>
        public virtual void Register(ServicePriority priority)
        {
            _projectService.RegisterService(this as IActionUiService<IProjectItem>, priority);
            _projectService.RegisterService(this as IBadgeService<IProjectItem>, priority);
            _serviceRepository.RegisterService(this as IBadgeService<FileSystemInfoBase>, priority);
            _projectService.RegisterService<IBeforePublishValidationStep>(_checkInOnPublishService, priority);

            _serviceRepository.RegisterService(_sourceControl as IItemStatus);
            _serviceRepository.RegisterService(this as IActionUiService<FileSystemInfoBase>);
        }

        /// <summary>
        /// Mirrors Register call for call. Any service added there must also be removed here,
        /// because Dispose relies on this method alone.
        /// </summary>
        public virtual void Unregister()
        {
            _projectService.UnregisterService(this as IActionUiService<IProjectItem>);
            _projectService.UnregisterService(this as IBadgeService<IProjectItem>);
            _serviceRepository.UnregisterService(this as IBadgeService<FileSystemInfoBase>);
            _projectService.UnregisterService<IBeforePublishValidationStep>(_checkInOnPublishService);

            _serviceRepository.UnregisterService(_sourceControl as IItemStatus);
            _serviceRepository.UnregisterService(this as IActionUiService<FileSystemInfoBase>);
        }
        #endregion

        /// <summary>
        /// Yields the check-out, add-to-source-control and disconnect buttons in that order,
        /// exactly as each service returns them.
        /// </summary>
        public virtual IEnumerable<SourceControlDashboardButton> EnumerateDashboardActions()
        {
            yield return CheckOutUiService.GetCheckOutButtonDescription();
            yield return AddProjectUiService.GetAddToSourceControlButtonDescription();
            yield return DisconnectProjectUiService.GetDisconnectButtonDescription();
        }

        /// <summary>
        /// Delegates to the status bar service; each entry pairs a view model with its priority
        /// string.
        /// </summary>
        public virtual IEnumerable<(IStatusBarItemViewModel viewModel, string priority)> EnumerateStatusBarItems()
        {
            return _sourceControlStatusBarService.GetStatusBarItemViewModels();
        }

        /// <summary>
        /// Returns null rather than an empty sequence when no add-project service was supplied.
        /// </summary>
        public virtual IEnumerable<DashboardButtonDescription> GetAddButtons()
        {
            return AddProjectUiService?.GetAddButtons();
        }

        /// <summary>
        /// RefreshBadgesAsync awaits the invocation of this event after the provider cache has been
        /// refreshed.
        /// </summary>
        public event AsyncEventHandler<EventArgs> OnBadgeRefreshComplete;

        public void SuspendRefresh()
        {
            _isRefreshSuspended = true;
        }

        public void ResumeRefresh()
        {
            _isRefreshSuspended = false;
        }

        /// <summary>
        /// Returns true only for an untracked path that is an existing directory with no files at
        /// any depth, so such folders get no badge. For example, an untracked folder holding only
        /// an empty subfolder returns true, while one with a single file two levels down returns
        /// false. Any other status, or a path that is not a directory, gives false. A file-system
        /// exception is traced and also yields false, so the badge is still shown.
        /// </summary>
        private bool IsEmptyDirectory(string path, Status status)
        {
            try
            {
                if (status != Status.Untracked)
                {
                    return false;
                }

                if (!_extendedFileSystem.Directory.Exists(path))
                {
                    return false;
                }

                // Any() stops at the first file found, so a large tree that contains files is not
                // walked in full.
                if (!_extendedFileSystem.Directory.EnumerateFiles(path, "*", System.IO.SearchOption.AllDirectories).Any())
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
            return false;
        }
    }
}
