/*
 * Base class for every tree item. It stores the parent, the name and the child collection, and
 * implements the search contract used by nodes and leaves. Matches records the searched text and
 * treats empty text as a match. Otherwise it runs the caller's predicate over GetSearchableText
 * and expands the parent on a hit.
 */
using System;
using System.Collections.ObjectModel;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Orchestrator.Desktop.Common.ViewModels
{
    public abstract class TreeItemViewModel<TItem> : NotifyPropertyChangedImpl, ITreeItemViewModel
    {
        private string _searchedText;
        public ObservableCollection<TItem> Items { get; } = new ObservableCollection<TItem>();

        protected TreeItemViewModel(ITreeNodeViewModel parent, string name)
        {
            Parent = parent;
            Name = name;
        }

        public virtual bool IsExpanded { get; set; }

        public string SearchedText
        {
            get => _searchedText;
            protected set => SetIfChanged(value, ref _searchedText);
        }

        public virtual void ResetSearch()
        {
            SearchedText = string.Empty;
        }

        public virtual bool Matches(Predicate<string> accept, string searchedText)
        {
            SearchedText = searchedText;
            if (string.IsNullOrEmpty(searchedText))
                return true;

            // A null predicate accepts every item, and null searchable text is tested as an empty
            // string.
            var isMatch = accept == null || accept(GetSearchableText() ?? string.Empty);
            // Opening the parent makes the matching item visible. Under ResourcesNodeViewModel
            // parents, this expansion climbs all the way to the root.
            if (isMatch && Parent != null)
                Parent.IsExpanded = true;

            return isMatch;
        }

        public ITreeNodeViewModel Parent { get; }

        public string Name { get; }

        protected virtual string GetSearchableText() => Name;
    }
}
