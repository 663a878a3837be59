using System;
using System.Threading.Tasks;
using UiPath.Studio.WebViewPanels.BrowserPlatform;

namespace UiPath.Studio.WebViewPanels.Interfaces;

/// <summary>
///     Interface WebView panel
///     It contains the communication interface between js code and the panel hosted in the webview
///     For these messages to work, you need to have the js panel loaded in the webview or in the iframe
/// </summary>
internal interface IShellWebViewPanel : IShellPanel, IAsyncDisposable
{
    /// <summary>
    /// Adapter that allows sending debug bridge messages over the js bridge
    /// </summary>
    AsyncMessagesAdapter AsyncMessagesAdapter { get; }

    /// <summary>
    ///     Initialize the WebViewPanel with the required services.
    /// </summary>
    /// <param name="messageReceivedHandler">Handler called when receiving messages from the internal webview</param>
    /// <param name="projectFolder">Project folder</param>
    Task Initialize(Func<string, Task<string>> messageReceivedHandler, string projectFolder);
}
