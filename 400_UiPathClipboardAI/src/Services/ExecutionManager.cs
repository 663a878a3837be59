using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Serves callers as the execution manager, the engine as its callback, and startup as a service
/// initializer; all run state below belongs to one execution at a time.
/// </summary>
internal class ExecutionManager : IExecutionManager, IExecutionCallback, IServiceInitializer
{
    private readonly IWindowManager _windowManager;
    private readonly IExecuteSchemaService _executeSchemaService;
    private readonly IExceptionService _exceptionService;
    private readonly IBrowserDebuggerScopeFactory _browserDebuggerScopeFactory;
    private readonly ISchemaProvider _schemaProvider;
    private readonly ISchemaMatchingProvider _schemaMatchingProvider;
    private readonly ISchemaMatchingRowsService _schemaMatchingRowsService;
    private readonly IPersistenceService _persistenceService;
    private readonly IScreenshotService _screenshotService;
    private readonly ITelemetryService _telemetryService;
    private readonly IDriverService _driverService;
    private readonly IUserConsumptionManager _userConsumptionManager;

    private ExecutionState _state;
    /// <summary>
    /// One flag per group, indexed by group Index; created when groups start and nulled when a
    /// multi-row run ends, so IsExecuted returns false outside a run.
    /// </summary>
    private bool[] _executedGroups;
    /// <summary>
    /// Source row indexes of every group executed during the current ExecuteAsync call; used to
    /// drop those rows when a new matching is regrouped.
    /// </summary>
    private List<int> _executedRows;
    /// <summary>
    /// Its Rows select the source rows sent to the engine, and its first row supplies the mappings
    /// shown to CurrentExecutionStepChanged listeners.
    /// </summary>
    private ExecutionGroup _currentExecutionGroup;
    private ExecutionGroups _executionGroups;
    private bool _executionStarted;
    /// <summary>
    /// Replaced, with the old source cancelled, whenever the mapper is requested; each engine call
    /// links it with the caller's token, so a mapper request stops only the running row.
    /// </summary>
    private CancellationTokenSource _currentRowCancellationTokenSource;
    private CancellationToken _currentRowCancellationToken;
    /// <summary>
    /// Set by Pause and cleared by Resume or when an engine call ends; the engine only sees it when
    /// it calls WaitForPauseAsync.
    /// </summary>
    private bool _isPauseRequested;
    private ExecutionState _prePauseState;
    /// <summary>
    /// Completed by Resume to release the engine awaiting WaitForPauseAsync.
    /// </summary>
    private TaskCompletionSource<bool> _pauseTaskSource;
    /// <summary>
    /// In multi-row mode this is replaced on every pass; ExecuteAsync sets it to null before
    /// returning.
    /// </summary>
    private SchemaMatching _currentExecutingSchema;
    private TaskCompletionSource<bool> _previewExecutionTaskSource;
    private TaskCompletionSource<SchemaMatching> _waitForMappingTaskSource;
    /// <summary>
    /// Cleared each time groups start, so telemetry goes out at most once per set of groups.
    /// </summary>
    private bool _executionTelemetrySent;
    public event EventHandler CurrentExecutionStepChanged;
    public event EventHandler TotalExecutionStepsChanged;
    public event EventHandler StateChanged;

    public ExecutionManager(
        IExecuteSchemaService executeSchemaService,
        IBrowserDebuggerScopeFactory browserDebuggerScopeFactory,
        IExceptionService exceptionService,
        IWindowManager windowManager,
        ISchemaProvider schemaProvider,
        ISchemaMatchingProvider schemaMatchingProvider,
        IDriverService driverService,
        IPersistenceService persistenceService,
        IScreenshotService screenshotService,
        ITelemetryService telemetryService,
        ISchemaMatchingRowsService schemaMatchingRowsService,
        IUserConsumptionManager userConsumptionManager)
    {
        _executeSchemaService = executeSchemaService;
        _browserDebuggerScopeFactory = browserDebuggerScopeFactory;
        _exceptionService = exceptionService;
        _windowManager = windowManager;
        _schemaProvider = schemaProvider;
        _schemaMatchingRowsService = schemaMatchingRowsService;
        _userConsumptionManager = userConsumptionManager;
        _driverService = driverService;
        _persistenceService = persistenceService;
        _screenshotService = screenshotService;
        _telemetryService = telemetryService;
        _schemaMatchingProvider = schemaMatchingProvider;
        // A mapper request during execution must cancel the running row, which this handler does.
        _schemaMatchingProvider.IsMapperRequestedChanged += OnIsMapperRequestedChanged;
        State = ExecutionState.Idle;
        // Creates the first token source so the row token is valid before any execution starts.
        ResetCurrentRowCancellationToken();
    }

    public int ExecutionGroupsCount => _executionGroups.Count;

