/*
 * Connects a WPF PasswordBox, whose Password cannot be data-bound, to the SecureString password
 * held by BasicAuthenticationViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Shared.Extensions;
using UiPath.Studio.SourceControl.Shared.ViewModels.Authentication;

namespace UiPath.Studio.SourceControl.Shared.Views.Authentication
{
    public partial class BasicAuthenticationControl : UserControl
    {
        public BasicAuthenticationControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            PasswordBox.PasswordChanged += OnPasswordChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Fills the box from the view model's decrypted password, or leaves it empty when
            // there is none.
            PasswordBox.Password = (DataContext as BasicAuthenticationViewModel)?.Password?.Decrypt() ?? string.Empty;
            // When a user name is already present, focuses the password box and selects its text,
            // so typing replaces it.
            if (!string.IsNullOrEmpty(UserTextBox.Text))
            {
                PasswordBox.Focus();
                PasswordBox.SelectAll();
            }
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Pushes every edit back as a SecureString; with any other DataContext the edit is
            // ignored.
            if (DataContext is BasicAuthenticationViewModel vm)
                vm.Password = (sender as PasswordBox).SecurePassword;
        }
    }
}
