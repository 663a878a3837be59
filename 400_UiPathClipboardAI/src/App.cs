/*
 * Runs the application lifecycle: OnStartup awaits StartAsync, which applies the UI culture from
 * the parsed command line, optionally watches an integrated parent process, shows a splash window,
 * initializes theme and services, then builds the main toolbar window and shows it modally,
 * calling Shutdown when that dialog returns or any step throws. The ISingleInstanceApp members let
 * a second launch forward arguments, bring the app forward, toggle the tray icon or force an exit,
 * marshalling UI work onto the dispatcher. The service resolver and tray behavior fields are
 * shared state filled in during startup, so earlier callers must tolerate them being null. OnExit
 * cancels the parent watcher and disposes services.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.ClipboardAI.Behaviors;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services;
using UiPath.ClipboardAI.Services.CommandLine;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Ribbon.Contracts;
using UiPath.ClipboardAI.Windows;
using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Exceptions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Services;

namespace UiPath.ClipboardAI
{
    public partial class App : ISingleInstanceApp
    {
        /// <summary>
        /// Same lazily created instance that AppBootstrap already parsed before constructing App,
        /// so its Data is ready when StartAsync runs.
        /// </summary>
        private readonly ICommandLineManager _commandLineManager = AppBootstrap.CommandLineManager;
        /// <summary>
        /// Stops WaitForParentExitAsync; cancelled and disposed in OnExit.
        /// </summary>
        private readonly CancellationTokenSource _waitForParentExitCancellationTokenSource = new();

        /// <summary>
        /// Null until InitializeAsync registers both service registries, so members reachable
        /// earlier use null-conditional access.
        /// </summary>
        private IServiceResolver _serviceResolver;
        /// <summary>
        /// Null until AttachMainWindowBehaviors runs, and never set when UI is disabled; ForceExit
        /// falls back to Shutdown in that case.
        /// </summary>
        private TrayWindowBehavior _trayWindowBehavior;

        /// <summary>
        /// Gets a value indicating whether the application is currently running.
        /// </summary>
        public bool IsRunning { get; private set; } = true;

        /// <summary>
        /// Forwards subscriptions to Application.Exit so the single-instance helper can observe
        /// exit.
        /// </summary>
        event ExitEventHandler ISingleInstanceApp.Exit
        {
            add => Exit += value;
            remove => Exit -= value;
        }

        /// <summary>
        /// Brings the application to the foreground, making it visible and focused on the screen.
        /// </summary>
        public void ToForeground()
        {
            // External activation sends telemetry; the automatic call after the first render does
            // not.
            ToForegroundInternal(sendTelemetry: true);
        }

        /// <summary>
        /// Handles the forceful exit of the application, bypassing the shutdown process.
        /// This method should be called only in exceptional circumstances, as it immediately terminates the application.
        /// </summary>
        public void ForceExit()
        {
            try
            {
                if (Dispatcher.HasShutdownStarted)
                {
                    return;
                }

                // Can be called from the parent-watcher thread, so the exit runs on the UI thread;
                // the tray behavior's own exit path is preferred when it exists.
                Dispatcher.Invoke(() =>
                {
                    if (_trayWindowBehavior != null)
                    {
                        _trayWindowBehavior.Exit();
                        return;
                    }

                    Shutdown();
                });
            }
            catch (Exception e)
            {
                e.Trace(TraceEventType.Error);
            }
        }

        /// <summary>
        /// Processes command-line arguments to determine the application's behavior on startup,
        /// based on the provided command-line arguments.
        /// </summary>
        /// <param name="args">Command line arguments.</param>
        public void HandleCommandLine(string[] args)
        {
            // Only refreshes the shared manager's data; nothing here acts on the new arguments.
            _commandLineManager.Parse(args);
        }

        /// <summary>
        /// Sends exception information to the telemetry service for error tracking.
        /// </summary>
        /// <param name="ex">Exception.</param>
        public void SendException(Exception ex)
        {
            // Dropped silently if services are not initialized yet or no telemetry service is
            // registered.
            _serviceResolver?.Get<ITelemetryService>()?.SendException(ex);
        }

        /// <summary>
        /// Hides the tray icon from the system tray, making it invisible to the user.
        /// </summary>
        public void HideTrayIcon()
        {
            // Tray icon belongs to the UI thread, so the call is marshalled there; no-op before
            // the tray behavior exists.
            Dispatcher.Invoke(() => { _trayWindowBehavior?.HideTrayIcon(); });
        }

        /// <summary>
        /// Shows the tray icon in the system tray, making it visible to the user.
        /// </summary>
        public void ShowTrayIcon()
        {
            Dispatcher.Invoke(() => { _trayWindowBehavior?.ShowTrayIcon(); });
        }

        /// <summary>
        /// Activates the visual user interface (UI) of the application, making it visible and ready for user interaction.
        /// </summary>
        public bool EnableUI()
        {
            if (Dispatcher.HasShutdownStarted)
            {
                return false;
            }

            // Always builds a full integrated toolbar window, replacing a background or UI-less
            // main window.
            var window = CreateMainWindow(isBackground: false, isUiDisabled: false, isIntegrated: true);
            // Shortcut monitoring starts only once the new window is loaded.
            window.Loaded += (_, _) =>
            {
                // Starts monitoring for global shortcuts
                _serviceResolver.Get<IShortcutsProvider>().MonitorGlobalShortcuts();
            };
            window.ContentRendered += OnMainWindowContentRendered;
            AttachMainWindowBehaviors(window);
            // No splash exists on this path, so null is passed and only the tutorial check runs.
            InitializeTutorial(splashWindow: null, false);

            // Old main window is closed before the swap; ShowDialog blocks, so true is returned
            // only after the new window closes.
            MainWindow.Close();
            MainWindow = window;
            MainWindow.ShowDialog();

            return true;
        }

        /// <summary>
        /// async void is required by the override; StartAsync catches its own exceptions and always
        /// ends with Shutdown.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            await StartAsync();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            IsRunning = false;
            // Stops the parent-process wait so it does not trigger ForceExit while exit is already
            // underway.
            _waitForParentExitCancellationTokenSource.Cancel();
            _waitForParentExitCancellationTokenSource.Dispose();

            // View model is disposed before services it may depend on are torn down.
            if ((MainWindow as FrameworkElement)?.DataContext is IToolbarWindowViewModel vm)
            {
                (vm as IDisposable)?.Dispose();
            }

            DisposeServices();
        }

        private async Task StartAsync()
        {
            try
            {
                // Applied first so the splash and main windows are created under the requested
                // culture.
                AppCultureService.Initialize(_commandLineManager.Data.UICulture);

                var isIntegrated = _commandLineManager.Data.OperationMode == OperationMode.Integrated;
                if (isIntegrated)
                {
#pragma warning disable 4014
                    Task.Run(() => WaitForParentExitAsync(_commandLineManager.Data.IntegratedParentProcess, _waitForParentExitCancellationTokenSource.Token))
                        .DoNotAwait();
#pragma warning restore 4014
                }

                var isUIDisabled = _commandLineManager.Data.DisableUI;
                SplashWindow splashWindow = null;
                // Disabling UI implies background mode, and the splash appears only in foreground
                // mode.
                var isBackground = _commandLineManager.Data.IsBackground || isUIDisabled;

                if (isBackground == false)
                {
                    splashWindow = new SplashWindow(!isIntegrated);
                    splashWindow.Show();
                }

                // Must finish before CreateMainWindow, which reads _serviceResolver.
                await InitializeAsync();

                var window = CreateMainWindow(isBackground, isUIDisabled, isIntegrated);
                window.ContentRendered += OnMainWindowContentRendered;
                // After load: close the splash, run the command-line action, start the marketing
                // consent update without awaiting it, and monitor shortcuts only when UI is
                // enabled.
                window.Loaded += (_, _) =>
                {
                    // Close the splash window
                    CloseSplashWindow(splashWindow);

                    // Handle action from command line
                    _serviceResolver.Get<IWizardManager>().HandleCommandLine(_commandLineManager);
                    _serviceResolver.Get<IAccountConfigurationService>().UpdateMarketingConsentAsync(CancellationToken.None);

                    if (!isUIDisabled)
                    {
                        // Starts monitoring for global shortcuts
                        _serviceResolver.Get<IShortcutsProvider>().MonitorGlobalShortcuts();
                    }
                };

                // UI-less windows get no tray behavior, leaving _trayWindowBehavior null.
                if (!isUIDisabled)
                {
                    AttachMainWindowBehaviors(window);
                }

                // A startup update returns before any window is shown; the finally block still
                // shuts down.
                if (InitializeAutoUpdate(isIntegrated))
                {
                    return;
                }

                // Initialize tutorial
                InitializeTutorial(splashWindow, isUIDisabled);

                // ShowDialog blocks until the main window closes, after which finally calls
                // Shutdown.
                MainWindow = window;
                MainWindow.ShowDialog();
            }
            catch (UiAutomationException exc) when (exc.ComExceptionErrorCode == 0x800402DF)
            {
                exc.Trace(TraceEventType.Error);
                _serviceResolver?.Get<IExceptionService>()?.ProcessException(exc, true);
            }
            catch (Exception exc)
            {
                exc.Trace(TraceEventType.Error);
            }
            finally
            {
                // Runs on every path: normal close, startup update, or exception.
                Shutdown();
            }
        }

        /// <summary>
        /// Creates different types of main windows with different capabilities based on the provided parameters.
        /// </summary>
        /// <param name="isBackground"><see langword="true" /> if it should be initialized as background process.</param>
        /// <param name="isUiDisabled"><see langword="true" /> if it works headless (only code).</param>
        /// <param name="isIntegrated"><see langword="true" /> if it works in integrated mode.</param>
        private Window CreateMainWindow(bool isBackground, bool isUiDisabled, bool isIntegrated)
        {
            // UI-disabled mode ignores isBackground and isIntegrated and gets the no-ribbon
            // window; any created window not implementing IToolbarWindow throws.
            var windowFactory = _serviceResolver.Get<IWindowFactory>();
            var window = (isUiDisabled
                    ? windowFactory.CreateNoRibbonToolbarWindow()
                    : windowFactory.CreateToolbarWindow(isBackground, isIntegrated))
                .Window as IToolbarWindow ?? throw new Exception("Invalid toolbar window. Toolbar window should implement IToolbarWindow.");

            // Registered with the window manager before anything else uses the window.
            _serviceResolver.Get<IWindowManager>().SetToolbarWindow(window);
            return (Window)window;
        }

        /// <summary>
        /// Attaches behavior to the main window.
        /// </summary>
        private void AttachMainWindowBehaviors(Window mainWindow)
        {
            // Main window must implement ITrayWindow; each call replaces the previous behavior.
            var mainWindowVm = mainWindow as ITrayWindow ?? throw new Exception("Invalid main window. Main window should implement ITrayWindow.");
            _trayWindowBehavior = new TrayWindowBehavior(mainWindowVm, _serviceResolver);
        }

        private async Task InitializeAsync()
        {
            AppSettingsSema.EnsureRoamingFolder();

            // Driver location runs on the thread pool in parallel with theme setup on the calling
            // thread, and is awaited before services are registered.
            var uiPathDriverLocatorTask = Task.Run(() =>
            {
                var environmentService = new EnvironmentService();
                var fileSystemService = new FileSystemService();
                var logger = new TaggedLoggerFactory(environmentService);

                var locatorService = new UiPathDriverLocatorService(fileSystemService, logger);
                locatorService.Initialize();
            });

            // Initializes the ActiPro license and theme
            ActiproThemes.Initialize("Light");

            await uiPathDriverLocatorTask;

            // Both registries are registered before Instance is read and services initialized.
            ServiceResolver.Register(Semantic.Activities.Configuration.ServiceRegistry.Register);
            ServiceResolver.Register(ClipboardAI.Configuration.ServiceRegistry.Register);
            _serviceResolver = ServiceResolver.Instance;
            await InitializeServicesAsync();
        }

        private void InitializeTutorial(Window splashWindow, bool isUIDisabled)
        {
            if (isUIDisabled)
            {
                return;
            }

            var tutorialManager = _serviceResolver.Get<ITutorialManager>();
            // Tutorial can be absent or disabled; either way the splash is left to the window's
            // Loaded handler.
            if (tutorialManager == null || !tutorialManager.Enabled)
            {
                return;
            }

            // Splash closes once the tutorial loads; CloseSplashWindow ignores a null or already
            // closed splash, so the later Loaded call is harmless.
            tutorialManager.Loaded += (_, _) => { CloseSplashWindow(splashWindow); };
            tutorialManager.Run();
        }

        private bool InitializeAutoUpdate(bool isIntegrated)
        {
            // Integrated mode never checks for updates.
            if (isIntegrated)
            {
                return false;
            }

            var updateManager = _serviceResolver.Get<IAutoUpdateManager>();
            if (updateManager == null)
            {
                return false;
            }

            // True means a startup update was processed and the app should not show its window;
            // otherwise a background update check is started without awaiting.
            if (updateManager.ProcessUpdateOnStartup())
            {
                return true;
            }

            updateManager.StartAsync();
            return false;
        }

        private Task InitializeServicesAsync()
        {
            return AppServicesInitialize.InitializeAsync(app: this, _serviceResolver, _commandLineManager);
        }

        private void DisposeServices()
        {
            AppServicesInitialize.DisposeServices(_serviceResolver);
        }

        private async Task WaitForParentExitAsync(int parentProcessId, CancellationToken token)
        {
            // A nonpositive id such as 0, an unknown process, or one already exited forces an exit
            // immediately.
            if (parentProcessId <= 0 || !TryGetProcessById(parentProcessId, out var process) || process.HasExited)
            {
                ForceExit();
                return;
            }

            // Cancellation from OnExit throws here, so ForceExit is skipped during a normal exit.
            await process.WaitForExitAsync(token);
            ForceExit();
        }

        private void OnMainWindowContentRendered(object sender, EventArgs args)
        {
            ToForegroundInternal(sendTelemetry: false);
            // Unsubscribes from MainWindow, which must be the window that raised the event, so
            // foregrounding happens only on the first render.
            MainWindow.ContentRendered -= OnMainWindowContentRendered;
        }

        private void ToForegroundInternal(bool sendTelemetry)
        {
            try
            {
                if (Dispatcher.HasShutdownStarted != false)
                {
                    return;
                }

                Dispatcher.Invoke(() =>
                {
                    _trayWindowBehavior?.Show(sendTelemetry);
                });
            }
            catch (Exception e)
            {
                e.Trace(TraceEventType.Error);
            }
        }

        private static bool TryGetProcessById(int id, out Process process)
        {
            process = null;

            try
            {
                process = Process.GetProcessById(id);
                // GetProcessById throws for an unknown id, which is reported as false.
                return process != null;
            }
            catch
            {
                return false;
            }
        }

        private static void CloseSplashWindow(Window splashWindow)
        {
            // Null or hidden splash windows are skipped, making repeated calls no-ops.
            if (splashWindow is not { IsVisible: true })
            {
                return;
            }

            splashWindow.Visibility = Visibility.Collapsed;
            splashWindow.WindowState = WindowState.Minimized;
            splashWindow.Close();
        }
    }
}
