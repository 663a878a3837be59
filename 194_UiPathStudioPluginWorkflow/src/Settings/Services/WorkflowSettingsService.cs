/*
 * Builds the workflow plugin's entries on the settings screen and ties each one to a governed
 * value. The constructor registers path text boxes and toggle switches in the Advanced, Design and
 * Dashboard locations of the settings UI service. It registers them again whenever the governance
 * service raises its state-changed event, and Dispose detaches from that event and unregisters the
 * same keys. The commands of each view model read and write one governed value: path boxes
 * validate input before storing it and report a validation result, while toggles map their checked
 * state onto a value. Profile flags and the profile key decide which entries exist, and the
 * unregister code repeats those checks so it removes the same set.
 */
using System;
using System.IO.Abstractions;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.DashboardControls;
using DesktopStrings = UiPath.Studio.App.Desktop.LocalizationResources.strings;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Projects.Services;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Governance;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Governance.Services;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using UiPath.Studio.ProjectPackager.Publish;
using UiPath.Studio.ProjectPackager.Publish.Services;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.App.Desktop.DashboardControls.Interfaces;
using UiPath.Studio.Plugin.Workflow.Settings.Models;
using ValidationResult = UiPath.Studio.App.Validation.ValidationResult;
using ExpressionLanguage = UiPath.Project.ExpressionLanguage;

namespace UiPath.Studio.Plugin.Workflow.Settings.Services
{
    /// <summary>
    /// Holds an event subscription on the governance service, so it has to be disposed for that
    /// handler to be detached and its settings entries to be removed.
    /// </summary>
    internal class WorkflowSettingsService : IWorkflowSettingsService, IDisposable
    {
        /// <summary>
        /// Keys that identify each entry in the settings UI. Register and Unregister both go
        /// through these constants, so an entry is only removed if the same key was used for both
        /// calls.
        /// </summary>
        internal const string DefaultProjectPathTextbox = "DefaultProjectPathTextbox";
        internal const string DefaultPublishProcessPathTextbox = "DefaultPublishProcessPathTextbox";
        internal const string DefaultPublishLibraryPathTextbox = "DefaultPublishLibraryPathTextbox";
        internal const string DefaultPublishTemplatePathTextbox = "DefaultPublishTemplatePathTextbox";
        internal const string IsDockedCreatedAnnotationDashboardToggleSwitch = "IsDockedCreatedAnnotationDashboardToggleSwitch";
        internal const string IsCollapsedViewSlimDashboardToggleSwitch = "IsCollapsedViewSlimDashboardToggleSwitch";
        internal const string RunAnalyzerOnPublishDashboardToggleSwitch = "RunAnalyzerOnPublishDashboardToggleSwitch";
        internal const string RunAnalyzerOnRunDashboardToggleSwitch = "RunAnalyzerOnRunDashboardToggleSwitch";
        internal const string AnalyzeRpaXamlOnlyToggleSwitch = "AnalyzeRpaXamlOnlyToggleSwitch";
        internal const string DefaultCSharpProjectToggleSwitch = "DefaultCSharpProjectToggleSwitch";
        internal const string ModernBehaviorToggleSwitch = "ModernBehaviorToggleSwitch";
        internal const string ObjectRepositoryEnforcedToggleSwitch = "ObjectRepositoryEnforcedToggleSwitch";
        /// <summary>
        /// The key registered for the analyzer rule path box is the string value shown here.
        /// Registration and removal both use this constant, so they stay in step whatever the value
        /// is.
        /// </summary>
        internal const string DefaultWorkflowAnalyzerPathTextbox = "DefaultWorkflowAnalyzerPathSwitch";


        /// <summary>
        /// Receives the Register and Unregister calls for every entry this class builds.
        /// </summary>
        private readonly ISettingsUIService _settingsUiService;
        /// <summary>
        /// Source of every governed value, its AllowEdit lock and the state-changed event that
        /// triggers re-registration.
        /// </summary>
        private readonly IWorkflowGovernanceService _workflowGovernanceService;
        private readonly IDialogService _dialogService;
        private readonly ICommandFactory _commandFactory;
        private readonly IExtendedFileSystem _extendedFileSystem;
        /// <summary>
        /// Used only by the object repository toggle, to check whether a project is open before
        /// offering a reload.
        /// </summary>
        private readonly IProjectService _projectService;
        private readonly IProjectReloadService _projectReloadService;
        /// <summary>
        /// Its flags and profile key decide which optional entries are registered and, later,
        /// unregistered.
        /// </summary>
        private readonly IProfile _profile;
        /// <summary>
        /// Checks paths entered in the path boxes: the feed URL check serves the project and
        /// publish paths, and the local folder check serves the analyzer rule path.
        /// </summary>
        private readonly PublishSettingsValidator _validator;
        /// <summary>
        /// Shared result objects that every path box reuses. One reports a saved value and the
        /// other a cleared one, so changing either instance changes what all boxes show.
        /// </summary>
        private readonly ValidationResult _successValidationResult;
        private readonly ValidationResult _defaultValidationResult;

