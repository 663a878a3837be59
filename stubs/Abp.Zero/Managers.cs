// Stand-in for the stores and managers of the application framework's user module (not served
// here): users, roles, tenants, editions, features, organization units and log-in, over the
// framework's repositories.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Editions;
using Abp.Application.Features;
using Abp.Authorization;
using Abp.Authorization.Roles;
using Abp.Authorization.Users;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Domain.Uow;
using Abp.IdentityFramework;
using Abp.Localization;
using Abp.MultiTenancy;
using Abp.Organizations;
using Abp.Runtime.Caching;
using Abp.Runtime.Session;
using Abp.Zero.Configuration;
using Microsoft.AspNet.Identity;

namespace Abp.Zero
{
    [Modules.DependsOn]
    public class AbpZeroCoreModule : Modules.AbpModule
    {
        public override void PreInitialize()
        {
            IocManager.IocContainer.Register(Castle.MicroKernel.Registration.Component
                .For<IAbpZeroConfig, IRoleManagementConfig, IUserManagementConfig>()
                .Instance(Configuration.Modules.Zero()));
        }
    }
}

namespace Abp.Zero.Configuration
{
    public class EntityTypes
    {
        public Type User { get; set; }
        public Type Role { get; set; }
        public Type Tenant { get; set; }
    }

    public interface IRoleManagementConfig
    {
        List<StaticRoleDefinition> StaticRoles { get; }
    }

    public interface IUserManagementConfig
    {
        List<Type> ExternalAuthenticationSources { get; }
    }

    public interface IAbpZeroConfig
    {
        EntityTypes EntityTypes { get; }
        IRoleManagementConfig RoleManagement { get; }
        IUserManagementConfig UserManagement { get; }
    }

    public class AbpZeroConfig : IAbpZeroConfig, IRoleManagementConfig, IUserManagementConfig
    {
        public EntityTypes EntityTypes { get; } = new EntityTypes();
        public IRoleManagementConfig RoleManagement => this;
        public IUserManagementConfig UserManagement => this;
        public List<StaticRoleDefinition> StaticRoles { get; } = new List<StaticRoleDefinition>();
        public List<Type> ExternalAuthenticationSources { get; } = new List<Type>();
    }

    public static class ModuleZeroConfigurationExtensions
    {
        public static IAbpZeroConfig Zero(this ModuleConfigurations configurations) => configurations.Get<AbpZeroConfig>();
    }
}

namespace Abp.IdentityFramework
{
    public interface IUserTokenProviderAccessor
    {
        object GetUserTokenProviderOrNull<TUser>() where TUser : AbpUser<TUser>;
    }

    /// <summary>
    /// Sends the identity messages as mail.
    /// </summary>
    public class IdentityEmailMessageService : IIdentityMessageService, ITransientDependency
    {
        private readonly Net.Mail.IEmailSender _emailSender;

        public IdentityEmailMessageService(Net.Mail.IEmailSender emailSender) { _emailSender = emailSender; }

        public Task SendAsync(IdentityMessage message) => _emailSender.SendAsync(message.Destination, message.Subject, message.Body);
    }
}

