/*
 * Groups toolbox activities under one named root. Only visible children are exposed, sorted by
 * descending Weight and then by Name. The view is notified when that filtered sequence or the
 * expansion state changes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox
{
    internal class BusinessRootNodeModel : NotifyPropertyChangedImpl
    {
        public ObservableCollection<BusinessActivityModel> Children { get; } = new ObservableCollection<BusinessActivityModel>();

        /// <summary>
        /// Re-evaluated on every read, so new IsVisible or Weight values show up only when the view
        /// reads it again, which Refresh triggers.
        /// </summary>
        public System.Collections.Generic.IEnumerable<BusinessActivityModel> FilteredChildren => Children
            .Where(vm => vm.IsVisible)
            .OrderByDescending(vm => vm.Weight)
            .ThenBy(vm => vm.Name);

        public string Name { get; set; }

        public BusinessRootNodeModelKey Key { get; set; }
 
        public bool HasChildren => FilteredChildren.FirstOrDefault() != null;

        private bool _isExpanded = true;
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        /// <summary>
        /// Call after changing children's IsVisible or Weight, since Children raises no
        /// notification when an item's own properties change.
        /// </summary>
        public void Refresh()
        {
            OnPropertyChanged(nameof(FilteredChildren));
            OnPropertyChanged(nameof(HasChildren));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