        public WorkflowSettingsService(
            ISettingsUIService settingsUiService,
            IWorkflowGovernanceService workflowGovernanceService,
            IProjectService projectService,
            IProjectReloadService projectReloadService,
            IDialogService dialogService,
            ICommandFactory commandFactory,
            IExtendedFileSystem extendedFileSystem,
            IProfile profile)
        {
            _settingsUiService = settingsUiService;
            _workflowGovernanceService = workflowGovernanceService;
            _projectService = projectService;
            _projectReloadService = projectReloadService;
            _dialogService = dialogService;
            _commandFactory = commandFactory;
            _extendedFileSystem = extendedFileSystem;
            _profile = profile;
            _validator = new PublishSettingsValidator(extendedFileSystem);
            // Remark-level result shown after a non-empty path has been stored.
            _successValidationResult = new ValidationResult(ValidationStatus.Remark, ValidationSeverity.Remark)
            {
                SuccessMessage = DesktopStrings.SettingSavedDefaultMessage
            };
            // Remark-level result shown after an empty path has been stored, which resets the
            // setting.
            _defaultValidationResult = new ValidationResult(ValidationStatus.Remark, ValidationSeverity.Remark)
            {
                SuccessMessage = DesktopStrings.SettingResetedMessage
            };

            // Registration happens before the handler is attached, so the entries already exist
            // before any governance change can trigger a second registration.
            RegisterSettings();
            ((ICategoryGovernanceService)workflowGovernanceService).GovernanceStateChanged += OnGovernanceStateChanged;
        }

        /// <summary>
        /// Rebuilds and registers every view model again when governance changes. Tooltips,
        /// IsEnabled on the path boxes and the C# description all read AllowEdit only when the view
        /// model is created, so without this step they would keep showing the old lock state. The
        /// same keys are registered again without being unregistered first.
        /// </summary>
        private void OnGovernanceStateChanged(object sender, EventArgs e)
        {
            RegisterSettings();
        }

        /// <summary>
        /// Detaches the handler first, so a governance change during teardown cannot register
        /// entries again after they have been removed.
        /// </summary>
        public void Dispose()
        {
            ((ICategoryGovernanceService)_workflowGovernanceService).GovernanceStateChanged -= OnGovernanceStateChanged;
            UnregisterGlobalSettings();
            UnregisterSlimViewSetting();
        }

        /// <summary>
        /// Entry point for both the constructor and the governance handler. It covers the general
        /// settings and the optional slim-view toggle.
        /// </summary>
        internal void RegisterSettings()
        {
            RegisterGlobalSettings();
            RegisterSlimViewSetting();
        }

        /// <summary>
        /// Creates all view models first and then registers them. The object repository toggle has
        /// to exist before the modern behavior toggle is built, because that toggle takes it as its
        /// dependent switch.
        /// </summary>
        private void RegisterGlobalSettings()
        {
            var defaultProjectPathViewModel = CreateDefaultProjectPathViewModel();

            var defaultPublishProcessPathTextboxViewModel = CreateDefaultProcessPublishPathViewModel();
            var defaultPublishLibraryPathTextboxViewModel = CreateDefaultProcessLibraryPathViewModel();
            var defaultPublishTemplatePathTextboxViewModel = CreateDefaultProjectTemplatePublishPathViewModel();

            var defaultWorkflowAnalyzerRulePathViewModel = CreateDefaultWorkflowAnalyzerRulePathViewModel();

            var isDockedAnnotationViewModel = CreateIsDockedCreatedAnnotationViewModel();
            var enforceAnalyzerBeforePublishViewModel = CreateRunAnalyzerOnPublishViewModel();
            var enforceAnalyzerBeforeRunViewModel = CreateRunAnalyzerOnRunViewModel();
            var analyzeRpaXamlOnlyViewModel = CreateAnalyzeRpaXamlOnlyViewModel();
            var defaultCSharpProjectViewModel = CreateDefaultCSharpProjectViewModel();
            // Stays null unless the object browser flag is set. Both methods below accept the
            // null: one then skips the object repository entry, and the other builds a modern
            // behavior toggle with no dependent switch.
            DashboardToggleSwitchViewModel obEnforcedViewModel = null;

            if (_profile.GetFlag("EnableObjectBrowser"))
            {
                obEnforcedViewModel = CreateObjectRepositoryEnforcedViewModel();
            }

            // The four path boxes and the analyzer rule path box always go in the Advanced
            // location.
            _settingsUiService.Register(SettingsLocations.Advanced, defaultProjectPathViewModel, DefaultProjectPathTextbox);

            _settingsUiService.Register(SettingsLocations.Advanced, defaultPublishProcessPathTextboxViewModel,
                DefaultPublishProcessPathTextbox);
            _settingsUiService.Register(SettingsLocations.Advanced, defaultPublishLibraryPathTextboxViewModel,
                DefaultPublishLibraryPathTextbox);
            _settingsUiService.Register(SettingsLocations.Advanced, defaultPublishTemplatePathTextboxViewModel,
                DefaultPublishTemplatePathTextbox);

            _settingsUiService.Register(SettingsLocations.Advanced, defaultWorkflowAnalyzerRulePathViewModel, DefaultWorkflowAnalyzerPathTextbox);

            // The C# default toggle is offered only under the StudioPro profile key, although its
            // view model is always built. UnregisterGlobalSettings checks the same key.
            if (_profile.ProfileKey == "StudioPro")
            {
                _settingsUiService.Register(SettingsLocations.Design, defaultCSharpProjectViewModel, DefaultCSharpProjectToggleSwitch);
            }

            _settingsUiService.Register(SettingsLocations.Design, isDockedAnnotationViewModel,
                IsDockedCreatedAnnotationDashboardToggleSwitch);

            // The modern behavior toggle is registered before the object repository toggle and
            // receives it, so turning modern behavior off can also turn the object repository
            // setting off.
            AddModernBehaviorFlag(obEnforcedViewModel);
            AddObjectBrowserSettings(obEnforcedViewModel);

            // The three analyzer toggles always go in the Dashboard location.
            _settingsUiService.Register(SettingsLocations.Dashboard, enforceAnalyzerBeforePublishViewModel,
                RunAnalyzerOnPublishDashboardToggleSwitch);

            _settingsUiService.Register(SettingsLocations.Dashboard, enforceAnalyzerBeforeRunViewModel,
                RunAnalyzerOnRunDashboardToggleSwitch);
            
            _settingsUiService.Register(SettingsLocations.Dashboard, analyzeRpaXamlOnlyViewModel,
                AnalyzeRpaXamlOnlyToggleSwitch);
        }

