/*
 * Login manager built on ABP's AbpLogInManager and bound to this application's tenant, role and
 * user types. It adds no logic of its own. Every argument, including the login attempts repository
 * and RoleManager, goes straight to the base constructor, so login behavior comes from the base
 * class.
 */
using Abp.Authorization;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Zero.Configuration;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model.Authorization.Roles;
using UiPath.Core.Model.MultiTenancy;
using UiPath.Core.Model.Users;
using UiPath.Core.Services.Authorization.Roles;
using UiPath.Core.Services.Users;

namespace UiPath.Core.Services.Authorization
{
    public class LoginManager : AbpLogInManager<UiTenant, UiRole, UiUser>
    {
        /// <summary>
        /// The parameter order must match the base constructor, and the dependency container
        /// supplies each one.
        /// </summary>
        public LoginManager(
            UserManager userManager,
            IMultiTenancyConfig multiTenancyConfig,
            IRepository<UiTenant> tenantRepository,
            IUnitOfWorkManager unitOfWorkManager,
            ISettingManager settingManager,
            IUserLoginAttemptsRepository userLoginAttemptRepository,
            IUserManagementConfig userManagementConfig,
            IIocResolver iocResolver,
            RoleManager roleManager)
            : base(
                userManager,
                multiTenancyConfig,
                tenantRepository,
                unitOfWorkManager,
                settingManager,
                userLoginAttemptRepository,
                userManagementConfig,
                iocResolver,
                roleManager)
        {
        }

    }
}
