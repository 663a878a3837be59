using System;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.WebViewPanels.BrowserPlatform;

/// <summary>
/// Sets up a panel's browser core: its settings, and the local folder that its pages are served from under
/// the form resources host.
/// </summary>
internal sealed class WebView2SetupService
{
    /// <summary>The host name that a panel's local files are served under.</summary>
    public const string FormResourcesHost = "webviewpanel.local";

    /// <summary>The folder that holds the browser's user data and the panel's copied files; null until set.</summary>
    public string InternalResourcesFolder { get; set; }

    public Task InitializeWebView2(ICoreWebView2 coreWebView2)
    {
        coreWebView2.DisableBrowserChrome();
        return Task.CompletedTask;
    }

    /// <summary>Serves the folder's files under the form resources host.</summary>
    public void SetFormResourcesHost(ICoreWebView2 coreWebView2, string folderPath)
    {
        coreWebView2.SetVirtualHostNameToFolderMapping(FormResourcesHost, folderPath);
    }

    /// <summary>
    /// The address of a file served under the form resources host, by its path relative to the served
    /// folder; an absolute address is given back as it is.
    /// </summary>
    public static Uri GetFormResourceUrl(string path)
    {
        if (Uri.TryCreate(path, UriKind.Absolute, out var absolute) && !absolute.IsFile)
        {
            return absolute;
        }

        return new Uri($"https://{FormResourcesHost}/{path.Replace('\\', '/').TrimStart('/')}");
    }
}
