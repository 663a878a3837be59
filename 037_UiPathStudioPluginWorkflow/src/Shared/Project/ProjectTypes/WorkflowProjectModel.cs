using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Entities;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Settings.Project;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes
{
    /// <summary>
    /// A workflow project opened in the studio: the project file's data (<see cref="InternalProject"/>)
    /// and the project tree that the item factory builds over the project folder. The kinds of
    /// project (process, library, business) say which files are tracked and what a custom template
    /// made from the project holds.
    /// </summary>
    public abstract class WorkflowProjectModel : IWorkflowProjectModelEvents, IPersistableItem
    {
        protected readonly IAppDomainContainerManager _containerManager;
        protected readonly IExtendedFileSystem _fileSystem;
        protected readonly IOutputLoggerService _outputLoggerService;
        protected readonly IWebServiceFileSystem _webServiceFileSystem;
        protected readonly ILocalEntitiesService _localEntitiesService;
        private readonly List<IWebServiceReference> _webServices = new List<IWebServiceReference>();
        private IProjectItem _defaultEntryPoint;
        private string _filePath;
        private TargetFramework? _targetFramework;

        protected WorkflowProjectModel(IAppDomainContainerManager containerManager, IExtendedFileSystem fileSystem, IWorkflowProject project,
            IEnumerable<string> unmodifiableProjectFiles, IOutputLoggerService outputLoggerService, IWebServiceFileSystem webServiceInstaller,
            ILocalEntitiesService localEntitiesService, Func<WorkflowProjectModel, HashSet<string>, IWorkflowProjectItemFactory> itemFactoryFactory,
            string factoryId = null)
        {
            _containerManager = containerManager;
            _fileSystem = fileSystem;
            InternalProject = project ?? throw new ArgumentNullException(nameof(project));
            _outputLoggerService = outputLoggerService;
            _webServiceFileSystem = webServiceInstaller;
            _localEntitiesService = localEntitiesService;
            FactoryId = factoryId;

            // The unmodifiable paths are compared as paths, so their case does not matter.
            var unmodifiablePaths = new HashSet<string>(unmodifiableProjectFiles ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            Settings = new ProjectSettings(fileSystem, DesignDataFilePath);
            ItemFactory = itemFactoryFactory(this, unmodifiablePaths);
            Root = ItemFactory.CreateRootProjectItem();

            ReloadWebServices();
            _defaultEntryPoint = FindItem(InternalProject.Main);
            ExceptionHandlerWorkflow = FindItem(InternalProject.ExceptionHandlerWorkflow);
        }

        /// <summary>The id of the project factory that opened the project; null when none was given.</summary>
        public string FactoryId { get; }

        /// <summary>Builds the nodes of the project tree.</summary>
        public IWorkflowProjectItemFactory ItemFactory { get; }

        public IWorkflowProject InternalProject { get; }

        public event Func<bool> HasObjectsNeeded;

        #region The project file's data

        public string Directory => InternalProject.ProjectDirectory;

        /// <summary>The project file's path; setting it moves where the project is saved next (the file read stays as it was).</summary>
        public string FilePath
        {
            get => _filePath ?? InternalProject.FilePath;
            set => _filePath = value;
        }

        public string DisplayName => InternalProject.Name;

        public string Description
        {
            get => InternalProject.Description;
            set => InternalProject.Description = value;
        }

        public void Rename(string newName) => InternalProject.Name = newName;

        public bool IsTemplate => InternalProject.IsTemplate;

        public OutputType OutputType => InternalProject.OutputType;

        OutputType IWorkflowProjectModel.OutputType => OutputType;

        public ExpressionLanguage ExpressionLanguage => InternalProject.ExpressionLanguage;

        ExpressionLanguage IWorkflowProjectModel.ExpressionLanguage => ExpressionLanguage;

        /// <summary>The project file's framework, or the one the project was moved to.</summary>
        public TargetFramework TargetFramework => _targetFramework ?? InternalProject.TargetFramework;

        /// <summary>Moves the project to the framework: its dependencies become the packages given (id and version).</summary>
        public void SetTargetFramework(TargetFramework targetFramework, IEnumerable<ProjectPackage> dependencies)
        {
            _targetFramework = targetFramework;
            _references = null;
            var projectDependencies = InternalProject.Dependencies;
            if (projectDependencies == null)
            {
                return;
            }

            projectDependencies.Clear();
            foreach (var package in dependencies ?? Enumerable.Empty<ProjectPackage>())
            {
                projectDependencies[package.Id] = package.Version;
            }
        }

        public ProjectProfile ProjectProfile => InternalProject.ProjectProfile;

        public RuntimeOptions RuntimeOptions => InternalProject.RuntimeOptions;

        public DesignOptions DesignOptions => InternalProject.DesignOptions;

        public TemplateProjectData TemplateProjectData => InternalProject.TemplateProjectData;

        public PublishData PublishData => InternalProject.PublishData;

        /// <summary>The files that stay out of the package; each kind of project keeps them in its own place.</summary>
        public virtual HashSet<string> IgnoredFiles => DesignOptions?.ProcessOptions?.IgnoredFiles;

        public bool IsPausable
        {
            get => RuntimeOptions.IsPausable;
            set => RuntimeOptions.IsPausable = value;
        }

        public bool SupportsPersistence
        {
            get => RuntimeOptions.SupportsPersistence;
            set => RuntimeOptions.SupportsPersistence = value;
        }

        public bool ReadyForPiP
        {
            get => RuntimeOptions.ReadyForPiP;
            set => RuntimeOptions.ReadyForPiP = value;
        }

        public bool StartsInPiP
        {
            get => RuntimeOptions.StartsInPiP;
            set => RuntimeOptions.StartsInPiP = value;
        }

        /// <summary>Whether the project holds objects; asked of whoever handles <see cref="HasObjectsNeeded"/>.</summary>
        public bool HasObjects => HasObjectsNeeded?.Invoke() ?? false;

        public IEnumerable<ProjectPackage> ReferencedPackages => _references ??
            (InternalProject.Dependencies ?? new Dictionary<string, string>()).Select(d => new ProjectPackage(d.Key, d.Value));

        public IEnumerable<ProjectPackage> AllPackages => _installedPackages ?? ReferencedPackages;

        /// <summary>The packages (as installed: their assemblies and folders) become the project's dependencies.</summary>
        public void SetReferences(IEnumerable<ProjectPackage> packages)
        {
            var references = packages.ToList();
            SetTargetFramework(TargetFramework, references);
            _references = references;
        }

        public void SetInstalledPackages(IEnumerable<ProjectPackage> packages) => _installedPackages = packages?.ToList();

        private IReadOnlyList<ProjectPackage> _references;
        private IReadOnlyList<ProjectPackage> _installedPackages;

        /// <summary>
        /// The assemblies that the project's code compiles against besides its packages: the generated assemblies of
        /// its web services that are in the local data folder.
        /// </summary>
        public IEnumerable<string> ReferencedAssemblies =>
            _webServiceFileSystem == null
                ? Enumerable.Empty<string>()
                : ReferencedWebServices
                    .Select(w => w.ToProjectWebService())
                    .Where(w => _webServiceFileSystem.IsResolved(w, LocalDataDirectory))
                    .Select(w => _webServiceFileSystem.GetGeneratedAssemblyPath(w, LocalDataDirectory))
                    .ToList();

        /// <summary>The folder beside the project file where generated assemblies are kept.</summary>
        public string LocalDataDirectory => Directory == null ? null : Path.Combine(Directory, ".local");

        public string DesignDataFilePath => LocalDataDirectory == null ? null : Path.Combine(LocalDataDirectory, "ProjectSettings.json");

        /// <summary>The project's design-time settings, kept in <see cref="DesignDataFilePath"/>.</summary>
        public ProjectSettings Settings { get; }

        #endregion

        #region The project tree

        public IProjectItem Root { get; protected set; }

        /// <summary>The main workflow; setting it writes its path, relative to the project folder, into the project file.</summary>
        public virtual IProjectItem DefaultEntryPoint
        {
            get => _defaultEntryPoint;
            set
            {
                _defaultEntryPoint = value;
                InternalProject.Main = value == null ? null : ToRelativePath(value.Location);
            }
        }

        public IProjectItem ExceptionHandlerWorkflow { get; set; }

        /// <summary>Makes the workflow at the location the project's exception handler.</summary>
        public void SetExceptionHandler(string location)
        {
            ExceptionHandlerWorkflow = FindItem(location);
            InternalProject.ExceptionHandlerWorkflow = location == null ? null : ToRelativePath(location);
        }

        public bool IsItemPathTracked(IProjectItem item)
        {
            return item.ProjectItemType == ProjectItemType.Folder ? IsFolderTracked(item) : IsFileTracked(item);
        }

        /// <summary>Every file of the project is tracked unless the kind of project says otherwise.</summary>
        protected virtual bool IsFileTracked(IProjectItem file) => true;

        protected virtual bool IsFolderTracked(IProjectItem folder) => true;

        #endregion

        #region Entry points and file data

        public EntryPoint GetEntryPoint(string relativePath)
        {
            return InternalProject.EntryPoints?.FirstOrDefault(e => e.FilePath.IsPathEqual(relativePath));
        }

        /// <summary>Registers the workflow as an entry point under the id given; a path inside the project is kept relative to it.</summary>
        public void AddEntryPoint(string path, Guid uniqueId)
        {
            var relativePath = ToRelativePath(path);
            if (GetEntryPoint(relativePath) != null)
            {
                return;
            }
            InternalProject.EntryPoints.Add(new EntryPoint { FilePath = relativePath, UniqueId = uniqueId });
        }

        /// <summary>Registers the workflow as an entry point under a new id when none is given.</summary>
        public void AddEntryPoint(string location, Guid? uniqueId = null)
        {
            AddEntryPoint(location, uniqueId ?? Guid.NewGuid());
        }

        public void RemoveEntryPoint(string path)
        {
            var entryPoint = GetEntryPoint(ToRelativePath(path));
            if (entryPoint != null)
            {
                InternalProject.EntryPoints.Remove(entryPoint);
            }
        }

        /// <summary>The file's data in the project file, found by its path; null when it has none.</summary>
        public ProjectFileInfo GetFileInfo(string path)
        {
            var relativePath = ToRelativePath(path);
            return DesignOptions?.FileInfoCollection?.FirstOrDefault(i => i.FileName.IsPathEqual(relativePath));
        }

        /// <summary>Adds the file's data, replacing what the project file held for the same file.</summary>
        public void AddFileInfo(ProjectFileInfo info)
        {
            var existing = GetFileInfo(info.FileName);
            if (existing != null)
            {
                DesignOptions.FileInfoCollection.Remove(existing);
            }
            DesignOptions.FileInfoCollection.Add(info);
        }

        /// <summary>Takes the file's data out of the project file; data it doesn't hold is left alone.</summary>
        public void RemoveFileInfo(ProjectFileInfo info)
        {
            DesignOptions?.FileInfoCollection?.Remove(info);
        }

        public IReadOnlyCollection<ProjectEntitiesStoreData> EntitiesStores => InternalProject.EntitiesStores;

        public void AddEntitiesStore(ProjectEntitiesStoreData store) => InternalProject.AddEntitiesStore(store);

        #endregion

        #region Web services

        public IEnumerable<IWebServiceReference> ReferencedWebServices => _webServices;

        /// <summary>Reads the web service references of the project file again.</summary>
        public void ReloadWebServices()
        {
            _webServices.Clear();
            _webServices.AddRange(InternalProject.WebServices ?? Enumerable.Empty<ProjectWebServiceData>());
        }

        /// <summary>Adds the reference, replacing the one of the same namespace, and records it in the project file.</summary>
        public void AddWebService(IWebServiceReference webService)
        {
            RemoveWebService(webService.Namespace);
            _webServices.Add(webService);
            if (webService is ProjectWebServiceData data)
            {
                InternalProject.WebServices.Add(data);
            }
        }

        public IWebServiceReference RemoveWebService(string serviceNamespace)
        {
            var webService = _webServices.FirstOrDefault(w => w.Namespace == serviceNamespace);
            _webServices.Remove(webService);
            InternalProject.WebServices?.RemoveAll(w => w.Namespace == serviceNamespace);
            return webService;
        }

        #endregion

        /// <summary>
        /// Makes a custom template of the project: the template's common data is filled by the
        /// caller, and each kind of project adds its own.
        /// </summary>
        protected abstract IProjectTemplate AddCustomTemplateData(CustomProjectTemplate template);

        /// <summary>Fills a custom template made from this project with the project's own data.</summary>
        public IProjectTemplate CreateCustomTemplate(CustomProjectTemplate template) => AddCustomTemplateData(template);

        /// <summary>
        /// A custom template of the project: its common data (name, description, folder, main file, entry points,
        /// kind, language, framework, files and packages) from the project, then what its kind of project adds.
        /// </summary>
        public IProjectTemplate ConvertToTemplate()
        {
            var template = new CustomProjectTemplate
            {
                DefaultName = DisplayName,
                TemplateName = DisplayName,
                ProjectDescription = Description,
                SourceFolderName = Directory,
                MainFile = InternalProject.Main,
                EntryPoints = InternalProject.EntryPoints?.ToList(),
                EntitiesStores = InternalProject.EntitiesStores?.ToList(),
                ExceptionHandlerWorkflow = InternalProject.ExceptionHandlerWorkflow,
                OutputType = OutputType,
                ProjectProfile = ProjectProfile,
                ExpressionLanguage = ExpressionLanguage,
                TargetFramework = TargetFramework,
                SupportsPersistence = RuntimeOptions?.SupportsPersistence ?? false,
                FileInfoCollection = DesignOptions?.FileInfoCollection?.ToList() ?? new List<ProjectFileInfo>(),
                PredefinedDependencies = ReferencedPackages.ToList(),
                FactoryId = FactoryId,
                IsUserSelectable = true,
            };
            template.SetIsUserDefined(true);
            return CreateCustomTemplate(template);
        }

        private IProjectItem FindItem(string path)
        {
            if (string.IsNullOrEmpty(path) || Root == null)
            {
                return null;
            }
            var location = Path.IsPathRooted(path) ? path : Path.Combine(Directory, path);
            return FindItem(Root, location);
        }

        private static IProjectItem FindItem(IProjectItem item, string location)
        {
            if (item.Location.IsPathEqual(location))
            {
                return item;
            }
            if (item.Location != null && !item.Location.IsPathBaseOf(location))
            {
                return null;
            }
            return item.Children?.Select(c => FindItem(c, location)).FirstOrDefault(c => c != null);
        }

        /// <summary>The path relative to the project folder; a path outside the folder stays as it is.</summary>
        private string ToRelativePath(string path)
        {
            if (path == null || !Path.IsPathRooted(path) || !Directory.IsPathBaseOf(path))
            {
                return path;
            }
            return path.Substring(Directory.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
