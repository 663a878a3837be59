/*
 * Moves keyboard focus with the check box: checking it focuses AuthControl, and unchecking it
 * focuses RepositoryTextBox.
 */
using System.Windows;

namespace UiPath.Studio.SourceControl.Shared.Views
{
    public partial class CheckOutDialog
    {
        public CheckOutDialog() => InitializeComponent();

        private void CheckBox_Checked(object sender, RoutedEventArgs e) => AuthControl.Focus();
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e) => RepositoryTextBox.Focus();
    }
}
