/*
 * Tree leaf for an Orchestrator asset. It adds nothing to ResourceViewModel, and its type is what
 * lets drag-and-drop tag it with the asset key.
 */
using UiPath.Studio.Orchestrator.Common.Models;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;
using UiPath.Studio.Orchestrator.Folders.Models;

namespace UiPath.Studio.Orchestrator.Desktop.Folders.ViewModels
{
    public sealed class AssetResourceViewModel : ResourceViewModel<AssetResource>
    {
        public AssetResourceViewModel(ITreeNodeViewModel parent, AssetResource resource)
            : base(parent, resource)
        {
        }
    }
}
