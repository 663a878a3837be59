/*
 * Contract for a single filter condition. It exposes an identifier, a value editor, an observable
 * list of operators with the selected one, a flag for whether criteria are set, and an event
 * raised when the condition changes.
 */
using System;
using System.Activities.DesignViewModels;
using System.Collections.ObjectModel;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.FilterWidget
{
    public interface IFilterConditionViewModel
    {
        public ItemViewModel ValueViewModel { get; }
        public ObservableCollection<DataSourceItem> OperatorsSource { get; }
        public string Id { get; }
        public DataSourceItem SelectedOperator { get; }
        bool HasCriteria { get; }
        public event EventHandler FilterConditionChanged;
    }
}
