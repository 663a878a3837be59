namespace UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels;

/// <summary>
/// Interface for all the view models that are listening for the test cases execution update
/// </summary>
internal interface ITestExplorerExecutionListener
{
    /// <summary>
    /// The event that is triggered when the execution data of the tests is updated
    /// </summary>
    void OnExecutionDataUpdated();
}
