/*
 * Tree node view model for a toolbox category: it wraps a CategoryModel, passes null for the other
 * base arguments, and records the given owner.
 */
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    internal class BusinessViewModel : TreeNodeViewModel<ToolboxItemModel>
    {
        public BusinessViewModel(CategoryModel model, IOwnable<ToolboxItemModel> owner)
            : base(null, model, null, null)
        {
            this.Owner = owner;
        }
    }
}
