using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.ObjectBrowser.NodeModels
{
    /// <summary>
    /// Tree node contract that adds a read-only flag.
    /// </summary>
    public interface INodeModel : ITreeModel<INodeModel>
    {
        /// <summary>
        /// Gets a flag if node is read-only.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets the node's name (its model's).
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the node's parent; null for a top node.
        /// </summary>
        INodeModel Parent { get; }
    }
}
