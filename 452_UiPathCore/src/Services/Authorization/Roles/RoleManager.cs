/*
 * Role manager built on ABP's AbpRoleManager. It adds a name uniqueness check and a queryable of
 * all roles, read from RoleStore. The store passed in is kept so GetRoles can call its FindAll
 * method.
 */
using System.Linq;
using Abp.Authorization;
using Abp.Authorization.Roles;
using Abp.Domain.Uow;
using Abp.Runtime.Caching;
using Abp.UI;
using Abp.Zero.Configuration;
using Microsoft.AspNet.Identity;
using UiPath.Core.Model;
using UiPath.Core.Model.Authorization.Roles;
using UiPath.Core.Model.Users;
using UiPath.Core.Resources;

namespace UiPath.Core.Services.Authorization.Roles
{
    public class RoleManager : AbpRoleManager<UiRole, UiUser>
    {
        private readonly RoleStore _store;

        public RoleManager(
            RoleStore store,
            IPermissionManager permissionManager,
            IRoleManagementConfig roleManagementConfig,
            ICacheManager cacheManager,
            IUnitOfWorkManager unitOfWorkManager)
            : base(store, permissionManager, roleManagementConfig, cacheManager, unitOfWorkManager)
        {
            _store = store;
        }

        public void CheckUniqueRoleName(string name)
        {
            // FindByName is the synchronous ASP.NET Identity call. Any role found with this name
            // throws, including a role that already holds it.
            var role = this.FindByName(name);
            if (role != null)
            {
                // Unlike AssetsManager, this builds the message with string.Format rather than the
                // L helper.
                throw new UserFriendlyException(string.Format(ErrorMessages.NameAlreadyUsed, name));
            }
        }

        public IQueryable<UiRole> GetRoles()
        {
            return _store.FindAll();
        }
    }
}
