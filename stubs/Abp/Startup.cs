// Stand-in for the application framework's modules and start-up configuration (not served for
// .NET Framework).
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Dependency;

namespace Abp.Configuration.Startup
{
    public interface IMultiTenancyConfig
    {
        bool IsEnabled { get; set; }
    }

    public class MultiTenancyConfig : IMultiTenancyConfig
    {
        public bool IsEnabled { get; set; }
    }

    public class TypeList<TBase> : List<Type>
    {
        public void Add<T>() where T : TBase => Add(typeof(T));
    }

    public class AuditingConfiguration
    {
        public bool IsEnabled { get; set; } = true;
        public bool IsEnabledForAnonymousUsers { get; set; }
    }

    public class SettingsConfiguration
    {
        public TypeList<SettingProvider> Providers { get; } = new TypeList<SettingProvider>();
    }

    public class AuthorizationConfiguration
    {
        public TypeList<Authorization.AuthorizationProvider> Providers { get; } = new TypeList<Authorization.AuthorizationProvider>();
    }

    public class NotificationConfiguration
    {
        public TypeList<Notifications.NotificationProvider> Providers { get; } = new TypeList<Notifications.NotificationProvider>();
    }

    /// <summary>
    /// Configuration objects of other modules, kept by type.
    /// </summary>
    public class ModuleConfigurations
    {
        private readonly Dictionary<Type, object> _configurations = new Dictionary<Type, object>();

        public IAbpStartupConfiguration AbpConfiguration { get; }

        public ModuleConfigurations(IAbpStartupConfiguration abpConfiguration) { AbpConfiguration = abpConfiguration; }

        public T Get<T>() where T : new()
        {
            if (!_configurations.TryGetValue(typeof(T), out var configuration))
                _configurations[typeof(T)] = configuration = new T();
            return (T)configuration;
        }
    }

    public interface IAbpStartupConfiguration
    {
        IIocManager IocManager { get; }
        AuditingConfiguration Auditing { get; }
        SettingsConfiguration Settings { get; }
        AuthorizationConfiguration Authorization { get; }
        NotificationConfiguration Notifications { get; }
        Localization.LocalizationConfiguration Localization { get; }
        IMultiTenancyConfig MultiTenancy { get; }
        ModuleConfigurations Modules { get; }
    }

    public class AbpStartupConfiguration : IAbpStartupConfiguration
    {
        public AbpStartupConfiguration(IIocManager iocManager)
        {
            IocManager = iocManager;
            Modules = new ModuleConfigurations(this);
        }

        public IIocManager IocManager { get; }
        public AuditingConfiguration Auditing { get; } = new AuditingConfiguration();
        public SettingsConfiguration Settings { get; } = new SettingsConfiguration();
        public AuthorizationConfiguration Authorization { get; } = new AuthorizationConfiguration();
        public NotificationConfiguration Notifications { get; } = new NotificationConfiguration();
        public Localization.LocalizationConfiguration Localization { get; } = new Localization.LocalizationConfiguration();
        public IMultiTenancyConfig MultiTenancy { get; } = new MultiTenancyConfig();
        public ModuleConfigurations Modules { get; }
    }
}

namespace Abp.Modules
{
    using Abp.Configuration.Startup;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DependsOnAttribute : Attribute
    {
        public DependsOnAttribute(params Type[] dependedModuleTypes) { DependedModuleTypes = dependedModuleTypes; }

        public Type[] DependedModuleTypes { get; private set; }
    }

    public abstract class AbpModule
    {
        protected internal IIocManager IocManager { get; internal set; }

        protected internal IAbpStartupConfiguration Configuration { get; internal set; }

        public virtual void PreInitialize() { }

        public virtual void Initialize() { }

        public virtual void PostInitialize() { }

        public virtual void Shutdown() { }

        /// <summary>
        /// Starts the module and the modules that it depends on (dependencies first), each once.
        /// </summary>
        public static IReadOnlyList<AbpModule> Start(Type startupModule, IocManager iocManager, IAbpStartupConfiguration configuration)
        {
            var ordered = new List<Type>();
            Visit(startupModule, ordered);
            var modules = ordered.Select(t => (AbpModule)Activator.CreateInstance(t)).ToList();
            foreach (var module in modules)
            {
                module.IocManager = iocManager;
                module.Configuration = configuration;
            }
            modules.ForEach(m => m.PreInitialize());
            modules.ForEach(m => m.Initialize());
            modules.ForEach(m => m.PostInitialize());
            return modules;
        }

        private static void Visit(Type moduleType, List<Type> ordered)
        {
            if (ordered.Contains(moduleType))
                return;
            foreach (DependsOnAttribute dependsOn in moduleType.GetCustomAttributes(typeof(DependsOnAttribute), true))
                foreach (var dependency in dependsOn.DependedModuleTypes)
                    Visit(dependency, ordered);
            ordered.Add(moduleType);
        }
    }
}

namespace Abp.MultiTenancy
{
    [Flags]
    public enum MultiTenancySides
    {
        Tenant = 1,
        Host = 2
    }
}
