/*
 * Holds the onboarding user, service URL and advanced sign-in flag, raising UserOperationsChanged
 * from every setter so listeners such as SignInViewModel can react.
 */
using System;
using UiPath.Oidc;
using UiPath.Studio.Shell.Oidc.Extensions;
using UiPath.Studio.Shell.LocalizationResources;

namespace UiPath.Studio.Shell.Onboarding.Services
{
    public class OnboardingUserOperationsVM : IOnboardingUserOperationsVM
    {
        private UserInfo? _user;
        private string _serviceUrl;
        private bool _isSignInAdvanced;

        public event EventHandler<EventArgs> UserOperationsChanged;

        public UserInfo? User
        {
            get => _user;
            // No equality check: assigning the same value still raises UserOperationsChanged.
            set
            {
                _user = value;
                UserOperationsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string EmailAddress => User?.EmailAddress;

        /// <summary>
        /// Trimmed copy; null when there is no user or no first name.
        /// </summary>
        public string FirstName => User?.FirstName?.Trim();

        public string LastName => User?.LastName?.Trim();

        /// <summary>
        /// With no user both names are null, which string.Format renders as empty text inside the
        /// localized pattern.
        /// </summary>
        public string FullName => string.Format(strings.UserOperations_FullName, FirstName, LastName);

        public string ShortName => User.GetUserShortName();

        public string ServiceUrl
        {
            get => _serviceUrl;
            set
            {
                _serviceUrl = value;
                UserOperationsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsSignInAdvanced
        {
            get => _isSignInAdvanced;
            set
            {
                _isSignInAdvanced = value;
                UserOperationsChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
