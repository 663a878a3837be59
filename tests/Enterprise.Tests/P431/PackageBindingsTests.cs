using System;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using Newtonsoft.Json.Linq;
using UiPath.Activities.Api.Workflow.PackageBindings;
using UiPath.Studio.Activities.Api.PackageBindings;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using Xunit;

namespace Enterprise.Tests.P431
{
    public class PackageBindingsTests
    {
        private const string ProjectDirectory = "/projects/Invoices";
        private const string MetadataFile = "/projects/Invoices/.project/PackageBindingsMetadata.json";

        [Fact]
        public void OpeningAProjectWritesItsBindingsSortedByActivityAndBindingType()
        {
            var fileSystem = new MockFileSystem();
            var projectEndpoint = new PackageBindingsService(fileSystem);
            projectEndpoint.AddPackageBindingMetadata(new PackageBindingMetadata { ActivityType = "Queue.Add", BindingType = "queue" });
            projectEndpoint.AddPackageBindingMetadata(new PackageBindingMetadata { ActivityType = "Mail.Send", BindingType = "folder" });
            projectEndpoint.AddPackageBindingMetadata(new PackageBindingMetadata { ActivityType = "Mail.Send", BindingType = "connection" });
            var projectService = new ProjectService();
            new PackageBindingsServiceProxy(new ProcessController(projectEndpoint), projectService);

            projectService.Open();

            var written = JObject.Parse(fileSystem.File.ReadAllText(MetadataFile));
            Assert.Equal(new[] { "Mail.Send", "Queue.Add" }, written.Properties().Select(p => p.Name));
            Assert.Equal(new[] { "connection", "folder" }, written["Mail.Send"].Select(b => (string)b["BindingType"]));
        }

        [Fact]
        public void ChangedDependenciesReplaceTheWrittenFile()
        {
            var fileSystem = new MockFileSystem();
            var projectEndpoint = new PackageBindingsService(fileSystem);
            var projectService = new ProjectService();
            new PackageBindingsServiceProxy(new ProcessController(projectEndpoint), projectService);
            projectService.Open();
            Assert.Equal("{}", fileSystem.File.ReadAllText(MetadataFile));

            projectEndpoint.AddPackageBindingMetadata(new PackageBindingMetadata { ActivityType = "Queue.Add", BindingType = "queue" });
            projectService.ChangeDependencies();

            Assert.Equal("queue", (string)JObject.Parse(fileSystem.File.ReadAllText(MetadataFile))["Queue.Add"][0]["BindingType"]);
        }

        [Fact]
        public void ApiServiceGroupsMetadataByActivityTypeAndRejectsNull()
        {
            var service = new PackageBindingsApiService();
            service.AddPackageBindingMetadata(new PackageBindingMetadata { ActivityType = "Mail.Send", BindingType = "connection" });
            service.AddPackageBindingMetadata(new PackageBindingMetadata { ActivityType = "Mail.Send", BindingType = "folder" });
            service.AddPackageBindingMetadata(new PackageBindingMetadata { ActivityType = "Queue.Add", BindingType = "queue" });

            var groups = service.EnumerateMetadata().ToDictionary(g => g.Item1, g => g.Item2.Select(b => b.BindingType).OrderBy(t => t).ToArray());

            Assert.Equal(new[] { "connection", "folder" }, groups["Mail.Send"]);
            Assert.Equal(new[] { "queue" }, groups["Queue.Add"]);
            Assert.Throws<ArgumentNullException>(() => service.AddPackageBindingMetadata(null));
            Assert.Throws<ArgumentNullException>(() => new PackageBindingsService(new MockFileSystem()).AddPackageBindingMetadata(null));
        }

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

