/*
 * Tree node view model for a category; it adds nothing to the base class and only forwards the
 * parent, the model and the optional icon service so the base can resolve icons.
 */
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    public sealed class CategoryViewModel : TreeNodeViewModel<ToolboxItemModel>
    {
        public CategoryViewModel(ITreeNodeViewModel<ToolboxItemModel> parent, ToolboxItemModel model, IResourceIconsService resourceIconsService = null) : base(parent, model, resourceIconsService: resourceIconsService) { }
    }
}
