/*
 * Declares how nodes of the project tree are built. The root item takes no parent, and every other
 * item is created under a given parent item. These include files, folders, dependency and web
 * service collections, and single dependencies and web services.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.App.Desktop.ProjectItems.Interfaces
{
    public interface IProjectItemFactory
    {
        RootProjectItem CreateRootProjectItem();

        FileProjectItem CreateFileProjectItem(IProjectItem parent, string path);

        FolderProjectItem CreateFolderProjectItem(IProjectItem parent, string path);

        DependencyCollectionProjectItem CreateDependencyCollectionProjectItem(IProjectItem parent);

        DependencyProjectItem CreateDependencyProjectItem(IProjectItem parent, ProjectPackage projectPackage);

        /// <summary>
        /// Builds a dependency item from separate package fields, including whether it resolved and
        /// to which version, rather than from a ProjectPackage.
        /// </summary>
        DependencyProjectItem CreateDependencyProjectItem(IProjectItem parent, string packageId, string versionRange, string MinVersion, bool isResolved, string resolvedVersion);

        WebServiceProjectItem CreateWebServiceProjectItem(IProjectItem parent, IWebServiceReference projectWebService);

        WebServiceCollectionProjectItem CreateWebServiceCollectionProjectItem(IProjectItem parent);
    }
}
