/*
 * Wraps an identity sign-in result and an optional identity error, null by default, into a
 * UiSignInResult.
 */
using Microsoft.AspNetCore.Identity;
using UiPath.IdentityServer.MultiTenant.Models;

namespace UiPath.IdentityServer.Application.ExtensionMethods
{
    public static class SignInResultExtensionMethods
    {
        public static UiSignInResult ToUiSignInResult(this SignInResult result,IdentityError error = null){
            return new UiSignInResult(result, error);
        }
    }
}