        /// <summary>
        /// Registers the object repository toggle only when RegisterGlobalSettings created one,
        /// that is, when the object browser flag is set.
        /// </summary>
        private void AddObjectBrowserSettings(DashboardToggleSwitchViewModel obEnforcedViewModel)
        {
            if (obEnforcedViewModel == null)
            {
                return;
            }

            _settingsUiService.Register(SettingsLocations.Design, obEnforcedViewModel,
                ObjectRepositoryEnforcedToggleSwitch);
        }

        /// <summary>
        /// When the profile forces modern behavior, no toggle is offered. An object repository
        /// toggle, if one exists, is then registered with nothing driving its enabled state.
        /// </summary>
        private void AddModernBehaviorFlag(DashboardToggleSwitchViewModel dependentSwitch)
        {
            if (_profile.GetFlag("ForceModernBehavior"))
            {
                return;
            }

            var modernBehaviourViewModel = CreateModernBehaviorViewModel(dependentSwitch);
            _settingsUiService.Register(SettingsLocations.Design, modernBehaviourViewModel, ModernBehaviorToggleSwitch);
        }

        /// <summary>
        /// The slim collapsed-view toggle exists only when the profile allows it.
        /// UnregisterSlimViewSetting checks the same flag.
        /// </summary>
        private void RegisterSlimViewSetting()
        {
            if (_profile.GetFlag("AllowCollapsedSlimView"))
            {
                var isCollapsedViewSlimViewModel = CreateIsCollapsedViewSlimViewModel();
                _settingsUiService.Register(SettingsLocations.Design, isCollapsedViewSlimViewModel, IsCollapsedViewSlimDashboardToggleSwitch);
            }
        }

        /// <summary>
        /// The Command and ShowPathCommand lambdas capture the view model itself, so they are
        /// assigned after the initializer. Browsing ends by running Command, so a folder picked in
        /// the dialog goes through the same validation as typed text.
        /// </summary>
        private DashboardPathTextBoxViewModel CreateDefaultProjectPathViewModel()
        {
            var defaultProjectPathViewModel = new DashboardPathTextBoxViewModel
            {
                Description = strings.GlobalSettings_DefaultProjectPath_Description,
                Label = strings.GlobalSettings_DefaultProjectPath_Label,
                DialogTitle = strings.GlobalSettings_DefaultProjectPath_DialogTitle,
                InitializeCommand = _commandFactory.CreateCommand<DashboardPathTextBoxViewModel>(InitializeDefaultProjectPath),
                Tooltip = GetTooltip(_workflowGovernanceService.DefaultProjectFolder),
                IsEnabled = _workflowGovernanceService.DefaultProjectFolder.AllowEdit
            };

            defaultProjectPathViewModel.Command =
                _commandFactory.CreateCommand<string>(path => ChangeDefaultProjectPath(defaultProjectPathViewModel, path));

            defaultProjectPathViewModel.ShowPathCommand =
                _commandFactory.CreateCommand<string>(path => ShowFolderPath(defaultProjectPathViewModel, path));

            return defaultProjectPathViewModel;
        }

        /// <summary>
        /// Uses the OutputType overloads, which turn the project type into a PublishOutputType with
        /// ToPublishOutputType(false) before reading or writing the governed path.
        /// </summary>
        private DashboardPathTextBoxViewModel CreateDefaultProcessLibraryPathViewModel()
        {
            var defaultPublishLibraryPathTextboxViewModel = new DashboardPathTextBoxViewModel
            {
                Description = strings.GlobalSettings_DefaultPublishLibraryPath_Description,
                Label = strings.GlobalSettings_DefaultPublishLibraryPath_Label,
                DialogTitle = strings.GlobalSettings_DefaultPublishLibraryPath_DialogTitle,
                InitializeCommand =
                    _commandFactory.CreateCommand<DashboardPathTextBoxViewModel>(viewModel =>
                        InitializeDefaultPublishPath(viewModel, OutputType.Library)),
                Tooltip = GetTooltip(_workflowGovernanceService.DefaultLibraryPublishUrl),
                IsEnabled = _workflowGovernanceService.DefaultLibraryPublishUrl.AllowEdit
            };

            defaultPublishLibraryPathTextboxViewModel.Command = _commandFactory.CreateCommand<string>(path =>
                ChangeDefaultPublishPath(defaultPublishLibraryPathTextboxViewModel, path, OutputType.Library));

            defaultPublishLibraryPathTextboxViewModel.ShowPathCommand =
                _commandFactory.CreateCommand<string>(path => ShowFolderPath(defaultPublishLibraryPathTextboxViewModel, path));

            return defaultPublishLibraryPathTextboxViewModel;
        }

