/*
 * The first feedback step: on activation it starts a 3.5 second countdown, and when the countdown
 * ends, the base class deactivates the step. Users can pause and resume the countdown through the
 * suspend and start commands, while the two feedback commands navigate to the positive or negative
 * step instead of sending anything here.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.UIAutomationNext.Logger;
using UiPath.Shared.Activities.Design;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Feedback;

internal class DefaultFeedbackStepViewModel : BaseFeedbackStepViewModel
{
    /// <summary>
    /// True while the countdown is paused by SuspendCountdownCommand; it keeps pause and resume
    /// calls from repeating.
    /// </summary>
    private bool _isCountdownSuspended;

    public DefaultFeedbackStepViewModel(IStepCountdownViewModel stepCountdownView, IWizardManager wizardManager,
        IFeedbackService feedbackService, IDiagnosticsService diagnosticsService, ISchemaMatchingProvider schemaMatchingProvider, ITaggedLoggerFactory loggerFactory, IShortcutsProvider shortcutsProvider)
        : base(stepCountdownView, wizardManager, feedbackService, diagnosticsService, schemaMatchingProvider, loggerFactory, shortcutsProvider)
    {
        SuspendCountdownCommand = new Command(SuspendCountdown);
        StartCountdownCommand = new Command(StartCountdown);
        SendPositiveFeedbackCommand = new Command(SendPositiveFeedback);
        SendNegativeFeedbackCommand = new Command(SendNegativeFeedback);

        // In seconds; the countdown multiplies it by 1000 to get milliseconds.
        Countdown.Duration = 3.5;
    }

    public override FeedbackStep Type => FeedbackStep.Default;

    public ICommand SuspendCountdownCommand { get; }

    public ICommand StartCountdownCommand { get; }

    public ICommand SendPositiveFeedbackCommand { get; }

    public ICommand SendNegativeFeedbackCommand { get; }

    protected override Task OnActivateAsync()
    {
        // Start resets progress to zero, so each activation counts down from the beginning.
        Countdown.Start();

        return base.OnActivateAsync();
    }

    private void SuspendCountdown()
    {
        // A second suspend while already paused is ignored, so Pause is called once per
        // suspension.
        if (_isCountdownSuspended)
        {
            return;
        }

        _isCountdownSuspended = true;

        ToggleCountdown();
    }

    private void StartCountdown()
    {
        // Resume is only called after a matching suspend.
        if (!_isCountdownSuspended)
        {
            return;
        }

        _isCountdownSuspended = false;

        ToggleCountdown();
    }

    private void ToggleCountdown()
    {
        if (_isCountdownSuspended)
        {
            Countdown.Pause();
        }
        else
        {
            Countdown.Resume();
        }
    }

    private void SendPositiveFeedback()
    {
        // Navigate does nothing unless the step is active.
        Navigate(FeedbackStep.Positive);
    }

    private void SendNegativeFeedback()
    {
        Navigate(FeedbackStep.Negative);
    }
}
