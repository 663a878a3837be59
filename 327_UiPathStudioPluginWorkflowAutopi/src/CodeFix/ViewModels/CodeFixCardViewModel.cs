/*
 * Drives one code-fix card in the shell: it requests a fix for a single error, applies it, and
 * reports analytics and feedback. The constructor takes the target file from the error source and
 * creates one CorrelationId, which every request and analytics event from this card shares.
 * GetSuggestion stores the response in _suggestion, which ApplySuggestion, SendAnalytics and
 * SendFeedback all read, so apply expects a suggestion to have been fetched first;
 * InvalidateSuggestion clears it. State and validation handling come from the base class through
 * ValidateReasoning and ValidateAutofix.
 */
using System.Diagnostics;
using System.Threading;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.Accessibility;
using UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.ViewModels;
using UiPath.Studio.Plugin.Workflow.Contracts.Analytics;
using UiPath.Studio.Plugin.Workflow.Contracts.Analytics.Models;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.CodeFix.ViewModels;

internal class CodeFixCardViewModel : FixCardViewModelBase, ICodeFixCardViewModel
{
    /// <summary>
    /// Holds the shell-side endpoint, not a service instance, despite the field name.
    /// </summary>
    private readonly ICodeFixShellEndpoint _codeFixService;

    private CodeFixResponseModel _suggestion;

    private readonly CodeFixSuggestionData _suggestionData;

    public CodeFixCardViewModel(
        ErrorSource errorSource,
        ICommandFactory commandFactory,
        IErrorNavigatorService errorNavigatorService,
        ICodeFixShellEndpoint codeFixService,
        IAutopilotAnalyticsService analyticsService,
        IScreenReaderService screenReaderService)
        : base(errorSource, commandFactory, errorNavigatorService, analyticsService, screenReaderService)
    {
        _codeFixService = codeFixService;
        _suggestionData = new CodeFixSuggestionData
        {
            CodeSourceFilePath = _errorSource.File,
            CorrelationId = Guid.NewGuid().ToString()
        };
    }

    public override async Task ApplySuggestion()
    {
        Stopwatch stopWatch = new Stopwatch();
        stopWatch.Start();
        // Only the endpoint call is timed; ValidateAutofix and the "accept" event follow whatever
        // the outcome.
        var success = await _codeFixService.ApplySuggestion(_suggestion,_suggestionData);
        stopWatch.Stop();
        ValidateAutofix(success);
        var additionalData = new List<(string, object)>()
        {
            ("HasCodeAutoFix", true)
        };
        SendAnalytics("accept", stopWatch.ElapsedMilliseconds, additionalData);
    }

    public override async Task GetSuggestion(CancellationToken ct)
    {
        SuggestionState = SuggestionState.Loading;
        AnnounceSuggestionLoading();
        Stopwatch stopWatch = new Stopwatch();
        stopWatch.Start();
        _suggestion = await _codeFixService.GetFixSuggestion(_suggestionData, 
            new List<CodeErrorModel>()
            {
                new() { ErrorCode = _errorSource.Code, ErrorMessage = _errorSource.Description, LineNumber = _errorSource.ErrorDetails is ICodeErrorsDetails errorsDetails ? errorsDetails.Line.ToString() : string.Empty }
            }, ct);
        stopWatch.Stop();
        SendAnalytics("requesting", stopWatch.ElapsedMilliseconds);
        // _suggestion may be null or have empty FixedCode (for example when the code failed
        // parsing); both give empty reasoning or hasCode false here.
        var suggestion = _suggestion?.Reasoning ?? string.Empty;
        var hasCode = !string.IsNullOrEmpty(_suggestion?.FixedCode);
        ValidateReasoning(suggestion, hasCode);
        
        var analyticsAggregatedData = new List<(string, object)>()
        {
            ("HasCodeSuggestion", !string.IsNullOrEmpty(suggestion)),
            ("HasCodeAutoFix", hasCode)
        };
        SendAnalytics("displayed", stopWatch.ElapsedMilliseconds, analyticsAggregatedData);
    }

    public override void InvalidateSuggestion()
    {
        base.InvalidateSuggestion();
        // Clearing the stored response makes SendFeedback a no-op and sends null Response in later
        // analytics until a new suggestion arrives.
        _suggestion = null;
    }

    /// <summary>
    /// Each event carries the card's shared CorrelationId and the current Reasoning, which is null
    /// before any suggestion arrives.
    /// </summary>
    protected override void SendAnalytics(string step, float duration,
        List<(string Name, object Value)> additionalData = null)
    {
        var aiRequestData = new AiRequestData(AiRequestType.AutopilotCodeFix, step,
            ErrorDescription)
        {
            CorrelationId = _suggestionData.CorrelationId,
            Response = _suggestion?.Reasoning,
            Duration = duration
        };

        _analyticsService.TrackAiEvent(aiRequestData, additionalData);
    }

    protected override void SendFeedback(bool isPositive)
    {
        // Feedback is ignored when there is no suggestion or when the base class disallows it;
        // otherwise the state is set and sent with zero duration.
        if (_suggestion == null || !CanSendFeedback)
        {
            return;
        }
        FeedbackState = isPositive ? FeedbackState.Liked : FeedbackState.Disliked;
        var additionalData = new List<(string, object)>()
        {
            ("HasCodeAutoFix", HasAutoFix),
            ("Feedback", isPositive ? "Positive" : "Negative"),
            ("IsApplied", SuggestionState == SuggestionState.Applied)
        };
        SendAnalytics("feedback", 0, additionalData);
    }
}
