/*
 * Extends the framework user manager with queries over UiUser and with creating users from
 * directory principals. Reads go through the custom UserStore, whose query eager-loads the roles
 * and logins that the filters here rely on. Permission lookups first pass through the role
 * manager. Creating from a principal either inserts a new user or links a Windows login to an
 * existing one, then adds the given roles.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.IdentityFramework;
using Abp.Localization;
using Abp.Organizations;
using Abp.Runtime.Caching;
using Castle.Core.Logging;
using Microsoft.AspNet.Identity;
using Abp.UI;
using UiPath.Core.Model.Authorization.Roles;
using UiPath.Core.Model.Users;
using UiPath.Core.Services.Authorization.Roles;
using UiPath.Authorization;
using UiPath.Core.Enums;

namespace UiPath.Core.Services.Users
{
    public class UserManager : AbpUserManager<UiRole, UiUser>
    {
        private readonly UserStore _store;
        private readonly RoleManager _roleManager;

        public UserManager(
            UserStore userStore, 
            RoleManager roleManager,
            IPermissionManager permissionManager,
            IUnitOfWorkManager unitOfWorkManager, 
            ICacheManager cacheManager,
            IRepository<OrganizationUnit, long> organizationUnitRepository, 
            IRepository<UserOrganizationUnit, long> userOrganizationUnitRepository,
            IOrganizationUnitSettings organizationUnitSettings,
            ILocalizationManager localizationManager, 
            ISettingManager settingManager,
            IdentityEmailMessageService emailService,
            IUserTokenProviderAccessor userTokenProviderAccessor) 
            : base(
                  userStore, 
                  roleManager, 
                  permissionManager, 
                  unitOfWorkManager,
                  cacheManager,
                  organizationUnitRepository,
                  userOrganizationUnitRepository,
                  organizationUnitSettings,
                  localizationManager, 
                  emailService, 
                  settingManager,
                  userTokenProviderAccessor)
        {
            _store = userStore;
            _roleManager = roleManager;
        }

        public IQueryable<UiUser> GetAll()
        {
            return _store.GetAll();
        }

        public string GetHashedPassword(long id)
        {
            return _store.GetHashedPassword(id);
        }

        public IEnumerable<UiUser> GetUsersWithPermission(string permissionName)
        {
            // A role qualifies only if it has a permission with this exact name that is granted;
            // the result is a deferred query of role ids.
            var roles = _roleManager.GetRoles().Where(r => r.Permissions.Any(p => p.Name == permissionName && p.IsGranted)).Select(r => r.Id);

            var query = _store.GetAll();

            // Keeps users holding at least one of those roles; ToList below runs the query and
            // returns a materialized list, which is empty when no role qualifies.
            var usersWithPermission = query.Where(u => u.Roles.Any(ur => roles.Contains(ur.RoleId)));

            return usersWithPermission.ToList();
        }

        public UiUser GetByExternalLogin(string loginProvider, string providerKey)
        {
            // Provider and key must match on the same login, so the same key under a different
            // provider does not match; returns null when no user matches.
            var user = _store.GetAll().FirstOrDefault(u => u.Logins.Any(ul => ul.LoginProvider == loginProvider && ul.ProviderKey == providerKey));

            return user;
        }

        public async Task CreateUserFromPrincipalAsync(UserPrincipal principal, IEnumerable<string> roles)
        {
            var user = _store.GetAll().FirstOrDefault(u => u.UserName == principal.SamAccountName);
            if (user == null)
            {
                // New users are active, email-confirmed and typed as regular users. Each gets one
                // Windows login keyed by the principal's SID within the current session tenant.
                user = new UiUser
                {
                    UserName = principal.SamAccountName,
                    IsActive = true,
                    Name = principal.GivenName,
                    Surname = principal.Surname,
                    EmailAddress = principal.EmailAddress,
                    Roles = new List<UserRole>(),
                    Logins = new List<UserLogin>
                    {
                        new UserLogin
                        {
                            LoginProvider =  UiPathAuthorizationProvider.WindowsProvider, 
                            ProviderKey = principal.Sid.Value,
                            TenantId = AbpSession.TenantId
                        }
                    },
                    IsEmailConfirmed = true,
                    Type = UserType.User
                };

                user.FillInvalidProperties();
                // Runs identity validation and creation through the base manager. On failure, all
                // error messages are joined with spaces into one user-facing exception, so no
                // roles are added.
                var result = await CreateAsync(user);
                if (!result.Succeeded)
                    throw new UserFriendlyException(string.Join(" ", result.Errors));
            }
            else
            {
                // Either SamAccountName has changed or it is a primary domain user with a secondary domain account creation
                await AddLoginAsync(user.Id, new UserLoginInfo(UiPathAuthorizationProvider.WindowsProvider, principal.Sid.Value));
            }

            // Runs after both branches. A null list adds no roles, and for an existing user the
            // given roles are added rather than replacing the ones it holds.
            if (roles != null)
                await AddToRolesAsync(user.Id, roles.ToArray());
        }

        public UiUser GetByUsername(string username)
        {
            // Exact user-name match over the store's query; returns null when no user has this
            // name.
            return _store.GetAll().FirstOrDefault(u => u.UserName == username);
        }
    }
}
