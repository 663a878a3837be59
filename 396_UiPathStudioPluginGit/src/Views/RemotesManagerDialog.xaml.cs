/*
 * Remote manager code-behind. Add asks the view model to start a new row. The name box is
 * refocused whenever it is empty, both on load and after each text change.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.Git.ViewModels;

namespace UiPath.Studio.Plugin.Git.Views
{
    public partial class RemotesManagerDialog : BaseWindow
    {
        public RemotesManagerDialog()
        {
            InitializeComponent();
            Loaded += RemotesManagerDialog_Loaded;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as RemotesManagerViewModel;
            vm?.ItemsManager.StartAdd();
        }

        private void RemotesManagerDialog_Loaded(object sender, RoutedEventArgs e)
        {
            FocusNameTextBox();
        }

        /// <summary>
        /// Catches the text becoming empty, for example after the last character is deleted, and
        /// keeps focus in the box.
        /// </summary>
        private void NameTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            FocusNameTextBox();
        }

        private void FocusNameTextBox()
        {
            if (string.IsNullOrEmpty(NameTextBox.Text))
            {
                NameTextBox.Focus();
            }
        }
    }
}
