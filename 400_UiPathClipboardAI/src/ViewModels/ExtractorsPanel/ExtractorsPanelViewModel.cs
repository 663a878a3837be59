/*
 * Drives an extractor-picking panel: it builds sections of detection types from a provider, tracks
 * the chosen type and its section, and reloads schema matching whenever the chosen type or the
 * file page range changes. Each load cancels earlier work and saves the current mappings into
 * per-type caches. It then either rebuilds the matching from those caches, when the cached page
 * range matches, or runs detection and prediction through the wizard manager. Results go to the
 * shared SchemaMatchingViewModel together with a predicted matching rebuilt from cached
 * predictions, and failures set an error flag and message. Unstructured and universal-extractor
 * schemas share one mapping snapshot that is reapplied by query across types. Init must run before
 * the selection setters, because those setters write to the current section.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Helpers;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.ViewModels.ExtractorsPanel
{
    internal class ExtractorsPanelViewModel : BaseViewModel, IPageSelectionCallback
    {
        private readonly SchemaMatchingViewModel _schemaMatchingViewModel;
        private readonly IExceptionService _exceptionService;
        private readonly ISchemaMatchingService _schemaMatchingService;
        private readonly IDetectionTypeProvider _detectionTypeProvider;
        private readonly IWizardManager _wizardManager;
        private readonly ISchemaProvider _schemaProvider;
        private readonly ISchemaMatchingProvider _schemaMatchingProvider;
        private readonly IOperationContextService _operationContextService;
        /// <summary>
        /// One mapping snapshot shared by every type whose schema is unstructured or a universal
        /// extractor; it is matched to new schemas by query or identifier rather than by cache key.
        /// </summary>
        private SchemaElementMapping[] _unstructuredSchemaMappingsCache;

        /// <summary>
        /// Static, so every panel instance shares it; AddExtractorToHistory keeps at most one
        /// operation id, which holds the latest type used.
        /// </summary>
        private static readonly IDictionary<string, List<DetectionType>> _detectionTypeHistory
            = new Dictionary<string, List<DetectionType>>();

        /// <summary>
        /// Keyed by GetCacheKey and filled by CachePreviousDetectionTypeData with the mappings the
        /// user had for a type before switching away.
        /// </summary>
        private readonly Dictionary<string, SchemaElementMapping[]> _mappingsCache = new Dictionary<string, SchemaElementMapping[]>();
        /// <summary>
        /// Mappings predicted by detection for each type, stored from detection results or
        /// CachePredictedSchemaMatching and used by GetPredictedSchemaMatching.
        /// </summary>
        private readonly Dictionary<string, SchemaElementMapping[]> _predictedSchemaMatchingCache = new Dictionary<string, SchemaElementMapping[]>();
        /// <summary>
        /// Page range the cached mappings were made for; a cache hit needs the same range under the
        /// same key.
        /// </summary>
        private readonly Dictionary<string, FilePageRange> _filePageRangeCache = new Dictionary<string, FilePageRange>();
        
        /// <summary>
        /// Cloned with the chosen type on each load; its IndicateData carries the file page range
        /// sent to detection.
        /// </summary>
        private DetectionContext _context;
        /// <summary>
        /// Replaced on every load so that starting a new load cancels the token held by the
        /// previous one.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private CancellationToken _cancellationToken;
        private bool _isExtractorFailed;
        private DetectionTypeSectionViewModel _selectedSection;
        private DetectionTypeViewModel _selectedDetectionType;
        private string _errorMessage;
        private DetectionTypeData _recommendedDetectionType;
        private bool _showHelpCommand;
        /// <summary>
        /// Set after the first full Init, so later calls take the lighter refresh branch.
        /// </summary>
        private bool _initialized;
        private bool _isEnabled;
        private ObservableCollection<DetectionTypeSectionViewModel> _sections;
        /// <summary>
        /// Type used for loads when the panel is disabled and no section view models exist.
        /// </summary>
        private DetectionTypeData _initialDetectionType;

        public ExtractorsPanelViewModel(SchemaMatchingViewModel schemaMatchingViewModel,
            IWizardManager wizardManager,
            ISchemaProvider schemaProvider,
            ISchemaMatchingProvider schemaMatchingProvider,
            IExceptionService exceptionService,
            ISchemaMatchingService schemaMatchingService,
            IDetectionTypeProvider detectionTypeProvider,
            IOperationContextService operationContextService)
        {
            _schemaMatchingViewModel = schemaMatchingViewModel;
            _wizardManager = wizardManager;
            _schemaProvider = schemaProvider;
            _schemaMatchingProvider = schemaMatchingProvider;
            _exceptionService = exceptionService;
            _schemaMatchingService = schemaMatchingService;
            _detectionTypeProvider = detectionTypeProvider;
            _operationContextService = operationContextService;

            // Retries with the current selection and range; the task is not awaited, and its
            // errors end in LoadSchemaMatchingAsync's own catch.
            RetryCommand = new Command(() => LoadSchemaMatchingAsync().DoNotAwait());
            _showHelpCommand = ShowExtractorsVideo;
            // Opens the extractors help topic, increments the watched counter and re-evaluates
            // whether the video button should still show.
            HelpCommand = new Command(() =>
            {
                _schemaMatchingViewModel.HelpCommand.Execute("Extractors");
                _schemaMatchingViewModel.UserSettingsProvider.UpdateAsync(s => s.WatchedExtractorsPanelVideoTutorialCount++);
                ShowHelpCommand = ShowExtractorsVideo;
            });
        }

        public ObservableCollection<DetectionTypeSectionViewModel> Sections
        {
            get { return _sections; }
            private set => SetIfChanged(value, ref _sections);
        }

        public ICommand RetryCommand { get; private set; }

        public ICommand HelpCommand { get; private set; }

        public bool ShowHelpCommand
        {
            get => _showHelpCommand;
            set => SetIfChanged(value, ref _showHelpCommand);
        }

        /// <summary>
        /// With a count of 0 or 1 the video is offered; from the second viewing on it is not.
        /// </summary>
        public bool ShowExtractorsVideo => _schemaMatchingViewModel.UserSettingsProvider.UserSettings.WatchedExtractorsPanelVideoTutorialCount < 2;

        public DetectionTypeSectionViewModel SelectedSection
        {
            get => _selectedSection;
            set
            {
                // Saves the current type into the outgoing section so that returning to it
                // restores that choice; this runs even when the value is unchanged and needs a
                // non-null current section.
                _selectedSection.SelectedDetectionType = SelectedDetectionType;

                if (!SetIfChanged(value, ref _selectedSection))
                {
                    return;
                }

                // Selecting a section selects its remembered type, and that setter starts a
                // reload.
                SelectedDetectionType = SelectedSection.SelectedDetectionType;
            }
        }

        public DetectionTypeViewModel SelectedDetectionType
        {
            get => _selectedDetectionType;
            set
            {
                // Same write-back as the section setter, done before the new value is compared.
                _selectedSection.SelectedDetectionType = SelectedDetectionType;

                if (!SetIfChanged(value, ref _selectedDetectionType))
                {
                    return;
                }

                // Moves the section through its backing field so the section setter does not pick
                // the section's remembered type again; the change is raised by hand.
                if (SelectedSection != SelectedDetectionType.Section)
                {
                    _selectedSection = SelectedDetectionType.Section;
                    OnPropertyChanged(nameof(SelectedSection));
                }

                OnPropertyChanged(nameof(DetectionTypePrefix));
                // Every real change of type starts a reload that is not awaited.
                LoadSchemaMatchingAsync().DoNotAwait();
            }
        }

        public IEnumerable<DetectionType> History
        {
            get
            {
                // History is scoped to the current operation id; any other id yields an empty
                // sequence.
                if (!_detectionTypeHistory.TryGetValue(_operationContextService.GetCurrentContext().OperationId, out var history))
                {
                    return Array.Empty<DetectionType>();
                }

                return history;
            }
        }

        public DetectionTypeData RecommendedDetectionType
        {
            get => _recommendedDetectionType;
            // Raises the prefix change on every assignment, even with an equal value, because the
            // prefix compares against this value.
            private set
            {
                _recommendedDetectionType = value;
                OnPropertyChanged(nameof(DetectionTypePrefix));
            }
        }

        /// <summary>
        /// Shows the "we read this as" text only when the selection equals the recommendation; a
        /// null selection gives "your choice".
        /// </summary>
        public string DetectionTypePrefix
            => SelectedDetectionType?.DetectionTypeInfo.AreEqual(RecommendedDetectionType) != true
                ? UiPath_ClipboardAI.YourChoice
                : UiPath_ClipboardAI.WeReadThisAs;

        /// <summary>
        /// Raises no change notification; CachePreviousDetectionTypeData reads it to skip saving
        /// while a load is still running.
        /// </summary>
        public bool IsExecuting { get; set; }

        public bool IsEnabled
        {
            get => _isEnabled;
            private set => SetIfChanged(value, ref _isEnabled);
        }

        public bool IsExtractorFailed
        {
            get => _isExtractorFailed;
            set => SetIfChanged(value, ref _isExtractorFailed);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetIfChanged(value, ref _errorMessage);
        }

        public void Init(SchemaMatching schemaMatching)
        {
            // Nothing happens until a source exists, and Init can be called again once it does.
            if (_schemaProvider.Source == null)
            {
                return;
            }

            // Prefers the type of the detected source schema and falls back to the type on the
            // source itself.
            var selectedDetectionTypeDetails = _schemaProvider.SourceSchema?.DetectionTypeData ?? _schemaProvider.Source.DetectionTypeData;

            // Refresh branch: it re-asks for a recommendation and moves the selection to the
            // schema's type only when the panel is enabled, the type differs, the user has not
            // changed extractors and a source schema exists.
            if (_initialized)
            {
                DetectRecommendedType().DoNotAwait();

                if (!IsEnabled || _selectedDetectionType.DetectionTypeInfo.AreEqual(selectedDetectionTypeDetails) ||
                    _schemaMatchingViewModel.IsExtractorChangedByUser || _schemaProvider.SourceSchema == null)
                {
                    return;
                }

                // Backing fields are used so that no reload starts; EnsureTypeExists adds the type
                // to a section when it is missing.
                _selectedDetectionType = EnsureTypeExists(selectedDetectionTypeDetails);
                _selectedSection = _selectedDetectionType.Section;
                OnPropertyChanged(nameof(SelectedDetectionType));
                OnPropertyChanged(nameof(SelectedSection));
                OnPropertyChanged(nameof(DetectionTypePrefix));
                return;
            }

            // Type choice is offered only for types that support detection, and only for sources
            // that come neither from history nor from autopilot.
            IsEnabled = selectedDetectionTypeDetails.DetectionType.IsTypeDetectionSupported()
                && !_schemaProvider.Source.IndicateData.IsFromHistory
                && !_schemaProvider.Source.IndicateData.IsFromAutopilot;

            if (!IsEnabled)
            {
                // Disabled panels build no sections; later loads use this stored type instead of a
                // selection.
                _initialDetectionType = selectedDetectionTypeDetails;
                _context = new DetectionContext(_schemaProvider.Source.IndicateData, _initialDetectionType, true);
                _initialized = true;
                return;
            }

            // Keeps enabled sections plus any disabled section that contains the current type, so
            // the current type has a view model to select.
            var sections = _detectionTypeProvider.DetectionTypeSectionInfos
                .Where(d => d.IsEnabled || d.Contains(selectedDetectionTypeDetails))
                .Select(d => new DetectionTypeSectionViewModel(d, selectedDetectionTypeDetails))
                .ToList();

            Sections = new ObservableCollection<DetectionTypeSectionViewModel>(sections);
            // Context starts with no type; each load clones it with the type it is loading.
            _context = new DetectionContext(_schemaProvider.Source.IndicateData, DetectionTypeData.None, true);

            // Fields are set directly so the setters neither write to the still-null section nor
            // start a load.
            _selectedDetectionType = Sections
                .SelectMany(s => s.DetectionTypeViewModels)
                .First(d => d.DetectionTypeInfo.AreEqual(selectedDetectionTypeDetails));

            _selectedSection = _selectedDetectionType.Section;

            OnPropertyChanged(nameof(SelectedDetectionType));
            OnPropertyChanged(nameof(SelectedSection));
            // The recommendation arrives later; _initialized is set without waiting for it.
            DetectRecommendedType().DoNotAwait();
            _initialized = true;
        }

        public void CachePredictedSchemaMatching(SchemaMatching predictedSchemaMatching)
        {
            // Stored under the key of the predicted source schema's type, in the same form that
            // DetectAndPredictSchemaMatchingAsync stores.
            _predictedSchemaMatchingCache[GetCacheKey(predictedSchemaMatching.SourceSchema.DetectionTypeData)] = GetMappingFromSchemaMatching(predictedSchemaMatching);
        }

        public bool CheckFailedSchemaDetection()
        {
            var sourceSchema = _schemaProvider.SourceSchema;

            // Counts as a failure only when the schema exists but is empty and the source holds an
            // exception; a null schema takes the success path and clears the error.
            if (sourceSchema is { IsEmpty: true } && _schemaProvider.Source?.Exception is { } exception)
            {
                OnLoadSchemaFailed(exception);
                return true;
            }

            OnLoadSchemaSucceeded();
            return false;
        }

        public Task UpdateRange(FilePageRange filePageRange = null)
            => LoadSchemaMatchingAsync(filePageRange);

        /// <summary>
        /// Entry point for all reloads: it checks state, saves the old mappings, tries the caches
        /// and otherwise detects again.
        /// </summary>
        public async Task LoadSchemaMatchingAsync(FilePageRange filePageRange = null)
        {
            // No work once the schema matching view is closed.
            if (_schemaMatchingViewModel.IsClosed)
            {
                return;
            }

            // Any load, retries included, sets this, and Init's refresh branch then stops moving
            // the selection.
            _schemaMatchingViewModel.IsExtractorChangedByUser = true;

            // Enabled panels load the selection; disabled ones load the type stored by Init.
            var detectionTypeDetails = IsEnabled ? SelectedDetectionType.DetectionTypeInfo.ToDetectionTypeData() : _initialDetectionType;
            var detectionType = detectionTypeDetails.DetectionType;

            IsExtractorFailed = false;
            ErrorMessage = string.Empty;

            try
            {
                // This cancels the previous load's token. The local copy below keeps this load's
                // token, so the next load cancels this one through it.
                ResetCancellationToken();

                var cancellationToken = _cancellationToken;
                cancellationToken.ThrowIfCancellationRequested();
                // Cancels detection and source-schema work running in the wizard manager and the
                // schema matching view model.
                CancelExistingOperations();
                // Must run before the context changes so the mappings are saved under the old
                // type's key.
                CachePreviousDetectionTypeData();

                IsExecuting = true;
                _schemaMatchingViewModel.StartUpdatingSchemaMatching();

                // Cloned so the previous context keeps its type; a given range replaces the one on
                // the clone.
                _context = _context.Clone(detectionTypeDetails);

                if (filePageRange != null)
                {
                    _context.IndicateData.FilePageRange = filePageRange;
                }

                // On a cache hit detection is skipped, but the type is still recorded in the
                // history.
                if (await TryUpdateSchemaMatchingFromCache(_context, cancellationToken))
                {
                    AddExtractorToHistory(detectionType);
                    return;
                }

                // Clears the flag that the cache attempt set to true before it missed.
                _schemaMatchingViewModel.IgnoreSchemasFromOtherSources = false;

                await TryUpdateSchemaMatching(_context, cancellationToken);

                AddExtractorToHistory(detectionType);
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                // EndUpdatingSchemaMatching runs CheckFailedSchemaDetection, which may clear the
                // error, so OnLoadSchemaFailed comes after it and this exception's message is
                // kept.
                EndUpdatingSchemaMatching(null, detectionTypeDetails);
                OnLoadSchemaFailed(exception);
                _exceptionService.ProcessException(exception, false);
            }
        }

        protected override void OnDispose()
        {
            // Cancels any pending load before its token source is released.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
        }

        private void OnLoadSchemaFailed(Exception exception)
        {
            // A null exception only resets the flag; the message stays. The fallback text is used
            // only when the exception's Message is null.
            IsExtractorFailed = exception != null;
            if (IsExtractorFailed)
            {
                ErrorMessage = exception?.Message ?? UiPath_ClipboardAI.ExtractorNotWorking;
            }
        }

        private void OnLoadSchemaSucceeded()
        {
            IsExtractorFailed = false;
            ErrorMessage = string.Empty;
        }

        /// <summary>
        /// Shared ending for cached, detected and failed loads. schemaMatching may be null, and
        /// failure is judged from the provider's schema, not from the argument.
        /// </summary>
        private void EndUpdatingSchemaMatching(SchemaMatching schemaMatching, DetectionTypeData detectionTypeData)
        {
            var isFailed = CheckFailedSchemaDetection();
            IsExecuting = false;
            if (!isFailed)
            {
                _schemaMatchingViewModel.UpdatingSchemaMatching(schemaMatching, GetPredictedSchemaMatching(schemaMatching, detectionTypeData), true);
                return;
            }

            _schemaMatchingViewModel.NotifyFailedUpdatingSchemaMatching();
        }

        private void CachePreviousDetectionTypeData()
        {
            // While a load runs, the view holds an unfinished result that must not be cached.
            if (IsExecuting)
            {
                return;
            }

            var schemaMatch = _schemaMatchingViewModel.GetSchemaMatching();

            if (schemaMatch?.SourceSchema == null)
            {
                return;
            }

            var mappings = _schemaMatchingViewModel.GetMappings();
            var detectionTypeData = schemaMatch.SourceSchema.DetectionTypeData;

            // The shared snapshot is updated even when the provider's current schema is empty,
            // because the check below applies only to the per-type caches.
            if (CanShareQueries(schemaMatch.SourceSchema))
            {
                PreserveSourceIdentifiers(schemaMatch.SourceSchema, mappings);
                _unstructuredSchemaMappingsCache = mappings;
            }

            // An empty or missing source schema means the mappings are not worth restoring for
            // this type.
            if (_schemaProvider.SourceSchema == null || _schemaProvider.SourceSchema.IsEmpty)
            {
                return;
            }

            var cacheKey = GetCacheKey(detectionTypeData);
            _mappingsCache[cacheKey] = mappings;
            // Recorded under the same key so that a later cache hit requires the same page range.
            _filePageRangeCache[cacheKey] = schemaMatch.SourceSchema.IndicateElementData.FilePageRange;
        }

        private async Task<bool> TryUpdateSchemaMatchingFromCache(DetectionContext context, CancellationToken token)
        {
            // Cached mappings can only be matched against an existing destination schema.
            if (_schemaProvider.DestinationSchema == null)
            {
                return false;
            }

            // Set before the checks; the caller resets it to false when the cache misses.
            _schemaMatchingViewModel.IgnoreSchemasFromOtherSources = true;

            if (!_mappingsCache.ContainsKey(GetCacheKey(context.DetectionTypeData)))
            {
                return false;
            }

            if (_filePageRangeCache[GetCacheKey(context.DetectionTypeData)] != context.IndicateData.FilePageRange)
            {
                return false;
            }

            // The provider reloads its own cached source schema for this type and range; a null
            // schema afterwards is a miss.
            _schemaProvider.LoadSourceSchemaFromCache(context.DetectionTypeData, context.IndicateData.FilePageRange);

            if (_schemaProvider.SourceSchema == null)
            {
                return false;
            }

            // Unstructured and universal schemas use the shared snapshot rather than this type's
            // own entry.
            var mappings = CanShareQueries(_schemaProvider.SourceSchema) ? _unstructuredSchemaMappingsCache : _mappingsCache[GetCacheKey(context.DetectionTypeData)];
            var cachedSchemaMatch = _schemaMatchingProvider.MatchSchemas(_schemaProvider.SourceSchema, _schemaProvider.DestinationSchema, mappings);

            // When the shared mappings were not applied, transformations run on the matching built
            // from the cache.
            if (!await ApplyCachedUnstructuredSchemaMappings(cachedSchemaMatch, token))
            {
                await _schemaMatchingService.ApplyTransformationsAsync(cachedSchemaMatch, token);
            }

            EndUpdatingSchemaMatching(cachedSchemaMatch, context.DetectionTypeData);
            return true;
        }

        private async Task TryUpdateSchemaMatching(DetectionContext context, CancellationToken token)
        {
            var schemaMatching = await DetectAndPredictSchemaMatchingAsync(context, token);
            EndUpdatingSchemaMatching(schemaMatching, context.DetectionTypeData);
        }

        private async Task<SchemaMatching> DetectAndPredictSchemaMatchingAsync(DetectionContext context, CancellationToken token)
        {
            // Universal extractors take their subtype from the source's classifier before
            // detection.
            if (context.DetectionTypeData.DetectionType.IsUniversalExtractor())
            {
                context.DetectionTypeData.UniversalExtractorType = _schemaProvider.Source.IndicateData.ClassifierSourceType.UniversalExtractorType;
            }

            // Only DetectionType.Universal asks for detection from a screenshot.
            var screenshotMode = _context.DetectionTypeData.DetectionType == DetectionType.Universal
                ? DetectionScreenshotMode.FromScreenshot
                : DetectionScreenshotMode.None;

            var schemaMatchingResult = await _wizardManager.DetectSourceAndMatchAsync(_context, new DetectionOptions { ScreenshotMode = screenshotMode });
            // A null result after cancellation throws so the caller's catch ends quietly;
            // otherwise null reaches EndUpdatingSchemaMatching.
            if (schemaMatchingResult == null)
            {
                token.ThrowIfCancellationRequested();
                return null;
            }

            var schemaMatching = schemaMatchingResult.Predicted;
            schemaMatching.FillDateFormats();

            // Saved before the shared mappings replace Mappings below, so the cache holds the
            // detector's own prediction.
            _predictedSchemaMatchingCache[GetCacheKey(context.DetectionTypeData)] = GetMappingFromSchemaMatching(schemaMatching);

            // The returned flag is ignored; the matching is returned whether or not the shared
            // mappings were applied.
            await ApplyCachedUnstructuredSchemaMappings(schemaMatching, token);
            return schemaMatching;
        }

        private async Task<bool> ApplyCachedUnstructuredSchemaMappings(SchemaMatching schemaMatching, CancellationToken token)
        {
            // Returns false when the schema cannot share queries or nothing has been saved yet.
            if (_schemaProvider.SourceSchema == null || !CanShareQueries(_schemaProvider.SourceSchema) || _unstructuredSchemaMappingsCache == null)
            {
                return false;
            }
            
            var elements = _schemaProvider.SourceSchema.GetElements();

            var queriesFromMapping = _unstructuredSchemaMappingsCache
                .Select(f => f.Query)
                .ToSet();

            var queriesFromSource = elements
                .Select(f => f.GetQuery())
                .ToSet();

            // Universal schemas only need to contain the saved queries, other schemas need exactly
            // the same set. Example: saved {a,b} and source {a,b,c} match for universal, but a
            // non-universal schema is loaded again for {a,b}.
            var areQueriesEqual = _schemaProvider.SourceSchema.DetectionTypeData.DetectionType.IsUniversalExtractor()
                ? queriesFromMapping.IsSubsetOf(queriesFromSource)
                : queriesFromMapping.SetEquals(queriesFromSource);

            if (!areQueriesEqual)
            {
                var queries = queriesFromMapping.ToArray();
                // Loads the source schema for the saved queries lazily, then points the matching
                // at the new schema.
                await _schemaProvider.LoadLazySourceSchemaAsync(queries, token);
                schemaMatching.SourceSchema = _schemaProvider.SourceSchema;
            }

            // On a source error the raw mappings go to the view model, and false makes the cache
            // path run transformations itself.
            if (_schemaProvider.Source.Exception != null)
            {
                _schemaMatchingViewModel.SetUnstructuredMappings(schemaMatching, _unstructuredSchemaMappingsCache);
                return false;
            }

            // Universal schemas look up elements by identifier first; other schemas rely on the
            // query alone.
            var canGetMappingsByIdentifier = CanGetMappingsByIdentifier(_schemaProvider.SourceSchema);
            var mappings = GetMappings(true, canGetMappingsByIdentifier);
            var disabledMappings = GetMappings(false, canGetMappingsByIdentifier);

            schemaMatching.Mappings = mappings;
            schemaMatching.DisabledMappings = disabledMappings;

            await _schemaMatchingService.ApplyTransformationsAsync(schemaMatching, token);
            schemaMatching.FillDateFormats();

            // Checked after transformations so a load that was replaced does not report success.
            token.ThrowIfCancellationRequested();

            return true;
        }

        /// <summary>
        /// true keeps enabled mappings and false keeps disabled ones. Each side is resolved by
        /// identifier, then by query, and cloned with the saved transformation and date format.
        /// Unresolved elements stay null instead of being dropped.
        /// </summary>
        private SchemaMatchingElement[] GetMappings(bool isEnabled, bool canGetMappingsByIdentifier)
            => _unstructuredSchemaMappingsCache
                .Where(m => m.IsDisabled != isEnabled)
                .Select(m =>
                {
                    var sourceElement = canGetMappingsByIdentifier
                        ? _schemaProvider.SourceSchema.GetElements().FirstOrDefault(e => e.GetIdentifier() == m.Source)
                        : null;

                    sourceElement ??= _schemaProvider.SourceSchema.GetElements().FirstOrDefault(e => e.GetQuery() == m.Query);
                    sourceElement = sourceElement?.Clone(null, transformation: m.Transformation, dateFormat: m.DateFormat);

                    return new SchemaMatchingElement
                    {
                        SourceElement = sourceElement,
                        TargetElement = _schemaProvider.DestinationSchema.GetElements().FirstOrDefault(e => e.GetIdentifier() == m.Target)
                    };
                })
                .ToArray();

        /// <summary>
        /// For non-universal schemas, each new mapping takes the previous snapshot's Source
        /// identifier when the query at the same index is equal. Only the first min(old, new)
        /// positions are compared, so old 3 and new 5 compare indices 0 to 2. Entries are replaced
        /// inside the caller's array.
        /// </summary>
        private void PreserveSourceIdentifiers(Schema sourceSchema, SchemaElementMapping[] mappings)
        {
            if (!CanGetMappingsByIdentifier(sourceSchema) && _unstructuredSchemaMappingsCache != null)
            {
                for (var index = 0; index < Math.Min(_unstructuredSchemaMappingsCache.Length, mappings.Length); index++)
                {
                    if (mappings[index].Query == _unstructuredSchemaMappingsCache[index].Query)
                    {
                        mappings[index] = new SchemaElementMapping
                        {
                            Source = _unstructuredSchemaMappingsCache[index].Source,
                            Transformation = mappings[index].Transformation,
                            Target = mappings[index].Target,
                            DateFormat = mappings[index].DateFormat,
                            IsDisabled = mappings[index].IsDisabled,
                            Query = mappings[index].Query
                        };
                    }
                }
            }
        }

        private void ResetCancellationToken()
        {
            // Cancels the previous load's token before the source is replaced.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;
        }

        private void CancelExistingOperations()
        {
            // Stops work that belongs to other components; the token alone does not reach them.
            _wizardManager.CancelSourceDetectionOperation();
            _schemaMatchingViewModel.CancelCurrentSourceSchemaOperation();
        }

        private SchemaMatching GetPredictedSchemaMatching(SchemaMatching schemaMatching, DetectionTypeData detectionTypeData)
        {
            // Returns null when there is no matching or no prediction for this type; otherwise it
            // matches the same source and target with the predicted mappings.
            if (!_predictedSchemaMatchingCache.ContainsKey(GetCacheKey(detectionTypeData)) || schemaMatching == null)
            {
                return null;
            }

            return _schemaMatchingProvider.MatchSchemas(schemaMatching.SourceSchema, schemaMatching.TargetSchema,
            _predictedSchemaMatchingCache[GetCacheKey(detectionTypeData)]);
        }

        private async Task DetectRecommendedType()
        {
            // Fetched only once per instance; a null result, a None type or a source from history
            // leaves it null, so the next Init asks again.
            if (RecommendedDetectionType != null)
            {
                return;
            }

            // Uses CancellationToken.None, so a new load does not cancel this request.
            var type = (await _detectionTypeProvider.GetRecommendedDetectionTypeAsync(_schemaProvider.Source.IndicateData, true, false, CancellationToken.None)).DetectionTypeData;
            if (type != null && type.DetectionType != DetectionType.None && !_context.IndicateData.IsFromHistory)
            {
                RecommendedDetectionType = EnsureRecommendedType(type.DetectionType)?.DetectionTypeInfo?.ToDetectionTypeData();

                if (RecommendedDetectionType != null)
                {
                    // Copies the universal subtype, which the view-model round trip does not
                    // carry.
                    RecommendedDetectionType.UniversalExtractorType = type.UniversalExtractorType;
                }
            }
        }

        private DetectionTypeViewModel EnsureRecommendedType(DetectionTypeData type)
        {
            // Returns null while no sections exist, which is the case when the panel is disabled.
            var matching = EnsureTypeExists(type);

            if (matching != null)
            {
                matching.IsRecommended = true;
            }

            return matching;
        }

        private DetectionTypeViewModel EnsureTypeExists(DetectionTypeData type)
        {
            if (Sections == null)
            {
                return null;
            }

            // Matched by Equals on the converted data, so a type that is already listed is not
            // added twice.
            var existing = Sections.SelectMany(s => s.DetectionTypeViewModels).FirstOrDefault(d => d.DetectionTypeInfo.ToDetectionTypeData().Equals(type));
            if (existing != null)
            {
                return existing;
            }

            // First throws when the provider has no section containing the type.
            var sectionWithType = _detectionTypeProvider.DetectionTypeSectionInfos.First(d => d.Contains(type));
            var detectionTypeInfo = sectionWithType.DetectionTypeInfos.First(d => d.AreEqual(type));
            var sectionViewModel = Sections.FirstOrDefault(s => s.SectionInfo.Equals(sectionWithType));

            if (sectionViewModel != null)
            {
                // Adds the type to an existing section view model, or builds a new section around
                // it below.
                return sectionViewModel.AddDetectionTypeInfo(detectionTypeInfo);
            }

            var newSection = new DetectionTypeSectionViewModel(sectionWithType, detectionTypeInfo.ToDetectionTypeData());
            Sections.Add(newSection);
            return newSection.DetectionTypeViewModels.First();
        }

        private SchemaElementMapping[] GetMappingFromSchemaMatching(SchemaMatching schemaMatching)
        {
            // Enabled mappings without a source element are dropped; all disabled mappings are
            // kept. Query is left unset in both.
            return schemaMatching.Mappings.Where(m => m.SourceElement != null).Select(mapping => ToSchemaElementMapping(mapping, false))
                .Concat(schemaMatching.DisabledMappings.Select(mapping => ToSchemaElementMapping(mapping, true))).ToArray();
        }

        private void AddExtractorToHistory(DetectionType detectionType)
        {
            var currentContext = _operationContextService.GetCurrentContext();
            var operationId = currentContext.OperationId;

            // A new operation id clears every other id, and the list is then replaced so that only
            // the latest type remains.
            if (!_detectionTypeHistory.TryGetValue(operationId, out var history))
            {
                history = new List<DetectionType>();
                _detectionTypeHistory.Clear();
                _detectionTypeHistory.Add(operationId, history);
            }

            _detectionTypeHistory[operationId] = new List<DetectionType>(1)
            {
                detectionType
            };
        }

        private static SchemaElementMapping ToSchemaElementMapping(SchemaMatchingElement mapping, bool isDisabled)
            => new()
            {
                Source = mapping.SourceElement?.GetIdentifier(),
                Transformation = mapping.SourceElement?.Transformation,
                Target = mapping.TargetElement?.GetIdentifier(),
                DateFormat = mapping.SourceElement?.DateFormat,
                IsDisabled = isDisabled
            };

        /// <summary>
        /// Schemas that share queries use the shared snapshot instead of per-type entries.
        /// </summary>
        private static bool CanShareQueries(Schema schema)
            => schema.IsUnstructured() || schema.DetectionTypeData.DetectionType.IsUniversalExtractor();

        private static bool CanGetMappingsByIdentifier(Schema schema)
            => schema.DetectionTypeData.DetectionType.IsUniversalExtractor();

        /// <summary>
        /// Example: type Universal with a null identifier gives "Universal:", because null
        /// interpolates as empty.
        /// </summary>
        private static string GetCacheKey(DetectionTypeData data) => $"{data.DetectionType}:{data.CustomModelIdentifier}";
    }
}
