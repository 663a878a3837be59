/*
 * Extends the framework user store with repository-backed access to UiUser. Creation inserts
 * straight through the user repository. GetAll builds a query that eager-loads each user's roles
 * and logins, which the user manager's role and login filters depend on.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization.Users;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Castle.Core.Logging;
using UiPath.Core.Model.Authorization.Roles;
using UiPath.Core.Model.Users;

namespace UiPath.Core.Services.Users
{
    public class UserStore : AbpUserStore<UiRole, UiUser>
    {
        private readonly IRepository<UiUser, long> _userRepository;

        public UserStore(IRepository<UiUser, long> userRepository, 
            IRepository<UserLogin, long> userLoginRepository, 
            IRepository<UserRole, long> userRoleRepository,
            IRepository<UiRole> roleRepository,
            IRepository<UserPermissionSetting, long> userPermissionSettingRepository, 
            IUnitOfWorkManager unitOfWorkManager, 
            IRepository<UserClaim, long> userClaimRepository)
            : base(userRepository, userLoginRepository, 
            userRoleRepository, roleRepository, 
            userPermissionSettingRepository, 
            unitOfWorkManager, 
            userClaimRepository)
        {
            _userRepository = userRepository;
        }

        public override async Task CreateAsync(UiUser user)
        {
            // Inserts through the repository and requests the generated id, which is not used
            // here.
            await _userRepository.InsertAndGetIdAsync(user);
        }

        public virtual IQueryable<UiUser> GetAll()
        {
            return _userRepository.GetAllIncluding(user => user.Roles, user => user.Logins);
        }

        public async Task<UiUser> GetAsync(long id)
        {
            return await _userRepository.GetAsync(id);
        }

        public string GetHashedPassword(long id)
        {
            // Projects only the Password column, so the rest of the user row is not loaded;
            // returns null when no user has this id.
            return _userRepository.GetAll().Where(u => u.Id == id).Select(u => u.Password).FirstOrDefault();
        }
    }
}
