/*
 * Base tree item holding a name, a parent link, observable child items and the current search
 * term. Matches records the term, tests the item's searchable text with the given predicate and
 * expands the parent on a match. Subclasses replace the text to match by overriding
 * GetSearchableText.
 */
using System;
using System.Collections.ObjectModel;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Orchestrator.Common.ViewModels
{
    public abstract class TreeItemViewModel<TItem> : NotifyPropertyChangedImpl, ITreeItemViewModel
    {
        private string _searchedText;

        /// <summary>
        /// Observable so that a bound view sees children being added or removed.
        /// </summary>
        public ObservableCollection<TItem> Items { get; } = new ObservableCollection<TItem>();

        protected TreeItemViewModel(ITreeNodeViewModel parent, string name)
        {
            this.Parent = parent;
            this.Name = name;
        }

        public virtual bool IsExpanded { get; set; }

        public string SearchedText
        {
            get { return this._searchedText; }
            // Set only from inside the item, through Matches and ResetSearch.
            protected set { this.SetIfChanged(value, ref this._searchedText); }
        }
        
        public virtual void ResetSearch()
        {
            this.SearchedText = string.Empty;
        }

        public virtual bool Matches(Predicate<string> accept, string searchedText)
        {
            // The term is recorded even when the item does not match. ResourcesNodeViewModel
            // treats a non-empty value as "a search is in progress".
            this.SearchedText = searchedText;

            // A null predicate accepts everything, and null searchable text is tested as the empty
            // string.
            bool result = accept?.Invoke(this.GetSearchableText() ?? string.Empty) ?? true;

            // A match opens the parent. In ResourcesNodeViewModel that setter goes on up to the
            // root.
            if (result && this.Parent != null)
                this.Parent.IsExpanded = true;

            return result;
        }

        public ITreeNodeViewModel Parent { get; }

        public string Name { get; }
        
        /// <summary>
        /// Defaults to Name, so subclasses that do not override this are searched by name.
        /// </summary>
        protected virtual string GetSearchableText() => this.Name;
    }
}
