using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using UiPath.Common.Authorization.Abstractions;
using UiPath.Common.Authorization.Helpers;

namespace UiPath.Common.Authorization.Handlers;

/// <summary>
/// The groups that the identity service put in the user's token, one claim each.
/// </summary>
public class ClaimsGroupMembershipService : IGroupMembershipService
{
    public Task<IReadOnlyCollection<string>> GetGroupIdsAsync(ClaimsPrincipal user)
    {
        IReadOnlyCollection<string> groups = user?.FindAll(ClaimHelper.GroupClaimType).Select(c => c.Value).ToList() ?? new List<string>();
        return Task.FromResult(groups);
    }
}
