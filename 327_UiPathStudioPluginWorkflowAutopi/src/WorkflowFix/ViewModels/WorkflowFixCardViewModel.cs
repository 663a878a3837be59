/*
 * Fix card for a single workflow error. When the base class expands the card, GetSuggestion asks
 * the shell endpoint for a fix for the error's file, keeps the response, and sets the card's text,
 * auto-fix flag and state from it. ApplySuggestion sends the kept response back to the endpoint
 * and records success or failure, and SendFeedback records the user's rating once. Each step
 * reports to analytics, using the response's Id as the correlation id and its reasoning as the
 * response text.
 */
using System.Diagnostics;
using UiPath.Studio.Contracts;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop.Accessibility;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.WorkflowFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.Analytics;
using UiPath.Studio.Plugin.Workflow.Contracts.Analytics.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.ViewModels;

using UiPath.Studio.Plugin.Workflow.Autopilot.LocalizationResources;

/// <summary>
///     View model for the fix card.
/// </summary>
internal sealed class WorkflowFixCardViewModel : FixCardViewModelBase, IWorkflowFixCardViewModel
{
    private readonly IWorkflowFixShellEndpoint _workflowFixService;
    /// <summary>
    /// Holds the last response from the endpoint. It is null until a suggestion loads and again
    /// after InvalidateSuggestion; while it is null, feedback is blocked and analytics get an empty
    /// correlation id.
    /// </summary>
    private WorkflowFixResponseModel _suggestion;

    /// <summary>
    ///     Initializes a new instance of the WorkflowFixCardViewModel class.
    /// </summary>
    /// <param name="errorSource">The error source associated with this suggestion.</param>
    /// <param name="workflowFixService">Service for getting suggestions.</param>
    public WorkflowFixCardViewModel(
        ErrorSource errorSource,
        IWorkflowFixShellEndpoint workflowFixService, ICommandFactory commandFactory, IErrorNavigatorService errorNavigatorService, IAutopilotAnalyticsService autopilotAnalyticsService, IScreenReaderService screenReaderService)
        : base(errorSource, commandFactory, errorNavigatorService, autopilotAnalyticsService, screenReaderService)
    {
        _workflowFixService = workflowFixService;
    }

    /// <inheritdoc />
    public override async Task GetSuggestion(CancellationToken ct)
    {
        SuggestionState = SuggestionState.Loading;
        AnnounceSuggestionLoading();

        var stopWatch = new Stopwatch();
        stopWatch.Start();
        // Only this card's error description is sent, as a one-item list, together with the file
        // the error belongs to.
        _suggestion = await _workflowFixService.GetFixSuggestion(
            _errorSource.File,
            new List<string> { ErrorDescription},
            ct);

        stopWatch.Stop();

        // The request time is reported even when the request was cancelled.
        SendAnalytics("requesting", stopWatch.ElapsedMilliseconds);

        // On cancellation the card stays in the Loading state and no displayed event is sent.
        if (ct.IsCancellationRequested)
        {
            return;
        }

        if (string.IsNullOrEmpty(_suggestion?.Reasoning))
        {
            SuggestionText = Resources.WorkflowFixCard_NoSuggestionAvailable;
            HasAutoFix = false;
            SuggestionState = SuggestionState.NotAvailable;
        }
        else
        {
            SuggestionText = _suggestion.Reasoning;
            HasAutoFix = !string.IsNullOrEmpty(_suggestion.FixedWorkflow);
            SuggestionState = SuggestionState.Loaded;
        }

        // A fix is offered only when the response has a non-empty FixedWorkflow. For example,
        // reasoning with an empty FixedWorkflow gives state Loaded with HasAutoFix false, while
        // empty reasoning gives NotAvailable whatever FixedWorkflow holds.
        bool hasAutoFix = !string.IsNullOrEmpty(_suggestion?.FixedWorkflow);
        ValidateReasoning(_suggestion?.Reasoning, hasAutoFix);

        var additionalData = new List<(string Name, object Value)>
        {
            ("HasSuggestion", !string.IsNullOrEmpty(_suggestion?.Reasoning)),
            ("HasAutoFix", hasAutoFix)
        };

        // Reuses the request duration, because the stopwatch stopped when the response arrived.
        SendAnalytics("displayed", stopWatch.ElapsedMilliseconds, additionalData);
    }

    /// <inheritdoc />
    public override void InvalidateSuggestion()
    {
        base.InvalidateSuggestion();
        _suggestion = null;
    }

    /// <inheritdoc />
    public override async Task ApplySuggestion()
    {
        var stopWatch = new Stopwatch();
        stopWatch.Start();

        bool isSuccess = await _workflowFixService.ApplySuggestion(_suggestion, _errorSource);

        stopWatch.Stop();

        var additionalData = new List<(string Name, object Value)>
        {
            ("HasAutoFix", true)
        };

        SendAnalytics("accept", stopWatch.ElapsedMilliseconds, additionalData);

        // On success the state becomes Applied, which turns later InvalidateSuggestion calls into
        // no-ops, and SuggestionApplied is raised.
        ValidateAutofix(isSuccess);
    }

    /// <inheritdoc />
    protected override void SendFeedback(bool isPositive)
    {
        // Feedback counts once per suggestion: after the first rating CanSendFeedback is false.
        // With no loaded response there is nothing to rate.
        if (_suggestion == null || !CanSendFeedback)
        {
            return;
        }

        // Setting FeedbackState also announces the feedback to the screen reader and refreshes
        // CanSendFeedback.
        FeedbackState = isPositive ? FeedbackState.Liked : FeedbackState.Disliked;

        var additionalData = new List<(string Name, object Value)>
        {
            ("HasAutoFix", HasAutoFix),
            ("Feedback", isPositive ? "Positive" : "Negative"),
            ("IsApplied", SuggestionState == SuggestionState.Applied)
        };

        SendAnalytics("feedback", 0f, additionalData);
    }

    /// <inheritdoc />
    protected override void SendAnalytics(string step, float duration, List<(string Name, object Value)>? additionalData = null)
    {
        // Without a response, the correlation id and response text are sent as empty strings.
        var dataModel = new AiRequestData(
            AiRequestType.WorkflowFix,
            step,
            ErrorDescription)
        {
            CorrelationId = _suggestion?.Id ?? string.Empty,
            Response = _suggestion?.Reasoning ?? string.Empty,
            Duration = duration
        };

        _analyticsService.TrackAiEvent(dataModel, additionalData);
    }
}
