/*
 * Clone dialog code-behind. Ticking the authentication box focuses the first text box inside the
 * authentication control, and unticking returns focus to the repository box. A window behavior,
 * attached through the generic base class, hands the password box's SecurePassword to the view
 * model on close, before base close handling runs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using UiPath.Studio.App.Desktop.Extensions;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.Git.ViewModels;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Git.Views
{
    public partial class CloneDialog : BaseCloneDialog
    {
        public CloneDialog()
        {
            InitializeComponent();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Queued at background priority so the search runs after pending layout work. If no
            // TextBox is found, nothing gets focus.
            Dispatcher.BeginInvoke(new Action(() => AuthenticationControl.GetFirstChildOfType<TextBox>()?.Focus()), DispatcherPriority.Background);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            RepositoryTextBox.Focus();
        }
    }

    public class BaseCloneDialog : BaseWindow<CloneDialogWindowBehavior>
    {
    }

    public class CloneDialogWindowBehavior : BaseWindowBehavior
    {
        protected override void Vm_OnClose(object sender, bool? dialogResult)
        {
            if (Window.DataContext is CloneDialogViewModel vm && Window is CloneDialog dialog)
            {
                var pwdBox = dialog.AuthenticationControl.GetFirstChildOfType<PasswordBox>();
                if (pwdBox != null)
                {
                    vm.SetPassword(pwdBox.SecurePassword);
                }
            }

            // Runs after the password hand-off whatever the window or DataContext type.
            base.Vm_OnClose(sender, dialogResult);
        }
    }
}
