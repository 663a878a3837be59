/*
 * Declares the contract for Group entities within a partition: paged prefix search with skip and
 * take, lookup by name or id, listing with an optional id set, create, update, single and bulk
 * delete, and seeding of built-in groups.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IGroupService
    {
        Task<IEnumerable<Group>> SearchAsync(int partitionId, string startsWith, int skip, int take);

        Task<Group> GetGroupByNameAsync(int partitionId, string groupName);

        Task<IEnumerable<Group>> GetGroupsAsync(int partitionId, ISet<Guid> groupIds = null);

        Task<Group> GetAsync(int partitionId, Guid groupId);

        Task<Group> CreateAsync(Group newGroup, Guid[] DirectoryUserMemberIDs = null);

        /// <summary>
        /// Membership changes come as separate add and remove id arrays, both defaulting to null,
        /// rather than a full member list.
        /// </summary>
        Task<Group> UpdateAsync(Group changedGroup, Guid[] DirectoryUserIDsToAdd = null, Guid[] DirectoryUserIDsToRemove = null);

        Task DeleteAsync(int partitionId, Guid groupId);

        Task BulkDeleteAsync(int partitionId, Guid[] groupIDs);

        Task CreateBuiltInGroupsAsync(int partitionId);
    }
}
