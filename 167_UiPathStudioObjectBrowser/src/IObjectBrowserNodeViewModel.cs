using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser
{
    /// <summary>
    /// Pairs drag and publish behaviour with the node's object model.
    /// </summary>
    public interface IObjectBrowserNodeViewModel : IObjectBrowserNodeDragEvents, IPublishableObject
    {
        /// <summary>
        /// Gets the node model for the node.
        /// </summary>
        IObjectNodeModel ObjectNodeModel { get; }
    }
}
