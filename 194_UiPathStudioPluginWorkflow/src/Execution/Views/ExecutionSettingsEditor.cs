/*
 * Builds the execution-settings controls of the ribbon's debug group and binds each one to a
 * command that flips a flag in the shared DebugSettings and saves it straight away. The
 * constructor creates every command and subscribes to two events, and Construct must be called
 * afterwards, because the control descriptions it builds refer to those commands. Every command
 * except slow step is disabled while the debug settings service reports read-only, and a read-only
 * change makes them re-query that state. The remote-session toggle is kept in step with the remote
 * debugging view model. Live streaming is switched off whenever the remote target is not an
 * unattended robot.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.Analytics;
using UiPath.Studio.App.Desktop;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Debugger.Execution.Services;
using UiPath.Studio.Plugin.Workflow.Execution.Services;
using UiPath.Studio.Plugin.Workflow.Execution.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Execution.ViewModels.Interfaces;
using UiPath.Studio.Plugin.Workflow.Execution.Views;
using UiPath.Studio.Plugin.Workflow.Shared.Profiling;

namespace UiPath.Studio.Plugin.Workflow.Execution.Views
{
    /// <summary>
    /// Keeps one command per ribbon control plus the two descriptions whose state changes after
    /// creation; the other descriptions are local to Construct and are not touched again.
    /// </summary>
    internal sealed class ExecutionSettingsEditor
    {
        /// <summary>
        /// Resource key passed to the icon service for the execution trail brush.
        /// </summary>
        private const string ExecutionTrailIconUri = "ShowExecutionTrail";

        private readonly IDebugSettingsService _debugSettingsService;
        private readonly IRibbonManagementService _ribbonManagementService;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly UiPath.Studio.App.Desktop.MVVM.Commands.ICommandFactory _commandFactory;
        private readonly IExecutionTrailShellService _executionTrailService;
        private readonly IProfilingService _profilingService;
        private readonly IWindowFactory _windowFactory;
        private readonly IProfile _currentProfile;
        private readonly ILiveStreamService _liveStreamService;

        /// <summary>
        /// Read through the service on every access, so each toggle changes whatever settings
        /// object the service holds at that moment, and Save persists that object.
        /// </summary>
        private DebugSettings Settings => _debugSettingsService.Settings;

        /// <summary>
        /// All command fields are assigned by InitializeCommands during construction, so they are
        /// non-null by the time Construct places them into descriptions.
        /// </summary>
        private UiPath.Studio.App.Desktop.MVVM.Commands.Command _slowStepCommand;
        private UiPath.Studio.App.Desktop.MVVM.Commands.Command _highlightElementsCommand;
        private UiPath.Studio.App.Desktop.MVVM.Commands.Command _logActivitiesCommand;
        private UiPath.Studio.App.Desktop.MVVM.Commands.Command _continueOnExceptionCommand;
        /// <summary>
        /// A task command, because its handler awaits clearing the execution trail.
        /// </summary>
        private UiPath.Studio.App.Desktop.MVVM.Commands.TaskCommand _executionTrailCommand;
        private UiPath.Studio.App.Desktop.MVVM.Commands.Command _runInChildSessionCommand;
        private UiPath.Studio.App.Desktop.MVVM.Commands.Command _runInRemoteSessionCommand;
        private UiPath.Studio.App.Desktop.MVVM.Commands.Command _configureRemoteSessionExecuteCommand;
        private UiPath.Studio.App.Desktop.MVVM.Commands.Command _profileExecutionCommand;
        private UiPath.Studio.App.Desktop.MVVM.Commands.Command _openProfilingWindowCommand;
        private UiPath.Studio.App.Desktop.MVVM.Commands.Command _importProfilingSessionCommand;

        /// <summary>
        /// Kept as a field so TrySetSlowStepSpeed can update its checked state and icon after each
        /// click.
        /// </summary>
        private ToggleButtonDescription _slowStep;
        /// <summary>
        /// Assigned only in AddRemoteDebuggingCommands; the remote handlers and the remote
        /// analytics lambda read and write its IsChecked.
        /// </summary>
        private ToggleButtonWithMenuDescription _runInRemoteSession;
        private readonly IRemoteDebuggingSettingsViewModel _remoteDebuggingSettingsViewModel;
        
        /// <summary>
        /// Read from the profile on each access; when set, Construct adds neither the slow step
        /// control nor the child and remote session controls.
        /// </summary>
        public bool IsSimplifiedDebug => _currentProfile.GetFlag("AllowSimplifiedDebug");

        /// <summary>
        /// Profiling controls are added to the ribbon only when this flag is set.
        /// </summary>
        public bool IsProfilingEnabled => _currentProfile.GetFlag("EnableProfiling");

        public ExecutionSettingsEditor(
            IDebugSettingsService debugSettingsService,
            IRibbonManagementService ribbonManagementService,
            IResourceIconsService resourceIconsService,
            ICommandFactory commandFactory,
            IRemoteDebuggingSettingsViewModel remoteDebuggingSettingsViewModel,
            IExecutionTrailShellService executionTrailService,
            Func<IProfilingService> profilingService,
            IWindowFactory windowFactory,
            IProfile profile,
            ILiveStreamService liveStreamService)
        {
            _debugSettingsService = debugSettingsService;
            _ribbonManagementService = ribbonManagementService;
            _resourceIconsService = resourceIconsService;
            _commandFactory = commandFactory;
            _executionTrailService = executionTrailService;
            // The factory is invoked once here; the profiling commands use null-conditional calls,
            // so a null result makes them do nothing.
            _profilingService = profilingService();
            _windowFactory = windowFactory;
            _currentProfile = profile;
            _liveStreamService = liveStreamService;

            _remoteDebuggingSettingsViewModel = remoteDebuggingSettingsViewModel;

            // Read-only changes re-query the commands' enabled state, and view model changes can
            // uncheck the remote toggle.
            _debugSettingsService.ReadOnlyChanged += DebugSettingsService_ReadOnlyChanged;
            _remoteDebuggingSettingsViewModel.PropertyChanged += RemoteDebuggingSettingsViewModel_PropertyChanged;

            // Runs last so the commands exist before Construct builds the descriptions that
            // reference them.
            InitializeCommands();
        }

        /// <summary>
        /// Reacts only when remote debugging becomes disabled; enabling is mirrored onto the toggle
        /// by RunInRemoteSessionExecute and ConfigureRemoteSessionExecute instead.
        /// </summary>
        private void
            RemoteDebuggingSettingsViewModel_PropertyChanged(object sender,
                System.ComponentModel.PropertyChangedEventArgs e)
        {
            // in case the user cancels the window, menu item will be unchecked
            if (e.PropertyName == nameof(IRemoteDebuggingSettingsViewModel.IsRemoteDebuggingEnabled)
                && !_remoteDebuggingSettingsViewModel.IsRemoteDebuggingEnabled)
            {
                // Relies on _runInRemoteSession having been created by Construct with simplified
                // debug off.
                _runInRemoteSession.IsChecked = _remoteDebuggingSettingsViewModel.IsRemoteDebuggingEnabled;
            }
        }

        /// <summary>
        /// Every command with a CanExecute predicate is listed here; the slow step command has no
        /// predicate, so it is left out.
        /// </summary>
        private void DebugSettingsService_ReadOnlyChanged(object sender, System.EventArgs e)
        {
            _highlightElementsCommand.RaiseCanExecuteChanged();
            _logActivitiesCommand.RaiseCanExecuteChanged();
            _continueOnExceptionCommand.RaiseCanExecuteChanged();
            _executionTrailCommand.RaiseCanExecuteChanged();
            _runInChildSessionCommand.RaiseCanExecuteChanged();
            _runInRemoteSessionCommand.RaiseCanExecuteChanged();
            _configureRemoteSessionExecuteCommand.RaiseCanExecuteChanged();
            _profileExecutionCommand.RaiseCanExecuteChanged();
            _openProfilingWindowCommand.RaiseCanExecuteChanged();
            _importProfilingSessionCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Creates the descriptions with their initial checked state taken from the current
        /// Settings and adds them to the debug group in a fixed sequence.
        /// </summary>
        public void Construct()
        {
            // Created before the simplified-debug check, so _slowStep is assigned whether or not
            // it is placed on the ribbon.
            _slowStep = new ToggleButtonDescription
            {
                Label = LocalizationResources.strings.CaptionSlowStep,
                Tooltip = LocalizationResources.strings.SlowStepButton_Tooltip,
                IsEnabled = true,
                IsChecked = false,
                Command = _slowStepCommand,
                AutomationId = "Ribbon_SlowStep",
                KeyTipAccessText = "LS",
            };

            if (!IsSimplifiedDebug)
            {
                _ribbonManagementService.AddControl(_slowStep, KnownUIElements.DebugGroup);

                // Applies the stored speed to the new button: a stored 3 gives a checked button
                // with the 3X icon and no save, since 3 % 5 is still 3; a stored 7 becomes 2 and
                // is saved.
                TrySetSlowStepSpeed(Settings.SlowStepSpeed);
            }

            var executionTrail = new ToggleButtonDescription
            {
                Label = LocalizationResources.strings.CaptionExecutionTrail_Label,
                Tooltip = LocalizationResources.strings.CaptionExecutionTrail_Tooltip,
                IsEnabled = true,
                IconBrush = _resourceIconsService.GetBrushFromKey(ExecutionTrailIconUri),
                IsChecked = Settings.ExecutionTrail,
                Command = _executionTrailCommand,
                AutomationId = "Ribbon_ExecutionTrail",
                KeyTipAccessText = "LE",
            };
            _ribbonManagementService.AddControl(executionTrail, KnownUIElements.DebugGroup);

            var highlightControls = new ToggleButtonDescription
            {
                Label = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings.CaptionHighlightsElement_Label,
                Tooltip =
                    UiPath.Studio.Plugin.Workflow.LocalizationResources.strings.CaptionHighlightsElement_Tooltip,
                IsEnabled = true,
                IconBrush =
                    _resourceIconsService.GetBrushFromKey("HighlightElementsSettingIcon"),
                IsChecked = Settings.HighlightElements,
                Command = _highlightElementsCommand,
                AutomationId = "Ribbon_HightlightElements",
                KeyTipAccessText = "LH",
            };
            _ribbonManagementService.AddControl(highlightControls, KnownUIElements.DebugGroup);

            var logActivities = new ToggleButtonDescription
            {
                Label = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings.CaptionLogActivities_Label,
                Tooltip = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings.CaptionLogActivities_Tooltip,
                IsEnabled = true,
                IsChecked = Settings.LogActivities,
                IconBrush = _resourceIconsService.GetBrushFromKey("LogActivitiesIcon"),
                Command = _logActivitiesCommand,
                AutomationId = "Ribbon_LogActivities",
                KeyTipAccessText = "LA"
            };
            _ribbonManagementService.AddControl(logActivities, KnownUIElements.DebugGroup);

            var continueOnException = new ToggleButtonDescription
            {
                Label = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings.CaptionContinueOnException_Label,
                Tooltip =
                    UiPath.Studio.Plugin.Workflow.LocalizationResources.strings
                        .CaptionContinueOnException_Tooltip,
                IsEnabled = true,
                IsChecked = Settings.ContinueOnException,
                IconBrush = _resourceIconsService.GetBrushFromKey("ContinueOnExceptionIcon"),
                Command = _continueOnExceptionCommand,
                AutomationId = "Ribbon_ContinueOnException",
                KeyTipAccessText = "LC",
            };
            _ribbonManagementService.AddControl(continueOnException, KnownUIElements.DebugGroup);

            if (!IsSimplifiedDebug)
            {
                // Adds the child session toggle, the remote session toggle and its configure menu
                // item.
                AddRemoteDebuggingCommands();
            }

            if (IsProfilingEnabled)
            {
                AddProfilingControls();
            }
        }

        private void AddRemoteDebuggingCommands()
        {
            var runInChildSession = new ToggleButtonDescription
            {
                Label = LocalizationResources.strings.RunInChildSessionLabel,
                Tooltip = LocalizationResources.strings.RunInChildSessionTooltip,
                IsEnabled = true,
                IsChecked = Settings.RunInChildSession,
                IconBrush = _resourceIconsService.GetBrushFromKey("RunInChildSessionIcon"),
                Command = _runInChildSessionCommand,
                AutomationId = "Ribbon_RunInChildSession",
                KeyTipAccessText = "LP",
            };

            // A toggle with a drop-down, so the configure item can be attached under it; its
            // initial state comes from the view model rather than Settings.
            _runInRemoteSession = new ToggleButtonWithMenuDescription
            {
                Label = LocalizationResources.strings.RunInRemoteSessionLabel,
                Tooltip = LocalizationResources.strings.RunInRemoteSessionTooltip,
                IsEnabled = true,
                IsChecked = _remoteDebuggingSettingsViewModel.IsRemoteDebuggingEnabled,
                IconBrush = _resourceIconsService.GetBrushFromKey("RemoteDebuggingIcon"),
                Command = _runInRemoteSessionCommand,
                AutomationId = "Ribbon_RunInRemoteSession",
                KeyTipAccessText = "LR"
            };
            // The toggle passes its own description as the command parameter.
            _runInRemoteSession.CommandParameter = _runInRemoteSession;

            var configureRemoteSession = new BarMenuItemDescription()
            {
                Label = LocalizationResources.strings.ConfigureRemoteSessionLabel,
                Tooltip = LocalizationResources.strings.ConfigureRemoteSessionTooltip,
                IsEnabled = true,
                IconBrush = _resourceIconsService.GetBrushFromKey("ConfigureRemoteDebuggingIcon"),
                Command = _configureRemoteSessionExecuteCommand,
                AutomationId = "Ribbon_RunInRemoteSession",
                KeyTipAccessText = "C"
            };

            _ribbonManagementService.AddControl(runInChildSession, KnownUIElements.DebugGroup);
            _ribbonManagementService.AddControl(_runInRemoteSession, KnownUIElements.DebugGroup);
            // The configure item is attached by the toggle's Key, after the toggle itself has been
            // added.
            _ribbonManagementService.AddMenuItem(configureRemoteSession, _runInRemoteSession.Key);
        }

        /// <summary>
        /// Adds a profiling toggle with two menu items under it: open the profiling window and
        /// import a session.
        /// </summary>
        private void AddProfilingControls()
        {
            var toggleProfileExecution = new ToggleButtonWithMenuDescription
            {
                Label = LocalizationResources.strings.CaptionProfileExecution_Label,
                Tooltip = LocalizationResources.strings.CaptionProfileExecution_Tooltip,
                IsEnabled = true,
                IsChecked = Settings.ProfileExecution,
                IconBrush = _resourceIconsService.GetBrushFromKey("ProfilingIcon"),
                Command = _profileExecutionCommand,
                AutomationId = "Ribbon_ProfileExecution"
            };
            var openProfilingWindow = new BarMenuItemDescription
            {
                Label = LocalizationResources.strings.CaptionOpenProfilingWindow_Label,
                Tooltip = LocalizationResources.strings.CaptionOpenProfilingWindow_Tooltip,
                IsEnabled = true,
                IconBrush = _resourceIconsService.GetBrushFromKey("OpenProfilingIcon"),
                Command = _openProfilingWindowCommand,
                AutomationId = "Ribbon_OpenProfilingWindow"
            };
            var importProfilingSession = new BarMenuItemDescription
            {
                Label = LocalizationResources.strings.CaptionImportProfilingSession_Label,
                Tooltip = LocalizationResources.strings.CaptionImportProfilingSession_Tooltip,
                IsEnabled = true,
                IconBrush = _resourceIconsService.GetBrushFromKey("ImportProfilingIcon"),
                Command = _importProfilingSessionCommand,
                AutomationId = "Ribbon_ImportProfilingSession"
            };

            _ribbonManagementService.AddControl(toggleProfileExecution, KnownUIElements.DebugGroup);
            _ribbonManagementService.AddMenuItems(new[] { openProfilingWindow, importProfilingSession },
                toggleProfileExecution.Key);
        }

        /// <summary>
        /// Same pattern for every plain toggle: invert the flag, then save at once so the choice
        /// persists even if nothing else saves later.
        /// </summary>
        private void LogActivitiesExecute()
        {
            Settings.LogActivities = !Settings.LogActivities;
            _debugSettingsService.Save();
        }

        private void HighlightElementsExecute()
        {
            Settings.HighlightElements = !Settings.HighlightElements;
            _debugSettingsService.Save();
        }

        private void ContinueOnExceptionExecute()
        {
            Settings.ContinueOnException = !Settings.ContinueOnException;
            _debugSettingsService.Save();
        }

        private void RunInChildSessionExecute()
        {
            Settings.RunInChildSession = !Settings.RunInChildSession;
            _debugSettingsService.Save();
        }

        /// <summary>
        /// The compound AND can only clear the flag: if the target is not UnattendedRobot,
        /// IsEnabled becomes false, and otherwise it keeps its current value.
        /// </summary>
        private void SyncLiveStreamCheckbox()
        {
            var isJobsTarget = _remoteDebuggingSettingsViewModel.Target == Models.RemoteDebuggingTarget.UnattendedRobot;
            _liveStreamService.IsEnabled &= isJobsTarget;
        }

        /// <summary>
        /// Three paths: target Disabled with no restorable previous state opens the configure
        /// dialog; the toggle reading unchecked stores the current state and disables the target;
        /// any other case only saves. TryRestoreToPreviousState runs only when the target is
        /// Disabled, because of short-circuiting.
        /// </summary>
        private void RunInRemoteSessionExecute()
        {
            if (_remoteDebuggingSettingsViewModel.Target == Models.RemoteDebuggingTarget.Disabled
                && !_remoteDebuggingSettingsViewModel.TryRestoreToPreviousState())
            {
                _configureRemoteSessionExecuteCommand.Execute();
                // Mirrors the dialog's outcome onto the toggle, so cancelling leaves it unchecked
                // and a completed setup checks it.
                _runInRemoteSession.IsChecked = _remoteDebuggingSettingsViewModel.IsRemoteDebuggingEnabled;
            }
            else if (!_runInRemoteSession.IsChecked)
            {
                // The state is saved before the target is disabled, so a later click can bring it
                // back through TryRestoreToPreviousState.
                _remoteDebuggingSettingsViewModel.SaveCurrentState();
                _remoteDebuggingSettingsViewModel.Target = Models.RemoteDebuggingTarget.Disabled;
            }

            // Saves and resyncs live streaming on every path, including the one that opened the
            // dialog.
            _debugSettingsService.Save();
            SyncLiveStreamCheckbox();
        }

        /// <summary>
        /// ShowDialog returns a nullable bool; only true updates the toggle, while false or null
        /// leave it as it is and rely on the PropertyChanged handler to uncheck it when remote
        /// debugging ends up disabled.
        /// </summary>
        private void ConfigureRemoteSessionExecute()
        {
            var isSetupSuccessful =
                _windowFactory.ShowDialog<RemoteDebuggingSettingsWindow>(_remoteDebuggingSettingsViewModel);
            // Runs whatever the dialog result, since the target may have changed before the dialog
            // closed.
            SyncLiveStreamCheckbox();

            if (isSetupSuccessful == true)
            {
                _runInRemoteSession.IsChecked = _remoteDebuggingSettingsViewModel.IsRemoteDebuggingEnabled;
            }
        }
        
        /// <summary>
        /// Each click advances the speed by one; the modulo in TrySetSlowStepSpeed wraps it, giving
        /// the cycle 0, 1, 2, 3, 4, 0.
        /// </summary>
        private void SlowStepExecute()
        {
            TrySetSlowStepSpeed(Settings.SlowStepSpeed + 1);
        }

        /// <summary>
        /// The flag is flipped and saved before the trail is cleared, and the command completes
        /// only after the awaited clear finishes.
        /// </summary>
        private async Task ExecutionTrailExecute()
        {
            Settings.ExecutionTrail = !Settings.ExecutionTrail;
            _debugSettingsService.Save();

            await _executionTrailService.Clear();
        }

        private void ProfileExecutionExecute()
        {
            Settings.ProfileExecution = !Settings.ProfileExecution;
            _debugSettingsService.Save();
        }

        /// <summary>
        /// The null-conditional call makes both profiling commands no-ops when the factory returned
        /// null.
        /// </summary>
        private void OpenProfilingExecute() => _profilingService?.OpenProfilingToolWindow();

        private void ImportProfilingSessionExecute() => _profilingService?.ImportProfilingSession();

        /// <summary>
        /// Normalises the speed with % 5, then sets the button's checked state and icon for it. For
        /// example, from 4 a click passes 5, which becomes 0, so the button is unchecked, gets the
        /// OFF icon, and the change is saved. A negative input leaves a negative remainder that
        /// matches no case, so the button keeps its previous state.
        /// </summary>
        private void TrySetSlowStepSpeed(int speed)
        {
            var oldSpeed = Settings.SlowStepSpeed;
            Settings.SlowStepSpeed = speed % 5;
            switch (Settings.SlowStepSpeed)
            {
                case 0:
                    _slowStep.IsChecked = false;
                    _slowStep.IconBrush = _resourceIconsService.GetBrushFromKey("SlowStepOFFIcon");
                    break;
                case 1:
                    _slowStep.IsChecked = true;
                    _slowStep.IconBrush = _resourceIconsService.GetBrushFromKey("SlowStep1XIcon");
                    break;
                case 2:
                    _slowStep.IsChecked = true;
                    _slowStep.IconBrush = _resourceIconsService.GetBrushFromKey("SlowStep2XIcon");
                    break;
                case 3:
                    _slowStep.IsChecked = true;
                    _slowStep.IconBrush = _resourceIconsService.GetBrushFromKey("SlowStep3XIcon");
                    break;
                case 4:
                    _slowStep.IsChecked = true;
                    _slowStep.IconBrush = _resourceIconsService.GetBrushFromKey("SlowStep4XIcon");
                    break;
            }

            // True for any speed from 1 to 4, so the service's slow-stepping flag follows the
            // button rather than the numeric speed.
            _debugSettingsService.IsSlowStepping = _slowStep.IsChecked;

            // Saves only on an actual change, so the call from Construct with an in-range stored
            // speed writes nothing.
            if (Settings.SlowStepSpeed != oldSpeed)
            {
                _debugSettingsService.Save();
            }
        }

        /// <summary>
        /// Every command except slow step gets the read-only predicate, and WithAnalytics attaches
        /// the event name under which its use is reported.
        /// </summary>
        private void InitializeCommands()
        {
            _slowStepCommand = _commandFactory.CreateCommand(SlowStepExecute).WithAnalytics("ToggleSlowStep");

            _highlightElementsCommand = _commandFactory
                .CreateCommand(HighlightElementsExecute, () => CanExecute()).WithAnalytics("ToggleHighlightElements");

            _logActivitiesCommand = _commandFactory
                .CreateCommand(LogActivitiesExecute, () => CanExecute())
                .WithAnalytics("ToggleLogActivities");

            _continueOnExceptionCommand = _commandFactory.CreateCommand(ContinueOnExceptionExecute, () => CanExecute())
                .WithAnalytics("ToggleContinueOnException");

            _executionTrailCommand = _commandFactory.CreateTaskCommand(ExecutionTrailExecute, () => CanExecute())
                .WithAnalytics("ToggleExecutionTrail");

            _runInChildSessionCommand = _commandFactory.CreateCommand(RunInChildSessionExecute, () => CanExecute())
                .WithAnalytics("ToggleRunInPiP");

            _runInRemoteSessionCommand = _commandFactory.CreateCommand(RunInRemoteSessionExecute, () => CanExecute())
                .WithAnalytics("ToggleRunInRemote", () => _runInRemoteSession.IsChecked.ToString());

            _configureRemoteSessionExecuteCommand = _commandFactory.CreateCommand(ConfigureRemoteSessionExecute, () => CanExecute())
                .WithAnalytics("ConfigureRemoteSession");

            _profileExecutionCommand = _commandFactory
                .CreateCommand(ProfileExecutionExecute, () => CanExecute())
                .WithAnalytics("ToggleProfilingDataCollection");

            _openProfilingWindowCommand = _commandFactory
                .CreateCommand(OpenProfilingExecute, () => CanExecute())
                .WithAnalytics("OpenProfilingWindow");

            _importProfilingSessionCommand = _commandFactory
                .CreateCommand(ImportProfilingSessionExecute, () => CanExecute())
                .WithAnalytics("ReopenProfilingSession");
        }

        /// <summary>
        /// The parameter is ignored and the command lambdas call this without an argument;
        /// execution is allowed exactly when the debug settings are not read-only.
        /// </summary>
        private bool CanExecute(object o = null) => !_debugSettingsService.IsReadOnly;
    }
}
