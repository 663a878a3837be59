using System.Collections.Generic;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// A template registered with the template service.
    /// </summary>
    public interface ITemplate
    {
    }

    /// <summary>
    /// A template that a new project is created from.
    /// </summary>
    public interface IProjectTemplate : ITemplate
    {
        /// <summary>The folder the new project is created in.</summary>
        string Destination { get; }

        /// <summary>The template makes an empty project.</summary>
        bool IsBlank { get; }

        /// <summary>The framework that the projects made from the template target.</summary>
        UiPath.Shared.TargetFramework TargetFramework { get; }

        /// <summary>The folder that the template's files are copied from (under the templates folder); null when it has none.</summary>
        string GetSourceFolderPath(System.IO.Abstractions.IFileSystem fileSystem, UiPath.Studio.Contracts.Configuration.IPathConstants pathConstants);
    }

    /// <summary>
    /// Provides the templates of one template type.
    /// </summary>
    public interface ITemplateProvider<TemplateType> where TemplateType : ITemplate
    {
    }

    /// <summary>
    /// A source of templates of one template type.
    /// </summary>
    public interface ITemplateSource<TTemplate> where TTemplate : ITemplate
    {
    }

    /// <summary>
    /// A project opened in the studio.
    /// </summary>
    public interface IProject
    {
        /// <summary>
        /// The folder that holds the project file.
        /// </summary>
        string Directory { get; }

        /// <summary>The root node of the project tree.</summary>
        IProjectItem Root { get; }

        /// <summary>The path of the project file; setting it moves where the project is saved next.</summary>
        string FilePath { get; set; }

        /// <summary>The project's name as it is shown.</summary>
        string DisplayName { get; }

        /// <summary>The file that runs when the project runs; null when there is none.</summary>
        IProjectItem DefaultEntryPoint { get; set; }

        IEnumerable<ProjectPackage> ReferencedPackages { get; }

        /// <summary>All the packages that the project depends on, its packages' dependencies too once they are installed.</summary>
        IEnumerable<ProjectPackage> AllPackages { get; }

        /// <summary>The project's packages become these (saved with the project).</summary>
        void SetReferences(IEnumerable<ProjectPackage> packages);

        /// <summary>The packages that the last install put in place, the dependencies of the project's packages with them.</summary>
        void SetInstalledPackages(IEnumerable<ProjectPackage> packages);

        /// <summary>The framework the project targets.</summary>
        UiPath.Shared.TargetFramework TargetFramework { get; }

        IEnumerable<IWebServiceReference> ReferencedWebServices { get; }

        /// <summary>Reads the project's web service references again.</summary>
        void ReloadWebServices();

        /// <summary>The project's local data folder, where generated assemblies are kept.</summary>
        string LocalDataDirectory { get; }

        /// <summary>Removes the web service of the namespace and returns it; null when there is none.</summary>
        IWebServiceReference RemoveWebService(string serviceNamespace);

        /// <summary>Adds the web service reference to the project.</summary>
        void AddWebService(IWebServiceReference webService);

        string Description { get; set; }

        /// <summary>Gives the project a new name (its display name).</summary>
        void Rename(string newName);

        /// <summary>The paths of the assemblies that the project's code is compiled against besides its packages.</summary>
        IEnumerable<string> ReferencedAssemblies { get; }

        /// <summary>Moves the project to the framework, with the dependencies that replace its own.</summary>
        void SetTargetFramework(UiPath.Shared.TargetFramework targetFramework, IEnumerable<ProjectPackage> dependencies);

        /// <summary>A template that new projects are made from, out of this project; null when the project gives none.</summary>
        IProjectTemplate ConvertToTemplate();

        /// <summary>The project is a template that new projects are made from.</summary>
        bool IsTemplate { get; }

        /// <summary>The path of the project's design data file.</summary>
        string DesignDataFilePath { get; }

        /// <summary>The entry point of the workflow at the path relative to the project folder; null when it is none.</summary>
        UiPath.Project.ProjectData.EntryPoint GetEntryPoint(string relativePath);

        void AddEntryPoint(string path, System.Guid uniqueId);

        void RemoveEntryPoint(string path);

        /// <summary>The item's path is kept by the project's source control.</summary>
        bool IsItemPathTracked(IProjectItem item);
    }
}
