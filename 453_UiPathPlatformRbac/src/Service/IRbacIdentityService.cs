/*
 * Asks for a user's group membership among the given group ids, returning Guids asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Platform.Rbac.Service
{
    public interface IRbacIdentityService
    {
        Task<IEnumerable<Guid>> GetGroupMembershipAsync(Guid userId, IEnumerable<Guid> groupIds);
    }
}
