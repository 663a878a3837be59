/*
 * Implements the HTTPS clone method on top of a username and password authentication view model.
 * Addresses are checked with the URI validator, and the login and error come straight from the
 * authentication model. Any property change there is re-raised as a change of Authentication,
 * which lets the clone dialog re-check its OK button.
 */
using System.ComponentModel;
using System.Security;
using UiPath.Studio.SourceControl.Shared.ViewModels.Authentication;
using UiPath.Studio.SourceControl.Shared.ViewModels.Interfaces;
using UiPath.Studio.SourceControl.Shared.ViewModels.Validation;
using ILogin = UiPath.Studio.Contracts.ILogin;

namespace UiPath.Studio.Plugin.Git.ViewModels
{
    public class HttpsCloneViewModel : BaseCloneMethodViewModel
    {
        public HttpsCloneViewModel(BasicAuthenticationViewModel authentication)
        {
            Authentication = authentication;
            Authentication.PropertyChanged += OnAuthenticationPropertyChanged;
        }

        public BasicAuthenticationViewModel Authentication { get; }
        public override string Error => Authentication.Error;
        public override IPathValidator UriValidator { get; } = new UriPathValidator();

        public override ILogin GetLogin() => Authentication.Login;

        public override void SetPassword(SecureString password) => Authentication.Password = password;

        private void OnAuthenticationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Authentication));
        }
    }
}
