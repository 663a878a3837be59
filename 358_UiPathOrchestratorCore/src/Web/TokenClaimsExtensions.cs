using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;

namespace UiPath.Orchestrator.Core.Web
{
    /// <summary>
    /// Reading the identity server's access tokens: a tenant's token names its partition in
    /// "prt_id"; a user's token (with a subject) that names no partition is the host's, as host
    /// users belong to no tenant.
    /// </summary>
    public static class TokenClaimsExtensions
    {
        public const string PartitionIdClaim = "prt_id";
        public const string SubjectClaim = "sub";

        public static bool IsHostTenant(this IEnumerable<Claim> claims)
        {
            var list = claims?.ToList() ?? new List<Claim>();
            return list.Any(c => c.Type == SubjectClaim) && !list.Any(c => c.Type == PartitionIdClaim);
        }

        /// <summary>
        /// The first value of the claim; false (and null) when the token has none.
        /// </summary>
        public static bool TryGetClaim(this JwtSecurityToken token, string claimType, out string value)
        {
            value = token.Claims.FirstOrDefault(c => c.Type == claimType)?.Value;
            return value != null;
        }
    }
}