        /// <summary>
        /// Passes PublishOutputType.Template directly, so the OutputType conversion overloads are
        /// not involved here.
        /// </summary>
        private DashboardPathTextBoxViewModel CreateDefaultProjectTemplatePublishPathViewModel()
        {
            var defaultPublishTemplatePathTextboxViewModel = new DashboardPathTextBoxViewModel
            {
                Description = strings.GlobalSettings_DefaultPublishTemplatePath_Description,
                Label = strings.GlobalSettings_DefaultPublishTemplatePath_Label,
                DialogTitle = strings.GlobalSettings_DefaultPublishTemplatePath_DialogTitle,
                InitializeCommand =
                    _commandFactory.CreateCommand<DashboardPathTextBoxViewModel>(viewModel =>
                        InitializeDefaultPublishPath(viewModel, PublishOutputType.Template)),
                Tooltip = GetTooltip(_workflowGovernanceService.DefaultTemplatePublishUrl),
                IsEnabled = _workflowGovernanceService.DefaultTemplatePublishUrl.AllowEdit
            };

            defaultPublishTemplatePathTextboxViewModel.Command = _commandFactory.CreateCommand<string>(path =>
                ChangeDefaultPublishPath(defaultPublishTemplatePathTextboxViewModel, path, PublishOutputType.Template));

            defaultPublishTemplatePathTextboxViewModel.ShowPathCommand =
                _commandFactory.CreateCommand<string>(path => ShowFolderPath(defaultPublishTemplatePathTextboxViewModel, path));

            return defaultPublishTemplatePathTextboxViewModel;
        }

        /// <summary>
        /// Same pattern as the library box, but keyed on OutputType.Process for both reading and
        /// storing the path.
        /// </summary>
        private DashboardPathTextBoxViewModel CreateDefaultProcessPublishPathViewModel()
        {
            var defaultPublishProcessPathTextboxViewModel = new DashboardPathTextBoxViewModel
            {
                Description = strings.GlobalSettings_DefaultPublishProcessPath_Description,
                Label = strings.GlobalSettings_DefaultPublishProcessPath_Label,
                DialogTitle = strings.GlobalSettings_DefaultPublishProcessPath_DialogTitle,
                InitializeCommand =
                    _commandFactory.CreateCommand<DashboardPathTextBoxViewModel>(viewModel =>
                        InitializeDefaultPublishPath(viewModel, OutputType.Process)),
                Tooltip = GetTooltip(_workflowGovernanceService.DefaultProcessPublishUrl),
                IsEnabled = _workflowGovernanceService.DefaultProcessPublishUrl.AllowEdit
            };

            defaultPublishProcessPathTextboxViewModel.Command = _commandFactory.CreateCommand<string>(path =>
                ChangeDefaultPublishPath(defaultPublishProcessPathTextboxViewModel, path, OutputType.Process));

            defaultPublishProcessPathTextboxViewModel.ShowPathCommand =
                _commandFactory.CreateCommand<string>(path => ShowFolderPath(defaultPublishProcessPathTextboxViewModel, path));

            return defaultPublishProcessPathTextboxViewModel;
        }

        /// <summary>
        /// Unlike the path boxes, toggles are always enabled. Edits are blocked instead by the
        /// command's can-execute predicate, which checks AllowEdit, and the tooltip explains the
        /// lock. The command is wrapped with an analytics event name.
        /// </summary>
        private DashboardToggleSwitchViewModel CreateIsDockedCreatedAnnotationViewModel()
        {
            var isDockedCreatedAnnotationViewModel = new DashboardToggleSwitchViewModel
            {
                Description = strings.GlobalSettings_CreateAnnotationAndDock_Description,
                Label = strings.GlobalSettings_CreateAnnotationAndDock_Label,
                ChangeValueCommand = _commandFactory.CreateCommand<bool>(
                    b => { _workflowGovernanceService.DockedAnnotations.Value = b; },
                    _ => _workflowGovernanceService.DockedAnnotations.AllowEdit).WithAnalytics(
                    "ChangeCreateDockedAnnotations")
            };

            // Initialize copies the stored value into the switch. The UI shows the governed value
            // rather than a default.
            isDockedCreatedAnnotationViewModel.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(m =>
                {
                    m.IsChecked = _workflowGovernanceService.DockedAnnotations.Value;
                });
            isDockedCreatedAnnotationViewModel.Tooltip = GetTooltip(_workflowGovernanceService.DockedAnnotations);
            isDockedCreatedAnnotationViewModel.IsEnabled = true;

            return isDockedCreatedAnnotationViewModel;
        }

