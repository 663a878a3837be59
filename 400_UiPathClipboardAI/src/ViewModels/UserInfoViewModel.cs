/*
 * Exposes the signed-in user's display data. ReloadUserInfo asks the identity provider for user
 * info without forcing a refresh, then either clears the sign-in flags and tooltip or fills all
 * properties. For a signed-in user it also posts a login notification fire-and-forget, once per
 * distinct email. Failures of that post go to telemetry.
 */
using System;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class UserInfoViewModel : BaseViewModel, IUserInfoViewModel
    {
        private readonly IUserIdentityProvider _userIdentityProvider;
        private readonly ISemaHttpClientBuilder _httpClientBuilder;
        private readonly ITelemetryService _telemetryService;

        private string _shortName;
        private bool _hasSignedInUser;
        private bool _hasUnverifiedSignedInUser;
        private string _toolTip;
        /// <summary>
        /// The email last used for the login notification, so repeated reloads for the same user do
        /// not post again.
        /// </summary>
        private string _emailSentForRegistration;
        private string _fullName;
        private string _email;

        public UserInfoViewModel(IUserIdentityProvider userIdentityProvider, ISemaHttpClientBuilder httpClientBuilder,
            ITelemetryService telemetryService)
        {
            _userIdentityProvider = userIdentityProvider;
            _httpClientBuilder = httpClientBuilder;
            _telemetryService = telemetryService;
        }

        public bool HasSignedInUser
        {
            get => _hasSignedInUser;
            private set => SetIfChanged(value, ref _hasSignedInUser); // not UserInfo used to compute due to fact that user might not be verified
        }

        public bool HasUnverifiedSignedInUser
        {
            get => _hasUnverifiedSignedInUser;
            private set => SetIfChanged(value, ref _hasUnverifiedSignedInUser); // not UserInfo used to compute due to fact that user might not be verified
        }

        public string ShortName
        {
            get => _shortName;
            private set => SetIfChanged(value, ref _shortName);
        }
        public string FullName
        {
            get => _fullName;
            private set => SetIfChanged(value, ref _fullName);
        }

        public string Email
        {
            get => _email;
            private set => SetIfChanged(value, ref _email);
        }

        public string ToolTip
        {
            get => _toolTip;
            private set => SetIfChanged(value, ref _toolTip);
        }

        public async Task ReloadUserInfo()
        {
            // A result that is not a UserInfo is treated like no signed-in user.
            var userInfo = await _userIdentityProvider.GetUserInfoAsync(CancellationToken.None, forceRefresh: false) as UserInfo;
            if (userInfo == null)
            {
                // Only the flags and tooltip are reset here. FullName, ShortName and Email keep
                // their previous values.
                HasSignedInUser = false;
                HasUnverifiedSignedInUser = false;
                ToolTip = string.Empty;
            }
            else
            {
                HasSignedInUser = true;
                // Unverified only when the flag is explicitly false. A null flag counts as
                // verified.
                HasUnverifiedSignedInUser = userInfo?.IsEmailVerified == false;
                FullName = userInfo.GetUserFullName();
                ToolTip = HasUnverifiedSignedInUser ? 
                            string.Format(UiPath_ClipboardAI.UserUnverified, FullName) : 
                            string.Format(UiPath_ClipboardAI.UserSignedIn, FullName);
                ShortName = userInfo.GetUserShortName();
                Email = userInfo.Email;

                SendUserForRegistrationAsync(userInfo).DoNotAwait();
            }
        }

        private async Task SendUserForRegistrationAsync(UserInfo user)
        {
            // The email is recorded before the request. A failed post is therefore not retried for
            // that same email.
            if (_emailSentForRegistration == user.Email) return;
            try
            {
                _emailSentForRegistration = user.Email;
                // A transient client is created per notification and disposed after the post.
                using var client = _httpClientBuilder.CreateTransient();
                await client.PostAsync("registration/loginNotification", CancellationToken.None);
            }
            catch (Exception ex)
            {
                // Not awaited by the caller, so errors are reported to telemetry here instead of
                // being rethrown.
                await _telemetryService.SendExceptionAsync(ex);
            }
        }
    }
}
