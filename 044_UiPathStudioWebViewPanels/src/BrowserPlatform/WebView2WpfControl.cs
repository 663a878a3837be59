using System;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.WebViewPanels.BrowserPlatform;

/// <summary>
/// The panels' browser control over the WebView2 control.
/// </summary>
internal sealed class WebView2WpfControl : WebView2, IWebView2WpfControl
{
    private CoreWebView2Core _core;
    private EventHandler<ICoreWebView2NavigationCompletedEventArgs> _navigationCompleted;
    private EventHandler<string> _webMessageReceived;

    public WebView2WpfControl()
    {
        base.NavigationCompleted += (s, e) => _navigationCompleted?.Invoke(this, new NavigationCompletedEventArgs(e.IsSuccess));
        base.WebMessageReceived += (s, e) => _webMessageReceived?.Invoke(this, e.TryGetWebMessageAsString());
    }

    public FrameworkElement Element => this;

    ICoreWebView2 IWebView2WpfControl.CoreWebView2
        => base.CoreWebView2 is null ? null : (_core ??= new CoreWebView2Core(base.CoreWebView2));

    public uint BrowserProcessId => base.CoreWebView2?.BrowserProcessId ?? 0;

    public async Task EnsureCoreWebView2Async(WebView2UserFolderScope userFolderScope = null)
    {
        var environment = userFolderScope is null
            ? null
            : await CoreWebView2Environment.CreateAsync(null, userFolderScope.FolderPath);
        await base.EnsureCoreWebView2Async(environment);
    }

    event EventHandler<ICoreWebView2NavigationCompletedEventArgs> IWebView2WpfControl.NavigationCompleted
    {
        add => _navigationCompleted += value;
        remove => _navigationCompleted -= value;
    }

    event EventHandler<string> IWebView2WpfControl.WebMessageReceived
    {
        add => _webMessageReceived += value;
        remove => _webMessageReceived -= value;
    }

    private sealed class NavigationCompletedEventArgs : ICoreWebView2NavigationCompletedEventArgs
    {
        public NavigationCompletedEventArgs(bool isSuccess) => IsSuccess = isSuccess;

        public bool IsSuccess { get; }
    }

    private sealed class CoreWebView2Core : ICoreWebView2
    {
        private readonly CoreWebView2 _core;

        public CoreWebView2Core(CoreWebView2 core) => _core = core;

        public Task<string> AddScriptToExecuteOnDocumentCreatedAsync(string javaScript)
            => _core.AddScriptToExecuteOnDocumentCreatedAsync(javaScript);

        public void NavigateToUri(Uri uri) => _core.Navigate(uri.AbsoluteUri);

        public void PostWebMessageAsString(string message) => _core.PostWebMessageAsString(message);

        public void SetVirtualHostNameToFolderMapping(string hostName, string folderPath)
            => _core.SetVirtualHostNameToFolderMapping(hostName, folderPath, CoreWebView2HostResourceAccessKind.Allow);

        public void DisableBrowserChrome()
        {
            _core.Settings.IsStatusBarEnabled = false;
            _core.Settings.AreDefaultContextMenusEnabled = false;
            _core.Settings.IsZoomControlEnabled = false;
        }
    }
}

/// <summary>Makes the panels' WebView2 controls; the page's background follows the theme until it paints.</summary>
internal sealed class WebView2WpfControlFactory : IWebView2WpfControlFactory
{
    public IWebView2WpfControl Create(ThemeTypes themeType)
    {
        return new WebView2WpfControl
        {
            DefaultBackgroundColor = themeType == ThemeTypes.Dark
                ? System.Drawing.Color.FromArgb(0x1E, 0x1E, 0x1E)
                : System.Drawing.Color.White
        };
    }
}
