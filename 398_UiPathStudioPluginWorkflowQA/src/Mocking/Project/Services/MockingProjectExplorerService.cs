using System;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.ViewModels;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Project;
using UiPath.Studio.Plugin.Workflow.QA.Project.ProjectItems;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Project.Services
{
    /// <summary>
    /// Claims the project's Mocks folder for the project explorer: its item is built by the test project's item
    /// factory (a mocking folder item) and shown as a folder.
    /// </summary>
    internal class MockingProjectExplorerService : IMockingProjectExplorerService
    {
        private readonly Func<ProjectItemViewModelBase, FolderProjectItem, FolderProjectItemViewModel> _folderViewModelFactory;

        public MockingProjectExplorerService(Func<ProjectItemViewModelBase, FolderProjectItem, FolderProjectItemViewModel> folderViewModelFactory)
        {
            _folderViewModelFactory = folderViewModelFactory;
        }

        public IProjectItem CreateProjectItemTree(IProjectItem projectItem, IProject project, IProjectItemFactory factory)
            => (factory as IProWorkflowProjectItemFactory)?.CreateMocksFolderProjectItem(projectItem);

        public TreeNodeViewModel<IProjectItem> CreateViewModel(IProjectItem model, TreeNodeViewModel<IProjectItem> parentViewModel)
            => _folderViewModelFactory(parentViewModel as ProjectItemViewModelBase, model as MockingFolderProjectItem);

        public bool Handles(string location, IProject project)
            => project?.Directory != null
               && location.IsPathEqual(System.IO.Path.Combine(project.Directory, ProWorkflowProjectConstants.MocksFolderName));

        public bool Handles(IProjectItem projectItem) => projectItem is MockingFolderProjectItem;
    }
}
