using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Project.Interfaces
{
    /// <summary>
    /// Shows the project's Mocks folder in the project explorer as the mocking folder item.
    /// </summary>
    internal interface IMockingProjectExplorerService : IProjectExplorerService
    {
    }
}
