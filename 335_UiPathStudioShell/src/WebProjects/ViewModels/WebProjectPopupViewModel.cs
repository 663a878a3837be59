/*
 * Backs a status-bar popup that links the open local project to a remote web project. From it the
 * user can create or upload that project in the cloud, open it in the browser or pull the latest
 * remote state. UpdateAsync must run first: it stores the project and the optional linked
 * WebProject, primes the access service, shows or hides the popup and rebuilds the menu. Four
 * fields (URL, accessible, cloud-connected, compatible) are shared by every command's CanExecute
 * predicate. SetupWebAccesibility and the connection-change handler recompute them and raise
 * CanExecuteChanged. A save runs in a fixed order: save open documents, validate, take a remote
 * lock, compute changes, confirm, upload or create, then release the lock in a finally block.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.CloudProject;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.StatusBar.ViewModels;
using UiPath.Studio.App.Desktop.Trees.TreeNodes;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.App.FileSystem.Interfaces;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Desktop.WebProject;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Project.Contracts;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Services.Interfaces;
using UiPath.Studio.Shell.WebProjects.Models;
using UiPath.Studio.Shell.WebProjects.Services;
using UiPath.Studio.Shell.WebProjects.Views;
using System.Net;

namespace UiPath.Studio.Shell.WebProjects.ViewModels
{
    /// <summary>
    /// One instance serves both as the popup view model and as the implementation of the service
    /// interfaces, so SaveInCloudForSap, GetLatestAsync, SaveNewProjectToCloud and the metadata
    /// event all see the same current project, linked web project and access flags.
    /// </summary>
    internal sealed class WebProjectPopupViewModel : StatusBarPopupButtonViewModel,
        IWebProjectSapService, IWebProjectEventsService, ISaveToCloudService, IWebProjectInfoService
    {
        /// <summary>
        /// Both fields are set by UpdateAsync. A null _webProject means the local project is not
        /// linked, and ConfirmSaveInCloudAsync can reset it to null so the next upload creates a
        /// new remote project instead.
        /// </summary>
        private IProject _project;
        private WebProject _webProject;

        /// <summary>
        /// Comes from the access event args and is cleared when SetupWebAccesibility gets null. A
        /// non-empty value is required by MainSaveInCloudCommand and CreateInCloudCommand, and
        /// CreateInCloudAsync uses it as the new project's BaseUrl.
        /// </summary>
        private string _studioWebUrl;
        private bool _isWebProjectAccessible;
        /// <summary>
        /// Refreshed both in SetupWebAccesibility and on every ConnectionChanged event.
        /// SaveInCloudAsync returns null immediately while it is false.
        /// </summary>
        private bool _isCloudConnected;
        private bool _isStudioWebCompatible;

        private const string SaveInCloudIconKey = "SaveInCloudIcon";
        private const string OpenInBrowserIconKey = "OpenInBrowserIcon";
        private const string SaveCopyIconKey = "SaveCopyIcon";
        private const string GetLatestIconKey = "GetLatestIcon";

        /// <summary>
        /// Re-initialized each time before the save-copy dialog is shown, so the dialog never
        /// reuses the previous run's state.
        /// </summary>
        private readonly SaveProjectCopyViewModel _copyProjectViewModel;

        private readonly IWebProjectService _webProjectService;
        private readonly IWebProjectAccessService _webProjectAccessService;
        private readonly IWebProjectUploadService _webProjectUploadService;
        private readonly IWebProjectRefreshService _webProjectRefreshService;
        private readonly IWebProjectChangesTracker _webProjectChangesTracker;
        private readonly IProjectWebCompatibilityValidator _projectWebCompatibilityValidator;

        private readonly ITreeProjectExplorer _treeProjectExplorer;
        private readonly IDocumentService _documentService;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IBusyService _busyService;
        private readonly IWindowFactory _windowFactory;
        private readonly IDispatcherService _dispatcherService;
        private readonly IAppLauncherService _appLauncherService;
        private readonly IConnectionSettingsService _connectionSettingsService;
        private readonly ITelemetryProvider _telemetryProvider;

        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Resolved through the factory only when CreateInCloudAsync runs, not at construction.
        /// </summary>
        private readonly Func<ICurrentProjectOperationsService> _currentProjectOperationsService;

        public WebProjectPopupViewModel(
            SaveProjectCopyViewModel copyProjectViewModel,
            IWebProjectService webProjectService,
            IWebProjectAccessService webProjectAccessService,
            IWebProjectUploadService webProjectUploadService,
            IWebProjectRefreshService webProjectRefreshService,
            IWebProjectChangesTracker webProjectChangesTracker,
            IProjectWebCompatibilityValidator projectWebCompatibilityValidator,
            ITreeProjectExplorer treeProjectExplorer,
            IDocumentService documentService,
            IResourceIconsService resourceIconsService,
            ICommandFactory commandFactory,
            IMessageBoxService messageBoxService,
            IBusyService busyService,
            IWindowFactory windowFactory,
            IDispatcherService dispatcherService,
            IAppLauncherService appLauncherService,
            IConnectionSettingsService connectionSettingsService,
            ITelemetryProvider telemetryProvider,
            IFileSystem fileSystem,
            Func<ICurrentProjectOperationsService> currentProjectOperationsService)
        {
            _copyProjectViewModel = copyProjectViewModel;

            _webProjectService = webProjectService;
            _webProjectAccessService = webProjectAccessService;
            _webProjectUploadService = webProjectUploadService;
            _webProjectRefreshService = webProjectRefreshService;
            _webProjectChangesTracker = webProjectChangesTracker;
            _projectWebCompatibilityValidator = projectWebCompatibilityValidator;

            _treeProjectExplorer = treeProjectExplorer;
            _documentService = documentService;
            _resourceIconsService = resourceIconsService;
            _messageBoxService = messageBoxService;
            _busyService = busyService;
            _windowFactory = windowFactory;
            _dispatcherService = dispatcherService;
            _appLauncherService = appLauncherService;
            _connectionSettingsService = connectionSettingsService;
            _telemetryProvider = telemetryProvider;

            _fileSystem = fileSystem;
            _currentProjectOperationsService = currentProjectOperationsService;

            // Filled only by GenerateMenuItems and emptied again on unregistration.
            MenuItems = new ObservableCollection<IContextMenuItemViewModel>();
            OrderNumber = 51;
            UseMonochromeImage = false;

            // Each command's CanExecute predicate reads the flag fields directly, so the UI only
            // re-checks them when RaiseCanExecuteChanged is called.
            MainSaveInCloudCommand = commandFactory.CreateTaskCommand(
                    ExecuteMainSaveInCloudAsync,
                    () => !String.IsNullOrEmpty(_studioWebUrl) && _isCloudConnected)
                .WithAnalytics("Project.MainSaveInCloud");

            SaveInCloudCommand = commandFactory.CreateTaskCommand(
                    ExecuteSaveInCloudAsync,
                    () => _isWebProjectAccessible)
                .WithAnalytics("Project.SaveInCloud");

            CreateInCloudCommand = commandFactory.CreateTaskCommand(
                    ExecuteCreateInCloudAsync,
                    () => !String.IsNullOrEmpty(_studioWebUrl) && _isCloudConnected)
                .WithAnalytics("Project.UploadInCloud");

            OpenInBrowserCommand = commandFactory.CreateTaskCommand(
                    ExecuteOpenInBrowserAsync,
                    () => _isWebProjectAccessible && _isStudioWebCompatible)
                .WithAnalytics("Project.OpenInStudioWeb");

            SaveCopyCommand = commandFactory.CreateCommand(SaveCopy, () => _isWebProjectAccessible)
                .WithAnalytics("Project.SaveWebCopy");

            GetLatestCommand = commandFactory.CreateTaskCommand(
                    ExecuteGetLatestAsync,
                    () => _isWebProjectAccessible)
                .WithAnalytics("Project.GetLatestFromWeb");

            // The handler refreshes only the cloud-connected flag and the two commands whose
            // predicates read it.
            _connectionSettingsService.ConnectionChanged += ConnectionSettingsServiceConnectionChanged;
        }

        /// <summary>
        /// True for a linked project with no OriginalFilesHash yet. CreateInCloudAsync sets that
        /// hash, so projects it creates do not count as new here.
        /// </summary>
        private bool IsNewWebProject => _webProject != null && _webProject.OriginalFilesHash == null;

        public IAsyncCommandBase SaveInCloudCommand { get; }
        public IAsyncCommandBase MainSaveInCloudCommand { get; }
        public TaskCommand CreateInCloudCommand { get; }
        public TaskCommand OpenInBrowserCommand { get; }
        public Command SaveCopyCommand { get; }
        public TaskCommand GetLatestCommand { get; }

        /// <summary>
        /// Both values are null while no web project is linked.
        /// </summary>
        public string SapTenantKey => _webProject?.SapContextTenantKey;
        public string ProjectId => _webProject?.ProjectId;

        public event EventHandler WebProjectMetadataUpdated;

        public override void OnItemUnregistered()
        {
            MenuItems.Clear();
            base.OnItemUnregistered();
        }

        /// <summary>
        /// Order matters: the access service is set up before anything queries it, and
        /// SetupWebAccesibility(null) clears the URL and the accessible flag. That disables all six
        /// commands until later access events re-enable them. Pending file changes for a new web
        /// project are applied even when the popup ends up hidden. Example: project set, webProject
        /// null and core-compatible gives a visible popup labelled as cloud-compatible with only
        /// the create item.
        /// </summary>
        public async Task UpdateAsync(IProject project, WebProject webProject)
        {
            _project = project;
            _webProject = webProject;
            _webProjectAccessService.Setup(webProject);

            IsVisible = AllowsWebProjectOperations();
            await SetupWebAccesibility(null);
            WebProjectMetadataUpdated.SafeInvoke(this);

            await ApplyFilesChangesForNewWebProjectAsync();

            if (!IsVisible)
            {
                return;
            }

            Label = _webProject != null ? strings.WebProject_CloudProject : strings.WebProject_CloudCompatibleProject;

            GenerateMenuItems();

            await _webProjectAccessService.RefreshAsync();
        }

        /// <summary>
        /// A null argument leaves the URL null and the accessible flag false. The cloud connection
        /// and web compatibility are re-read on every call, after which all six commands
        /// re-evaluate.
        /// </summary>
        public async Task SetupWebAccesibility(WebProjectAccessEventArgs ev)
        {
            _studioWebUrl = ev?.StudioWebUrl;
            _isWebProjectAccessible = ev?.IsWebProjectAccessible ?? false;

            var cloudSettings = await _connectionSettingsService.GetCurrentSettings();
            _isCloudConnected = cloudSettings.IsCloud;

            _isStudioWebCompatible = _projectWebCompatibilityValidator.HasOpenCompatibility(_project);

            MainSaveInCloudCommand.RaiseCanExecuteChanged();
            SaveInCloudCommand.RaiseCanExecuteChanged();
            CreateInCloudCommand.RaiseCanExecuteChanged();
            OpenInBrowserCommand.RaiseCanExecuteChanged();
            SaveCopyCommand.RaiseCanExecuteChanged();
            GetLatestCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Passes no confirmation callback, so no change prompt appears; a validation error is
        /// shown in a message box.
        /// </summary>
        public Task SaveNewProjectToCloud()
        {
            return SaveInCloudAsync(null, err => _messageBoxService.ShowError(err, strings.WebProject_SaveToCloud));
        }

        /// <summary>
        /// The menu is rebuilt from scratch. An unlinked project gets a single create item, and a
        /// linked one gets open-in-browser, a separator and get-latest.
        /// </summary>
        private void GenerateMenuItems()
        {
            MenuItems.Clear();

            if (_webProject == null)
            {
                // A project that is not linked gets only the create item.
                MenuItems.Add(new ContextMenuItemViewModel(new NestedMenuItem
                {
                    Label = strings.WebProject_SaveToCloud,
                    Tooltip = strings.WebProject_SaveToCloud,
                    Command = CreateInCloudCommand,
                    IconBrush = _resourceIconsService.GetBrushFromKey(SaveInCloudIconKey)
                }));
                IsVisible = MenuItems.Count != 0;
                return;
            }

            var item = new NestedMenuItem
            {
                Label = strings.WebProject_OpenInBrowser,
                Tooltip = strings.WebProject_OpenInBrowser,
                Command = OpenInBrowserCommand,
                IconBrush = _resourceIconsService.GetBrushFromKey(OpenInBrowserIconKey)
            };
            MenuItems.Add(new ContextMenuItemViewModel(item));

            MenuItems.Add(new ContextMenuSeparatorViewModel());

            item = new NestedMenuItem
            {
                Label = strings.WebProject_GetLatest,
                Tooltip = strings.WebProject_GetLatest,
                Command = GetLatestCommand,
                IconBrush = _resourceIconsService.GetBrushFromKey(GetLatestIconKey)
            };
            MenuItems.Add(new ContextMenuItemViewModel(item));
        }

        /// <summary>
        /// Uploads pending changes before opening. When validation fails,
        /// OpenIncompatibleProjectInBrowser acts as the error handler and can open the browser by
        /// itself.
        /// </summary>
        private async Task ExecuteOpenInBrowserAsync()
        {
            try
            {
                var ok = await SaveInCloudAsync(
                    ConfirmSaveInCloudOnOpenInBrowser,
                    OpenIncompatibleProjectInBrowser);

                // A null result comes from no cloud connection, failed validation, a null lock
                // decision or a caught exception. It also covers the validation path that already
                // handled the browser, so the page is not opened twice. A false result still opens
                // the page: for example, unchanged changes make the confirmation return false,
                // nothing is uploaded, and the browser opens.
                if (!ok.HasValue)
                {
                    return;
                }

                OpenInBrowser();
            }
            catch (Exception ex)
            {
                ex.Trace();

                var error = _webProjectAccessService.GetWebProjectAccessError(ex);
                _messageBoxService.ShowError(error, strings.WebProject_OpenInBrowser);
            }
        }

        /// <summary>
        /// With no accessible web project, the save goes ahead without a change prompt; for an
        /// unlinked project that creates it remotely. Otherwise ConfirmSaveInCloud decides.
        /// </summary>
        private async Task ExecuteMainSaveInCloudAsync()
        {
            if (!_isWebProjectAccessible)
            {
                await SaveInCloudAsync(null,
                                       err => _messageBoxService.ShowError(err, strings.WebProject_SaveToCloud));
            }
            else
            {
                await SaveInCloudAsync(ConfirmSaveInCloud,
                                       err => _messageBoxService.ShowError(err, strings.WebProject_SaveToCloud));
            }
        }

        /// <summary>
        /// Returns silently when the web project is not accessible, even if the command is invoked
        /// directly.
        /// </summary>
        private async Task ExecuteSaveInCloudAsync()
        {
            if (!_isWebProjectAccessible)
            {
                return;
            }

            await SaveInCloudAsync(ConfirmSaveInCloud,
                                   err => _messageBoxService.ShowError(err, strings.WebProject_SaveToCloud));
        }

        private async Task ExecuteCreateInCloudAsync()
        {
            await SaveInCloudAsync(null, err => _messageBoxService.ShowError(err, strings.WebProject_SaveToCloud));
        }

        /// <summary>
        /// Returns true when the project was uploaded or created. It returns false when the user
        /// declined, there was nothing to save or the lock was refused, and null when the save was
        /// aborted before any confirmation.
        /// </summary>
        private async Task<bool?> SaveInCloudAsync(
            Func<WebProjectChanges, bool?> confirmSaveInCloud,
            Action<string> errorHandler)
        {
            if (!_isCloudConnected)
            {
                return null;
            }

            try
            {
                // Editor contents are written to disk before validation and change tracking read
                // the project files.
                await _documentService.SaveAll();

                if (!Validate(errorHandler))
                {
                    return null;
                }

                var projectLock = await GetProjectLockAsync();

                var continueWithSave = HandleSaveProjectLock(projectLock);

                if (continueWithSave != true)
                {
                    return continueWithSave;
                }

                try
                {
                    // Changes are measured against the lock's LastModifiedTime; without a lock
                    // that time is null.
                    var projectChanges = _webProjectChangesTracker.GetChanges(_webProject, projectLock?.LastModifiedTime);
                    var ok = await ConfirmSaveInCloudAsync(projectChanges, confirmSaveInCloud);
                    // A null confirmation, from a cancel or a missing remote project on the
                    // browser path, also ends up as false here.
                    if (ok != true)
                    {
                        return false;
                    }

                    using (_busyService.Begin(strings.WebProject_SavingInCloud))
                    {
                        await SaveInCloudAsync();
                    }

                    return true;
                }
                finally
                {
                    // Runs on every exit after the lock attempt, including declined confirmations
                    // and upload failures. It does nothing when no LockKey was set.
                    await TryReleaseProjectLockAsync();
                }
            }
            catch (Exception e)
            {
                e.Trace();

                // A SocketException inner error with code SocketError.NoData gets its own message;
                // any other failure gets the generic save-failed message.
                var error = (e?.InnerException as System.Net.Sockets.SocketException)?.ErrorCode == (int)System.Net.Sockets.SocketError.NoData
                    ? strings.WebProject_SaveInCloudFailed_NoStudioWeb
                    : strings.WebProject_SaveInCloudFailed;

                _messageBoxService.ShowError(error, strings.WebProject_SaveToCloud, e);

                return null;
            }
        }

        /// <summary>
        /// Chooses create or upload from _webProject, which ConfirmSaveInCloudAsync may have just
        /// cleared.
        /// </summary>
        private async Task SaveInCloudAsync()
        {
            if (_webProject == null)
            {
                await CreateInCloudAsync();
            }
            else
            {
                await _webProjectUploadService.UploadAsync(_webProject);
            }
        }

        /// <summary>
        /// A lock is requested only for a linked project with a Snapshot. A fresh LockKey is stored
        /// first so TryReleaseProjectLockAsync releases with the same key. A 401 or 403 is handled
        /// and yields null; other errors propagate.
        /// </summary>
        private async Task<ProjectLockDto> GetProjectLockAsync()
        {
            if (_webProject?.Snapshot == null)
            {
                return null;
            }

            try
            {
                _webProject.LockKey = Guid.NewGuid().ToString();
                return await _webProjectAccessService.GetProjectLockAsync();
            }
            catch (Exception ex)
            {
                if (await HandleWebProjectAccessExceptionAsync(_project.Directory, ex))
                {
                    return null;
                }

                throw;
            }
        }

        /// <summary>
        /// Reacts only to a CloudHttpException with status 401 or 403. It asks whether to unlink;
        /// on yes it unlinks and reruns UpdateAsync with no web project, which rebuilds the menu
        /// for the unlinked state. It returns true whatever the answer, so callers treat the error
        /// as handled.
        /// </summary>
        private async Task<bool> HandleWebProjectAccessExceptionAsync(string projectPath, Exception ex)
        {
            if (ex is CloudHttpException httpException && httpException.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            {
                using var scope = _telemetryProvider.NewDialogTrackingScope("Project.OpenInStudioWeb");

                scope.Result = _messageBoxService.Question(
                        strings.WebProject_Access_ConfirmRemoteProjectNotFoundUnlink,
                        strings.ErrorMessageBox_Title)
                    .WithButtonSet(MessageBoxButton.YesNo)
                    .WithDefaultResult(MessageBoxResult.Yes)
                    .Show();
                if (scope.Result == true)
                {
                    _webProjectService.UnlinkWebProject(projectPath);
                    await UpdateAsync(_project, null);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Release failures are traced and shown but never rethrown, so they cannot replace the
        /// result of the surrounding finally block.
        /// </summary>
        private async Task TryReleaseProjectLockAsync()
        {
            if (_webProject?.LockKey == null)
            {
                return;
            }

            try
            {
                await _webProjectAccessService.ReleaseProjectLockAsync(_webProject.LockKey);
            }
            catch (Exception e)
            {
                e.Trace();
                _messageBoxService.ShowError(strings.WebProject_UnlockProjectFailed, strings.ErrorMessageBox_Title, e);
            }
        }

        /// <summary>
        /// Without a LockKey the save proceeds (true). A missing lock with a Snapshot present means
        /// the access error was already handled (null). A missing lock otherwise, or an
        /// unsuccessful lock, shows an error and returns false.
        /// </summary>
        private bool? HandleSaveProjectLock(ProjectLockDto projectLock)
        {
            if (_webProject?.LockKey == null)
            {
                return true;
            }

            if (projectLock == null)
            {
                if (_webProject?.Snapshot != null)
                {
                    return null;
                }

                _messageBoxService.ShowError(strings.WebProject_SaveToCloud_FailedToLockProject, strings.WebProject_SaveToCloud);
                return false;
            }

            if (!projectLock.Success)
            {
                _messageBoxService.ShowError(strings.WebProject_SaveToCloud_ProjectLocked, strings.WebProject_SaveToCloud);
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null callback means proceed without asking, and a non-true answer is passed through
        /// unchanged.
        /// </summary>
        private async Task<bool?> ConfirmSaveInCloudAsync(WebProjectChanges projectChanges, Func<WebProjectChanges, bool?> confirmSaveInCloud)
        {
            if (confirmSaveInCloud == null)
            {
                return true;
            }

            var ok = confirmSaveInCloud.Invoke(projectChanges);
            if (ok != true)
            {
                return ok;
            }

            // remote project not found
            if (projectChanges == null)
            {
                _webProject = null;
            }

            return true;
        }

        /// <summary>
        /// A null or empty validator message counts as valid; anything else goes to the caller's
        /// error handler.
        /// </summary>
        private bool Validate(Action<string> errorHandler)
        {
            var error = _projectWebCompatibilityValidator.Validate(_project);
            if (String.IsNullOrEmpty(error))
            {
                return true;
            }

            errorHandler.Invoke(error);
            return false;
        }

        /// <summary>
        /// Used as the error handler on the browser path: the validator's message is formatted into
        /// a question, and on yes the project opens in the browser without uploading.
        /// </summary>
        private void OpenIncompatibleProjectInBrowser(string error)
        {
            using var scope = _telemetryProvider.NewDialogTrackingScope("Project.OpenInStudioWeb");

            var message = String.Format(strings.WebProject_IncompatibleProjectConfirmation, error);

            scope.Result = _messageBoxService.Question(message, strings.WebProject_OpenInBrowser)
                .WithButtonSet(MessageBoxButton.YesNo)
                .WithDefaultResult(MessageBoxResult.Yes)
                .Show();

            if (scope.Result == true)
            {
                OpenInBrowser();
            }
        }

        /// <summary>
        /// Null changes give null, and clean changes give false, which skips the upload while the
        /// browser still opens. Otherwise the message is chosen from the dirty flags: remote and
        /// local dirty picks the both-changed text, remote only the remote-changed text, local only
        /// the default. Cancel yields null.
        /// </summary>
        private bool? ConfirmSaveInCloudOnOpenInBrowser(WebProjectChanges projectChanges)
        {
            if (projectChanges == null)
            {
                return null;
            }

            if (!projectChanges.IsDirty)
            {
                return false;
            }

            var message = strings.WebProject_LocalProjectChanged_OverwriteConfirm;
            if (projectChanges.IsRemoteDirty)
            {
                message = projectChanges.IsLocalDirty
                    ? strings.WebProject_RemoteAndLocalProjectsChanged_OverwriteConfirm
                    : strings.WebProject_RemoteProjectChanged_OverwriteConfirm;
            }

            using var scope = _telemetryProvider.NewDialogTrackingScope("Project.SaveInCloud");
            scope.Result = _messageBoxService.Question(message, strings.WebProject_SaveToCloud)
                .WithButtonSet(MessageBoxButton.YesNoCancel)
                .WithDefaultResult(MessageBoxResult.Yes)
                .Show();
            return scope.Result;
        }

        /// <summary>
        /// A remote that is not dirty returns IsLocalDirty without a prompt, so nothing is uploaded
        /// when neither side changed. Null changes ask about the missing remote project, and remote
        /// changes ask whether to overwrite them.
        /// </summary>
        private bool? ConfirmSaveInCloud(WebProjectChanges projectChanges)
        {
            var message = strings.WebProject_RemoteProjectNotFound_SaveConfirm;
            if (projectChanges != null)
            {
                if (!projectChanges.IsRemoteDirty)
                {
                    return projectChanges.IsLocalDirty;
                }

                message = strings.WebProject_RemoteProjectChanged_OverwriteConfirm;
            }
            using var scope = _telemetryProvider.NewDialogTrackingScope("Project.SaveInCloud");
            scope.Result = _messageBoxService.Question(message, strings.WebProject_SaveToCloud)
                .WithButtonSet(MessageBoxButton.YesNo)
                .WithDefaultResult(MessageBoxResult.Yes)
                .Show();
            return scope.Result;
        }

        /// <summary>
        /// With BaseUrl B and ProjectId P the launched address is "B/designer/P"; nothing opens
        /// without a ProjectId.
        /// </summary>
        private void OpenInBrowser()
        {
            if (_webProject?.ProjectId == null)
            {
                return;
            }

            var projectUrl = $"{_webProject.BaseUrl}/designer/{_webProject.ProjectId}";
            _appLauncherService.LaunchProcess(projectUrl, true, null);
        }

        /// <summary>
        /// Copies the project into a staging folder, uploads it, then renames the folder after the
        /// returned project id. It records the tracked files, hash and folders, saves the web
        /// project settings and reopens the project from the new folder.
        /// </summary>
        private async Task CreateInCloudAsync()
        {
            var currentProjectOperationsService = _currentProjectOperationsService();

            var appendNumberIfExists = 1;
            var webProjectName = _fileSystem.Path.GetFileNameWithoutExtension(_fileSystem.Path.GetRandomFileName());
            // Digits accumulate rather than replace. If "x" exists the name becomes "x1", and if
            // that exists too it becomes "x12".
            while (_fileSystem.Directory.Exists(webProjectName))
            {
                webProjectName += appendNumberIfExists;
                appendNumberIfExists++;
            }

            var webProjectFirstStagePath = _webProjectService.GetWebProjectFolder(webProjectName);

            await currentProjectOperationsService.CopyProjectTo(_project, webProjectFirstStagePath);

            try
            {
                // The new WebProject first points at the original project folder; LocalProjectPath
                // is moved to the renamed folder after the upload.
                var oldProjectPath = _fileSystem.Directory.GetParent(_project.FilePath)?.FullName;

                var webProject = new WebProject
                {
                    BaseUrl = _studioWebUrl,
                    LocalProjectPath = oldProjectPath
                };

                var projectId = await _webProjectUploadService.UploadAsync(webProject);

                // Any web settings file in the original folder is deleted.
                var oldWebSettingsPath = _webProjectService.GetWebProjectFilePath(oldProjectPath);
                if (_fileSystem.File.Exists(oldWebSettingsPath))
                {
                    _fileSystem.File.Delete(oldWebSettingsPath);
                }

                var newFolder = _webProjectService.GetWebProjectFolder(projectId);
                System.IO.Directory.Move(webProjectFirstStagePath, newFolder);

                webProject.LocalProjectPath = newFolder;

                // The enumerator is pointed at the new folder before the tracker snapshots files,
                // hash and folders.
                _project.GetFileSystemEnumerator().Setup(newFolder);

                webProject.StudioWebFiles = await _webProjectChangesTracker.GetFreshTrackedProjectFilesAsync();
                // Setting OriginalFilesHash keeps the following UpdateAsync from treating this
                // project as new.
                webProject.OriginalFilesHash = _webProjectChangesTracker.ComputeWebFilesHash(webProject);
                webProject.OriginalFolders = await _webProjectChangesTracker.GetFreshTrackedProjectFoldersAsync();

                _webProjectService.SaveWebProject(webProject);

                var newProject = await currentProjectOperationsService.CloseCurrentThenOpenProjectFrom(newFolder);
                await UpdateAsync(newProject, webProject);

                // Called last, so the flags derived from these args replace the ones UpdateAsync
                // left.
                await SetupWebAccesibility(WebProjectAccessEventArgs.AccessError(_studioWebUrl));
            }
            catch (Exception exception)
            {
                // The staging folder only still exists if the failure came before the move, so
                // only a partial copy is removed. The wrapped exception reaches SaveInCloudAsync's
                // catch.
                if (_fileSystem.Directory.Exists(webProjectFirstStagePath))
                {
                    _fileSystem.Directory.Delete(webProjectFirstStagePath, true);
                }

                throw new RecoverableException(ExceptionMessages.SaveInCloud_Failed, innerException: exception);
            }
        }

        /// <summary>
        /// Open documents are saved before the comparison with the remote project.
        /// </summary>
        public async Task ExecuteGetLatestAsync()
        {
            if (!_isWebProjectAccessible)
            {
                return;
            }

            await _documentService.SaveAll();

            await GetLatestAsync(_webProject);
        }

        /// <summary>
        /// Accepts a web project other than the current one; in that case the access service is set
        /// up for it first. Errors are mapped to an access message and shown, not rethrown.
        /// </summary>
        public async Task GetLatestAsync(WebProject webProject)
        {
            try
            {
                if (webProject == null)
                {
                    return;
                }

                if (!ReferenceEquals(_webProject, webProject))
                {
                    _webProjectAccessService.Setup(webProject);
                }

                if (!await ConfirmGetLatestAsync(webProject))
                {
                    return;
                }

                using (_busyService.Begin(strings.WebProject_GettingLatest))
                {
                    await _webProjectRefreshService.RefreshAsync(webProject);
                }
            }
            catch (Exception ex)
            {
                ex.Trace();

                var error = _webProjectAccessService.GetWebProjectAccessError(ex);
                _messageBoxService.ShowError(error, strings.WebProject_GetLatest);
            }
        }

        /// <summary>
        /// The args are ignored; the result is the accessible flag, via SaveInCloudCommand's
        /// predicate.
        /// </summary>
        public bool SaveInCloudForSapCanExecute(SaveInCloudForSapArgs args)
        {
            return SaveInCloudCommand.CanExecute();
        }

        /// <summary>
        /// Unlike the menu saves, this skips document saving, validation and confirmation. Only an
        /// explicit false from the lock check cancels: a null continues to the upload. Upload
        /// errors propagate after the lock is released.
        /// </summary>
        public async Task SaveInCloudForSap(SaveInCloudForSapArgs args)
        {
            var projectLock = await GetProjectLockAsync();

            var continueWithSave = HandleSaveProjectLock(projectLock);

            if (continueWithSave == false)
            {
                throw new OperationCanceledException();
            }

            try
            {
                await _webProjectUploadService.UploadForSapAsync(_webProject, args);
            }
            finally
            {
                await TryReleaseProjectLockAsync();
            }
        }

        /// <summary>
        /// Returns false without prompting when the remote project could not be read or nothing
        /// changed. A dismissed question counts as no.
        /// </summary>
        private async Task<bool> ConfirmGetLatestAsync(WebProject webProject)
        {
            var remoteProject = await GetRemoteProjectAsync(webProject.LocalProjectPath);
            if (remoteProject == null)
            {
                return false;
            }

            var remoteProjectChanges = _webProjectChangesTracker.GetChanges(webProject, remoteProject.LastModifiedTime);
            if (!remoteProjectChanges.IsDirty)
            {
                return false;
            }

            using var scope = _telemetryProvider.NewDialogTrackingScope("Project.GetLatestFromWeb");
            scope.Result = _messageBoxService.ShowQuestion(
                strings.WebProject_GetLatestConfirmation,
                strings.WebProject_GetLatest) ?? false;
            return scope.Result.Value;
        }

        /// <summary>
        /// On a 401 or 403 the unlink prompt runs and null is returned; any other error is
        /// rethrown.
        /// </summary>
        private async Task<ProjectDto> GetRemoteProjectAsync(string projectPath)
        {
            try
            {
                return await _webProjectAccessService.GetRemoteProjectAsync();
            }
            catch (Exception ex)
            {
                if (await HandleWebProjectAccessExceptionAsync(projectPath, ex))
                {
                    return null;
                }

                throw;
            }
        }

        private void SaveCopy()
        {
            _copyProjectViewModel.Initialize();
            _windowFactory.ShowDialog<SaveAsProjectDialog>(_copyProjectViewModel);
        }

        /// <summary>
        /// No project hides the popup and a linked project always shows it. An unlinked project
        /// needs core web compatibility.
        /// </summary>
        private bool AllowsWebProjectOperations()
        {
            if (_project == null) return false;
            if (_webProject != null) return true;

            return _projectWebCompatibilityValidator.HasCoreCompatibility(_project);
        }

        /// <summary>
        /// The project explorer is refreshed after the files change so the tree matches the disk.
        /// </summary>
        private async Task ApplyFilesChangesForNewWebProjectAsync()
        {
            if (IsNewWebProject) // existing web project has OriginalFilesHash
            {
                await _webProjectService.ApplyWebProjectFilesChangesAsync(_webProject);
                await _treeProjectExplorer.OnRefresh();
            }
        }

        /// <summary>
        /// The work is posted to the dispatcher and not awaited, so the flag update and command
        /// refresh run later on the dispatcher thread.
        /// </summary>
        private async void ConnectionSettingsServiceConnectionChanged(object sender, ConnectionStatusEventArgs e)
        {
            _dispatcherService.BeginInvokeAsync(async () =>
            {
                var cloudSettings = await _connectionSettingsService.GetCurrentSettings();
                _isCloudConnected = cloudSettings.IsCloud;

                MainSaveInCloudCommand.RaiseCanExecuteChanged();
                CreateInCloudCommand.RaiseCanExecuteChanged();
            });
        }
    }
}
