/*
 * Ticks a bound check box once the user has typed into the attached text box. The KeyUp handler is
 * hooked in OnAttached and unhooked in OnDetaching, so the text box keeps no reference to the
 * behavior after detaching.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace UiPath.TorvaVio.WPF.Behaviors
{
    internal class AutoCheckOnBeginTypeBehavior : Behavior<TextBox>
    {
        public static readonly DependencyProperty AssociatedCheckBoxProperty = DependencyProperty.Register(
            nameof(AssociatedCheckBox), typeof(CheckBox), typeof(AutoCheckOnBeginTypeBehavior), new PropertyMetadata(default(CheckBox)));

        protected override void OnAttached() // called when attached to an element
        {
            base.AssociatedObject.KeyUp += AssociatedObject_KeyUp; // subscribe to KeyUp events
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.KeyUp -= AssociatedObject_KeyUp;
        }

        private void AssociatedObject_KeyUp(object sender, KeyEventArgs e)
        {
            // This only checks the box and never unchecks it, so clearing the text leaves it
            // ticked; nothing happens while no check box is bound.
            if (AssociatedCheckBox != null && !string.IsNullOrEmpty(AssociatedObject.Text))
            {
                AssociatedCheckBox.IsChecked = true;
            }
        }

        public CheckBox AssociatedCheckBox
        {
            get => (CheckBox) GetValue(AssociatedCheckBoxProperty);
            set => SetValue(AssociatedCheckBoxProperty, value);
        }
    }
}
