/*
 * Defines what a directory back end provides: searching users or groups by term with a page size,
 * resolving one entity by id or by name, describing itself, and checking a user's membership in
 * given groups.
 */
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Directory.Abstractions.Interfaces
{
    public interface IDirectoryAdapter
    {
        Task<IEnumerable<DirectoryEntityInfo>> SearchAsync(
            string term,
            DirectoryEntityType? type,
            int pageSize);

        Task<DirectoryEntity> ResolveAsync(
            string entityId,
            DirectoryEntityType type);

        Task<DirectoryEntity> ResolveByNameAsync(
            string entityName,
            DirectoryEntityType type);

        DirectoryAdapterInfo GetAdapterInfo();

        /// <summary>
        /// Returns only group ids, while GetGroupMembershipAsync returns full group entities for
        /// the same inputs.
        /// </summary>
        Task<IEnumerable<string>> GetGroupIdsMembershipAsync(
            string userId,
            string[] groupIds);

        Task<IEnumerable<DirectoryGroup>> GetGroupMembershipAsync(
            string userId,
            string[] groupIds);
    }
}
