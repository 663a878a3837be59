/*
 * Creates the mocks folder project item under a given parent item.
 */
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.QA.Project
{
    internal interface IProWorkflowProjectItemFactory
    {
        FolderProjectItem CreateMocksFolderProjectItem(IProjectItem parent);
    }
}
