using System;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.UIAutomationNext.Contracts;
using IDispatcherService = UiPath.Shared.Activities.Design.Contracts.IDispatcherService;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default;

/// <summary>
/// The toolbar's default step: it starts the indications (copy a source, copy a region, paste to a
/// destination, copy again from the history), cancels them, and tracks which indicate button the
/// pointer is over. It holds the settings, source preview and history popups.
/// </summary>
internal class DefaultRibbonToolbarStepViewModel : BaseRibbonToolbarStepViewModel
{
    private readonly IWindowManager _windowManager;
    private readonly IWizardManager _wizardManager;
    private readonly IActiveWindowProvider _activeWindowProvider;
    private readonly ISchemaProvider _schemaProvider;
    private readonly ISchemaMatchingProvider _schemaMatchingProvider;
    private readonly ITelemetryService _telemetryService;
    private readonly IDispatcherService _dispatcherService;
    private readonly IActiveWindowListenersProxy _activeWindowListenersProxy;
    private readonly IShortcutsProvider _shortcutsProvider;
    private bool _isHovered;
    private DefaultRibbonStepHoverType _hoverType;

    public DefaultRibbonToolbarStepViewModel(
        ISettingsPopupViewModel settingsPopup,
        ISourcePreviewViewModel sourcePreview,
        ISchemaHistoryPopupViewModel clipboardHistoryPopup,
        IWindowManager windowManager,
        IWizardManager wizardManager,
        IActiveWindowProvider activeWindowProvider,
        ISchemaProvider schemaProvider,
        ISchemaMatchingProvider schemaMatchingProvider,
        ITelemetryService telemetryService,
        IDispatcherService dispatcherService,
        IActiveWindowListenersProxy activeWindowListenersProxy,
        IShortcutsProvider shortcutsProvider)
    {
        SettingsPopup = settingsPopup;
        SourcePreview = sourcePreview;
        ClipboardHistoryPopup = clipboardHistoryPopup;
        _windowManager = windowManager;
        _wizardManager = wizardManager;
        _activeWindowProvider = activeWindowProvider;
        _schemaProvider = schemaProvider;
        _schemaMatchingProvider = schemaMatchingProvider;
        _telemetryService = telemetryService;
        _dispatcherService = dispatcherService;
        _activeWindowListenersProxy = activeWindowListenersProxy;
        _shortcutsProvider = shortcutsProvider;

        IndicateSourceCommand = new Command(() => IndicateAsync(new IndicateRequest { IsSource = true }).DoNotAwait());
        IndicateRegionCommand = new Command(() => IndicateAsync(new IndicateRequest { IsSource = true, Mode = IndicateMode.RegionSelect }).DoNotAwait());
        IndicateDestinationCommand = new Command(() => IndicateAsync(new IndicateRequest { IsSource = false }).DoNotAwait());
        IndicateDestinationWithMapperCommand = new Command(() => IndicateDestinationWithMapperAsync().DoNotAwait());
        CancelIndicateCommand = new Command(() => _wizardManager.CancelIndicateAsync().DoNotAwait());
        CopyFromHistoryCommand = new Command<HistoryEntryPreviewViewModel>(CopyFromHistory);
        HoverCommand = new Command(() => IsHovered = true);
        BlurCommand = new Command(() =>
        {
            IsHovered = false;
            HoverType = DefaultRibbonStepHoverType.None;
        });
        HoverIndicateCommand = new Command<ExecuteOperationAction>(OnHoverIndicate);
        BlurIndicateCommand = new Command(() => HoverType = DefaultRibbonStepHoverType.None);

        _wizardManager.StateChanged += OnWizardStateChanged;
        _wizardManager.IsIndicatingSourceChanged += OnWizardStateChanged;
    }

    public override RibbonToolbarStep Type => RibbonToolbarStep.Default;
    public ISettingsPopupViewModel SettingsPopup { get; }
    public ISourcePreviewViewModel SourcePreview { get; }
    public ISchemaHistoryPopupViewModel ClipboardHistoryPopup { get; }
    public bool IsIndicating => _wizardManager.IsIndicating;
    public bool IsIndicatingSource => _wizardManager.IsIndicatingSource;
    public ICommand IndicateSourceCommand { get; }
    public ICommand IndicateRegionCommand { get; }
    public ICommand IndicateDestinationCommand { get; }
    public ICommand IndicateDestinationWithMapperCommand { get; }
    public ICommand CancelIndicateCommand { get; }
    public ICommand CopyFromHistoryCommand { get; }
    public ICommand HoverCommand { get; }
    public ICommand BlurCommand { get; }
    public ICommand HoverIndicateCommand { get; }
    public ICommand BlurIndicateCommand { get; }

    public bool IsHovered
    {
        get => _isHovered;
        private set => SetIfChanged(value, ref _isHovered);
    }

    public DefaultRibbonStepHoverType HoverType
    {
        get => _hoverType;
        private set => SetIfChanged(value, ref _hoverType);
    }

    private Task IndicateAsync(IndicateRequest request)
    {
        // A busy wizard (an operation already running) takes no new indication.
        return _wizardManager.IsBusy ? Task.CompletedTask : _wizardManager.IndicateAsync(request);
    }

    /// <summary>
    /// The paste popup's "paste with mapper", as its shortcut does it: with a copied source and an idle wizard, the
    /// mapper is requested, then the destination is indicated.
    /// </summary>
    private Task IndicateDestinationWithMapperAsync()
    {
        if (_wizardManager.State != WizardState.Idle || _schemaProvider.Source is null)
        {
            return Task.CompletedTask;
        }

        _schemaMatchingProvider.RequestMapper();
        return _wizardManager.IndicateAsync(new IndicateRequest { IsSource = false });
    }

    /// <summary>
    /// The entry's data is copied again as the source; the history popup closes first.
    /// </summary>
    private void CopyFromHistory(HistoryEntryPreviewViewModel entry)
    {
        ClipboardHistoryPopup.IsOpen = false;
        IndicateAsync(new IndicateRequest { IsSource = true, Mode = new HistoryIndicateMode { HistoryEntryId = entry.Entry.Id } }).DoNotAwait();
    }

    private void OnHoverIndicate(ExecuteOperationAction action)
    {
        HoverType = action == ExecuteOperationAction.Source || action == ExecuteOperationAction.SelectSubregion
            ? DefaultRibbonStepHoverType.Source
            : DefaultRibbonStepHoverType.Destination;
    }

    private void OnWizardStateChanged(object sender, EventArgs e)
    {
        OnPropertyChanged(nameof(IsIndicating));
        OnPropertyChanged(nameof(IsIndicatingSource));
    }
}
