/*
 * Runs the extract-as-library flow in two halves joined by publish events. Extract shows the
 * options dialog, runs a heavy validation and creates the library project. It then either
 * publishes the project, tagging the publish with InitiatedBy "ExtractAsLibrary", or offers to
 * open the new project. The constructor subscribes to the publish events service, and both
 * handlers act only on publishes carrying that tag. The preview handler marks them handled, and
 * the completion handler installs the package, replaces workflows or invoke activities, and swaps
 * execution templates. The options saved by Extract are the only state the two halves share.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using NuGet.Versioning;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.App.Publish;
using UiPath.Studio.ProjectPackager.Publish.Services.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Contracts.Publish;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Models;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.ViewModels;
using UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Views;
using UiPath.Studio.Plugin.Workflow.Shell.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shell.Services.Interfaces;
using UiPath.Studio.Workflow.Shared.GlobalVariables;

namespace UiPath.Studio.Plugin.Workflow.Shell.Services
{
    internal class ExtractAsLibraryManagerService : IExtractAsLibraryManagerService
    {
        private readonly IProjectService _projectService;
        private readonly IExtractAsLibraryCreateProjectService _extractAsLibraryCreateProjectService;
        private readonly IExtractAsLibraryInstallService _extractAsLibraryInstallService;
        private readonly IExtractAsLibraryReplaceWorkflowsStrategy _extractAsLibraryReplaceWorkflowsStrategy;
        private readonly IExtractAsLibraryReplaceInvokesStrategy _extractAsLibraryReplaceInvokesStrategy;
        private readonly IExtractAsLibraryExecutionTemplatesService _extractAsLibraryExecutionTemplatesService;
        private readonly IShellServiceProxy<PublishProjectCommand> _publishServiceProxy;
        private readonly IWindowFactory _windowFactory;
        private readonly ExtractAsLibraryViewModel.Factory _extractAsLibraryViewModel;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IOpenCloseCommandsService _openCloseCommandsService;
        private readonly IProjectValidationService _projectValidationService;
        private readonly IGlobalVariablesSerializer _globalVariablesSerializer;
        /// <summary>
        /// Set by each confirmed Extract call and read later by OnPublishCompleted, so a second
        /// extraction confirmed before the first publish completes would overwrite the options the
        /// first one uses.
        /// </summary>
        private ExtractAsLibraryOptions _options;

        public ExtractAsLibraryManagerService(
            IProjectService projectService,
            IExtractAsLibraryCreateProjectService extractAsLibraryCreateProjectService,
            IShellServiceProxy<PublishProjectCommand> publishServiceProxy,
            IPublishEventsService publishEventsService,
            IExtractAsLibraryInstallService extractAsLibraryInstallService,
            IExtractAsLibraryReplaceInvokesStrategy extractAsLibraryReplaceInvokesStrategy,
            IExtractAsLibraryReplaceWorkflowsStrategy extractAsLibraryReplaceWorkflowsStrategy,
            IExtractAsLibraryExecutionTemplatesService extractAsLibraryExecutionTemplatesService,
            IMessageBoxService messageBoxService,
            IOpenCloseCommandsService openCloseCommandsService,
            IProjectValidationService projectValidationService,
            IGlobalVariablesSerializer globalVariablesSerializer,
            IWindowFactory windowFactory,
            ExtractAsLibraryViewModel.Factory extractAsLibraryViewModel)
        {
            _projectService = projectService;
            _extractAsLibraryCreateProjectService = extractAsLibraryCreateProjectService;
            _extractAsLibraryInstallService = extractAsLibraryInstallService;
            _extractAsLibraryReplaceWorkflowsStrategy = extractAsLibraryReplaceWorkflowsStrategy;
            _extractAsLibraryReplaceInvokesStrategy = extractAsLibraryReplaceInvokesStrategy;
            _extractAsLibraryExecutionTemplatesService = extractAsLibraryExecutionTemplatesService;
            _publishServiceProxy = publishServiceProxy;
            _windowFactory = windowFactory;
            _extractAsLibraryViewModel = extractAsLibraryViewModel;
            _messageBoxService = messageBoxService;
            _openCloseCommandsService = openCloseCommandsService;
            _projectValidationService = projectValidationService;
            _globalVariablesSerializer = globalVariablesSerializer;
            // Subscribing here means every publish in the session reaches both handlers, so each
            // one filters on the InitiatedBy tag rather than assuming the publish came from
            // Extract.
            publishEventsService.PublishCompletedAsync += OnPublishCompleted;
            publishEventsService.PreviewPublishCompleted += PublishEventsService_PreviewPublishCompleted;
        }

        public async Task Extract()
        {
            // The dialog result is a plain bool: a dialog closed without a result (null) counts as
            // false, so Extract returns as if cancelled.
            var openResult = OpenExtractLibraryOptionsWindow();
            var dialogResult = openResult.Item1;

            if (dialogResult is not true)
            {
                return;
            }

            // Options are stored only once the dialog is confirmed, so a cancelled dialog leaves
            // those of a pending publish in place.
            _options = openResult.Item2;

            // Heavy validation runs on the current project after the dialog, so an invalid project
            // is caught before any library project is created.
            var validationStatus = (await _projectValidationService.ValidateProjectAsync(new ValidationSettings { IsHeavyValidation = true })).Item1.ValidationOperationStatus;
            switch (validationStatus)
            {
                case ValidationOperationStatus.Completed:
                case ValidationOperationStatus.Warning:
                    break;
                // This status returns without the error box that the default case shows, so the
                // user gets no message from this method.
                case ValidationOperationStatus.FailedGeneratingExpressionTrees:
                    return;
                // Every status not listed above shows the generic validation error and stops.
                default:
                    _messageBoxService.ShowError(strings.ExtractAsLibrary_ValidationFailed);
                    return;
            }

            var createProjectResult = await _extractAsLibraryCreateProjectService.CreateLibraryProject(_options);
            var projectCreated = createProjectResult.Item1;
            var libraryProject = createProjectResult.Item2;

            // When creation reports failure nothing else runs, and the returned project is not
            // read.
            if (!projectCreated)
            {
                return;
            }

            // On this path installation and replacement happen later in OnPublishCompleted;
            // Extract itself returns once the publish command has been awaited.
            if (_options.PublishAndInstall)
            {
                // This tag is the only link between this publish and the two event handlers;
                // changing it here without changing their comparisons would leave the publish
                // ignored by them.
                var projectPublishSettings = new ProjectPublishSettings { InitiatedBy = "ExtractAsLibrary" };
                await _publishServiceProxy.Execute(
                    new PublishProjectCommand(libraryProject, projectPublishSettings, UiPath.Studio.Contracts.Publish.PublishOutputType.Package));
            }
            else
            {
                // Without publishing, no install or replacement happens; the user is only offered
                // to open the new library project, named by its display name.
                var result = _messageBoxService.ShowQuestion(
                    string.Format(strings.ExtractAsLibrary_ProjectCreatedSuccessQuestion, libraryProject.DisplayName),
                    strings.ExtractAsLibrary_ProjectCreatedTitle);

                if (result is true)
                {
                    // Opens the library by its project file path; a No answer or a null result
                    // leaves the current project open.
                    await _openCloseCommandsService.OpenProjectAsync(new OpenInformation { Path = libraryProject.FilePath });
                }
            }
        }

        /// <summary>
        /// Builds the dialog view model from two facts about the current project and returns the
        /// dialog result together with the options, even when the dialog was cancelled.
        /// </summary>
        private (bool, ExtractAsLibraryOptions) OpenExtractLibraryOptionsWindow()
        {
            // The cast yields null for projects that are not workflow project models; the
            // null-conditional below then compares null with Process, so the first flag is false,
            // as it is for a Tests project.
            var projectModel = _projectService.CurrentProject as IWorkflowProjectModel;
            // Only whether any global variables exist is passed on, read from the current
            // project's directory.
            var hasGlobalVariables = _globalVariablesSerializer
                                   .LoadGlobalVariables(_projectService.CurrentProject.Directory)
                                   .Any();

            var viewModel = _extractAsLibraryViewModel(
                projectModel?.OutputType == UiPath.Project.ProjectData.OutputType.Process,
                hasGlobalVariables);
            return (_windowFactory.ShowDialog<ExtractAsLibraryWindow>(viewModel).GetValueOrDefault(), viewModel.ExtractOptions);
        }

        /// <summary>
        /// Contains no await, so it completes synchronously; it sets Handled for this service's
        /// tagged publishes and leaves every other publish's preview arguments untouched.
        /// </summary>
        private async Task PublishEventsService_PreviewPublishCompleted(object _, PreviewPublishCompletedArgs e)
        {
            if (e.CompletedArgs.Settings is ProjectPublishSettings settings &&
                settings.InitiatedBy == "ExtractAsLibrary")
            {
                e.Handled = true;
            }
        }

        private async Task OnPublishCompleted(object _, PublishCompletedArgs e)
        {
            // A failed publish ends the flow silently here, leaving the library project created
            // but not installed.
            if (!e.Success)
            {
                return;
            }

            if (e.Settings is ProjectPublishSettings settings &&
                settings.InitiatedBy == "ExtractAsLibrary")
            {
                // Installs exactly the version just published, using the package name and new
                // version from the publish settings.
                var installResult = await _extractAsLibraryInstallService.InstallLibraryPackage(e.Settings.PackageName, e.Settings.NewVersion.ToString());
                var installSuccess = installResult.Item1;
                var installedPackage = installResult.Item2;

                // On install failure the warning names the package and version, and neither
                // replacement nor templates run.
                if (!installSuccess)
                {
                    _messageBoxService.ShowWarning(string.Format(strings.ExtractAsLibrary_InstallingPackageFailed, e.Settings.PackageName, e.Settings.NewVersion.ToString()));
                    return;
                }

                // The name comes from the workflow project inside a NuGet publish result; if the
                // result is another type or any link is null, an empty name is passed to the
                // strategies and the template service.
                var libraryProjectName = (e.Result as INugetPublishResult)?.InnerResult?.WorkflowProject?.Name ?? string.Empty;

                if (_options.AlterWorkflows)
                {
                    // Only ReplaceInvokedWorkflows selects the workflows strategy;
                    // ReplaceInvokeActivities, or any other value, goes to the invokes strategy.
                    if (_options.ReplacingMode == ExtractAsLibraryReplacingMode.ReplaceInvokedWorkflows)
                    {
                        await _extractAsLibraryReplaceWorkflowsStrategy.Replace(libraryProjectName, installedPackage, _options.DeleteReplacedWorkflows);
                    }
                    else
                    {
                        await _extractAsLibraryReplaceInvokesStrategy.Replace(libraryProjectName, installedPackage, _options.DeleteReplacedWorkflows);
                    }
                }

                // Runs independently of AlterWorkflows and after any replacement, so both can
                // apply in one run.
                if (_options.SetExecutionTemplates)
                {
                    await _extractAsLibraryExecutionTemplatesService.ReplaceWithPackageTemplates(libraryProjectName, installedPackage);
                }

                // Shown after every successful install, even when neither option changed anything.
                _messageBoxService.ShowInformation(strings.ExtractAsLibrary_Completed);
            }
        }
    }
}
