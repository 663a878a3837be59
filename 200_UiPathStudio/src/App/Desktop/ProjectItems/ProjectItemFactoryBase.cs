using UiPath.Studio.App.Desktop.FileSystem;
using UiPath.Studio.App.FileSystem.Interfaces;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    /// <summary>
    /// Base of a project kind's item factory: the kind makes its root, folder and file items; the
    /// dependency and web service items are the tree's own. Folder children are listed through the
    /// project's background view of its folder (or one over the file system when it serves none).
    /// </summary>
    public abstract class ProjectItemFactoryBase<TProject> : IProjectItemFactory where TProject : class, IProject
    {
        protected readonly IExtendedFileSystem _extendedFileSystem;
        protected readonly IPackageDependenciesService _packagesDependenciesService;
        protected readonly IProjectService _projectService;
        protected readonly TProject _project;
        protected readonly FileSystemProjectItemEnumerator _projectItemEnumerator;

        protected ProjectItemFactoryBase(IExtendedFileSystem extendedFileSystem, IPackageDependenciesService packagesDependenciesService,
            IProjectService projectService, TProject project)
        {
            _extendedFileSystem = extendedFileSystem;
            _packagesDependenciesService = packagesDependenciesService;
            _projectService = projectService;
            _project = project;
            _projectItemEnumerator = new FileSystemProjectItemEnumerator(
                project?.GetFileSystemEnumerator() ?? new FileSystemBackgroundEnumerator(extendedFileSystem));
        }

        /// <summary>The project's root item: a plain one over the project's folder unless the kind makes its own.</summary>
        public virtual RootProjectItem CreateRootProjectItem() => new RootProjectItem(_projectItemEnumerator, this, _extendedFileSystem, _project);

        public abstract FileProjectItem CreateFileProjectItem(IProjectItem parent, string path);

        public abstract FolderProjectItem CreateFolderProjectItem(IProjectItem parent, string path);

        public virtual DependencyCollectionProjectItem CreateDependencyCollectionProjectItem(IProjectItem parent)
            => new DependencyCollectionProjectItem(this, parent, _project);

        public virtual DependencyProjectItem CreateDependencyProjectItem(IProjectItem parent, ProjectPackage projectPackage)
            => new DependencyProjectItem(this, parent, _packagesDependenciesService, projectPackage);

        public virtual DependencyProjectItem CreateDependencyProjectItem(IProjectItem parent, string packageId, string versionRange, string MinVersion, bool isResolved, string resolvedVersion)
            => new DependencyProjectItem(this, parent, _packagesDependenciesService, packageId, versionRange, MinVersion, isResolved, resolvedVersion);

        public virtual WebServiceProjectItem CreateWebServiceProjectItem(IProjectItem parent, IWebServiceReference projectWebService)
            => new WebServiceProjectItem(parent, this, projectWebService);

        public virtual WebServiceCollectionProjectItem CreateWebServiceCollectionProjectItem(IProjectItem parent)
            => new WebServiceCollectionProjectItem(parent, _extendedFileSystem, this, _project);
    }
}
