/*
 * Expandable tree node whose expansion pushes up to its parents and which keeps its pre-search
 * expansion state while a search runs. Matches saves IsExpanded when the first search term arrives
 * and expands the node on a match. ResetSearch restores the saved state and resets every child.
 * Because expanding a node expands its parent, a match deep in the tree opens the whole path down
 * to it.
 */
using TelemetryClient.Util;
using UiPath.Studio.Orchestrator.LocalizationResources;

namespace UiPath.Studio.Orchestrator.Common.ViewModels
{
    public class ResourcesNodeViewModel<TItem> : TreeItemViewModel<TItem>, ITreeNodeViewModel<TItem>
        where TItem : ITreeItemViewModel
    {
        /// <summary>
        /// Expansion state captured when a search starts and restored by ResetSearch. It starts
        /// true to match the initial _isExpanded.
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
            get { return this._isExpanded; }
            set
            {
                // When SetIfChanged reports no change, nothing is propagated, which also ends the
                // upward walk once it reaches an ancestor that is already expanded.
                if (!this.SetIfChanged(value, ref this._isExpanded))
                    return;

                // Only expanding propagates. Setting the parent's IsExpanded runs the same setter,
                // so every ancestor opens. Collapsing leaves the ancestors as they are.
                if (value && Parent != null)
                    Parent.IsExpanded = true;
            }
        }

        public virtual string ActionLabel => null;

        /// <summary>
        /// Affects all descendant nodes, recursing into the ExpandAll of child nodes.
        /// </summary>
        public virtual void ExpandAll(bool isExpanded)
        {
            // Only items that are ITreeNodeViewModel are recursed into, so leaves are skipped.
            this.IsExpanded = isExpanded;

            foreach (var item in Items)
            {
                if (item is ITreeNodeViewModel nodeVM)
                    nodeVM.ExpandAll(isExpanded);
            }
        }

        public override void ResetSearch()
        {
            // No search is active, so there is no saved state to restore.
            if (string.IsNullOrEmpty(SearchedText))
                return;

            SearchedText = string.Empty;
            
            // Restores the state saved by Matches before the search began.
            IsExpanded = _savedIsExpanded;
            Items.ForEach(o => o.ResetSearch());
        }

        public override bool Matches(System.Predicate<string> accept, string searchedText)
        {
            // An empty term matches without recording SearchedText or saving any state.
            if (string.IsNullOrEmpty(searchedText))
                return true;

            // The state is saved only while no search is recorded, so refining a term (for example
            // "a" and then "ab") keeps the original state rather than the expansion the first term
            // caused.
            if (string.IsNullOrEmpty(SearchedText))
                _savedIsExpanded = IsExpanded;

            // The base records the term, tests the searchable text and expands the parent on a
            // match.
            var result = base.Matches(accept, searchedText);
            
            // A matching node also opens itself, which makes its children visible.
            if (result)
                this.IsExpanded = true;

            return result;
        }
    }
}
