/*
 * Adds the Publish button to the ribbon's deploy group when a project loads and removes it on
 * unload, backing it with commands that send a publish request through a shell service proxy. For
 * the StudioPro profile with a non-library project, the button gets a menu with a second entry
 * that publishes test cases. That entry's command is enabled only when the project has test case
 * files. Controls added on load are remembered so unloading can unbind them, and any application
 * state change makes both commands re-check whether they may run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared;
using static UiPath.Studio.Plugin.Workflow.Contracts.Project.WorkflowProjectModelExtensions;

namespace UiPath.Studio.Plugin.Workflow.Publish.Services
{
    internal class PublishRibbonService : IPublishRibbonService
    {
        private readonly ISettingsService _settingsService;
        private readonly IProfile _profile;
        /// <summary>
        /// Descriptions added on project load; emptied on unload after each one is unbound.
        /// </summary>
        private readonly List<ControlDescription> _controlDescriptions = new List<ControlDescription>();

        /// <summary>
        /// Runs the same publish action as PublishCommand, but with a stricter enable check.
        /// </summary>
        private readonly TaskCommand<PublishOutputType?> _publishTestCasesCommand;
        private readonly IRibbonManagementService _ribbonService;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IProjectLoaderService _projectLoaderService;
        private readonly IProjectService _projectService;
        private readonly IApplicationStateService _applicationStateService;
        private readonly IShellServiceProxy<PublishProjectCommand> _publishServiceProxy;

        public IAsyncCommand<PublishOutputType?> PublishCommand { get; }

        public PublishRibbonService(IRibbonManagementService ribbonService,
            IProjectLoaderService projectLoaderService,
            IResourceIconsService resourceIconsService,
            ICommandFactory commandFactory,
            IProjectService projectService,
            IApplicationStateService applicationStateService,
            IShellServiceProxy<PublishProjectCommand> publishServiceProxy,
            ISettingsService settingsService,
            IProfile profile)
        {
            _ribbonService = ribbonService;
            _resourceIconsService = resourceIconsService;
            _projectLoaderService = projectLoaderService;
            _projectService = projectService;
            _applicationStateService = applicationStateService;
            _publishServiceProxy = publishServiceProxy;
            _settingsService = settingsService;
            _profile = profile;

            // The ribbon controls exist only between these two events, while application state
            // changes drive the enabled state of both commands.
            projectLoaderService.ProjectLoaded += ProjectLoaderService_ProjectLoaded;
            projectLoaderService.ProjectUnloaded += ProjectLoaderService_ProjectUnloaded;
            _applicationStateService.PropertyChanged += ApplicationStateService_PropertyChanged;

            PublishCommand = commandFactory.CreateTaskCommand<PublishOutputType?>(PublishExecute, CanExecutePublish);
            // Both commands share PublishExecute and differ only in their can-execute check.
            _publishTestCasesCommand = commandFactory.CreateTaskCommand<PublishOutputType?>(PublishExecute, CanExecutePublishTestCases);
        }

        /// <summary>
        /// Ignores the output type. Publishing needs an open project, file operations allowed and
        /// no restricted state.
        /// </summary>
        private bool CanExecutePublish(PublishOutputType? publishOutputType)
        {
            return _projectService.CurrentProject != null && _applicationStateService.AllowFileOperations && !_applicationStateService.IsRestricted;
        }

        private async Task PublishExecute(PublishOutputType? publishOutputType)
        {
            // Checked again at run time because the state may change after the can-execute check.
            // Without edit rights, nothing is published.
            if (!_applicationStateService.CanEditProject())
            {
                return;
            }

            // The timeout is read from shared settings at the moment of publishing, so a changed
            // setting applies to the next publish.
            var publishSettings = new PublishSettings(_settingsService.GetSettingObject<SharedSettings>().PublishProjectTimeout);
            await _publishServiceProxy.Execute(new PublishProjectCommand(_projectService.CurrentProject, publishSettings, publishOutputType));
        }

        private bool CanExecutePublishTestCases(PublishOutputType? publishOutputType)
        {
            // Test case publishing adds a further condition on top of the ordinary publish rules.
            if (!CanExecutePublish(publishOutputType))
            {
                return false;
            }

            // A project that is not a workflow model cannot be searched for test case files, so
            // the command stays disabled.
            var project = _projectService.CurrentProject as IWorkflowProjectModel;

            if (project == null)
            {
                return false;
            }

            return project.GetAllFileInfo<TestCaseFileInfo>().Any();
        }

        private void ProjectLoaderService_ProjectLoaded(object sender, EventArgs e)
        {
            var project = _projectLoaderService.CurrentProject;

            ControlDescription publishControlDescription;

            // Plain button when no test case menu is shown. The early return keeps the menu path
            // below from running.
            if (!ShowPublishTestCases(project))
            {
                publishControlDescription = new ButtonDescription
                {
                    Label = LocalizationResources.strings.PublishButton_Label,
                    Tooltip = LocalizationResources.strings.PublishButton_ToolTip,
                    Command = PublishCommand,
                    IsVisible = true,
                    IconBrush = _resourceIconsService.GetBrushFromKey("PublishIcon"),
                    AutomationId = "Ribbon_Publish"
                };

                _ribbonService.AddControl(publishControlDescription, KnownUIElements.DeployGroup); 
                _controlDescriptions.Add(publishControlDescription);

                return;
            }

            // Menu-capable button for the StudioPro case; its Key is used below to attach the test
            // case menu item.
            publishControlDescription = new ButtonWithMenuDescription
            {
                Label = LocalizationResources.strings.PublishButton_Label,
                Tooltip = LocalizationResources.strings.PublishButton_ToolTip,
                Command = PublishCommand,
                IsVisible = true,
                IconBrush = _resourceIconsService.GetBrushFromKey("PublishIcon"),
                AutomationId = "Ribbon_Publish"
            };

            _ribbonService.AddControl(publishControlDescription, KnownUIElements.DeployGroup);
            _controlDescriptions.Add(publishControlDescription);

            // Passes TestAutomation as the output type to PublishExecute, while the main button
            // sets no command parameter.
            var publishTestCasesControlDescripiton = new ButtonDescription
            {
                Label = LocalizationResources.strings.PublishTestCasesButton_Label,
                Command = _publishTestCasesCommand,
                CommandParameter = PublishOutputType.TestAutomation,
                IsVisible = true,
                IconBrush = _resourceIconsService.GetBrushFromKey("PublishIcon"),
                AutomationId = "Ribbon_PublishTestCases"
            };

            // The menu item is attached under the button's key rather than to the deploy group
            // directly.
            _ribbonService.AddMenuItem(publishTestCasesControlDescripiton, publishControlDescription.Key);

            _controlDescriptions.Add(publishTestCasesControlDescripiton);
        }

        private void ProjectLoaderService_ProjectUnloaded(object sender, EventArgs e)
        {
            foreach (var description in _controlDescriptions)
            {
                // Bindings on every stored description are released before the group is cleared
                // and the list reused for the next project.
                PropertyBinder.UnbindTarget(description);
            }

            _controlDescriptions.Clear();
            _ribbonService.ClearGroup(KnownUIElements.DeployGroup);
        }

        private void ApplicationStateService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any property change, whatever its name, makes both commands re-query their
            // can-execute checks.
            PublishCommand?.RaiseCanExecuteChanged();
            _publishTestCasesCommand?.RaiseCanExecuteChanged();
        }

        private bool ShowPublishTestCases(IWorkflowProjectModel currentProject)
        {
            const string StudioProProfileKey = "StudioPro";

            // Both conditions are required. A different profile or a library project gets the
            // plain button.
            return _profile.ProfileKey == StudioProProfileKey &&
                currentProject.OutputType != OutputType.Library;
        }
    }
}