        /// <summary>
        /// Same toggle pattern, bound to the governed slim collapsed-view flag. It is only built
        /// when the profile allows that view.
        /// </summary>
        private DashboardToggleSwitchViewModel CreateIsCollapsedViewSlimViewModel()
        {
            var isCollapsedViewSlimViewModel = new DashboardToggleSwitchViewModel
            {
                Description = strings.GlobalSettings_CreateIsCollapsedViewSlim_Description,
                Label = strings.GlobalSettings_CreateIsCollapsedViewSlim_Label,
                ChangeValueCommand = _commandFactory.CreateCommand<bool>(
                    b => { _workflowGovernanceService.IsCollapsedViewSlim.Value = b; },
                    _ => _workflowGovernanceService.IsCollapsedViewSlim.AllowEdit).WithAnalytics(
                    "ChangeIsCollapsedViewSlim")
            };

            isCollapsedViewSlimViewModel.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(m =>
                {
                    m.IsChecked = _workflowGovernanceService.IsCollapsedViewSlim.Value;
                });
            isCollapsedViewSlimViewModel.Tooltip = GetTooltip(_workflowGovernanceService.IsCollapsedViewSlim);
            isCollapsedViewSlimViewModel.IsEnabled = true;

            return isCollapsedViewSlimViewModel;
        }

        /// <summary>
        /// Same toggle pattern, bound to the governed flag for running the analyzer on publish.
        /// </summary>
        private DashboardToggleSwitchViewModel CreateRunAnalyzerOnPublishViewModel()
        {
            var enforceAnalyzerBeforePublishViewModel = new DashboardToggleSwitchViewModel
            {
                Description = strings.GlobalSettings_RunAnalyzerOnPublish_Description,
                Label = strings.GlobalSettings_RunAnalyzerOnPublish_Label,
                ChangeValueCommand = _commandFactory.CreateCommand<bool>(
                    b => { _workflowGovernanceService.AnalyzeOnPublish.Value = b; },
                    _ => _workflowGovernanceService.AnalyzeOnPublish.AllowEdit).WithAnalytics(
                    "ChangeEnforceAnalyzerBeforePublish")
            };

            enforceAnalyzerBeforePublishViewModel.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(m =>
                {
                    m.IsChecked = _workflowGovernanceService.AnalyzeOnPublish.Value;
                });
            enforceAnalyzerBeforePublishViewModel.Tooltip = GetTooltip(_workflowGovernanceService.AnalyzeOnPublish);
            enforceAnalyzerBeforePublishViewModel.IsEnabled = true;

            return enforceAnalyzerBeforePublishViewModel;
        }

        /// <summary>
        /// Same toggle pattern, bound to the governed flag for running the analyzer on run.
        /// </summary>
        private DashboardToggleSwitchViewModel CreateRunAnalyzerOnRunViewModel()
        {
            var enforceAnalyzerBeforeRunViewModel = new DashboardToggleSwitchViewModel
            {
                Description = strings.GlobalSettings_RunAnalyzerOnRun_Description,
                Label = strings.GlobalSettings_RunAnalyzerOnRun_Label,
                ChangeValueCommand = _commandFactory.CreateCommand<bool>(
                    b => { _workflowGovernanceService.AnalyzeOnRun.Value = b; },
                    _ => _workflowGovernanceService.AnalyzeOnRun.AllowEdit).WithAnalytics(
                    "ChangeEnforceAnalyzerBeforeRun")
            };

            enforceAnalyzerBeforeRunViewModel.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(m =>
                {
                    m.IsChecked = _workflowGovernanceService.AnalyzeOnRun.Value;
                });
            enforceAnalyzerBeforeRunViewModel.Tooltip = GetTooltip(_workflowGovernanceService.AnalyzeOnRun);
            enforceAnalyzerBeforeRunViewModel.IsEnabled = true;

            return enforceAnalyzerBeforeRunViewModel;
        }
        
        /// <summary>
        /// Maps a checked switch to the Rpa analysis scope and an unchecked one to All. Any stored
        /// scope other than Rpa therefore shows as unchecked, and it becomes All the first time the
        /// switch is turned off.
        /// </summary>
        private DashboardToggleSwitchViewModel CreateAnalyzeRpaXamlOnlyViewModel()
        {
            var enforceAnalyzerBeforeRunViewModel = new DashboardToggleSwitchViewModel
            {
                Description = strings.GlobalSettings_AnalyzeRpaXamlOnly_Description,
                Label = strings.GlobalSettings_AnalyzeRpaXamlOnly_Label,
                ChangeValueCommand = _commandFactory.CreateCommand<bool>(
                    b => { _workflowGovernanceService.AnalysisScope.Value = b ? ProjectAnalysisScope.Rpa : ProjectAnalysisScope.All; },
                    _ => _workflowGovernanceService.AnalysisScope.AllowEdit).WithAnalytics(
                    "ChangeEnforceAnalyzerBeforeRun")
            };

            enforceAnalyzerBeforeRunViewModel.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(m =>
                {
                    m.IsChecked = _workflowGovernanceService.AnalysisScope.Value == ProjectAnalysisScope.Rpa;
                });
            enforceAnalyzerBeforeRunViewModel.Tooltip = GetTooltip(_workflowGovernanceService.AnalysisScope);
            enforceAnalyzerBeforeRunViewModel.IsEnabled = true;

            return enforceAnalyzerBeforeRunViewModel;
        }

