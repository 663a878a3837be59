using System;
using System.Collections.ObjectModel;
using System.Linq;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.App.Desktop.TreeNodes
{
    public class TreeNodeViewModel<T> : NotifyPropertyChangedImpl, ITreeNodeViewModel<T>
    {
        private bool _isExpanded;
        private bool _isSelected;
        private bool _isVisible = true;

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

        public object Icon { get; set; }

        public string Tooltip { get; set; }

        public T Model { get; }

        public ITreeNodeViewModel<T> Parent { get; }

        public virtual string DisplayName => Model?.ToString();

        public ObservableCollection<ITreeNodeViewModel<T>> Children { get; } = new ObservableCollection<ITreeNodeViewModel<T>>();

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
    }
}
