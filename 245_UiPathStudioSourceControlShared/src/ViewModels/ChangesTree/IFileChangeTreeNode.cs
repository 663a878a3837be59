using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree
{
    /// <summary>
    /// This treenode represents file changes
    /// </summary>
    public interface IFileChangeTreeNode : IChangeTreeNode
    {
        /// <summary>
        /// The change this file node stands for.
        /// </summary>
        IChange Change { get; }
        /// <summary>
        /// Local file system path of the changed file.
        /// </summary>
        string LocalItemPath { get; }
    }
}
