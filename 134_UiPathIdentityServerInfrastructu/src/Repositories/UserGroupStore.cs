/*
 * Keeps user-to-group membership rows (UserGroup entities) through an EF Core
 * ApplicationDbContext, scoped by partition id. The add methods first read the existing
 * memberships and insert only the missing pairs. The remove methods load the matching rows and
 * delete them in a single SaveChangesAsync call. The read methods return group ids or answer a
 * membership check. Each write method returns early on a null or empty id array. Update failures
 * are rethrown as ConflictException with a create or delete message.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Resources.Server;
using IdentityServer4.Extensions;

namespace UiPath.IdentityServer.Infrastructure.Repositories
{
    public class UserGroupStore : IUserGroupStore
    {
        private readonly ApplicationDbContext _dbContext;

        public UserGroupStore(ApplicationDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task AddUserToGroupsAsync(int partitionId, Guid userId, Guid[] groupIds, CancellationToken ct = default)
        {
            if (groupIds.IsNullOrEmpty()) return;
            try
            {
                // Existing group ids for this user in this partition are loaded so that asking for
                // a membership the user already has is a no-op instead of a second insert.
                var existingGroups = await _dbContext.UserGroups
                    .Where(ug => ug.UserId == userId && ug.PartitionId == partitionId)
                    .Select(ug => ug.GroupId)
                    .ToListAsync(ct);

                // Except already gives set semantics, so duplicates in the request collapse. For
                // example, groupIds [A, B, A] with existing [B] yields only A. The sequence is
                // lazy and is enumerated by AddRangeAsync.
                var entities = groupIds.Except(existingGroups).Distinct().Select(groupId => new UserGroup()
                {
                    GroupId     = groupId,
                    UserId      = userId,
                    PartitionId = partitionId
                });

                await _dbContext.UserGroups.AddRangeAsync(entities, ct);
                await _dbContext.SaveChangesAsync(ct);
            }
            catch (InvalidOperationException ioe)
            {
                // Only the add methods map InvalidOperationException as well as DbUpdateException
                // to ConflictException; both surface the same create-error message, with the
                // original exception kept as the inner one.
                throw new ConflictException(Resource.GroupMembershipCreateError, ioe);
            }
            catch (DbUpdateException ue)
            {
                throw new ConflictException(Resource.GroupMembershipCreateError, ue);
            }
        }

        public async Task AddUsersToGroupAsync(int partitionId, Guid groupId, Guid[] userIds, CancellationToken ct = default)
        {
            if (userIds.IsNullOrEmpty()) return;
            try
            {
                // Mirrors AddUserToGroupsAsync with the roles swapped: one group, many users.
                // Users already in the group within this partition are skipped.
                var existingUsers = await _dbContext.UserGroups
                    .Where(ug => ug.GroupId == groupId && ug.PartitionId == partitionId)
                    .Select(ug => ug.UserId)
                    .ToListAsync(ct);

                // Except drops the users who are already members and also removes repeats within
                // userIds. For example, [U1, U2, U1] with existing [U2] inserts one row, for U1.
                var entities = userIds.Except(existingUsers).Select(userId => new UserGroup()
                {
                    GroupId     = groupId,
                    UserId      = userId,
                    PartitionId = partitionId
                });

                await _dbContext.UserGroups.AddRangeAsync(entities, ct);
                await _dbContext.SaveChangesAsync(ct);
            }
            catch (InvalidOperationException ioe)
            {
                throw new ConflictException(Resource.GroupMembershipCreateError, ioe);
            }
            catch (DbUpdateException ue)
            {
                throw new ConflictException(Resource.GroupMembershipCreateError, ue);
            }
        }

        public async Task<IList<Guid>> GetGroupsForUserAsync(
            int           partitionId,
            Guid          userId,
            Guid[]        requestedGroupIds = null,
            CancellationToken ct                = default)
        {
            // Null and empty mean different things here. Null returns every group of the user in
            // the partition. An empty array builds an empty set, so no row passes the filter and
            // an empty list comes back.
            if (requestedGroupIds != null)
            {
                var groupSet = new HashSet<Guid>(requestedGroupIds);
                return await _dbContext.UserGroups.Where(g => g.UserId == userId &&
                                                              g.PartitionId == partitionId)
                              .Where(g => groupSet.Contains(g.GroupId))
                              .Select(g => g.GroupId)
                              .ToListAsync(ct);
            }

            return await _dbContext.UserGroups.Where(g => g.UserId == userId &&
                                                          g.PartitionId == partitionId)
                                   .Select(g => g.GroupId)
                                   .ToListAsync(ct);
        }

        /// <summary>
        /// The partition is not a parameter here; it is read from the user's MasterPartitionId.
        /// Null groupIds throws from the HashSet constructor.
        /// </summary>
        public async Task<bool> IsUserMemberInAllGroupsAsync(Guid userId, Guid[] groupIds, CancellationToken ct = default)
        {
            var groupSet      = new HashSet<Guid>(groupIds);
            var user          = await _dbContext.Users.Where(u => u.Id == userId).SingleOrDefaultAsync();
            var partitionId   = user?.MasterPartitionId;
            // An unknown user, or a user with no master partition, is reported as not a member.
            if (!partitionId.HasValue)
                return false;
            var groupsForUser = await _dbContext.UserGroups
                                                .Where(g => g.UserId == userId && 
                                                            g.PartitionId == partitionId && 
                                                            groupSet.Contains(g.GroupId))
                                                .CountAsync(ct);
            // Matching rows are compared with the distinct count of requested ids. For example,
            // groupIds [A, A, B] gives a set count of 2, so membership in A and B returns true. An
            // empty groupIds returns true for any user that has a partition.
            return groupsForUser == groupSet.Count;
        }

        public async Task RemoveUserFromGroupsAsync(int partitionId, Guid userId, Guid[] groupIds,
            CancellationToken ct = default)
        {
            if (groupIds.IsNullOrEmpty()) return;
            try
            {
                // Contains on the array is translated by EF Core into a database filter. Requested
                // groups the user does not belong to are simply absent, and an empty result leaves
                // nothing to delete.
                var entities = await _dbContext.UserGroups.Where(g => g.UserId == userId && 
                                                                    g.PartitionId == partitionId &&
                                                                    groupIds.Contains(g.GroupId))
                                                 .ToListAsync(ct);

                _dbContext.UserGroups.RemoveRange(entities);
                await _dbContext.SaveChangesAsync(ct);
            }
            catch (DbUpdateException ue)
            {
                throw new ConflictException(Resource.GroupMembershipDeleteError, ue);
            }
        }

        /// <summary>
        /// This overload ignores partitions and deletes every membership row of the given users,
        /// whatever group or partition it belongs to.
        /// </summary>
        public async Task BulkRemoveUserGroupMembershipsAsync(Guid[] userIds, CancellationToken ct = default)
        {
            if (userIds.IsNullOrEmpty()) return;
            try
            {
                var entities =
                    await _dbContext.UserGroups.Where(g => userIds.Contains(g.UserId)).ToListAsync(ct);

                _dbContext.UserGroups.RemoveRange(entities);
                await _dbContext.SaveChangesAsync(ct);
            }
            catch (DbUpdateException ue)
            {
                throw new ConflictException(Resource.GroupMembershipDeleteError, ue);
            }
        }

        public async Task RemoveUsersFromGroupAsync(int partitionId, Guid groupId, Guid[] userIds, CancellationToken ct = default)
        {
            if (userIds.IsNullOrEmpty()) return;
            try
            {
                // Only rows for this group and partition whose user is in userIds are removed;
                // unknown users are ignored.
                var entities = await _dbContext.UserGroups.Where(ug => ug.GroupId == groupId && 
                                                                            ug.PartitionId == partitionId &&
                                                                            userIds.Contains(ug.UserId))
                                                   .ToListAsync(ct);

                _dbContext.UserGroups.RemoveRange(entities);
                await _dbContext.SaveChangesAsync(ct);
            }
            catch (DbUpdateException ue)
            {
                throw new ConflictException(Resource.GroupMembershipDeleteError, ue);
            }
        }

        /// <summary>
        /// This overload removes all members of the given groups within one partition, regardless
        /// of user.
        /// </summary>
        public async Task BulkRemoveUserGroupMembershipsAsync(int partitionId, Guid[] groupIds,
                                                              CancellationToken ct = default)
        {
            if (groupIds.IsNullOrEmpty()) return;
            try
            {
                var entities =
                    await _dbContext.UserGroups.Where(ug => ug.PartitionId == partitionId && 
                                                            groupIds.Contains(ug.GroupId))
                                    .ToListAsync(ct);

                _dbContext.UserGroups.RemoveRange(entities);
                await _dbContext.SaveChangesAsync(ct);
            }
            catch (DbUpdateException ue)
            {
                throw new ConflictException(Resource.GroupMembershipDeleteError, ue);
            }
        }
    }
}
