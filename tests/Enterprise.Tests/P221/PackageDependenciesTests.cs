using System;
using System.Collections.Generic;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using UiPath.PackageExplorer.Core.Services;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Packaging;
using Xunit;

namespace Enterprise.Tests.P221
{
    public class PackageDependenciesTests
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
            public string DisplayName => "Project";
            public IProjectItem DefaultEntryPoint { get; set; }
            public IEnumerable<ProjectPackage> ReferencedPackages { get; set; }
            public IEnumerable<ProjectPackage> AllPackages => ReferencedPackages;
            public void SetReferences(IEnumerable<ProjectPackage> packages) { }
            public void SetInstalledPackages(IEnumerable<ProjectPackage> packages) { }
            public UiPath.Shared.TargetFramework TargetFramework => UiPath.Shared.TargetFramework.Windows;
            public IEnumerable<IWebServiceReference> ReferencedWebServices => Array.Empty<IWebServiceReference>();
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

            public IProject CurrentProject { get; set; }
            public event EventHandler ProjectOpenSecondStageCompleted;
            public event EventHandler DependenciesChanged;
            public event AsyncEventHandler<FileInfoArgs> ProjectOpening;
            public event UiPath.Shared.AsyncEventHandler<UiPath.Studio.Contracts.OperationFailedArgs<System.IO.Abstractions.FileInfoBase>> ProjectOpenFailed { add { } remove { } }
            public void RegisterFactory(object projectFactory) { }
            public event EventHandler<ProjectEventArgs> ProjectOpened, ProjectUpdating, ProjectUpdated, ProjectClosed;
        }

        private static MockFileSystem Packages()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddDirectory("/packages/excel/1.0.0");
            fileSystem.AddDirectory("/packages/excel/2.1.0");
            fileSystem.AddDirectory("/packages/excel/2.5.0");
            fileSystem.AddDirectory("/packages/core/3.0.0");
            fileSystem.AddFile("/packages/excel/2.1.0/excel.nuspec", new MockFileData(
                "<?xml version=\"1.0\"?><package xmlns=\"http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd\"><metadata><id>Excel</id><version>2.1.0</version>" +
                "<dependencies><group targetFramework=\"net461\"><dependency id=\"Core\" version=\"2.0.0\" /><dependency id=\"Missing\" version=\"[1.0.0]\" /></group>" +
                "<group targetFramework=\"net6.0\"><dependency id=\"Core\" version=\"2.0.0\" /></group></dependencies></metadata></package>"));
            return fileSystem;
        }

        [Fact]
        public void A_project_dependency_resolves_to_the_lowest_version_in_the_packages_folder_that_its_range_accepts()
        {
            var project = new Project
            {
                ReferencedPackages = new[] { new ProjectPackage("Excel", "2.0.0"), new ProjectPackage("Core", "2.5.0", RuntimeBehavior.Exact), new ProjectPackage("Absent", "1.0.0") }
            };
            var service = new PackageDependenciesService(new ProjectService { CurrentProject = project }, Packages(), "/packages");

            Assert.True(service.TryGetResolvedVersion("excel", out var excel));
            Assert.Equal("2.1.0", excel);
            Assert.False(service.TryGetResolvedVersion("Core", out _));
            Assert.False(service.TryGetResolvedVersion("Absent", out _));
            Assert.False(service.TryGetResolvedVersion("NotADependency", out _));
            Assert.False(new PackageDependenciesService(new ProjectService(), Packages(), "/packages").TryGetResolvedVersion("Excel", out _));

            Assert.Equal("(>= 2.0.0)", service.GetVersionRange("2.0.0", RuntimeBehavior.NotSet));
            Assert.Equal("(= 2.0.0)", service.GetVersionRange("2.0.0", RuntimeBehavior.Exact));
            Assert.Equal("latest", service.GetVersionRange("latest", RuntimeBehavior.NotSet));
        }

        [Fact]
        public void A_packages_own_dependencies_come_from_its_nuspec_once_each_with_their_resolution()
        {
            var service = new PackageDependenciesService(new ProjectService(), Packages(), "/packages");

            var states = service.GetPackageDepenciesState("Excel", "2.1.0").ToList();

            Assert.Equal(new[] { "Core", "Missing" }, states.Select(s => s.Id));
            Assert.Equal("3.0.0", states[0].ResolvedVersion);
            Assert.Equal("2.0.0", states[0].MinVersion);
            Assert.Equal(PackageDependencyResolvedState.Resolved, states[0].State);
            Assert.Equal(PackageDependencyResolvedState.Unresolved, states[1].State);
            Assert.Null(states[1].ResolvedVersion);
            Assert.Empty(service.GetPackageDepenciesState("Excel", "2.5.0"));
            Assert.Empty(service.GetPackageDepenciesState("Excel", "not a version"));
        }
    }
}
