using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;

namespace UiPath.IdentityServer.Application.Directory
{
    /// <summary>
    /// Searches and resolves the users and groups of a partition: its own (local) users and groups
    /// first, then those of each directory connection of the partition. A partition that does not
    /// exist gives null.
    /// </summary>
    public interface IDirectoryService
    {
        Task<IEnumerable<DirectoryEntityInfo>> SearchAsync(Guid partitionGlobalId, string startsWith, DirectoryEntityType? entityType);

        Task<DirectoryEntity> ResolveAsync(Guid partitionGlobalId, string entityId, DirectoryEntityType entityType);

        Task<DirectoryEntity> ResolveByNameAsync(Guid partitionGlobalId, string entityName, DirectoryEntityType entityType);

        Task<IEnumerable<DirectoryGroup>> GetGroupMembershipAsync(Guid partitionGlobalId, string userId, string[] groupIds);
    }
}
