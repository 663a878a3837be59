using System;
using UiPath.Studio.App.Desktop.TreeNodes;

namespace UiPath.Studio.ObjectBrowser
{
    /// <summary>
    /// Operations of the object browser's trees over a node and the nodes below it.
    /// </summary>
    public static class TreeNodeOperations
    {
        /// <summary>
        /// Brings the node's children, and theirs down the tree, in line with their models' children: nodes are kept
        /// for the models they stand for and made with <paramref name="createNode"/> for new ones.
        /// </summary>
        public static void SyncChildrenDepthFirst<T>(TreeNodeViewModel<T> node, Func<T, TreeNodeViewModel<T>, TreeNodeViewModel<T>> createNode)
        {
            node?.SyncChildrenDepthFirst(createNode, recursive: true);
        }
    }
}
