/*
 * Builds a toolbox tree node from a category supplied by the caller, passing null as the first
 * base argument and attaching the given owner.
 */
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;


namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    internal sealed class ModernClassicViewModel : TreeNodeViewModel<ToolboxItemModel>
    {
        public ModernClassicViewModel(CategoryModel model, IOwnable<ToolboxItemModel> owner)
            : base(null, model)
        {
            Owner = owner;
        }
    }
}
