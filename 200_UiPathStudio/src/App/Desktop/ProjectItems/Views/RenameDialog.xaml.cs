using System.Windows;

namespace UiPath.Studio.App.Desktop.ProjectItems.Views
{
    /// <summary>
    /// Asks for a new name; its data context is a <see cref="UiPath.Studio.App.Desktop.ViewModels.RenameDialogViewModel"/>,
    /// whose rules keep OK disabled while the name is invalid.
    /// </summary>
    public partial class RenameDialog
    {
        public RenameDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selecting the whole current name lets typing replace it at once.
        /// </summary>
        private void RenameDialog_Loaded(object sender, RoutedEventArgs e)
        {
            ItemNameTextBox.Focus();
            ItemNameTextBox.SelectAll();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog as accepted.
            DialogResult = true;
        }
    }
}
