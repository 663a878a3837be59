/*
 * Builds the modern-behavior toggle on the general project settings page and is the base class
 * that other project-type providers extend. RegisterSettings creates the toggle's view model and
 * registers it under a fixed key, and UnregisterSettings removes that key. The toggle's
 * InitializeCommand loads the stored value and only then subscribes to PropertyChanged. After
 * that, a user change asks to reload the project, commits and reloads, or rolls the toggle back if
 * declined. ChangeValueCommand writes the value into the model's design options and saves the
 * project.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Contracts;
using UiPath.Studio.App.Desktop.DashboardControls;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.App.URL;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using Governance = UiPath.Studio.Contracts.Governance;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Settings.Project;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.DashboardControls.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Project.Settings
{
    public class BaseProjectSettingsProvider : IDynamicProjectSettingsProvider
    {
        /// <summary>
        /// Registration and removal must use this same key, or UnregisterSettings will not find the
        /// toggle.
        /// </summary>
        private const string ModernBehaviorButtonKey = "ModernBehaviorButton";
        /// <summary>
        /// Holds the registered toggle so its handler can be detached when it is replaced, and so
        /// the change handler can read or reset IsChecked. It is null until the first registration
        /// and stays null while the profile forces modern behavior.
        /// </summary>
        private DashboardToggleSwitchViewModel _modernBehaviorViewModel;

        protected readonly IProjectReloadService _projectReloadService;
        protected readonly ISettingsUIService _settingsUiService;
        protected readonly ICommandFactory _commandFactory;
        protected readonly IProjectService _projectService;
        private readonly IProfile _profile;
        private readonly IWorkflowGovernanceService _governanceService;
        private readonly IUrlService _urlService;

        /// <summary>
        /// Copies each dependency out of the bundle; subclasses use the protected ones directly.
        /// </summary>
        public BaseProjectSettingsProvider(BaseProjectSettingsProviderServices services)
        {
            _projectReloadService = services.ProjectReloadService;
            _settingsUiService = services.SettingsUiService;
            _commandFactory = services.CommandFactory;
            _projectService = services.ProjectService;
            _profile = services.Profile;
            _governanceService = services.GovernanceService;
            _urlService = services.UrlService;
        }

        /// <summary>
        /// Overrides decide whether to call this; a provider that skips it shows no modern-behavior
        /// toggle.
        /// </summary>
        public virtual void RegisterSettings(WorkflowProjectModel workflowProjectModel)
        {
            RegisterModernBehavior(workflowProjectModel);
        }

        private void RegisterModernBehavior(WorkflowProjectModel workflowProjectModel)
        {
            // With the profile flag set, no toggle is built or registered, and the field keeps its
            // earlier value.
            if (_profile.GetFlag("ForceModernBehavior"))
                return;

            // Detaching from the replaced toggle stops its later IsChecked changes from prompting
            // a reload.
            if (_modernBehaviorViewModel != null)
                _modernBehaviorViewModel.PropertyChanged -= ModernBehaviorViewModel_PropertyChanged;

            // The new toggle has no PropertyChanged subscription yet; InitializeModernBehavior
            // adds it. IsEnabled is true when governance defines no modern-behavior policy.
            _modernBehaviorViewModel = new DashboardToggleSwitchViewModel
            {
                ChangeValueCommand = _commandFactory
                    .CreateTaskCommand<bool>(value => ChangeModernBehavior(workflowProjectModel, value))
                    .WithAnalytics("ProjectModernBehavior"),
                InitializeCommand = _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(_ =>
                {
                    // The command argument is ignored; the stored value is applied to the toggle
                    // in the field.
                    InitializeModernBehavior(workflowProjectModel);
                }),
                AutoApplyChanges = false,
                Label = strings.GeneralProjectSettings_ModernBehavior,
                Description = strings.GeneralProjectSettings_ModernBehavior_Description,
                IsEnabled = _governanceService.ModernBehavior?.AllowEdit ?? true,
                OpenDocumentationCommand =
                    _commandFactory.CreateCommand(OpenModernBehaviorDocumentation)
            };

            _settingsUiService.Register(SettingsLocations.GeneralProjectSettings, _modernBehaviorViewModel,
                ModernBehaviorButtonKey);
        }

        /// <summary>
        /// Handles only IsChecked changes made while subscribed, that is, by the user after
        /// initialization. The user confirms the reload, and a commit delegate, if set, gets the
        /// final say. If approved, the project reloads; otherwise IsChecked is set to the opposite
        /// of its current value. For example, a declined switch from off to on resets it to false.
        /// </summary>
        private async void ModernBehaviorViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(DashboardToggleSwitchViewModel.IsChecked))
                return;

            bool confirm = _projectReloadService.Confirm(strings.GeneralProjectSettings_ModernBehavior);

            if (confirm && _modernBehaviorViewModel.CommitContextAsync != null)
                confirm = await _modernBehaviorViewModel.CommitContextAsync();

            if (confirm)
                await _projectReloadService.ReloadAsync(true);
            else
                InitializeModernBehavior(!_modernBehaviorViewModel.IsChecked);
        }

        /// <summary>
        /// This removal runs even when registration was skipped because of the profile flag.
        /// </summary>
        public virtual void UnregisterSettings()
        {
            _settingsUiService.Unregister(SettingsLocations.GeneralProjectSettings, ModernBehaviorButtonKey);
        }

        private void InitializeModernBehavior(WorkflowProjectModel workflowProjectModel)
        {
            InitializeModernBehavior(workflowProjectModel.DesignOptions.ModernBehavior);
        }

        /// <summary>
        /// Sets IsChecked with the handler detached, so loading or reverting a value never prompts
        /// a reload. Removing the handler first also keeps it from being attached twice.
        /// </summary>
        private void InitializeModernBehavior(bool value)
        {
            _modernBehaviorViewModel.PropertyChanged -= ModernBehaviorViewModel_PropertyChanged;

            _modernBehaviorViewModel.IsChecked = value;

            _modernBehaviorViewModel.PropertyChanged += ModernBehaviorViewModel_PropertyChanged;
        }

        /// <summary>
        /// Sets the design option on the model, then saves the whole project model.
        /// </summary>
        private async Task ChangeModernBehavior(WorkflowProjectModel workflowProjectModel, bool value)
        {
            workflowProjectModel.DesignOptions.ModernBehavior = value;
            await _projectService.SaveAsync(workflowProjectModel);
        }

        private void OpenModernBehaviorDocumentation()
        {
            _urlService.OpenDocumentation(UrlDefinitions.ModernBehaviorUrl);
        }
    }

    /// <summary>
    /// Bundles the seven dependencies so each provider constructor takes and passes a single
    /// argument.
    /// </summary>
    public class BaseProjectSettingsProviderServices
    {
        public BaseProjectSettingsProviderServices(IProjectReloadService projectReloadService,
            ISettingsUIService settingsUiService, ICommandFactory commandFactory, IProjectService projectService,
            IProfile profile, IWorkflowGovernanceService governanceService, IUrlService urlService)
        {
            ProjectReloadService = projectReloadService;
            SettingsUiService = settingsUiService;
            CommandFactory = commandFactory;
            ProjectService = projectService;
            Profile = profile;
            GovernanceService = governanceService;
            UrlService = urlService;
        }

        public IProjectReloadService ProjectReloadService { get; }
        public ISettingsUIService SettingsUiService { get; }
        public ICommandFactory CommandFactory { get; }
        public IProjectService ProjectService { get; }
        public IProfile Profile { get; }
        public IWorkflowGovernanceService GovernanceService { get; }
        public IUrlService UrlService { get; }
    }
}
