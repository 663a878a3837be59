// Stand-in for the user, role, tenant, edition, organization and audit-log entities of the
// application framework's user module (not served here).
using System;
using System.Collections.Generic;
using Abp.Auditing;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Microsoft.AspNet.Identity;

namespace Abp.Authorization.Users
{
    public abstract class AbpUserBase : FullAuditedEntity<long>, IMayHaveTenant, IPassivable
    {
        public const string AdminUserName = "admin";

        protected AbpUserBase()
        {
            IsActive = true;
        }

        public virtual int? TenantId { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Name { get; set; }
        public virtual string Surname { get; set; }
        public virtual string EmailAddress { get; set; }
        public virtual string Password { get; set; }
        public virtual string SecurityStamp { get; set; }
        public virtual bool IsEmailConfirmed { get; set; }
        public virtual bool IsActive { get; set; }
        public virtual DateTime? LastLoginTime { get; set; }
        public virtual ICollection<UserLogin> Logins { get; set; }
        public virtual ICollection<UserRole> Roles { get; set; }
        public virtual ICollection<UserClaim> Claims { get; set; }
        public virtual ICollection<UserPermissionSetting> Permissions { get; set; }

        public virtual string FullName => Name + " " + Surname;

        public override string ToString() => $"[User {Id}] {UserName}";
    }

    public abstract class AbpUser<TUser> : AbpUserBase, IUser<long> where TUser : AbpUser<TUser>
    {
        public virtual TUser DeleterUser { get; set; }
        public virtual TUser CreatorUser { get; set; }
        public virtual TUser LastModifierUser { get; set; }
    }

    public class UserLogin : Entity<long>, IMayHaveTenant
    {
        public UserLogin() { }

        public UserLogin(int? tenantId, long userId, string loginProvider, string providerKey)
        {
            TenantId = tenantId;
            UserId = userId;
            LoginProvider = loginProvider;
            ProviderKey = providerKey;
        }

        public virtual int? TenantId { get; set; }
        public virtual long UserId { get; set; }
        public virtual string LoginProvider { get; set; }
        public virtual string ProviderKey { get; set; }
    }

    public class UserRole : CreationAuditedEntity<long>, IMayHaveTenant
    {
        public UserRole() { }

        public UserRole(int? tenantId, long userId, int roleId)
        {
            TenantId = tenantId;
            UserId = userId;
            RoleId = roleId;
        }

        public virtual int? TenantId { get; set; }
        public virtual long UserId { get; set; }
        public virtual int RoleId { get; set; }
    }

    public class UserClaim : CreationAuditedEntity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }
        public virtual long UserId { get; set; }
        public virtual string ClaimType { get; set; }
        public virtual string ClaimValue { get; set; }
    }

    public abstract class PermissionSetting : CreationAuditedEntity<long>, IMayHaveTenant
    {
        protected PermissionSetting()
        {
            IsGranted = true;
        }

        public virtual int? TenantId { get; set; }
        public virtual string Name { get; set; }
        public virtual bool IsGranted { get; set; }
    }

    public class UserPermissionSetting : PermissionSetting
    {
        public virtual long UserId { get; set; }
    }

    public class UserOrganizationUnit : CreationAuditedEntity<long>, IMayHaveTenant, ISoftDelete
    {
        public virtual int? TenantId { get; set; }
        public virtual long UserId { get; set; }
        public virtual long OrganizationUnitId { get; set; }
        public virtual bool IsDeleted { get; set; }
    }

    public class UserLoginAttempt : Entity<long>, IHasCreationTime, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }
        public virtual string TenancyName { get; set; }
        public virtual long? UserId { get; set; }
        public virtual string UserNameOrEmailAddress { get; set; }
        public virtual string ClientIpAddress { get; set; }
        public virtual string ClientName { get; set; }
        public virtual string BrowserInfo { get; set; }
        public virtual AbpLoginResultType Result { get; set; }
        public virtual DateTime CreationTime { get; set; }
    }

    public enum AbpLoginResultType : byte
    {
        Success = 1,
        InvalidUserNameOrEmailAddress,
        InvalidPassword,
        UserIsNotActive,
        InvalidTenancyName,
        TenantIsNotActive,
        UserEmailIsNotConfirmed,
        UnknownExternalLogin,
        LockedOut
    }
}

namespace Abp.Authorization.Roles
{
    using Abp.Authorization.Users;
    using Abp.MultiTenancy;

    public class RolePermissionSetting : PermissionSetting
    {
        public virtual int RoleId { get; set; }
    }

    public abstract class AbpRoleBase : FullAuditedEntity<int>, IMayHaveTenant, IRole<int>
    {
        protected AbpRoleBase()
        {
            Name = Guid.NewGuid().ToString("N");
        }

        protected AbpRoleBase(int? tenantId, string name, string displayName)
        {
            TenantId = tenantId;
            Name = name;
            DisplayName = displayName;
        }

        public virtual int? TenantId { get; set; }
        public virtual string Name { get; set; }
        public virtual string DisplayName { get; set; }
        public virtual bool IsStatic { get; set; }
        public virtual bool IsDefault { get; set; }
        public virtual ICollection<RolePermissionSetting> Permissions { get; set; }
    }

