/*
 * Coordinates the application's windows and keeps one view model reference per window kind, so
 * repeated requests can reuse, refresh or ignore an open window instead of opening a second one.
 * New windows come from IWindowFactory. Message boxes go through IWindowService, and topmost and
 * no-activate state go through the two Win32 services. Initialize must run before the tray-icon
 * methods, and SetToolbarWindow must run before any toolbar method, because both fields are used
 * without null checks.
 */
using System.Windows;
using System.Windows.Forms;

using UiPath.ClipboardAI.Extensions;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Models.Contracts;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.Semantic.Activities.Models;
using UiPath.Shared.Activities.Design.Models;
using UiPath.Shared.Activities.Design.Models.Interfaces;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.Shared.Recorder.Design.Extensions;
using UiPath.Shared.Recorder.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services;

internal class WindowManager : IWindowManager, IServiceInitializer
{
    private readonly UiPath.Shared.Recorder.Services.Contracts.IWin32Service _sharedWin32Service;
    private readonly UiPath.UIAutomationNext.Contracts.IWin32Service _win32Service;
    private readonly IWindowFactory _windowFactory;
    private readonly IWindowService _windowService;
    private readonly IDispatcherService _dispatcherService;
    private readonly IOperationModeService _operationModeService;
    /// <summary>
    /// Assigned in Initialize from the initializer context. It is used only to hide or show the
    /// tray icon.
    /// </summary>
    private ISingleInstanceApp _app;
    /// <summary>
    /// Supplied through SetToolbarWindow rather than taken from the factory.
    /// </summary>
    private IToolbarWindow _toolbarWindow;
    private IWindowViewModel _detectionTypeViewModel;
    private IWindowViewModel _settingsViewModel;
    private IWindowViewModel _previewExecutionViewModel;
    private ISchemaMatchingViewModel _schemaMatchingViewModel;

    public WindowManager(UiPath.UIAutomationNext.Contracts.IWin32Service win32Service, UiPath.Shared.Recorder.Services.Contracts.IWin32Service sharedWin32Service,
        IWindowFactory windowFactory, IWindowService windowService, IDispatcherService dispatcherService,
        IOperationModeService operationModeService)
    {
        _sharedWin32Service = sharedWin32Service;
        _win32Service = win32Service;
        _windowFactory = windowFactory;
        _windowService = windowService;
        _dispatcherService = dispatcherService;
        _operationModeService = operationModeService;
    }

    public void Initialize(ServiceInitializerContext context)
    {
        _app = context.App;
    }

    public void EnableUI()
    {
        // When the mode service returns true the method stops here. Only a false result forces the
        // toolbar visible.
        if (_operationModeService.EnableUI())
            return;

        EnsureVisibleToolbarWindow();
    }

    public void HideAppTrayIcon()
    {
        _app.HideTrayIcon();
    }

    public void ShowAppTrayIcon()
    {
        _app.ShowTrayIcon();
    }

    public void ShowPreviewExecutionWindow()
    {
        // No open-window check is made, so each call creates a new preview window and overwrites
        // the previous reference.
        _previewExecutionViewModel = _windowFactory.CreatePreviewExecutionWindow();
        _previewExecutionViewModel.Show();
    }

    public void ClosePreviewExecutionWindow()
    {
        if (_previewExecutionViewModel == null || _previewExecutionViewModel.IsClosed)
            return;

        _previewExecutionViewModel.Close();
        // Clearing the reference makes a second close call return early.
        _previewExecutionViewModel = null;
    }

    public void ShowDetectionTypeWindow(DetectionContext context)
    {
        // At most one detection window is open at a time. While one is open, the call is ignored
        // and the new context is dropped.
        if (_detectionTypeViewModel is not null && !_detectionTypeViewModel.IsClosed)
            return;

        _detectionTypeViewModel = _windowFactory.CreateDetectionTypeWindow(context);
        _detectionTypeViewModel.Show();

    }

