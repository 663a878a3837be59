/*
 * Drives a WPF tree view of captured object nodes, wrapping each model node in a
 * CapturedObjectNodeViewModel built with the icon service. Drag and drop is handed to the node
 * view model involved, and copy-or-link is offered only for captured-object nodes. The Add and
 * Delete methods change the model, then call Refresh and ExpandNodes(int.MaxValue) before looking
 * up view models, so selection is set on the rebuilt, expanded tree. Base SelectedItem property
 * changes are re-raised as SelectedItemChanged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Trees;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.ViewModels;

namespace UiPath.Studio.ObjectBrowser.SelectionWizard.ViewModels
{
    public class CapturedObjectsTreeModel : GenericTreeViewModel<CapturedObjectNode>
    {
        private readonly IResourceIconsService _resourceIconsService;

        public CapturedObjectsViewModel Parent { get; set; }

        public CapturedObjectsTreeModel(ICommandFactory commandFactory, IResourceIconsService resourceIconsService)
            : base(commandFactory)
        {
            _resourceIconsService = resourceIconsService;
            // Subscribed once here, so SelectedItemChanged follows every SelectedItem change for
            // the object's lifetime.
            PropertyChanged += CapturedObjectsTreeModel_PropertyChanged;
        }

        protected override TreeNodeViewModel<CapturedObjectNode> OnCreateViewModel(CapturedObjectNode model, TreeNodeViewModel<CapturedObjectNode> parentViewModel)
        {
            return new CapturedObjectNodeViewModel(this, parentViewModel, model, _resourceIconsService);
        }

        public override DragDropEffects OnBeginDrag(object draggedObjectViewModel, IDataObject draggedDataObject)
        {
            if (draggedObjectViewModel is CapturedObjectNodeViewModel capturedObjectViewModel)
            {
                capturedObjectViewModel.SetDragDropData(draggedDataObject);
                // Any dragged object that is not a captured-object node view model gets None and
                // the drag does not start.
                return DragDropEffects.Copy | DragDropEffects.Link;
            }

            return DragDropEffects.None;
        }

        public override DragDropEffects OnDragOver(IDataObject draggedDataObject, object targetElementViewModel)
        {
            if (targetElementViewModel is CapturedObjectNodeViewModel capturedObjectViewModel)
            {
                // The target node decides whether the dragged data fits; the effect offered
                // matches OnBeginDrag.
                return capturedObjectViewModel.CanAcceptDrop(draggedDataObject) ? DragDropEffects.Copy | DragDropEffects.Link : DragDropEffects.None;
            }

            return DragDropEffects.None;
        }

        public override async Task OnDrop(IDataObject draggedDataObject, object targetElementViewModel)
        {
            if (targetElementViewModel is CapturedObjectNodeViewModel capturedObjectViewModel)
            {
                await capturedObjectViewModel.AcceptDrop(draggedDataObject);
                // The drop may have changed the tree, so it is expanded again with the same
                // argument used after every change here.
                ExpandNodes(int.MaxValue);
            }
        }

        private void CapturedObjectsTreeModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SelectedItem))
            {
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedItemChanged;

        public void AddApp(CapturedObjectNode app)
        {
            // Built with no parent view model, so it is added as a root item.
            var app_vm = OnCreateViewModel(app, null);
            app_vm.Owner = this;
            TreeItems.Add(app_vm);
            Refresh();
            ExpandNodes(int.MaxValue);
            app_vm.IsSelected = true;
            // The app is selected first, then its first child if it has one, so the child ends up
            // as the last selection made.
            var firstScreen = app_vm.Children.FirstOrDefault();
            if (firstScreen != null)
            {
                firstScreen.IsSelected = true;
            }
        }

        public void AddScreen(CapturedObjectNode screen, CapturedObjectNode parentApp = null)
        {
            // The screen goes into the model and its view model is found afterwards by reference,
            // which works only after Refresh rebuilds the nodes.
            parentApp.AddChild(screen);
            Refresh();
            ExpandNodes(int.MaxValue);
            var screen_vm = GetAllNodes().FirstOrDefault(n => (object)n.Model == (object)screen);
            screen_vm.IsSelected = true;
        }

        public void AddElement(CapturedObjectNode element, CapturedObjectNode parentScreen=null, bool keepParentScreenSelected = false)
        {
            // Elements are matched by Id anywhere in the tree: capturing Id "a" a second time only
            // replaces the first node's Data and adds no node.
            var existingElement = GetAllNodes().FirstOrDefault(c => c?.Model?.Id == element.Id)?.Model;
            if (existingElement != null)
            {
                existingElement.Data = element.Data;
                if (keepParentScreenSelected)
                {
                    var screen_vm = GetAllNodes().FirstOrDefault(n => (object)n.Model == (object)existingElement);
                    screen_vm.Parent.IsSelected = true;
                }
                return;
            }
            // A new element is added under parentScreen and then found by reference, as in
            // AddScreen.
            parentScreen.AddChild(element);
            Refresh();
            ExpandNodes(int.MaxValue);
            // The flag chooses between selecting the element's parent node and the element itself.
            if (keepParentScreenSelected)
            {
                var element_vm = GetAllNodes().FirstOrDefault(n => (object)n.Model == (object)element);
                element_vm.Parent.IsSelected = true;
            }
            else
            {
                var element_vm = GetAllNodes().FirstOrDefault(n => (object)n.Model == (object)element);
                element_vm.IsSelected = true;
            }
        }

        public void DeleteElement(string elementId)
        {
            // Only the first node with a matching Id is deleted.
            var node = GetAllNodes().FirstOrDefault(n => n.Model.Id == elementId);
            node.Delete();
            Refresh();
            ExpandNodes(int.MaxValue);
        }

        protected override void OnDeleteItem(TreeNodeViewModel<CapturedObjectNode> item)
        {
            // Unlike DeleteElement, this neither refreshes nor re-expands the tree.
            item.Delete();
        }

        public void SyncChildren(TreeNodeViewModel<CapturedObjectNode> item)
        {
            // The item's child view models are brought in line with its model depth-first, and any
            // missing ones are created by the base CreateNode.
            TreeNodeOperations.SyncChildrenDepthFirst(item, base.CreateNode);
        }

        public delegate CapturedObjectsTreeModel Factory();
    }
}