namespace Abp.Authorization.Users
{
    /// <summary>
    /// Users, their logins and roles through the repositories.
    /// </summary>
    public abstract class AbpUserStore<TRole, TUser> : IUserLoginStore<TUser, long>, IUserRoleStore<TUser, long>, ITransientDependency
        where TRole : AbpRole<TUser>
        where TUser : AbpUser<TUser>
    {
        private readonly IRepository<TUser, long> _userRepository;
        private readonly IRepository<UserLogin, long> _userLoginRepository;
        private readonly IRepository<UserRole, long> _userRoleRepository;
        private readonly IRepository<TRole> _roleRepository;

        protected AbpUserStore(IRepository<TUser, long> userRepository, IRepository<UserLogin, long> userLoginRepository,
            IRepository<UserRole, long> userRoleRepository, IRepository<TRole> roleRepository,
            IRepository<UserPermissionSetting, long> userPermissionSettingRepository, IUnitOfWorkManager unitOfWorkManager,
            IRepository<UserClaim, long> userClaimRepository)
        {
            _userRepository = userRepository;
            _userLoginRepository = userLoginRepository;
            _userRoleRepository = userRoleRepository;
            _roleRepository = roleRepository;
        }

        public virtual Task CreateAsync(TUser user) => _userRepository.InsertAsync(user);

        public virtual Task UpdateAsync(TUser user) => _userRepository.UpdateAsync(user);

        public virtual Task DeleteAsync(TUser user) => _userRepository.DeleteAsync(user.Id);

        public virtual Task<TUser> FindByIdAsync(long userId) => _userRepository.FirstOrDefaultAsync(userId);

        public virtual Task<TUser> FindByNameAsync(string userName) => _userRepository.FirstOrDefaultAsync(user => user.UserName == userName);

        public virtual Task AddLoginAsync(TUser user, UserLoginInfo login)
        {
            return _userLoginRepository.InsertAsync(new UserLogin(user.TenantId, user.Id, login.LoginProvider, login.ProviderKey));
        }

        public virtual Task RemoveLoginAsync(TUser user, UserLoginInfo login)
        {
            return _userLoginRepository.DeleteAsync(ul => ul.UserId == user.Id && ul.LoginProvider == login.LoginProvider && ul.ProviderKey == login.ProviderKey);
        }

        public virtual async Task<IList<UserLoginInfo>> GetLoginsAsync(TUser user)
        {
            return (await _userLoginRepository.GetAllListAsync(ul => ul.UserId == user.Id))
                .Select(ul => new UserLoginInfo(ul.LoginProvider, ul.ProviderKey)).ToList();
        }

        public virtual async Task AddToRoleAsync(TUser user, string roleName)
        {
            var role = await _roleRepository.FirstOrDefaultAsync(r => r.Name == roleName)
                       ?? throw new AbpException("Could not find a role with name: " + roleName);
            await _userRoleRepository.InsertAsync(new UserRole(user.TenantId, user.Id, role.Id));
        }

        public virtual async Task RemoveFromRoleAsync(TUser user, string roleName)
        {
            var role = await _roleRepository.FirstOrDefaultAsync(r => r.Name == roleName);
            if (role != null)
                await _userRoleRepository.DeleteAsync(ur => ur.UserId == user.Id && ur.RoleId == role.Id);
        }

        public virtual async Task<IList<string>> GetRolesAsync(TUser user)
        {
            var roleIds = (await _userRoleRepository.GetAllListAsync(ur => ur.UserId == user.Id)).Select(ur => ur.RoleId).ToList();
            return (await _roleRepository.GetAllListAsync(r => roleIds.Contains(r.Id))).Select(r => r.Name).ToList();
        }

        public virtual async Task<bool> IsInRoleAsync(TUser user, string roleName) => (await GetRolesAsync(user)).Contains(roleName);

        public void Dispose() { }
    }

    public abstract class AbpUserManager<TRole, TUser> : UserManager<TUser, long>, IDomainService
        where TRole : AbpRole<TUser>, new()
        where TUser : AbpUser<TUser>
    {
        protected AbpUserManager(AbpUserStore<TRole, TUser> userStore, AbpRoleManager<TRole, TUser> roleManager,
            IPermissionManager permissionManager, IUnitOfWorkManager unitOfWorkManager, ICacheManager cacheManager,
            IRepository<OrganizationUnit, long> organizationUnitRepository,
            IRepository<UserOrganizationUnit, long> userOrganizationUnitRepository,
            IOrganizationUnitSettings organizationUnitSettings, ILocalizationManager localizationManager,
            IdentityEmailMessageService emailService, ISettingManager settingManager,
            IUserTokenProviderAccessor userTokenProviderAccessor)
            : base(userStore)
        {
            AbpStore = userStore;
            RoleManager = roleManager;
            EmailService = emailService;
            AbpSession = NullAbpSession.Instance;
        }

        public IAbpSession AbpSession { get; set; }

        protected AbpUserStore<TRole, TUser> AbpStore { get; }

        protected AbpRoleManager<TRole, TUser> RoleManager { get; }

        /// <summary>
        /// A user of a tenant gets the tenant of the session when none is set.
        /// </summary>
        public override Task<IdentityResult> CreateAsync(TUser user)
        {
            if (!user.TenantId.HasValue && AbpSession.TenantId.HasValue)
                user.TenantId = AbpSession.TenantId;
            return base.CreateAsync(user);
        }
    }

