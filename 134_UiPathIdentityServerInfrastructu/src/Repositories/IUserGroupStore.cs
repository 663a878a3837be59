/*
 * Async contract for user-group memberships, adding and removing links from either the user side
 * or the group side within a partition.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Infrastructure.Repositories
{
public interface IUserGroupStore
    {
        Task AddUserToGroupsAsync(int partitionId, Guid userId, Guid[] groupIds, CancellationToken ct = default);
        /// <summary>
        /// Takes no partition id, unlike most members here.
        /// </summary>
        Task<bool> IsUserMemberInAllGroupsAsync(Guid userId, Guid[] groupIds, CancellationToken ct = default);
        Task<IList<Guid>> GetGroupsForUserAsync(int partitionId, Guid userId, Guid[] requestedGroupIds = null, CancellationToken ct = default);
        Task RemoveUserFromGroupsAsync(int partitionId, Guid userId, Guid[] groupIds, CancellationToken ct = default);
        /// <summary>
        /// Two overloads: this one takes user ids with no partition, and the next takes a partition
        /// and group ids, so the argument types pick the overload.
        /// </summary>
        Task BulkRemoveUserGroupMembershipsAsync(Guid[] userIds, CancellationToken ct = default);
        Task BulkRemoveUserGroupMembershipsAsync(int partitionId, Guid[] groupIds, CancellationToken ct = default);
        Task AddUsersToGroupAsync(int partitionId, Guid groupId, Guid[] userIds, CancellationToken ct = default);
        Task RemoveUsersFromGroupAsync(int partitionId, Guid groupId, Guid[] userIds, CancellationToken ct = default);
    }
}
