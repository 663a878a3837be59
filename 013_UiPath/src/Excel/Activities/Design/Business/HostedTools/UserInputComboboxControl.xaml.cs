/*
 * A WPF control that wraps a combo box used as a pick-one action list. Choosing an item raises a
 * bubbling SelectionChanged routed event sourced from the inner combo box, then clears the
 * selection so the same item can be picked again. Items, the selected item and the drop-down arrow
 * tooltip are dependency properties for binding from XAML. The button icon is a plain field
 * announced through PropertyChanged, and the arrow button only opens the drop-down.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace UiPath.Excel.Activities.Design.Business.HostedTools
{
    public partial class UserInputComboboxControl : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty SelectedItemProperty =
                DependencyProperty.Register("SelectedItem",
        typeof(string), typeof(UserInputComboboxControl));

        public static readonly DependencyProperty ItemsSourceProperty =
                    DependencyProperty.Register("ItemsSource",
        typeof(List<string>), typeof(UserInputComboboxControl));

        public static readonly DependencyProperty DropDownArrowToolTipProperty =
            DependencyProperty.Register(
                nameof(DropDownArrowToolTip),
                typeof(string),
                typeof(UserInputComboboxControl));

        public UserInputComboboxControl()
        {
            InitializeComponent();

            // The tooltip is copied once when the control loads, so a DropDownArrowToolTip value
            // changed afterwards does not reach the button.
            Loaded += (_, _)
                => Button.ToolTip = DropDownArrowToolTip;
        }

        /// <summary>
        /// Wraps the routed event so handlers attached here or in XAML receive the bubbling event
        /// raised from PropertiesComboBox_SelectionChanged.
        /// </summary>
        public event RoutedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static readonly RoutedEvent SelectionChangedEvent =
               EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble,
               typeof(RoutedEventHandler), typeof(UserInputComboboxControl));

        private Geometry _buttonIcon;

        protected virtual void NotifyPropertyChange(string propertyName) => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public string SelectedItem
        {
            get { return GetValue(SelectedItemProperty) as string; }
            set { SetValue(SelectedItemProperty, value); }
        }

        public List<string> ItemsSource
        {
            get { return GetValue(ItemsSourceProperty) as List<string>; }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DropDownArrowToolTip
        {
            get { return GetValue(DropDownArrowToolTipProperty) as string; }
            set { SetValue(DropDownArrowToolTipProperty, value); }
        }

        /// <summary>
        /// Not a dependency property: bindings see changes only through the PropertyChanged
        /// notification raised in the setter.
        /// </summary>
        public Geometry ButtonIcon
        {
            get
            {
                return _buttonIcon;
            }

            set
            {
                _buttonIcon = value;
                NotifyPropertyChange(nameof(ButtonIcon));
            }
        }

        private void PropertiesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 below runs this handler again with an empty
            // AddedItems, and this check keeps that reset from raising a second event.
            if (e.AddedItems.Count != 0)
            {
                var newEventArgs = new RoutedEventArgs(SelectionChangedEvent) { Source = PropertiesComboBox };
                RaiseEvent(newEventArgs);
                // Clearing the selection lets the user choose the same item again and get another
                // event, since the combo box never keeps a selected entry.
                PropertiesComboBox.SelectedIndex = -1;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PropertiesComboBox.IsDropDownOpen = true;
        }
    }
}
