/*
 * Adapts WebView2 to the neutral browser contracts. WebView2BrowserControlFactory creates
 * uninitialized controls and exposes an environment factory that builds a CoreWebView2Environment
 * and wraps it in WebView2BrowserEnvironment. A control becomes usable only after
 * EnsureCoreBrowserAsync receives that wrapped environment, waits up to the timeout for WebView2
 * to start, and wraps the resulting CoreWebView2 in WebView2CoreBrowser. That wrapper re-raises
 * web messages and new-window requests using neutral event-args types. Dispose unhooks the wrapper
 * before disposing the WebView2 control.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace UiPath.Studio.BrowserPlatform
{
    /// <summary>
    /// WebView2 implementation of the portable <see cref="IBrowserControl"/> contract.
    /// Everything else consumes the neutral contract, so swapping the vendor means
    /// replacing this file and nothing above it.
    ///
    /// <para><see cref="IBrowserControl.HostElement"/> is the <see cref="WebView2"/>
    /// control itself (it derives from <c>HwndHost</c>, which parents a child HWND
    /// under the top-level window).
    /// </para>
    /// </summary>
    public sealed class WebView2BrowserControl : IBrowserControl
    {
        // Guards EnsureCoreBrowserAsync against a wedged WebView2 init. EnsureCoreWebView2Async
        // has no timeout/cancellation path of its own and can hang when a msedgewebview2.exe
        // process is already unresponsive, which would leave the panel blank indefinitely.
        // 60s is generous enough for a genuinely slow first run on constrained hardware.
        private static readonly TimeSpan InitializationTimeout = TimeSpan.FromSeconds(60);

        /// <summary>
        /// External drag and drop onto the page is disabled. This one control also supplies the
        /// host element, visibility and background colour.
        /// </summary>
        private readonly WebView2 _inner = new()
        {
            AllowExternalDrop = false
        };

        /// <summary>
        /// Null until EnsureCoreBrowserAsync finds a CoreWebView2, and null again after Dispose.
        /// </summary>
        private WebView2CoreBrowser? _core;
        /// <summary>
        /// Set by Dispose so that an initialization finishing afterwards creates no wrapper.
        /// </summary>
        private bool _disposed;

        public FrameworkElement HostElement => _inner;

        public Visibility Visibility
        {
            get => _inner.Visibility;
            set => _inner.Visibility = value;
        }

        public System.Drawing.Color DefaultBackgroundColor
        {
            get => _inner.DefaultBackgroundColor;
            set => _inner.DefaultBackgroundColor = value;
        }

        public ICoreBrowser? CoreBrowser => _core;

        public async Task EnsureCoreBrowserAsync(IBrowserEnvironment environment)
        {
            // Only environments made by WebView2BrowserEnvironmentFactory are accepted; any other
            // kind throws before initialization starts.
            if (environment is not WebView2BrowserEnvironment webViewEnv)
            {
                throw new ArgumentException($"Expected a {nameof(WebView2BrowserEnvironment)}.", nameof(environment));
            }

            var initTask = _inner.EnsureCoreWebView2Async(webViewEnv.Environment);
            // Races initialization against the delay. If the delay wins, the exception is thrown
            // while initTask is left running.
            if (await Task.WhenAny(initTask, Task.Delay(InitializationTimeout)) != initTask)
            {
                throw new BrowserInitializationException(
                    $"WebView2 initialization timed out after {InitializationTimeout.TotalSeconds:0}s; a wedged msedgewebview2.exe process or a missing WebView2 Runtime is the likely cause.");
            }

            // Awaiting the already completed task rethrows any initialization failure that WhenAny
            // would otherwise swallow.
            await initTask;

            // Dispose may run during the awaits; returning here keeps _core null.
            if (_disposed)
            {
                return;
            }

            // When no CoreWebView2 is present, CoreBrowser stays null.
            if (_inner.CoreWebView2 is { } core)
            {
                _core = new WebView2CoreBrowser(core);
            }
        }

        public void Dispose()
        {
            // Set first so that a pending EnsureCoreBrowserAsync sees it after its await. The
            // wrapper is unhooked before the control is disposed.
            _disposed = true;

            _core?.Dispose();
            _core = null;

            _inner.Dispose();
        }
    }

    /// <summary>
    /// Subscribes to the native events on construction and re-raises them with neutral args;
    /// Dispose removes only these two subscriptions.
    /// </summary>
    internal sealed class WebView2CoreBrowser : ICoreBrowser
    {
        private readonly CoreWebView2 _core;

        public WebView2CoreBrowser(CoreWebView2 core)
        {
            _core = core;
            _core.WebMessageReceived += OnWebMessageReceived;
            _core.NewWindowRequested += OnNewWindowRequested;
        }

        public event EventHandler<IWebMessageReceivedEventArgs>? WebMessageReceived;
        public event EventHandler<INewWindowRequestedEventArgs>? NewWindowRequested;

        public void Navigate(string uri)
        {
            _core.Navigate(uri);
        }

        public void PostWebMessageAsJson(string webMessageAsJson)
        {
            _core.PostWebMessageAsJson(webMessageAsJson);
        }

        private void OnWebMessageReceived(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // Only the JSON form of the message is forwarded to subscribers.
            WebMessageReceived?.Invoke(this, new WebMessageReceivedEventArgs(e.WebMessageAsJson));
        }

        private void OnNewWindowRequested(object? sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            var args = new NewWindowRequestedEventArgs(e.Uri);
            NewWindowRequested?.Invoke(this, args);
            // Handled is copied back only when a subscriber set it. With no subscriber, or none
            // that sets it, the native request stays unhandled.
            if (args.Handled)
            {
                e.Handled = true;
            }
        }

        public void Dispose()
        {
            _core.WebMessageReceived -= OnWebMessageReceived;
            _core.NewWindowRequested -= OnNewWindowRequested;
        }

        private sealed class WebMessageReceivedEventArgs : IWebMessageReceivedEventArgs
        {
            public WebMessageReceivedEventArgs(string json)
            {
                WebMessageAsJson = json;
            }

            public string WebMessageAsJson { get; }
        }

        private sealed class NewWindowRequestedEventArgs : INewWindowRequestedEventArgs
        {
            public NewWindowRequestedEventArgs(string uri)
            {
                Uri = uri;
            }

            public string Uri { get; }
            public bool Handled { get; set; }
        }
    }

    /// <summary>
    /// Carries the native environment behind IBrowserEnvironment; EnsureCoreBrowserAsync unwraps it
    /// by type check.
    /// </summary>
    internal sealed class WebView2BrowserEnvironment : IBrowserEnvironment
    {
        public WebView2BrowserEnvironment(CoreWebView2Environment environment)
        {
            Environment = environment;
        }

        public CoreWebView2Environment Environment { get; }
    }

    public sealed class WebView2BrowserEnvironmentFactory : IBrowserEnvironmentFactory
    {
        public async Task<IBrowserEnvironment> CreateAsync(string userDataFolder, BrowserEnvironmentOptions? options = null)
        {
            // With no options, coreOptions stays null and WebView2 uses its defaults. Otherwise
            // null strings become empty strings.
            CoreWebView2EnvironmentOptions? coreOptions = null;
            if (options is not null)
            {
                coreOptions = new CoreWebView2EnvironmentOptions
                {
                    AdditionalBrowserArguments = options.AdditionalBrowserArguments ?? string.Empty,
                    AreBrowserExtensionsEnabled = options.AreBrowserExtensionsEnabled,
                    Language = options.Language ?? string.Empty
                };
            }

            // A null browser folder makes WebView2 use the installed runtime; the user data folder
            // is passed through as given.
            return new WebView2BrowserEnvironment(await CoreWebView2Environment.CreateAsync(null, userDataFolder, coreOptions));
        }
    }

    public sealed class WebView2BrowserControlFactory : IBrowserControlFactory
    {
        /// <summary>
        /// Each call returns a new control that needs EnsureCoreBrowserAsync before CoreBrowser is
        /// non-null.
        /// </summary>
        public IBrowserControl Create()
        {
            return new WebView2BrowserControl();
        }

        /// <summary>
        /// A single environment factory instance, created along with this factory and reused for
        /// its lifetime.
        /// </summary>
        public IBrowserEnvironmentFactory EnvironmentFactory { get; } = new WebView2BrowserEnvironmentFactory();
    }
}
