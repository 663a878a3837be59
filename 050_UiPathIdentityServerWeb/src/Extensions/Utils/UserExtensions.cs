/*
 * Reads the prt_id claim as a Guid; a missing claim or a value that does not parse as a Guid both
 * yield null.
 */
using System;
using System.Security.Claims;

namespace UiPath.IdentityServer.Web.Extensions.Utils
{
    public static class UserExtensions
    {
        public static Guid? GetMasterPartitionId(this ClaimsPrincipal user)
        {
            var partitionId = user.FindFirstValue("prt_id");
            if (Guid.TryParse(partitionId, out var result))
            {
                return result;
            }

            return null;
        }
    }
}
