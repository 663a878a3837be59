using System.Collections.Generic;

namespace UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels;

/// <summary>
/// ViewModels that listens for a new selection of nodes
/// </summary>
internal interface ITestExplorerSelectionListener
{
    /// <summary>
    /// Gets or sets the last selected test in the tree view
    /// </summary>
    ITestExplorerNodeViewModel SelectedItem { get; set; }

    /// <summary>
    /// Gets or sets the selected tests in the tree view
    /// </summary>
    IReadOnlyCollection<ITestExplorerNodeViewModel> SelectedItems { get; set; }
}
