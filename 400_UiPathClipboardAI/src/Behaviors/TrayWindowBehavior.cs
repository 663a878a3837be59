/*
 * Connects a WPF window to a notification-area icon so that closing the window hides it instead.
 * The constructor hooks the window's load and close events and the icon's menu events, and
 * resolves its services. A close is cancelled and the window hidden unless Exit has set the exit
 * flag first. On load the icon's text and image are inferred before it is made visible, the Closed
 * handler disposes the icon, and login and logout failures go to the exception service.
 */
using ActiproSoftware.Windows.Controls.Ribbon;

using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows;

using UiPath.ClipboardAI.Services.Auth;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Behaviors;
internal class TrayWindowBehavior
{
    private readonly IWizardManager _wizardManager;
    private readonly ITelemetryService _telemetryService;
    private readonly IOidcService _oidcService;
    private readonly IExceptionService _exceptionService;
    private readonly Window _window;
    private readonly TrayNotifyIcon _trayIcon;
    private readonly ITrayWindow _asTrayWindow;
    /// <summary>
    /// Set only by Exit and never cleared; once true, WindowClosing lets the close go ahead and
    /// Show returns without showing.
    /// </summary>
    private bool _isExitRequested;

    public TrayWindowBehavior(ITrayWindow window, IServiceResolver resolver)
    {
        _asTrayWindow = window;
        // A window that is not a WPF Window throws here, before any event is hooked.
        _window = window as Window ?? throw new ArgumentException($"{nameof(window)} must be an {nameof(Window)}.", nameof(window));
        _window.Loaded += WindowLoaded;
        _window.Closing += WindowClosing;
        _window.Closed += WindowClosed;

        var isDebugModeEnabled = resolver.Get<IConfigService>().IsDebugModeEnabled;
        _trayIcon = new TrayNotifyIcon(isDebugModeEnabled);

        _trayIcon.Show += TrayIconShow;
        _trayIcon.Login += TrayIconLogin;
        _trayIcon.Logout += TrayIconLogout;
        _trayIcon.ShowSettings += TrayIconShowSettings;
        _trayIcon.CopyDebugInfo += TrayIconCopyDebugInfo;
        _trayIcon.OpenLogs += TrayIconOpenLogs;
        _trayIcon.Exit += TrayIconExit;

        _wizardManager = resolver.Get<IWizardManager>();
        _telemetryService = resolver.Get<ITelemetryService>();
        _telemetryService.SendAppEventAsync(AppEvent.AppStarted).DoNotAwait();

        _oidcService = resolver.Get<IOidcService>();
        _exceptionService = resolver.Get<IExceptionService>();
    }

    /// <summary>
    /// Logs in without a cancellation token; any exception goes to the exception service instead of
    /// faulting the returned task, so the tray handler can start it without awaiting.
    /// </summary>
    public async Task Login()
    {
        try
        {
            await _oidcService.LoginAsync(CancellationToken.None);
        }
        catch (Exception e)
        {
            _exceptionService.ProcessException(e);
        }
    }

    public async Task Logout()
    {
        try
        {
            await _oidcService.LogoutAsync(CancellationToken.None);
        }
        catch (Exception e)
        {
            _exceptionService.ProcessException(e);
        }
    }

    /// <summary>
    /// Returns without showing while the tray icon is hidden or after Exit; OpenedFromTrayIcon is
    /// sent only when sendTelemetry is true.
    /// </summary>
    public void Show(bool sendTelemetry = true)
    {
        if (!_trayIcon.Visible || _isExitRequested)
        {
            return;
        }
        if (sendTelemetry)
        {
            _telemetryService.SendAppEventAsync(AppEvent.OpenedFromTrayIcon).DoNotAwait();
        }
        _asTrayWindow.Show();
    }

    public void Hide()
    {
        _telemetryService.SendAppEventAsync(AppEvent.HiddenToTrayIcon).DoNotAwait();
        _asTrayWindow.Hide();
    }

    public void HideTrayIcon() => _trayIcon.Visible = false;

    public void ShowTrayIcon() => _trayIcon.Visible = true;

