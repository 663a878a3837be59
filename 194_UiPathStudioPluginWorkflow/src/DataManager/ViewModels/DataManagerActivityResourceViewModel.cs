/*
 * Tree node view model for an activity resource entry in the Data Manager. Its context menu items
 * come from the menu provider passed in at construction, which the node keeps for when the menu is
 * built.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.DataManager.Interfaces;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ViewModels
{
    internal class DataManagerActivityResourceViewModel : TreeNodeViewModel<DataManagerItemModel>
    {
        private readonly IDataManagerMenuProvider _menuProvider;

        public DataManagerActivityResourceViewModel(TreeNodeViewModel<DataManagerItemModel> parent, DataManagerItemModel model, IDataManagerMenuProvider menuProvider, DrawingImage icon = null, IResourceIconsService resourceIconsService = null)
            : base(parent, model, icon, resourceIconsService)
        {
            _menuProvider = menuProvider;
        }

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            // The model is passed through an "as" cast, so a model of any other type reaches the
            // provider as null. Every item the provider returns is appended to the existing menu
            // items.
            menuItems.AddRange(_menuProvider.GetActivityResourceMenuItems(Model as DataManagerActivityResourceNodeViewModel));
        }
    }
}
