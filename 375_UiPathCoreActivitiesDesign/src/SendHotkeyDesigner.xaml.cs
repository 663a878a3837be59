/*
 * Keeps the activity's SpecialKey flag in step with the hotkey combo box. The flag is true only
 * while a real list entry is selected. Picking the "Special keys" header or typing text that
 * differs from the selection clears both the selection and the flag.
 */
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    public partial class SendHotkeyDesigner
    {
        public SendHotkeyDesigner()
            : base()
        {
            InitializeComponent();
        }

        private void SpecialKeysCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with no added items, so that
            // call does nothing.
            if (e.AddedItems.Count != 0)
            {
                if ((e.AddedItems[0] as ComboBoxItem).Content.ToString() == "Special keys")
                {
                    this.SpecialKeysCombo.SelectedIndex = -1;
                    this.ModelItem.Properties["SpecialKey"].SetValue(false);
                    return;
                }

                this.ModelItem.Properties["SpecialKey"].SetValue(true);
            }
        }

        /// <summary>
        /// Runs on typed text. Once the text no longer equals the selected entry's content, it is
        /// free text rather than a listed key.
        /// </summary>
        private void ComboBox_TextChanged(object sender, RoutedEventArgs e)
        {
            if (this.SpecialKeysCombo.SelectedIndex >= 0 &&
                string.Compare((this.SpecialKeysCombo.SelectedItem as ComboBoxItem).Content.ToString(), this.SpecialKeysCombo.Text) != 0)
            {
                this.SpecialKeysCombo.SelectedIndex = -1;
                this.ModelItem.Properties["SpecialKey"].SetValue(false);
            }
        }
    }
}
