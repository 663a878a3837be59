/*
 * Root node of the installed activities tree: it wraps the given category model with no parent,
 * attaches the owner and sets the installed-node tooltip.
 */
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    internal sealed class AvailableViewModel : TreeNodeViewModel<ToolboxItemModel>
    {
        public AvailableViewModel(CategoryModel availableModel, IOwnable<ToolboxItemModel> owner) : base(null, availableModel)
        {
            Owner = owner;
            this.Tooltip = strings.ActivitiesToolWindow_InstalledNode_Tooltip;
        }
    }
}
