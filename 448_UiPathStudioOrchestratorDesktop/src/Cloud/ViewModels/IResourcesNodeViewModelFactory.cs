/*
 * Contract for building the resources tree's top-level nodes: one node for data service entities
 * and one generic node per resource type of a folder context.
 */
using UiPath.DataService.Core.Models;
using UiPath.Studio.Entities.Models;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Entities.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.Folders.ViewModels;
using UiPath.Studio.Orchestrator.Folders.Models;

namespace UiPath.Studio.Orchestrator.Desktop.Cloud.ViewModels
{
    public interface IResourcesNodeViewModelFactory
    {
        EntitiesStoreViewModel CreateEntitiesNodeViewModel(IEntitiesContext context);
        ResourcesNodeViewModel<T> CreateResourcesNodeViewModel<T>(IFoldersContext context)
            where T : class, ITreeItemViewModel;
    }
}
