/*
 * Hides and shows the rows of a CollectionViewSource according to a tree of ICollapsible items. On
 * attach, and whenever Source is replaced, it listens to each item's OnExpandCollapse event. It
 * also resets the shared CollapsibleState map so that every item starts collapsed, and records
 * each item's children in a child-to-parent index. Toggling an item updates the map for that item
 * and all its descendants, then refreshes the view. The Filter handler accepts an item only when
 * it has no recorded parent or when no ancestor in its chain is collapsed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using UiPath.TorvaVio.Utils.Collections;
using Microsoft.Xaml.Behaviors;

namespace UiPath.TorvaVio.WPF.Behaviors
{
    internal class CollapsibleBehavior : Behavior<CollectionViewSource>
    {
        /// <summary>
        /// Maps a child's Id to the Source item that lists it in CollapsibleChildren, and is
        /// rebuilt from scratch on each subscribe. An Id missing here marks a top-level row.
        /// </summary>
        private readonly Dictionary<string, ICollapsible> _parent = new Dictionary<string, ICollapsible>();

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(IEnumerable<ICollapsible>),
                typeof(CollapsibleBehavior), new PropertyMetadata(OnSourceChanged));

        public static readonly DependencyProperty CollapsibleStateProperty =
            DependencyProperty.Register("CollapsibleState", typeof(CollapsibleState),
                typeof(CollapsibleBehavior), new PropertyMetadata(null));

        public IEnumerable<ICollapsible> Source
        {
            get => (IEnumerable<ICollapsible>)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public CollapsibleState CollapsibleState
        {
            get => (CollapsibleState)GetValue(CollapsibleStateProperty);
            set => SetValue(CollapsibleStateProperty, value);
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CollapsibleBehavior)d).SubscribeToExpandCollapse();
        }

        protected override void OnAttached()
        {
            SubscribeToExpandCollapse();
            AssociatedObject.Filter += OnFilter;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Filter -= OnFilter;
            UnsubscribeToExpandCollapse();
        }

        private void UnsubscribeToExpandCollapse()
        {
            if (Source == null)
                return;

            foreach (var observableChild in Source)
                observableChild.OnExpandCollapse -= OnExpandCollapse;
        }

        private void SubscribeToExpandCollapse()
        {
            // Clearing first means a new Source never keeps collapsed flags or parent links from
            // the previous one.
            CollapsibleState.IsCollapsedMap.Clear();
            _parent.Clear();

            if (Source == null)
                return;

            foreach (var observableChild in Source)
            {
                // Removing the handler before adding it keeps one handler per item when the same
                // items are subscribed again.
                observableChild.OnExpandCollapse -= OnExpandCollapse;
                observableChild.OnExpandCollapse += OnExpandCollapse;
                // Every Source item starts collapsed (true).
                CollapsibleState.IsCollapsedMap.Add(observableChild.Id, true);

                foreach (var child in observableChild.CollapsibleChildren)
                {
                    _parent[child.Id] = observableChild;
                }
            }

            AssociatedObject.View.Refresh();
        }

        private void OnFilter(object sender, FilterEventArgs e)
        {
            if (e.Item is ICollapsible filterableViewModel)
            {
                // Top-level rows are always accepted; any other row is shown only if every
                // ancestor is expanded.
                var isTopParent = !_parent.ContainsKey(filterableViewModel.Id);
                e.Accepted = isTopParent || !IsAnyParentCollapsed(filterableViewModel);
            }
        }

        private bool IsAnyParentCollapsed(ICollapsible filterableViewModel)
        {
            var hasParent = _parent.TryGetValue(filterableViewModel.Id, out var parentObj);

            // Walks up the parent index until it reaches an Id with no recorded parent. Example:
            // C's parent is B and B's parent is A; with A collapsed, the second step returns true
            // and C is hidden.
            while (hasParent)
            {
                if (CollapsibleState.IsCollapsedMap[parentObj.Id])
                {
                    return true;
                }
                hasParent = _parent.TryGetValue(parentObj.Id, out parentObj);
            }

            return false;
        }

        private void OnExpandCollapse(object sender, EventArgs e)
        {
            ExpandCollapse((ICollapsible)sender);
        }

        private void ExpandCollapse(ICollapsible source)
        {
            CollapsibleState.IsCollapsedMap[source.Id] = !CollapsibleState.IsCollapsedMap[source.Id];

            // Each descendant copies the new value of the toggled item, so collapsing hides a
            // whole subtree and expanding reopens every nested level, not only the direct
            // children.
            foreach (var child in TreeIterator.EnumerateTree(source.CollapsibleChildren, node => node.CollapsibleChildren))
            {
                CollapsibleState.IsCollapsedMap[child.Id] = CollapsibleState.IsCollapsedMap[source.Id];
            }

            // Re-runs OnFilter on every item so the updated map takes effect.
            AssociatedObject.View.Refresh();
        }
    }
}
