/*
 * Holds the conditions being built and the logical operator joining them. Both raise change
 * notifications that the condition builder listens to.
 */
using UiPath.Studio.App.Collections;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder
{
    public class ConditionGroupViewModel : NotifyPropertyChangedImpl
    {
        /// <summary>
        /// A monitored collection, so the builder can react both to adds and removes and to
        /// property changes inside each condition.
        /// </summary>
        public MonitoredObservableCollection<ConditionViewModel> Conditions { get; set; } = new MonitoredObservableCollection<ConditionViewModel>();
        private LogicalOperator _logicalOperator;

        public LogicalOperator LogicalOperator
        {
            get { return _logicalOperator; }
            set
            {
                // Notifies on every set, even when the value is unchanged.
                _logicalOperator = value;
                OnPropertyChanged(nameof(LogicalOperator));
            }
        }
    }
}
