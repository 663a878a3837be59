using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;

namespace UiPath.Common.Authorization.Abstractions;

/// <summary>
/// The groups that a user belongs to; the host registers the directory's implementation.
/// </summary>
public interface IGroupMembershipService
{
    Task<IReadOnlyCollection<string>> GetGroupIdsAsync(ClaimsPrincipal user);
}
