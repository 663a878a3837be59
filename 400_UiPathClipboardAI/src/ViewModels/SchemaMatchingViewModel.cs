/*
 * Drives a window where the user pairs elements of a source schema with elements of a target
 * schema, then edits, adds, removes, transforms and highlights those pairings before applying
 * them. The constructor builds the child panel view models and passes an initial SchemaMatching to
 * HandleSchemaMatchingUpdate, which rebuilds the drop-down source entries, the query groups and
 * the MatchingEntries collection. Later updates take the same path, arriving from schema-provider
 * events or NotifySchemaMatchingUpdated and marshalled onto the dispatcher. Source refreshes and
 * transformations share one cancellation source and an operation counter, so only the newest run
 * clears the loading flags. ApplyAsync builds the final SchemaMatching and closes the window;
 * OnClosed then saves the mappings and hands SchemaMatching to the wizard manager, which completes
 * the MapperOperation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Models.Contracts;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.ClipboardAI.ViewModels.CopiedData;
using UiPath.ClipboardAI.ViewModels.ExtractorsPanel;
using UiPath.ClipboardAI.ViewModels.PageSelection;
using UiPath.ClipboardAI.ViewModels.SchemaMatchingTypes;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;
using static UiPath.ClipboardAI.Models.Contracts.IImageViewerSourceProvider;

namespace UiPath.ClipboardAI.ViewModels;

/// <summary>
/// Holds two pairings: the working _schemaMatching that the pills edit, and the public
/// SchemaMatching, which ApplyAsync sets only when the user applies.
/// </summary>
internal class SchemaMatchingViewModel : BaseFocusableWindowViewModel, ISchemaMatchingViewModel
{
    #region Events

    /// <summary>
    /// Raised only by OnMatchingEntryAdded, which runs once for each empty entry appended by
    /// AddEmptySourceElement.
    /// </summary>
    public event EventHandler MatchingEntryAdded;

    /// <summary>
    /// Carries the entry that should be scrolled into view: either the first pill matched in
    /// HighlightPillsWithSource or an entry just added by AddEmptySourceElement.
    /// </summary>
    public event EventHandler<MatchingEntryViewModel> PillIntoViewRequested;

    #endregion

    #region Fields

    private readonly IExceptionService _exceptionService;
    private readonly ISchemaProvider _schemaProvider;
    private readonly ISchemaDetectionService _schemaDetectionService;
    private readonly IUiHighlightService _uiHighlightService;
    private readonly IConfigService _configService;
    private readonly ISemaJsRunnerService _semaJsRunnerService;
    private readonly IApplicationIconProvider _applicationIconProvider;
    private readonly ITelemetryService _telemetryService;
    private readonly IValueTransformationService _valueTransformationService;
    private readonly IDetectionTypeProvider _detectionTypeProvider;
    private readonly IDispatcherService _dispatcherService;
    private readonly IWindowManager _windowManager;
    private readonly ISchemaMatchingService _schemaMatchingService;
    private readonly ISemanticGroupHighlightService _semanticGroupHighlightService;
    private readonly IWizardManager _wizardManager;
    /// <summary>
    /// Runs ApplyAsync without awaiting it. Its enabled state comes from CanExecutePaste and is
    /// re-evaluated through RaiseCanExecuteChanged when the loading flags change, when source
    /// elements change and when a pill is removed.
    /// </summary>
    private readonly UiPath.Shared.Activities.Design.Command _applyCommand;
    private readonly Config _config;
    /// <summary>
    /// Created once per view model. ExecuteAsync completes it with the wizard's execution result
    /// after the window closes.
    /// </summary>
    private readonly MapperOperation _operation;
    /// <summary>
    /// Working pairing rebuilt by CreateEntries and SetUnstructuredMappings. It is set to null when
    /// an update fails or arrives without a target schema, so readers check it before use.
    /// </summary>
    private SchemaMatching _schemaMatching;
    private bool _isLoadingSourceSchema;
    private bool _isLoadingTransformations;
    /// <summary>
    /// Incremented on each ExecuteSourceSchemaOperation call. In that method's finally block, only
    /// the call whose id still matches runs its final action, so an older, cancelled run cannot
    /// clear loading flags that a newer run has set.
    /// </summary>
    private int _refreshSourceSchemaOperationId;
    /// <summary>
    /// Replaced by ResetHighlightCancellationToken. Cancelling the old source ends any highlight
    /// loop that is waiting on its token.
    /// </summary>
    private CancellationTokenSource _highlightCancellationTokenSource;
    private CancellationTokenSource _refreshCancellationTokenSource;
    private MatchingEntryViewModel _lastEntry;
    private MatchingEntryViewModel _firstEntry;
    /// <summary>
    /// Marker shared with the highlight loop: while it still equals the first node, highlighting
    /// has not started, so the loop's finally block skips StopHighlight.
    /// </summary>
    private IUiNodeX _nodeToBeHighlighted;
    private ObservableCollection<DropDownEntryViewModel> _dropDownSourceEntries;
    private ObservableCollection<MatchingEntryViewModel> _matchingEntries;
    /// <summary>
    /// The pairing as received from the prediction. Telemetry compares user edits against it, and
    /// SaveMappings passes it along with the applied pairing.
    /// </summary>
    private SchemaMatching _predictedSchemaMatching;
    private ISchemaMatchingTypeViewModel _schemaMatchingTypeViewModel;
    private bool _displayingExtractorsPanel;
    private string _sourceIconBase64;
    private string _targetIconBase64;
    private SchemaDocumentViewModel _schemaDocumentViewModel;
    private bool _inAddMode;
    private bool _isApplying;
    private bool _isReadonly;
    private bool _displayLoading;
    /// <summary>
    /// Query groups built from DropDownSourceEntries in UpdatingSchemaMatching.
    /// NotifyQueryResultsUpdated appends a query element to it when that element becomes assigned.
    /// </summary>
    private List<QueryElementViewModel> _queryElements;
    /// <summary>
    /// Set when OnQueryValueChanged has to defer the collection refresh because a source entry is
    /// active. NotifySourceEntryDropdownStateChanged retries the refresh while this flag is set.
    /// </summary>
    private bool _isMappingsCollectionRefreshRequested;

    #endregion

    /// <summary>
    /// Serialises the read–modify–load sequence on the provider's source schema in
    /// RemoveSourceSchemaElement and ReplaceSourceSchemaElements, so two edits cannot each start
    /// from the same old schema.
    /// </summary>
    private readonly object _lockSchemaObject = new();

    #region ctor

    /// <summary>
    /// Resolves each dependency from the resolver and forwards it to the main constructor. A null
    /// schemaMatching selects the wait-for-prediction path.
    /// </summary>
    public SchemaMatchingViewModel(
        SchemaMatching schemaMatching,
        IServiceResolver r)
        : this(
            schemaMatching,
            r.Get<IWizardManager>(),
            r.Get<ISchemaProvider>(),
            r.Get<ISchemaDetectionService>(),
            r.Get<ISchemaMatchingProvider>(),
            r.Get<IDriverService>(),
            r.Get<IUiHighlightService>(),
            r.Get<IExceptionService>(),
            r.Get<IConfigService>(),
            r.Get<ISemaJsRunnerService>(),
            r.Get<ITelemetryService>(),
            r.Get<IDetectionTypeProvider>(),
            r.Get<IDispatcherService>(),
            r.Get<IWindowManager>(),
            r.Get<ISchemaMatchingService>(),
            r.Get<IValueTransformationService>(),
            r.Get<ITutorialManager>(),
            r.Get<IApplicationIconProvider>(),
            r.Get<IIndicatedDataService>(),
            r.Get<IImageDrawingService>(),
            r.Get<IUserSettingsProvider>(),
            r.Get<ISessionCacheService>(),
            r.Get<ISemanticGroupHighlightService>(),
            r.Get<IOperationContextService>()) 
    { }

    /// <summary>
    /// The order matters: the panels are built first, the provider subscription and loading flags
    /// are set when no matching was given, and HandleSchemaMatchingUpdate runs last because it
    /// reads all of them.
    /// </summary>
    public SchemaMatchingViewModel(
        SchemaMatching schemaMatching,
        IWizardManager wizardManager,
        ISchemaProvider schemaProvider,
        ISchemaDetectionService schemaDetectionService,
        ISchemaMatchingProvider schemaMatchingProvider,
        IDriverService driverService,
        IUiHighlightService uiHighlightService,
        IExceptionService exceptionService,
        IConfigService configService,
        ISemaJsRunnerService semaJsRunnerService,
        ITelemetryService telemetryService,
        IDetectionTypeProvider detectionTypeProvider,
        IDispatcherService dispatcherService,
        IWindowManager windowManager,
        ISchemaMatchingService schemaMatchingService,
        IValueTransformationService valueTransformationService,
        ITutorialManager tutorialManager,
        IApplicationIconProvider applicationIconProvider,
        IIndicatedDataService indicatedDataService,
        IImageDrawingService imageDrawingService,
        IUserSettingsProvider userSettingsProvider,
        ISessionCacheService sessionCacheService,
        ISemanticGroupHighlightService semanticGroupHighlightService,
        IOperationContextService operationContextService)
        : base(
            wizardManager,
            driverService)
    {
        _schemaProvider = schemaProvider;
        _schemaDetectionService = schemaDetectionService;
        _uiHighlightService = uiHighlightService;
        _exceptionService = exceptionService;
        _configService = configService;
        _semaJsRunnerService = semaJsRunnerService;
        _applicationIconProvider = applicationIconProvider;
        _telemetryService = telemetryService;
        _semanticGroupHighlightService = semanticGroupHighlightService;
        _valueTransformationService = valueTransformationService;
        _detectionTypeProvider = detectionTypeProvider;
        _dispatcherService = dispatcherService;
        _windowManager = windowManager;
        _schemaMatchingService = schemaMatchingService;

        // Configuration is read once here for EnableDebugMode, while
        // StartHighlightEntryInternalAsync reads it again on each call.
        _config = configService.Get();
        _operation = MapperOperation.Create();

        // Creates the first highlight token source, so StartHighlightEntryAsync always finds a
        // non-null source to take a token from.
        ResetHighlightCancellationToken();

        _applyCommand = new UiPath.Shared.Activities.Design.Command(() => ApplyAsync().DoNotAwait(), CanExecutePaste);
        AddSourceElementCommand = new UiPath.Shared.Activities.Design.Command(AddEmptySourceElement);
        RemoveSourceElementCommand = new UiPath.Shared.Activities.Design.Command(RemoveSourceElement);

        UserSettingsProvider = userSettingsProvider;
        ExtractorsPanelViewModel = new ExtractorsPanelViewModel(
            this,
            wizardManager,
            schemaProvider,
            schemaMatchingProvider,
            exceptionService,
            schemaMatchingService,
            detectionTypeProvider,
            operationContextService);

        // Dereferences _schemaProvider.Source directly, so a source context must exist before this
        // view model is constructed.
        PagesSelectionViewModel = new PagesSelectionViewModel(_schemaProvider.Source.IndicateData, ExtractorsPanelViewModel);
        CopiedDataPanelViewModel = new CopiedDataPanelViewModel(userSettingsProvider);

        TutorialViewModel = new TutorialMatchingViewModel(this, tutorialManager);
        TutorialViewModel.HelpCommand = HelpCommand;
        SchemaDocumentViewModel = new SchemaDocumentViewModel(indicatedDataService, imageDrawingService);

        // A null matching means the prediction is not ready yet. The view model listens for
        // provider schema changes, starts from an unmatched pairing of the current schemas and
        // marks the copied-data and extractors panels as busy.
        var schemaMatchingPreInit = schemaMatching is null;
        if (schemaMatchingPreInit)
        {
            SubscribeToSchemaMatchingEvents();
            schemaMatching = GenerateNotMatchedSchemaMatching();
            
            CopiedDataPanelViewModel.IsLoading = true;
            ExtractorsPanelViewModel.IsExecuting = true;
        }

        // Kept as the predicted baseline even when it is only the unmatched placeholder;
        // NotifySchemaMatchingUpdated or UpdatingSchemaMatching replaces it later.
        _predictedSchemaMatching = schemaMatching;
     
        _wizardManager = wizardManager;
        MatchingEntriesViewSource = new CollectionViewSource();
        SearchEntriesPanelViewModel = new SearchEntriesPanelViewModel(this, sessionCacheService);
        // finishedUpdating is true only when the caller supplied a matching. The placeholder path
        // therefore keeps entries in the loading state until a real prediction arrives.
        HandleSchemaMatchingUpdate(schemaMatching, !schemaMatchingPreInit);
    }


    #endregion

    #region Properties

    public ICommand ApplyCommand => _applyCommand;

    public ICommand AddSourceElementCommand { get; }

    public Command RemoveSourceElementCommand { get; }

    public bool EnableDebugMode => _config.Settings.EnableDebugMode;
    
    public PagesSelectionViewModel PagesSelectionViewModel { get; }

    public ExtractorsPanelViewModel ExtractorsPanelViewModel { get; }

    public CopiedDataPanelViewModel CopiedDataPanelViewModel { get; }
    
    public TutorialMatchingViewModel TutorialViewModel { get; }

    public SearchEntriesPanelViewModel SearchEntriesPanelViewModel { get; }

    public IUserSettingsProvider UserSettingsProvider { get; }
    
    /// <summary>
    /// Tracked from the view's display order rather than from MatchingEntries;
    /// NotifyPillsOrderUpdated and CreateEntries update them.
    /// </summary>
    public MatchingEntryViewModel LastEntry
    {
        get => _lastEntry;
        set => SetIfChanged(value, ref _lastEntry);
    }

    public MatchingEntryViewModel FirstEntry
    {
        get => _firstEntry;
        set => SetIfChanged(value, ref _firstEntry);
    }

    public string TargetAppName => _schemaProvider.Destination?.IndicateData?.GetDisplayName();
    public string TargetAppPath => _schemaProvider.Destination?.IndicateData?.GetDisplayPath();
    public string SourceAppName => _schemaProvider.Source?.IndicateData?.GetDisplayName();
    public string SourceAppPath => _schemaProvider.Source?.IndicateData?.GetDisplayPath();

    public IEnumerable<QueryElementViewModel> QueryElements => _queryElements;
    public ObservableCollection<DropDownEntryViewModel> DropDownSourceEntries
    {
        get => _dropDownSourceEntries;
        private set => SetIfChanged(value, ref _dropDownSourceEntries);
    }

    public ObservableCollection<MatchingEntryViewModel> MatchingEntries
    {
        get => _matchingEntries;
        private set => SetIfChanged(value, ref _matchingEntries);
    }

    public CollectionViewSource MatchingEntriesViewSource { get; }

    public SchemaMatching SchemaMatching { get; private set; }
    
    public ISchemaMatchingTypeViewModel SchemaMatchingTypeViewModel
    {
        get => _schemaMatchingTypeViewModel;
        private set => SetIfChanged(value, ref _schemaMatchingTypeViewModel);
    }

    /// <summary>
    /// Triggers a re-check of the apply command only when SetIfChanged reports an actual change.
    /// </summary>
    public bool IsLoadingSourceSchema
    {
        get => _isLoadingSourceSchema;
        set
        {
            if (SetIfChanged(value, ref _isLoadingSourceSchema))
            {
                OnIsExecutingChanged();
            }
        }
    }

    public bool DisplayLoading
    {
        get => _displayLoading;
        set => SetIfChanged(value, ref _displayLoading);
    }

    public bool DisplayingExtractorsPanel
    {
        get => _displayingExtractorsPanel;
        set => SetIfChanged(value, ref _displayingExtractorsPanel);
    }

    public SchemaDocumentViewModel SchemaDocumentViewModel
    {
        get => _schemaDocumentViewModel;
        set => SetIfChanged(value, ref _schemaDocumentViewModel);
    }

    public string SourceIconBase64
    {
        get { return _sourceIconBase64; }
        set { SetIfChanged(value, ref _sourceIconBase64); }
    }

    public string TargetIconBase64
    {
        get { return _targetIconBase64; }
        set { SetIfChanged(value, ref _targetIconBase64); }
    }

    /// <summary>
    /// Computed from the two loading flags with no notification of its own. Consumers learn of
    /// changes through OnIsExecutingChanged re-evaluating the apply command.
    /// </summary>
    public bool IsExecuting => IsLoadingSourceSchema || _isLoadingTransformations;
    
    public bool IsReadonly
    {
        get => _isReadonly;
        set => SetIfChanged(value, ref _isReadonly);
    }

    public bool InAddMode
    {
        get => _inAddMode;
        set => SetIfChanged(value, ref _inAddMode);
    }

    /// <summary>
    /// While true, NotifySchemaMatchingUpdated ignores incoming predictions, so they do not
    /// overwrite a user's extractor choice.
    /// </summary>
    public bool IsExtractorChangedByUser { get; set; }
    
    /// <summary>
    /// While true, schema change events from the provider are ignored by both handlers.
    /// </summary>
    public bool IgnoreSchemasFromOtherSources { get; set; }

    public IMapperOperation Operation => _operation;

    #endregion

    /// <summary>
    /// Loads more of a lazy source schema for one new query, sending along every query already
    /// resolved so the service can account for them. A non-lazy or missing source schema throws
    /// immediately.
    /// </summary>
    public async Task<Schema> GetLazySourceSchemaAsync(string query, CancellationToken token)
    {
        var sourceSchema = _schemaProvider.SourceSchema;
        if (sourceSchema is not { IsLazy: true })
        {
            throw new InvalidOperationException($"Source schema should be lazy - {sourceSchema?.Technology}");
        }

        // Takes only entries that have finished loading and have no error, grouped by query
        // case-insensitively, so "Name" and "name" form one group. The first element of each group
        // stands for it: a table element sends all its column raw values with true, any other
        // element sends its own raw value with false.
        var existingQueries =
            MatchingEntries
                .Select(m => m?.SourceEntryViewModel)
                .Where(s => s is { IsLoading: false, Element.HasError: false })
                .Select(s => s.Element)
                .GroupBy(e => e.GetQuery(), StringComparer.OrdinalIgnoreCase)
                .Select(g =>
                {
                    var e = g.First();
                    if (!e.TryGetTable(out var table))
                    {
                        return new LoadLazySchemaRequests.QueryResult(g.Key, new[] { e.RawValue }, false);
                    }
                    var columns = table.GetColumnElements(e.Key).Select(e => e.RawValue).ToArray();
                    return new LoadLazySchemaRequests.QueryResult(g.Key, columns, true);
                })
                .ToArray();
        
        var request = new LoadLazySchemaRequests.LoadLazySchemaFromQueriesRequest
        {
            LazySchema = sourceSchema,
            Queries = new[] { query },
            ExistingQueries = existingQueries
        };

        var response = await _schemaDetectionService.LoadLazySchemaAsync(request, token);

        // Checked after the await so that a result arriving after cancellation is dropped rather
        // than returned.
        token.ThrowIfCancellationRequested();
        if (response.Exception is not null)
        {
            // Errors reported inside the response are rethrown so callers handle them like any
            // other failure.
            throw response.Exception;
        }

        return response.Schema;
    }

    /// <summary>
    /// Merges the latest results of one query into the provider's source schema and the drop-down
    /// list, then tells the affected pills. An element that is neither assigned nor already tracked
    /// is ignored.
    /// </summary>
    public void NotifyQueryResultsUpdated(QueryElementViewModel queryElement, bool isAssigned)
    {
        var queryElements = queryElement.AllResults.ToArray();
        if (isAssigned && !_queryElements.Contains(queryElement))
        {
            _queryElements.Add(queryElement);
        }
        if (!_queryElements.Contains(queryElement))
        {
            return;
        }

        // The provider schema loses all elements for this query and gains the non-null result
        // elements, so stale results from an earlier run do not remain.
        ReplaceSourceSchemaElements(queryElement.Query, queryElements.Select(r => r.Element).WhereNotNull());
        
        // Re-reads the provider schema because ReplaceSourceSchemaElements loaded a new schema
        // instance.
        _schemaMatching.SourceSchema = _schemaProvider.SourceSchema;
        _schemaMatching.FillDateFormatsFromCache();

        var matchingEntries = MatchingEntries
                              .Where(e => queryElement.Query.Equals(e.SourceEntryViewModel?.GetQuery(),StringComparison.InvariantCultureIgnoreCase))
                              .Select(e => e.SourceEntryViewModel)
                              .OfType<StructuredSourceEntryViewModel>()
                              .ToArray();
        
        // The start and end notifications bracket the drop-down rebuild, so pills bound to these
        // items see one batched change instead of a remove for each item followed by adds.
        matchingEntries.ForEach(e => e.NotifyStartUpdatingDropDownItems());
        DropDownSourceEntries.RemoveAll(e => queryElement.Query.Equals(e.Query, StringComparison.InvariantCultureIgnoreCase));
        queryElements.ForEach(e => DropDownSourceEntries.Add(e));
        DropDownSourceEntries.ForEach(e => e.RefreshColumn());
        matchingEntries.ForEach(e => e.NotifyEndUpdatingDropDownItems());
        
        // While the query is still loading, pills only show the loading state, and the collection
        // refresh in OnQueryValueChanged is postponed to a later, non-loading call.
        if(queryElement.IsLoading)
        {
            matchingEntries.ForEach(e => e.NotifyElementLoading());
            return;
        }
        else
        {
            // Every structured pill hears about the query change, not only those showing this
            // query, so each can decide whether it is affected.
            MatchingEntries
                .Select(e => e.SourceEntryViewModel)
                .OfType<IStructuredSourceEntryViewModel>()
                .ForEach(e => e.NotifyQueryChanged(queryElement));
        }

        OnQueryValueChanged();
    }

    public void NotifyUserMappingUpdated()
    {
        OnQueryValueChanged();
    }

    /// <summary>
    /// Retries a collection refresh that OnQueryValueChanged deferred while a source entry was
    /// active.
    /// </summary>
    public void NotifySourceEntryDropdownStateChanged()
    {
        if (_isMappingsCollectionRefreshRequested)
        {
            OnQueryValueChanged();
        }
    }

    /// <summary>
    /// Reads the sorted or filtered view rather than MatchingEntries, so the first and last markers
    /// follow what the user sees. An empty view leaves the previous markers unchanged.
    /// </summary>
    public void NotifyPillsOrderUpdated()
    {
        var matchingEntries = MatchingEntriesViewSource.View.Cast<MatchingEntryViewModel>().ToArray();
        if (!matchingEntries.Any())
        {
            return;
        }

        FirstEntry = matchingEntries.First();
        LastEntry = matchingEntries.Last();
    }
    
    /// <summary>
    /// Reloads source elements for edited keys and re-applies transformations when needed. The
    /// final action always clears the loading state, as long as no newer refresh has replaced this
    /// one.
    /// </summary>
    public async Task RefreshSourceSchemaAsync()
    {
        await ExecuteSourceSchemaOperation(async token =>
        {
            IsLoadingSourceSchema = true;
            SetIsLoadingTransformations(true);

            // Flags every pill as loading; the final action clears these flags again.
            MatchingEntries.ForEach(e => e.SourceEntryViewModel.IsLoading = true);
            // Returns true only when keys were modified and the elements were actually updated
            // from the reloaded schema.
            var onlyKeyModified = await RefreshSourceSchemaBasedOnKeysAsync(token);
            if (token.IsCancellationRequested)
            {
                return;
            }

            //It transforms only when key has changed or command was changed and executed
            if (onlyKeyModified || MatchingEntries.Any(f => f.SourceEntryViewModel.TransformationsViewModel?.IsCurrentTransformationCommandModified ?? false))
            {
                await TransformSourceSchemaAsync(token);
            }
        }, () =>
        {
            SetIsLoadingTransformations(false);
            MatchingEntries.ForEach(e => e.SourceEntryViewModel.IsLoading = false);
            IsLoadingSourceSchema = false;
            // The entries panel is refreshed only when no pill is being edited, so an open editor
            // is not disturbed.
            if (!IsAnySourceEntryActive())
            {
                SearchEntriesPanelViewModel.RefreshCollection();
            }
        });
    }

    /// <summary>
    /// Transforms a single element and writes the result back to the pills holding it. It shares
    /// the refresh token and counter, so it cancels any running source refresh and the refresh
    /// cancels it.
    /// </summary>
    public async Task RefreshTransformationAsync(SchemaElementTransformation elementTransformation)
    {
        await Task.Delay(0);
        await ExecuteSourceSchemaOperation(async token =>
        {
            SetIsLoadingTransformations(true);
            var transformations = new[] { elementTransformation };
            var transformedElements = await _valueTransformationService.TransformElementsAsync(transformations, token);
            
            UpdateTransformedElements(transformedElements, token);
        }, () =>
        {
            SetIsLoadingTransformations(false);
        });
    }

    /// <summary>
    /// Cancels the running refresh and reverts each pill's key to its last committed value.
    /// </summary>
    public void CancelRefreshSourceSchema()
    {
        CancelCurrentSourceSchemaOperation();
        MatchingEntries.ForEach(s => s.SourceEntryViewModel.ResetKey());
    }

    /// <summary>
    /// Applies a newly predicted pairing unless the user has changed the extractor. The rebuild is
    /// queued on the dispatcher, so the cache call below may run before the entries are rebuilt.
    /// </summary>
    public void NotifySchemaMatchingUpdated(SchemaMatching schemaMatching)
    {
        if (schemaMatching is null || IsExtractorChangedByUser)
        {
            return;
        }

        ExtractorsPanelViewModel.IsExecuting = false;
        _dispatcherService.InvokeAsync(() =>
        {
            HandleSchemaMatchingUpdate(schemaMatching, true);
        });

        ExtractorsPanelViewModel.CachePredictedSchemaMatching(schemaMatching);
    }

    /// <summary>
    /// Returns true when the key was consumed. Escape is left to an active source entry first, then
    /// cancels a running refresh, closes the tutorial, or closes the window, in that order. Enter
    /// advances the tutorial or applies.
    /// </summary>
    public bool HandleKey(Key key)
    {
        if (key == Key.Escape)
        {
            if (IsAnySourceEntryActive())
            {
                return false;
            }

            if (IsLoadingSourceSchema && _refreshCancellationTokenSource is not null)
            {
                CancelRefreshSourceSchema();
            }
            else if (TutorialViewModel.IsTutorialVisible)
            {
                TutorialViewModel.CloseCommand.Execute(null);
            }
            else
            {
                CloseCommand.Execute(null);
            }

            return true;
        }

        if (key == Key.Enter)
        {
            if (TutorialViewModel.IsTutorialVisible)
            {
                TutorialViewModel.NextCommand.Execute(null);
            }
            else
            {
                ApplyCommand.Execute(null);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Clearing SchemaMatching marks the session as not applied. ApplyAsync closes through
    /// Window.Close instead of this method, so an applied SchemaMatching survives into OnClosed.
    /// Telemetry here is sent with executed set to false and is not awaited.
    /// </summary>
    public override void Close()
    {
        SchemaMatching = null;

        SendExtractorsPanelTelemetryAsync(false);
        SendUserMappingsChangesEventAsync(false);

        base.Close();
    }

    /// <summary>
    /// The token is taken when the call is made, so a later StopHighlightEntry cancels this run
    /// even though it runs on the thread pool.
    /// </summary>
    public Task StartHighlightEntryAsync(MatchingEntryViewModel entry)
        => Task.Run(() => StartHighlightEntryInternalAsync(entry, _highlightCancellationTokenSource.Token));

    public void StopHighlightEntry()
    {
        ResetHighlightCancellationToken();
    }

    public void HighlightSource(ISchemaElement element, bool isHighlighted)
    {
        if (element is not null)
        {
            SchemaDocumentViewModel?.Highlight(element, isHighlighted);
        }
    }

    public void ZoomInSource(ISchemaElement element, bool isZoomed)
    {
        if (element is not null)
        {
            SchemaDocumentViewModel?.ZoomIn(element, isZoomed);
        }
    }

    /// <summary>
    /// With isHighlighted true, each pill is flagged by whether it references any identifier, and
    /// the first match is brought into view. With false, all flags are cleared. An empty set
    /// returns before anything is changed, including the clearing.
    /// </summary>
    public void HighlightPillsWithSource(ISet<string> elementIdentifiers, bool isHighlighted)
    {
        if (!elementIdentifiers.Any())
        {
            return;
        }

        MatchingEntryViewModel firstHighlighted = null;
        foreach (var matchingEntry in MatchingEntries)
        {
            if (isHighlighted)
            {
                var highlights = matchingEntry.HasAnySourceElementKeyIdentifier(elementIdentifiers);

                matchingEntry.IsHighlighted = highlights;

                if (highlights && firstHighlighted is null)
                {
                    firstHighlighted = matchingEntry;
                }
            }
            else
            {
                matchingEntry.IsHighlighted = false;
            }
        }

        if (firstHighlighted is not null)
        {
            PillIntoViewRequested?.Invoke(this, firstHighlighted);
        }
    }

    /// <summary>
    /// Disposes the extractors panel and stops listening to provider events before the save and the
    /// execution start. Both tasks run without being awaited and can overlap.
    /// </summary>
    protected override void OnClosed()
    {
        ExtractorsPanelViewModel.Dispose();

        UnsubscribeFromSchemaMatchingEvents();

        if (SchemaMatching is not null)
        {
            SchemaMatching.Origin = SchemaMatchingOrigin.Cancelation;
        }

        SaveMappings().DoNotAwait();
        ExecuteAsync().DoNotAwait();
    }

    /// <summary>
    /// The finally block completes the operation even when execution throws, in which case the
    /// result passed is null.
    /// </summary>
    private async Task ExecuteAsync()
    {
        SchemaMatchingExecutionResult result = null;
        try
        {
            result = await _wizardManager.ExecuteAsync(SchemaMatching);
        }
        finally
        {
            _operation.Complete(result);
        }
    }

    /// <summary>
    /// Debounces for half a second, scrolls browser targets into view, starts the preview
    /// highlight, then holds it until the token is cancelled. Returns early when destination
    /// highlighting is turned off in the configuration or the target has no UI nodes.
    /// </summary>
    private async Task StartHighlightEntryInternalAsync(MatchingEntryViewModel entry, CancellationToken token)
    {
        if (token.IsCancellationRequested || !_configService.Get().Settings.EnableDestinationHighlighting)
        {
            return;
        }

        var items = await GetUiNodes(entry);
        var nodes = items.ToArray();
        if (nodes.Length == 0)
        {
            return;
        }
        _nodeToBeHighlighted = nodes[0];
        
        try
        {
            await Task.Delay(500, token);

            if (token.IsCancellationRequested)
            {
                return;
            }

            var shouldHighlightScroll = true;
            // The comparison is also true when any part of the chain is null, because null differs
            // from None; the scroll call then runs and decides whether the highlight itself should
            // scroll.
            if (_schemaMatching?.TargetSchema?.IndicateElementData?.BrowserType != NBrowserType.None)
            {
                shouldHighlightScroll = await _semaJsRunnerService.ScrollIntoViewIfNeeded(_nodeToBeHighlighted);
                if (token.IsCancellationRequested)
                {
                    return;
                }
            }

            // CancellationToken.None lets the highlight start fully even if cancellation arrives
            // meanwhile. The finally block then stops it, because the marker is cleared on the
            // next line.
            await _uiHighlightService.StartHighlightAsync(nodes, HighlightColorScheme.Preview, !shouldHighlightScroll, CancellationToken.None);

            _nodeToBeHighlighted = null;
            // Waits until StopHighlightEntry or a reset cancels the token. The resulting
            // OperationCanceledException is what ends the highlight.
            await Task.Delay(Timeout.Infinite, token);
        }
        catch (OperationCanceledException)
        {
            //Expected behavior
        }
        finally
        {
            // After StartHighlightAsync the marker is null, so this stops the highlight. If
            // cancellation came during the delay, the marker still equals the first node and there
            // is nothing to stop.
            if (_nodeToBeHighlighted != nodes[0])
            {
                _uiHighlightService.StopHighlight(nodes);
            }
        }
    }

    /// <summary>
    /// Exports one mapping for each pill with a non-empty new key. Pills without a destination get
    /// an empty target, and disabled pills are kept but marked IsDisabled.
    /// </summary>
    public SchemaElementMapping[] GetMappings()
        => MatchingEntries
            .Where(e => !string.IsNullOrEmpty(e.SourceEntryViewModel.GetNewKey()))
            .Select(e => new SchemaElementMapping
            {
                Source = e.SourceEntryViewModel.GetNewKey().FormatValue(),
                Query = e.SourceEntryViewModel.GetQuery(),
                Transformation = e.SourceEntryViewModel.TransformationsViewModel?.TransformationCommand?.FormatValue(),
                DateFormat = e.SourceEntryViewModel.DateFormatsViewModel?.SelectedDatePattern,
                Target = e.DestinationEntryViewModel?.Key ?? string.Empty,
                IsDisabled = !e.IsEnabled
            })
            .ToArray();

    /// <summary>
    /// Rebuilds the pills from saved mappings when the source is unstructured. Each mapping becomes
    /// a new element whose target is looked up by identifier, and is null when no target element
    /// matches.
    /// </summary>
    public void SetUnstructuredMappings(SchemaMatching schemaMatching, SchemaElementMapping[] unstructuredSchemaMappings)
    {
        ComputeSchemaMatchingType(schemaMatching);

        _schemaMatching = new SchemaMatching
        {
            SourceSchema = schemaMatching.SourceSchema,
            TargetSchema = schemaMatching.TargetSchema,
            Mappings = Array.Empty<SchemaMatchingElement>(),
            DisabledMappings = Array.Empty<SchemaMatchingElement>()
        };

        // Select is lazy, so the appends to _schemaMatching.Mappings happen only when the
        // ObservableCollection constructor enumerates the entries below.
        var entries = unstructuredSchemaMappings.Select(mapping =>
        {
            var schemaMatchingElement = new SchemaMatchingElement
            {
                TargetElement = _schemaMatching.TargetSchema.GetElements().FirstOrDefault(t => t.GetIdentifier() == mapping.Target)
            };
            _schemaMatching.Mappings = _schemaMatching.Mappings.Append(schemaMatchingElement);
            var entryViewModel = new MatchingEntryViewModel(schemaMatchingElement, this, false, _exceptionService);
            if (entryViewModel.SourceEntryViewModel is UnstructuredSourceEntryViewModel unstructuredEntryViewModel)
            {
                unstructuredEntryViewModel.EditedKey = mapping.Query;
            }

            // TransformationsViewModel is dereferenced without a check, so every entry built here
            // is expected to have one.
            entryViewModel.SourceEntryViewModel.TransformationsViewModel.TransformationCommand = mapping.Transformation;

            // A saved date format becomes a one-item pattern list that is also selected, so the
            // formatted preview can be recomputed at once.
            if (mapping.DateFormat is not null)
            {
                var pattern = new[]{mapping.DateFormat};
                entryViewModel.SourceEntryViewModel.DateFormatsViewModel.DatePatterns = pattern;
                entryViewModel.SourceEntryViewModel.DateFormatsViewModel.SelectedDatePattern = pattern[0];
                entryViewModel.SourceEntryViewModel.DateFormatsViewModel.ComputeDisplayDateFormattedWithDestinationFormat();
            }

            return entryViewModel;
        });

        // Pills created from saved mappings are already settled, so all loading indicators are
        // cleared and sorting stays disabled.
        MatchingEntries = new ObservableCollection<MatchingEntryViewModel>(entries);
        IsLoadingSourceSchema = false;
        SearchEntriesPanelViewModel.IsSortingEnabled = false;
        CopiedDataPanelViewModel.IsLoading = false;
        DisplayLoading = false;
    }

    public SchemaMatching GetSchemaMatching()
        => _schemaMatching;

    #region Source schema events

    /// <summary>
    /// Aborts pending query loads and puts the window into the loading state. When there is no
    /// destination or no pill, the whole list shows a spinner; otherwise each pill shows its own.
    /// </summary>
    public void StartUpdatingSchemaMatching()
    {
        _queryElements.ForEach(e => e.Abort());

        InAddMode = false;
        IsLoadingSourceSchema = true;
        CopiedDataPanelViewModel.IsLoading = true;
        SearchEntriesPanelViewModel.IsSortingEnabled = false;
        if (!SchemaMatchingTypeViewModel.HasDestination || !MatchingEntries.Any())
        {
            DisplayLoading = true;
        }
        else
        {
            MatchingEntries.ForEach(e => e.SourceEntryViewModel.IsLoading = true);
        }
    }

    /// <summary>
    /// Rebuilds drop-down entries, query groups and pills from a pairing that may still be
    /// incomplete. finishedUpdating decides whether the loading indicators stay on and whether
    /// sorting is allowed.
    /// </summary>
    public void UpdatingSchemaMatching(SchemaMatching schemaMatching, SchemaMatching predictedSchemaMatching, bool finishedUpdating)
    {
        _predictedSchemaMatching = predictedSchemaMatching;
        if (finishedUpdating)
        {
            ExtractorsPanelViewModel.CheckFailedSchemaDetection();
        }

        DropDownSourceEntries = schemaMatching?.SourceSchema is not null
            ? GenerateSourceEntries(schemaMatching.SourceSchema)
            : new ObservableCollection<DropDownEntryViewModel>();

        // Grouped with the default, case-sensitive string comparer, so query keys that differ only
        // in case form separate groups here.
        _queryElements = DropDownSourceEntries
                         .GroupBy(e => e.Query)
                         .Select(gr => new QueryElementViewModel(gr.Key, gr.ToArray(), this, _exceptionService))
                         .ToList();

        // Without a target schema there are no pills, the type falls back to
        // structured-to-structured, and the working pairing becomes null.
        if (schemaMatching is not null && schemaMatching.TargetSchema is not null)
        {
            CreateEntries(schemaMatching, finishedUpdating);
        }
        else
        {
            MatchingEntries = new ObservableCollection<MatchingEntryViewModel>();
            SchemaMatchingTypeViewModel = new StructuredToStructuredTypeViewModel();
            _schemaMatching = null;
        }

        if (schemaMatching?.SourceSchema is not null)
        {
            CopiedDataPanelViewModel.SetSourceEntries(DropDownSourceEntries, SchemaMatchingTypeViewModel.IsQueryable);
        }

        // Icons and source pages load in the background. Both methods read the provider rather
        // than this matching.
        GetIcons().DoNotAwait();
        RefreshSourceDataAsync().DoNotAwait();

        IsLoadingSourceSchema = !finishedUpdating;
        OnPropertyChanged(nameof(TargetAppName));
        OnPropertyChanged(nameof(TargetAppPath));
        OnPropertyChanged(nameof(SourceAppName));
        OnPropertyChanged(nameof(SourceAppPath));
        SearchEntriesPanelViewModel.IsSortingEnabled = finishedUpdating;
        if (finishedUpdating)
        {
            CopiedDataPanelViewModel.IsLoading = false;
        }

        // For example, an unfinished update with a destination and five pills shows per-pill
        // loading instead of the full spinner; with zero pills the full spinner shows.
        DisplayLoading = !finishedUpdating && (!SchemaMatchingTypeViewModel.HasDestination || !MatchingEntries.Any());
        MatchingEntries.ForEach(e => e.SourceEntryViewModel.IsLoading = !finishedUpdating);
    }

    /// <summary>
    /// Resets to an empty state after a failed update: no source entries, no pills, no working
    /// pairing, and no loading indicators.
    /// </summary>
    public void NotifyFailedUpdatingSchemaMatching()
    {
        DropDownSourceEntries = new ObservableCollection<DropDownEntryViewModel>();
        CopiedDataPanelViewModel.SetSourceEntries(DropDownSourceEntries, SchemaMatchingTypeViewModel.IsQueryable);
        MatchingEntries = new ObservableCollection<MatchingEntryViewModel>();
        _schemaMatching = null;
        CopiedDataPanelViewModel.IsLoading = false;
        DisplayLoading = false;
    }

    /// <summary>
    /// The extractors panel is initialised before the entries are rebuilt, and the same matching
    /// serves both as the current and the predicted pairing.
    /// </summary>
    public void HandleSchemaMatchingUpdate(SchemaMatching schemaMatching, bool finishedUpdating)
    {
        ExtractorsPanelViewModel.Init(schemaMatching);
        UpdatingSchemaMatching(schemaMatching, schemaMatching, finishedUpdating);
    }

    #endregion
    
    /// <summary>
    /// Cancels any running refresh or transformation and replaces the source, so the next operation
    /// takes a fresh, uncancelled token.
    /// </summary>
    public void CancelCurrentSourceSchemaOperation()
    {
        _refreshCancellationTokenSource?.Cancel();
        _refreshCancellationTokenSource = new CancellationTokenSource();
    }

    /// <summary>
    /// Refreshes the entries panel and re-evaluates the apply command, whose enablement depends on
    /// source element values.
    /// </summary>
    public void SourceElementsChanged()
    {
        SearchEntriesPanelViewModel.ElementsUpdated();
        _applyCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Drops the bottom pill only when it has a blank key, is not the only pill, sources may be
    /// added or removed, and add mode is on. Non-queryable types then refresh, because a cleared
    /// key may need its element reloaded.
    /// </summary>
    public void TryRemoveLastEntry()
    {
        var bottomEntry = MatchingEntries.LastOrDefault();
        var isKeyEmpty = bottomEntry is not null && string.IsNullOrWhiteSpace(bottomEntry.SourceEntryViewModel.GetNewKey());
        if (isKeyEmpty && MatchingEntries.Count > 1 && SchemaMatchingTypeViewModel.CanAddRemoveSource && InAddMode)
        {
            MatchingEntries.Remove(bottomEntry);
            InAddMode = false;
            SearchEntriesPanelViewModel.RefreshCollection();
        }

        //Handle changing new query but cleaning source element
        if (!SchemaMatchingTypeViewModel.IsQueryable)
        {
            RefreshSourceSchemaAsync().DoNotAwait();
        }
    }

    /// <summary>
    /// New empty pills are appended only while add mode is already on, which lets pills be added
    /// one after another.
    /// </summary>
    public void TryAddNewEntry()
    {
        if (InAddMode)
        {
            AddEmptySourceElement();

        }
    }

    /// <summary>
    /// Clears topmost before the viewer opens so the viewer can appear above this window, and
    /// restores it after ShowImageViewerWindow returns.
    /// </summary>
    public void ShowImageViewer(IImageViewerSourceProvider provider)
    {
        SetWindowTopmost(false);
        _windowManager.ShowImageViewerWindow(provider);
        SetWindowTopmost(true);
    }

    public void UnsubscribeFromSchemaMatchingEvents()
    {
        _schemaProvider.SourceSchemaChanged -= OnSchemaProviderSourceSchemaChanged;
        _schemaProvider.DestinationSchemaChanged -= OnSchemaProviderDestinationSchemaChanged;
    }

    #region private methods

    private void SubscribeToSchemaMatchingEvents()
    {
        _schemaProvider.SourceSchemaChanged += OnSchemaProviderSourceSchemaChanged;
        _schemaProvider.DestinationSchemaChanged += OnSchemaProviderDestinationSchemaChanged;
    }
    
    /// <summary>
    /// Does nothing when no window is attached yet.
    /// </summary>
    private void SetWindowTopmost(bool topmost)
    {
        if (Window is null)
        {
            return;
        }

        Window.Topmost = topmost;
    }

    /// <summary>
    /// Commits every pill, builds the final pairing from the enabled pills that have a source and
    /// from all disabled pills, sends telemetry, stores the detection-type choice and closes. The
    /// _isApplying flag is never reset, so at most one apply runs.
    /// </summary>
    private async Task ApplyAsync()
    {
        if (_isApplying)
        {
            return;
        }

        _isApplying = true;
        MatchingEntries.ForEach(e => e.Apply());

        // For structured-to-unstructured pairings, the provider's schema is taken because query
        // edits have reloaded it since the working copy was made.
        if (SchemaMatchingTypeViewModel.Type == SchemaMatchingType.StructuredToUnstructured)
        {
            _schemaMatching.SourceSchema = _schemaProvider.SourceSchema;
        }

        // For example, three pills, one disabled and one enabled with no source identifier,
        // produce one mapping and one disabled mapping.
        var schemaMatching = new SchemaMatching
        {
            SourceSchema = _schemaMatching.SourceSchema,
            TargetSchema = _schemaMatching.TargetSchema,
            Origin = _schemaMatching.Origin,
            Mappings = MatchingEntries.Where(e => e.IsEnabled && e.MatchingElement?.SourceIdentifier is not null).Select(e => e.MatchingElement).ToArray(),
            DisabledMappings = MatchingEntries.Where(e => !e.IsEnabled).Select(e => e.MatchingElement).ToArray()
        };

        SchemaMatching = schemaMatching;

        SendExtractorsPanelTelemetryAsync(true).DoNotAwait();
        SendUserMappingsChangesEventAsync(true).DoNotAwait();

        // Awaited before Window.Close so the detection-type choice is stored before OnClosed
        // starts saving mappings.
        await UpdateUserDetectionType();

        Window.Close();
    }

    /// <summary>
    /// Stores the user's detection type only when it differs from the recommended one; otherwise it
    /// clears any stored choice, so the recommendation applies next time. Skipped while the source
    /// is still waiting for document identifiers.
    /// </summary>
    private async Task UpdateUserDetectionType()
    {
        if (_schemaMatching.SourceSchema.IsWaitingForDocumentIdentifiers())
        {
            return;
        }

        //Use the the user selected detection type if it're different that the recommended one.
        var recommendedDetectionType = ExtractorsPanelViewModel.RecommendedDetectionType;
        if (recommendedDetectionType != _schemaMatching.SourceSchema.DetectionTypeData)
        {
            await _detectionTypeProvider.SaveUserDetectionTypeAsync(_schemaMatching.SourceSchema.DetectionTypeData, _schemaMatching.SourceSchema, _schemaMatching.TargetSchema, CancellationToken.None);
        }
        else
        {
            await _detectionTypeProvider.ClearUserDetectionTypeAsync(_schemaMatching.SourceSchema, _schemaMatching.TargetSchema, CancellationToken.None);
        }
    }

    /// <summary>
    /// Chooses one of four type view models from whether the source and target are unstructured. A
    /// schema decides when present; otherwise the provider's detection type decides, and false is
    /// assumed when that is missing. An empty target schema counts as unstructured. For example, a
    /// structured universal-extractor source with an empty target yields a queryable
    /// structured-to-unstructured type.
    /// </summary>
    private void ComputeSchemaMatchingType(SchemaMatching schemaMatching)
    {
        var isTargetUnstructured = schemaMatching.TargetSchema is not null
                                       ? schemaMatching.TargetSchema.IsUnstructured() || schemaMatching.TargetSchema.IsEmpty
                                       : _schemaProvider.Destination?.DetectionTypeData.DetectionType.IsUnstructured() ?? false;

        var isSourceUnstructured = schemaMatching.SourceSchema is not null
                                       ? schemaMatching.SourceSchema.Technology.IsUnstructured()
                                       : (_schemaProvider.Source?.DetectionTypeData.DetectionType.IsUnstructured() ?? false);

        if (!isSourceUnstructured)
        {
            var isUniversalExtractor = schemaMatching.SourceSchema?.DetectionTypeData.DetectionType.IsUniversalExtractor() ?? false;
            
            if (isTargetUnstructured)
            {
                SchemaMatchingTypeViewModel = new StructuredToUnstructuredTypeViewModel {IsQueryable = isUniversalExtractor};
            }
            else
            {
                SchemaMatchingTypeViewModel = new StructuredToStructuredTypeViewModel {IsQueryable = isUniversalExtractor};
            }

            return;
        }

        if (isTargetUnstructured)
        {
            SchemaMatchingTypeViewModel = new UnstructuredToUnstructuredTypeViewModel();
        }
        else
        {
            SchemaMatchingTypeViewModel = new UnstructuredToStructuredTypeViewModel();
        }
    }

    /// <summary>
    /// Collects the UI nodes to highlight for a pill's target: the element's own node, or its
    /// group's highlight node when grouped, followed by any anchors. For a grouped element the
    /// anchors are read from the group's parent, not from the element.
    /// </summary>
    private async Task<IEnumerable<IUiNodeX>> GetUiNodes(MatchingEntryViewModel entry)
    {
        var uiNodes = new List<IUiNodeX>();
        var element = entry.MatchingElement.TargetElement.GetRawUiNodeElement();
        if (element is null)
        {
            return uiNodes;
        }

        //Use the node of the group if the element is grouped.
        if (element.GroupInfo is not null)
        {
            var highlight = await _semanticGroupHighlightService.GetHighlightAsync(element.GroupInfo);
            uiNodes.Add(highlight.Node);
            element = element.GroupInfo.Parent;
        }
        else
        {
            uiNodes.Add(element.Node);
        }

        //Add the anchor if exists.
        var anchors = element.GetAnchors();
        if (!anchors.IsNullOrEmpty())
        {
            uiNodes.AddRange(anchors.Select(a => a.Node));
        }

        return uiNodes;
    }

    private void ResetHighlightCancellationToken()
    {
        _highlightCancellationTokenSource?.Cancel();
        _highlightCancellationTokenSource = new CancellationTokenSource();
    }

    /// <summary>
    /// Apply is allowed only when nothing is executing, at least one enabled pill has a non-blank
    /// element value, no pill is loading, and no enabled pill's element has an error. For example,
    /// one valid enabled pill plus one disabled pill with an error still allows apply.
    /// </summary>
    private bool CanExecutePaste()
    {
        if (!IsExecuting && MatchingEntries.Any(e => e.SourceEntryViewModel.HasElement &&
                                                     !string.IsNullOrWhiteSpace(e.SourceEntryViewModel.Element.Value) &&
                                                     e.IsEnabled))
        {
            if (!MatchingEntries.Any(e => e.SourceEntryViewModel.IsLoading))
            {
                return !MatchingEntries.Any(e => e.SourceEntryViewModel.HasElement &&
                                                 e.SourceEntryViewModel.Element.HasError &&
                                                 e.IsEnabled);
            }
        }

        return false;
    }

    private void OnIsExecutingChanged()
    {
        _applyCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// An unstructured source offers no drop-down entries; any other source offers one entry for
    /// each schema element.
    /// </summary>
    private ObservableCollection<DropDownEntryViewModel> GenerateSourceEntries(Schema sourceSchema)
        => sourceSchema.IsUnstructured() ? new ObservableCollection<DropDownEntryViewModel>() : new ObservableCollection<DropDownEntryViewModel>(sourceSchema.GetElements().Select(e => new DropDownEntryViewModel(e, this)));

    private ObservableCollection<MatchingEntryViewModel>
        GenerateMatchingEntries(SchemaMatchingElement[] elements)
        => new(elements.Select(f => new MatchingEntryViewModel(f, this, false, _exceptionService)));

    /// <summary>
    /// One empty mapping for each target element, used while an update is still in progress.
    /// </summary>
    private static SchemaMatchingElement[] GenerateMappingsFromTarget(Schema targetSchema)
    {
        return targetSchema
               .GetElements()
               .Select(e => new SchemaMatchingElement
               {
                   TargetElement = e
               })
               .ToArray();
    }

    /// <summary>
    /// One mapping for each target element, copying the source element and score from any existing
    /// mapping for that target.
    /// </summary>
    private static SchemaMatchingElement[] GenerateMappingsFromTarget(SchemaMatching schemaMatching)
    {
        var targetSchema = schemaMatching.TargetSchema;
        return targetSchema.GetElements().Select(e =>
        {
            var mapping = schemaMatching.GetMappingByTargetElement(e);

            return mapping is null
                ? new SchemaMatchingElement { SourceElement = null, TargetElement = e }
                : new SchemaMatchingElement { SourceElement = mapping.SourceElement, TargetElement = mapping.TargetElement, Score = mapping.Score };
        }).ToArray();
    }

    /// <summary>
    /// One mapping for each recommended source element, copying target and score when a mapping
    /// exists for that source; otherwise the target is left unset.
    /// </summary>
    private static SchemaMatchingElement[] GenerateMappingsFromSource(SchemaMatching schemaMatching)
        => schemaMatching.SourceSchema.GetElements()
                 .Where(e => e.GetIsRecommendedExtractorValue())
                 .Select(e =>
                 {
                     var mapping = schemaMatching.GetMappingBySourceElement(e);

                     return mapping is null
                         ? new SchemaMatchingElement { SourceElement = e }
                         : new SchemaMatchingElement { SourceElement = mapping.SourceElement, TargetElement = mapping.TargetElement, Score = mapping.Score };
                 })
                 .ToArray();

    /// <summary>
    /// Returns false without loading anything for structured-to-unstructured types or when no key
    /// was edited. Keys edited to blank are reverted first, which may leave nothing edited.
    /// </summary>
    private async Task<bool> RefreshSourceSchemaBasedOnKeysAsync(CancellationToken token)
    {
        if (SchemaMatchingTypeViewModel.Type == SchemaMatchingType.StructuredToUnstructured ||
            MatchingEntries.All(f => !f.SourceEntryViewModel.IsCurrentKeyModified))
        {
            return false;
        }

        MatchingEntries.ForEach(e =>
        {
            if (string.IsNullOrWhiteSpace(e.SourceEntryViewModel.GetNewKey()))
            {
                e.SourceEntryViewModel.ResetKey();
            }
        });

        if (MatchingEntries.All(f => !f.SourceEntryViewModel.IsCurrentKeyModified))
        {
            return false;
        }

        // For example, keys "A", "A" and a blank one produce a single "A" query, assuming
        // FormatValue passes "A" through unchanged.
        var queries = MatchingEntries
                      .Select(e => e.SourceEntryViewModel.GetNewKey().FormatValue())
                      .WhereNotNull()
                      .Distinct()
                      .ToArray();

        await _schemaProvider.LoadLazySourceSchemaAsync(queries, token);
        
        return UpdateSchemaElements(token);
    }
    
    /// <summary>
    /// Runs one cancellable source operation at a time. For example, run A gets id 1 and run B gets
    /// id 2 and cancels A's token; when A ends, 2 does not equal 1, so A's final action is skipped,
    /// and B's final action runs and resets the id to 0. Only TaskCanceledException counts as
    /// expected; every other exception goes to the exception service.
    /// </summary>
    private async Task ExecuteSourceSchemaOperation(Func<CancellationToken, Task> operation, Action finalAction)
    {
        var currentOperation = ++_refreshSourceSchemaOperationId;
        try
        {
            CancelCurrentSourceSchemaOperation();
            var token = _refreshCancellationTokenSource.Token;
            await operation(token);
        }
        catch (TaskCanceledException)
        {
            //It's intended behavior. In this case the operation has been canceled.
        }
        catch (Exception e)
        {
            _exceptionService.ProcessException(e, showException: true);
        }
        finally
        {
            if (currentOperation == _refreshSourceSchemaOperationId)
            {
                finalAction();
                _refreshSourceSchemaOperationId = 0;
            }
        }
    }

    /// <summary>
    /// Only pills whose transformations can be applied are sent, each paired with its current
    /// element and command.
    /// </summary>
    private async Task TransformSourceSchemaAsync(CancellationToken token)
    {
        var transformations =
            MatchingEntries
                .Where(f => f.SourceEntryViewModel.TransformationsViewModel?.CanBeTransformed ?? false)
                .Select(f => new SchemaElementTransformation(f.SourceEntryViewModel.Element, f.SourceEntryViewModel.TransformationsViewModel.TransformationCommand))
                .ToArray();

        var transformedElements = await _valueTransformationService.TransformElementsAsync(transformations, token);

        UpdateTransformedElements(transformedElements, token);
    }

    /// <summary>
    /// Results are keyed by the original element instances, so a pill whose element was replaced in
    /// the meantime is left unchanged. Returns false without writing anything after cancellation.
    /// </summary>
    private bool UpdateTransformedElements(IReadOnlyDictionary<ISchemaElement, ISchemaElement> transformedElements, CancellationToken token)
    {
        if (token.IsCancellationRequested)
        {
            return false;
        }

        foreach (var e in MatchingEntries)
        {
            if (e.SourceEntryViewModel.Element is not null && transformedElements.ContainsKey(e.SourceEntryViewModel.Element))
            {
                var transformedElement = transformedElements[e.SourceEntryViewModel.Element];
                e.SourceEntryViewModel.UpdateElement(transformedElement);
            }
        }

        return true;
    }

    /// <summary>
    /// Swaps each pill's element for a clone of the schema element whose identifier equals the
    /// pill's new key. Returns false when cancelled or when the extractors panel reports a failed
    /// detection.
    /// </summary>
    private bool UpdateSchemaElements(CancellationToken token)
    {
        if (token.IsCancellationRequested)
        {
            return false;
        }

        if (ExtractorsPanelViewModel.CheckFailedSchemaDetection())
        {
            return false;
        }

        _schemaMatching.SourceSchema = _schemaProvider.SourceSchema;
        _schemaMatching.FillDateFormatsFromCache();

        foreach (var entry in MatchingEntries)
        {
            var schemaElement = _schemaMatching.SourceSchema.GetElements().FirstOrDefault(f => f.GetIdentifier() == entry.SourceEntryViewModel.GetNewKey());
            if (schemaElement is not null)
            {
                entry.SourceEntryViewModel.UpdateElement(schemaElement.Clone(null));
            }
        }

        return true;
    }

    /// <summary>
    /// Appends an empty pill to both the working pairing and the list. inAddMode is true only when
    /// this call switches add mode on, so only the first pill of a run is flagged. Nothing is added
    /// when the extractor has failed.
    /// </summary>
    private void AddEmptySourceElement()
    {
        if (ExtractorsPanelViewModel.IsExtractorFailed)
        {
            return;
        }

        var inAddMode = !InAddMode;
        InAddMode = true;

        var schemaMatchingElement = new SchemaMatchingElement();
        _schemaMatching.Mappings = _schemaMatching.Mappings.Append(schemaMatchingElement);
        var matchingEntryViewModel = new MatchingEntryViewModel(schemaMatchingElement, this, inAddMode, _exceptionService);
        MatchingEntries.Add(matchingEntryViewModel);
        OnMatchingEntryAdded();

        PillIntoViewRequested?.Invoke(this, matchingEntryViewModel);

        // Queryable types always use structured source entries, so the cast holds; opening the
        // drop-down lets the user pick a query at once.
        if (SchemaMatchingTypeViewModel.IsQueryable && !IsReadonly)
        {
            ((StructuredSourceEntryViewModel)matchingEntryViewModel.SourceEntryViewModel).IsDropdownOpen = true;
        }
    }

    /// <summary>
    /// Removes a pill. For non-queryable types, the source schema element is removed too, but only
    /// when no remaining pill uses the same key, and the source is then refreshed. An empty list
    /// gets one fresh empty pill so it never stays empty.
    /// </summary>
    private void RemoveSourceElement(object parameter)
    {
        var matchingEntryViewModel = (MatchingEntryViewModel)parameter;
        MatchingEntries.Remove(matchingEntryViewModel);
        if (!SchemaMatchingTypeViewModel.IsQueryable)
        {
            var keyToRemove = matchingEntryViewModel.SourceEntryViewModel.Key;
            if (MatchingEntries.All(e => e.SourceEntryViewModel.Key != keyToRemove))
            {
                RemoveSourceSchemaElement(keyToRemove);
                _schemaMatching.SourceSchema = _schemaProvider.SourceSchema;
            }

            RefreshSourceSchemaAsync().DoNotAwait();
        }

        (matchingEntryViewModel.SourceEntryViewModel as StructuredSourceEntryViewModel)?.NotifyPillRemoved();
        _applyCommand.RaiseCanExecuteChanged();
        if (!MatchingEntries.Any())
        {
            AddEmptySourceElement();
        }
    }

    /// <summary>
    /// A destination change rebuilds the pills against an unmatched pairing of the current schemas,
    /// on the dispatcher.
    /// </summary>
    private void OnSchemaProviderDestinationSchemaChanged(object sender, EventArgs e)
    {
        if (IgnoreSchemasFromOtherSources)
        {
            return;
        }

        _dispatcherService.InvokeAsync(() =>
        {
            HandleSchemaMatchingUpdate(GenerateNotMatchedSchemaMatching(), false);
        });
    }

    /// <summary>
    /// The checks run inside the dispatcher callback, so they see the state at the time the
    /// callback runs, not when the event fired.
    /// </summary>
    private void OnSchemaProviderSourceSchemaChanged(object sender, EventArgs e)
    {
        _dispatcherService.InvokeAsync(() =>
        {
            //Ignore source schema changed when the extractor panel is not executing.
            if (IgnoreSchemasFromOtherSources || !ExtractorsPanelViewModel.IsExecuting)
            {
                return;
            }

            HandleSchemaMatchingUpdate(GenerateNotMatchedSchemaMatching(), false);

            // The copied-data panel keeps loading until the provider has a source schema and its
            // source is confirmed.
            var isSourceSchemaConfirmed = _schemaProvider.SourceSchema is not null && _schemaProvider.Source.IsConfirmed;
            CopiedDataPanelViewModel.IsLoading = !isSourceSchemaConfirmed;
        });
    }

    private SchemaMatching GenerateNotMatchedSchemaMatching()
        => new()
        {
            SourceSchema = _schemaProvider.SourceSchema,
            TargetSchema = _schemaProvider.DestinationSchema,
        };

    /// <summary>
    /// Picks the mappings: existing ones when sources can be added or removed and some exist, empty
    /// target-based ones while updating, and otherwise source- or target-based ones depending on
    /// the type. It then splits them into enabled and disabled, syncs the pills and rebinds the
    /// view.
    /// </summary>
    private void CreateEntries(SchemaMatching schemaMatching, bool finishedUpdating)
    {
        ComputeSchemaMatchingType(schemaMatching);

        var mappings = Array.Empty<SchemaMatchingElement>();
        if (SchemaMatchingTypeViewModel.CanAddRemoveSource && schemaMatching.Mappings.Any())
        {
            mappings = schemaMatching.Mappings;
        }
        else if (!finishedUpdating)
        {
            mappings = GenerateMappingsFromTarget(schemaMatching.TargetSchema);
        }
        else
        {
            mappings = SchemaMatchingTypeViewModel.GenerateMappingsFromSource ? GenerateMappingsFromSource(schemaMatching) : GenerateMappingsFromTarget(schemaMatching);
        }

        MatchingEntries = GenerateMatchingEntries(mappings);
        _schemaMatching = new SchemaMatching
        {
            SourceSchema = schemaMatching.SourceSchema,
            TargetSchema = schemaMatching.TargetSchema,
            Mappings = mappings.Where(e => !IsDisabled(schemaMatching, e)).ToArray(),
            DisabledMappings = mappings.Where(e => IsDisabled(schemaMatching, e)).ToArray()
        };

        // First cannot fail here, because each disabled mapping comes from the same array the
        // pills were generated from.
        _schemaMatching.DisabledMappings.ForEach(dm => MatchingEntries.First(me => me.MatchingElement == dm).IsEnabled = false);

        var showTutorial = false;
        if (finishedUpdating)
        {
            showTutorial = TutorialViewModel.InitMapperTutorial(SchemaMatchingTypeViewModel.Type, ExtractorsPanelViewModel.IsExtractorFailed, ExtractorsPanelViewModel.IsEnabled);
            if (SchemaMatchingTypeViewModel.CanAddRemoveSource && !MatchingEntries.Any() && !ExtractorsPanelViewModel.IsExecuting)
            {
                AddEmptySourceElement();
            }

            // A finished update cancels any pending highlight and source operation that were
            // started against the previous pills.
            ResetHighlightCancellationToken();
            CancelCurrentSourceSchemaOperation();
        }

        FirstEntry = MatchingEntries.FirstOrDefault();
        LastEntry = MatchingEntries.LastOrDefault();

        // The handler is detached from the old view before the source changes and attached to the
        // new view afterwards, so no handler stays on a discarded view.
        if (MatchingEntriesViewSource.View is not null)
        {
            MatchingEntriesViewSource.View.CollectionChanged -= OnSourceEntriesOnCollectionChanged;
        }

        MatchingEntriesViewSource.Source = MatchingEntries;

        if (MatchingEntriesViewSource.View is not null)
        {
            MatchingEntriesViewSource.View.CollectionChanged += OnSourceEntriesOnCollectionChanged;
        }

        SearchEntriesPanelViewModel.CollectionSourceChanged(SchemaMatchingTypeViewModel);

        if (showTutorial)
        {
            // Deferred to the dispatcher so the tutorial starts after the rebuilt pills are bound.
            _dispatcherService.InvokeAsync(() => { TutorialViewModel.StartMapperTutorial(); });
        }
    }

    /// <summary>
    /// Each icon is fetched only while it is still null, so a failed lookup that returns null is
    /// retried on the next update.
    /// </summary>
    private async Task GetIcons()
    {
        var destination = _schemaProvider.Destination;
        if (destination?.IndicateData != null && TargetIconBase64 == null)
        {
            TargetIconBase64 = await _applicationIconProvider.GetIconBase64Async(destination.IndicateData.Node, destination.IndicateData.BrowserType, destination.IndicateData.Url);
        }

        var source = _schemaProvider.Source;
        if (source?.IndicateData != null && SourceIconBase64 == null)
        {
            SourceIconBase64 = await _applicationIconProvider.GetIconBase64Async(source.IndicateData.Node, source.IndicateData.BrowserType, source.IndicateData.Url);
        }
    }

    /// <summary>
    /// Does nothing until the provider has both indicated data and a schema for the source; the
    /// copied-data panel is refreshed only after the pages are extracted.
    /// </summary>
    private async Task RefreshSourceDataAsync(CancellationToken token = default)
    {
        var sourceContext = _schemaProvider.Source;

        if (sourceContext?.IndicateData is null || sourceContext.Schema is null)
        {
            return;
        }

        await SchemaDocumentViewModel.ExtractPages(sourceContext, token);

        CopiedDataPanelViewModel.RefreshSourceData(ExtractorsPanelViewModel.IsExtractorFailed, !SchemaMatchingTypeViewModel.CanEditSource, SchemaDocumentViewModel.Pages.Any());
    }

    /// <summary>
    /// Notifies the apply command only on an actual change of the flag.
    /// </summary>
    private void SetIsLoadingTransformations(bool isLoadingTransformations)
    {
        if (_isLoadingTransformations == isLoadingTransformations)
        {
            return;
        }

        _isLoadingTransformations = isLoadingTransformations;
        OnIsExecutingChanged();
    }

    /// <summary>
    /// Skipped when the extractors panel is disabled. The executed technology is reported only for
    /// an applied session.
    /// </summary>
    private Task SendExtractorsPanelTelemetryAsync(bool executed)
    {
        if (!ExtractorsPanelViewModel.IsEnabled)
        {
            return Task.CompletedTask;
        }

        return _telemetryService.SendTelemetryAsync(new ExtractorsEvent
        {
            Classifier = ExtractorsPanelViewModel.RecommendedDetectionType?.DetectionType,
            Executed = executed ? _schemaMatching.SourceSchema.Technology : null,
            History = ExtractorsPanelViewModel.History?.ToArray()
        }, "Schema.Extractors");
    }

    /// <summary>
    /// Reports user edits for queryable types that have a destination. Extractor changes cover
    /// mapped sources that are not recommended extractors. Query changes compare each final query
    /// case-insensitively with the predicted source query, or with the target key when there is no
    /// predicted source. For example, target key "Email" with no prediction and final "email" is
    /// skipped, while final "Mail" is recorded.
    /// </summary>
    private Task SendUserMappingsChangesEventAsync(bool executed)
    {
        if (!SchemaMatchingTypeViewModel.IsQueryable)
        {
            return Task.CompletedTask;
        }

        if (!SchemaMatchingTypeViewModel.HasDestination)
        {
            return Task.CompletedTask;
        }

        var extractorsChanges = _schemaMatching
            .Mappings.Where(IsNotRecommendedQuery)
            .Select(m => new ExtractorsChanges
            {
                Query = m.SourceElement.GetQuery(),
                RecommendedExtractors = m.SourceElement.GetRecommendedSubExtractors(),
                FinalExtractors = m.SourceElement.GetSubExtractors()
            })
            .ToArray();

        var queryChanges = new List<QueryChanges>();
        foreach (var currentMapping in _schemaMatching.Mappings)
        {
            if (currentMapping.SourceElement is null)
            {
                continue;
            }

            var predictedMapping = _predictedSchemaMatching.GetMappingByTargetElement(currentMapping.TargetElement);
            if (predictedMapping is null)
            {
                continue;
            }

            var finalQuery = currentMapping.SourceElement.GetQuery();
            var destinationQuery = currentMapping.TargetElement.Key;
            var cachedQuery = predictedMapping.SourceElement?.GetQuery() ?? destinationQuery;
            if (string.Equals(finalQuery, cachedQuery, StringComparison.CurrentCultureIgnoreCase))
            {
                continue;
            }

            queryChanges.Add(
                new QueryChanges
                {
                    DestinationQuery = destinationQuery,
                    CachedQuery = cachedQuery,
                    FinalQuery = finalQuery
                }
            );
        }

        // Nothing is sent when there are no changes; an empty list is sent as null.
        if (!extractorsChanges.Any() && !queryChanges.Any())
        {
            return Task.CompletedTask;
        }

        if (!extractorsChanges.Any())
        {
            extractorsChanges = null;
        }

        if (!queryChanges.Any())
        {
            queryChanges = null;
        }

        return _telemetryService.SendTelemetryAsync(new UserMappingsChangesEvent
        {
            IsExecuted = executed,
            ExtractorsChanges = extractorsChanges,
            QueryChanges = queryChanges?.ToArray(),
        }, "User.MappingChanges", throwException: true);

        static bool IsNotRecommendedQuery(SchemaMatchingElement mapping)
        {
            var schemaElement = mapping.SourceElement;
            return schemaElement is not null ? !schemaElement.GetIsRecommendedExtractorValue() : false;
        }
    }

    private void OnSourceEntriesOnCollectionChanged(object o, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
        NotifyPillsOrderUpdated();
    }

    private void OnMatchingEntryAdded()
    {
        MatchingEntryAdded?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A mapping is disabled when it is listed itself, when it has a target identifier and some
    /// disabled mapping shares that target element, or, when it has no target, when the original
    /// has enabled mappings and none shares its source identifier. With no enabled mappings, the
    /// last rule gives false.
    /// </summary>
    private static bool IsDisabled(SchemaMatching matching, SchemaMatchingElement element)
    {
        if (matching.DisabledMappings.Contains(element))
        {
            return true;
        }

        if (!element.TargetIdentifier.IsNullOrEmpty())
        {
            return matching.DisabledMappings.Any(dm => dm.TargetElement == element.TargetElement);
        }

        return !matching.Mappings.Any()
            ? false
            : matching.Mappings.All(dm => dm.SourceIdentifier != element.SourceIdentifier);
    }

    /// <summary>
    /// An unapplied session with a full predicted pairing only sends prediction telemetry. An
    /// applied one prunes unmapped universal-extractor elements, then stores either a
    /// schema-matching pair or a query matching, depending on the source technology.
    /// </summary>
    private async Task SaveMappings()
    {
        //If ApplyAsync() was called, SchemaMatching is not null
        if (_predictedSchemaMatching is { SourceSchema: not null, TargetSchema: not null } && SchemaMatching is null)
        {
            _telemetryService.SendSchemaMatchingPredictedAsync(_predictedSchemaMatching).DoNotAwait();
        }

        if (SchemaMatching is null)
        {
            return;
        }

        if (SchemaMatching.SourceSchema.Technology.IsUniversalExtractor())
        {
            RemoveNotMappedElements();
        }
        
        if (SchemaMatching.SourceSchema.Technology.RequiresSchemaMatchingPrediction())
        {
            await _schemaMatchingService.SaveUserSchemaMatching(_predictedSchemaMatching, SchemaMatching);
        }
        else
        {
            await _schemaMatchingService.SaveUserQueryMatchingAsync(SchemaMatching);
        }
    }

    private bool IsAnySourceEntryActive()
        => MatchingEntries.Any(me => me.SourceEntryViewModel.IsActive());

    /// <summary>
    /// Refreshes the entries panel only for universal-extractor sources with unstructured
    /// destinations. While a source entry is active, the refresh is deferred through the request
    /// flag.
    /// </summary>
    private void OnQueryValueChanged()
    {
        if (_schemaMatching?.SourceSchema is null || _schemaMatching?.TargetSchema is null)
        {
            return;
        }
        var isUniversalExtractorSource = _schemaMatching.SourceSchema.DetectionTypeData?.DetectionType.IsUniversalExtractor() ?? false;
        var isUnstructuredDestination = _schemaMatching.TargetSchema.DetectionTypeData?.DetectionType.IsUnstructured() ?? false;
        
        if (!isUniversalExtractorSource || !isUnstructuredDestination)
        {
            return;
        }
        
        if (IsAnySourceEntryActive())
        {
            _isMappingsCollectionRefreshRequested = true;
            return;
        }
        
        SearchEntriesPanelViewModel.CollectionSourceChanged(SchemaMatchingTypeViewModel);
        _isMappingsCollectionRefreshRequested = false;
    }

    /// <summary>
    /// Removes from the provider's source schema every element whose identifier no enabled or
    /// disabled mapping uses. For example, with elements A, B and C and mappings to A and C, only B
    /// is removed and the pruned schema is reloaded.
    /// </summary>
    private void RemoveNotMappedElements()
    {
        var schemaMatching = SchemaMatching;
        var allMappedSourceIdentifiers = schemaMatching.Mappings.Select(m => m.SourceIdentifier).ToList();
        allMappedSourceIdentifiers.AddRange(schemaMatching.DisabledMappings.Select(m => m.SourceIdentifier));
        var mappedEntriesSet = allMappedSourceIdentifiers.Distinct().WhereNotNull().ToSet();

        var sourceSchema = _schemaProvider.SourceSchema;
        var keys = sourceSchema.GetElements().Select(e => e.GetIdentifier()).Where(k => !mappedEntriesSet.Contains(k)).ToList();
        if (!keys.Any())
        {
            return;
        }

        foreach (var key in keys)
        {
            sourceSchema = sourceSchema.RemoveSchemaElement(key);
        }

        var schemaContext = SchemaContext.From(_schemaProvider.Source.IndicateData, sourceSchema, false);
        _schemaProvider.LoadSourceSchema(schemaContext);
        schemaMatching.SourceSchema = sourceSchema;
    }

    /// <summary>
    /// Builds a new schema without the element and loads it into the provider under the lock.
    /// </summary>
    private void RemoveSourceSchemaElement(string identifier)
    {
        lock (_lockSchemaObject)
        {
            var schema = _schemaProvider.SourceSchema.RemoveSchemaElement(identifier);
            var schemaContext = SchemaContext.From(_schemaProvider.Source.IndicateData, schema, false);
            _schemaProvider.LoadSourceSchema(schemaContext);
        }
    }

    /// <summary>
    /// Drops every element of the query, adds the replacements, and loads the result, all under one
    /// lock so concurrent replacements do not interleave.
    /// </summary>
    private void ReplaceSourceSchemaElements(string query, IEnumerable<ISchemaElement> elements)
    {
        lock (_lockSchemaObject)
        {
            var schema = _schemaProvider.SourceSchema.RemoveSchemaElements(query);
            schema = schema.AddSchemaElements(elements);
            var schemaContext = SchemaContext.From(_schemaProvider.Source.IndicateData, schema, false);
            _schemaProvider.LoadSourceSchema(schemaContext);
        }
    }

    #endregion
}
