/*
 * Builds the credentials dialog around one of two login view models, chosen from the login passed
 * in the options. An SSH key file login gets the SSH PEM RSA view model, with the login's values
 * copied into its model. Any other login, or none, gets the basic authentication view model, set
 * up from a user and password login or from a new empty one. The OK command stays disabled while
 * the chosen view model reports an error.
 */
using System;
using System.ComponentModel;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Services.UI;
using UiPath.Studio.SourceControl.Shared.ViewModels.Authentication;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    public class CredentialsDialogModel : DialogViewModelBase, ICredentialsDialogResult
    {
        public CredentialsDialogModel(ICredentialsDialogOptions options,
                                      ICommandFactory commandFactory,
                                      Func<BasicAuthenticationViewModel> basicFactory,
                                      Func<SshPemRsaAuthenticationViewModel> sshPemRsaFactory) : base(commandFactory)
        {
            Title = Resources.CredentialsDialogTitle;
            // Options may be null, so each access is null-conditional; with null options the basic
            // view model is used with an empty login.
            Status = options?.Status;

            if (options?.Login is ISshKeyFileLogin sshKeyFileLogin)
            {
                var sshPemRsaAuthenticationViewModel = sshPemRsaFactory();
                sshPemRsaAuthenticationViewModel.Model.CopyFrom(sshKeyFileLogin);
                LoginViewModel = sshPemRsaAuthenticationViewModel;
            }
            else
            {
                // A login that is neither an SSH key file login nor a user and password login is
                // replaced by a new empty one.
                var userPasswordLogin = options?.Login as UserPasswordLogin ?? new UserPasswordLogin();
                var basicAuthenticationViewModel = basicFactory();
                basicAuthenticationViewModel.InitWith(userPasswordLogin, options?.BasicAuthOptions);
                LoginViewModel = basicAuthenticationViewModel;
            }

            // Every property change on the login view model makes the OK command re-query
            // OkCommand_CanExecute, so its enabled state follows validation.
            LoginViewModel.PropertyChanged += OnLoginViewModelPropertyChanged;
        }

        public string Status { get; }
        public ILogin Login => LoginViewModel.Login;
        public BaseAuthenticationViewModel LoginViewModel { get; }

        protected override bool OkCommand_CanExecute(object parameter)
        {
            var loginViewModelError = LoginViewModel.Error;
            // A non-empty Error disables OK and shows that error as its tooltip.
            if (!string.IsNullOrEmpty(loginViewModelError))
            {
                OkCommandTooltip = loginViewModelError;
                return false;
            }

            return base.OkCommand_CanExecute(parameter);
        }

        private void OnLoginViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OkCommand.RaiseCanExecuteChanged();
        }
    }
}
