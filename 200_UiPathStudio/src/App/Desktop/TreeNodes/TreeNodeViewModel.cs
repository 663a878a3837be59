using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Collections;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.TreeNodes.Models;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.State;

namespace UiPath.Studio.App.Desktop.TreeNodes
{
    public class TreeNodeViewModel<T> : NotifyPropertyChangedImpl, ITreeNodeViewModel<T>, IOwnable<T>
    {
        private bool _isExpanded;
        private bool _isSelected;
        private bool _isVisible = true;
        private bool _isDistinct;
        private double _itemOpacity = 1;
        private double _displayNameOpacity = 1;
        private bool _alwaysVisible;
        private string _displayName;
        private string _tooltip;
        private ObservableCollection<IContextMenuItemViewModel> _menuItems;

        public TreeNodeViewModel(ITreeNodeViewModel<T> parent, T model)
        {
            Parent = parent;
            Model = model;
        }

        /// <param name="icon">The node's icon (a WPF image). It is typed object so that the generic
        /// node loads where WPF's assemblies don't (the view models' tests under Mono).</param>
        public TreeNodeViewModel(ITreeNodeViewModel<T> parent, T model, object icon)
            : this(parent, model)
        {
            Icon = icon;
        }

        /// <param name="resourceIconsService">The studio's icons, for nodes that look theirs up by key (<see cref="GetIcon(string)"/>);
        /// without an icon given, the node starts with its own (<see cref="GetIcon()"/>).</param>
        public TreeNodeViewModel(ITreeNodeViewModel<T> parent = null, T model = default, object icon = null, IResourceIconsService resourceIconsService = null)
            : this(parent, model, icon)
        {
            _resourceIconsService = resourceIconsService;
            if (Icon == null && resourceIconsService != null)
            {
                Icon = GetIcon();
            }
        }

        protected readonly IResourceIconsService _resourceIconsService;

        /// <summary>The node's own icon; none by default. (Typed object, as GetIcon(string): a WPF type in this generic
        /// class's members keeps the node from loading without WPF, under Mono.)</summary>
        protected virtual object GetIcon() => null;

        /// <summary>The icon under the key; null when there is no key, no icons service or no such icon.</summary>
        protected object GetIcon(string key)
            => string.IsNullOrEmpty(key) ? null : _resourceIconsService?.GetDrawingImageFromKey(key);

        public object Icon { get; set; }

        public string Tooltip
        {
            get => _tooltip;
            set => SetIfChanged(value, ref _tooltip);
        }

        public virtual T Model { get; set; }

        public ITreeNodeViewModel<T> Parent { get; }

        /// <summary>The tree that owns a top node (or the node that owns one below it); null when none is set.</summary>
        public IOwnable<T> Owner { get; set; }

        /// <summary>The name set last; until one is set, the model's text.</summary>
        public virtual string DisplayName
        {
            get => _displayName ?? DefaultDisplayName;
            set => SetIfChanged(value, ref _displayName);
        }

        /// <summary>The name shown while none is set.</summary>
        protected virtual string DefaultDisplayName => Model?.ToString();

        public ExtendedObservableCollection<TreeNodeViewModel<T>> Children { get; } = new ExtendedObservableCollection<TreeNodeViewModel<T>>();

        IEnumerable<ITreeNodeViewModel<T>> ITreeNodeViewModel<T>.Children => Children;

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetIfChanged(value, ref _isExpanded);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetIfChanged(value, ref _isSelected);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetIfChanged(value, ref _isVisible);
        }

        public bool IsDistinct
        {
            get => _isDistinct;
            set => SetIfChanged(value, ref _isDistinct);
        }

        /// <summary>The opacity of the node's items (1: fully shown).</summary>
        public double ItemOpacity
        {
            get => _itemOpacity;
            set => SetIfChanged(value, ref _itemOpacity);
        }

        /// <summary>Whether the node's icon is shown in its colours (else greyed).</summary>
        public virtual bool ShowColoredIcon => true;

        /// <summary>The opacity of the node's name (1: fully shown).</summary>
        public virtual double DisplayNameOpacity
        {
            get => _displayNameOpacity;
            set => SetIfChanged(value, ref _displayNameOpacity);
        }

        /// <summary>The small images shown beside the node's name (such as its source control state).</summary>
        public ObservableCollection<object> Badges { get; } = new ObservableCollection<object>();

        /// <summary>Kept shown by the tree's filter even when none of its children is shown.</summary>
        public bool AlwaysVisible
        {
            get => _alwaysVisible;
            set => SetIfChanged(value, ref _alwaysVisible);
        }

        /// <summary>The children that are shown.</summary>
        public IEnumerable<TreeNodeViewModel<T>> FilteredChildren => Children.Where(child => child.IsVisible);

