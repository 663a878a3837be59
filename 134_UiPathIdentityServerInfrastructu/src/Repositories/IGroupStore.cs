/*
 * Async store contract for groups. Reads, deletes and validation are scoped by a partition id,
 * while create and update take whole Group objects.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Infrastructure.Repositories
{
public interface IGroupStore
    {
        Task<IEnumerable<Group>> GetGroupsAsync(int partitionId, CancellationToken ct = default);
        Task<Group> GetAsync(int partitionId, Guid groupId, CancellationToken ct = default);
        Task<Group> GetByNameAsync(int partitionId, string name, CancellationToken ct = default);
        /// <summary>
        /// The defaults, skip 0 and take int.MaxValue, return every match for the prefix; pass both
        /// to page.
        /// </summary>
        Task<IEnumerable<Group>> SearchByNameAsync(int partitionId, string namePrefix, int skip = 0, int take = int.MaxValue, CancellationToken ct = default);
        Task<Group> CreateAsync(Group group, CancellationToken ct = default);
        Task<Group> UpdateAsync(Group group, CancellationToken ct = default);
        Task<bool> DeleteAsync(int partitionId, Guid groupId, CancellationToken ct = default);
        Task<bool> BulkDeleteAsync(int partitionId, Guid[] groupIds, CancellationToken ct = default);
        Task BulkCreateAsync(int partitionId, IEnumerable<Group> groups, CancellationToken ct = default);
        /// <summary>
        /// Both delete methods and this check report their outcome as a bool, and what true means
        /// rests with the implementation.
        /// </summary>
        Task<bool> ValidateAllGroupsInPartitionAsync(int partitionId, Guid[] groupIds, CancellationToken ct = default);
    }
}
