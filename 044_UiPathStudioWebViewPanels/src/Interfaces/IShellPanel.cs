using System.Threading.Tasks;

namespace UiPath.Studio.WebViewPanels.Interfaces;

/// <summary>
/// Contract for a panel that can be shown in the Studio Shell; implementers load their content when
/// shown.
/// </summary>
internal interface IShellPanel
{
    /// <summary>
    /// Show the panel in the Studio Shell and load the webview
    /// </summary>
    /// <param name="headerVisibility">Visibility of the WebViewPanel header bar</param>
    Task ShowPanel(bool headerVisibility = true);
}
