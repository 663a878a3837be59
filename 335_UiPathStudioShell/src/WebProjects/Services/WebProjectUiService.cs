/*
 * Handles Studio Web launch arguments and keeps the web project status popup in step with the open
 * project. ProcessArgs checks sign-in, works out the target folder, checks that it can be written,
 * and then calls the web project service under a busy indicator, returning the main workflow path
 * or null. The project lifecycle events (opening, opened, updated, closing) and access changes are
 * routed to the popup view model on the dispatcher. _infoBarId is shared between the access-change
 * handler, which shows an info bar for an error, and the later clear or close that removes it.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Service.Api;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Processes;
using UiPath.Studio.App.FileSystem;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Desktop.Wrappers;
using UiPath.Studio.Contracts.GettingStarted;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Shell.Services.Interfaces;
using UiPath.Studio.Shell.Utilities;
using UiPath.Studio.Shell.WebProjects.Models;
using UiPath.Studio.Shell.WebProjects.ViewModels;

namespace UiPath.Studio.Shell.WebProjects.Services;

[Export(typeof(IWebProjectUiService))]
internal sealed class WebProjectUiService : IWebProjectUiService, IProcessArgumentsHandler<StudioWebArgs>
{
    /// <summary>
    /// A random key per instance identifies the popup's status bar item.
    /// </summary>
    private readonly string _popupKey = Guid.NewGuid().ToString();
    /// <summary>
    /// Holds the most recent info bar shown for an access error, so a later successful access
    /// change or the closing project can close it.
    /// </summary>
    private int? _infoBarId;

    private readonly WebProjectPopupViewModel _popupViewModel;
    private readonly IWebProjectAccessService _webProjectAccessService;
    private readonly IWebProjectService _webProjectService;
    private readonly IProjectService _projectService;
    private readonly IOutputLoggerService _outputLogger;
    private readonly IUserOperationsService _userOperationService;
    private readonly IGettingStartedWizard _gettingStartedWizard;
    private readonly IInfoBarService _infoBarService;
    private readonly IMessageBoxService _messageBoxService;
    private readonly IBusyService _busyService;
    private readonly IDispatcherService _dispatcherService;
    private readonly IFileSystem _fileSystem;
    private readonly PathAccessLockService.Factory _studioProjectSessionLockFactory;
    private readonly IDesktopProcessUtils _desktopProcessUtils;
    private readonly IApplication _application;

    [ImportingConstructor]
    public WebProjectUiService(
        WebProjectPopupViewModel popupViewModel,
        IWebProjectAccessService webProjectAccessService,
        IWebProjectService webProjectService,
        IProjectService projectService,
        IStatusBarService statusBarService,
        IOutputLoggerService outputLogger,
        IProjectUIService infoBarService,
        IUserOperationsService userOperationService,
        IGettingStartedWizard gettingStartedWizard,
        IInfoBarServiceWithNotifications infoBarServiceWithNotifications,
        IMessageBoxService messageBoxService,
        IBusyService busyService,
        IDispatcherService dispatcherService,
        IFileSystem fileSystem,
        IProfile profile,
        PathAccessLockService.Factory studioProjectSessionLockFactory,
        IDesktopProcessUtils desktopProcessUtils,
        IApplication application)
    {
        _popupViewModel = popupViewModel;
        _webProjectAccessService = webProjectAccessService;
        _webProjectService = webProjectService;
        _projectService = projectService;
        _outputLogger = outputLogger;
        _userOperationService = userOperationService;
        _gettingStartedWizard = gettingStartedWizard;
        // Business profiles get the info bar service that also sends notifications; other profiles
        // use the project UI service.
        _infoBarService = profile.IsBusiness() ? infoBarServiceWithNotifications : infoBarService;
        _messageBoxService = messageBoxService;
        _busyService = busyService;
        _dispatcherService = dispatcherService;
        _fileSystem = fileSystem;
        _studioProjectSessionLockFactory = studioProjectSessionLockFactory;
        _desktopProcessUtils = desktopProcessUtils;
        _application = application;

        // The popup is registered and every event is subscribed in the constructor, so the service
        // reacts as soon as it is created.
        statusBarService.RegisterStatusBarItem(_popupViewModel, _popupKey);
        _webProjectAccessService.AccessChanged += WebProjectAccessService_AccessChanged;
        
        projectService.ProjectOpening += ProjectService_ProjectOpening;
        projectService.ProjectOpened += ProjectService_ProjectOpened;
        projectService.ProjectUpdated += ProjectService_ProjectUpdated;
        projectService.ProjectClosing += ProjectService_ProjectClosing;
    }
    
    public async Task<string> ProcessArgs(StudioWebArgs arguments)
    {
        try
        {
            // Only process download request after the user has successfully logged in
            if (!AuthenticationUtils.EnsureUserSignedIn(_userOperationService, _gettingStartedWizard))
            {
                return null;
            }

            // Ensure that it is possible to download the web project at the destination location
            var projectPath = _webProjectService.GetWebProjectFolder(arguments.ProjectId);
            if (!CanDownload(projectPath))
            {
                return null;
            }

            // Download the project and process the WebArgs project state
            using (_busyService.Begin(LocalizationResources.strings.WebProject_GettingLatest))
            {
                // The busy indicator is disposed after SaveAsync finishes or throws, because the
                // using block wraps the awaited call.
                return await _webProjectService.SaveAsync(projectPath, arguments);
            }
        }
        catch (Exception e)
        {
            // Any failure is traced and then turned into a user message by the access service; an
            // empty message means no dialog is shown.
            e.Trace();
            HandleAccessError(e);
        }

        return null;
    }
    
    internal bool CanDownload(string toLocation)
    {
        // A missing or empty folder can be downloaded into without asking.
        if (!_fileSystem.Directory.Exists(toLocation) || _fileSystem.IsDirectoryEmpty(toLocation))
        {
            return true;
        }

        // The project is already opened in another Studio Session
        if (IsAlreadyOpenedInAnotherStudioInstance(toLocation))
        {
            return false;
        }

        // A dismissed dialog returns null, which counts as declining the overwrite.
        return _messageBoxService.ShowQuestion(LocalizationResources.strings.DownloadWebProject_ProjectExists_QuestionMessage,
            LocalizationResources.strings.DownloadWebProject_ProjectExists_QuestionTitle) ?? false;
    }
    
    internal void HandleAccessError(Exception exception)
    {
        var error = _webProjectAccessService.GetWebProjectAccessError(exception);
        if (!string.IsNullOrEmpty(error))
        {
            _messageBoxService.ShowError(error);   
        }
    }

    private bool IsAlreadyOpenedInAnotherStudioInstance(string projectDir)
    {
        var isLocked = false;
        using var projectSessionLock = _studioProjectSessionLockFactory(() => projectDir);
        // A failed TryLock means another process holds the session lock. The using declaration
        // releases a lock taken here when the method returns.
        isLocked = !projectSessionLock.TryLock();

        if (!isLocked) return false;

        Trace.TraceWarning($"Canceled download to {projectDir} because the project is already opened in another Studio instance");
        _messageBoxService.ShowInformation(LocalizationResources.strings.DownloadWebProject_ProjectAlreadyOpened_Message, LocalizationResources.strings.DownloadWebProject_Title);
        var ownerProcessId = projectSessionLock.GetOwnerProcessId();
        // When the owner process is known, its window is brought to the front and this application
        // shuts down. The method still returns true, so the download is cancelled either way.
        if (ownerProcessId.HasValue)
        {
            _desktopProcessUtils.BringProcessWindowToFront(ownerProcessId.Value);
            _application.ShutDown();
        }

        return true;
    }
    
    private void ProjectService_ProjectOpened(object sender, ProjectEventArgs ev)
    {
        UpdatePopupViewModel();
    }

    private void ProjectService_ProjectUpdated(object sender, ProjectEventArgs e)
    {
        UpdatePopupViewModel();
    }

    private async Task ProjectService_ProjectClosing(object sender, ProjectEventArgs ev)
    {
        // Pending changes are saved to the cloud before the popup is cleared, because clearing it
        // with nulls detaches it from the project.
        await _popupViewModel.SaveInCloudCommand.ExecuteAsync();
        await _popupViewModel.UpdateAsync(null, null);
        _infoBarService.CloseInfoBar(_infoBarId);
    }

    private async Task ProjectService_ProjectOpening(object sender, FileInfoArgs e)
    {
        // The call is awaited, so the task returned to the project service completes only once the
        // latest files have been fetched on the dispatcher.
        await _dispatcherService.InvokeAsync(async () =>
        {
            // The web project record is looked up in the folder that contains the opened project
            // file.
            var projectPath = e.File.Directory.FullName;
            var webProject = _webProjectService.LoadWebProject(projectPath);
            await _popupViewModel.GetLatestAsync(webProject);
        });
    }
    
    private void WebProjectAccessService_AccessChanged(object sender, WebProjectAccessEventArgs ev)
    {
        // BeginInvoke does not wait, so several access changes can be handled in sequence on the
        // dispatcher after the event returns.
        _dispatcherService.BeginInvoke(async () =>
        {
            await _popupViewModel.SetupWebAccesibility(ev);
            if (!string.IsNullOrEmpty(ev.ErrorMessage))
            {
                // The new info bar id replaces the stored one, so only the most recent bar is
                // closed later.
                _infoBarId = _infoBarService.ShowInfoBar(new InfoBarMessage(ev.ErrorMessage, log:true));
                _outputLogger.Log(
                    new LogEventArgs(ev.ErrorMessage, LogLevel.Error));
            }
            else
            {
                _infoBarService.CloseInfoBar(_infoBarId);
            }
        }, saveToPerformanceTrace: true);
    }

    private void UpdatePopupViewModel()
    {
        // CurrentProject may be null when no project is open. The resulting exception is traced
        // inside the dispatcher callback and the popup keeps its previous state.
        _dispatcherService.BeginInvokeAsync(async () =>
        {
            try
            {
                var project = _projectService.CurrentProject;
                var webProject = _webProjectService.LoadWebProject(project.Directory);
                await _popupViewModel.UpdateAsync(project, webProject);
            }
            catch (Exception e)
            {
                e.Trace();
            }
        });
    }
}
