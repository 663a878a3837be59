/*
 * Builds root nodes of the resources tree. An entities-store node comes from an entities context,
 * and a generic resources node for a tree item type comes from a folders context.
 */
using UiPath.Studio.Entities.Models;
using UiPath.Studio.Orchestrator.Common.ViewModels;
using UiPath.Studio.Orchestrator.Entities.ViewModels;
using UiPath.Studio.Orchestrator.Folders.Models;

namespace UiPath.Studio.Orchestrator.Cloud.ViewModels
{
    public interface IResourcesNodeViewModelFactory
    {
        EntitiesStoreViewModel CreateEntitiesNodeViewModel(IEntitiesContext context);

        ResourcesNodeViewModel<T> CreateResourcesNodeViewModel<T>(IFoldersContext context)
            where T : class, ITreeItemViewModel;
    }
}