        /// <summary>
        /// Checked stores CSharp and unchecked stores VisualBasic. Initialize shows the switch as
        /// checked only when the stored language is CSharp.
        /// </summary>
        private DashboardToggleSwitchViewModel CreateDefaultCSharpProjectViewModel()
        {
            var defaultCSharpProjectViewModel = new DashboardToggleSwitchViewModel
            {
                Description = GetDefaultCSharpProjectDescription(),
                Label = strings.GlobalSettings_DefaultCSharpProject_Label,
                ChangeValueCommand = _commandFactory.CreateCommand<bool>(b =>
                    {
                        _workflowGovernanceService.DefaultProjectLanguage.Value = b ? ExpressionLanguage.CSharp : ExpressionLanguage.VisualBasic;
                    },
                    _ => _workflowGovernanceService.DefaultProjectLanguage.AllowEdit).WithAnalytics("ChangeDefaultCSharpProject")
            };

            defaultCSharpProjectViewModel.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(m =>
                {
                    m.IsChecked = _workflowGovernanceService.DefaultProjectLanguage.Value == ExpressionLanguage.CSharp;
                });
            defaultCSharpProjectViewModel.Tooltip = GetTooltip(_workflowGovernanceService.DefaultProjectLanguage);
            defaultCSharpProjectViewModel.IsEnabled = true;

            return defaultCSharpProjectViewModel;
        }

        /// <summary>
        /// Returns the normal description when the language may be edited, and the forced-language
        /// description when governance locks it.
        /// </summary>
        private string GetDefaultCSharpProjectDescription() =>
            _workflowGovernanceService.DefaultProjectLanguage.AllowEdit ?
                strings.GlobalSettings_DefaultProjectLanguage_Description :
                strings.GlobalSettings_ForcedDefaultProjectLanguage_Description;

        /// <summary>
        /// Besides storing its own value, this toggle controls the dependent switch it receives,
        /// which is the object repository toggle or null. Modern behavior off means the dependent
        /// switch is off and disabled. Modern behavior on means it is enabled and left at whatever
        /// value it already has.
        /// </summary>
        private DashboardToggleSwitchViewModel CreateModernBehaviorViewModel(DashboardToggleSwitchViewModel dependentSwitch)
        {
            var modernBehaviorViewModel = new DashboardToggleSwitchViewModel
            {
                Description = strings.GlobalSettings_ModernBehavior_Description,
                Label = strings.GlobalSettings_ModernBehavior_Label,
                ChangeValueCommand = _commandFactory.CreateCommand<bool>(
                    isChecked =>
                    {
                        _workflowGovernanceService.ModernBehavior.Value = isChecked;

                        // With no dependent switch, only the modern behavior value itself is
                        // stored.
                        if (dependentSwitch == null)
                        {
                            return;
                        }

                        // Turning modern behavior off unchecks the dependent switch and also runs
                        // its change command with false. The stored object repository value is
                        // therefore cleared too, not just the display, and that command may offer
                        // a project reload.
                        if (!isChecked)
                        {
                            dependentSwitch.IsChecked = isChecked;
                            dependentSwitch.ChangeValueCommand.Execute(isChecked);
                        }

                        // Turning modern behavior back on only re-enables the dependent switch.
                        // Its value stays false until the user checks it again.
                        dependentSwitch.IsEnabled = isChecked;
                    },
                    _ => _workflowGovernanceService.ModernBehavior.AllowEdit).WithAnalytics("ModernBehavior")
            };

            modernBehaviorViewModel.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(m =>
                {
                    // Reads the stored modern behavior value before deciding on the dependent
                    // switch.
                    m.IsChecked = _workflowGovernanceService.ModernBehavior.Value;
                    if (dependentSwitch == null)
                    {
                        return;
                    }

                    // If modern behavior is stored as off, the dependent value is written as false
                    // and the switch is locked, even when it was stored as true. For example,
                    // stored values of off and true end up as off and false.
                    if (!m.IsChecked)
                    {
                        dependentSwitch.ChangeValueCommand.Execute(false);
                        dependentSwitch.IsChecked = false;
                        dependentSwitch.IsEnabled = false;
                    }
                });

            modernBehaviorViewModel.Tooltip =
                GetTooltip(_workflowGovernanceService.ModernBehavior);
            modernBehaviorViewModel.IsEnabled = true;

            return modernBehaviorViewModel;
        }

        /// <summary>
        /// The change command is asynchronous because it may reload the open project after the
        /// object repository setting changes.
        /// </summary>
        private DashboardToggleSwitchViewModel CreateObjectRepositoryEnforcedViewModel()
        {
            var modernBehaviorViewModel = new DashboardToggleSwitchViewModel
            {
                Description = strings.GlobalSettings_ObjectRepositoryEnforced_Description,
                Label = strings.GlobalSettings_ObjectRepositoryEnforced_Label,
                ChangeValueCommand = _commandFactory.CreateCommand<bool>(async b =>
                    {
                        // The old value is read before the write, so a reload is only offered on
                        // an actual change. For example, pushing false into a setting that is
                        // already false stores false again and shows no prompt.
                        var oldValue = _workflowGovernanceService.ObjectRepositoryEnforced.Value;
                        _workflowGovernanceService.ObjectRepositoryEnforced.Value = b;

                        // The conditions short-circuit: the confirmation dialog only appears when
                        // the value changed and a project is open, and the reload runs only if
                        // Confirm returns true.
                        if (oldValue != b && _projectService.CurrentProject != null && _projectReloadService.Confirm(
                                strings.GlobalSettings_ObjectRepositoryEnforced_Label,
                                strings.ReloadLaterButton_Label))
                        {
                            await _projectReloadService.ReloadAsync(false);
                        }
                    },
                    _ => _workflowGovernanceService.ObjectRepositoryEnforced.AllowEdit).WithAnalytics("ObjectRepositoryEnforced")
            };

            modernBehaviorViewModel.InitializeCommand =
                _commandFactory.CreateCommand<DashboardToggleSwitchViewModel>(m =>
                {
                    m.IsChecked = _workflowGovernanceService.ObjectRepositoryEnforced.Value;
                });

            modernBehaviorViewModel.Tooltip = GetTooltip(_workflowGovernanceService.ObjectRepositoryEnforced);
            modernBehaviorViewModel.IsEnabled = true;

            return modernBehaviorViewModel;
        }

