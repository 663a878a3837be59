/*
 * Shows an entity resource in the tree. The parent, item and icon service pass unchanged to the
 * shared resource view model, and only the icon key is set here.
 */
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Solutions.ViewModels;

internal class SolutionEntityViewModel : SolutionResourceViewModel
{
    public SolutionEntityViewModel(ITreeNodeViewModel<IProjectItem> parent, IProjectItem model, IResourceIconsService resourceIconsService)
        : base(parent, model, resourceIconsService)
    {
    }

    protected override string IconKey => "EntityIcon";
}
