/*
 * Twelve-hour time picker control whose Value is a bindable DateTime. Hour, minute and AM/PM combo
 * boxes bind to a TimePickerViewModel. An outside change to Value replaces that view model. A
 * change made in the combo boxes writes back into Value while keeping Value's date part. A flag
 * stops these two paths from feeding each other.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.DateTimeEditor
{
    public partial class TimePickerControl : UserControl
    {
        public static DependencyProperty ValueProperty;
        private static readonly DateTime DefaultValue;
        
        private TimePickerViewModel _componentsViewModel;
        private bool _ignoreValueChanged;

        static TimePickerControl()
        {
            // Noon on 1 January of the largest year. This is also the value used before any
            // binding sets Value.
            DefaultValue = new DateTime(DateTime.MaxValue.Year, 1, 1, 12, 0, 0);

            ValueProperty = DependencyProperty.Register(
                "Value",
                typeof(DateTime),
                typeof(TimePickerControl),
                new PropertyMetadata(DefaultValue, ValuePropertyChange));
        }

        public TimePickerControl()
        {
            InitializeComponent();
            // Built from Value as it is at construction, which is the default unless a value was
            // already set.
            SetComponentsViewModel(new TimePickerViewModel(Value));

        }

        private static void ValuePropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Skipped while this control is writing Value itself. Without this, each combo box
            // edit would rebuild the view model it came from.
            if (d is TimePickerControl control && !control._ignoreValueChanged)
            {
                if (e.NewValue is DateTime dt)
                {
                    control.SetComponentsViewModel(new TimePickerViewModel(dt));
                }
            }
        }

        private void SetComponentsViewModel(TimePickerViewModel vm)
        {
            // Detaches the old view model first, so a replaced instance can no longer write into
            // Value.
            if (_componentsViewModel != null)
            {
                _componentsViewModel.PropertyChanged -= _componentsViewModel_PropertyChanged;
            }

            _componentsViewModel = vm;
            HoursCombobox.DataContext = _componentsViewModel;
            MinutesCombobox.DataContext = _componentsViewModel;
            DayPartsCombobox.DataContext = _componentsViewModel;

            _componentsViewModel.PropertyChanged += _componentsViewModel_PropertyChanged;
        }

        private void _componentsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _ignoreValueChanged = true;
            var newTime = _componentsViewModel.GetTime();
            // Only hour, minute and second come from the picker, and seconds are always 0. For
            // example, Value on 3 June with 9 PM picked becomes 3 June 21:00:00.
            Value = new DateTime(Value.Year, Value.Month, Value.Day, newTime.Hour, newTime.Minute, newTime.Second);
            _ignoreValueChanged = false;
        }

        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
