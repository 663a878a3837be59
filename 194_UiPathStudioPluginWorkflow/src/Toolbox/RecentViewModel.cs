/*
 * Root node for recently used activities; it creates its own empty category under the recent
 * label, attaches the owner and sets the recent-node tooltip.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.App.Desktop.TreeNodes;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    internal sealed class RecentViewModel : TreeNodeViewModel<ToolboxItemModel>
    {
        public RecentViewModel(IOwnable<ToolboxItemModel> owner) : base(null, new CategoryModel(strings.ActivitiesToolWindow_RecentNode))
        {
            Owner = owner;
            this.Tooltip = strings.ActivitiesToolWindow_RecentNode_Tooltip;
        }
    }
}
