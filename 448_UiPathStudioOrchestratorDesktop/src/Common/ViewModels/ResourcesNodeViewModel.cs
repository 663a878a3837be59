/*
 * An expandable tree node that saves its expansion state when a search starts and forces itself
 * open when it or a descendant matches. It restores the saved state when the search is reset.
 * Expanding any node also expands its ancestors through Parent.
 */
using System;
using TelemetryClient.Util;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Orchestrator.Desktop.LocalizationResources;
using Strings = UiPath.Studio.Orchestrator.Desktop.LocalizationResources.strings;

namespace UiPath.Studio.Orchestrator.Desktop.Common.ViewModels
{
    public class ResourcesNodeViewModel<TItem> : TreeItemViewModel<TItem>, ITreeNodeViewModel<TItem> where TItem : ITreeItemViewModel
    {
        /// <summary>
        /// Expansion state captured at the start of a search so ResetSearch can put it back. Both
        /// flags start true, so nodes begin expanded.
        /// </summary>
        private bool _savedIsExpanded = true;
        private bool _isExpanded = true;

        public ResourcesNodeViewModel(ITreeNodeViewModel parent, string name)
            : base(parent, name)
        {
        }

        public virtual string Description => Name;

        public string Url { get; set; }

        public override bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (!SetIfChanged(value, ref _isExpanded))
                    return;

                // Only opening propagates upward, and collapsing leaves the parent alone. The
                // climb stops at the first ancestor whose setter finds no change.
                if (value && Parent != null)
                    Parent.IsExpanded = true;
            }
        }

        public virtual string ActionLabel => null;

        public virtual void ExpandAll(bool isExpanded)
        {
            IsExpanded = isExpanded;

            // Only direct child nodes are set and leaves are skipped. Grandchildren keep their
            // state, because a child's IsExpanded setter does not cascade downward.
            foreach (var item in Items)
            {
                if (item is ITreeNodeViewModel node)
                    node.IsExpanded = isExpanded;
            }
        }

        public override void ResetSearch()
        {
            // With no recorded search there is nothing to undo, so the saved expansion is not
            // reapplied on repeated resets.
            if (string.IsNullOrEmpty(SearchedText))
                return;

            SearchedText = string.Empty;
            // Children are reset after this node's state is restored, so each level puts back its
            // own saved value.
            IsExpanded = _savedIsExpanded;

            Items.ForEach(o => o.ResetSearch());
        }

        public override bool Matches(Predicate<string> accept, string searchedText)
        {
            if (string.IsNullOrEmpty(searchedText))
                return true;

            if (string.IsNullOrEmpty(SearchedText))
            {
                // Saved only on the first search step, before SearchedText is set. Saving on later
                // steps would capture the expansion forced by the previous match instead of the
                // user's.
                _savedIsExpanded = IsExpanded;
            }

            var isMatch = base.Matches(accept, searchedText);
            if (isMatch)
            {
                // A matching node opens itself as well as its parent, so its children become
                // visible in the results.
                IsExpanded = true;
            }

            return isMatch;
        }
    }
}
