/*
 * Maps a directory identity type and its source to the identity type used for users here.
 */
using System;
using DirectoryUserType = UiPath.Platform.Rbac.Enums.IdentityObjectType;

namespace UiPath.TestManagementHub.UserManagement.Abstractions.Extensions
{
    public static class UserManagementExtensions
    {
        private const string Local = "local";


        /// <summary>
        /// A null or blank source gives null. Groups become LocalGroup when the source is "local",
        /// ignoring letter case, and DirectoryGroup otherwise; every other type becomes User or
        /// DirectoryUser by the same test. For example, DirectoryUser with source "Local" yields
        /// User.
        /// </summary>
        public static Platform.Rbac.Enums.IdentityObjectType? ToTmUserType(this DirectoryUserType objectType, string directorySource)
        {
            if (string.IsNullOrWhiteSpace(directorySource))
                return null;

            return objectType switch
            {
                DirectoryUserType.LocalGroup or DirectoryUserType.DirectoryGroup
                    => directorySource.ToLower() == Local ? UiPath.Platform.Rbac.Enums.IdentityObjectType.LocalGroup : UiPath.Platform.Rbac.Enums.IdentityObjectType.DirectoryGroup,
                _ => directorySource.ToLower() == Local ? UiPath.Platform.Rbac.Enums.IdentityObjectType.User : UiPath.Platform.Rbac.Enums.IdentityObjectType.DirectoryUser
            };
        }
    }
}
