/*
 * Looks up a user's membership among the given group ids.
 */
namespace UiPath.Platform.Rbac.Services;

public interface IRbacIdentityService
{
    Task<IEnumerable<Guid>> GetGroupMembershipAsync(Guid userId, IEnumerable<Guid> groupIds);
}
