/*
 * Builds the top-level nodes of the resources tree from entities and folder contexts. The generic
 * entry point picks the builder by the requested type. Every builder returns null when there is
 * nothing to show, so callers can skip empty nodes. Each builder creates the parent node, sets its
 * web URL, then adds its children sorted by name. Each child gets the parent node at construction.
 */
using System.Linq;
using UiPath.DataService.Core.Models;
using UiPath.Shared.Extensions;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Entities.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Folders.ViewModels;
using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.OnlineServices.Models;

namespace UiPath.Studio.Orchestrator.Desktop.Cloud.ViewModels
{
    public sealed class ResourcesNodeViewModelFactory : IResourcesNodeViewModelFactory
    {
        /// <summary>
        /// Delegate that creates the entities store node; it is called here with null as its only
        /// argument.
        /// </summary>
        private readonly EntitiesStoreViewModel.Factory _entitiesStoreViewModelFactory;

        public ResourcesNodeViewModelFactory(EntitiesStoreViewModel.Factory entitiesStoreViewModelFactory)
        {
            _entitiesStoreViewModelFactory = entitiesStoreViewModelFactory;
        }

        public EntitiesStoreViewModel CreateEntitiesNodeViewModel(IEntitiesContext context)
        {
            // The comparison with true maps a null context, null Entities and an empty list to the
            // same case: no node at all.
            if (context?.Entities?.Any() != true)
            {
                return null;
            }

            var viewModel = _entitiesStoreViewModelFactory(null);
            // The store node points at the store root (empty relative path). Each entity below
            // points at its Id, so an entity with Id 42 gets GetResourceUrl(StoreUrl, "42").
            viewModel.Url = OnlineServicesConnectionSettings.GetResourceUrl(context.StoreUrl, string.Empty);

            // The query is lazy and only runs when AddRange enumerates it. Ordering by Name gives
            // children alphabetical order regardless of the order in which the store returned
            // them.
            var children = context?.Entities
                                   .Select(o => new EntityNodeViewModel(viewModel, o) { Url = OnlineServicesConnectionSettings.GetResourceUrl(context.StoreUrl, $"{o.Id}") })
                                   .OrderBy(o => o.Name);

            viewModel.Items.AddRange(children);
            return viewModel;
        }

        public ResourcesNodeViewModel<T> CreateResourcesNodeViewModel<T>(IFoldersContext context)
            where T : class, ITreeItemViewModel
        {

            // The match is on the exact type, so a subclass passed as T falls through to null. The
            // as-cast cannot fail here because each branch builds exactly
            // ResourcesNodeViewModel<T>.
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
            // Returns null when there is no context, no current folder, or the folder has no
            // assets.
            if (folderResource?.Assets?.Any() != true)
            {
                return null;
            }

            // The node gets null as its first argument and a localized header as its name.
            var viewModel = new ResourcesNodeViewModel<AssetResourceViewModel>(null, LocalizationResources.strings.Folders_Assets);
            // The folder Id is substituted into the AssetsPageUrl format string, and the result is
            // resolved against the server URL, so the link opens that folder's assets page.
            viewModel.Url = OnlineServicesConnectionSettings.GetResourceUrl(context.ConnectionSettings.ServerUrl, string.Format(context.ConnectionSettings.OnlineServicesUrls.AssetsPageUrl, folderResource.Id));

            var children = folderResource.Assets
                                         .Select(o => new AssetResourceViewModel(viewModel, o))
                                         .OrderBy(o => o.Name);

            viewModel.Items.AddRange(children);
            return viewModel;
        }

        private ResourcesNodeViewModel<QueueResourceViewModel> CreateQueuesNodeViewModel(IFoldersContext context)
        {
            var folderResource = context?.CurrentItem;
            // Same null rules as for assets, applied to the folder's queues.
            if (folderResource?.Queues?.Any() != true)
            {
                return null;
            }

            var viewModel = new ResourcesNodeViewModel<QueueResourceViewModel>(null, LocalizationResources.strings.Folders_Queues);
            // The queues page link is built like the assets link, with QueuesPageUrl formatted
            // with the folder Id.
            viewModel.Url = OnlineServicesConnectionSettings.GetResourceUrl(context.ConnectionSettings.ServerUrl, string.Format(context.ConnectionSettings.OnlineServicesUrls.QueuesPageUrl, folderResource.Id));

            var children = folderResource.Queues
                                         .Select(o => new QueueResourceViewModel(viewModel, o))
                                         .OrderBy(o => o.Name);

            viewModel.Items.AddRange(children);
            return viewModel;
        }

        private ResourcesNodeViewModel<ProcessResourceViewModel> CreateProcessesNodeViewModel(IFoldersContext context)
        {
            var folderResource = context?.CurrentItem;
            // Same null rules, applied to the folder's processes.
            if (folderResource?.Processes?.Any() != true)
            {
                return null;
            }

            var viewModel = new ResourcesNodeViewModel<ProcessResourceViewModel>(null, LocalizationResources.strings.Folders_Processes);
            viewModel.Url = OnlineServicesConnectionSettings.GetResourceUrl(context.ConnectionSettings.ServerUrl, string.Format(context.ConnectionSettings.OnlineServicesUrls.ProcessesPageUrl, folderResource.Id));
            var children = folderResource.Processes
                                         .Select(o => new ProcessResourceViewModel(viewModel, o))
                                         .OrderBy(o => o.Name).ThenBy(o => o.Details);
            viewModel.Items.AddRange(children);
            return viewModel;
        }
    }
}
