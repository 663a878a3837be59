using System.Data.Entity;
using Abp.Dependency;
using Abp.EntityFramework;
using UiPath.Orchestrator.Core.Caching;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework
{
    /// <summary>
    /// The permissions granted to a role, read from the roles' rows of the permissions table.
    /// </summary>
    public class RolePermissionsCache : IRolePermissionsCache, ITransientDependency
    {
        private readonly IDbContextProvider<UiPathDbContext> _dbContextProvider;

        public RolePermissionsCache(IDbContextProvider<UiPathDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public async Task<RolePermissionsCacheItem> GetAsync(int roleId) => new RolePermissionsCacheItem
        {
            RoleId = roleId,
            GrantedPermissions = (await _dbContextProvider.GetDbContext().Database
                .SqlQuery<string>("SELECT [Name] FROM [Permissions] WHERE [RoleId] = @p0 AND [IsGranted] = 1", roleId).ToListAsync()).ToHashSet(),
        };
    }
}
