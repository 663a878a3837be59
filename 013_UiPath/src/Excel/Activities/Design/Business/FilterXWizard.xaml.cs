/*
 * Modal wizard that edits a filter activity's FilterArgument in two modes: a growable list of
 * basic filter values, or an advanced pair of conditions joined by a logical operator.
 * InitializeFilters loads both parts and the mode from the stored argument into bindable
 * properties before the XAML is built. The user switches mode with a radio button. On OK the radio
 * state is copied into FilterMode, and SaveFilters writes a new FilterArgument back to the
 * activity. Rows and conditions use BasicFilterViewModel and the AdvancedFilterViewModel declared
 * below.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UiPath.Excel.Activities.Business.Filter;
using UiPath.Shared.Activities.Design.Models;
using UiPath.Shared.Activities.Services;
using static UiPath.Excel.Activities.Design.Common.LocalizedComboBox;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class FilterXWizard : Window
    {
        private readonly ModelItem _context;
        private readonly ModelItemActivity<string> _rootActivity;

        private const string FiltersProperty = "FilterArgument";

        public ObservableCollection<BasicFilterViewModel> BasicFilters { get; set; } = new ObservableCollection<BasicFilterViewModel>();
        public LogicalOperator AdvancedFilterOperator { get; set; }
        public FilterMode FilterMode { get; set; }
        /// <summary>
        /// Both conditions start with equality as their operator, and this stays when no advanced
        /// argument is stored.
        /// </summary>
        public AdvancedFilterViewModel AdvancedFilter1 { get; set; } = new AdvancedFilterViewModel { Operator = ExcelFilterOperator.EQ };
        public AdvancedFilterViewModel AdvancedFilter2 { get; set; } = new AdvancedFilterViewModel { Operator = ExcelFilterOperator.EQ };

        public FilterXWizard(ModelItem context, Language expressionLanguage)
        {
            _context = context;
            _rootActivity = new ModelItemActivity<string>(context, expressionLanguage);
            InitializeFilters(context);
            InitializeComponent();

            // These calls and the radio button assignment use controls named in XAML, so they must
            // come after InitializeComponent.
            SetDescriptions<ExcelFilterOperator>(AdvancedFilterOperator1);
            SetDescriptions<ExcelFilterOperator>(AdvancedFilterOperator2);
            AdvancedFilterRadioButton.IsChecked = FilterMode == FilterMode.Advanced;
        }

        // OK Button click handler
        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as Basic, the same as false.
            FilterMode = AdvancedFilterRadioButton.IsChecked == true ? FilterMode.Advanced : FilterMode.Basic;
            SaveFilters();
            Close();
        }

        private void InitializeFilters(ModelItem context)
        {
            // A missing property, a null value or another type all yield null, so every part below
            // falls back to its defaults.
            var filterArgument = context.Properties[FiltersProperty]?.Value?.GetCurrentValue() as FilterArgument;

            InitializeBasicFilters(filterArgument?.BasicFiltersArgument);
            InitializeAdvancedFilters(filterArgument?.AdvancedFiltersArgument);
            InitializeFilterMode(filterArgument);
        }

        private void InitializeBasicFilters(BasicFilterArgument basicFilterArgument)
        {
            // A null argument or null list starts with one empty row; a stored but empty list adds
            // no rows.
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

        private void InitializeAdvancedFilters(AdvancedFilterArgument filterArgument)
        {
            // With no stored argument, both values are fresh empty items, the operators keep their
            // initial equality, and AdvancedFilterOperator keeps its default.
            if (filterArgument == null)
            {
                AdvancedFilter1.FilterValue = _rootActivity.GetNewEmptyModelItem();
                AdvancedFilter2.FilterValue = _rootActivity.GetNewEmptyModelItem();
            }
            else
            {
                // A stored argument must have both Condition1 and Condition2 set, because each is
                // dereferenced without a check.
                AdvancedFilter1.FilterValue = _rootActivity.ModelItemFromInArgument(filterArgument.Condition1.Value);
                AdvancedFilter1.Operator = filterArgument.Condition1.Operator;
                AdvancedFilter2.FilterValue = _rootActivity.ModelItemFromInArgument(filterArgument.Condition2.Value);
                AdvancedFilter2.Operator = filterArgument.Condition2.Operator;
                AdvancedFilterOperator = filterArgument.LogicalOperator;
            }
        }

        private void InitializeFilterMode(FilterArgument filterArgument)
        {
            // A missing argument starts on the basic filter.
            FilterMode = filterArgument?.Mode ?? FilterMode.Basic;
        }

        private void AddFilterClick(object sender, RoutedEventArgs e)
        {
            // New rows are empty model items, and scrolling to the bottom keeps the added row in
            // view.
            BasicFilters.Add(new BasicFilterViewModel { FilterValue = _rootActivity.GetNewEmptyModelItem() });

            this.BasicFilterScrollViewer.ScrollToBottom();
        }

        private void RemoveFilterClick(object sender, RoutedEventArgs e)
        {
            // Removal stops at the last row. The clicked button's Tag holds its row's view model,
            // and Remove drops the first matching reference.
            if (BasicFilters.Count == 1) return;

            var filter = ((BasicFilterViewModel)(sender as Button).Tag);
            BasicFilters.Remove(filter);
        }

        // Saves the filters in the FilterArgument property of the activity
        internal void SaveFilters()
        {
            // Basic and advanced parts are both saved whichever radio button is checked; Mode tells
            // which one the activity applies.
            var filterArgument = new FilterArgument
            {
                BasicFiltersArgument = new BasicFilterArgument
                {
                    BasicFilters = BasicFilters.Select(x => _rootActivity.ModelItemToArgument(x.FilterValue)).ToList()
                },
                AdvancedFiltersArgument = new AdvancedFilterArgument
                {
                    LogicalOperator = AdvancedFilterOperator,
                    Condition1 = new AdvancedFilterCondition { Value = _rootActivity.ModelItemToArgument(AdvancedFilter1.FilterValue), Operator = AdvancedFilter1.Operator },
                    Condition2 = new AdvancedFilterCondition { Value = _rootActivity.ModelItemToArgument(AdvancedFilter2.FilterValue), Operator = AdvancedFilter2.Operator },
                },
                Mode = FilterMode
            };

            // Nothing is written when the activity lacks a FilterArgument property.
            _context?.Properties[FiltersProperty]?.SetValue(filterArgument);
        }
    }

    // Pure ViewModel toassist the WPF Components
    public class AdvancedFilterViewModel : BasicFilterViewModel
    {
        private ExcelFilterOperator _operator;
        /// <summary>
        /// The setter raises PropertyChanged named Operator through the base helper's
        /// CallerMemberName, so bound controls refresh.
        /// </summary>
        public ExcelFilterOperator Operator
        {
            get { return _operator; }
            set
            {
                _operator = value;
                NotifyPropertyChanged();
            }
        }
    }
}
