using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Activities.Api.Workflow.Interfaces;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Analytics.Operations;
using UiPath.Studio.App.Desktop.Settings;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Entities.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services;
using UiPath.Studio.Plugin.Workflow.Project.Settings.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared.MVVM;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    using System.IO.Abstractions;
    using UiPath.Studio.Plugin.Workflow.LocalizationResources;
    using UiPath.Studio.Plugin.Workflow.Shared;
    using SharedExceptionMessages = UiPath.Studio.Plugin.Workflow.Shared.LocalizationResources.ExceptionMessages;
    using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

    /// <summary>
    /// Loads a project into a child application domain and unloads it again, raising events around
    /// each step and keeping CurrentProject, the wrapper's project and the working directory in
    /// step.
    /// </summary>
    internal class ProjectLoaderService : IProjectLoaderService
    {
        private readonly IAppDomainController _appDomainController;
        private readonly IProjectBreakpointsService _optionalProjectBreakpointsService;
        private readonly IDocumentService _documentService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IStatusBarService _statusBarService;
        private readonly ISecondDomainLoaderService _secondDomainLoaderProxy;
        private readonly IOutputLoggerService _loggerService;
        private readonly IFileSystem _fileSystem;
        private readonly IPathConstants _pathConstants;
        private readonly IProjectWrapperProxy _projectWrapper;
        private readonly IWorkflowProjectSettingsPageProviderProxy _sdkSettingsPageProvider;
        private readonly IProjectService _projectService;
        private readonly IEntitiesRestoreService _entitiesRestoreService;
        private readonly ISettingsProjectOpenBehavior _settingsBehavior;
        private readonly ITelemetryProvider _telemetryProvider;

        public event EventHandler ProjectLoaded;

        public event EventHandler ProjectUnloading;

        public event EventHandler ProjectUnloaded;

        public IWorkflowProjectModel CurrentProject { get; private set; }

        public bool IsReloadingProject { get; private set; }

        public ProjectLoaderService(
            IAppDomainController controller,
            Func<IProjectBreakpointsService> projectBreakpointsServiceFactory,
            IDocumentService documentService,
            IProjectService projectService,
            IEntitiesRestoreService entitiesRestoreService,
            IDispatcherService dispatcherService,
            IStatusBarService statusBarService,
            IOutputLoggerService loggerService,
            ISecondDomainLoaderService secondDomainLoaderProxy,
            IWorkflowProjectSettingsPageProviderProxy sdkSettingsPageProvider,
            IFileSystem fileSystem,
            IPathConstants pathConstants,
            IProjectWrapperProxy projectWrapper,
            ISettingsProjectOpenBehavior settingsBehavior,
            ITelemetryProvider telemetryProvider)
        {
            // The factory is invoked once and may return null, so every use of this service goes
            // through a null check.
            _optionalProjectBreakpointsService = projectBreakpointsServiceFactory.Invoke();
            _documentService = documentService;
            _dispatcherService = dispatcherService;
            _statusBarService = statusBarService;
            _secondDomainLoaderProxy = secondDomainLoaderProxy;
            _loggerService = loggerService;
            _fileSystem = fileSystem;
            _pathConstants = pathConstants;
            _appDomainController = controller;
            _projectWrapper = projectWrapper;
            _sdkSettingsPageProvider = sdkSettingsPageProvider;
            _projectService = projectService;
            _entitiesRestoreService = entitiesRestoreService;
            _settingsBehavior = settingsBehavior;
            _telemetryProvider = telemetryProvider;
        }

        /// <summary>
        /// Must run before LoadProject, which throws when no child domain has been created.
        /// </summary>
        public async Task CreateProjectAppDomain(IWorkflowProjectModel project)
        {
            using var _ = _telemetryProvider.CreateTelemetryOperationScope(nameof(CreateProjectAppDomain));

            _statusBarService.SetStatus(strings.StatusBar_CreatingProjectWorkspace);
            // The wrapper gets the project before entities are restored and the domain is built.
            _projectWrapper.SetCurrentProject(project);
            await _entitiesRestoreService.RestoreAsync(project.InternalProject);
            var args = new AppDomainArgs(project);
            await _appDomainController.CreateAppDomain(args);
        }

        public async Task LoadProject(IWorkflowProjectModel project)
        {
            using var _ = _telemetryProvider.CreateTelemetryOperationScope(nameof(LoadProject));

            Argument.IsNotNull(nameof(project), project);

            // Only one project can be loaded at a time; reload goes through the unload path
            // instead.
            if (CurrentProject != null)
            {
                throw new InvalidOperationException(SharedExceptionMessages.AProjectIsAlreadyLoaded);
            }

            if (!_appDomainController.IsChildAppDomainCreated)
            {
                throw new InvalidOperationException(ExceptionMessages.ProjectAppDomainNotCreated);
            }

            await LoadProjectInternal(project);
            await OnProjectLoaded();
        }

        /// <summary>
        /// With no argument the current project is loaded again; with nothing loaded the call does
        /// nothing.
        /// </summary>
        public async Task ReloadProject(IWorkflowProjectModel project = null)
        {
            if (CurrentProject == null)
            {
                // Nothing is loaded, no need to reload.
                return;
            }

            if (project == null)
            {
                project = CurrentProject;
            }

            IsReloadingProject = true;
            try
            {
                // The unload sets CurrentProject to null, so the project to reload is captured first.
                UnloadProjectAndAppDomain();
                await CreateProjectAppDomain(project);
                await LoadProjectInternal(project);
                // Editors unloaded during the unload are loaded again here only on reload; a first
                // LoadProject does not touch editors.
                LoadDocumentEditors();
                await OnProjectLoaded();
            }
            finally
            {
                IsReloadingProject = false;
            }
        }

        public void UnloadProjectAndAppDomain()
        {
            // Listeners hear ProjectUnloading on the dispatcher before services, editors and the
            // domain are torn down.
            _dispatcherService.InvokeIfRequired(() => ProjectUnloading?.Invoke(this, EventArgs.Empty));

            try
            {
                UnregisterServices();
                UnloadDocumentEditors();

                UnloadProjectAppDomain();
            }
            catch (Exception e)
            {
                // Any failure while tearing down comes back as a CriticalException, with the
                // original error kept as the inner exception.
                throw new CriticalException(ExceptionMessages.UnableToUnloadProject, e);
            }
            finally
            {
                // Runs even when teardown fails, so the service always ends with no project, the
                // working directory back on the executing folder, and ProjectUnloaded raised.
                CurrentProject = null;
                _projectWrapper.SetCurrentProject(null);
                _fileSystem.Directory.SetCurrentDirectory(_pathConstants.ExecutingFolder);

                _dispatcherService.InvokeIfRequired(() => ProjectUnloaded?.Invoke(this, EventArgs.Empty));
            }
        }

        private Task LoadProjectInternal(IWorkflowProjectModel project)
        {
            // Runs on a pool thread so loading assemblies into the second domain does not block
            // the UI thread.
            return Task.Run(async () =>
            {
                using var _ = _telemetryProvider.CreateTelemetryOperationScope(nameof(LoadProjectInternal));

                // Breakpoints and the before-load settings step run before the domain loads its
                // dependencies; the after-load step runs only once they are in.
                _optionalProjectBreakpointsService?.Load(project);
                await _settingsBehavior.ExecuteBeforeDomainLoad(project);

                _statusBarService.SetStatus(strings.StatusBar_AddingDependencies);

                // The container can be null when the child domain has no container, and it is
                // passed on as it is.
                var container = _appDomainController.ChildAppDomainContainer?.AssemblyContainer;
                using (var task = _secondDomainLoaderProxy.LoadFromContainerAsync(container).AsAwaitable())
                {
                    await task;
                }

                await _settingsBehavior.ExecuteAfterDomainLoad(project);

                // CurrentProject is set only after the domain load finishes, so a failed load
                // leaves it null and a later LoadProject is not refused.
                CurrentProject = project;

                // Relative paths used during the session then resolve against the project folder;
                // unload sets it back.
                _fileSystem.Directory.SetCurrentDirectory(CurrentProject.Directory);

                RegisterServices();
            });
        }

        private void RegisterServices()
        {
            _projectService.RegisterService<IProjectSettingsPageProvider>(_sdkSettingsPageProvider);
        }

        private void UnregisterServices()
        {
            _projectService.UnregisterService<IProjectSettingsPageProvider>(_sdkSettingsPageProvider);
        }

        private async Task OnProjectLoaded()
        {
            await _dispatcherService.InvokeAsync(() => ProjectLoaded?.Invoke(this, EventArgs.Empty));
        }

        private void UnloadDocumentEditors()
        {
            foreach (var editor in GetWorkflowDocumentEditors())
            {
                editor.Unload();
            }
        }

        private void LoadDocumentEditors()
        {
            // Failures are collected first and handled after every editor has had its turn, so one
            // broken document does not stop the others from loading.
            var loadErrors = new List<Tuple<IDocumentEditor, string>>();

            foreach (var editor in GetWorkflowDocumentEditors())
            {
                try
                {
                    editor.Load();
                }
                catch (Exception ex)
                {
                    loadErrors.Add(new Tuple<IDocumentEditor, string>(editor, ex.Message));
                    ex.Trace();
                }
            }

            foreach (var error in loadErrors)
            {
                try
                {
                    _loggerService.Log(new LogEventArgs(DateTime.Now, string.Format(ExceptionMessages.FailedToReloadEditorForDocument, error.Item1?.Document?.FilePath ?? string.Empty, error.Item2), UiPath.Models.LogLevel.Error));
                    // An editor that fails to load is closed; a failure while logging or closing
                    // is only traced so the rest are still handled.
                    error.Item1.TryClose();
                }
                catch (Exception exception)
                {
                    exception.Trace();
                }
            }
        }

        /// <summary>
        /// Only workflow documents that have an open editor are included.
        /// </summary>
        private IEnumerable<IDocumentEditor> GetWorkflowDocumentEditors()
        {
            var documentEditors = new List<IDocumentEditor>();

            foreach (var doc in _documentService.Documents)
            {
                if (doc is WorkflowDocument)
                {
                    var editor = _documentService.GetEditor(doc);
                    if (editor != null)
                    {
                        documentEditors.Add(editor);
                    }
                }
            }

            return documentEditors;
        }

        private void UnloadProjectAppDomain()
        {
            _appDomainController.UnloadAppDomain();

            // Native libraries are unloaded on the dispatcher after the domain is gone.
            _dispatcherService.Invoke(() => DriverUnloader.UnloadNativeLibraries(), true);
        }
    }
}
