/*
 * Syncs the PasswordBox for an SSH key passphrase with SshPemRsaAuthenticationViewModel, because
 * WPF cannot data-bind PasswordBox.Password.
 */
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Shared.Extensions;
using UiPath.Studio.SourceControl.Shared.ViewModels.Authentication;

namespace UiPath.Studio.SourceControl.Shared.Views.Authentication
{
    public partial class SshAuthenticationControl : UserControl
    {
        public SshAuthenticationControl()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            PasswordBox.PasswordChanged += OnPasswordChanged;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Reads the passphrase from the view model's Model.PassPhrase and decrypts it, falling
            // back to an empty string.
            PasswordBox.Password = (DataContext as SshPemRsaAuthenticationViewModel)?.Model.PassPhrase?.Decrypt() ?? string.Empty;
            // When a private key path is already filled, focuses the passphrase box and selects
            // its text so it can be retyped.
            if (!string.IsNullOrEmpty(PrivateKeyTextBox.Text))
            {
                PasswordBox.Focus();
                PasswordBox.SelectAll();
            }
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Writes each change through the view model's Passphrase property; with any other
            // DataContext the change is ignored.
            if (DataContext is SshPemRsaAuthenticationViewModel vm)
                vm.Passphrase = PasswordBox.SecurePassword;
        }
    }
}
