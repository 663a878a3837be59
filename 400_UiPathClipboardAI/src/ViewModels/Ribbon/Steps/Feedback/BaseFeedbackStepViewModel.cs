/*
 * Shared behavior for a feedback step shown in the ribbon: it tracks whether the step is active,
 * turns the end of its countdown into a deactivation request, and sends feedback with optional
 * diagnostics. Deactivation and navigation are only raised as events for a listener to act on, and
 * they are ignored while the step is inactive, as is feedback sending. The Fix in mapper command
 * and its tooltip follow three services through events: the wizard manager decides visibility, the
 * schema matching provider disables the command once a mapper is requested, and the shortcuts
 * provider supplies the shortcut text. Each handler attached in the constructor is detached in
 * OnDispose.
 */
using UiPath.Semantic.Activities.Extensions;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.UIAutomationNext.Logger;
using UiPath.Shared.Activities.Design;
using UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Utils;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using UiPath.UIAutomationNext.Extensions;
using UiPath.Shared.Activities.Design.ViewModels.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Feedback;

internal abstract class BaseFeedbackStepViewModel : BaseViewModel, IFeedbackStepViewModel
{
    private readonly IWizardManager _wizardManager;
    private readonly IFeedbackService _feedbackService;
    private readonly IDiagnosticsService _diagnosticsService;
    private readonly ISchemaMatchingProvider _schemaMatchingProvider;
    private readonly ITaggedLogger _logger;
    private readonly IShortcutsProvider _shortcutsProvider;
    /// <summary>
    /// Null while no shortcut text exists; otherwise one instance is kept and only its Shortcut is
    /// updated.
    /// </summary>
    private ShortcutTooltipViewModel _fixInMapperTooltip;


    protected BaseFeedbackStepViewModel(IStepCountdownViewModel stepCountdownView, IWizardManager wizardManager,
        IFeedbackService feedbackService, IDiagnosticsService diagnosticsService, ISchemaMatchingProvider schemaMatchingProvider, ITaggedLoggerFactory loggerFactory, IShortcutsProvider shortcutsProvider)
    {
        _feedbackService = feedbackService;
        _diagnosticsService = diagnosticsService;
        _schemaMatchingProvider = schemaMatchingProvider;
        _wizardManager = wizardManager;
        _shortcutsProvider = shortcutsProvider;

        SkipCommand = new Command(Deactivate);
        FixInMapperCommand = new Command(FixInMapper, CanFixInMapper);

        // Built once here so the tooltip exists from the start; later changes arrive through
        // ShortcutsStatusUpdated.
        RefreshFixInMapperTooltip();

        _wizardManager.CanExecuteFixInMapperChanged += OnCanFixInMapperChanged;
        _shortcutsProvider.ShortcutsStatusUpdated += OnShortcutsStatusUpdated;
        _schemaMatchingProvider.IsMapperRequestedChanged += OnIsMapperRequestedChanged;

        // If creation fails, _logger stays unset and exceptions are not logged.
        loggerFactory.TryCreate(nameof(BaseFeedbackStepViewModel), out _logger);

        Countdown = stepCountdownView;
        // By default the end of the countdown deactivates the step; subclasses can override
        // OnCompleted.
        Countdown.Completed += OnCompleted;
    }

    public abstract FeedbackStep Type { get; }

    public bool IsActive { get; private set; }

    public ICommand SkipCommand { get; }

    public Command FixInMapperCommand { get; }

    public ShortcutTooltipViewModel FixInMapperTooltip
    {
        get => _fixInMapperTooltip;
        private set => SetIfChanged(value, ref _fixInMapperTooltip);
    }

    public bool IsFixInMapperVisible => _wizardManager.CanExecuteFixInMapper;

    public IStepCountdownViewModel Countdown { get; }

    public event EventHandler DeactivateRequested;

    public event EventHandler<FeedbackStep> NavigateRequested;

    public Task NotifyActivateAsync()
    {
        // Set before OnActivateAsync so that subclass activation code can already navigate,
        // deactivate or send feedback, all of which are ignored while inactive.
        IsActive = true;

        return OnActivateAsync();
    }

    public async Task NotifyDeactivateAsync()
    {
        // IsActive is cleared only after the subclass finishes, so its deactivation code still
        // runs as active.
        await OnDeactivateAsync();

        IsActive = false;
    }

