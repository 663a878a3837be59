/*
 * Modal wizard that edits the basic filter list of a pivot-table filter activity. The constructor
 * reads the activity's FilterArgument property, turns each stored value into an editable model
 * item through _rootActivity, and fills BasicFilters, which the XAML binds to. The add and remove
 * buttons change that collection. The OK button builds a fresh FilterArgument from the rows,
 * writes it back to the same property, then closes the window.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using UiPath.Excel.Activities.Business.Filter;
using UiPath.Shared.Activities.Design.Models;
using UiPath.Shared.Activities.Services;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class FilterPivotTableXWizard : Window
    {
        private readonly ModelItem _context;
        private readonly ModelItemActivity<string> _rootActivity;

        private const string FiltersProperty = "FilterArgument";

        public FilterMode FilterMode { get; set; }
        public ObservableCollection<BasicFilterViewModel> BasicFilters { get; set; } = new ObservableCollection<BasicFilterViewModel>();

        public FilterPivotTableXWizard(ModelItem context, Language expressionLanguage)
        {
            _context = context;
            _rootActivity = new ModelItemActivity<string>(context, expressionLanguage);

            // A missing property, a null value or a value of another type all yield null here,
            // which leads to a single empty filter row.
            var filterArgument = context.Properties[FiltersProperty]?.Value?.GetCurrentValue() as FilterArgument;
            InitializeBasicFilters(filterArgument?.BasicFiltersArgument);
            InitializeComponent();
        }

        // OK Button click handler
        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            SaveFilters();
            Close();
        }

        private void InitializeBasicFilters(BasicFilterArgument basicFilterArgument)
        {
            // A null argument or null list starts the wizard with one empty row; a stored but
            // empty list adds no rows.
            if (basicFilterArgument?.BasicFilters == null)
            {
                BasicFilters.Add(new BasicFilterViewModel { FilterValue = _rootActivity.GetNewEmptyModelItem() });
            }
            else
            {
                foreach (var filter in basicFilterArgument.BasicFilters)
                {
                    BasicFilters.Add(new BasicFilterViewModel { FilterValue = _rootActivity.ModelItemFromInArgument(filter) });
                }
            }
        }

        private void AddFilterClick(object sender, RoutedEventArgs e)
        {
            BasicFilters.Add(new BasicFilterViewModel { FilterValue = _rootActivity.GetNewEmptyModelItem() });
            this.BasicFilterScrollViewer.ScrollToBottom();
        }

        private void RemoveFilterClick(object sender, RoutedEventArgs e)
        {
            // Removal stops at the last remaining row. The clicked button's Tag carries its row's
            // view model, and Remove drops the first entry with that reference.
            if (BasicFilters.Count == 1) return;
            var filter = ((BasicFilterViewModel)(sender as Button).Tag);
            BasicFilters.Remove(filter);
        }

        // Saves the filters in the FilterArgument property of the activity
        internal void SaveFilters()
        {
            // Each save builds a new FilterArgument with the rows in their displayed order and
            // replaces the stored one. Only the basic part and Mode are set here, and Mode takes
            // the FilterMode property as it stands.
            var filterArgument = new FilterArgument
            {
                BasicFiltersArgument = new BasicFilterArgument()
                {
                    BasicFilters = BasicFilters.Select(x => _rootActivity.ModelItemToArgument(x.FilterValue)).ToList()
                },
                Mode = FilterMode
            };

            // If the activity has no FilterArgument property, nothing is written.
            _context?.Properties[FiltersProperty]?.SetValue(filterArgument);
        }
    }

    /// <summary>
    /// Row view model shared by both wizards; it raises PropertyChanged when FilterValue is
    /// replaced, so bound editors refresh.
    /// </summary>
    public class BasicFilterViewModel : INotifyPropertyChanged
    {
        private ModelItem _filterValue;

        public ModelItem FilterValue
        {
            get { return _filterValue; }
            set
            {
                _filterValue = value;
                NotifyPropertyChanged();
            }
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
