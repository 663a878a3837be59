using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Project.ProjectData;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.Entities.Services;
using Xunit;

namespace Enterprise.Tests.P141
{
    public class EntitiesInstallerTests
    {
        private readonly List<string> _log = new List<string>();
        private readonly Project _project = new Project();
        private readonly Serializer _serializer;
        private readonly ProjectService _projectService;
        private readonly EntitiesInstaller _installer;
        private readonly List<string> _events = new List<string>();

        public EntitiesInstallerTests()
        {
            _serializer = new Serializer(_log);
            _projectService = new ProjectService(_log);
            _installer = new EntitiesInstaller(_serializer, _projectService, new Reloader(_log));
            _installer.NewEntityInstalled += (s, p) => { _events.Add("installed " + p.ServiceDocument); return Task.CompletedTask; };
            _installer.ServiceDocumentUninstalled += (s, d) => { _events.Add("uninstalled " + d); return Task.CompletedTask; };
        }

        private InstallParams Params(string document, string reference) =>
            new InstallParams { Project = _project, ServiceDocument = document, UniqueReference = reference, DataPath = "data/" + document };

        [Fact]
        public async Task FreshInstallSavesWritesInstallsReloadsAndDropsTheOldInstallation()
        {
            var installed = await _installer.InstallAsync(Params("orders", "Orders.v1"), null);

            Assert.True(installed);
            Assert.Equal(new[] { "save documents", "json orders", "install Orders.v1", "reload", "delete installation <none>" }, _log);
            Assert.Equal("data/orders", _projectService.Installed.Single().DataPath);
            Assert.Contains("installed orders", _events);
        }

        [Fact]
        public async Task UpdateWithTheSameReferenceSkipsTheReload()
        {
            var old = Params("orders", "Orders.v1");
            _serializer.Assemblies.Add("Orders.v1");

            Assert.True(await _installer.InstallAsync(Params("orders", "Orders.v1"), old));

            Assert.DoesNotContain("reload", _log);
            Assert.DoesNotContain(_log, l => l.StartsWith("delete"));
        }

        [Fact]
        public async Task NewReferenceReplacesTheOldInstallation()
        {
            _serializer.Assemblies.Add("Orders.v1");

            await _installer.InstallAsync(Params("orders", "Orders.v2"), Params("orders", "Orders.v1"));

            Assert.Equal(new[] { "reload", "delete installation Orders.v1" }, _log.Skip(3));
        }

        [Fact]
        public async Task InstallWithoutAProjectWritesNothing()
        {
            var noProject = Params("orders", "Orders.v1");
            noProject.Project = null;

            Assert.False(await _installer.InstallAsync(noProject, null));
            Assert.Equal(new[] { "save documents" }, _log);
            Assert.Empty(_events);
        }

        [Fact]
        public async Task FailedProjectInstallStopsBeforeTheReload()
        {
            _projectService.Succeeds = false;

            Assert.False(await _installer.InstallAsync(Params("orders", "Orders.v1"), null));
            Assert.DoesNotContain("reload", _log);
            Assert.Empty(_events);
        }

        [Fact]
        public async Task CanceledInstallStopsAfterWritingTheDefinition()
        {
            var cts = new CancellationTokenSource();
            cts.Cancel();

            await Assert.ThrowsAnyAsync<System.OperationCanceledException>(() => _installer.InstallAsync(Params("orders", "Orders.v1"), null, cts.Token));
            Assert.Equal(new[] { "save documents", "json orders" }, _log);
        }

        [Fact]
        public async Task UninstallRemovesTheStoreReloadsThenDeletesItsFiles()
        {
            _project.AddEntitiesStore(new ProjectEntitiesStoreData { ServiceDocument = "orders" });

            await _installer.UninstallAsync(_project, "orders");

            Assert.Empty(_project.EntitiesStores);
            Assert.Equal(new[] { "save documents", "reload", "delete files orders" }, _log);
            Assert.Equal(new[] { "uninstalled orders" }, _events);
        }

