using UiPath.Studio.Orchestrator.Common.ViewModels;

namespace UiPath.Studio.Orchestrator.Folders.ViewModels
{
    /// <summary>
    /// Tree leaf for an asset; adds nothing over the base resource view model.
    /// </summary>
    public class AssetResourceViewModel : ResourceViewModel<Models.AssetResource>
    {
        public AssetResourceViewModel(Common.ViewModels.ITreeNodeViewModel parent, Models.AssetResource resource)
            : base(parent, resource)
        {
        }
    }
}
