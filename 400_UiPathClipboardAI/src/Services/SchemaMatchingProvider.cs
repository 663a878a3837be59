/*
 * Tracks whether the user has asked for the schema mapper and passes schema matching calls on to
 * the matching service. It opens the mapper window through the window manager on request, or when
 * matching needs user confirmation. The IsMapperRequested flag ties these together: it makes
 * MatchSchemasAsync ask for the mapper Always, and it is cleared when a confirmation opens the
 * mapper.
 */
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design.Contracts;
using IMapperOperation = UiPath.Semantic.Activities.Services.Contracts.IMapperOperation;

namespace UiPath.ClipboardAI.Services;

internal class SchemaMatchingProvider : ISchemaMatchingProvider
{
    private readonly IWindowManager _windowManager;
    private readonly IMatchingService _matchingService;
    private readonly IDispatcherService _dispatcherService;

    private bool _isMapperRequested;

    public SchemaMatchingProvider(IWindowManager windowManager, IMatchingService matchingService, IDispatcherService dispatcherService)
    {
        _windowManager = windowManager;
        _matchingService = matchingService;
        _dispatcherService = dispatcherService;
    }

    public event EventHandler? IsMapperRequestedChanged;
    public event EventHandler? MapperShown;

    public bool IsMapperRequested
    {
        get => _isMapperRequested;
        set
        {
            // Assigning the same value again raises no event.
            if (_isMapperRequested == value)
                return;

            _isMapperRequested = value;
            IsMapperRequestedChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public void CancelMapperRequest()
    {
        IsMapperRequested = false;
    }

    public void RequestMapper()
    {
        IsMapperRequested = true;
    }

    /// <summary>
    /// Shows the mapper at once with no matching and leaves the flag set, unlike the confirmation
    /// path.
    /// </summary>
    public void RequestMapperImmediate()
    {
        RequestMapper();
        ShowMapper(null);
    }

    public IMapperOperation? GetMapperOperation()
    {
        var mapper = _windowManager.GetSchemaMatchingViewModel();
        return mapper?.Operation;
    }

    public SchemaMatching MatchSchemas(Schema sourceSchema, Schema targetSchema, SchemaElementMapping[] mappings)
    {
        return _matchingService.MatchSchemas(sourceSchema, targetSchema, mappings);
    }

    public async Task<SchemaMatchingResult> MatchSchemasAsync(SchemaMatchingRequest request, CancellationToken token)
    {
        // While a mapper is requested, Always replaces the request's own MapperBehavior.
        var matchingRequest = new MatchSchemaRequest
        {
            DestinationSchema = request.DestinationSchema,
            SourceSchema = request.SourceSchema,
            SchemaMatching = request.SchemaMatching,
            ProcessUserConfirmation = ProcessUserConfirmation,
            MapperBehavior = IsMapperRequested ? UIAutomationNext.API.Enums.PasteOperationMapperBehavior.Always : request.MapperBehavior
        };
        var result = await _matchingService.MatchSchemasAsync(matchingRequest, token);
        return result;
    }

    private void ProcessUserConfirmation(SchemaMatching matching)
    {
        // The matching service calls this back. The work goes through the dispatcher, and the flag
        // is cleared before the window opens.
        _dispatcherService.Invoke(() =>
        {
            IsMapperRequested = false;
            ShowMapper(matching);
        });
    }

    private void ShowMapper(SchemaMatching? matching)
    {
        // MapperShown fires before the window is shown.
        MapperShown?.Invoke(this, EventArgs.Empty);
        _windowManager.ShowSchemaMatchingWindow(matching);
    }
}
