/*
 * Declares a contract for showing WPF content as cards in a panel, removing it by string id,
 * adding toolbar buttons and focusing the panel.
 */
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;

namespace UiPath.Studio.Plugin.Workflow.Shared.AutopilotPanel;

public interface IWebViewPanelContentService
{
    /// <summary>
    /// The cardAction parameter is optional and defaults to null.
    /// </summary>
    Task RegisterContent(FrameworkElement content, IPanelCardViewModel cardViewModel, System.Func<Task> cardAction = null);
    Task RemoveContent(string id);
    void AddToolbarButton(ButtonDescription button);
    void FocusPanel();
}
