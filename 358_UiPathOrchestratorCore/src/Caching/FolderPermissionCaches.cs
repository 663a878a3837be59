using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Model.Authorization.Folders;
using UiPath.Orchestrator.Core.Model.Folders;

namespace UiPath.Orchestrator.Core.Caching
{
    /// <summary>
    /// The permissions granted to a role.
    /// </summary>
    public class RolePermissionsCacheItem
    {
        public int RoleId { get; set; }

        public HashSet<string> GrantedPermissions { get; set; } = new HashSet<string>();
    }

    /// <summary>
    /// The permissions granted to each role; the host registers it over its role permission store.
    /// </summary>
    public interface IRolePermissionsCache
    {
        Task<RolePermissionsCacheItem> GetAsync(int roleId);
    }

    /// <summary>
    /// The roles that users hold on a folder's tree: on the folder itself or on any folder above
    /// it (folder codes are dotted paths from the root).
    /// </summary>
    public class UserTreeRolesCache : ITransientDependency
    {
        private readonly IRepository<UiUserOrganizationUnitRole, long> _userFolderRoles;
        private readonly IRepository<UiOrganizationUnit, long> _folders;

        public UserTreeRolesCache(IRepository<UiUserOrganizationUnitRole, long> userFolderRoles, IRepository<UiOrganizationUnit, long> folders)
        {
            _userFolderRoles = userFolderRoles;
            _folders = folders;
        }

        public async Task<IEnumerable<int>> GetRolesAsync(long userId, string rootCode)
            => (await GetRolesAsync(new[] { userId }, rootCode)).TryGetValue(userId, out var roles) ? roles : Enumerable.Empty<int>();

        public async Task<IDictionary<long, IEnumerable<int>>> GetRolesAsync(long[] userIds, string rootCode)
        {
            var rows = await _userFolderRoles.GetAll()
                .Where(x => userIds.Contains(x.UserId) && x.RoleId != null)
                .Join(_folders.GetAll(), r => r.OrganizationUnitId, f => f.Id, (r, f) => new { r.UserId, RoleId = r.RoleId.Value, f.Code })
                .ToListAsync();
            return rows
                .Where(x => x.Code == rootCode || (rootCode != null && rootCode.StartsWith(x.Code + ".")))
                .GroupBy(x => x.UserId)
                .ToDictionary(g => g.Key, g => (IEnumerable<int>)g.Select(x => x.RoleId).Distinct().ToArray());
        }
    }

    /// <summary>
    /// The directory groups that users belong to, as the directory sync records them; a user
    /// with none recorded belongs to none.
    /// </summary>
    public class DirectoryObjectsCache : ISingletonDependency
    {
        private readonly System.Collections.Concurrent.ConcurrentDictionary<long, long[]> _userGroups = new();

        public void SetUserGroupIds(long userId, IEnumerable<long> groupIds) => _userGroups[userId] = groupIds.ToArray();

        /// <summary>
        /// The user's groups; includeInherited is kept for the directory lookup's form and
        /// changes nothing for recorded memberships.
        /// </summary>
        public Task<IEnumerable<long>> GetUserGroupIdsAsync(long userId, bool includeInherited)
            => Task.FromResult<IEnumerable<long>>(_userGroups.TryGetValue(userId, out var ids) ? ids : System.Array.Empty<long>());
    }
}
