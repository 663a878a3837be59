/*
 * Keeps the progress toolbar in step with the wizard and the execution: each wizard state,
 * execution state or selection change reruns Refresh, which sets the status message, pause and
 * cancel availability and whether Open mapper shows. While the wizard is executing, text and flags
 * come from the execution manager; in other wizard states pausing is off and the text comes from
 * the wizard state. Wizard and execution state changes also show the block reason in the dynamic
 * island while execution is blocked, and hide it otherwise. Continue and Cancel call the managers
 * directly, while Pause also marks the toolbar paused at once.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.ViewModels;
using UiPath.Shared.Extensions;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps;

internal class ProgressRibbonToolbarStepViewModel : BaseRibbonToolbarStepViewModel
{
    private readonly IWizardManager _wizardManager;
    private readonly IExecutionManager _executionManager;
    private readonly ISchemaMatchingProvider _schemaMatchingProvider;
    private readonly IUIAIntegrationContextService _uiAIntegrationContextService;

    /// <summary>
    /// Kept as a Command, not just an ICommand, so CanExecuteChanged can be raised when visibility
    /// or the mapper request changes.
    /// </summary>
    private readonly Command _openMapperCommand;

    private bool _isPaused;
    private bool _canPause;
    private string _message;
    private bool _isOpenMapperVisible;
    private bool _canCancel;

    public ProgressRibbonToolbarStepViewModel(IWizardManager wizardManager, IExecutionManager executionManager,
        ISchemaMatchingProvider schemaMatchingProvider, IUIAIntegrationContextService uiAIntegrationContextService)
    {
        _wizardManager = wizardManager;
        _executionManager = executionManager;
        _schemaMatchingProvider = schemaMatchingProvider;
        _uiAIntegrationContextService = uiAIntegrationContextService;
        ContinueCommand = new Command(_executionManager.Resume);
        PauseCommand = new Command(Pause);
        CancelCommand = new Command(_wizardManager.CancelCurrentOperation);
        _openMapperCommand = new Command(_wizardManager.OpenMapper, CanOpenMapper);

        _wizardManager.StateChanged += OnWizardStateChanged;
        _wizardManager.SelectionStatusChanged += OnSelectionStatusChanged;
        _executionManager.StateChanged += OnExecutionStateChanged;
        _schemaMatchingProvider.IsMapperRequestedChanged += OnIsMapperRequestedChanged;
    }

    public override RibbonToolbarStep Type => RibbonToolbarStep.Progress;

    public ICommand ContinueCommand { get; }

    public ICommand PauseCommand { get; }

    public ICommand CancelCommand { get; }

    public ICommand OpenMapperCommand => _openMapperCommand;

    public string Message
    {
        get => _message;
        private set => SetIfChanged(value, ref _message);
    }

    public bool CanPause
    {
        get => _canPause;
        private set => SetIfChanged(value, ref _canPause);
    }

    public bool CanCancel
    {
        get => _canCancel;
        private set => SetIfChanged(value, ref _canCancel);
    }

    public bool IsPaused
    {
        get => _isPaused;
        private set => SetIfChanged(value, ref _isPaused);
    }

    public bool IsOpenMapperVisible
    {
        get => _isOpenMapperVisible;
        private set
        {
            // CanOpenMapper depends on this flag, so the command is re-queried only when the value
            // actually changes.
            if (SetIfChanged(value, ref _isOpenMapperVisible))
            {
                _openMapperCommand.RaiseCanExecuteChanged();
            }
        }
    }

    protected override void OnDispose()
    {
        _wizardManager.StateChanged -= OnWizardStateChanged;
        _wizardManager.SelectionStatusChanged -= OnSelectionStatusChanged;
        _executionManager.StateChanged -= OnExecutionStateChanged;
        _schemaMatchingProvider.IsMapperRequestedChanged -= OnIsMapperRequestedChanged;

        base.OnDispose();
    }

    protected override async Task OnDeactivateAsync()
    {
        // Clears a paused look left from this activation; Refresh sets it again from the execution
        // state.
        IsPaused = false;

        await base.OnDeactivateAsync();
    }

    private void Pause()
    {
        // Shown as paused at once; the next execution state change recomputes IsPaused in
        // UpdateExecutionMessage.
        IsPaused = true;

        _executionManager.Pause(PauseReason.UserRequest);
    }

    private void Refresh()
    {
        var state = _wizardManager.State;

        if (state == WizardState.Executing)
        {
            var uiaContext = _uiAIntegrationContextService.GetPasteContext();
            // With no paste context, Open mapper shows only for the first execution group (index
            // 0); with one, it shows until the first row is pasted, for example RowToPaste 0 shows
            // it and 1 hides it.
            IsOpenMapperVisible = uiaContext is null
                ? _executionManager.CurrentExecutionGroupIndex == 0
                : uiaContext.RowToPaste < 1;
            UpdateExecutionMessage();
        }
        else
        {
            // The is pattern binds tighter than &&, so this reads (ManualMapping or Executed) and
            // not indicating the source.
            IsOpenMapperVisible = state is WizardState.ManualMapping or WizardState.Executed && !_wizardManager.IsIndicatingSource;
            CanPause = false;
            IsPaused = false;
            // Called after CanPause is set to false, because cancel availability is derived from
            // it.
            UpdateCanCancel();
            Message = GetProgress();
        }
    }

    private void UpdateExecutionMessage()
    {
        // Idle leaves every flag and the message as they were.
        if (_executionManager.State == ExecutionState.Idle)
        {
            return;
        }

        CanPause = _executionManager.CanPauseOrResume();
        // Must follow the CanPause assignment above, which it reads.
        UpdateCanCancel();

        // First, check if we're in a blocked state
        if (_executionManager.State == ExecutionState.Blocked)
        {
            IsPaused = true;
            Message = UiPath_ClipboardAI.Paused;
        }
        else
        {
            // A paused execution counts as paused here only if it can also be resumed. For
            // example, with State Paused and CanPause false, IsPaused stays false, and
            // GetExecutionProgress then picks the pause reason text, such as the save line item
            // error.
            IsPaused = CanPause && _executionManager.State == ExecutionState.Paused;

            // Maintain the Paused message while waiting for Resume, so we don't flicker
            Message = IsPaused ? UiPath_ClipboardAI.Paused : GetExecutionProgress();
        }
    }

    private void UpdateCanCancel()
    {
        // Cancel is offered only when pause is not, and never during manual mapping.
        CanCancel = !CanPause && _wizardManager.State != WizardState.ManualMapping;
    }

    /// <summary>
    /// States not listed, such as Executed, give a null message.
    /// </summary>
    private string GetProgress() => _wizardManager.State switch
    {
        WizardState.Indicating or WizardState.Detecting => GetDetectingProgress(),
        WizardState.LoadingHistory => UiPath_ClipboardAI.Working,
        WizardState.Extracting => UiPath_ClipboardAI.Extracting,
        WizardState.Matching => UiPath_ClipboardAI.Matching,
        WizardState.ManualMapping => UiPath_ClipboardAI.Matching,
        WizardState.Highlighting => UiPath_ClipboardAI.Highlight,
        WizardState.Executing => GetExecutionProgress(),
        WizardState.Exporting => UiPath_ClipboardAI.Exporting,
        WizardState.ConfiguringExtraction => UiPath_ClipboardAI.Analyzing,
        _ => null
    };

    private string GetDetectingProgress()
    {
        if (_wizardManager.IsIndicatingSource)
        {
            return UiPath_ClipboardAI.Copying;
        }
        else
        {
            return UiPath_ClipboardAI.Working;
        }
    }

    /// <summary>
    /// Unlisted execution states give a null message.
    /// </summary>
    private string GetExecutionProgress() => _executionManager.State switch
    {
        ExecutionState.Executing => UiPath_ClipboardAI.Executing,
        ExecutionState.Matching => UiPath_ClipboardAI.Matching,
        ExecutionState.Previewing => UiPath_ClipboardAI.Previewing,
        ExecutionState.Paused => GetPausedMessage(),
        ExecutionState.Recovering => UiPath_ClipboardAI.ExecutionRecovering,
        ExecutionState.LookingForDynamicFields => UiPath_ClipboardAI.LookingForDynamicFields,
        ExecutionState.WrappingUp => UiPath_ClipboardAI.WrappingUp,
        _ => null
    };

    private string GetPausedMessage() => _executionManager.PauseReason switch
    {
        PauseReason.SaveLineItemError => UiPath_ClipboardAI.SaveLineItemError,
        PauseReason.CreateLine => UiPath_ClipboardAI.CreateLineItemError,
        _ => UiPath_ClipboardAI.Paused
    };

    /// <summary>
    /// Uses the dynamic island instead of the status message, which the blocked branch of
    /// UpdateExecutionMessage already sets to the paused text.
    /// </summary>
    private void RefreshBlockedMessage()
    {
        if (_wizardManager.State == WizardState.Executing && _executionManager.State == ExecutionState.Blocked)
        {
            // The Banner Sub-Status Message takes precedence on the Extraction Status Message => use the Dynamic Island instead

            ShowMessage(new RibbonDynamicIslandRequest
            {
                Message = _executionManager.BlockReason.GetDescription()
            });
        }
        else
        {
            HideMessage();
        }
    }

    /// <summary>
    /// The command is disabled once a mapper is requested, even while it is visible.
    /// </summary>
    private bool CanOpenMapper() => IsOpenMapperVisible && !_schemaMatchingProvider.IsMapperRequested;

    private void OnIsMapperRequestedChanged(object sender, EventArgs e)
    {
        _openMapperCommand.RaiseCanExecuteChanged();
    }

    private void OnSelectionStatusChanged(object sender, EventArgs e)
    {
        // A selection change can alter IsIndicatingSource, which affects visibility and the
        // detecting text; the blocked message does not depend on it, so it is not refreshed here.
        Refresh();
    }

    private void OnExecutionStateChanged(object sender, EventArgs e)
    {
        Refresh();
        RefreshBlockedMessage();
    }

    private void OnWizardStateChanged(object sender, EventArgs e)
    {
        Refresh();
        RefreshBlockedMessage();
    }
}
