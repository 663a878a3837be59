namespace UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels;

/// <summary>
/// Listens for the end of the filtering process
/// </summary>
internal interface ITestExplorerFilterListener
{
    /// <summary>
    /// When the filtering finished
    /// </summary>
    public void OnItemsFiltered();
}
