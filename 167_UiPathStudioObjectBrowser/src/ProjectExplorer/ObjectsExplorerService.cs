/*
 * Connects the object library to the project explorer. It builds the root item from a model of
 * type Library named by the Objects resource, creates its view model, and claims both that item
 * type and the project's library path. The item comes from the injected delegate, and the factory
 * argument is not used.
 */
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.ProjectExplorer
{
    public class ObjectsExplorerService : IObjectsExplorerService
    {
        private readonly ObjectProjectItemViewModel.Factory _viewModelFactory;
        private readonly ObjectProjectItem.Factory _itemFactory;

        public ObjectsExplorerService(ObjectProjectItemViewModel.Factory viewModelFactory, ObjectProjectItem.Factory itemFactory)
        {
            _viewModelFactory = viewModelFactory;
            _itemFactory = itemFactory;
        }

        public IProjectItem CreateProjectItemTree(IProjectItem projectItem, IProject project, IProjectItemFactory factory)
        {
            var model = new ObjectModel
            {
                Type = "Library",
                Name = Resources.Objects
            };
            return _itemFactory(projectItem, project, model);
        }

        public TreeNodeViewModel<IProjectItem> CreateViewModel(IProjectItem model, TreeNodeViewModel<IProjectItem> parentViewModel)
        {
            // Both casts use as, so a parent or item of another type reaches the factory as null.
            return _viewModelFactory(parentViewModel as ProjectItemViewModelBase, model as ObjectProjectItem);
        }

        public bool Handles(string location, IProject project)
        {
            // Only the exact string built from the project directory matches, so a path that
            // differs in case or trailing separator is not claimed.
            return location == ObjectBrowserShellService.GetProjectLibrayPath(project.Directory);
        }

        public bool Handles(IProjectItem projectItem)
        {
            return projectItem is ObjectProjectItem;
        }
    }
}