    /// <summary>
    /// Yields 0 when no group is set, for example after a multi-row run has ended.
    /// </summary>
    public int CurrentExecutionGroupIndex => _currentExecutionGroup?.Index ?? 0;

    public ExecutionState State
    {
        get => _state;
        private set
        {
            // StateChanged is raised only on a real change, so repeated Executing reports from the
            // engine stay silent.
            if (_state == value)
            {
                return;
            }

            _state = value;
            StateChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public PauseReason PauseReason { get; private set; }

    public BlockReason BlockReason { get; private set; }

    /// <summary>
    /// With 3 groups and current Index 1, 2 &lt; 3 gives true; at Index 2 it gives false.
    /// </summary>
    public bool CanMoveExecutionToNextRow => _currentExecutionGroup.Index + 1 < ExecutionGroupsCount;

    public bool CanMoveExecutionToPreviousRow => _currentExecutionGroup.Index > 0;

    public bool CanShowMultiRowExecutionDone { get; private set; }

    /// <summary>
    /// The engine calls this when it needs a new matching mid-run; State shows Matching meanwhile
    /// and returns to Executing in finally, even on cancellation or exception.
    /// </summary>
    async Task<SchemaMatching> IExecutionCallback.MatchAsync(Schema sourceSchema, Schema destinationSchema, CancellationToken token)
    {
        try
        {
            State = ExecutionState.Matching;

            // The destination is loaded first because the lazy source load below is driven by the
            // queries of its elements.
            _schemaProvider.LoadDestinationSchema(SchemaContext.From(destinationSchema.IndicateElementData, destinationSchema, true));

            if (sourceSchema.IsLazy)
            {
                await _schemaProvider.LoadLazySourceSchemaAsync(destinationSchema.GetAll().Select(e => e.GetQuery()).ToArray(), token);
                token.ThrowIfCancellationRequested();
            }

            // Gives null when the provider has no result, or the user's matching when confirmation
            // was requested.
            return await MatchSchemasAsync(_schemaProvider.SourceSchema, _schemaProvider.DestinationSchema, token);
        }
        finally
        {
            State = ExecutionState.Executing;
        }
    }

    void IExecutionCallback.NotifyExecutionBlocked(BlockReason blockReason)
    {
        // The reason is stored before State changes, so StateChanged listeners already read the
        // new reason.
        BlockReason = blockReason;

        if (blockReason != BlockReason.None)
        {
            State = ExecutionState.Blocked;
            return;
        }

        // Clearing a block while paused keeps Paused, so Resume can still release the engine and
        // restore its recorded state.
        if (State != ExecutionState.Paused)
        {
            State = ExecutionState.Executing;
        }
    }

    /// <summary>
    /// Both notifications go back to Executing when their phase ends.
    /// </summary>
    void IExecutionCallback.NotifyRecovery(bool isRecovering) => State = isRecovering ? ExecutionState.Recovering : ExecutionState.Executing;

    void IExecutionCallback.NotifyLookForDynamicFields(bool isLookingFor) => State = isLookingFor ? ExecutionState.LookingForDynamicFields : ExecutionState.Executing;

    void IExecutionCallback.NotifyWrappingUp() => State = ExecutionState.WrappingUp;

    /// <summary>
    /// The engine awaits this at its pause points; it completes at once unless Pause was called,
    /// and otherwise records the state, switches to Paused and returns a task that only Resume
    /// completes.
    /// </summary>
    Task IExecutionCallback.WaitForPauseAsync()
    {
        if (!_isPauseRequested)
        {
            return Task.CompletedTask;
        }

        _prePauseState = State;

        _pauseTaskSource = new TaskCompletionSource<bool>();
        State = ExecutionState.Paused;
        return _pauseTaskSource.Task;
    }

    Task<SchemaMatchingElement[]> IExecutionCallback.GetRowAsync(GetRowRequest request, CancellationToken token) =>
        _schemaMatchingRowsService.GetRowAsync(request, token);

    /// <summary>
    /// The engine pastes the matching of the current execution group, whose source holds only that group's rows:
    /// its first row is the current one.
    /// </summary>
    Task<SchemaMatchingElement[]> IExecutionCallback.GetCurrentRowAsync(GetRowRequest request, CancellationToken token) =>
        _schemaMatchingRowsService.GetRowAsync(request.Clone(0), token);

    /// <summary>
    /// The rows of the current execution group (all rows when no group is set) that hold the given columns.
    /// </summary>
    int IExecutionCallback.GetRowCount(SchemaColumnDefinition[] definitions)
    {
        // Nothing is executing when there is no matching, so the count is 0.
        var source = _currentExecutingSchema?.SourceSchema;
        if (source == null || definitions == null || definitions.Length == 0)
        {
            return 0;
        }

        if (_currentExecutionGroup != null)
        {
            source = ExtractRows(source, _currentExecutionGroup.Rows);
        }

        // Takes the largest non-null count across the columns; columns with 3 and 2 non-null
        // elements give 3.
        return definitions.Max(d => source.GetColumnElements(d).Count(e => e != null));
    }

    /// <summary>
    /// One line per mapped field, the target's name and the source's value separated by a tab.
    /// </summary>
    Task<string> IExecutionCallback.GetStringRepresentationAsync(SchemaMatching schemaMatching, CancellationToken token)
    {
        // Mappings missing either side are skipped and a null matching gives an empty string; a
        // target named City with source value Paris gives "City\tParis".
        var lines = schemaMatching?.Mappings?
            .Where(m => m.SourceElement != null && m.TargetElement != null)
            .Select(m => $"{m.TargetElement.GetColumnName()}\t{m.SourceElement.Value}") ?? [];
        return Task.FromResult(string.Join(Environment.NewLine, lines));
    }

    public void Initialize(ServiceInitializerContext context) => _persistenceService.TryCleanExecutionCacheAsync();

    /// <summary>
    /// Does nothing if no preview was ever awaited; completing the same source twice makes
    /// SetResult throw.
    /// </summary>
    public void SetPreviewExecutionResult(bool continueExecution) => _previewExecutionTaskSource?.SetResult(continueExecution);

    public void ContinueMultiRowExecution(SchemaMatching matching) => _waitForMappingTaskSource?.SetResult(matching);

    /// <summary>
    /// Returns false when no run is active, because the flag array is then null.
    /// </summary>
    public bool IsExecuted(int executionGroupIndex) => _executedGroups?[executionGroupIndex] == true;

    /// <summary>
    /// Only records the request; the engine actually pauses when it next calls WaitForPauseAsync,
    /// and the reason stays until Resume resets it to Unknown.
    /// </summary>
    public void Pause(PauseReason reason)
    {
        if (State == ExecutionState.Paused)
        {
            return;
        }

        _isPauseRequested = true;
        PauseReason = reason;
    }

    /// <summary>
    /// Completes the pause task to release the engine, then restores the state recorded when the
    /// pause began.
    /// </summary>
    public void Resume()
    {
        if (State != ExecutionState.Paused)
        {
            return;
        }

        _isPauseRequested = false;
        _pauseTaskSource.SetResult(true);
        _pauseTaskSource = null;
        State = _prePauseState;
        PauseReason = PauseReason.Unknown;
    }

    public SchemaMatching GetPreviewSchemaMatching()
    {
        // The matching is exposed only while the preview window is waiting for the user.
        if (State != ExecutionState.Previewing)
        {
            return null;
        }

        return _currentExecutingSchema;
    }

    public async Task MoveExecutionToNextRowAsync(CancellationToken token)
    {
        if (!CanMoveExecutionToNextRow)
        {
            return;
        }

        // Group Index matches the group's position in _executionGroups, so Index + 1 is the next
        // group.
        await SetCurrentExecutionStepAsync(_executionGroups[CurrentExecutionGroupIndex + 1], token);
    }

    public async Task MoveExecutionToPreviousRowAsync(CancellationToken token)
    {
        if (!CanMoveExecutionToPreviousRow)
        {
            return;
        }

        await SetCurrentExecutionStepAsync(_executionGroups[CurrentExecutionGroupIndex - 1], token);
    }

    /// <summary>
    /// Pausing is offered only when no mapper request is pending, execution is running or paused,
    /// and the target technology supports pause.
    /// </summary>
    public bool CanPauseOrResume()
    {
        if (_schemaMatchingProvider.IsMapperRequested)
        {
            return false;
        }

        if (State != ExecutionState.Executing && State != ExecutionState.Paused)
        {
            return false;
        }

        if (_currentExecutingSchema?.TargetSchema.Technology.IsPauseSupported() != true)
        {
            return false;
        }

        return true;
    }

    public async Task<ExecuteResult> ExecuteAsync(ExecuteRequest request, CancellationToken token)
    {
        try
        {
            _currentExecutingSchema = request.SchemaMatching;

            // Groups are computed from the whole source before they are narrowed to the requested
            // rows.
            var executionGroups = await GetExecutionGroupsAsync(_currentExecutingSchema, token);

            // we check if a single execution group exists before filtering by requested rows
            // by doing this we identify if UiPath.ClipboardAI.Services.Contracts.ExecuteRequest.CanPasteAllRows would have been true
            // if so and because it's a table based execution we should not show the MultiRowExecutionPreview window
            var isFullSchemaExecution = executionGroups.Count == 1;
            executionGroups = GetRequestedExecutionGroups(request, executionGroups);

            // Also makes the first group current, which replaces the matching's Mappings with that
            // group's first row.
            await OnStartExecutionAsync(executionGroups, token);

            // Reset before both paths so OnCurrentStepExecutedAsync always has a list to fill.
            _executedRows = [];

            if (isFullSchemaExecution)
            {
                // Single path: the whole matching goes to the engine in one call.
                var isSuccess = await ExecuteSingleAsync(token);
                if (isSuccess)
                {
                    // Consumption is counted only on success here.
                    await _userConsumptionManager.ConsumeAsync(token);
                }

                return new ExecuteResult(isSuccess, true, false);
            }

            var result = await ExecuteMultipleAsync(token);
            // In multi-row mode consumption is counted if any row ran, even when the loop ended
            // without success.
            if (result.IsSuccessful || result.HasExecutedAnyRow)
            {
                await _userConsumptionManager.ConsumeAsync(token);
            }

            return new ExecuteResult(result.IsSuccessful, false, true);
        }
        finally
        {
            // Cleared in finally so GetPreviewSchemaMatching, CanPauseOrResume and GetRowCount see
            // no run after return.
            _currentExecutingSchema = null;
        }
    }

    private async Task<bool> ExecuteSingleAsync(CancellationToken token)
    {
        // The debugger scope lives only for this one call and is disposed afterwards.
        using var scope = _browserDebuggerScopeFactory.CreateScope();
        return await ExecuteSingleAsync(GetExecuteRequest(_currentExecutingSchema, scope), token);
    }

    /// <summary>
    /// Skips the engine when the mapper is already requested; a NoChange result requests the
    /// mapper, which also cancels the row token through OnIsMapperRequestedChanged, and the call
    /// succeeds only if no mapper request is pending afterwards.
    /// </summary>
    private async Task<bool> ExecuteSingleAsync(ExecuteSchemaRequest executeRequest, CancellationToken token)
    {
        try
        {
            State = ExecutionState.Executing;
            if (!_schemaMatchingProvider.IsMapperRequested)
            {
                // Linked so that either the caller's token or a mapper request stops this call.
                using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(_currentRowCancellationToken, token);
                var executionResult = await _executeSchemaService.ExecuteAsync(executeRequest, linkedCts.Token);
                if (executionResult == SchemaExecutionResultCode.NoChange)
                {
                    _schemaMatchingProvider.RequestMapper();
                }
            }

            return !_schemaMatchingProvider.IsMapperRequested;
        }
        catch (OperationCanceledException)
        {
            // Cancellation from either token ends the row with false instead of throwing.
            return false;
        }
        finally
        {
            // A pending pause request does not carry over to the next engine call, and State
            // returns to Idle after every row.
            _isPauseRequested = false;
            State = ExecutionState.Idle;
            await SendExecutionTelemetry();
        }
    }

    /// <summary>
    /// The target comes from the provider's current destination schema, not from the matching; the
    /// browser type is asked from the driver service unless given.
    /// </summary>
    private ExecuteSchemaRequest GetExecuteRequest(SchemaMatching matching = null, IBrowserDebuggerScope scope = null, NBrowserType? browserType = null)
    {
        var targetSchema = _schemaProvider.DestinationSchema;
        browserType ??= _driverService.GetBrowserType(targetSchema.Node);
        return new ExecuteSchemaRequest
        {
            IndicateTargetData = targetSchema.IndicateElementData,
            SchemaMatching = matching,
            TargetApp = targetSchema.Node,
            ImageArea = targetSchema.ImageArea,
            DebuggerScope = scope,
            Callback = this,
            BrowserType = (NBrowserType)browserType,
        };
    }

    /// <summary>
    /// Loops over groups until all are executed, the caller cancels, the user declines the preview,
    /// no next matching can be made, or regrouping leaves nothing; the finally clears all group
    /// state.
    /// </summary>
    private async Task<ExecuteMultipleResponse> ExecuteMultipleAsync(CancellationToken token)
    {
        try
        {
            using var scope = _browserDebuggerScopeFactory.CreateScope();
            var executeRequest = GetExecuteRequest(null, scope);

            // Seeded with the starting matching; later matchings replace entries with the same
            // target keys.
            var matchingCache = new HashSet<SchemaMatching> { _currentExecutingSchema };
            // The technology is fixed at loop start and decides the preview wait and the
            // destination reload on each pass.
            var destinationDetectionType = _currentExecutingSchema.TargetSchema.Technology;
            var hasExecutedAnyRow = false;

            while (_currentExecutingSchema != null && !token.IsCancellationRequested)
            {
                // Each pass sends a matching narrowed to the current group's rows.
                executeRequest.SchemaMatching = GetSchemaMatchingForCurrentExecutionGroup();

                // Execute row
                await ExecuteSingleAsync(executeRequest, token);
                // The return value of the row is not used; the pending mapper request is checked
                // below instead.
                if (token.IsCancellationRequested)
                {
                    return new ExecuteMultipleResponse { HasExecutedAnyRow = hasExecutedAnyRow, IsSuccessful = false };
                }

                // Set once the first engine call returns, even if that row failed.
                hasExecutedAnyRow = true;

                // Verify whether the execution was interrupted and reset if one is required
                if (!_schemaMatchingProvider.IsMapperRequested)
                {
                    // Marks the group done and moves to the next group not yet executed.
                    await OnCurrentStepExecutedAsync(token);
                    if (AreAllGroupsExecuted())
                    {
                        return new ExecuteMultipleResponse { HasExecutedAnyRow = true, IsSuccessful = true };
                    }
                }

                if (token.IsCancellationRequested)
                {
                    return new ExecuteMultipleResponse { HasExecutedAnyRow = true, IsSuccessful = false };
                }

                // For technologies that need user input between rows, the loop waits for the
                // preview window's answer unless the mapper is pending; declining stops the run.
                if (destinationDetectionType.RequiresMultiRowUserInput() && !_schemaMatchingProvider.IsMapperRequested)
                {
                    if (!await WaitPreviewExecutionAsync(token) || token.IsCancellationRequested)
                    {
                        return new ExecuteMultipleResponse { HasExecutedAnyRow = true, IsSuccessful = false };
                    }
                }

                if (token.IsCancellationRequested)
                {
                    return new ExecuteMultipleResponse { HasExecutedAnyRow = true, IsSuccessful = false };
                }

                // Get the matching model for the next execution group
                _currentExecutingSchema = await GenerateExecutionSchemaMatchingAsync(matchingCache, destinationDetectionType, token);

                // Check if a matching model exists for the next element, otherwise stop execution
                if (_currentExecutingSchema == null)
                {
                    return new ExecuteMultipleResponse { HasExecutedAnyRow = true, IsSuccessful = false };
                }

                // A rebuilt matching can group rows differently, so groups are recomputed.
                var groups = await GetExecutionGroupsAsync(_currentExecutingSchema, token);
                // Unchanged groups keep the current group and its flags, so a group interrupted by
                // a mapper request is run again on the next pass.
                if (groups.Equals(_executionGroups))
                {
                    // no changes in the current groups so execute it
                    UpdateMatchingCache(matchingCache, _currentExecutingSchema);
                    CanShowMultiRowExecutionDone = false;
                    continue;
                }

                // Rows already executed are removed from the new groups; if nothing remains, the
                // run has finished.
                groups.RemoveRows(_executedRows);
                if (groups.Count == 0)
                {
                    // nothing else to execute in the given execution groups
                    return new ExecuteMultipleResponse { HasExecutedAnyRow = true, IsSuccessful = true };
                }

                // Restarts with the remaining groups, which clears the executed flags and the
                // telemetry flag and makes the first remaining group current.
                await OnStartExecutionAsync(groups, token);

                UpdateMatchingCache(matchingCache, _currentExecutingSchema);
                // Set after OnStartExecutionAsync, overriding the value that method derived from
                // the group count.
                CanShowMultiRowExecutionDone = false;
            }

            return new ExecuteMultipleResponse { HasExecutedAnyRow = hasExecutedAnyRow, IsSuccessful = false };
        }
        finally
        {
            // Runs even on cancellation or exception, clearing groups, flags and the current group
            // and raising TotalExecutionStepsChanged.
            await OnEndMultipleExecutionAsync(token);
        }
    }

    /// <summary>
    /// The target schema is shared; a mapping is kept only if its SourceIdentifier is found among
    /// the narrowed source's elements.
    /// </summary>
    private SchemaMatching GetSchemaMatchingForCurrentExecutionGroup()
    {
        var source = ExtractRows(_currentExecutingSchema.SourceSchema, _currentExecutionGroup.Rows);
        return new SchemaMatching
        {
            SourceSchema = source,
            TargetSchema = _currentExecutingSchema.TargetSchema,
            Mappings = _currentExecutingSchema.Mappings
                .Where(m => source.GetElements().FirstOrDefault(e => e.GetIdentifier() == m.SourceIdentifier) != null)
                .ToArray(),
        };
    }

    /// <summary>
    /// Keeps at most one entry with mappings per target keys by removing those entries and adding
    /// the new matching; entries with null Mappings stay.
    /// </summary>
    private void UpdateMatchingCache(HashSet<SchemaMatching> matchingCache, SchemaMatching currentSchemaMatching)
    {
        if (currentSchemaMatching == null)
        {
            return;
        }

        var toRemove = new List<SchemaMatching>();
        foreach (var m in matchingCache)
        {
            if (m?.Mappings != null && m.TargetSchema.EqualsByKeys(currentSchemaMatching.TargetSchema))
            {
                toRemove.Add(m);
            }
        }

        // Removal happens after the loop because a HashSet can't be changed while it is
        // enumerated.
        matchingCache.RemoveWhere(m => toRemove.Contains(m));
        matchingCache.Add(currentSchemaMatching);
    }

    /// <summary>
    /// Previewing state lets GetPreviewSchemaMatching return the matching and lets a mapper request
    /// close the window; the wait ends when SetPreviewExecutionResult is called, and State is Idle
    /// afterwards.
    /// </summary>
    private async Task<bool> WaitPreviewExecutionAsync(CancellationToken token)
    {
        try
        {
            State = ExecutionState.Previewing;

            if (token.IsCancellationRequested)
            {
                return false;
            }

            _previewExecutionTaskSource = new TaskCompletionSource<bool>();

            _windowManager.ShowPreviewExecutionWindow();

            var result = await _previewExecutionTaskSource.Task;
            if (result)
            {
                // give UI portal relative time to sync with elements in screen with the card (dismiss what needs to be dismissed)
                await Task.Delay(332, token);
            }

            return result;
        }
        catch (TaskCanceledException)
        {
            return false;
        }
        finally
        {
            State = ExecutionState.Idle;
        }
    }

    /// <summary>
    /// Waits for ContinueMultiRowExecution; a null matching, or cancellation, makes the loop stop.
    /// </summary>
    private async Task<SchemaMatching> WaitForMatching(CancellationToken token)
    {
        try
        {
            if (token.IsCancellationRequested)
            {
                return null;
            }

            _waitForMappingTaskSource = new TaskCompletionSource<SchemaMatching>();

            var result = await _waitForMappingTaskSource.Task;
            if (result != null)
            {
                // give UI portal relative time to sync with elements in screen with the card (dismiss what needs to be dismissed)
                await Task.Delay(332, token);
            }

            return result;
        }
        catch (TaskCanceledException)
        {
            return null;
        }
    }

    /// <summary>
    /// State shows Matching while the next matching is built, and Idle afterwards.
    /// </summary>
    private async Task<SchemaMatching> GenerateExecutionSchemaMatchingAsync(
        HashSet<SchemaMatching> schemaMatchingCache,
        DetectionType destinationDetectionType,
        CancellationToken token)
    {
        try
        {
            State = ExecutionState.Matching;

            // Some technologies need the destination reloaded before each new row.
            if (destinationDetectionType.RequiresMultiRowReload())
            {
                await _schemaProvider.ReloadDestinationSchemaAsync(token);
            }

            var sourceSchema = _schemaProvider.SourceSchema;
            var destinationSchema = _schemaProvider.DestinationSchema;

            // Match by evaluation only if the old matching was not interrupted due to a matching problem
            if (!_schemaMatchingProvider.IsMapperRequested)
            {
                // The first cache entry that converts to the current schemas is used.
                foreach (var m in schemaMatchingCache)
                {
                    if (TryGenerateSchemaMatchingFromExisting(sourceSchema, destinationSchema, m, out var matching))
                    {
                        return matching;
                    }
                }
            }

            // Match by prediction
            return await MatchSchemasAsync(sourceSchema, destinationSchema, token);
        }
        finally
        {
            State = ExecutionState.Idle;
        }
    }

    /// <summary>
    /// An entry converts only if it has mappings and its target equals the destination by keys;
    /// each source element and score is kept, and the target element is looked up in the new
    /// destination by TargetIdentifier.
    /// </summary>
    private bool TryGenerateSchemaMatchingFromExisting(Schema sourceSchema, Schema destinationSchema, SchemaMatching matching, out SchemaMatching result)
    {
        result = null;

        try
        {
            if (matching?.Mappings == null)
            {
                return false;
            }

            if (!matching.TargetSchema.EqualsByKeys(destinationSchema))
            {
                return false;
            }

            result = new SchemaMatching { SourceSchema = sourceSchema, TargetSchema = destinationSchema };
            var mappings = new List<SchemaMatchingElement>(matching.Mappings.Length);
            foreach (var mapping in matching.Mappings)
            {
                var sourceElement = mapping.SourceElement;
                var targetElement = destinationSchema.GetElements().GetElementByIdentifier(mapping.TargetIdentifier);
                mappings.Add(new SchemaMatchingElement { Score = mapping.Score, SourceElement = sourceElement, TargetElement = targetElement });
            }

            result.Mappings = mappings.ToArray();
            return true;
        }
        catch (Exception ex)
        {
            // Any exception is passed to the exception service and treated as no match, so the
            // next entry or prediction is tried.
            _exceptionService.ProcessException(ex, false);
            return false;
        }
    }

    /// <summary>
    /// Deep clones each table with only the given rows and clones the schema with them, leaving the
    /// input schema unchanged.
    /// </summary>
    private static Schema ExtractRows(Schema schema, IEnumerable<int> rowIndexes)
    {
        var tables = schema.Tables.Select(t => t.DeepCloneByRows(rowIndexes)).ToList();
        return schema.Clone(tables: tables);
    }

    private async Task<ExecutionGroups> GetExecutionGroupsAsync(SchemaMatching schemaMatching, CancellationToken token)
    {
        // A null matching, source or mapping list throws NotSupportedException.
        var sourceSchema = schemaMatching?.SourceSchema ?? throw new NotSupportedException("SourceSchema must not be null!");

        if (schemaMatching.Mappings == null)
        {
            throw new NotSupportedException("Mappings must not be null!");
        }

        var destinationSchema = schemaMatching.TargetSchema;
        // One group of all rows is used when there is no target, the target supports bulk insert,
        // or the source is a single row.
        if (destinationSchema == null || destinationSchema.Technology.IsBulkInsertSupported() || sourceSchema.IsSingleRow())
        {
            return new ExecutionGroups([ExecutionGroup.FromAllRows(sourceSchema.GetRowCount())]);
        }

        var mappingsToPlainFields = schemaMatching.Mappings
            .Where(m => m.SourceElement != null && m.TargetElement != null && !m.TargetElement.IsPartOfTable())
            .ToArray();

        if (!mappingsToPlainFields.Any())
        {
            // all row elements seem to be fields in table so we can bulk import them in one go
            return new ExecutionGroups([ExecutionGroup.FromAllRows(sourceSchema.GetRowCount())]);
        }

        string lastJoinedGroupValues = null;
        ExecutionGroup lastGroup = null;
        var executionGroups = new List<ExecutionGroup>();

        // group rows with the same values for the plain fields in the taget schema
        var rowCount = sourceSchema.GetRowCount();
        for (var rowIndex = 0; rowIndex < rowCount; rowIndex++)
        {
            var request = new GetRowRequest(schemaMatching, rowIndex, mappingsToPlainFields);
            var elements = await _schemaMatchingRowsService.GetRowAsync(request, token);

            // Values are lowercased, nulls become empty and all are joined with "|"; rows (A,x),
            // (a,X), (b,x) give "a|x", "a|x", "b|x", so groups {0,1} and {2}.
            var valuesInRow = elements.Select(e => e.SourceElement?.Value?.ToLowerInvariant() ?? string.Empty);
            var joinedValues = string.Join("|", valuesInRow);
            // Only consecutive rows merge: rows with values a, b, a give three groups.
            if (joinedValues == lastJoinedGroupValues && lastGroup != null)
            {
                lastGroup.AddRow(rowIndex);
                continue;
            }

            lastJoinedGroupValues = joinedValues;
            // The group's Index is its position in the list.
            lastGroup = ExecutionGroup.FromRow(executionGroups.Count, rowIndex);
            executionGroups.Add(lastGroup);
        }

        // create a new instance to avoid class mutations being caused by other objects
        return new ExecutionGroups(executionGroups.ToArray());
    }

    /// <summary>
    /// Groups are set before TotalExecutionStepsChanged so listeners read the new count; making the
    /// first group current comes last because it loads that group's row.
    /// </summary>
    private async Task OnStartExecutionAsync(ExecutionGroups executionGroups, CancellationToken token)
    {
        _executionTelemetrySent = false;
        _executionStarted = true;
        _executionGroups = executionGroups;
        TotalExecutionStepsChanged?.Invoke(this, EventArgs.Empty);
        _executedGroups = new bool[ExecutionGroupsCount];
        // The multi-row done view applies only when there is more than one group.
        CanShowMultiRowExecutionDone = (executionGroups.Count > 1);

        await SetCurrentExecutionStepAsync(_executionGroups[0], token);
    }

    private async Task OnEndMultipleExecutionAsync(CancellationToken token)
    {
        _executionStarted = false;
        _executionGroups = new ExecutionGroups([]);
        TotalExecutionStepsChanged?.Invoke(this, EventArgs.Empty);
        _executedGroups = null;
        _executedRows = null;
        await SetCurrentExecutionStepAsync(null, token);
    }

    /// <summary>
    /// Searches forward from the current group for one not executed, then wraps to the first
    /// unexecuted one; with flags [false, true, true] and current Index 2 it wraps to group 0.
    /// </summary>
    private async Task OnCurrentStepExecutedAsync(CancellationToken token)
    {
        _executedGroups[CurrentExecutionGroupIndex] = true;
        _executedRows.AddRange(_currentExecutionGroup.Rows);
        if (AreAllGroupsExecuted())
        {
            return;
        }

        for (var index = CurrentExecutionGroupIndex + 1; index < ExecutionGroupsCount; index++)
        {
            if (!_executedGroups[index])
            {
                await SetCurrentExecutionStepAsync(_executionGroups[index], token);
                return;
            }
        }

        if (_executedGroups.TryGetElementFirstIndex(false, out var toExecuteIndex))
        {
            await SetCurrentExecutionStepAsync(_executionGroups[toExecuteIndex], token);
        }
    }

    /// <summary>
    /// Replaces the matching's Mappings with those of the current group's first row before raising
    /// the event; on cancellation neither happens.
    /// </summary>
    private async Task OnCurrentExecutionStepChangedAsync(CancellationToken token)
    {
        if (!_executionStarted)
        {
            return;
        }

        // Runs only between OnStartExecutionAsync and the end of a multi-row run.
        var request = new GetRowRequest(_currentExecutingSchema, _currentExecutionGroup.Rows[0], _currentExecutingSchema.Mappings);
        var mappings = await _schemaMatchingRowsService.GetRowAsync(request, token);
        if (token.IsCancellationRequested)
        {
            return;
        }

        _currentExecutingSchema.Mappings = mappings;
        CurrentExecutionStepChanged?.Invoke(this, EventArgs.Empty);
    }

    private async Task SetCurrentExecutionStepAsync(ExecutionGroup value, CancellationToken token)
    {
        // Setting the same group again neither reloads the row nor raises the event.
        if (_currentExecutionGroup == value)
        {
            return;
        }

        _currentExecutionGroup = value;
        await OnCurrentExecutionStepChangedAsync(token);
    }

    /// <summary>
    /// Resume returns early when nothing is paused, so this cancels the row and releases a pause
    /// only if one exists.
    /// </summary>
    private void CancelCurrentRowExecution()
    {
        ResetCurrentRowCancellationToken();
        Resume();
    }

    private void ResetCurrentRowCancellationToken()
    {
        // The old source is cancelled before disposal so any engine call linked to it stops.
        _currentRowCancellationTokenSource?.Cancel();
        _currentRowCancellationTokenSource?.Dispose();
        _currentRowCancellationTokenSource = new CancellationTokenSource();
        _currentRowCancellationToken = _currentRowCancellationTokenSource.Token;
    }

    /// <summary>
    /// Reacts only when the mapper turns on, and closes the preview window if the loop is waiting
    /// in it.
    /// </summary>
    private void OnIsMapperRequestedChanged(object sender, EventArgs args)
    {
        if (!_schemaMatchingProvider.IsMapperRequested)
        {
            return;
        }

        CancelCurrentRowExecution();

        if (State == ExecutionState.Previewing)
        {
            _windowManager.ClosePreviewExecutionWindow();
        }
    }

    /// <summary>
    /// Also true for an empty flag array.
    /// </summary>
    private bool AreAllGroupsExecuted() => _executedGroups.All(e => e);

    /// <summary>
    /// The screenshot of the target is taken once per set of groups, with app windows on top
    /// hidden, and disposed when the method ends; the telemetry send is not awaited.
    /// </summary>
    private async Task SendExecutionTelemetry()
    {
        if (_executionTelemetrySent)
        {
            return;
        }

        var targetSchema = _currentExecutingSchema.TargetSchema;
        using var screenshot = await _screenshotService.TakeScreenshotAsync(targetSchema.Node, targetSchema.IndicateElementData.BrowserType != NBrowserType.Undefined, hideTopMostAppWindows: true);
        _telemetryService.SendSchemaMatchingExecutedAsync(_currentExecutingSchema, screenshot?.Image?.ToBase64()).DoNotAwait();
        _executionTelemetrySent = true;
    }

    /// <summary>
    /// Gives null with no result, the user's matching when confirmation was requested, and the
    /// predicted matching otherwise.
    /// </summary>
    private async Task<SchemaMatching> MatchSchemasAsync(Schema sourceSchema, Schema destinationSchema, CancellationToken token)
    {
        var options = new SchemaMatchingRequest { SourceSchema = sourceSchema, DestinationSchema = destinationSchema };
        var matchingResult = await _schemaMatchingProvider.MatchSchemasAsync(options, token);
        if (matchingResult == null)
        {
            return null;
        }

        if (matchingResult.IsUserConfirmationRequested)
        {
            return await WaitForMatching(token);
        }

        return matchingResult.Predicted;
    }

    /// <summary>
    /// Either all groups, or only the group holding RowToExecute renumbered to 0 so it becomes the
    /// first and only step; no such group throws.
    /// </summary>
    private static ExecutionGroups GetRequestedExecutionGroups(ExecuteRequest request, ExecutionGroups executionGroups)
    {
        if (request.CanPasteAllRows)
        {
            return executionGroups;
        }

        var toRemove = executionGroups.Groups.FirstOrDefault(g => g.ContainsRow(request.RowToExecute)) ?? throw new NotSupportedException($"Invalid row to execute {request.RowToExecute}");
        toRemove.Index = 0;

        return new ExecutionGroups([toRemove]);
    }

    private record ExecuteMultipleResponse { public bool IsSuccessful { get; init; } public bool HasExecutedAnyRow { get; init; } }
}