    public abstract class AbpLogInManager<TTenant, TRole, TUser> : ITransientDependency
        where TTenant : AbpTenant<TUser>
        where TRole : AbpRole<TUser>, new()
        where TUser : AbpUser<TUser>
    {
        protected AbpLogInManager(AbpUserManager<TRole, TUser> userManager, IMultiTenancyConfig multiTenancyConfig,
            IRepository<TTenant> tenantRepository, IUnitOfWorkManager unitOfWorkManager, ISettingManager settingManager,
            IRepository<UserLoginAttempt, long> userLoginAttemptRepository, IUserManagementConfig userManagementConfig,
            IIocResolver iocResolver, AbpRoleManager<TRole, TUser> roleManager)
        {
            UserManager = userManager;
            MultiTenancyConfig = multiTenancyConfig;
            TenantRepository = tenantRepository;
            UserLoginAttemptRepository = userLoginAttemptRepository;
        }

        protected AbpUserManager<TRole, TUser> UserManager { get; }
        protected IMultiTenancyConfig MultiTenancyConfig { get; }
        protected IRepository<TTenant> TenantRepository { get; }
        protected IRepository<UserLoginAttempt, long> UserLoginAttemptRepository { get; }
    }
}

namespace Abp.Authorization
{
    using Abp.Authorization.Roles;
    using Abp.Authorization.Users;
    using Abp.MultiTenancy;

    /// <summary>
    /// Checks a user's permissions through the user manager.
    /// </summary>
    public abstract class PermissionChecker<TTenant, TRole, TUser> : ITransientDependency
        where TTenant : AbpTenant<TUser>
        where TRole : AbpRole<TUser>, new()
        where TUser : AbpUser<TUser>
    {
        protected PermissionChecker(AbpUserManager<TRole, TUser> userManager) { UserManager = userManager; }

        protected AbpUserManager<TRole, TUser> UserManager { get; }

        public IAbpSession AbpSession { get; set; } = NullAbpSession.Instance;
    }
}

namespace Abp.Authorization.Roles
{
    using Abp.Authorization.Users;

    public abstract class AbpRoleStore<TRole, TUser> : IRoleStore<TRole, int>, ITransientDependency
        where TRole : AbpRole<TUser>
        where TUser : AbpUser<TUser>
    {
        private readonly IRepository<TRole> _roleRepository;

        protected AbpRoleStore(IRepository<TRole> roleRepository, IRepository<UserRole, long> userRoleRepository,
            IRepository<RolePermissionSetting, long> rolePermissionSettingRepository)
        {
            _roleRepository = roleRepository;
        }

        public virtual Task CreateAsync(TRole role) => _roleRepository.InsertAsync(role);

        public virtual Task UpdateAsync(TRole role) => _roleRepository.UpdateAsync(role);

        public virtual Task DeleteAsync(TRole role) => _roleRepository.DeleteAsync(role);

        public virtual Task<TRole> FindByIdAsync(int roleId) => _roleRepository.FirstOrDefaultAsync(roleId);

        public virtual Task<TRole> FindByNameAsync(string roleName) => _roleRepository.FirstOrDefaultAsync(role => role.Name == roleName);

        public void Dispose() { }
    }

    public abstract class AbpRoleManager<TRole, TUser> : RoleManager<TRole, int>, IDomainService
        where TRole : AbpRole<TUser>, new()
        where TUser : AbpUser<TUser>
    {
        protected AbpRoleManager(AbpRoleStore<TRole, TUser> store, IPermissionManager permissionManager,
            IRoleManagementConfig roleManagementConfig, ICacheManager cacheManager, IUnitOfWorkManager unitOfWorkManager)
            : base(store)
        {
            RoleManagementConfig = roleManagementConfig;
        }

        public IRoleManagementConfig RoleManagementConfig { get; }
    }
}

