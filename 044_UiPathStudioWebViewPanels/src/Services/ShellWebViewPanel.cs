/*
 * Hosts one WebView2 control inside a tool window. Initialize runs once on the dispatcher: it
 * creates the control for the current theme, shows it, sets up messaging through
 * AsyncMessagesAdapter and loads content from a package's content folder, a local folder or a URI.
 * Local content is copied into a WebView2 user folder, mapped to a resource host, injected with
 * the JavaScript API on each document and opened at index.html. DisposeAsync disposes the control,
 * waits briefly for the browser process to exit and deletes the copied folder. After that,
 * Initialize is refused.
 */
using System;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using UiPath.Studio.Activities.Api.AiRobot;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Shared;
using UiPath.Studio.WebViewPanels.BrowserPlatform;
using UiPath.Studio.WebViewPanels.Interfaces;

namespace UiPath.Studio.WebViewPanels.Services;

internal sealed class ShellWebViewPanel : IShellWebViewPanel
{
    /// <summary>
    /// Placeholder tags inside the embedded script that GetJsApi replaces with plain names.
    /// </summary>
    private const string SourceHostTag = "<SourceHost>";
    private const string SourceWebViewTag = "<SourceWebView>";

    private readonly IDispatcherService _dispatcherService;
    private readonly IWebView2WpfControlFactory _webView2WpfControlFactory;
    private readonly IFileSystem _fileSystem;
    private readonly IProjectService _projectService;
    private readonly IThemeService _themeService;
    private readonly WebViewSource _webViewAppPanelInfo;
    private readonly IWebViewPanelToolWindow _window;

    private bool _isInitialized;
    private bool _isDisposed;
    private AsyncMessagesAdapter _asyncMessagesAdapter;
    private readonly WebView2SetupService _webView2SetupService;
    private IWebView2WpfControl _webViewControl;

    /// <summary>
    /// Built on first use, then shared by every panel, so the resource is read and substituted only
    /// once.
    /// </summary>
    private static readonly Lazy<string> JsApiCode = new (GetJsApi);

    public AsyncMessagesAdapter AsyncMessagesAdapter => _asyncMessagesAdapter;

    public ShellWebViewPanel(
        IDispatcherService dispatcherService,
        IWebView2WpfControlFactory webView2WpfControlFactory,
        IFileSystem fileSystem,
        IProjectService projectService,
        IThemeService themeService,
        WebViewSource webViewAppPanelInfo,
        IWebViewPanelToolWindow autopilotToolWindow)
    {
        _window = autopilotToolWindow;
        _dispatcherService = dispatcherService;
        _webView2WpfControlFactory = webView2WpfControlFactory;
        _fileSystem = fileSystem;
        _projectService = projectService;
        _themeService = themeService;
        _webViewAppPanelInfo = webViewAppPanelInfo;
        _webView2SetupService = new WebView2SetupService();
    }

    public Task ShowPanel(bool headerVisibility = true)
    {
        // Re-shows the control created by Initialize in the tool window.
        return _dispatcherService.InvokeAsync(() => _window.ShowCardDetails(_webViewControl, headerVisibility));
    }

    public async Task Initialize(System.Func<string, Task<string>> messageReceivedHandler, string projectFolder)
    {
        if (_isInitialized)
        {
            throw new Exception($"WebView panel is already initialized.");
        }

        if (_isDisposed)
        {
            throw new Exception($"Can't initialize a disposed WebView panel.");
        }

        // ApplicationIdle lets pending higher-priority dispatcher work run first. The awaited
        // async lambda keeps Initialize pending until the content has loaded.
        await _dispatcherService.InvokeAsync(async () =>
        {
            _webViewControl = _webView2WpfControlFactory.Create(_themeService.GetCurrentThemeType());

            // The control is placed in the window before its content starts loading.
            _window.ShowCardDetails(_webViewControl, true);

            await InitializeWebViewControl(_webViewAppPanelInfo, _webViewControl, messageReceivedHandler, projectFolder);

            _isInitialized = true;
        }, DispatcherPriority.ApplicationIdle);
    }

    private static string GetJsApi()
    {
        var webViewPanelJsApi = Properties.Resources.WebViewPanelJsApi;

        var code = webViewPanelJsApi
        .Replace(SourceHostTag, "SourceHost")
        .Replace(SourceWebViewTag, "SourceWebView");

        return code;
    }