    public async Task CloseDetectionTypeWindowAsync(bool isConfirmed)
    {
        var window = this.GetDetectionTypeWindow();
        if (window is null)
            return;

        await window.CloseAsync(isConfirmed);

        // After the awaited close, pending dispatcher work is pumped before control returns to the
        // caller.
        _dispatcherService.DoEvents();
    }

    public IDetectionTypeWindow GetDetectionTypeWindow()
    {
        if (_detectionTypeViewModel == null || _detectionTypeViewModel.IsClosed)
            return null;

        // A view model whose window does not implement IDetectionTypeWindow is treated like a
        // closed one and yields null.
        if (_detectionTypeViewModel.Window is IDetectionTypeWindow detectionTypeWindow)
            return detectionTypeWindow;

        return null;
    }

    public bool ShowSignInWithGoogleWindow()
    {
        var viewModel = _windowFactory.CreateSignInWithGoogleWindow();
        return viewModel.ShowDialog();
    }

    public void ShowSchemaMatchingWindow(SchemaMatching schemaMatching)
    {
        // An open schema window is refreshed with the new data instead of being recreated.
        if (_schemaMatchingViewModel is not null && _schemaMatchingViewModel.IsClosed == false)
        {
            _schemaMatchingViewModel.NotifySchemaMatchingUpdated(schemaMatching);
            return;
        }

        _schemaMatchingViewModel = _windowFactory.CreateSchemaMatchingWindow(schemaMatching);
        _schemaMatchingViewModel.Show();
    }

    public ISchemaMatchingViewModel GetSchemaMatchingViewModel()
    {
        if (_schemaMatchingViewModel is null || _schemaMatchingViewModel.IsClosed == true)
            return null;

        return _schemaMatchingViewModel;
    }

    public void CloseSchemaMatchingWindow()
    {
        // The window is closed directly. The view model reference is kept, and its IsClosed state
        // is what later checks read.
        if (_schemaMatchingViewModel is not null && _schemaMatchingViewModel.IsClosed == false)
            _schemaMatchingViewModel.Window.Close();
    }

    public bool IsSchemaMatchingWindowOpen()
    {
        return _schemaMatchingViewModel is not null && _schemaMatchingViewModel.IsClosed == false;
    }

    public void ShowSettingsWindow(int settingsTab = 0)
    {
        if (_settingsViewModel is not null)
        {
            // An already open settings window is only activated, so the requested tab is ignored
            // in that case.
            if (_settingsViewModel.IsClosed == false)
            {
                _settingsViewModel.Window.Activate();
                return;
            }
        }

        _settingsViewModel = _windowFactory.CreateSettingsWindow(settingsTab, _operationModeService.IsIntegrated);
        _settingsViewModel.Show();
    }

    public void CloseSettingsWindow()
    {
        if (_settingsViewModel == null || _settingsViewModel.IsClosed)
            return;

        _settingsViewModel.Close();
    }

    public void ShowTrialExpirationWindow(UserConsumptionStatistics consumptionStatistics, UserInfo userInfo)
    {
        // Nothing is shown while the UI is disabled.
        if (_operationModeService.IsUIDisabled)
            return;

        var viewModel = _windowFactory.CreateTrialExpirationWindow(consumptionStatistics, userInfo);
        viewModel.ShowDialog();
    }

    public void ShowImageViewerWindow(UiPath.ClipboardAI.Models.Contracts.IImageViewerSourceProvider provider)
    {
        var imageViewerViewModel = _windowFactory.CreateImageViewerWindow(provider);
        imageViewerViewModel.ShowDialog();
    }

    public string ShowSelectFolderWindow()
    {
        // Uses the WinForms folder dialog and returns null on any result other than OK.
        var dialog = new FolderBrowserDialog();
        if (dialog.ShowDialog() != DialogResult.OK)
            return null;

        return dialog.SelectedPath;
    }