        [Fact]
        public async Task RepairAllReinstallsOnlyStoresWithoutAssemblyAndReloadsOnce()
        {
            _serializer.Saved["orders"] = Params("orders", "Orders.v1");
            _serializer.Saved["clients"] = Params("clients", "Clients.v1");
            _serializer.Assemblies.Add("Clients.v1");
            _project.AddEntitiesStore(new ProjectEntitiesStoreData { ServiceDocument = "orders" });
            _project.AddEntitiesStore(new ProjectEntitiesStoreData { ServiceDocument = "clients" });

            await _installer.RepairAllAsync(_project);

            Assert.Equal(new[] { "Orders.v1" }, _projectService.Installed.Select(i => i.UniqueReference));
            Assert.Single(_log, "reload");
            Assert.Equal("Clients.v1", _project.EntitiesStores.Single(s => s.ServiceDocument == "clients").UniqueReference);
        }

        [Fact]
        public async Task RepairAllWithNothingBrokenDoesNotReload()
        {
            _serializer.Saved["orders"] = Params("orders", "Orders.v1");
            _serializer.Assemblies.Add("Orders.v1");
            _project.AddEntitiesStore(new ProjectEntitiesStoreData { ServiceDocument = "orders" });

            await _installer.RepairAllAsync(_project);

            Assert.Empty(_projectService.Installed);
            Assert.Equal(new[] { "save documents" }, _log);
        }

        [Fact]
        public async Task RepairOfADocumentWithoutSavedDefinitionDoesNothing()
        {
            await _installer.RepairAsync(_project, "orders");

            Assert.Empty(_log);
        }

        [Fact]
        public async Task ProjectOpenGetsInstallArgumentsOfMissingAssembliesOnly()
        {
            _serializer.Saved["orders"] = Params("orders", "Orders.v1");
            _serializer.Saved["clients"] = Params("clients", "Clients.v1");
            _serializer.Assemblies.Add("Clients.v1");
            _project.AddEntitiesStore(new ProjectEntitiesStoreData { ServiceDocument = "orders" });
            _project.AddEntitiesStore(new ProjectEntitiesStoreData { ServiceDocument = "clients" });

            var args = await _installer.FixProjectEntitiesAsync(_project);

            var arg = Assert.Single(args);
            Assert.Equal("Orders.v1", arg.UniqueReference);
            Assert.Equal("Orders", arg.CompilerParams.Namespace);
        }

        [Fact]
        public void MatchingServiceDocumentIsTheFirstStores()
        {
            Assert.Null(_installer.GetMatchingServiceDocument(_project));
            _project.AddEntitiesStore(new ProjectEntitiesStoreData { ServiceDocument = "orders" });
            _project.AddEntitiesStore(new ProjectEntitiesStoreData { ServiceDocument = "clients" });

            Assert.Equal("orders", _installer.GetMatchingServiceDocument(_project));
        }

        private sealed class InstallParams : IEntitiesInstallParams
        {
            public IWorkflowProject Project { get; set; }
            public string ServiceDocument { get; set; }
            public string UniqueReference { get; set; }
            public string DataPath { get; set; }
            public EntitiesCompilerParams GetCompilerParams() => new EntitiesCompilerParams { Namespace = UniqueReference.Split('.')[0] };
        }

