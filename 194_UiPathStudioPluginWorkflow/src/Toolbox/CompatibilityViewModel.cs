/*
 * Builds a toolbox tree node for a compatibility category. Its items are drawn at half opacity,
 * and the given owner is attached to the node.
 */
using System.Windows;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.App.Desktop.TreeNodes;


namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    internal sealed class CompatibilityViewModel : TreeNodeViewModel<ToolboxItemModel>
    {
        /// <summary>
        /// Assigned to ItemOpacity in the constructor, so items under this node render at half
        /// strength.
        /// </summary>
        const double CompatibilityItemOpacity = .5;

        public CompatibilityViewModel(CategoryModel compatibilityCategory, IOwnable<ToolboxItemModel> owner)
            : base(null, compatibilityCategory)
        {
            ItemOpacity = CompatibilityItemOpacity;
            Owner = owner;
        }
    }
}
