/*
 * Code-behind for the new project window. On load it focuses the name box and selects its text, so
 * typing replaces the text. The button click sets DialogResult to true, which ends a modal WPF
 * dialog with that result.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Solutions.ViewModels;

namespace UiPath.Studio.Solutions.Views
{
    [ExcludeFromCodeCoverage]
    public partial class NewProjectDialog : BaseWindow
    {
        public NewProjectDialog()
        {
            this.InitializeComponent();
        }

        private void NewProjectDialog_Loaded(object sender, RoutedEventArgs e)
        {
            this.ItemNameTextBox.Focus();
            this.ItemNameTextBox.SelectAll();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
