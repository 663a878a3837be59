using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Models;

namespace UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels;

/// <summary>
/// Responsible for the filtering logic
/// </summary>
internal interface ITestExplorerFilterProvider
{
    /// <summary>
    /// Filter the tree nodes
    /// </summary>
    /// <param name="node">The tree node that is being analyzed by the filter</param>
    /// <returns>Whether a node should pass the filtering process</returns>
    bool Filter(ITreeNodeViewModel<ITestExplorerNode> node);
}