        /// <summary>
        /// Returns the governance-disabled message when the value is locked and null otherwise, so
        /// editable settings show no tooltip.
        /// </summary>
        private string GetTooltip(IGovernedValue governedValue) =>
            !governedValue.AllowEdit? DesktopStrings.Governance_ActionDisabled : null;

        /// <summary>
        /// Unlike the other path boxes, both commands here also carry a can-execute predicate on
        /// AllowEdit, besides the IsEnabled flag set at creation.
        /// </summary>
        private DashboardPathTextBoxViewModel CreateDefaultWorkflowAnalyzerRulePathViewModel()
        {
            var defaultWorkflowAnalyzerRulePathViewModel = new DashboardPathTextBoxViewModel
            {
                Description = strings.GlobalSettings_DefaultAnalyzerRuleLocation_Description,
                Label = strings.GlobalSettings_DefaultAnalyzerRuleLocation_Label,
                DialogTitle = strings.GlobalSettings_DefaultAnalyzerRuleLocation_DialogTitle,
                InitializeCommand = _commandFactory.CreateCommand<DashboardPathTextBoxViewModel>(viewModel => InitializeAnalyzerRulesPath(viewModel)),
                Tooltip = GetTooltip(_workflowGovernanceService.WorkflowAnalyzerRulesPath),
                IsEnabled = _workflowGovernanceService.WorkflowAnalyzerRulesPath.AllowEdit
            };

            // Uses the local folder check rather than the feed URL check.
            defaultWorkflowAnalyzerRulePathViewModel.Command =
                _commandFactory.CreateCommand<string>(p => ChangeAnalyzerRulesPath(defaultWorkflowAnalyzerRulePathViewModel, p),
                p => _workflowGovernanceService.WorkflowAnalyzerRulesPath.AllowEdit);

            defaultWorkflowAnalyzerRulePathViewModel.ShowPathCommand =
                _commandFactory.CreateCommand<string>(p => ShowFolderPath(defaultWorkflowAnalyzerRulePathViewModel, p),
                    p => _workflowGovernanceService.WorkflowAnalyzerRulesPath.AllowEdit);

            return defaultWorkflowAnalyzerRulePathViewModel;
        }

        /// <summary>
        /// Removes exactly the keys that RegisterGlobalSettings added. It checks the profile key
        /// and flags again instead of remembering what was registered, which works only while those
        /// profile values stay the same.
        /// </summary>
        private void UnregisterGlobalSettings()
        {
            _settingsUiService.Unregister(SettingsLocations.Advanced, DefaultProjectPathTextbox);
            _settingsUiService.Unregister(SettingsLocations.Advanced, DefaultPublishProcessPathTextbox);
            _settingsUiService.Unregister(SettingsLocations.Advanced, DefaultPublishLibraryPathTextbox);
            _settingsUiService.Unregister(SettingsLocations.Advanced, DefaultPublishTemplatePathTextbox);
            _settingsUiService.Unregister(SettingsLocations.Advanced, DefaultWorkflowAnalyzerPathTextbox);
            // Matches the StudioPro condition used at registration.
            if (_profile.ProfileKey == "StudioPro")
            {
                _settingsUiService.Unregister(SettingsLocations.Design, DefaultCSharpProjectToggleSwitch);
            }
            _settingsUiService.Unregister(SettingsLocations.Design, IsDockedCreatedAnnotationDashboardToggleSwitch);
            // Matches AddModernBehaviorFlag: the toggle exists only when modern behavior is not
            // forced.
            if (!_profile.GetFlag("ForceModernBehavior"))
            {
                _settingsUiService.Unregister(SettingsLocations.Design, ModernBehaviorToggleSwitch);
            }
            // Matches the object browser flag that decided whether the object repository toggle
            // was created.
            if (_profile.GetFlag("EnableObjectBrowser"))
            {
                _settingsUiService.Unregister(SettingsLocations.Design, ObjectRepositoryEnforcedToggleSwitch);
            }
            _settingsUiService.Unregister(SettingsLocations.Dashboard, RunAnalyzerOnPublishDashboardToggleSwitch);
            _settingsUiService.Unregister(SettingsLocations.Dashboard, RunAnalyzerOnRunDashboardToggleSwitch);
            _settingsUiService.Unregister(SettingsLocations.Dashboard, AnalyzeRpaXamlOnlyToggleSwitch);
        }

        private void UnregisterSlimViewSetting()
        {
            if (_profile.GetFlag("AllowCollapsedSlimView"))
            {
                _settingsUiService.Unregister(SettingsLocations.Design, IsCollapsedViewSlimDashboardToggleSwitch);
            }
        }