        private sealed class Project : IWorkflowProject
        {
            public string Name { get; set; }
            public string FilePath => null;
            public string Description { get; set; }
            public bool IsTemplate { get; set; }
            public System.Collections.Generic.List<UiPath.Project.ProjectData.EntryPoint> EntryPoints { get; } = new System.Collections.Generic.List<UiPath.Project.ProjectData.EntryPoint>();
            public string ProjectDirectory => null;
            private readonly List<ProjectEntitiesStoreData> _stores = new List<ProjectEntitiesStoreData>();
            public IReadOnlyCollection<ProjectEntitiesStoreData> EntitiesStores => _stores;
            public ProjectArguments Arguments { get; set; }
            public string ExecutionInstallDirectory => null;
            public string Main { get; set; }
            public string ExceptionHandlerWorkflow { get; set; }
            public UiPath.Project.ProjectData.OutputType OutputType => default;
            public UiPath.Project.ExpressionLanguage ExpressionLanguage => default;
            public UiPath.Shared.TargetFramework TargetFramework => default;
            public UiPath.Project.ProjectData.ProjectProfile ProjectProfile => default;
            public UiPath.Project.ProjectData.RuntimeOptions RuntimeOptions { get; } = new UiPath.Project.ProjectData.RuntimeOptions();
            public UiPath.Project.ProjectData.DesignOptions DesignOptions { get; } = new UiPath.Project.ProjectData.DesignOptions();
            public UiPath.Project.ProjectData.TemplateProjectData TemplateProjectData { get; } = new UiPath.Project.ProjectData.TemplateProjectData();
            public UiPath.Project.ProjectData.PublishData PublishData { get; } = new UiPath.Project.ProjectData.PublishData();
            public System.Collections.Generic.Dictionary<string, string> Dependencies { get; } = new System.Collections.Generic.Dictionary<string, string>();
            public System.Collections.Generic.List<UiPath.Project.ProjectData.ProjectWebServiceData> WebServices { get; } = new System.Collections.Generic.List<UiPath.Project.ProjectData.ProjectWebServiceData>();

            public void AddEntitiesStore(ProjectEntitiesStoreData store)
            {
                _stores.RemoveAll(s => s.ServiceDocument == store.ServiceDocument);
                _stores.Add(store);
            }

            public ProjectEntitiesStoreData RemoveEntitiesStore(string serviceDocument)
            {
                var store = _stores.FirstOrDefault(s => s.ServiceDocument == serviceDocument);
                _stores.Remove(store);
                return store;
            }
        }

        private sealed class Serializer : IEntitiesSerializer
        {
            private readonly List<string> _log;
            public Serializer(List<string> log) => _log = log;
            public Dictionary<string, IEntitiesInstallParams> Saved { get; } = new Dictionary<string, IEntitiesInstallParams>();
            public HashSet<string> Assemblies { get; } = new HashSet<string>();

            public void Setup(string projectDirectory) { }
            public Task SaveEntitiesJson(IEntitiesInstallParams p) { _log.Add("json " + p.ServiceDocument); return Task.CompletedTask; }
            public Task<IEntitiesInstallParams> LoadInstallParamsAsync(IWorkflowProject project, string serviceDocument) =>
                Task.FromResult(Saved.TryGetValue(serviceDocument, out var p) ? p : null);
            public bool HasAssembly(IEntitiesInstallParams p) => p != null && Assemblies.Contains(p.UniqueReference);
            public void DeleteInstallation(IEntitiesInstallParams p) => _log.Add("delete installation " + (p?.UniqueReference ?? "<none>"));
            public Task DeleteAsync(IWorkflowProject project, ProjectEntitiesStoreData store) { _log.Add("delete files " + store.ServiceDocument); return Task.CompletedTask; }
            public void Cleanup(IWorkflowProject project) { }
        }

        private sealed class ProjectService : IEntitiesInstallerProjectService
        {
            private readonly List<string> _log;
            public ProjectService(List<string> log) => _log = log;
            public bool Succeeds { get; set; } = true;
            public List<IEntitiesProjectInstallParams> Installed { get; } = new List<IEntitiesProjectInstallParams>();

            public Task<bool> InstallAsync(IEntitiesProjectInstallParams p, CancellationToken ct = default)
            {
                _log.Add("install " + p.UniqueReference);
                if (Succeeds) Installed.Add(p);
                return Task.FromResult(Succeeds);
            }
        }

        private sealed class Reloader : IProjectReloader
        {
            private readonly List<string> _log;
            public Reloader(List<string> log) => _log = log;
            public Task SaveDocumentsAsync() { _log.Add("save documents"); return Task.CompletedTask; }
            public Task ReloadAsync(bool saveProject = true, bool reloadFromDisk = false) { _log.Add("reload"); return Task.CompletedTask; }
        }
    }
}