    public abstract class AbpRole<TUser> : AbpRoleBase where TUser : AbpUser<TUser>
    {
        protected AbpRole() { }

        protected AbpRole(int? tenantId, string displayName) : this(tenantId, Guid.NewGuid().ToString("N"), displayName) { }

        protected AbpRole(int? tenantId, string name, string displayName) : base(tenantId, name, displayName) { }

        public virtual TUser CreatorUser { get; set; }
        public virtual TUser LastModifierUser { get; set; }
        public virtual TUser DeleterUser { get; set; }
    }
}

namespace Abp.MultiTenancy
{
    using Abp.Authorization.Users;

    public abstract class AbpTenantBase : FullAuditedEntity<int>, IPassivable
    {
        public virtual string TenancyName { get; set; }
        public virtual string Name { get; set; }
        public virtual bool IsActive { get; set; }
    }

    public abstract class AbpTenant<TUser> : AbpTenantBase where TUser : AbpUser<TUser>
    {
        protected AbpTenant()
        {
            IsActive = true;
        }

        protected AbpTenant(string tenancyName, string name) : this()
        {
            TenancyName = tenancyName;
            Name = name;
        }

        public virtual int? EditionId { get; set; }
        public virtual Application.Editions.Edition Edition { get; set; }
        public virtual TUser CreatorUser { get; set; }
        public virtual TUser LastModifierUser { get; set; }
        public virtual TUser DeleterUser { get; set; }
    }

    public abstract class FeatureSetting : CreationAuditedEntity<long>
    {
        public virtual string Name { get; set; }
        public virtual string Value { get; set; }
    }

    public class TenantFeatureSetting : FeatureSetting, IMustHaveTenant
    {
        public virtual int TenantId { get; set; }
    }
}

namespace Abp.Application.Editions
{
    public class Edition : FullAuditedEntity
    {
        public virtual string Name { get; set; }
        public virtual string DisplayName { get; set; }
    }

}

namespace Abp.Application.Features
{
    public class EditionFeatureSetting : MultiTenancy.FeatureSetting
    {
        public virtual int EditionId { get; set; }
    }
}

namespace Abp.Organizations
{
    public class OrganizationUnit : FullAuditedEntity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }
        public virtual OrganizationUnit Parent { get; set; }
        public virtual long? ParentId { get; set; }
        public virtual string Code { get; set; }
        public virtual string DisplayName { get; set; }
        public virtual ICollection<OrganizationUnit> Children { get; set; }
    }

    public interface IMustHaveOrganizationUnit
    {
        long OrganizationUnitId { get; set; }
    }

    public interface IMayHaveOrganizationUnit
    {
        long? OrganizationUnitId { get; set; }
    }

    public interface IOrganizationUnitSettings
    {
        int MaxUserMembershipCount { get; }
    }
}

namespace Abp.Auditing
{
    public class AuditLog : Entity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }
        public virtual long? UserId { get; set; }
        public virtual string ServiceName { get; set; }
        public virtual string MethodName { get; set; }
        public virtual string Parameters { get; set; }
        public virtual DateTime ExecutionTime { get; set; }
        public virtual int ExecutionDuration { get; set; }
        public virtual string ClientIpAddress { get; set; }
        public virtual string ClientName { get; set; }
        public virtual string BrowserInfo { get; set; }
        public virtual string Exception { get; set; }
        public virtual long? ImpersonatorUserId { get; set; }
        public virtual int? ImpersonatorTenantId { get; set; }
        public virtual string CustomData { get; set; }

        public static AuditLog CreateFromAuditInfo(AuditInfo auditInfo)
        {
            return new AuditLog
            {
                TenantId = auditInfo.TenantId,
                UserId = auditInfo.UserId,
                ServiceName = auditInfo.ServiceName,
                MethodName = auditInfo.MethodName,
                Parameters = auditInfo.Parameters,
                ExecutionTime = auditInfo.ExecutionTime,
                ExecutionDuration = auditInfo.ExecutionDuration,
                ClientIpAddress = auditInfo.ClientIpAddress,
                ClientName = auditInfo.ClientName,
                BrowserInfo = auditInfo.BrowserInfo,
                Exception = auditInfo.Exception?.ToString(),
                ImpersonatorUserId = auditInfo.ImpersonatorUserId,
                ImpersonatorTenantId = auditInfo.ImpersonatorTenantId,
                CustomData = auditInfo.CustomData
            };
        }
    }
}

namespace Abp.Zero.Configuration
{
    using Abp.MultiTenancy;

    public class StaticRoleDefinition
    {
        public StaticRoleDefinition(string roleName, MultiTenancySides side)
        {
            RoleName = roleName;
            Side = side;
        }

        public string RoleName { get; }
        public MultiTenancySides Side { get; }
    }
}

namespace Abp.Configuration
{
    /// <summary>
    /// A stored setting value: of the application, of a tenant or of a user.
    /// </summary>
    public class Setting : AuditedEntity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }
        public virtual long? UserId { get; set; }
        public virtual string Name { get; set; }
        public virtual string Value { get; set; }
    }
}
