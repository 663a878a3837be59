/*
 * Builds the ribbon toolbar view model and the whole tree of child view models it needs, wiring
 * each one to the services handed to the constructor. Create puts together a fixed sequence of
 * toolbar steps plus a dynamic island. The last of those steps receives its own sequence of
 * feedback steps. The two flags passed to Create are the only per-call inputs: isBackground
 * reaches only the dynamic island, and isAppIntegrated reaches only the negative feedback step.
 * Every other argument comes from the injected fields, so all view models built by one factory get
 * the same service references.
 */
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Steps;
using UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default;
using UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Feedback;
using UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Utils;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;
using IDispatcherService = UiPath.Shared.Activities.Design.Contracts.IDispatcherService;

namespace UiPath.ClipboardAI.Services;

internal class RibbonViewModelFactory : IRibbonViewModelFactory
{
    private readonly IWizardManager _wizardManager;
    private readonly IExecutionManager _executionManager;
    private readonly ISchemaProvider _schemaProvider;
    private readonly IFeedbackService _feedbackService;
    private readonly IDiagnosticsService _diagnosticsService;
    private readonly ITaggedLoggerFactory _loggerFactory;
    private readonly IDriverService _driverService;
    private readonly IUserIdentityProvider _userIdentityProvider;
    private readonly ISemaHttpClientBuilder _semaHttpClientBuilder;
    private readonly ITelemetryService _telemetryService;
    private readonly IActiveWindowProvider _activeWindowProvider;
    private readonly ISchemaMatchingProvider _schemaMatchingProvider;
    private readonly IActiveWindowListenersProxy _activeWindowListenersProxy;
    private readonly IApplicationIconProvider _applicationIconProvider;
    private readonly IShortcutsProvider _shortcutProvider;
    private readonly IIndicatedDataService _indicatedDataService;
    private readonly ITutorialManager _tutorialManager;
    private readonly IWindowManager _windowManager;
    private readonly IUserSettingsProvider _userSettingsProvider;
    private readonly IDispatcherService _dispatcherService;
    private readonly ISchemaHistoryProvider _schemaHistoryProvider;
    private readonly IUIAIntegrationContextService _uiAIntegrationContextService;

    /// <summary>
    /// Stores each of the 22 injected services unchanged in its matching field, and no view model
    /// is built until Create runs. The parameter order differs from the field order, so match them
    /// by name when adding a dependency.
    /// </summary>
    public RibbonViewModelFactory(
        IWizardManager wizardManager,
        IExecutionManager executionManager,
        IDriverService driverService,
        IDispatcherService dispatcherService,
        ISchemaProvider schemaProvider,
        IUserIdentityProvider userIdentityProvider,
        ISemaHttpClientBuilder semaHttpClientBuilder,
        ITelemetryService telemetryService,
        IActiveWindowProvider activeWindowProvider,
        ISchemaMatchingProvider schemaMatchingProvider,
        IActiveWindowListenersProxy activeWindowListenersProxy,
        IFeedbackService feedbackService,
        IDiagnosticsService diagnosticsService,
        ITaggedLoggerFactory loggerFactory,
        IApplicationIconProvider applicationIconProvider,
        IShortcutsProvider shortcutProvider,
        IIndicatedDataService indicatedDataService,
        ITutorialManager tutorialManager,
        IWindowManager windowManager,
        IUserSettingsProvider userSettingsProvider,
        ISchemaHistoryProvider schemaHistoryProvider,
        IUIAIntegrationContextService uiAIntegrationContextService)
    {
        _wizardManager = wizardManager;
        _executionManager = executionManager;
        _driverService = driverService;
        _dispatcherService = dispatcherService;
        _schemaProvider = schemaProvider;
        _userIdentityProvider = userIdentityProvider;
        _semaHttpClientBuilder = semaHttpClientBuilder;
        _telemetryService = telemetryService;
        _activeWindowProvider = activeWindowProvider;
        _schemaMatchingProvider = schemaMatchingProvider;
        _activeWindowListenersProxy = activeWindowListenersProxy;
        _feedbackService = feedbackService;
        _diagnosticsService = diagnosticsService;
        _loggerFactory = loggerFactory;
        _applicationIconProvider = applicationIconProvider;
        _shortcutProvider = shortcutProvider;
        _indicatedDataService = indicatedDataService;
        _tutorialManager = tutorialManager;
        _windowManager = windowManager;
        _userSettingsProvider = userSettingsProvider;
        _schemaHistoryProvider = schemaHistoryProvider;
        _uiAIntegrationContextService = uiAIntegrationContextService;
    }

