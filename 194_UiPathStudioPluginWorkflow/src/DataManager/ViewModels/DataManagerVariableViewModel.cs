/*
 * Tree node view model for a variable in the Data Manager. Its context menu is built by asking the
 * menu provider for a single entry for this node's variable model.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.Controls;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.DataManager.Interfaces;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ViewModels
{
    public class DataManagerVariableViewModel : TreeNodeViewModel<DataManagerItemModel>
    {
        private readonly IDataManagerMenuProvider _menuProvider;

        public DataManagerVariableViewModel(TreeNodeViewModel<DataManagerItemModel> parent, DataManagerItemModel model, IDataManagerMenuProvider menuProvider, DrawingImage icon = null, IResourceIconsService resourceIconsService = null)
            : base(parent, model, icon, resourceIconsService)
        {
            _menuProvider = menuProvider;
        }

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            var variableModel = Model as DataManagerVariableItemModel;
            // Unlike the other nodes, this adds exactly one item. If the model is not a variable
            // item, the provider receives null, and whatever it returns (null included) is added.
            menuItems.Add(_menuProvider.GetVariableMenuItem(variableModel));
        }
    }
}
