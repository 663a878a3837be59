/*
 * Drives the documentation search panel. It runs a search for the prompt's question, exposes the
 * answer and a SearchState that the view's converters turn into visibility, and records like or
 * dislike feedback. Each search resets the feedback buttons and the one-per-search feedback gate.
 * It then stores the answer text and correlation id, which SendAnalytics attaches to every event.
 * Showing the panel again clears the prompt and returns the state to NotAnswered.
 */
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.Models;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.DocumentationSearch.Interfaces;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Analytics;
using UiPath.Studio.Plugin.Workflow.Contracts.Analytics.Models;
using UiPath.Shared;
using System.Diagnostics;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.DocumentationSearch.ViewModels;

internal sealed class DocumentationSearchPanelViewModel : NotifyPropertyChangedImpl, IDocumentationSearchPanelViewModel, IDisposable
{
    private string _searchResult;
    private string _searchResultId;
    private bool _disposedValue;
    private bool _isVisible;
    private bool _canSendFeedback;
    private bool _isLikeSelected;
    private bool _isDislikeSelected;
    private SearchState _searchState;
    private readonly IDocumentationSearchService _documentationSearchService;
    private readonly IConnectionSettingsService _connectionSettingsService;
    private readonly IAutopilotAnalyticsService _analyticsService;

    public ICommand SearchCommand { get; }

    public ICommand SendFeedbackCommand { get; set; }

    public DocumentationSearchPromptViewModel PromptViewModel { get; } = new();

    public DocumentationSearchPanelViewModel(
        ICommandFactory commandFactory,
        IDocumentationSearchService documentationSearchService,
        IConnectionSettingsService connectionSettingsService,
        IAutopilotAnalyticsService analyticsService)
    {
        // The search command is enabled only while the prompt has a non-empty question.
        SearchCommand = commandFactory.CreateTaskCommand(ExecuteSearch, CanExecuteSearch);
        SendFeedbackCommand = commandFactory.CreateCommand<bool>(SendFeedback);
        // Feedback is allowed from the start; SendFeedback closes the gate and ExecuteSearch
        // reopens it.
        CanSendFeedback = true;
        _searchResult = string.Empty;
        _searchResultId = string.Empty;
        _isLikeSelected = false;
        _isDislikeSelected = false;
        _documentationSearchService = documentationSearchService;
        _connectionSettingsService = connectionSettingsService;
        _analyticsService = analyticsService;
    }

    public SearchState SearchState
    {
        get => _searchState;
        set => SetIfChanged(value, ref _searchState);
    }

    public bool IsLikeSelected
    {
        get => _isLikeSelected;
        set
        {
            _isLikeSelected = value;
            OnPropertyChanged();
        }
    }

    public bool IsDislikeSelected
    {
        get => _isDislikeSelected;
        set
        {
            _isDislikeSelected = value;
            OnPropertyChanged();
        }
    }

    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            if (_isVisible == value)
            {
                return;
            }

            // The value differs from the field here, so a false field means the panel is becoming
            // visible. Only then are the prompt and the state reset. No change notification is
            // raised for IsVisible.
            if (!_isVisible)
            {
                PromptViewModel.Clear();
                SearchState = SearchState.NotAnswered;
            }

            _isVisible = value;
        }
    }

    public string SearchResult
    {
        get => _searchResult;
        set
        {
            _searchResult = value;
            OnPropertyChanged();
        }
    }

    public string SearchResultId
    {
        get => _searchResultId;
        set
        {
            _searchResultId = value;
            OnPropertyChanged();
        }
    }

    public bool HasResponse
    {
        // Derived from _searchResult, with no field of its own. The setter compares the value only
        // against a local copy.
        get => !string.IsNullOrEmpty(_searchResult);
        set
        {
            var hasResponse = !string.IsNullOrEmpty(_searchResult);
            SetIfChanged(value, ref hasResponse);
        }
    }

    public bool CanSendFeedback
    {
        get => _canSendFeedback;
        private set => SetIfChanged(value, ref _canSendFeedback);
    }

    private void ResetFeedbackButtons()
    {
        IsLikeSelected = false;
        IsDislikeSelected = false;
    }

    private bool CanExecuteSearch() => !StringMethods.IsNullOrEmpty(PromptViewModel.Question);

    private async Task ExecuteSearch()
    {
        // A new search clears any previous like or dislike and reopens the feedback gate before
        // the state switches to Loading.
        ResetFeedbackButtons();
        CanSendFeedback = true;
        SearchState = SearchState.Loading;
        var stopWatch = new Stopwatch();
        stopWatch.Start();
        var response = await _documentationSearchService.DocumentationSearchWithAutopilot(PromptViewModel.Question);
        stopWatch.Stop();

        // A null response, or one with empty Text, counts as no answer, and both the result and
        // its id are cleared. Any non-empty Text, including an exception message from the service,
        // is shown as Loaded.
        if (string.IsNullOrEmpty(response?.Text))
        {
            SearchResult = string.Empty;
            SearchResultId = string.Empty;

            SearchState = SearchState.NotAnswered;
            HasResponse = false;
        }
        else
        {
            SearchResult = response.Text;
            SearchResultId = response.Id;

            SearchState = SearchState.Loaded;
            HasResponse = true;
        }

        var additionalData = new List<(string, object)>
        {
            ("HasResponse", !string.IsNullOrEmpty(_searchResult)),
        };

        SendAnalytics("requesting", stopWatch.ElapsedMilliseconds, additionalData);
    }

    private void SendFeedback(bool isPositive)
    {
        // Only the first feedback after each search is recorded, because CanSendFeedback stays
        // false until the next ExecuteSearch.
        if (_searchResult == null || !CanSendFeedback)
        {
            return;
        }

        CanSendFeedback = false;

        var additionalData = new List<(string, object)>
        {
            ("HasResponse", HasResponse),
            ("Feedback", isPositive ? "Positive" : "Negative"),
            ("Answered", SearchState == SearchState.Loaded)
        };

        // Feedback events carry no timing, so the duration is zero.
        SendAnalytics("displayed", 0.0f, additionalData);
    }

    private void SendAnalytics(string step, float duration, List<(string, object)> additionalData)
    {
        var analyticsData = new AiRequestData(AiRequestType.DocumentationSearch, step, PromptViewModel.Question)
            {
                CorrelationId = _searchResultId ?? string.Empty,
                Response = _searchResult ?? string.Empty,
                Duration = duration
            };

        _analyticsService.TrackAiEvent(analyticsData, additionalData);
    }

    /// <summary>
    /// Only marks the instance as disposed, and repeated calls return early. It holds no
    /// subscriptions or resources to release.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (_disposedValue)
        {
            return;
        }
        _disposedValue = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