    /// <summary>
    /// Returns a new toolbar view model on every call. The step sequence is passed unevaluated, so
    /// no step view model exists until the toolbar enumerates it, while the dynamic island is
    /// constructed here before the toolbar.
    /// </summary>
    public RibbonToolbarViewModel Create(bool isBackground, bool isAppIntegrated)
    {
        var steps = GetSteps(isAppIntegrated);
        var dynamicIsland = CreateDynamicIslandViewModel(isBackground);
        var viewModel = new RibbonToolbarViewModel(steps, dynamicIsland, _wizardManager, _executionManager, _dispatcherService, _driverService);
        return viewModel;
    }


    /// <summary>
    /// As an iterator, this runs nothing until it is enumerated, and each new enumeration builds a
    /// new set of steps, including new settings, source preview and history popups for the default
    /// step. Steps are yielded in a fixed order: default, progress, range, feedback.
    /// </summary>
    private IEnumerable<IRibbonToolbarStepViewModel> GetSteps(bool isAppIntegrated)
    {
        // The three popup view models are created anew each time this step is yielded rather than
        // cached in fields.
        yield return new DefaultRibbonToolbarStepViewModel(CreateSettingsPopupViewModel(), CreateSourcePreviewViewModel(), CreateClipboardHistoryPopupViewModel(), _windowManager, _wizardManager, _activeWindowProvider, _schemaProvider, _schemaMatchingProvider, _telemetryService, _dispatcherService, _activeWindowListenersProxy, _shortcutProvider);
        yield return new ProgressRibbonToolbarStepViewModel(_wizardManager, _executionManager, _schemaMatchingProvider, _uiAIntegrationContextService);
        yield return new RangeRibbonToolbarStepViewModel(_wizardManager, _schemaProvider);
        // The feedback steps are handed over as another lazy sequence, so they are built only when
        // the feedback step enumerates them, using the isAppIntegrated value from this call.
        yield return new FeedbackRibbonToolbarStepViewModel(GetFeedbackSteps(isAppIntegrated), _userSettingsProvider, _dispatcherService);
    }

    /// <summary>
    /// Also lazy, and yields default, positive and negative feedback steps in that order.
    /// </summary>
    private IEnumerable<IFeedbackStepViewModel> GetFeedbackSteps(bool isAppIntegrated)
    {
        // Each feedback step gets its own countdown instance because CreateCountdownViewModel is
        // called once per step, so the countdowns share no state.
        yield return new DefaultFeedbackStepViewModel(CreateCountdownViewModel(), _wizardManager, _feedbackService, _diagnosticsService, _schemaMatchingProvider, _loggerFactory, _shortcutProvider);
        yield return new PositiveFeedbackStepViewModel(CreateCountdownViewModel(), _wizardManager, _feedbackService, _diagnosticsService, _schemaMatchingProvider, _loggerFactory, _shortcutProvider);
        // Only the negative step is told whether the app is integrated.
        yield return new NegativeFeedbackStepViewModel(isAppIntegrated, CreateCountdownViewModel(), _wizardManager, _feedbackService, _diagnosticsService, _schemaMatchingProvider, _loggerFactory, _shortcutProvider);
    }

    private IRibbonToolbarDynamicIslandViewModel CreateDynamicIslandViewModel(bool isBackground)
    {
        return new RibbonToolbarDynamicIslandViewModel(isBackground, _dispatcherService);
    }

    /// <summary>
    /// Used only to feed the settings popup, so each settings popup gets its own user info view
    /// model.
    /// </summary>
    private IUserInfoViewModel CreateUserInfoViewModel()
    {
        return new UserInfoViewModel(_userIdentityProvider, _semaHttpClientBuilder, _telemetryService);
    }

    private ISettingsPopupViewModel CreateSettingsPopupViewModel()
    {
        return new SettingsPopupViewModel(CreateUserInfoViewModel(), _wizardManager, _tutorialManager, _windowManager, _shortcutProvider);
    }

    private ISourcePreviewViewModel CreateSourcePreviewViewModel()
    {
        return new SourcePreviewViewModel(_schemaProvider, _applicationIconProvider, _indicatedDataService);
    }

    private ISchemaHistoryPopupViewModel CreateClipboardHistoryPopupViewModel()
    {
        return new SchemaHistoryPopupViewModel(_schemaHistoryProvider, _applicationIconProvider, _indicatedDataService, _dispatcherService, _schemaProvider);
    }

    /// <summary>
    /// Static because the countdown takes no services, and each call returns a separate instance.
    /// </summary>
    private static IStepCountdownViewModel CreateCountdownViewModel()
    {
        return new StepCountdownViewModel();
    }
}
