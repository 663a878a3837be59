using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.DataService.Core.Models;
using UiPath.Studio.Entities.Desktop.Installer.Services;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.Orchestrator.Cloud.ViewModels;
using UiPath.Studio.Orchestrator.Entities.ViewModels;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.ViewModels;
using Xunit;

namespace Enterprise.Tests.P070
{
    public class ResourcesTreeTests
    {
        private static readonly ResourcesNodeViewModelFactory Factory =
            new ResourcesNodeViewModelFactory(parent => new EntitiesStoreViewModel(parent, new EntitiesManager()));

        private static IFoldersContext Folder(FolderResource folder) =>
            new FoldersContext(Settings.For("https://server.test/org/tenant"), new[] { folder }, folder);

        [Fact]
        public void The_current_folder_gives_a_node_per_resource_kind_with_its_items_by_name_and_its_server_page()
        {
            var context = Folder(new FolderResource
            {
                Assets = new List<AssetResource> { new AssetResource { Name = "Zeta" }, new AssetResource { Name = "Alpha", Description = "first" } },
                Queues = new List<QueueResource> { new QueueResource { Name = "Orders" } },
                Processes = new List<ProcessResource>()
            });

            var assets = Factory.CreateResourcesNodeViewModel<AssetResourceViewModel>(context);
            var queues = Factory.CreateResourcesNodeViewModel<QueueResourceViewModel>(context);

            Assert.Equal("Assets", assets.Name);
            Assert.Equal("https://server.test/org/tenant/assets", assets.Url);
            Assert.Equal(new[] { "Alpha", "Zeta" }, assets.Items.Select(i => i.Name));
            Assert.Equal("Alpha\nfirst", assets.Items[0].Description);
            Assert.Equal("Zeta", assets.Items[1].Description);
            Assert.Same(assets, assets.Items[0].Parent);
            Assert.Equal("https://server.test/org/tenant/queues", queues.Url);
            Assert.Null(Factory.CreateResourcesNodeViewModel<ProcessResourceViewModel>(context));
            Assert.Null(Factory.CreateResourcesNodeViewModel<EntityNodeViewModel>(context));
            Assert.Null(Factory.CreateResourcesNodeViewModel<AssetResourceViewModel>(null));
        }

        [Fact]
        public void A_process_leaf_carries_its_package_and_version()
        {
            var context = Folder(new FolderResource { Processes = new List<ProcessResource> { new ProcessResource { Name = "Billing", ProcessKey = "Billing.Package", ProcessVersion = "1.0.2" } } });

            var process = Factory.CreateResourcesNodeViewModel<ProcessResourceViewModel>(context).Items.Single();

            Assert.Equal("Billing.Package", process.ProcessKey);
            Assert.Equal(string.Format(UiPath.Studio.Orchestrator.LocalizationResources.strings.Resources_ProcessTooltipFormat, "Billing", "Billing.Package", "1.0.2"), process.Description);
        }

        [Fact]
        public void The_entity_store_node_holds_the_entities_by_name_with_their_fields_and_store_pages()
        {
            var invoiceId = Guid.NewGuid();
            var context = new EntitiesContext
            {
                StoreUrl = "https://server.test/org/tenant/dataservice_/entities",
                EntitiesContainer = new EntitiesContainer
                {
                    Entities = new[]
                    {
                        new Entity { Id = invoiceId, Name = "Invoice", DisplayName = "Invoice", Description = "Bills\n\n\nsent", RecordCount = 12, Fields = new List<EntityField> { new EntityField { Name = "Total", SqlType = new FieldSqlType { Name = "DECIMAL" } }, new EntityField { Name = "Id", Description = " " } } },
                        new Entity { Name = "Customer", DisplayName = "Client", Fields = new List<EntityField>() }
                    }
                }
            };

            var store = Factory.CreateEntitiesNodeViewModel(context);

            Assert.Equal("https://server.test/org/tenant/dataservice_/entities", store.Url);
            Assert.Equal(new[] { "Customer", "Invoice" }, store.Items.Select(e => e.Name));
            var invoice = store.Items[1];
            Assert.Equal("https://server.test/org/tenant/dataservice_/entities/" + invoiceId, invoice.Url);
            Assert.Equal(invoice.Url + "?view=data_view", invoice.RecordsUrl);
            Assert.Equal("12 records", invoice.RecordsLabel);
            Assert.Equal("Invoice\nBills\nsent", invoice.Description);
            Assert.Equal("Client", store.Items[0].Description);
            Assert.Equal(new[] { "Id", "Total" }, invoice.Items.Select(f => f.Name));
            Assert.Equal("Decimal", invoice.Items[1].Details);
            Assert.Null(invoice.Items[0].Description);
            Assert.Null(Factory.CreateEntitiesNodeViewModel(new EntitiesContext()));
        }

        [Fact]
        public void A_search_expands_the_nodes_of_matches_and_clearing_it_restores_their_expansion()
        {
            var context = Folder(new FolderResource { Assets = new List<AssetResource> { new AssetResource { Name = "Invoice path" }, new AssetResource { Name = "Mail" } } });
            var assets = Factory.CreateResourcesNodeViewModel<AssetResourceViewModel>(context);
            assets.IsExpanded = false;
            var filter = new ResourcesFilter { Value = "INVOICE" };

            Assert.Equal(ActiproSoftware.Windows.Data.Filtering.DataFilterResult.NoMatch, filter.Filter(assets, null));
            Assert.Equal(ActiproSoftware.Windows.Data.Filtering.DataFilterResult.NoMatch, filter.Filter(assets.Items[1], null));
            Assert.False(assets.IsExpanded);
            Assert.Equal(ActiproSoftware.Windows.Data.Filtering.DataFilterResult.Match, filter.Filter(assets.Items[0], null));
            Assert.True(assets.IsExpanded);
            Assert.Equal(ActiproSoftware.Windows.Data.Filtering.DataFilterResult.NoMatch, filter.Filter("not a tree item", null));

            assets.ResetSearch();

            Assert.False(assets.IsExpanded);
            Assert.Equal(string.Empty, assets.Items[0].SearchedText);
        }

        [Fact]
        public void An_entity_is_found_by_its_display_name_and_expanding_a_node_expands_its_parent()
        {
            var store = new EntitiesStoreViewModel(null, new EntitiesManager());
            var entity = new EntityNodeViewModel(store, new Entity { Name = "Customer", DisplayName = "Client", Fields = new List<EntityField>() });
            store.IsExpanded = false;

            Assert.True(entity.Matches(text => text.Contains("Client"), "Client"));
            Assert.True(store.IsExpanded);

            store.IsExpanded = false;
            entity.IsExpanded = false;
            entity.IsExpanded = true;
            Assert.True(store.IsExpanded);
        }

        private sealed class EntitiesManager : IEntitiesManager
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
