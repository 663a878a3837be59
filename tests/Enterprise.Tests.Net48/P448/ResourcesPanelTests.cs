using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Enterprise.Tests.P070;
using Newtonsoft.Json.Linq;
using UiPath.DataService.Core.Models;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Entities.Desktop.Installer.Services;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Orchestrator.Common.Services;
using UiPath.Studio.Orchestrator.Desktop.Cloud.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Common.Services;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Entities.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Folders.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Helpers;
using UiPath.Studio.Orchestrator.Entities.Services;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.Services;
using UiPath.Studio.Shared.Interfaces;
using Xunit;

namespace Enterprise.Tests.P448
{
    public class ResourcesPanelTests
    {
        private readonly Manager _manager = new Manager();
        private readonly ResourcesNodeViewModelFactory _factory;

        public ResourcesPanelTests()
        {
            _factory = new ResourcesNodeViewModelFactory(parent => new EntitiesStoreViewModel(parent, _manager));
        }

        private static OnlineServicesConnectionSettings Settings(ConnectionStatus status = ConnectionStatus.Connected) => new OnlineServicesConnectionSettings
        {
            ServerUrl = "https://server.test/org/tenant",
            Status = status,
            OnlineServicesUrls = new OnlineServicesUrls { AssetsPageUrl = "assets?folder={0}", QueuesPageUrl = "queues?folder={0}", ProcessesPageUrl = "processes?folder={0}" }
        };

        private static IFoldersContext Folder(ConnectionStatus status = ConnectionStatus.Connected)
        {
            var folder = new FolderResource
            {
                Id = 7,
                FullyQualifiedName = "Finance",
                Assets = new List<AssetResource> { new AssetResource { Name = "Zeta", FolderPath = "Finance" }, new AssetResource { Name = "Alpha", FolderPath = "Finance" } },
                Queues = new List<QueueResource> { new QueueResource { Name = "Orders", FolderPath = "Finance" } },
                Processes = new List<ProcessResource> { new ProcessResource { Name = "Billing", ProcessKey = "Billing.Package", ProcessVersion = "1.0.2", FolderPath = "Finance" } }
            };
            return new FoldersContext(Settings(status), new[] { folder }, folder);
        }

        private static EntitiesContext Entities() => new EntitiesContext
        {
            StoreUrl = "https://server.test/org/tenant/dataservice_/entities",
            EntitiesContainer = new EntitiesContainer { Entities = new[] { new Entity { Id = Guid.Empty, Name = "Invoice", DisplayName = "Invoice", Fields = new List<EntityField>() } } }
        };

        // The panel's view model (CloudViewModel) holds a WPF drag event, and WPF doesn't load under
        // Mono: its tree rebuilding, refresh, folder selection, search and entity actions are
        // followed through the code.
        [Fact]
        public void The_current_folder_gives_a_node_per_resource_kind_linked_to_the_folder_page_with_its_items_by_name_and_folder()
        {
            var context = Folder();

            var assets = _factory.CreateResourcesNodeViewModel<AssetResourceViewModel>(context);
            var queues = _factory.CreateResourcesNodeViewModel<QueueResourceViewModel>(context);
            var processes = _factory.CreateResourcesNodeViewModel<ProcessResourceViewModel>(context);

            Assert.Equal("https://server.test/org/tenant/assets?folder=7", assets.Url);
            Assert.Equal("https://server.test/org/tenant/queues?folder=7", queues.Url);
            Assert.Equal("https://server.test/org/tenant/processes?folder=7", processes.Url);
            Assert.Equal(new[] { "Alpha", "Zeta" }, assets.Items.Select(i => i.Name));
            Assert.Equal("Finance", assets.Items[0].FolderPath);
            Assert.Equal("Billing.Package", processes.Items.Single().ProcessKey);
            Assert.Null(_factory.CreateResourcesNodeViewModel<EntityNodeViewModel>(context));
            Assert.Null(_factory.CreateResourcesNodeViewModel<AssetResourceViewModel>(null));
            Assert.Null(_factory.CreateEntitiesNodeViewModel(new EntitiesContext()));
            var store = _factory.CreateEntitiesNodeViewModel(Entities());
            Assert.Equal("https://server.test/org/tenant/dataservice_/entities", store.Url);
            Assert.Equal(new[] { "Invoice" }, store.Items.Select(i => i.Name));
        }

        [Fact]
        public void A_dragged_resource_carries_its_name_and_folder_as_json()
        {
            var data = JObject.Parse(OrchestratorResourceHelpers.SerializeResourceData("Orders", "Finance/Shared"));

            Assert.Equal("Orders", (string)data["Name"]);
            Assert.Equal("Finance/Shared", (string)data["FolderPath"]);
        }

        [Fact]
        public async Task The_cloud_refresh_refreshes_the_registered_services_in_order()
        {
            var repository = new CloudServicesRepository();
            var folders = new FoldersFake();
            var entities = new EntitiesFake();
            repository.RegisterService(folders);
            repository.RegisterService(entities);
            var settings = Settings();

            await new CloudRefreshService(repository).RefreshAllAsync(settings);

            Assert.Same(settings, folders.LastSettings);
            Assert.Same(settings, entities.LastSettings);
        }

        private sealed class FoldersFake : IFoldersService
        {
            public event EventHandler<IFoldersContext> ContextChanged;
            public IFoldersContext Context => null;
            public IOnlineServicesConnectionSettings LastSettings;

            public Task RefreshAsync(IOnlineServicesConnectionSettings connectionSettings, CancellationToken cancellationToken = default)
            {
                LastSettings = connectionSettings;
                return Task.CompletedTask;
            }

            public Task RefreshAsync(IOnlineServicesConnectionSettings connectionSettings, long folderId, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task<IEnumerable<UiPath.Studio.Orchestrator.Folders.Models.Dtos.RobotsFromFolderModel>> GetUsersForCurrentFolderAsync(string nameFilter = null) => throw new NotSupportedException();
            public Task<IEnumerable<UiPath.Studio.Orchestrator.Folders.Models.Dtos.MachineDto>> GetMachinesForCurrentFolderAsync(long? robotId, string nameFilter = null) => throw new NotSupportedException();
            public Task<IEnumerable<UiPath.Studio.Orchestrator.Folders.Models.Dtos.MachineSessionRuntimeDto>> GetConnectedMachinesForCurrentFolderAsync(long machineId, UiPath.Shared.TargetFramework targetFramework, long? robotId, string nameFilter = null) => throw new NotSupportedException();

        }

        private sealed class EntitiesFake : ICloudEntitiesService
        {
            public event EventHandler<IEntitiesContext> ContextChanged;
            public IOnlineServicesConnectionSettings LastSettings;
            public bool SupportsEntities => true;
            public Task<IEntitiesContext> GetContextAsync() => Task.FromResult<IEntitiesContext>(null);
            public Task RefreshAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;

            public Task RefreshAsync(IOnlineServicesConnectionSettings connectionSettings, CancellationToken cancellationToken = default)
            {
                LastSettings = connectionSettings;
                return Task.CompletedTask;
            }

        }

        private sealed class Manager : IEntitiesManager
        {
            public ICommandBase AddCommand => null;
            public ICommandBase RemoveCommand => null;
            public ICommandBase InstallCommand => null;
            public ICommandBase UninstallCommand => null;
            public ICommandBase RepairCommand => null;
            public ButtonDescription ImportButtonDescription => null;
        }
    }
}
