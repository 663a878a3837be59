using System.Collections.Generic;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Shell.ViewModels
{
    /// <summary>A filter of the project tree that the user can turn on and off.</summary>
    public interface IProjectExplorerFilter
    {
        string Id { get; }

        string DisplayName { get; }

        /// <summary>False for a filter that does not apply to the open project.</summary>
        bool CanDisplay { get; }

        /// <summary>Filters are listed by this number, lowest first.</summary>
        int DisplayPriority { get; }

        bool IsCheckedByDefault { get; }
    }

    /// <summary>The project tree's filters, their saved states, and whether an item passes them.</summary>
    public interface IProjectExplorerFilterService
    {
        IEnumerable<IProjectExplorerFilter> GetAvailableFilters();

        bool HasAvailableFilters();

        /// <summary>The checked state of each filter by id, as saved last; null when none was saved.</summary>
        Dictionary<string, bool> GetFiltersSettings();

        void SetFiltersSettings(Dictionary<string, bool> filtersSettings);

        bool ProjectItemMatchesFilters(IProjectItem projectItem, Dictionary<string, bool> checkedFiltersById);
    }

    /// <summary>A filter as the tree's filter menu shows it: checked by default as the filter says.</summary>
    public class ProjectExplorerFilterViewModel : NotifyPropertyChangedImpl
    {
        private bool _isChecked;

        public ProjectExplorerFilterViewModel(IProjectExplorerFilter filter)
        {
            Id = filter.Id;
            DisplayName = filter.DisplayName;
            _isChecked = filter.IsCheckedByDefault;
        }

        public string Id { get; }

        public string DisplayName { get; }

        public bool IsChecked
        {
            get => _isChecked;
            set => SetIfChanged(value, ref _isChecked);
        }
    }
}
