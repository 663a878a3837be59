using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Desktop.ProjectItems.Interfaces
{
    /// <summary>
    /// A plug-in's part of the project explorer: it claims locations of the project (a folder it shows its own way),
    /// builds the project items there and their tree nodes.
    /// </summary>
    public interface IProjectExplorerService
    {
        IProjectItem CreateProjectItemTree(IProjectItem projectItem, IProject project, IProjectItemFactory factory);

        TreeNodeViewModel<IProjectItem> CreateViewModel(IProjectItem model, TreeNodeViewModel<IProjectItem> parentViewModel);

        bool Handles(string location, IProject project);

        bool Handles(IProjectItem projectItem);
    }
}
