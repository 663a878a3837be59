/*
 * Builds the toolbox tree node for favorites. It creates its own category from the localized node
 * text and sets the given owner and a localized tooltip.
 */
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;


namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    internal sealed class FavoritesViewModel : TreeNodeViewModel<ToolboxItemModel>
    {
        public FavoritesViewModel(IOwnable<ToolboxItemModel> owner)
            : base(null, new CategoryModel(strings.ActivitiesToolWindow_FavoritesNode, null))
        {
            Owner = owner;
            Tooltip = strings.ActivitiesToolWindow_FavoritesNode_Tooltip;
        }
    }
}
