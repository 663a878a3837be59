using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using UiPath.Studio.App.Collections;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.TreeNodes.TreeNodeOperations;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.Trees;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.MVVM.ViewModel;
using UiPath.Studio.Contracts.Search;
using UiPath.Studio.Contracts.State;

namespace UiPath.Studio.App.Desktop.Trees
{
    /// <summary>
    /// A tree panel over models that know their children: a refresh builds a node for each model
    /// and its children, then applies the filters and the search. A filter that returns true stops
    /// the filters after it for that node.
    /// </summary>
    public abstract class GenericTreeViewModel<T> : NotifyPropertyChangedImpl, IGenericTreeViewModel, IRefreshable,
        ISearchableViewModel, IMultiSelectContextMenuViewModel, ITreeDragEvents, IInteractActiveItemViewModel, IOwnable<T>
        where T : ITreeModel<T>
    {
        protected readonly ICommandFactory _commandFactory;
        protected readonly ContextMenuManager _contextMenuManager = new ContextMenuManager();
        private bool _isLoading;
        private TreeNodeViewModel<T> _selectedItem;

        protected GenericTreeViewModel(ICommandFactory commandFactory)
        {
            _commandFactory = commandFactory;
            SearchCommand = commandFactory?.CreateCommand<string>(SearchFor);
            RefreshCommand = commandFactory?.CreateCommand(Refresh, CanRefresh);
        }

        /// <summary>The tree owns its nodes and is owned by none.</summary>
        IOwnable<T> IOwnable<T>.Owner => null;

        /// <summary>Refreshes the tree, while <see cref="CanRefresh"/> allows it.</summary>
        public Command RefreshCommand { get; }

        /// <summary>The node selected last (set when a node is selected, or by the tree itself).</summary>
        public TreeNodeViewModel<T> SelectedItem
        {
            get => _selectedItem;
            set => SetIfChanged(value, ref _selectedItem);
        }

        public ExtendedObservableCollection<TreeNodeViewModel<T>> TreeItems { get; } = new ExtendedObservableCollection<TreeNodeViewModel<T>>();

        public IEnumerable Nodes => TreeItems;

        public List<ShouldStopAction<T>> Filters { get; } = new List<ShouldStopAction<T>>();

        public ICommand SearchCommand { get; }

        public ObservableCollection<IContextMenuItemViewModel> MenuItems => _contextMenuManager.MenuItems;

        /// <summary>The panel's own toolbar buttons, beside its standard ones.</summary>
        public ObservableCollection<ButtonDescription> CustomToolbarButtons { get; } = new ObservableCollection<ButtonDescription>();

        public string SearchString { get; protected set; }

        /// <summary>True while a search text hides nodes.</summary>
        public virtual bool HasActiveSearch => HasActiveTextSearch;

        /// <summary>True while a search text is set (whatever else a derived tree counts as a search).</summary>
        public bool HasActiveTextSearch => !string.IsNullOrWhiteSpace(SearchString);

        /// <summary>The search text, trimmed (empty when none).</summary>
        protected string _searchString = string.Empty;

        /// <summary>The top nodes that are shown.</summary>
        public IEnumerable<TreeNodeViewModel<T>> FilteredChildren => TreeItems.Where(item => item.IsVisible);

        public bool IsLoading
        {
            get => _isLoading;
            set => SetIfChanged(value, ref _isLoading);
        }

        public void Search(string searchText) => SearchFor(searchText);

        /// <summary>Runs the node given (a node of this tree), as a double click on it does.</summary>
        public void ExecuteItem(object item, object context = null) => OnExecuteItem(item as ITreeNodeViewModel<T>, context);

        /// <summary>Deletes the node given (a node of this tree), as the Delete key on it does.</summary>
        public void DeleteItem(object item) => OnDeleteItem(item as ITreeNodeViewModel<T>);

        /// <summary>Renames the node given (a node of this tree), as F2 on it does.</summary>
        public void RenameItem(object item) => OnRenameItem(item as ITreeNodeViewModel<T>);

        public virtual void SearchFor(string searchString)
        {
            SearchString = searchString;
            _searchString = searchString?.Trim() ?? string.Empty;
            FilterItems();
        }

        /// <summary>Drops the search text and shows the nodes again (the filters still apply).</summary>
        public virtual void ClearSearch() => SearchFor(null);

        /// <summary>Selects the node given, when it is a node of this tree's kind.</summary>
        public virtual void TrySetSelectedItem(object item)
        {
            if (item is TreeNodeViewModel<T> node)
            {
                node.IsSelected = true;
                SelectedItem = node;
            }
        }

        /// <summary>Selects the node and expands its parents, so that it is shown.</summary>
        public void SetIsSelected(TreeNodeViewModel<T> node)
        {
            if (node == null)
            {
                return;
            }

            node.Parent?.WalkUp(parent => parent.IsExpanded = true);

            node.IsSelected = true;
            SelectedItem = node;
        }

        public async void Refresh() => await RefreshAsync();

        public async Task RefreshAsync()
        {
            await OnRefresh();
            TriggerRefreshCompleted();
        }

        protected void TriggerRefreshCompleted() => RefreshCompleted?.Invoke(this, EventArgs.Empty);

        protected virtual bool CanRefresh() => true;

        /// <summary>Updates whether the tree's commands can run.</summary>
        protected virtual void UpdateCommands()
        {
            RefreshCommand?.RaiseCanExecuteChanged();
        }

        public event EventHandler RefreshCompleted;

        /// <summary>
        /// Adds the child nodes of the top nodes in <see cref="TreeItems"/>, then filters them.
        /// </summary>
        public virtual Task OnRefresh()
        {
            foreach (var item in TreeItems)
            {
                AddChildren(item);
            }

            FilterItems();
            OnPropertyChanged(nameof(Nodes));
            return Task.CompletedTask;
        }

        /// <summary>Rebuilds the context menu for the selected nodes.</summary>
        public void OnContextMenuOpening() => ContextMenuOpening(GetAllNodes().Where(n => n.IsSelected).Cast<object>().ToList());

        /// <summary>Rebuilds the context menu for the nodes given: one node gets its actions, several get theirs, none get none.</summary>
        public void ContextMenuOpening(IList<object> items)
        {
            _contextMenuManager.Clear();
            var nodes = items.OfType<TreeNodeViewModel<T>>().ToList();
            if (nodes.Count == 1)
            {
                AddSingleSelectActions(nodes[0]);
            }
            else if (nodes.Count > 1)
            {
                AddMultiSelectActions(nodes);
            }
        }

        protected virtual void AddSingleSelectActions(TreeNodeViewModel<T> item)
        {
            foreach (var actionUiService in GetSingleSelectVMServices())
            {
                _contextMenuManager.AddMenuActions(actionUiService.EnumerateActions(item));
            }

            foreach (var actionUiService in GetSingleSelectActionUiServices())
            {
                _contextMenuManager.AddMenuActions(actionUiService.EnumerateActions(item.Model));
            }
        }

        protected virtual void AddMultiSelectActions(IEnumerable<TreeNodeViewModel<T>> items)
        {
            foreach (var actionUiService in GetMultiSelectVMServices())
            {
                _contextMenuManager.AddMenuActions(actionUiService.EnumerateActions(items));
            }

            foreach (var actionUiService in GetMultiSelectActionUiServices())
            {
                _contextMenuManager.AddMenuActions(actionUiService.EnumerateActions(items.Select(item => item.Model)));
            }
        }

        /// <summary>The action providers for one selected node, and for its model.</summary>
        protected virtual IEnumerable<IActionUiService<TreeNodeViewModel<T>>> GetSingleSelectVMServices()
            => Enumerable.Empty<IActionUiService<TreeNodeViewModel<T>>>();

        protected virtual IEnumerable<IActionUiService<T>> GetSingleSelectActionUiServices()
            => Enumerable.Empty<IActionUiService<T>>();

        /// <summary>The action providers for several selected nodes, and for their models.</summary>
        protected virtual IEnumerable<IActionUiService<IEnumerable<TreeNodeViewModel<T>>>> GetMultiSelectVMServices()
            => Enumerable.Empty<IActionUiService<IEnumerable<TreeNodeViewModel<T>>>>();

        protected virtual IEnumerable<IActionUiService<IEnumerable<T>>> GetMultiSelectActionUiServices()
            => Enumerable.Empty<IActionUiService<IEnumerable<T>>>();

        /// <summary>The node that the tree's commands act on when none is selected.</summary>
        protected virtual TreeNodeViewModel<T> GetDefaultNode() => TreeItems.FirstOrDefault();

        /// <summary>What opening a node does: the node's own action (see the overload over the node class).</summary>
        protected virtual void OnExecuteItem(ITreeNodeViewModel<T> item, object context = null)
        {
            if (item is TreeNodeViewModel<T> node)
            {
                OnExecuteItem(node, context);
            }
            else
            {
                item?.Execute();
            }
        }

        protected virtual void OnExecuteItem(TreeNodeViewModel<T> item, object context) => item?.Execute();

        /// <summary>Shows the help of the node.</summary>
        protected virtual void OnDisplayHelpItem(ITreeNodeViewModel<T> item) => (item as TreeNodeViewModel<T>)?.DisplayHelp();

        /// <summary>What renaming a node does: the node's own rename (see the overload over the node class).</summary>
        protected virtual void OnRenameItem(ITreeNodeViewModel<T> item)
        {
            if (item is TreeNodeViewModel<T> node)
            {
                OnRenameItem(node);
            }
            else
            {
                item?.Rename();
            }
        }

        protected virtual void OnRenameItem(TreeNodeViewModel<T> item) => item?.Rename();

        /// <summary>What deleting a node does: the node's own delete (see the overload over the node class).</summary>
        protected virtual void OnDeleteItem(ITreeNodeViewModel<T> item)
        {
            if (item is TreeNodeViewModel<T> node)
            {
                OnDeleteItem(node);
            }
            else
            {
                item?.Delete();
            }
        }

        protected virtual void OnDeleteItem(TreeNodeViewModel<T> item) => item?.Delete();

        /// <summary>Called for each node that <see cref="CreateNode"/> makes.</summary>
        protected virtual void OnNodeCreated(TreeNodeViewModel<T> nodeViewModel)
        {
        }

        /// <summary>
        /// Makes the node of a model (through <see cref="OnCreateViewModel"/>); the node's refresh
        /// requests refresh this tree, and the node's selection becomes <see cref="SelectedItem"/>.
        /// </summary>
        public TreeNodeViewModel<T> CreateNode(T model, TreeNodeViewModel<T> parentViewModel)
        {
            var node = OnCreateViewModel(model, (ITreeNodeViewModel<T>)parentViewModel);
            node.RefreshRequested += (s, e) => Refresh();
            node.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(TreeNodeViewModel<T>.IsSelected) && node.IsSelected)
                {
                    SelectedItem = node;
                }
            };
            OnNodeCreated(node);
            return node;
        }

        /// <summary>
        /// Expands the top nodes and their descendants down to <paramref name="depth"/> levels; with a predicate, only
        /// the nodes that it accepts (a node left folded keeps its children folded).
        /// </summary>
        protected void ExpandNodes(int depth = 1, Func<TreeNodeViewModel<T>, bool> predicate = null)
        {
            void Expand(IEnumerable<TreeNodeViewModel<T>> nodes, int level)
            {
                if (level >= depth)
                {
                    return;
                }

                foreach (var node in nodes.Where(n => predicate == null || predicate(n)))
                {
                    node.IsExpanded = true;
                    Expand(node.Children, level + 1);
                }
            }

            Expand(TreeItems, 0);
        }

        /// <summary>
        /// Applies <paramref name="filter"/> to the node and hands the result to
        /// <paramref name="callback"/>; while <paramref name="stopCondition"/> is false for a node,
        /// its children are filtered the same way. Returns the node's result.
        /// </summary>
        protected bool FilterNode(ITreeNodeViewModel<T> node, Func<ITreeNodeViewModel<T>, bool> filter,
            Func<ITreeNodeViewModel<T>, bool, bool> stopCondition, Action<ITreeNodeViewModel<T>, bool> callback)
        {
            var result = filter(node);
            callback(node, result);
            if (!stopCondition(node, result))
            {
                foreach (var child in node.Children.ToList())
                {
                    FilterNode(child, filter, stopCondition, callback);
                }
            }

            return result;
        }

        /// <summary>Filters the tree again and tells the view that its nodes changed.</summary>
        protected void UpdateFilterResults()
        {
            FilterItems();
            OnPropertyChanged(nameof(Nodes));
        }

        /// <summary>A drag of nodes of this tree: moved by default.</summary>
        public virtual DragDropEffects OnBeginDrag(IEnumerable<object> draggedObjectViewModels, IDataObject draggedDataObject)
            => draggedObjectViewModels?.Any() == true ? DragDropEffects.Move : DragDropEffects.None;

        /// <summary>A drag of one node of this tree: the tree's answer for the nodes given as a list.</summary>
        public virtual DragDropEffects OnBeginDrag(object draggedObjectViewModel, IDataObject draggedDataObject)
            => OnBeginDrag(draggedObjectViewModel == null ? null : new[] { draggedObjectViewModel }, draggedDataObject);

        /// <summary>What a drag over a node of this tree may do: nothing unless the tree accepts it.</summary>
        public virtual DragDropEffects OnDragOver(IDataObject draggedDataObject, object targetElementViewModel) => DragDropEffects.None;

        /// <summary>A drop on a node of this tree (on the part of it given): the drop on the node (see the overload without the part).</summary>
        public virtual Task OnDrop(IDataObject draggedDataObject, object targetElementViewModel, DropTargetArea targetArea)
            => OnDrop(draggedDataObject, targetElementViewModel);

        /// <summary>A drop on a node of this tree: nothing unless the tree accepts it.</summary>
        public virtual Task OnDrop(IDataObject draggedDataObject, object targetElementViewModel) => Task.CompletedTask;

        /// <summary>The end of a drag that started on this tree (dropped or not): nothing to do by default.</summary>
        public virtual void OnEndDrag(IDataObject draggedDataObject)
        {
        }

        /// <summary>
        /// The node of a model under its parent node: made by the overload over the node class
        /// unless the tree makes its own here.
        /// </summary>
        protected virtual TreeNodeViewModel<T> OnCreateViewModel(T model, ITreeNodeViewModel<T> parentViewModel)
            => OnCreateViewModel(model, parentViewModel as TreeNodeViewModel<T>);

        /// <summary>The node of a model: a plain tree node unless the tree makes its own.</summary>
        protected virtual TreeNodeViewModel<T> OnCreateViewModel(T model, TreeNodeViewModel<T> parentViewModel)
            => new TreeNodeViewModel<T>(parentViewModel, model);

        /// <summary>Every node of the tree, parents before their children.</summary>
        public IEnumerable<TreeNodeViewModel<T>> GetAllNodes()
        {
            var stack = new Stack<TreeNodeViewModel<T>>(TreeItems.Reverse());
            while (stack.Count > 0)
            {
                var node = stack.Pop();
                yield return node;
                foreach (var child in node.Children.OfType<TreeNodeViewModel<T>>().Reverse())
                {
                    stack.Push(child);
                }
            }
        }

        /// <summary>
        /// Shows every node, applies the filters to each, then hides the nodes that the search text
        /// does not match (a parent stays shown while one of its children is).
        /// </summary>
        protected virtual void FilterItems()
        {
            foreach (var node in GetAllNodes())
            {
                node.IsVisible = true;
                foreach (var filter in Filters)
                {
                    if (filter(node))
                    {
                        break;
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(SearchString))
            {
                foreach (var item in TreeItems.Where(i => i.IsVisible).ToList())
                {
                    ApplySearch(item);
                }
            }
        }

        /// <summary>Whether the node itself matches the search text (see the overload over the node class).</summary>
        protected virtual bool FilterBySearchString(ITreeNodeViewModel<T> node)
            => node is TreeNodeViewModel<T> treeNode ? FilterBySearchString(treeNode) : NameHoldsSearchString(node);

        /// <summary>Whether the node itself matches the search text: its name holds it, ignoring case.</summary>
        protected virtual bool FilterBySearchString(TreeNodeViewModel<T> node) => NameHoldsSearchString(node);

        private bool NameHoldsSearchString(ITreeNodeViewModel<T> node)
            => (node.DisplayName?.IndexOf(SearchString ?? string.Empty, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0;

        /// <summary>
        /// Shows the node when it matches (<see cref="FilterBySearchString"/>) or one of its children
        /// is shown, and expands it for a shown child. Returns whether it is shown.
        /// </summary>
        private bool ApplySearch(TreeNodeViewModel<T> node)
        {
            var anyChildShown = node.Children.ToList().Select(ApplySearch).ToList().Contains(true);
            node.IsVisible = FilterBySearchString((ITreeNodeViewModel<T>)node) || anyChildShown;
            if (anyChildShown)
            {
                node.IsExpanded = true;
            }

            return node.IsVisible;
        }

        protected virtual void OnExpandAll()
        {
            foreach (var node in GetAllNodes())
            {
                node.IsExpanded = true;
            }
        }

        protected virtual void OnCollapseAll()
        {
            foreach (var node in GetAllNodes())
            {
                node.IsExpanded = false;
            }
        }

        private void AddChildren(TreeNodeViewModel<T> parent)
        {
            parent.Children.Clear();
            foreach (var childModel in parent.Model?.GetChildren() ?? new T[0])
            {
                var child = CreateNode(childModel, parent);
                parent.Children.Add(child);
                AddChildren(child);
            }
        }
    }
}
