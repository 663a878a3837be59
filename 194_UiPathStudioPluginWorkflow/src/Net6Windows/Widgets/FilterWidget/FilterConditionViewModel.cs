/*
 * View model for one fixed filter condition whose left side is picked from a list of criteria. The
 * constructor loads the criteria from the condition and selects the one matching its current
 * Criteria, or the first if none is set. Setting SelectedLeft writes the criterion back into the
 * condition. It then rebuilds the operator list, picks the matching or first operator and updates
 * the condition's value.
 */
using System;
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.ViewModels.CollectionDialog;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;
namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.FilterWidget
{
    public sealed class FilterConditionViewModel : BaseFilterConditionViewModel
    {
        private DataSourceItem _selectedLeft;

        public FilterConditionViewModel(Type filterType, DesignFilterCondition condition, IWidgetViewModel viewModel,
            Func<IWidgetViewModel, PropertyWrapper, ItemViewModel> itemViewModelFactory,
            Func<IWidgetViewModel, ArgumentPropertyWrapper, ArgumentItemViewModel> argumentItemViewModelFactory)
            : base(filterType, condition, viewModel, itemViewModelFactory, argumentItemViewModelFactory)
        {
            LeftSource = _condition.GetCriteria().Items;
            // If no item's Value equals the stored Criteria, nothing is selected.
            SelectedLeft = HasCriteria
                ? LeftSource.FirstOrDefault(conditionCriteria =>
                    conditionCriteria.Value.Equals(_condition.Criteria))
                : LeftSource.FirstOrDefault();
        }

        public IEnumerable<DataSourceItem> LeftSource { get; private set; }

        public DataSourceItem SelectedLeft
        {
            get
            {
                return _selectedLeft;
            }
            set
            {
                if(SetIfChanged(value, ref _selectedLeft))
                {
                    _condition.Criteria = _selectedLeft?.Value;
                    OnCriteriaChanged();
                }
            }
        }

        public override bool IsDynamic => false;

        /// <summary>
        /// Because this is async void, the setter returns before UpdateConditionValue completes and
        /// cannot observe its exceptions.
        /// </summary>
        private async void OnCriteriaChanged()
        {
            OnPropertyChanged(nameof(HasCriteria));
            OnFilterConditionChanged();
            OperatorsSource = new ObservableCollection<DataSourceItem>(_condition.GetOperators().Items);
            // SingleOrDefault throws if more than one operator matches, and First throws if
            // GetOperators returns no items.
            SelectedOperator = OperatorsSource.SingleOrDefault(o => o.Value.Equals(_condition.Operator)) ?? OperatorsSource.First();

            await UpdateConditionValue();
        }
    }
}
