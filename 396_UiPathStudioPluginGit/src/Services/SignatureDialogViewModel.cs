/*
 * Collects a user name and email for a signature in a dialog, and enables the dialog's OK command
 * only when both are filled in. Each property setter re-evaluates the OK command whenever its
 * value actually changes.
 */
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Shared.ViewModels;
using UiPath.Studio.App.Desktop.MVVM.Commands;

namespace UiPath.Studio.Plugin.Git.Services
{
    public class SignatureDialogViewModel : DialogViewModelBase, ISignatureDialogResult
    {
        private string _email;
        private string _userName;

        public SignatureDialogViewModel(ICommandFactory commandFactory) : base(commandFactory)
        {
        }

        public string Email
        {
            get => _email;
            set
            {
                if (SetIfChanged(value, ref _email))
                {
                    InvalidateOkCommand();
                }
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                if (SetIfChanged(value, ref _userName))
                {
                    InvalidateOkCommand();
                }
            }
        }

        /// <summary>
        /// OK is blocked while either field is null or empty, so an email without a user name still
        /// keeps OK disabled. Only when both are present does the base class's own condition
        /// decide.
        /// </summary>
        protected override bool OkCommand_CanExecute(object parameter)
        {
            if (string.IsNullOrEmpty(UserName))
            {
                return false;
            }
            if (string.IsNullOrEmpty(Email))
            {
                return false;
            }
            return base.OkCommand_CanExecute(parameter);
        }
    }
}
