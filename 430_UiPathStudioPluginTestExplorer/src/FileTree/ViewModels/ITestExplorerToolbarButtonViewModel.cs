using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.TestExplorer.FileTree.ViewModels;

/// <summary>
/// A view model behind a button of the test explorer's toolbar.
/// </summary>
internal interface ITestExplorerToolbarButtonViewModel
{
    /// <summary>Brings the button to its starting state (a project was loaded).</summary>
    Task Initialize();
}
