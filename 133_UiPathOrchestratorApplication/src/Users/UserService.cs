using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Abp.Authorization.Users;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Security;
using Abp.Runtime.Session;
using AutoMapper;
using Microsoft.AspNetCore.Identity;
using UiPath.Orchestrator.Application.MultiTenancy;
using UiPath.Orchestrator.Application.MultiTenancy.Dto;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Authorization.Roles;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Services.Users;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Users
{
    /// <summary>
    /// The users of the current tenant (the unit of work's), over the user manager.
    /// </summary>
    public class UserService : IUserService, ITransientDependency
    {
        private readonly UserManager _userManager;
        private readonly IRepository<UserLogin, long> _loginRepository;
        private readonly IRepository<UserRole, long> _userRoleRepository;
        private readonly IRepository<UiRole, int> _roleRepository;
        private readonly ITenantManager _tenantManager;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IAbpSession _session;
        private readonly IMapper _mapper;

        public UserService(
            UserManager userManager,
            IRepository<UserLogin, long> loginRepository,
            IRepository<UserRole, long> userRoleRepository,
            IRepository<UiRole, int> roleRepository,
            ITenantManager tenantManager,
            IUnitOfWorkManager unitOfWorkManager,
            IAbpSession session,
            IMapper mapper)
        {
            _userManager = userManager;
            _loginRepository = loginRepository;
            _userRoleRepository = userRoleRepository;
            _roleRepository = roleRepository;
            _tenantManager = tenantManager;
            _unitOfWorkManager = unitOfWorkManager;
            _session = session;
            _mapper = mapper;
        }

        /// <summary>
        /// The user's identity with its id, name, tenant and roles; null for an unknown name.
        /// </summary>
        [UnitOfWork]
        public virtual async Task<ClaimsPrincipal> CreateIdentityByUsernameAsync(string username)
        {
            var user = await _userManager.GetByUsernameAsync(username);
            if (user == null)
            {
                return null;
            }

            var claims = new List<Claim>
            {
                new Claim(AbpClaimTypes.UserId, user.Id.ToString()),
                new Claim(AbpClaimTypes.UserName, user.UserName),
            };
            if (user.TenantId.HasValue)
            {
                claims.Add(new Claim(AbpClaimTypes.TenantId, user.TenantId.Value.ToString()));
            }

            claims.AddRange((await GetRoleNamesAsync(user.Id)).Select(role => new Claim(AbpClaimTypes.Role, role)));
            return new ClaimsPrincipal(new ClaimsIdentity(claims, IdentityConstants.ApplicationScheme, AbpClaimTypes.UserName, AbpClaimTypes.Role));
        }

        /// <summary>
        /// Logins are looked up across the tenants.
        /// </summary>
        [UnitOfWork]
        public virtual async Task<TenantDto> GetTenantByExternalLogin(string loginProvider, string providerKey)
        {
            UserLogin login;
            using (_unitOfWorkManager.Current.DisableFilter(AbpDataFilters.MayHaveTenant))
            {
                login = await _loginRepository.FirstOrDefaultAsync(l => l.LoginProvider == loginProvider && l.ProviderKey == providerKey);
            }

            return login?.TenantId == null ? null : TenantService.ToDto(await _tenantManager.GetByIdAsync(login.TenantId.Value));
        }

        [UnitOfWork]
        public virtual async Task<UiUser> GetCurrentUser() => _session.UserId.HasValue ? await _userManager.GetUserByIdAsync(_session.UserId.Value) : null;

        [UnitOfWork]
        public virtual async Task<UiUser> GetByExternalLoginAsync(int? tenantId, string loginProvider, string providerKey)
        {
            using (_unitOfWorkManager.Current.SetTenantId(tenantId))
            {
                return (await _userManager.GetByExternalLoginAsync(loginProvider, new[] { providerKey })).FirstOrDefault();
            }
        }

        [UnitOfWork]
        public virtual async Task<UserDto> CreateAsync(UserDto userDto, bool generateRandomPassword)
        {
            var user = new UiUser { TenantId = _unitOfWorkManager.Current.GetTenantId() };
            Apply(userDto, user);
            if (generateRandomPassword)
            {
                user.Password = new PasswordHasher<UiUser>().HashPassword(user, UiUser.CreateRandomPassword());
            }

            Check(await _userManager.CreateAsync(user));
            if (userDto.RolesList != null)
            {
                Check(await _userManager.SetRolesAsync(user, userDto.RolesList.ToArray()));
            }

            await _unitOfWorkManager.Current.SaveChangesAsync();
            return await ToDtoAsync(user);
        }

        [UnitOfWork]
        public virtual async Task UpdateWithRolesAndOuAsync(UserDto userDto)
        {
            var user = await GetUserAsync(userDto.Id);
            Apply(userDto, user);
            Check(await _userManager.UpdateAsync(user, userDto.RolesList, null));
        }

        [UnitOfWork]
        public virtual async Task SetActiveAsync(long userId, bool active)
        {
            var user = await GetUserAsync(userId);
            user.IsActive = active;
            Check(await _userManager.UpdateAsync(user));
        }

        private async Task<UiUser> GetUserAsync(long userId)
            => await _userManager.GetUserByIdAsync(userId) ?? throw new NotFoundException(Resources.Enums.ErrorCode.UserNotFound, nameof(Resources.Server.Resource.UserNotFound));

        private async Task<UserDto> ToDtoAsync(UiUser user)
        {
            var userDto = _mapper.Map<UserDto>(user);
            userDto.RolesList = await GetRoleNamesAsync(user.Id);
            return userDto;
        }

        private async Task<List<string>> GetRoleNamesAsync(long userId)
        {
            var roleIds = (await _userRoleRepository.GetAllListAsync(ur => ur.UserId == userId)).Select(ur => ur.RoleId).ToList();
            return (await _roleRepository.GetAllListAsync(r => roleIds.Contains(r.Id))).Select(r => r.Name).ToList();
        }

        private static void Apply(UserDto userDto, UiUser user)
        {
            user.UserName = userDto.UserName;
            user.Name = userDto.FullName;
            user.EmailAddress = userDto.EmailAddress;
            user.Type = userDto.Type;
            user.IsActive = userDto.IsActive;
            user.MayHavePersonalWorkspace = userDto.MayHavePersonalWorkspace;
            user.RestrictToPersonalWorkspace = userDto.RestrictToPersonalWorkspace;
            user.AllowedSessions = (userDto.MayHaveUserSession ? SessionTypes.User : SessionTypes.None)
                | (userDto.MayHaveRobotSession ? SessionTypes.Robot : SessionTypes.None);
            user.SetNormalizedNames();
        }

        private static void Check(IdentityResult result)
        {
            if (!result.Succeeded)
            {
                throw new BadRequestException(Resources.Enums.ErrorCode.InvalidArgument, LocalizableMessage.Create("InvalidArgument", string.Join(" ", result.Errors.Select(e => e.Description))));
            }
        }
    }
}
