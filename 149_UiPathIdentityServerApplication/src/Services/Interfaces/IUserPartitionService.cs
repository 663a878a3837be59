/*
 * Declares the contract for links between users and partitions: adding and removing one user by
 * partition global id, paged listing of a user's partitions and of a partition's users, bulk
 * removal for many users, and a bool check over user ids in a partition.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Filtering;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IUserPartitionService
    {
        Task AddUserToPartitionAsync(Guid userId, Guid partitionGlobalId);
        Task RemoveUserFromPartitionAsync(Guid userId, Guid partitionGlobalId);

        Task<PagedResult<Partition>> GetUserPartitionsAsync(
            Guid userId, PagingOptions pagingOptions);

        /// <summary>
        /// Sort options and search term default to null, while paging options must always be
        /// passed.
        /// </summary>
        Task<PagedResult<ApplicationUser>> GetPartitionUsersAsync(Guid partitionGlobalId,
            PagingOptions pagingOptions, SortOptions sortOptions = null, string searchTerm = null);

        Task BulkDeleteUserPartitionsAsync(IEnumerable<Guid> userIds);

        Task<bool> ValidateAllUsersInPartitionAsync(int partitionId, Guid[] usersIds);
    }
}