namespace Abp.MultiTenancy
{
    using Abp.Authorization.Users;

    public abstract class AbpTenantManager<TTenant, TUser> : IDomainService
        where TTenant : AbpTenant<TUser>
        where TUser : AbpUser<TUser>
    {
        protected AbpTenantManager(IRepository<TTenant> tenantRepository, IRepository<TenantFeatureSetting, long> tenantFeatureRepository,
            AbpEditionManager editionManager, IAbpZeroFeatureValueStore featureValueStore)
        {
            TenantRepository = tenantRepository;
            EditionManager = editionManager;
        }

        protected IRepository<TTenant> TenantRepository { get; }

        public AbpEditionManager EditionManager { get; }

        public IQueryable<TTenant> Tenants => TenantRepository.GetAll();

        /// <summary>
        /// Refuses a tenancy name that is already taken.
        /// </summary>
        public virtual async Task<IdentityResult> CreateAsync(TTenant tenant)
        {
            if (await TenantRepository.FirstOrDefaultAsync(t => t.TenancyName == tenant.TenancyName) != null)
                return IdentityResult.Failed($"Tenancy name {tenant.TenancyName} is already taken.");
            await TenantRepository.InsertAsync(tenant);
            return IdentityResult.Success;
        }

        public virtual TTenant FindByTenancyName(string tenancyName) => TenantRepository.FirstOrDefault(t => t.TenancyName == tenancyName);

        public virtual Task<TTenant> FindByIdAsync(int id) => TenantRepository.FirstOrDefaultAsync(id);

        public virtual TTenant FindById(int id) => TenantRepository.FirstOrDefault(id);

        public virtual async Task<TTenant> GetByIdAsync(int id)
        {
            return await FindByIdAsync(id) ?? throw new AbpException("There is no tenant with id: " + id);
        }
    }
}

namespace Abp.Application.Editions
{
    using Abp.Application.Features;

    public abstract class AbpEditionManager : IDomainService
    {
        protected AbpEditionManager(IRepository<Edition> editionRepository, IAbpZeroFeatureValueStore featureValueStore)
        {
            EditionRepository = editionRepository;
        }

        protected IRepository<Edition> EditionRepository { get; }

        public IQueryable<Edition> Editions => EditionRepository.GetAll();

        public virtual Task<Edition> FindByNameAsync(string name) => EditionRepository.FirstOrDefaultAsync(e => e.Name == name);
    }
}

namespace Abp.Application.Features
{
    using Abp.Authorization.Users;

    public interface IAbpZeroFeatureValueStore : IFeatureValueStore
    {
        Task<string> GetEditionValueOrNullAsync(int editionId, string featureName);
    }

    /// <summary>
    /// A tenant's own feature value wins over its edition's.
    /// </summary>
    public abstract class AbpFeatureValueStore<TTenant, TUser> : IAbpZeroFeatureValueStore, ITransientDependency
        where TTenant : AbpTenant<TUser>
        where TUser : AbpUser<TUser>
    {
        private readonly IRepository<TenantFeatureSetting, long> _tenantFeatureRepository;
        private readonly IRepository<TTenant> _tenantRepository;
        private readonly IRepository<EditionFeatureSetting, long> _editionFeatureRepository;

        protected AbpFeatureValueStore(ICacheManager cacheManager, IRepository<TenantFeatureSetting, long> tenantFeatureRepository,
            IRepository<TTenant> tenantRepository, IRepository<EditionFeatureSetting, long> editionFeatureRepository,
            IFeatureManager featureManager, IUnitOfWorkManager unitOfWorkManager)
        {
            _tenantFeatureRepository = tenantFeatureRepository;
            _tenantRepository = tenantRepository;
            _editionFeatureRepository = editionFeatureRepository;
        }

        public virtual async Task<string> GetValueOrNullAsync(int tenantId, Feature feature)
        {
            var own = await _tenantFeatureRepository.FirstOrDefaultAsync(f => f.TenantId == tenantId && f.Name == feature.Name);
            if (own != null)
                return own.Value;
            var tenant = await _tenantRepository.FirstOrDefaultAsync(tenantId);
            return tenant?.EditionId == null ? null : await GetEditionValueOrNullAsync(tenant.EditionId.Value, feature.Name);
        }

        public virtual async Task<string> GetEditionValueOrNullAsync(int editionId, string featureName)
        {
            return (await _editionFeatureRepository.FirstOrDefaultAsync(f => f.EditionId == editionId && f.Name == featureName))?.Value;
        }
    }
}

