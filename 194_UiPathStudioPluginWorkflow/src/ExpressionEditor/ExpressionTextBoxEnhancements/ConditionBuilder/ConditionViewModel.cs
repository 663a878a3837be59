/*
 * One condition row: a left operand, an operator and a right operand, plus optional popup options.
 * Those options are exposed through IExpresionWithCustomOptionProvider, so editors whose
 * DataContext is this row can use them. Left and Right subscribe to their model items'
 * PropertyChanged events. Any change inside an operand is then re-raised as a change of Left or
 * Right, which keeps views bound to the row up to date.
 */
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder
{
    public class ConditionViewModel : NotifyPropertyChangedImpl, IExpresionWithCustomOptionProvider
    {
        private ModelItem _right;
        private ModelItem _left;
        private Operator _operator;
        public IExpressionPopupButtonOptions Provider { get; private set; }

        public ModelItem Right
        {
            get => _right;
            set => SetValueAndMonitor(value, ref _right);
        }

        public ModelItem Left
        {
            get => _left;
            set => SetValueAndMonitor(value, ref _left);
        }

        public Operator Operator
        {
            get => _operator;
            set
            {
                // Unlike Left and Right, the operator raises a notification even when it is set to
                // the same value.
                _operator = value;
                OnPropertyChanged();
            }
        }
        
        public ConditionViewModel(ModelItem left, ModelItem right, Operator op, IExpressionPopupButtonOptions provider = null)
        {
            Left = left;
            Right = right;
            Operator = op;
            Provider = provider;
        }

        /// <summary>
        /// Handlers are moved only when SetIfChanged reports a change, so assigning the same item
        /// again does not subscribe twice. The replaced item is unsubscribed, so it stops
        /// triggering notifications on this row.
        /// </summary>
        private void SetValueAndMonitor<T>(T newValue, ref T field, [CallerMemberName] string propertyName = null)
            where T : INotifyPropertyChanged
        {
            var currentValue = field;
            if (SetIfChanged(newValue, ref field, propertyName))
            {
                if (newValue != null)
                {
                    newValue.PropertyChanged += MonitoredValue_PropertyChanged;
                }

                if (currentValue != null)
                {
                    currentValue.PropertyChanged -= MonitoredValue_PropertyChanged;
                }
            }
        }

        private void MonitoredValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // If the same item is both Left and Right, only Left is reported.
            if (sender == Left)
            {
                OnPropertyChanged(nameof(Left));
            }
            else if (sender == Right)
            {
                OnPropertyChanged(nameof(Right));
            }
        }
    }
}