    /// <summary>
    /// Only raises the request; IsActive itself changes in NotifyDeactivateAsync.
    /// </summary>
    protected void Deactivate()
    {
        if (!IsActive)
        {
            return;
        }

        DeactivateRequested?.Invoke(this, EventArgs.Empty);
    }

    protected void Navigate(FeedbackStep step)
    {
        if (!IsActive)
        {
            return;
        }

        NavigateRequested?.Invoke(this, step);
    }

    protected virtual Task OnActivateAsync()
    {
        return Task.CompletedTask;
    }

    protected virtual Task OnDeactivateAsync()
    {
        return Task.CompletedTask;
    }

    protected virtual void OnCompleted(object sender, EventArgs e)
    {
        Deactivate();
    }

    /// <summary>
    /// Detaches the same four handlers the constructor attached, so the services' events no longer
    /// reference this instance.
    /// </summary>
    protected override void OnDispose()
    {
        Countdown.Completed -= OnCompleted;
        _wizardManager.CanExecuteFixInMapperChanged -= OnCanFixInMapperChanged;
        _shortcutsProvider.ShortcutsStatusUpdated -= OnShortcutsStatusUpdated;
        _schemaMatchingProvider.IsMapperRequestedChanged -= OnIsMapperRequestedChanged;
        base.OnDispose();
    }

    /// <summary>
    /// Returns false when the step is inactive or on any exception. Diagnostics go out only after
    /// the feedback call succeeds, so if the diagnostics call throws, the result is false even
    /// though the feedback was already sent.
    /// </summary>
    protected async Task<bool> TrySendFeedbackAsync(FeedbackType feedbackType, string feedbackComment, bool includeDiagnostics = false)
    {
        try
        {
            if (!IsActive)
            {
                return false;
            }

            await _feedbackService.SendFeedbackAsync(new FeedbackRequest((int)feedbackType, feedbackComment, "C/P flow"), CancellationToken.None);

            if (includeDiagnostics)
            {
                await _diagnosticsService.SendDataCollectionDiagnosticsAsync(feedbackComment, CancellationToken.None);
            }
            return true;
        }
        catch (Exception ex)
        {
            _logger?.Exception(ex);

            return false;
        }
    }

    /// <summary>
    /// Both inputs raise CanExecuteChanged through their event handlers below.
    /// </summary>
    private bool CanFixInMapper() => IsFixInMapperVisible && !_schemaMatchingProvider.IsMapperRequested;

    private void FixInMapper()
    {
        _wizardManager.FixInMapper();
        // Deactivate has no effect when the step is already inactive.
        Deactivate();
    }

    private void OnCanFixInMapperChanged(object sender, EventArgs e)
    {
        // IsFixInMapperVisible is computed from the wizard manager, so its change notice must be
        // raised by hand.
        OnPropertyChanged(nameof(IsFixInMapperVisible));
        FixInMapperCommand.RaiseCanExecuteChanged();
    }

    private void OnIsMapperRequestedChanged(object sender, EventArgs e)
    {
        FixInMapperCommand.RaiseCanExecuteChanged();
    }

    private void OnShortcutsStatusUpdated(object sender, EventArgs e)
    {
        RefreshFixInMapperTooltip();
    }

    /// <summary>
    /// Three cases: blank text clears the tooltip, the first non-blank text creates one with an
    /// empty message, and later text updates the existing instance in place.
    /// </summary>
    private void RefreshFixInMapperTooltip()
    {
        var shortcut = GetShortcutText(GlobalShortcutType.FixInMapper);

        if (string.IsNullOrWhiteSpace(shortcut))
        {
            FixInMapperTooltip = null;
        }
        else if (FixInMapperTooltip == null)
        {
            FixInMapperTooltip = new ShortcutTooltipViewModel(string.Empty, shortcut);
        }
        else
        {
            FixInMapperTooltip.Shortcut = shortcut;
        }
    }

    private string GetShortcutText(GlobalShortcutType shortcutType)
    {
        // Upper-cased with the current culture, for example "alt+f" becomes "ALT+F".
        return _shortcutsProvider.GetShortcut(shortcutType).ToUpper();
    }
}
