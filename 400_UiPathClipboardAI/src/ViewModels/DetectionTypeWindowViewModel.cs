/*
 * Backs the dialog in which the user picks a detection type for the indicated source and confirms
 * or cancels it. The constructor lists the enabled detection types, subscribes to wizard-manager
 * and schema-provider events, and may start a background recommendation that preselects a type
 * while none is chosen. Each change of DetectionType clones the detection context and reruns
 * detection through the wizard manager; a failed detection falls back to the source schema's type.
 * CloseAsync cancels background work, detaches the event handlers and hands the chosen data, or
 * None when not confirmed, back to the wizard manager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class DetectionTypeWindowViewModel : BaseWindowViewModel
    {
        private readonly IWizardManager _wizardManager;
        private readonly ISchemaProvider _schemaProvider;
        private readonly IDetectionTypeProvider _detectionTypeProvider;
        private readonly IDispatcherService _dispatcher;
        private readonly ITelemetryService _telemetryService;
        private readonly IConfigService _configService;
        private readonly IClassifierService _classifierService;
        private readonly Command _confirmCommand;
        /// <summary>
        /// Shared by the recommendation task and the universal-extractor lookup, and cancelled in
        /// CloseAsync.
        /// </summary>
        private readonly CancellationTokenSource _detectionTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Replaced by a clone in TryUpdateDetectionType, though ApplyDetectionAsync writes the
        /// universal-extractor type into its current data directly.
        /// </summary>
        private DetectionContext _context;
        /// <summary>
        /// True while the background recommendation runs; it feeds IsBusy, DetectionTypeHint and
        /// the highlight state.
        /// </summary>
        private bool _isDetectingSourceType;

        /// <summary>
        /// Null until the classifier is first asked; afterwards the stored value is reused for the
        /// rest of the dialog's lifetime.
        /// </summary>
        private UniversalExtractorType? _universalExtractorType;

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public DetectionTypeWindowViewModel(DetectionContext context)
            : this(
            context,
            ServiceResolver.Get<IWizardManager>(),
            ServiceResolver.Get<ISchemaProvider>(),
            ServiceResolver.Get<IDetectionTypeProvider>(),
            ServiceResolver.Get<IDispatcherService>(),
            ServiceResolver.Get<ITelemetryService>(),
            ServiceResolver.Get<IConfigService>(),
            ServiceResolver.Get<IClassifierService>())
        {
        }

        public DetectionTypeWindowViewModel(DetectionContext context, IWizardManager wizardManager, ISchemaProvider schemaProvider, IDetectionTypeProvider detectionTypeProvider, IDispatcherService dispatcher, ITelemetryService telemetryService, IConfigService configService, IClassifierService classifierService)
            : base(wizardManager)
        {
            _context = context;
            _wizardManager = wizardManager;
            // These handlers are attached to long-lived services and are detached in CloseAsync,
            // so the services do not keep this instance alive after the dialog closes.
            _wizardManager.StateChanged += OnWizardManagerStateChanged;
            _wizardManager.SelectionStatusChanged += OnSelectionStatusChangedChanged;
            _wizardManager.EnableShowHighlightsChanged += OnEnableShowHighlightsChanged;

            _schemaProvider = schemaProvider;
            _schemaProvider.SourceSchemaChanged += OnSourceSchemaChanged;
            _dispatcher = dispatcher;

            _detectionTypeProvider = detectionTypeProvider;
            _telemetryService = telemetryService;
            _configService = configService;
            _classifierService = classifierService;
            // Only enabled types are listed at first; a recommended type that is missing here is
            // added later by AddDetectionType.
            DetectionTypes = _detectionTypeProvider.DetectionTypeInfos.Where(d => d.IsEnabled).Select(CreateDetectionTypeItem).ToArray();

            // The setting is read once here, so the recommendation is started only if it is
            // enabled when the dialog is created.
            if (_configService.Get().Settings.EnableSourceTypeDetection)
            {
                DetectRecommendedTypeAsync(_detectionTokenSource.Token).DoNotAwait();
            }

            ApplyDetectionTypeCommand = new Command(() => ApplyDetectionAsync().DoNotAwait());
            // Confirmation availability comes from CanExecuteConfirmDetectionType and is
            // re-evaluated whenever RaiseCanExecuteChanged is called on schema, busy or
            // selection-status changes.
            _confirmCommand = new Command(() =>
            {
                ConfirmDetectionAsync().DoNotAwait();
            },
            CanExecuteConfirmDetectionType);
            CancelCommand = new Command(() => CancelDetectionAsync().DoNotAwait());
        }

        #region Properties

        /// <summary>
        /// Gets the command to apply changes to detection type
        /// </summary>
        public ICommand ApplyDetectionTypeCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand ConfirmCommand => _confirmCommand;

        /// <summary>
        /// Example: with no recommendation running, wizard state Detecting gives true, while Idle
        /// or Highlighting gives false.
        /// </summary>
        public bool IsBusy => _isDetectingSourceType || (_wizardManager.State != WizardState.Idle && _wizardManager.State != WizardState.Highlighting);

        public bool CanEnableHighlights => GetCanEnableHighlights();

        /// <summary>
        /// Gets or sets the value indicating that highlights are enabled
        /// </summary>
        public bool EnableHighlights
        {
            get => _wizardManager.EnableHighlights;
            set => _wizardManager.EnableHighlights = value;
        }

        public bool EnableShowHighlights
        {
            get => _wizardManager.EnableShowHighlights;
            set => _wizardManager.EnableShowHighlights = value;
        }

        public bool IsShowHighlightsVisible => HasSourceSchema;

        public string SourceSchemaDescription => GetSourceSchemaDescription();

        public Schema SourceSchema => _schemaProvider.SourceSchema;

        public IEnumerable<ISchemaElement> SourceElements => SourceSchema?.GetElements();

        public bool HasSourceSchema => SourceSchema is { IsLazy: false };

        public DetectionType DetectionType
        {
            get => _context.DetectionTypeData.DetectionType;
            set
            {
                // Setting the type already held changes nothing and starts no detection; a new
                // type is stored as fresh data built from the type alone, then detection runs.
                if (TryUpdateDetectionType(new DetectionTypeData(value)))
                {
                    ApplyDetectionTypeCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// When no type is recommended an empty string is inserted into the label; otherwise the
        /// recommended type's display label is formatted into it first.
        /// </summary>
        public string DetectionTypeLabel => string.Format(UiPath_ClipboardAI.WhatIsThisLabel, RecommendedType == DetectionType.Unknown ? "" : string.Format(UiPath_ClipboardAI.SourceSchemaTypeRecommended, GetDetectionTypeLabel(RecommendedType)));

        public string DetectionTypeHint => _isDetectingSourceType ? UiPath_ClipboardAI.DetectingTypeHint : UiPath_ClipboardAI.SelectFromListHint;

        /// <summary>
        /// Unknown never counts as recommended, even when RecommendedType is also Unknown.
        /// </summary>
        public bool IsRecommendedSelected => DetectionType != DetectionType.Unknown && DetectionType == RecommendedType;

        public DetectionType RecommendedType { get; private set; }

        public DetectionTypeItemViewModel[] DetectionTypes { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns null when the type is not in the list.
        /// </summary>
        public string GetDetectionTypeLabel(DetectionType type) => DetectionTypes.FirstOrDefault(d => d.Type == type)?.Label;

        /// <summary>
        /// The window is shown and activated before detection starts for the type already in the
        /// context.
        /// </summary>
        public override void Show()
        {
            base.Show();

            // Start detection immediately
            ApplyDetectionAsync().DoNotAwait();
        }

        /// <summary>
        /// Escape always cancels, while Return confirms only when the confirm command can execute;
        /// true means the key was handled.
        /// </summary>
        public bool HandleKey(System.Windows.Input.Key key)
        {
            if (key == System.Windows.Input.Key.Escape)
            {
                CancelCommand.Execute(null);
                return true;
            }

            if (key == System.Windows.Input.Key.Return && ConfirmCommand.CanExecute(null))
            {
                ConfirmCommand.Execute(null);
                return true;
            }

            return false;
        }

        public async Task CloseAsync(bool isConfirmed)
        {
            // Cancelling first stops a pending recommendation from changing the dialog after it
            // closes.
            _detectionTokenSource.CancelAsync();
            _wizardManager.StateChanged -= OnWizardManagerStateChanged;
            _wizardManager.SelectionStatusChanged -= OnSelectionStatusChangedChanged;
            _wizardManager.EnableShowHighlightsChanged -= OnEnableShowHighlightsChanged;
            _schemaProvider.SourceSchemaChanged -= OnSourceSchemaChanged;
            // An unconfirmed close passes DetectionTypeData.None, so the chosen type is handed
            // back only on confirmation.
            await _wizardManager.CloseManualSchemaDetectionAsync(isConfirmed ? _context.DetectionTypeData : DetectionTypeData.None);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Does nothing unless Window is an IDetectionTypeWindow; telemetry compares the chosen
        /// type with the recommendation and is not awaited.
        /// </summary>
        internal async Task ConfirmDetectionAsync()
        {
            if (Window is not IDetectionTypeWindow window)
            {
                return;
            }

            if (_configService.Get().Settings.EnableSourceTypeDetection)
            {
                _telemetryService.SendSourceTypeAsync(DetectionType, RecommendedType).DoNotAwait();
            }

            await window.CloseAsync(true);
        }

        internal async Task CancelDetectionAsync()
        {
            if (Window is not IDetectionTypeWindow window)
            {
                return;
            }

            await window.CloseAsync(false);
        }

        #endregion

        #region Detection

        /// <summary>
        /// Universal-extractor types first get their extractor type from the classifier. Detection
        /// then runs with Restore cancellation mode; if it returns false and the wizard is no
        /// longer Detecting, the type is reset to the schema's.
        /// </summary>
        internal async Task ApplyDetectionAsync()
        {
            if (DetectionType.IsUniversalExtractor())
            {
                _context.DetectionTypeData.UniversalExtractorType = await GetUniversalExtractorType(_context.IndicateData, _detectionTokenSource.Token);
            }

            if (!await _wizardManager.DetectSourceAsync(_context, DetectionOptions.Default with
            {
                CancellationMode = DetectionCancellationMode.Restore
            })
            && _wizardManager.State != WizardState.Detecting)
            {
                ResetDetectionType();
            }
        }

        private Task DetectRecommendedTypeAsync(CancellationToken token)
        {
            // Runs on the thread pool, so the result is applied through the dispatcher while the
            // busy flag brackets the whole call.
            return Task.Run(async () =>
            {
                _isDetectingSourceType = true;
                OnIsBusyChanged();

                try
                {
                    var detection = await _detectionTypeProvider.GetCvBasedDetectionTypeAsync(_context.IndicateData, token);

                    // Checked after the await so a result arriving after CloseAsync is ignored.
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    _dispatcher.Invoke(() => SetRecommendedType(detection.DetectionType));
                }
                finally
                {
                    // Cleared in finally so the dialog leaves the busy state even when the lookup
                    // throws or is cancelled.
                    _isDetectingSourceType = false;
                    OnIsBusyChanged();
                }
            });
        }

        /// <summary>
        /// Makes sure the recommended type is listed, flags exactly that item as recommended, and
        /// preselects it only when the user has not chosen a type yet; that assignment goes through
        /// the DetectionType setter and so starts detection.
        /// </summary>
        private void SetRecommendedType(DetectionType type)
        {
            if (DetectionTypes.All(dt => dt.Type != type))
            {
                AddDetectionType(type);
            }

            RecommendedType = type;
            OnPropertyChanged(nameof(IsRecommendedSelected));

            DetectionTypes.ForEach(t => t.IsRecommended = t.Type == type);

            if (DetectionType == DetectionType.Unknown)
            {
                DetectionType = RecommendedType;
            }
        }

        private void ResetDetectionType()
        {
            // Falls back to the schema's own detection data, but only when its type is in the
            // list; otherwise None is used.
            var detectionType = SourceSchema?.DetectionTypeData ?? DetectionTypeData.None;

            if (!detectionType.IsNone()
             && !DetectionTypes.Any(dt => dt.Type == detectionType.DetectionType))
            {
                detectionType = DetectionTypeData.None;
            }

            TryUpdateDetectionType(detectionType);
        }

        private bool TryUpdateDetectionType(DetectionTypeData value)
        {
            // Equal data returns false, which keeps the setter from rerunning detection and from
            // raising redundant notifications.
            if (_context.DetectionTypeData.Equals(value))
            {
                return false;
            }

            _context = _context.Clone(value);
            OnPropertyChanged(nameof(DetectionType));
            OnPropertyChanged(nameof(IsRecommendedSelected));
            return true;
        }

        private bool CanExecuteConfirmDetectionType()
        {
            // Unknown can never be confirmed.
            if (DetectionType == DetectionType.Unknown)
            {
                return false;
            }

            // Example: a source that is still loading allows confirmation for any type except
            // RowDetection without waiting for a schema; a loaded source needs a schema.
            if (_schemaProvider.Source is IAsyncSchemaContext { IsLoaded: false } && DetectionType != DetectionType.RowDetection)
            {
                // When the source is not fully loaded, we can still allow the detection.
                return true;
            }

            if (_schemaProvider.SourceSchema == null)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Helpers

        private bool GetCanEnableHighlights()
        {
            // Highlights can be enabled in any state except Highlighting, where the selection
            // status must be Live or Closed.
            return _wizardManager.State != WizardState.Highlighting || _wizardManager.SelectionStatus is SelectionStatus.Live or SelectionStatus.Closed;
        }

        private string GetSourceSchemaDescription()
        {
            // A missing schema counts as zero elements, so it uses the plural format with 0 just
            // as an empty schema does.
            var count = SourceSchema?.GetElements().Count() ?? 0;
            if (count != 1)
            {
                return string.Format(UiPath_ClipboardAI.SourceSchemaDescription, count);
            }

            return UiPath_ClipboardAI.SourceSchemaDescriptionSingleField;
        }

        private void OnIsBusyChanged()
        {
            OnCanEnableHighlightsChanged();

            OnPropertyChanged(nameof(IsBusy));
            OnPropertyChanged(nameof(DetectionTypeLabel));
            OnPropertyChanged(nameof(DetectionTypeHint));
        }

        private void OnCanEnableHighlightsChanged()
        {
            // Dispatched because OnIsBusyChanged is also called from the recommendation task's
            // thread-pool thread.
            _dispatcher.Invoke(() =>
            {
                _confirmCommand.RaiseCanExecuteChanged();
            });

            OnPropertyChanged(nameof(CanEnableHighlights));
        }

        /// <summary>
        /// A schema change refreshes every property derived from it and re-evaluates confirmation,
        /// since CanExecuteConfirmDetectionType depends on the schema.
        /// </summary>
        private void OnSourceSchemaChanged(object sender, System.EventArgs e)
        {
            OnPropertyChanged(nameof(SourceSchema));
            OnPropertyChanged(nameof(SourceElements));
            OnPropertyChanged(nameof(SourceSchemaDescription));
            OnPropertyChanged(nameof(HasSourceSchema));
            OnPropertyChanged(nameof(IsShowHighlightsVisible));

            _dispatcher.Invoke(() =>
            {
                _confirmCommand.RaiseCanExecuteChanged();
            });
        }

        private void OnSelectionStatusChangedChanged(object sender, System.EventArgs e)
        {
            OnCanEnableHighlightsChanged();
        }

        private void OnEnableShowHighlightsChanged(object sender, System.EventArgs e)
        {
            OnPropertyChanged(nameof(EnableShowHighlights));
        }

        private void OnWizardManagerStateChanged(object sender, System.EventArgs e)
        {
            OnIsBusyChanged();
        }

        private void AddDetectionType(DetectionType type)
        {
            // Looks the type up among all provider infos, not only enabled ones; First throws if
            // the provider has no info for it.
            var detectionTypeInfo = _detectionTypeProvider.DetectionTypeInfos.First(dti => dti.DetectionType == type);
            var types = DetectionTypes.ToList();
            types.Add(CreateDetectionTypeItem(detectionTypeInfo));
            // The array is replaced rather than resized, and the change is announced so bindings
            // pick up the new list.
            DetectionTypes = types.ToArray();
            OnPropertyChanged(nameof(DetectionTypes));
        }

        /// <summary>
        /// The classifier is asked at most once; later calls return the cached type without using
        /// the token.
        /// </summary>
        private async Task<UniversalExtractorType> GetUniversalExtractorType(IndicateElementData data, CancellationToken token)
        {
            if (_universalExtractorType == null)
            {
                var sourceType = await _classifierService.GetSourceType(data, token);
                _universalExtractorType = sourceType.UniversalExtractorType;
            }

            return _universalExtractorType.Value;
        }

        private static DetectionTypeItemViewModel CreateDetectionTypeItem(DetectionTypeInfo t)
        {
            return new DetectionTypeItemViewModel
            {
                Label = t.DisplayName,
                Type = t.DetectionType
            };
        }

        #endregion
    }
}
