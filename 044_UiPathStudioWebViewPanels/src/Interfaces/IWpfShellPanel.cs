namespace UiPath.Studio.WebViewPanels.Interfaces;

/// <summary>
/// A panel whose content is a plain WPF element; it has no web view to release.
/// </summary>
internal interface IWpfShellPanel : IShellPanel
{
}