            public string Directory => ProjectDirectory;
            public string FilePath { get => null; set { } }
            public string DisplayName => null;
            public IProjectItem DefaultEntryPoint { get; set; }
            public System.Collections.Generic.IEnumerable<UiPath.Studio.Contracts.Packaging.ProjectPackage> ReferencedPackages => null;
            public System.Collections.Generic.IEnumerable<UiPath.Studio.Contracts.Packaging.ProjectPackage> AllPackages => ReferencedPackages;
            public void SetReferences(System.Collections.Generic.IEnumerable<UiPath.Studio.Contracts.Packaging.ProjectPackage> packages) { }
            public void SetInstalledPackages(System.Collections.Generic.IEnumerable<UiPath.Studio.Contracts.Packaging.ProjectPackage> packages) { }
            public UiPath.Shared.TargetFramework TargetFramework => UiPath.Shared.TargetFramework.Windows;
            public System.Collections.Generic.IEnumerable<IWebServiceReference> ReferencedWebServices => null;
            public void ReloadWebServices() { }
            public string LocalDataDirectory => null;
            public IWebServiceReference RemoveWebService(string serviceNamespace) => null;
            public void AddWebService(IWebServiceReference webService) { }
        }

        private sealed class ProjectService : UiPath.Studio.Contracts.FileSystem.ServiceRepository, IProjectService
        {
            public event UiPath.Shared.AsyncEventHandler<UiPath.Studio.Contracts.Desktop.ProjectEventArgs> ProjectClosing;
            public event System.EventHandler<UiPath.Studio.Contracts.Desktop.ProjectEditDeniedEventArgs> ProjectEditDenied;
            public bool CanEditProject(UiPath.Studio.Contracts.Desktop.EditProjectScopes scope = UiPath.Studio.Contracts.Desktop.EditProjectScopes.All) => true;
            public System.Threading.Tasks.Task SaveAsync(UiPath.Studio.Contracts.IProject project, object options = null) => System.Threading.Tasks.Task.CompletedTask;
            public System.Threading.Tasks.Task ReloadCurrentProject(bool force) => System.Threading.Tasks.Task.CompletedTask;
            public System.Threading.Tasks.Task RefreshBadgesAsync(System.Threading.CancellationToken cancellationToken) => System.Threading.Tasks.Task.CompletedTask;
            public System.Threading.Tasks.Task<UiPath.Studio.Contracts.IProject> CreateNewAsync(UiPath.Studio.Contracts.IProjectTemplate template) => throw new System.NotSupportedException();
            public IProjectItem GetProjectItemForDocument(IDocument document) => null;
            public string LookupProjectFile(string directory) => null;
            public event EventHandler<EventArgs> OperationExecuted;

            public IProject CurrentProject { get; } = new Project();
            public event EventHandler ProjectOpenSecondStageCompleted;
            public event EventHandler DependenciesChanged;
            public event UiPath.Shared.AsyncEventHandler<FileInfoArgs> ProjectOpening;
            public event UiPath.Shared.AsyncEventHandler<UiPath.Studio.Contracts.OperationFailedArgs<System.IO.Abstractions.FileInfoBase>> ProjectOpenFailed { add { } remove { } }
            public void RegisterFactory(object projectFactory) { }
            public event EventHandler<ProjectEventArgs> ProjectOpened, ProjectUpdating, ProjectUpdated, ProjectClosed;
            public void Open() => ProjectOpenSecondStageCompleted?.Invoke(this, EventArgs.Empty);
            public void ChangeDependencies() => DependenciesChanged?.Invoke(this, EventArgs.Empty);
        }

        private sealed class ProcessController : IProjectProcessController
        {
            private readonly object _projectEndpoint;
            public ProcessController(object projectEndpoint) => _projectEndpoint = projectEndpoint;
            public TService GetService<TService>() => (TService)_projectEndpoint;
            public void Dispose() { }
            public void RegisterServiceProxy<TService>(UiPath.Studio.Ipc.Shared.Interfaces.IIpcProxy<TService> proxy, Type serviceImplType = null) where TService : class { }
        }
    }
}
