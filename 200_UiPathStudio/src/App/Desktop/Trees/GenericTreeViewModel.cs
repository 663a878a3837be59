using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.TreeNodes.TreeNodeOperations;
using UiPath.Studio.Contracts.BaseClasses;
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
        ISearchableViewModel, IMultiSelectContextMenuViewModel, ITreeDragEvents, IInteractActiveItemViewModel
        where T : ITreeModel<T>
    {
        protected readonly ICommandFactory _commandFactory;
        protected readonly ContextMenuManager _contextMenuManager = new ContextMenuManager();
        private bool _isLoading;

        protected GenericTreeViewModel(ICommandFactory commandFactory)
        {
            _commandFactory = commandFactory;
            SearchCommand = commandFactory?.CreateCommand<string>(SearchFor);
        }

        public ObservableCollection<TreeNodeViewModel<T>> TreeItems { get; } = new ObservableCollection<TreeNodeViewModel<T>>();

        public IEnumerable Nodes => TreeItems;

        public List<ShouldStopAction<T>> Filters { get; } = new List<ShouldStopAction<T>>();

        public ICommand SearchCommand { get; }

        public ObservableCollection<IContextMenuItemViewModel> MenuItems => _contextMenuManager.MenuItems;

        public string SearchString { get; protected set; }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetIfChanged(value, ref _isLoading);
        }

        public void Search(string searchText) => SearchFor(searchText);

        public virtual void SearchFor(string searchString)
        {
            SearchString = searchString;
            FilterItems();
        }

        public async void Refresh() => await RefreshAsync();

        public async Task RefreshAsync()
        {
            await OnRefresh();
            RefreshCompleted?.Invoke(this, EventArgs.Empty);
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
        public void OnContextMenuOpening()
        {
            _contextMenuManager.Clear();
            var selected = GetAllNodes().Where(n => n.IsSelected).ToList();
            if (selected.Count == 1)
            {
                AddSingleSelectActions(selected[0]);
            }
        }

        protected virtual void AddSingleSelectActions(TreeNodeViewModel<T> item)
        {
        }

        protected abstract TreeNodeViewModel<T> OnCreateViewModel(T model, TreeNodeViewModel<T> parentViewModel);

        /// <summary>Every node of the tree, parents before their children.</summary>
        protected IEnumerable<TreeNodeViewModel<T>> GetAllNodes()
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
        protected void FilterItems()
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
                    item.ApplyFilter(SearchString);
                }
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
                var child = OnCreateViewModel(childModel, parent);
                parent.Children.Add(child);
                AddChildren(child);
            }
        }
    }
}
