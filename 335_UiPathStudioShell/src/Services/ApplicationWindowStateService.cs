/*
 * Gives non-UI code access to the WPF main window: reading and setting its state, flashing the
 * taskbar, bringing it to the front and exposing its native handle. Window access goes through the
 * dispatcher service, because WPF windows may only be touched on their UI thread.
 * WindowStateChanged forwards the main window's StateChanged event, which is hooked lazily when a
 * handler is first added. A separate flag is set for the lifetime of a disposable scope and is
 * read through IsInternalStateChangeScope.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.App.Dispose;
using WindowState = System.Windows.WindowState;

namespace UiPath.Studio.Shell.Services
{
    public sealed class ApplicationWindowStateService : IApplicationWindowStateService
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly Contracts.ISettingsService _settingsService;
        private Window _mainWindow;
        /// <summary>
        /// Resolved once, on the first read of Handle. Whatever GetMainWindowHandle returns then,
        /// including IntPtr.Zero, is kept for the lifetime of the service.
        /// </summary>
        private readonly Lazy<IntPtr> _handle;
        private bool _isInternalStateChangeScope;
        public ApplicationWindowStateService(IDispatcherService dispatcherService, Contracts.ISettingsService settingsService)
        {
            _dispatcherService = dispatcherService;
            _settingsService = settingsService;
            _handle = new Lazy<IntPtr>(() => GetMainWindowHandle());
        }

        public event EventHandler<WindowState> WindowStateChanged
        {
            add
            {
                // The StateChanged hook is attached only once, and only if a main window exists
                // when a handler is added; if none exists yet, a later add attaches it. Removing
                // handlers never detaches it.
                if (Application.Current.MainWindow != null && _mainWindow == null)
                {
                    _mainWindow = Application.Current.MainWindow;
                    _mainWindow.StateChanged += MainWindow_StateChanged;
                }
                _windowStateChangedEvent += value;
            }
            remove { _windowStateChangedEvent -= value; }
        }
        
        public WindowState WindowState
        {
            get
            {
                WindowState state = default;
                // InvokeIfRequired runs the lambda on the UI thread, and the captured local
                // carries the window state back to the caller.
                _dispatcherService.InvokeIfRequired(() => { state = Application.Current.MainWindow.WindowState; });
                return state;
            }
        }

        public bool MinimizeOnRun => _settingsService.GetSettingObject<ShellSettings>().MinimizeOnRun;

        public IntPtr Handle => _handle.Value;
        public bool IsInternalStateChangeScope => _isInternalStateChangeScope;

        #region Public methods

        public event EventHandler ApplicationWindowReady;

        public void TriggerApplicationWindowReady()
        {
            ApplicationWindowReady?.Invoke(this, EventArgs.Empty);
        }

        public void FlashTaskBarIconIfInactive()
        {
            _dispatcherService.Invoke(() =>
            {
                if (!Application.Current.MainWindow.IsActive)
                {
                    WindowUtils.FlashWindow(Application.Current.MainWindow);
                }
            });
        }

        public void SetMainWindowState(WindowState state)
        {
            _dispatcherService.Invoke(() =>
            {
                Application.Current.MainWindow.WindowState = state;
                Application.Current.MainWindow.Activate();
            });
        }

        /// <summary>
        /// Queues SetMainWindowState on the dispatcher asynchronously. SetMainWindowState then
        /// calls Invoke from the UI thread itself.
        /// </summary>
        public async Task SetMainWindowStateAsync(WindowState state)
        {
            await _dispatcherService.InvokeAsync(() =>
            {
                SetMainWindowState(state);
            });
        }

        private event EventHandler<WindowState> _windowStateChangedEvent;

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            _windowStateChangedEvent?.Invoke(this, Application.Current.MainWindow.WindowState);
        }

        public async Task BringMainWindowToFront()
        {
            await _dispatcherService.InvokeAsync(() =>
            {
                var mainWindow = Application.Current?.MainWindow;
                if (mainWindow != null)
                {
                    // Shows a hidden window and un-minimizes it before raising it, so the window
                    // is visible when it is activated.
                    if (!mainWindow.IsVisible)
                    {
                        mainWindow.Show();
                    }
                    
                    if (mainWindow.WindowState == System.Windows.WindowState.Minimized)
                    {
                        mainWindow.WindowState = System.Windows.WindowState.Normal;
                    }
                    
                    // Setting Topmost and clearing it again raises the window above the others
                    // without leaving it pinned on top.
                    mainWindow.Topmost = true;
                    mainWindow.Topmost = false;
                    mainWindow.Activate();
                }
            });
        }

        #endregion

        #region Private methods

        private IntPtr GetMainWindowHandle()
        {
            var handle = IntPtr.Zero;
            _dispatcherService.Invoke(() =>
            {
                // Returns IntPtr.Zero when there is no current Application. The interop helper
                // also yields zero if the main window has no native window yet.
                handle = Application.Current != null ? new WindowInteropHelper(Application.Current.MainWindow).Handle : IntPtr.Zero;
            });

            return handle;
        }
        public IDisposable BeginInternalStateChangeScope()
        {
            // Scopes are not counted: disposing any returned scope clears the flag, even if
            // another scope is still open.
            _isInternalStateChangeScope = true;
            return new DisposableAction(() => { _isInternalStateChangeScope = false; });
        }

        #endregion
    }
}
