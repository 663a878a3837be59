/*
 * Role store built on ABP's AbpRoleStore. It keeps its own reference to the role repository so it
 * can insert roles and return all roles as a query. CreateAsync inserts the role and returns
 * without saving changes itself.
 */
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization.Roles;
using Abp.Authorization.Users;
using Abp.Domain.Repositories;
using UiPath.Core.Model.Authorization.Roles;
using UiPath.Core.Model.Users;

namespace UiPath.Core.Services.Authorization.Roles
{
    public class RoleStore : AbpRoleStore<UiRole, UiUser>
    {
        private readonly IRepository<UiRole> _roleRepository;

        public RoleStore(
            IRepository<UiRole> roleRepository,
            IRepository<UserRole, long> userRoleRepository,
            IRepository<RolePermissionSetting, long> rolePermissionSettingRepository)
            : base(
                  roleRepository,
                  userRoleRepository,
                  rolePermissionSettingRepository)
        {
            _roleRepository = roleRepository;
        }

        /// <summary>
        /// This overrides the base create with a plain repository insert. Callers can add
        /// sub-entities in the same unit of work before it saves.
        /// </summary>
        public override async Task CreateAsync(UiRole role)
        {
            await _roleRepository.InsertAndGetIdAsync(role);

            /* Intentionally left CurrentUnitOfWork.SaveChanges();
             * to be more flexible on the calling side. Some operations may require to add sub entities.
             * Finally, UnitOfWork.CompleteAsync will save automatically.
            */
        }

        /// <summary>
        /// The repository query is returned without running it, so callers can filter or page it
        /// before it reaches the database.
        /// </summary>
        public IQueryable<UiRole> FindAll()
        {
            return _roleRepository.GetAll();
        }
    }
}
