/*
 * Root tree node for packages that can be installed, labelled and tooltipped from localized
 * strings. It starts with a single loading child, which stays until the builder clears and
 * regenerates this node's children; its own category model is created without a collection
 * factory.
 */
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Toolbox.TypeCache
{
    internal sealed class DiscoveredNodeViewModel : TreeNodeViewModel<ToolboxItemModel>
    {
        public DiscoveredNodeViewModel(IOwnable<ToolboxItemModel> owner) : base(
            default(ITreeNodeViewModel<ToolboxItemModel>),
            new CategoryModel(strings.ActivitiesToolWindow_InstallableNode, default(ICategoryModelCollectionFactory)),
            default)
        {
            Owner = owner;

            var loadingCategory = new CategoryModel(strings.ActivitiesToolWindow_DiscoveredNode_Loading,
                                                    default(ICategoryModelCollectionFactory));
            var loadingCategoryViewModel = new TreeNodeViewModel<ToolboxItemModel>(this, loadingCategory);
            Children.Add(loadingCategoryViewModel);
            Tooltip = strings.ActivitiesToolWindow_AvailableToInstallNode_Tooltip;
        }
    }
}
