using System.Collections.Generic;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.FileSystem;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Contracts.ProjectItems;
using Xunit;

namespace Enterprise.Tests.P200
{
    public class ProjectItemsTests
    {
        private sealed class Project : IProject
        {
            public string Description { get => null; set { } }
            public void Rename(string newName) { }
            public System.Collections.Generic.IEnumerable<string> ReferencedAssemblies => new string[0];
            public void SetTargetFramework(UiPath.Shared.TargetFramework targetFramework, System.Collections.Generic.IEnumerable<UiPath.Studio.Contracts.Packaging.ProjectPackage> dependencies) { }
            public IProjectTemplate ConvertToTemplate() => null;
            public bool IsTemplate => false;
            public string DesignDataFilePath => null;
            public UiPath.Project.ProjectData.EntryPoint GetEntryPoint(string relativePath) => null;
            public void AddEntryPoint(string path, System.Guid uniqueId) { }
            public void RemoveEntryPoint(string path) { }
            public bool IsItemPathTracked(UiPath.Studio.Contracts.IProjectItem item) => false;
            public IProjectItem Root => null;

            public string Directory => "/project";
            public string FilePath { get => "/project/project.json"; set { } }
            public string DisplayName => "Invoices";
            public IProjectItem DefaultEntryPoint { get; set; }
            public List<ProjectPackage> Packages { get; } = new List<ProjectPackage>();
            public IEnumerable<ProjectPackage> ReferencedPackages => Packages;
            public IEnumerable<ProjectPackage> AllPackages => ReferencedPackages;
            public void SetReferences(IEnumerable<ProjectPackage> packages) { }
            public void SetInstalledPackages(IEnumerable<ProjectPackage> packages) { }
            public UiPath.Shared.TargetFramework TargetFramework => UiPath.Shared.TargetFramework.Windows;
            public List<IWebServiceReference> Services { get; } = new List<IWebServiceReference>();
            public IEnumerable<IWebServiceReference> ReferencedWebServices => Services;
            public int Reloads { get; private set; }
            public void ReloadWebServices() => Reloads++;
            public string LocalDataDirectory => null;
            public IWebServiceReference RemoveWebService(string serviceNamespace) => null;
            public void AddWebService(IWebServiceReference webService) { }
        }

        private sealed class Service : IWebServiceReference
        {
            public string Namespace { get; set; }
            public string WebDocumentUri { get; set; }
            public string UniqueReference { get; set; }
            public System.Collections.Generic.List<string> Operations { get; set; }
            public string ServiceType { get; set; }
            public string RawDocument { get; set; }
            public bool LinkedResources { get; set; }
            public int Version { get; set; }
        }

        private sealed class Dependencies : IPackageDependenciesService
        {
            public string GetVersionRange(string version, RuntimeBehavior runtimeBehavior) => ">= " + version;

            public bool TryGetResolvedVersion(string packageId, out string resolvedVersion)
            {
                resolvedVersion = packageId == "Excel" ? "2.1.0" : packageId == "Mail" ? "1.0.0" : null;
                return resolvedVersion != null;
            }

            public IEnumerable<PackageDependencyState> GetPackageDepenciesState(string packageId, string version) => new[]
            {
                new PackageDependencyState { Id = "Core", VersionRange = ">= 1.0", MinVersion = "1.0.0", ResolvedVersion = "1.0.0", State = PackageDependencyResolvedState.Resolved },
                new PackageDependencyState { Id = "Missing", VersionRange = ">= 9.0", MinVersion = "9.0.0", State = PackageDependencyResolvedState.Unresolved }
            };

            public void PublishRestoredLibraries(IReadOnlyDictionary<string, string> resolvedDependencies) { }
        }

        private sealed class Factory : IProjectItemFactory
        {
            private readonly Project _project;
            public FileSystemProjectItemEnumerator Enumerator { get; set; }

            public Factory(Project project) => _project = project;