    public InstallUpdateTiming ShowUpdateAvailable(string version, string updateMessage)
    {
        var owner = _toolbarWindow as Window;
        // The toolbar becomes the owner only if it is the application's main window. Otherwise the
        // message box has no owner, and it also has none when Application.Current is null.
        if (owner != System.Windows.Application.Current?.MainWindow)
            owner = null;

        var settings = new MessageSettings()
        {
            Message = string.Format(updateMessage),
            Caption = string.Format(UiPath_ClipboardAI.UpdateAvailableTitle, version),
            Buttons = MessageBoxButton.OKCancel,
            Icon = MessageBoxImage.Information,
            Owner = owner,
            ButtonLabels = new[] { UiPath_ClipboardAI.UpdateNow, UiPath_ClipboardAI.UpdateOnClose },
        };

        var result = _windowService.Show(settings);
        // OK, shown with the update-now label, maps to Immediate. Cancel or any other result maps
        // to OnStart.
        return result == MessageBoxResult.OK
            ? InstallUpdateTiming.Immediate
            : InstallUpdateTiming.OnStart;
    }

    public void ShowServerMessage(ServerMessage message, out bool doNotShowAgain)
    {
        var settings = new MessageSettings()
        {
            Message = message.Text,
            Caption = message.Title,
            Buttons = MessageBoxButton.OK,
            Icon = message.MessageType.ToIcon(),
            CheckOptions =
            {
                Enable = message.IsSkippable,
                Text = UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.DoNotShowAgain,
            },
            Owner = _toolbarWindow as Window,
        };

        if (message.IsCloseRequested)
            settings.ButtonLabels = new[] { UiPath.UIAutomationNext.Properties.UiPath_UIAutomationNext.Close };

        _ = _windowService.Show(settings);
        // The checkbox value is read from the same settings object after the modal Show returns.
        doNotShowAgain = settings.CheckOptions.Value;
    }

    public bool IsToolbarVisible()
    {
        // Only the Normal state counts as visible, so a maximized toolbar returns false.
        return _toolbarWindow.WindowState == WindowState.Normal;
    }

    public bool EnsureVisibleToolbarWindow()
    {
        if (_operationModeService.IsUIDisabled) 
            return false;

        // Captured before the state change, so the return value tells the caller the toolbar had
        // been minimized.
        var wasMinimized = _toolbarWindow.WindowState == WindowState.Minimized;
        _toolbarWindow.NotifyEnsureVisibilityRequested();
        _toolbarWindow.WindowState = WindowState.Normal;

        EnsureTopMostWindow(_toolbarWindow);
        // The toolbar and each of its component handles are made topmost. Null windows and zero or
        // missing handles are skipped.
        _toolbarWindow.GetComponentsHandles().ForEach(this.EnsureTopMostWindow);

        return wasMinimized;
    }

    public void EnsureFocusableToolbarWindow(bool focusable = true)
    {
        // The flag is inverted: focusable true clears the no-activate style, and false sets it.
        _sharedWin32Service.AsNoActivateWindow(_toolbarWindow.WindowHandle, !focusable);
    }

    public void SetToolbarWindow(IToolbarWindow toolbarWindow)
    {
        _toolbarWindow = toolbarWindow;
    }

    public IToolbarWindow GetToolbarWindow()
    {
        return _toolbarWindow;
    }

    public void CloseToolbarWindow()
    {
        _toolbarWindow.Close();
    }

    private void EnsureTopMostWindow(IWindow window)
    {
        if (window == null)
            return;

        // A window without a native handle is skipped silently.
        if (!window.TryGetHandle(out var windowHandle))
            return;

        EnsureTopMostWindow(windowHandle);
    }

    private void EnsureTopMostWindow(IntPtr hWnd)
    {
        if (hWnd == IntPtr.Zero)
            return;

        _win32Service.SetTopMost(hWnd, true);
    }
}
