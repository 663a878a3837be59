using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

using UiPath.Shared.Events;
using UiPath.Shared.Threading;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop.Accessibility;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Utilities;
using UiPath.Studio.Plugin.Workflow.Contracts.Analytics.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.ViewModels;

using UiPath.Studio.Plugin.Workflow.Autopilot.LocalizationResources;

/// <summary>
///     Abstract base class for fix card view models that provides common functionality.
///     This class implements the IFixCardViewModel interface and provides a foundation
///     for different types of fix card implementations (workflow fix, local fix, etc.).
/// </summary>
internal abstract class FixCardViewModelBase : NotifyPropertyChangedImpl, IFixCardViewModel, IDisposable
{
    #region Constants

    /// <summary>
    /// Each kind of announcement has its own fixed id, so separate kinds of screen reader
    /// notification can be told apart.
    /// </summary>
    private const string ApplyAutoFixNotificationId = "BF02AA6A-0383-46BE-BAA7-5AFA9EA2DF18";
    private const string LoadingSuggestionNotificationId = "E4A0E649-9CEF-44D5-A511-448F6F9E7770";
    private const string FeedbackSentNotificationId = "B3DBEEC5-3EB8-4FFF-83EC-F757D4E39C90";
    private const string SuggestionLoadedNotificationId = "A584913F-4F9B-4F50-AB25-BC71B5F7D5A4";

    #endregion

    #region Events

    /// <summary>
    ///     Event raised when the expanded state changes.
    /// </summary>
    public event EventHandler<ExpandedStateChangedEventArgs> ExpandedStateChanged;

    /// <summary>
    ///     Event raised when a suggestion is applied.
    /// </summary>
    public event EventHandler SuggestionApplied;

    #endregion

    #region Private Fields

    protected readonly ErrorSource _errorSource;
    private readonly IErrorNavigatorService _errorNavigatorService;
    private readonly IScreenReaderService _screenReaderService;
    protected readonly IAutopilotAnalyticsService _analyticsService;
    private bool _isExpanded;
    private string _suggestionText;
    private bool _isAutoFixButtonVisible;
    protected Task _getSuggestionTask;
    private FeedbackState _feedbackState;
    private SuggestionState _suggestionState;
    protected CancellationTokenSource _cts;

    #endregion

    #region Constructor

    /// <summary>
    ///     Initializes a new instance of the FixCardViewModelBase class.
    /// </summary>
    /// <param name="errorSource">The error source associated with this fix card.</param>
    /// <param name="commandFactory">Factory for creating commands.</param>
    /// <param name="errorNavigatorService">Service for navigating to errors.</param>
    /// <param name="analyticsService">Service for sending analytics events.</param>
    /// <param name="screenReaderService">Service for sending screen reader notifications.</param>
    protected FixCardViewModelBase(ErrorSource errorSource, ICommandFactory commandFactory, IErrorNavigatorService errorNavigatorService, IAutopilotAnalyticsService analyticsService, IScreenReaderService screenReaderService)
    {
        _errorSource = errorSource;
        _errorNavigatorService = errorNavigatorService;
        _analyticsService = analyticsService;
        _screenReaderService = screenReaderService;
        ApplySuggestionCommand = commandFactory.CreateTaskCommand(ApplySuggestion);
        // The command is enabled only while no feedback has been given, which limits feedback to
        // one like or dislike per suggestion until the state is reset.
        SendFeedbackCommand = commandFactory.CreateCommand<bool>(SendFeedback, _ => CanSendFeedback);

        _feedbackState = FeedbackState.NoFeedback;
    }

    #endregion

    #region ICommand Properties

    /// <summary>
    ///     Gets or sets the command to apply the suggestion.
    /// </summary>
    public ICommand ApplySuggestionCommand { get; set; }

    /// <summary>
    ///     Gets or sets the command to send feedback.
    /// </summary>
    public ICommand SendFeedbackCommand { get; set; }

    #endregion

    #region IFixCardViewModel Members

    /// <summary>
    ///     Gets the error source associated with this fix card.
    /// </summary>
    public ErrorSource Error => _errorSource;

    /// <summary>
    ///     Gets or sets the user feedback for this suggestion.
    /// </summary>
    public FeedbackState FeedbackState
    {
        get => _feedbackState;
        set
        {
            // The announcement is made before the change check, so it runs even when the value is
            // unchanged. Any value other than Liked, including NoFeedback, is announced as
            // negative.
            AnnounceFeedbackSent(value == FeedbackState.Liked);
            SetIfChanged(value, ref _feedbackState);
            // CanSendFeedback depends on this state, so its change is raised for the command
            // binding.
            OnPropertyChanged(nameof(CanSendFeedback));
        }
    }

    public bool CanSendFeedback => _feedbackState == FeedbackState.NoFeedback;

    /// <summary>
    ///     Gets the error description.
    /// </summary>
    public string ErrorDescription => _errorSource.Description;

    /// <summary>
    ///     Gets or sets a value indicating whether the card is expanded.
    /// </summary>
    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            // Only the collapsed-to-expanded transition starts work. The ??= operators reuse the
            // existing token and task, so re-expanding does not fetch the suggestion again until
            // InvalidateSuggestion clears them.
            if (value && !_isExpanded)
                // User is expanding the card - navigate to error and request suggestion
            {
                _errorNavigatorService.NavigateToErrorAsync(_errorSource.ErrorDetails.ToGenericErrorDetails()).DoNotAwait();

                _cts ??= new CancellationTokenSource();
                _getSuggestionTask ??= GetSuggestion(_cts.Token);
                _getSuggestionTask.DoNotAwait();
            }

