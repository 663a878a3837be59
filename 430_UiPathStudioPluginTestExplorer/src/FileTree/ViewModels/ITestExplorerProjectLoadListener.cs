namespace UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels
{
    /// <summary>
    /// Represents a listener for the project load event in the test explorer.
    /// </summary>
    internal interface ITestExplorerProjectLoadListener
    {
        /// <summary>
        /// Triggered when the project is being loaded.
        /// </summary>
        /// <param name="isTestAutomation">Whether the project is a test automation or not.</param>
        void OnProjectLoading(bool isTestAutomation);
    }
}
