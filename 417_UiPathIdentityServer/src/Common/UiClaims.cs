using System.Collections.Generic;

namespace UiPath.IdentityServer.Common
{
    /// <summary>
    /// Claim types that the identity server issues, and the external id_token claims that it keeps
    /// on the user (external type to stored type).
    /// </summary>
    public static class UiClaims
    {
        public const string PartitionId = "prt_id";

        /// <summary>
        /// Set to "true" on the sessions and tokens of users who hold the Admin role of the host
        /// partition.
        /// </summary>
        public const string HostAdmin = "host_admin";

        public static readonly IReadOnlyDictionary<string, string> ExternalClaimsToPersist = new Dictionary<string, string>
        {
            { Auth0Claims.Picture, Auth0Claims.Picture },
            { Auth0Claims.EmailVerified, Auth0Claims.EmailVerified }
        };
    }
}
