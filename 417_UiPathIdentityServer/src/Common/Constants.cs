using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.IdentityServer.Common
{
    /// <summary>
    /// The built-in groups that every partition gets, with their fixed ids and display names.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The Auth0 identity provider: the query parameters of a return URL that are handed on to
        /// its challenge (passwordless login loses them otherwise).
        /// </summary>
        public static class Auth0Idp
        {
            public static readonly string[] ChallengeParameters = { "connection", "login_hint", "screen_hint", "prompt" };
        }

        public enum WellKnownGroups
        {
            Everyone,
            PartitionAdministrator,
            AutomationUsers,
            AutomationDevelopers
        }

        public static readonly IReadOnlyDictionary<WellKnownGroups, Guid> WellKnownGroupIds = new Dictionary<WellKnownGroups, Guid>
        {
            [WellKnownGroups.Everyone] = new Guid("fb101a74-d9c2-4c3f-941a-1332937fc36e"),
            [WellKnownGroups.PartitionAdministrator] = new Guid("b5627b2f-2f8e-40f8-bce3-99957ef66e6b"),
            [WellKnownGroups.AutomationUsers] = new Guid("f5c09edd-ccf0-4d11-b632-a7bb13852f6f"),
            [WellKnownGroups.AutomationDevelopers] = new Guid("fd75cc3b-ec11-46fb-b155-f728cb83c28f"),
        };

        public static readonly IReadOnlyDictionary<WellKnownGroups, string> WellKnownGroupNames = new Dictionary<WellKnownGroups, string>
        {
            [WellKnownGroups.Everyone] = Resource.GroupName_Everyone,
            [WellKnownGroups.PartitionAdministrator] = Resource.GroupName_Administrators,
            [WellKnownGroups.AutomationUsers] = Resource.GroupName_AutomationUsers,
            [WellKnownGroups.AutomationDevelopers] = Resource.GroupName_AutomationDevelopers,
        };

        public static readonly ISet<Guid> WellKnownGroupIdsSet = new HashSet<Guid>(WellKnownGroupIds.Values);

        /// <summary>
        /// What a partition merge may do after comparing the users of the two organizations.
        /// </summary>
        public enum CheckUserConflictResult
        {
            Continue,
            LetCustomerStopOrContinue,
            BlockByConflict
        }
    }
}
