namespace UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels;

/// <summary>
/// Interface for all the view models that are listening for the execution to end
/// </summary>
internal interface ITestExplorerExecutionEndedListener
{
    /// <summary>
    /// The event that is triggered when execution ends
    /// </summary>
    void OnExecutionEnded();
}
