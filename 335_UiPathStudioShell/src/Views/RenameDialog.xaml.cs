/*
 * Code-behind for the rename dialog. It binds the given view model, focuses the name box on load
 * and selects its text so typing replaces it, and sets a true dialog result when the button is
 * clicked.
 */
using UiPath.Studio.Shell.ViewModels;
using System.Windows;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Shell.Views;

/// <summary>
/// Interaction logic for RenameDialog.xaml
/// </summary>
public partial class RenameDialog
{
    public RenameDialog(RenameDialogViewModel model)
    {
        InitializeComponent();
        DataContext = model;
    }

    private void RenameDialog_Loaded(object sender, RoutedEventArgs e)
    {
        ItemNameTextBox.Focus();
        ItemNameTextBox.SelectAll();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }
}