        /// <summary>The node's position among its parent's children (-1 for a top node).</summary>
        public int Index
        {
            get
            {
                var index = 0;
                foreach (var sibling in Parent?.Children ?? Enumerable.Empty<ITreeNodeViewModel<T>>())
                {
                    if (ReferenceEquals(sibling, this))
                    {
                        return index;
                    }

                    index++;
                }

                return -1;
            }
        }

        /// <summary>
        /// Runs the action on this node, then on its children depth first, until it returns true; returns whether
        /// it did.
        /// </summary>
        public bool ConditionalWalkDown(Func<TreeNodeViewModel<T>, bool> action)
        {
            if (action(this))
            {
                return true;
            }

            return Children.ToList().Any(child => child.ConditionalWalkDown(action));
        }

        public bool ApplyFilter(string searchText)
        {
            // Every child is filtered, so that none keeps the state of an earlier search.
            var anyChildShown = Children.Select(child => child.ApplyFilter(searchText)).ToList().Contains(true);
            IsVisible = string.IsNullOrEmpty(searchText)
                || (DisplayName?.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) ?? -1) >= 0
                || anyChildShown;
            if (!string.IsNullOrEmpty(searchText) && anyChildShown)
            {
                IsExpanded = true;
            }

            return IsVisible;
        }

        public virtual void Execute()
        {
        }

        public virtual void Rename()
        {
        }

        public virtual void Delete()
        {
        }

        /// <summary>Shows the help of the node's item; none by default.</summary>
        public virtual void DisplayHelp()
        {
        }

        /// <summary>The entries of the node's context menu, built on first use by <see cref="AddMenuItems"/>.</summary>
        public ObservableCollection<IContextMenuItemViewModel> MenuItems
        {
            get
            {
                if (_menuItems == null)
                {
                    _menuItems = new ObservableCollection<IContextMenuItemViewModel>();
                    AddMenuItems(_menuItems);
                }

                return _menuItems;
            }
        }

        protected virtual void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
        }

        /// <summary>
        /// Adds an entry running the command with the parameter; at <paramref name="position"/> when it is within the
        /// menu, else at its end. With <paramref name="isSeparator"/>, a separator line goes before it when entries
        /// precede it. (The icon, a WPF image, is typed object: see <see cref="Icon"/>.)
        /// </summary>
        protected void AddMenuItem(ObservableCollection<IContextMenuItemViewModel> menuItems, string header, System.Windows.Input.ICommand command, object commandParameter, object icon,
            string toolTip = null, bool isEnabled = true, int position = -1, bool isDefault = false, bool isSeparator = false)
        {
            var item = new ContextMenuItemViewModel
            {
                Header = header,
                Command = command,
                CommandParameter = commandParameter,
                Icon = icon as System.Windows.Media.ImageSource,
                ToolTip = toolTip,
                IsEnabled = isEnabled,
                IsDefault = isDefault
            };

            var index = position >= 0 && position <= menuItems.Count ? position : menuItems.Count;
            if (isSeparator && index > 0)
            {
                menuItems.Insert(index++, new ContextMenuSeparatorViewModel());
            }

            menuItems.Insert(index, item);
        }

        /// <summary>Runs the action on this node, then on each of its parents up to the top node.</summary>
        public void WalkUp(Action<ITreeNodeViewModel<T>> action)
        {
            for (ITreeNodeViewModel<T> node = this; node != null; node = node.Parent)
            {
                action(node);
            }
        }

        /// <summary>Every node below this one, parents before their children.</summary>
        public IEnumerable<TreeNodeViewModel<T>> GetAllChildren()
        {
            foreach (var child in Children.ToList())
            {
                yield return child;
                foreach (var grandChild in child.GetAllChildren())
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>Sets the node's own icon (<see cref="GetIcon()"/>) where it has one.</summary>
        public virtual Task UpdateIconAsync()
        {
            var icon = GetIcon();
            if (icon != null)
            {
                Icon = icon;
            }

            return Task.CompletedTask;
        }

        public virtual Task UpdateDisplayNameOpacity() => Task.CompletedTask;

        /// <summary>Drops the node's badges and adds them again (<see cref="UpdateBadgesAsyncInternal"/>).</summary>
        public virtual async Task UpdateBadgesAsync()
        {
            Badges.Clear();
            await UpdateBadgesAsyncInternal();
        }

        /// <summary>Adds the node's badges; none by default.</summary>
        protected virtual Task UpdateBadgesAsyncInternal() => Task.CompletedTask;

        public virtual Task UpdateToolTip() => Task.CompletedTask;

        /// <summary>Updates the icon, the name's opacity, the badges and the tool tip, in that order.</summary>
        public async Task BeginUpdateOverlays()
        {
            await UpdateIconAsync();
            await UpdateDisplayNameOpacity();
            await UpdateBadgesAsync();
            await UpdateToolTip();
        }

        /// <summary>Makes the node ready once it is in its tree: updates its overlays (<see cref="BeginUpdateOverlays"/>).</summary>
        public virtual Task InitializeAsync() => BeginUpdateOverlays();

        /// <summary>
        /// Refreshes the tree that owns the node (through its <see cref="Owner"/>s, else its nearest parent's) and waits
        /// for it; a node with no refreshable owner asks as <see cref="EnsureRefresh"/> does.
        /// </summary>
        public Task EnsureRefreshAsync()
        {
            for (ITreeNodeViewModel<T> node = this; node != null; node = node.Parent)
            {
                for (var owner = (node as TreeNodeViewModel<T>)?.Owner; owner != null; owner = owner.Owner)
                {
                    if (owner is IRefreshable tree)
                    {
                        return tree.RefreshAsync();
                    }
                }
            }

            EnsureRefresh();
            return Task.CompletedTask;
        }

        /// <summary>Asks the tree that holds the node to refresh (through <see cref="RefreshRequested"/>).</summary>
        public void EnsureRefresh() => RefreshRequested?.Invoke(this, EventArgs.Empty);

        /// <summary>Raised by <see cref="EnsureRefresh"/>; the tree that created the node listens to it.</summary>
        public event EventHandler RefreshRequested;

        /// <summary>
        /// Brings the child nodes in line with the model's children, depth first: a node is kept for a
        /// child model that it already stands for, made with <paramref name="createNode"/> for a new
        /// one, and dropped for a model that is gone. Every node counted goes through
        /// <paramref name="maxCount"/>; past its limit the walk stops, with
        /// <see cref="TreeNodesCounterExceededException"/> when <paramref name="throwExceptionWhenMaxCountReached"/>.
        /// </summary>
        public async Task SyncChildrenDepthFirstAsync(
            Func<T, TreeNodeViewModel<T>, TreeNodeViewModel<T>> createNode,
            bool throwExceptionWhenMaxCountReached = false,
            bool allowEmptyFolderDecoration = false,
            TreeNodesCounter maxCount = null)
        {
            var models = (Model as ITreeModel<T>)?.GetChildren()?.ToList() ?? new List<T>();
            var kept = new List<TreeNodeViewModel<T>>();
            foreach (var childModel in models)
            {
                if (maxCount != null && !maxCount.TryIncrement())
                {
                    if (throwExceptionWhenMaxCountReached)
                    {
                        throw new TreeNodesCounterExceededException(maxCount.MaxValue);
                    }

                    break;
                }

                var node = Children.FirstOrDefault(c => Equals(c.Model, childModel)) ?? createNode(childModel, this);
                kept.Add(node);
            }

            if (!kept.SequenceEqual(Children))
            {
                Children.Clear();
                Children.AddRange(kept);
            }

            foreach (var child in kept)
            {
                await child.SyncChildrenDepthFirstAsync(createNode, throwExceptionWhenMaxCountReached, allowEmptyFolderDecoration, maxCount);
            }
        }

        /// <summary>
        /// Brings the child nodes in line with the model's children, depth first (see <see cref="SyncChildrenDepthFirstAsync"/>);
        /// without <paramref name="recursive"/>, only the node's own children.
        /// </summary>
        public void SyncChildrenDepthFirst(Func<T, TreeNodeViewModel<T>, TreeNodeViewModel<T>> createNode, bool recursive = true)
        {
            SyncOwnChildren(createNode);
            if (!recursive)
            {
                return;
            }

            foreach (var child in Children.ToList())
            {
                child.SyncChildrenDepthFirst(createNode);
            }
        }

        /// <summary>Brings the child nodes in line with the model's children, level by level.</summary>
        public void SyncChildrenWidthFirst(Func<T, TreeNodeViewModel<T>, TreeNodeViewModel<T>> createNode)
        {
            var level = new List<TreeNodeViewModel<T>> { this };
            while (level.Count > 0)
            {
                var next = new List<TreeNodeViewModel<T>>();
                foreach (var node in level)
                {
                    node.SyncOwnChildren(createNode);
                    next.AddRange(node.Children);
                }

                level = next;
            }
        }

        /// <summary>
        /// Removes the descendants that match, deepest first, so that a node whose children were all
        /// removed is tested after them.
        /// </summary>
        public void RemoveChildren(Func<TreeNodeViewModel<T>, bool> shouldRemove)
        {
            foreach (var child in Children.ToList())
            {
                child.RemoveChildren(shouldRemove);
                if (shouldRemove(child))
                {
                    Children.Remove(child);
                }
            }
        }

        private void SyncOwnChildren(Func<T, TreeNodeViewModel<T>, TreeNodeViewModel<T>> createNode)
        {
            var models = (Model as ITreeModel<T>)?.GetChildren()?.ToList() ?? new List<T>();
            var kept = models.Select(childModel => Children.FirstOrDefault(c => Equals(c.Model, childModel)) ?? createNode(childModel, this)).ToList();
            if (!kept.SequenceEqual(Children))
            {
                Children.Clear();
                Children.AddRange(kept);
            }
        }
    }
}