    public void CopyDebugInfo()
    {
        _wizardManager.CopyCurrentSessionInfo();
    }

    public void OpenLogs()
    {
        _wizardManager.OpenLogs();
    }

    /// <summary>
    /// Blocks the caller for up to 500 ms while the Closed event is sent, then goes on either way;
    /// the flag must be set before Close so that WindowClosing does not cancel it.
    /// </summary>
    public void Exit()
    {
        const int timeout = 500;
        _telemetryService.SendAppEventAsync(AppEvent.Closed).Wait(timeout);
        _isExitRequested = true;
        _asTrayWindow.Close();
    }

    private void TrayIconShow(object? sender, EventArgs e)
    {
        Show(true);
    }

    private void TrayIconLogin(object? sender, EventArgs e) => Login().DoNotAwait();

    private void TrayIconLogout(object? sender, EventArgs e) => Logout().DoNotAwait();

    private void TrayIconShowSettings(object? sender, EventArgs e)
    {
        _wizardManager.ShowSettingsWindow();
    }

    private void TrayIconExit(object? sender, EventArgs e)
    {
        Exit();
    }

    private void TrayIconCopyDebugInfo(object? sender, EventArgs e)
    {
        CopyDebugInfo();
    }

    private void TrayIconOpenLogs(object? sender, EventArgs e)
    {
        OpenLogs();
    }

    private void WindowClosed(object? sender, EventArgs e)
    {
        _trayIcon.Dispose();
    }

    /// <summary>
    /// A close already cancelled by another handler is left alone; otherwise, unless Exit asked for
    /// it, the close is cancelled and the window hidden, which also sends HiddenToTrayIcon.
    /// </summary>
    private void WindowClosing(object? sender, System.ComponentModel.CancelEventArgs e)
    {
        if (e.Cancel)
        {
            return;
        }
        if (_isExitRequested)
        {
            return;
        }
        e.Cancel = true;
        Hide();
    }

    private void WindowLoaded(object sender, RoutedEventArgs e)
    {
        InferText();
        InferIcon();
        _trayIcon.Visible = true;
    }

    private void InferText()
    {
        // A RibbonWindow with a non-null ApplicationName uses that name; any other window, or a
        // null name, falls back to Title.
        _trayIcon.Text = (_window as RibbonWindow)?.ApplicationName ?? _window.Title;
    }

    /// <summary>
    /// Tries the packed tray.ico first, then the window's own icon, then the icon tied to the
    /// running executable; if all fail, the tray icon is left unchanged.
    /// </summary>
    private void InferIcon()
    {
        const string trayIconPath = "pack://application:,,,/tray.ico";
        if (TryInferIconFromResource(trayIconPath, out var icon))
        {
            _trayIcon.Icon = icon;
            return;
        }
        // A window with no icon skips this step and falls through to the executable's icon.
        if (_window.Icon != null && TryInferIconFromResource(_window.Icon.ToString(), out icon))
        {
            _trayIcon.Icon = icon;
            return;
        }
        if (TryInferIconFromExe(out icon))
        {
            _trayIcon.Icon = icon;
        }
    }

    private static bool TryInferIconFromExe(out Icon? icon)
    {
        icon = null;
        try
        {
            // The entry assembly's location is tried first, and the process's main module file
            // only when that is null; an exception is traced and reported as false.
            var gestion = Assembly.GetEntryAssembly()?.Location;
            gestion ??= Process.GetCurrentProcess().MainModule?.FileName;
            if (gestion != null)
            {
                icon = Icon.ExtractAssociatedIcon(gestion);
                return true;
            }
            return false;
        }
        catch (Exception e)
        {
            e.Trace();
            return false;
        }
    }

    private static bool TryInferIconFromResource(string path, out Icon? icon)
    {
        icon = null;
        try
        {
            // A missing resource gives a null stream and false; a bad URI or unreadable icon data
            // throws and is traced. The stream is disposed when the method returns.
            using var stream = Application.GetResourceStream(new Uri(path))?.Stream;
            if (stream == null)
            {
                return false;
            }
            icon = new Icon(stream);
            return true;
        }
        catch (Exception e)
        {
            e.Trace();
            return false;
        }
    }
}
