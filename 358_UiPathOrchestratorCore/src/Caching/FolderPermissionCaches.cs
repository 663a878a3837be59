using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using UiPath.Orchestrator.Core.DirectoryService;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Authorization.Folders;
using UiPath.Orchestrator.Core.Model.Folders;
using UiPath.Orchestrator.DataContracts;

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
    /// The directory groups that a directory user belongs to: the groups the directory gives for
    /// the user's identifier, as the orchestrator's group users (found by their group logins); any
    /// other user belongs to none.
    /// </summary>
    public class DirectoryObjectsCache : ITransientDependency
    {
        private readonly IRepository<UiUser, long> _users;
        private readonly IIocResolver _iocResolver;

        public DirectoryObjectsCache(IRepository<UiUser, long> users, IIocResolver iocResolver)
        {
            _users = users;
            _iocResolver = iocResolver;
        }

        /// <summary>
        /// The user's groups; the directory gives a user's groups with those inherited through
        /// other groups in one lookup, so includeInherited changes nothing. The directory is only
        /// reached for a directory user.
        /// </summary>
        public async Task<IEnumerable<long>> GetUserGroupIdsAsync(long userId, bool includeInherited)
        {
            var user = await _users.GetAllIncluding(u => u.Logins).FirstOrDefaultAsync(u => u.Id == userId);
            if (user?.Type != UserType.DirectoryUser)
            {
                return System.Array.Empty<long>();
            }

            using var directoryUserManager = _iocResolver.ResolveAsDisposable<IDirectoryUserManager>();
            var (domain, _) = directoryUserManager.Object.Protocol.ParseUserName(user.UserName);
            return (await directoryUserManager.Object.GetGroupsByUserIdentifierAsync(domain, user.GetDirectoryIdentifier())).Select(g => g.Id).ToArray();
        }
    }
}
