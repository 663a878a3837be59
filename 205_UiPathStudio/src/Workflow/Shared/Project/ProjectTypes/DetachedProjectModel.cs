using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Shared;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Workflow.Shared.Project.ProjectTypes
{
    /// <summary>
    /// A project read from its file outside the studio: its web services are changed in memory only,
    /// and its local data is the ".local" folder beside the project file.
    /// </summary>
    public class DetachedProjectModel : IProject
    {
        private readonly WorkflowProject _project;
        private readonly List<IWebServiceReference> _webServices;

        public DetachedProjectModel(IWorkflowProject project)
        {
            _project = (WorkflowProject)project;
            _webServices = _project.WebServices.Cast<IWebServiceReference>().ToList();
        }

        public string FilePath
        {
            get => _project.FilePath;
            set => _project.FilePath = value;
        }

        public string Directory => Path.GetDirectoryName(_project.FilePath);

        public string LocalDataDirectory => Path.Combine(Directory, ".local");

        public string DisplayName => _project.Name;

        public IProjectItem DefaultEntryPoint { get; set; }

        /// <summary>A detached project has no project tree.</summary>
        public IProjectItem Root => null;

        public IEnumerable<UiPath.Studio.Contracts.Packaging.ProjectPackage> ReferencedPackages => Enumerable.Empty<UiPath.Studio.Contracts.Packaging.ProjectPackage>();

        public IEnumerable<UiPath.Studio.Contracts.Packaging.ProjectPackage> AllPackages => _installedPackages ?? ReferencedPackages;

        /// <summary>Written into the project file's data, as a change of dependencies is.</summary>
        public void SetReferences(IEnumerable<UiPath.Studio.Contracts.Packaging.ProjectPackage> packages) => SetTargetFramework(_project.TargetFramework, packages);

        public void SetInstalledPackages(IEnumerable<UiPath.Studio.Contracts.Packaging.ProjectPackage> packages) => _installedPackages = packages?.ToList();

        private List<UiPath.Studio.Contracts.Packaging.ProjectPackage> _installedPackages;

        public TargetFramework TargetFramework => default;

        public IEnumerable<IWebServiceReference> ReferencedWebServices => _webServices;

        /// <summary>The assemblies the project's code is compiled against besides its packages.</summary>
        public IReadOnlyCollection<string> AdditionalReferencedAssemblies { get; private set; } = new string[0];

        public void SetAdditionalReferencedAssemblies(string[] assemblies)
        {
            AdditionalReferencedAssemblies = assemblies ?? new string[0];
        }

        public void ReloadWebServices()
        {
            _webServices.Clear();
            _webServices.AddRange(_project.WebServices);
        }

        public IWebServiceReference RemoveWebService(string serviceNamespace)
        {
            var service = _webServices.FirstOrDefault(s => s.Namespace == serviceNamespace);
            _webServices.Remove(service);
            return service;
        }

        public void AddWebService(IWebServiceReference webService) => _webServices.Add(webService);

        public string Description
        {
            get => _project.Description;
            set => _project.Description = value;
        }

        public void Rename(string newName) => _project.Name = newName;

        public IEnumerable<string> ReferencedAssemblies => AdditionalReferencedAssemblies;

        /// <summary>The dependencies are written into the project file's data, replacing its own.</summary>
        public void SetTargetFramework(TargetFramework targetFramework, IEnumerable<UiPath.Studio.Contracts.Packaging.ProjectPackage> dependencies)
        {
            _project.TargetFramework = targetFramework;
            _project.Dependencies = (dependencies ?? Enumerable.Empty<UiPath.Studio.Contracts.Packaging.ProjectPackage>())
                .GroupBy(p => p.Id)
                .ToDictionary(g => g.Key, g => g.Last().Version);
        }

        /// <summary>A project opened on its own makes no template.</summary>
        public IProjectTemplate ConvertToTemplate() => null;

        public bool IsTemplate => _project.IsTemplate;

        /// <summary>A project opened on its own keeps no design data.</summary>
        public string DesignDataFilePath => null;

        public EntryPoint GetEntryPoint(string relativePath)
            => _project.EntryPoints.FirstOrDefault(e => string.Equals(e.FilePath, relativePath, System.StringComparison.OrdinalIgnoreCase));

        /// <summary>The path is stored relative to the project folder.</summary>
        public void AddEntryPoint(string path, System.Guid uniqueId)
            => _project.EntryPoints.Add(new EntryPoint { FilePath = Relative(path), UniqueId = uniqueId });

        public void RemoveEntryPoint(string path) => _project.EntryPoints.Remove(GetEntryPoint(Relative(path)));

        /// <summary>A project opened on its own is under no source control.</summary>
        public bool IsItemPathTracked(IProjectItem item) => false;

        private string Relative(string path)
            => path != null && path.StartsWith(Directory + Path.DirectorySeparatorChar, System.StringComparison.OrdinalIgnoreCase)
                ? path.Substring(Directory.Length + 1)
                : path;
    }
}
