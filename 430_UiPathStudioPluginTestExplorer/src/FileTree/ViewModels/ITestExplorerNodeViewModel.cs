using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Models;

namespace UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels;

/// <summary>
/// A node of the test explorer's tree.
/// </summary>
internal interface ITestExplorerNodeViewModel : ITreeNodeViewModel<ITestExplorerNode>
{
}
