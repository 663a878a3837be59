using System.Security;
using UiPath.Studio.Contracts;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.Authentication
{
    /// <summary>
    /// User name with a password, or with a token where the provider says it takes one.
    /// </summary>
    public class BasicAuthenticationViewModel : BaseAuthenticationViewModel
    {
        private string _user;
        private SecureString _password;
        private bool _isTokenMode;

        public string User
        {
            get => _user;
            set
            {
                if (SetIfChanged(value, ref _user))
                {
                    OnPropertyChanged(nameof(Error));
                }
            }
        }

        public SecureString Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Error));
            }
        }

        /// <summary>Null when the provider states no preference; the view then offers both modes.</summary>
        public bool? HasTokenMode { get; private set; }

        public bool IsTokenMode
        {
            get => _isTokenMode;
            set => SetIfChanged(value, ref _isTokenMode);
        }

        public override ILogin Login => new UserPasswordLogin { User = User, Password = Password };

        public override string Error => string.IsNullOrWhiteSpace(User) ? Resources.UserNameRequired : null;

        public void InitWith(IUserPasswordLogin login, IBasicAuthenticationOptions options)
        {
            User = login?.User;
            Password = login?.Password;
            HasTokenMode = options?.HasTokenMode;
            IsTokenMode = HasTokenMode == true;
        }
    }
}
