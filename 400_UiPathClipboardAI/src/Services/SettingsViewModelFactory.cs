/*
 * Builds the settings window's view model by assembling six tab view models from the services
 * injected once at construction. Each call to CreateSettingsViewModel reads startup data from the
 * current process and creates fresh tab instances that share those services. It then passes the
 * ordered tab list and the requested starting tab to SettingsViewModel. The shortcuts tab receives
 * the general tab instance, so the general tab must be built first.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.ClipboardAI.Services.Auth;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.ClipboardAI.ViewModels.Settings;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Registered in the ActivityDependenciesSetup phase with order 41; the ShortcutsProvider this
/// factory depends on carries order 40 in the same phase.
/// </summary>
[RegistrationOrder(41, RegistrationPhase.ActivityDependenciesSetup)]
internal class SettingsViewModelFactory : ISettingsViewModelFactory
{
    /// <summary>
    /// These fields are only handed on to the tab view models or to SettingsViewModel; the factory
    /// itself calls none of them.
    /// </summary>
    private readonly IWizardManager _wizardManager;
    private readonly IShortcutsProvider _shortcutsProvider;
    private readonly IWindowsRegistryService _windowsRegistryService;
    private readonly IWindowService _windowService;
    private readonly IConfigService _configService;
    private readonly ITelemetryService _telemetryService;
    private readonly IUserIdentityProvider _userIdentityProvider;
    private readonly IUserIdService _userIdService;
    private readonly IClipboardService _clipboardService;
    private readonly IUserConsumptionManager _userConsumptionManager;
    private readonly IOidcService _oidcService;
    private readonly IUserSettingsProvider _userSettingsProvider;
    private readonly ITutorialManager _tutorialManager;
    private readonly IWindowManager _windowManager;
    private readonly IAutoUpdateManager _autoUpdateManager;
    private readonly IExceptionService _exceptionService;
    private readonly IDocumentUnderstandingDiscoveryService _duDiscoveryService;
    private readonly IFeedbackService _feedbackService;
    private readonly IDiagnosticsService _diagnosticsService;
    private readonly IOperationModeService _operationModeService;
    private readonly ITaggedLoggerFactory _taggedLoggerFactory;

    /// <summary>
    /// Only stores each dependency; no service is called or checked for null at construction time.
    /// </summary>
    public SettingsViewModelFactory(
        IWizardManager wizardManager,
        IShortcutsProvider shortcutsProvider,
        IWindowsRegistryService windowsRegistryService,
        IWindowService windowService,
        ITelemetryService telemetryService,
        IUserIdentityProvider userIdentityProvider,
        IUserIdService userIdService,
        IClipboardService clipboardService,
        IOidcService oidcService,
        IUserConsumptionManager userConsumptionManager,
        IConfigService configService,
        IUserSettingsProvider userSettingsProvider,
        ITutorialManager tutorialManager,
        IWindowManager windowManager,
        IAutoUpdateManager autoUpdateManager,
        IExceptionService exceptionService,
        IDocumentUnderstandingDiscoveryService duDiscoveryService,
        IFeedbackService feedbackService,
        IDiagnosticsService diagnosticsService,
        IOperationModeService operationModeService,
        ITaggedLoggerFactory taggedLoggerFactory)
    {
        _wizardManager = wizardManager;
        _shortcutsProvider = shortcutsProvider;
        _windowsRegistryService = windowsRegistryService;
        _windowService = windowService;
        _telemetryService = telemetryService;
        _userIdentityProvider = userIdentityProvider;
        _userIdService = userIdService;
        _clipboardService = clipboardService;
        _userConsumptionManager = userConsumptionManager;
        _oidcService = oidcService;
        _configService = configService;
        _userSettingsProvider = userSettingsProvider;
        _tutorialManager = tutorialManager;
        _windowManager = windowManager;
        _autoUpdateManager = autoUpdateManager;
        _exceptionService = exceptionService;
        _duDiscoveryService = duDiscoveryService;
        _feedbackService = feedbackService;
        _diagnosticsService = diagnosticsService;
        _operationModeService = operationModeService;
        _taggedLoggerFactory = taggedLoggerFactory;
    }

    /// <summary>
    /// selectedTab is matched against each tab's Id, not its position in the list; isIntegratedApp
    /// is forwarded to every tab except the data extractors tab.
    /// </summary>
    public SettingsViewModel CreateSettingsViewModel(int selectedTab = 0, bool isIntegratedApp = false)
    {
        // Read on every call, so each new settings view model gets the current process's startup
        // data.
        var appData = ApplicationStartupData.FromCurrentProcess();
        var generalTabViewModel = new GeneralTabViewModel(isIntegratedApp, _windowsRegistryService, appData, _windowService, _telemetryService, _userSettingsProvider, _configService, _autoUpdateManager);
        // Takes the general tab instance created just above, so these two lines cannot be swapped.
        var shortcutsTabViewModel = new ShortcutsTabViewModel(isIntegratedApp, _shortcutsProvider, _windowService, _configService, generalTabViewModel);
        var userProfileTabViewModel = new ProfileTabViewModel(isIntegratedApp, _userIdentityProvider, _userConsumptionManager, _oidcService, _userIdService, _clipboardService, _exceptionService, _configService);
        var dataExtractorsTabViewModel = new DataExtractorsTabViewModel(_userSettingsProvider, _windowService, _duDiscoveryService);
        var feedbackTabViewModel = new FeedbackTabViewModel(isIntegratedApp, _feedbackService, _diagnosticsService, _taggedLoggerFactory);
        var helpTabViewModel = new HelpTabViewModel(isIntegratedApp, _tutorialManager, _windowManager, _windowService, _shortcutsProvider, _diagnosticsService);
        // This is the order in which the tabs are passed to SettingsViewModel: profile first, then
        // general, shortcuts, data extractors, feedback and help.
        var viewModels = new List<ITabViewModel>
        {
            userProfileTabViewModel,
            generalTabViewModel,
            shortcutsTabViewModel,
            dataExtractorsTabViewModel,
            feedbackTabViewModel,
            helpTabViewModel
        };
        // FirstOrDefault picks the first tab whose Id equals selectedTab; for example, selectedTab
        // 3 selects whichever tab reports Id 3, and if no tab has that Id the selected-tab
        // argument is null.
        return new SettingsViewModel(_operationModeService, _wizardManager, viewModels, viewModels.FirstOrDefault(t => t.Id == selectedTab));
    }
}
