/*
 * Creates the file and folder items shown under the object library node, tied to one project
 * through the base factory. Both kinds receive a predicate that returns false for every input.
 * Folders also receive the base class's item enumerator and this factory.
 */
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ProjectExplorer
{
    public class ObjectsItemFactory : ProjectItemFactoryBase<IProject>, IObjectsItemFactory
    {
        public ObjectsItemFactory(IProject project, IExtendedFileSystem extendedFileSystem,
            IPackageDependenciesService packagesDependenciesService,
            IProjectService projectService)
            : base(extendedFileSystem, packagesDependenciesService, projectService, project)
        {
        }

        public override FileProjectItem CreateFileProjectItem(IProjectItem parent, string path)
        {
            return new FileProjectItem(parent, path, _ => false);
        }

        public override FolderProjectItem CreateFolderProjectItem(IProjectItem parent, string path)
        {
            return new FolderProjectItem(_projectItemEnumerator, this, parent, path, _ => false);
        }
    }
}