            public RootProjectItem CreateRootProjectItem() => new RootProjectItem(Enumerator, this, new Files(), _project);
            public FileProjectItem CreateFileProjectItem(IProjectItem parent, string path) => new FileProjectItem(parent, path);
            public FolderProjectItem CreateFolderProjectItem(IProjectItem parent, string path) => new FolderProjectItem(Enumerator, this, parent, path);
            public DependencyCollectionProjectItem CreateDependencyCollectionProjectItem(IProjectItem parent) => new DependencyCollectionProjectItem(this, parent, _project);
            public DependencyProjectItem CreateDependencyProjectItem(IProjectItem parent, ProjectPackage projectPackage) => new DependencyProjectItem(this, parent, new Dependencies(), projectPackage);
            public DependencyProjectItem CreateDependencyProjectItem(IProjectItem parent, string packageId, string versionRange, string minVersion, bool isResolved, string resolvedVersion)
                => new DependencyProjectItem(this, parent, new Dependencies(), packageId, versionRange, minVersion, isResolved, resolvedVersion);
            public WebServiceProjectItem CreateWebServiceProjectItem(IProjectItem parent, IWebServiceReference projectWebService) => new WebServiceProjectItem(parent, this, projectWebService);
            public WebServiceCollectionProjectItem CreateWebServiceCollectionProjectItem(IProjectItem parent) => new WebServiceCollectionProjectItem(parent, new Files(), this, _project);
        }

        private sealed class Files : MockFileSystem, IExtendedFileSystem
        {
            public event System.EventHandler<UiPath.Studio.Contracts.Desktop.BeginAccessEventArgs> OnBeginAccess;
            public event System.EventHandler<System.IO.Abstractions.FileSystemInfoBase> OnEndAccess;
            public System.Threading.Tasks.Task<UiPath.Studio.Contracts.Desktop.IBeginAccessResult> BeginAccessAsync(UiPath.Studio.Contracts.Desktop.IBeginAccessArgs args) => System.Threading.Tasks.Task.FromResult<UiPath.Studio.Contracts.Desktop.IBeginAccessResult>(new UiPath.Studio.Contracts.Desktop.BeginAccessResult { AccessMode = args.DesiredAccess });
            public bool CanHandle(System.IO.Abstractions.FileSystemInfoBase path) => true;
            public System.Threading.Tasks.Task<bool> CanHandleAsync(System.IO.Abstractions.FileSystemInfoBase path) => System.Threading.Tasks.Task.FromResult(true);
            public void Delete(System.IO.Abstractions.FileSystemInfoBase item) => throw new System.NotSupportedException();
            public System.Threading.Tasks.Task DeleteAsync(System.IO.Abstractions.FileSystemInfoBase item) => throw new System.NotSupportedException();
            public System.Threading.Tasks.Task EndAccessAsync(UiPath.Studio.Contracts.Desktop.IEndAccessArgs args) => System.Threading.Tasks.Task.CompletedTask;
            public System.Collections.Generic.IEnumerable<UiPath.Studio.Contracts.Desktop.IIsEditingAllowedResult> IsEditingAllowed(System.IO.Abstractions.FileSystemInfoBase path) => new UiPath.Studio.Contracts.Desktop.IIsEditingAllowedResult[0];
            public void Move(System.IO.Abstractions.FileSystemInfoBase from, System.IO.Abstractions.FileSystemInfoBase to) => throw new System.NotSupportedException();
            public System.Threading.Tasks.Task MoveAsync(System.IO.Abstractions.FileSystemInfoBase from, System.IO.Abstractions.FileSystemInfoBase to) => throw new System.NotSupportedException();
            public void SendToTrash(System.IO.Abstractions.FileSystemInfoBase fileInfo) => throw new System.NotSupportedException();
            private readonly UiPath.Studio.Contracts.FileSystem.ServiceRepository _services = new UiPath.Studio.Contracts.FileSystem.ServiceRepository();
            public System.Collections.Generic.IEnumerable<T> EnumerateRegisteredServices<T>() where T : class => _services.EnumerateRegisteredServices<T>();
            public void RegisterService<T>(T service, UiPath.Studio.Contracts.ServicePriority priority = UiPath.Studio.Contracts.ServicePriority.Default) where T : class => _services.RegisterService(service, priority);
            public void UnregisterService<T>(T service) where T : class => _services.UnregisterService(service);
        }

