/*
 * Designer that lets the user pick a System.Environment property name from a combo box and stores
 * it in the activity's Variable argument. The constructor fills the shared name list before
 * building the layout, and a button opens the drop-down.
 */
using System;
using System.Linq;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace UiPath.Core.Activities.Design
{
    public partial class GetEnvironmentVariableDesigner : System.Activities.Presentation.ActivityDesigner
    {
        /// <summary>
        /// Static, so all designer instances share one list, which each constructor replaces.
        /// </summary>
        public static List<string> Properties { get; set; }

        public GetEnvironmentVariableDesigner()
        {
            // Reflection returns every public property of Environment, for example "MachineName"
            // and "UserName".
            Properties = typeof(System.Environment).GetProperties().Select(x => x.Name).ToList();
            InitializeComponent();
        }

        private void PropertiesComboBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Read from the event's original source.
            var val = (e.OriginalSource as ComboBox).SelectedValue;
            if (null != val)
            {
                // Selecting "MachineName" stores an InArgument<string> holding the literal
                // "MachineName".
                this.ModelItem.Properties["Variable"].SetValue(new InArgument<string>(val.ToString()));
            }
            else
            {
                // No selection clears the argument.
                this.ModelItem.Properties["Variable"].SetValue(null);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PropertiesComboBox.IsDropDownOpen = true;
        }
    }
}
