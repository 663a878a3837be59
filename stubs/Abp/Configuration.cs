// Stand-in for the application framework's settings (not served for .NET Framework): definitions
// from providers, values per application, tenant and user kept in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Abp.Runtime.Caching;

namespace Abp.Configuration
{
    [Flags]
    public enum SettingScopes
    {
        Application = 1,
        Tenant = 2,
        User = 4,
        All = Application | Tenant | User
    }

    public interface ISettingValue
    {
        string Name { get; }
        string Value { get; }
    }

    public class SettingValueObject : ISettingValue
    {
        public SettingValueObject(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public class SettingDefinition
    {
        public SettingDefinition(string name, string defaultValue, object displayName = null, object group = null,
            SettingScopes scopes = SettingScopes.Application, bool isVisibleToClients = false, bool isInherited = true,
            object customData = null)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            DefaultValue = defaultValue;
            Scopes = scopes;
            IsVisibleToClients = isVisibleToClients;
            IsInherited = isInherited;
            CustomData = customData;
        }

        public string Name { get; }
        public string DefaultValue { get; set; }
        public SettingScopes Scopes { get; set; }
        public bool IsVisibleToClients { get; set; }
        public bool IsInherited { get; set; }
        public object CustomData { get; set; }
    }

    public class SettingDefinitionProviderContext
    {
        public SettingDefinitionProviderContext(ISettingDefinitionManager manager) { Manager = manager; }

        public ISettingDefinitionManager Manager { get; }
    }

    public abstract class SettingProvider : Dependency.ITransientDependency
    {
        public abstract IEnumerable<SettingDefinition> GetSettingDefinitions(SettingDefinitionProviderContext context);
    }

    public interface ISettingDefinitionManager
    {
        SettingDefinition GetSettingDefinition(string name);
        IReadOnlyList<SettingDefinition> GetAllSettingDefinitions();
    }

    /// <summary>
    /// Holds the definitions that the registered providers give.
    /// </summary>
    public class SettingDefinitionManager : ISettingDefinitionManager, Dependency.ISingletonDependency
    {
        private readonly Dictionary<string, SettingDefinition> _definitions = new Dictionary<string, SettingDefinition>();

        public SettingDefinitionManager(IEnumerable<SettingProvider> providers)
        {
            var context = new SettingDefinitionProviderContext(this);
            foreach (var provider in providers)
                foreach (var definition in provider.GetSettingDefinitions(context))
                    _definitions[definition.Name] = definition;
        }

        public SettingDefinition GetSettingDefinition(string name)
        {
            if (!_definitions.TryGetValue(name, out var definition))
                throw new AbpException("There is no setting defined with name: " + name);
            return definition;
        }

        public IReadOnlyList<SettingDefinition> GetAllSettingDefinitions() => _definitions.Values.ToList();
    }

    public interface ISettingManager
    {
        Task<string> GetSettingValueAsync(string name);
        string GetSettingValue(string name);
        string GetSettingValueForApplication(string name);
        string GetSettingValueForTenant(string name, int tenantId);
        string GetSettingValueForUser(string name, int? tenantId, long userId);
        IReadOnlyList<ISettingValue> GetAllSettingValues();
        IReadOnlyList<ISettingValue> GetAllSettingValuesForTenant(int tenantId);
        Task ChangeSettingForApplicationAsync(string name, string value);
        Task ChangeSettingForTenantAsync(int tenantId, string name, string value);
        Task ChangeSettingForUserAsync(long userId, string name, string value);
    }

    /// <summary>
    /// Setting values in memory: a tenant value hides the application value, which hides the
    /// definition's default.
    /// </summary>
    public class SettingManager : ISettingManager, Dependency.ISingletonDependency
    {
        private readonly ISettingDefinitionManager _definitions;
        private readonly ConcurrentDictionary<string, string> _application = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<int, ConcurrentDictionary<string, string>> _tenants = new ConcurrentDictionary<int, ConcurrentDictionary<string, string>>();
        private readonly ConcurrentDictionary<long, ConcurrentDictionary<string, string>> _users = new ConcurrentDictionary<long, ConcurrentDictionary<string, string>>();

        public SettingManager(ISettingDefinitionManager settingDefinitionManager, ICacheManager cacheManager)
        {
            _definitions = settingDefinitionManager;
        }

        public Runtime.Session.IAbpSession AbpSession { get; set; } = Runtime.Session.NullAbpSession.Instance;

        public Task<string> GetSettingValueAsync(string name) => Task.FromResult(GetSettingValue(name));

        public string GetSettingValue(string name)
        {
            if (AbpSession.UserId.HasValue)
                return GetSettingValueForUser(name, AbpSession.TenantId, AbpSession.UserId.Value);
            if (AbpSession.TenantId.HasValue)
                return GetSettingValueForTenant(name, AbpSession.TenantId.Value);
            return GetSettingValueForApplication(name);
        }

        public string GetSettingValueForApplication(string name)
        {
            var definition = _definitions.GetSettingDefinition(name);
            return _application.TryGetValue(name, out var value) ? value : definition.DefaultValue;
        }

        public string GetSettingValueForTenant(string name, int tenantId)
        {
            return _tenants.TryGetValue(tenantId, out var values) && values.TryGetValue(name, out var value)
                ? value
                : GetSettingValueForApplication(name);
        }

        public string GetSettingValueForUser(string name, int? tenantId, long userId)
        {
            if (_users.TryGetValue(userId, out var values) && values.TryGetValue(name, out var value))
                return value;
            return tenantId.HasValue ? GetSettingValueForTenant(name, tenantId.Value) : GetSettingValueForApplication(name);
        }

        public IReadOnlyList<ISettingValue> GetAllSettingValues()
        {
            return _definitions.GetAllSettingDefinitions().Select(d => (ISettingValue)new SettingValueObject(d.Name, GetSettingValue(d.Name))).ToList();
        }

        public IReadOnlyList<ISettingValue> GetAllSettingValuesForTenant(int tenantId)
        {
            return _tenants.TryGetValue(tenantId, out var values)
                ? values.Select(p => (ISettingValue)new SettingValueObject(p.Key, p.Value)).ToList()
                : new List<ISettingValue>();
        }

        public Task ChangeSettingForApplicationAsync(string name, string value)
        {
            _application[name] = value;
            return Task.FromResult(0);
        }

        public Task ChangeSettingForTenantAsync(int tenantId, string name, string value)
        {
            _tenants.GetOrAdd(tenantId, t => new ConcurrentDictionary<string, string>())[name] = value;
            return Task.FromResult(0);
        }

        public Task ChangeSettingForUserAsync(long userId, string name, string value)
        {
            _users.GetOrAdd(userId, u => new ConcurrentDictionary<string, string>())[name] = value;
            return Task.FromResult(0);
        }
    }

    public static class SettingManagerExtensions
    {
        public static T GetSettingValue<T>(this ISettingManager settingManager, string name) where T : struct
        {
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(settingManager.GetSettingValue(name));
        }

        public static T GetSettingValueForTenant<T>(this ISettingManager settingManager, string name, int tenantId) where T : struct
        {
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(settingManager.GetSettingValueForTenant(name, tenantId));
        }
    }
}