            SetIfChanged(value, ref _isExpanded);

            // The event is raised on every set, even when the value is unchanged.
            ExpandedStateChanged.SafeInvoke(this, new ExpandedStateChangedEventArgs(value));
        }
    }

    /// <summary>
    ///     Gets or sets the suggestion text (reasoning).
    /// </summary>
    public string SuggestionText
    {
        get => _suggestionText;
        set
        {
            SetIfChanged(value, ref _suggestionText);
            // Every assignment is announced, including the "no suggestion" text.
            AnnounceSuggestionLoaded();
        }
    }

    /// <summary>
    ///     Gets or sets a value indicating whether the auto-fix button should be visible.
    /// </summary>
    public bool HasAutoFix
    {
        get => _isAutoFixButtonVisible;
        set => SetIfChanged(value, ref _isAutoFixButtonVisible);
    }

    public SuggestionState SuggestionState
    {
        get => _suggestionState;
        set => SetIfChanged(value, ref _suggestionState);
    }

    /// <summary>
    ///     Invalidates the current suggestion, regenerates it with fresh data.
    /// </summary>
    public virtual void InvalidateSuggestion()
    {
        // An applied suggestion is kept, so invalidation does not reset its card.
        if (SuggestionState == SuggestionState.Applied)
        {
            return;
        }

        // Collapsing first means the next expand counts as a transition and requests a fresh
        // suggestion.
        IsExpanded = false;
        // Cancelling lets a pending GetSuggestion return without writing stale results, provided
        // it checks its token.
        _cts?.Cancel();
        _cts?.Dispose();
        _cts = null;
        _getSuggestionTask = null;
        SuggestionState = SuggestionState.NotLoaded;
    }

    #endregion

    #region Abstract Methods

    /// <summary>
    ///     Gets the suggestion for this error.
    /// </summary>
    /// <param name="ct">Cancellation token.</param>
    public abstract Task GetSuggestion(CancellationToken ct);

    /// <summary>
    ///     Sends feedback about the suggestion quality.
    /// </summary>
    /// <param name="isPositive">True for positive feedback, false for negative.</param>
    protected abstract void SendFeedback(bool isPositive);

    /// <summary>
    ///     Sends analytics events for the fix card. Implementation varies between workflow fix and local fix types.
    /// </summary>
    /// <param name="step">The analytics step (e.g., "requesting", "displayed", "accept", "feedback").</param>
    /// <param name="duration">The duration in milliseconds.</param>
    /// <param name="additionalData">Additional analytics data specific to the implementation type.</param>
    protected abstract void SendAnalytics(string step, float duration, List<(string Name, object Value)> additionalData = null);

    /// <summary>
    ///     Applies the suggestion by invoking the appropriate command.
    /// </summary>
    public abstract Task ApplySuggestion();

    #endregion

    #region Protected Methods

    /// <summary>
    /// Empty or null reasoning forces HasAutoFix to false whatever the caller passes, so the button
    /// never shows without any explanation.
    /// </summary>
    protected void ValidateReasoning(string? reasoning, bool hasAutoFix)
    {
        if (string.IsNullOrEmpty(reasoning))
        {
            SuggestionText = Resources.WorkflowFixCard_NoSuggestionAvailable;
            HasAutoFix = false;
            SuggestionState = SuggestionState.NotAvailable;
            return;
        }

        SuggestionText = reasoning;
        HasAutoFix = hasAutoFix;
        SuggestionState = SuggestionState.Loaded;
    }

    /// <summary>
    ///     Validates the result of applying an auto-fix and updates the suggestion state accordingly.
    /// </summary>
    protected void ValidateAutofix(bool isSuccess)
    {
        // The screen reader result is announced before the state changes or SuggestionApplied
        // fires.
        SendAutoFixScreenReaderNotification(isSuccess);
        if (isSuccess)
        {
            SuggestionState = SuggestionState.Applied;
            SuggestionApplied?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            SuggestionState = SuggestionState.FailedToApply;
        }
    }

    protected void AnnounceFeedbackSent(bool isPositive)
    {
        var feedback = isPositive ? Resources.WorkflowFix_PositiveFeedbackSent : Resources.WorkflowFix_NegativeFeedbackSent;
        _screenReaderService.SendNotification(feedback, notificationId: FeedbackSentNotificationId);
    }

    private void AnnounceSuggestionLoaded()
    {
        // Send screen reader notification about the loaded suggestion.

        var notification = Resources.WorkflowFix_SuggestionAnnouncer + " " + SuggestionText;
        _screenReaderService.SendNotification(notification, notificationId: SuggestionLoadedNotificationId);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// This is always called with true, and the source is not set to null, so a later
    /// InvalidateSuggestion will dispose the same source again.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        _cts?.Cancel();
        _cts?.Dispose();
    }

    protected void AnnounceSuggestionLoading()
    {
        // Send screen reader notification about loading.
        _screenReaderService.SendNotification(Resources.WorkflowFixSuggestion_Loading, notificationId: LoadingSuggestionNotificationId);
    }

    private void SendAutoFixScreenReaderNotification(bool isSuccess)
    {
        var notification = isSuccess ? Resources.WorkflowFixSuggestion_FixApplied : Resources.WorkflowFixSuggestion_CouldNotApplyFix;
        _screenReaderService.SendNotification(notification, notificationId: ApplyAutoFixNotificationId);
    }

    #endregion

    #region IDisposable

    /// <summary>
    ///     Disposes resources used by this view model.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion
}
