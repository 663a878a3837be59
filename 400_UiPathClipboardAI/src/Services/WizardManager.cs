/*
 * Runs the copy-and-paste wizard. It picks a source or destination element, detects a schema for
 * it, matches the source schema to the destination schema and pastes the result. A WizardState is
 * exposed for the UI and changes as the flow moves on. A paste normally goes IndicateAsync →
 * IndicateElementAsync → CreateDetectionContextAsync → PerformDetectionAsync (DetectAsync) →
 * PerformPostDetectionAsync → PerformMatchingAsync → PerformExecutionAsync → ExecuteMatchingAsync.
 * A copy stops after detection. Work is cancelled through four token sources (source detection,
 * destination detection, post-detection, execution). Each one is cancelled and replaced rather
 * than reused. The last destination context is kept so a later "previous destination" paste can
 * reuse it. Shortcut, newsfeed and mapper events are wired in the constructor, and the toast
 * monitor used by Dispose is created in Initialize.
 */
using System.Linq;
using UiPath.ClipboardAI.Enums;
using System.IO;
using System.Threading;
using System.Windows;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.Services.CommandLine;
using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Exceptions;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Windows.Contracts;
using System;
using UiPath.Shared.Extensions;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.UIAutomationNext;
using UiPath.UIAutomationNext.API.Contracts;
using UiPath.UIAutomationNext.API.Enums;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Client.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Recorder.Enums;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Properties;

namespace UiPath.ClipboardAI.Services
{
    /// <summary>
    /// Besides driving the wizard, this instance passes itself as ISelectionCallback and
    /// IProgressCallback to the highlight, screen-selection and extract-data services. Those
    /// services then report selection and extraction progress back into SelectionStatus and State.
    /// </summary>
    internal class WizardManager : IWizardManager, IServiceInitializer, ISelectionCallback, IProgressCallback, IDisposable
    {
        private readonly IExecutionManager _executionManager;
        private readonly IWindowManager _windowManager;
        private readonly IDriverService _driverService;
        private readonly INodeValidationService _nodeValidationService;
        private readonly ITelemetryService _telemetryService;
        private readonly IExceptionService _exceptionService;
        private readonly IDispatcherService _dispatcherService;
        private readonly IIndicateElementService _indicateElementService;
        private readonly ISemaHttpClientBuilder _httpClientBuilder;
        private readonly IApplicationInteractionProvider _applicationInteractionProvider;
        private readonly IDetectionHighlightService _detectionHighlightService;
        private readonly IProcessService _processService;
        private readonly IActiveWindowProvider _activeWindowProvider;
        private readonly IActiveWindowDataService _activeWindowDataService;
        private readonly IUserSettingsProvider _userSettingsProvider;
        private readonly IUserIdService _userIdService;
        private readonly IClipboardAIVersionCache _clipboardAIVersionCache;
        private readonly IClipboardService _clipboardService;
        private readonly IExecutionHistoryProvider _executionHistoryProvider;
        private readonly IExportProjectService _exportService;
        private readonly ISchemaMatchingProvider _schemaMatchingProvider;
        private readonly IDetectionTypeProvider _detectionTypeProvider;
        private readonly ISchemaProvider _schemaProvider;
        private readonly INewsfeedProvider _newsfeedProvider;
        private readonly IShortcutsProvider _shortcutsProvider;
        private readonly IExtractDataService _extractDataService;
        private readonly IAutoUpdateManager _autoUpdateManager;
        private readonly IUserConsumptionManager _userConsumptionManager;
        private readonly IIndicatedDataService _indicatedDataService;
        private readonly ISessionCacheService _sessionCacheService;
        private readonly ISchemaDetectionService _schemaDetectionService;
        private readonly IDocumentIdentifierProvider _documentIdentifierProvider;
        private readonly IWindowsToastNotificationMonitorBuilder _windowsToastNotificationMonitorBuilder;
        private readonly IUIAIntegrationContextService _uiaIntegrationContextService;
        private readonly ISchemaHistoryProvider _schemaHistoryProvider;
        private readonly IWindowAttachService _attachNodeService;
        private readonly IOperationModeService _operationModeService;

        /// <summary>
        /// Read once in the constructor. Later changes to the configuration service are not seen by
        /// this instance.
        /// </summary>
        private readonly Semantic.Activities.Models.Config _config;

        /// <summary>
        /// Created in Initialize and unsubscribed in Dispose, so Dispose expects Initialize to have
        /// run first.
        /// </summary>
        private IWindowsToastNotificationMonitor? _windowsToastNotificationMonitor;

        /// <summary>
        /// The pending element-selection task. CancelIndicateAsync awaits it after raising
        /// CancelRequested, then clears it.
        /// </summary>
        private Task<IndicateElementData?>? _indicateTask;
        /// <summary>
        /// Non-null only while highlights are on screen. ShowHighlightsAsync uses it to allow a
        /// single highlight session at a time, and CancelHighlightsAsync waits on it.
        /// </summary>
        private Task? _showHighlightsTask;

        /// <summary>
        /// Each source/token pair is replaced together by a Reset*CancellationToken method. The
        /// stored token is the one current callers capture, so taking a copy before a reset ties a
        /// caller to the old scope.
        /// </summary>
        private CancellationTokenSource? _postDetectionCancellationTokenSource;
        private CancellationToken _postDetectionCancellationToken;

        private CancellationTokenSource? _executionCancellationTokenSource;
        private CancellationToken _executionCancellationToken;

        private CancellationTokenSource? _sourceDetectionCancellationTokenSource;
        private CancellationToken _sourceDetectionCancellationToken;

        private CancellationTokenSource? _destinationDetectionCancellationTokenSource;
        private CancellationToken _destinationDetectionCancellationToken;

        /// <summary>
        /// Incremented at the start of each DetectAsync call. Only the call whose id is still the
        /// latest resets it to zero and restores the highlight flag.
        /// </summary>
        private int _applyOperationId;
        /// <summary>
        /// The destination context produced by the last destination detection. It is used to
        /// re-target or reuse the same destination when a request asks for the previous
        /// destination.
        /// </summary>
        private ISchemaContext? _destinationSchemaContext;

        private ISingleInstanceApp? _app;
        private WizardState _state;
        private SelectionStatus _selectionStatus;
        /// <summary>
        /// Set from the command-line CopyAs value in Initialize. When it is not None, source
        /// classification is skipped and this type is used instead.
        /// </summary>
        private DetectionType _forcedDetectionType;
        private bool _isIndicatingSource;
        private bool _enableHighlights;
        private bool _enableShowHighlights;
        /// <summary>
        /// The highlight setting saved by ResetEnableShowHighlights. DetectAsync puts
        /// EnableShowHighlights back to it when the latest detection finishes.
        /// </summary>
        private bool _initialEnableShowHighlights;
        private bool _canExecuteFixInMapper;
        /// <summary>
        /// True only for the duration of an IndicateAsync call whose request uses the previous
        /// destination. Destination detection and history-based matching read it.
        /// </summary>
        private bool _isExecutingPreviousDestination;

        public WizardManager(
            ISchemaProvider schemaProvider,
            IExecutionManager executionManager,
            INodeValidationService nodeValidationService,
            INewsfeedProvider newsfeedProvider,
            IShortcutsProvider shortcutsProvider,
            IWindowManager windowManager,
            ISchemaMatchingProvider schemaMatchingProvider,
            ITelemetryService telemetryService,
            IExceptionService exceptionService,
            ISemaHttpClientBuilder httpClientBuilder,
            IIndicateElementService indicateElementService,
            IDriverService driverService,
            IApplicationInteractionProvider applicationInteractionProvider,
            IDispatcherService dispatcherService,
            IActiveWindowProvider activeWindowProvider,
            IActiveWindowDataService activeWindowDataService,
            IConfigService configService,
            IUserSettingsProvider userSettingsProvider,
            IDetectionHighlightService detectionHighlightService,
            IClipboardService clipboardService,
            IClipboardAIVersionCache clipboardAIVersionCache,
            IProcessService processService,
            IUserIdService userIdService,
            IExtractDataService extractDataService,
            IExportProjectService exportService,
            IExecutionHistoryProvider executionHistoryProvider,
            IDetectionTypeProvider detectionTypeProvider,
            IAutoUpdateManager autoUpdateManager,
            IUserConsumptionManager userConsumptionManager,
            IIndicatedDataService indicatedDataService,
            ISessionCacheService sessionCacheService,
            ISchemaDetectionService schemaDetectionService,
            IDocumentIdentifierProvider documentIdentifierProvider,
            IWindowsToastNotificationMonitorBuilder windowsToastNotificationMonitorBuilder,
            IUIAIntegrationContextService uiaIntegrationContextService,
            ISchemaHistoryProvider schemaHistoryProvider,
            IWindowAttachService attachNodeService,
            IOperationModeService operationModeService)
        {
            _telemetryService = telemetryService;
            _exceptionService = exceptionService;
            _nodeValidationService = nodeValidationService;
            _httpClientBuilder = httpClientBuilder;
            _indicateElementService = indicateElementService;
            _applicationInteractionProvider = applicationInteractionProvider;
            _dispatcherService = dispatcherService;
            _detectionHighlightService = detectionHighlightService;
            _processService = processService;
            _driverService = driverService;
            _activeWindowProvider = activeWindowProvider;
            _activeWindowDataService = activeWindowDataService;
            _userSettingsProvider = userSettingsProvider;
            _userIdService = userIdService;
            _clipboardAIVersionCache = clipboardAIVersionCache;
            _clipboardService = clipboardService;
            _exportService = exportService;
            _executionHistoryProvider = executionHistoryProvider;
            _detectionTypeProvider = detectionTypeProvider;
            _schemaProvider = schemaProvider;
            _extractDataService = extractDataService;
            _autoUpdateManager = autoUpdateManager;
            _userConsumptionManager = userConsumptionManager;
            _indicatedDataService = indicatedDataService;
            _sessionCacheService = sessionCacheService;
            _schemaDetectionService = schemaDetectionService;
            _documentIdentifierProvider = documentIdentifierProvider;
            _windowsToastNotificationMonitorBuilder = windowsToastNotificationMonitorBuilder;
            _uiaIntegrationContextService = uiaIntegrationContextService;
            _schemaHistoryProvider = schemaHistoryProvider;
            _attachNodeService = attachNodeService;
            _operationModeService = operationModeService;

            // The configuration is taken once here, and the highlight default and feature flags
            // below all read from this snapshot.
            _config = configService.Get();

            _windowManager = windowManager;
            _executionManager = executionManager;

            _newsfeedProvider = newsfeedProvider;
            // These three handlers are attached for the lifetime of the instance. Dispose only
            // detaches the toast monitor handler.
            _newsfeedProvider.ApplicationExitRequested += OnApplicationExitRequested;

            _shortcutsProvider = shortcutsProvider;
            _shortcutsProvider.ShortcutActivated += OnShortcutRequested;

            _schemaMatchingProvider = schemaMatchingProvider;
            _schemaMatchingProvider.MapperShown += OnMapperIsShown;

            EnableShowHighlights = _config.Settings.Highlights.Enabled;
            State = WizardState.Idle;

            // Each token source starts as null. Resetting here creates a real
            // CancellationTokenSource for each scope, so later captures get a cancellable token
            // rather than a default one.
            ResetSourceDetectionCancellationToken();
            ResetDestinationDetectionCancellationToken();
            ResetPostDetectionCancellationToken();
            ResetExecutionCancellationToken();
        }

