/*
 * Checks whether the online-services user is logged in and, if not, offers the getting-started
 * sign-in dialog.
 */
using UiPath.Studio.Contracts.GettingStarted;
using UiPath.Studio.OnlineServices.Services;

namespace UiPath.Studio.Shell.Utilities
{
    public static class AuthenticationUtils
    {
        public static bool UserIsSignedIn(IUserOperationsService userOperationService)
        {
            var userInfo = userOperationService.UserInfoWrapper;
            return userInfo != null && userInfo.State == UiPath.Studio.OnlineServices.Services.UserInfoState.LoggedIn;
        }

        public static bool EnsureUserSignedIn(IUserOperationsService userOperationService, IGettingStartedWizard gettingStartedWizard)
        {
            if (!UserIsSignedIn(userOperationService))
                return gettingStartedWizard.ShowSignInDialog(false).GetValueOrDefault();
            
            return true;
        }
    }
}
