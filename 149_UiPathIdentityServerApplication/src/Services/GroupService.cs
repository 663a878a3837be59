/*
 * Manages groups inside a partition. Reads go straight to the group store. Create, update and
 * delete first run validation, then change group rows and user memberships inside one database
 * transaction on the shared application context. Validation rejects empty or built-in group ids,
 * blank or over-long names, server-managed fields set by the caller, duplicate ids or names, and
 * member lists with empty, repeated or out-of-partition user ids. Create and update re-read the
 * group after commit, and built-in groups are seeded per partition from the well-known id and name
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Common;
using static UiPath.IdentityServer.Common.Constants;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Infrastructure.Repositories;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.IdentityServer.Application.Services
{
    public class GroupService : IGroupService
    {
        private readonly ILogger _logger;
        private readonly ApplicationDbContext _applicationDbContext;
        private readonly IUserGroupStore _userGroupStore;
        private readonly IGroupStore _groupStore;
        /// <summary>
        /// Used only to check that every user id being added belongs to the group's partition.
        /// </summary>
        private readonly IUserPartitionService _userPartitionsStore;

        public GroupService(
            ApplicationDbContext applicationDbContext,
            ILogger<GroupService> logger,
            IUserGroupStore userGroupStore,
            IGroupStore groupStore,
            IUserPartitionService userPartitionsStore)
        {
            _logger = logger;
            _applicationDbContext = applicationDbContext;
            _userGroupStore = userGroupStore;
            _groupStore = groupStore;
            _userPartitionsStore = userPartitionsStore;
        }

        public async Task<IEnumerable<Group>> GetGroupsAsync(int partitionId, ISet<Guid> groupIds = null)
        {
            // Loads every group of the partition and filters in memory, so the store query is the
            // same whether or not ids are given; a null set returns all groups and an empty set
            // returns none.
            var all = await _groupStore.GetGroupsAsync(
                partitionId: partitionId,
                ct: CancellationTokenProvider.Current);

            if (groupIds == null)
            {
                _logger.LogDebug($@"Getting groups from partition {partitionId}");
                return all;
            }
            else
            {
                // Only the first ten requested ids are written, which keeps the log line bounded
                // for large sets.
                _logger.LogDebug($@"Getting groups from partition {partitionId} and groups (top 10 logged) {string.Join(", ", groupIds.Take(10))}");
                return all.Where(g => groupIds.Contains(g.Id));
            }
        }

        public Task<IEnumerable<Group>> SearchAsync(int partitionId, string startsWith, int skip, int take)
        {
            _logger.LogDebug($@"Searching groups in partition {partitionId} with names starting with {startsWith}");
            return _groupStore.SearchByNameAsync(partitionId, startsWith, skip, take, CancellationTokenProvider.Current);
        }

        public Task<Group> GetGroupByNameAsync(int partitionId, string groupName)
        {
            _logger.LogDebug($@"Getting group with name {groupName} from partition {partitionId}");
            return _groupStore.GetByNameAsync(partitionId, groupName, CancellationTokenProvider.Current);
        }

        public Task<Group> GetAsync(int partitionId, Guid groupId)
        {
            _logger.LogDebug($@"Getting group with Id {groupId} from partition {partitionId}");
            return _groupStore.GetAsync(partitionId, groupId, CancellationTokenProvider.Current);
        }

        public async Task<Group> CreateAsync(Group newGroup, Guid[] DirectoryUserMemberIDs = null)
        {
            // Validation runs before the transaction opens, so a rejected request touches nothing;
            // it also queries the store for a duplicate id and name.
            await ValidateGroupCreateAsync(newGroup, DirectoryUserMemberIDs);

            _logger.LogDebug($@"Creating new group with Id {newGroup.Id} in partition {newGroup.PartitionId}");
            // The group row and its memberships are written in one transaction; if either store
            // call throws, the using block disposes the transaction uncommitted and EF Core rolls
            // both back.
            using (IDbContextTransaction transaction = _applicationDbContext.Database.BeginTransaction())
            {
                await _groupStore.CreateAsync(newGroup, CancellationTokenProvider.Current);
                await _userGroupStore.AddUsersToGroupAsync(newGroup.PartitionId, newGroup.Id, DirectoryUserMemberIDs, CancellationTokenProvider.Current);
                await transaction.CommitAsync(CancellationTokenProvider.Current);

                _logger.LogInformation($@"New group with Id {newGroup.Id} created in partition {newGroup.PartitionId}");
            }
            // Re-read after commit so the caller gets the group as stored rather than the instance
            // it passed in.
            return await _groupStore.GetAsync(newGroup.PartitionId, newGroup.Id, CancellationTokenProvider.Current);
        }

        public async Task<Group> UpdateAsync(Group changedGroup, Guid[] DirectoryUserIDsToAdd = null, Guid[] DirectoryUserIDsToRemove = null)
        {
            await ValidateGroupUpdateAsync(changedGroup, DirectoryUserIDsToAdd, DirectoryUserIDsToRemove);

            _logger.LogDebug($@"Updating group with Id {changedGroup.Id} in partition {changedGroup.PartitionId}");
            using (IDbContextTransaction transaction = _applicationDbContext.Database.BeginTransaction())
            {
                await _groupStore.UpdateAsync(changedGroup, CancellationTokenProvider.Current);
                // Adds run before removals; validation has already refused any id present in both
                // lists, so this order cannot cancel a change.
                await _userGroupStore.AddUsersToGroupAsync(changedGroup.PartitionId, changedGroup.Id, DirectoryUserIDsToAdd, CancellationTokenProvider.Current);
                await _userGroupStore.RemoveUsersFromGroupAsync(changedGroup.PartitionId, changedGroup.Id, DirectoryUserIDsToRemove, CancellationTokenProvider.Current);
                await transaction.CommitAsync(CancellationTokenProvider.Current);

                _logger.LogInformation($@"Group with Id {changedGroup.Id} updated in partition {changedGroup.PartitionId}");
            }
            return await _groupStore.GetAsync(changedGroup.PartitionId, changedGroup.Id, CancellationTokenProvider.Current);
        }

        public async Task DeleteAsync(int partitionId, Guid groupId)
        {
            _logger.LogDebug($@"Deleting group with Id {groupId} from partition {partitionId}");
            // Rejects an empty id and every built-in group id, so built-in groups cannot be
            // deleted through this method.
            ValidateWellKnownGroupIds(new[] { groupId });
            using (IDbContextTransaction transaction = _applicationDbContext.Database.BeginTransaction())
            {
                // Memberships are cleared before the group row is deleted, both inside the
                // transaction, so either both go or neither does.
                await _userGroupStore.BulkRemoveUserGroupMembershipsAsync(partitionId, new[] { groupId }, CancellationTokenProvider.Current);
                await _groupStore.DeleteAsync(partitionId, groupId, CancellationTokenProvider.Current);
                await transaction.CommitAsync(CancellationTokenProvider.Current);

                _logger.LogInformation($@"Group with Id {groupId} was deleted from partition {partitionId}");
            }
        }

        public async Task BulkDeleteAsync(int partitionId, Guid[] groupIDs)
        {
            _logger.LogDebug($@"Bulk deleting groups from partition {partitionId}");

            // A null array throws from LINQ inside validation; an empty array passes, and the
            // store calls then receive no ids.
            ValidateWellKnownGroupIds(groupIDs);

            using (IDbContextTransaction transaction = _applicationDbContext.Database.BeginTransaction())
            {
                await _userGroupStore.BulkRemoveUserGroupMembershipsAsync(partitionId, groupIDs, CancellationTokenProvider.Current);
                await _groupStore.BulkDeleteAsync(partitionId, groupIDs, CancellationTokenProvider.Current);
                await transaction.CommitAsync(CancellationTokenProvider.Current);

                _logger.LogInformation($@"Groups were bulk deleted from partition {partitionId}");
            }
        }

        public Task CreateBuiltInGroupsAsync(int partitionId)
        {
            // Builds one group per key of the well-known id table and takes its name from the name
            // table by the same key, so each key must exist in both; the Select is lazy, so the
            // timestamps are taken when the store enumerates the groups.
            return _groupStore.BulkCreateAsync(
                partitionId: partitionId,
                groups: WellKnownGroupIds.Keys.Select(k => new Group
                {
                    Id = WellKnownGroupIds[k],
                    Name = WellKnownGroupNames[k],
                    PartitionId = partitionId,
                    IsDeleted = false,
                    CreationTime = DateTime.UtcNow,
                    LastModificationTime = DateTime.UtcNow
                }),
                CancellationTokenProvider.Current);
        }

        /// <summary>
        /// Checks run cheapest first: null, id, name shape and caller-set fields are checked in
        /// memory before the two store lookups and the partition check on members.
        /// </summary>
        private async Task ValidateGroupCreateAsync(Group group, Guid[] directoryUserMemberIDs)
        {
            if (group is null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            ValidateWellKnownGroupIds(new[] { group.Id });

            if (string.IsNullOrWhiteSpace(group.Name))
            {
                throw new ConflictException(Resource.GroupInvalidName);
            }

            // A 256-character name passes and one of 257 fails; Name is non-null here because the
            // blank check above has already thrown.
            if (group.Name?.Length > 256)
            {
                throw new ConflictException(Resource.GroupNameTooLong);
            }

            // Deletion and modification times, creation time and members are managed by the
            // service and stores, so a new group must leave them at their defaults; for example,
            // any CreationTime other than DateTime.MinValue is refused.
            if (group.IsDeleted || group.DeletionTime is not null || group.LastModificationTime is not null || group.CreationTime != DateTime.MinValue || group.UserMembers?.Count > 0)
            {
                throw new ConflictException(Resource.GroupInvalidProperties);
            }

            if (await _groupStore.GetAsync(group.PartitionId, group.Id, CancellationTokenProvider.Current) is not null)
            {
                throw new ConflictException(Resource.GroupIdIsDuplicate);
            }

            if (await _groupStore.GetByNameAsync(group.PartitionId, group.Name, CancellationTokenProvider.Current) is not null)
            {
                throw new ConflictException(Resource.GroupNameIsDuplicate);
            }

            // A null or empty member list skips member validation entirely.
            if (directoryUserMemberIDs?.Length > 0)
            {
                ValidateGroupMembers(directoryUserMemberIDs);

                if (!await _userPartitionsStore.ValidateAllUsersInPartitionAsync(group.PartitionId, directoryUserMemberIDs))
                {
                    throw new ConflictException(Resource.GroupHasInvalidMembers);
                }
            }
        }

        private async Task ValidateGroupUpdateAsync(Group changedGroup, Guid[] directoryUserIDsToAdd = null, Guid[] directoryUserIDsToRemove = null)
        {
            if (changedGroup is null)
            {
                throw new ArgumentNullException(nameof(changedGroup));
            }

            // The Everyone group can never be updated; other built-in groups are stopped only when
            // their name changes, in the rename branch below.
            if (changedGroup.Id == WellKnownGroupIds[WellKnownGroups.Everyone])
            {
                throw new ConflictException(Resource.GroupEveryoneCannotBeModified);
            }

            if (string.IsNullOrWhiteSpace(changedGroup.Name))
            {
                throw new ConflictException(Resource.GroupInvalidName);
            }

            if (changedGroup.Name?.Length > 256)
            {
                throw new ConflictException(Resource.GroupNameTooLong);
            }

            // The stored group is needed to tell whether the name changes; a missing group is
            // reported as a conflict naming its id and partition.
            Group currentGroupState = await _groupStore.GetAsync(changedGroup.PartitionId, changedGroup.Id, CancellationTokenProvider.Current);
            if (currentGroupState is null)
            {
                throw new ConflictException(string.Format(Resource.GroupNotFound, changedGroup.Id, changedGroup.PartitionId));
            }

            if (changedGroup.IsDeleted || changedGroup.DeletionTime is not null || changedGroup.LastModificationTime is not null || changedGroup.CreationTime != DateTime.MinValue || changedGroup.UserMembers?.Count > 0)
            {
                throw new ConflictException(Resource.GroupInvalidProperties);
            }

            // Names are compared case-insensitively, so renaming "Sales" to "SALES" counts as
            // unchanged and skips both the built-in check and the duplicate lookup.
            if (!changedGroup.Name.Equals(currentGroupState.Name, StringComparison.OrdinalIgnoreCase))
            {
                ValidateWellKnownGroupIds(new[] { changedGroup.Id });

                currentGroupState = await _groupStore.GetByNameAsync(changedGroup.PartitionId, changedGroup.Name, CancellationTokenProvider.Current);
                // Another group already holding the new name is a conflict; a match on this same
                // group is allowed.
                if (currentGroupState is not null && currentGroupState.Id != changedGroup.Id)
                {
                    throw new ConflictException(Resource.GroupNameIsDuplicate);
                }
            }

            if (directoryUserIDsToAdd?.Length > 0)
            {
                ValidateGroupMembers(directoryUserIDsToAdd);

                if (!await _userPartitionsStore.ValidateAllUsersInPartitionAsync(changedGroup.PartitionId, directoryUserIDsToAdd))
                {
                    throw new ConflictException(Resource.GroupHasInvalidMembers);
                }
            }

            // Ids to remove are only checked for empty and repeated values, not for partition
            // membership.
            if (directoryUserIDsToRemove?.Length > 0)
            {
                ValidateGroupMembers(directoryUserIDsToRemove);
            }

            // Overlap is only checked when both lists are given; for example, adding [a, b] while
            // removing [b] is refused.
            if (directoryUserIDsToAdd != null && directoryUserIDsToRemove != null
                && directoryUserIDsToAdd.Intersect(directoryUserIDsToRemove).Any())
            {
                throw new ConflictException(Resource.GroupCannotAddAndRemoveSameMember);
            }
        }

        /// <summary>
        /// Shared by create and update; throws on the first rule broken.
        /// </summary>
        private void ValidateGroupMembers(Guid[] directoryUserMemberIDs)
        {
            if (directoryUserMemberIDs.Any(u => u.Equals(Guid.Empty)))
            {
                throw new ConflictException(Resource.GroupHasInvalidMembers);
            }

            // A distinct count below the length means a repeat: [a, b, a] gives 2 against 3 and is
            // refused.
            if (directoryUserMemberIDs.Distinct().Count() != directoryUserMemberIDs.Length)
            {
                throw new ConflictException(Resource.GroupHasDuplicateMembers);
            }
        }

        private void ValidateWellKnownGroupIds(Guid[] groupIds)
        {
            if (groupIds.Any(id => id.Equals(Guid.Empty)))
            {
                throw new ConflictException(Resource.GroupInvalidId);
            }

            // Any overlap with the built-in ids rejects the whole batch, so one built-in id in a
            // bulk delete stops all of it.
            if (WellKnownGroupIds.Values.Intersect(groupIds).Any())
            {
                throw new ConflictException(Resource.GroupBuiltInIdCannotBeUsed);
            }
        }
    }
}
