extern alias WebProjects;

using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.FileSystem;
using UiPath.Studio.App.FileSystem.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.OnlineServices.Models;
using WebProjects::UiPath.Studio.WebProjects.Models;
using WebProjects::UiPath.Studio.WebProjects.Services;
using Xunit;

namespace Enterprise.Tests.P326
{
    public class WebProjectsTests
    {
        private static string P(string path) => path.Replace('/', Path.DirectorySeparatorChar);

        private static string Hash(string text) => Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(text)));

        /// <summary>
        /// The tracker as the shell joins it: the project service opens a project that serves its
        /// background view of the folder.
        /// </summary>
        private static async Task<WebProjectChangesTracker> OpenTracker(MockFileSystem fileSystem)
        {
            var enumerator = new FileSystemBackgroundEnumerator(fileSystem);
            enumerator.Setup(P("/project"));
            await enumerator.Refresh();
            var projectService = new ProjectService { CurrentProject = new Project(enumerator) };
            var tracker = new WebProjectChangesTracker(projectService, fileSystem);
            projectService.Open();
            return tracker;
        }

        [Fact]
        public async Task Update_operations_cover_added_folders_then_removes_updates_moves_renames_adds_then_removed_folders()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddFile(P("/project/Main.xaml"), new MockFileData("main"));
            fileSystem.AddFile(P("/project/New/Sub.xaml"), new MockFileData("sub"));
            fileSystem.AddFile(P("/project/Renamed.xaml"), new MockFileData("r"));
            fileSystem.AddFile(P("/project/Added.xaml"), new MockFileData("added"));
            fileSystem.AddDirectory(P("/project/Flows"));
            var tracker = await OpenTracker(fileSystem);
            var webProject = new WebProject
            {
                LocalProjectPath = P("/project"),
                OriginalFilesHash = new Dictionary<string, string>
                {
                    [P("/project/Main.xaml")] = Hash("main-old"),
                    [P("/project/Flows/Sub.xaml")] = Hash("sub"),
                    [P("/project/Rename.xaml")] = Hash("r"),
                    [P("/project/Gone.xaml")] = Hash("gone"),
                    [P("/project/Old/Inner.xaml")] = Hash("inner"),
                },
                OriginalFolders = new[] { P("/project/Flows"), P("/project/Old"), P("/project/Old/Deep") },
            };

            var operations = await tracker.GetUpdateOperationsFromDifferences(webProject);

            Assert.Equal(new[]
            {
                "Add Folder New .", "Remove File Gone.xaml .", "Update File Main.xaml .", "Move File Sub.xaml New Flows",
                "Rename File Renamed.xaml . Rename.xaml", "Add File Added.xaml .", "Remove Folder Old .",
            }, operations.Select(o => $"{o.Operation} {o.ResourceType} {o.Name} {o.Path} {o.OldPath ?? o.OldName}".TrimEnd()));
            Assert.NotNull(operations.Single(o => o.Name == "Added.xaml").ArchiveId);
        }

        [Fact]
        public async Task Update_operations_match_the_stored_relative_hashes_and_upload_from_the_full_path()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddFile(P("/project/Main.xaml"), new MockFileData("main"));
            fileSystem.AddFile(P("/project/Flows/Sub.xaml"), new MockFileData("sub"));
            var tracker = await OpenTracker(fileSystem);
            var webProject = new WebProject
            {
                LocalProjectPath = P("/project"),
                OriginalFilesHash = tracker.GetProjectFilesHash(P("/project")),
                OriginalFolders = await tracker.GetFreshTrackedProjectFoldersAsync(),
            };
            fileSystem.File.WriteAllText(P("/project/Main.xaml"), "edited");

            var update = Assert.Single(await tracker.GetUpdateOperationsFromDifferences(webProject));

            Assert.Equal((ProjectBulkUpdateOperationType.Update, "Main.xaml", ".", P("/project/Main.xaml")), (update.Operation, update.Name, update.Path, update.LocalResourcePath));
        }

        [Fact]
        public async Task Changes_are_local_when_a_file_differs_and_remote_when_the_snapshot_date_differs()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddFile(P("/project/Main.xaml"), new MockFileData("main"));
            var tracker = await OpenTracker(fileSystem);
            var saved = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var webProject = new WebProject
            {
                LocalProjectPath = P("/project"),
                Snapshot = new ProjectDto { Id = "p1", LastModifiedTime = saved },
                OriginalFilesHash = tracker.GetProjectFilesHash(P("/project")),
            };
            Assert.Equal(new[] { "Main.xaml" }, webProject.OriginalFilesHash.Keys);

            Assert.Null(tracker.GetChanges(webProject, null));
            Assert.False(tracker.GetChanges(webProject, saved).IsDirty);
            Assert.True(tracker.GetChanges(webProject, saved.AddMinutes(1)).IsRemoteDirty);

            fileSystem.File.WriteAllText(P("/project/Main.xaml"), "edited");
            var changes = tracker.GetChanges(webProject, saved);
            Assert.True(changes.IsLocalDirty);
            Assert.False(changes.IsRemoteDirty);
        }

        [Fact]
        public async Task Lock_monitor_takes_the_lock_under_its_key_raises_only_on_change_and_releases_it()
        {
            var client = new WebClient { Lock = new ProjectLockDto { Success = true, LockName = "me", LockExpirationDate = DateTime.UtcNow.AddMinutes(5) } };
            using var monitor = new WebProjectLockMonitor(client);
            var raised = new List<WebProjectLockEventArgs>();
            monitor.LockChanged += (s, e) => raised.Add(e);
            var webProject = new WebProject { LocalProjectPath = "/project" };

            var entered = await monitor.TryEnterAsync(webProject, forced: true);
            await monitor.RefreshAsync();

            Assert.True(entered.IsLocked);
            Assert.NotNull(webProject.LockKey);
            Assert.Equal(new[] { (webProject.LockKey, true), (webProject.LockKey, false) }, client.Calls);
            Assert.Single(raised);

            client.Failure = new CloudHttpException(HttpStatusCode.ServiceUnavailable, "down");
            var failed = await monitor.RefreshAsync();
            Assert.Same(client.Failure, failed.Exception);
            Assert.Equal(2, raised.Count);
            Assert.False(new WebProjectAccessEventArgs("https://web", failed).IsWebProjectAccessible);
            Assert.True(new WebProjectAccessEventArgs("https://web", entered).IsWebProjectAccessible);

            var exited = await monitor.TryExitAsync();
            Assert.Equal(1, client.Releases);
            Assert.False(monitor.IsEnabled);
            Assert.Null(exited.IsLocked);
            Assert.Equal(3, raised.Count);
        }

        [Fact]
        public void Refresh_interval_is_two_thirds_of_the_lock_time_left_and_never_under_ten_seconds()
        {
            var interval = WebProjectLockMonitor.CalculateRefreshInterval(new ProjectLockDto { LockExpirationDate = DateTime.UtcNow.AddSeconds(60) });
            Assert.InRange(interval, 39000, 40000);
            Assert.Equal(10000, WebProjectLockMonitor.CalculateRefreshInterval(new ProjectLockDto { LockExpirationDate = DateTime.UtcNow.AddSeconds(-5) }));
        }

        [Fact]
        public void Resources_map_keeps_project_and_solution_folders_and_reads_a_broken_file_as_empty()
        {
            var fileSystem = new MockFileSystem();
            var productFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), typeof(WebResourcesMapProvider).Namespace.Split('.')[0]);
            fileSystem.AddDirectory(productFolder);
            fileSystem.AddDirectory(P("/work/a"));
            var provider = new WebResourcesMapProvider(fileSystem);

            Assert.True(provider.SetProjectPath("p1", P("/work/a")));
            Assert.True(provider.SetProjectPath("p2", P("/work/gone")));
            Assert.True(provider.SetSolutionPath("s1", P("/work/a")));
            Assert.Equal(P("/work/a"), provider.GetProjectPath("p1"));
            Assert.Null(provider.GetProjectPath("p2"));
            Assert.Equal(P("/work/a"), provider.GetSolutionPath("s1"));

            Assert.True(provider.RemoveProjectPath(P("/work/a")));
            Assert.Null(provider.GetProjectPath("p1"));

            fileSystem.File.WriteAllText(Path.Combine(productFolder, "webResourcesMap.json"), "{ broken");
            Assert.Null(provider.GetSolutionPath("s1"));
        }

        [Fact]
        public void Xaml_converter_drops_the_first_presentation_framework_reference_only()
        {
            var reference = "<AssemblyReference>PresentationFramework</AssemblyReference>";
            Assert.Equal("<a>" + reference + "</a>", new WorkflowXamlWebConveter().Convert("<a>" + reference + reference + "</a>"));
        }

        private sealed class Project : IProject, IServiceProvider
        {
            public string Description { get => null; set { } }
            public void Rename(string newName) { }
            public IEnumerable<string> ReferencedAssemblies => new string[0];
            public void SetTargetFramework(UiPath.Shared.TargetFramework targetFramework, IEnumerable<UiPath.Studio.Contracts.Packaging.ProjectPackage> dependencies) { }
            public IProjectTemplate ConvertToTemplate() => null;
            public bool IsTemplate => false;
            public string DesignDataFilePath => null;
            public UiPath.Project.ProjectData.EntryPoint GetEntryPoint(string relativePath) => null;
            public void AddEntryPoint(string path, System.Guid uniqueId) { }
            public void RemoveEntryPoint(string path) { }
            public bool IsItemPathTracked(UiPath.Studio.Contracts.IProjectItem item) => false;
            public IProjectItem Root => null;

            private readonly IFileSystemBackgroundEnumerator _enumerator;

            public Project(IFileSystemBackgroundEnumerator enumerator) => _enumerator = enumerator;

            public object GetService(Type serviceType) => serviceType == typeof(IFileSystemBackgroundEnumerator) ? _enumerator : null;

            public string Directory => "/project";
            public string FilePath { get => "/project/project.json"; set { } }
            public string DisplayName => "project";
            public IProjectItem DefaultEntryPoint { get; set; }
            public IEnumerable<ProjectPackage> ReferencedPackages => Array.Empty<ProjectPackage>();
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

            public void Open() => ProjectOpened?.Invoke(this, new ProjectEventArgs(CurrentProject));
        }

        private sealed class WebClient : IStudioWebClientService
        {
            public ProjectLockDto Lock { get; set; }
            public Exception Failure { get; set; }
            public List<(string, bool)> Calls { get; } = new List<(string, bool)>();
            public int Releases { get; private set; }

            public Task<ProjectLockDto> GetProjectLockAsync(WebProject webProject, bool forced)
            {
                Calls.Add((webProject.LockKey, forced));
                return Failure == null ? Task.FromResult(Lock) : Task.FromException<ProjectLockDto>(Failure);
            }

            public Task ReleaseProjectLockAsync(WebProject webProject)
            {
                Releases++;
                return Task.CompletedTask;
            }

            public Task<WebSolutionDto> GetSolutionAsync(string solutionId, IEnumerable<string> projectIds) => throw new NotSupportedException();
        }
    }
}
