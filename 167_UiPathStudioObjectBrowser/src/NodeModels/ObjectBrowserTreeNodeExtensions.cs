/*
 * Reads the object node model off a tree node. Success is false for other node types, and the
 * model may be null even when success is true.
 */
using UiPath.Studio.App.Desktop.TreeNodes;

namespace UiPath.Studio.ObjectBrowser.NodeModels
{
    public static class ObjectBrowserTreeNodeExtensions
    {
        public static (bool success, IObjectNodeModel model)
            GetObjectNodeModel(this TreeNodeViewModel<INodeModel> item)
        {
            var model = (item as IObjectBrowserNodeViewModel)?.ObjectNodeModel;
            return (item is IObjectBrowserNodeViewModel, model);
        }
    }
}
