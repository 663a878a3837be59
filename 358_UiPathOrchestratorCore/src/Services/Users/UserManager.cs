using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Authorization.Users;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Microsoft.AspNetCore.Identity;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Authorization.Roles;

namespace UiPath.Orchestrator.Core.Services.Users
{
    /// <summary>
    /// The orchestrator's users with their logins, roles and organization units, over the
    /// repositories of the current unit of work (its tenant).
    /// </summary>
    public class UserManager : IUserManager, ITransientDependency
    {
        private readonly IRepository<UiUser, long> _userRepository;
        private readonly IRepository<UserLogin, long> _userLoginRepository;
        private readonly IRepository<UiRole, int> _roleRepository;
        private readonly IRepository<UserRole, long> _userRoleRepository;
        private readonly IRepository<UserOrganizationUnit, long> _userOrganizationUnitRepository;

        public UserManager(
            IRepository<UiUser, long> userRepository,
            IRepository<UserLogin, long> userLoginRepository,
            IRepository<UiRole, int> roleRepository,
            IRepository<UserRole, long> userRoleRepository,
            IRepository<UserOrganizationUnit, long> userOrganizationUnitRepository)
        {
            _userRepository = userRepository;
            _userLoginRepository = userLoginRepository;
            _roleRepository = roleRepository;
            _userRoleRepository = userRoleRepository;
            _userOrganizationUnitRepository = userOrganizationUnitRepository;
        }

        public Task<UiUser> GetUserByIdAsync(long id) => _userRepository.FirstOrDefaultAsync(id);

        public async Task<bool> CanAccessOrganizationUnitAsync(UserIdentifier user, long organizationUnitId)
            => await _userOrganizationUnitRepository.FirstOrDefaultAsync(uou => uou.UserId == user.UserId && uou.OrganizationUnitId == organizationUnitId) != null;

        public Task<UiUser> GetByUsernameAsync(string userName) => _userRepository.FirstOrDefaultAsync(u => u.UserName == userName);

        /// <summary>
        /// The users that have a login of the provider with one of the keys.
        /// </summary>
        public async Task<IEnumerable<UiUser>> GetByExternalLoginAsync(string loginProvider, IEnumerable<string> providerKeys)
        {
            var keys = providerKeys.ToList();
            var userIds = (await _userLoginRepository.GetAllListAsync(l => l.LoginProvider == loginProvider && keys.Contains(l.ProviderKey)))
                .Select(l => l.UserId)
                .Distinct()
                .ToList();

            return userIds.Count == 0
                ? Enumerable.Empty<UiUser>()
                : await _userRepository.GetAllListAsync(u => userIds.Contains(u.Id));
        }

        /// <summary>
        /// Inserts the user (a new global key when it has none); fails when its user name is taken.
        /// </summary>
        public async Task<IdentityResult> CreateAsync(UiUser user)
        {
            if (await _userRepository.FirstOrDefaultAsync(u => u.UserName == user.UserName) != null)
            {
                return DuplicateUserName(user.UserName);
            }

            if (user.Key == Guid.Empty)
            {
                user.Key = Guid.NewGuid();
            }

            user.Id = await _userRepository.InsertAndGetIdAsync(user);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Saves the user; fails when another user has its user name.
        /// </summary>
        public async Task<IdentityResult> UpdateAsync(UiUser user)
        {
            if (await _userRepository.FirstOrDefaultAsync(u => u.UserName == user.UserName && u.Id != user.Id) != null)
            {
                return DuplicateUserName(user.UserName);
            }

            await _userRepository.UpdateAsync(user);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Saves the user, then sets its roles and organization units; a null list leaves those
        /// as they are.
        /// </summary>
        public async Task<IdentityResult> UpdateAsync(UiUser user, IEnumerable<string> roleNames, IEnumerable<long> organizationUnitIds)
        {
            var result = await UpdateAsync(user);
            if (result.Succeeded && roleNames != null)
            {
                result = await SetRolesAsync(user, roleNames.ToArray());
            }

            if (result.Succeeded && organizationUnitIds != null)
            {
                await SetOrganizationUnitsAsync(user, organizationUnitIds.ToArray());
            }

            return result;
        }

        /// <summary>
        /// Makes the named roles the user's only roles; fails, changing nothing, when a name is no
        /// role.
        /// </summary>
        public async Task<IdentityResult> SetRolesAsync(UiUser user, string[] roleNames)
        {
            var names = roleNames.ToList();
            var roles = await _roleRepository.GetAllListAsync(r => names.Contains(r.Name));
            var unknown = roleNames.Where(name => roles.All(r => r.Name != name)).ToList();
            if (unknown.Count > 0)
            {
                return IdentityResult.Failed(unknown.Select(name => new IdentityError { Code = "RoleNotFound", Description = $"Role {name} does not exist." }).ToArray());
            }

            var current = await _userRoleRepository.GetAllListAsync(ur => ur.UserId == user.Id);
            foreach (var userRole in current.Where(ur => roles.All(r => r.Id != ur.RoleId)))
            {
                await _userRoleRepository.DeleteAsync(userRole);
            }

            foreach (var role in roles.Where(r => current.All(ur => ur.RoleId != r.Id)))
            {
                await _userRoleRepository.InsertAsync(new UserRole(user.TenantId, user.Id, role.Id));
            }

            return IdentityResult.Success;
        }

        /// <summary>
        /// Makes the given organization units the user's only ones.
        /// </summary>
        public async Task SetOrganizationUnitsAsync(UiUser user, long[] organizationUnitIds)
        {
            var current = await _userOrganizationUnitRepository.GetAllListAsync(uou => uou.UserId == user.Id);
            foreach (var membership in current.Where(uou => !organizationUnitIds.Contains(uou.OrganizationUnitId)))
            {
                await _userOrganizationUnitRepository.DeleteAsync(membership);
            }

            foreach (var organizationUnitId in organizationUnitIds.Where(id => current.All(uou => uou.OrganizationUnitId != id)))
            {
                await _userOrganizationUnitRepository.InsertAsync(new UserOrganizationUnit(user.TenantId, user.Id, organizationUnitId));
            }
        }

        private static IdentityResult DuplicateUserName(string userName)
            => IdentityResult.Failed(new IdentityError { Code = "DuplicateUserName", Description = $"User name {userName} is already taken." });
    }
}
