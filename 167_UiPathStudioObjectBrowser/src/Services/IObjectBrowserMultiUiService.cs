using System.Collections.Generic;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Offers the context menu actions of several selected nodes of an object tree.
    /// </summary>
    public interface IObjectBrowserMultiUiService
    {
        IEnumerable<ActionControlDescription> EnumerateActions(IEnumerable<TreeNodeViewModel<INodeModel>> items);
    }
}
