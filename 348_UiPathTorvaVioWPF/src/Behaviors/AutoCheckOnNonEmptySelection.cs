/*
 * Ticks a bound check box when the attached combo box gets a selection whose value is not empty.
 * The SelectionChanged handler is subscribed only between OnAttached and OnDetaching.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace UiPath.TorvaVio.WPF.Behaviors
{
    internal class AutoCheckOnNonEmptySelection : Behavior<ComboBox>
    {
        public static readonly DependencyProperty AssociatedCheckBoxProperty = DependencyProperty.Register(
            nameof(AssociatedCheckBox), typeof(CheckBox), typeof(AutoCheckOnNonEmptySelection), new PropertyMetadata(default(CheckBox)));

        protected override void OnAttached() // called when attached to an element
        {
            base.AssociatedObject.SelectionChanged += AssociatedObjectOnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.SelectionChanged -= AssociatedObjectOnSelectionChanged;
        }

        private void AssociatedObjectOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing happens while no check box is bound.
            if (AssociatedCheckBox != null)
            {
                // A null selected value, or one whose ToString is empty, is ignored, and the box
                // is never unchecked here, so clearing the selection leaves it ticked.
                if (!string.IsNullOrEmpty(AssociatedObject.SelectedValue?.ToString()))
                {
                    AssociatedCheckBox.IsChecked = true;
                }
            }
        }

        public CheckBox AssociatedCheckBox
        {
            get => (CheckBox) GetValue(AssociatedCheckBoxProperty);
            set => SetValue(AssociatedCheckBoxProperty, value);
        }
    }
}
