/*
 * Branch manager window code-behind. On load, focus goes to the name box if it is empty. Add
 * focuses that box and then asks the view model to start a new row.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.Git.Branches.Models;
using UiPath.Studio.Plugin.Git.ViewModels;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.Git.Views
{
    public partial class BranchesManagerDialog : BaseWindow
    {
        public BranchesManagerDialog()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // Focus moves even when the DataContext is not a BranchesManagerViewModel; in that
            // case no row is started.
            NameTextBox.Focus();
            var vm = DataContext as BranchesManagerViewModel;

            vm?.ItemsManager.StartAdd();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(NameTextBox.Text))
            {
                NameTextBox.Focus();
            }
        }
    }
}
