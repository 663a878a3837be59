// Stand-in for the application framework's permission definitions and features (not served for
// .NET Framework).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Localization;
using Abp.MultiTenancy;

namespace Abp.Authorization
{
    public class Permission
    {
        private readonly List<Permission> _children = new List<Permission>();

        public Permission(string name, ILocalizableString displayName = null, ILocalizableString description = null,
            MultiTenancySides multiTenancySides = MultiTenancySides.Host | MultiTenancySides.Tenant)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            DisplayName = displayName;
            Description = description;
            MultiTenancySides = multiTenancySides;
        }

        public Permission Parent { get; private set; }
        public string Name { get; }
        public ILocalizableString DisplayName { get; set; }
        public ILocalizableString Description { get; set; }
        public MultiTenancySides MultiTenancySides { get; set; }
        public IReadOnlyList<Permission> Children => _children;

        public Permission CreateChildPermission(string name, ILocalizableString displayName = null, ILocalizableString description = null,
            MultiTenancySides multiTenancySides = MultiTenancySides.Host | MultiTenancySides.Tenant)
        {
            var permission = new Permission(name, displayName, description, multiTenancySides) { Parent = this };
            _children.Add(permission);
            return permission;
        }
    }

    public interface IPermissionDefinitionContext
    {
        Permission CreatePermission(string name, ILocalizableString displayName = null, ILocalizableString description = null,
            MultiTenancySides multiTenancySides = MultiTenancySides.Host | MultiTenancySides.Tenant);
        Permission GetPermissionOrNull(string name);
    }

    public abstract class AuthorizationProvider : Dependency.ITransientDependency
    {
        public abstract void SetPermissions(IPermissionDefinitionContext context);
    }

    public interface IPermissionManager
    {
        Permission GetPermission(string name);
        Permission GetPermissionOrNull(string name);
        IReadOnlyList<Permission> GetAllPermissions(bool tenancyFilter = true);
    }

    /// <summary>
    /// Collects the permissions that the providers define, children included.
    /// </summary>
    public class PermissionManager : IPermissionManager, IPermissionDefinitionContext
    {
        private readonly Dictionary<string, Permission> _roots = new Dictionary<string, Permission>();

        public PermissionManager(IEnumerable<AuthorizationProvider> providers)
        {
            foreach (var provider in providers)
                provider.SetPermissions(this);
        }

        public Permission CreatePermission(string name, ILocalizableString displayName = null, ILocalizableString description = null,
            MultiTenancySides multiTenancySides = MultiTenancySides.Host | MultiTenancySides.Tenant)
        {
            if (GetPermissionOrNull(name) != null)
                throw new AbpException("There is already a permission with name: " + name);
            var permission = new Permission(name, displayName, description, multiTenancySides);
            _roots[name] = permission;
            return permission;
        }

        private IEnumerable<Permission> All() => _roots.Values.SelectMany(Flatten);

        private static IEnumerable<Permission> Flatten(Permission permission) => new[] { permission }.Concat(permission.Children.SelectMany(Flatten));

        public Permission GetPermissionOrNull(string name) => All().FirstOrDefault(p => p.Name == name);

        public Permission GetPermission(string name) => GetPermissionOrNull(name) ?? throw new AbpException("There is no permission with name: " + name);

        public IReadOnlyList<Permission> GetAllPermissions(bool tenancyFilter = true) => All().ToList();
    }
}

namespace Abp.Application.Features
{
    public class Feature
    {
        public Feature(string name, string defaultValue)
        {
            Name = name;
            DefaultValue = defaultValue;
        }

        public string Name { get; }
        public string DefaultValue { get; set; }
    }

    public interface IFeatureManager
    {
        Feature Get(string name);
        Feature GetOrNull(string name);
        IReadOnlyList<Feature> GetAll();
    }

    public interface IFeatureValueStore
    {
        Task<string> GetValueOrNullAsync(int tenantId, Feature feature);
    }
}
