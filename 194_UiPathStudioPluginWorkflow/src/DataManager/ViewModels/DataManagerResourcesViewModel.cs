/*
 * Tree node view model for a single project resource. Its context menu is filled by the menu
 * provider, based on the node's resource item model.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using NuGet.Packaging;
using UiPath.Studio.Plugin.Workflow.DataManager.Interfaces;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;


namespace UiPath.Studio.Plugin.Workflow.DataManager.ViewModels
{
    internal class DataManagerResourcesViewModel : TreeNodeViewModel<DataManagerItemModel>
    {
        private readonly IDataManagerMenuProvider _menuProvider;

        public DataManagerResourcesViewModel(TreeNodeViewModel<DataManagerItemModel> parent, DataManagerItemModel model, IDataManagerMenuProvider menuProvider, DrawingImage icon = null, IResourceIconsService resourceIconsService = null) : base(parent, model, icon, resourceIconsService)
        {
            _menuProvider = menuProvider;
        }

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            // The "as" cast yields null for a model that is not a resource item, and that null is
            // what GetMenuItems receives. All returned items are appended after any items already
            // in the collection.
            menuItems.AddRange(_menuProvider.GetMenuItems(Model as DataManagerResourcesItemModel));
        }
    }
}