    private async Task SetupWebViewWithLocalSource(string targetFolder, string sourcefolder, IWebView2WpfControl webView2WpfControl)
    {
        var userFolderScope = WebView2UserFolderScope.Create(new WebViewPanelsMutexFactory(), targetFolder, "WebView");
        // Recorded so that DisposeAsync can delete the same folder later.
        _webView2SetupService.InternalResourcesFolder = userFolderScope.FolderPath;

        // Clears any previous contents of the folder before the browser core and the new copy use
        // it.
        _fileSystem.TryDeleteFolder(_webView2SetupService.InternalResourcesFolder);

        await webView2WpfControl.EnsureCoreWebView2Async(userFolderScope);

        await _webView2SetupService.InitializeWebView2(webView2WpfControl.CoreWebView2);
        // Registered before navigation, so the script also runs in index.html and in every later
        // document.
        await webView2WpfControl.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(JsApiCode.Value);

        // Copy all files from source path
        _fileSystem.DirectoryCopy(sourcefolder, userFolderScope.FolderPath);
        // Maps the copied files to the resource host that GetFormResourceUrl points to.
        _webView2SetupService.SetFormResourcesHost(webView2WpfControl.CoreWebView2, userFolderScope.FolderPath);

        // Completed by the NavigationCompleted handler below, which lets the method wait for
        // index.html to finish loading.
        var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();

        EventHandler<ICoreWebView2NavigationCompletedEventArgs> navigationCompletedHandler = (s, e) =>
        {
            tcs.SetResult(true);
        };

        try
        {
            webView2WpfControl.NavigationCompleted += navigationCompletedHandler;
            webView2WpfControl.Source = WebView2SetupService.GetFormResourceUrl("index.html");

            await tcs.Task;
        }
        finally
        {
            // Removed in finally, so later navigations never touch this completed source.
            webView2WpfControl.NavigationCompleted -= navigationCompletedHandler;
        }
    }

    private async Task InitializeWebViewControl(WebViewSource panelInfo, IWebView2WpfControl webView2WpfControl, Func<string, Task<string>> messageReceivedHandler, string targetFolder)
    {
        // Created before any content loads, so the adapter is wired to the control from the start.
        _asyncMessagesAdapter = new AsyncMessagesAdapter(webView2WpfControl, messageReceivedHandler, _dispatcherService);

        switch (panelInfo.SourceType)
        {
            case SourceType.ResolvedPackage:
                // Get target folder of panel package
                var panelPackage = _projectService.CurrentProject.AllPackages.FirstOrDefault(p => p.Id == panelInfo.Source);

                if (panelPackage is null)
                {
                    throw new ArgumentException($"Target source package {panelInfo.Source} was not found.");
                }

                var sourceFolder = _fileSystem.Path.Combine(panelPackage.FullPath, "content");
                await SetupWebViewWithLocalSource(targetFolder, sourceFolder, webView2WpfControl);
                break;
            case SourceType.FilePath:
                await SetupWebViewWithLocalSource(targetFolder, panelInfo.Source, webView2WpfControl);
                break;
            case SourceType.Uri:
                // A URI source gets neither a local copy nor the injected script; the URL is still
                // built through GetFormResourceUrl.
                await webView2WpfControl.EnsureCoreWebView2Async();
                webView2WpfControl.CoreWebView2?.NavigateToUri(WebView2SetupService.GetFormResourceUrl(panelInfo.Source));
                break;
            default:
                throw new InvalidOperationException($"Couldn't handle {panelInfo.SourceType}.");
        }
    }

    /// <summary>
    /// Returns null when there is no control or when the process lookup fails; in that case the
    /// error is only traced.
    /// </summary>
    private Process GetWebViewProcess()
    {
        if (_webViewControl != null)
        {
            try
            {
                return Process.GetProcessById(Convert.ToInt32(_webViewControl.BrowserProcessId));
            }
            catch (Exception exc)
            {
                Trace.TraceError($"Error finding webView process: {exc}");
            }
        }

        return null;
    }

    public async ValueTask DisposeAsync()
    {
        if (_webViewControl != null)
        {
            // Looked up before the control is disposed and cleared, while its browser process id
            // can still be read.
            var webViewProcess = GetWebViewProcess();
            _webViewControl.Dispose();
            _webViewControl = null;

            if (webViewProcess != null)
            {
                // The wait is capped at 2000 ms. A timeout is traced, and cleanup then continues.
                using var cts = new CancellationTokenSource(2000);
                try
                {
                    await webViewProcess.WaitForExitAsync(cts.Token);
                }
                catch (OperationCanceledException exc)
                {
                    Trace.TraceError($"Timed out waiting for webView process exit: {exc}");
                }
            }

            // Runs after the process exit or the timeout, so the browser has had its chance to
            // release the folder.
            _fileSystem.TryDeleteFolder(_webView2SetupService.InternalResourcesFolder);
        }
        // Set even when no control was ever created, so a later Initialize call throws.
        _isDisposed = true;
    }
}
