/*
 * Root node of a tree whose icon is looked up by a resource key chosen by its creator. Unlike the
 * other root nodes it sets no tooltip. The icon is resolved synchronously each time
 * UpdateIconAsync runs, so the returned task is already complete.
 */
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    internal sealed class DeveloperViewModel : TreeNodeViewModel<ToolboxItemModel>
    {
        private readonly string _iconName;

        public DeveloperViewModel(CategoryModel availableModel, IOwnable<ToolboxItemModel> owner, string iconName, IResourceIconsService resourceIconsService) : base(null, availableModel, resourceIconsService: resourceIconsService)
        {
            Owner = owner;
            _iconName = iconName;
        }

        /// <summary>
        /// Null when no icon service was supplied.
        /// </summary>
        /// <summary>The tree asks for the node's icon when it updates its overlays.</summary>
        public override System.Threading.Tasks.Task UpdateIconAsync()
        {
            Icon = GetIcon();
            return System.Threading.Tasks.Task.CompletedTask;
        }

        protected System.Windows.Media.DrawingImage GetIcon() => _resourceIconsService?.GetDrawingImageFromKey(_iconName);
    }
}
