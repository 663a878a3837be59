/*
 * Keeps the special-keys combo box from keeping its heading entry selected. The constructor only
 * builds the XAML layout.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Toolbox;
using System.Activities.Statements;
using System.Windows;
using System.Windows.Controls;
using UiPath.Core;
using UiPath.Core.Activities;
using UiPath.Core.Activities.Design;
using UiPath.Core.Activities.Design.Helpers;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities.Design
{
    public partial class KeyTriggerDesigner
    {
        public KeyTriggerDesigner()
        {
            InitializeComponent();
        }

        private void SpecialKeysCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking the ComboBoxItem whose content reads Special keys resets the selection to
            // -1. That reset raises this event again with no added items, and the Count check ends
            // it there.
            if (e.AddedItems.Count > 0 && (e.AddedItems[0] as ComboBoxItem).Content.ToString() == "Special keys")
            {
                SpecialKeysCombo.SelectedIndex = -1;
            }
        }
    }
}