        [Fact]
        public void The_dependencies_node_lists_the_project_packages_by_name_with_their_resolution_and_their_own_dependencies()
        {
            var project = new Project();
            project.Packages.Add(new ProjectPackage("Mail", "1.0.0"));
            project.Packages.Add(new ProjectPackage("Excel", "2.0.0"));
            project.Packages.Add(new ProjectPackage("Broken", "1.0.0") { IsValid = false });
            project.Packages.Add(new ProjectPackage("Absent", "1.0.0"));
            var root = new Factory(project).CreateDependencyCollectionProjectItem(null);

            var children = root.GetChildren().Cast<DependencyProjectItem>().ToList();

            Assert.Equal(ProjectItemType.ReferenceRootCollection, root.ProjectItemType);
            Assert.Equal(new[] { "Absent", "Broken", "Excel", "Mail" }, children.Select(c => c.Name));
            Assert.Equal(new[] { "UnresolvedDependencyIcon", "BrokenDependencyIcon", "OtherVersionResolvedDependencyIcon", "DependencyIcon" }, children.Select(c => c.IconUri));
            Assert.Equal(">= 2.0.0", children[2].VersionRange);
            Assert.Equal("2.1.0", children[2].ResolvedVersion);
            Assert.Empty(children[0].GetChildren());

            var own = children[3].GetChildren().Cast<DependencyProjectItem>().ToList();
            Assert.Equal(new[] { "DependencyIcon", "UnresolvedDependencyIcon" }, own.Select(c => c.IconUri));
            Assert.Same(children[3], own[0].Parent);

            Assert.Equal(root, new Factory(project).CreateDependencyCollectionProjectItem(null));
            Assert.Equal(children[2], new Factory(project).CreateDependencyProjectItem(null, new ProjectPackage("Excel", "2.0.0")));
        }

        [Fact]
        public void The_services_node_lists_the_web_services_reads_them_again_on_refresh_and_each_holds_its_file()
        {
            var project = new Project();
            project.Services.Add(new Service { Namespace = "Weather", WebDocumentUri = "https://weather.example/?wsdl", UniqueReference = "1" });
            var factory = new Factory(project);
            var services = factory.CreateWebServiceCollectionProjectItem(null);

            var service = (WebServiceProjectItem)services.GetChildren(false).Single();
            Assert.Equal(0, project.Reloads);
            Assert.Equal("/project/Services", services.Location);
            Assert.Equal("Weather", service.Name);
            Assert.Equal("UnresolvedServiceIcon", service.IconUri);
            Assert.IsType<FileProjectItem>(service.GetChildren().Single());

            project.Services.Add(new Service { Namespace = "Billing", UniqueReference = "2" });
            Assert.Single(services.GetChildren(false));
            Assert.Equal(new[] { "Billing", "Weather" }, services.GetChildren(true).Select(c => c.Name));
            Assert.Equal(1, project.Reloads);
            Assert.NotEqual(service, factory.CreateWebServiceProjectItem(null, new Service { Namespace = "Weather", WebDocumentUri = "https://weather.example/?wsdl", UniqueReference = "other" }));
        }

        [Fact]
        public async Task Folders_list_their_visible_folders_then_their_files_and_the_root_takes_the_project_name()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddFile("/project/project.json", new MockFileData("{}"));
            fileSystem.AddFile("/project/Flows/b.xaml", new MockFileData(""));
            fileSystem.AddFile("/project/Flows/A.xaml", new MockFileData(""));
            fileSystem.AddDirectory("/project/Flows/Sub");
            fileSystem.AddDirectory("/project/Flows/.local");
            fileSystem.DirectoryInfo.New("/project/Flows/.local").Attributes |= System.IO.FileAttributes.Hidden;
            fileSystem.AddFile("/project/Flows/.lock", new MockFileData("") { Attributes = System.IO.FileAttributes.Hidden });
            var background = new FileSystemBackgroundEnumerator(fileSystem);
            background.Setup("/project");
            await background.Refresh();
            var factory = new Factory(new Project()) { Enumerator = new FileSystemProjectItemEnumerator(background) };

            var root = factory.CreateRootProjectItem();
            var flows = factory.CreateFolderProjectItem(root, "/project/Flows");

            Assert.Equal("Invoices", root.Name);
            Assert.Equal("/project", root.Location);
            Assert.True(await root.Rename("Renamed"));
            Assert.Equal("Renamed", root.Name);
            Assert.Equal("Flows", flows.Name);
            Assert.Equal(new[] { "Sub", "A.xaml", "b.xaml" }, flows.GetChildren().Select(c => c.Name));
            Assert.Equal(new[] { ProjectItemType.Folder, ProjectItemType.File, ProjectItemType.File }, flows.GetChildren().Select(c => c.ProjectItemType).ToArray());
            Assert.False(await flows.Rename("Other"));
        }

        [Fact]
        public void Whether_an_item_can_be_modified_is_asked_once_of_its_check()
        {
            var asked = 0;
            var file = new FileProjectItem(null, "/project/Locked.xaml", location => { asked++; return location.EndsWith("Open.xaml"); });

            Assert.False(file.CanModify);
            Assert.False(file.CanModify);
            Assert.Equal(1, asked);
            Assert.True(new FileProjectItem(null, "/project/Any.xaml").CanModify);
            Assert.Equal(100d, file.OrderNumber);
        }
    }
}
