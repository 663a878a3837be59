/*
 * Filter editor for fixed conditions. It passes both condition factories to BaseFilterViewModel
 * and, when a condition is added, builds a FilterConditionViewModel from the widget's type, the
 * condition and the widget view model.
 */
using System;
using System.Activities.DesignViewModels;
using UiPath.Studio.Plugin.Workflow.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.FilterWidget
{
    public sealed class FilterViewModel : BaseFilterViewModel
    {
        public FilterViewModel(IWidgetViewModel widgetViewModel,
            Func<Type, DesignFilterCondition, IWidgetViewModel, FilterConditionViewModel> filterConditionViewModelFactory,
            Func<FilterTypeInformation, DesignFilterCondition, IWidgetViewModel, DynamicFilterConditionViewModel> dynamicFilterConditionViewModelFactory)
            : base(widgetViewModel, filterConditionViewModelFactory, dynamicFilterConditionViewModelFactory)
        {
        }

        protected override void AddNewCondition(DesignFilterCondition condition = null, string groupId = null)
        {
            // The widget type comes from _widgetWithPersistence. The condition and group id, both
            // null by default, are passed through to AddNewConditionInternal.
            AddNewConditionInternal(a => _filterConditionViewModelFactory(_widgetWithPersistence.WidgetType, a, _viewModel), condition, groupId);
        }
    }
}
