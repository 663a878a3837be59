/*
 * Builds the root tree nodes for cloud resources from loaded contexts. Entities are grouped under
 * a node made by the injected entities-store factory. Assets, queues and processes come from the
 * folder context's current item and are grouped under a generic resources node with a localized
 * title. Each builder returns null when its source is null or empty. Otherwise it sets the node
 * URL, wraps each item in a child view model whose parent is the node, and adds the children
 * sorted by name.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.DataService.Core.Models;
using UiPath.Shared.Extensions;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.Orchestrator.Common.ViewModels;
using UiPath.Studio.Orchestrator.Entities.ViewModels;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.ViewModels;
using static UiPath.Studio.Orchestrator.Entities.ViewModels.EntitiesStoreViewModel;

namespace UiPath.Studio.Orchestrator.Cloud.ViewModels
{
    public class ResourcesNodeViewModelFactory : IResourcesNodeViewModelFactory
    {
        private readonly Factory _entitiesStoreViewModelFactory;

        public ResourcesNodeViewModelFactory(Factory entitiesStoreViewModelFactory)
        {
            _entitiesStoreViewModelFactory = entitiesStoreViewModelFactory;
        }

        public EntitiesStoreViewModel CreateEntitiesNodeViewModel(IEntitiesContext context)
        {
            // Do not create node view model if there are no entities
            if (context?.Entities?.Any() != true)
            {
                return null;
            }

            var viewModel = _entitiesStoreViewModelFactory(null);
            // The store root uses an empty resource path. Each entity URL appends its Id to the
            // same store URL instead.
            viewModel.Url = OnlineServicesConnectionSettings.GetResourceUrl(context.StoreUrl, string.Empty);

            // The sequence is lazy, so the child view models are built and sorted only when
            // AddRange enumerates it.
            var entities = context?.Entities
                .Select(o => new EntityNodeViewModel(viewModel, o)
                {
                    Url = OnlineServicesConnectionSettings.GetResourceUrl(context.StoreUrl, $"{o.Id}")
                })
                .OrderBy(o => o.Name);

            viewModel.Items.AddRange(entities);
            return viewModel;
        }

        public ResourcesNodeViewModel<T> CreateResourcesNodeViewModel<T>(IFoldersContext context)
            where T : class, ITreeItemViewModel
        {
            // Dispatch uses the exact type of T, so a derived or unrelated type gets null. The as
            // cast always succeeds in the matching branch because the types are identical. For
            // example, T = QueueResourceViewModel goes to CreateQueuesNodeViewModel.
            if (typeof(T) == typeof(AssetResourceViewModel))
            {
                return CreateAssetsNodeViewModel(context) as ResourcesNodeViewModel<T>;
            }

            if (typeof(T) == typeof(QueueResourceViewModel))
            {
                return CreateQueuesNodeViewModel(context) as ResourcesNodeViewModel<T>;
            }

            if (typeof(T) == typeof(ProcessResourceViewModel))
            {
                return CreateProcessesNodeViewModel(context) as ResourcesNodeViewModel<T>;
            }

            return null;
        }

        private ResourcesNodeViewModel<AssetResourceViewModel> CreateAssetsNodeViewModel(IFoldersContext context)
        {
            var folderResource = context?.CurrentItem;

            // Do not create node view model if there are no resources
            if (folderResource?.Assets?.Any() != true)
            {
                return null;
            }

            var viewModel = new ResourcesNodeViewModel<AssetResourceViewModel>(parent: null, LocalizationResources.strings.Folders_Assets);
            // The node links to the server's assets page by appending "/assets" to the server URL.
            // Queues and processes follow the same pattern.
            viewModel.Url = OnlineServicesConnectionSettings.GetResourceUrl(context.ConnectionSettings.ServerUrl, "/assets");

            var items = folderResource.Assets
                .Select(o => new AssetResourceViewModel(viewModel, o))
                .OrderBy(o => o.Name);

            viewModel.Items.AddRange(items);
            return viewModel;
        }

        private ResourcesNodeViewModel<QueueResourceViewModel> CreateQueuesNodeViewModel(IFoldersContext context)
        {
            var folderResource = context?.CurrentItem;

            // Do not create node view model if there are no resources
            if (folderResource?.Queues?.Any() != true)
            {
                return null;
            }

            var viewModel = new ResourcesNodeViewModel<QueueResourceViewModel>(parent: null, LocalizationResources.strings.Folders_Queues);
            viewModel.Url = OnlineServicesConnectionSettings.GetResourceUrl(context.ConnectionSettings.ServerUrl, "/queues");

            var items = folderResource.Queues
                .Select(o => new QueueResourceViewModel(viewModel, o))
                .OrderBy(o => o.Name);

            viewModel.Items.AddRange(items);
            return viewModel;
        }

        private ResourcesNodeViewModel<ProcessResourceViewModel> CreateProcessesNodeViewModel(IFoldersContext context)
        {
            var folderResource = context?.CurrentItem;

            // Do not create node view model if there are no resources
            if (folderResource?.Processes?.Any() != true)
            {
                return null;
            }

            var viewModel = new ResourcesNodeViewModel<ProcessResourceViewModel>(parent: null, LocalizationResources.strings.Folders_Processes);
            viewModel.Url = OnlineServicesConnectionSettings.GetResourceUrl(context.ConnectionSettings.ServerUrl, "/processes");

            // Processes that share a name are then ordered by Details, so entries with equal names
            // get a stable, predictable order.
            var items = folderResource.Processes
                .Select(o => new ProcessResourceViewModel(viewModel, o))
                .OrderBy(o => o.Name)
                .ThenBy(o => o.Details);

            viewModel.Items.AddRange(items);
            return viewModel;
        }
    }
}
