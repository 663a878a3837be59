/*
 * Maps the plugin's login type to the cached-credential kind that the credentials cache stores.
 */
using System;
using Microsoft.VisualStudio.Services.Common;

namespace UiPath.Studio.Plugin.Tfs.Interfaces
{
    public static class LoginTypeExtensions
    {
        public static CachedCredentialsType ToTfsCredentialsType(this LoginType login)
        {
            switch (login)
            {
                // PAT and other credentials are both stored as federated credentials.
                case LoginType.PAT:
                case LoginType.OtherCredentials:
                    return CachedCredentialsType.Federated;
                case LoginType.NTLM:
                    return CachedCredentialsType.Windows;
                default:
                    // Any login type not listed here is rejected, so storing credentials for a new
                    // type fails until it is mapped.
                    throw new NotSupportedException(login.ToString());
            }
        }
    }
}