        public event EventHandler? CancelRequested;
        public event EventHandler? StateChanged;
        public event EventHandler? SelectionStatusChanged;
        public event EventHandler? IsIndicatingSourceChanged;

        public event EventHandler? CanExportChanged;
        public event EventHandler? CanExecuteFixInMapperChanged;
        public event EventHandler? EnableShowHighlightsChanged;

        public event EventHandler<MessageEventArgs>? ClassificationFailed;
        public event EventHandler<MessageEventArgs>? CopyCompleted;
        public event EventHandler? ExecutionDone;

        #region Properties
        /// <summary>
        /// The setter raises StateChanged only when the value really changes. Every state change
        /// also toggles whether the newsfeed may show news.
        /// </summary>
        public WizardState State
        {
            get => _state;
            private set
            {
                if (_state == value)
                {
                    return;
                }

                _state = value;
                OnStateChanged();
            }
        }

        public SelectionStatus SelectionStatus
        {
            get => _selectionStatus;
            set
            {
                if (_selectionStatus == value)
                {
                    return;
                }

                _selectionStatus = value;
                SelectionStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsIndicatingSource
        {
            get => _isIndicatingSource;
            private set
            {
                if (_isIndicatingSource == value)
                {
                    return;
                }

                _isIndicatingSource = value;
                IsIndicatingSourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// There is no equality check. Every assignment, even of the same value, starts a
        /// fire-and-forget attempt to show highlights when showing them is enabled.
        /// </summary>
        public bool EnableHighlights
        {
            get => _enableHighlights;
            set
            {
                _enableHighlights = value;
                EnsureShowHighlightsIfRequired().DoNotAwait();
            }
        }

        /// <summary>
        /// When the value changes, listeners are told and highlights are shown or cancelled to
        /// match. When the same value is assigned again, it only retries showing highlights, which
        /// does nothing while EnableShowHighlights is false.
        /// </summary>
        public bool EnableShowHighlights
        {
            get => _enableShowHighlights;
            set
            {
                if (_enableShowHighlights != value)
                {
                    _enableShowHighlights = value;
                    EnableShowHighlightsChanged?.Invoke(this, EventArgs.Empty);
                    OnEnableHighlightsChangedAsync().DoNotAwait();
                }
                else
                {
                    EnsureShowHighlightsIfRequired().DoNotAwait();
                }
            }
        }

        public bool IsExportSupported => _config.Settings.Export.Enabled;

        /// <summary>
        /// The change event is raised on every assignment, including when the value stays the same.
        /// </summary>
        public bool CanExecuteFixInMapper
        {
            get => _canExecuteFixInMapper;
            private set
            {
                _canExecuteFixInMapper = value;
                CanExecuteFixInMapperChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Export needs both the configuration switch and the export service to report something to
        /// export. AddHistory and ClearHistory raise CanExportChanged because the history feeds
        /// that second condition.
        /// </summary>
        public bool CanExport => IsExportSupported && _exportService.CanExport;

        public bool CanOpenHelp => !string.IsNullOrWhiteSpace(_config.Settings.TutorialLink);

        /// <summary>
        /// A wizard waiting in Indicating with its selection already Closed counts as busy. For
        /// example, State Indicating with SelectionStatus Live gives IsIndicating true and IsBusy
        /// false, while the same state with Closed gives IsBusy true.
        /// </summary>
        public bool IsBusy => State != WizardState.Idle && !IsIndicating;

        public bool IsIndicating => State == WizardState.Indicating && SelectionStatus != SelectionStatus.Closed;

        /// <summary>
        /// When the document-type picker is disabled, a source that fails to detect or comes back
        /// empty does not raise a visible error. The completion steps then report success so the
        /// flow can continue.
        /// </summary>
        public bool AllowEmptySource => !_config.Settings.EnableDocTypePicker;

        #endregion

        /// <summary>
        /// Runs on the dispatcher. It moves to Extracting only from ConfiguringExtraction, so a
        /// notification arriving in any other state leaves State unchanged.
        /// </summary>
        Task IProgressCallback.NotifyExtractionStarted(IUiNodeX? node)
        {
            return _dispatcherService.Invoke(() =>
            {
                if (State == WizardState.ConfiguringExtraction)
                {
                    State = WizardState.Extracting;
                }

                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// The reverse of the start notification. It only leaves Extracting, returning to
        /// Indicating so the wizard waits for the next selection.
        /// </summary>
        Task IProgressCallback.NotifyExtractionStopped()
        {
            return _dispatcherService.Invoke(() =>
            {
                if (State == WizardState.Extracting)
                {
                    State = WizardState.Indicating;
                }

                return Task.CompletedTask;
            });
        }

        IToolbarWindow ISelectionCallback.Window => _windowManager.GetToolbarWindow();

        /// <summary>
        /// Screen selection reports that the user has started selecting. Making SelectionStatus
        /// Live is what makes IsIndicating true while State is Indicating.
        /// </summary>
        void ISelectionCallback.NotifySelectionStarted()
        {
            SelectionStatus = SelectionStatus.Live;
        }

        /// <summary>
        /// Stores the app so OnApplicationExitRequested can force an exit later. It also sends the
        /// install or update telemetry, reads the forced detection type and starts the toast
        /// monitor used by Dispose.
        /// </summary>
        public void Initialize(ServiceInitializerContext context)
        {
            _app = context.App;

            SendInstallEvent();

            // A CopyAs value that does not parse as a DetectionType leaves the forced type
            // unchanged.
            if (Enum.TryParse<DetectionType>(context.CommandLine.Data.CopyAs, out var detectionType))
            {
                _forcedDetectionType = detectionType;
            }

            _windowsToastNotificationMonitor = _windowsToastNotificationMonitorBuilder.CreateMonitor();
            _windowsToastNotificationMonitor.Activated += OnToastNotificationActivated;

            _httpClientBuilder.SetBuildVersion(AppSettings.BuildVersion);
        }

        /// <summary>
        /// Only acts when the command line names both a copy file (CSV or JSON) and a paste file
        /// (CSV or JSON). With just one side given, nothing happens.
        /// </summary>
        public void HandleCommandLine(ICommandLineDataProvider commandLine)
        {
            if ((!commandLine.Data.CopyFromCsvPath.IsNullOrEmpty() || !commandLine.Data.CopyFromJsonPath.IsNullOrEmpty()) && (!commandLine.Data.PasteToCsvPath.IsNullOrEmpty() || !commandLine.Data.PasteToJsonPath.IsNullOrEmpty()))
            {
                _schemaMatchingProvider.RequestMapper();

                ResetPostDetectionCancellationToken();

                try
                {
                    State = WizardState.Matching;

                    // Matching is started without being awaited. The finally block therefore sets
                    // State back to Idle as soon as the matching task has been started, not when
                    // matching completes.
                    PerformMatchingAsync(_postDetectionCancellationToken).DoNotAwait();
                }
                finally
                {
                    State = WizardState.Idle;
                }
            }
        }

        public void ShowSettingsWindow(int settingsTab = 0)
        {
            _windowManager.ShowSettingsWindow(settingsTab);
        }

        /// <summary>
        /// Opens the UiPath\Logs folder under the user's local application data. The folder path is
        /// handed to the process service to open.
        /// </summary>
        public void OpenLogs()
        {
            var localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var logsPath = Path.Combine(localAppData, "UiPath", "Logs");
            _processService.LaunchProcess(logsPath, null);
        }

        public void CopyCurrentSessionInfo()
        {
            // Builds five lines: user id, session id, operation id, destination id and application
            // version, separated by the platform newline. The text goes onto the clipboard.
            var sessionInfo = $"UserId: {_userIdService.GetId()}{Environment.NewLine}" +
                              $"SessionId: {_httpClientBuilder.GetSessionId()}{Environment.NewLine}" +
                              $"OperationId: {_httpClientBuilder.GetOperationId()}{Environment.NewLine}" +
                              $"DestinationId: {_httpClientBuilder.GetDestinationId()}{Environment.NewLine}" +
                              $"Version: {ApplicationStartupData.FromCurrentProcess().Version}";

            var data = new ClipboardData
            {
                Text = sessionInfo
            };

            _clipboardService.SetData(data);
        }

        /// <summary>
        /// State is set to Exporting before the folder dialog opens. The finally block returns
        /// State to Idle on every path, including when export is not allowed or the dialog is
        /// cancelled with an empty path.
        /// </summary>
        public async Task ExportAsync()
        {
            try
            {
                if (!CanExport)
                {
                    return;
                }

                State = WizardState.Exporting;

                var path = _windowManager.ShowSelectFolderWindow();
                if (string.IsNullOrWhiteSpace(path))
                {
                    return;
                }

                await _exportService.ExportAsync(path);
            }
            finally
            {
                State = WizardState.Idle;
            }
        }

        /// <summary>
        /// Cancelling first replaces the source-detection token. The token captured on the next
        /// line is therefore the new one, and any detection that was still running under the old
        /// token stops.
        /// </summary>
        public async Task<bool> DetectSourceAsync(DetectionContext context, DetectionOptions options)
        {
            try
            {
                State = WizardState.Detecting;

                CancelSourceDetectionOperation();
                var token = _sourceDetectionCancellationToken;

                return await DetectSourceInternalAsync(context, options, token);
            }
            finally
            {
                State = WizardState.Idle;
            }
        }

        /// <summary>
        /// Does nothing when no tutorial link is configured. Otherwise the parameter picks which
        /// tutorial link is opened.
        /// </summary>
        public void OpenHelp(string parameter)
        {
            if (!CanOpenHelp)
            {
                return;
            }

            var link = GetLink(parameter);
            _processService.LaunchProcess(link, null);
        }

        /// <summary>
        /// Main entry point for a copy or paste. It selects the element, classifies it and detects
        /// its schema. For a source it stops there, either returning success or opening the manual
        /// detection window. For a destination it goes on to post-detection, matching and
        /// execution. Failures come back as a failed IIndicateOperation with a status code rather
        /// than as exceptions, except for a null request.
        /// </summary>
        public async Task<IIndicateOperation> IndicateAsync(IndicateRequest request)
        {
            // The source context is captured before anything runs. The finally block compares it
            // with the current source: if the source is unchanged the telemetry operation is
            // reverted, otherwise it is confirmed.
            var operation = _schemaProvider.Source;

            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // A new indicate is only accepted from Idle. Any other state returns InvalidState
            // without touching tokens or caches.
            if (State != WizardState.Idle)
            {
                return IndicateOperation.Fail(string.Empty, IndicateOperationStatusCode.InvalidState);
            }

            // The session cache is kept only when re-pasting to the previous destination. Every
            // other request starts from an empty cache.
            if (request.Mode != IndicateMode.PreviousDestination)
            {
                _sessionCacheService.Clear();
            }

            CanExecuteFixInMapper = false;
            _telemetryService.ResetDestinationId();

            CancellationToken token;
            string? operationId;

            // A source indicate starts a fresh source-detection scope. It clears execution
            // history, drops the cached source schema and withdraws any pending mapper request, so
            // nothing from the previous copy leaks into the new one.
            if (request.IsSource)
            {
                IsIndicatingSource = true;
                ResetSourceDetectionCancellationToken();
                token = _sourceDetectionCancellationToken;

                ClearHistory();
                _schemaProvider.ResetSourceSchemaCache();
                _schemaMatchingProvider.CancelMapperRequest();
            }
            else
            {
                IsIndicatingSource = false;
                ResetDestinationDetectionCancellationToken();
                token = _destinationDetectionCancellationToken;

                // With the "always show data mapper" setting on and the UI not disabled, every
                // paste asks for the mapper up front.
                if (_userSettingsProvider.UserSettings.AlwaysShowDataMapper && !_operationModeService.IsUIDisabled)
                {
                    _schemaMatchingProvider.RequestMapper();
                }
            }

            var showedManualSchemaDetection = false;
            // Read before the consumption check so even early failures carry an id. For a source
            // it is read again after StartOperationAsync, so the returned id is the one current
            // after the operation is started.
            operationId = _httpClientBuilder.GetOperationId();

            try
            {
                _isExecutingPreviousDestination = request.UsePreviousDestination();

                // The first state depends on the mode: extract-data starts in
                // ConfiguringExtraction, history paste in PasteFromHistory, and everything else in
                // Indicating.
                State = request.IsExtractData() ? WizardState.ConfiguringExtraction : request.IsFromHistory() ? WizardState.PasteFromHistory : WizardState.Indicating;

                if (request.IsSource)
                {
                    // A source starts a consumption operation, while a destination only checks
                    // that consuming is still allowed. The source failure reports an empty
                    // operation id because the new id has not been read yet.
                    var canConsume = await _userConsumptionManager.StartOperationAsync(token);
                    token.ThrowIfCancellationRequested();

                    if (!canConsume)
                    {
                        return IndicateOperation.Fail(string.Empty, IndicateOperationStatusCode.ConsumptionLimitReached);
                    }
                    operationId = _httpClientBuilder.GetOperationId();
                }
                else
                {
                    var canConsume = await _userConsumptionManager.CanConsumeAsync(token);
                    token.ThrowIfCancellationRequested();

                    if (!canConsume)
                    {
                        return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.ConsumptionLimitReached);
                    }
                }

                var startTime = DateTime.UtcNow;
                var elementDataResult = await IndicateElementAsync(request, token);
                token.ThrowIfCancellationRequested();

                // Only multi-page requests with a non-blank range are validated. Excel ranges are
                // parsed into a sheet address. Any other range is parsed as a page range and must
                // fit the element's pages.
                if (request.Mode is MultiPageIndicateMode multiPageMode && !multiPageMode.Range.IsNullOrWhiteSpace())
                {
                    var range = multiPageMode.Range;
                    var rangeType = multiPageMode.RangeType;
                    if (rangeType.Equals(RangeType.Excel))
                    {
                        var excelRangeAddress = default(SheetRangeAddress);
                        if (!SheetRangeAddress.TryParse(range, ref excelRangeAddress))
                        {
                            return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.InvalidCommand, UiPath_UIAutomationNext.InvalidExcelRange);
                        }

                        elementDataResult!.ExcelRangeAddress = excelRangeAddress;
                    }
                    else
                    {
                        if (!FilePageRange.TryParse(range, out var filePageRange))
                        {
                            return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.InvalidCommand, UiPath_UIAutomationNext.RangeValidationMessage);
                        }

                        // Page numbers are zero-based. The range must satisfy 0 <= StartPage <=
                        // EndPage <= FilePageMaxCount - 1. With 5 pages, StartPage 1 and EndPage 4
                        // pass, while EndPage 5 or StartPage 3 with EndPage 2 fail, and the
                        // message shows the page count.
                        if (filePageRange!.StartPage > filePageRange.EndPage || filePageRange.StartPage < 0 || filePageRange.EndPage > elementDataResult!.FilePageMaxCount - 1)
                        {
                            return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.InvalidCommand,
                                string.Format(UiPath_UIAutomationNext.InvalidPageRange, elementDataResult.FilePageMaxCount));
                        }

                        elementDataResult.FilePageRange = filePageRange;
                    }
                }

                if (elementDataResult != null)
                {
                    // Once an element is selected, the state moves to Detecting, or stays
                    // PasteFromHistory for history pastes. A null element falls through to the
                    // InvalidElement result at the end.
                    State = request.IsFromHistory() ? WizardState.PasteFromHistory : WizardState.Detecting;

                    if (!request.IsSource)
                    {
                        _telemetryService.AddNewDestinationId(elementDataResult.Id);
                    }

                    _telemetryService.SendIndicateElementEvent(request.IsSource, startTime, DateTime.UtcNow);

                    var detectionTypeResult = await CreateDetectionContextAsync(elementDataResult, request.IsSource, token);
                    if (detectionTypeResult == null)
                    {
                        return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.UnexpectedError);
                    }

                    token.ThrowIfCancellationRequested();

                    // Some detection types need prerequisites before detecting. When they are
                    // missing, the message from that check is passed back with NoPrerequisites.
                    var prerequisitesResponse = await _schemaDetectionService.EnsureDetectionPrerequisitesAsync(elementDataResult, detectionTypeResult.DetectionTypeData.DetectionType, token);
                    if (!prerequisitesResponse.IsSuccess)
                    {
                        return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.NoPrerequisites, prerequisitesResponse.Message);
                    }

                    // Background detection applies only to a source when the document-type picker
                    // is disabled and the detected type does not need blocking. For example, a
                    // source with the picker enabled always gets Blocking mode.
                    var showManualSchemaDetection = !_config.Settings.EnableDocTypePicker && request.IsSource && !detectionTypeResult.DetectionTypeData.DetectionType.RequiresBlockingWhileDetection();
                    
                    var options = new DetectionOptions
                    {
                        Mode = showManualSchemaDetection ? DetectionMode.Background : DetectionMode.Blocking,
                        CancellationMode = DetectionCancellationMode.Restore
                    };

                    // A new post-detection scope starts here. The token is captured now so the
                    // linked token built later for a destination covers this same scope.
                    ResetPostDetectionCancellationToken();
                    var postDetectionToken = _postDetectionCancellationToken;

                    // Requires blocking detection because of user interaction
                    if (detectionTypeResult.IsSource && options.Mode == DetectionMode.Blocking && _config.Settings.EnableDocTypePicker)
                    {
                        // Marking this keeps the finally block from setting Idle. The wizard stays
                        // in its current state while the detection-type window is open, and
                        // closing it is handled by CloseManualSchemaDetectionAsync.
                        showedManualSchemaDetection = true;

                        _telemetryService.SendIndicatedElementInfoEvent(new IndicatedElementTelemetryInfo
                        {
                            IsSource = detectionTypeResult.IsSource,
                            IsBackground = options.Mode == DetectionMode.Background
                        });

                        ShowManualSchemaDetection(detectionTypeResult);
                        return IndicateOperation.Success(operationId);
                    }

                    // Here we can continue to background and then use post detection method
                    var detectionResult = await PerformDetectionAsync(detectionTypeResult, options, token);
                    if (!detectionResult)
                    {
                        token.ThrowIfCancellationRequested();
                        return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.UnsupportedApplication);
                    }

                    // Future exceptions go to background threads
                    token.ThrowIfCancellationRequested();

                    // A source stops here with success. The copy-completed message is skipped for
                    // a fallback type, because CreateDetectionContextAsync has already raised
                    // ClassificationFailed for it.
                    if (detectionTypeResult.IsSource)
                    {
                        if (!detectionTypeResult.IsDetectionTypeFallback)
                        {
                            NotifyCopyOperationCompleted(detectionTypeResult);
                        }

                        return IndicateOperation.Success(operationId);
                    }

                    // For a destination, post-detection and matching watch both the destination
                    // token and the post-detection token. Cancelling either one stops them.
                    token = CancellationTokenSource.CreateLinkedTokenSource(token, postDetectionToken).Token;
                    var postDetectionResult = await PerformPostDetectionAsync(false, token);

                    if (!postDetectionResult)
                    {
                        token.ThrowIfCancellationRequested();
                        return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.UnsupportedApplication);
                    }

                    // Future exceptions go to background threads
                    token.ThrowIfCancellationRequested();

                    State = WizardState.Matching;
                    var matchingResult = await PerformMatchingAsync(token);

                    token.ThrowIfCancellationRequested();

                    // When the mapper asks the user to confirm, the wizard returns an operation
                    // that completes with the mapper. Nothing is executed here.
                    if (matchingResult?.IsUserConfirmationRequested == true)
                    {
                        var operation1 = _schemaMatchingProvider.GetMapperOperation();
                        return operation1 != null ? AsyncIndicateOperation.Create(operationId, operation1) : IndicateOperation.Fail(operationId, IndicateOperationStatusCode.UnexpectedError);
                    }

                    State = WizardState.Idle;

                    // The comparison is true both when matching returned null and when it
                    // predicted no mappings. Either case ends with NoPossibleMappings.
                    if (matchingResult?.Predicted.Mappings.IsNullOrEmpty() != false)
                    {
                        return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.NoPossibleMappings);
                    }

                    var executionResult = await PerformExecutionAsync(matchingResult.Predicted);
                    token.ThrowIfCancellationRequested();

                    // Only an execution result whose status is Success counts as success. A null
                    // result maps to ExecutionFailure, and any other status is converted to its
                    // matching indicate status code.
                    return executionResult is not { StatusCode: SchemaMatchingExecutionStatusCode.Success }
                        ? IndicateOperation.Fail(operationId, executionResult?.StatusCode.ToIndicateOperationStatusCode() ?? IndicateOperationStatusCode.ExecutionFailure)
                        : IndicateOperation.Success(operationId, executionResult);
                }

                return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.InvalidElement);
            }
            catch (ActiveWindowValidationException exception)
            {
                _exceptionService.ProcessException(exception, false);
                return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.InvalidActiveWindow);
            }
            catch (OperationCanceledException)
            {
                // A cancelled destination paste with the mapper open is not treated as a failure.
                // The caller gets the mapper's operation so it can wait for the user there.
                if (token.IsCancellationRequested && !request.IsSource)
                {
                    var operation1 = _schemaMatchingProvider.GetMapperOperation();
                    if (operation1 is not null)
                    {
                        return AsyncIndicateOperation.Create(operationId, operation1);
                    }
                }

                return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.InvalidElement);
            }
            catch (Exception exception)
            {
                // If the token was not cancelled, the error is not part of a cancellation. The
                // wizard is returned to Idle and the mapper window is closed before the error is
                // shown.
                if (!token.IsCancellationRequested)
                {
                    State = WizardState.Idle;
                    CancelMapper();
                }

                _exceptionService.ProcessException(exception, true);

                return IndicateOperation.Fail(operationId, IndicateOperationStatusCode.UnexpectedError, exception.Message);
            }
            finally
            {
                _isExecutingPreviousDestination = false;

                // The state is forced back to Idle unless the manual detection window was opened,
                // the token was cancelled, or the mapper has moved the wizard to ManualMapping.
                if (!showedManualSchemaDetection && !token.IsCancellationRequested && State != WizardState.ManualMapping)
                {
                    State = WizardState.Idle;
                }

                if (request.IsSource)
                {
                    if (operation == _schemaProvider.Source)
                    {
                        _telemetryService.RevertOperation();
                    }
                    else
                    {
                        _telemetryService.ConfirmOperation();
                    }
                }
            }
        }

        /// <summary>
        /// Source-only variant that also matches against the current destination. A cached source
        /// schema for the same type and page range is reused before any new detection is run.
        /// </summary>
        public async Task<SchemaMatchingResult?> DetectSourceAndMatchAsync(DetectionContext context, DetectionOptions options)
        {
            if (!context.IsSource)
            {
                throw new InvalidOperationException();
            }

            // A new post-detection scope is started before source detection is cancelled and its
            // token captured. Both tokens then belong to this call.
            ResetPostDetectionCancellationToken();
            var postDetectionToken = _postDetectionCancellationToken;
            CancelSourceDetectionOperation();

            var token = _sourceDetectionCancellationToken;

            try
            {
                // While the mapper is open the state stays ManualMapping. This keeps the mapper's
                // state from being overwritten during re-detection.
                if (State != WizardState.ManualMapping)
                {
                    State = WizardState.Detecting;
                }

                _schemaProvider.LoadSourceSchemaFromCache(context.DetectionTypeData, context.IndicateData.FilePageRange);

                // Detection only runs when the cache gave no source schema. A failed detection
                // ends the call with null.
                if (_schemaProvider.SourceSchema is null && !await PerformDetectionAsync(context, options, token))
                {
                    return null;
                }

                token = CancellationTokenSource.CreateLinkedTokenSource(token, postDetectionToken).Token;
                if (token.IsCancellationRequested)
                {
                    return null;
                }

                // Post-detection with detectingSource true skips the user-classification
                // re-detection, which only runs for destination-driven pastes.
                var postDetectionResult = await PerformPostDetectionAsync(true, token);
                if (!postDetectionResult)
                {
                    return null;
                }

                if (token.IsCancellationRequested)
                {
                    return null;
                }

                if (State != WizardState.ManualMapping)
                {
                    State = WizardState.Matching;
                }

                var result = await PerformMatchingAsync(token);
                return result;
            }
            finally
            {
                if (!token.IsCancellationRequested && State != WizardState.ManualMapping)
                {
                    State = WizardState.Idle;
                }
            }
        }

        /// <summary>
        /// Called with the user's chosen matching, or with null when the mapper was cancelled. A
        /// non-null matching is executed, and null cancels the whole operation.
        /// </summary>
        public async Task<SchemaMatchingExecutionResult?> ExecuteAsync(SchemaMatching? matching)
        {
            // While the execution manager is waiting for a matching between rows of a multi-row
            // paste, the matching is handed back to it. Success is reported at once with the
            // full-schema flag set to false.
            if (_executionManager.State == ExecutionState.Matching)
            {
                State = WizardState.Executing;
                _executionManager.ContinueMultiRowExecution(matching);
                return SchemaMatchingExecutionResult.Success(matching, false);
            }

            // A null matching means the user gave up. The destination schema is dropped only when
            // the configuration asks for that.
            if (matching is null && _config.Settings.ResetDestinationOnCancel)
            {
                _schemaProvider.ResetDestinationSchema();
            }
            _windowManager.EnsureVisibleToolbarWindow();


            if (matching is not null)
            {
                return await PerformExecutionAsync(matching);
            }

            CancelCurrentOperation();

            return SchemaMatchingExecutionResult.Fail(SchemaMatchingExecutionStatusCode.Cancelled);
        }

        /// <summary>
        /// Replacing each token source cancels every running detection, post-detection and
        /// execution. The execution manager is then resumed, the destination schema dropped and the
        /// state set to Idle.
        /// </summary>
        public void CancelCurrentOperation()
        {
            CancelSourceDetectionOperation();
            CancelDestinationDetectionOperation();
            ResetPostDetectionCancellationToken();
            ResetExecutionCancellationToken();

            _executionManager.Resume();
            _schemaProvider.ResetDestinationSchema();

            State = WizardState.Idle;
        }

        /// <summary>
        /// Besides replacing the token, a source context that is still loading in the background is
        /// cancelled directly, because its load was not started with the new token.
        /// </summary>
        public void CancelSourceDetectionOperation()
        {
            ResetSourceDetectionCancellationToken();

            if (_schemaProvider.Source is IAsyncSchemaContext { IsLoaded: false } source)
            {
                source.Cancel();
            }
        }

        /// <summary>
        /// Highlights are always closed. Only when the window closes with no type chosen is the
        /// whole operation cancelled and the source schema dropped; choosing a type keeps it.
        /// </summary>
        public async Task CloseManualSchemaDetectionAsync(DetectionTypeData detectionType)
        {
            await CancelHighlightsAsync();

            if(detectionType.DetectionType != DetectionType.None)
            {
                return;
            }

            CancelCurrentOperation();
            _schemaProvider.ResetSourceSchema();
        }

        /// <summary>
        /// Listeners of CancelRequested stop the selection in progress, then the indicate task is
        /// awaited. The field is cleared even if the awaited task throws, and the exception reaches
        /// the caller.
        /// </summary>
        public async Task CancelIndicateAsync()
        {
            if (_indicateTask == null)
            {
                return;
            }

            CancelRequested?.Invoke(this, EventArgs.Empty);

            try
            {
                await _indicateTask;
            }
            finally
            {
                _indicateTask = null;
            }
        }

        /// <summary>
        /// The mapper is requested before re-indicating the previous destination, so that the paste
        /// goes through the mapper. Telemetry is sent after the indicate completes.
        /// </summary>
        public async Task FixInMapper()
        {
            _schemaMatchingProvider.RequestMapper();
            await IndicateAsync(new IndicateRequest { IsSource = false, Mode = IndicateMode.PreviousDestination });

            _telemetryService.SendExecuteOperationAsync(ExecuteOperationAction.FixInMapper, ExecuteOperationSource.Ui).DoNotAwait();
        }

        public void OpenMapper()
        {
            _schemaMatchingProvider.RequestMapperImmediate();
            _telemetryService.SendExecuteOperationAsync(ExecuteOperationAction.OpenMapper, ExecuteOperationSource.Ui).DoNotAwait();
        }

        /// <summary>
        /// Re-detects the current source over a new page range. The range is written into the
        /// existing indicate data in place. The screenshot is kept for list extractors and
        /// refreshed for all other types.
        /// </summary>
        public async Task ChangeSourceRangeAsync(FilePageRange filePageRange)
        {
            if (_schemaProvider.Source == null)
            {
                throw new InvalidOperationException();
            }

            var element = _schemaProvider.Source.IndicateData;
            element.FilePageRange = filePageRange;

            var detectionTypeResult = new DetectionContext(element, _schemaProvider.Source.DetectionTypeData, true);
            var isListExtractor = detectionTypeResult.DetectionTypeData.DetectionType == DetectionType.ListExtractor;
            var options = new DetectionOptions { ScreenshotMode = isListExtractor ? DetectionScreenshotMode.Keep : DetectionScreenshotMode.Refresh };

            CancelSourceDetectionOperation();
            var token = _sourceDetectionCancellationToken;

            await PerformDetectionAsync(detectionTypeResult, options, token);
        }

        /// <summary>
        /// Both statements assume Initialize has created the toast monitor.
        /// </summary>
        public void Dispose()
        {
            _windowsToastNotificationMonitor!.Activated -= OnToastNotificationActivated;
            _windowsToastNotificationMonitor!.Dispose();
        }

        /// <summary>
        /// On first run an install event is sent. Later runs send an update event only when the
        /// cached version differs from the build version. A missing cache entry counts as null, so
        /// it always differs and triggers an update event.
        /// </summary>
        private void SendInstallEvent()
        {
            if (_userIdService.IsFirstRun())
            {
                _telemetryService.SendInstallAsync(true).DoNotAwait();
                _clipboardAIVersionCache.TrySet(AppSettings.BuildVersion);
            }
            else
            {
                if (!_clipboardAIVersionCache.TryGet(out var lastVersion))
                {
                    lastVersion = null;
                }

                if (AppSettings.BuildVersion != lastVersion)
                {
                    _telemetryService.SendInstallAsync(false).DoNotAwait();
                    _clipboardAIVersionCache.TrySet(AppSettings.BuildVersion);
                }
            }
        }

        /// <summary>
        /// Mirrors CancelSourceDetectionOperation for the destination: the token is replaced and an
        /// unfinished asynchronous destination context is cancelled directly.
        /// </summary>
        private void CancelDestinationDetectionOperation()
        {
            ResetDestinationDetectionCancellationToken();

            if (_schemaProvider.Destination is IAsyncSchemaContext { IsLoaded: false } destination)
            {
                destination.Cancel();
            }
        }

        /// <summary>
        /// Returns how the element should be detected. A forced type from the command line applies
        /// only to sources. Otherwise the provider recommends a type.
        /// </summary>
        private async Task<DetectionContext?> CreateDetectionContextAsync(IndicateElementData data, bool isSource, CancellationToken token)
        {
            if (isSource && _forcedDetectionType != DetectionType.None)
            {
                var detectionTypeDataResult = _detectionTypeProvider.GetDetectionTypeData(_forcedDetectionType);
                return new DetectionContext(data, detectionTypeDataResult, isSource: true);
            }

            var recommendedResult = await _detectionTypeProvider.GetRecommendedDetectionTypeAsync(data, isSource, sendTelemetry: true, token);
            var isFallback = recommendedResult.IsFallback;
            // A fallback means classification did not succeed. The mapper is requested so the user
            // can map by hand, and ClassificationFailed is raised for the UI.
            if (isFallback)
            {
                _schemaMatchingProvider.RequestMapper();
                NotifyClassifierFailedMessage();
            }

            return new DetectionContext(data, recommendedResult.DetectionTypeData, isSource)
            {
                IsDetectionTypeFallback = isFallback
            };
        }

        /// <summary>
        /// Runs after every execution. It drops the destination schema and puts the highlight
        /// setting back to its configured value.
        /// </summary>
        private void Reset()
        {
            ResetSchemas();
            EnableShowHighlights = _config.Settings.Highlights.Enabled;
        }

        /// <summary>
        /// "Extractors" and "Transformations" select their own tutorial links. Any other value,
        /// including null, opens the general tutorial link.
        /// </summary>
        private string GetLink(string parameter)
        {
            return parameter switch
            {
                "Extractors" => _config.Settings.TutorialExtractorsLink,
                "Transformations" => _config.Settings.TutorialTransformationsLink,
                _ => _config.Settings.TutorialLink
            };
        }

        /// <summary>
        /// Same as DetectAsync but never throws. An error is shown to the user unless it concerns
        /// an allowed empty source or the token was cancelled, and the result is false.
        /// </summary>
        private async Task<bool> DetectSafeAsync(DetectionContext context, DetectionOptions options, CancellationToken token)
        {
            try
            {
                return await DetectAsync(context, options, token);
            }
            catch (Exception exception)
            {
                var emptySource = AllowEmptySource && context.IsSource && _schemaProvider.SourceSchema?.IsEmpty is true;
                _exceptionService.ProcessException(exception, !emptySource && !token.IsCancellationRequested);
                return false;
            }
        }

        /// <summary>
        /// Loads a new schema for the element, replacing the current source or destination context.
        /// The context that was current before the load is kept so a cancelled blocking detection
        /// can put it back.
        /// </summary>
        private async Task<bool> DetectAsync(DetectionContext context, DetectionOptions options, CancellationToken token)
        {
            var currentOperation = ++_applyOperationId;
            var currentSchemaContext = context.IsSource ? _schemaProvider.Source : _schemaProvider.Destination;

            try
            {
                // Highlights from an earlier schema are closed before the schema is replaced.
                await CancelHighlightsAsync();
                token.ThrowIfCancellationRequested();

                if (options.ScreenshotMode == DetectionScreenshotMode.Refresh)
                {
                    // The image refresh listens to the post-detection token, not the token passed
                    // in. The passed token is checked right after it.
                    await _indicatedDataService.RefreshImageAsync(context.IndicateData, _postDetectionCancellationToken);
                    token.ThrowIfCancellationRequested();
                }
                
                _schemaProvider.LoadSchema(new LoadSchemaRequest(context.IsSource, context.IndicateData, context.DetectionTypeData));
                var schemaContext = context.IsSource ? _schemaProvider.Source : _schemaProvider.Destination;

                // In Blocking mode the call waits for the asynchronous schema to finish loading.
                // In Background mode it returns true as soon as loading has been started.
                if (schemaContext is IAsyncSchemaContext asyncSchemaContext && options.Mode == DetectionMode.Blocking)
                {
                    await asyncSchemaContext.CompleteAsync(token);
                    token.ThrowIfCancellationRequested();
                }

                // Freshly selected sources are added to the front of the schema history in the
                // background. Sources that came from history are not added again.
                if (context.IsSource && !context.IndicateData.IsFromHistory)
                {
                    _schemaHistoryProvider.PrependAsync(schemaContext).DoNotAwait();
                }

                return true;
            }
            catch (OperationCanceledException)
            {
                // The previous context is restored only for a cancelled blocking detection in
                // Restore mode. Otherwise the partly loaded context stays and the result is false.
                if (token.IsCancellationRequested && options.Mode == DetectionMode.Blocking && options.CancellationMode == DetectionCancellationMode.Restore)
                {
                    if (context.IsSource)
                    {
                        _schemaProvider.LoadSourceSchema(currentSchemaContext);
                    }
                    else
                    {
                        _schemaProvider.LoadDestinationSchema(currentSchemaContext);
                    }
                }

                return false;
            }
            finally
            {
                // Only the newest detection restores the highlight flag. For example, if detection
                // A gets id 1 and B gets id 2 before A ends, A's finally sees 1 ≠ 2 and does
                // nothing, while B resets the id to 0.
                if (currentOperation == _applyOperationId)
                {
                    _applyOperationId = 0;
                    EnableShowHighlights = _initialEnableShowHighlights;
                }
            }
        }

        /// <summary>
        /// Runs after each execution. Integrated mode skips it entirely, and a pending update takes
        /// priority over news, so news is processed only when no update was handled.
        /// </summary>
        private async Task ProcessNewsAndAutoUpdatesAsync()
        {
            if (_operationModeService.IsIntegrated)
            {
                return;
            }

            if (_autoUpdateManager.ProcessUpdateIfRequired())
            {
                return;
            }

            await _newsfeedProvider.ProcessNewsAsync();
        }

        /// <summary>
        /// Selection is marked Closing and CancelRequested is raised so the highlight service
        /// stops. Setting EnableShowHighlights to false stops the highlights from reappearing.
        /// Afterwards the selection is Closed and the task cleared, even if waiting throws.
        /// </summary>
        private async Task CancelHighlightsAsync()
        {
            if (_showHighlightsTask is null)
            {
                return;
            }

            try
            {
                SelectionStatus = SelectionStatus.Closing;
                CancelRequested?.Invoke(this, EventArgs.Empty);
                EnableShowHighlights = false;
                await _showHighlightsTask;
            }
            finally
            {
                SelectionStatus = SelectionStatus.Closed;
                _showHighlightsTask = null;
            }
        }

        /// <summary>
        /// Shows highlights only when both flags are on and no session is running. A detection-type
        /// window must exist, and the schema (source or destination, by IsIndicatingSource) must
        /// have raw elements and not be lazy.
        /// </summary>
        private async Task ShowHighlightsAsync()
        {
            if (!EnableShowHighlights || !EnableHighlights || _showHighlightsTask is not null)
            {
                return;
            }

            var window = _windowManager.GetDetectionTypeWindow();
            if (window is null)
            {
                return;
            }

            var schema = IsIndicatingSource ? _schemaProvider.SourceSchema : _schemaProvider.DestinationSchema;
            if (schema?.RawElements?.Length > 0 && !schema.IsLazy)
            {
                State = WizardState.Highlighting;
                SelectionStatus = SelectionStatus.Initializing;
                try
                {
                    _showHighlightsTask = _detectionHighlightService.HighlightElementsAsync(new HighlightElementsRequest
                    {
                        Settings = _config.Settings.Highlights,
                        Window = window,
                        Elements = schema.RawElements,
                        RootNode = schema.Node,
                        AppArea = schema.ImageArea,
                        Callback = this
                    });

                    // After highlighting ends on its own, EnableShowHighlights is turned off so
                    // the highlights do not come back. The finally block returns the state to Idle
                    // and the selection to Closed.
                    await _showHighlightsTask;
                    EnableShowHighlights = false;
                    _showHighlightsTask = null;
                }
                finally
                {
                    State = WizardState.Idle;
                    SelectionStatus = SelectionStatus.Closed;
                }
            }
        }

        /// <summary>
        /// Resolves the element for a request and returns null when nothing was selected or the
        /// call was cancelled. The checks run in order: an element given directly, the integrated
        /// paste target, file/base64/text sources, then window-based selection. Whatever the path,
        /// the selection status ends as Closed.
        /// </summary>
        private async Task<IndicateElementData?> IndicateElementAsync(IndicateRequest request, CancellationToken token)
        {
            try
            {
                if (request.Mode is ElementIndicateMode elementMode)
                {
                    return elementMode.Element;
                }

                if (request.UseIntegratedDestination())
                {
                    return await IndicateIntegratedDestinationAsync(token);
                }
                
                if (token.IsCancellationRequested)
                {
                    return null;
                }

                IndicateElementData? destinationData;

                if (request.IsSource)
                {
                    // File, base64 and text modes apply only to sources and need no window. A
                    // destination with one of these modes continues to the window-based selection
                    // below.
                    switch (request.Mode)
                    {
                        case FileIndicateMode fileMode:
                        {
                            return await _indicateElementService.SelectFromFilePathAsync(fileMode.FilePath, token);
                        }
                        case Base64IndicateMode base64Mode:
                        {
                            return await _indicateElementService.SelectFromBase64Async(base64Mode.Base64, base64Mode.FileType, token);
                        }
                        case TextIndicateMode textMode:
                        {
                            return _indicateElementService.SelectFromTextAsync(textMode.Text, token);
                        }
                    }
                }

                var operation = request.IsSource ? Operation.Source : Operation.Destination;

                var activeWindowData = await SetActiveWindowNode(request, token);
                // When the toolbar had to be made visible for a shortcut, the app is working from
                // the background. It sends that event and attaches the toolbar to the active
                // screen.
                if (_windowManager.EnsureVisibleToolbarWindow() && request.IsShortcut)
                {
                    _telemetryService.SendAppEventAsync(AppEvent.StartingInBackground).DoNotAwait();

                    _attachNodeService.AttachToActiveScreen(_windowManager.GetToolbarWindow().WindowHandle);
                }

                _activeWindowProvider.StopHighlightActiveWindow();
                await _windowManager.CloseDetectionTypeWindowAsync(!request.IsSource);

                if (token.IsCancellationRequested)
                {
                    return null;
                }

                // For a previous-destination request the stored destination node is used. A
                // destination that can be reused is returned as it is; otherwise the element is
                // selected again from the stored node.
                destinationData = request.UsePreviousDestination() ? _destinationSchemaContext?.IndicateData : null;
                if (destinationData?.Node != null)
                {
                    _indicateTask = destinationData.CanReuseDestination() ? Task.FromResult(destinationData) : IndicateFromNodeAsync(destinationData.Node, destinationData.Node, destinationData.SingleInputType, operation, token);
                }
                else
                {
                    // Without a stored node, the first matching mode wins: a valid active window,
                    // the focused window, extract-data, region selection, then a history entry. If
                    // none apply, an error about a missing window is shown and null is returned.
                    if (request.UseActiveWindow() && _driverService.IsValid(activeWindowData?.Node))
                    {
                        await _activeWindowProvider.VerifyLastActiveWindowDataAsync(token);
                        _indicateTask = IndicateFromNodeAsync(activeWindowData, operation, token);
                    }
                    else if (request.UseFocusedWindow())
                    {
                        _indicateTask = IndicateFromNodeAsync(activeWindowData, operation, token);
                    }
                    else if (request.IsExtractData())
                    {
                        _indicateTask = IndicateFromExtractDataAsync(activeWindowData, _windowManager.GetToolbarWindow(), token);
                    }
                    else if (request.IsRegionSelect())
                    {
                        SelectionStatus = SelectionStatus.Initializing;
                        _indicateTask = _indicateElementService.SelectFromScreenAsync(this, request.IsSource ? Operation.Source : Operation.Destination, request.IsRegionSelect(), token);
                    }
                    else if (request.Mode is HistoryIndicateMode historyMode)
                    {
                        _indicateTask = _schemaHistoryProvider.IndicateEntryAsync(historyMode.HistoryEntryId);
                    }
                    else
                    {
                        var message = request.IsSource ? UiPath_ClipboardAI.NoActiveWindowSrcError : UiPath_ClipboardAI.NoActiveWindowDstError;
                        _exceptionService.ProcessException(new SemaException(message), showException: true);
                        return null;
                    }
                }

                var indicateTask = await _indicateTask;

                // Selection telemetry is skipped for previous-destination requests and is sent
                // even when the selection was cancelled. The cancellation flag is included in that
                // event.
                if (!request.UsePreviousDestination())
                {
                    var singleType = request.UseFocusedWindow() ? IndicateElementType.ActiveWindow : IndicateElementType.Source;
                    _telemetryService.SendIndicateEventAsync(indicateTask, request.IsSource, singleType, _schemaMatchingProvider.IsMapperRequested, token.IsCancellationRequested).DoNotAwait();
                }

                if (token.IsCancellationRequested)
                {
                    return null;
                }

                // When re-targeting the previous destination gives nothing, the user is told the
                // destination was not found, and null is still returned.
                if (indicateTask == null && request.UsePreviousDestination())
                {
                    _exceptionService.ProcessException(new SemaException(UiPath_ClipboardAI.PasteDestinationNotFound), showException: true);
                }

                return indicateTask;
            }
            catch (OperationCanceledException)
            {
                return null;
            }
            finally
            {
                SelectionStatus = SelectionStatus.Closed;
            }
        }

        /// <summary>
        /// Selects the paste target given by the UI Automation integration. It throws
        /// InvalidOperationException when no application node is known. A node with no clipping
        /// region is replaced by its browser node when one is found.
        /// </summary>
        private async Task<IndicateElementData?> IndicateIntegratedDestinationAsync(CancellationToken token)
        {
            var pasteContext = _uiaIntegrationContextService.GetPasteContext();
            if (pasteContext?.ApplicationNode == null)
            {
                throw new InvalidOperationException();
            }

            var node = pasteContext.ApplicationNode;
            var browserNode = !_driverService.GetClippingRegion(node).HasValue ? _driverService.GetBrowserNode(node) : null;

            if (browserNode != null)
            {
                node = browserNode;
            }

            // This default data is used when the active-window service returns nothing for the
            // node, so selection can still go ahead on the node itself.
            var awd = new ActiveWindowData { Node = node, ApplicationNode = node, SingleInputType = SingleInputType.Element };
            var activeWindowData = await _activeWindowDataService.GetActiveWindowDataAsync(node, token);

            if (activeWindowData != null)
            {
                awd = activeWindowData;
            }

            var isValid = await ValidateActiveWindowAsync(awd);
            if (!isValid)
            {
                // IndicateAsync catches this exception type and reports InvalidActiveWindow.
                throw new ActiveWindowValidationException();
            }

            return await _indicateElementService.SelectFromNodeAsync(awd.Node, awd.ApplicationNode, awd.SingleInputType, Operation.Destination, token);
        }

        /// <summary>
        /// The active window is only looked up when there is no stored previous-destination node.
        /// Otherwise the result is null and the stored node is used by the caller.
        /// </summary>
        private async Task<ActiveWindowData?> SetActiveWindowNode(IndicateRequest request, CancellationToken token)
        {
            ActiveWindowData? activeWindowData = null;

            var storedNode = request.UsePreviousDestination() ? _destinationSchemaContext?.IndicateData?.Node : null;
            if (storedNode == null)
            {
                activeWindowData = await GetActiveWindowDataAsync(request, token);
                if (token.IsCancellationRequested)
                {
                    return null;
                }
            }

            return activeWindowData;
        }

        /// <summary>
        /// A shortcut reads the window that is active right now. Any other request uses the last
        /// recorded active window.
        /// </summary>
        private Task<ActiveWindowData?> GetActiveWindowDataAsync(IndicateRequest request, CancellationToken token)
        {
            if (request.IsShortcut)
            {
                return _activeWindowProvider.GetCurrentActiveWindowDataAsync(token, false);
            }

            return _activeWindowProvider.GetLastActiveWindowDataAsync();
        }

        private async Task<IndicateElementData?> IndicateFromNodeAsync(ActiveWindowData? data, Operation operation, CancellationToken token)
        {
            var isValid = await ValidateActiveWindowAsync(data);
            if (!isValid)
            {
                return null;
            }

            return await IndicateFromNodeAsync(data!.ApplicationNode, data.Node, data.SingleInputType, operation, token);
        }

        /// <summary>
        /// A source is always selected as a whole element, whatever input type was detected. A
        /// destination keeps the given input type.
        /// </summary>
        private async Task<IndicateElementData?> IndicateFromNodeAsync(IUiNodeX appNode, IUiNodeX node, SingleInputType singleInputType, Operation operation, CancellationToken token)
        {
            if (operation == Operation.Source)
            {
                return await _indicateElementService.SelectFromNodeAsync(node, appNode, SingleInputType.Element, operation, token);
            }

            return await _indicateElementService.SelectFromNodeAsync(node, appNode, singleInputType, operation, token);
        }

        private async Task<IndicateElementData?> IndicateFromExtractDataAsync(ActiveWindowData? data, IWindow? owner, CancellationToken token)
        {
            // Active Window node can be null for saved datatable extractions
            if (data?.ApplicationNode != null && !await ValidateActiveWindowAsync(data))
            {
                return null;
            }

            if (data is { SpecializedApp: not SpecializedApp.None })
            {
                throw new ApplicationNotSupportedException(UiPath_ClipboardAI.ExtractTableNotSupported);
            }

            return await _extractDataService.ExtractDataAsync(data?.ApplicationNode, owner, this, token);
        }

        /// <summary>
        /// A window passes only when it exists and the node validation result is exactly Allowed.
        /// Any other result makes it invalid.
        /// </summary>
        private async Task<bool> ValidateActiveWindowAsync(ActiveWindowData? data)
        {
            if(data == null)
            {
                return false;
            }

            var res = await _nodeValidationService.ValidateNodeAsync(data.ApplicationNode, data.ResultCode, data.IsTextBox);

            if (res != ValidateResultType.Allowed)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// After a destination is detected, asks for a classification of the source that takes the
        /// destination into account. If it differs, the source is detected again with it. An
        /// InvalidOperationException thrown inside the try means "keep the old schema": it is
        /// caught, the previous source is restored, and the exception is swallowed.
        /// </summary>
        private async Task TryLoadSourceSchemaFromUserClassificationAsync(CancellationToken token)
        {
            var currentSource = _schemaProvider.Source;

            if (currentSource?.Schema == null)
            {
                return;
            }

            // Forcing a new classification(m_doc, m_odoc or m_generic) on Get data operations with PDFs or images might lead to crashes on certain applications. Do not force a new classification for M_DOC, M_ODOC and M_GENERIC for these type of operations.
            if(currentSource.Schema.DetectionTypeData.DetectionType.IsUnstructured())
            {
                return;
            }

            ISchemaContext? previousSourceSchema = null;
            try
            {
                // The attempt is dropped when no classification comes back, when it equals the
                // current one, or when the token is cancelled.
                var userClassification = await _detectionTypeProvider.GetUserDetectionTypeAsync(currentSource.Schema, _schemaProvider.DestinationSchema, token);
                if (userClassification == null || currentSource.Schema.DetectionTypeData == userClassification ||  token.IsCancellationRequested)
                {
                    throw new InvalidOperationException();
                }

                // The previous source is only recorded once re-detection is about to run, so
                // restoring in the catch happens only if the source may already have been
                // replaced.
                previousSourceSchema = _schemaProvider.Source;
                var detectionResult = await DetectSafeAsync(new DetectionContext(currentSource.IndicateData, userClassification, isSource: true), DetectionOptions.Default, token);

                if (!detectionResult || token.IsCancellationRequested)
                {
                    throw new InvalidOperationException();
                }

                // Confirmed detection removes the schema context
                if (_schemaProvider.SourceSchema == null)
                {
                    throw new InvalidOperationException();
                }

                // If no fields found for any other classification than unstructured or queryable structured, force a metadata detection.
                if (!userClassification.DetectionType.IsUnstructured() && !userClassification.DetectionType.IsQueryableStructured())
                {
                    var oldItemsCount = currentSource.Schema.GetElements().Count();
                    var newItemsCount = _schemaProvider.SourceSchema.GetElements().Count();

                    // The new schema is rejected if it lost more than three elements. For example,
                    // 10 old elements against 6 new gives 10 > 9 and a revert, while 7 new gives
                    // 10 > 10, which is false, so the new schema is kept.
                    if (oldItemsCount > newItemsCount + 3)
                    {
                        throw new InvalidOperationException();
                    }
                }

                _telemetryService.SendDetectionFromUserClassificationEvent(_schemaProvider.SourceSchema);
            }
            catch (Exception exception)
            {
                if (previousSourceSchema is not null)
                {
                    _schemaProvider.LoadSourceSchema(previousSourceSchema);
                }

                // Throw unexpected errors
                if (exception is not InvalidOperationException)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Waits for the source context to finish loading. A context that failed with a retriable
        /// exception is retried, any other is completed. Failures are shown only when empty sources
        /// are not allowed, and the result then equals AllowEmptySource.
        /// </summary>
        private async Task<bool> CompleteSourceDetectionAsync(CancellationToken token)
        {
            try
            {
                if (token.IsCancellationRequested)
                {
                    return false;
                }

                if (_schemaProvider.Source == null)
                {
                    return false;
                }

                if (_schemaProvider.Source is IAsyncSchemaContext source)
                {
                    if (source.Exception.IsRetriableException())
                    {
                        await source.RetryAsync(token);
                    }
                    else
                    {
                        await source.CompleteAsync(token);
                    }
                }

                return true;
            }
            catch (Exception exception)
            {
                _exceptionService.ProcessException(exception, !AllowEmptySource && !token.IsCancellationRequested);
                return AllowEmptySource;
            }
        }

        /// <summary>
        /// Like CompleteSourceDetectionAsync, but for the destination, without a retry path.
        /// </summary>
        private async Task<bool> CompleteDestinationDetectionAsync(CancellationToken token)
        {
            try
            {
                if (token.IsCancellationRequested)
                {
                    return false;
                }

                if (_schemaProvider.Destination == null)
                {
                    return false;
                }

                if (_schemaProvider.Destination is IAsyncSchemaContext destination)
                {
                    await destination.CompleteAsync(token);
                }

                return true;
            }
            catch (Exception exception)
            {
                _exceptionService.ProcessException(exception, !AllowEmptySource && !token.IsCancellationRequested);
                return AllowEmptySource;
            }
        }

        /// <summary>
        /// Assumes the source schema exists, which PerformPostDetectionAsync checks before calling.
        /// A lazy source is loaded in full only when a destination is present. If that load fails,
        /// the destination is dropped and the exception rethrown.
        /// </summary>
        private async Task LoadLazySourceSchemaIfNeeded(CancellationToken token)
        {
            if (!_schemaProvider.SourceSchema!.IsLazy || _schemaProvider.DestinationSchema == null)
            {
                return;
            }

            try
            {
                await _schemaProvider.LoadLazySourceSchemaAsync(token);
            }
            catch
            {
                _schemaProvider.ResetDestinationSchema();
                throw;
            }
        }

        /// <summary>
        /// By default the message says the data was copied to Clipboard AI. For types without
        /// type-detection support it names the type, using the provider's display name and falling
        /// back to the enum's display name.
        /// </summary>
        private void NotifyCopyOperationCompleted(DetectionContext context)
        {
            var copiedTo = string.Format(UiPath_ClipboardAI.CopiedTo, "Clipboard AI");
            if (!context.DetectionTypeData.DetectionType.IsTypeDetectionSupported())
            {
                var type = _detectionTypeProvider.DetectionTypeInfos.FirstOrDefault(d => d.AreEqual(context.DetectionTypeData))?.DisplayName ?? context.DetectionTypeData.DetectionType.GetDisplayName();
                copiedTo = string.Format(UiPath_ClipboardAI.CopiedAsX, type);
            }

            CopyCompleted?.Invoke(this, new MessageEventArgs { Message = copiedTo });
        }

        private void NotifyClassifierFailedMessage()
        {
            ClassificationFailed?.Invoke(this, new MessageEventArgs { Message = UiPath_ClipboardAI.ClassifierFailedMessage });
        }

        /// <summary>
        /// Opens the window where the user picks the document type. If opening fails, the wizard
        /// goes back to Idle and the error is logged without being shown.
        /// </summary>
        private void ShowManualSchemaDetection(DetectionContext context)
        {
            try
            {
                // Save the current window status option to restore it after the operation is done
                ResetEnableShowHighlights(_config.Settings.Highlights.Enabled);
                _windowManager.ShowDetectionTypeWindow(context);
            }
            catch (Exception e)
            {
                State = WizardState.Idle;
                _exceptionService.ProcessException(e, false);
            }
        }

        /// <summary>
        /// Each shortcut handler starts only from Idle and sends its telemetry after the indicate
        /// call has returned.
        /// </summary>
        private async Task ExecuteCopyShortcutAsync()
        {
            if (State != WizardState.Idle)
            {
                return;
            }
            
            await IndicateAsync(new IndicateRequest { IsShortcut = true, IsSource = true });

            _telemetryService.SendExecuteOperationAsync(ExecuteOperationAction.Copy, ExecuteOperationSource.Shortcut).DoNotAwait();
        }

        private async Task ExecutePasteShortcutAsync()
        {
            // Paste shortcuts also need a source already copied. Without one, the shortcut does
            // nothing.
            if (State != WizardState.Idle || _schemaProvider.Source is null)
            {
                return;
            }

            await IndicateAsync(new IndicateRequest { IsShortcut = true, IsSource = false });

            _telemetryService.SendExecuteOperationAsync(ExecuteOperationAction.Paste, ExecuteOperationSource.Shortcut).DoNotAwait();
        }

        private async Task ExecutePasteWithMapperShortcutAsync()
        {
            if (State != WizardState.Idle || _schemaProvider.Source is null)
            {
                return;
            }

            _schemaMatchingProvider.RequestMapper();
            await IndicateAsync(new IndicateRequest {IsShortcut = true, IsSource = false });

            _telemetryService.SendExecuteOperationAsync(ExecuteOperationAction.PasteWithMapper, ExecuteOperationSource.Shortcut).DoNotAwait();
        }

        /// <summary>
        /// Fix-in-mapper needs Idle, the paste dropdown enabled and a previous single-row
        /// execution, which is what sets CanExecuteFixInMapper.
        /// </summary>
        private async Task ExecuteFixInMapperShortcutAsync()
        {
            if (State != WizardState.Idle)
            {
                return;
            }

            if (!_config.Settings.EnablePasteDropdown)
            {
                return;
            }

            if (!CanExecuteFixInMapper)
            {
                return;
            }

            _schemaMatchingProvider.RequestMapper();
            await IndicateAsync(new IndicateRequest { IsSource = false, Mode = IndicateMode.PreviousDestination });

            _telemetryService.SendExecuteOperationAsync(ExecuteOperationAction.FixInMapper, ExecuteOperationSource.Shortcut).DoNotAwait();
        }

        private async Task ExecuteExtractTableShortcutAsync()
        {
            if (State != WizardState.Idle)
            {
                return;
            }

            await IndicateAsync(new IndicateRequest { IsShortcut = true, IsSource = true, Mode = IndicateMode.ExtractData });

            _telemetryService.SendExecuteOperationAsync(ExecuteOperationAction.ExtractTable, ExecuteOperationSource.Shortcut).DoNotAwait();
        }

        private async Task ExecuteRegionSelectionShortcutAsync()
        {
            if (State != WizardState.Idle)
            {
                return;
            }

            await IndicateAsync(new IndicateRequest { IsSource = true, Mode = IndicateMode.RegionSelect });

            _telemetryService.SendExecuteOperationAsync(ExecuteOperationAction.RegionSelection, ExecuteOperationSource.Shortcut).DoNotAwait();
        }

        /// <summary>
        /// For a destination while the mapper is requested, the mapper is shown at once rather than
        /// after detection. Then the matching detection path runs.
        /// </summary>
        private async Task<bool> PerformDetectionAsync(DetectionContext context, DetectionOptions options, CancellationToken token)
        {
            if (_schemaMatchingProvider.IsMapperRequested && !context.IsSource)
            {
                _schemaMatchingProvider.RequestMapperImmediate();
            }

            _telemetryService.SendIndicatedElementInfoEvent(new IndicatedElementTelemetryInfo
            {
                IsSource = context.IsSource,
                IsBackground = options.Mode == DetectionMode.Background
            });

            return context.IsSource ? await DetectSourceInternalAsync(context, options, token) : await DetectDestinationInternalAsync(context, options, token);
        }

        /// <summary>
        /// Waits for both detections at the same time and needs both schemas to exist. For a
        /// destination-driven paste it may reclassify the source. It then loads a lazy source and
        /// confirms the source schema. It returns false at any point where the token is cancelled
        /// or a schema is missing.
        /// </summary>
        private async Task<bool> PerformPostDetectionAsync(bool detectingSource, CancellationToken token)
        {
            var startTime = DateTime.UtcNow;
            await Task.WhenAll(
                CompleteDestinationDetectionAsync(token),
                CompleteSourceDetectionAsync(token));

            if (token.IsCancellationRequested || _schemaProvider.SourceSchema == null || _schemaProvider.DestinationSchema == null)
            {
                return false;
            }

            InitializeDocumentIdentifiersContext();
            if (token.IsCancellationRequested)
            {
                return false;
            }

            // Send detection stop telemetry
            if (detectingSource)
            {
                _telemetryService.SendWaitedForDetectionsEventFromSource(_schemaProvider.SourceSchema.GetTelemetrySchemaIdentifier(), startTime, DateTime.UtcNow);
            }
            else
            {
                _telemetryService.SendWaitedForDetectionsEventFromDestination(startTime, DateTime.UtcNow);
            }

            if (!detectingSource)
            {
                await TryLoadSourceSchemaFromUserClassificationAsync(token);
                if (token.IsCancellationRequested || _schemaProvider.SourceSchema == null)
                {
                    return false;
                }
            }

            // If lazyloading, the data might have changed. Matching needs an up to data schema
            await LoadLazySourceSchemaIfNeeded(token);
            if (token.IsCancellationRequested)
            {
                return false;
            }

            // Confirmed detection removes the schema context
            _schemaProvider.ConfirmSourceSchema();
            return true;
        }

        /// <summary>
        /// A source that already has a document identifiers context only refreshes it. A new one is
        /// created only when the destination is unstructured and the source was classified as
        /// universal extractor.
        /// </summary>
        private void InitializeDocumentIdentifiersContext()
        {
            var sourceSchema = _schemaProvider.SourceSchema!;
            if (sourceSchema.IndicateElementData.DocumentIdentifiersContext != null)
            {
                sourceSchema.IndicateElementData.DocumentIdentifiersContext.RefreshIfNeeded();
                return;
            }

            if (!_schemaProvider.DestinationSchema.IsUnstructured() || !sourceSchema.IndicateElementData.ClassifierSourceType.DetectionType.IsUniversalExtractor())
            {
                return;
            }

            var documentIdentifiersContext = AsyncDocumentIdentifiersContext.From(sourceSchema, _documentIdentifierProvider);
            sourceSchema.IndicateElementData.DocumentIdentifiersContext = documentIdentifiersContext;
        }

        /// <summary>
        /// Runs a matching under a new execution scope. When the mapper is requested, the previous
        /// destination is indicated again so the mapper gets the new result, and that operation's
        /// execution result is returned. Errors are shown and end with a Failure result.
        /// </summary>
        private async Task<SchemaMatchingExecutionResult?> PerformExecutionAsync(SchemaMatching matching)
        {
            ResetExecutionCancellationToken();
            var token = _executionCancellationToken;

            try
            {
                var result = await ExecuteMatchingAsync(matching, token);
                if (!_schemaMatchingProvider.IsMapperRequested)
                {
                    return result;
                }

                // Notify schema matching of new result, so the next row is executed if continuous is enabled
                var indicateOperation = await IndicateAsync(new IndicateRequest { IsSource = false, Mode = IndicateMode.PreviousDestination });
                await indicateOperation.WaitForCompletionAsync();

                return indicateOperation.ExecutionResult;
            }
            catch (Exception exception)
            {
                if (!token.IsCancellationRequested)
                {
                    State = WizardState.Idle;
                }

                _exceptionService.ProcessException(exception, true);
            }
            finally
            {
                // A source that came from history is promoted in the history after an execution
                // that was not cancelled. News and updates are processed after every execution,
                // successful or not.
                if (!token.IsCancellationRequested && _schemaProvider.Source.IndicateData.IsFromHistory)
                {
                    _schemaHistoryProvider.PromoteHistoryEntry(_schemaProvider.Source.IndicateData.HistoryEntryId).DoNotAwait();
                }

                await ProcessNewsAndAutoUpdatesAsync();
            }

            return SchemaMatchingExecutionResult.Fail(SchemaMatchingExecutionStatusCode.Failure);
        }

        /// <summary>
        /// Returns null when either schema is missing or an error occurs; errors are shown to the
        /// user. Highlights and the overlay are closed before the mapper or matcher takes over the
        /// screen.
        /// </summary>
        private async Task<SchemaMatchingResult?> PerformMatchingAsync(CancellationToken token)
        {
            if (_schemaProvider.SourceSchema == null || _schemaProvider.DestinationSchema == null)
            {
                return null;
            }

            try
            {
                await CancelHighlightsAsync();
                _applicationInteractionProvider.HideOverlay();

                var pasteContext = _uiaIntegrationContextService.GetPasteContext();
                var request = new SchemaMatchingRequest
                {
                    SourceSchema = _schemaProvider.SourceSchema,
                    DestinationSchema = _schemaProvider.DestinationSchema,
                    SchemaMatching = TryFetchSchemaMatchingFromHistory(),
                    MapperBehavior = pasteContext?.MapperBehavior ?? default
                };

                var matchingResult = await _schemaMatchingProvider.MatchSchemasAsync(request, token);
                // Match confirmation window is shown
                if (matchingResult?.IsUserConfirmationRequested == true)
                {
                    return matchingResult;
                }

                // A null result means nothing was matched. The destination is dropped when a
                // source was being indicated or the configuration asks for it.
                if (matchingResult == null)
                {
                    if (IsIndicatingSource || _config.Settings.ResetDestinationOnCancel)
                    {
                        _schemaProvider.ResetDestinationSchema();
                    }
                }

                _windowManager.EnsureVisibleToolbarWindow();

                return matchingResult;
            }
            catch (Exception exception)
            {
                _exceptionService.ProcessException(exception, true);
                return null;
            }
        }

        /// <summary>
        /// A None type returns false without detecting. Errors are shown unless the source is an
        /// allowed empty one or the post-detection token, not the passed token, is cancelled.
        /// </summary>
        private async Task<bool> DetectSourceInternalAsync(DetectionContext context, DetectionOptions options, CancellationToken token)
        {
            try
            {
                if (context is not { IsSource: true })
                {
                    throw new InvalidOperationException();
                }

                if (context.DetectionTypeData.IsNone())
                {
                    return false;
                }

                return await DetectAsync(context, options, token);
            }
            catch (Exception exception)
            {
                var emptySource = AllowEmptySource && context.IsSource && _schemaProvider.SourceSchema?.IsEmpty is true;
                _exceptionService.ProcessException(exception, !emptySource && !_postDetectionCancellationToken.IsCancellationRequested);
                return false;
            }
        }

        /// <summary>
        /// A None type returns false. Re-pasting to a reusable previous destination loads the
        /// stored context instead of detecting again. Whatever Destination holds afterwards is
        /// remembered for the next previous-destination request.
        /// </summary>
        private async Task<bool> DetectDestinationInternalAsync(DetectionContext context, DetectionOptions options, CancellationToken token)
        {
            if (context is not { IsSource: false })
            {
                throw new InvalidOperationException();
            }

            if (context.DetectionTypeData.IsNone())
            {
                return false;
            }

            if (_isExecutingPreviousDestination && context.IndicateData.CanReuseDestination() && _destinationSchemaContext is not null)
            {
                _schemaProvider.LoadDestinationSchema(_destinationSchemaContext);
                return true;
            }

            var result = await DetectAsync(context, options, token);
            if (!result)
            {
                _schemaProvider.ResetDestinationSchema();
            }

            _destinationSchemaContext = _schemaProvider.Destination;

            return result;
        }

        /// <summary>
        /// A past matching is reused only when re-pasting to the previous destination and the last
        /// history entry came from an unstructured source. Otherwise the matcher starts fresh.
        /// </summary>
        private SchemaMatching? TryFetchSchemaMatchingFromHistory()
        {
            // For Universal Extractor, UnstructuredToStructured, UnstructuredToText and UnstructuredToQueryable
            // we can use the historical matching
            if (!_isExecutingPreviousDestination)
            {
                return null;
            }

            var history = _executionHistoryProvider.LastOrDefault();
            if (history == null)
            {
                return null;
            }

            if (!history.SourceSchema.DetectionTypeData.DetectionType.IsUnstructured())
            {
                return null;
            }

            return history;
        }

        /// <summary>
        /// Executes only from Idle or ManualMapping and only while no mapper request is pending;
        /// otherwise it returns InvalidState.
        /// </summary>
        private async Task<SchemaMatchingExecutionResult> ExecuteMatchingAsync(SchemaMatching schemaMatching, CancellationToken token)
        {
            if (State is not (WizardState.Idle or WizardState.ManualMapping) || _schemaMatchingProvider.IsMapperRequested)
            {
                return SchemaMatchingExecutionResult.Fail(SchemaMatchingExecutionStatusCode.InvalidState);
            }

            State = WizardState.Executing;

            try
            {
                AddHistory(schemaMatching);

                var pasteContext = _uiaIntegrationContextService.GetPasteContext();
                // Without an integration paste context, all rows may be pasted and -1 is passed as
                // the row to paste.
                var canPasteAllRows = pasteContext?.CanPasteAllRows ?? true;
                var rowToPaste = pasteContext?.RowToPaste ?? -1;
                var request = new ExecuteRequest(schemaMatching, canPasteAllRows, rowToPaste);

                var alwaysShowMapper = pasteContext == null ? _userSettingsProvider.UserSettings.AlwaysShowDataMapper : pasteContext.MapperBehavior == PasteOperationMapperBehavior.SkipMapping;
                var telemetryRequest = StartExecutionTelemetryRequest.Create(_schemaProvider.SourceSchema!, _schemaProvider.DestinationSchema!, _userSettingsProvider.UserSettings.AutohideAfterPaste, alwaysShowMapper);
                _telemetryService.SendStartingExecutionEvent(telemetryRequest);
                var result = await _executionManager.ExecuteAsync(request, token);

                if (token.IsCancellationRequested)
                {
                    return SchemaMatchingExecutionResult.Fail(SchemaMatchingExecutionStatusCode.Cancelled);
                }

                // Shortcut is automatically disabled after executing once, because UI is currently set to focus on destination
                CanExecuteFixInMapper = !result.IsMultiRowExecution;
                ExecutionDone?.Invoke(this, EventArgs.Empty);

                return result.IsSuccess ? SchemaMatchingExecutionResult.Success(schemaMatching, result.IsFullSchemaExecution) : SchemaMatchingExecutionResult.Fail(SchemaMatchingExecutionStatusCode.ExecutionFailure);
            }
            finally
            {
                // Whatever the outcome, the destination schema is dropped, highlights are put back
                // to their default and the wizard returns to Idle.
                Reset();
                State = WizardState.Idle;
            }
        }

        private void AddHistory(SchemaMatching matching)
        {
            _executionHistoryProvider.Add(matching);
            CanExportChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ClearHistory()
        {
            _executionHistoryProvider.Clear();
            CanExportChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// EnableHighlights is set before EnableShowHighlights, so the highlight attempt started by
        /// the second setter sees both flags. The value is also saved for DetectAsync to restore.
        /// </summary>
        private void ResetEnableShowHighlights(bool defaultValue)
        {
            EnableHighlights = defaultValue;
            EnableShowHighlights = defaultValue;
            _initialEnableShowHighlights = defaultValue;
        }

        private void ResetPostDetectionCancellationToken()
        {
            _postDetectionCancellationToken = ResetCancellationToken(ref _postDetectionCancellationTokenSource);
        }

        private void ResetSourceDetectionCancellationToken()
        {
            _sourceDetectionCancellationToken = ResetCancellationToken(ref _sourceDetectionCancellationTokenSource);
        }

        private void ResetDestinationDetectionCancellationToken()
        {
            _destinationDetectionCancellationToken = ResetCancellationToken(ref _destinationDetectionCancellationTokenSource);
        }

        private void ResetExecutionCancellationToken()
        {
            _executionCancellationToken = ResetCancellationToken(ref _executionCancellationTokenSource);
        }

        /// <summary>
        /// The old source is cancelled before being disposed, so anything still holding its token
        /// sees cancellation. The caller's field then points at the new source, whose token is
        /// returned.
        /// </summary>
        private CancellationToken ResetCancellationToken(ref CancellationTokenSource? cancellationTokenSource)
        {
            cancellationTokenSource?.Cancel();
            cancellationTokenSource?.Dispose();
            cancellationTokenSource = new CancellationTokenSource();
            return cancellationTokenSource.Token;
        }

        /// <summary>
        /// Errors while dropping the destination are logged without being shown, so Reset never
        /// throws.
        /// </summary>
        private void ResetSchemas()
        {
            try
            {
                _schemaProvider.ResetDestinationSchema();
            }
            catch (Exception e)
            {
                _exceptionService.ProcessException(e, showException: false);
            }
        }

        /// <summary>
        /// Highlights are only attempted while showing them is enabled. ShowHighlightsAsync checks
        /// the remaining conditions.
        /// </summary>
        private async Task EnsureShowHighlightsIfRequired()
        {
            if (!EnableShowHighlights)
            {
                return;
            }

            await ShowHighlightsAsync();
        }

        private async Task OnEnableHighlightsChangedAsync()
        {
            if (EnableShowHighlights)
            {
                await ShowHighlightsAsync();
            }
            else
            {
                await CancelHighlightsAsync();
            }
        }

        private void OnToastNotificationActivated(object? sender, EventArgs e)
        {
            // Update processing is run on the dispatcher, because this event is raised by the
            // toast notification monitor.
            _dispatcherService.Invoke(_autoUpdateManager.ProcessUpdateIfRequired);
        }

        /// <summary>
        /// Extract-table needs the user setting, and paste-with-mapper needs both the
        /// paste-with-mapper and paste-dropdown configuration flags. Shortcuts that fail these
        /// checks, and any unlisted type, are ignored. Every handler runs fire-and-forget.
        /// </summary>
        private void OnShortcutRequested(object? sender, GlobalShortcutType shortcutType)
        {
            switch (shortcutType)
            {
                case GlobalShortcutType.Copy:
                    ExecuteCopyShortcutAsync().DoNotAwait();
                    break;
                case GlobalShortcutType.Paste:
                    ExecutePasteShortcutAsync().DoNotAwait();
                    break;
                case GlobalShortcutType.ExtractTable when _userSettingsProvider.UserSettings.EnableExtractTable:
                    ExecuteExtractTableShortcutAsync().DoNotAwait();
                    break;
                case GlobalShortcutType.RegionSelection:
                    ExecuteRegionSelectionShortcutAsync().DoNotAwait();
                    break;
                case GlobalShortcutType.PasteWithMapper when _config.Settings.EnablePasteWithMapper && _config.Settings.EnablePasteDropdown:
                    ExecutePasteWithMapperShortcutAsync().DoNotAwait();
                    break;
                case GlobalShortcutType.FixInMapper:
                    ExecuteFixInMapperShortcutAsync().DoNotAwait();
                    break;
            }
        }

        private void OnStateChanged()
        {
            StateChanged?.Invoke(this, EventArgs.Empty);
            // News may only be shown while the wizard is Idle.
            _newsfeedProvider.IsShowNewsEnabled = _state == WizardState.Idle;
        }

        private void OnApplicationExitRequested(object? sender, EventArgs e)
        {
            // Relies on Initialize having stored the app.
            _app!.ForceExit();
        }

        private void OnMapperIsShown(object? sender, EventArgs e)
        {
            // ManualMapping keeps IndicateAsync, DetectSourceAndMatchAsync and matching from
            // pushing the state back to Idle or Matching while the mapper is open.
            State = WizardState.ManualMapping;
        }

        private void CancelMapper()
        {
            _windowManager.CloseSchemaMatchingWindow();
        }

    }
}
