/*
 * Implements the SSH clone method around an authentication view model for a PEM RSA key. Addresses
 * are checked with the SSH URI validator, the login is the authentication model itself, and a
 * password is passed to the authentication view model's SetPassword. Any change in the
 * authentication view model is re-raised as a change of Authentication, so the clone dialog
 * re-checks its OK button.
 */
using System.ComponentModel;
using System.Security;
using UiPath.Studio.Plugin.Git.Services.Core;
using UiPath.Studio.SourceControl.Shared.ViewModels.Authentication;
using UiPath.Studio.SourceControl.Shared.ViewModels.Interfaces;
using UiPath.Studio.SourceControl.Shared.ViewModels.Validation;
using ILogin = UiPath.Studio.Contracts.ILogin;

namespace UiPath.Studio.Plugin.Git.ViewModels
{
    public class SshCloneViewModel : BaseCloneMethodViewModel
    {
        public SshCloneViewModel(SshPemRsaAuthenticationViewModel authentication)
        {
            Authentication = authentication;
            Authentication.PropertyChanged += OnAuthenticationPropertyChanged;
        }

        public SshPemRsaAuthenticationViewModel Authentication { get; }
        public override string Error => Authentication.Error;
        public override IPathValidator UriValidator { get; } = new SshUriValidator();

        public override ILogin GetLogin() => Authentication.Model;

        public override void SetPassword(SecureString password)
        {
            Authentication.SetPassword(password);
        }

        private void OnAuthenticationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Authentication));
        }
    }
}
