/*
 * Extends the base provider with five toggles on the general project settings page: disable pause,
 * background process, persistence support, and the two PiP options. Each toggle's
 * InitializeCommand copies a project model value into the view model. Each ChangeValueCommand
 * writes the chosen value back onto the model and saves the project. Two toggles are inverted
 * relative to the stored flag, so the Initialize and Change methods for each negate in matching
 * directions. RegisterPiPSettings and UnregisterPiPSettings are protected so a derived provider
 * can offer the PiP pair alone.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.App.Desktop.DashboardControls;
using UiPath.Studio.App.Desktop.DashboardControls.Interfaces;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.Plugin.Workflow.Project.Settings
{
    class DevelopmentProjectSettingsProvider : BaseProjectSettingsProvider
    {
        /// <summary>
        /// Each key links one Register call to its Unregister call; changing one side alone leaves
        /// a toggle registered.
        /// </summary>
        private const string IsPausableButtonKey = "IsPausableButton";
        private const string IsBackgroundProcessButtonKey = "IsBackgroundProcessButton";
        private const string SupportsPersistenceButtonKey = "SupportsPersistenceButton";
        private const string ReadyForPiPButtonKey = "ReadyForPiPButton";
        private const string StartsInPiPButtonKey = "StartsInPiPButton";

        public DevelopmentProjectSettingsProvider(BaseProjectSettingsProviderServices services) : base(services)
        {
        }

        /// <summary>
        /// Registers its three toggles, then the PiP pair, then calls the base so the
        /// modern-behavior toggle is added last. The captured model is the one every command of
        /// these toggles reads and saves.
        /// </summary>
        public override void RegisterSettings(WorkflowProjectModel workflowProjectModel)
        {
            // The toggle shows "disable pause", the inverse of IsPausable, so checked means the
            // project cannot be paused.
            var disablePauseButton = new DashboardToggleSwitchViewModel
            {
                ChangeValueCommand = _commandFactory
                    .CreateTaskCommand<bool>(value => ChangeIsPausable(workflowProjectModel, value))
            };
            // The command parameter is the toggle itself, so the Initialize method sets IsChecked
            // on the instance that asked for it.
            disablePauseButton.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(value =>
                {
                    InitializeIsPausable(workflowProjectModel, value);
                });
            disablePauseButton.AutoApplyChanges = false;
            disablePauseButton.Label = strings.GeneralProjectSettings_DisablePause;
            disablePauseButton.Description = strings.GeneralProjectSettings_DisablePause_Description;

            // Checked means the process needs no user interaction; the stored flag holds the
            // inverse.
            var isBackgroundProcessButton = new DashboardToggleSwitchViewModel
            {
                ChangeValueCommand = _commandFactory
                    .CreateTaskCommand<bool>(value => ChangeIsBackgroundProcess(workflowProjectModel, value))
            };
            isBackgroundProcessButton.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(value =>
                {
                    InitializeIsBackgroundProcess(workflowProjectModel, value);
                });
            isBackgroundProcessButton.AutoApplyChanges = false;
            isBackgroundProcessButton.Label = strings.GeneralProjectSettings_IsBackgroundProcess;
            isBackgroundProcessButton.Description = strings.GeneralProjectSettings_IsBackgroundProcess_Description;

            // Not inverted: IsChecked mirrors SupportsPersistence directly.
            var supportsPersistenceButton = new DashboardToggleSwitchViewModel
            {
                ChangeValueCommand = _commandFactory
                    .CreateTaskCommand<bool>(value => ChangeSupportsPersistence(workflowProjectModel, value))
            };
            supportsPersistenceButton.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(value =>
                {
                    InitializeSupportsPersistence(workflowProjectModel, value);
                });
            supportsPersistenceButton.AutoApplyChanges = false;
            supportsPersistenceButton.Label = strings.GeneralProjectSettings_SupportsPersistence;
            supportsPersistenceButton.Description = strings.GeneralProjectSettings_SupportsPersistence_Description;

            // All five toggles share the general project settings location and differ only by key.
            _settingsUiService.Register(SettingsLocations.GeneralProjectSettings, disablePauseButton, IsPausableButtonKey);
            _settingsUiService.Register(SettingsLocations.GeneralProjectSettings, isBackgroundProcessButton, IsBackgroundProcessButtonKey);
            _settingsUiService.Register(SettingsLocations.GeneralProjectSettings, supportsPersistenceButton, SupportsPersistenceButtonKey);

            RegisterPiPSettings(workflowProjectModel);

            base.RegisterSettings(workflowProjectModel);
        }

        public override void UnregisterSettings()
        {
            // Removes the base modern-behavior toggle first, then this class's toggles and the PiP
            // pair, the reverse of registration.
            base.UnregisterSettings();
            _settingsUiService.Unregister(SettingsLocations.GeneralProjectSettings, IsPausableButtonKey);
            _settingsUiService.Unregister(SettingsLocations.GeneralProjectSettings, IsBackgroundProcessButtonKey);
            _settingsUiService.Unregister(SettingsLocations.GeneralProjectSettings, SupportsPersistenceButtonKey);
            UnregisterPiPSettings();
        }

        /// <summary>
        /// Protected so a subclass can register only these two toggles without calling
        /// RegisterSettings.
        /// </summary>
        protected void RegisterPiPSettings(WorkflowProjectModel workflowProjectModel)
        {
            var readyForPiPButton = new DashboardToggleSwitchViewModel
            {
                ChangeValueCommand = _commandFactory
                    .CreateTaskCommand<bool>(value => ChangeReadyForPiP(workflowProjectModel, value))
            };
            readyForPiPButton.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(value =>
                {
                    InitializeReadyForPiP(workflowProjectModel, value);
                });
            readyForPiPButton.AutoApplyChanges = false;
            readyForPiPButton.Label = strings.GeneralProjectSettings_ReadyForPiP;
            readyForPiPButton.Description = strings.GeneralProjectSettings_ReadyForPiP_Description;

            var startsInPiPButton = new DashboardToggleSwitchViewModel
            {
                ChangeValueCommand = _commandFactory
                    .CreateTaskCommand<bool>(value => ChangeStartsInPiP(workflowProjectModel, value))
            };
            startsInPiPButton.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(value =>
                {
                    InitializeStartsInPiP(workflowProjectModel, value);
                });
            startsInPiPButton.AutoApplyChanges = false;
            startsInPiPButton.Label = strings.GeneralProjectSettings_StartsInPiP;
            startsInPiPButton.Description = strings.GeneralProjectSettings_StartsInPiP_Description;

            _settingsUiService.Register(SettingsLocations.GeneralProjectSettings, readyForPiPButton, ReadyForPiPButtonKey);
            _settingsUiService.Register(SettingsLocations.GeneralProjectSettings, startsInPiPButton, StartsInPiPButtonKey);
        }

        /// <summary>
        /// Uses the same two keys as RegisterPiPSettings, so it pairs with that method whether or
        /// not the other toggles were registered.
        /// </summary>
        protected void UnregisterPiPSettings()
        {
            _settingsUiService.Unregister(SettingsLocations.GeneralProjectSettings, ReadyForPiPButtonKey);
            _settingsUiService.Unregister(SettingsLocations.GeneralProjectSettings, StartsInPiPButtonKey);
        }

        /// <summary>
        /// The argument is the toggle state, not the flag. For example, checking the toggle passes
        /// true, which stores IsPausable = false, and InitializeIsPausable then shows it as checked
        /// again.
        /// </summary>
        private async Task ChangeIsPausable(WorkflowProjectModel workflowProjectModel, bool disablePausable)
        {
            workflowProjectModel.IsPausable = !disablePausable;
            await _projectService.SaveAsync(workflowProjectModel);
        }

        private void InitializeIsPausable(WorkflowProjectModel workflowProjectModel, DashboardToggleSwitchViewModel viewModel)
        {
            viewModel.IsChecked = !workflowProjectModel.IsPausable;
        }

        /// <summary>
        /// Direct mapping: the toggle value is stored as is, then the project is saved.
        /// </summary>
        private async Task ChangeSupportsPersistence(WorkflowProjectModel workflowProjectModel, bool supportsPersistence)
        {
            workflowProjectModel.SupportsPersistence = supportsPersistence;
            await _projectService.SaveAsync(workflowProjectModel);
        }

        private void InitializeSupportsPersistence(WorkflowProjectModel workflowProjectModel, DashboardToggleSwitchViewModel viewModel)
        {
            viewModel.IsChecked = workflowProjectModel.SupportsPersistence;
        }

        /// <summary>
        /// Inverted like pause. For example, marking the process as background passes true, which
        /// stores RequiresUserInteraction = false in the runtime options.
        /// </summary>
        private async Task ChangeIsBackgroundProcess(
            WorkflowProjectModel workflowProjectModel, bool isBackgroundProcess)
        {
            workflowProjectModel.RuntimeOptions.RequiresUserInteraction = !isBackgroundProcess;
            await _projectService.SaveAsync(workflowProjectModel);
        }

        private void InitializeIsBackgroundProcess(
            WorkflowProjectModel workflowProjectModel, DashboardToggleSwitchViewModel viewModel)
        {
            viewModel.IsChecked = !workflowProjectModel.RuntimeOptions.RequiresUserInteraction;
        }

        /// <summary>
        /// Shows the stored PiP readiness flag unchanged.
        /// </summary>
        private void InitializeReadyForPiP(WorkflowProjectModel workflowProjectModel, DashboardToggleSwitchViewModel viewModel)
        {
            viewModel.IsChecked = workflowProjectModel.ReadyForPiP;
        }

        private async Task ChangeReadyForPiP(WorkflowProjectModel workflowProjectModel, bool readyForPiP)
        {
            workflowProjectModel.ReadyForPiP = readyForPiP;
            await _projectService.SaveAsync(workflowProjectModel);
        }

        private void InitializeStartsInPiP(WorkflowProjectModel workflowProjectModel, DashboardToggleSwitchViewModel viewModel)
        {
            viewModel.IsChecked = workflowProjectModel.StartsInPiP;
        }

        /// <summary>
        /// Stores the flag unchanged and saves the project model.
        /// </summary>
        private async Task ChangeStartsInPiP(WorkflowProjectModel workflowProjectModel, bool startsInPiP)
        {
            workflowProjectModel.StartsInPiP = startsInPiP;
            await _projectService.SaveAsync(workflowProjectModel);
        }
    }
}
