/*
 * Builds each application window together with its view model and returns the view model, which is
 * what callers use to show, close or query the window. A static field holds the most recent
 * toolbar window. Most other windows are tied to that toolbar through
 * ToolbarExtensionWindowBehavior, and the Google sign-in window uses it as its owner, so the
 * toolbar should be created first. Several windows also get a RememberLastPositionBehaviour built
 * from the injected position, DPI, Win32 and settings services.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using UiPath.ClipboardAI.Behaviors;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Models.Contracts;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.ClipboardAI.ViewModels.Tutorial;
using UiPath.ClipboardAI.Windows;
using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.ClipboardAI.Windows.Tutorial;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Recorder.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Behaviors;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

[ExcludeFromCodeCoverage]
internal class WindowFactory : IWindowFactory
{
    /// <summary>
    /// Static, so it is shared by every factory instance. It is set only by
    /// CreateNoRibbonToolbarWindow and CreateToolbarWindow, and the latest call replaces the
    /// earlier window. Until one of them runs it is null.
    /// </summary>
    private static Window s_toolbarWindow;
    private readonly IUserSettingsProvider _userSettingsProvider;
    private readonly IWindowPositionService _windowPositionService;
    private readonly IUiDpiService _uiDpiService;
    private readonly IWin32Service _win32Service;
    private readonly IExceptionService _exceptionService;

    public WindowFactory(IUserSettingsProvider userSettingsProvider, IWindowPositionService windowPositionService, IUiDpiService uiDpiService, IWin32Service win32Service, IExceptionService exceptionService)
    {
        _userSettingsProvider = userSettingsProvider;
        _windowPositionService = windowPositionService;
        _uiDpiService = uiDpiService;
        _win32Service = win32Service;
        _exceptionService = exceptionService;
    }

    public IApplicationToastWindowViewModel CreateApplicationToastWindow()
    {
        var viewModel = new ApplicationToastWindowViewModel();
        // The window instance is not kept here. It is built around the view model, and callers
        // reach it only through the returned view model.
        _ = new ApplicationToastWindow(viewModel);
        return viewModel;
    }

    public IApplicationOverlayWindowViewModel CreateApplicationOverlayWindow()
    {
        var viewModel = new ApplicationOverlayWindowViewModel();
        _ = new ApplicationOverlayWindow(viewModel);
        return viewModel;
    }

    public ISchemaMatchingViewModel CreateSchemaMatchingWindow(SchemaMatching schemaMatching)
    {
        var viewModel = new SchemaMatchingViewModel(schemaMatching, ServiceResolver.Instance);
        var window = new SchemaMatchingWindow(viewModel);
        AttachToolbarExtensionWindowBehavior(window);
        // Unlike the detection-type, preview and settings windows, this window passes false for
        // saveAtLocationChanged.
        AttachRememberLastPositionBehaviour(window, saveAtLocationChanged: false);
        return viewModel;
    }

    public IWindowViewModel CreateDetectionTypeWindow(DetectionContext context)
    {
        var viewModel = new DetectionTypeWindowViewModel(context);
        var window = new DetectionTypeWindow(viewModel);
        AttachToolbarExtensionWindowBehavior(window);
        AttachRememberLastPositionBehaviour(window, saveAtLocationChanged: true);
        return viewModel;
    }

    public IWindowViewModel CreatePreviewExecutionWindow()
    {
        var viewModel = new PreviewExecutionViewModel();
        var window = new PreviewExecutionWindow(viewModel);
        AttachToolbarExtensionWindowBehavior(window);
        AttachRememberLastPositionBehaviour(window, saveAtLocationChanged: true);
        return viewModel;
    }

    /// <summary>
    /// Settings view model creation goes through the resolved factory, which receives the starting
    /// tab index (default 0) and the integrated-app flag.
    /// </summary>
    public IWindowViewModel CreateSettingsWindow(int selectedTab = 0, bool isIntegratedApp = false)
    {
        var settingsViewModelFactory = ServiceResolver.Get<ISettingsViewModelFactory>();
        var viewModel = settingsViewModelFactory.CreateSettingsViewModel(selectedTab, isIntegratedApp);
        var window = new SettingsWindow(viewModel);
        AttachToolbarExtensionWindowBehavior(window);
        AttachRememberLastPositionBehaviour(window, saveAtLocationChanged: true);
        return viewModel;
    }

    public IModalWindowViewModel CreateTrialExpirationWindow(UserConsumptionStatistics consumptionStatistics, UserInfo userInfo)
    {
        var viewModel = new TrialExpirationWindowViewModel(consumptionStatistics, userInfo, _exceptionService);
        var window = new TrialExpirationWindow(viewModel);
        // Only the toolbar behavior is attached here, so this window gets no remembered position.
        AttachToolbarExtensionWindowBehavior(window);
        return viewModel;
    }

    public IImageViewerWindowViewModel CreateImageViewerWindow(IImageViewerSourceProvider provider)
    {
        // A null provider returns null instead of building a window.
        if (provider == null)
            return null;

        var viewModel = new ImageViewerViewModel(provider);
        _ = new ImageViewerWindow(viewModel)
        {
            Owner = provider.Owner as Window
        };
        return viewModel;
    }

    public IModalWindowViewModel CreateSignInWithGoogleWindow()
    {
        var viewModel = new SignInWithGoogleWindowViewModel();
        _ = new SignInWithGoogleWindow(viewModel)
        {
            Owner = s_toolbarWindow
        };
        return viewModel;
    }

    public IWindowViewModel CreateNoRibbonToolbarWindow()
    {
        var window = new NoRibbonToolbarWindow();
        s_toolbarWindow = window;
        // The no-ribbon toolbar starts minimized and hidden from the taskbar.
        s_toolbarWindow.WindowState = WindowState.Minimized;
        s_toolbarWindow.ShowInTaskbar = false;
        return new UiPath.ClipboardAI.ViewModels.Ribbon.NoRibbonToolbarViewModel(window);
    }

    public IWindowViewModel CreateToolbarWindow(bool isBackground, bool isIntegratedApp)
    {
        var ribbonViewModelFactory = ServiceResolver.Get<IRibbonViewModelFactory>();
        var viewModel = ribbonViewModelFactory.Create(isBackground, isIntegratedApp);
        s_toolbarWindow = new RibbonToolbarWindow(viewModel);
        // A background start keeps the ribbon toolbar minimized. Otherwise it opens in its normal
        // state.
        s_toolbarWindow.WindowState = isBackground ? WindowState.Minimized : WindowState.Normal;
        return viewModel;
    }

    /// <summary>
    /// Static, so it can be called without a factory instance. It resolves its dependencies from
    /// ServiceResolver and returns the window itself, not its view model.
    /// </summary>
    public static TutorialWindow CreateTutorialWindow()
    {
        var viewModel = new TutorialViewModel(
            ServiceResolver.Get<IOperationModeService>(),
            ServiceResolver.Get<IWizardManager>(),
            ServiceResolver.Get<IAccountConfigurationService>(),
            ServiceResolver.Get<ITelemetryService>());
        var window = new TutorialWindow(viewModel);
        AttachToolbarExtensionWindowBehavior(window);
        return window;
    }

    /// <summary>
    /// No caller in this class passes minWindowSize, so it is always 50 here. The returned
    /// behaviour object is discarded by every caller.
    /// </summary>
    private RememberLastPositionBehaviour AttachRememberLastPositionBehaviour(Window window, int minWindowSize = 50, bool saveAtLocationChanged = true)
    {
        // If the settings provider does not implement IWindowPositionHandler, the cast passes null
        // to the behaviour.
        return new RememberLastPositionBehaviour(window, _userSettingsProvider as UiPath.UIAutomationNext.Contracts.IWindowPositionHandler,
            _windowPositionService, _uiDpiService, _win32Service, minWindowSize, saveAtLocationChanged);
    }

    private static void AttachToolbarExtensionWindowBehavior(Window window)
    {
        // The cast yields null when no toolbar has been created or the toolbar window does not
        // implement IToolbarWindow.
        ToolbarExtensionWindowBehavior.Attach(s_toolbarWindow as IToolbarWindow, window);
    }
}
