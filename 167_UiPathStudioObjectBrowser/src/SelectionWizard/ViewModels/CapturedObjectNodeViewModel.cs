/*
 * Wraps a CapturedObjectNode for the tree view, keeping its display name and icon in step with
 * model events and offering delete and drag-and-drop moves. Deletes and drops change the model
 * tree first and then have the shared tree model or this node refresh the view. Deleting stops
 * recording when it would remove the screen being recorded.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.ObjectBrowser.SelectionWizard.ViewModels
{
    public class CapturedObjectNodeViewModel : TreeNodeViewModel<CapturedObjectNode>
    {
        private const string DeleteIconKey = "StudioDeleteIcon";
        private readonly ICommand _deleteCommand;
        readonly CapturedObjectsTreeModel _treeModel;

        public CapturedObjectNodeViewModel(CapturedObjectsTreeModel treeModel, TreeNodeViewModel<CapturedObjectNode> parent, CapturedObjectNode model, IResourceIconsService resourceIconsService)
            : base(parent, model, resourceIconsService: resourceIconsService)
        {
            Owner = parent;
            model.NameChanged += Model_NameChanged;
            model.TaxonomyTypeChanged += Model_TaxonomyTypeChanged;
            _deleteCommand = new Command(Delete);
            _treeModel = treeModel;
        }

        /// <summary>
        /// A child node is removed from its parent model and the parent's view children are
        /// rebuilt; a root node is taken out of the tree's top-level items instead. Recording is
        /// checked before removal, so an app's Children still include the active screen.
        /// </summary>
        public override void Delete()
        {
            _treeModel.Parent.ClearRecorderSelection();
            CheckStopRecording();
            if (Parent != null)
            {
                Parent.Model.RemoveChild(Model);
                _treeModel.SyncChildren((TreeNodeViewModel<CapturedObjectNode>)Parent);
            }
            else
            {
                _treeModel.TreeItems.Remove(this);
                _treeModel.Refresh();
            }
        }

        private void CheckStopRecording()
        {
            // Stops when the node is the active screen, or is an app whose direct child view
            // models hold the active screen.
            if ((Model.Type == "Screen" && Model == _treeModel.Parent.ActiveScreen) || (Model.Type == "App" && Children.Any(c => c.Model == _treeModel.Parent.ActiveScreen)))
            {
                _treeModel.Parent.OnStopRecording();
            }
        }

        private void Model_NameChanged(object sender, System.EventArgs e)
        {
            DisplayName = Model.Name;
        }

        private void Model_TaxonomyTypeChanged(object sender, System.EventArgs e)
        {
            Icon = GetIcon();
        }

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            AddMenuItem(menuItems, LocalizationResources.Resources.Delete, _deleteCommand, null, GetIcon(DeleteIconKey), isSeparator: true);
        }

        /// <summary>
        /// Elements are drawn by taxonomy type, every other node by its Type key.
        /// </summary>
        protected override object GetIcon()
        {
            if (Model.Type == "Element")
            {
                return GetIcon(TaxonomyUtils.GetIconForType(Model?.TaxonomyType));
            }

            return GetIcon(Utils.GetIconKey(Model.Type));
        }

        public void SetDragDropData(IDataObject draggedDataObject)
        {
            // The "viewModel" key is the one CanAcceptDrop and AcceptDrop read back.
            draggedDataObject.SetData("viewModel", this);
        }

        internal bool CanAcceptDrop(IDataObject draggedDataObject)
        {
            return draggedDataObject.GetData("viewModel") is CapturedObjectNodeViewModel viewModel && Model.AcceptsChild(viewModel.Model);
        }

        internal Task AcceptDrop(IDataObject draggedDataObject)
        {
            // The check is repeated at drop time. The move detaches the node from its old parent
            // model before attaching it here, so its Parent ends up pointing at this node.
            if (draggedDataObject.GetData("viewModel") is CapturedObjectNodeViewModel viewModel && Model.AcceptsChild(viewModel.Model))
            {
                viewModel.Parent.Model.RemoveChild(viewModel.Model);
                Model.AddChild(viewModel.Model);
                EnsureRefresh();
            }
            return Task.CompletedTask;
        }
    }
}
