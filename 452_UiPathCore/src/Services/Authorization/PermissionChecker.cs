/*
 * Binds ABP's permission checker to this application's tenant, role and user types and passes the
 * user manager to its base.
 */
using Abp.Authorization;
using UiPath.Core.Model.Authorization.Roles;
using UiPath.Core.Model.MultiTenancy;
using UiPath.Core.Model.Users;
using UiPath.Core.Services.Users;

namespace UiPath.Core.Services.Authorization
{
    public class PermissionChecker : PermissionChecker<UiTenant, UiRole, UiUser>
    {
        public PermissionChecker(UserManager userManager): base(userManager)
        {
        }
    }
}
