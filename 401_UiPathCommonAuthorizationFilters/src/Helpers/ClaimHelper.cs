using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace UiPath.Common.Authorization.Helpers;

public static class ClaimHelper
{
    public const string SubjectClaimType = "sub";
    public const string ScopeClaimType = "scope";
    public const string PartitionClaimType = "partition_id";
    public const string GroupClaimType = "uip_grp";

    /// <summary>
    /// A token issued to a user names its subject; one issued to a client alone doesn't.
    /// </summary>
    public static bool IsUserToken(IEnumerable<Claim> claims)
    {
        return claims?.Any(c => c.Type == SubjectClaimType || c.Type == ClaimTypes.NameIdentifier) == true;
    }

    /// <summary>
    /// The token's scopes, given as one claim each or space-separated in one claim.
    /// </summary>
    public static IEnumerable<string> GetScopes(ClaimsPrincipal user)
    {
        return user?.FindAll(ScopeClaimType).SelectMany(c => c.Value.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
            ?? Enumerable.Empty<string>();
    }
}
