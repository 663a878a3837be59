/*
 * Adds two library-only toggles, include sources and compile expressions, to the project settings
 * page, on top of the base provider's settings. Both toggles share one LibraryProjectSettings
 * object stored in the project model's Settings under LibraryProjectSettingsKey. Each Initialize
 * command fills its switch from that object, and each Change command reads, updates and writes it
 * back. RegisterSettings adds the toggles before calling the base, and UnregisterSettings removes
 * them after the base, so the two methods mirror each other.
 */
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.DashboardControls;
using UiPath.Studio.App.Desktop.DashboardControls.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.Plugin.Workflow.Project.Settings
{
    internal class LibraryProjectSettingsProvider : BaseProjectSettingsProvider
    {
        /// <summary>
        /// These keys identify the registrations, so Register and Unregister must use the same
        /// values.
        /// </summary>
        private const string IncludeXamlKey = "IncludeXamlCheckBoxKey";
        private const string CompileExpressionsKey = "CompileExpressionsCheckBoxKey";
        /// <summary>
        /// Both toggles read and write the same stored object under this key, each changing only
        /// its own property.
        /// </summary>
        internal const string LibraryProjectSettingsKey = "LibraryProjectSettings";

        public LibraryProjectSettingsProvider(BaseProjectSettingsProviderServices services) : base(services)
        { }

        public override void RegisterSettings(WorkflowProjectModel workflowProjectModel)
        {
            // Both commands capture the project model passed in here, so they act on that model
            // until the settings are unregistered.
            var includeXamlViewmodel = new DashboardToggleSwitchViewModel
            {
                ChangeValueCommand = _commandFactory.CreateCommand<bool>(value => ChangeIncludeXaml(workflowProjectModel, value)),
                InitializeCommand = _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(value => InitializeIncludeXaml(workflowProjectModel, value)),
                AutoApplyChanges = false,
                Label = LocalizationResources.strings.PublishWindow_IncludeSources,
                Description = LocalizationResources.strings.ProjectSettings_IncludeSources_ToolTip
            };

            var compileExpressionsViewmodel = new DashboardToggleSwitchViewModel
            {
                ChangeValueCommand = _commandFactory.CreateCommand<bool>(value => ChangeCompileExpressions(workflowProjectModel, value)),
                InitializeCommand = _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(value => InitializeCompileExpressions(workflowProjectModel, value)),
                AutoApplyChanges = false,
                Label = LocalizationResources.strings.PublishWindow_CompileExpressions,
                Description = LocalizationResources.strings.PublishWindow_CompileExpressions_Tooltip
            };

            _settingsUiService.Register(SettingsLocations.Project, includeXamlViewmodel, IncludeXamlKey);
            _settingsUiService.Register(SettingsLocations.Project, compileExpressionsViewmodel, CompileExpressionsKey);

            base.RegisterSettings(workflowProjectModel);
        }

        public override void UnregisterSettings()
        {
            base.UnregisterSettings();
            _settingsUiService.Unregister(SettingsLocations.Project, IncludeXamlKey);
            _settingsUiService.Unregister(SettingsLocations.Project, CompileExpressionsKey);
        }

        private void ChangeIncludeXaml(WorkflowProjectModel workflowProjectModel, bool includeSourcesByDefault)
        {
            // When nothing is stored yet, a new object is created. The whole object is then
            // written back, so a stored CompileExpressions value is kept.
            var libraryProjectSettings = workflowProjectModel.Settings.GetValue<LibraryProjectSettings>(LibraryProjectSettingsKey);
            if (libraryProjectSettings is null)
            {
                libraryProjectSettings = new LibraryProjectSettings();
            }
            libraryProjectSettings.IncludeSourcesByDefault = includeSourcesByDefault;
            workflowProjectModel.Settings.SetValue(LibraryProjectSettingsKey, libraryProjectSettings);
        }

        private void InitializeIncludeXaml(WorkflowProjectModel workflowProjectModel, DashboardToggleSwitchViewModel viewModel)
        {
            var settings = workflowProjectModel.Settings.GetValue<LibraryProjectSettings>(LibraryProjectSettingsKey);
            // When no settings are stored, the switch starts checked, because the null result
            // falls back to true.
            viewModel.IsChecked = settings?.IncludeSourcesByDefault ?? true;
        }

        private void ChangeCompileExpressions(WorkflowProjectModel workflowProjectModel, bool compileExpressions)
        {
            // This mirrors ChangeIncludeXaml: a stored IncludeSourcesByDefault survives because
            // the full object is read, changed and set again.
            var libraryProjectSettings = workflowProjectModel.Settings.GetValue<LibraryProjectSettings>(LibraryProjectSettingsKey);
            if (libraryProjectSettings is null)
            {
                libraryProjectSettings = new LibraryProjectSettings();
            }
            libraryProjectSettings.CompileExpressions = compileExpressions;
            workflowProjectModel.Settings.SetValue(LibraryProjectSettingsKey, libraryProjectSettings);
        }

        private void InitializeCompileExpressions(WorkflowProjectModel workflowProjectModel, DashboardToggleSwitchViewModel viewModel)
        {
            var settings = workflowProjectModel.Settings.GetValue<LibraryProjectSettings>(LibraryProjectSettingsKey);
            // As with include sources, the switch starts checked when nothing has been stored yet.
            viewModel.IsChecked = settings?.CompileExpressions ?? true;
        }
    }
}
