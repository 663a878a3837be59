using System.ComponentModel;

namespace UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels
{
    /// <summary>
    /// The view model for the toolbar showing and hiding ignored workflows
    /// </summary>
    internal interface ITestExplorerStatusFilteringViewModel : ITestExplorerToolbarButtonViewModel, ITestExplorerFilterProvider, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a value indicating whether in progress tests should be showed
        /// </summary>
        bool ShowInProgressTestCasesActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ignored workflows should be showed
        /// </summary>
        bool ShowIgnoredWorkflowsActive { get; set; }
    }
}
