/*
 * Declares the contract for Partition entities: lookup by integer id, by Guid global id or in bulk
 * by ids, create, delete by global id, access to the host partition and its host user, and a
 * synchronous call that clears the host partition cache.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IPartitionService
    {
        Task<Partition> GetAsync(int partitionId);

        Task<Partition> GetAsync(Guid partitionGlobalId);

        Task<IEnumerable<Partition>> GetBulkAsync(IEnumerable<int> partitionIds);

        Task<Partition> CreateAsync(Partition partition);

        Task<bool> DeleteAsync(Guid partitionGlobalId);

        Task<Partition> GetHostPartitionAsync();

        Task<ApplicationUser> GetHostUserAsync();

        void ClearHostPartitionCache();
    }
}
