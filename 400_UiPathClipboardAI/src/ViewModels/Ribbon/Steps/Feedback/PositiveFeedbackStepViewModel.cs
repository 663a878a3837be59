/*
 * On each activation, sends positive feedback in the background with an empty comment and no
 * diagnostics, then starts the countdown without waiting for the send to finish.
 */
using System.Threading.Tasks;

using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Feedback;

internal class PositiveFeedbackStepViewModel : BaseFeedbackStepViewModel
{
    public PositiveFeedbackStepViewModel(IStepCountdownViewModel stepCountdownView, IWizardManager wizardManager,
        IFeedbackService feedbackService, IDiagnosticsService diagnosticsService,
        ISchemaMatchingProvider schemaMatchingProvider, ITaggedLoggerFactory loggerFactory,
        IShortcutsProvider shortcutsProvider) : base(stepCountdownView, wizardManager, feedbackService,
        diagnosticsService, schemaMatchingProvider, loggerFactory, shortcutsProvider)
    {
        Countdown.Duration = 0.7;
    }

    public override FeedbackStep Type => FeedbackStep.Positive;

    protected override Task OnActivateAsync()
    {
        // Diagnostics are never included for positive feedback, and the send result is not awaited
        // before the countdown starts.
        TrySendFeedbackAsync(FeedbackType.Positive, string.Empty, false).DoNotAwait();
        Countdown.Start();
        return base.OnActivateAsync();
    }
}
