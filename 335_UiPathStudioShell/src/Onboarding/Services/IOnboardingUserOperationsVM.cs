/*
 * Sign-in state shared between onboarding pages: user, service URL, advanced flag, plus a change
 * event.
 */
using System;
using UiPath.Oidc;

namespace UiPath.Studio.Shell.Onboarding.Services
{
    public interface IOnboardingUserOperationsVM
    {
        event EventHandler<EventArgs> UserOperationsChanged;

        UserInfo? User { get; set; }

        string ServiceUrl { get; set; }

        bool IsSignInAdvanced { get; set; }
    }
}
