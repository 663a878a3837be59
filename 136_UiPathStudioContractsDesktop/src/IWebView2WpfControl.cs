#if NETFRAMEWORK
using System;
using System.Threading.Tasks;
using System.Windows;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The browser control that hosts a panel's page in the tool window; its core exists only after
    /// EnsureCoreWebView2Async.
    /// </summary>
    public interface IWebView2WpfControl : IDisposable
    {
        /// <summary>The element placed in the window.</summary>
        FrameworkElement Element { get; }

        /// <summary>Null until the core has been created.</summary>
        ICoreWebView2 CoreWebView2 { get; }

        /// <summary>The page shown; setting it navigates.</summary>
        Uri Source { get; set; }

        /// <summary>The id of the browser process behind the core.</summary>
        uint BrowserProcessId { get; }

        /// <summary>Creates the core, with its user data in the scope's folder (the default folder when none is given).</summary>
        Task EnsureCoreWebView2Async(WebView2UserFolderScope userFolderScope = null);

        event EventHandler<ICoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        /// <summary>A text message that the page posted.</summary>
        event EventHandler<string> WebMessageReceived;
    }

    /// <summary>The browser core of a control: scripts, navigation and the messages sent to the page.</summary>
    public interface ICoreWebView2
    {
        /// <summary>The script runs in every document created from now on, before the page's own scripts.</summary>
        Task<string> AddScriptToExecuteOnDocumentCreatedAsync(string javaScript);

        void NavigateToUri(Uri uri);

        void PostWebMessageAsString(string message);

        /// <summary>Serves the folder's files under https://hostName/.</summary>
        void SetVirtualHostNameToFolderMapping(string hostName, string folderPath);

        /// <summary>Turns off what a browser shows that a hosted panel has no use for (status bar, default
        /// context menus, zoom by the wheel).</summary>
        void DisableBrowserChrome();
    }

    /// <summary>How a navigation ended.</summary>
    public interface ICoreWebView2NavigationCompletedEventArgs
    {
        bool IsSuccess { get; }
    }

    /// <summary>Makes the browser controls of the panels, in the colors of the theme.</summary>
    public interface IWebView2WpfControlFactory
    {
        IWebView2WpfControl Create(ThemeTypes themeType);
    }
}
#endif