namespace Abp.Organizations
{
    /// <summary>
    /// Organization units in a tree: children are found by parent, a deleted unit takes its
    /// children with it.
    /// </summary>
    public class OrganizationUnitManager : DomainService
    {
        protected IRepository<OrganizationUnit, long> OrganizationUnitRepository { get; }

        public OrganizationUnitManager(IRepository<OrganizationUnit, long> organizationUnitRepository)
        {
            OrganizationUnitRepository = organizationUnitRepository;
        }

        public virtual async Task CreateAsync(OrganizationUnit organizationUnit)
        {
            await ValidateOrganizationUnitAsync(organizationUnit);
            await OrganizationUnitRepository.InsertAsync(organizationUnit);
        }

        public virtual async Task UpdateAsync(OrganizationUnit organizationUnit)
        {
            await ValidateOrganizationUnitAsync(organizationUnit);
            await OrganizationUnitRepository.UpdateAsync(organizationUnit);
        }

        public virtual async Task DeleteAsync(long id)
        {
            foreach (var child in await FindChildrenAsync(id))
                await DeleteAsync(child.Id);
            await OrganizationUnitRepository.DeleteAsync(id);
        }

        public Task<List<OrganizationUnit>> FindChildrenAsync(long? parentId) => OrganizationUnitRepository.GetAllListAsync(ou => ou.ParentId == parentId);

        protected virtual async Task ValidateOrganizationUnitAsync(OrganizationUnit organizationUnit)
        {
            var siblings = (await FindChildrenAsync(organizationUnit.ParentId)).Where(ou => ou.Id != organizationUnit.Id);
            if (siblings.Any(ou => ou.DisplayName == organizationUnit.DisplayName))
                throw new UI.UserFriendlyException("There is already an organization unit with name " + organizationUnit.DisplayName);
        }
    }
}

namespace Abp.Notifications
{
    /// <summary>
    /// Keeps notifications, their tenant copies and the users' notifications in the framework's
    /// repositories.
    /// </summary>
    public class NotificationStore : INotificationStore, ITransientDependency
    {
        private readonly IRepository<NotificationInfo, Guid> _notificationRepository;
        private readonly IRepository<TenantNotificationInfo, Guid> _tenantNotificationRepository;
        private readonly IRepository<UserNotificationInfo, Guid> _userNotificationRepository;

        public NotificationStore(IRepository<NotificationInfo, Guid> notificationRepository,
            IRepository<TenantNotificationInfo, Guid> tenantNotificationRepository,
            IRepository<UserNotificationInfo, Guid> userNotificationRepository)
        {
            _notificationRepository = notificationRepository;
            _tenantNotificationRepository = tenantNotificationRepository;
            _userNotificationRepository = userNotificationRepository;
        }

        public Task InsertNotificationAsync(NotificationInfo notification) => _notificationRepository.InsertAsync(notification);

        public Task<NotificationInfo> GetNotificationOrNullAsync(Guid notificationId) => _notificationRepository.FirstOrDefaultAsync(notificationId);

        public Task InsertUserNotificationAsync(UserNotificationInfo userNotification) => _userNotificationRepository.InsertAsync(userNotification);

        public Task InsertTenantNotificationAsync(TenantNotificationInfo tenantNotificationInfo) => _tenantNotificationRepository.InsertAsync(tenantNotificationInfo);

        public Task DeleteNotificationAsync(NotificationInfo notification) => _notificationRepository.DeleteAsync(notification);
    }
}
