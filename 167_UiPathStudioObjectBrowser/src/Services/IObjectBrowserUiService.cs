using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Offers the context menu actions of one selected node of an object tree.
    /// </summary>
    public interface IObjectBrowserUiService : IActionUiService<TreeNodeViewModel<INodeModel>>
    {
    }
}