        /// <summary>
        /// Opens the folder dialog at the current path. Only a true result counts; any other result
        /// leaves the text and the stored value untouched. On success the text is updated and the
        /// chosen path goes through the box's own Command, so it is validated and stored like typed
        /// input.
        /// </summary>
        private void ShowFolderPath(DashboardPathTextBoxViewModel viewModel, string path)
        {
            if (_dialogService.ShowSelectFolderDialog(viewModel.DialogTitle, path, out var chosenPath) == true)
            {
                viewModel.Text = chosenPath;
                viewModel.Command?.Execute(chosenPath);
            }
        }

        /// <summary>
        /// Loads the stored folder and clears any earlier validation message, so a reopened page
        /// does not show a stale error or success note.
        /// </summary>
        private void InitializeDefaultProjectPath(DashboardPathTextBoxViewModel viewModel)
        {
            viewModel.Text = _workflowGovernanceService.DefaultProjectFolder.Value;
            viewModel.ValidationResult = null;
        }

        /// <summary>
        /// An empty or null path skips all checks and is stored, which resets the setting. A
        /// non-empty path must pass both the directory check and the feed URL check before it is
        /// stored.
        /// </summary>
        private void ChangeDefaultProjectPath(DashboardPathTextBoxViewModel viewModel, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                var validationError = _validator.GetFeedUrlValidationError(path);
                // Either failure shows the directory-missing message, even when the feed URL check
                // gave a different message, and leaves the stored value unchanged.
                if (!_extendedFileSystem.Directory.Exists(path) || !string.IsNullOrEmpty(validationError))
                {
                    viewModel.ValidationResult = new ValidationResult(ValidationStatus.Error,
                        strings.DirectoryDoesNotExist,
                        ValidationSeverity.Remark);
                    return;
                }
            }
            // Reached by a valid folder or an empty path. For example, clearing the box stores the
            // empty value and shows the reset result, while an existing folder is stored and shows
            // the saved result.
            _workflowGovernanceService.DefaultProjectFolder.Value = path;
            viewModel.ValidationResult = string.IsNullOrEmpty(path)? _defaultValidationResult : _successValidationResult;
        }

        /// <summary>
        /// Reads the governed path for this publish type and clears any earlier validation message.
        /// </summary>
        private void InitializeDefaultPublishPath(DashboardPathTextBoxViewModel viewModel, PublishOutputType publishType)
        {
            viewModel.Text = _workflowGovernanceService.GetDefaultPublishPath(publishType);
            viewModel.ValidationResult = null;
        }

        /// <summary>
        /// Converts the project output type and delegates to the PublishOutputType overload.
        /// </summary>
        private void InitializeDefaultPublishPath(DashboardPathTextBoxViewModel viewModel, OutputType projectType)
        {
            InitializeDefaultPublishPath(viewModel, projectType.ToPublishOutputType(false));
        }

        /// <summary>
        /// The validator runs even for an empty path, but an empty path is accepted whatever it
        /// returns. It is stored and reported as a reset, while a non-empty path is stored only
        /// when validation returns no message.
        /// </summary>
        private void ChangeDefaultPublishPath(DashboardPathTextBoxViewModel viewModel, string path,
            PublishOutputType publishType)
        {
            var validationError = _validator.GetFeedUrlValidationError(path);
            if (string.IsNullOrEmpty(validationError) || string.IsNullOrEmpty(path))
            {
                _workflowGovernanceService.SetDefaultPublishPath(path, publishType);
                viewModel.ValidationResult = string.IsNullOrEmpty(path) ? _defaultValidationResult : _successValidationResult;
                return;
            }
            // On failure the validator's own message is shown as an error, and the governed
            // publish path keeps its previous value.
            viewModel.ValidationResult = new ValidationResult(ValidationStatus.Error, validationError, ValidationSeverity.Remark);
        }

        /// <summary>
        /// Converts the project output type and delegates to the PublishOutputType overload, as the
        /// matching initialize method does.
        /// </summary>
        private void ChangeDefaultPublishPath(DashboardPathTextBoxViewModel viewModel, string path, OutputType projectType)
        {
            ChangeDefaultPublishPath(viewModel, path, projectType.ToPublishOutputType(false));
        }

        /// <summary>
        /// Loads the stored analyzer rule path and clears any earlier validation message.
        /// </summary>
        private void InitializeAnalyzerRulesPath(DashboardPathTextBoxViewModel viewModel)
        {
            viewModel.Text = _workflowGovernanceService.WorkflowAnalyzerRulesPath.Value;
            viewModel.ValidationResult = null;
        }
        /// <summary>
        /// Same rules as the publish path: an empty path is always stored and shown as a reset. A
        /// non-empty path must pass the local folder check, and otherwise its error message is
        /// shown and nothing is stored.
        /// </summary>
        private void ChangeAnalyzerRulesPath(DashboardPathTextBoxViewModel viewModel, string path)
        {
            var validationError = _validator.GetLocalFolderValidationError(path);
            if (string.IsNullOrEmpty(validationError) || string.IsNullOrEmpty(path))
            {
                _workflowGovernanceService.WorkflowAnalyzerRulesPath.Value = path;
                viewModel.ValidationResult = string.IsNullOrEmpty(path) ? _defaultValidationResult : _successValidationResult;
                return;
            }
            viewModel.ValidationResult = new ValidationResult(ValidationStatus.Error, validationError, ValidationSeverity.Remark);
        }
    }
}
