/*
 * Holds one query's text and its dropdown results for the schema matching view model.
 * UpdateQueryAsync and ReloadQueryAsync first replace the results with a single loading entry,
 * then hand the query to a debounce operation that runs ExecuteQueryAsync. ExecuteQueryAsync asks
 * the schema matching view model for a source schema and turns its matching elements, or the
 * caught error, into AllResults. After each such change the owner is told through
 * NotifyQueryResultsUpdated, and an automation notification message is set to summarise the
 * outcome. Abort cancels pending debounced work.
 */
using System.Collections;
using System.Threading;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using SchemaElement = UiPath.Semantic.Activities.Models.SchemaElement;

namespace UiPath.ClipboardAI.ViewModels;

internal class QueryElementViewModel : BaseViewModel
{
    private readonly ISchemaMatchingViewModel _schemaMatchingViewModel;
    private readonly IExceptionService _exceptionService;

    private readonly DebounceOperation<string> _queryDebounceOperation;

    private bool _isLoading;
    private IEnumerable<DropDownEntryViewModel> _allResults;
    private string _query;
    private string _automationNotificationMessage;

    public QueryElementViewModel(
        ISchemaMatchingViewModel schemaMatchingViewModel,
        IExceptionService exceptionService)
    {
        _schemaMatchingViewModel = schemaMatchingViewModel;
        _exceptionService = exceptionService;
        // The debounce operation calls ExecuteQueryAsync with the query and a cancellation token,
        // and Cancel in UpdateQueryAsync and Abort drops pending runs.
        _queryDebounceOperation = new DebounceOperation<string>(ExecuteQueryAsync, 500);
    }

    public QueryElementViewModel(
        string query,
        IEnumerable<DropDownEntryViewModel> results,
        ISchemaMatchingViewModel schemaMatchingViewModel,
        IExceptionService exceptionService)
        : this(schemaMatchingViewModel, exceptionService)
    {
        Query = query;
        AllResults = results;
    }

    public bool IsLoading
    {
        get => _isLoading;
        private set
        {
            // Only a change to true sets the loading message; clearing the flag leaves the message
            // for GenerateAutomationNotification to replace.
            if (SetIfChanged(value, ref _isLoading) && IsLoading)
            {
                AutomationNotificationMessage = UiPath_ClipboardAI.Loading;
            }
        }
    }

    public IEnumerable<DropDownEntryViewModel> AllResults
    {
        get => _allResults;
        private set => SetIfChanged(value, ref _allResults);
    }

    public string Query
    {
        get => _query;
        private set => SetIfChanged(value, ref _query);
    }

    public string AutomationNotificationMessage
    {
        get => _automationNotificationMessage;
        private set => SetIfChanged(value, ref _automationNotificationMessage);
    }

    public async Task UpdateQueryAsync(UpdateQueryRequest request)
    {
        var query = request.Query;
        // Returning on unchanged text keeps the current results and starts no new query.
        if (Query == query)
        {
            return;
        }

        Query = query;
        // A blank query also gets the loading entry before the pending run is cancelled below.
        AddLoadingEntry(query);

        if (query.IsNullOrWhiteSpace())
        {
            _queryDebounceOperation.Cancel();
            return;
        }

        IsLoading = true;
        // ExecuteImmediately is passed through to the debounce operation unchanged.
        await _queryDebounceOperation.NextAsync(Query, request.ExecuteImmediately);
    }

    internal record UpdateQueryRequest(string Query, bool ExecuteImmediately = false);

    public async Task ReloadQueryAsync()
    {
        IsLoading = true;
        AddLoadingEntry(Query);

        // Notify that the results are updated now, to display the "Loading" message.
        _schemaMatchingViewModel.NotifyQueryResultsUpdated(this);

        // Unlike UpdateQueryAsync, a reload has no unchanged-text check, so it reruns the current
        // Query with executeImmediately set.
        await _queryDebounceOperation.NextAsync(Query, executeImmediately: true);
    }

    public void Abort()
    {
        _queryDebounceOperation.Cancel();
    }

    private async Task ExecuteQueryAsync(string query, CancellationToken token)
    {
        try
        {
            var sourceSchema = await _schemaMatchingViewModel.GetLazySourceSchemaAsync(query, token);
            // The token is checked again after the await, so a schema that arrives after
            // cancellation is not applied.
            token.ThrowIfCancellationRequested();
            UpdateElements(sourceSchema);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            // Errors other than cancellation are shown as a result entry instead of being
            // rethrown.
            HandleException(query, ex);
        }
        finally
        {
            // This also runs after cancellation, so the message is computed from whatever
            // AllResults then holds, such as the loading entry.
            GenerateAutomationNotification();
        }
    }

    private void UpdateElements(Schema schema)
    {
        IsLoading = false;
        // Only elements whose query matches the current Query, ignoring case, are kept; a null
        // schema leaves AllResults null.
        ISchemaElement[] elements = schema?.GetElements()
            .Where(e => e.GetQuery().Equals(Query, StringComparison.OrdinalIgnoreCase))
            .ToArray();
        AllResults = elements?.Select(e => new DropDownEntryViewModel(e, _schemaMatchingViewModel)).ToArray();
        _schemaMatchingViewModel.NotifyQueryResultsUpdated(this);
    }

    private void HandleException(string query, Exception exception)
    {
        IsLoading = false;
        // The error is shown as one element carrying the query and the exception message, and the
        // exception service is called after the owner has been notified.
        var element = new SchemaElement(query) { ErrorMessage = exception.Message };
        AllResults = new[] { new DropDownEntryViewModel(element, _schemaMatchingViewModel) };
        _schemaMatchingViewModel.NotifyQueryResultsUpdated(this);
        _exceptionService.ProcessException(exception);
    }

    private void AddLoadingEntry(string query)
    {
        var element = new LoadingDropDownEntryViewModel(query, _schemaMatchingViewModel);
        AllResults = new List<DropDownEntryViewModel> { element };
    }

    private void GenerateAutomationNotification()
    {
        // Checks run in order: more than one result, then an error on the first, then a missing
        // element or empty value, then a normal result; for example, a null AllResults ends on the
        // empty-result message.
        if (AllResults?.Count() > 1)
        {
            AutomationNotificationMessage = UiPath_ClipboardAI.ReceivedMultipleResults;
            return;
        }

        var result = AllResults?.FirstOrDefault();

        if (result?.HasError == true)
        {
            AutomationNotificationMessage = UiPath_ClipboardAI.AnErrorIsReceived;
            return;
        }

        if (result?.Element == null || result.Value.IsNullOrEmpty())
        {
            AutomationNotificationMessage = UiPath_ClipboardAI.ReceivedAnEmptyResult;
            return;
        }

        AutomationNotificationMessage = UiPath_ClipboardAI.ReceivedAResult;
    }
}
