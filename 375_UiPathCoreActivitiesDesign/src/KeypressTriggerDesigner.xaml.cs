/*
 * Stops the special-keys combo box from holding its heading entry as a selection. Otherwise it
 * only loads the XAML layout.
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
    public partial class KeypressTriggerDesigner
    {
        public KeypressTriggerDesigner()
        {
            InitializeComponent();
        }

        private void SpecialKeysCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // If the added item's content is Special keys, the selection is cleared. The second
            // event raised by clearing has AddedItems empty, so the Count guard stops any loop.
            if (e.AddedItems.Count > 0 && (e.AddedItems[0] as ComboBoxItem).Content.ToString() == "Special keys")
            {
                SpecialKeysCombo.SelectedIndex = -1;
            }
        }
    }
}
