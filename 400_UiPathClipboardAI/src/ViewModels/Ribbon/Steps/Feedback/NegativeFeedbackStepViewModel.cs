/*
 * Collects negative feedback. Each activation clears the comment and resets the flags, and
 * diagnostics are included by default only when they are visible. Deactivation sends negative
 * feedback in the background. The typed comment is included only if AddCommentCommand ran during
 * this activation, and that command also starts the countdown.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Feedback;

internal class NegativeFeedbackStepViewModel : BaseFeedbackStepViewModel
{
    private string _feedbackComment;
    private bool _isCommentRequested;
    private bool _includeDiagnostics;
    private bool _sendingComment;

    public NegativeFeedbackStepViewModel(bool isAppIntegrated, IStepCountdownViewModel stepCountdownView,
        IWizardManager wizardManager, IFeedbackService feedbackService, IDiagnosticsService diagnosticsService,
        ISchemaMatchingProvider schemaMatchingProvider, ITaggedLoggerFactory loggerFactory,
        IShortcutsProvider shortcutsProvider) : base(stepCountdownView, wizardManager, feedbackService,
        diagnosticsService, schemaMatchingProvider, loggerFactory, shortcutsProvider)
    {
        // Diagnostics can be shown, and therefore included by default, only when isAppIntegrated
        // is true.
        IsDiagnosticsVisible = isAppIntegrated;
        AddCommentCommand = new Command(AddComment, CanAddComment);
        Countdown.Duration = 0.7;
    }

    public override FeedbackStep Type => FeedbackStep.Negative;

    public ICommand AddCommentCommand { get; }

    public string FeedbackComment
    {
        get => _feedbackComment;
        set => SetIfChanged(value, ref _feedbackComment);
    }

    public bool IncludeDiagnostics
    {
        get => _includeDiagnostics;
        set => SetIfChanged(value, ref _includeDiagnostics);
    }

    public bool IsDiagnosticsVisible { get; }

    protected override Task OnActivateAsync()
    {
        FeedbackComment = string.Empty;
        IncludeDiagnostics = IsDiagnosticsVisible;
        _sendingComment = false;
        _isCommentRequested = false;
        return base.OnActivateAsync();
    }

    protected override Task OnDeactivateAsync()
    {
        // Text typed without invoking the add command is not sent; an empty comment goes in its
        // place.
        string comment = _isCommentRequested ? FeedbackComment : string.Empty;
        TrySendFeedbackAsync(FeedbackType.Negative, comment, IncludeDiagnostics).DoNotAwait();
        return base.OnDeactivateAsync();
    }

    private void AddComment()
    {
        // Setting _sendingComment makes CanAddComment false until the next activation resets it,
        // so one comment is accepted per activation.
        _sendingComment = true;
        _isCommentRequested = true;
        Countdown.Start();
    }

    private bool CanAddComment() => !_sendingComment;
}
