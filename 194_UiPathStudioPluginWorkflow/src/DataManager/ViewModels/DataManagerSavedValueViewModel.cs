/*
 * Tree node view model for a saved value in the Data Manager. Its context menu items come from the
 * menu provider's saved-value entries, fetched for this node's model each time the menu is built.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.Controls;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.DataManager.Interfaces;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ViewModels
{
    internal class DataManagerSavedValueViewModel : TreeNodeViewModel<DataManagerItemModel>
    {
        private readonly IDataManagerMenuProvider _menuProvider;

        public DataManagerSavedValueViewModel(TreeNodeViewModel<DataManagerItemModel> parent, DataManagerItemModel model, IDataManagerMenuProvider menuProvider, DrawingImage icon = null, IResourceIconsService resourceIconsService = null)
            : base(parent, model, icon, resourceIconsService)
        {
            _menuProvider = menuProvider;
        }

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            // The "as" cast hands the provider null when the model is not a saved-value item.
            // Every returned item is appended to the items already present.
            menuItems.AddRange(_menuProvider.GetSaveForLaterMenuItems(Model as DataManagerSavedValueItemModel));
        }
    }
}
